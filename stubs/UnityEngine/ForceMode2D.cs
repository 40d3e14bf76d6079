// Stand-in for the Unity engine's ForceMode2D (the engine is not here): how AddForce applies a force.
namespace UnityEngine
{
    public enum ForceMode2D
    {
        /// <summary>A force over the next fixed step: velocity changes by force / mass * step.</summary>
        Force = 0
    }
}
