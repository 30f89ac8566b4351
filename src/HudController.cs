/*
 * Builds and animates a scrolling HUD list of players and a ruler of rounds. Each frame, Update
 * copies counts, scores and names from GameDataMgr while TurnState is before PreGameWon, and
 * rebuilds entries and ruler when the player or round count changes. It then eases listPos toward
 * the current turn. updateHudPositions stacks entries down from listPos and wraps low ones to the
 * top, and updateRoundTicker scrolls the ruler in step. A click opens the name changer unless it
 * is the local player's SobTest turn.
 */
using UnityEngine;

class HudController : MonoBehaviour {

	// -- Stuff dict during editing process

	public MeshRenderer RoundDividerLine;
	public PlayerEntryObject EntryPrefab;
	public MeshRenderer TurnTickLine;
	public TextMesh RoundDisplayMeshPrefab;

	public float EntrySpacing;
	public float EntryWrapCutoff;
	public float LineXOffset;
	public float PlayerIncrementTime;
	public float MinRoundSpacing;
	public float MaxRoundSpacing;

	public Vector2 RoundDigitOffset;
	public Vector2 TurnTickOffset;

	// -- game data

	public int PlayerCount;
	public int RoundCount;
	public int RoundTurnIndex;
	public GameDataMgr GDM;

	// -- appearance data

	public PlayerEntryObject[] HudPlayers { get; private set; }

	float turnSpacing;
	float listPos = -.1f;

	GameObject line;
	GameObject turnDisp;
	GameObject playersRoot;
	int lastRoundCount = -1;
	TextMesh[] digitsMesh;
	int lowScore;

	bool startedEnabled;

	/// <summary>
	/// Gives the turn within the round. For example, RoundTurnIndex 7 with 3 entries gives 1, and
	/// no entries give 0.
	/// </summary>
	public int TurnIndex { get { return HudPlayers.Length <= 0 ? 0 : RoundTurnIndex % HudPlayers.Length; } }

	#region Name Changer
	public GameObject NameChangePrefab;
	GameObject curNameChanger;
	public bool IsChangingName { get { return curNameChanger != null; } }
	#endregion

	void Start() {
		// The collider's initial state is kept so that Update can switch it off while a name
		// changer exists and restore it afterwards.
		startedEnabled = GetComponent<Collider>().enabled;
	}

	/// <summary>
	/// Rebuilds the ruler under a new RoundDigits object. Each round gets a digit label ("F" for
	/// the final one), one divider and playerCount-1 ticks, all turnSpacing apart, and a closing
	/// divider follows the last round.
	/// </summary>
	void setupRounds() {
		if (turnDisp != null) {
			Destroy(turnDisp);
		}
		int rounds = RoundCount;
		// With no rounds or no entries, the old ruler is removed and lastRoundCount stays
		// unchanged, so Update calls this again on later frames.
		if (rounds <= 0 || HudPlayers.Length <= 0)
			return;
		Debug.Log("Setup hud rounds="+rounds);
		lastRoundCount = rounds;
		digitsMesh = new TextMesh[rounds];
		turnDisp = new GameObject("RoundDigits");
		turnDisp.transform.parent = transform;

		int playerCount = HudPlayers.Length;
		// Spacing per turn shrinks as players are added. The lerp factor (playerCount-1)/11
		// reaches 1 at 12 players. For example, 4 players with Min 1 and Max 2 give 0.25 ×
		// lerp(1,2,3/11) ≈ 0.318.
		turnSpacing = (1f/playerCount) * Mathf.Lerp(MinRoundSpacing, MaxRoundSpacing, Mathf.Min((playerCount-1) / 11f, 1f));

		float lineScaleY = (2f/Screen.height);
		for (int i=0; i < rounds; i++) {
			TextMesh round = GameObject.Instantiate(RoundDisplayMeshPrefab.gameObject).GetComponent<TextMesh>();
			round.text = i < rounds-1 ? (i+1)+"" : "F";
			digitsMesh[i] = round;
			Transform roundTr = round.transform;
			roundTr.parent = turnDisp.transform;

			// Each round spans playerCount turns, so round i starts i·playerCount·turnSpacing
			// below the origin.
			float y = -(i * turnSpacing * playerCount);

			roundTr.position = transform.position + (Vector3)RoundDigitOffset
				+ Vector3.up * (y + 0.5f*turnSpacing);

			// NOTE: use font size / texture height to determine how many digits can be displayed
			// so far, anything bigger than 99 doesn't work well, but if it starts with 3 digits
			// it is no longer centered. The font was designed with these offset already in mind.
			// NOTE: Yes, this can be calculated. I'm just doing it by hand.
			if (i >= 9) {
				round.characterSize *= .8f;
				roundTr.position += Vector3.left * .01f;
				if (i >= 99) {
					round.characterSize *= .8f;
					roundTr.position += Vector3.left * .01f;
				}
			}

			for (int j=0; j < playerCount; j++) {
				var linePrefab = j == 0 ? RoundDividerLine : TurnTickLine;
				var line = GameObject.Instantiate(linePrefab.gameObject).transform;
				line.gameObject.name = "r"+(i+1)+"t"+(j+1);
				line.localScale = new Vector3(line.localScale.x, lineScaleY * 2f, 1f);
				if (j == 0) { // round lines need to be a little longer than turn ticks
					// Dividers take the tick's width and then double the whole scale, so they
					// stand out from ticks.
					line.localScale = new Vector3(TurnTickLine.transform.localScale.x, lineScaleY * 2f, 1f) * 2;
				}
				// Lines are shifted left by half their width and sit (j-0.5) turns below the round
				// start, so j=0 lies half a turn above it.
				line.position = transform.position + (Vector3)TurnTickOffset
					+ new Vector3(-line.localScale.x/2, (y - (j - 0.5f) * turnSpacing), 0);
				line.parent = turnDisp.transform;
			}
		}

		Transform lastLine = GameObject.Instantiate(RoundDividerLine.gameObject).transform;
		// The closing divider sits below the final round at the same half-turn offset.
		float lastRoundHeight = -(rounds * turnSpacing * playerCount);
		lastLine.gameObject.name = "line-last";
		lastLine.localScale = new Vector3(TurnTickLine.transform.localScale.x, lineScaleY * 2f, 1f) * 2;
		lastLine.position = transform.position + (Vector3)TurnTickOffset
			+ new Vector3(-lastLine.localScale.x/2, (lastRoundHeight + 0.5f * turnSpacing), 0);
		lastLine.parent = turnDisp.transform;

	}

