/// <summary>
/// Bag-side slot of the chest window: drops onto it become swaps inside the inventory controller.
/// </summary>
public class ChestWindowBagSlot : AbstractChestDropSlot {
    public override void OnDrop(AbstractChestDropSlot slotFrom, ItemData item) {
        if (slotFrom is ChestWindowBagSlot) {
            InventoryItemsController.Instance.ReplaceBagSlotAndBagSlot(slotFrom.slotNumber, slotNumber);
        } else {
            InventoryItemsController.Instance.ReplaceBagSlotAndChestSlot(slotFrom.slotNumber, slotNumber);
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
        base.SetItem(item, this, playAnim);
    }
}
