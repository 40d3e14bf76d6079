/*
 * Chest-side slot. After a drop it asks InventoryItemsController to swap the stored data with the
 * source slot, and the source type (chest or bag) selects the call. Clear only hides the label and
 * icon, so SetItem can reuse the icon.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ChestWindowElement : AbstractChestDropSlot {
    public override void OnDrop(AbstractChestDropSlot slotFrom, ItemData item) {
        if (slotFrom is ChestWindowElement) {
            InventoryItemsController.Instance.ReplaceChestSlotAndChestSlot(slotFrom.slotNumber, slotNumber);
        } else {
            // Here this slot's number goes first and the source's second, which is the reverse
            // order of the chest-to-chest call above.
            InventoryItemsController.Instance.ReplaceBagSlotAndChestSlot(slotNumber, slotFrom.slotNumber);
        }
    }

    public override void Clear() {
        if (lbl_count != null) {
            lbl_count.gameObject.SetActive(false);
        }
        if (currentItem != null) {
            currentItem.gameObject.SetActive(false);
        }
    }

    public override void SetItem(ItemData item, bool playAnim = true) {
        // Routes through the base overload, which handles a null item and links the icon to this
        // slot.
        base.SetItem(item, this, playAnim);
    }
}
