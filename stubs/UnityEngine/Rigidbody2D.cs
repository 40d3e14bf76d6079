// Stand-in for the Unity engine's Rigidbody2D (the engine is not here): a body that the plain 2D
// physics (Physics2D) moves each fixed step: a dynamic one by gravity, forces and its velocity,
// stopped by solid colliders; a kinematic one by its velocity alone. A sleeping body stays put.
namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        /// <summary>Unity's default mass; src sets none.</summary>
        internal const float Mass = 1f;

        Vector2 linear;
        RigidbodyType2D type;
        internal float angularVelocity;     // degrees a second, about z
        internal Vector2 force;             // AddForce since the last step
        internal float torque;              // AddTorque since the last step
        internal bool asleep;
        internal bool moveQueued;           // MovePosition asked for a place
        internal Vector2 moveTarget;

        public Vector2 velocity
        {
            get { return linear; }
            set
            {
                linear = value;
                if (value.sqrMagnitude > 0) asleep = false;
            }
        }

        public float gravityScale { get; set; } = 1f;

        /// <summary>A change of type wakes the body.</summary>
        public RigidbodyType2D bodyType
        {
            get { return type; }
            set
            {
                if (type == value) return;
                type = value;
                asleep = false;
            }
        }

        public bool isKinematic
        {
            get { return type == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        public CollisionDetectionMode2D collisionDetectionMode { get; set; }

        /// <summary>The middle of its solid colliders weighted by their areas; its position if it has none.</summary>
        public Vector2 worldCenterOfMass
        {
            get
            {
                Vector2 sum = Vector2.zero;
                float area = 0;
                foreach (Collider2D c in Physics2D.SolidCollidersOf(this))
                {
                    Shape2D s = c.WorldShape();
                    sum += s.center * s.Area;
                    area += s.Area;
                }
                return area > 0 ? sum / area : (Vector2)transform.position;
            }
        }

        /// <summary>A dynamic body's velocity changes by force / mass over the next step.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            this.force += force;
            if (force.sqrMagnitude > 0) asleep = false;
        }

        /// <summary>A dynamic body's turn speed changes by torque / inertia over the next step.</summary>
        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            this.torque += torque;
            if (torque != 0) asleep = false;
        }

        /// <summary>The body moves to position in the next step (a dynamic one stops at what is in the way).</summary>
        public void MovePosition(Vector2 position)
        {
            moveQueued = true;
            moveTarget = position;
            asleep = false;
        }

        public void Sleep()
        {
            asleep = true;
        }

        public void WakeUp()
        {
            asleep = false;
        }

        /// <summary>Resistance to turning: that of its first solid collider's shape with the body's mass.</summary>
        internal float Inertia()
        {
            foreach (Collider2D c in Physics2D.SolidCollidersOf(this))
            {
                Shape2D s = c.WorldShape();
                return s.circle ? Mass * s.radius * s.radius / 2 : Mass * (s.half.sqrMagnitude * 4) / 12;
            }
            return Mass;
        }

        internal override void EngineEnabled()
        {
            Physics2D.bodies.Add(this);
        }

        internal override void EngineDisabled()
        {
            Physics2D.bodies.Remove(this);
        }
    }
}
