/*
 * Owns one static SQLite connection to DB.s3db in the persistent data folder. On the first run it
 * copies the bundled file out of the application package, then creates any missing tables and
 * deletes all rows when the intro parameter row is absent. Each data method first waits for a
 * background commit, opens the connection if it is not open, and runs one command built by
 * SQLiteQueryHelper; exceptions are logged and become false, null, empty or no-op results.
 * AddObject writes join the shared transaction opened by BeginTransaction. CommitTransaction hands
 * the commit, the connection close and an optional garbage collection to a new thread, and the
 * Commiting flag together with WaitForCommit hold other calls back until that thread ends.
 */
using Mono.Data.Sqlite;
using UnityEngine;
using System.Threading;
using System;
using System.Data;
using System.IO;
using System.Collections.Generic;

public class SQLiteController : Singleton<SQLiteController>
{
    public SQLiteController()
    {
       Singleton<SQLiteController>.Instance = this;
    }

    public const string DB_NAME = "DB.s3db";

    /// <summary>
    /// These fields are static, so the connection, the pending transaction and the commit thread
    /// are shared by every instance and by the commit thread itself.
    /// </summary>
    static SqliteConnection dbcon;
    public static Thread currentThread;
    static SqliteTransaction transaction;
    /// <summary>
    /// Set before the commit thread starts and cleared at its end; while it is true,
    /// CommitTransaction ignores further calls and WaitForCommit blocks.
    /// </summary>
    public static bool Commiting = false;
    /// <summary>
    /// Carries CommitTransaction's argument to the commit thread, whose method takes no parameters.
    /// </summary>
    static bool withGC = false;

    public void Init()
    {
        // Open has already logged any failure, and the returned flag is not passed to the caller.
        if (!Open())
            return;
    }

