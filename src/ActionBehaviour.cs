/// <summary>
/// A shop deal for real money: crystals plus either unlimited energy for some days or a wear.
/// Buying it in the shop shows the deal; ActionsController grants it when paid.
/// </summary>
public class ActionBehaviour : AbstractItem, IBuyAble
{
    public bool isEnergy;
    public int energyDays;
    public int crystalsCount;

    public void OnBuy(bool onlyInventory)
    {
        Singleton<DonatPopup>.Instance.ShowAsAction(this);
    }
}
