// Stand-in for the Unity engine's ContactPoint2D (the engine is not here): where two colliders touch.
namespace UnityEngine
{
    public struct ContactPoint2D
    {
        public Vector2 point;
    }
}
