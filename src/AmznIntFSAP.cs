/*
 * Drives Amazon Mobile Ads interstitials as a FullStopAdProvider. The first load configures the
 * shared plug-in instance in initAds and registers listeners whose callbacks set the loaded,
 * failed and dismissed flags, and OnUpdateLoad reports the first two. OnShow retries a load when
 * no ad is ready and shows the ad if one is. It then waits five seconds whether or not the ad was
 * dismissed. OnDestroy removes the listeners.
 */
using UnityEngine;
using System.Collections;
using com.amazon.mas.cpt.ads;

public class AmznIntFSAP : FullStopAdProvider {
    public bool IsTestEnvironment;
    public bool UseGeolocation;
    private IAmazonMobileAds mobileAds;
    private Ad ad;
    private bool adLoaded;
    private bool adFailed;
    private bool adDismissed;

    protected override void OnBeginLoad() {
        // mobileAds is set only in initAds, so setup and listener registration run on the first
        // load only, and later loads reuse them.
        if (mobileAds == null) {
            initAds();
        }

        adLoaded = adFailed = false;
        // A false result means the plug-in did not start a request, and adLoaded then stays false
        // unless onLoadSuccess fires for some other request.
        if (!mobileAds.LoadInterstitialAd().BooleanValue) {
            Log("Load Ad failed to start. A request may already be pending. " + mobileAds.ToString(), 1);
        }
        else {
            Debug.LogError("Starting loading an ad.");
        }
    }

    protected override void OnUpdateLoad(out bool isLoaded, out bool loadingFailed) {
        isLoaded = adLoaded;
        loadingFailed = adFailed;
    }

    protected override IEnumerator OnShow() {
        adDismissed = false;

        // When no ad is ready, one more load is started and given one second before readiness is
        // checked again; if that load fails to start, the wait is skipped.
        if (!mobileAds.IsInterstitialAdReady().BooleanValue) {
            Log("No amzn ad available. Retrying.");

            if (mobileAds.LoadInterstitialAd().BooleanValue) {
                yield return new WaitForSeconds(1);
            }
        }

        if (!mobileAds.IsInterstitialAdReady().BooleanValue) {
            Log("Cannot show - IsInterstitialAdReady is false.", 2);
        }
        else if (!mobileAds.ShowInterstitialAd().BooleanValue) {
            Log("ShowInterstitialAd failed.", 2);
        }

        // The loop always runs the full five seconds, because adDismissed is only logged here and
        // never ends the wait early.
        for (int ii = 0; ii < 5; ii++) {
            yield return new WaitForSeconds(1);
            Log("Interstitial shown for " + (ii + 1) + " secs. dismissed=" + adDismissed);
        }
    }

    // The plug-in outlives the scene, so a destroyed provider removes its own listeners.
    void OnDestroy() {
        // A provider that never loaded never set mobileAds or registered listeners, so there is
        // nothing to remove.
        if (mobileAds == null) {
            return;
        }
        mobileAds.RemoveAdLoadedListener(onLoadSuccess);
        mobileAds.RemoveAdFailedToLoadListener(onLoadFailure);
        mobileAds.RemoveAdDismissedListener(onAdDismissed);
    }

    private void onLoadSuccess(Ad loadedAd) {
        adLoaded = true;
        Log("SUCC typ=" + loadedAd.AdType + ", id=" + loadedAd.Identifier + ", json=" + loadedAd.ToJson());
    }

    private void onLoadFailure(Ad failedAd) {
        adFailed = true;
        Log("FAIL typ=" + failedAd.AdType + ", id=" + failedAd.Identifier + ", json=" + failedAd.ToJson());
    }

    private void onAdDismissed(Ad adCompleted) {
        adDismissed = true;
        Log("Amzn ad shown and dismissed.");
    }

    private void initAds() {
            mobileAds = AmazonMobileAdsImpl.Instance;

            var isEnv = new ShouldEnable();
            var isGeo = new ShouldEnable();
            isEnv.BooleanValue = IsTestEnvironment;
            isGeo.BooleanValue = UseGeolocation;

            var appKey = new ApplicationKey();
            appKey.StringValue = ProviderApiKey;
            mobileAds.SetApplicationKey(appKey);

            // isEnv switches both logging and test mode, so these two always match
            // IsTestEnvironment.
            mobileAds.EnableLogging(isEnv);
            mobileAds.EnableTesting(isEnv);
            mobileAds.EnableGeoLocation(isGeo);
            mobileAds.AddAdLoadedListener(onLoadSuccess);
            mobileAds.AddAdFailedToLoadListener(onLoadFailure);
            mobileAds.AddAdDismissedListener(onAdDismissed);
            ad = mobileAds.CreateInterstitialAd();

        if (ad == null) {
            Log("No Amzn.Ad was created.", 2);
        }
        else {
            Log("Amzn.Ad=" + ad.ToJson());
        }
    }
}
