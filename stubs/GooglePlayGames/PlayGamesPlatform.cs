// Stand-in for Google Play Games' PlayGamesPlatform (the service is not here): sign-in succeeds as a
// stand-in user; achievement increments are taken while signed in and go nowhere.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;

        static PlayGamesPlatform()
        {
            EngineHost.Resetting += () => instance = null;
        }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                    instance = new PlayGamesPlatform();
                return instance;
            }
        }

        /// <summary>Makes this platform Social.Active.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        public ILocalUser localUser { get { return user; } }

        public void Authenticate(Action<bool> callback)
        {
            user.authenticated = true;
            callback(true);
        }

        /// <summary>The callback says whether the increment was taken (only while signed in).</summary>
        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            callback(user.authenticated);
        }

        public void ShowAchievementsUI()
        {
        }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated { get; internal set; }
    }
}
