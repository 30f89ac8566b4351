using UnityEngine;

// Counts TimeRemaining down and triggers once when it reaches 0; setting it above 0 again re-arms it.
public class TimerAction : OneShotAction
{
	public enum AfterTriggerTypes
	{
		Nothing,
		Deactivate,
		Destroy
	}

	public float TimeRemaining;
	// What happens to this object once the timer has fired.
	public AfterTriggerTypes AfterTrigger = AfterTriggerTypes.Nothing;

	bool armed;

	void Update()
	{
		updateTiming();
	}

	// On enable the time is not counted down (no frame has passed for it), but a timer set to 0
	// while inactive still fires.
	protected void updateTiming(bool onEnable = false)
	{
		if (TimeRemaining > 0) {
			armed = true;
			if (!onEnable) {
				TimeRemaining = Mathf.Max(0, TimeRemaining - Time.deltaTime);
			}
		}
		if (!armed || TimeRemaining > 0) {
			return;
		}
		armed = false;
		OnTrigger();

		if (AfterTrigger == AfterTriggerTypes.Deactivate) {
			gameObject.SetActive(false);
		} else if (AfterTrigger == AfterTriggerTypes.Destroy) {
			Destroy(gameObject);
		}
	}
}
