using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MiniJSON;
using UnityEngine;

/// <summary>
/// GameDataMgr maintains all shared data in the game and defines handles to access it.
/// This is acheived by treating data as datasets which are just Dictionary<string, object>
/// records. This data needs to be shared by being sent over the network by the SyncMgr,
/// while also holding meaning for us in the code. To reconcile these two concerns every
/// accessible field (including nested ones) is identifed by keys assiged to every int
/// value of enums. These enums are defined (in the correct orders) for each type of dataset.
/// 
/// The involved datasets are:
/// - Msg: One-off messages (parameter updates) sent quickly but in the event of an error 
///        these will be retransmitted by the sender. This can be used to send UI and player-
///        level parameters which don't impact the integrity of the game run (such as 
///        player's drink choices).
///     - msg.pid = sender's pid
///     - msg.ix = sender's message index
///     - msg.d = data
/// 
/// - Options: Used to send configuration for the next whole game run. 
/// 
/// - State: General-purpose state to be shared across the host and all other clients 
///          (such as current turn).
/// 
/// - Input: Inputs submitted by any player.
/// 
/// - Drinkard: The top-most drink-ard (rule/challenge/whatever for game) to be displayed 
///             for players.
/// 
/// - Players: An ordered list of the sorted by IDs of the players. These are used to
///            index data such as who's turn it is and the scores.
/// 
/// </summary>
class GameDataMgr {
	public const string RuleKardListSeparator = "@@";
	public static GameDataMgr Instance { get; internal set; }
	public static int MSG_LIST_SIZE = 20;
	public string Kode;
	public string PlayerId;
	private readonly Dictionary<string, object> allGameData = new Dictionary<string, object>();
	private readonly List<object> playersTemp = new List<object>();
	private static readonly Dictionary<Type, string[]> gameDataKeys = new Dictionary<Type, string[]>();
	private static readonly int dataTypeCount = Enum.GetValues(typeof(DatasetTypes)).Length;
	private static readonly int koreStateCount = Enum.GetValues(typeof(KoreStates)).Length;
	private static int MsgChannelCounter = UnityEngine.Random.Range(0, dataTypeCount);

	internal GameDataMgr() {
		if (Instance != null) { throw new UnityException("Trying to create new GDM while Instance is non-null"); }
		Instance = this;
		initGameDataKeys();
		initializeData(1);
	}
	internal GameDataMgr(int offlinePlayers, int rounds, byte sobTests, int drinkMult) {
		if (Instance != null) { throw new UnityException("Trying to create new GDM while Instance is non-null"); }
		Instance = this;
		initGameDataKeys();
		initializeData(offlinePlayers);
		Props[GetKey(PropTypes.RoundCount)] = rounds;
		Props[GetKey(PropTypes.SobTests)] = sobTests;
		Props[GetKey(PropTypes.KardPerms)] = RensanixDB.BuildGameRules(rounds);
		Props[GetKey(PropTypes.DrinkMult)] = drinkMult;
		// A null PlayerId makes IsMaster and IsLocalTurn always true, so one device plays every
		// turn.
		PlayerId = null;
	}

	#region Data Member Properties
	// data fields
	public event Action<bool> OnPlayerListUpdated;
	/// <summary>
	/// Returns null if the Players dataset has no entry. Most callers index it directly and assume
	/// a non-empty list.
	/// </summary>
	public List<object> Players { get { var phash = getDict(DatasetTypes.Players); return phash.Count < 1 ? null : phash.First().Value as List<object>; } }
	public Dictionary<string, object> Props { get { return getDict(DatasetTypes.Options); } }
	public Dictionary<string, object> State { get { return getDict(DatasetTypes.State); } }
	public Dictionary<string, object> Drinkard { get { return getDict(DatasetTypes.Drinkard); } }
	public Dictionary<string, object> Input { get { return getDict(DatasetTypes.Input); } }
	public List<object> MsgList { get { var phash = getDict(DatasetTypes.MsgList); return phash.Count < 1 ? null : phash.First().Value as List<object>; } }

	// derived
	public bool IsMaster { get { var players = this.Players; return PlayerId == null || players != null && players.Count > 0 && PlayerId.Equals(players[0]); } }
	public int RoundCount { get { return Convert.ToInt32(Props[GetKey(PropTypes.RoundCount)]); } }
	public float TimeoutDuration { get { return Convert.ToSingle(Props[GetKey(PropTypes.TimeOut)]); } }
	public int DrinkMultiple { get { return Convert.ToInt32(Props[GetKey(PropTypes.DrinkMult)]); } }
	/// <summary>Which sobriety test(s) are enabled (bitwise: &1=walk the line &2=touch your nose &4=follow the lights &128=MERGED)</summary>
	public byte SobTests { get { return Convert.ToByte(Props[GetKey(PropTypes.SobTests)]); } }
	public string RulesString { get { return Props[GetKey(PropTypes.KardPerms)].ToString(); }
	}
	string[][] cachedRules;
	/// <summary>Array of text components of the rule<br/>
	/// - element0: title/name/header of the rule<br/>
	/// - element1: explanation/clarification</summary>
	public string[][] Rules { get { if (cachedRules == null) { parseRules(); } return cachedRules; } }
	public string[] CurrentRoundRule { get { var rix = this.RoundIndex; return rix < this.RoundCount ? Rules[rix] : null; } }
	public int CurrentSobTestIndex {
		get {
			// Bit 128 is the merged flag, not a test, so it is masked off before choosing a test.
			byte enabled = (byte)(SobTests & 127);
			if (enabled == 0) { return -1; }
			// If there's a unique value then it is already the index (i.e. 1,2,4)
			if (enabled == 1 || enabled == 2 || enabled == 4) { return enabled / 2; }
			// Otherwise we rotate through the various options in order
			return calcCurSobTestIndex(enabled);
		}
	}
	public bool MergedSobTests { get { return (SobTests & 128) > 0; } }

