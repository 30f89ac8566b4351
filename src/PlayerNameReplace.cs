/*
 * On Awake, replaces each "[P]" token in TextMesh text on this object, its children or both with
 * the current or next player id from GameDataMgr. Without a manager it uses an anonymous name
 * instead. It throws when neither search option is set or no TextMesh is found, and logs an error
 * when no text changed.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerNameReplace : MonoBehaviour {
	public bool UseFollowingPlayerName;
	public bool SearchThisObject;
	public bool SearchChildren;

	private void Awake() {
		if ( !SearchThisObject && !SearchChildren ) {
			throw new UnityException( "PlayerNameReplace not able to replace in attached gob=" + this.gameObject.name + " or its children." );
		}
		var texts = new List<TextMesh>();
		var attached = GetComponent<TextMesh>();
		if ( SearchThisObject && attached != null ) {
			texts.Add( attached );
		}
		if ( SearchChildren ) {
			// Passing true includes inactive children, and GetComponentsInChildren also returns
			// this object's own TextMesh.
			texts.AddRange( GetComponentsInChildren<TextMesh>( true ) );
		}
		if ( texts.Count < 1 ) {
			throw new UnityException( "PlayerNameReplace found no text objects to work on. gob=" + this.gameObject.name );
		}
		string newText;
		string rep = getName();
		int replaced = 0, repLen = rep.Length;
		for ( int i = 0; i < texts.Count; i++ ) {
			newText = texts[ i ].text.Replace( "[P]", rep );

			// A replacement shows up as a change in length, since "[P]" has 3 characters. A
			// 3-character name keeps the length, so the strings are compared instead: with "Ann",
			// "Hi [P]" becomes "Hi Ann", which has the same length.
			if ( ( repLen != 3 && newText.Length != texts[ i ].text.Length ) || ( repLen == 3 && !newText.Equals( texts[ i ].text ) ) ) {
				++replaced;
			}

			texts[ i ].text = newText;
		}
		if ( replaced < 1 ) {
			Debug.LogError( "PlayerNameReplace: No replacements made on gob=" + this.gameObject.name );
		} else {
			Debug.Log( "PlayerNameReplace: made " + replaced + " replacements." );
		}
	}

	private string getName() {
		if ( GameDataMgr.Instance == null ) {
			return "Anonymous" + ( UseFollowingPlayerName ? "+1" : string.Empty );
		}
		return UseFollowingPlayerName ? GameDataMgr.Instance.NextPlayerId : GameDataMgr.Instance.CurrentPlayerId;
	}
}
