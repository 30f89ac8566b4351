using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// GameSync implementation with an http REST Api (connects via URL).
/// Uses WWW for serv comm. Blocking.
/// 
/// LOGIC/INTERACTIONS:
///  - See GameSyncMgr. Pid genesis and the boot phase (there is local init, then http init).
/// 
/// AUTH PROCESS:
///  - There is a 'local' phase. PlayerIds can thus be temporary, and can be renamed when we get the server's player list.
/// 
/// BLOCKING PROCESS SUMMARY:
///  - sends/receives data related to multiplayer. Operates in a Coroutine (non-blocking), but uses WWW functionality (blocking).
/// </summary>
class GameSyncHttp : GameSyncMgr {
    private static readonly WaitForSeconds SmallWait = new WaitForSeconds(0.03f);
    private static readonly StringBuilder SB = new StringBuilder();
    private static readonly DatasetTypes[] DstEmpty = new DatasetTypes[0];

    public string[] DebugLinesBuffered;
    public float RequestTimeout;
    public TextMesh ErrorDisplay;

    /// <summary>Error type, if any</summary>
    public ErrorTypes Error { get; private set; }
    /// <summary>Additional details about an error. Null or empty if none.</summary>
    public string ErrorDetails { get; private set; }

    protected override System.Collections.IEnumerator UpdateSync(DatasetTypes[] sendDataTypes, DatasetTypes[] reqDataTypes) {
		// An empty BootPid is the local player's own quit, so once this round finishes the scene
		// is reloaded.
		bool isPlayerQuitting = BootPid == string.Empty;
		string url = ServerSettingsInput.ApiUrl;
		WWWForm sendData = buildForm(sendDataTypes, combineRequests(reqDataTypes));
		WWW w = new WWW(url, sendData);
		// Taken after the WWW is created, so the timeout and the server-time offset are both
		// measured from about when the request left.
		long reqTime = NetTimeMgr.ConvertNowUTC();
		// RequestTimeout is in seconds; 2.5 gives 2500 ms. Zero or negative turns the timeout off.
		long timeout = (long)(1000 * Mathf.Max(0, RequestTimeout));

		while (!w.isDone) {
			State = NetworkRequestState.MakeReq;
			yield return SmallWait;
			// On timeout the coroutine ends with State Failed; a quitting player goes on to the
			// quit handling further down, as after a failed response.
			if (timeout > 0 && NetTimeMgr.ConvertNowUTC () - reqTime > timeout) {
				Debug.LogWarning ("Request timeout=" + RequestTimeout);
				State = NetworkRequestState.Failed;
				yield return SmallWait;
				if (!isPlayerQuitting) { yield break; }
				break;
			}
		}

		State = NetworkRequestState.GotResp;
		Dictionary<string, object> responseData = w.isDone ? processServerResponse (w) : null;

		if (responseData != null) {
			if (responseData.ContainsKey("t_s")) {
				// The server's "t_s" is compared with reqTime. The offset therefore includes the
				// upload latency, and the smallest offset seen so far is kept.
				GameController.Instance.NetTime.UpdateServerTime (reqTime, Convert.ToInt64(responseData["t_s"]));
			}

            yield return SmallWait;
            State = NetworkRequestState.Processed;
            yield return SmallWait;

            try {
                // Any exception from applying the data counts as a failed round instead of
                // stopping the coroutine.
                GDM.UpdateGameData(GetComponent<NetTimeMgr>().EstimatedServerTime(), responseData);
                // Acked_EchoReq tells a round that also sent datasets apart from one that only
                // requested them.
                State = sendDataTypes.Length > 0 ? NetworkRequestState.Acked_EchoReq : NetworkRequestState.Acked;
            }
            catch {
                State = NetworkRequestState.Failed;
            }
		} else {
			State = NetworkRequestState.Failed;
		}

		yield return SmallWait;

		if (isPlayerQuitting) {
			// The master makes no retries. Other players try up to twice more to get a response
			// before leaving.
			int tryCount = IsMaster ? 0 : 2;
			// All retries share a single 5000 ms deadline, not 5 s each.
			long timeout2 = NetTimeMgr.ConvertNowUTC () + 5000;

			while (responseData == null && tryCount-- > 0) {
				// The retry sends no datasets and requests none, only the id and kode fields.
				w = new WWW(url, buildForm(DstEmpty, null));
				while (!w.isDone && NetTimeMgr.ConvertNowUTC () < timeout2) {
					yield return SmallWait;
				}

				if (w.isDone) {
					responseData = processServerResponse (w);
				}
			}

			// Dropping the data instance before reloading the scene keeps the old session's state
			// out of the new one.
			GameDataMgr.Instance = null;
			SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
		}
	}

