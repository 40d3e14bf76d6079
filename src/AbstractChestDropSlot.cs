/*
 * Base behaviour for a chest-window slot that accepts a dropped item icon and shows one icon of
 * its own. A drop can put the dragged icon back on its own slot, merge it into a stack of the same
 * item, or move it here. When it moves the icon, it first clears the source slot and then calls
 * the abstract OnDrop so the subclass can update the stored data. The drop reads the static
 * ChestWindowDraggableObject.draggableItem, which the icon sets while it is being dragged. SetItem
 * reuses this slot's icon when there is one and otherwise instantiates one from itemPrefab.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public abstract class AbstractChestDropSlot : SlotContainer, IDropHandler {
    public GameObject itemPrefab;
    public ChestWindowDraggableObject currentItem;
    public Transform parentForItem;


    /// <summary>
    /// Destroying the label's parent also destroys lbl_count. Unity then reports the destroyed
    /// label as null, so the later lbl_count null checks skip it.
    /// </summary>
    void Awake() {
        Destroy(lbl_count.transform.parent.gameObject);
    }

    /// <summary>
    /// Runs at the end of a moving drop, after the icon has been reparented here. `from` is the
    /// slot the icon came from and `item` is the moved data.
    /// </summary>
    public abstract void OnDrop(AbstractChestDropSlot from, ItemData item);

    public void OnDrop(PointerEventData eventData) {
        // A drop on a blocked bag slot is ignored. The icon keeps its slot, so OnEndDrag puts it
        // back where it started.
        if (this is ChestWindowBagSlot && InventoryItemsController.Instance.IsBlocked(slotNumber)) {
            return;
        }
        Transform tr = null;
        // The icon was dropped back on its own slot, so it is only reparented and rescaled and no
        // data changes.
        if (currentItem == ChestWindowDraggableObject.draggableItem && currentItem != null) {
            tr = currentItem.transform;
            tr.SetParent(transform);
            tr.position = transform.position;
            tr.localScale = currentItem.item.item.scaleInChest;
        }
        else {
            // The same item type is already here (a shown icon: an emptied slot hides its last one),
            // so the stacks are merged rather than swapped.
            if (currentItem != null && currentItem.gameObject.activeSelf && currentItem.item.item == ChestWindowDraggableObject.draggableItem.item.item) {
                // Read now because the dragged icon and its slot link are cleared further down.
                int draggableItemSlotNumber = ChestWindowDraggableObject.draggableItem.slot.slotNumber;
                // The sum of the dragged count and the count stored in this slot. For example,
                // counts 3 and 2 give 5, which fails the check below, so that drop leaves both
                // slots unchanged.
                int addedCount = (ChestWindowDraggableObject.draggableItem.item.count + (this is ChestWindowBagSlot
                    ? InventoryItemsController.Instance.GetItemsCountInInventory(slotNumber)
                    : InventoryItemsController.Instance.GetItemsCountInChest(slotNumber, false)));
                if (addedCount < 1) {
                    InventoryItemsController.Instance.AddToSlot(this is ChestWindowBagSlot, slotNumber, ChestWindowDraggableObject.draggableItem.item.count, 85);
                    if (lbl_count != null) {
                        lbl_count.text = (this is ChestWindowBagSlot
                            ? InventoryItemsController.Instance.GetItemsCountInInventory(slotNumber)
                            : InventoryItemsController.Instance.GetItemsCountInChest(slotNumber, false)).ToString();
                    }
                    // The source slot is cleared in the controller, and its icon and the static
                    // drag reference are dropped, so that slot shows nothing.
                    InventoryItemsController.Instance.ClearSlot(ChestWindowDraggableObject.draggableItem.slot is ChestWindowBagSlot, draggableItemSlotNumber);
                    Destroy(ChestWindowDraggableObject.draggableItem.gameObject);
                    ChestWindowDraggableObject.draggableItem.slot.currentItem = null;
                    ChestWindowDraggableObject.draggableItem = null;
                }
            }
            else {
                if (currentItem != null) {
                    // The icon already here is destroyed rather than moved to the source slot.
                    Destroy(currentItem.gameObject);
                }
                currentItem = ChestWindowDraggableObject.draggableItem;
                // Kept because currentItem.slot is reassigned below, while OnDrop still needs the
                // source.
                var old = currentItem.slot;
                // Nulling the source's currentItem before Clear keeps ChestWindowElement.Clear
                // from hiding the icon that is being moved.
                currentItem.slot.currentItem = null;
                old.Clear();
                currentItem.slot = this;
                tr = currentItem.transform;
                tr.SetParent(transform);
                tr.position = transform.position;
                tr.localScale = currentItem.item.item.scaleInChest;
                OnDrop(old, currentItem.item);
            }
        }
    }

    /// <summary>
    /// An existing icon, possibly hidden by Clear, is reactivated and refilled instead of being
    /// replaced.
    /// </summary>
    public override void SetItem(ItemData item, bool playAnim = true) {
        if (currentItem != null) {
            currentItem.gameObject.SetActive(true);
            currentItem.SetItem(item);
            return;
        }
        GameObject go = Instantiate(itemPrefab);
        go.transform.SetParent(parentForItem);
        go.transform.position = parentForItem.position;
        // New icons get a zero z scale and no rotation under parentForItem.
        go.transform.localScale = new Vector3(1, 1, 0);
        go.transform.rotation = Quaternion.Euler(0, 0, 0);
        currentItem = go.GetComponent<ChestWindowDraggableObject>();
        go.GetComponent<ChestWindowDraggableObject>().SetItem(item);
        go.SetActive(true);
    }

    public override void SetItem(ItemData item, AbstractChestDropSlot parentSlot, bool playAnim = true) {
        // A null item clears the slot instead of creating an icon.
        if (item == null) {
            Clear();
            return;
        }
        if (currentItem != null) {
            currentItem.SetItem(item);
            currentItem.gameObject.SetActive(true);
            return;
        }
        
        GameObject go = Instantiate(itemPrefab);
        go.transform.SetParent(parentForItem);
        go.transform.position = parentForItem.position;
        go.transform.localRotation = Quaternion.Euler(0, 0, 0);
        // The slot is assigned before SetItem, because SetItem reads slot.lbl_count and plays the
        // slot's add animation.
        go.GetComponent<ChestWindowDraggableObject>().slot = this;
        go.GetComponent<ChestWindowDraggableObject>().SetItem(item);
        currentItem = go.GetComponent<ChestWindowDraggableObject>();
        // Chest element slots use the item's own scaleInChest, and all other slots use a fixed
        // 0.6.
        if (this is ChestWindowElement) {
            go.transform.localScale = item.item.scaleInChest;
        }
        else {
            go.transform.localScale = new Vector3(0.6f, 0.6f);
        }
        go.SetActive(true);
    }
}
