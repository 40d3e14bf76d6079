// Stand-in for the Unity engine's Collision2D (the engine is not here): what OnCollisionEnter2D /
// OnCollisionStay2D tell one side about the other collider it touches.
namespace UnityEngine
{
    public class Collision2D
    {
        /// <summary>The other side's collider.</summary>
        public Collider2D collider;
        public ContactPoint2D[] contacts;

        internal Collision2D(Collider2D other, Vector2 point)
        {
            collider = other;
            contacts = new[] { new ContactPoint2D { point = point } };
        }

        /// <summary>The other side's object.</summary>
        public GameObject gameObject { get { return collider.gameObject; } }
    }
}
