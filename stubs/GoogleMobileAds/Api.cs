// Stand-in for the Google Mobile Ads plug-in's API: serves a blank placeholder ad through the Android client.
using System;
using System.Collections.Generic;
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api {
	public enum Gender { Unknown, Male, Female }

	public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }

	public class AdSize {
		/// <summary>
		/// Banner has no width or height here; the plug-in's Banner is 320 by 50.
		/// </summary>
		public static readonly AdSize Banner = new AdSize();
	}

	public class AdRequest {
		public List<string> TestDevices = new List<string>();
		public Gender? Gender;

		public class Builder {
			AdRequest request = new AdRequest();

			public Builder AddTestDevice(string deviceId) { request.TestDevices.Add(deviceId); return this; }
			public Builder SetGender(Gender gender) { request.Gender = gender; return this; }
			/// <summary>
			/// Build returns the builder's own request, so later builder calls change requests
			/// already built; the plug-in's Build makes a new AdRequest each time.
			/// </summary>
			public AdRequest Build() { return request; }
		}
	}

	public class InterstitialAd : IAdListener {
		IGoogleMobileAdsInterstitialClient client;

		public event EventHandler<EventArgs> AdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
		public event EventHandler<EventArgs> AdClosing;
		public event EventHandler<EventArgs> AdLeftApplication;

		public InterstitialAd(string adUnitId) {
			client = GoogleMobileAdsClientFactory.GetGoogleMobileAdsInterstitialClient(this);
			client.CreateInterstitialAd(adUnitId);
		}

		public void LoadAd(AdRequest request) { client.LoadAd(request); }
		public bool IsLoaded() { return client.IsLoaded(); }
		public void Show() { client.ShowInterstitial(); }
		public void Destroy() { client.DestroyInterstitial(); }

		void IAdListener.FireAdLoaded() { AdLoaded?.Invoke(this, EventArgs.Empty); }
		void IAdListener.FireAdFailedToLoad(string message) { AdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = message }); }
		void IAdListener.FireAdClosing() { AdClosing?.Invoke(this, EventArgs.Empty); }
		void IAdListener.FireAdLeftApplication() { AdLeftApplication?.Invoke(this, EventArgs.Empty); }
	}

	// The game listens to no banner event, so the banner's client reports to nobody.
	public class BannerView : IAdListener {
		IGoogleMobileAdsBannerClient client;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position) {
			client = GoogleMobileAdsClientFactory.GetGoogleMobileAdsBannerClient(this);
			client.CreateBannerView(adUnitId, adSize, position);
		}

		public void LoadAd(AdRequest request) { client.LoadAd(request); }
		public void Show() { client.ShowBannerView(); }
		public void Hide() { client.HideBannerView(); }
		public void Destroy() { client.DestroyBannerView(); }

		void IAdListener.FireAdLoaded() { }
		void IAdListener.FireAdFailedToLoad(string message) { }
		void IAdListener.FireAdClosing() { }
		void IAdListener.FireAdLeftApplication() { }
	}
}
