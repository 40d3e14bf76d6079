// Stand-in for the Unity engine's Social API (the platform services are not here): Social.Active is the
// platform a plugin sets (none until then; EngineHost.Reset clears it), and calls go to it.
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static Social()
        {
            EngineHost.Resetting += () => Active = null;
        }

        public static ISocialPlatform Active { get; set; }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        void ShowAchievementsUI();
    }

    public interface ILocalUser
    {
        bool authenticated { get; }
    }
}
