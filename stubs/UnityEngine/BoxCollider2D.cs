// Stand-in for the Unity engine's BoxCollider2D (the engine is not here): an axis-aligned box collider.
namespace UnityEngine
{
    public sealed class BoxCollider2D : Collider2D
    {
        Vector2 boxSize = Vector2.one;

        public Vector2 size
        {
            get { return boxSize; }
            set
            {
                boxSize = value;
                Changed();
            }
        }

        internal override Shape2D Measure()
        {
            Vector3 s = transform.LossyScale;
            return Shape2D.Box(transform.TransformPoint(offset), new Vector2(boxSize.x * s.x, boxSize.y * s.y));
        }
    }
}
