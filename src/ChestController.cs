using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Places chests, boxes and keys on the map, keeps them in lists, breaks the boxes a blast reaches,
/// and saves and reloads all three through DBController.
/// </summary>
public class ChestController : Singleton<ChestController>
{
    public List<ChestBehaviour> chests = new List<ChestBehaviour>();
    public List<ChestBehaviour> chestsPrefabs = new List<ChestBehaviour>();
    /// <summary> One box prefab per BoxTypes value, in its order. </summary>
    public BoxBehaviour[] boxesPrefabs;
    public ChestProgressBar chestsProgressBar;
    public ChestWindow chestWindow;

    private readonly List<KeyBehaviour> keys = new List<KeyBehaviour>();
    private readonly List<BoxBehaviour> boxes = new List<BoxBehaviour>();

    public ChestController()
    {
        Instance = this;
    }

    /// <summary> The key still lying on the map that was placed first (the shallowest), or null. </summary>
    public KeyBehaviour GetNextKey()
    {
        return keys.FirstOrDefault();
    }

    public void Remove(KeyBehaviour key)
    {
        keys.Remove(key);
    }

    /// <summary> A key at world (x, y): held in the block when there is one, else free. </summary>
    public void SpawnKey(string guid, float x, float y, FilledBlockController block, DBDataKey data)
    {
        KeyBehaviour prefab = Singleton<InventoryItemsController>.Instance.keysPrefabs.First(k => k.ItemGUIDString == guid);
        KeyBehaviour key = (KeyBehaviour)Singleton<ItemsController>.Instance.Place(block, prefab.gameObject, new Vector2(x, y));
        data.Guid = guid;
        key.data = data;
        keys.Add(key);
    }

    public void SpawnChest(FilledBlockController block, ChestBehaviour prefab, DBDataBox data, bool isClosed)
    {
        GameObject clone = Instantiate(prefab.gameObject);
        clone.transform.position = block.Position;
        clone.SetActive(true);
        // The chest's block is not dug, and nothing else is placed in it.
        block.IsDigable = false;
        ChestBehaviour chest = clone.GetComponent<ChestBehaviour>();
        data.IsClosed = isClosed;
        chest.data = data;
        if (!isClosed)
        {
            chest.animator.Play("Open");
        }
        chests.Add(chest);
    }

    /// <summary> A box at world (x, y), buried in the block there while data.inGround. </summary>
    public void SpawnBox(int x, int y, string keyInside, DBDataBox data)
    {
        GameObject clone = Instantiate(boxesPrefabs[(int)data.type].gameObject);
        clone.transform.position = new Vector2(x, y);
        clone.SetActive(true);
        BoxBehaviour box = clone.GetComponent<BoxBehaviour>();
        box.data = data;
        box.keyInside = keyInside;
        if (data.inGround)
        {
            Singleton<MapController>.Instance.getBC(x, y, false).ContainObject = clone;
        }
        else
        {
            box.WakeUp();
        }
        boxes.Add(box);
    }

    /// <summary> Breaks the boxes lying free within range cells of center. </summary>
    public void ExplodeZone(Vector2 center, int range)
    {
        boxes.RemoveAll(box => box == null);
        foreach (BoxBehaviour box in boxes.ToList())
        {
            Vector2 offset = (Vector2)box.transform.position - center;
            if (!box.data.inGround && Mathf.Abs(offset.x) <= range + 0.5f && Mathf.Abs(offset.y) <= range + 0.5f)
            {
                boxes.Remove(box);
                box.Break();
            }
        }
    }

    public void Load()
    {
        foreach (DBDataBox data in Singleton<DBController>.Instance.GetObjects<DBDataBox>())
        {
            if (data.IsChest)
            {
                BlockController block = Singleton<MapController>.Instance.getBC((int)data.PositionX, (int)data.PositionY, false);
                SpawnChest((FilledBlockController)block, chestsPrefabs.First(c => c.ItemGUIDString == data.Guid), data, data.IsClosed);
            }
            else
            {
                SpawnBox((int)data.PositionX, (int)data.PositionY, null, data);
            }
        }
        foreach (DBDataKey data in Singleton<DBController>.Instance.GetObjects<DBDataKey>())
        {
            SpawnKey(data.Guid, data.PositionX, data.PositionY,
                Singleton<MapController>.Instance.getBC((int)data.PositionX, (int)data.PositionY, false) as FilledBlockController, data);
        }
    }

    public void Save()
    {
        chests.RemoveAll(chest => chest == null);
        boxes.RemoveAll(box => box == null);
        keys.RemoveAll(key => key == null);
        foreach (ChestBehaviour chest in chests)
        {
            chest.data.PositionX = chest.transform.position.x;
            chest.data.PositionY = chest.transform.position.y;
            Singleton<DBController>.Instance.AddObject<DBDataBox>(chest.data);
        }
        foreach (BoxBehaviour box in boxes)
        {
            box.data.PositionX = box.transform.position.x;
            box.data.PositionY = box.transform.position.y;
            Singleton<DBController>.Instance.AddObject<DBDataBox>(box.data);
        }
        foreach (KeyBehaviour key in keys)
        {
            key.data.PositionX = key.transform.position.x;
            key.data.PositionY = key.transform.position.y;
            Singleton<DBController>.Instance.AddObject<DBDataKey>(key.data);
        }
    }
}
