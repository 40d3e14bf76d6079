// Stand-in for Google Play Games' PlayGamesPlatform (the service is not here): sign-in succeeds as a
// stand-in user; achievement increments are taken while signed in and kept (Increments, and a line of
// the log); the achievements panel is a line of the log.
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

        public ILocalUser localUser { get { return user; } }

        public void Authenticate(Action<bool> callback)
        {
            user.authenticated = true;
            callback(true);
        }

        /// <summary>The increments taken, in order: the achievement's id and its steps.</summary>
        public readonly List<KeyValuePair<string, int>> Increments = new List<KeyValuePair<string, int>>();

        /// <summary>The callback says whether the increment was taken (only while signed in).</summary>
        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            if (user.authenticated)
            {
                Increments.Add(new KeyValuePair<string, int>(achievementID, steps));
                Debug.Log("PlayGames: increment " + achievementID + " by " + steps);
            }
            callback(user.authenticated);
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("PlayGames: the achievements panel is shown");
        }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated { get; internal set; }
    }
}
