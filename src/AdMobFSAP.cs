/*
 * Loads and shows a Google Mobile Ads interstitial as a FullStopAdProvider. OnBeginLoad creates a
 * fresh ad whose load callbacks set the flags that OnUpdateLoad reports. OnShow shows the ad, then
 * waits in one-second steps until the close delegate nulls intAd, for at most five steps.
 */
using UnityEngine;
using System.Collections;
using System;
using GoogleMobileAds.Api;

public class AdMobFSAP : FullStopAdProvider {
    TimeSpan constBdayOffset = TimeSpan.FromDays(7686);
    private InterstitialAd intAd;
	private bool loaded;
	private bool failed;

	protected override void OnBeginLoad() {
		// Both flags are reset before each load, so a result from an earlier ad is not reported
		// for the new one.
		loaded = failed = false;
		intAd = new InterstitialAd(ProviderApiKey);
		intAd.AdLoaded += (sender, e) => {
			Debug.Log("Admob load success.");
			loaded = true;
		};

		intAd.AdFailedToLoad += (sender, e) => {
			Debug.LogError("Admob load failed. Error=" + e.Message);
			failed = true;
		};

		intAd.LoadAd (buildRequest ());
    }

    protected override void OnUpdateLoad(out bool isLoaded, out bool loadingFailed) {
		isLoaded = loaded;
		loadingFailed = failed;
    }

    protected override IEnumerator OnShow() {
		if (intAd == null || !intAd.IsLoaded()) {
            Log("Admob interstitial request - intAd is " + (intAd == null ? "nul" : "not loaded."), 1);
		}
		else {
			// On close or on leaving the app (whichever comes first) the ad is destroyed and intAd
			// is nulled, which ends the wait loop below.
			EventHandler<EventArgs> onCloseDelegate = (object o, EventArgs e) => {
				if (intAd == null) return;
				intAd.Destroy();
				intAd = null;
			};

			intAd.AdClosing += onCloseDelegate;
			intAd.AdLeftApplication += onCloseDelegate;
			intAd.Show ();

			WaitForSeconds wfs = new WaitForSeconds (1);
			// There are at most five polls, so the coroutine ends after about five seconds even if
			// the ad is never closed.
			for (int ii = 0; ii < 5; ii++) {
				Log("AdMob showing " + ii +"s, intAd=" + intAd);
				if (intAd == null) {
					break;
				}
				yield return wfs;
			}
		}
    }

	private AdRequest buildRequest() {
		var builder = new AdRequest.Builder ();
		builder.SetGender (Gender.Male);

		return builder.Build ();
	}
}
