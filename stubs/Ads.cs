// Stand-in for the ConsoliAds SDK and the game's ad and analytics wrapper around it: nothing is
// shown or sent; each call writes a line saying what was asked for. A rewarded video counts as
// watched at once, so its shown event fires.
using System;
using UnityEngine;

public static class ConsoliAds {
    public static event Action onRewardedVideoAdShownEvent;

    internal static void ShowRewardedVideo() {
        Debug.Log("Ads: rewarded video shown");
        onRewardedVideoAdShownEvent?.Invoke();
    }
}

public static class ConsoliPELDERIXUtills {
    public static void logScreen(string screen) => Debug.Log("Ads: logScreen " + screen);
    public static void hideBanner() => Debug.Log("Ads: hideBanner");
    public static void showAd(int scene) => Debug.Log("Ads: showAd(" + scene + ") interstitial asked for");
    public static void showRewardedVideo() => ConsoliAds.ShowRewardedVideo();
    public static void sendFeedbackEmail() => Debug.Log("Ads: sendFeedbackEmail");
}
