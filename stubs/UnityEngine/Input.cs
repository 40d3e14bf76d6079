// Stand-in for the Unity engine's Input (the engine is not here): the stand-in device is a touch
// screen, so no mouse button is held; touches come through the EventSystem stand-in.
namespace UnityEngine
{
    public static class Input
    {
        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetMouseButton(int button)
        {
            return false;
        }
    }
}
