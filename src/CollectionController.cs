/*
 * Tracks which collectible items the player has gathered and the state of each collection shelf,
 * and persists both through DBController. Awake groups the inspector Items by their
 * AchievmentGroup, giving each collection a NotCompleted shelf entry keyed by its GUID string. It
 * then initialises the window and calls Load, which replaces those entries with saved ones and
 * replays the collected GUIDs into the window. ItemCollect and SetShelftState set
 * collectionChanged, which Save checks so that unchanged data is skipped unless a full save is
 * asked for.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CollectionController : Singleton<CollectionController>
{

    /// <summary>
    /// Null until a load finds a record or the first save builds one; after that it is reused for
    /// every save.
    /// </summary>
    private DBParametrData dataCollection;
    private DBDataSQLiteCollection deserializedDataCollcetion;
    public bool collectionChanged = false;
    public AchivementItemBehaviour[] Items;
    private Dictionary<Collection, List<AchivementItemBehaviour>> collections;
    /// <summary>
    /// GUID strings of collected items; being a set, repeated collects of the same item are
    /// ignored.
    /// </summary>
    private HashSet<string> collectedGuids;

    public CollectionsWindow window;
    public Dictionary<string, ShelfStates> ShelfStateses;
    public List<string> oldItems = new List<string>();
    public List<string> newItems = new List<string>();
    public CollectionAwardWindow awardWindow;
    public GameObject sticker;
    public AchivementItemBehaviour itemToComplete;
    public Collection[] debugCollections;
    /// <summary>
    /// Assigns the singleton as soon as the component is constructed, before Awake assigns it
    /// again.
    /// </summary>
    public CollectionController()
    {
        Singleton<CollectionController>.Instance = this;
    }

    void Awake()
    {
        Singleton<CollectionController>.Instance = this;
        collections = new Dictionary<Collection, List<AchivementItemBehaviour>>();
        collectedGuids = new HashSet<string>();
        ShelfStateses = new Dictionary<string, ShelfStates>();
        // Items with no group are skipped. The first item of each group creates its list and shelf
        // entry, so each collection gets exactly one of each.
        foreach (var behaviour in Items.Where(behaviour => behaviour.AchievmentGroup != null))
        {
            var collection = behaviour.AchievmentGroup;
            if (!collections.ContainsKey(collection))
            {
                collections.Add(collection, new List<AchivementItemBehaviour>());
                ShelfStateses.Add(collection.GetGuid().ItemGUIDString, ShelfStates.NotCompleted);
            }
            collections[collection].Add(behaviour);
        }
        window.Init();
        // Load runs after window.Init because it calls back into the window for every saved GUID.
        Load();
    }

    public void Save(bool full)
    {
        // Nothing is written when nothing changed, unless full is true.
        if (!collectionChanged && !full) return;
        var arr = new string[collectedGuids.Count];
        int iter = 0;
        foreach(var guid in collectedGuids)
        {
            arr[iter++] = guid;
        }
        // With no loaded record, a fresh COLLECTION-type parameter record is built and kept for
        // later saves.
        if (dataCollection == null)
        {
            dataCollection = new DBParametrData((int)SaveParamType.COLLECTION);
            deserializedDataCollcetion = new DBDataSQLiteCollection();
        }
        deserializedDataCollcetion.CollectionCollected = arr;
        deserializedDataCollcetion.CollectionsShelftStates = ConvertShelfStates(ShelfStateses);
        deserializedDataCollcetion.NewItems = newItems.ToArray();
        deserializedDataCollcetion.oldItems = oldItems.ToArray();
        dataCollection.SetObjectContinedObject(deserializedDataCollcetion, typeof(DBDataSQLiteCollection).ToString());
        Singleton<DBController>.Instance.AddObject<DBParametrData>(dataCollection, false);
        // Cleared only after the object is handed to DBController, so a later Save(false) skips
        // until something changes again.
        collectionChanged = false;
    }

    /// <summary>
    /// Flattens the shelf dictionary into GUID/state pairs for serialisation; an empty dictionary
    /// gives an empty array.
    /// </summary>
    public static DBDataSQLiteCollectionEntry[] ConvertShelfStates(Dictionary<string, ShelfStates> dict)
    {
        var result = new DBDataSQLiteCollectionEntry[dict.Count];
        int iter = 0;
        foreach (var pair in dict)
        {
            result[iter] = new DBDataSQLiteCollectionEntry
            {
                Guid = pair.Key,
                state = pair.Value
            };
            iter++;
        }
        return result;
    }

    /// <summary>
    /// Rebuilds the dictionary from saved pairs; Dictionary.Add throws if the same GUID appears
    /// twice in arr.
    /// </summary>
    public static Dictionary<string, ShelfStates> ConvertShelfStatesBack(DBDataSQLiteCollectionEntry[] arr)
    {
        var result = new Dictionary<string, ShelfStates>();
        for (int i = 0; i < arr.Length; i++)
        {
            result.Add(arr[i].Guid, arr[i].state);
        }
        return result;
    }

    public void NewSave(bool full)
    {
        Save(full);
    }

    public void Load()
    {
        dataCollection = Singleton<DBController>.Instance.GetParamData((int)SaveParamType.COLLECTION);
        // With no saved record, the defaults built in Awake remain.
        if (dataCollection == null) return;
        deserializedDataCollcetion = dataCollection.ObjectValue as DBDataSQLiteCollection;
        newItems = deserializedDataCollcetion.NewItems.ToList();
        oldItems = deserializedDataCollcetion.oldItems.ToList();
        for (int i = 0; i < deserializedDataCollcetion.CollectionCollected.Length; i++)
        {
            collectedGuids.Add(deserializedDataCollcetion.CollectionCollected[i]);
            window.OnCollectionUpdate(deserializedDataCollcetion.CollectionCollected[i], quest : false, fromLoad : true);
        }
        // The loaded states replace the whole dictionary. Collections missing from the save have
        // no entry until SetShelftState adds one, and GetCollectionState reports them as
        // NotCompleted meanwhile.
        ShelfStateses = ConvertShelfStatesBack(deserializedDataCollcetion.CollectionsShelftStates);
        window.SetLoadedShelfs();
    }

    public void ItemCollect(System.Guid guid, bool newItem = false)
    {
        // An item is listed as new only once and only if it was never listed as old. For example,
        // collecting the same GUID twice with newItem true adds it to newItems once.
        if (newItem && !oldItems.Contains(guid.ToString()) && !newItems.Contains(guid.ToString()))
        {
            newItems.Add(guid.ToString());
            collectionChanged = true;
        }
        // The window hears about an item only on its first collection; the second argument is the
        // quest flag.
        if (!collectedGuids.Contains(guid.ToString()))
        {
            collectedGuids.Add(guid.ToString());
            window.OnCollectionUpdate(guid.ToString(), true);
            collectionChanged = true;
        }
    }

    public void CheckAndEnableStickerIfItNeed()
    {
        // The sticker shows while any shelf is Completed and hides otherwise; Sample applies its
        // animation's current frame at once.
        if (ShelfStateses.ContainsValue(ShelfStates.Completed))
        {
            if (!sticker.gameObject.activeInHierarchy)
            {
                sticker.SetActive(true);
                sticker.GetComponent<UnityEngine.Animation>().Sample();
            }            
        }
        else if (sticker.gameObject.activeInHierarchy) 
            sticker.SetActive(false);
    }

    public List<Collection> GetCollectionsCount()
    {
        return collections.Keys.ToList();
    }

    public List<AchivementItemBehaviour> GetCollectionItems(Collection collection)
    {
        return collections[collection];
    }

    public bool IsItemCollected(string guid)
    {
        return collectedGuids.Contains(guid);
    }

    public void SetShelftState(string guid, ShelfStates state)
    {
        collectionChanged = true;
        // The indexer adds a missing key, so this also registers shelves absent from the loaded
        // data.
        ShelfStateses[guid] = state;
        if (state == ShelfStates.Awarded)
        {
            if (IngameTutorial.instance != null)
            {
                IngameTutorial.instance.OnAwardCollcetionGet();
            }
        }
    }

    /// <summary>
    /// Collects itemToComplete on the next Update after it is assigned, then clears it so the item
    /// is collected once.
    /// </summary>
    void Update()
    {
        if(itemToComplete == null) return;
        ItemCollect(itemToComplete.ItemGUID);
        itemToComplete = null;
    }

    public ShelfStates GetCollectionState(Collection collection)
    {
        if(ShelfStateses.ContainsKey(collection.GetGuid().ItemGUIDString))
            return ShelfStateses[collection.GetGuid().ItemGUIDString];
        return ShelfStates.NotCompleted;
    }

    public void DebugCollectionGet()
    {
        foreach(var collection in collections.Keys)
            GetCollectionItems(collection).ForEach(behaviour => ItemCollect(behaviour.ItemGUID, true));
    }

    public bool HaveCollectionsCompleted()
    {
        return ShelfStateses.Any(pair => pair.Value == ShelfStates.Completed);
    }

    public bool HaveAllCollectionsCompleted()
    {
        // True when every shelf is Completed or Awarded; with no shelves at all, All also returns
        // true.
        if (ShelfStateses.All(pair => pair.Value == ShelfStates.Completed || pair.Value == ShelfStates.Awarded)) { return true; }
        return false;        
    }

    public Dictionary<Collection, List<AchivementItemBehaviour>> GetCollections()
    {
        return collections;
    }
    public int GetNotCollectedCollections()
    {
        return ShelfStateses.Count(pair => pair.Value == ShelfStates.NotCompleted);
    }
}
