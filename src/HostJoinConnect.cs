using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using MiniJSON;
using System.Linq;

/**
 * Called from main menu when hosting a new game. The host options are sent to the server as json,
 * and the server answers with a new game kode.
 * 
 * Called from main menu when joining a game. The kode is sent to the server, and the game data
 * sent back updates the game accordingly.
 */ 
[AddComponentMenu("Rensanix/State/HostJoinConnect")]
class HostJoinConnect : MonoBehaviour
{
	/// <summary>
	/// Called when server has first responded with all game data, and other server calls can be made, update game state based this.
	/// Normally the "host" prefab, which will ask for details on who other players are,
	/// and wait to go back to this screen if "Cancel" is pressed.
	/// </summary>
	public GameController	InstWhenConnected;

	/// <summary>
	/// Called when connection canceled.
	/// </summary>
	public GameObject		InstOnCancel;

	public string			DebugKode;
	public string			ApiUrl;
	public string			WaitForMsg = "more players, or tap";

	public bool				IsHost;
	public string 			Kode;

	internal bool			tapDetected;

	/// <summary>
	/// True while connecting.
	/// </summary>
	public bool				Connecting { get; private set; }

	/// <summary>
	/// True AFTER connection is successful. 
	/// </summary>
	public bool				Connected { get; private set;  }

	/// <summary>
	/// If connection fails, this is the error message.
	/// </summary>
	internal string 		LastError { get; private set; }

	GameController			gameControl;

