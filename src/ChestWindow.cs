/*
 * Keeps the chest window's bag and chest slot views in step with InventoryItemsController. Show
 * activates the window and fills every slot from the controller's dictionaries. While the
 * component lives, the controller's change events update single slots by index.
 */
using UnityEngine;

/// <summary>
/// The kennel chest window: the bag's slots beside the chest's slots, filled from
/// InventoryItemsController when it is shown and as they change; items are dragged between them.
/// </summary>
public class ChestWindow : MonoBehaviour
{
    public ChestWindowBagSlot[] bagSlots;
    public ChestWindowElement[] chestSlots;

    void Awake()
    {
        // The handlers stay subscribed until OnDestroy, so a window that has been hidden again
        // still has its slots updated.
        Singleton<InventoryItemsController>.Instance.OnInventoryItemsChange += OnInventoryItemsChange;
        Singleton<InventoryItemsController>.Instance.OnChestItemsChange += OnChestItemsChange;
    }

    void OnDestroy()
    {
        Singleton<InventoryItemsController>.Instance.OnInventoryItemsChange -= OnInventoryItemsChange;
        Singleton<InventoryItemsController>.Instance.OnChestItemsChange -= OnChestItemsChange;
    }

    private void OnInventoryItemsChange(int slot, ItemData data)
    {
        // The event's slot number is used as an array index here, while Show looks slots up by
        // slotNumber, so the arrays must be ordered by slot number from 0.
        bagSlots[slot].SetItem(data);
    }

    private void OnChestItemsChange(int slot, ItemData data)
    {
        chestSlots[slot].SetItem(data);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        InventoryItemsController inventory = Singleton<InventoryItemsController>.Instance;
        foreach (ChestWindowBagSlot slot in bagSlots)
        {
            // A slot number missing from the dictionary clears the slot with null.
            slot.SetItem(inventory.inventoryItems.ContainsKey(slot.slotNumber) ? inventory.inventoryItems[slot.slotNumber] : null);
            slot.SetBlocked(inventory.IsBlocked(slot.slotNumber));
        }
        foreach (ChestWindowElement slot in chestSlots)
        {
            slot.SetItem(inventory.chestItems.ContainsKey(slot.slotNumber) ? inventory.chestItems[slot.slotNumber] : null);
        }
    }
}
