/*
 * Runs the game scene for a turn-based card game in Unity. Each frame, the host advances the turn
 * state and broadcasts it, and every peer syncs input, state and card data through GameSyncMgr. A
 * coroutine builds one screen prefab for each turn state, and the code also tracks cards that stay
 * on screen and reveals queued chat messages one at a time. Four fields steer this loop: curScreen
 * and isBuildingScreen decide when a screen is built, masterScreenDone keeps the host to one
 * advance per screen, and ixRoundTurnState holds the state of the last screen built.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections;
using System.Collections.Generic;

using Random = System.Random;


internal class GameController : MonoBehaviour
{
	public GameObject NotMyTurnDisplay;
	public HudController HudPrefab;
	public KardPermanent PermanentPrefab, RecallKardPermPrefab;
	public TextMesh MsgDisplayPrefab;
	/// <summary>
	/// Seconds to wait between revealing two queued chat messages.
	/// </summary>
	public float MultiMsgDelay;

	/// <summary>
	/// StateScreens is indexed by KoreStates value, so Awake requires its length to match the enum
	/// count; a null slot means the screen comes from RoundSpecificScreens.
	/// </summary>
	public DGameScreen[] StateScreens, RoundSpecificScreens;
	/// <summary>
	/// The host rebroadcasts state every 2*HostRate seconds, and uses HostRate as the sync interval
	/// when it is the only player.
	/// </summary>
	public float HostRate;
	public float[] ClientStateUpdateTimes;
	public GameObject HostBootButton;

	[Header("Works offline, in editor.")]
	public bool ForceOneRound = false;


	public static GameController Instance { get; private set; }
	public GameDataMgr GDM { get; private set; }
	public GameSyncMgr SyncMgr { get; private set; }
	public NetTimeMgr NetTime { get; private set; }
	public HudController Hud { get; private set; }

	internal int KardPermanentsDisplayed { get { return permKards.Count; } }

	private DGameScreen curScreen;
	private SlideAnimation curAnim;

	/// <summary>
	/// Starts at -1 so the first Update counts as a state change.
	/// </summary>
	private int ixRoundTurnState = -1;
	private List<KardPermanent> permKards = new List<KardPermanent>();
	private KardPermanent lastKard;

	private List<TextMesh> msgsOnScreen = new List<TextMesh>();
	private string lastPidOnScreen;
	private float msgDisplayDelay;

	private Camera guiCamera;

	private GameObject bootInst;
	private float initSyncMgrRate, stateRate;

	private bool builtFirstScreen;
	private bool isBuildingScreen;


	/// <summary>
	/// Queues an inactive text mesh for updateMsgs to reveal. The "pid: " prefix is kept only when
	/// the queue is empty, the sender differs from the last one, or the reveal delay has run out,
	/// so a burst of lines from one sender shows a single header.
	/// </summary>
	internal void DisplayMessage(string pid, string text)
	{
		bool added = msgsOnScreen.Count <= 0;
		added |= lastPidOnScreen != pid;
		added |= msgDisplayDelay <= 0;

		lastPidOnScreen = pid;
		TextMesh tmInst = Instantiate(MsgDisplayPrefab.gameObject).GetComponent<TextMesh>();

		pid += ": ";
		if (!added)
			pid = string.Empty;

		tmInst.gameObject.SetActive(false);
		tmInst.text = pid + text;
		msgsOnScreen.Add(tmInst);
	}

	/// <summary>
	/// Passing offlinePlayers &gt; 0 builds an offline game with the given settings; otherwise a
	/// networked one is built. Hud must already exist, because it is given the new GDM.
	/// </summary>
	internal void ReinitGDM(int offlinePlayers = 0, int rounds = 0, byte sobTests = 0, int drinkMult = 0)
	{
		if (GDM != null)
			GDM = GameDataMgr.Instance = null;
		GDM = (offlinePlayers > 0) ? new GameDataMgr(offlinePlayers, rounds, sobTests, drinkMult) : new GameDataMgr();
		Hud.GDM = GDM;

		// On a networked game, if the current player leaves, the screen is torn down and
		// ixRoundTurnState is reset to -1. Setting masterScreenDone keeps the host from advancing,
		// so the next Update rebuilds the screen for the same turn state.
		if (offlinePlayers < 1)
			GDM.OnPlayerListUpdated += (curPlayerLeft) =>
			{
				if (!curPlayerLeft)
					return;

				if (curScreen != null)
					Destroy(curScreen.gameObject);
				ixRoundTurnState = -1;
				masterScreenDone = true;
				SyncMgr.ClearRequestedData();
			};
	}


	void Awake()
	{
		if (Instance != null)
			throw new UnityException("Creating 2nd GameController without destroying the first one.");
		Instance = this;
		
		// Both per-state arrays are indexed by (int)TurnState, so a size mismatch would later give
		// out-of-range access.
		int stateCount = Enum.GetValues(typeof(KoreStates)).Length;
		if (StateScreens.Length != stateCount)
			throw new UnityException("StateScreens was not the correct size. expected " + stateCount + ", got " + StateScreens.Length);
		if (ClientStateUpdateTimes.Length != stateCount)
			throw new UnityException("ClientStateUpdateTimes was not the correct size. expected " + stateCount + ", got " + ClientStateUpdateTimes.Length);

		(guiCamera = GetComponentInChildren<Camera>()).ToString();
		NetTime = GetComponent<NetTimeMgr>();

		(Hud = Utilities.InstantiateObject(HudPrefab)).transform.parent = transform;

		if ((SyncMgr = GetComponent<GameSyncMgr>()) != null)
			initSyncMgrRate = SyncMgr.UpdateInterval;

		// Must follow the Hud creation because ReinitGDM writes Hud.GDM.
		ReinitGDM();
		DrinkScreenMethods.Inst.gameObject.SetActive(true);
		if (GDM.PlayerId != null)
			new MsgController(this);
	}

	void Start()
	{
		// -1 is SleepTimeout.NeverSleep, which keeps the device screen on during play.
		Screen.sleepTimeout = -1;

		if (GDM.IsMaster && SyncMgr != null)
			SyncMgr.SendDataType(DatasetTypes.Drinkard);
	}

	private bool masterScreenDone;
	void Update()
	{
		// The order matters: the host advances state in updateMaster before the screen check below
		// reads didRoundChange.
		bool isMaster = GDM.IsMaster;
		bool didRoundChange = (int)GDM.TurnState != ixRoundTurnState;
		bool isValid = (GDM.PlayerId != null);


		if (isValid)
		{
			updateMsgs();
			if (isMaster)
				updateMasterBoot();
		}


		if (isMaster)
			updateMaster();

		if (isValid)
		{
			try { updateSyncRequests(); }
			catch (Exception e)
			{
				Debug.Log("Couldn't update sync requests!");
				Debug.LogException(e);
			}
		}


		// With no screen present, the host always builds a new one, while a client builds only
		// after its synced turn state has changed.
		if (curScreen == null && !isBuildingScreen)
		{
			if (isMaster || didRoundChange)
			{
				if (bootInst != null)
					Destroy(bootInst);


				Debug.Log("ixLastState=" + ixRoundTurnState + ", newTurnState=" + (int)GDM.TurnState);
				ixRoundTurnState = (int)GDM.TurnState;
				StartCoroutine(onBuildNextScreen());
			}
		}
		else if (curAnim != null && curAnim.SlidePos <= 0 && didRoundChange)
		{
			try { curAnim.StartSlideOut(false, Utilities.DestroyObject); }
			catch (Exception e) { Debug.LogException(e); }
		}

		updateKardTracking();


		if (GdmDebugOutput.Instance != null)
		{
			bool nullScreen = curScreen == null;
			bool isAnim = curAnim != null && curAnim.SlidePos != 0;
			GdmDebugOutput.Instance.ErroneousActivity = nullScreen || isAnim;
		}
	}


	/// <summary>
	/// Reveals at most one hidden message per delay period, because revealing one resets the delay.
	/// Destroyed entries are removed, and i is stepped back so the next item is not skipped.
	/// </summary>
	internal void updateMsgs()
	{
		msgDisplayDelay -= Time.deltaTime;
		for (int i = 0; i < msgsOnScreen.Count; ++i)
		{
			if (msgsOnScreen[i] == null)
			{
				msgsOnScreen.RemoveAt(i--);
			}
			else if (!msgsOnScreen[i].gameObject.activeSelf && msgDisplayDelay <= 0)
			{
				msgsOnScreen[i].gameObject.SetActive(true);
				msgDisplayDelay = MultiMsgDelay;
			}
		}
	}

	/// <summary>
	/// Picks a player deterministically, so peers with the same data agree. The generator is seeded
	/// with RoundIndex and skips Players.Count + TurnIndex draws first; for example, with 3 players
	/// on turn 2, five draws are discarded and the sixth chooses the index.
	/// </summary>
	internal string GetRandomPlayer()
	{
		List<object> players = GDM.Players;
		Random r = new Random(GDM.RoundIndex);
		for (int i = 0, iend = players.Count; i < iend; ++i)
			r.Next();
		for (int i = 0, iend = GDM.TurnIndex; i < iend; ++i)
			r.Next();
		return players[r.Next(players.Count)].ToString();
	}

	/// <summary>
	/// Ignores a title that is already shown. Each new card is placed 0.2 below and 0.01 nearer
	/// than the last one, with x shifted by -0.1 when the existing count is odd: with 1 card, the
	/// offset is (-0.1, -0.2, -0.01), and with 2 cards it is (0, -0.2, -0.01).
	/// </summary>
	private void AddDrinkardPermanent(string title, string text, bool wasFormatted)
	{
		foreach(KardPermanent kp in permKards)
			if (kp.Drinkard.Title.Equals(title))
				return;

		string kdrText = text;
		if (!wasFormatted)
		{
			string customPid = GetRandomPlayer();
			RensaNixcreenController.ReplaceNameText(ref kdrText, customPid);
			RensaNixcreenController.FormatDrinksText(ref kdrText, GDM.DrinkMultiple);
		}

		Debug.Log("ADD permanent: title=" + title);

		KardPermanent prevKard = (permKards.Count < 1) ? null : permKards[permKards.Count - 1];
		Vector3 pos = PermanentPrefab.transform.position;
		if (prevKard != null)
			pos = prevKard.transform.position + new Vector3(-0.1f * (permKards.Count % 2), -0.2f, -0.01f);

		KardPermanent nextKard = Instantiate(PermanentPrefab, pos, Quaternion.identity);
		nextKard.Drinkard.Title = title;
		nextKard.Drinkard.Text = kdrText;
		permKards.Add(nextKard);
		Debug.Log("ADD perm success.");
	}

	private void updateKardTracking()
	{
		// Once past PreDrinkard, the round rule is offered every frame; the title check in
		// AddDrinkardPermanent keeps it from being added twice.
		if (curScreen != null && curScreen.CreationState > KoreStates.PreDrinkard)
		{
			string[] currentRoundRule = (GDM == null) ? null : GDM.CurrentRoundRule;
			if (currentRoundRule != null)
				AddDrinkardPermanent(currentRoundRule[0], currentRoundRule[1], false);
		}


		if (curScreen == null || curScreen.CreationState <= KoreStates.Drinkard)
			return;

		if (GDM.RoundIndex >= GDM.RoundCount)
			return;


		// States between Drinkard and TestScore mean the kard is recalled; a placeholder card shows
		// the current player until the state reaches TestScore, when its text is reused and it is
		// destroyed.
		bool isRecalled = curScreen.CreationState < KoreStates.TestScore;
		bool wasRecalled = lastKard != null;

		string titleToSet = RensanixDB.Instance.CurrentTitle;
		string textToSet = RensanixDB.Instance.CurrentText;

		// Acts only on a change: entering the recall range creates the placeholder for the current
		// player, and leaving it takes back its text and destroys it.
		if (isRecalled != wasRecalled && RecallKardPermPrefab != null)
		{
			if (!isRecalled)
			{
				textToSet = lastKard.Drinkard.Text;
				Destroy(lastKard.gameObject);
			}
			else
			{
				lastKard = Utilities.InstantiateObject(RecallKardPermPrefab);
				lastKard.Drinkard.PStr = GDM.CurrentPlayerId;
			}
		}

		if (isRecalled)
			return;

		// Only cards flagged Persistent become permanents.
		if ((RensanixDB.Instance.CurrentFlags & DrinkardFlags.Persistent) == 0)
			return;

		Debug.LogWarning("Got a kard permanent when we shouldn't!!!!!!");
		foreach (KardPermanent kp in permKards)
			if (kp.Drinkard.Title.Equals(titleToSet))
				return;

		// Prefers the text the screen has already formatted; otherwise the name slot is filled
		// with a generic phrase.
		if (curScreen.DrinkardCtrl != null)
		{
			textToSet = curScreen.DrinkardCtrl.Text;
		}
		else
		{
			string parentIdStr = "the player who drew this 'kard";
			RensaNixcreenController.ReplaceNameText(ref textToSet, parentIdStr);
			RensaNixcreenController.FormatDrinksText(ref textToSet, GDM.DrinkMultiple);
		}

		// Make new permanent to display drinkard text in new location
		AddDrinkardPermanent(titleToSet, textToSet, true);
	}

	/// <summary>
	/// On the host, offers a boot button once a remote player has blocked for input longer than
	/// TimeoutDuration seconds (server time is in milliseconds). Pressing it sends a quit for that
	/// player and removes the screen, through its Destroyer object if it has one.
	/// </summary>
	private void updateMasterBoot()
	{
		if (GDM.IsBlockingForInput && !GDM.IsLocalTurn && NetTime.EstimatedServerTime() - GDM.StateChangeTime >= (long)(GDM.TimeoutDuration * 1000) && bootInst == null)
		{
			bootInst = Instantiate(HostBootButton);
			bootInst.GetComponentInChildren<ButtonController>().CallbackOnTrigger += (osa) =>
			{
				SyncMgr.SendQuit(GDM.CurrentPlayerId);
				if (curScreen != null)
				{
					if (curScreen.Destroyer != null)
						curScreen.Destroyer.SetActive(true);
					else Destroy(curScreen.gameObject);
				}
			};
		}
	}
	/// <summary>
	/// Advances at most once per finished screen; the masterScreenDone latch is cleared only by
	/// onBuildNextScreen. The state advances only before the first build, or while the shown screen
	/// still matches the turn state, so a state change made elsewhere is not skipped past.
	/// </summary>
	private void updateMaster()
	{
		bool newScreen = (curScreen == null) || (curScreen != null && curScreen.IsDone);
		newScreen &= !masterScreenDone;
		if (newScreen)
		{
			masterScreenDone = true;


			string lastDrinkard = RensanixDB.Instance.CurrentTitle;
			// Without NetTimeMgr, this falls back to whole seconds of local time.
			long now = NetTime != null ? NetTime.EstimatedServerTime() : (long)Time.time;

			if (!builtFirstScreen || ixRoundTurnState == (int)GDM.TurnState)
				GDM.AdvanceTurnState(now);


			Debug.Log("********* SCT=" + GDM.StateChangeTime);


			if (SyncMgr != null)
				SyncMgr.SendDataType(DatasetTypes.State);

			stateRate = HostRate * 2;
			// Card data is resent only when the advance changed the current title.
			if (SyncMgr != null && RensanixDB.Instance.CurrentTitle != lastDrinkard)
				SyncMgr.SendDataType(DatasetTypes.Drinkard);
		}

		else if (GDM.Players.Count > 1 && GDM.PlayerId != null)
		{
			if ((stateRate -= Time.deltaTime) <= 0)
			{
				stateRate = HostRate * 2;
				SyncMgr.SendDataType(DatasetTypes.State);
			}
		}
	}

	/// <summary>
	/// During input states, a peer whose turn it is not requests input, and the local player sends
	/// input once it is newer than the last state change. Clients request state, plus card data
	/// before Drinkard; the host processes its incoming messages instead.
	/// </summary>
	private void updateSyncRequests()
	{
		KoreStates ks = GDM.TurnState;
		if (ks == KoreStates.PreDrinkard || ks == KoreStates.PreSobTest || ks == KoreStates.SobTest)
		{
			if (!GDM.IsLocalTurn)
			{
				SyncMgr.SendRequestDataType(DatasetTypes.Input);
			}

			else if (GDM.InputTime > GDM.StateChangeTime)
			{
				SyncMgr.SendDataType(DatasetTypes.Input);
			}
		}

		if (!GDM.IsMaster)
		{
			SyncMgr.SendRequestDataType(DatasetTypes.State);
			if (ks < KoreStates.Drinkard)
				SyncMgr.SendRequestDataType(DatasetTypes.Drinkard);
		}
		else GDM.UpdateHostMsgs(SyncMgr);
	}


	/// <summary>
	/// isBuildingScreen stops Update from starting a second build while this coroutine waits across
	/// frames.
	/// </summary>
	private IEnumerator onBuildNextScreen()
	{
		Debug.Log("BUILDSCREEN state=" + GDM.TurnState + ", inptime=" + GDM.InputTime);

		isBuildingScreen = builtFirstScreen = true;
		yield return null;

		int screenIx = (int)GDM.TurnState;

		DGameScreen dgs = StateScreens[screenIx];

		if (dgs == null)
		{
			dgs = getRoundSpecificScreen(screenIx);
		}

		if (SyncMgr != null)
		{
			// Clients use the poll interval for each state; the host polls at HostRate when alone.
			if (!GDM.IsMaster)
				SyncMgr.UpdateInterval = ClientStateUpdateTimes[screenIx];
			else SyncMgr.UpdateInterval = (GDM.Players.Count == 1) ? HostRate : initSyncMgrRate;
		}
		curScreen = Utilities.InstantiateObject(dgs);
		curScreen.GameCtrl = this;
		curAnim = curScreen.Anim;
		yield return null;

		// Screens that wait on another player's input get the not-my-turn overlay.
		if (GDM.IsBlockingForInput && !GDM.IsLocalTurn)
			Instantiate(NotMyTurnDisplay).transform.parent = curScreen.transform;

		// Clearing masterScreenDone lets updateMaster advance once this screen reports IsDone.
		isBuildingScreen = masterScreenDone = false;
	}

	/// <summary>
	/// Counts the null StateScreens slots (n) and those before screenIx. Each sob-test index owns a
	/// block of n entries in RoundSpecificScreens.
	/// </summary>
	private DGameScreen getRoundSpecificScreen(int screenIx)
	{
		int sobTestIx = GDM.CurrentSobTestIndex;
		int n = 0;  // number of null screens we've found
		int nullScreensBefore = 0; //number of null screens before this. sobtest greater than 0 means a both-screen, so screen-1 is drink, screen+1 is sob
		for (int i = 0; i < StateScreens.Length; ++i)
		{
			if (StateScreens[i] == null)
			{
				++n;
				if (i < screenIx)
					++nullScreensBefore;
			}
		}

		// Example: null slots at 2, 5 and 7 give n=3; for screenIx 5, one null slot lies before
		// it, so with sobTestIx 2 the index is 1 + 3*2 = 7, and the modulo keeps it inside the array.
		int index = nullScreensBefore + (n * sobTestIx); // could be literally anything, so ensure it's safe for array access:
		return RoundSpecificScreens[index % RoundSpecificScreens.Length];
	}
}
