// Stand-in for the Unity engine's Time (the engine is not here): game time is the sum of the host's
// frame deltas times timeScale, never the wall clock; EngineHost.Step advances it.
namespace UnityEngine
{
    public static class Time
    {
        internal static float frameDelta;
        internal static bool inFixedStep;

        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }

        /// <summary>The frame's scaled delta; inside FixedUpdate, the fixed step.</summary>
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }

        internal static void Reset()
        {
            frameDelta = 0;
            inFixedStep = false;
            time = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
