using System;
using Facebook.Unity;

/// <summary>
/// Shares the game's link on Facebook for the logged-in player.
/// </summary>
public static class FBController
{
    private const string SHARE_URL = "https://play.google.com/store/apps";

    public static void ShareResult(FacebookDelegate<IShareResult> callback)
    {
        FB.ShareLink(new Uri(SHARE_URL), callback: callback);
    }
}
