/*
 * Animates the host's "kode" text with random four-character codes until the HostJoinConnect on
 * the same object receives a non-empty Kode, then shows that kode, plays the found sound once and
 * disables itself so Update stops. Each random tick may also play a click that fades over time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Rensanix/Content/HostKodeScrambler")]
class HostKodeScrambler : MonoBehaviour
{
	public AudioClip	OnFound;
	public AudioClip	Click;
	public float 		RandomFreq = 0.1f;
	public float		ClickRatio;

	char[] validChars;
	TextMesh			kodeText;
	HostJoinConnect 	conn;
	float				t;
	/// <summary>
	/// Click counter: each tick subtracts ClickRatio clamped to 0..1, and a click plays when it
	/// reaches zero, so ClickRatio 0.25 clicks on every fourth tick.
	/// </summary>
	float				click = 1f;
	float				vol = 1f;

	// Use this for initialization
	void Start()
	{
		foreach(TextMesh txt in GetComponentsInChildren<TextMesh>())
		{
			if (txt.gameObject.name == "kode")
			{
				kodeText = txt;
				break;
			}
		}

		(conn = GetComponent<HostJoinConnect>()).ToString();

		// valid chars, no O/0, I/J/1 confusion
		List<char> vc = new List<char>(36);
		for (int i=0; i<26; i++) vc.Add((char)('A'+i));
		for (int i=0; i<10; i++) vc.Add((char)('0'+i));
		vc.Remove('O');
		vc.Remove('0');
		vc.Remove('I');
		vc.Remove('J');
		vc.Remove('1');

		// The 36 letters and digits minus the five removed leave 31 characters.
		validChars = vc.ToArray();
	}
	
	// Update is called once per frame
	void Update()
	{
		if (kodeText == null)
			return;

		if (conn.Kode != null && conn.Kode.Length > 0)
		{
			kodeText.text = conn.Kode;

			if (OnFound != null)
				SfxMgr.Inst.Play(OnFound, 1);

			enabled = false;
		}
		else if ((t -= Time.deltaTime) <= 0)
		{
			t = RandomFreq;
			string strRnd = string.Empty;
			// Random.Range with ints excludes the upper bound, so every character can come up.
			for (int i=0; i<4; i++) strRnd += validChars[UnityEngine.Random.Range(0, validChars.Length)];
			kodeText.text = strRnd;
			if ((click -= Mathf.Clamp01(ClickRatio)) <= 0) { SfxMgr.Inst.Play(Click, vol*vol); click++; }
			vol = Mathf.Max(0, vol - Time.deltaTime/10);
		}
	}
}
