/// <summary>
/// Crystals as goods: a store pack of money crystals bought with real money, or crystals won as a
/// prize.
/// </summary>
public class CrystalsAsGoods : AbstractItem, IBuyAble
{
    public int money;

    public void OnBuy(bool onlyInventory)
    {
        BillingController.instance.BuyItem(storeID);
    }

    public override void FinishBuy()
    {
        OnGetByRoll(money);
    }

    public override void OnGetByRoll(int count, bool fromRoll = false, UnityEngine.Vector2 position = default(UnityEngine.Vector2))
    {
        Singleton<CrystalController>.Instance.AddCrystals(count);
    }
}
