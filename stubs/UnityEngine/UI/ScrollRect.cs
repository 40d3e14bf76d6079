// Stand-in for the Unity engine's UI ScrollRect (the engine is not here): dragging moves its content
// with the pointer inside the view (the ScrollRect's own rectangle), kept within the content's bounds
// (no elastic overshoot, no inertia after release); the normalized positions are read and set from
// where the content lies in the view, and onValueChanged reports each move.
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        Vector2 cursorStart;        // the pointer at the drag's start, in the view's space
        Vector3 contentStart;       // the content's local position then
        Vector2 moveVelocity;

        public RectTransform content { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        /// <summary>The content's speed (units per second) while it is dragged; zero otherwise.</summary>
        public Vector2 velocity
        {
            get { return moveVelocity; }
            set { moveVelocity = value; }
        }

        RectTransform ViewRect
        {
            get { return (RectTransform)transform; }
        }

        /// <summary>0 with the content's left edge at the view's left edge, 1 with its right edges
        /// matching.</summary>
        public float horizontalNormalizedPosition
        {
            get { return GetNormalized(0); }
            set { SetNormalized(value, 0); }
        }

        /// <summary>0 with the content's bottom edge at the view's bottom edge, 1 with its top edges
        /// matching.</summary>
        public float verticalNormalizedPosition
        {
            get { return GetNormalized(1); }
            set { SetNormalized(value, 1); }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (content == null) return;
            cursorStart = ViewRect.InverseTransformPoint(EventSystemHost.ScreenToWorld(eventData.position));
            contentStart = content.localPosition;
            moveVelocity = Vector2.zero;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (content == null) return;
            Vector2 cursor = ViewRect.InverseTransformPoint(EventSystemHost.ScreenToWorld(eventData.position));
            Vector3 before = content.localPosition;
            content.localPosition = contentStart + (Vector3)(cursor - cursorStart);
            Vector3 p = content.localPosition;
            for (int axis = 0; axis < 2; axis++)
                p = Clamped(p, axis, axis == 0 ? horizontal : vertical, before);
            content.localPosition = before;
            MoveContent(p);
            Vector2 moved = content.localPosition - before;
            moveVelocity = Time.unscaledDeltaTime > 0 ? moved / Time.unscaledDeltaTime : Vector2.zero;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            moveVelocity = Vector2.zero;
        }

        // The content's bounds in the view's space: min and size along an axis (0: x, 1: y).
        void ContentBounds(int axis, out float min, out float size)
        {
            Rect r = content.rect;
            Vector3 a = ViewRect.InverseTransformPoint(content.TransformPoint(new Vector3(r.x, r.y, 0)));
            Vector3 b = ViewRect.InverseTransformPoint(content.TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0)));
            float lo = axis == 0 ? Math.Min(a.x, b.x) : Math.Min(a.y, b.y);
            float hi = axis == 0 ? Math.Max(a.x, b.x) : Math.Max(a.y, b.y);
            min = lo;
            size = hi - lo;
        }

        float GetNormalized(int axis)
        {
            if (content == null) return 0;
            Rect view = ViewRect.rect;
            float viewMin = axis == 0 ? view.x : view.y, viewSize = axis == 0 ? view.width : view.height;
            float min, size;
            ContentBounds(axis, out min, out size);
            if (size <= viewSize) return viewMin > min ? 1 : 0;
            return (viewMin - min) / (size - viewSize);
        }

        void SetNormalized(float value, int axis)
        {
            if (content == null) return;
            Rect view = ViewRect.rect;
            float viewMin = axis == 0 ? view.x : view.y, viewSize = axis == 0 ? view.width : view.height;
            float min, size;
            ContentBounds(axis, out min, out size);
            float shift = viewMin - value * (size - viewSize) - min;
            Vector3 p = content.localPosition;
            if (axis == 0) p.x += shift;
            else p.y += shift;
            MoveContent(p);
        }

        // p (the content's position, already applied) held along an axis: where it was if the axis
        // does not scroll or the content is no larger than the view, else within the content's bounds.
        Vector3 Clamped(Vector3 p, int axis, bool scrolls, Vector3 before)
        {
            Rect view = ViewRect.rect;
            float viewMin = axis == 0 ? view.x : view.y, viewSize = axis == 0 ? view.width : view.height;
            float min, size;
            ContentBounds(axis, out min, out size);
            float shift = !scrolls || size <= viewSize
                ? (axis == 0 ? before.x - p.x : before.y - p.y)
                : Mathf.Clamp(min, viewMin + viewSize - size, viewMin) - min;
            if (axis == 0) p.x += shift;
            else p.y += shift;
            return p;
        }

        void MoveContent(Vector3 p)
        {
            if ((p - content.localPosition).sqrMagnitude < 1e-8f) return;
            content.localPosition = p;
            onValueChanged.Invoke(new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition));
        }
    }
}
