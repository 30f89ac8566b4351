// Stand-in for the Amazon Mobile Ads plug-in: serves a blank placeholder interstitial ad.
using System;
using System.Threading.Tasks;

namespace com.amazon.mas.cpt.ads {
	/// <summary>
	/// Imitates the Amazon Mobile Ads plug-in with no network and no ad on screen; the key, testing
	/// and geolocation settings are only kept for ToString.
	/// </summary>
	public class ShouldEnable { public bool BooleanValue; }

	public class ApplicationKey { public string StringValue; }

	// The answer of LoadInterstitialAd, IsInterstitialAdReady and ShowInterstitialAd.
	public class BooleanResult {
		public bool BooleanValue;

		public BooleanResult(bool value) { BooleanValue = value; }
	}

	public enum AdType { Interstitial, Floating }

	public class Ad {
		public AdType AdType;
		public long Identifier;

		public string ToJson() {
			return "{\"adType\":\"" + AdType + "\",\"identifier\":" + Identifier + "}";
		}
	}

	public delegate void AdListener(Ad ad);

	public interface IAmazonMobileAds {
		void SetApplicationKey(ApplicationKey key);
		void EnableLogging(ShouldEnable enable);
		void EnableTesting(ShouldEnable enable);
		void EnableGeoLocation(ShouldEnable enable);
		void AddAdLoadedListener(AdListener listener);
		void AddAdFailedToLoadListener(AdListener listener);
		void AddAdDismissedListener(AdListener listener);
		void RemoveAdLoadedListener(AdListener listener);
		void RemoveAdFailedToLoadListener(AdListener listener);
		void RemoveAdDismissedListener(AdListener listener);
		Ad CreateInterstitialAd();
		BooleanResult LoadInterstitialAd();
		BooleanResult IsInterstitialAdReady();
		BooleanResult ShowInterstitialAd();
	}

	public class AmazonMobileAdsImpl : IAmazonMobileAds {
		public static IAmazonMobileAds Instance { get; } = new AmazonMobileAdsImpl();

		string appKey;
		bool logging, testing, geoLocation;
		long lastId;
		Ad interstitial;
		volatile bool loading, ready;
		AdListener loaded, failedToLoad, dismissed;

		AmazonMobileAdsImpl() {}

		public void SetApplicationKey(ApplicationKey key) { appKey = key.StringValue; }
		public void EnableLogging(ShouldEnable enable) { logging = enable.BooleanValue; }
		public void EnableTesting(ShouldEnable enable) { testing = enable.BooleanValue; }
		public void EnableGeoLocation(ShouldEnable enable) { geoLocation = enable.BooleanValue; }
		public void AddAdLoadedListener(AdListener listener) { loaded += listener; }
		public void AddAdFailedToLoadListener(AdListener listener) { failedToLoad += listener; }
		public void AddAdDismissedListener(AdListener listener) { dismissed += listener; }
		public void RemoveAdLoadedListener(AdListener listener) { loaded -= listener; }
		public void RemoveAdFailedToLoadListener(AdListener listener) { failedToLoad -= listener; }
		public void RemoveAdDismissedListener(AdListener listener) { dismissed -= listener; }

		public Ad CreateInterstitialAd() {
			interstitial = new Ad { AdType = AdType.Interstitial, Identifier = ++lastId };
			return interstitial;
		}

		// A load finishes after a short delay; one already under way makes this answer false.
		public BooleanResult LoadInterstitialAd() {
			if (loading)
				return new BooleanResult(false);
			loading = true;
			ready = false;
			Ad ad = interstitial ?? CreateInterstitialAd();
			// Every load succeeds after 500 ms on a pool thread; the failed-to-load listeners are
			// never called.
			Task.Delay(500).ContinueWith(t => {
				ready = true;
				loading = false;
				log("placeholder ad loaded");
				var l = loaded;
				if (l != null)
					l(ad);
			});
			return new BooleanResult(true);
		}

		public BooleanResult IsInterstitialAdReady() { return new BooleanResult(ready); }

		/// <summary>
		/// Nothing is drawn: the dismissed listeners run at once, as if the ad had been closed.
		/// </summary>
		public BooleanResult ShowInterstitialAd() {
			if (!ready)
				return new BooleanResult(false);
			ready = false;
			UnityEngine.Debug.Log("Amazon placeholder interstitial shown (" + interstitial.ToJson() + ").");
			var d = dismissed;
			if (d != null)
				d(interstitial);
			return new BooleanResult(true);
		}

		public override string ToString() {
			return "AmazonMobileAds(key=" + appKey + ", testing=" + testing + ", geo=" + geoLocation + ", loading=" + loading + ", ready=" + ready + ")";
		}

		void log(string msg) {
			if (logging)
				UnityEngine.Debug.Log("Amazon ads: " + msg);
		}
	}
}
