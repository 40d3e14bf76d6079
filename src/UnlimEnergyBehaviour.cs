using GalmeVel.AsingBuffs;

/// <summary>
/// The shop tile that sells unlimited energy for a week, a month or for good. It is bought with
/// real money: the store's finished purchase grants it through EnergyController.
/// </summary>
public class UnlimEnergyBehaviour : AbstractItem, IBuyAble
{
    public UnlimEnergyType type;

    public void OnBuy(bool onlyInventory)
    {
        BillingController.instance.BuyItem(storeID);
    }

    public override void FinishBuy()
    {
        EnergyController.Instance.OnBuyUnlimEnergy(type);
    }
}