	void Update()
	{
		// Each frame with no connection in progress and none made, a new attempt starts; after a
		// failed attempt this loops back here, so a host retries automatically while a joiner
		// waits for a new kode.
		if (!Connecting && !Connected)
		{
			// Cleared before every attempt so no game data from an earlier attempt survives into
			// this one.
			GameDataMgr.Instance = null;

			string connectData = null;

			if (IsHost)
			{
				int rndCt = HostSetupMenu.RoundCount;
				// A timeout of zero or less counts as unset and falls back to 54 seconds.
				int tOut = HostSetupMenu.TimeoutSecs > 0 ? HostSetupMenu.TimeoutSecs : 54;
				int dMul = HostSetupMenu.DrinkMultiple;

				// sobriety tests, as bit flags, so all three selected sends ST 7.
				byte sTests = HostSetupMenu.STestBits;

				// json kard perms
				string kpJson = RensanixDB.BuildGameRules(rndCt);
				// The rules json is embedded as a quoted string inside the outer json, so its
				// quotes are escaped first.
				kpJson = kpJson.Replace("\"","\\\"");
				Debug.Log("wtf. rules=" + kpJson);

				// json to send to host connect request
				connectData =
					"{ " +
						"\"RC\": " + rndCt + ", " +
						"\"TO\": " + tOut + ", " +
						"\"ST\": " + sTests + ", " +
						"\"DM\": " + dMul + ", " +
						"\"KP\": \"" +kpJson + "\" " +
						"}";
			}
			else if (!string.IsNullOrEmpty(Kode))
			{
				// The kode is cleared once taken, so a failed join does not resend the same kode
				// every frame.
				connectData = Kode;
				Kode = string.Empty;
			}
			
			if (connectData != null)
				StartCoroutine(doConnect(connectData));
		}

		// Escape works in any state, including mid-connect; if the slide animation is missing, the
		// throw falls back to an immediate destroy.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// cancel and go back
			try {
				this.GetComponent<SlideAnimation>().StartSlideOut(true, (s) => {
					if (GameDataMgr.Instance != null)
						GameDataMgr.Instance = null;
					GameObject.Instantiate(InstOnCancel);
					GameObject.Destroy(this.gameObject);
					// The game controller is created only on success, so it may be null here.
					if (this.gameControl != null)
						GameObject.Destroy(this.gameControl.gameObject);
				});
			} catch {
				GameObject.Destroy(this.gameObject);
			}
		}
	}

	/// <summary>
	/// Performs web fetch, begins when connecting = true, ends when connecting = false,
	/// LastError may be set on failure, and game data is correct on success if it's set.
	/// </summary>
	IEnumerator doConnect(string connectData)
	{
		LastError = null;
		Connecting = true;
		Connected = false;

		// wait until title data is loaded
		while (RensanixDB.Instance.CurrentTitle == null)
			yield return null;

		// Every failure check below ORs into this flag, so once set it stays set for this attempt.
		bool needTimeout = false;

		DialogController dc =GetComponent<DialogController>();
		if (IsHost)
			dc.AlternateText = "Retrieving a Drinkode...";

        // Create a form object for sending host options or join kode to the server
        WWWForm form = new WWWForm();
        // The field name tells the server which request this is: "new" carries host options, "j"
        // carries a join kode.
        form.AddField( IsHost ? "new" : "j", connectData);
		// Create a download object
		string url = string.IsNullOrEmpty(ServerSettingsInput.ApiUrl) ? this.ApiUrl : ServerSettingsInput.ApiUrl;
		WWW w = new WWW(url, form);
		// Taken before the request so the server time can be matched against the send time.
		long calltime = NetTimeMgr.ConvertNowUTC();
		Debug.Log("sending " + (IsHost ? "opts" : "kode") + " to url=" + url);
		// wait for response
		yield return w;
		// parse response
		string resp = string.IsNullOrEmpty(w.text) ? w.error : w.text;
		Debug.Log("HJC: " + resp);
		Dictionary<string, object> rdata = null;
        // Check for errors
		if (needTimeout |= !string.IsNullOrEmpty(w.error))
			onConnectionError("Could not connect. Please check connection.");
		else if (needTimeout |= string.IsNullOrEmpty(w.text))
			onConnectionError("No server response. Please check connection.");
		else
		{
			try {
				rdata = Json.Deserialize(resp) as Dictionary<string, object>;
			} catch {
				rdata = null;
			}

			// Json.Deserialize can yield a non-dictionary or throw, and both end up here as null.
			if (needTimeout |= rdata == null)
				onConnectionError("Malformed response. Please check connection");
			else if (needTimeout |= rdata.Count < 1)
				onConnectionError("Malformed response. Please check connection.");
			else if (needTimeout |= rdata.ContainsKey("error"))
				onConnectionError(">>" + rdata["error"]);
		}

		if (needTimeout)
		{
			// Connecting stays true until the end, so the error is shown before Update is allowed
			// to retry.
			yield return new WaitForSeconds(0.05f);

			// show error message briefly
			dc.AlternateText = "Error: " + LastError;
			yield return new WaitForSeconds(2.25f);
			dc.AlternateText = null;
		}
		else
		{
			// loaded game is persistent
			gameControl = Utilities.InstantiateObject(InstWhenConnected);

			// disable so game controller stays on load state
			gameControl.enabled = false;

			// A host gets the kode from the server; a joiner already has it from its own input.
			Kode = IsHost ? 
				rdata["kode"].ToString() : 
				connectData;

			// update global state
			GameDataMgr.Instance.Kode = Kode;
			// Throws if "t_s" is missing, so every successful response must carry it.
			long svrTime = Convert.ToInt64(rdata["t_s"]);
			gameControl.NetTime.UpdateServerTime(calltime, svrTime);

        	// if client, figure out identity from kode and player id if available
			object playerArr;
        	if (rdata.TryGetValue("P", out playerArr) && 
				playerArr is Dictionary<string, object>)
			{
    	    	// Every player entry overwrites PlayerId, so the last list value of the last entry
    	    	// seen wins.
    	    	foreach(KeyValuePair<string,object> pair in playerArr as Dictionary<string,object> )
	    	    {
       		     	List<object> pval = pair.Value as List<object>;
		        	if (pval != null)
			           	GameDataMgr.Instance.PlayerId = pval[pval.Count-1].ToString();
	        	}
			}
	        
			// update game data
			GameDataMgr.Instance.UpdateGameData(svrTime, rdata);

	        
			// for host, update options in local game datamgr so they'll be there when we do an update
			if (IsHost)
			{
	        	// Host options are wrapped under "O" so UpdateGameData reads them like server
	        	// data.
	        	string jsonUrlOpts = "{ \"O\": " + connectData + " }";
		        object dserObj = Json.Deserialize(jsonUrlOpts);
				Dictionary<string,object> ddat = dserObj as Dictionary<string,object>;
				Debug.Log("opts=" + jsonUrlOpts + ", dser=" + dserObj + ", d2=" + (ddat==null?"nul" : ddat.Count+""));
				GameDataMgr.Instance.UpdateGameData(svrTime, ddat);
			}

			// enable state machine on load
			Connected = true;
			// Connected is set before waiting, which switches JoinKodeInput to showing the
			// accepted kode.
			Connecting = false;

			// The screen stays up until the host taps or, for a joiner, the server reports a state
			// change.
			yield return StartCoroutine(waitForGameStart(gameControl.SyncMgr));

			// slide out this screen
			SlideAnimation sa = GetComponent<SlideAnimation>();
			sa.StartSlideOut(true, Utilities.DestroyObject);
			// The controller is re-enabled halfway through the slide-out, so the first state can
			// appear as this screen leaves.
			yield return new WaitForSeconds(sa.OutTime / 2f);

			// enable state machine and show first init state
			gameControl.enabled = true;
		}
		Connecting = false;
	}

	IEnumerator waitForGameStart(GameSyncMgr sync)
	{
		DialogController dc = GetComponent<DialogController>();
		// A host needs a kode and a fresh tap; a joiner waits for StateChangeTime to become
		// positive.
		while ( (IsHost && (string.IsNullOrEmpty(Kode) || !tapDetected)) || 
			    (!IsHost && GameDataMgr.Instance.StateChangeTime <= 0L)	)
		{
			if (IsHost)
			{
				// clear out games msg if first time
				if (dc.AlternateText != null)
				{
					// Cleared only the first time, so the wait message replaces the kode-retrieval
					// text once.
					dc.AlternateText = null;
					dc.WaitingForPlayerName = WaitForMsg;
				}

				sync.SendRequestDataType(DatasetTypes.Players);
				// Resetting each frame means only a tap landing between two frames ends the wait.
				tapDetected = false;
			}
		    else
			{
				if (dc != null)
				dc.WaitingForPlayerName = GameDataMgr.Instance.Players[0] + string.Empty;
				sync.SendRequestDataType(DatasetTypes.State);
				sync.SendRequestDataType(DatasetTypes.Drinkard);
			}
			// Requests are sent once per frame while waiting.
			yield return null;
		}
	}

	/// <summary>
	/// Called for generic connection error on failure to parse valid response/other network error.
	/// </summary>
	/// <param name="msg">Message.</param>
	void onConnectionError(string msg)
	{
		Connected = false;
		LastError = msg;
		Debug.LogError (msg);
	}

	void OnMouseDown()
	{
		// A tap counts unless the HUD is in the middle of a name change.
		tapDetected = GameController.Instance == null ||
						 GameController.Instance.Hud == null ||
						 !GameController.Instance.Hud.IsChangingName;
	}
}
