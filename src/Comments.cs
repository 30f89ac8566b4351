/*
 * Holds a free-text description for a scene object, edited in the Inspector as a multi-line text
 * area.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class Comments : MonoBehaviour {
	[TextArea(2,6)]
	public string ObjectDescription;
}
