/*
 * Drag handler for one item icon in the chest window. OnBeginDrag stores the icon in the static
 * draggableItem, so only one drag runs at a time, and remembers its slot in prentSlot. It then
 * lifts the icon under parentForDrag. OnDrag makes the icon follow the pointer, and a slot's
 * OnDrop may change slot. OnEndDrag parks the icon under its current slot's parentForItem and
 * clears draggableItem. SetItem fills the icon and the owning slot's count label.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ChestWindowDraggableObject : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler {
    public static ChestWindowDraggableObject draggableItem;

    private Vector3 startPosition;
    public AbstractChestDropSlot slot;
    public AbstractChestDropSlot prentSlot;
    public CanvasGroup canvasGroup;
    public ItemData item;
    public Transform parentForDrag;
    public Image icon;
    public AspectRatioFitter fitter;

    public void OnBeginDrag(PointerEventData eventData) {
        // A drag that starts while another icon is being dragged is ignored.
        if (draggableItem != null) {
            return;
        }
        draggableItem = this;
        prentSlot = slot;
        startPosition = transform.position;
        transform.parent = parentForDrag;
        transform.localScale = new Vector3(1, 1, 1);
        // Turning raycasts off lets the pointer hit the slot under the icon, so that slot receives
        // OnDrop.
        canvasGroup.blocksRaycasts = false;


        SoundsController.instance.PlaySoundUI(AudioTypes.OBJECT_TAKE_BAG);
    }

    public void OnEndDrag(PointerEventData eventData) {
        // The slot is unchanged when no drop moved the icon.
        if (prentSlot == slot) {
            transform.position = startPosition;
        }
        transform.parent = slot.parentForItem;
        // This repeats the scale rule from AbstractChestDropSlot.SetItem: scaleInChest inside a
        // ChestWindowElement, 0.6 elsewhere.
        transform.localScale = transform.GetComponentInParent<ChestWindowElement>() != null ? item.item.scaleInChest : new Vector3(0.6f, 0.6f);
        transform.localPosition = Vector3.zero;
        draggableItem = null;
        canvasGroup.blocksRaycasts = true;
    }

    public void OnDrag(PointerEventData eventData) {
        transform.position = Camera.main.ScreenToWorldPoint(eventData.position);
    }

    public void SetItem(ItemData item) {
        this.item = item;
        icon.sprite = item.item.GetIcon();
        // Width over height of the sprite. For example, a 2 by 1 sprite gives an aspect ratio of
        // 2.
        fitter.aspectRatio = icon.sprite.bounds.size.x / icon.sprite.bounds.size.y;
        if (slot.lbl_count != null) {
            slot.lbl_count.text = item.count.ToString();
        }
        icon.gameObject.SetActive(true);
        if (slot.lbl_count != null) {
            slot.lbl_count.gameObject.SetActive(true);
        }
        // The add animation plays only when the icon is active in the hierarchy.
        if (gameObject.activeInHierarchy) {
            slot.PlayAddAnimation();
        }
    }
}
