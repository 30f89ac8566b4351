/*
 * Deactivates its object when GameDataMgr has a player id different from the current player id;
 * once inactive, Update stops, so it never reactivates itself.
 */
using UnityEngine;

public class DeactiveOnNotMyTurn : MonoBehaviour {

	void Update () {
        if ((GameDataMgr.Instance != null) && (GameDataMgr.Instance.PlayerId != null) && (GameDataMgr.Instance.PlayerId != GameDataMgr.Instance.CurrentPlayerId))
            this.gameObject.SetActive(false);
	}
}
