// Stand-in for Google Play Games' PlayGamesPlatform (the service is not here): sign-in succeeds as a
// stand-in user, and the achievement increments reported while signed in are kept to be read back.
using System;
using System.Collections.Generic;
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

        /// <summary>The increments reported (achievement id, steps), in order (tests read them).</summary>
        public readonly List<KeyValuePair<string, int>> ReportedIncrements = new List<KeyValuePair<string, int>>();

        /// <summary>How many times the achievements UI was opened.</summary>
        public int AchievementsUIShown { get; private set; }

        public ILocalUser localUser { get { return user; } }

        public void Authenticate(Action<bool> callback)
        {
            user.authenticated = true;
            callback(true);
        }

        /// <summary>Reports while signed in; the callback says whether it was taken.</summary>
        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            if (user.authenticated)
                ReportedIncrements.Add(new KeyValuePair<string, int>(achievementID, steps));
            callback(user.authenticated);
        }

        public void ShowAchievementsUI()
        {
            AchievementsUIShown++;
        }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated { get; internal set; }
    }
}
