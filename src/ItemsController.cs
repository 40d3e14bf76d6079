using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps the item prefabs and every item spawned in the ground, in the field and in the bag; places
/// items, crystals, roll balls and useable items in blocks, and saves and reloads them through
/// DBController.
/// </summary>
public class ItemsController : Singleton<ItemsController>
{
    /// <summary> Every item prefab, found by its GUID. </summary>
    public List<ItemBehaviour> items = new List<ItemBehaviour>();
    /// <summary> The spawned items. </summary>
    public List<ItemBehaviour> Items = new List<ItemBehaviour>();
    public List<ItemBehaviour> useableItemsBehaviour = new List<ItemBehaviour>();

    /// <summary> The shell that carries a useable item in the ground. </summary>
    public GameObject useableItemPrefab;

    public Transform ItemsInBag;
    public Transform ItemsInField;

    public GameObject specialTeleport;
    public GameObject specialTeleportTop;
    public GameObject specialTeleportTopText;
    public GameObject specialQuest;
    public GameObject specialQuestTop;
    public GameObject specialQuestTopText;
    public GameObject specialCollection;
    public GameObject specialCollectionTop;
    public GameObject specialCollectionTopText;

    public AnimationClip hideByLightAnim;
    public AnimationClip showByLightAnim;

    public ItemsController()
    {
        Instance = this;
    }

    public GameObject SearchByGUID(Guid guid)
    {
        return items.First(item => item.ItemGUID == guid).gameObject;
    }

    /// <summary>
    /// Digable blocks holding nothing, in world rows -startY down to -endY, shuffled. A percentage
    /// between 0 and 1 keeps that share of the rows' cells, above 1 that many blocks, else all.
    /// </summary>
    public List<FilledBlockController> GetSpawnAbleBlocks(int startY, int endY, float percentage)
    {
        return GetSpawnAbleBlocks(startY, endY, percentage, block => true);
    }

    /// <summary> Spawnable blocks whose block below could take an admin stone. </summary>
    public List<FilledBlockController> GetSpawnAbleBlocksWithAdminOnBottom(int startY, int endY, float percentage)
    {
        return GetSpawnAbleBlocks(startY, endY, percentage, block => IsSpawnAble(Below(block)));
    }

    /// <summary> Spawnable blocks that do not stand on an admin stone. </summary>
    public List<FilledBlockController> GetSpawnAbleBlocksWithoutAdminOnBottom(int startY, int endY, float percentage)
    {
        return GetSpawnAbleBlocks(startY, endY, percentage,
            block => Below(block) == null || Below(block).ContainType != ContainObjectType.AdminStone);
    }

    private List<FilledBlockController> GetSpawnAbleBlocks(int startY, int endY, float percentage,
        Func<BlockController, bool> filter)
    {
        int count = int.MaxValue;
        if (percentage > 0 && percentage < 1)
        {
            count = (int)(MapController.MAP_WIDTH * (endY - startY) * percentage);
        }
        else if (percentage > 1)
        {
            count = (int)percentage;
        }
        IList<FilledBlockController> blocks = Singleton<Map>.Instance.GetBlocks(0, MapController.MAP_WIDTH, -startY, -endY,
            new List<int>(), block => IsSpawnAble(block) && filter(block));
        Shaker.Shake(blocks, count);
        return blocks.Take(count).ToList();
    }

    private bool IsSpawnAble(BlockController block)
    {
        return block != null && !block.IsEmpty && block.IsDigable && !block.IsContainItem;
    }

    private BlockController Below(BlockController block)
    {
        return Singleton<Map>.Instance.GetBlockController((int)block.Position.x, (int)-block.Position.y + 1);
    }

    public ItemBehaviour SpawnItem(FilledBlockController block, GameObject prefab)
    {
        ItemBehaviour item = Place(block, prefab, block.Position);
        Items.Add(item);
        return item;
    }

    /// <summary>
    /// Without a block the item is made for the bag: inactive and in no block.
    /// </summary>
    public ItemBehaviour SpawnItem(FilledBlockController block, string guid)
    {
        if (block != null)
        {
            return SpawnItem(block, SearchByGUID(new Guid(guid)));
        }
        GameObject clone = Instantiate(SearchByGUID(new Guid(guid)));
        clone.SetActive(false);
        ItemBehaviour item = clone.GetComponent<ItemBehaviour>();
        Items.Add(item);
        return item;
    }

