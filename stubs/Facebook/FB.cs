// Stand-in for the Facebook SDK's FB (the service is not here): Init succeeds, a login and a share succeed
// as a stand-in user, and app events go nowhere.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get; private set; }

        static FB()
        {
            EngineHost.Resetting += () =>
            {
                IsInitialized = false;
                IsLoggedIn = false;
            };
        }

        public static void Init(InitDelegate onInitComplete)
        {
            IsInitialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        public static void ActivateApp()
        {
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            IsLoggedIn = true;
            if (callback != null)
                callback(new Result());
        }

        public static void ShareLink(Uri contentURL, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            if (callback != null)
                callback(new Result());
        }

        /// <summary>A login or share that went through (the stand-in user never cancels).</summary>
        sealed class Result : ILoginResult, IShareResult
        {
            public bool Cancelled { get { return false; } }
        }
    }

    public interface IResult
    {
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IShareResult : IResult
    {
    }
}
