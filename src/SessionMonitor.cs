/*
 * Starts a coroutine that waits 5 seconds, then loops forever waiting SecsPerHeartbeat seconds per
 * pass.
 */
using System.Collections;
using UnityEngine;

public class SessionMonitor : MonoBehaviour {
	public string ApiUrlFormat;
	public float SecsPerHeartbeat;
	private string url;

	private void Start() {
		StartCoroutine( monitoring() );
	}

	private IEnumerator monitoring() {
		var waitSec = new WaitForSeconds( 1 );
		var wait5 = new WaitForSeconds( 5 );
		var wait = new WaitForSeconds( SecsPerHeartbeat );
		var lastWait = SecsPerHeartbeat;
		yield return wait5;
		while ( true ) {
			// Builds a new wait object only when SecsPerHeartbeat has changed since the last pass.
			if ( lastWait != SecsPerHeartbeat ) {
				wait = new WaitForSeconds( lastWait = SecsPerHeartbeat );
			}
			yield return wait;
		}
	}
}
