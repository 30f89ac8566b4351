using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>State of network sync</summary>
enum NetworkRequestState {
	Begin,
	MakeReq,
	GotResp,
    Processed,
	Acked,
    Acked_EchoReq,
	Failed
}

abstract class GameSyncMgr : MonoBehaviour {
    public float UpdateInterval;
	public NetworkRequestState State; // the state of the process

	private bool isRunning = false;
    private readonly HashSet<DatasetTypes> toRequest = new HashSet<DatasetTypes>();
	private readonly HashSet<DatasetTypes> toSend = new HashSet<DatasetTypes>();
    private bool sentDrinkard;
    private long lastPlayerUpdate;

	protected string RenamePid { get; private set; }
	/// <summary>
	/// PidStr is set without initial phase - someone leaving may have snuck in first.
	/// So BootPid must be appended (in most cases only), then boot it on the server-side.
	/// </summary>
	protected string BootPid { get; private set; }

	public GameDataMgr GDM { get { return GameDataMgr.Instance; } }
	public string LocalPid { get { return GDM == null ? "Local" : GDM.PlayerId; } }
	public bool IsMaster { get { return GDM == null || GDM.IsMaster; } }

    #region Client-side API

    /// <summary>Clear the requested data types</summary>
    public void ClearRequestedData() {
        toRequest.Clear();
    }

    /// <summary>Add a dataset to the list of Datasets to be sent to the server</summary>
	public void SendDataType(DatasetTypes typeToSync) {
		// An enum value with no name prints as its number; such values are ignored here, so only
		// defined DatasetTypes are queued.
		if (("" + (int)typeToSync) != ("" + typeToSync)) {
            toSend.Add(typeToSync);
        }
	}

    /// <summary>Add to the list of all datasets the server will send back</summary>
	public void SendRequestDataType(DatasetTypes typeToSync) {
		if (("" + (int)typeToSync) != ("" + typeToSync)) {
			toRequest.Add(typeToSync);
		}
	}

	/// <summary>Send an id change request. This includes the re-adding of a previously deleted user.</summary>
	public void SendRename(string newPlayerId) {
		RenamePid = newPlayerId;
		// Saved so that the next start sends the same pid as a rename request.
		PlayerPrefs.SetString("my_pid", newPlayerId);
	}

	public void SendQuit() {
		SendQuit(LocalPid);
	}

    public void SendQuit(string playerId) {
        if (LocalPid == playerId) {
			// An empty string means the local player is quitting; null means no boot is pending.
			BootPid = string.Empty; // exit
        }
        else {
            int myIx = GDM.GetPlayerIndex(LocalPid);
            int idIx = GDM.GetPlayerIndex(playerId);

            // Besides the master, only the player at index 1 may boot the player at index 0.
            if (IsMaster || (myIx == 1 && idIx == 0)) {
				BootPid = playerId;
			} else {
				// The throw reaches the caller, so a call that isn't allowed leaves BootPid as it
				// was.
				throw new UnityException("Non-host id=" + LocalPid + " trying to boot player=" + playerId + ", ix=" + myIx + "," + idIx);
			}
        }
    }

    #endregion

    #region Sync flow

	private void Awake() {
		// The loop is started once per component instance and runs until isRunning is cleared.
		if (!isRunning) {
			StartCoroutine (syncLoop ());
		}
	}

	private IEnumerator syncLoop() {
		isRunning = true;
		// Waits one frame, so other components can finish their Awake before the first sync.
		yield return null;

        Debug.Log("Running sync loop...");
		DateTime dt = DateTime.UtcNow;
		if (PlayerPrefs.HasKey ("my_pid")) {
			SendRename (PlayerPrefs.GetString("my_pid"));
		}

		while (isRunning) {
			// wait to begin a new round
			float waitTime = UpdateInterval;
            // After a failed or processed round the wait is lengthened; otherwise State is reset
            // to Begin right away.
            if (State == NetworkRequestState.Failed || State == NetworkRequestState.Processed) {
                waitTime += 0.18f; // because yields are set at the minimum 0.01 intervals, so this adds 0-3 more yields
            }
            else {
                State = NetworkRequestState.Begin;
            }

			// this is a true wait for the number of seconds since processing completed (when in a failed or processed state)
			while ((DateTime.UtcNow - dt).TotalSeconds < waitTime) {
				yield return null;
			}
            State = NetworkRequestState.Begin;
            yield return null;

			// The interval is measured from the start of each request, not from its end.
			dt = DateTime.UtcNow;

			// setup for next snyc request
			DatasetTypes[] dstReq = toRequest.ToArray();
			DatasetTypes[] dstSend = toSend.ToArray();
			toRequest.Clear();
			toSend.Clear();

			// Rename and boot are captured first, so that only the values actually sent are
			// cleared. Any newer value set during the request stays pending.
			string renamePid = RenamePid;
			string bootPid = BootPid;

			yield return StartCoroutine (UpdateSync (dstSend, dstReq));

			if (renamePid == RenamePid) {
				RenamePid = null;
			}

			if (bootPid == BootPid) {
				BootPid = null;
			}

            // non-master clients force reqs on changing player lists to be up to date while waiting in the menu
			if (!IsMaster && GDM.PlayerUpdateTime > lastPlayerUpdate) {
                Debug.Log("Old PuP=" + lastPlayerUpdate + ", newPuP=" + GDM.PlayerUpdateTime);
				lastPlayerUpdate = GDM.PlayerUpdateTime;
				SendRequestDataType (DatasetTypes.Players);
			}

            // msg management
            try {
                // Message handling errors are swallowed so they can't stop the sync loop.
                MsgController.Inst.Update();
            } catch { }
        }

		isRunning = false;
	}

    /// <summary>Impl dependent process to sync (blocking until complete).</summary>
    protected abstract IEnumerator UpdateSync(DatasetTypes[] sendDataTypes, DatasetTypes[] reqDataTypes);

    #endregion
}
