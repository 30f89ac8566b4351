// Stand-in for the Google Mobile Ads plug-in's Android clients: each serves a blank placeholder ad.
using System;
using System.Threading.Tasks;
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Android {
	/// <summary>
	/// Imitates the Google Mobile Ads Android clients with no network: every load succeeds after
	/// 500 ms on a pool thread, failures are never reported, and showing an interstitial only logs
	/// and fires closing.
	/// </summary>
	internal static class PlaceholderAd {
		internal const int LoadMillis = 500;

		// Runs the action after the delay on a pool thread; the game's handlers only set flags or log.
		internal static void After(int millis, Action action) {
			Task.Delay(millis).ContinueWith(t => {
				try {
					action();
				} catch (Exception e) {
					UnityEngine.Debug.Log("Placeholder ad callback failed: " + e);
				}
			});
		}
	}

	internal class AndroidInterstitialClient : IGoogleMobileAdsInterstitialClient {
		IAdListener listener;
		string adUnitId;
		volatile bool loaded;
		volatile bool destroyed;

		public AndroidInterstitialClient(IAdListener listener) {
			this.listener = listener;
		}

		public void CreateInterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

		public void LoadAd(AdRequest request) {
			PlaceholderAd.After(PlaceholderAd.LoadMillis, () => {
				if (destroyed)
					return;
				loaded = true;
				listener.FireAdLoaded();
			});
		}

		public bool IsLoaded() { return loaded && !destroyed; }

		public void ShowInterstitial() {
			if (!IsLoaded())
				return;
			loaded = false;
			UnityEngine.Debug.Log("AdMob placeholder interstitial shown (" + adUnitId + ").");
			listener.FireAdClosing();
		}

		public void DestroyInterstitial() { destroyed = true; }
	}

	internal class AndroidBannerClient : IGoogleMobileAdsBannerClient {
		IAdListener listener;
		string adUnitId;
		volatile bool destroyed;

		public AndroidBannerClient(IAdListener listener) {
			this.listener = listener;
		}

		public void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position) { this.adUnitId = adUnitId; }

		public void LoadAd(AdRequest request) {
			PlaceholderAd.After(PlaceholderAd.LoadMillis, () => {
				if (destroyed)
					return;
				UnityEngine.Debug.Log("AdMob placeholder banner loaded and shown (" + adUnitId + ").");
				listener.FireAdLoaded();
			});
		}

		public void ShowBannerView() { UnityEngine.Debug.Log("AdMob placeholder banner shown (" + adUnitId + ")."); }
		public void HideBannerView() { UnityEngine.Debug.Log("AdMob placeholder banner hidden."); }
		public void DestroyBannerView() { destroyed = true; }
	}
}
