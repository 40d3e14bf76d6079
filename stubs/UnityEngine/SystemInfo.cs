// Stand-in for the Unity engine's SystemInfo and Handheld (the engine is not here): the device as the
// stand-in has it: nothing is rendered, so image effects are unsupported and no activity spinner is shown.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static bool supportsImageEffects { get { return false; } }
    }

    public static class Handheld
    {
        public static void StartActivityIndicator()
        {
        }

        public static void StopActivityIndicator()
        {
        }

        /// <summary>The stand-in device has no vibration motor.</summary>
        public static void Vibrate()
        {
        }
    }
}
