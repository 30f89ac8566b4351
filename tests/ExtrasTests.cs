using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The Game scene's extras as the player builds them: music, ads, komments, server settings,
// debug overlays; and the helpers nothing calls yet.
public class ExtrasTests
{
	public ExtrasTests() { TestGame.GameScene(); }

	/// <summary>
	/// Each music track is a named child of the BgmController with its own AudioSource.
	/// </summary>
	static AudioSource track(string name) { return TestGame.Find<BgmController>().transform.Find(name).GetComponent<AudioSource>(); }

	static List<string> listen() {
		var lines = new List<string>();
		// Debug.Listener holds one delegate at a time, so this replaces any listener that was set
		// before.
		Debug.Listener = (type, line) => lines.Add(line);
		return lines;
	}

	[Fact]
	public void MusicSwitchesToTheSobTestTrackAndBack() {
		var gdm = new GameDataMgr(2, 1, 1, 1);
		TestGame.Frames(2);
		Assert.True(track("theme").isPlaying);
		long t = 1000;
		// Each advance is given a time 1000 later than the one before, stepping the state machine
		// until the sobriety test begins.
		while (gdm.TurnState != KoreStates.SobTest) { gdm.AdvanceTurnState(t += 1000); }
		TestGame.Frames(2);
		Assert.True(track("sobtest").isPlaying);
		Assert.False(track("theme").isPlaying);
		gdm.AdvanceTurnState(t += 1000);
		// The 240 frames give the music time to switch back, ending with the theme at full volume
		// 1.
		TestGame.Frames(240);
		Assert.False(track("sobtest").isPlaying);
		Assert.True(track("theme").isPlaying);
		Assert.Equal(1f, track("theme").volume);
	}

	[Fact]
	public void MusicToggleSilencesTheThemeAndIsKeptInPrefs() {
		TestGame.Tap("music");
		TestGame.Frames(1);
		// The toggle saves its state in the bgm pref, and reloading scene 1 restores it to both
		// the controller and the toggle's sprite frame.
		Assert.Equal((int)BgmStates.Silenced, PlayerPrefs.GetInt("bgm"));
		Assert.Equal(0f, track("theme").volume);
		Engine.LoadScene(1);
		TestGame.Frames(2);
		Assert.Equal(BgmStates.Silenced, TestGame.Find<BgmController>().MusicState);
		Assert.Equal(1, TestGame.Find<MusicToggle>().Anim.FrameX);
		Assert.Equal(0f, track("theme").volume);
	}

	[Fact]
	public void ShowAdShowsTheFirstReadyProvider() {
		var fsap = FSAPController.Inst;
		Assert.True(TestGame.RunUntil(() => Array.TrueForAll(fsap.AdProviders, p => p.State == FSAStates.Ready)));
		var lines = listen();
		try {
			// Each call picks the first provider still Ready. The first call shows provider 0
			// (admob), the second shows provider 1 (amazon), and provider 2 stays Ready.
			Assert.True(fsap.ShowAd(3));
			Assert.True(fsap.ShowAd(4));
		} finally {
			Debug.Listener = null;
		}
		Assert.Equal(new[] { FSAStates.Showing, FSAStates.Showing, FSAStates.Ready }, Array.ConvertAll(fsap.AdProviders, p => p.State));
		Assert.Contains("Analytics: showAd {roundIx=r3, ad=admob}", lines);
		Assert.Contains("Analytics: showAd {roundIx=r4, ad=amazon}", lines);

		// Shown, a provider loads a new ad and is Ready again only once that has loaded.
		Assert.True(TestGame.RunUntil(() => fsap.AdProviders[0].State == FSAStates.Ready));
		lines = listen();
		try {
			Assert.True(fsap.ShowAd(5));
		} finally {
			Debug.Listener = null;
		}
		Assert.Contains(lines, l => l.StartsWith("AdMob placeholder interstitial shown"));

		// The MoPub and Amazon loads are heard once each, by the reloaded scene's listeners alone.
		int loads = 0;
		// Interlocked is used because the load callbacks may log from threads other than the
		// test's own.
		Debug.Listener = (type, line) => { if (line == "Ad loaded!" || line.StartsWith("(0): SUCC")) { Interlocked.Increment(ref loads); } };
		try {
			Engine.LoadScene(1);
			TestGame.Frames(2);
			// The real-time sleep gives the asynchronous ad loads time to finish and log.
			Thread.Sleep(1500);
		} finally {
			Debug.Listener = null;
		}
		Assert.Equal(2, loads);
	}

