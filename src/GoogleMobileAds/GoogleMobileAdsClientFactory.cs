/*
 * Supplies the ad clients. Each factory method wraps the given listener in a new Android banner or
 * interstitial client, with no platform check, so callers always receive the Android
 * implementation behind the common client interfaces.
 */
using UnityEngine;
using GoogleMobileAds.Common;
using GoogleMobileAds.Android;

namespace GoogleMobileAds
{
    internal class GoogleMobileAdsClientFactory
    {
        #region IGoogleMobileAdsBannerClient factory method
 
        internal static IGoogleMobileAdsBannerClient GetGoogleMobileAdsBannerClient(IAdListener listener)
        {
            return new AndroidBannerClient(listener);
        }
 
        #endregion
        #region IGoogleMobileAdsInterstitialClient factory method
 
        internal static IGoogleMobileAdsInterstitialClient GetGoogleMobileAdsInterstitialClient(IAdListener listener)
        {
            return new AndroidInterstitialClient(listener);
        }

        #endregion
    }
}
