/*
 * Runs the title intro. Start clears GameDataMgr and moves AnimationRoot to the starting point at
 * tiny scale. Each Update then brings it back to its original position while it grows and spins.
 * Progress rises past 1 by AnimBouncePct to overshoot, then falls back to exactly 1 and stops. A
 * debug prefab is instantiated whenever none exists.
 */
using UnityEngine;

class TitleController : MonoBehaviour {
	public GameObject PlayMenuPrefab;
	public GameObject DebugInstPrefab;
	public Transform AnimationRoot;
	public Transform StartingPositioner;
	public float AnimDur = 1.8f;
	public float AnimBouncePct;
	public float Revolutions;

	private GameObject debugInst;
	private Vector3 startPos;
	private float animTime;
	private bool animBounce = true;

	private void Start() {
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		Screen.fullScreen = false;

		GameDataMgr.Instance = null;
		if ( StartingPositioner != null && AnimationRoot != null ) {
			startPos = AnimationRoot.position;
			AnimationRoot.position = StartingPositioner.position;
			AnimationRoot.localScale = Vector3.one * .01f;
		}
		animBounce = AnimBouncePct > 0;
	}

	private void Update() {
		if ( DebugInstPrefab != null && debugInst == null ) {
			debugInst = Instantiate<GameObject>( DebugInstPrefab );
		}
		if ( StartingPositioner != null && AnimationRoot != null ) {
			updateAnim();
		}
	}

	private void updateAnim() {
		var t = Time.deltaTime / AnimDur;
		if ( animTime < 1 || ( animBounce && animTime <= 1 + Mathf.Max( 0, AnimBouncePct ) ) ) {
			animTime += t;
		} else if ( animBounce ) {
			animBounce = false;
		} else {
			// Because the falling branch clamps animTime to exactly 1, reaching 1 here means the
			// animation is finished.
			if ( animTime == 1 ) {
				return;
			}
			if ( ( animTime -= t ) <= 1 ) {
				animTime = 1;
			}
		}

		var pct = animTime;
		// Squaring the progress makes the move start slowly and speed up: at 0.5 the root is a
		// quarter of the way there.
		var inPosition = Vector3.Lerp( StartingPositioner.position, startPos, pct * pct );
		AnimationRoot.position = inPosition;

		var animScale = (1 - pct) * .75f + .25f;
		// The spin fades to zero at progress 1; for example, at 0 with 2 revolutions the angle is
		// 720 degrees.
		var angle = 360 * ( animScale * ( 1 - pct ) ) * Revolutions;
		AnimationRoot.localRotation = Quaternion.Euler( 0, 0, angle );

		AnimationRoot.localScale = Vector3.one * pct;
	}
}
