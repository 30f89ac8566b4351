using UnityEngine;

// A tappable button: every tap on its collider triggers it.
public class ButtonController : OneShotAction
{
	void OnMouseDown()
	{
		OnTrigger();
	}
}
