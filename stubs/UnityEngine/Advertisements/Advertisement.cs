// Stand-in for Unity Ads (the ad service is not here): an ad is always ready, and showing one reports
// the result a test sets (Finished by default and at each reset) to the options' callback.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>Test side: the result each ad shown reports.</summary>
        public static ShowResult TestResult = ShowResult.Finished;

        static Advertisement()
        {
            EngineHost.Resetting += () => TestResult = ShowResult.Finished;
        }

        public static bool IsReady(string placementId = null)
        {
            return true;
        }

        public static void Show(string placementId = null, ShowOptions options = null)
        {
            if (options != null && options.resultCallback != null)
                options.resultCallback(TestResult);
        }
    }
}
