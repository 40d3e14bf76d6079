/// <summary>
/// The end-game offer of gold for real money: buying starts the store purchase, and the paid
/// purchase adds money gold.
/// </summary>
public class MoneyHelpBehaviour : AbstractItem, IBuyAble
{
    public int money;

    public void OnBuy(bool onlyInventory)
    {
        BillingController.instance.BuyItem(storeID);
    }

    public override void FinishBuy()
    {
        Singleton<MoneyController>.Instance.AddMoney(money);
    }
}
