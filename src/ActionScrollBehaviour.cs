using System;

/// <summary>
/// A scroll found in the ground that offers a store deal: unlimited energy for some days, a wear of
/// a buff, crystals, or a mix of them.
/// </summary>
public class ActionScrollBehaviour : AbstractItem, IBuyAble
{
    [Flags]
    public enum ActionScrollTypes
    {
        ENERGY = 1,
        WEAR = 2,
        CRYSTALS = 4
    }

    public ActionScrollTypes type;
    public BuffType buff;
    public int energyDays;
    public int crystalsCount;

    /// <summary>
    /// Picked up in the ground (through IBuyAble): the offer is shown.
    /// </summary>
    void IBuyAble.OnBuy(bool onlyInventory)
    {
        Singleton<DonatPopup>.Instance.ShowAsScroll(this);
    }

    /// <summary>
    /// Bought in the offer window: the store purchase starts; DonatPopup grants it when paid.
    /// </summary>
    public void OnBuy(bool onlyInventory)
    {
        BillingController.instance.BuyItem(storeID);
    }
}
