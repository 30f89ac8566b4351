/*
 * Collects a free-text comment from the player and posts it to KommentUrl. The activation button
 * opens the card with empty text; while the card is open and empty, Update keeps a touch keyboard
 * open and copies in its text when done. Submit starts the upload and closes the card. A blank
 * comment after cleanup is not sent.
 */
using UnityEngine;
using System;
using System.Collections;

internal class KommentMgr : MonoBehaviour
{
	public string KommentUrl;
	public ButtonController ActivationButton;
	public GameObject KommentKard;
	public WordWrapper DisplayText;
	public ButtonController SubmitButton;
	public ButtonController CancelButton;
	TouchScreenKeyboard kb;

	void Start()
	{
		ActivationButton.CallbackOnTrigger += delegate(OneShotAction osa) {
			KommentKard.SetActive(true);
			DisplayText.Text = string.Empty;
		};
		// Both handlers run on submit. StartCoroutine runs submitRoutine up to its first yield at
		// once, so the text is read before the card closes.
		SubmitButton.CallbackOnTrigger += SubmitKomment;
		SubmitButton.CallbackOnTrigger += CloseKommentKard;
		CancelButton.CallbackOnTrigger += CloseKommentKard;
	}

	void SubmitKomment (OneShotAction obj)
	{
		StartCoroutine(submitRoutine());
	}

	void CloseKommentKard (OneShotAction obj)
	{
		KommentKard.SetActive(false);
	}

	void Update()
	{
		if (KommentKard.activeSelf && DisplayText.Text.Length < 1) {
			updateInput();
		}
	}

	void updateInput()
	{
		if (kb == null) {
			kb = TouchScreenKeyboard.Open(string.Empty);
		}
		if (kb.done || kb.wasCanceled) {
			if (kb.done) {
				DisplayText.Text = kb.text;
			}
			// Cancelling or finishing with no text closes the card; the keyboard is then released
			// so a new one opens next time.
			if (kb.wasCanceled || kb.text.Length < 1) {
				CloseKommentKard(null);
			}
			kb.active = false;
			kb = null;
		}
	}

	IEnumerator submitRoutine()
	{
		// Newlines and the spaces right before them are removed, so "hi \nthere" becomes
		// "hithere".
		string komment = DisplayText.Text.Trim().Replace(" \n", "\n").Replace("\n",string.Empty);
		if (komment.Length == 0) {
			yield break;
		}

		Debug.Log("komment: "+komment);
		yield return null;

		WWWForm form = new WWWForm();
		form.AddField("txt", komment);
		WWW www = new WWW(KommentUrl, form);
		yield return www;
		// Only a response body starting with "ok" counts as success.
		if (!string.IsNullOrEmpty(www.text) && www.text.StartsWith("ok")) {
			Debug.Log("komment sent successfully!");
		} else {
			Debug.Log("error: "+www.error+", text="+www.text+", headers="+www.responseHeaders.Print());
		}
	}
}
