using UnityEngine;

/// <summary>
/// A beacon: used from the item panel it is set in the ground at the dog to mark the place, and
/// its return button (shown while the dog is near) puts it back into the bag.
/// </summary>
public class BeaconBehaviour : AbstractItem, IBuyAble, IReturableToBag
{
    public ReturnToBagButtonBehaviour returnButton;

    public void OnBuy(bool onlyInventory)
    {
        Singleton<InventoryItemsController>.Instance.SetItemToSlot(this, onlyInventory);
    }

    public override bool ClickFromPanel()
    {
        BeaconBehaviour beacon = Instantiate(this, PlayerController.Instance.transform.position, Quaternion.identity);
        beacon.gameObject.SetActive(true);
        UseableItemController.Instance.GetBeaconsList().Add(beacon);
        return true;
    }

    public void ReturnToBag()
    {
        try
        {
            Singleton<InventoryItemsController>.Instance.SetItemToSlot(Singleton<InventoryItemsController>.Instance.GetItemPrefab(ItemGUIDString), true);
        }
        catch (NotEnoughEmptySlotsException)
        {
            InterfaceController.instance.UniversalAlertWindow.ShowAndInitAsNotSlot();
            return;
        }
        UseableItemController.Instance.GetBeaconsList().Remove(this);
        Destroy(gameObject);
    }

    public void OnTriggerOn()
    {
        returnButton.Show();
    }

    public void OnTriggerOff()
    {
        returnButton.Hide();
    }
}
