/*
 * Sets a signal-strength frame from how long ago the last server time arrived, several times a
 * second. The age is mapped between MinGoodSecs and ErrorSecs, bent by an exponent, and picks a
 * frame from 1 to FrameColumns-1; frame 0 is shown without a GameController.
 */
using UnityEngine;

internal class SignalDisplayController : MonoBehaviour
{
	public int UpdatesPerSecond;
	public float MinGoodSecs;
	public float ErrorSecs;
	public float ConnectionDisplayExpon;
	UVAnimationFrame uv;
	float timer;

	void Start()
	{
		(uv = GetComponent<UVAnimationFrame>()).ToString();
	}

	void Update()
	{
		if ((timer -= Time.deltaTime) > 0f) {
			return;
		}
		timer = 1f / UpdatesPerSecond;

		GameController gc = GameController.Instance;
		if (gc == null) {
			uv.FrameX = 0;
			return;
		}
		
		float est = gc.NetTime.EstimatedServerTime() - gc.NetTime.LastServerTime;
		// The seconds settings are scaled by 1000 to match the units of the time difference.
		float range = 1000f * (ErrorSecs - MinGoodSecs);
		float clamp = Mathf.Clamp01( (est-1000f*MinGoodSecs)/range );
		clamp = 1f - Mathf.Pow(clamp, Mathf.Max(1f, ConnectionDisplayExpon));
		// With MinGoodSecs 1, ErrorSecs 3, exponent 2 and a gap of 2000, the ratio is 0.5, so
		// clamp is 0.75 and five columns give frame 1+(int)(4*0.75) = 4. The 0.99 cap keeps the
		// frame below FrameColumns.
		uv.FrameX = 1 + (int)((uv.FrameColumns-1) * Mathf.Min(clamp, .99f) );
	}
}
