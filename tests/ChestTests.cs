/*
 * Checks that ItemsController saves and reloads items: one item is spawned into a map block, one
 * lies free, both are saved, then every live item is destroyed and the block emptied, and loading
 * must bring back both with their states and positions. The scene is built in order: database
 * components first, then the map and its controller, then the items controller with the bone as
 * its only prefab entry, and last the block, registered on the map.
 */
using System.IO;
using System.Reflection;
using ExEvent;
using UnityEngine;
using Xunit;

public class ChestTests
{
    const string BoneGuid = "d3b07384-d9a0-4c9b-8a0d-2f5c3c1e9a11";

    [Fact]
    public void SavedItemsComeBackInTheirBlockAndWhereTheyLay()
    {
        EngineHost.Reset();
        // Clears the EventDispatcher's static instance by reflection, so a dispatcher left by an
        // earlier test in the same process does not carry over its subscribers.
        typeof(EventDispatcher).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // A fresh folder for each run keeps the SQLite save of an earlier run out of this one.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "chest-test-" + System.Guid.NewGuid());
        Directory.CreateDirectory(Application.persistentDataPath);
        ItemsController items = null;
        ItemBehaviour bone = null;
        FilledBlockController block = null;
        EngineHost.LoadScene(() =>
        {
            GameObject db = new GameObject("DB");
            db.AddComponent<SQLiteController>().Init();
            db.AddComponent<DBController>();
            new GameObject("Map").AddComponent<Map>();
            MapController map = new GameObject("MapController").AddComponent<MapController>();
            map.AllSprites = new Sprite[0];
            map.ParentInHierarchy = new GameObject("Blocks");
            items = new GameObject("Items").AddComponent<ItemsController>();
            items.ItemsInField = new GameObject("Field").transform;
            bone = Bone();
            items.items.Add(bone);
            block = new GameObject("Block").AddComponent<FilledBlockController>();
            block.CreateElement();
            block.SetPosition(new Vector2(5, -3));
            // The map index is (5, 3) while the world position is (5, -3); the reloaded buried
            // item is expected at the world position.
            Map.Instance.SetBlockController(5, 3, block);
        }, "EditorScene");

        // One item goes into the block and one lies free at (8, -2.5); Save(true) writes both
        // before the reset below.
        items.SpawnItem(block, bone.gameObject);
        items.SpawnFreeItem(BoneGuid, new Vector3(8, -2.5f), 1);
        items.Save(true);

        // A new start: the map has its block again, empty, and no item is spawned yet.
        foreach (ItemBehaviour item in items.Items)
            Object.Destroy(item.gameObject);
        items.Items.Clear();
        block.ContainObject = null;
        // Unity defers Destroy to the end of a frame, so one step removes the old objects and only
        // loaded items are counted.
        EngineHost.Step(0.02f);

        items.LoadIfPossible();

        Assert.Equal(2, items.Items.Count);
        ItemBehaviour buried = block.ContainObject.GetComponent<ItemBehaviour>();
        Assert.Equal(ItemBehaviour.ItemState.Underground, buried.state);
        Assert.Same(block, buried.inBlock);
        Assert.Equal(new Vector3(5, -3, 0), buried.transform.position);
        ItemBehaviour free = items.Items.Find(item => item != buried);
        Assert.Equal(ItemBehaviour.ItemState.Free, free.state);
        Assert.Equal(new Vector3(8, -2.5f, 0), free.transform.position);
    }

    static ItemBehaviour Bone()
    {
        GameObject go = new GameObject("Bone");
        go.AddComponent<GuidForObject>().ItemGUIDString = BoneGuid;
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<BoxCollider2D>();
        ItemBehaviour item = go.AddComponent<ItemBehaviour>();
        item.SpriteRenderer = new GameObject("Sprite").AddComponent<SpriteRenderer>();
        item.SpriteRenderer.transform.SetParent(go.transform);
        item.PickupTrigger = new GameObject("Pickup");
        item.PickupTrigger.transform.SetParent(go.transform);
        EngineHost.MarkPrefab(go);
        return item;
    }
}
