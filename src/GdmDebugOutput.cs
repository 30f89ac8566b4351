/*
 * Shows a debug dump of GameDataMgr on every child TextMesh: the kode plus JSON of State, Input
 * and Drinkard. It rewrites the meshes only when the text changes. With AutoDisplayTime above
 * zero, clicks no longer toggle the dump. Instead it is revealed when autoDispTimer runs out while
 * ErroneousActivity is set, and it is hidden again, with the timer rearmed, once the flag clears.
 */
using UnityEngine;
using MiniJSON;

public class GdmDebugOutput : MonoBehaviour {

	public bool Hidden = false;
	public float AutoDisplayTime;
	public bool ErroneousActivity = false;

	TextMesh[] tmeshes;
	string lastText;
	public static GdmDebugOutput Instance { get; private set; }

	public float autoDispTimer = 5;

	GameDataMgr GDM { get { return GameDataMgr.Instance; } }

	// Use this for initialization
	void Start () {
		// A newer instance replaces the older one by destroying its object.
		if (Instance != null)
			Destroy(Instance.gameObject);
		Instance = this;
		tmeshes = GetComponentsInChildren<TextMesh>(true);

	}
	
	// Update is called once per frame
	void Update () {
		updateText();

		if (AutoDisplayTime > 0)
			updateAutoDisp();

	}

	void updateText() {
		string text = string.Empty;
		if (!Hidden && GDM != null) {
			text = "KODE="+GDM.Kode+
				", \nS="+Json.Serialize(GDM.State)+
				", \nI="+Json.Serialize(GDM.Input)+
				", \nD="+Json.Serialize(GDM.Drinkard);
		}
		if (text != lastText) {
			foreach (var tm in tmeshes) {
				tm.text = lastText = text;
			}
		}
	}

	void updateAutoDisp() {
		if (ErroneousActivity && GDM != null) {
			if (autoDispTimer > 0) {
				if ((autoDispTimer -= Time.deltaTime) <= 0) {
					gameObject.SetActive( !(Hidden=false) );
				}
			}
		} else if (autoDispTimer < AutoDisplayTime) {
			Hidden = true;
			autoDispTimer = AutoDisplayTime;
		}
	}


	void OnMouseDown() {
		Debug.Log("click");
		if (AutoDisplayTime <= 0) {
			Hidden = !Hidden;
		}
	}
}
