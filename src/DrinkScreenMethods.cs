/*
 * Drives a slide-in drink menu. A click toggles it, and ShowHide swaps in a cloned show or hide
 * transition timer that resumes from the point where the previous one stopped. Trigger callbacks
 * from MenuAnimator and the clone go to menuAnimHelper, which activates the next animation in the
 * chain. Both buttons share one coroutine. It either reports "had enough" and closes the menu, or
 * adds one drink, online through MsgController when SyncMgr exists and offline otherwise. Update
 * deactivates the whole object outside a game or when offline, and swaps hitboxes to match
 * visibility.
 */
using UnityEngine;
using System.Collections;

public class DrinkScreenMethods : MonoBehaviour {

	public bool HideOutsideGame = true;
	public bool HideOffline = true;
	public int IveHadEnoughScore = 25;

	public Timer01 CloneOnShow;
	public Timer01 CloneOnHide;
	public Timer01 MenuAnimator;
	
	public ButtonController DrinkPlusButton;
	public ButtonController HadEnoughButton;
	
	public BoxCollider HitboxSmall;
	public BoxCollider HitboxLarge;
	public TextMesh DrinkCountDisplay;
	public int DrinkCountMax;

	// -- 

	private bool isShowing = false;
	private Timer01 currentTrans;

	public static DrinkScreenMethods Inst { get; private set; }

	// -- 

	void Awake() {
		// Only one instance is kept in Inst, and a newer one replaces the older component.
		if (Inst != null && Inst != this)
			Destroy(Inst);
		Inst = this;
		MenuAnimator.CallbackOnTrigger += menuAnimHelper;
		// Both buttons share this handler, and buttonCallback tells them apart by comparing the
		// sender.
		System.Action<OneShotAction> onButton = (osa) => {
			StartCoroutine(buttonCallback(osa));
		};
		HadEnoughButton.CallbackOnTrigger += onButton;
		DrinkPlusButton.CallbackOnTrigger += onButton;
	}

	/// <summary>
	/// Reads the count back from the display text. The capped text, e.g. "10+", yields
	/// DrinkCountMax+1 (11), and text that doesn't parse yields 0.
	/// </summary>
	public int GetDrinks() {
		string text = DrinkCountDisplay.text;
		if (text == DrinkCountMax+"+")
			return DrinkCountMax+1;
		int ret;
		return int.TryParse(text, out ret) ? ret : 0;
	}

	// -- 

	public void ShowHide() {
		ShowHide(!isShowing);
	}
	public void ShowHide(bool isShowing) {
		// The call is ignored when the menu is already in the requested state or while
		// MenuAnimator's object is active.
		if (this.isShowing == isShowing || this.MenuAnimator.gameObject.activeSelf)
			return;
		this.isShowing = isShowing;
		MenuAnimator.ReversePos = !isShowing;
		MenuAnimator.TimeRemaining = MenuAnimator.TotalTime;

		Timer01 newTrans = Utilities.InstantiateObject(isShowing ? CloneOnShow : CloneOnHide);
		if (currentTrans != null) {
			// The new clone resumes from the old one's progress. Hiding when the old clone is at
			// Pos01 0.3 leaves 0.3 of TotalTime remaining, and showing uses the complement, 0.7.
			newTrans.TimeRemaining = newTrans.TotalTime * (isShowing ? 1-currentTrans.Pos01 : currentTrans.Pos01);
			Destroy(currentTrans.gameObject);
			if (!isShowing)
				newTrans.gameObject.SetActive(true);
		} else if (!isShowing) {
			// With no transition running, hiding starts with MenuAnimator, and menuAnimHelper
			// activates the hide clone when it triggers.
			this.MenuAnimator.gameObject.SetActive(true);
		}
		currentTrans = newTrans;
		if (isShowing) {
			newTrans.gameObject.SetActive(true);
			// When showing, the clone runs first and its trigger activates MenuAnimator through
			// menuAnimHelper.
			newTrans.CallbackOnTrigger += menuAnimHelper;
		}
	}

	IEnumerator buttonCallback(OneShotAction osa) {
		ButtonController button = osa as ButtonController;
		if (button == HadEnoughButton) {
			if (GameDataMgr.Instance != null) {
				if (GameController.Instance.SyncMgr != null) {
					MsgController.Inst.MsgIveHadEnough(IveHadEnoughScore);
				} else {
					GameController.Instance.GDM.SkipDrinksOffline(IveHadEnoughScore);
				}
			}
			yield return new WaitForSeconds(.3f); // delay a little to let the press animation finish, before closing menu
			ShowHide(false);
			yield break;
		}
		// For the plus button, nothing happens once the display already shows the capped text.
		string current = DrinkCountDisplay.text;
		string max = DrinkCountMax+"+";
		if (current == max || button != DrinkPlusButton) {
			yield break;
		}
		yield return new WaitForSeconds(.1f);
		if (GameController.Instance.SyncMgr != null) {
			MsgController.Inst.MsgDrinks(1);
		} else {
			GameController.Instance.GDM.AddDrinkOffline();
		}
		// The shown count is raised locally after sending, e.g. "9" becomes "10", and is replaced
		// by the capped text once it reaches DrinkCountMax.
		int drinks = GetDrinks();
		DrinkCountDisplay.text = (++drinks).ToString();
		if (drinks >= DrinkCountMax) // it should never be greater than DrinkCountMax, but just in case it is (e.g. multiple pres), we'll catch both
			DrinkCountDisplay.text = max;
	}

	/// <summary>
	/// Chains the two animations. While hiding, MenuAnimator's trigger activates the hide clone,
	/// and while showing, any trigger activates MenuAnimator.
	/// </summary>
	void menuAnimHelper(OneShotAction osa) {
		if (!isShowing && osa == MenuAnimator) {
			currentTrans.gameObject.SetActive(true);
		} else if (isShowing) {
			this.MenuAnimator.gameObject.SetActive(true);
		}
	}

	// -- 

	void Update() {
		bool hides = false;
		hides |= HideOutsideGame && (GameDataMgr.Instance == null || GameController.Instance == null);
		hides |= HideOffline && GameDataMgr.Instance != null && GameDataMgr.Instance.PlayerId == null;
		if (hides) {
			// Waits until no transition is running. Then a hidden menu deactivates the object and
			// resets the count to "0", while a shown menu is first toggled closed.
			if (currentTrans == null) {
				if (!isShowing) {
					gameObject.SetActive(false);
					DrinkCountDisplay.text = "0";
				} else {
					ShowHide();
				}
			}
			return;
		}

		// The large hitbox is enabled only while showing, and the small one only while hidden.
		HitboxSmall.enabled = !(HitboxLarge.enabled = isShowing);
	}
	void OnMouseDown() {
		// Clicks toggle the menu when there is no GameController or when it is enabled.
		if (GameController.Instance == null || GameController.Instance.enabled) {
			ShowHide();
		}
	}
}
