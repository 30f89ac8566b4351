/*
 * Each frame, moves this orthographic camera so that its view's left edge meets HudImgBackground's
 * left edge. The camera is turned off during the local STest turn.
 */
using UnityEngine;

public class HudCamController : MonoBehaviour {

	public MeshRenderer HudImgBackground;

	Camera cam;
	
	// Update is called once per frame
	void Update() {
		if (cam == null) {
			cam = GetComponent<Camera>();
			if (cam == null)
				return;
		}
		if (STestController.CurrentSTest != null && STestController.CurrentSTest.IsLocalTurn) {
			cam.enabled = false;
			return;
		} else {
			cam.enabled = true;
		}

		// For example, orthographicSize 5 and aspect 1.6 give a view 10 high and 16 wide, so the
		// camera sits 8 units right of that edge.
		float cameraViewHeight = cam.orthographicSize * 2f;
		float currentViewWidth = cameraViewHeight * cam.aspect;

		Vector2 pos = HudImgBackground.transform.position;
		Vector2 size = HudImgBackground.bounds.size;
		pos.x -= size.x/2;
		pos.x += currentViewWidth/2;
		cam.transform.position = (Vector3)pos + Vector3.forward * cam.transform.position.z;
	}
}
