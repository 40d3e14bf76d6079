// Stand-in for the Unity engine's Sprite (the engine is not here): an image asset, known by its name,
// a blank placeholder of 100 x 100 pixels at 100 pixels per unit; nothing is drawn.
namespace UnityEngine
{
    public class Sprite : Object
    {
        Rect pixelRect = new Rect(0, 0, 100, 100);
        float unitPixels = 100f;

        public Rect rect { get { return pixelRect; } }

        public float pixelsPerUnit { get { return unitPixels; } }

        /// <summary>The sprite's extent in world units: its pixel size over pixelsPerUnit.</summary>
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(pixelRect.width, pixelRect.height, 0) / unitPixels); } }
    }
}
