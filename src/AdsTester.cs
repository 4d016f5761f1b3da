using System.Collections;
using UnityEngine;
using appnext;
using UnityEngine.SceneManagement;

/// <summary>
/// Debug screen with immediate-mode buttons for loading AppNext interstitials and driving
/// IronSource by hand. Events are written to an on-screen log.
/// </summary>
public class AdsTester : MonoBehaviour
{
    bool isAppNextRequested = false;
    bool rewardedVideoAvailability = false;
    bool isInterstitialReady = false;
    private Interstitial interstitial;
    public string logs = string.Empty;
    bool isIronSourceInit = false;

    private void Start()
    {
    }
    /// <summary>
    /// Handlers are attached before init so callbacks raised during start-up are not missed. Only
    /// the INIT button calls this, and that button is hidden once isIronSourceInit is set.
    /// </summary>
    void IronSourceInit()
    {
        IronSource.Agent.setAdaptersDebug(Debug.isDebugBuild);

        //Add Rewarded Video Events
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
        isIronSourceInit = true;
        IronSource.Agent.init("YOUR_IRONSOURCE_APP_KEY");
        // An interstitial load is requested right after init. The ready callback sets the flag
        // shown in the labels.
        IronSource.Agent.loadInterstitial();
    }

    /// <summary>
    /// Creates the interstitial, attaches handlers, then requests the load, one frame apart. The ad
    /// is shown as soon as it loads.
    /// </summary>
    IEnumerator LoadAd()
    {
        Log("APPNEXT INIT");
        interstitial = new Interstitial("YOUR_APPNEXT_PLACEMENT_ID");
        yield return null;
        {
            Log("APPNEXT EVENTS");
            interstitial.onAdLoadedDelegate += (Ad ad) =>
            {
                Log("APPNEXT ADLOADED");
                ad.showAd();
                Log("APPNEXT SHOW");
                // Both the load and error handlers clear the request flag, so the button works
                // again.
                isAppNextRequested = false;
            };
            interstitial.onAdErrorDelegate += (Ad ad, string errorMessage) =>
            {
                Log("APPNEXT ERROR: " + errorMessage);
                isAppNextRequested = false;
            };
        }
        yield return null;
        {
            Log("APPNEXT LOAD REQUEST");
            interstitial.loadAd();
        }
    }
    /// <summary>
    /// The newest message goes on top of the log.
    /// </summary>
    void Log(string msg)
    {
        logs = msg + "\n" + logs;
    }
    void OnApplicationPause(bool isPaused)
    {
       
    }

    private void OnGUI()
    {
        if (GUILayout.Button("EXIT\n"))
        {
            SceneManager.LoadScene("MainScene");
        }
        // The button is drawn before the flag is checked, so it stays visible while a request is
        // pending but clicks are ignored.
        if (GUILayout.Button("LOAD APPNEXT\n") && !isAppNextRequested)
        {
            isAppNextRequested = true;
            StartCoroutine(LoadAd());
        }
        // The flag is tested first, so the button is not drawn at all once IronSource has been
        // initialized.
        if (!isIronSourceInit && GUILayout.Button("INIT IRONSOURCE\n"))
        {
            IronSourceInit();
        }
        if (GUILayout.Button("VALIDATE IRONSOURCE\n"))
        {
            IronSource.Agent.validateIntegration();
        }
        GUILayout.Label("rewardedVideoAvailability "+ rewardedVideoAvailability);
        if (GUILayout.Button("SHOW IRONSOURCE REWARDED\n"))
        {
            // Shown without checking rewardedVideoAvailability; the label above only reports it.
            IronSource.Agent.showRewardedVideo();
        }
        GUILayout.Label("rewardedVideoAvailability" + isInterstitialReady);

        if (GUILayout.Button("SHOW IRONSOURCE INTERSTITIAL\n"))
        {
            IronSource.Agent.showInterstitial();
        }

        GUILayout.Label(logs);
    }

    //Invoked when the RewardedVideo ad view has opened.
    //Your Activity will lose focus. Please avoid performing heavy 
    //tasks till the video ad will be closed.
    void RewardedVideoAdOpenedEvent()
    {

    }

    //Invoked when the RewardedVideo ad view is about to be closed.
    //Your activity will now regain its focus.
    void RewardedVideoAdClosedEvent()
    {
    }
    /// <summary>
    /// Feeds the availability label drawn in OnGUI.
    /// </summary>
    void RewardedVideoAvailabilityChangedEvent(bool available)
    {
        Log("IRON REW AVAIL " + available);
        rewardedVideoAvailability = available;
    }
    //Invoked when the video ad starts playing. 
    void RewardedVideoAdStartedEvent()
    {

    }
    //Invoked when the video ad finishes playing. 
    void RewardedVideoAdEndedEvent()
    {

    }
    //Invoked when the user completes the video and should be rewarded. 
    //If using server-to-server callbacks you may ignore this events and wait for the callback from the  ironSource server.
    //<param name="placement">IronSourcePlacement - the Placement the user completed a video from.</param>
    void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {

    }

    //Invoked when RewardedVideo.Show() failed to show a video. 
    void RewardedVideoAdShowFailedEvent(IronSourceError error)
    {

    }

    //Invoked when Interstitial ad failed to load. 
    //<param name="error">IronSourceError - An object which represents the reason of load failure.</param>
    void InterstitialAdLoadFailedEvent(IronSourceError error)
    {
        Log("IRON INTER FAIL" + error.getDescription());
    }
    //Invoked when the Interstitial ad was shown successfully. 
    void InterstitialAdShowSucceededEvent()
    {

    }

    //Invoked when Interstitial ad failed to show.
    //<param name="error">IronSourceError - An object which represents the reason of show failure.</param> 
    void InterstitialAdShowFailedEvent(IronSourceError error)
    {

    }

    //Invoked when end user clicked on the interstitial ad. Ad click originates Inters view closure and return to the app. Will be followed by InterstitialOnAdClosedEvent.
    void InterstitialAdClickedEvent()
    {

    }

    //Invoked when the interstitial ad closed and the user goes back to the application screen.
    void InterstitialAdClosedEvent()
    {

    }

    //Invoked when the interstitial ad is ready to be shown.
    void InterstitialAdReadyEvent()
    {
        isInterstitialReady = true;
    }

    //Invoked when the Interstitial Ad Unit has opened.
    void InterstitialAdOpenedEvent()
    {

    }
}
