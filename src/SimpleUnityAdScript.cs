/*
 * A component with an empty Start; it does nothing.
 */
using UnityEngine;

public class SimpleUnityAdScript : MonoBehaviour {
	void Start () {
	}
}
