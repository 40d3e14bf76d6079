// Stand-in for the Unity engine's Bounds (the engine is not here): an axis-aligned box given by its
// centre and size, as a collider reports its extent.
namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }
    }
}