	[Fact]
	public void KommentTypedOnTheKeyboardReachesTheServer() {
		TestGame.Tap("komment");
		TestGame.Frames(2);
		// The keyboard command types the text into the open komment field, and the screen then
		// shows it quoted.
		Program.Run("keyboard Loved it, more kards please");
		Assert.Contains("\"Loved it, more kards please\"", Program.Screen());
		TestGame.Tap("komment-kard/send");
		Assert.Equal(TestGame.Server.Url, TestGame.Find<KommentMgr>().KommentUrl);
		Assert.True(TestGame.RunUntil(() => Array.IndexOf(TestGame.Server.Komments, "Loved it, more kards please") >= 0));
		// The send button is removed once the komment has gone out.
		Assert.Null(Program.Find("komment-kard/send"));
	}

	[Fact]
	public void ServerSettingsLookupFailsAndBacksOffKeepingTheDefaultHost() {
		string host = PlayerPrefs.GetString("host_url");
		var lines = listen();
		try {
			Engine.LoadScene(1);
			// The delay grows by half each try, 2 then 3 then 4.5, so waiting for "delay=4.5"
			// waits for the third failure.
			Assert.True(TestGame.RunUntil(() => lines.Exists(l => l.Contains(", delay=4.5, "))));
		} finally {
			Debug.Listener = null;
		}
		var tries = lines.FindAll(l => l.StartsWith("Couldn't connect to serverSettingsHost=https://docs.google.com/"));
		Assert.Equal(3, tries.Count);
		// This error text comes from the WWW stub, which fails any host that is not loopback.
		Assert.Contains(", delay=2, err=No network: docs.google.com is not loopback", tries[0]);
		Assert.Contains(", delay=3, ", tries[1]);
		// After the failed lookups, the API host and the saved host_url are both left as they
		// were.
		Assert.Equal("http://partycards.example/d.php", ServerSettings.ApiHost);
		Assert.Equal(host, PlayerPrefs.GetString("host_url"));
	}

	[Fact]
	public void DebugOverlaysFollowTheHostedGame() {
		var conn = TestGame.HostScreen();
		var overlay = TestGame.Find<GdmDebugOutput>().transform.Find("text").GetComponent<TextMesh>();
		// The overlay stays empty until the debug button is tapped, and tapping it again clears
		// it.
		Assert.Equal(string.Empty, overlay.text);
		TestGame.Tap("debug");
		Assert.StartsWith("KODE=" + conn.Kode + ", \nS={", overlay.text);
		Assert.Contains("\nI={", overlay.text);
		Assert.Contains("\nD={", overlay.text);
		Assert.Contains(": < Player1 >", TestGame.Find<GdmOutput2>().GetComponent<Text>().text);
		var sync = (GameSyncHttp)GameController.Instance.SyncMgr;
		var state = TestGame.Find<SignalDisplay_2>().GetComponent<UVAnimationFrame>();
		// The sync indicator's row must match the numeric value of GameSyncHttp.State, and that
		// value must be above 0.
		Assert.True(TestGame.RunUntil(() => state.FrameY > 0 && state.FrameY == (int)sync.State));
		Assert.True(TestGame.RunUntil(() => TestGame.Find<SignalDisplayController>().GetComponent<UVAnimationFrame>().FrameX == 4));
		TestGame.Tap("debug");
		Assert.Equal(string.Empty, overlay.text);
	}