	// shared game-state
	public int RoundIndex { get { return Convert.ToInt32(State[GetKey(StateTypes.RoundIndex)]); } }
	/// <summary>
	/// The turn equals how many round scores have been recorded this round. With 3 players and 1
	/// score it is player 1's turn. Players must be non-empty or the modulo divides by zero.
	/// </summary>
	public int TurnIndex {
		get {
			int numUsers = this.Players.Count;
			int numScores = (State[GetKey(StateTypes.RoundScores)] as List<object>).Count;
			// Adding numUsers-1 is the same as subtracting 1 mod numUsers. With 3 players and 2
			// scores in TestScore, (2+2)%3 = 1.
			int testAdjust = TurnState == KoreStates.TestScore ? numUsers - 1 : 0; // TurnState.TestScore executes before order is permuted, so account for the permutation here
			return Mathf.Max(0, numScores + testAdjust) % numUsers;
		}
	}
	public KoreStates TurnState { get { return (KoreStates)Convert.ToInt32(State[GetKey(StateTypes.TurnState)]); } }
	/// <summary>Values go from 0 through (number of rounds + 1) times (number of players) times (number of turn states)</summary>
	public int RoundTurnStateIndex { get { return RoundIndex * (Players.Count * koreStateCount) + TurnIndex * koreStateCount + (int)TurnState; } }
	public bool IsBlockingForInput { get { var state = TurnState; return state == KoreStates.PreDrinkard || state == KoreStates.PreSobTest; } }
	public long PlayerUpdateTime { get { return Convert.ToInt64(State[GetKey(StateTypes.PlayerUpdateTime)]); } }
	public long MsgUpdateTime { get { return Convert.ToInt64(State[GetKey(StateTypes.MsgUpdateTime)]); } }
	public List<object> SkipKardPlayers { get { return State[GetKey(StateTypes.SkipKardPlayers)] as List<object>; } }

	// input fields
	public List<object> STestData { get { return Input[GetKey(InputTypes.STestVector)] as List<object>; } }
	public float STestScore { get { return Convert.ToSingle(STestData[0]); } }
	public int MaxSTestScore {
		get {
			// Rounds down to a multiple of 20. RoundCount=3 gives 400/4=100, /20=5, *5... so 100.
			// RoundCount=6 gives 400/7≈57.1, /20→2, so 40. The final round (RoundIndex >=
			// RoundCount) doubles it.
			int baseScore = (int)((400f / (1 + RoundCount)) / 20f) * 20;
			return baseScore * (RoundIndex >= RoundCount ? 2 : 1);
		}
	}
	public long StateChangeTime { get { return Convert.ToInt64(State[GetKey(StateTypes.StateChangeTime)]); } }
	public long InputTime { get { return Convert.ToInt64(Input[GetKey(InputTypes.ConfirmTime)]); } }
	#endregion

	#region Derived Game State Properties
	public bool IsLocalTurn { get { return PlayerId == null || GetPlayerIndex(PlayerId) == TurnIndex; } }
	public string CurrentPlayerId { get { return Players[TurnIndex].ToString(); } }
	public string NextPlayerId { get { var players = this.Players; return players[(TurnIndex + 1) % players.Count].ToString(); } }
	/// <summary>
	/// The checks run in priority order. Special cases must come before the generic +1 step at the
	/// end.
	/// </summary>
	public KoreStates NextTurnState {
		get {
			var ts = TurnState;
			int roundIx = RoundIndex;
			int roundCount = RoundCount;

			// Handle state 0 which can be spot-checked and manually invoked mid-game
			if (ts == KoreStates.RoundDisplay && roundIx == 0 && StateChangeTime == 0) {
				return KoreStates.RoundDisplay; // Used during one-off Monitor check for R1
			}

			// Don't allow specific exceptions
			if (ts == KoreStates.FinalResults) {
				return KoreStates.FinalResults;
			}

            // Handle merged-form (drinks followed by sobriety test)
            bool merged = MergedSobTests;
            // Without separate sobriety tests, Drinks ends the turn directly. In merged mode it
            // goes to PreSobTest only once the round's last player has drunk.
            if (ts == KoreStates.Drinks && (merged || SobTests == 0)) {
				if (TurnIndex < Players.Count - 1) {
                    return KoreStates.PreDrinkard;
                }
				if (roundIx >= roundCount - 1) {
                    return KoreStates.FinalResults;
                }
                return merged ? KoreStates.PreSobTest : KoreStates.RoundDisplay;
			}

			// Handle rounds
			if (ts == KoreStates.RoundDisplay && roundIx >= roundCount) {
				return KoreStates.PreSobTest;
			}

			// Handle rounds that go into final
			if (ts == KoreStates.TestScore) {
				return roundIx >= roundCount
					? (TurnIndex < Players.Count - 1 ? KoreStates.PreSobTest : KoreStates.FinalResults)
					: (TurnIndex < Players.Count - 1 ? KoreStates.PreDrinkard : KoreStates.RoundDisplay);
			}

			// (I think) This is a runaway state error
			if (((int)ts).ToString() == ts.ToString() && (int)ts > 0) {
				throw new UnityException("Undefined TurnState=" + ts);
			}

			// Standard circuit around the states
			return (KoreStates)((int)ts + 1);
		}
	}
	#endregion

