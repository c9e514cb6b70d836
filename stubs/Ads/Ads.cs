// Stands in for the ad network: rewarded videos and interstitials.
using System;
using UnityEngine;

public enum AdResult { Finished, Skipped, Failed }

public static class Ads
{
    // Whether a video is loaded and how watching it ends; the host chooses them.
    public static bool videoReady = true;
    public static AdResult videoResult = AdResult.Finished;
    public static int interstitialsShown;

    public static bool IsVideoReady() => videoReady;
    /// <summary>A video that is not loaded ends Failed.</summary>
    public static void ShowVideo(Action<AdResult> onClosed) => Host.Post(() => onClosed(videoReady ? videoResult : AdResult.Failed));
    public static void ShowInterstitial() => interstitialsShown++;
}
