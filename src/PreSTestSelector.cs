/*
 * Once, activates the object at the game's current test index. When that index is negative it
 * falls back to DebugIx, and then to a random index from 0 to 2.
 */
using System.Linq;
using UnityEngine;

public class PreSTestSelector : MonoBehaviour {
	public GameObject[] ActivateByTestIndex;
	public int DebugIx = -1;

	private void Update() {
		var game = GameDataMgr.Instance;
		int ix = game != null ? game.CurrentSobTestIndex : -1;
		if ( ix < 0 ) {
			ix = Mathf.Max( DebugIx, ix );
		}
		if ( ix < 0 ) {
			ix = (int) (Random.value * 3f);
		}
		ActivateByTestIndex[ ix ].gameObject.SetActive( true );
		this.enabled = false;
	}
}