    private bool Open()
    {
        try
        {
            string PathToWorkBD = string.Format("{0}/{1}", Application.persistentDataPath, DB_NAME);

            // The copy is made only when no file exists, so later runs reuse the writable copy and
            // its saved data.
            if (!File.Exists(PathToWorkBD))
            {
                Debug.Log("Database not in Persistent path");

                // Reads the database bundled in the application package's assets folder through a
                // jar URL, the form used for Android packages.
                WWW w = new WWW("jar:file://" + Application.dataPath + "!/assets/" + DB_NAME);

                // Busy-waits on the calling thread until the read completes, so Open blocks for
                // the whole copy.
                while (!w.isDone)
                {

                }
                File.WriteAllBytes(PathToWorkBD, w.bytes);
                Debug.Log("Database written");
            }

            string connection = "URI=file:" + PathToWorkBD;
            dbcon = new SqliteConnection(connection);
            dbcon.Open();

            // Every create statement uses IF NOT EXISTS, so this changes nothing on a complete
            // file and only adds tables that are missing.
            AddTables();

            // A file without the IntroIsWatched parameter row is treated as unfilled, and every
            // listed table is emptied.
            if (GetParamData((int)ParamsName.IntroIsWatched) == null)
            {
                DropDB();
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return false;
        }
        return true;
    }

    private void AddTables()
    {
        try
        {
            if (dbcon.State != ConnectionState.Open)
                dbcon.Open();

            using (SqliteCommand cmd = dbcon.CreateCommand())
            {
                for (int i = 0; i < SQLiteQueryHelper.CREATE_TABLES.Length; i++)
                {
                    // The catch sits outside the loop, so one failing statement is logged and the
                    // remaining statements are skipped.
                    cmd.CommandText = SQLiteQueryHelper.CREATE_TABLES[i];
                    cmd.Prepare();
                    cmd.ExecuteNonQuery();
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public void BeginTransaction()
    {
        try
        {
            // This must run first, because the commit thread closes the connection and clears
            // transaction, and both could otherwise be used while a commit is in progress.
            WaitForCommit();
            // A transaction that is already open is reused, so repeated calls share one
            // transaction until it is committed.
            if (transaction == null)
            {
                if (dbcon.State != ConnectionState.Open)
                    dbcon.Open();

                transaction = dbcon.BeginTransaction();
            }
        }
        catch (Exception e)
        {
			Debug.LogException(e);
        }
    }

    public void CommitTransaction(bool withGC)
    {
        try
        {
        // A call made while a commit is running is dropped, not queued.
        if (Commiting)
            return;
        if (transaction != null)
        {
            Commiting = true;
            SQLiteController.withGC = withGC;
            // The commit runs on a separate thread, so CommitTransaction returns before the data
            // is written.
            currentThread = new Thread(CreateCommitTransactionThread);
            currentThread.Start();
        }
     }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    void CreateCommitTransactionThread()
    {
        // Runs on the background thread and closes the connection after committing, so later calls
        // find it not open.
        transaction.Commit();
        transaction.Dispose();
        transaction = null;

        CloseDB();
        if (withGC)
            GC.Collect(GC.MaxGeneration / 4, GCCollectionMode.Default);

        // Cleared last, so WaitForCommit keeps blocking until the connection has been closed.
        Commiting = false;
    }

    /// <summary>
    /// Waits for a background commit, which closes the connection at its end, before the
    /// connection or its transaction is used again.
    /// </summary>
    static void WaitForCommit()
    {
        // The Commiting check skips the Join when no commit is running.
        if (currentThread != null && Commiting)
        {
            currentThread.Join();
        }
    }

    void OnDisable()
    {
        // Lets a running commit finish before the close; because dbcon is then nulled, later data
        // calls throw inside their try blocks and the exception is logged.
        if (currentThread != null && Commiting)
        {
            currentThread.Join();
        }
        CloseDB();
        dbcon = null;
    }

    /// <summary>
    /// Runs an unfiltered SELECT * and converts the first column of the first row, OID for these
    /// tables. An empty table gives null, which converts to 0, so the result is false.
    /// </summary>
    public bool GetObjectsAny<T>()
    {
        try
        {
            WaitForCommit();
            if (dbcon.State != ConnectionState.Open)
                dbcon.Open();
            
            using (SqliteCommand cmd = dbcon.CreateCommand())
            {
                cmd.CommandText = SQLiteQueryHelper.BuildGetAllObjectsQuery<T>();

                cmd.Prepare();
                return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        return false;
    }

    /// <summary>
    /// Prefix that AddObject matches against exception messages; only the first matching failure is
    /// logged, and later ones return silently.
    /// </summary>
    private string unable = "SqliteException: Unable";
    private bool unableSended = false;
		
    public void AddObject<T>(object data) where T : DBDataAbstract
    {
		string str = string.Empty;
		// Records the branch taken, 1 for update and 0 for insert, or -1 on a failure before
		// either; it becomes the message of the logged exception.
		int i = -1;
		try {
			WaitForCommit();
			if (dbcon.State != ConnectionState.Open)
				dbcon.Open();

			// Precondition: data must be a T. An OID above zero marks an existing row, which is
			// updated; any other OID causes an insert.
			var dataBA = data as DBDataAbstract;


			using (SqliteCommand cmd = dbcon.CreateCommand()) {
				// Joins the transaction opened by BeginTransaction; when none is open the value is
				// null.
				cmd.Transaction = transaction;
				if (dataBA.OID > 0) {
					i = 1;
					cmd.CommandText = SQLiteQueryHelper.BuildUpdateQuery<T>((T)data);
					cmd.Prepare();
					cmd.ExecuteNonQuery();
				}
				else {
					i = 0;
					cmd.CommandText = SQLiteQueryHelper.BuildInsertQuery<T>(data as T);
					cmd.Prepare();
					// The insert text ends with a last_insert_rowid select, so the scalar is the
					// new row's OID. Storing it back makes the next AddObject on the same object
					// an update.
					dataBA.OID = Convert.ToInt32(cmd.ExecuteScalar());
				}
			}
		}
		catch (Exception e) {
			// Tests whether the message starts with the prefix; the length check keeps Substring
			// from throwing on a shorter message.
			if (!string.IsNullOrEmpty(e.Message) && e.Message.Length >= this.unable.Length && e.Message.Substring(0, this.unable.Length) == this.unable) {
				if (this.unableSended)
					return;
				this.unableSended = true;
			}
			Debug.LogException(new Exception(i.ToString(), e));
		}
    }

    /// <summary>
    /// Reads every row of T's table at any level, creating each entity with T's parameterless
    /// constructor and filling it with its Fill override. On failure it returns the rows read so
    /// far.
    /// </summary>
    public IEnumerable<T> GetObjects<T>() where T : DBDataAbstract
    {
        List<T> entities = new List<T>();

        try
        {
            WaitForCommit();
            if (dbcon.State != ConnectionState.Open)
                dbcon.Open();

            using (SqliteCommand cmd = dbcon.CreateCommand())
            {
                cmd.CommandText = SQLiteQueryHelper.BuildGetAllObjectsQuery<T>();
                cmd.Prepare();
                SqliteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    T entity = ((T)Activator.CreateInstance(typeof(T)));
                    entity.Fill(reader);
                    entities.Add(entity);
                }
                reader.Dispose();
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        return entities;
    }

    public void DeleteObject(object o)
    {
        try
        {
            WaitForCommit();
            if (dbcon.State != ConnectionState.Open)
                dbcon.Open();

            using (SqliteCommand cmd = dbcon.CreateCommand())
            {
                // Deletes by OID from the table named after the object's runtime type; o must be a
                // DBDataAbstract.
                cmd.CommandText = SQLiteQueryHelper.BuildDeleteObjectQuery(o);
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
	
	#region Managment
	/// <summary>
	/// Returns the first row with this ParamID at any level. It returns null when no row matches or
	/// the query fails, and Open and IsExistsAndFilled take null to mean an unfilled database.
	/// </summary>
	public DBParametrData GetParamData(int i)
	{
		try
		{
			WaitForCommit();
			if (dbcon.State != ConnectionState.Open)
				dbcon.Open();

			using (SqliteCommand cmd = dbcon.CreateCommand())
			{
				cmd.CommandText = "SELECT * FROM DBParametrData WHERE ParamID =" + i;
				cmd.Prepare();
				SqliteDataReader reader = cmd.ExecuteReader();
				if (reader.Read())
				{
					DBParametrData entity = new DBParametrData();
					entity.Fill(reader);
					reader.Dispose();
					return entity;
				}
				reader.Dispose();
			}
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
		return null;
	}

	/// <summary>
	/// Empties the tables with the DELETE statements in DROP_TABLES; the table definitions remain.
	/// </summary>
	public void DropDB()
	{
		try
		{
			WaitForCommit();
			if (dbcon.State != ConnectionState.Open)
				dbcon.Open();

			using (SqliteCommand cmd = dbcon.CreateCommand())
			{
				cmd.CommandText = SQLiteQueryHelper.DROP_TABLES;
				cmd.Prepare();
				cmd.ExecuteNonQuery();
			}
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

    public bool IsExistsAndFilled()
    {
        // ConnectionState is tested as a bit flag. Because && short-circuits, GetParamData runs
        // only when a connection exists and is open.
        return dbcon != null && (dbcon.State & ConnectionState.Open) != 0 && GetParamData((int)ParamsName.IntroIsWatched) != null;
    }

	private void CloseDB()
	{
		// Only an open connection is closed and disposed; a connection in any other state is left
		// as it is.
		if (dbcon != null && dbcon.State == ConnectionState.Open)
		{
			dbcon.Close();
			dbcon.Dispose();
		}
	}
	#endregion
}
