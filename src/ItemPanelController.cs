using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The inventory panel: one element per bag slot, opened at the left or the right of the screen.
/// While it is open it blocks the other stickers and windows. A tap on a slot uses its item, or
/// buys the unlock of a locked slot.
/// </summary>
public class ItemPanelController : MonoBehaviour
{
    public static bool openedOnRightSide;
    public static bool blockAnything;

    public List<InventoryElement> elements = new List<InventoryElement>();
    public Animator animator;

    private bool opened;

    void Start()
    {
        Singleton<InventoryItemsController>.Instance.OnInventoryItemsChange += OnInventoryItemsChange;
    }

    void OnDestroy()
    {
        Singleton<InventoryItemsController>.Instance.OnInventoryItemsChange -= OnInventoryItemsChange;
    }

    private void OnInventoryItemsChange(int slot, ItemData data)
    {
        UpdatePanel();
    }

    public bool IsOpened()
    {
        return opened;
    }

    /// <summary> With immediately the panel takes its closed pose at once instead of playing its close animation. </summary>
    public void Close(bool immediately = false)
    {
        opened = false;
        blockAnything = false;
        if (immediately)
        {
            animator.Play("Close", 0, 1f);
        }
        else
        {
            animator.Play("Close");
        }
    }

    /// <summary> Shows each bag slot's item, or nothing, and its lock. </summary>
    public void UpdatePanel()
    {
        InventoryItemsController inventory = Singleton<InventoryItemsController>.Instance;
        for (int i = 0; i < elements.Count; i++)
        {
            ItemData data;
            if (inventory.inventoryItems.TryGetValue(i, out data))
            {
                elements[i].SetItem(data, false);
            }
            else
            {
                elements[i].Clear();
            }
            elements[i].SetBlocked(inventory.IsBlocked(i));
        }
    }

    public void RemoveItem(int slot)
    {
        Singleton<InventoryItemsController>.Instance.ClearSlot(true, slot);
    }

    public void OnClick(InventoryElement element)
    {
        InventoryItemsController inventory = Singleton<InventoryItemsController>.Instance;
        if (inventory.IsBlocked(element.slotNumber))
        {
            inventory.UnBlockInventorySlot(element.slotNumber);
            return;
        }
        if (element.item != null && element.item.item.ClickFromPanel())
        {
            inventory.AddToSlot(true, element.slotNumber, -1, 0);
        }
    }
}
