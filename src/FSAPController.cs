/*
 * Holds ad providers in priority order and shows the first one whose State is Ready, then logs the
 * outcome and reports it to Unity Analytics. The instance that most recently ran Awake becomes the
 * static Inst, and the object holding any earlier one is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class FSAPController : MonoBehaviour {
	public static FSAPController Inst { get; private set; }

	public FullStopAdProvider[] AdProviders;

	public bool ShowAd(int roundIndex) {
		int ix;
		for (ix = 0; ix < AdProviders.Length; ix++) {
			if (AdProviders [ix].State == FSAStates.Ready) {
				AdProviders [ix].Show();
				break;
			}
		}

		// ix equals Length only when the loop finished without a break, meaning no provider was
		// Ready.
		if (ix == AdProviders.Length) {
			Debug.LogWarning ("No ad displayed. All " + AdProviders.Length + " providers were not Ready.");
		} else {
			Debug.Log ("Displaying ad[" + ix + "]: " + AdProviders [ix].GetType () + ", gob=" + AdProviders [ix].gameObject.name);
		}

		Analytics.CustomEvent ("showAd", new Dictionary<string, object> {
			{"roundIx", "r" + roundIndex},
			{"ad", ix == AdProviders.Length ? "none" : AdProviders[ix].gameObject.name}
		});

		return ix < AdProviders.Length;
	}

	private void Awake() {
		if (Inst != null) {
			Destroy(Inst.gameObject);
		}

		Inst = this;
	}
}
