/*
 * Places the object inside an orthographic camera's view, which is taken as centered on the world
 * origin, and insets it by the object's scaled size so it stays fully visible. Pos runs from (0,0)
 * at lower-left to (1,1) at upper-right. The camera is found on first use: on this object, then
 * among the parent's children, otherwise the camera with the largest orthographic size. Optionally
 * the object grows by 1.5 when that camera's size is above 1.5.
 */
using UnityEngine;

class CamPositioner : MonoBehaviour {
	public Camera Cam;
	public Vector2 Pos;
	public bool ResizeForLargeCam;
	private Vector3 scale;

	private void Start() {
		scale = transform.localScale;
	}
	private void Update() {
		if ( Cam == null ) {
			if ( ( Cam = GetComponent<Camera>() ) == null ) {
				if ( this.transform.parent == null || ( Cam = this.transform.parent.GetComponentInChildren<Camera>() ) == null ) {
					foreach ( var cam in Camera.allCameras ) {
						if ( Cam == null || cam.orthographicSize > Cam.orthographicSize ) {
							Cam = cam;
						}
					}
				}
			}
		}
		if ( ResizeForLargeCam ) {
			updateResize();
		}
		updatePosition();
	}

	private void updateResize() {
		float size = Cam.orthographicSize;
		bool isLargeCam = size > 1.5f;
		bool isUnscaled = transform.localScale == scale;
		// It rescales only when the scale does not match the camera. A large camera with the
		// original scale grows to 1.5x, and a small camera with an enlarged scale goes back to the
		// original.
		if ( isLargeCam == isUnscaled ) {
			transform.localScale = isLargeCam ? scale * 1.5f : scale;
		}
	}
	private void updatePosition() {
		var size = (Vector2) transform.lossyScale;
		float gameHeight = this.Cam.orthographicSize *2;
		float usedHeight = gameHeight - size.y;
		float gameWidth = this.Cam.orthographicSize * this.Cam.aspect * 2;
		float usedWidth = gameWidth - size.x;
		// Example: orthographic size 5, aspect 2, object 2 wide. The view is 20 wide and 18 of it
		// is usable, so Pos.x 0 gives x = -9 and Pos.x 1 gives x = 9.
		var ul = -.5f *new Vector2( usedWidth, usedHeight );
		var inGamePos = ul + new Vector2( Pos.x *usedWidth, Pos.y * usedHeight );
		transform.position = new Vector3( inGamePos.x, inGamePos.y, transform.position.z );
	}
}
