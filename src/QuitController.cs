/*
 * Acts once, on its first frame. Online, it asks SyncMgr to send a quit. Otherwise it destroys the
 * GameController, clears GameDataMgr.Instance and reloads the current scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

class QuitController : MonoBehaviour {

	void Update () {
		enabled = false;
		if (GameController.Instance != null && GameController.Instance.SyncMgr != null) {
			GameController.Instance.SyncMgr.SendQuit();
		} else {
			if (GameController.Instance != null) { Destroy(GameController.Instance.gameObject); }
			GameDataMgr.Instance = null;
			SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
		}
	}

}
