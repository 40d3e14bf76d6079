using UnityEngine;

/// <summary>
/// The kennel chest window: the bag's slots beside the chest's slots, filled from
/// InventoryItemsController when it is shown; items are dragged between them.
/// </summary>
public class ChestWindow : MonoBehaviour
{
    public ChestWindowBagSlot[] bagSlots;
    public ChestWindowElement[] chestSlots;

    public void Show()
    {
        gameObject.SetActive(true);
        InventoryItemsController inventory = Singleton<InventoryItemsController>.Instance;
        foreach (ChestWindowBagSlot slot in bagSlots)
        {
            slot.SetItem(inventory.inventoryItems.ContainsKey(slot.slotNumber) ? inventory.inventoryItems[slot.slotNumber] : null);
            slot.SetBlocked(inventory.IsBlocked(slot.slotNumber));
        }
        foreach (ChestWindowElement slot in chestSlots)
        {
            slot.SetItem(inventory.chestItems.ContainsKey(slot.slotNumber) ? inventory.chestItems[slot.slotNumber] : null);
        }
    }
}
