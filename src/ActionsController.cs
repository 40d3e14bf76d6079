using System.Linq;

/// <summary>
/// Grants the paid shop deals (ActionBehaviour) and keeps the wear they give.
/// </summary>
public class ActionsController : Singleton<ActionsController>
{
    public ActionsController()
    {
        Instance = this;
    }

    /// <summary>
    /// The wear that a wear deal gives: the first one the player does not have yet.
    /// </summary>
    public WearBehaviour GetWearForAction()
    {
        return WearController.Instance.wears.FirstOrDefault(wear => WearController.Instance.GetStateOfWear(wear) == WearState.NONE);
    }

    /// <summary>
    /// The store reported the deal with this storeID as paid.
    /// </summary>
    public void OnBuy(string storeID)
    {
        ActionBehaviour action = Singleton<InventoryItemsController>.Instance.GetDonatItems()
            .FirstOrDefault(item => item is ActionBehaviour && item.storeID == storeID) as ActionBehaviour;
        if (action == null)
        {
            return;
        }
        CrystalController.Instance.AddCrystals(action.crystalsCount);
        if (action.isEnergy)
        {
            EnergyController.Instance.OnBuyUnlimEnergy(action.energyDays);
        }
        else
        {
            WearController.Instance.SetWearAsBoughtAndPutOn(GetWearForAction());
        }
    }

    /// <summary>
    /// Nothing of its own to keep: what a deal grants is saved by the crystal, energy and wear
    /// controllers.
    /// </summary>
    public void Save()
    {
    }
}
