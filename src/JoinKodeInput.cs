using System;
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Rensanix/Content/JoinKodeInput")]
class JoinKodeInput : MonoBehaviour
{
	public AudioClip	OnKodeAccepted;
	public string		InputMessage;
	public string		InvalidKodeMessage;
	public string		HostWaitMessage;

	public string		InputKode = string.Empty;

	TextMesh 	kodeText;
	List<TextMesh>	msgTexts = new List<TextMesh>();

	HostJoinConnect 	conn;
	float				t;
	bool				wasConnecting;
	TouchScreenKeyboard	kb;

	// keycodes for input parsing
	static KeyCode[] alphas;
	static KeyCode[] nums;
	static KeyCode[] numpad;

	void Start ()
	{
		foreach(TextMesh txt in GetComponentsInChildren<TextMesh>())
		{
			// find child textmesh called kode
			if (txt.gameObject.name == "kode")
			{
				kodeText = txt;
				kodeText.text = string.Empty;
			}
			else if (txt.gameObject.name.Contains("-msg"))
				msgTexts.Add(txt);
		}

		(conn = GetComponent<HostJoinConnect>()).ToString();
	}

	void Update ()
	{
		// Input is taken only while idle; while connecting, the field shows progress instead.
		if (!conn.Connecting && !conn.Connected)
		{
			// Going from connecting to idle means the attempt failed, so the input is cleared and
			// the invalid message shows for 3 seconds.
			if (wasConnecting)
			{
				// error message shown is failure
				InputKode = string.Empty;
				t = 3f;
			}

			// update user kode input with active textfield
			updateInput();
		}
		else
		{
			// don't allow input when connecting
			string flashingHash = string.Empty + "-----".Insert((int)(3f*Time.realtimeSinceStartup)%6, "#");

			// display connection or flashing hash
			string shownText = conn.Connected ? conn.Kode : flashingHash;

			// play sfx if so
			if (InputKode != shownText && conn.Connected)
				SfxMgr.Inst.Play(OnKodeAccepted, 1f);

			InputKode = shownText;
		}

		wasConnecting = conn.Connecting;

		// update displayed message
		updateMessage();

		// Longer input is cut to 4 characters, even though the on-screen keyboard allows up to 6.
		if (InputKode.Length >= 4)
		{
			// accepted if 4 characters
			kodeText.text = InputKode = InputKode.Substring(0, 4);
		}
		else
		{
			// actual displayed text
			kodeText.text = InputKode;

			// fill right with a dash per spot
			while (kodeText.text.Length < 4)
				kodeText.text += "-";

			// insert space between spots
			kodeText.text = kodeText.text.Replace("-"," -");
		}
	}

	void updateInput()
	{
		if (kb == null)
		{
			// A tap while idle opens the on-screen keyboard; where it cannot open, keys are read
			// as on a PC.
			if (conn.tapDetected)
			{
				conn.tapDetected = false;
				kb = TouchScreenKeyboard.Open(string.Empty);
			}
			
			if (kb == null || !kb.active || kb.done)
			{
				kb = null;
				updatePcInput();
			}
		}
		else
		{
			// emulating PC-style input, else we could just show this plain text
			InputKode = kb.text.Length <= 6 ? kb.text : kb.text.Substring(0, 6);
			
			if (kb.done || kb.wasCanceled)
			{
				// kode accepted if done, else wait
				if (kb.done)
					conn.Kode = InputKode.ToUpperInvariant();
				
				InputKode = string.Empty;
				kb.active = false;
				kb = null;
			}
		}
	}

	void updatePcInput()
	{
		if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
		{
			// Submitting sets the kode, which HostJoinConnect picks up next frame; an empty kode
			// is ignored there.
			conn.Kode = InputKode;
			InputKode = string.Empty;
			return;
		}

		if (InputKode.Length > 0 && (Input.GetKeyDown(KeyCode.Backspace) || Input.GetKeyDown(KeyCode.Delete)))
			// delete
			InputKode = InputKode.Substring(0, InputKode.Length-1);

		// Key tables are built once, relying on A to Z, Alpha0 to Alpha9 and Keypad0 to Keypad9
		// being consecutive values.
		if (alphas == null)
		{
			alphas = new KeyCode[26];
			nums = new KeyCode[10];
			numpad = new KeyCode[10];
			for (int i=0; i<26; i++)
			{
				alphas[i] = (KeyCode)(((int)KeyCode.A)+i);
				if (i < 10)
				{
					nums[i] = (KeyCode)(((int)KeyCode.Alpha0) + i);
					numpad[i] = (KeyCode)(((int)KeyCode.Keypad0) + i);
				}
			}
		}

		readKeyCodes(alphas, 'A');
		readKeyCodes(nums, '0');
		readKeyCodes(numpad, '0');
	}

	void readKeyCodes(KeyCode[] codes, char chr0)
	{
		for (int i=0; i<codes.Length; i++)
			if (Input.GetKeyDown(codes[i]))
					InputKode += (char)(chr0+i);
	}

	void updateMessage()
	{
		t -= Time.deltaTime;
		// Connected wins over the error timer; t keeps falling below zero without harm.
		string txt = conn.Connected ? HostWaitMessage : 
			t > 0 ? InvalidKodeMessage : InputMessage;

		foreach(TextMesh msgTxt in msgTexts)
			msgTxt.text = txt;
	}
}
