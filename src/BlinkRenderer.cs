/*
 * Switches the Renderer on and off at BlinksPerSecond, keeping it on for the OnOffRatio fraction
 * of each cycle, and shows it again when the component is disabled.
 */
using UnityEngine;

public class BlinkRenderer : MonoBehaviour {
	public float BlinksPerSecond = 1;
	public float OnOffRatio = .5f; //fraction of each blink cycle spent ON
	
	public bool Realtime;

	Renderer rend;
	
	float nextSecond;

	void OnDisable() {
		if ( rend != null ) {
			rend.enabled = true;
		}
	}

	void Update () {
		if ( BlinksPerSecond <= 0 ) {
			return;
		}
		if ( rend == null ) {
			if ( ( rend = GetComponent<Renderer>() ) == null ) {
				return;
			}
		}
		OnOffRatio = Mathf.Clamp01( OnOffRatio );
		// A ratio of 0 keeps the renderer off and 1 keeps it on, with no blinking.
		if ( OnOffRatio <= 0 || OnOffRatio >= 1 ) {
			rend.enabled = OnOffRatio > 0;
			return;
		}
		var pct = Realtime ? Time.realtimeSinceStartup : Time.time;
		var secs = 1 / BlinksPerSecond;
		// This is the phase within the cycle, from 0 to 1. For example, at 2 blinks per second and
		// time 1.3, 1.3 % 0.5 = 0.3, giving 0.6, which is off at ratio 0.5.
		pct = ( pct % secs ) / secs;
		rend.enabled = pct <= OnOffRatio;
	}
}
