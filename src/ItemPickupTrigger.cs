using System;
using UnityEngine;

/// <summary>
/// The trigger around a freed item: when the dog touches it the item flies to the bag, the key
/// sticker, the inventory or its counter. A useable item that finds the inventory full waits, and
/// is tried again when refreshTriggeredItems reports a slot emptied.
/// </summary>
public class ItemPickupTrigger : MonoBehaviour
{
    public static Action refreshTriggeredItems;

    private bool waiting;

    /// <summary> True while the item waits for an inventory slot. </summary>
    public void SetValue(bool value)
    {
        if (value == waiting)
        {
            return;
        }
        waiting = value;
        if (value)
        {
            refreshTriggeredItems += Refresh;
        }
        else
        {
            refreshTriggeredItems -= Refresh;
        }
    }

    private void Refresh()
    {
        OnTriggerBool();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.GetComponent<PlayerController>() != null)
        {
            OnTriggerBool();
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.GetComponent<PlayerController>() != null)
        {
            SetValue(false);
        }
    }

    /// <summary> Hands the item on; true when it flew out. </summary>
    public bool OnTriggerBool()
    {
        ItemBehaviour item = GetComponentInParent<ItemBehaviour>();
        Vector2 position = item.transform.position;
        if (item is KeyBehaviour)
        {
            Singleton<InventoryItemsController>.Instance.AddKeyInBag((KeyBehaviour)item, true);
            item.PickupAsQuest(position, position);
            return true;
        }
        if (item.isCrystalItem || item.isGoldItem || item.isRollBallItem || item.isPortalItem)
        {
            item.PickupAsQuest(position, position);
            return true;
        }
        if (item.IsUseableItem)
        {
            BuyAbleItem terms = item.useableItem.GetBuyAbleParams();
            if (terms != null && terms.puttingInSlot && !HasFreeSlot(item.useableItem))
            {
                SetValue(true);
                return false;
            }
            SetValue(false);
            item.PickupAsQuest(position, position);
            return true;
        }
        if (!Singleton<BagController>.Instance.IsEnoughSpace())
        {
            item.NoSpaceInBag();
            return false;
        }
        Singleton<BagController>.Instance.PlaceToBag(item);
        return true;
    }

    private static bool HasFreeSlot(AbstractItem useable)
    {
        try
        {
            Singleton<InventoryItemsController>.Instance.GetSlotForBuy(useable.ItemGUID);
            return true;
        }
        catch (NotEnoughEmptySlotsException)
        {
            return false;
        }
    }
}
