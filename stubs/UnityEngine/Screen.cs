// Stand-in for the Unity engine's Screen (the engine is not here): the screen size in pixels (set by
// the host, portrait 720 x 1280 by default) and the full-screen flag.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
        public static bool fullScreen { get; set; }
    }
}
