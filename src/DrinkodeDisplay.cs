/*
 * Copies GameDataMgr's Kode each frame into this object's TextMesh or, if there is none, its UI
 * Text, putting InsertedSpaces spaces between characters. For example, "AB3" with 2 becomes "A  B
 * 3". The text is empty when there is no manager or no kode.
 */
using UnityEngine;
using System.Text;

class DrinkodeDisplay : MonoBehaviour {

	public int InsertedSpaces;
	TextMesh tm;
	UnityEngine.UI.Text uit;

	void Update() {
		string kode;
		if (GameDataMgr.Instance == null || string.IsNullOrEmpty(kode = GameDataMgr.Instance.Kode))
			kode = string.Empty;
		if (kode.Length > 0 && InsertedSpaces > 0) {
			StringBuilder sb = new StringBuilder();
			sb.Append(kode[0]);
			for (int i=1; i < kode.Length; i++) {
				sb.Append(' ', InsertedSpaces);
				sb.Append(kode[i]);
			}
			kode = sb.ToString();
		}
		if (tm != null || (tm = GetComponent<TextMesh>()) != null) {
			tm.text = kode;
		} else if (uit != null || (uit = GetComponent<UnityEngine.UI.Text>()) != null) {
			uit.text = kode;
		}
	}

}