	#region Issuing Requests for Data
	public Dictionary<string, object> GetDataset(DatasetTypes dsetType) {
		// Value 0 is rejected along with out-of-range values.
		if (dsetType <= 0 || (int)dsetType >= dataTypeCount) { 
			throw new UnityException("There is no DatasetType with value=" + dsetType);
		}
		return getDict(dsetType);
	}
	public int GetPlayerIndex(string playerId) {
		var players = this.Players;
		for (int i = 0; i < players.Count; i++) { if (players[i].ToString().Equals(playerId)) { return i; } }
		return -1;
	}
	public int GetDrinks(int playerIndex) {
		var drinks = (State[GetKey(StateTypes.PlayerDrinks)] as List<object>);
		return Convert.ToInt32(drinks[playerIndex]);
	}
	public int GetScore(int playerIndex) {
		int sum = 0;
		try {
			var scores = (State[GetKey(StateTypes.PlayerScores)] as List<object>);
			sum = Convert.ToInt32(scores[playerIndex]);
		} catch {
			var rs = State[GetKey(StateTypes.RoundScores)] as List<object>;
			Debug.Log("Get Score for plIx=" + playerIndex + " failed. TurnIx=" + TurnIndex + ", RS.count=" + rs.Count);
		}
		// The in-progress round score is added only once that player has one recorded.
		if (playerIndex < (State[GetKey(StateTypes.RoundScores)] as List<object>).Count) { sum += GetRoundScore(playerIndex); }
		return sum;
	}
	public int GetRoundScore(int playerIndex) {
		int sum = 0;
		var rs = State[GetKey(StateTypes.RoundScores)] as List<object>;
		int rsCount = rs.Count;
		if (playerIndex >= rsCount) {
			Debug.LogWarning("Premature request for RoundScore. state=" + TurnState + " plIx=" + playerIndex + ", TurnIx(c)=" + TurnIndex + "(" + rsCount + ")");
		} else {
			try {
				sum = Convert.ToInt32(rs[playerIndex]);
			} catch {
				Debug.Log("Get R.Score for plIx=" + playerIndex + " failed. TurnIx(c)=" + TurnIndex + "(" + rsCount + "), RS.count=" + (State[GetKey(StateTypes.RoundScores)] as List<object>).Count);
			}
		}
		return sum;
	}
	public int CalcLowestScore(bool includeCurTurnScore) {
		// Returns -1 before the first round has finished.
		if (RoundIndex == 0) { return -1; }
		var ps = State[GetKey(StateTypes.PlayerScores)] as List<object>;
		var rs = !includeCurTurnScore ? null : (State[GetKey(StateTypes.RoundScores)] as List<object>);
		int rt = int.MaxValue;
		for (int i = 0; i < ps.Count; i++) {
			int s = Convert.ToInt32(ps[i]);
			if (includeCurTurnScore) { s += Convert.ToInt32(rs[i]); }
			rt = Mathf.Min(rt, s);
		}
		return rt;
	}
	/// <summary>
	/// Ascending order, so index 0 holds the player with the lowest score.
	/// </summary>
	public int[] GetScoreRankings() {
		// Copy player indices
		var numPlayers = this.Players.Count;
		var indices = new int[numPlayers];
		for (int i = 0; i < numPlayers; i++) { indices[i] = i; }
		// Sort indices based on score
		Debug.Log("Score rankings for turnix=" + TurnIndex);
		Array.Sort(indices, (i1, i2) => {
			return GetScore(i1).CompareTo(GetScore(i2));
		});
		return indices;
	}
	#endregion

