/*
 * On its first Update, deactivates each target, or its own object when the list is empty, then
 * disables itself so this runs once.
 */
using UnityEngine;

public class Deactivate : MonoBehaviour {
	public GameObject[] Targets;

	private void Update() {
		if ( Targets.Length < 1 ) {
			gameObject.SetActive( false );
		} else {
			for ( int i = 0; i < Targets.Length; i++ ) {
				Targets[ i ].gameObject.SetActive( false );
			}
		}
		this.enabled = false;
	}
}
