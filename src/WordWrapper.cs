/*
 * Wraps Text into TextObject by measurement. Words are added one at a time and the renderer's
 * bounds width is read after each. A line break is inserted before any word that pushes the width
 * past MaxWidth. Init copies the mesh's own text, without newlines, into Text when Text is empty.
 * Update re-wraps only when Text or MaxWidth has changed, and disables itself when the mesh is
 * missing or MaxWidth is not positive.
 */
using UnityEngine;
using System;
using System.Text;

public class WordWrapper : MonoBehaviour {

	public TextMesh TextObject;
	public string Text;
	public float MaxWidth;


	private string lastTextFormatted;
	private float lastWidth = -1;

	internal void RecalcWordWrapping() { RecalcWordWrapping(false); }
	internal void RecalcWordWrapping(bool force) {
		if (TextObject.text == null)
			throw new UnityException("Cannot do wordwrapping - no TextObject is assigned!");
		// The force flag re-wraps even when text and width are unchanged.
		if (lastTextFormatted == Text && MaxWidth == lastWidth && !force)
			return;
		TextObject.text = wordWrap();
		lastTextFormatted = Text;
		lastWidth = MaxWidth;
	}

	internal void Init() {
		if (TextObject == null)
			TextObject = GetComponent<TextMesh>();
		SB.Length = 0;
		if (TextObject != null && string.IsNullOrEmpty(Text))
			Text = Utilities.StripNewlines(SB.Append(TextObject.text)).ToString();
		SB.Length = 0;
	}


	// Use this for initialization
	void Start () {
		Init();
	}
	
	// Update is called once per frame
	void Update () {
		if (TextObject == null || MaxWidth <= 0) {
			Debug.LogWarning("WordWrapper has invalid params. textObj="+(TextObject == null ? "nul" : TextObject.gameObject.name)+", MaxW="+MaxWidth+" Disabling.");
			enabled = false;
		} else {
			RecalcWordWrapping();
		}
	}
	
	static readonly char[] SplitSpace = new char[]{' '};
	/// <summary>
	/// One builder is shared by all instances, so each use empties it before and after.
	/// </summary>
	static readonly StringBuilder SB = new StringBuilder();

	string wordWrap() {
		var tr = TextObject.GetComponent<Renderer>();
		SB.Length = 0;
		string[] split = Text.Split(SplitSpace);
		for (int c = 0; c < split.Length; c++) {
			SB.Append(split[c]);
			TextObject.text = SB.ToString(); // super-cheap way of getting width? Unity only measures precise string object widths. Also transposes newlines.
			float w = tr.bounds.size.x;
			bool newline = w > MaxWidth;
			// An overflowing word is taken back off and trailing spaces are trimmed. The word is
			// then re-added after a CRLF line break.
			if (newline) {
				SB.Length -= split[c].Length;
				while (SB.Length > 0 && SB[SB.Length-1] == ' ') {
					SB.Length--; // remove these too - just removes only the portion on a single line (redundant)
				}
				SB.Append("\r\n").Append(split[c]);
			}
			if (c < split.Length-1) {
				SB.Append(' ');
			}
		}
		string ret = SB.ToString();
		SB.Length = 0;
		return ret;
	}
}
