/*
 * On Start, shows one ad from the enabled providers and drops any provider whose controller
 * instance is missing. When both remain, a coin flip chooses. Amazon shows an interstitial, while
 * Admob shows a loaded interstitial or, if that flag is off, unhides its banner.
 */
using UnityEngine;

class ShowAdController : MonoBehaviour {
	public bool ShowAdmob;
	public bool ShowAmazon;

	private void Awake() {
		Debug.Log( "showAd. gob=" + Utilities.GetRootParent( this.gameObject.transform ).gameObject.name + ", admob=" + ShowAdmob + ", amzn=" + ShowAmazon );
	}

	private void Start() {
		if ( !ShowAdmob && !ShowAmazon ) {
			Debug.LogWarning( "ShowAdController. All ShowAd types are false. Exiting." );
			return;
		}
		// &= clears the flag when the controller is missing. The log fires only when the flag was
		// set and then cleared.
		if ( ShowAmazon && ! ( ShowAmazon &= AmazonAdController.Inst != null ) ) {
			Debug.Log( "Amazon disabled as controller not instantiated." );
		}
		if ( ShowAdmob && ! ( ShowAdmob &= GoogAdController.Instance != null ) ) {
			Debug.Log( "Admob disabled as controller not instantiated." );
		}
		if ( !ShowAdmob && !ShowAmazon ) {
			Debug.LogWarning( "ShowAdController. Selected ShowAd controllers are disabled." );
			return;
		}
		// Different flags mean exactly one is still true, so that one is used. Equal flags can
		// only both be true here, so a coin flip decides.
		bool showAdmob = ShowAmazon != ShowAdmob ? ShowAdmob : UnityEngine.Random.value > 0.5f;
		if ( ShowAmazon == ShowAdmob ) {
			Debug.Log( "Randomly selected ad from: " + ( showAdmob ? "admob" : "amazon" ) );
		}
		if ( !showAdmob ) {
			if ( AmazonAdController.Inst != null ) {
				AmazonAdController.Inst.ShowInterstitial();
			} else {
				Debug.LogWarning( "ShowAdController could not load. ShowFromAdmob=" + ShowAdmob );
			}
		}
		if ( showAdmob ) {
			if ( GoogAdController.Instance != null ) {
				if ( GoogAdController.Instance.ShowInterstitial ) {
					GoogAdController.Instance.ShowLoadedInterstitial();
				} else if ( GoogAdController.Instance.ShowBanner ) {
					GoogAdController.Instance.BannerUnhide();
				}
			}
		}
	}
}
