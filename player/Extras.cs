// The Game scene's music and sound, ads, komments, server settings and debug overlays.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// Runs only after both game controllers and all menu prefabs exist, because the sound and ad
	/// steps search the inactive prefab holder for them. The server-settings object is a scene root
	/// of its own, and its URL format is set apart from the one on the server-host field, so
	/// changing one leaves the other as it is.
	/// </summary>
	static void buildExtras(GameController game) {
		buildSound();
		buildAds();
		buildKomments();
		var settings = new GameObject("server-settings").AddComponent<ServerSettings>();
		settings.UrlFormat = "http://{0}/d.php";
		buildDebug();
	}

	// A blank placeholder clip of that length.
	static AudioClip clip(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false); }

	/// <summary>
	/// A silent clip on its own child object under parent. playOnAwake is off, so nothing plays
	/// until a component starts it. The clip holds seconds times 44100 mono samples; the 90 s
	/// theme, for example, gets 3,969,000 samples.
	/// </summary>
	static AudioSource track(string name, Transform parent, float seconds, bool loop) {
		var aud = obj(name, parent).AddComponent<AudioSource>();
		aud.clip = clip(name, seconds);
		aud.loop = loop;
		aud.playOnAwake = false;
		return aud;
	}

	static void buildSound() {
		var bgm = obj("bgm", null).AddComponent<BgmController>();
		bgm.VolFadeMult = .5f;
		// Both tracks hang under the music controller's object, and only the theme loops.
		track("theme", bgm.transform, 90f, true);
		track("sobtest", bgm.transform, 20f, false);
		// The music icon: frame 0 playing, frame 1 silenced; each tap enables the toggle for one frame.
		var icon = quad("music", bgm.transform, 2.5f, 4.7f, .4f, .4f).gameObject;
		icon.AddComponent<BoxCollider>();
		var toggle = icon.AddComponent<MusicToggle>();
		toggle.Anim = icon.AddComponent<UVAnimationFrame>();
		toggle.Anim.FrameColumns = 2;
		toggle.Bgm = bgm;
		// EventWire finds set_enabled, the property setter, as a public method with one bool
		// parameter and passes Argument == "true". Each trigger therefore sets enabled to true; an
		// empty argument here would pass false instead.
		wire(icon.AddComponent<ButtonController>(), toggle, "set_enabled", "true");

		var bank = new GameObject("sfx").AddComponent<NamedSfxBank>();
		bank.Sfx = new NamedSfxBank.NamedSfx[] { new NamedSfxBank.NamedSfx { Id = "gulp", Clip = clip("gulp", 1f) } };
		// The Drinks dialog prefab is already under the holder because buildGame built the
		// controllers first. The player names its clip by the same "gulp" id that the bank
		// registers.
		var gulp = prefabs.Find("Drinks").gameObject.AddComponent<NamedSfxPlayer>();
		gulp.NamedSfxId = "gulp";
		gulp.DelaySecs = .5f;
		gulp.ActivePlayerOnly = true;

		// The one-shots played through SfxMgr.
		AudioClip whoosh = clip("whoosh", .4f), click = clip("click", .2f), found = clip("found", .5f), paper = clip("paper", .4f), bell = clip("bell", .8f);
		// The holder is inactive, so GetComponentsInChildren needs true to reach any of these.
		// Every match, in both controller prefabs and both menus, gets the same clip objects.
		foreach (var m in prefabs.GetComponentsInChildren<PlayMenuController>(true)) { m.PlayOnStart = whoosh; m.PlayOnSelect = click; }
		foreach (var s in prefabs.GetComponentsInChildren<HostKodeScrambler>(true)) { s.Click = click; s.OnFound = found; }
		foreach (var j in prefabs.GetComponentsInChildren<JoinKodeInput>(true)) { j.OnKodeAccepted = found; }
		foreach (var k in prefabs.GetComponentsInChildren<RensaNixcreenController>(true)) { k.Paper = paper; k.Bell = bell; }
	}

	/// <summary>
	/// Every provider gets its key and the same three timing and reset values. Callers set anything
	/// further on the returned component.
	/// </summary>
	static T adProvider<T>(string name, Transform parent, string key) where T : FullStopAdProvider {
		var fsap = obj(name, parent).AddComponent<T>();
		fsap.ProviderApiKey = key;
		fsap.LoadFailureTimeoutSecs = 10f;
		fsap.LoadFailSleepSecs = 30f;
		fsap.ResetAfterShowing = true;
		return fsap;
	}

	static void buildAds() {
		var ads = new GameObject("ads");
		var amazon = adProvider<AmznIntFSAP>("amazon", ads.transform, "placeholder-amazon-app-key");
		amazon.IsTestEnvironment = true;
		amazon.gameObject.AddComponent<AmazonAdController>();
		// The array keeps the order listed here. Its second entry is the provider configured just
		// above, not a new one.
		ads.AddComponent<FSAPController>().AdProviders = new FullStopAdProvider[] {
			adProvider<AdMobFSAP>("admob", ads.transform, "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX"),
			amazon,
			adProvider<UnityVidAdFSAP>("unity", ads.transform, string.Empty)
		};
		var goog = ads.AddComponent<GoogAdController>();
		goog.ShowBanner = true;
		goog.ShowInterstitial = true;
		var mopub = ads.AddComponent<MyMopubController>();
		mopub.InterstitialUnitId = "placeholder-mopub-unit";
		mopub.RetrySecsAfterFailMax = 60f;
		// FinalResults is a prefab built by finalScreen inside a game controller, so it exists
		// only because buildGameController ran before this.
		var finalAd = prefabs.Find("FinalResults").gameObject.AddComponent<ShowAdController>();
		finalAd.ShowAdmob = true;
		finalAd.ShowAmazon = true;
	}

	static void buildKomments() {
		var root = obj("komments", null);
		var mgr = root.AddComponent<KommentMgr>();
		mgr.ActivationButton = button("komment", root.transform, "Komment", 2.2f, -4.2f);
		root.AddComponent<DisableDuringGame>().GobsToDisable = new GameObject[] { mgr.ActivationButton.gameObject };
		// Komments go to the game server the server field names.
		mgr.ActivationButton.CallbackOnTrigger += osa => mgr.KommentUrl = ServerSettingsInput.ApiUrl;
		var kard = obj("komment-kard", root.transform);
		quad("kard", kard.transform, 0f, 0f, 4.6f, 3.4f);
		text("title", kard.transform, "Tell us what you think", 0f, 1.3f, .3f);
		mgr.DisplayText = wrapped("text", kard.transform, string.Empty, 0f, .5f, 4.2f);
		mgr.SubmitButton = button("send", kard.transform, "Send", -1f, -1.2f);
		mgr.CancelButton = button("cancel", kard.transform, "Cancel", 1f, -1.2f);
		mgr.KommentKard = kard;
		// The kard is reached only through KommentKard and starts hidden. The activation button
		// lives outside it and stays visible.
		kard.SetActive(false);
	}

	static void buildDebug() {
		// Tap the corner to show the game data.
		var debug = obj("debug", null, -2.5f, 4.7f);
		debug.AddComponent<BoxCollider>();
		debug.AddComponent<GdmDebugOutput>().Hidden = true;
		quad("icon", debug.transform, 0f, 0f, .3f, .3f);
		// The overlay text sits 2.5 right of and 0.6 below the corner, at world (0, 4.1), across
		// the top of the view.
		text("text", debug.transform, string.Empty, 2.5f, -.6f, .12f);
		// The Text component goes on first, then GdmOutput2 on the same object, at the bottom
		// edge, y -4.9.
		var players = obj("players", null, 0f, -4.9f).AddComponent<Text>().gameObject.AddComponent<GdmOutput2>();
		players.TypeToDisplay = DatasetTypes.Players;

		var signal = quad("signal", null, 2.5f, 4.2f, .3f, .3f).gameObject;
		signal.AddComponent<UVAnimationFrame>().FrameColumns = 5;
		var sdc = signal.AddComponent<SignalDisplayController>();
		sdc.UpdatesPerSecond = 4;
		sdc.MinGoodSecs = .5f;
		sdc.ErrorSecs = 5f;
		sdc.ConnectionDisplayExpon = 2f;
		var signal2 = quad("sync-state", null, 2.1f, 4.2f, .3f, .3f).gameObject;
		signal2.AddComponent<UVAnimationFrame>().FrameRows = 7;
		signal2.AddComponent<SignalDisplay_2>();
	}
}
