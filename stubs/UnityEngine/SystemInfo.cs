// Stand-in for the Unity engine's SystemInfo and Handheld (the engine is not here): the device as the
// stand-in has it: nothing is rendered, so image effects are unsupported; the activity spinner is a flag.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static bool supportsImageEffects { get { return false; } }
    }

    public static class Handheld
    {
        internal static bool activityIndicatorShown;

        public static void StartActivityIndicator()
        {
            activityIndicatorShown = true;
        }

        public static void StopActivityIndicator()
        {
            activityIndicatorShown = false;
        }

        /// <summary>The stand-in device has no vibration motor.</summary>
        public static void Vibrate()
        {
        }
    }
}
