// Stand-in for the Unity engine's CircleCollider2D (the engine is not here): a circle collider, its
// radius scaled by the larger of the transform's x and y scales.
using System;

namespace UnityEngine
{
    public sealed class CircleCollider2D : Collider2D
    {
        float circleRadius = 0.5f;

        public float radius
        {
            get { return circleRadius; }
            set
            {
                circleRadius = value;
                Changed();
            }
        }

        internal override Shape2D Measure()
        {
            Vector3 s = transform.LossyScale;
            return Shape2D.Circle(transform.TransformPoint(offset), circleRadius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
        }
    }
}
