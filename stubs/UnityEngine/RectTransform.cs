// Stand-in for the Unity engine's RectTransform (the engine is not here): a UI Transform with anchors,
// pivot and size; anchoredPosition is the local position measured from the anchors' reference point.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);

        /// <summary>The rectangle in local space: sizeDelta plus the anchors' share of the parent's size.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta;
                RectTransform p = parentT as RectTransform;
                if (p != null)
                {
                    Rect pr = p.rect;
                    size += new Vector2(pr.width * (anchorMax.x - anchorMin.x), pr.height * (anchorMax.y - anchorMin.y));
                }
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPos - AnchorReference(); }
            set
            {
                Vector2 p = value + AnchorReference();
                localPos = new Vector3(p.x, p.y, localPos.z);
            }
        }

        // Where the pivot sits, in the parent's local space, when anchoredPosition is zero.
        Vector2 AnchorReference()
        {
            RectTransform p = parentT as RectTransform;
            if (p == null) return Vector2.zero;
            Rect pr = p.rect;
            return new Vector2(
                pr.x + pr.width * (anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x),
                pr.y + pr.height * (anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y));
        }
    }
}
