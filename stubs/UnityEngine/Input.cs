// Stand-in for the Unity engine's Input (the engine is not here): mouse buttons held as the host sets
// them (EngineHost.SetMouseButton); touches come through the EventSystem stand-in.
namespace UnityEngine
{
    public static class Input
    {
        internal static bool[] buttons = new bool[3];

        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetMouseButton(int button)
        {
            return buttons[button];
        }
    }
}
