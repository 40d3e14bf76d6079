/*
 * Wraps a Siaqodb object database in the persistent data folder and opens it lazily through the
 * _db property the first time a query needs it. Reads are limited to LevelController.currentLevel
 * by an expression tree built at runtime that compares each object's level field with that static
 * field, so the same filter serves any DBDataAbstract subtype. StartTransaction, DropDB and
 * FinishTransaction share one pending transaction. IsExistsAndFilled reads parameter records keyed
 * by ParamsName values to decide whether the store holds data and has no Migrated row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sqo;
using UnityEngine;
using System.Collections;
using Sqo.Transactions;
using System.Linq.Expressions;

public class SQOController : Singleton<SQOController>
{
    public SQOController()
    {
        Singleton<SQOController>.Instance = this;
    }

    public Siaqodb db;
    /// <summary>
    /// Shared by StartTransaction, DropDB and FinishTransaction; it is null when no transaction is
    /// open.
    /// </summary>
    ITransaction currentTransaction;

    /// <summary>
    /// Calls DBInit on first use; if the file is missing, db stays null and this returns null.
    /// </summary>
    Siaqodb _db
    {
        get
        {
            if (db == null)
                DBInit();
            return db;
        }
    }

    void Start()
    {
        Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
    }

    public bool DBInit()
    {
        string databasePath = Application.persistentDataPath;

        // No database is created when data.mdb is absent; DBInit returns false and db stays null.
        if (!System.IO.File.Exists(databasePath + "/data.mdb"))
        {
            return false;
        }
        SiaqodbConfigurator.SetLicense(
                "YOUR_SIAQODB_LICENSE_KEY"
            );
        try
        {
            // The size argument works out to 26,214,400 (25 × 1024 × 1024).
            db = new Sqo.Siaqodb(databasePath, 1024L * 1024L * 25L);
            // db stays assigned even when this returns false, so a store without the intro row is
            // open but reported as not ready.
            if (GetParamData((int)ParamsName.IntroIsWatched) == null)
            {
                return false;
            }
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public bool DropDB(bool fromPausePanel = false)
    {

        try
        {
            if (db == null)
                return false;

            // Every stored type is dropped in one transaction; Type.GetType with a short name
            // searches only the calling assembly and the core library.
            var types = db.GetAllTypes();
            StartTransaction();
            for (int i = 0; i < types.Count; i++)
            {
                db.DropType(Type.GetType(types[i].Name), currentTransaction);
            }
            db.Flush();
            FinishTransaction();
            return true;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        return false;
    }

    public void StartTransaction()
    {
        // A transaction that is already open is reused, so repeated starts share one commit.
        if (currentTransaction == null)
            currentTransaction = _db.BeginTransaction();
    }

    public void FinishTransaction()
    {
        if (currentTransaction != null)
            currentTransaction.Commit();
        // Cleared even when no transaction was open, so the next StartTransaction begins a new
        // one.
        currentTransaction = null;
    }

    public int GetObjectsCount<T>() where T : DBDataAbstract
    {
        var query = _db.Query<T>();

        // Builds data => data.level == LevelController.currentLevel by hand because T is generic;
        // the static field is read from the expression tree rather than captured as a value here.
        ParameterExpression arg1 = Expression.Parameter(typeof(T), "data");

        var left = Expression.Field(arg1, typeof(DBDataAbstract).GetField("level"));
        var right = Expression.Field(null, typeof(LevelController).GetField("currentLevel"));

        Expression filter = Expression.Equal(left, right);

        var lambda = Expression.Lambda<Func<T, bool>>(filter, arg1);

        query = query.Where<T>(lambda);

        return query.Count();
    }

    /// <summary>
    /// Uses the same level filter as GetObjectsCount but asks only whether any object matches.
    /// </summary>
    public bool GetObjectsAny<T>() where T : DBDataAbstract
    {
        var query = _db.Query<T>();

        ParameterExpression arg1 = Expression.Parameter(typeof(T), "data");

        var left = Expression.Field(arg1, typeof(DBDataAbstract).GetField("level"));
        var right = Expression.Field(null, typeof(LevelController).GetField("currentLevel"));

        Expression filter = Expression.Equal(left, right);

        var lambda = Expression.Lambda<Func<T, bool>>(filter, arg1);

        query = query.Where<T>(lambda);
        return query.Any();
    }

    public int AddObject<T>(object data, bool category = false) where T : DBDataAbstract
    {
        return 0;
    }

    public void DeleteObject(object obj)
    {
        try
        {
            _db.Delete(obj);
        }
        catch (Exception e)
        {
            Debug.LogError("Object was deleted " + obj + " " + e.StackTrace);
        }
    }

    /// <summary>
    /// Uses the same level filter as GetObjectsCount and returns the matching objects.
    /// </summary>
    public IEnumerable<T> GetAllObjects<T>() where T : DBDataAbstract
    {

        var query = _db.Query<T>();

        ParameterExpression arg1 = Expression.Parameter(typeof(T), "data");

        var left = Expression.Field(arg1, typeof(DBDataAbstract).GetField("level"));
        var right = Expression.Field(null, typeof(LevelController).GetField("currentLevel"));

        Expression filter = Expression.Equal(left, right);

        var lambda = Expression.Lambda<Func<T, bool>>(filter, arg1);

        query = query.Where<T>(lambda);

        return query;
    }

    /// <summary>
    /// This overload takes an explicit level instead of currentLevel, and the lambda captures the
    /// argument.
    /// </summary>
    public IEnumerable<T> GetAllObjects<T>(int level) where T : DBDataAbstract
    {
        var query = _db.Query<T>();
        query = query.Where<T>(data => data.level == level);
        return query;
    }
	public DBParametrData GetParamData(int param)
	{
		// DefaultIfEmpty(null) turns an empty result into a single null element, so First returns
		// null instead of throwing when the parameter is absent.
		return _db.Query<DBParametrData>().Where(data => data.paramid == param).DefaultIfEmpty(null).First();
	}

    public bool IsExistsAndFilled()
    {
        try
        {
            // Reading _db may call DBInit. The result is true only when parameter objects exist
            // for the current level, the intro row exists and no Migrated row exists; && stops at
            // the first check that fails.
            return _db != null && GetObjectsAny<DBParametrData>() && GetParamData((int)ParamsName.IntroIsWatched) != null && GetParamData((int)ParamsName.Migrated) == null;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return false;
        }
    }

    public void Close(bool migrated)
    {
        try
        {
            if (db == null)
                return;
            if (migrated)
            {
                AddObject<DBParametrData>(new DBParametrData((int)ParamsName.Migrated) { BoolValue = true });
            }
            db.Close();
            // Nulling db makes the next _db access call DBInit again.
            db = null;
        }
        catch (Exception)
        {

        }
    }
}
