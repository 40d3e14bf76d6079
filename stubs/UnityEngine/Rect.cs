// Stand-in for the Unity engine's Rect (the engine is not here): an axis-aligned rectangle.
namespace UnityEngine
{
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public bool Overlaps(Rect other)
        {
            return other.x + other.width > x && other.x < x + width && other.y + other.height > y && other.y < y + height;
        }
    }
}
