// Stand-in for the MoPub plug-in: an interstitial request loads a blank placeholder ad after a short delay.
using System;
using System.Threading.Tasks;

public static class MoPub {
	public static void requestInterstitialAd(string adUnitId, string keywords) {
		UnityEngine.Debug.Log("MoPub placeholder interstitial requested (" + adUnitId + ").");
		Task.Delay(500).ContinueWith(t => MoPubManager.onInterstitialLoaded(adUnitId));
	}
}

public static class MoPubManager {
	public static event Action onInterstitialLoadedEvent;
	public static event Action onInterstitialFailedEvent;
	public static event Action onInterstitialExpiredEvent;

	// The plug-in's native side reports through these; the stand-in only ever loads.
	internal static void onInterstitialLoaded(string adUnitId) { raise(onInterstitialLoadedEvent); }
	internal static void onInterstitialFailed(string adUnitId) { raise(onInterstitialFailedEvent); }
	internal static void onInterstitialExpired(string adUnitId) { raise(onInterstitialExpiredEvent); }

	static void raise(Action a) {
		if (a != null)
			a();
	}
}
