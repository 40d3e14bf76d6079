/*
 * Sits on a pause overlay and forwards each pointer and drag event to the TouchBehaviour
 * singleton. Starting a drag sets PauseButtonController.change and updates the button icon, and
 * ending a drag deactivates the overlay.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PauseTouchBehaviour :  MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler, IEndDragHandler, IBeginDragHandler
{

    private void Awake()
    {
        // Replaces any value set in the inspector with the singleton instance.
        TouchBehaviour = TouchBehaviour.Instance;
    }

    public TouchBehaviour TouchBehaviour;
    public PauseButtonController button;
    private PointerEventData eventData;

    public void OnDrag(PointerEventData eventData)
    {
        TouchBehaviour.OnDrag(eventData);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        TouchBehaviour.OnPointerDown(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        TouchBehaviour.OnPointerUp(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        TouchBehaviour.OnEndDrag(eventData);
        gameObject.SetActive(false);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        TouchBehaviour.OnBeginDrag(eventData);
        PauseButtonController.change = true;
        button.OnIconChangeForce();
    }


}
