// Stand-in for the Unity engine's UI Text (the engine is not here): holds its text and font settings;
// nothing is laid out or drawn.
namespace UnityEngine
{
    public enum VerticalWrapMode
    {
        Truncate,
        Overflow
    }
}

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
        public bool resizeTextForBestFit { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
    }
}
