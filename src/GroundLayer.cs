/*
 * Serializable settings for one ground layer: its type, depth range, object counts, prefab
 * references and templates. The file also defines small serializable pairs that link a template
 * type, collection or item to a count.
 */
using UnityEngine;

[System.Serializable]
public class GroundLayer : MonoBehaviour
{
    public GroundLayerType type;
    public int StonesCount;
    public int BlocksCount;
    public int BoxCount;
    public int ChestCount;

    [HideInInspector]
    public ItemCountEntry[] items;

    public int startDepth;
    public int endDepth;
    public int trashCount;
    public int incellEnemies;
    /// <summary>
    /// Each entry pairs a template type with the number of times it is used.
    /// </summary>
    public GenerateTemplateEntry[] generateBuildings;
    public KeyBehaviour keyBox;
    public ChestBehaviour chest;
    public GenerateTemplate chestTemplate;
    public GenerateTemplate keyTemplate;
    public KeyBehaviour keyGround;
    public int crystalsCount;
    public int rollBallsCount;
    public int ShellEnemyCount;
    public int IncellEnemyCount;
    public ActionScrollBehaviour scroll;
}

[System.Serializable]
public class GenerateTemplateEntry
{
    public GenerateTemplateTypes type;
    public int count;
}

[System.Serializable]
public class CollectionCountEntry
{
    public Collection collection;
    public int count;

    /// <summary>
    /// Plain constructor that stores both values as given.
    /// </summary>
    public CollectionCountEntry(Collection collection, int count)
    {
        this.collection = collection;
        this.count = count;
    }
}

[System.Serializable]
public class ItemCountEntry
{
    [SerializeField]
    public ItemBehaviour item;
    [SerializeField]
    public int count;

    public ItemCountEntry(ItemBehaviour item, int count)
    {
        this.item = item;
        this.count = count;
    }

    /// <summary>
    /// The parameterless constructor lets serialization create entries without arguments.
    /// </summary>
    public ItemCountEntry()
    {
    }
}

[System.Serializable]
public class TestCountEntry
{
    [SerializeField]
    public ItemBehaviour item;
    [SerializeField]
    public int count;

    public TestCountEntry(ItemBehaviour item, int count)
    {
        this.item = item;
        this.count = count;
    }

    /// <summary>
    /// Same shape as ItemCountEntry: an item reference paired with a count.
    /// </summary>
    public TestCountEntry()
    {
    }
}
