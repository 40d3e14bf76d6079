// Stand-in for the Facebook SDK's FB (the service is not here): Init succeeds, a login succeeds as a
// stand-in user, and what is logged (ActivateApp, LogAppEvent) or shared is kept in order to be read back.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public static class FB
    {
        /// <summary>The app events logged, in order (tests read them).</summary>
        public static readonly List<AppEvent> LoggedEvents = new List<AppEvent>();

        /// <summary>The links shared, in order (tests read them).</summary>
        public static readonly List<SharedLink> Shares = new List<SharedLink>();

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get; private set; }

        /// <summary>The permissions the stand-in user granted at login.</summary>
        public static readonly List<string> GrantedPermissions = new List<string>();

        static FB()
        {
            EngineHost.Resetting += () =>
            {
                LoggedEvents.Clear();
                Shares.Clear();
                GrantedPermissions.Clear();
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

        /// <summary>Logs the app's activation, as the SDK does, under its event name.</summary>
        public static void ActivateApp()
        {
            LoggedEvents.Add(new AppEvent("fb_mobile_activate_app", null, null));
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            LoggedEvents.Add(new AppEvent(logEvent, valueToSum, parameters));
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            IsLoggedIn = true;
            GrantedPermissions.AddRange(permissions);
            if (callback != null)
                callback(new Result());
        }

        public static void ShareLink(Uri contentURL, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            Shares.Add(new SharedLink(contentURL, contentTitle, contentDescription));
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

    /// <summary>An app event as logged.</summary>
    public class AppEvent
    {
        public readonly string Name;
        public readonly float? ValueToSum;
        public readonly Dictionary<string, object> Parameters;

        public AppEvent(string name, float? valueToSum, Dictionary<string, object> parameters)
        {
            Name = name;
            ValueToSum = valueToSum;
            Parameters = parameters;
        }
    }

    /// <summary>A link as shared.</summary>
    public class SharedLink
    {
        public readonly Uri ContentURL;
        public readonly string Title;
        public readonly string Description;

        public SharedLink(Uri contentURL, string title, string description)
        {
            ContentURL = contentURL;
            Title = title;
            Description = description;
        }
    }
}
