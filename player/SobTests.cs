// The sobriety test screens of the Game scene: walk the line, touch your nose, follow the lights.
using UnityEngine;

public static partial class Scenes
{
	// No SlideAnimation: the tests place things in world space (STWalkController sets the goal once
	// in Start), and the screen ends itself after its score has blinked.
	static DGameScreen testScreen(string name) {
		var go = prefab(name);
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
		if (name == "walk-test") { walkLine(go.transform); }
		else if (name == "nose-test") { touchNose(go.transform); }
		else { followLights(go.transform); }
		return go.AddComponent<DGameScreen>();
	}

	// The walker crosses the street to the goal; the mouse held above or below the middle steers.
	static void walkLine(Transform root) {
		var walk = root.gameObject.AddComponent<STWalkController>();
		walk.StreetDisplay = quad("street", root, 0f, 0f, 1.2f, 2f).transform;
		walk.GoalObject = quad("goal", root, .5f, 0f, .1f, 1f).transform;
		walk.WalkMan = quad("walker", root, 0f, 0f, .2f, .4f).gameObject.AddComponent<UVAnimationFrame>();
		walk.WalkMan.FrameColumns = 4;
		walk.WalkMan.FrameRows = 2;
		walk.DrunkMod = drunk(walk.WalkMan.gameObject);
		// Further than Drag/Inertia (.3) off the line the walker drifts away and slows down, so
		// left alone it ends at the edge and times out.
		walk.StartingOffset = .35f;
		walk.InputSpeedMult = 1.6f;
		walk.CenterOffset = .25f;
		walk.PerfectSpeed = .2f;
		walk.SlowestSpeed = .02f;
		walk.SpeedExpon = 2;
		walk.DragConst = .3f;
		walk.InertiaConst = 1f;
		walk.VelDisplAngle = 30f;
		walk.WalkingFpsMin = 2f;
		walk.WalkingFpsMax = 8f;
		var input = root.gameObject.AddComponent<STWalkInput>();
		input.InputChangeSpeed = .3f;
		input.CenterDeadZone = .1f;
		input.ArrowUp = quad("arrow-up", root, 1.6f, 1f, .4f, .6f).gameObject;
		input.ArrowDown = quad("arrow-down", root, 1.6f, -1f, .4f, .6f).gameObject;
	}

	// Noses drift; a drag pushes them all, a tap on the test ("touch") clears the one on the
	// target. The input sits on a child, so it runs after DGameScreen: its early "done" write to
	// slot 1 is then replaced by the timer's sync, score included, before the screen is done.
	static void touchNose(Transform root) {
		var input = quad("touch", root, 0f, 0f, 5.6f, 10f).gameObject.AddComponent<STNoseInput>();
		// With SwipeMultiplier at 1 and the player's swipes at 60 frames a second, every nose
		// slides about as far as the drag, in about a second.
		input.ForceMultiple = 60f;
		input.DrunkifyMultiple = 1f;
		input.MistakePenaltyTime = 2f;
		input.InputDisplayDuration = .3f;
		input.TargetQuad = quad("target", root, 0f, .5f, 1.2f, 1.2f).GetComponent<MeshFilter>();
		input.ShowOnTarget = hidden(quad("on-target", root, 0f, .5f, 1.4f, 1.4f));
		input.ShowOnMistake = hidden(quad("mistake", root, 0f, -3.4f, .8f, .8f));
		input.ShowDuringCountdown = quad("hand", root, 0f, -2f, 1f, 1f).gameObject;
		input.InputDisplayImg = quad("push", root, 0f, 0f, .3f, .3f).gameObject;
		input.InputDisplayParticles = obj("swipe-particles", obj("swipe", root, 0f, .5f).transform).AddComponent<ParticleSystem>();
		var clear = prefab("nose-clear");
		clear.AddComponent<TimerAction>().TimeRemaining = 1f;
		clear.GetComponent<TimerAction>().AfterTrigger = TimerAction.AfterTriggerTypes.Destroy;
		input.OnClearParticlesPrefab = clear.AddComponent<ParticleSystem>();
		nose(root, "nose1", -1.5f, 2.3f);
		nose(root, "nose2", 1.4f, -1.2f);
		nose(root, "nose3", -.8f, -2.6f);
	}

	static void nose(Transform root, string name, float x, float y) {
		var go = obj(name, root, x, y);
		go.AddComponent<Rigidbody>().drag = 2f;
		drunk(go);
		quad("face", go.transform, 0f, 0f, .7f, .7f).gameObject.AddComponent<UVAnimationFrame>().FrameColumns = 4;
	}

	// Two lights loop the screen; the mouse over a light fills it, and both full ends the test.
	static void followLights(Transform root) {
		var input = root.gameObject.AddComponent<FollowLightsInput>();
		input.MistakeX = quad("mistake", root, 0f, 0f, .6f, .6f);
		input.MistakeX.enabled = false;
		input.Lights = new STestLight[] { light(root, "light1", -.8f, 1.2f, .8f), light(root, "light2", .8f, -1.2f, -.8f) };
	}

	// LightMover1's path points are velocities; these four sum to zero, so the light loops.
	static STestLight light(Transform root, string name, float x, float y, float speed) {
		var go = obj(name, root, x, y);
		go.AddComponent<Rigidbody>();
		drunk(go);
		var mover = go.AddComponent<LightMover1>();
		mover.Path = new Vector2[] { Vector2.right * speed, Vector2.up * speed, Vector2.left * speed, Vector2.down * speed };
		mover.PathFollowTime = 8f;
		mover.DrunkifyMultiple = .5f;
		var light = go.AddComponent<STestLight>();
		light.TargetRadius = .6f;
		light.SecsToFill = 1.2f;
		light.SecsToEmpty = 5f;
		var glow = quad("glow", go.transform, 0f, 0f, .8f, .8f).gameObject.AddComponent<UVAnimationFrame>();
		glow.FrameColumns = 6;
		light.Lights = new UVAnimationFrame[] { glow };
		light.ActiveWhenOnTarget = quad("on-target", go.transform, 0f, 0f, 1.2f, 1.2f).gameObject;
		return light;
	}

	// STestController sets its Difficulty from the round, the drinks and the standings.
	static Drunkifier drunk(GameObject go) {
		var d = go.AddComponent<Drunkifier>();
		d.MinStateTime = 1f;
		d.MaxStateTime = 3f;
		d.ErraticChangeSecs = .5f;
		d.TimeScale = .5f;
		d.RandomChoices = new Drunkifier.DrunkMoveSelection[] {
			new Drunkifier.DrunkMoveSelection { Type = Drunkifier.DrunkMoveTypes.Erratic, Weight = 2f },
			new Drunkifier.DrunkMoveSelection { Type = Drunkifier.DrunkMoveTypes.Linear, Weight = 1f }
		};
		return d;
	}

	static GameObject hidden(Component c) {
		c.gameObject.SetActive(false);
		return c.gameObject;
	}
}
