// Stand-in for the Unity engine's CollisionDetectionMode2D (the engine is not here): the body keeps the
// value; the stand-in's physics always sweeps a move against the colliders in its path.
namespace UnityEngine
{
    public enum CollisionDetectionMode2D
    {
        Discrete = 0,
        Continuous = 1
    }
}
