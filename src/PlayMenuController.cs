using System;
using UnityEngine;
using System.Linq;

[AddComponentMenu("Rensanix/Window/PlayMenuController")]
/// <summary>
/// Controller that takes care of "Host Game" and "Join Game" on pre-game/main menu.
/// </summary>
public class PlayMenuController : MonoBehaviour
{
	/// <summary>
	/// This is instantiated (while this current prefab is removed), to enter the "new game"/"host" menu.
	/// Why not just disable this prefab and re-enable? Because it's prefab-isolated stuff.
	/// </summary>
	public GameObject 	HostPrefab;

	/// <summary>
	/// This is instantiated (while this current prefab is removed), to enter the numpad join game menu.
	/// </summary>
	public GameObject 	JoinPrefab;

	/// <summary>
	/// This prefab is instantiated (while this current prefab is removed), to enter the "offline game" menu.
	/// </summary>
	public GameObject 	OfflinePrefab;

	public AudioClip	PlayOnStart;
	public AudioClip	PlayOnSelect;

	/// <summary>
	/// If not null, we escape to this menu, use different prefab for alternate style and text.
	/// </summary>
	public GameObject 	TitleScreen;

	GameObject 			toInst;

	void Start()
	{
		if (PlayOnStart != null)
			SfxMgr.Inst.Play(PlayOnStart);

		// subscribe to button callbacks
		foreach(ButtonController bc in GetComponentsInChildren<ButtonController>(true))
			bc.CallbackOnTrigger += onButtonTriggered;
	}

	void Update()
	{
		// exit to title screen
		if (Input.GetKeyDown(KeyCode.Escape) && TitleScreen != null && toInst == null)
		{
			toInst = TitleScreen;
			try {
				GetComponent<SlideAnimation>().StartSlideOut(true, onDone);
			} catch {
				// Without a slide animation, the title screen is swapped in at once.
				onDone(null);
			}
		}
	}

	void onButtonTriggered (OneShotAction obj)
	{
		if (toInst != null)
			return;

		// spawn prefab based on button clicked
		string lowerName = obj.gameObject.name.ToLowerInvariant();
		// Buttons are matched by name, checked in this order; an unknown name throws.
		if (lowerName.Contains("offline"))
			toInst = OfflinePrefab;
		else if (lowerName.Contains("host"))
			toInst = HostPrefab;
		else if (lowerName.Contains("join"))
			toInst = JoinPrefab;
		else throw new UnityException("Unknown button named " + obj.gameObject.name);

		// play select
		if (PlayOnSelect != null)
			SfxMgr.Inst.Play(PlayOnSelect);

		// start up the next prefab, as this one goes away
		SlideAnimation sa = GetComponent<SlideAnimation>();
		try
		{
			sa.StartSlideOut(true, onDone);
		} catch {
			// Without a slide animation, the next menu is swapped in at once.
			onDone(null);
		}

	}

	void onDone(SlideAnimation animation)
	{
		GameObject.Instantiate(toInst);
		GameObject.Destroy(this.gameObject);
	}
}
