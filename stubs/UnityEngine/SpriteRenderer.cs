// Stand-in for the Unity engine's SpriteRenderer (the engine is not here): holds the sprite, tint and
// flip set on it; nothing is drawn.
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }
}
