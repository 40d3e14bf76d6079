using System;

/// <summary>
/// One saved slot as XML stores it: the item's GUID string (or a key's GUID), the count and the
/// slot index.
/// </summary>
[Serializable]
public class SaveItemData
{
    public string item;
    public int count;
    public int pairKey;

    public SaveItemData()
    {
    }

    public SaveItemData(string item, int count, int pairKey = 0)
    {
        this.item = item;
        this.count = count;
        this.pairKey = pairKey;
    }
}