	#region Applying Data from Net
	/// <summary>
	/// Dictionary datasets are merged field by field, so partial updates keep the other fields.
	/// List datasets are replaced whole. A value whose type differs from the stored one is ignored.
	/// </summary>
	public void UpdateGameData(long updateTime, Dictionary<string, object> dataToIntegrate) {
		// back up players list if this is a player update
		if (dataToIntegrate.ContainsKey(GetKey(DatasetTypes.Players))) {
			// Copies the old players before the list is replaced, so handleGotPlayers can diff old
			// against new.
			playersTemp.Clear();
			playersTemp.AddRange(Players);
		}

		// Turn owner, local index and host status are captured before merging, because the merge
		// may change the players list they come from.
		string curPlayerId = CurrentPlayerId;
		int localIx = GetPlayerIndex(PlayerId);
		bool wasMaster = IsMaster;

		// Integrate reliably recieved data into dictionaries
		object value;
		foreach (var key in gameDataKeys[typeof(DatasetTypes)]) {
			if (dataToIntegrate.TryGetValue(key, out value)) {
				if (value is Dictionary<string, object> && allGameData[key] is Dictionary<string, object>) {
					foreach (var kvp in (value as Dictionary<string, object>)) {
						(allGameData[key] as Dictionary<string, object>)[kvp.Key] = kvp.Value;
					}
				} else if (value is List<object> && allGameData[key] is List<object>) {
					allGameData[key] = value;
				}
			}
		}

		// handle special primitives
		if (dataToIntegrate.TryGetValue(GetKey(DatasetTypes.Drinkard), out value)) {
			var kardDict = value as Dictionary<string, object>;
			if (kardDict.Count >= 2) { RensanixDB.Instance.SetCurrentKard( kardDict[GetKey(DrinkardFieldTypes.Name)] + "", kardDict[GetKey(DrinkardFieldTypes.Text)] + "" ); }
		}

		// handle msgs!
		DatasetTypes dsetType;
		// Message channels are read only by a device that is host now or was host before this
		// update. The loop is capped at both the player count and the number of channel datasets.
		for (int i = 0, cap = Mathf.Min(Players.Count, dataTypeCount - (int)DatasetTypes.M1); (IsMaster || wasMaster) && i < cap; i++) {
			dsetType = DatasetTypes.M1 + i;
			if (dataToIntegrate.TryGetValue(GetKey(dsetType), out value)) {
				handleGotMsg(value as Dictionary<string, object>, updateTime);
			}
		}

		// Handle player updates
		if (dataToIntegrate.ContainsKey(GetKey(DatasetTypes.Players))) {
			handleGotPlayers(curPlayerId, localIx, wasMaster, updateTime);
		}
	}
	/// <summary>
	/// Lets the host run its own message through the same dedupe and apply path that remote
	/// messages use.
	/// </summary>
	internal void HostSendMsgDirect(int msgIx, Dictionary<string, object> data) {
		if (!IsMaster) { return; }
		var dict = new Dictionary<string, object>();
		dict["pid"] = PlayerId;
		dict["ix"] = msgIx;
		dict["d"] = data;
		handleGotMsg(dict, GameController.Instance.NetTime.EstimatedServerTime());
	}
	private void handleGotMsg(Dictionary<string, object> msg, long updateTime) {
		// verify msg has correct keys
		object value_pid, value_ix, value_d;
		if (!msg.TryGetValue("pid", out value_pid) || !msg.TryGetValue("ix", out value_ix) || !msg.TryGetValue("d", out value_d)) {
			if (msg.Count > 0) { Debug.LogWarning("Got M data, but keys unknown. data=" + Utilities.Print(msg)); }
			return;
		}

		// verify display data exists
		var data = value_d as Dictionary<string, object>;
		if (data == null || data.Count < 1) {
			Debug.LogError("Received empty Msg. REsources WaSTed!:( " + Utilities.Print(msg));
		}

		// forget duplicates
		object value;
		// A message is a duplicate when any retained message has the same pid and ix. Only the
		// newest MSG_LIST_SIZE messages are kept, so dedupe covers only that window.
		int ix = Convert.ToInt32(value_ix);
		var list = MsgList;
		bool wasFound = false;
		for (int i = list.Count - 1; i >= 0 && !wasFound; i--) {
			var otherMsg = list[i] as Dictionary<string, object>;
			if (otherMsg["pid"].ToString().Equals(value_pid.ToString())) {
				int otherIx = Convert.ToInt32(otherMsg["ix"]);
				wasFound = otherIx == ix;
			}
		}
		if (wasFound) { return; }
		list.Add(msg);
		// Drops the oldest messages first, which keeps the list at MSG_LIST_SIZE.
		while (list.Count > MSG_LIST_SIZE) { list.RemoveAt(0); }

		// Integrate intent: sobriety test
		if (data.TryGetValue("ihe", out value)) {
			int playerIx = GetPlayerIndex(value_pid.ToString());
			addScore(playerIx, Convert.ToInt32(value));
		}

		// Integrate intent: skip drinkard
		if (data.TryGetValue("ks", out value)) {
			addSkipKardPlayer(value_pid.ToString());
		}

		// Integrate intent: drinks
		if (data.TryGetValue("d", out value)) {
			var list2 = value as List<object>;
			var drinks = State[GetKey(StateTypes.PlayerDrinks)] as List<object>;
			int total = 0;
			int playerIndex = GetPlayerIndex(value_pid.ToString());
			if (list2 == null) { total = Convert.ToInt32(value); } else {
				for (int i = list2.Count - 1; i >= 0; i--) {
					total += Convert.ToInt32(list2[i]);
				}
			}
			addDrinks(playerIndex, total);
		}

		// update msg-list and (if isMaster) get ready to send data-updates for resiliency
		State[GetKey(StateTypes.MsgUpdateTime)] = updateTime;

		// Send the msg list and state to everyone so that missed messages get through
		if (GameController.Instance != null && GameController.Instance.SyncMgr != null) {
			Debug.LogWarning("Warning, get ready for some msgs!!");
			GameController.Instance.SyncMgr.SendDataType(DatasetTypes.MsgList);
			GameController.Instance.SyncMgr.SendDataType(DatasetTypes.State);
		}
	}
	private void handleGotPlayers(string curPlayerId, int myPlayerIx, bool wasMaster, long updateTime) {
		// ignore if same players arrayay reference or the same pids
		Debug.Log("handleGotPlayers: pid=" + curPlayerId + ", localIx=" + myPlayerIx + ", wasMaster=" + wasMaster + ", t=" + updateTime + ", plTmp=" + Utilities.Print(playersTemp));
		// Returns early when both lists hold the same ids in the same order.
		if (Players.Count == playersTemp.Count) {
			int i = 0;
			while (Players[i].ToString().Equals(playersTemp[i].ToString())) {
				if (i >= playersTemp.Count - 1) { return; } // We didn't find any differences, and we're at the end of the list so we're clear to return
				i++;
			}
		}
		Debug.Log(PlayerId + " got new players=" + Utilities.Print(Players) + ", old players=" + Utilities.Print(playersTemp));

		// Handle local player updating
		int curPlayerCount = Players.Count; // Number of players now
		int prevPlayerCount = playersTemp.Count; // Number of players before this update
		int curPlayerIx = GetPlayerIndex(curPlayerId); // New index of the player whose turn it was
		bool newMaster = wasMaster || IsMaster; // Am I/was I host before or after change?
		bool wasAdded = curPlayerCount > prevPlayerCount;
		bool wasRemoved = curPlayerCount < prevPlayerCount;
		bool isCurPlayerRemoved = curPlayerIx < 0;
		// Turn state needs fixing only when a player was removed and that player held the current
		// turn.
		bool handleUpdate = wasRemoved && isCurPlayerRemoved;
		Debug.Log("pidIx=" + curPlayerIx + ", master=" + newMaster + ", curPlayerId(ix)=" + curPlayerId + "(" + curPlayerIx + "), isLost=" + wasRemoved + ", isAdded=" + wasAdded);

		// Host handles processing of players list (specifically score/drink arrays).
		if (newMaster) {
			State[GetKey(StateTypes.PlayerUpdateTime)] = updateTime;
			if (wasAdded) {
				hostAddingNewPlayer();
			} else if (wasRemoved) {
				hostLostPlayer(playersTemp, handleUpdate);
			}
		}

		// If the local id vanished, this device takes whatever id now sits at its old index.
		if (GetPlayerIndex(PlayerId) < 0) {
			string nextPlayerId = Players[myPlayerIx].ToString();
			Debug.Log("Changed local PID from " + PlayerId + " to " + nextPlayerId);
			PlayerId = nextPlayerId;
		}

		if (OnPlayerListUpdated != null) {
			OnPlayerListUpdated(handleUpdate);
		}
	}
	#endregion