	[Fact]
	public void NewFuidHoldsTheFrameSeedAndTheTime() {
		// File time is in 100 ns ticks since 1601, the same unit that bytes 8 to 15 must hold.
		long before = DateTime.UtcNow.ToFileTimeUtc();
		byte[] a = FUIDGenerator.NewFUID(), b = FUIDGenerator.NewFUID();
		TestGame.Frames(1);
		byte[] c = FUIDGenerator.NewFUID();
		Assert.Equal(16, a.Length);
		// Two FUIDs made in the same frame share their first 4 bytes; after one more frame those
		// bytes change.
		Assert.Equal(new ArraySegment<byte>(a, 0, 4), new ArraySegment<byte>(b, 0, 4));
		Assert.NotEqual(new ArraySegment<byte>(a, 0, 4), new ArraySegment<byte>(c, 0, 4));
		long t = 0;
		// Bytes 8 to 15 are read big-endian, most significant byte first. For example, a[14]=1
		// with every other byte 0 gives t=256.
		for (int i = 8; i < 16; i++) { t = (t << 8) | a[i]; }
		Assert.InRange(t, before, DateTime.UtcNow.ToFileTimeUtc());
	}

	[Fact]
	public void CurrentBundleVersionEndsTheHistory() {
		var current = TrackedBundleVersion.Current;
		Assert.Equal("1.1.0", current.ToString());
		var history = TrackedBundleVersion.Instance.history;
		Assert.Equal(20, history.Count);
		Assert.Same(current, history[history.Count - 1]);
		// Each history entry's index must equal its position, and the list ends with Current.
		for (int i = 0; i < history.Count; i++) { Assert.Equal(i, ((TrackedBundleVersionInfo)history[i]).index); }
	}

	[Fact]
	public void DeckDealsOnlyMaskedKardsWithoutRepeats() {
		// Exactly three kards, A, C and D, carry Persistent, so three masked deals without repeats
		// must give those three in some order.
		var deck = new RensanixDeck {
			Titles = new[] { "A", "B", "C", "D", "E" },
			Texts = new[] { "a", "b", "c", "d", "e" },
			Flags = new[] { DrinkardFlags.Persistent, DrinkardFlags.None, DrinkardFlags.Persistent | DrinkardFlags.TimedDrink, DrinkardFlags.Persistent, DrinkardFlags.None }
		};
		var dealt = new List<string>();
		for (int i = 0; i < 3; i++) {
			deck.NextDrinkard(true);
			Assert.True((deck.CurrentFlags & DrinkardFlags.Persistent) != 0);
			Assert.DoesNotContain(deck.CurrentTitle, dealt);
			dealt.Add(deck.CurrentTitle);
		}
		// The kard is looked up by title; the second argument has no effect on the text or flags
		// that follow.
		deck.SetCurrentKard("C", "ignored");
		Assert.Equal("c", deck.CurrentText);
		Assert.Equal(DrinkardFlags.Persistent | DrinkardFlags.TimedDrink, deck.CurrentFlags);
	}

	[Fact]
	public void PlayBlipPlaysAndKeepsOneQueuedRequest() {
		var speech = new GameObject("speech").AddComponent<SpeechFxGenerator>();
		// Each clip is 22050 samples at 44100 Hz, so it lasts 0.5 s.
		speech.FemaleBlips = new[] { AudioClip.Create("her", 22050, 1, 44100, false) };
		speech.MaleBlips = new[] { AudioClip.Create("his", 22050, 1, 44100, false) };
		speech.SaveQueuedRequest = true;
		TestGame.Frames(1);
		var lines = listen();
		try {
			speech.PlayBlip(true);
			speech.PlayBlip(false);
			speech.PlayBlip(false);
			Assert.True(speech.GetComponent<AudioSource>().isPlaying);
			TestGame.Frames(20);
		} finally {
			Debug.Listener = null;
		}
		// Three requests made while the first blip plays give exactly two logged plays.
		Assert.Equal(new[] { "Audio: speech plays her, volume 1", "Audio: speech plays her, volume 1" }, lines.FindAll(l => l.StartsWith("Audio: speech")).ToArray());
	}
}
