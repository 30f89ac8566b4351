/*
 * On enable, activates the listed objects and enables the listed scripts, but only when there is
 * no GameDataMgr instance or its round index is not above zero.
 */
using UnityEngine;

public class EnableInRound1 : MonoBehaviour {
	public GameObject[] ObjectsToActivate;
	public MonoBehaviour[] ScriptsToEnable;
	
	private void OnEnable() {
		Debug.Log( "IsRound1?" );
		if ( GameDataMgr.Instance != null && GameDataMgr.Instance.RoundIndex > 0 ) {
			return;
		}
		Debug.Log( "YES!" );
		for ( int i = 0; i < ObjectsToActivate.Length; i++ ) {
			ObjectsToActivate[ i ].SetActive( true );
		}
		for ( int i = 0; i < ScriptsToEnable.Length; i++ ) {
			ScriptsToEnable[ i ].enabled = true;
		}
	}
}
