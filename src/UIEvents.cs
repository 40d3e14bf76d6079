/*
 * Event types announcing that a window GameObject was shown or hidden, each posted through
 * BaseEvent.Call to the event dispatcher.
 */
using UnityEngine;

public class UIEvents : MonoBehaviour
{
    public sealed class OnWindowShow : ExEvent.BaseEvent
    {

        public OnWindowShow(GameObject window)
        {
            this.window = window;
        }

        public GameObject window { get; private set; }

        public static void Call(GameObject window)
        {
            // Resolves to the inherited BaseEvent.Call, because a new event object is not a
            // GameObject.
            Call(new OnWindowShow(window));
        }
    }

    public sealed class OnWindowHide : ExEvent.BaseEvent
    {

        public OnWindowHide(GameObject window)
        {
            this.window = window;
        }

        public GameObject window { get; private set; }

        public static void Call(GameObject window)
        {
            Call(new OnWindowHide(window));
        }
    }
}