    /// <summary> Spawns an item lying free in the field at position, holding count. </summary>
    public ItemBehaviour SpawnFreeItem(string guid, Vector3 position, int count)
    {
        ItemBehaviour item = Place(null, SearchByGUID(new Guid(guid)), position);
        item.SetCount(count);
        item.EnableText();
        Items.Add(item);
        return item;
    }

    public void SpawnCrystal(FilledBlockController block)
    {
        SpawnItem(block, items.First(item => item.isCrystalItem).gameObject);
    }

    public void SpawnRollBall(FilledBlockController block)
    {
        SpawnItem(block, items.First(item => item.isRollBallItem).gameObject);
    }

    /// <summary> Buries a useable item (a scroll, a beacon...) in the block, in its shell. </summary>
    public void SpawnUseableItemsInBlock(AbstractItem useable, FilledBlockController block)
    {
        SpawnUseableItem(useable, block, block.Position);
    }

    private ItemBehaviour SpawnUseableItem(AbstractItem useable, FilledBlockController block, Vector3 position)
    {
        ItemBehaviour item = Place(block, useableItemPrefab, position);
        item.IsUseableItem = true;
        item.InitAsUseable(useable);
        useableItemsBehaviour.Add(item);
        return item;
    }

    /// <summary> A clone in the field: held in the block when there is one, else free. </summary>
    public ItemBehaviour Place(FilledBlockController block, GameObject prefab, Vector3 position)
    {
        GameObject clone = Instantiate(prefab);
        clone.transform.position = position;
        clone.transform.parent = ItemsInField;
        clone.SetActive(true);
        ItemBehaviour item = clone.GetComponent<ItemBehaviour>();
        if (block == null)
        {
            item.SetIsContainedFalse(true);
            return item;
        }
        item.SetIsContainedTrue(block);
        block.ContainObject = clone;
        block.ContainType = ContainObjectType.Item;
        return item;
    }

    /// <summary>
    /// Respawns the saved items: a buried one in its block, any other free where it lay.
    /// </summary>
    public void LoadIfPossible()
    {
        if (!Singleton<DBController>.Instance.GetObjectsAny<DBDateItem>())
        {
            return;
        }
        foreach (DBDateItem data in Singleton<DBController>.Instance.GetObjects<DBDateItem>())
        {
            FilledBlockController block = data.State != ItemBehaviour.ItemState.Underground ? null :
                Singleton<MapController>.Instance.getBC((int)data.PositionX, (int)data.PositionY, false) as FilledBlockController;
            Vector2 position = new Vector2(data.PositionX, data.PositionY);
            ItemBehaviour item;
            if (data.ItemType == ItemsTypes.Useable)
            {
                item = SpawnUseableItem(Singleton<UseableItemController>.Instance.GetItem(data.Guid).GetComponent<AbstractItem>(),
                    block, position);
            }
            else if (block != null)
            {
                item = SpawnItem(block, SearchByGUID(new Guid(data.Guid)));
            }
            else
            {
                item = SpawnFreeItem(data.Guid, position, 1);
            }
            item.DbData = data;
        }
    }

    /// <summary>
    /// Writes the items still in the ground or in the field; items in the bag or on their way to
    /// it are kept by the bag. Without full, buried items, which never move, are skipped.
    /// </summary>
    public void Save(bool full)
    {
        Items.RemoveAll(item => item == null);
        useableItemsBehaviour.RemoveAll(item => item == null);
        foreach (ItemBehaviour item in Items.Concat(useableItemsBehaviour))
        {
            if (item.state == ItemBehaviour.ItemState.InBag || item.state == ItemBehaviour.ItemState.IsFlyingToBag
                || item.state == ItemBehaviour.ItemState.IsSelling)
            {
                continue;
            }
            if (full || item.state != ItemBehaviour.ItemState.Underground || item.DbData == null)
            {
                item.Save();
            }
        }
    }

    public void SaveFull()
    {
        Save(true);
    }
}
