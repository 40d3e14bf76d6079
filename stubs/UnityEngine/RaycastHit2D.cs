// Stand-in for the Unity engine's RaycastHit2D (the engine is not here): what a ray met; no collider
// when it met nothing.
namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
    }
}