	#region External Game Control
	/// <summary>
	/// Channels go up to Players.Count-1 because the host sends directly. After requesting each
	/// channel, any non-empty channel is cleared and sent again so clients see it emptied.
	/// </summary>
	public void UpdateHostMsgs(GameSyncMgr syncMgr) {
		for (int i = 0, cap = Mathf.Min(Players.Count - 1, dataTypeCount - (int)DatasetTypes.M1); i < cap; i++) {
			var dsetType = DatasetTypes.M1 + i;
			syncMgr.SendRequestDataType(dsetType);
			var dset = getDict(dsetType);
			if (dset.Count <= 0) { continue; }
			dset.Clear();
			syncMgr.SendDataType(dsetType);
		}
	}
	public DatasetTypes SendToMsgChannel(int ix, Dictionary<string, object> data) {
		int extraPlayerCount = Players.Count - 1;
		int totalChannels = Mathf.Min(extraPlayerCount, dataTypeCount - (int)DatasetTypes.M1);
		int channelIx;
		// When channels suffice, the player at index k uses channel k-1 (the host, at index 0, has
		// no channel). Otherwise channels are shared round-robin from a random starting counter.
		if (extraPlayerCount <= totalChannels) {
			// If we haven't over-run our channel count, then just send msg to extraPlayerIx
			channelIx = GetPlayerIndex(PlayerId) - 1;
		} else {
			// Otherwise round-robin
			channelIx = (++MsgChannelCounter) % totalChannels;
		}
		var dataType = DatasetTypes.M1 + channelIx; // These technically work since this decision is equal to (myIx - 1) for non-host players
		var msgDSet = getDict(dataType);
        msgDSet["pid"] = PlayerId;
        msgDSet["ix"] = ix;
        msgDSet["d"] = data;

		return dataType;
	}

	public void SetInput(long time) { SetInput(time, Utilities.FloatArr0); }
	/// <summary>
	/// An existing vector is reused if it is long enough. Otherwise a new one is made with at least
	/// 4 entries, and slots past the input are set to 0.
	/// </summary>
	public void SetInput(long time, float[] inputVectorData) {
		// Create / resize input vector
		List<object> vector;
		object value;
		if (Input.TryGetValue(GetKey(InputTypes.STestVector), out value)) {
			var list = value as List<object>;
			if (list != null && list.Count >= inputVectorData.Length) { vector = list; } else {
				vector = createEmptyList(Mathf.Max(4, inputVectorData.Length));
			}
		} else {
			vector = createEmptyList(Mathf.Max(4, inputVectorData.Length));
		}
		// Fill vector from inputs, zero if outside inputs
		for (int i = 0; i < vector.Count; i++) { vector[i] = i < inputVectorData.Length ? inputVectorData[i] : 0f; }

		// Save changes (if any) and then set time to send all back to host
		Input[GetKey(InputTypes.ConfirmTime)] = time;
		Input[GetKey(InputTypes.STestVector)] = vector;
	}
	public void AdvanceTurnState(long stateChangeTimeMs) {
		if (IsMaster) {
			setTurnState(NextTurnState, stateChangeTimeMs);
		}
	}
	public void CopyDrinkardData() {
		var dict = allGameData[GetKey(DatasetTypes.Drinkard)] as Dictionary<string, object>;
		dict[GetKey(DrinkardFieldTypes.Name)] = RensanixDB.Instance.CurrentTitle;
		dict[GetKey(DrinkardFieldTypes.Text)] = RensanixDB.Instance.CurrentText;
	}

