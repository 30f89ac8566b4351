/*
 * Queues in-game player messages by kind, sends them to the server in batches and displays the
 * messages that arrive. Each Update, called from the sync loop, first refreshes the player id and
 * then sends. A client packs the queues into sendingData and resends it every Update until its own
 * entry with a higher index returns in MsgList. The host hands the batch straight to the data
 * manager. On the receive side, entries newer than the last processed one are walked newest first;
 * each one updates that player's highest index and is displayed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Handles GameObject for MethodStates and responsible for sending the reqs to the server.
/// </summary>
class MsgController {
    public static MsgController Inst;
    private const string KeyIHE = "ihe";
    private const string KeyDRINK = "d";
    private const string KeySKIP = "ks";
    private const string KeyMESSAGE = "m";

    private GameController gc;
    private readonly Dictionary<string, List<object>> msgQueue = new Dictionary<string, List<object>>();
    /// <summary>
    /// Highest message index seen for each player id; the local player's value plus one numbers the
    /// next outgoing batch.
    /// </summary>
    private readonly Dictionary<string, int> pidMaxIndex = new Dictionary<string, int>();
    private string myPid;
    /// <summary>
    /// Batch awaiting delivery; while it is non-null no new batch is packed, so newly queued
    /// messages wait in msgQueue.
    /// </summary>
    private Dictionary<string, object> sendingData;
    /// <summary>
    /// lastMsgIx and lastMsgPid mark the newest list entry already processed; -1 and null mean
    /// nothing has been processed yet.
    /// </summary>
    private int lastMsgIx = -1;
    private long lastMLTime;
    private string lastMsgPid;

    public MsgController(GameController gcOwner) {
        Inst = this;
        gc = gcOwner;
        pidMaxIndex.Add(myPid = gc.GDM.PlayerId, 0);

        List<object> msgList = gc.GDM.MsgList;
        // Walking from the end, the first entry met for each player is the last one in the list,
        // so that entry's ix is recorded; the local player was pre-added with 0, and its first
        // entry met replaces that 0.
        for (int ii = msgList.Count - 1; ii >= 0; ii--) {
            Dictionary<string, object> entry = msgList[ii] as Dictionary<string, object>;
            if (!pidMaxIndex.ContainsKey(entry["pid"].ToString()) || (entry["pid"].ToString() == gc.GDM.PlayerId && pidMaxIndex[gc.GDM.PlayerId] == 0)) {
                int qMax = Convert.ToInt32(entry["ix"]);
                pidMaxIndex[entry["pid"].ToString()] = qMax;
            }
        }
        foreach (string key in new string[] { KeyIHE, KeySKIP, KeyMESSAGE, KeyDRINK }) {
            msgQueue.Add(key, new List<object>());
        }
    }

    /// <summary>In-game method is invoked</summary>
    public bool MsgIveHadEnough(int scorePenalty) {
        // True when an earlier report is still queued, in which case the Discard rule drops this
        // one.
        bool toggleAppearance = msgQueue[KeyIHE].Count > 0;
        queueMsg(KeyIHE, scorePenalty + string.Empty, MsgOverwriteRules.Discard);
        return toggleAppearance;
    }

    /// <summary>In-game method is invoked</summary>
    public void MsgSkip() {
        queueMsg(KeySKIP, string.Empty, MsgOverwriteRules.Discard);
    }

    public void MsgDrinks(int drinkCount) {
        queueMsg(KeyDRINK, drinkCount + string.Empty, MsgOverwriteRules.Append);
    }

    public void MsgMessage(string messageText) {
        queueMsg(KeyMESSAGE, messageText, MsgOverwriteRules.Append);
    }

    public void Update() {
        if (gc == null || gc.GDM == null) {
            throw new UnityException("MsgController: No GC, or no GDM on the GC.");
        }

        if (gc.GDM.PlayerId == null) {
            return;
        }

        // The id is refreshed first so that sending and receiving use the index slot of the
        // current player id.
        updatePid();
        updateMsgSend();
        updateMsgReceive();
    }

    private void updatePid() {
        if (gc.GDM.PlayerId != myPid) {
            myPid = gc.GDM.PlayerId;
            if (!pidMaxIndex.ContainsKey(myPid)) {
                pidMaxIndex[myPid] = 0;
            }
        }
    }

    private void updateMsgSend() {
        if (sendingData == null) {
            Dictionary<string, object> newData = null;

            foreach (KeyValuePair<string, List<object>> kv in msgQueue) {
                if (kv.Value.Count < 1) {
                    continue;
                }

                if (newData == null) {
                    newData = new Dictionary<string, object>();
                }

                // A single queued item is sent as itself and several are sent as a list copy,
                // which is why displayNewMsgData accepts either shape.
                newData.Add(kv.Key, kv.Value.Count == 1 ? kv.Value[0] : new List<object>(kv.Value));
                kv.Value.Clear();
            }
            if (newData != null) {
                sendingData = newData;

                Debug.Log("Found new senddata=" + Utilities.Print(sendingData));
            }
        }
        else {
            // On the host, a batch packed in this call is delivered only on the next call, because
            // this branch runs only when sendingData was already set.
            if (gc.GDM.IsMaster) {
                gc.GDM.HostSendMsgDirect(++pidMaxIndex[gc.GDM.PlayerId], sendingData);
                sendingData = null;
                return; // client-side only, no bypass
            }
        }

        if (sendingData != null && !gc.GDM.IsMaster) {
            // The client repeats this on every Update with the same index until updateMsgReceive
            // sees the echo and clears sendingData.
            DatasetTypes chan = gc.GDM.SendToMsgChannel(pidMaxIndex[gc.GDM.PlayerId] + 1, sendingData);
            gc.SyncMgr.SendDataType(chan);
            Debug.Log("Sending chan=" + chan + ", data=" + Utilities.Print(sendingData));
        }
    }

    private void updateMsgReceive() {
        long mlTime = gc.GDM.MsgUpdateTime;
        // A changed MsgUpdateTime asks the next sync to fetch MsgList, so the list read below can
        // still be the one from an earlier sync.
        if (mlTime != lastMLTime) {
            gc.SyncMgr.SendRequestDataType(DatasetTypes.MsgList);
            lastMLTime = mlTime;
        }

        List<object> msgList = gc.GDM.MsgList;
        int msgListSize = msgList.Count;
        if (msgListSize < 1) {
            return;
        }

        string lastMsgPid0 = lastMsgPid;
        string pid;
        // Captured before the walk, so echo detection compares against the index that was known
        // when this pass began.
        int myMaxIx = pidMaxIndex[myPid];
        int lastMsgIx0 = lastMsgIx;
        lastMsgPid = null;
        for (int ii = msgListSize - 1; ii >= 0; ii--) {
            Dictionary<string, object> entry = msgList[ii] as Dictionary<string, object>;
            int ix = Convert.ToInt32(entry["ix"]);
            pid = entry["pid"].ToString();

            // The first entry met is the newest one, and it becomes the stop marker for the next
            // pass.
            if (lastMsgPid == null) {
                lastMsgPid = pid;
                lastMsgIx = ix;
            }

            // once we enter the last msg space, it's time to bail
            if (ix == lastMsgIx0 && pid == lastMsgPid0) {
                break;
            }

            // discard my stuff we didn't use (client concurrency)
            if (pid == myPid && ix > myMaxIx) {
                // An own entry above the last known index is the echo of the pending batch, so the
                // batch is dropped and not sent again.
                sendingData = null;
            }

            int oldMax;
            pidMaxIndex.TryGetValue(pid, out oldMax);
            // TryGetValue leaves oldMax at 0 for an unseen player, and the stored index only ever
            // grows.
            pidMaxIndex[pid] = Mathf.Max(oldMax, ix);

            var data = entry["d"] as Dictionary<string, object>;
            Debug.Log("Got msg data; " + Utilities.Print(data));
            displayNewMsgData(pid, data);
        }
    }

    private void displayNewMsgData(string pid, Dictionary<string, object> d) {
        object value;
        string msg;

        if (d.TryGetValue(KeyIHE, out value)) {
            int penalty = Convert.ToInt32(value);
            // The penalty is in thousandths of a percent, as scores are, padded to three digits
            // after a "+0." prefix; 5 gives "+0.005%" and 250 gives "+0.250%".
            msg = "\"I've Had Enough!\" (+0." + (penalty < 10 ? "00" : penalty < 100 ? "0" : string.Empty) + penalty + "%)";
            Debug.Log(msg);
            gc.DisplayMessage(pid, msg);
        }

        if (d.TryGetValue(KeyDRINK, out value)) {
            List<object> mList = value as List<object>;
            // A single count arrives as a number and several arrive as a list. The list [2, 3]
            // sums to 5 and gives "Took 5 drinks.", while a lone 1 gives "Took 1 drink."
            int sum = mList == null ? Convert.ToInt32(value) : 0;
            if (mList != null) {
                for (int ij = mList.Count - 1; ij >= 0; ij--) {
                    sum += Convert.ToInt32(mList[ij]);
                }
            }

            msg = "Took " + sum + " drink" + (sum == 1 ? "." : "s.");
            Debug.Log(msg);
            gc.DisplayMessage(pid, msg);
        }

        if (d.TryGetValue(KeyMESSAGE, out value)) {
            List<object> mList = value as List<object>;
            if (mList == null) {
                gc.DisplayMessage(pid, value.ToString());
            }
            else {
                for (int i = 0; i < mList.Count; i++) {
                    gc.DisplayMessage(pid, mList[i].ToString());
                }
            }
        }
    }

    private void queueMsg(string typeId, object payload, MsgOverwriteRules owRule) {
        List<object> list;
        // A missing or empty queue, or the Overwrite rule, restarts the queue with this payload.
        // Otherwise Discard keeps the queued item and drops the new one, and Append adds the new
        // one after the rest.
        if (!msgQueue.TryGetValue(typeId, out list) || list.Count < 1 || owRule == MsgOverwriteRules.Overwrite) {
            if (list == null) { // empty, but just create a new one for a new entry
                msgQueue[typeId] = list = new List<object>();
            }
            else { // otherwise, clear the old one out first
                list.Clear();
            }
        }
        else if (owRule == MsgOverwriteRules.Discard) { // existing AND not forced overwrite AND discard rule, so bail
            return;
        }

        list.Add(payload);
    }

    /// <summary>
    /// Text that does not parse as a float comes back wrapped in double quotes, "3.0" gives "3",
    /// and "2.5" stays "2.5".
    /// </summary>
    private string convertValue(string val) {
        float fVal;
        if (!float.TryParse(val, out fVal)) {
            return '"' + val + '"';
        }
        else if ((int)fVal == fVal) {
            return (int)fVal + string.Empty;
        }
        else {
            return fVal + string.Empty;
        }
    }

    #region helper types

    private enum MsgOverwriteRules {
        Discard,
        Overwrite,
        Append
    }

    #endregion
}
