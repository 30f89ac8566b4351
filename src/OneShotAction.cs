using System;
using UnityEngine;

// Base of buttons, timers and other one-off actions that others subscribe to.
public class OneShotAction : MonoBehaviour
{
	public event Action<OneShotAction> CallbackOnTrigger;

	protected virtual void OnTrigger()
	{
		if (CallbackOnTrigger != null) {
			CallbackOnTrigger(this);
		}
	}
}
