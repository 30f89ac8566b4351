using UnityEngine;

// Pulses its object's scale around the scale it had when enabled, and puts that scale back when
// disabled. Starts disabled on a kard timer; RensaNixcreenController enables it for timed kards.
public class PulseScaleAnimation : MonoBehaviour
{
	public float PulseAmount = .15f; // 0.15 grows the object to 115% at the top of each pulse.
	public float PulsesPerSecond = 1.5f;

	Vector3 baseScale;
	float pulseTime;
	bool pulsing;

	void OnEnable()
	{
		baseScale = transform.localScale;
		pulseTime = 0;
		pulsing = true;
	}

	void Update()
	{
		pulseTime += Time.deltaTime;
		// A sine squared pulse: it rests at the base scale and rises smoothly once per pulse.
		float s = Mathf.Sin(pulseTime * PulsesPerSecond * Mathf.PI);
		transform.localScale = baseScale * (1 + PulseAmount * s * s);
	}

	void OnDisable()
	{
		if (pulsing) {
			transform.localScale = baseScale;
		}
		pulsing = false;
	}
}
