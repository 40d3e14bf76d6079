/*
 * OnPointerDown stores whether the right mouse button is held at that moment; OnPointerUp does
 * nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class TestPressureTouchController : MonoBehaviour
{
    private bool pressureTouch;


    public void OnPointerDown(BaseEventData data)
    {
        pressureTouch = Input.GetMouseButton(1);
    }

    public void OnPointerUp(BaseEventData data)
    {

    }
}
