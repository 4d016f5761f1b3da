/*
 * Each call loads a new appnext interstitial and shows it once it has loaded. The caller's
 * callback runs after showAd on load, or after the error is logged; a null callback is skipped.
 */
using System;
using appnext;
using UnityEngine;

/// <summary>
/// Shows appnext interstitials; onDone runs once the ad is shown or has failed.
/// </summary>
public class AppnextManager : Singleton<AppnextManager>
{
    [SerializeField]
    private string placementId;

    private void Awake()
    {
        Immortalize();
    }

    public void ShowInterstitial(Action onDone)
    {
        // A new Interstitial and new handlers are made on every call, so nothing carries over from
        // an earlier ad.
        var interstitial = new Interstitial(placementId);
        interstitial.onAdLoadedDelegate += ad =>
        {
            ad.showAd();
            if (onDone != null) onDone();
        };
        interstitial.onAdErrorDelegate += (ad, error) =>
        {
            Debug.Log("Appnext: " + error);
            if (onDone != null) onDone();
        };
        interstitial.loadAd();
    }

    public void ShowStaticInterstitial()
    {
        ShowInterstitial(null);
    }
}
