using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

// The sobriety tests as the player builds them: played with the mouse, scored, and watched.
public class SobTestTests
{
	public SobTestTests() { TestGame.GameScene(); }

	static GameDataMgr GDM { get { return GameDataMgr.Instance; } }

	// A one-player hosted game of one round with this test, run until its countdown is over.
	static STestTimer hostTo(string test) {
		PlayerPrefs.SetString("rounds", "1");
		PlayerPrefs.SetString("tests", test);
		TestGame.HostScreen();
		TestGame.Tap("HostScreen");
		STestTimer timer = null;
		Assert.True(TestGame.RunUntil(() => {
			if (Program.Find("tap") != null) { Program.Run("tap tap"); }
			return (timer = TestGame.Find<STestTimer>()) != null;
		}, 60f));
		// A negative CountdownT0 marks the countdown as over, and input counts only from then on.
		Assert.True(TestGame.RunUntil(() => timer.CountdownT0 < 0));
		return timer;
	}

	// Finished before the timeout; the score sent in the Input dataset is what the host adds at
	// TestScore.
	static void scored(STestTimer timer) {
		Assert.True(timer.TimingComplete && timer.Score01 < 1f);
		// The score is cut to three decimals, as it is when sent: 0.12345 becomes 123 and then
		// 0.123. If MaxSTestScore were 240, the round score would be (int)(0.123×240) = 29.
		float sent = (int)(1000 * timer.Score01) / 1000f;
		Assert.True(TestGame.RunUntil(() => GDM.TurnState == KoreStates.TestScore));
		Assert.Equal(sent, GDM.STestScore);
		var roundScores = (List<object>)GDM.State[GameDataMgr.GetKey(StateTypes.RoundScores)];
		Assert.Equal((int)(sent * GDM.MaxSTestScore), Convert.ToInt32(roundScores[0]));
	}

	[Fact]
	public void WalkTheLineSteeredByHoldingAboveOrBelowTheMiddle() {
		var timer = hostTo("walk");
		var walk = timer.GetComponent<STWalkController>();
		// The HUD camera is off while the player takes their own walk test and comes back on
		// afterward.
		Assert.False(TestGame.Find<HudCamController>().GetComponent<Camera>().enabled);
		Assert.True(TestGame.RunUntil(() => {
			// The walker's height half a second ahead is predicted from its velocity. A walker
			// heading above the middle gets a press low on the screen, and one heading below gets
			// a press high up. The button is held only when the prediction is more than 0.1 from
			// the middle.
			float ahead = walk.Pos.y + walk.Vel * .5f;
			Input.mousePosition = new Vector3(360f, ahead > 0 ? 100f : 1180f, 0f);
			Input.SetMouseButton(Mathf.Abs(ahead) > .1f);
			return timer.TimingComplete;
		}));
		// The button is released so it is not left held in the steps that follow.
		Input.SetMouseButton(false);
		scored(timer);
		Assert.True(TestGame.RunUntil(() => TestGame.Find<HudCamController>().GetComponent<Camera>().enabled));
	}