	private string combineRequests(DatasetTypes[] reqDataTypes) {
		// SB is a shared static builder that buildPidStr also uses. It is reset first, and its
		// result must be read before the next use.
		SB.Length = 0;
		for (int ii = 0; ii < reqDataTypes.Length; ii++) {
			SB.Append (GameDataMgr.GetKey (reqDataTypes [ii])).Append (',');
		}

		// Trims the trailing comma; with no types it stays empty. For example, two keys "a" and
		// "b" give "a,b".
		SB.Length = Mathf.Max (0, SB.Length - 1);
		return SB.ToString ();
	}

	private WWWForm buildForm(DatasetTypes[] sendData, string reqTypes) {
		WWWForm form = new WWWForm();
		string idStr = buildPidStr ();

		form.AddField("id", idStr);
		form.AddField("k", GDM.Kode);

		for (int ii = 0; ii < sendData.Length; ii++) {
			string json = MiniJSON.Json.Serialize(GDM.GetDataset(sendData[ii]));
			form.AddField(GameDataMgr.GetKey(sendData[ii]), json);
			Debug.Log (json);
		}

		// An empty request list leaves out the "dst" field altogether.
		if (!string.IsNullOrEmpty (reqTypes)) {
			form.AddField ("dst", reqTypes);
		}

		return form;
	}

    /// <summary>Pid string as list of IDs, used in request.</summary>
    private string buildPidStr() {
        // With no rename or boot pending, the id field is just the local pid.
        if (RenamePid == null && BootPid == null) {
            return LocalPid;
        }

        SB.Length = 0;
        // The format is "local,rename", "local,,boot", or "local," when quitting. The double comma
        // sets a boot target apart from a rename.
        SB.Append(LocalPid).Append(',');

        if (BootPid != null) {
            if (BootPid.Length > 0) {
                SB.Append(',');
            }
            SB.Append(BootPid); // empty or did a kick occur
        }
        else {
            SB.Append(RenamePid);
        }

        Debug.Log("rename=" + (RenamePid == null ? "nul" : RenamePid) + ", boot=" + (BootPid == null ? "nul" : BootPid));
        Debug.Log("made pidstr=" + SB.ToString());

        return SB.ToString();
    }

    /// <summary>Parses and performs any generic responses such as errors and debug lines.</summary>
    /// <returns>Dictionary of response data, if unable to parse, returns null.</returns>
    private Dictionary<string, object> processServerResponse(WWW w) {
        Dictionary<string, object> returnData = null;

		Error = ErrorTypes.None;
		ErrorDetails = null;

		// Checks run in order: transport error, then empty body, then JSON parse. Only the first
		// one that applies sets Error.
		if (!string.IsNullOrEmpty (w.error)) {
			Error = ErrorTypes.NetworkError;
			ErrorDetails = w.error;
		}
		else if (string.IsNullOrEmpty (w.text)) {
			Error = ErrorTypes.NoResponse;
		}
		else {
			try {
				returnData = MiniJSON.Json.Deserialize (w.text) as Dictionary<string, object>;
			}
			catch {
				Error = ErrorTypes.FormatError;
				ErrorDetails = w.text;
			}
		}

		if (returnData != null && returnData.ContainsKey("error")) {
            // A REJECT error reloads the current level, yet the response is still returned, so the
            // caller goes on to process it.
            if (returnData["error"].ToString().StartsWith("REJECT")) {
                Application.LoadLevel(Application.loadedLevel);
            }

			Error = ErrorTypes.ServerError;
			ErrorDetails = returnData["error"].ToString();
		}

		if (returnData != null && returnData.ContainsKey("debug")) {
			Debug.LogWarning ("Got debug info: " + returnData ["debug"]);
		}

		return returnData;
	}
}
