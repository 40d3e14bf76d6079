/*
 * Manages the game's save database. InitDB brings up the old SQO store and the SQLite store, and
 * when only the old store holds data it copies every record type into SQLite through
 * DBToDBMigration. During play, other code queues removed blocks, removed objects and changed cell
 * positions in three lists. Save (run every ten seconds by AutoSave), SaveOnExit (on app pause)
 * and SaveFull flush those lists and then ask each game controller to write its own state. Writes
 * are grouped between StartTransaction and FinishTransaction, and the autoSavingNow flag keeps a
 * pause-time save from starting during an autosave.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Siaqo;
using NorbeLor.Tunnel;

public class DBController : Singleton<DBController> 
{
	public bool ClearOnStart;

	/// <summary>
	/// Stored version from the last run, parsed by ParseVersion in SaveCurrentVersion. It stays 0
	/// until that method finds a stored value, and CUR_VERSION is set only in that same branch.
	/// </summary>
	public static int PRE_VERSION;

	public static int CUR_VERSION;
		
	/// <summary>
	/// The auto saving now.
	/// </summary>
	public bool autoSavingNow;
	bool debugstop;

	public bool pauseTest;

	/// <summary>
	/// Cached VERSION parameter, filled once by CheckVersion and read by GetGameVersion.
	/// </summary>
	DBParametrData versionData;

	/// <summary>
	/// A chunk holds CHUNK_SIDE_SIZEX by CHUNK_SIDE_SIZEY cells, 4 × 5 = 20. This sizes
	/// ChunkData.cells and bounds the migration loops.
	/// </summary>
	public const int CHUNK_SIDE_SIZEX = 4;
	public const int CHUNK_SIDE_SIZEY = 5;
	public const int CHUNK_COUNT_X = 13;
	public const int CHUNK_COUNT_Y = 18;

	/// <summary>
	/// Pending work gathered between saves. Save and SaveOnExit apply all three lists inside one
	/// transaction and then clear them.
	/// </summary>
	public List<DBDataUBlock> deleteBlocksInNext = new List<DBDataUBlock>();
	public List<DBDataAbstract> deleteObjectsInNext = new List<DBDataAbstract>();
	
	/// <summary>
	/// Cell positions whose block must be rewritten. AddToChangeList keeps each position at most
	/// once.
	/// </summary>
	public List<Vector2> changeBlocksInNext = new List<Vector2>();

	public DBController()
	{
		Instance = this;
	}
	
	#region DB Methods
	/// <summary>
	/// Runs as a coroutine. Each yield return null gives Unity a frame between the heavy steps.
	/// </summary>
	public IEnumerator InitDB()
	{
		bool sqoReady = true;
		try
		{
			// A throw here is logged and counted as not ready. The migration below is then
			// skipped, but SQLite setup still runs.
			sqoReady = SQOController.Instance.DBInit();
		}
		catch(System.Exception e)
		{
			Debug.LogException(e);
			sqoReady = false;
		}

		yield return null;

		try
		{
			SQLiteController.Instance.Init();
		}
		catch(System.Exception e)
		{
			Debug.LogException(e);
			// Nothing after this can run without SQLite, so the coroutine ends here and the SQO
			// store is left open.
			yield break;
		}

		yield return null;

		bool closeSQOMigrated = false;
		// Migration runs only when the old store has data and the new one is still empty, so a
		// launch after a finished migration does not copy again.
		if(sqoReady && SQOController.Instance.IsExistsAndFilled() && !SQLiteController.Instance.IsExistsAndFilled())
		{
			yield return DBToDBMigration();
			closeSQOMigrated = true;
		}
		
		//close SQO controller
		try
		{
			// The flag tells SQO whether its data was just copied over. A failure here is only
			// logged.
			SQOController.Instance.Close(closeSQOMigrated);
		}
		catch(System.Exception e)
		{
			Debug.LogError(e);
		}
	}

	/// <summary>
	/// Compares the app version with the one stored under the SaveController.CUR_VERSION parameter
	/// key. When the app is newer it fires the new-version hook and stores the current version
	/// string.
	/// </summary>
	public void SaveCurrentVersion()
	{
		DBParametrData pData = GetParamData(SaveController.CUR_VERSION);
		if(pData != null)
		{
			//загружается
			PRE_VERSION = ParseVersion(pData.StringValue); // достать из бд
			// For example, a stored 1.2.3 parses to 123 and an app 1.3.0 to 130, so 123 < 130
			// triggers the hook and overwrites the stored string.
			CUR_VERSION = ParseVersion(Application.version);
			if(PRE_VERSION < CUR_VERSION)
			{
				SocialWindowsController.instance.OnNewVersionStart();

				pData.StringValue = Application.version.ToString();
				AddObject<DBParametrData>(pData);
			}
		}
		else
		{
			//новая игра
			AddObject<DBParametrData>(new DBParametrData(SaveController.CUR_VERSION) { StringValue = Application.version.ToString() });
			// With no stored version this is a new save. The hook still fires when the app version
			// differs from GetGameVersion, which returns 0 for app versions whose digits parse
			// below 1350.
			if (ParseVersion(Application.version.ToString()) != GetGameVersion())
			{
				SocialWindowsController.instance.OnNewVersionStart();
			}
		}

	}
	
	/// <summary>
	/// Drops the SQLite database and copies every record from SQO into it inside one transaction.
	/// Chunk cells become DBDataUBlock rows, collection parameters change shape, and the
	/// map-version parameter is replaced by a fresh one.
	/// </summary>
	IEnumerator DBToDBMigration()
	{
		int stage = 0;

		StartTransaction();
		SQLiteController.Instance.DropDB();

		IEnumerable<ChunkData> chunks = SQOController.Instance.GetAllObjects<ChunkData>();
		List<DBDataUBlock> newBlocks = new List<DBDataUBlock>();
		int chunksCounter = 0;
		foreach (ChunkData chunk in chunks)
		{
		    for (int y = 0; y < CHUNK_SIDE_SIZEY; ++y)
	        {
	            for (int x = 0; x < CHUNK_SIDE_SIZEX; ++x)
	            {
	                // Cells are stored column by column: x = 2, y = 3 gives index 2 * 5 + 3 = 13,
	                // within the 20 cells of a chunk.
	                DBDataBlock block = chunk.cells[x * CHUNK_SIDE_SIZEY + y];
				
	                DBDataUBlock newblock = new DBDataUBlock();
					
	                newblock.PositionY = block.PositionY;
	                newblock.PositionX = block.PositionX;

	                // Filled cells keep their dig flag. Any other cell is cast to DBDataEmptyBLock
	                // and becomes an empty, undiggable block carrying its flags and random
	                // sprites.
	                if (block is DBDataFilledBlock)
	                {
	                    newblock.IsDigable = block.IsDigable;
	                }
	                else
	                {
	                    newblock.IsDigable = false;
	                    newblock.BlockType = BlockType.EMPTY;

	                    newblock.Flags = (block as DBDataEmptyBLock).Flags;
	                    newblock.RndSprites = (block as DBDataEmptyBLock).RndSprites;
	                }
	                newBlocks.Add(newblock);
	            }
	        }

			// Checked before the increment, so a frame is yielded after chunks 0, 2, 4 and so on.
			if(chunksCounter % 2 == 0)
				yield return null;
		
			chunksCounter++;
		}
		
		// All converted blocks are written after the loop, straight to SQLiteController instead of
		// through AddObject.
		foreach(DBDataUBlock block in newBlocks)
			SQLiteController.Instance.AddObject<DBDataUBlock>(block);
		
		yield return null;
		
		stage = 1;
		
		IEnumerable<DBAchievementData> achievements = SQOController.Instance.GetAllObjects<DBAchievementData>();
		foreach (DBAchievementData ac in achievements)
		{
			if (ac != null)
			{
				// -1 marks a record as not stored in SQLite, matching the OID > 0 test that Save
				// uses before deleting.
				ac.OID = -1;
				AddObject<DBAchievementData>(ac);
			}
		}
		
		yield return null;
		
		stage = 2;
		
		IEnumerable<DBDataBox> boxes = SQOController.Instance.GetAllObjects<DBDataBox>();
		foreach (DBDataBox box in boxes)
		{
			if (box != null)
			{
				box.OID = -1;
				AddObject<DBDataBox>(box);
			}
		}
		
		yield return null;
		
		stage = 3;
		
		IEnumerable<DBDataEnemy> enemies = SQOController.Instance.GetAllObjects<DBDataEnemy>();
		foreach (DBDataEnemy enemy in enemies)
		{
			if (enemy != null)
			{
				enemy.OID = -1;
				AddObject<DBDataEnemy>(enemy);
			}
		}

		stage = 4;
		
		yield return null;
		
		IEnumerable<DBDataKey> keys = SQOController.Instance.GetAllObjects<DBDataKey>();
		foreach (DBDataKey key in keys)
		{
			if (key != null)
			{
				key.OID = -1;
				AddObject<DBDataKey>(key);
			}
		}
		
		yield return null;
		
		stage = 5;
		
		IEnumerable<DBDataPortal> portal = SQOController.Instance.GetAllObjects<DBDataPortal>();
		foreach (DBDataPortal port in portal)
		{
			port.OID = -1;
			// Portals are not added as their own records. Each is wrapped in a PORTAL parameter
			// together with its type name.
			DBParametrData pData = new DBParametrData((int)SaveParamType.PORTAL);
			
			pData.SetObjectContinedObject(port, typeof(DBDataPortal).ToString());
			AddObject<DBParametrData>(pData);
		}
		
		yield return null;
		
		stage = 6;
		
		IEnumerable<DBDataStone> stones = SQOController.Instance.GetAllObjects<DBDataStone>();
		foreach (DBDataStone stone in stones)
		{
			if(stone != null)
			{
				stone.OID = -1;
				AddObject<DBDataStone>(stone);
			}
		}
		
		yield return null;
		
		stage = 7;
		
		IEnumerable<DBDataUseableItem> useable = SQOController.Instance.GetAllObjects<DBDataUseableItem>();
		foreach (DBDataUseableItem use in useable)
		{
			if(use != null)
			{
				use.OID = -1;
				AddObject<DBDataUseableItem>(use);
			}
		}
		
		yield return null;
		
		stage = 8;
		
		IEnumerable<DBDateItem> items = SQOController.Instance.GetAllObjects<DBDateItem>();
		foreach (DBDateItem item in items)
		{
			if(item != null)
			{
				item.OID = -1;
				AddObject<DBDateItem>(item);
			}
		}
		
		yield return null;
		
		stage = 9;
		
		IEnumerable<DBParametrData> parameters = SQOController.Instance.GetAllObjects<DBParametrData>();
		foreach (DBParametrData p in parameters)
		{
			if(p != null)
			{
				p.OID = -1;
				if ((SaveParamType)p.paramid == SaveParamType.COLLECTION)
				{ 
					DBParametrData newData = p;

					// The old collection keeps shelf states in a Dictionary, while the SQLite form
					// stores them as an array of Guid/state entries built by ConvertShelfStates.
					// The same parameter object is reused, so its paramid stays COLLECTION.
					DBDataCollection t = (DBDataCollection)p.ObjectValue;

					DBDataSQLiteCollection newCol = new DBDataSQLiteCollection();
					newCol.CollectionCollected = t.CollectionCollected;
					newCol.NewItems = t.NewItems;
					newCol.oldItems = t.oldItems;
					newCol.CollectionsShelftStates = CollectionController.ConvertShelfStates(t.CollectionsShelftStates);
					
					newData.SetObjectContinedObject(newCol, typeof(DBDataSQLiteCollection).ToString());
					AddObject<DBParametrData>(newData);
				}
				else if((SaveParamType)p.paramid == SaveParamType.MAP_VERSION)
				{
					continue; //Не иммитируем версию БД
				}
				else
				{
					// Other parameters re-store their object value under its runtime type name.
					// Those without an object value are added as they are.
					if (p.ObjectValue != null)
						p.SetObjectContinedObject(p.ObjectValue, p.ObjectValue.GetType().ToString());

					AddObject<DBParametrData>(p);
				}
			}
		}

		// Written directly after the loop, so the migrated database holds a single MAP_VERSION
		// parameter, and it is marked true.
		SQLiteController.Instance.AddObject<DBParametrData>(new DBParametrData((int)SaveParamType.MAP_VERSION) { BoolValue = true });
		
		// Commits without the GC option, then forces a collection. The loop below holds the
		// coroutine until SQLiteController.Commiting turns false, so InitDB resumes only after the
		// commit ends.
		FinishTransaction(false);

		System.GC.Collect();
		
		while(SQLiteController.Commiting)
			yield return null;
	}
	#endregion
	
	public void StartAutoSave()
	{
		StartCoroutine("AutoSave");
	}
	
	/// <summary>
	/// Runs Save every 10 seconds. While DogBehaviour.instance is in the Dig state it skips the
	/// save and checks again each second, returning to 10 seconds after a save.
	/// </summary>
	IEnumerator AutoSave()
	{
		float waitPause = 10f;
		while (true)
		{
			yield return new WaitForSeconds(waitPause);

			if (DogBehaviour.instance.state == MovementState.Dig)
			{
				waitPause = 1f;
				continue;
			}

			// Set before Save so OnApplicationPause skips its own save while this one runs. Save
			// clears it after the commit finishes.
			autoSavingNow = true;
			yield return Save();
			waitPause = 10f;
		}
	}
	
	#region DataBase Controller dedicated

	public bool GetObjectsAny<T>() where T : DBDataAbstract
	{
		return SQLiteController.Instance.GetObjectsAny<T>();
	}

	public IEnumerable<T> GetObjects<T>() where T : DBDataAbstract
	{
		return SQLiteController.Instance.GetObjects<T>();
	}
	public DBParametrData GetParamData(int param)
	{
		return SQLiteController.Instance.GetParamData(param);
	}
	
	/// <summary>
	/// Writes through SQLiteController and returns the object's OID as it stands afterwards. data
	/// must derive from DBDataAbstract; otherwise the as cast yields null and reading OID throws
	/// NullReferenceException.
	/// </summary>
	public int AddObject<T>(object data, bool category = false) where T : DBDataAbstract
	{
		SQLiteController.Instance.AddObject<T>(data);
		return (data as DBDataAbstract).OID;
	}
	
	public void DeleteObject(object obj)
	{
		SQLiteController.Instance.DeleteObject(obj);
	}
	
	/// <summary>
	/// Also wipes all PlayerPrefs. Any exception is logged and swallowed, so callers cannot tell
	/// whether the wipe happened.
	/// </summary>
	public void DropDB(bool fromPausePanel = false)
	{
		
		try
		{
			PlayerPrefs.DeleteAll();
			SQLiteController.Instance.DropDB();
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
		}
	}
	#endregion
	
	#region List Controll
	/// <summary>
	/// Null blocks are kept here and skipped when Save and SaveOnExit apply the list. DBDataUBlock
	/// derives from DBDataAbstract (per the AddObject constraint), so a DBDataUBlock argument binds
	/// to this overload.
	/// </summary>
	public void AddToDeletableList(DBDataUBlock v)
	{
		deleteBlocksInNext.Add(v);
	}
	
	/// <summary>
	/// Null objects are dropped here. The rest are deleted at the next save only if their OID is
	/// above 0.
	/// </summary>
	public void AddToDeletableList(DBDataAbstract v)
	{
		if(v == null)
			return;
		deleteObjectsInNext.Add(v);
	}

	/// <summary>
	/// Adds to change list.
	/// </summary>
	/// <param name="v">V.</param>
	public void AddToChangeList(Vector2 v)
	{
		// Matches both components exactly as floats, found by a linear scan of the pending list.
		bool alreadyChanging = changeBlocksInNext.Any((d) => { return d.x == v.x && d.y == v.y; });
		if(alreadyChanging)
			return;

		changeBlocksInNext.Add(v);
	}
	#endregion

	/// <summary>
	/// Saves every controller's full state, yielding progress values from 90 to 95 for the caller
	/// to show between steps. Afterwards it restores the time scale, marks the map loaded, yields
	/// 95 a hundred more times, rebuilds walls, colliders and pathfinding, writes MAP_VERSION and
	/// starts AutoSave. It opens no transaction of its own.
	/// </summary>
	public IEnumerator<int> SaveFull()
	{		
		// Keeps OnApplicationPause from saving while this runs; cleared near the end.
		autoSavingNow = true;
		int exceptionCount = 0;

		yield return 90;

		float oldTimescale = Time.timeScale;
		
		ItemsController.Instance.SaveFull();
		yield return 91;
		
		BagController.Instance.Save(true);
		yield return 91;
	
		TunnelsController.Instance.Save();
		yield return 91;
		
		CollectionController.Instance.Save(true);
		yield return 91;
	
		MoneyController.Instance.Save();
		yield return 91;
		
		CrystalController.Instance.Save();
		
		RollController.instance.NewSave();
		yield return 92;
		
		FoodController.Instance.Save();
		yield return 92;
		
		DeathContoller.Instance.NewSave();
		yield return 92;
		
		EnergyController.Instance.Save();
		yield return 93;
		
		HealthController.Instance.Save();
		yield return 93;
		
		SleepController.Instance.Save();
		yield return 94;
		
		EnemiesController.Instance.NewSave(true);
		yield return 94;
		
		UseableItemController.Instance.Save();
		yield return 95;
		
		StonesController.Instance.Save(true);
		yield return 95;
		
		ChestController.Instance.Save();
		yield return 95;
		
		InventoryItemsController.Instance.Save(true);
		
		PortalController.instance.Save();
		
		AchievementsController.instance.Save();
		
		if (DailyBonusController.instance != null)
		{
			DailyBonusController.instance.Save();
		}

		FrameTutorialController.Instance.Save();
		
		ActionsController.Instance.Save();

		yield return 95;
		
		Time.timeScale = oldTimescale;
		
		LoadingScreen.loadedMap = true;

		
		// A hundred more yields come before the wall, collider and pathfinding steps below.
		for (int i = 0; i < 100; i++)
			yield return 95;

		//Вызываем только после сейва динозавра
		AdminWallController.Instance.SpawnWalls();
		
		MapController.Instance.UpdateTopCollidersInfo();
		CellPathfind.Instance.Init();
		// This MAP_VERSION parameter carries only default values.
		AddObject<DBParametrData>(new DBParametrData((int)SaveParamType.MAP_VERSION));

		// Forces normal speed after the earlier restore of the saved time scale.
		Time.timeScale = 1f;
		autoSavingNow = false;

		// From here on, Save runs every ten seconds through AutoSave.
		DBController.Instance.StartAutoSave();
	}

    /// <summary>
    /// Applies pending deletes and changed blocks, clears the three lists, then lets each
    /// controller write. Where SaveFull passes true, controllers get false here. It commits with
    /// the GC option and waits until the commit ends before clearing autoSavingNow.
    /// </summary>
    public IEnumerator Save()
    {
        StartTransaction();

        int exceptionCount = 0;

        float oldTimescale = Time.timeScale;

        //Sets to DB
        #region Set To DB
            if (deleteBlocksInNext.Any())
            {
                for (int index = 0; index < deleteBlocksInNext.Count; index++)
                {
                    if (deleteBlocksInNext[index] != null)
                    if (deleteBlocksInNext[index] != null)
                        DeleteObject(deleteBlocksInNext[index]);
                }
            }

            for (int i = 0; i < changeBlocksInNext.Count; i++)
            {
                // Each queued position is looked up again, so the stored row is the block's state
                // at save time, not when it was queued.
                BlockController block = MapController.Instance.getBC(changeBlocksInNext[i]);
                if (block.IsTopDoor)
                    AddObject<DBDataUBlock>(block.Element);
                else
                    AddObject<DBDataUBlock>(block.Element);
            }

        for (int i = 0; i < deleteObjectsInNext.Count; i++)
        {
            // Each delete has its own try, so a failure is logged and the rest still run. Objects
            // with OID 0 or below are skipped.
            try
            {
                if (deleteObjectsInNext[i].OID > 0)
                {
                    DeleteObject(deleteObjectsInNext[i]);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }

        // Cleared before the controllers write, so anything queued from here on waits for the next
        // save.
        deleteBlocksInNext.Clear();
        deleteObjectsInNext.Clear();
        changeBlocksInNext.Clear();
        #endregion


        yield return null;

        ItemsController.Instance.Save(false);
        CollectionController.Instance.Save(false);

        yield return null;

        BagController.Instance.Save(false);
        MoneyController.Instance.Save();
        CrystalController.Instance.Save();
        RollController.instance.NewSave();
        FoodController.Instance.Save();
        DeathContoller.Instance.NewSave();
        EnergyController.Instance.Save();
        HealthController.Instance.Save();
        SleepController.Instance.Save();
        EnemiesController.Instance.NewSave(false);
        UseableItemController.Instance.Save();
        StonesController.Instance.Save(false);
        ChestController.Instance.Save();
        InventoryItemsController.Instance.Save(false);
        PortalController.instance.Save();

        PlayerController.Instance.NewSave();
        ScareController.Instance.Save();
        LightController.Instance.Save();

        WearController.Instance.Save(false);

        AchievementsController.instance.Save();
        MapController.Instance.SaveDino();

        ActionsController.Instance.Save();

        if (DailyBonusController.instance != null)
        {
            DailyBonusController.instance.Save();
        }
        
        FrameTutorialController.Instance.Save();

        yield return null;
        // Commits with the GC option. The loop after it keeps autoSavingNow set until the commit
        // is over.
        FinishTransaction(true);

        while (SQLiteController.Commiting)
            yield return null;

        autoSavingNow = false;
    }

    /// <summary>
    /// Saves synchronously when the app is paused, with no yields, so everything finishes within
    /// the pause callback. It applies the pending lists like Save, lets the controllers write, and
    /// commits without waiting for Commiting to clear.
    /// </summary>
    public void SaveOnExit()
    {
        #region Fix Old And New Dig Coords
        // Runs before the transaction so dig coordinates are settled before blocks are written.
        Map.Instance.FixSaveOnDig();
        #endregion

        StartTransaction();

        #region Sets To DB
        if (deleteBlocksInNext.Any())
        {
            foreach (DBDataUBlock v in deleteBlocksInNext)
            {
                if(v != null)
                DeleteObject(v);
            }
        }
        foreach (Vector2 v in changeBlocksInNext)
        {
            BlockController block = MapController.Instance.getBC(v);
            if (block.IsTopDoor)
                AddObject<DBDataUBlock>(block.Element);
            else
                AddObject<DBDataUBlock>(block.Element);
        }
        foreach (var v in deleteObjectsInNext)
        {
            try
            {
                if (v.OID > 0)
                {
                    if (v == null)
                        continue;
                    DeleteObject(v);
                    // Marks the object as no longer stored after the delete.
                    v.OID = -1;
                }
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }

        deleteBlocksInNext.Clear();
        deleteObjectsInNext.Clear();
        changeBlocksInNext.Clear();
        #endregion

        // Unlike Save, items are written with true here.
        ItemsController.Instance.Save(true);
        BagController.Instance.Save(false);
        CollectionController.Instance.Save(false);
        MoneyController.Instance.Save();

        CrystalController.Instance.Save();
        if (RollController.instance!=null)
        RollController.instance.NewSave();
        FoodController.Instance.Save();
        DeathContoller.Instance.NewSave();
        EnergyController.Instance.Save();
        HealthController.Instance.Save();
        SleepController.Instance.Save();
        EnemiesController.Instance.NewSave(false);
        UseableItemController.Instance.Save();
        StonesController.Instance.Save(false);
        ChestController.Instance.Save();
        InventoryItemsController.Instance.Save(false);
        PortalController.instance.Save();

        PlayerController.Instance.NewSave();
        AchievementsController.instance.Save();

        PortalController.instance.Save();

        PlayerController.Instance.NewSave();
        ScareController.Instance.Save();
        LightController.Instance.Save();

        WearController.Instance.Save(false);
        FrameTutorialController.Instance.Save();
        MapController.Instance.SaveDino();
        ActionsController.Instance.Save();

        if (DailyBonusController.instance != null)
        {
            DailyBonusController.instance.Save();
        }

        autoSavingNow = false;

        FinishTransaction(false);
    }

    #region Serialize
    /// <summary>
    /// Builds a new XmlSerializer for T on each call and returns the result as object, which the
    /// caller casts.
    /// </summary>
    public static System.Object DeserializeObject<T>(string toDeserialize)
    {
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
        StringReader textReader = new StringReader(toDeserialize);
        return xmlSerializer.Deserialize(textReader);
    }

    public static System.Object DeserializeObject(string toDeserialize, System.Type type)
    {
        // Passes String and Single as extra known types alongside the given type.
        XmlSerializer xmlSerializer = new XmlSerializer(type, new System.Type[] { type, typeof(System.String), typeof(System.Single) });
        StringReader textReader = new StringReader(toDeserialize);
        return xmlSerializer.Deserialize(textReader);
    }

    public static string SerializeObject<T>(T toSerialize)
    {
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(T), new System.Type[] { typeof(T), typeof(System.String), typeof(System.Single) });
        StringWriter textWriter = new StringWriter();
        xmlSerializer.Serialize(textWriter, toSerialize);
        return textWriter.ToString();
    }

    /// <summary>
    /// Unlike the generic overload, this one passes no extra types.
    /// </summary>
    public static string SerializeObject(System.Object toSerialize, System.Type type)
    {
        XmlSerializer xmlSerializer = new XmlSerializer(type);
        StringWriter textWriter = new StringWriter();
        xmlSerializer.Serialize(textWriter, toSerialize);
        return textWriter.ToString();
    }

    #endregion

    /// <summary>
    /// Saves only when the app goes to the background. It also requires that the map exists and
    /// that no autosave, load or SQLite commit is in progress, so no second transaction opens on
    /// top of a running one.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            if(MapController.Instance == null)
                return;

            if (autoSavingNow)
                return;

            if(LoadingScreen.IS_LOADING_NOW)
                return;

            if(SQLiteController.Commiting)
                return;

            SaveOnExit();
        }
    }
    /// <summary>
    /// Every StartTransaction in this class is paired with a FinishTransaction in the same method.
    /// </summary>
    public void StartTransaction()
    {
        SQLiteController.Instance.BeginTransaction();
    }

    public void FinishTransaction(bool withGC)
    {
        SQLiteController.Instance.CommitTransaction(withGC);
    }

    #region VersionControl
    void CheckVersion()
    {
        if (versionData != null)
            return;

        versionData = DBController.Instance.GetParamData((int)SaveParamType.VERSION);
        if (versionData == null)
        {
            versionData = new DBParametrData((int)SaveParamType.VERSION);

            string str = Application.version.Trim();
            str = str.Replace(".", string.Empty);
            int value = int.Parse(str);
            if (value < 1350)
                versionData.IntValue = 0;
            else
                versionData.IntValue = value;

            AddObject<DBParametrData>(versionData);
        }
    }

    /// <summary>
    /// Strips dots and parses the digits, so 1.2.10 becomes 1210. A letter suffix makes int.Parse
    /// throw FormatException.
    /// </summary>
    int ParseVersion(string version)
    {
        version = version.Trim();
        version = version.Replace(".", string.Empty);
        return int.Parse(version);
    }

    /// <summary>
    /// CheckVersion always leaves versionData set, so the recursive call returns on its first
    /// check.
    /// </summary>
    public int GetGameVersion()
    {
        if (versionData == null)
        {
            CheckVersion();
            return GetGameVersion();
        }
        return versionData.IntValue;
    }
    #endregion
}

/// <summary>
/// Chunk record from the old SQO store. cells holds 20 blocks indexed x * 5 + y.
/// </summary>
public class ChunkData : DBDataAbstract
{
    [Sqo.Attributes.Index]
	public int x;
    [Sqo.Attributes.Index]
    public int y;

    public DBDataBlock[] cells;

    public ChunkData()
        : base(LevelController.currentLevel)
    {
        cells = new DBDataBlock[DBController.CHUNK_SIDE_SIZEX * DBController.CHUNK_SIDE_SIZEY];
    }
}

/// <summary>
/// Integer grid pair. The empty constructor lets serializers that need a parameterless one, such as
/// XmlSerializer, create instances.
/// </summary>
[System.Serializable]
public class Vector2D
{
    public int x, y;
    public Vector2D()
    {

    }
    public Vector2D(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}

#region Сlasses for SD
[System.Serializable]
public class DBBagData
{
    public string[] ItemsInBag;
}

/// <summary>
/// Collection shape used in the old store. XmlSerializer cannot serialize its Dictionary member.
/// </summary>
[System.Serializable]
public class DBDataCollection
{
    public string[] CollectionCollected;
    public Dictionary<string, ShelfStates> CollectionsShelftStates;
    public string[] NewItems;
    public string[] oldItems;
}

/// <summary>
/// SQLite form of DBDataCollection, with the shelf-state dictionary flattened into entries. The
/// migration fills it.
/// </summary>
[System.Serializable]
public class DBDataSQLiteCollection
{
    public string[] CollectionCollected;
    public DBDataSQLiteCollectionEntry[] CollectionsShelftStates;
    public string[] NewItems;
    public string[] oldItems;
}

[System.Serializable]
public class DBDataSQLiteCollectionEntry
{
    public string Guid;
    public ShelfStates state;
}

#endregion

/// <summary>
/// Tunnel record that builds its own SQL fragments and reads itself back from a SqliteDataReader
/// column by column.
/// </summary>
[System.Serializable]
public class DBDataTunnel: DBDataAbstract
{
    public enum TunnelClass
    {
        manager,
        gate
    }

	public TunnelType tunnelType;
	public float positionX;
	public float positionY;

    public TunnelClass tunnelClass;
    public string byedTypes;

    public DBDataTunnel()
        : base(LevelController.currentLevel)
    {
    }

    public override void Fill(Mono.Data.Sqlite.SqliteDataReader reader)
    {
        base.Fill(reader);

        // Columns 2 to 6 follow the base columns. The type goes through byte, so a stored 258
        // reads back as 2.
        tunnelType = (TunnelType)((byte)reader.GetInt32(2));
        positionX = reader.GetFloat(3);
        positionY = reader.GetFloat(4);
        tunnelClass = (TunnelClass)reader.GetInt32(5);
        byedTypes = reader.GetString(6);
    }


    public override string ReadyToFillParamsStringQueryPart
    {
        get
        {
            // Numbering starts at {1} because UpdateParamsStringQueryPart passes level as argument
            // 0.
            return base.ReadyToFillParamsStringQueryPart + "Type = {1}, PositionX = {2}, PositionY = {3}, Class = {4}, ByedTypes = '{5}'";
        }
    }

    public override string UpdateParamsStringQueryPart
    {
        get
        {
			// InvariantCulture keeps a '.' decimal point, so 1.5 never becomes 1,5, which would
			// split into two SQL values.
			return string.Format(CultureInfo.InvariantCulture, ReadyToFillParamsStringQueryPart, this.level, (int)((byte)tunnelType), positionX, positionY, (int)tunnelClass, EscapeQuotes(byedTypes));
        }
    }

    public override string ParamsListStringQueryPart
    {
        get
        {
            // Column order here must match the values in ParamsFillListStringQueryPart and the
            // reader indexes in Fill.
            return base.ParamsListStringQueryPart + "Type, PositionX, PositionY, Class, ByedTypes";
        }
    }

    public override string ParamsFillListStringQueryPart
    {
        get
        {
            return string.Format(CultureInfo.InvariantCulture, base.ParamsFillListStringQueryPart + "{0}, {1}, {2}, {3}, '{4}'", (int)((byte)tunnelType), positionX, positionY, (int)tunnelClass, EscapeQuotes(byedTypes));
        }
    }

    /// <summary>
    /// Doubles single quotes for SQL literals, so it's becomes it''s. Null stays null, and
    /// string.Format writes it as empty, giving ''.
    /// </summary>
    static string EscapeQuotes(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }
}