	/// <summary>
	/// Replaces all entries with PlayerCount fresh ones named "Player n" with score 0 under a new
	/// root. updateData overwrites the names and scores later.
	/// </summary>
	void setupPlayers() {
		if (playersRoot != null) {
			Destroy(playersRoot);
		}
		playersRoot = new GameObject("PlayerEntries("+PlayerCount+")");
		playersRoot.transform.parent = transform;

		HudPlayers = new PlayerEntryObject[PlayerCount];
		for (int i=0; i < PlayerCount; i++) {
			string name = "Player "+(i+1);
			HudPlayers[i] = GameObject.Instantiate(EntryPrefab.gameObject).GetComponent<PlayerEntryObject>();
			HudPlayers[i].gameObject.name = "Entry="+name;
			HudPlayers[i].Name = name;
			HudPlayers[i].Score = 0;
			HudPlayers[i].transform.parent = playersRoot.transform;
		}
	}

	void OnMouseDown() {
		GameDataMgr gdm = GameDataMgr.Instance;
		bool inTest = (gdm != null && gdm.TurnState == KoreStates.SobTest && gdm.IsLocalTurn);
		if (NameChangePrefab != null && !inTest) {
			curNameChanger = GameObject.Instantiate(NameChangePrefab);
		}
	}

	void Update() {
		// The marker line is created on first use, and updateHudPositions places it.
		if (line == null) {
			(line = GameObject.Instantiate(RoundDividerLine.gameObject)).transform.parent = transform;
		}

		// Game data is pulled only before PreGameWon, so counts and scores stop changing from then
		// on.
		if (GDM != null && GDM.TurnState < KoreStates.PreGameWon) {
			updateData();
		}

		GetComponent<Collider>().enabled = startedEnabled && curNameChanger == null;

		// A changed player count rebuilds the entries first, then the ruler that depends on their
		// count, then the positions.
		if (HudPlayers == null || HudPlayers.Length != PlayerCount) {
			setupPlayers();
			setupRounds();
			updateHudPositions();
		}
		if (RoundCount != lastRoundCount) {
			setupRounds();
		}
		updateRoundTicker();
		updateLeaders();


		bool updPlayers = false;
		for (int i=0; i < HudPlayers.Length; i++) {
			updPlayers |= HudPlayers[i].NeedsRefresh;
		}

		// Nothing moves once listPos equals the turn index and no entry needs a refresh.
		if (listPos == TurnIndex && !updPlayers) {
			return;
		}
		// When the turn wraps back, listPos is shifted down by the entry count so that it keeps
		// scrolling forward. For example, 3 with 4 entries becomes -1 and then rises to 0.
		if (TurnIndex < listPos) {
			listPos = -(HudPlayers.Length - listPos);
		}
		// Advances one entry per PlayerIncrementTime seconds, never past TurnIndex.
		listPos = Mathf.Min(TurnIndex, listPos + Time.deltaTime/PlayerIncrementTime);
		updateHudPositions();
	}


