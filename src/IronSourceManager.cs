/*
 * Wraps the ironSource SDK for rewarded videos. Start registers the event handlers and initialises
 * the SDK once, and the Show methods store a completion callback and a failure callback before
 * showing a video. SDK events then resolve that pair: the rewarded event runs the completion
 * callback, and the close and show-failed events run the failure one. Each handler clears both
 * callbacks, so a callback runs at most once per show. Interstitial events are registered too, but
 * only the ready flag is recorded.
 */
using DarkTonic.MasterAudio;
using DALRARIA.KH;
using UnityEngine;

public class IronSourceManager : Singleton<IronSourceManager>
{
    bool isRewardedVideoReady = false;
    bool isInterstitialReady = false;
    System.Action onRewardedVideoCompleted = null;
    System.Action onRewardedVideoFailed = null;
    bool isIronSourceInit = false;

    private void Awake()
    {
        Immortalize();
    }

    private void Start()
    {
        IronSourceInit();
    }

    void IronSourceInit()
    {
        // Guards against registering the handlers twice, which would make each SDK event call its
        // handler twice.
        if (isIronSourceInit) return;
        isIronSourceInit = true;
        IronSource.Agent.setAdaptersDebug(Debug.isDebugBuild);
        //Add Rewarded Events
        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;

        //Add Interstitial Events
        IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
        IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;

        IronSource.Agent.init("YOUR_IRONSOURCE_APP_KEY");
        //Verify Integration
        IronSource.Agent.validateIntegration();
    }

    public void ShowRewardedAds(System.Action _onRewardedVideoCompleted, System.Action onFailed = null)
    {
        // Asks the SDK at call time rather than reading isRewardedVideoReady.
        if (IronSource.Agent.isRewardedVideoAvailable())
        {
            onRewardedVideoFailed = onFailed;
            onRewardedVideoCompleted = _onRewardedVideoCompleted;
            IronSource.Agent.showRewardedVideo();
        }
        else
        {
            // With no video available, the stored callbacks are left as they were and a 'noads'
            // popup is shown. The popup's callback runs onFailed when one was given.
            GenericPopupManager.Instance.Show("noads", null, null, () => { if (onFailed != null) onFailed(); });
        }
    }
    public void ShowRewardedAdsNoFailPopUp(System.Action _onRewardedVideoCompleted, System.Action onFailed = null)
    {
        if (IronSource.Agent.isRewardedVideoAvailable())
        {
            onRewardedVideoFailed = onFailed;
            onRewardedVideoCompleted = _onRewardedVideoCompleted;
            IronSource.Agent.showRewardedVideo();
        }
        else
        {
            // Same as ShowRewardedAds, but it reports unavailability by calling onFailed directly,
            // without a popup.
            if (onFailed != null) onFailed();
        }
    }

    // Unity Player
    void OnApplicationPause(bool isPaused)
    {
        // Forwards the app's pause state to the SDK.
        IronSource.Agent.onApplicationPause(isPaused);
    }

    #region REWARDED VIDEO
    void RewardedVideoAdOpenedEvent() { }

    void RewardedVideoAdClosedEvent()
    {
        // If the close event arrives before the rewarded event, the failure callback runs and the
        // completion callback is dropped. The rewarded event then finds nothing to call.
        if (onRewardedVideoCompleted != null) onRewardedVideoCompleted = null;
        if (onRewardedVideoFailed != null) { onRewardedVideoFailed(); onRewardedVideoFailed = null; }
    }
    void RewardedVideoAvailabilityChangedEvent(bool available)
    {
        isRewardedVideoReady = available;
    }
    void RewardedVideoAdStartedEvent() { }
    void RewardedVideoAdEndedEvent() { }
    void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        // Clearing the failure callback first means the close event that follows finds nothing to
        // run.
        if (onRewardedVideoFailed != null) onRewardedVideoFailed = null;
        if (onRewardedVideoCompleted != null) { onRewardedVideoCompleted(); onRewardedVideoCompleted = null; }
    }
    void RewardedVideoAdShowFailedEvent(IronSourceError error)
    {
        if (onRewardedVideoCompleted != null) onRewardedVideoCompleted = null;
        if (onRewardedVideoFailed != null) { onRewardedVideoFailed(); onRewardedVideoFailed = null; }
    }
    #endregion

    #region INTERSTITIAL
    void InterstitialAdLoadFailedEvent(IronSourceError error) { }
    void InterstitialAdShowSucceededEvent() { }
    void InterstitialAdShowFailedEvent(IronSourceError error) { }
    void InterstitialAdClickedEvent() { }
    void InterstitialAdClosedEvent() { }
    void InterstitialAdReadyEvent()
    {
        isInterstitialReady = true;
    }
    void InterstitialAdOpenedEvent() { }
    #endregion
}
