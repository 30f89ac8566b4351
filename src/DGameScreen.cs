/*
 * Runs one turn screen and decides when it is finished. Init caches the sibling components and the
 * turn state at creation; Start then builds either a card view or a dialog. A dialog on a remote
 * player's turn hides its continue button and listens for player list changes. Update polls
 * CheckIfDone each frame until IsDone latches true, then enables Destroyer. The continue callback
 * sends the local input time to GameDataMgr and then removes the screen.
 */
using UnityEngine;

internal class DGameScreen : MonoBehaviour
{
	/// <summary>
	/// Holds the turn state seen at creation, or -1 cast to KoreStates when there is no
	/// GameDataMgr; CheckIfDone treats any later change of turn state as the end of this screen.
	/// </summary>
	public KoreStates CreationState;
	public ButtonController CurPlayerInput;
	public GameObject Destroyer;

	/// <summary>
	/// Awake and Start both call Init, so this flag keeps the components from being looked up
	/// twice.
	/// </summary>
	bool isInit;

	public bool IsDone { get; protected internal set; }
	internal GameController GameCtrl { get; set; }

	internal DialogController Dialog { get; private set; }
	internal SlideAnimation Anim { get; private set; }
	internal RensaNixcreenController DrinkardCtrl { get; private set; }
	internal STestController STestCtrl { get; private set; }

	protected GameDataMgr GDM { get { return GameDataMgr.Instance; } }

	protected virtual void Init()
	{
		if (isInit) {
			return;
		}
		CreationState = (KoreStates)(GDM == null ? -1 : (int)GDM.TurnState);
		Anim = GetComponent<SlideAnimation>();
		Dialog = GetComponent<DialogController>();
		DrinkardCtrl = GetComponent<RensaNixcreenController>();
		STestCtrl = GetComponent<STestController>();

		isInit = true;
	}

	protected virtual void BuildScreen()
	{
		// The card view and the dialog exclude each other; the STestController hook runs alongside
		// either one.
		if (STestCtrl != null) {
			onBuildSobTest();
		}
		if (DrinkardCtrl != null) {
			onBuildDrinkard();
		} else {
			onBuildDialog();
		}
	}

	protected virtual bool CheckIfDone()
	{
		// Each check can only raise the flag. It rises when the slide has started moving, when
		// sync value 1 reaches 1, when input arrived after the last state change while the game
		// waits for input, or when the turn state moved on.
		bool done = IsDone;
		done |= Anim != null && Anim.SlidePos > 0f;
		done |= STestCtrl != null && STestCtrl.GetSyncVal(1) >= 1f;
		if (GDM != null) {
			done |= GDM.IsBlockingForInput && GDM.InputTime > GDM.StateChangeTime;
			done |= GDM.TurnState != CreationState;
		}
		return done;
	}

	void Awake()
	{
		Init();
	}

	void Start()
	{
		Init();
		BuildScreen();
		if (GameCtrl == null) {
			Debug.LogError("No GameCtrl assigned to DGameScreen="+gameObject.name);
		}
	}

	void Update()
	{
		if (!IsDone) {
			// IsDone latches, so once true this block stops running and Destroyer is only enabled
			// once from here.
			IsDone |= CheckIfDone();
			if (IsDone && Destroyer != null) {
				Destroyer.SetActive(true);
			}
			if (IsDone) {
				Debug.LogWarning("DGS Done it should go away!");
			}
		}
	}

	void OnDestroy()
	{
		// Exceptions are swallowed because GDM may already be gone at teardown, or the handler may
		// never have been added.
		try { GDM.OnPlayerListUpdated -= onPlayerListUpdate; } catch { }
	}

	void onPlayerListUpdate(bool lostCurPlayer)
	{
		// The button is shown only when the current player dropped out and the turn has passed to
		// this device.
		if (lostCurPlayer && GDM.IsLocalTurn && CurPlayerInput != null) {
			CurPlayerInput.gameObject.SetActive(true);
			CurPlayerInput.CallbackOnTrigger += onCurPlayerContinue;
		}
	}

	void onCurPlayerContinue(OneShotAction a)
	{
		if (GDM != null) {
			// The input is stamped with the estimated server time so it can be set against
			// StateChangeTime in CheckIfDone.
			GDM.SetInput(GameCtrl.NetTime.EstimatedServerTime());
		}
		if (Destroyer != null) {
			Destroyer.SetActive(true);
		} else {
			Destroy(gameObject);
		}
	}

	void onBuildDrinkard()
	{
		float startTime = 0f;
		if (GDM != null) {
			DrinkardCtrl.PStr = GDM.CurrentPlayerId;
		}
		float sub = Mathf.Min(startTime, 3.5f);
		startTime -= sub;
		DrinkardCtrl.Duration -= sub;
	}

	void onBuildSobTest()
	{

	}

	void onBuildDialog()
	{
		if (CurPlayerInput == null) {
			return;
		}

		// On a remote turn the button waits hidden until onPlayerListUpdate shows it; on a local
		// turn, or with no GameDataMgr, it is live at once.
		if (GDM != null && !GDM.IsLocalTurn) {
			CurPlayerInput.gameObject.SetActive(false);
			GDM.OnPlayerListUpdated += onPlayerListUpdate;
		} else {
			CurPlayerInput.CallbackOnTrigger += onCurPlayerContinue;
		}
	}
}