	internal void ChangePidOffline(string newPlayerId) {
		// Ignores empty names and names already in use, then renames the player whose turn it is.
		if ((newPlayerId = newPlayerId.Trim()).Length < 1) { return; }

		// Make sure this name (pid) is unique and isn't someone else's first
		var plys = Players;
		for (int i = 0; i < plys.Count; i++) { if (plys[i].ToString() == newPlayerId) { return; } }

		plys[TurnIndex] = newPlayerId;
	}
	internal void AddDrinkOffline() {
		var drinks = State[GetKey(StateTypes.PlayerDrinks)] as List<object>;
		int ix = TurnIndex;
		drinks[ix] = Convert.ToInt32(drinks[ix]) + 1;
	}
	internal void SkipDrinksOffline(int penalty) {
		addScore(TurnIndex, penalty);
	}
	#endregion

	#region Internals
	internal static string GetKey(Enum enumValue) {
		string[] keys;
		// Only the enum types listed in initGameDataKeys have keys. Any other enum type throws
		// here.
		if (!gameDataKeys.TryGetValue(enumValue.GetType(), out keys)) {
			throw new UnityException("GetKey failed for value=" + enumValue + ", type=" + enumValue.GetType());
		}
		// Keys are looked up by the enum's integer value, so each registered enum must run 0, 1,
		// 2... in declaration order with no gaps, or the wrong key comes back.
		return keys[Convert.ToInt32(enumValue)];
	}
	/// <summary>
	/// Builds each enum's key table once per process. A key is the enum name's uppercase letters
	/// and digits, e.g. RoundCount -&gt; "RC" and M1 -&gt; "M1". Two names in one enum that give
	/// the same letters would share a key.
	/// </summary>
	private static void initGameDataKeys() {
		if (gameDataKeys.Count > 0) { return; }
		StringBuilder sb = new StringBuilder();
		var keys = new List<string>();
		var enumTypes = new Type[] { typeof(DatasetTypes), typeof(PropTypes), typeof(StateTypes), typeof(InputTypes), typeof(DrinkardFieldTypes) };
		foreach (var enumType in enumTypes) {
			var enumNames = Enum.GetNames(enumType);
			foreach (var enumValue in enumNames) {
				sb.Length = 0;
				for (int i = 0; i < enumValue.Length; i++) {
					if (char.IsUpper(enumValue[i]) || char.IsDigit(enumValue[i])) { sb.Append(enumValue[i]); }
				}
				keys.Add(sb.ToString());
			}
			gameDataKeys.Add(enumType, keys.ToArray());
			keys.Clear();
		}
	}
	/// <summary>
	/// Players and MsgList each hold a single list stored under the key " ". The Players and
	/// MsgList properties return the first value of that dictionary, so they must keep exactly one
	/// entry.
	/// </summary>
	private void initializeData(int players) {
		// Confirm that this only gets called on a newly-created object
		foreach (var kvp in allGameData) { if ((kvp.Value as Dictionary<string, object>).Count > 0) { throw new UnityException("Only call initializeData on a newly-created GDM!"); } }

		var plKey = GetKey(DatasetTypes.Players);
		var msgKey = GetKey(DatasetTypes.MsgList);
		foreach (var key in gameDataKeys[typeof(DatasetTypes)]) {
			allGameData[key] = new Dictionary<string, object>();
			if (key == plKey || key == msgKey) {
				(allGameData[key] as Dictionary<string, object>).Add(" ", new List<object>());
			}
		}

		// Create default test data
		PlayerId = "Player1";
		// These default ids are overwritten by network player updates. Offline they stay as the
		// names shown.
		Players.Add(PlayerId);
		for (int i = 2; i <= players; i++) { Players.Add("Player" + i); }
		Props[GetKey(PropTypes.RoundCount)] = Props[GetKey(PropTypes.SobTests)] = Props[GetKey(PropTypes.DrinkMult)] = Props[GetKey(PropTypes.TimeOut)] = 0;
		Props[GetKey(PropTypes.KardPerms)] = string.Empty;
		State[GetKey(StateTypes.HostTime)] = State[GetKey(StateTypes.MsgUpdateTime)] = State[GetKey(StateTypes.TurnState)] = State[GetKey(StateTypes.RoundIndex)] = State[GetKey(StateTypes.StateChangeTime)] = State[GetKey(StateTypes.PlayerUpdateTime)] = 0;
		State[GetKey(StateTypes.PlayerScores)] = createEmptyList(Players.Count, 0);
		State[GetKey(StateTypes.PlayerDrinks)] = createEmptyList(Players.Count, 0);
		State[GetKey(StateTypes.RoundScores)] = createEmptyList(0);
		State[GetKey(StateTypes.SkipKardPlayers)] = createEmptyList(0);
		CopyDrinkardData();
		SetInput(0);
	}
	/// <summary>
	/// New players are appended with the highest existing score and 0 drinks. For example, scores
	/// [10,30] become [10,30,30].
	/// </summary>
	private void hostAddingNewPlayer() {
		// add final player
		var ply = Players;
		var scores = State[GetKey(StateTypes.PlayerScores)] as List<object>;
		var drinks = State[GetKey(StateTypes.PlayerDrinks)] as List<object>;
		int max = 0;
		int count = ply.Count;
		var newScores = createEmptyList(count, 0);
		var newDrinks = createEmptyList(count, 0);
		for (int i = 0; i < count; i++) {
			if (i < scores.Count) {
				max = Mathf.Max(max, Convert.ToInt32(scores[i]));
				newScores[i] = scores[i];
				newDrinks[i] = drinks[i];
			} else {
				newScores[i] = max;
			}
		}
		State[GetKey(StateTypes.PlayerScores)] = newScores;
		State[GetKey(StateTypes.PlayerDrinks)] = newDrinks;
	}
	private void hostLostPlayer(List<object> previousPlayers, bool curPlayerQuit) {
		List<object> curPlayers = Players;
		int curPlayerCount = curPlayers.Count;
		int prevPlayerCount = previousPlayers.Count;
		int firstFoundOldIndex = -1;

		// Handle if this was event was a quit generated by the local player
		if (curPlayerQuit) {
			// Remove any testScore in progress!
			if (TurnState >= KoreStates.TestScore) { removeTestScore(); }

			KoreStates newState = KoreStates.PreDrinkard;
			if (RoundIndex >= RoundCount) {
				newState = KoreStates.PreSobTest;
			} else if ((State[GetKey(StateTypes.RoundScores)] as List<object>).Count >= curPlayerCount) {
				newState = KoreStates.RoundDisplay;
			}
			Debug.Log("curPlayerQuit newState=" + newState);
			setTurnState(newState, GameController.Instance.NetTime.EstimatedServerTime());
		}

		// Keep track of how each remaining player got reindexed (-1 for new players)
		int[] fromIx = new int[curPlayerCount];
		// Maps each remaining player to their old index. An unmatched id takes the slot after the
		// last matched one, capped at the old last index.
		for (int curIx = 0; curIx < curPlayerCount; curIx++) {
			string id = curPlayers[curIx].ToString();
			int prevIx = 0;
			for (; prevIx < prevPlayerCount; prevIx++) { if (previousPlayers[prevIx].ToString().Equals(id)) { break; } }
			fromIx[curIx] = prevIx;
			if (prevIx < prevPlayerCount) { firstFoundOldIndex = prevIx; } else {
				Debug.LogWarning("Couldn't match player from old to new list.");
				fromIx[curIx] = Mathf.Min(prevPlayerCount - 1, firstFoundOldIndex < 0 ? curIx : firstFoundOldIndex + 1);
			}
		}
		// Make a copy of previous scores and create new array
		var stateScores = State[GetKey(StateTypes.PlayerScores)] as List<object>;
		var newPlayerScores = createEmptyList(Players.Count);
		var roundScores = State[GetKey(StateTypes.RoundScores)] as List<object>;
		var newRoundScores = new List<object>(roundScores.Count);
		var stateDrinks = State[GetKey(StateTypes.PlayerDrinks)] as List<object>;
		var newPlayerDrinks = createEmptyList(Players.Count);
		for (int i = 0; i < curPlayerCount; i++) {
			var oldIx = fromIx[i];
			newPlayerScores[i] = stateScores[oldIx]; // Strictly score only
			newPlayerDrinks[i] = stateDrinks[i]; // Drinks are reindexed, but nobody should get confused by this because the UI reindexes too.
			// Round scores are kept only for players whose old index already had one, which keeps
			// the list shorter than or equal to the players who have finished their turn.
			if (oldIx < roundScores.Count) { newRoundScores.Add(roundScores[oldIx]); }
		}
		State[GetKey(StateTypes.PlayerScores)] = newPlayerScores;
		State[GetKey(StateTypes.RoundScores)] = newRoundScores;
		State[GetKey(StateTypes.PlayerDrinks)] = newPlayerDrinks;
	}
	private void setTurnState(KoreStates newState, long stateChangeTimeMs) {
		Debug.Log("set state from " + TurnState + " to " + newState);
		// Evaluated before StateChangeTime is written, since the write would make it false.
		bool firstTime = newState == KoreStates.RoundDisplay && StateChangeTime == 0;
		KoreStates previous = TurnState;
		State[GetKey(StateTypes.TurnState)] = (int)newState;
		State[GetKey(StateTypes.StateChangeTime)] = stateChangeTimeMs;

		var switching = TurnState;
		// Pass-on tangential data
		if (switching == KoreStates.TestScore) {
			Debug.Log("AddScore.");
			if (Input.Count > 0 && STestData.Count > 0) { appendTestScore(); }
		} else if (previous == KoreStates.Drinks && SobTests == 0) {
			appendTestScore(0);
		} else if (switching == KoreStates.Drinkard) {
			// Clear skip kard list when starting this state so it is clear when to stop waiting for kard players
			var wants = SkipKardPlayers;
			wants.Clear();
		}

		if (switching == KoreStates.PreDrinkard || firstTime) {
			// Copy random drinkard (following rules)
			RensanixDB.Instance.NextDrinkard(DrinkardFlags.None, DrinkardFlags.Persistent);
			CopyDrinkardData();
		}

		// Advance roundIx on selected rounds
		if (switching == KoreStates.RoundDisplay || switching == KoreStates.FinalResults) {
			// Entering RoundDisplay for the first time must not count as a finished round.
			if (!firstTime) { State[GetKey(StateTypes.RoundIndex)] = RoundIndex + 1; }
			Debug.Log("RoundIx++ to " + RoundIndex);
			// Add round scores to player scores.
			// Do this on display round b/c this is the next turn after a player applies round score to their drinks.
			var roundAssigns = State[GetKey(StateTypes.RoundScores)] as List<object>;
			var playerScores = State[GetKey(StateTypes.PlayerScores)] as List<object>;
			for (int i = 0; i < roundAssigns.Count && i < playerScores.Count; i++) {
				playerScores[i] = Convert.ToInt32(playerScores[i]) + Convert.ToInt32(roundAssigns[i]);
			}
			// Round scores are folded into totals and then cleared, which resets TurnIndex to 0
			// for the next round.
			roundAssigns.Clear();
		}
	}
	/// <summary>
	/// Truncates toward zero. A score of 0.75 with a max of 100 gives 75.
	/// </summary>
	private void appendTestScore() { appendTestScore((int)(STestScore * MaxSTestScore)); }
	private void appendTestScore(int value) { (State[GetKey(StateTypes.RoundScores)] as List<object>).Add(value); }
	private void removeTestScore() { var list = State[GetKey(StateTypes.RoundScores)] as List<object>; list.RemoveAt(list.Count - 1); }
	private void addScore(int playerIndex, int scoreToAdd) {
		var scores = State[GetKey(StateTypes.PlayerScores)] as List<object>;
		try {
			scores[playerIndex] = Convert.ToInt32(scores[playerIndex]) + scoreToAdd;
		} catch { }
	}
	private void addSkipKardPlayer(string playerId) {
		bool containsId = false;
		foreach (var kpId in SkipKardPlayers) {
			if (containsId = (containsId || kpId.ToString().Equals(playerId))) { break; }
		}
		if (!containsId) { SkipKardPlayers.Add(playerId); }

	}
	private void addDrinks(int playerIndex, int totalDrinks) {
		var drinks = State[GetKey(StateTypes.PlayerDrinks)] as List<object>;
		drinks[playerIndex] = Convert.ToInt32(drinks[playerIndex]) + totalDrinks;
	}
	private Dictionary<string, object> getDict(DatasetTypes dataType) {
		return allGameData[GetKey(dataType)] as Dictionary<string, object>;
	}
	private List<object> createEmptyList(int size) {
		return createEmptyList(size, null);
	}
	private List<object> createEmptyList(int size, object defaultValue) {
		List<object> newList = new List<object>(size);
		for (int i = 0; i < size; i++) { newList.Add(defaultValue); }
		return newList;
	}
	/// <summary>
	/// Rules are separated by "@@". Each rule splits at its first ':' only, so "A:b:c" gives
	/// ["A","b:c"]. The result is cached on first access and not reread.
	/// </summary>
	private void parseRules() {
		if (RulesString.Length < 1) { throw new UnityException("No rules string found!"); }
		var rulesStrings = RulesString.Split(new string[] { RuleKardListSeparator }, StringSplitOptions.None);
		cachedRules = new string[rulesStrings.Length][];
		for (int i = 0; i < rulesStrings.Length; i++) {
			if ((cachedRules[i] = rulesStrings[i].Split(new char[] { ':' }, 2)).Length != 2) {
				Debug.LogError("Wrong number of texts: rule[i]=" + rulesStrings[i]);
			}
		}
	}
	static bool[] sobTestsTemp = new bool[8];
	/// <summary>
	/// Picks the enabled tests in bit order by round. For example, enabled=5 (bits 0 and 2) and
	/// RoundIndex=3 give 3%2=1, which is the second set bit, so index 2.
	/// </summary>
	private int calcCurSobTestIndex(byte sobTestsEnabled) {
		byte en = sobTestsEnabled;
		int i, testIndex;

		// Check each bit to see if enabled, and make record of 
		int enabled = 0;
		// Fills the shared static scratch array, which also holds bits from earlier calls. Every
		// entry is rewritten before use.
		for (i = 0; i < 8; i++) { if (sobTestsTemp[i] = (((en >> i) & 1) == 1)) { enabled++; } }

		// Now calculate the target index
		testIndex = RoundIndex % enabled;

		// Count up from 0 until entries are skipped appropriately to find actual index of next test type
		for (i = 0; i < 8; i++) {
			if (!sobTestsTemp[i]) { continue; }
			if (testIndex-- <= 0) { return i; }
		}

		// Normally we shouldn't reach this point. If we do, this is a logic error...
		Debug.LogError("Unknown error in GDM.calcCurSobTestIndex() (this code should be unreachable).");
		return 0;
	}
	public override string ToString() { return Json.Serialize(allGameData); }
	#endregion
}
