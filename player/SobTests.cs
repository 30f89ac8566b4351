// The sobriety test screens of the Game scene: walk the line, touch your nose, follow the lights.
using UnityEngine;

public static partial class Scenes
{
	static DGameScreen testScreen(string name) {
		var go = prefab(name);
		go.AddComponent<SlideAnimation>();
		var ctrl = go.AddComponent<STestController>();
		var watching = text("watching", go.transform, "Watching {0}", 0f, 4.2f, .25f);
		ctrl.WatchingPlayerDisplay = watching.GetComponent<Renderer>();
		ctrl.DrinksDisplayOutput = text("drinks", go.transform, string.Empty, 2f, 4.2f, .2f);
		var timer = go.AddComponent<STestTimer>();
		timer.CountdownT0 = 3f;
		timer.ScoreDelayT1 = 1f;
		timer.TimeoutT2 = 20f;
		timer.ScoreDisplay = text("score", go.transform, string.Empty, 0f, 3.4f, .4f);
		timer.CountdownDisplay = text("countdown", go.transform, string.Empty, 0f, 0f, .8f);
		timer.CdDigitMinScale = .5f;
		timer.CdDigitMaxScale = 1f;
		return go.AddComponent<DGameScreen>();
	}
}
