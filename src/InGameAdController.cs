using System;
using UnityEngine.Advertisements;

/// <summary>
/// The rewarded video ad: whether one is ready, whether one is showing now, and showing one, which
/// answers true when the video was watched to the end.
/// </summary>
public static class InGameAdController
{
    private const string PLACEMENT = "rewardedVideo";
    private static bool showing;

    public static bool IsReady()
    {
        return Advertisement.IsReady(PLACEMENT);
    }

    public static bool IsADShowing()
    {
        return showing;
    }

    public static void ShowAd(Action<bool> onResult)
    {
        showing = true;
        Advertisement.Show(PLACEMENT, new ShowOptions
        {
            resultCallback = result =>
            {
                showing = false;
                onResult(result == ShowResult.Finished);
            }
        });
    }
}
