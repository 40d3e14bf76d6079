// Part of the Unity engine stand-in (the engine is not here): a collider's world shape for the plain
// 2D physics, an axis-aligned box or a circle, with the distance, ray and contact sums it needs.
using System;

namespace UnityEngine
{
    internal struct Shape2D
    {
        internal bool circle;
        internal Vector2 center;
        internal Vector2 half;      // a box's half size
        internal float radius;      // a circle's radius

        internal static Shape2D Box(Vector2 center, Vector2 size)
        {
            return new Shape2D { center = center, half = new Vector2(Math.Abs(size.x) / 2, Math.Abs(size.y) / 2) };
        }

        internal static Shape2D Circle(Vector2 center, float radius)
        {
            return new Shape2D { circle = true, center = center, radius = Math.Abs(radius) };
        }

        /// <summary>Half the size of the box around the shape.</summary>
        internal Vector2 Extents { get { return circle ? new Vector2(radius, radius) : half; } }

        internal Vector2 Min { get { return center - Extents; } }
        internal Vector2 Max { get { return center + Extents; } }

        /// <summary>The narrowest width across the shape.</summary>
        internal float Thickness { get { return circle ? 2 * radius : 2 * Math.Min(half.x, half.y); } }

        internal float Area { get { return circle ? (float)Math.PI * radius * radius : 4 * half.x * half.y; } }

        internal Shape2D Moved(Vector2 delta)
        {
            Shape2D s = this;
            s.center += delta;
            return s;
        }

        /// <summary>How far apart the shapes are: above 0 a gap, below 0 how deep they overlap.</summary>
        internal static float Separation(Shape2D a, Shape2D b)
        {
            if (a.circle && b.circle) return Vector2.Distance(a.center, b.center) - a.radius - b.radius;
            if (a.circle) return BoxCircle(b, a);
            if (b.circle) return BoxCircle(a, b);
            Vector2 d = a.center - b.center;
            return Math.Max(Math.Abs(d.x) - a.half.x - b.half.x, Math.Abs(d.y) - a.half.y - b.half.y);
        }

        static float BoxCircle(Shape2D box, Shape2D c)
        {
            float dx = Math.Abs(c.center.x - box.center.x) - box.half.x;
            float dy = Math.Abs(c.center.y - box.center.y) - box.half.y;
            if (dx <= 0 && dy <= 0) return Math.Max(dx, dy) - c.radius;
            dx = Math.Max(dx, 0);
            dy = Math.Max(dy, 0);
            return (float)Math.Sqrt(dx * dx + dy * dy) - c.radius;
        }

        /// <summary>The nearest point of the shape to p (p itself inside it).</summary>
        internal Vector2 Closest(Vector2 p)
        {
            if (!circle) return new Vector2(Mathf.Clamp(p.x, center.x - half.x, center.x + half.x), Mathf.Clamp(p.y, center.y - half.y, center.y + half.y));
            Vector2 d = p - center;
            return d.magnitude <= radius ? p : center + d.normalized * radius;
        }

        /// <summary>Where two touching shapes meet: the middle of the boxes' common strip, or the
        /// point of the other shape nearest a circle's centre.</summary>
        internal static Vector2 ContactPoint(Shape2D a, Shape2D b)
        {
            if (a.circle) return b.Closest(a.center);
            if (b.circle) return a.Closest(b.center);
            Vector2 lo = new Vector2(Math.Max(a.center.x - a.half.x, b.center.x - b.half.x), Math.Max(a.center.y - a.half.y, b.center.y - b.half.y));
            Vector2 hi = new Vector2(Math.Min(a.center.x + a.half.x, b.center.x + b.half.x), Math.Min(a.center.y + a.half.y, b.center.y + b.half.y));
            return (lo + hi) / 2;
        }

        /// <summary>Whether a ray from origin along the unit direction meets the shape within
        /// maxDistance; one that starts inside meets it at distance 0.</summary>
        internal bool Ray(Vector2 origin, Vector2 direction, float maxDistance, out float distance)
        {
            distance = 0;
            if (circle)
            {
                Vector2 m = origin - center;
                float c = m.sqrMagnitude - radius * radius;
                if (c <= 0) return true;
                float b = m.x * direction.x + m.y * direction.y;
                float disc = b * b - c;
                if (direction.sqrMagnitude == 0 || b > 0 || disc < 0) return false;
                distance = -b - (float)Math.Sqrt(disc);
                return distance <= maxDistance;
            }
            float enter = 0, exit = maxDistance;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = axis == 0 ? origin.x : origin.y, d = axis == 0 ? direction.x : direction.y;
                float lo = (axis == 0 ? center.x - half.x : center.y - half.y), hi = (axis == 0 ? center.x + half.x : center.y + half.y);
                if (d == 0)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2)
                {
                    float t = t1;
                    t1 = t2;
                    t2 = t;
                }
                enter = Math.Max(enter, t1);
                exit = Math.Min(exit, t2);
                if (enter > exit) return false;
            }
            distance = enter;
            return true;
        }
    }
}