	// The drags are typed as the player takes them, in real time, so they must work piped.
	[Fact]
	public void TouchYourNoseByDraggingEachNoseOntoTheTargetAndTapping() {
		var timer = hostTo("nose");
		var nose = timer.GetComponentInChildren<STNoseInput>();
		// A tap with no nose on the target is a mistake and shows the mistake marker for a short
		// while.
		Program.Run("tap touch");
		Assert.True(nose.ShowOnMistake.activeSelf);
		TestGame.Frames(11, .2f);
		Assert.False(nose.ShowOnMistake.activeSelf);
		Vector2 target = Camera.main.WorldToScreenPoint(nose.TargetQuad.transform.position);
		// At most 12 moves. Whenever a nose sits on the target, the test taps and waits; otherwise
		// it drags the first remaining nose onto the target.
		for (int i = 0; i < 12 && !timer.TimingComplete; i++) {
			if (nose.ShowOnTarget.activeSelf) {
				Program.Run("tap touch");
				Program.Run("wait 0.1");
				continue;
			}
			Vector2 next = Camera.main.WorldToScreenPoint(timer.GetComponentsInChildren<Rigidbody>()[0].transform.position);
			// InvariantCulture keeps '.' as the decimal point in the command, whatever the
			// machine's locale.
			Program.Run(string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", next.x, next.y));
			Program.Run("press");
			Program.Run(string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", target.x, target.y));
			Program.Run("release");
			Program.Run("wait 0.8");
		}
		scored(timer);
	}

	[Fact]
	public void FollowTheLightsByKeepingTheMouseOnEachLight() {
		var timer = hostTo("light");
		var lights = timer.GetComponent<FollowLightsInput>();
		Assert.True(TestGame.RunUntil(() => {
			// The mouse always follows whichever light is less full.
			var lower = lights.Lights[0].Fullness <= lights.Lights[1].Fullness ? lights.Lights[0] : lights.Lights[1];
			Input.mousePosition = Camera.main.WorldToScreenPoint(lower.transform.position);
			return timer.TimingComplete;
		}));
		scored(timer);
	}

	// The first finger on the light nearer the middle; the second off the other light, by more
	// than that light is from the middle, yet nearer it than the first finger.
	[Fact]
	public void WithTwoFingersEachLightTakesTheTouchNearestIt() {
		var lights = hostTo("light").GetComponent<FollowLightsInput>().Lights;
		var near = lights[0].transform.position.magnitude <= lights[1].transform.position.magnitude ? lights[0] : lights[1];
		var far = near == lights[0] ? lights[1] : lights[0];
		// For example, with near at (0.5, 0) and far at (-1, 0), off is (-0.4, 0). That point is
		// 0.6 from far but 0.9 from near, and the first finger is 1.5 from far.
		Vector2 off = (Vector2)far.transform.position + Vector2.right * (((Vector2)near.transform.position).magnitude + .1f);
		try {
			Input.Touches.Add(new Touch { position = Camera.main.WorldToScreenPoint(near.transform.position) });
			Input.Touches.Add(new Touch { position = Camera.main.WorldToScreenPoint(off) });
			TestGame.Frames(1);
		} finally {
			// Touches are cleared even on failure, so later tests see no fingers.
			Input.Touches.Clear();
		}
		Assert.True((far.ClosestInput - off).magnitude < .01f);
		Assert.True((near.ClosestInput - (Vector2)near.transform.position).magnitude < .5f);
	}

	static void hostSends(string kode, string dataset, string json) {
		// Handle is called directly, as if the host Player1 had posted the dataset over HTTP.
		TestGame.Server.Handle(new Dictionary<string, string> { { "id", "Player1" }, { "k", kode }, { dataset, json } });
	}

	[Fact]
	public void AWatchersTestFollowsTheOtherPlayersValuesAndEndsWhenTheyFinish() {
		string kode = TestGame.JoinedGame();
		hostSends(kode, "I", "{\"CT\":2,\"STV\":[0.1,0,0.5,0.3,-0.2]}");
		hostSends(kode, "S", "{\"TS\":5,\"RI\":0,\"SCT\":1,\"HT\":1,\"PUT\":0,\"MUT\":0,\"PS\":[0,0],\"PD\":[0,0],\"RS\":[],\"SKP\":[]}");
		STWalkController walk = null;
		// The watcher's walker must move to the last two STV values, (0.3, -0.2).
		Assert.True(TestGame.RunUntil(() => (walk = TestGame.Find<STWalkController>()) != null && (walk.Pos - new Vector2(.3f, -.2f)).magnitude < .1f));
		Assert.True(walk.GetComponent<STWalkInput>().ArrowUp.activeSelf);
		// A watcher keeps the HUD camera on, unlike a player taking the walk test.
		Assert.True(TestGame.Find<HudCamController>().GetComponent<Camera>().enabled);
		Assert.Contains("walk-test/watching (360, 1177) \"Watching Player1\"", Program.Screen());

		var timer = walk.GetComponent<STestTimer>();
		hostSends(kode, "I", "{\"CT\":3,\"STV\":[0.5,10.5,0,1,0]}");
		// The second vector finishes the test with a score shown as 100 and the walker at x of 1
		// or more, after which the walker is removed.
		Assert.True(TestGame.RunUntil(() => timer.TimingComplete && timer.ScoreDisplay.text == "100"));
		Assert.True(walk.Pos.x >= 1f);
		Assert.True(TestGame.RunUntil(() => walk == null));
	}
}
