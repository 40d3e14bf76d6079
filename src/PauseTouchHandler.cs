/*
 * Logs pointer presses; each drag event is forwarded to TouchBehaviour and also closes the pause
 * panel.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PauseTouchHandler : MonoBehaviour , IPointerDownHandler, IDragHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
        Debug.LogWarning("ON pinter clik");
    }

    public void OnDrag(PointerEventData eventData)
    {
        Debug.LogWarning("Drag");
        TouchBehaviour.Instance.OnDrag(eventData);
        PausePanel.Instance.Close(true);
    }

   


}
