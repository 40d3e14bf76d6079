// Stand-in for the Unity engine's Vector2 (the engine is not here): a 2D vector of floats.
namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
