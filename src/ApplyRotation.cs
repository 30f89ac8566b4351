/*
 * Turns the object every frame by EulerRotationPerSecond, scaled by the frame time, so the spin
 * rate does not depend on frame rate.
 */
using UnityEngine;

public class ApplyRotation : MonoBehaviour {
	public Vector3 EulerRotationPerSecond;

	void Start () {
		
	}

	void Update () {
		transform.localRotation = transform.localRotation * Quaternion.Euler( Time.deltaTime * EulerRotationPerSecond );
	}
}
