// Plain stand-in for the InMobi and Vungle ad plug-ins: calls are recorded, no ad is ever served.
#pragma warning disable 67 // events raised only by a real ad network
using System;
using System.Collections.Generic;

/// <summary>
/// Calls are only written to PluginLog: InMobi banner and interstitial loads raise their failure
/// event with NO_FILL at once, and no other event is ever raised, so no ad loads or shows.
/// </summary>
public enum IMErrorCode { INVALID_REQUEST, INTERNAL_ERROR, NO_FILL, NETWORK_ERROR }
public enum InMobiAdSize { BANNER_320x50, IAB_BANNER, IAB_LEADERBOARD }
public enum InMobiAdPosition { bottom_center }

public static class InMobiAndroidManager
{
    public static event Action onInterstitialLoadedEvent;
    public static event Action<IMErrorCode> onInterstitialFailedEvent;
    public static event Action onBannerRequestSucceededEvent;
    public static event Action<IMErrorCode> onBannerRequestFailedEvent;

    // Every request is answered with no fill.
    internal static void InterstitialFailed() { if (onInterstitialFailedEvent != null) onInterstitialFailedEvent(IMErrorCode.NO_FILL); }
    internal static void BannerFailed() { if (onBannerRequestFailedEvent != null) onBannerRequestFailedEvent(IMErrorCode.NO_FILL); }
}

public static class InMobiAndroid
{
    public static void init(string appId, Dictionary<string, string> extras) { PluginLog.Add("InMobi: init " + appId); }
    public static void createBanner(InMobiAdPosition position, string propertyId, InMobiAdSize size, int refreshInterval)
    {
        PluginLog.Add("InMobi: createBanner " + position + " " + size);
        InMobiAndroidManager.BannerFailed();
    }
    public static void destroyBanner() { PluginLog.Add("InMobi: destroyBanner"); }
    public static void loadInterstitial(string propertyId) { PluginLog.Add("InMobi: loadInterstitial " + propertyId); InMobiAndroidManager.InterstitialFailed(); }
    public static void showInterstitial() { PluginLog.Add("InMobi: showInterstitial"); }
}

public static class Vungle
{
    public static event Action onAdStartedEvent;
    public static event Action onAdEndedEvent;
    public static event Action<double, double> onAdViewedEvent;
    public static event Action onCachedAdAvailableEvent;

    public static void init(string androidAppId, string iosAppId) { PluginLog.Add("Vungle: init " + androidAppId); }
    public static bool isAdvertAvailable() { return true; }
    public static void playAd(bool incentivized, string user) { PluginLog.Add("Vungle: playAd"); }
}
