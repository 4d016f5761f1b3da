// Stand-in for the appnext ad SDK: an interstitial with a placement id loads and shows at once;
// nothing is fetched. See README.
using UnityEngine;

namespace appnext
{
    public delegate void AdLoadedDelegate(Ad ad);
    public delegate void AdErrorDelegate(Ad ad, string error);

    public class Ad
    {
        protected readonly string placementID;
        bool loaded;
        public AdLoadedDelegate onAdLoadedDelegate;
        public AdErrorDelegate onAdErrorDelegate;

        public Ad(string placementID) { this.placementID = placementID; }

        public void loadAd()
        {
            if (string.IsNullOrEmpty(placementID))
            {
                onAdErrorDelegate?.Invoke(this, "No placement id");
                return;
            }
            loaded = true;
            onAdLoadedDelegate?.Invoke(this);
        }

        public void showAd()
        {
            if (!loaded)
            {
                onAdErrorDelegate?.Invoke(this, "Ad not loaded");
                return;
            }
            loaded = false;
            // Here showAd only writes a log line; the real SDK displays the interstitial.
            Debug.Log("Appnext: " + GetType().Name + " shown for " + placementID);
        }
    }

    public class Interstitial : Ad
    {
        public Interstitial(string placementID) : base(placementID) { }
    }
}
