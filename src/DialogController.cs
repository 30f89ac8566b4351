/*
 * Shows a dialog card with a title, word-wrapped text and either a tap prompt or a "waiting for"
 * message. Start finds the text meshes by child object name and keeps the wait message's starting
 * text as its format. Each frame updateTextObjects writes the fields into those meshes, formats
 * Text once with player id tokens, and swaps the two prompts only when the waited-for name
 * changes. Update also buzzes the phone once on a local countdown state, and removes the dialog on
 * remote clients once the PreDrinkard state changes again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

internal class DialogController : MonoBehaviour
{
	public string Title;
	public string Text;
	public string[] TextParams;
	public string WaitingForPlayerName;
	public KoreStates StartingState;

	public string AlternateText;

	/// <summary>
	/// Seconds of a local "Pre" state before the single vibration; once it reaches zero it never
	/// counts again.
	/// </summary>
	float vibeDelay = 0.25f;

	TextMesh[] title;
	WordWrapper textWrapper;
	SlideAnimation slideAnim;
	TextMesh waitMsg;
	TextMesh tapMsg;
	string waitMsgFormat;
	string cachedWaitingFor;
	/// <summary>
	/// Holds the first StateChangeTime seen in PreDrinkard; zero means none has been recorded yet.
	/// </summary>
	long stateTime;

	void doTextParamFormatting()
	{
		GameDataMgr GDM = GameDataMgr.Instance;
		if (GDM != null) {
			for (int i = 0; i < TextParams.Length; i++) {
				// Tokens are swapped for player ids before formatting. For example, Text "{0}
				// drinks" with TextParams {"CPID"} becomes the current player's id followed by "
				// drinks".
				if (TextParams[i].Equals("PID")) {
					TextParams[i] = GDM.PlayerId != null ? GDM.PlayerId : GDM.CurrentPlayerId;
				} else if (TextParams[i].Equals("CPID")) {
					TextParams[i] = GDM.CurrentPlayerId;
				} else if (TextParams[i].Equals("NPID")) {
					TextParams[i] = GDM.NextPlayerId;
				}
			}
		}
		Text = string.Format(Text, TextParams);
		// Text is now formatted in place, so the parameters are replaced to keep updateTextObjects
		// from formatting the finished text again.
		TextParams = Utilities.StringArr0;
	}

	void Awake()
	{
		StartingState = (KoreStates)(GameDataMgr.Instance == null ? 0 : (int)GameDataMgr.Instance.TurnState);
	}

	void Start()
	{
		slideAnim = GetComponent<SlideAnimation>();
		textWrapper = GetComponentInChildren<WordWrapper>();
		List<TextMesh> titles = new List<TextMesh>();
		foreach (TextMesh t in GetComponentsInChildren<TextMesh>(true)) {
			if (t.gameObject.name.StartsWith("title")) {
				titles.Add(t);
			} else if (t.gameObject.name == "tap-msg") {
				tapMsg = t;
			} else if (t.gameObject.name == "wait-msg") {
				waitMsg = t;
				// The wait message's text as authored is kept as the format for the waited-for
				// name.
				waitMsgFormat = t.text;
			}
		}
		title = titles.ToArray();
		if (waitMsg != null) {
			waitMsg.gameObject.SetActive(false);
		}
		if (tapMsg != null) {
			tapMsg.gameObject.SetActive(false);
		}
	}

	void Update()
	{
		updateTextObjects();

		GameDataMgr GDM = GameDataMgr.Instance;
		bool localTurnCountdown = GDM != null && GDM.IsLocalTurn && GDM.TurnState.ToString().StartsWith("Pre");
		if (localTurnCountdown && vibeDelay > 0f) {
			if ((vibeDelay-=Time.deltaTime) <= 0f) {
				Handheld.Vibrate();
			}
		}

		bool slideAtRest = slideAnim == null || slideAnim.SlidePos == 0f;
		// Only a non-master client on a remote turn reacts. The first frame records the state
		// time, and a later, larger StateChangeTime means the state was entered again, so the
		// dialog slides out or is destroyed.
		if (GDM != null && !GDM.IsLocalTurn && !GDM.IsMaster && GDM.TurnState == KoreStates.PreDrinkard && slideAtRest) {
			if (stateTime == 0) {
				stateTime = GDM.StateChangeTime;
			} else if (stateTime < GDM.StateChangeTime) {
				if (slideAnim != null) {
					slideAnim.StartSlideOut(false, Utilities.DestroyObject);
				} else {
					Destroy(gameObject);
				}
			}
		}
	}

	void updateTextObjects()
	{
		for (int i = 0; i < title.Length; i++) {
			title[i].text = Title;
		}
		if (textWrapper != null) {
			if (TextParams.Length > 0) {
				doTextParamFormatting();
			}
			textWrapper.Text = Text;
		}

		if (!string.IsNullOrEmpty(AlternateText)) {
			if (tapMsg != null) {
				tapMsg.text = AlternateText;
			}
			if (waitMsg != null) {
				waitMsg.text = AlternateText;
			}
		}

		// cachedWaitingFor starts null, so a null name leaves both prompts hidden as Start left
		// them, while an empty name shows the tap prompt.
		if (cachedWaitingFor == WaitingForPlayerName) {
			return;
		}
		bool tapMsgActive = string.IsNullOrEmpty(WaitingForPlayerName);
		cachedWaitingFor = WaitingForPlayerName;
		if (tapMsg != null) {
			tapMsg.gameObject.SetActive(tapMsgActive);
		}
		if (waitMsg != null) {
			waitMsg.gameObject.SetActive(!tapMsgActive);
			if (!tapMsgActive) { waitMsg.text = string.Format(waitMsgFormat, WaitingForPlayerName); }
		}
	}

}
