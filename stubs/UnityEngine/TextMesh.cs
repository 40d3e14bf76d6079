// Stand-in for the Unity engine's TextMesh (the engine is not here): holds its text and colour; nothing
// is drawn.
namespace UnityEngine
{
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }
}
