/*
 * Drives a panel for renaming the player or sending a message. UI events call the public handlers,
 * each ending in onDone; Update then slides every child animation out once the first is at rest
 * and destroys the panel. onTextValidate filters field text as it is edited.
 */
using UnityEngine;
using UnityEngine.UI;

public class NameInputController : MonoBehaviour
{
	public bool AlwaysLowercase; //Default: false
	public string AllowedNonAlphanum = string.Empty;
	public InputField NameInputField;
	public InputField MessageInputField;

	public int IveHadEnoughScore = 25;

	SlideAnimation[] childAnims;
	bool done;

	public void onConfirmMessage ()
	{
		// A message that is blank after trimming is ignored and the panel stays open.
		if (MessageInputField.text.Trim().Length < 1) {
			return;
		}

		MsgController.Inst.MsgMessage(MessageInputField.text.Trim());
		onDone();
	}

	public void onTextValidate(InputField inp)
	{
		char c;
		string str = inp.text.TrimStart();
		for (int i = 0; i < str.Length; i++) {
			c = str[i];
			// Characters that are neither letters, digits nor listed in AllowedNonAlphanum are
			// removed, and i steps back so the next character, now at this index, is checked. With
			// AllowedNonAlphanum " ", "  a!!b  c" becomes "ab c" after the double spaces are
			// collapsed.
			if (!char.IsLetterOrDigit(c) && !AllowedNonAlphanum.Contains(c+string.Empty)) {
				str = str.Remove(i--, 1);
			}
		}
		while (str.Contains("  ")) {
			str = str.Replace("  ", " ");
		}
		inp.text = AlwaysLowercase ? str.ToLowerInvariant() : str;
	}

	public void onChangeConfirm()
	{
		// A rename needs at least two characters after trimming; it goes through SyncMgr when
		// connected and is applied offline otherwise.
		if (NameInputField.text.Trim().Length > 1) {
			if (GameController.Instance.SyncMgr != null) {
				GameController.Instance.SyncMgr.SendRename(NameInputField.text.Trim());
			} else {
				GameController.Instance.GDM.ChangePidOffline(NameInputField.text.Trim());
			}
		}
		onDone();
	}

	public void onCancel()
	{
		onDone();
	}

	public void OnSelfPenalize ()
	{
		onDone();
	}

	void Awake()
	{
		childAnims = GetComponentsInChildren<SlideAnimation>(false);
		// Messages need a SyncMgr, so the message field is disabled offline.
		if (GameController.Instance.SyncMgr == null) {
			MessageInputField.interactable = false;
		}
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape)) {
			onCancel();
		}

		if (done && childAnims[0].SlidePos <= 0f) {
			for (int i = 0; i < childAnims.Length; i++) {
				childAnims[i].StartSlideOut(false, delegate (SlideAnimation a) {
					if (--i <= 0) {
						Destroy(gameObject);
					}
				});
			}
		}
	}

	void onDone()
	{
		done = true;
	}
}
