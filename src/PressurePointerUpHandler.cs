/*
 * When something is dropped onto this inventory slot in pressure-touch mode, opens the item panel
 * for the slot if it holds an item or is blocked.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PressurePointerUpHandler : MonoBehaviour, IDropHandler {

	InventoryElement element;
	// Use this for initialization
	void Start () {
		element = GetComponent<InventoryElement>();
	}

	public void OnDrop(PointerEventData eventData)
	{
		if (TouchBehaviour.PRESSURE_TOUCH && (element.item != null || Singleton<InventoryItemsController>.Instance.IsBlocked (element.slotNumber)))
		{
			Singleton<InventoryItemsController>.Instance.itemPanelController.OnClick(element);
		}
	}
}
