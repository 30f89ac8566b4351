/*
 * Shows the sync state of an HTTP game sync manager as a sprite row. The renderer is hidden when
 * no GameSyncHttp is active, and otherwise the state's integer value selects FrameY.
 */
using UnityEngine;

[RequireComponent(typeof(UVAnimationFrame))]
public class SignalDisplay_2 : MonoBehaviour {
	private UVAnimationFrame uv;
	private Renderer rend;

	private void Start() {
		uv = GetComponent<UVAnimationFrame>();
		rend = GetComponent<Renderer>();
	}

	private void Update() {
		var gameMgr = GameController.Instance;
		var mgr = gameMgr == null ? null : gameMgr.SyncMgr as GameSyncHttp;
		if ( mgr == null ) {
			rend.enabled = false;
			return;
		}
		rend.enabled = true;
		uv.FrameY = (int) mgr.State;
	}
}
