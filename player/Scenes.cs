// Builds the game's scenes and prefabs in code, as the engine would load them from its scene
// files: scene 0 "Loading" and scene 1 "Game". Art is blank placeholder quads; sound is silent.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// The inactive holder that every prefab() call parents to. It is assigned only in buildGame,
	/// so prefab() must not run in the Loading scene.
	/// </summary>
	static Transform prefabs;
	/// <summary>
	/// The shared material that quad() puts on every renderer. Each scene builder sets it first,
	/// before any quad is made.
	/// </summary>
	static Material blank;

	/// <summary>
	/// Registers Loading first and Game second, matching the scene numbers above. LoadGame later
	/// reaches the Game scene by its name.
	/// </summary>
	public static void Register() {
		Engine.AddScene("Loading", buildLoading);
		Engine.AddScene("Game", buildGame);
	}

	#region Shapes

	/// <summary>
	/// SetParent with false keeps the local values, and a null parent makes a scene root. z is
	/// always 0 here; only camera() moves it afterwards.
	/// </summary>
	static GameObject obj(string name, Transform parent, float x = 0f, float y = 0f) {
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, 0f);
		return go;
	}

	// Prefabs wait under an inactive holder, as assets do, until the game clones them.
	static GameObject prefab(string name, float x = 0f, float y = 0f) { return obj(name, prefabs, x, y); }

	/// <summary>
	/// The MeshRenderer is added before the TextMesh. Program.Screen hides a TextMesh whose text is
	/// empty, so the many labels built with string.Empty stay unlisted until something fills them.
	/// </summary>
	static TextMesh text(string name, Transform parent, string s, float x, float y, float size = .25f) {
		var go = obj(name, parent, x, y);
		go.AddComponent<MeshRenderer>();
		var tm = go.AddComponent<TextMesh>();
		tm.text = s;
		tm.characterSize = size;
		return tm;
	}

	/// <summary>
	/// The WordWrapper points at the TextMesh on its own object. MaxWidth is in the parent's local
	/// units, so a scaled parent narrows the wrap width on screen.
	/// </summary>
	static WordWrapper wrapped(string name, Transform parent, string s, float x, float y, float width) {
		var tm = text(name, parent, s, x, y);
		var ww = tm.gameObject.AddComponent<WordWrapper>();
		ww.TextObject = tm;
		ww.MaxWidth = width;
		return ww;
	}

	/// <summary>
	/// The size comes from scale: a w×h quad is a w by h box, so "logo" at 3, 1.5 is three units
	/// wide. The MeshFilter gets no mesh here; only the shared material is set.
	/// </summary>
	static MeshRenderer quad(string name, Transform parent, float x, float y, float w, float h) {
		var go = obj(name, parent, x, y);
		go.transform.localScale = new Vector3(w, h, 1f);
		go.AddComponent<MeshFilter>();
		var r = go.AddComponent<MeshRenderer>();
		r.sharedMaterial = blank;
		return r;
	}

	/// <summary>
	/// A label with a BoxCollider. Program.Find only picks objects whose collider is enabled, so
	/// this collider is what makes "tap NAME" reach the button.
	/// </summary>
	static ButtonController button(string name, Transform parent, string label, float x, float y) {
		var tm = text(name, parent, label, x, y);
		tm.gameObject.AddComponent<BoxCollider>();
		return tm.gameObject.AddComponent<ButtonController>();
	}

	/// <summary>
	/// An empty, smaller text with a collider and an InputField. The "field" command looks for an
	/// active object of this name that has an InputField.
	/// </summary>
	static InputField field(string name, Transform parent, float x, float y) {
		var go = text(name, parent, string.Empty, x, y, .2f).gameObject;
		go.AddComponent<BoxCollider>();
		return go.AddComponent<InputField>();
	}

	/// <summary>
	/// EventWire hooks only OneShotAction or InputField sources. When triggered, it calls the first
	/// public instance method named method that takes no parameters, an InputField, or a bool; if
	/// none fits, it throws MissingMethodException. An empty argument passes false to a bool
	/// method.
	/// </summary>
	static EventWire wire(Component source, Object target, string method, string argument = "") {
		var w = source.gameObject.AddComponent<EventWire>();
		w.Source = source;
		w.Target = target;
		w.Method = method;
		w.Argument = argument;
		return w;
	}

	/// <summary>
	/// obj places the camera at z 0, and the next line moves it back to z -10. An orthographic size
	/// of 5 is half the view height, so a camera at y 0 sees y from -5 to 5, which is why controls
	/// sit near ±4.7.
	/// </summary>
	static Camera camera(string name, Transform parent, float x, float y) {
		var cam = obj(name, parent, x, y).AddComponent<Camera>();
		cam.transform.localPosition = new Vector3(x, y, -10f);
		cam.orthographicSize = 5f;
		return cam;
	}

	// A state screen that shows a dialog: a tap target for the current player, or its own
	// slide in and out when nobody needs to tap.
	static DGameScreen dialog(string name, string title, string body, bool tap, params string[] textParams) {
		// Title and body go to the DialogController, while the visible texts start empty. The tap
		// and wait messages both start inactive. SlideAnimation is added before the branch because
		// selfTimed reads it.
		var go = prefab(name);
		var dc = go.AddComponent<DialogController>();
		dc.Title = title;
		dc.Text = body;
		dc.TextParams = textParams;
		text("title", go.transform, string.Empty, 0f, 3f, .4f);
		wrapped("text", go.transform, string.Empty, 0f, 1.8f, 4.4f);
		text("tap-msg", go.transform, tap ? "Tap when you're ready." : string.Empty, 0f, -3.2f).gameObject.SetActive(false);
		text("wait-msg", go.transform, "Waiting for {0}...", 0f, -3.2f).gameObject.SetActive(false);
		go.AddComponent<SlideAnimation>();
		var screen = go.AddComponent<DGameScreen>();
		if (tap) {
			screen.CurPlayerInput = button("tap", go.transform, "[ tap here ]", 0f, -2.4f);
			var tapped = text("tapped", go.transform, "OK!", 0f, -2.4f);
			tapped.gameObject.AddComponent<SlideAnimation>();
			tapped.gameObject.AddComponent<SlideOutOnEnable>();
			tapped.gameObject.SetActive(false);
			screen.Destroyer = tapped.gameObject;
		} else {
			selfTimed(go, 4f);
		}
		return screen;
	}

	/// <summary>
	/// The object must already have a SlideAnimation; without one, anim is null and the next line
	/// throws.
	/// </summary>
	static void selfTimed(GameObject go, float seconds) {
		var anim = go.GetComponent<SlideAnimation>();
		anim.OutTime = seconds;
		anim.Expon = 4f;
		go.AddComponent<SlideOutOnEnable>();
	}

	/// <summary>
	/// A duration of 0, as used by the side kards and the rule kard, makes no timer. Drinkard
	/// passes 12, so it gets a 12 s timer with EnableTimerAtTime 5 and a pulse animation that
	/// starts disabled.
	/// </summary>
	static RensaNixcreenController kard(GameObject go, float duration) {
		quad("kard", go.transform, 0f, .8f, 4.6f, 5.4f);
		text("title", go.transform, string.Empty, 0f, 3f, .35f);
		wrapped("text", go.transform, string.Empty, 0f, 1.6f, 4.2f);
		var ctrl = go.AddComponent<RensaNixcreenController>();
		ctrl.Duration = duration;
		ctrl.NormalColor = Color.white;
		ctrl.PermanentColor = Color.green;
		ctrl.TimedColor = Color.yellow;
		ctrl.DangerousColor = Color.red;
		if (duration > 0f) {
			var timer = quad("timer", go.transform, 1.8f, -1.6f, .4f, .4f);
			ctrl.KardTimer = timer.gameObject.AddComponent<TimerAction>();
			timer.gameObject.AddComponent<PulseScaleAnimation>().enabled = false;
			ctrl.EnableTimerAtTime = 5f;
		}
		return ctrl;
	}

	/// <summary>
	/// Four child texts under one entry object. The same builder makes the HUD's entry prefab and
	/// the twelve rows on the results screen.
	/// </summary>
	static PlayerEntryObject entry(string name, Transform parent, float x, float y) {
		var go = obj(name, parent, x, y);
		text("Name", go.transform, string.Empty, 0f, 0f, .2f);
		text("Score", go.transform, string.Empty, 0f, -.22f, .2f);
		text("Crown", go.transform, "crown", -.45f, 0f, .15f);
		text("Drunkscript", go.transform, string.Empty, 0f, -.4f, .15f);
		var e = go.AddComponent<PlayerEntryObject>();
		e.LocalPlayerColor = Color.yellow;
		return e;
	}

	#endregion

	/// <summary>
	/// blank is set first because quad() uses it. Each of the two image arrays holds one entry. The
	/// progress bar exists but starts hidden.
	/// </summary>
	static void buildLoading() {
		blank = new Material(Shader.Find("Unlit/Texture")) { name = "blank" };
		camera("Main Camera", null, 0f, 0f);
		var root = obj("loading", null).transform;
		text("title", root, "Drinkode", 0f, 2.5f, .5f);
		var images = root.gameObject.AddComponent<PngMaterialReplacer>();
		images.Renderers = new Renderer[] { quad("logo", root, 0f, 1f, 3f, 1.5f) };
		images.ImageNames = new string[] { "logo" };
		var load = root.gameObject.AddComponent<LoadGame>();
		load.ImageLoader = images;
		load.SceneToLoad = "Game";
		var bar = quad("progress", root, 0f, -.5f, 3f, .2f).gameObject;
		load.ProgBar = bar.AddComponent<Slider>();
		bar.SetActive(false);
		wrapped("terms", root, "Drink responsibly. By playing you agree to the terms of use.", 0f, -2f, 4.4f);
		// OnAgreedToTerms is wired with no argument, so EventWire can match it only as a method
		// with no parameters, or one taking an InputField or bool.
		wire(button("agree", root, "I agree", 0f, -3.2f), load, "OnAgreedToTerms");
	}

	static void buildGame() {
		blank = new Material(Shader.Find("Unlit/Texture")) { name = "blank" };
		camera("Main Camera", null, 0f, 0f);
		// The holder is made inactive before any prefab is added, so none of them is active in the
		// hierarchy until cloned out from under it.
		prefabs = obj("prefabs", null).transform;
		prefabs.gameObject.SetActive(false);
		new GameObject("RensanixDB").AddComponent<RensanixDB>();

		// The server field is a scene root, not a prefab, so it exists from the start. Its
		// InputField source makes EventWire call onInputChanged at each end of edit.
		var server = field("server-host", null, 0f, -4.6f).gameObject;
		var settings = server.AddComponent<ServerSettingsInput>();
		settings.UrlFormat = "http://{0}/d.php";
		wire(server.GetComponent<InputField>(), settings, "onInputChanged");
		new GameObject("menus-only").AddComponent<DisableDuringGame>().GobsToDisable = new GameObject[] { server };

		buildDrinkMenu();
		// The online controller is the one the host and join screens instantiate once connected.
		var game = buildGameController(true);

		// The menus: title and Play menu, host setup, host screen, join screen.
		var playMenu = prefab("PlayMenu");
		// The title's starting point is at y 9, above the view's top edge at 5.
		var title = text("title", playMenu.transform, "Drinkode", 0f, 3f, .6f);
		var titleCtrl = playMenu.AddComponent<TitleController>();
		titleCtrl.AnimationRoot = title.transform;
		titleCtrl.StartingPositioner = obj("title-start", playMenu.transform, 0f, 9f).transform;
		titleCtrl.AnimBouncePct = .1f;
		titleCtrl.Revolutions = 1f;
		playMenu.AddComponent<SlideAnimation>();
		var play = playMenu.AddComponent<PlayMenuController>();
		// These three buttons have no wiring of their own; their PlayMenuController gets the
		// target prefabs at the end of buildGame.
		button("host", playMenu.transform, "Host a game", 0f, .5f);
		button("join", playMenu.transform, "Join a game", 0f, -.5f);
		button("offline", playMenu.transform, "Play on this phone", 0f, -1.5f);

		var setup = setupMenu("HostSetup", "New game", playMenu);
		var setupPlay = setup.AddComponent<PlayMenuController>();
		button("host", setup.transform, "Start hosting", 0f, -2.4f);

		var offline = setupMenu("OfflineSetup", "Play on this phone", playMenu);
		var starter = offline.AddComponent<OfflineGameStarter>();
		// A second controller prefab named OfflineGame, built without a sync manager.
		starter.InstWhenStarted = buildGameController(false);
		starter.PlayersMCC = choices(offline.transform, "players", "Players on this phone", -2.2f, false, "2", "3", "4", "5", "6");
		starter.StartButton = button("start", offline.transform, "Start the game", 0f, -3.4f);

		var host = prefab("HostScreen");
		// Cancelling on the host screen goes back to the host setup menu, while cancelling on the
		// join screen goes back to the Play menu.
		var hostConn = connectScreen(host, game, true, "Your Drinkode", "Tell the others to join with this kode.");
		hostConn.InstOnCancel = setup;
		host.AddComponent<HostKodeScrambler>().ClickRatio = .5f;
		host.AddComponent<BoxCollider>();
		text("drinkode", host.transform, string.Empty, 0f, -1f, .2f).gameObject.AddComponent<DrinkodeDisplay>().InsertedSpaces = 1;

		var join = prefab("JoinScreen");
		var joinConn = connectScreen(join, game, false, "Join a game", "Type the host's Drinkode, then Return.");
		text("kode-msg", join.transform, string.Empty, 0f, -.2f);
		joinConn.InstOnCancel = playMenu;
		var joinInput = join.AddComponent<JoinKodeInput>();
		joinInput.InputMessage = "Enter the kode";
		joinInput.InvalidKodeMessage = "No game with that kode";
		joinInput.HostWaitMessage = "Joined! Waiting for the host";
		join.AddComponent<BoxCollider>();

		// This must come after both controllers and all menus, because buildExtras finds them by
		// searching the holder.
		buildExtras(game);
		// Hosting takes two steps, Play menu to setup to host screen, while joining and offline
		// play each go one step from the Play menu.
		play.HostPrefab = setup;
		play.JoinPrefab = join;
		play.OfflinePrefab = offline;
		setupPlay.HostPrefab = host;
		// The clone is a scene root, so it is active even though the original sits under the
		// inactive holder. Program.Screen strips "(Clone)", so it lists as PlayMenu.
		Object.Instantiate(playMenu);
	}

	// HostSetupMenu's choices, kept in prefs; Escape goes back to the Play menu.
	static GameObject setupMenu(string name, string title, GameObject back) {
		// The four rows step down by 1.3, from y 3 to -0.9, and only the tests row allows several
		// picks. Prefs keys are the row names, so HostSetup and OfflineSetup read and write the
		// same saved choices.
		var go = prefab(name);
		var menu = go.AddComponent<HostSetupMenu>();
		text("title", go.transform, title, 0f, 4f, .4f);
		menu.RoundsMCC = choices(go.transform, "rounds", "Rounds", 3f, false, "1", "2", "3", "5", "8");
		menu.TimeoutMCC = choices(go.transform, "timeout", "Timeout (seconds)", 1.7f, false, "15", "30", "60", "120");
		menu.STestMCC = choices(go.transform, "tests", "Sobriety tests", .4f, true, "walk", "nose", "light");
		menu.DrinkMultMCC = choices(go.transform, "drinks", "Drink multiple", -.9f, false, "1", "2", "3");
		menu.CloneOnGoBack = back;
		go.AddComponent<SlideAnimation>();
		return go;
	}

	/// <summary>
	/// Buttons are spread from x -1.6 to 1.6. Five values land at -1.6, -0.8, 0, 0.8 and 1.6; three
	/// land at -1.6, 0 and 1.6. Max(1, n-1) keeps a single value at -1.6 instead of dividing by
	/// zero. Button names are the values, so names such as "1" repeat across rows.
	/// </summary>
	static MultipleChoiceController choices(Transform parent, string name, string label, float y, bool multi, params string[] values) {
		var go = obj(name, parent, 0f, y);
		text("label", go.transform, label, 0f, .45f, .2f);
		var mcc = go.AddComponent<MultipleChoiceController>();
		mcc.PlayerPrefsKey = name;
		mcc.AllowMultiSelect = multi;
		mcc.Buttons = new ButtonController[values.Length];
		for (int i = 0; i < values.Length; i++) {
			mcc.Buttons[i] = button(values[i], go.transform, values[i], -1.6f + 3.2f * i / Mathf.Max(1, values.Length - 1), 0f);
			text("selected", mcc.Buttons[i].transform, "^", 0f, -.25f, .2f);
		}
		return mcc;
	}

	/// <summary>
	/// Built like a dialog, with an extra large kode text, but it never slides out by itself.
	/// </summary>
	static HostJoinConnect connectScreen(GameObject go, GameController game, bool isHost, string title, string body) {
		var dc = go.AddComponent<DialogController>();
		dc.Title = title;
		dc.Text = body;
		text("title", go.transform, string.Empty, 0f, 3f, .4f);
		wrapped("text", go.transform, string.Empty, 0f, 2f, 4.4f);
		text("kode", go.transform, string.Empty, 0f, .5f, .6f);
		text("tap-msg", go.transform, "Tap to start the game", 0f, -2.5f).gameObject.SetActive(false);
		text("wait-msg", go.transform, "Waiting for {0}", 0f, -2.5f).gameObject.SetActive(false);
		go.AddComponent<SlideAnimation>();
		var conn = go.AddComponent<HostJoinConnect>();
		conn.IsHost = isHost;
		conn.InstWhenConnected = game;
		return conn;
	}

	/// <summary>
	/// The root sits at the lower left, (-2, -3.8). Two colliders share the root. The panel starts
	/// at scale zero, so it is invisible until ScaleAnim01 brings it to one.
	/// </summary>
	static void buildDrinkMenu() {
		var root = obj("drink-menu", null, -2f, -3.8f);
		var menu = root.AddComponent<DrinkScreenMethods>();
		menu.HideOffline = false;
		menu.HitboxSmall = root.AddComponent<BoxCollider>();
		menu.HitboxLarge = root.AddComponent<BoxCollider>();
		text("drink-icon", root.transform, "drinks", 0f, 0f, .2f);
		var panel = obj("panel", root.transform, 1.2f, 1.2f);
		panel.transform.localScale = Vector3.zero;
		menu.DrinkPlusButton = button("drink-plus", panel.transform, "+1 drink", 0f, .6f);
		menu.HadEnoughButton = button("had-enough", panel.transform, "I've had enough", 0f, -.6f);
		menu.DrinkCountDisplay = text("count", panel.transform, "0", 0f, 0f, .3f);
		menu.DrinkCountMax = 10;

		var animator = obj("menu-anim", root.transform);
		menu.MenuAnimator = menuTimer(animator, TimerAction.AfterTriggerTypes.Deactivate);
		var scale = animator.AddComponent<ScaleAnim01>();
		scale.Targets = new GameObject[] { panel };
		scale.ScaleX = scale.ScaleY = scale.ScaleZ = true;
		scale.EndScale = Vector3.one;
		animator.SetActive(false);
		// The show and hide prefabs are also inactive on their own, not only through the holder.
		// Their timers use Destroy, while the in-place animator uses Deactivate.
		menu.CloneOnShow = menuTimer(prefab("menu-show"), TimerAction.AfterTriggerTypes.Destroy);
		menu.CloneOnHide = menuTimer(prefab("menu-hide"), TimerAction.AfterTriggerTypes.Destroy);
		menu.CloneOnShow.gameObject.SetActive(false);
		menu.CloneOnHide.gameObject.SetActive(false);
	}

	/// <summary>
	/// Every menu timer runs for a quarter second.
	/// </summary>
	static Timer01 menuTimer(GameObject go, TimerAction.AfterTriggerTypes after) {
		var timer = go.AddComponent<Timer01>();
		timer.TotalTime = .25f;
		timer.AfterTrigger = after;
		return timer;
	}

	// The game-controller prefab; played on one phone, it has no sync manager.
	static GameController buildGameController(bool online) {
		var go = prefab(online ? "Game" : "OfflineGame");
		var gc = go.AddComponent<GameController>();
		go.AddComponent<NetTimeMgr>();
		if (online) {
			var sync = go.AddComponent<GameSyncHttp>();
			sync.UpdateInterval = .25f;
			sync.RequestTimeout = 5f;
		}
		var quit = button("quit", go.transform, "Quit", 2.4f, 4.7f);
		var quitCtrl = quit.gameObject.AddComponent<QuitController>();
		quitCtrl.enabled = false;
		// The QuitController starts disabled. Its button sets enabled to true through EventWire's
		// bool match, as the music toggle does.
		wire(quit, quitCtrl, "set_enabled", "true");
		gc.HostRate = .5f;
		gc.MultiMsgDelay = 1.5f;

		// The HUD sits apart, at x=100, and its own camera lays it over the left of the screen.
		var hudBackground = quad("hud-background", go.transform, 100.7f, -4f, 1.6f, 10f);
		camera("hud-camera", go.transform, 100f, -4f).gameObject.AddComponent<HudCamController>().HudImgBackground = hudBackground;
		var hud = prefab("hud", 100f, .6f);
		hud.AddComponent<BoxCollider>();
		var hudCtrl = hud.AddComponent<HudController>();
		// The entry prefab sits at x 100.7, inside the HUD area at x 100, out of the main camera's
		// sight.
		hudCtrl.EntryPrefab = entry("entry", prefabs, 100.7f, 0f);
		hudCtrl.RoundDividerLine = quad("round-line", prefabs, 0f, 0f, .4f, .02f);
		hudCtrl.TurnTickLine = quad("turn-tick", prefabs, 0f, 0f, .2f, .02f);
		hudCtrl.RoundDisplayMeshPrefab = text("round-digit", prefabs, string.Empty, 0f, 0f, .15f);
		hudCtrl.EntrySpacing = 1f;
		hudCtrl.EntryWrapCutoff = 4f;
		hudCtrl.PlayerIncrementTime = .5f;
		hudCtrl.MinRoundSpacing = .5f;
		hudCtrl.MaxRoundSpacing = 2f;
		hudCtrl.RoundDigitOffset = new Vector2(1.3f, 0f);
		hudCtrl.TurnTickOffset = new Vector2(1.5f, 0f);
		hudCtrl.NameChangePrefab = nameChanger();
		gc.HudPrefab = hudCtrl;

		gc.NotMyTurnDisplay = text("not-my-turn", prefabs, "Not your turn: watch the screen.", 0f, -4f, .2f).gameObject;
		var boot = prefab("boot-menu");
		button("boot", boot.transform, "Boot the missing player", 0f, -4.2f);
		gc.HostBootButton = boot;
		var msg = text("msg", prefabs, string.Empty, 0f, 4.5f, .2f);
		// Each message display carries a 4 s timer set to Destroy.
		msg.gameObject.AddComponent<TimerAction>().TimeRemaining = 4f;
		msg.gameObject.GetComponent<TimerAction>().AfterTrigger = TimerAction.AfterTriggerTypes.Destroy;
		gc.MsgDisplayPrefab = msg;
		// At a quarter scale, the side kards' 4.6 by 5.4 card is 1.15 by 1.35, placed at x ±2.2
		// near the top of the view.
		gc.PermanentPrefab = sideKard("permanent", 2.2f, 3.6f);
		gc.RecallKardPermPrefab = sideKard("recall", -2.2f, 3.6f);

		// Ten slots indexed by KoreStates, with nine assignments below. Any slot left unassigned
		// stays null, and an enum value of 10 or more would throw here.
		var screens = new DGameScreen[10];
		screens[(int)KoreStates.RoundDisplay] = roundScreen();
		screens[(int)KoreStates.PreDrinkard] = dialog("PreDrinkard", "Next kard", "It's {0}'s turn to draw a kard.", true, "CPID");
		var drinkard = prefab("Drinkard");
		drinkard.AddComponent<SlideAnimation>();
		// The only kard with a timer: 12 s.
		kard(drinkard, 12f);
		var skip = quad("skip", drinkard.transform, -1.8f, -1.6f, .5f, .5f).gameObject;
		skip.AddComponent<BoxCollider>();
		skip.AddComponent<UVAnimationFrame>().FrameRows = 4;
		text("skippers", skip.transform, string.Empty, 0f, 0f, .2f);
		skip.AddComponent<KardSkipController>();
		screens[(int)KoreStates.Drinkard] = drinkard.AddComponent<DGameScreen>();
		screens[(int)KoreStates.Drinks] = dialog("Drinks", "Drinks!", "Drink what the kard says, {0}, and count your drinks in the drink menu.", false, "CPID");
		var preTest = dialog("PreSobTest", "Sobriety test", "{0}, get ready for your sobriety test.", true, "CPID");
		var selector = preTest.gameObject.AddComponent<PreSTestSelector>();
		// The walk, nose and lights order matches the setup menu's test choices and the
		// RoundSpecificScreens array below.
		selector.ActivateByTestIndex = new GameObject[] {
			howto(preTest, "howto-walk", "Walk the line: hold above or below the middle to keep the walker on the line."),
			howto(preTest, "howto-nose", "Touch your nose: push the noses, then tap when one is on the target."),
			howto(preTest, "howto-lights", "Follow the lights: keep your finger on each light as it moves.")
		};
		screens[(int)KoreStates.PreSobTest] = preTest;
		// With tap false, this screen slides out by itself after 4 s. It passes no text
		// parameters.
		var score = dialog("TestScore", "{0}'s score", "Next up: {1}.", false);
		text("total", score.transform, string.Empty, 0f, .5f, .4f);
		text("prev-scores", score.transform, string.Empty, 0f, -.6f, .2f);
		wrapped("outro", score.transform, string.Empty, 0f, -1.6f, 4.4f);
		score.gameObject.AddComponent<ResultWriter>().EndOfGameOutroText = "That was the last test. Let's see who held it together!";
		screens[(int)KoreStates.TestScore] = score;
		screens[(int)KoreStates.EvaluatingOutcomes] = dialog("EvaluatingOutcomes", "Counting up", "Adding up the scores...", false);
		screens[(int)KoreStates.PreGameWon] = dialog("PreGameWon", "And the winner is...", string.Empty, false);
		screens[(int)KoreStates.FinalResults] = finalScreen();
		gc.StateScreens = screens;
		gc.RoundSpecificScreens = new DGameScreen[] { testScreen("walk-test"), testScreen("nose-test"), testScreen("lights-test") };
		// Ten update times, each 0.25 s, matching the sync interval set above.
		gc.ClientStateUpdateTimes = new float[10];
		for (int i = 0; i < 10; i++) { gc.ClientStateUpdateTimes[i] = .25f; }
		return gc;
	}

	// The HUD's name-change panel: rename, send a message, cancel, or give up.
	static GameObject nameChanger() {
		// Only the name field is wired; it calls onTextValidate at each end of edit. The message
		// field's text is sent only through the Send button.
		var go = prefab("NameChange");
		var panel = obj("panel", go.transform);
		panel.AddComponent<SlideAnimation>();
		var names = go.AddComponent<NameInputController>();
		text("name-label", panel.transform, "Your name", 0f, 2.4f, .2f);
		names.NameInputField = field("name-field", panel.transform, 0f, 2f);
		wire(names.NameInputField, names, "onTextValidate");
		wire(button("confirm-name", panel.transform, "Change name", 0f, 1.4f), names, "onChangeConfirm");
		text("message-label", panel.transform, "Message to the others", 0f, .6f, .2f);
		names.MessageInputField = field("message-field", panel.transform, 0f, .2f);
		wire(button("send-message", panel.transform, "Send", 0f, -.4f), names, "onConfirmMessage");
		wire(button("penalize", panel.transform, "I've had enough", 0f, -1.2f), names, "OnSelfPenalize");
		wire(button("cancel", panel.transform, "Cancel", 0f, -2f), names, "onCancel");
		return go;
	}

	/// <summary>
	/// The body is set both on the mesh and on the wrapper's Text. The entry starts inactive, and
	/// the selector holds it by test index.
	/// </summary>
	static GameObject howto(DGameScreen screen, string name, string body) {
		var ww = wrapped(name, screen.transform, body, 0f, 0f, 4.4f);
		ww.Text = body;
		ww.gameObject.SetActive(false);
		return ww.gameObject;
	}

	/// <summary>
	/// A quarter-size kard without a timer. The enlarged values bring it to full size at z -1, in
	/// front of the screen.
	/// </summary>
	static KardPermanent sideKard(string name, float x, float y) {
		var go = prefab(name, x, y);
		go.transform.localScale = Vector3.one * .25f;
		go.AddComponent<BoxCollider>();
		kard(go, 0f);
		var perm = go.AddComponent<KardPermanent>();
		perm.EnlargedScale = Vector3.one;
		perm.EnlargedPosition = new Vector3(0f, 0f, -1f);
		perm.EnlargeTransTime = .3f;
		return perm;
	}

	static DGameScreen roundScreen() {
		var go = prefab("RoundDisplay");
		go.AddComponent<DialogController>();
		go.AddComponent<SlideAnimation>();
		// The SlideAnimation from the line above must exist before this call. The round screen
		// slides out after 6 s.
		selfTimed(go, 6f);
		var round = go.AddComponent<RoundScreenController>();
		round.RoundDisplay = text("round", go.transform, string.Empty, 0f, 4f, .5f);
		round.RoundDisplay.gameObject.AddComponent<ProgTextAction>();
		round.ActivateFirstRound = text("first", go.transform, "Here's the first rule:", 0f, 3.3f).gameObject;
		round.ActivateFinalRound = text("final", go.transform, "Last round: one more sobriety test each!", 0f, 3.3f).gameObject;
		round.ActivateMiddleRounds = new GameObject[] { text("middle", go.transform, "A new rule for this round:", 0f, 3.3f).gameObject };
		var rule = obj("rule", go.transform, 0f, -.6f);
		rule.transform.localScale = Vector3.one * .8f;
		kard(rule, 0f);
		rule.SetActive(false);
		// The rule kard comes in once the round's title has shown.
		var delay = obj("rule-delay", go.transform).AddComponent<TimerAction>();
		delay.TimeRemaining = .6f;
		// EventWire finds GameObject.SetActive as a public method with one bool parameter and
		// passes true, so the hidden rule kard appears when the 0.6 s delay fires.
		wire(delay, rule, "SetActive", "true");
		go.AddComponent<RoundWriter>();
		return round;
	}

	static DGameScreen finalScreen() {
		var go = prefab("FinalResults");
		go.AddComponent<SlideAnimation>();
		selfTimed(go, 10f);
		var over = go.AddComponent<GameOverScreen>();
		text("winner-label", go.transform, "Most sober", 0f, 4.3f, .2f);
		over.WinnerNameDisplay = text("winner", go.transform, string.Empty, 0f, 3.9f, .35f);
		text("loser-label", go.transform, "Most drunk", 0f, 3.3f, .2f);
		over.LoserNameDisplay = text("loser", go.transform, string.Empty, 0f, 2.9f, .35f);
		over.LoserBacDisplay = text("loser-bac", go.transform, "BAC 0.{0}", 0f, 2.5f, .2f);
		var places = obj("places", go.transform, 0f, 1.6f);
		// Twelve rows named place01 to place12, 0.6 apart. Starting at y 1.6, the last row lands
		// at 1.6 - 6.6 = -5.0, the view's bottom edge.
		for (int i = 0; i < 12; i++) { entry("place" + (i + 1).ToString("00"), places.transform, 0f, -.6f * i); }
		var results = go.AddComponent<GameResultsWriter>();
		results.IxIncSpeed = .5f;
		results.TimeBeforeReset = 30f;
		go.AddComponent<DGameScreen>();
		return go.GetComponent<DGameScreen>();
	}
}
