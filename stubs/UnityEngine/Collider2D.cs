// Stand-in for the Unity engine's Collider2D (the engine is not here): a 2D shape on an object, solid
// or a trigger; while enabled on an active object the plain physics (Physics2D) counts it, at the
// place its transform gives it now.
namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        Vector2 shapeOffset;

        // Kept by Physics2D: the world shape as last measured (dropped when the collider or a
        // transform above it changes), the cells of its grid the collider is filed under, and the
        // last lookup that met it.
        internal Shape2D shape;
        internal bool measured;
        internal bool filed;
        internal int cellX0, cellY0, cellX1, cellY1;
        internal int mark;

        public bool isTrigger { get; set; }

        /// <summary>The shape's centre in the object's own space.</summary>
        public Vector2 offset
        {
            get { return shapeOffset; }
            set
            {
                shapeOffset = value;
                Changed();
            }
        }

        /// <summary>The box around the shape in the world (z from the transform, no depth).</summary>
        public Bounds bounds
        {
            get
            {
                Shape2D s = WorldShape();
                return new Bounds(new Vector3(s.center.x, s.center.y, transform.position.z), (Vector3)(s.Extents * 2));
            }
        }

        /// <summary>The body that moves it: a Rigidbody2D on its object or the nearest parent.</summary>
        internal Rigidbody2D Body { get { return GetComponentInParent<Rigidbody2D>(); } }

        internal Shape2D WorldShape()
        {
            if (!measured)
            {
                shape = Measure();
                measured = true;
            }
            return shape;
        }

        /// <summary>The shape in the world now: the offset placed through the transform, the size
        /// scaled by its lossy scale, kept axis-aligned.</summary>
        internal abstract Shape2D Measure();

        /// <summary>Its shape or place changed: measure it again (and refile it) before it is next used.</summary>
        internal void Changed()
        {
            if (!measured) return;
            measured = false;
            if (live) Physics2D.moved.Add(this);
        }

        internal override void EngineEnabled()
        {
            measured = false;
            filed = false;
            Physics2D.colliders.Add(this);
            Physics2D.File(this);
        }

        internal override void EngineDisabled()
        {
            Physics2D.colliders.Remove(this);
            Physics2D.Unfile(this);
        }
    }
}
