using GoogleMobileAds.Api;
using UnityEngine;

namespace Fennolix.Ads
{
    public class GoogleAdsManager : MonoBehaviour
    {
        private InterstitialAd _interstitial;

        // Start is called before the first frame update
        void Start()
        {
            string appId = "ca-app-pub-XXXXXXXXXXXXXXXX~XXXXXXXXXX";
            MobileAds.Initialize(appId);
            RequestInterstitial();
        }

        private void RequestInterstitial()
        {
            string adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
            
            // Initialize an InterstitialAd.
            _interstitial = new InterstitialAd(adUnitId);
            // Create empty ad request.
            AdRequest request = new AdRequest.Builder().Build();

            // Load the interstitial with the request.
            _interstitial.LoadAd(request);
        }

        public void ShowInterstitial()
        {
            // Does nothing until the ad finishes loading, so early calls are silently skipped.
            if (_interstitial.IsLoaded())
            {
                _interstitial.Show();
                // Requests the next ad right after showing, so a later call can find one ready.
                RequestInterstitial();
            }
        }
    }

}
