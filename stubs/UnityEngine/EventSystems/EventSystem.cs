// Stand-in for the Unity engine's EventSystem, UIBehaviour and the pointer event data (the engine is
// not here): EventSystem.current is the enabled event system; the host delivers pointer input through
// EventSystemHost, which fills PointerEventData as Unity's input module does.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        static EventSystem()
        {
            EngineHost.Resetting += () => systems.Clear();
        }

        /// <summary>The last event system enabled (the one the input goes through).</summary>
        public static EventSystem current
        {
            get { return systems.Count > 0 ? systems[systems.Count - 1] : null; }
        }

        /// <summary>How far (pixels) the pointer moves before a press becomes a drag.</summary>
        public int pixelDragThreshold { get; set; } = 10;

        internal override void EngineEnabled()
        {
            systems.Add(this);
        }

        internal override void EngineDisabled()
        {
            systems.Remove(this);
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        /// <summary>Screen position in pixels, from the bottom left.</summary>
        public Vector2 position { get; set; }

        public Vector2 pressPosition { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }

        /// <summary>The object under the pointer.</summary>
        public GameObject pointerEnter { get; set; }

        /// <summary>The object that took the press (handles pointer down, or else click).</summary>
        public GameObject pointerPress { get; set; }

        /// <summary>The object being dragged (handles drag).</summary>
        public GameObject pointerDrag { get; set; }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IDropHandler : IEventSystemHandler
    {
        void OnDrop(PointerEventData eventData);
    }
}