	/// <summary>
	/// Gives every entry the lowest score among all entries. Starting from int.MaxValue means any
	/// score lowers it.
	/// </summary>
	void updateLeaders() {
		bool someoneHasScored = false;
		lowScore = int.MaxValue;
		for (int i=0; i < HudPlayers.Length; i++) {
			someoneHasScored |= HudPlayers[i].Score > 0;
			lowScore = Mathf.Min(lowScore, HudPlayers[i].Score);
		}
		for (int i=0; i < HudPlayers.Length; i++) {
			HudPlayers[i].LowestScore = lowScore;
		}
	}

	void updateData() {
		if (GDM == null)
			return;
		try {
			// RoundCount is kept one above GDM.RoundCount. An exception while reading it is logged
			// and the rest of the update is skipped.
			RoundCount = GDM.RoundCount+1;
		} catch {
			Debug.LogError("Error for gdm="+GDM);
			return;
		}
		var players = GDM.Players;
		int count = players.Count;
		PlayerCount = count;
		// Flattens round and turn into one index. For example, round 2, turn 1 with 4 players
		// gives 9.
		RoundTurnIndex = GDM.RoundIndex * count + GDM.TurnIndex;
		if (HudPlayers != null) {
			int i = 0;
			// Only indices present in both lists are written. updateLeaders, run later in the same
			// Update, sets LowestScore again from the entries' scores.
			int sc = GDM.CalcLowestScore(false);
			for (; i < count && i < HudPlayers.Length; i++) {
				HudPlayers[i].Score = GDM.GetScore(i);
				HudPlayers[i].LowestScore = sc;
				HudPlayers[i].Name = players[i].ToString();
			}
		}
	}

	void updateRoundTicker() {
		// With no players there is no ticker to move.
		if (turnDisp == null || HudPlayers.Length <= 0)
			return;
		Vector3 newPos = turnDisp.transform.position;

		int playerCount = HudPlayers.Length;

		// The ruler rises by the turns of completed rounds plus the animated listPos. For example,
		// RoundTurnIndex 9 with 4 players and listPos 1 gives (8+1)·turnSpacing.
		newPos.y = ((RoundTurnIndex / playerCount) * playerCount
			+ listPos) * turnSpacing;

		turnDisp.transform.position = newPos;
	}

	void updateHudPositions() {
		int count = HudPlayers.Length;
		if (count < 1) // avoid infinite recursion and / 0
			return;
		int ti = TurnIndex % HudPlayers.Length;
		Vector3 v;
		Transform player;
		// y = 0 marks the top, beyond which positions are wrapped
		v = HudPlayers[0].transform.position;
		player = HudPlayers[0].transform;
		// The first entry is placed from listPos, and each later entry sits one EntrySpacing below
		// its predecessor.
		v = new Vector3(v.x, (listPos+.25f)*EntrySpacing, v.z);
		player.position = v;
		
		for (int i=1; i < count; i++) {
			v = HudPlayers[i].transform.position;
			v.y = HudPlayers[i-1].transform.position.y - EntrySpacing;
			// An entry below -EntryWrapCutoff moves up by the full list height, e.g. by
			// 4·EntrySpacing with 4 entries.
			if (v.y < -EntryWrapCutoff)
				v.y += count * EntrySpacing; // displace this item to top of list
			HudPlayers[i].transform.position = v; // do it all at once instead of constantly refertencing HudPlayers[i].transform
		}

		// While the last entry is still inside the band, entries from index 0 onward move down by
		// a full list height. This stops at the current turn's entry, or once the running lastY
		// passes the cutoff.
		float lastY = HudPlayers[count-1].transform.position.y;
		if (lastY < EntrySpacing && lastY > -EntryWrapCutoff) {
			for (int i=count; lastY > -EntryWrapCutoff; i++) {
				if (i%count == ti)
					break;
				HudPlayers[i%count].transform.position += Vector3.down * EntrySpacing * count; // displace this item to top of list
				lastY -= EntryWrapCutoff;
			}
		}

		// The marker line sits half an entry above the first entry, shifted by LineXOffset.
		line.transform.position = HudPlayers[0].transform.position + new Vector3(LineXOffset, EntrySpacing*.5f, 0);
	}

}
