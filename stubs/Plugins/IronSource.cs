// Stand-in for the IronSource ad SDK: after init a rewarded video is available; showing one fires
// the SDK's events in order (opened, started, ended, rewarded, closed). Interstitials load and show
// the same way. No ad is fetched or shown. See README.
using System;
using UnityEngine;

public class IronSource
{
    static IronSource agent;
    bool initialized, interstitialLoaded;

    public static IronSource Agent { get { return agent ?? (agent = new IronSource()); } }

    /// <summary>
    /// Empty here; the real SDK turns on adapter debug logging.
    /// </summary>
    public void setAdaptersDebug(bool enabled) { }

    public void init(string appKey)
    {
        initialized = true;
        Debug.Log("IronSource: init " + appKey);
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent?.Invoke(true);
    }

    public void validateIntegration()
    {
        Debug.Log("IronSource: integration " + (initialized ? "valid" : "not initialized"));
    }

    public bool isRewardedVideoAvailable() { return initialized; }

    public void showRewardedVideo()
    {
        if (!initialized)
        {
            IronSourceEvents.onRewardedVideoAdShowFailedEvent?.Invoke(new IronSourceError(509, "No ads to show"));
            return;
        }
        Debug.Log("IronSource: rewarded video shown");
        // These five events fire synchronously before this call returns, while the real SDK raises
        // them later as the ad plays.
        IronSourceEvents.onRewardedVideoAdOpenedEvent?.Invoke();
        IronSourceEvents.onRewardedVideoAdStartedEvent?.Invoke();
        IronSourceEvents.onRewardedVideoAdEndedEvent?.Invoke();
        IronSourceEvents.onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement());
        IronSourceEvents.onRewardedVideoAdClosedEvent?.Invoke();
    }

    public void loadInterstitial()
    {
        if (!initialized)
        {
            IronSourceEvents.onInterstitialAdLoadFailedEvent?.Invoke(new IronSourceError(510, "SDK not initialized"));
            return;
        }
        interstitialLoaded = true;
        IronSourceEvents.onInterstitialAdReadyEvent?.Invoke();
    }

    public void showInterstitial()
    {
        if (!interstitialLoaded)
        {
            IronSourceEvents.onInterstitialAdShowFailedEvent?.Invoke(new IronSourceError(509, "No interstitial loaded"));
            return;
        }
        interstitialLoaded = false;
        Debug.Log("IronSource: interstitial shown");
        IronSourceEvents.onInterstitialAdOpenedEvent?.Invoke();
        IronSourceEvents.onInterstitialAdShowSucceededEvent?.Invoke();
        IronSourceEvents.onInterstitialAdClosedEvent?.Invoke();
    }

    /// <summary>
    /// Empty here, unlike the real SDK, which uses it to pause and resume its ads.
    /// </summary>
    public void onApplicationPause(bool isPaused) { }
}

public static class IronSourceEvents
{
    public static Action onRewardedVideoAdOpenedEvent, onRewardedVideoAdClosedEvent, onRewardedVideoAdStartedEvent, onRewardedVideoAdEndedEvent;
    public static Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
    public static Action onInterstitialAdReadyEvent, onInterstitialAdShowSucceededEvent, onInterstitialAdClickedEvent, onInterstitialAdOpenedEvent, onInterstitialAdClosedEvent;
    public static Action<IronSourceError> onInterstitialAdLoadFailedEvent, onInterstitialAdShowFailedEvent;
}

public class IronSourcePlacement
{
}

public class IronSourceError
{
    readonly string description;

    public IronSourceError(int code, string description)
    {
        this.description = code + ": " + description;
    }

    public string getDescription() { return description; }
}
