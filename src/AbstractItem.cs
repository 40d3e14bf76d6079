using System;
using UnityEngine;

/// <summary>
/// The base of everything that can be sold, won or bought: its GUID, name key, icon, shop terms,
/// store product id, and how it is granted when won or bought.
/// </summary>
public abstract class AbstractItem : MonoBehaviour, IGuidObject
{
    public string Name;
    public Sprite icon;
    public bool Buyable;
    public BuyAbleItem BuyAbleParams;
    public string storeID;
    public Vector3 scaleInChest = Vector3.one;

    private GuidForObject guidForObject;

    public GuidForObject GuidForObject
    {
        get
        {
            if (!guidForObject)
            {
                guidForObject = GetComponent<GuidForObject>();
            }
            return guidForObject;
        }
    }

    public Guid ItemGUID
    {
        get { return GuidForObject.ItemGUID; }
    }

    public string ItemGUIDString
    {
        get { return GuidForObject.ItemGUIDString; }
    }

    public bool IsBuyable()
    {
        return Buyable;
    }

    public BuyAbleItem GetBuyAbleParams()
    {
        return BuyAbleParams;
    }

    public virtual Sprite GetIcon()
    {
        return icon;
    }

    /// <summary>
    /// Tapped in the item panel; true when the item was used up there.
    /// </summary>
    public virtual bool ClickFromPanel()
    {
        return false;
    }

    /// <summary>
    /// The store reported the purchase of storeID as paid: the item is granted once.
    /// </summary>
    public virtual void FinishBuy()
    {
        OnGetByRoll(1);
    }

    /// <summary>
    /// Grants count of this item as a prize (roll, daily bonus, achievement award): by default into
    /// the bag, or the chest when the bag is full. Where and how it was won does not change that.
    /// </summary>
    public virtual void OnGetByRoll(int count, bool fromRoll = false, Vector2 position = default(Vector2))
    {
        for (int i = 0; i < count; i++)
        {
            Singleton<InventoryItemsController>.Instance.SetItemToSlot(this, false);
        }
    }
}
