/*
 * Keeps a Google Mobile Ads interstitial and a bottom banner in step with the ShowInterstitial and
 * ShowBanner flags, checking them once per whole second of real time and creating or destroying
 * each ad to match. Start publishes the component as Instance so other code can hide or show the
 * banner. A shown interstitial is destroyed when it closes or sends the user away, and a failed
 * load is destroyed after a growing delay. Either way, the next tick requests a new one.
 */
using UnityEngine;
using System;

using GoogleMobileAds.Api;

/// <summary>
/// All logic to show a GoogleAd for SougenDrinking.
/// </summary>
internal class GoogAdController : MonoBehaviour
{
	internal static GoogAdController Instance { get; private set; }

	public bool ShowBanner;
	public bool ShowInterstitial;

	System.TimeSpan constBdayOffset = System.TimeSpan.FromDays(7686);
	/// <summary>
	/// Retry delay in seconds. It doubles before each wait and is never reset, so the waits run 2,
	/// 4, 8, 16, 32, 64, then 120 from then on.
	/// </summary>
	int secs = 1;

	const string AD_UNIT_ID = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";

	InterstitialAd intAd;
	BannerView bannerView;
	AdRequest intRequest;
	AdRequest banRequest;

	internal void ShowLoadedInterstitial()
	{
		if (!ShowInterstitial)
			return;

		if (intAd == null || !intAd.IsLoaded())
		{
			Debug.LogWarning("Admob interstitial request - intAd is " + (intAd == null ? "nul" : "not loaded."));
			return;
		}

		intAd.AdClosing += onIntClosed;
		intAd.AdLeftApplication += onIntClosed;

		intAd.Show();
	}

	internal void BannerUnhide()
	{
		// Throws if no banner exists, as when ShowBanner is off.
		bannerView.Show();
	}
	internal void BannerHide()
	{
		bannerView.Hide();
	}

	void Start()
	{
		Instance = this;
		sec = (int)Time.realtimeSinceStartup;
	}

	int sec;
	void Update()
	{
		int newSec = (int)Time.realtimeSinceStartup;
		if (sec == newSec)
			return;
		sec = newSec;

		updateInterstitial();
		updateBanner();
	}

	private void updateInterstitial()
	{
		if (!ShowInterstitial && intAd != null)
		{
			intAd.Destroy();
			intAd = null;
		}
		else if (ShowInterstitial && intAd == null)
		{
			intAd = new InterstitialAd(AD_UNIT_ID);
			intRequest = buildRequest();
			intAd.LoadAd(intRequest);

			intAd.AdLoaded += delegate(object sender, EventArgs e)
			{
				Debug.Log("Admob load success.");
			};
			intAd.AdFailedToLoad += delegate(object sender, AdFailedToLoadEventArgs e)
			{
				Debug.LogError("Admob load failed. Error=" + e.Message);
				StartCoroutine(onAdLoadFailed());

			};
		}
	}

	private AdRequest buildRequest()
	{
		AdRequest.Builder builder = new AdRequest.Builder();
		builder.AddTestDevice("TEST_DEVICE_ID");

		return builder.Build();
	}

	private void onIntClosed(object sender, EventArgs e)
	{
		Debug.Log("SUCCESS?! ad closed (meaning it was shown.)");
		if (intAd == null)
			return;
		intAd.Destroy();
		intAd = null;
	}

	System.Collections.IEnumerator onAdLoadFailed()
	{
		secs = Mathf.Min(secs*2, 120);
		yield return new WaitForSeconds(secs);

		// A load that succeeded during the wait is kept.
		if (intAd != null && !intAd.IsLoaded())
		{
			intAd.Destroy();
			intAd = null;	//	Retry request.
		}
	}

	private void updateBanner()
	{
		if (!ShowBanner && bannerView != null)
		{
			bannerView.Destroy();
			bannerView = null;
		}
		else if (ShowBanner && bannerView == null)
		{
			bannerView = new BannerView(AD_UNIT_ID, AdSize.Banner, AdPosition.Bottom);
			banRequest = new AdRequest.Builder().Build();
			bannerView.LoadAd(banRequest);
		}
	}

}
