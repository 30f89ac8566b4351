/// <summary>
/// This script determines timings on SougenTest events during the course of a game,
/// Including drink-dependent difficulty (possibly variable sobriety between players).
/// </summary>
internal class STestController : UnityEngine.MonoBehaviour
{
	public UnityEngine.Renderer WatchingPlayerDisplay;
	public float DisplayBlinksPerSecond;
	public UnityEngine.TextMesh DrinksDisplayOutput;

	public STestBehaviour[] testScripts;

	bool runningDisplay = false;

	public GameDataMgr GDM { get { return GameDataMgr.Instance; } }
	public int MaxScore { get { return GDM == null ? 100 : GDM.MaxSTestScore; } }
	public bool IsLocalTurn { get { return GDM == null || GDM.IsLocalTurn; } }

	readonly System.Collections.Generic.List <float> vals = new System.Collections.Generic.List<float>();
	float[] temp = Utilities.FloatArr0;

	public float GetSyncVal(int index)
	{
		// Unset slots read as 0 rather than throwing.
		return index >= vals.Count ? 0f : vals[index];
	}

	public void SetSyncVal(int index, float value)
	{
		// The list grows on demand, so slot indices can be written in any order.
		while (vals.Count <= index)
			vals.Add(0f);
		vals[index] = value;
	}

	/// <summary>
	/// ONLY ONE STest object should be active at once.
	/// </summary>
	internal static STestController CurrentSTest { get; private set; }
	internal Drunkifier[] Drunkifiers { get; private set; }

	/// <summary>
	/// Computes the difficulty of the Sougen Test upon Awake/initialization,
	/// since there may be different competitors differing in their sobriety.
	/// </summary>
	private int calculateDifficulty()
	{
		float difficulty = 0;

		int xval = GDM == null ? 0 : GDM.RoundIndex;
		int xmax = GDM == null ? 1 : UnityEngine.Mathf.Min(9, GDM.RoundCount);
		// Round progress adds 0 to 5, and the scale stops growing after round 9. For example,
		// round 3 of 6 adds 2.5.
		difficulty += 5*xval/(float)xmax;

		// Drinks add the floor of sqrt(1+n). For example, 8 drinks add 3.
		if (DrinkScreenMethods.Inst != null && !"0".Equals(DrinkScreenMethods.Inst.DrinkCountDisplay.text))
		{
			int drinkCount = DrinkScreenMethods.Inst.GetDrinks();
			difficulty += (int)UnityEngine.Mathf.Sqrt(1+drinkCount);
		}

		int lowScore = GDM == null ? -1 : GDM.CalcLowestScore(false);
		if (lowScore >= 0 && GDM.Players.Count > 1)
		{
			int myIndex = GDM.GetPlayerIndex(GDM.CurrentPlayerId);
			int myScore = GDM.GetScore(myIndex);
			float diff = myScore - lowScore;
			// The player in last place gets +3, and leaders get 1 point easier per 40 points of
			// lead.
			if (diff <= 0)
				difficulty += 3;
			else
				difficulty -= diff/40;
		}
		// The result is clamped to 0..25 and truncated.
		return (int)UnityEngine.Mathf.Clamp(difficulty, 0, 25);
	}

	#region Object Initialization.

	private void Awake()
	{
		CurrentSTest = this;

		// Including inactive children means disabled test scripts still get their controller link.
		testScripts = GetComponentsInChildren<STestBehaviour>(true);
		foreach (STestBehaviour t in testScripts)
			t.STController = this;

		var root = transform.root;
		Drunkifiers = root.GetComponentsInChildren <Drunkifier>(true);

		int difficulty = calculateDifficulty();
		// Without a game manager, the Drunkifiers keep their own difficulty values.
		if (GDM != null)
			foreach (Drunkifier drunk in Drunkifiers)
				drunk.Difficulty = difficulty;

		setupObserveDisplay();

		// The catch swallows any failure, for example when no ad controller exists yet.
		if (IsLocalTurn)
		try { GoogAdController.Instance.BannerHide(); }
		catch {}

		if (DrinksDisplayOutput != null)
		{
			// Without a game manager, a random count 0..9 is shown so the scene works standalone.
			int count = GDM != null ? GDM.GetDrinks(GDM.TurnIndex) : UnityEngine.Random.Range(0, 10);
			DrinksDisplayOutput.text = count + string.Empty;
		}
	}

	#endregion Object Initialization.

	#region Monobehaviour Functions.

	/// <summary>
	/// Check if a LocalPlayer TurnState has just expired. If so, kill the object.
	/// Otherwise, update sync variables between STest children.
	/// </summary>
	private void Update()
	{
		bool gdmNonNull = GDM != null;
		// A turn state earlier than SobTest means the turn has moved on, so this minigame tears
		// itself down and restores the banner.
		if (gdmNonNull && GDM.TurnState < KoreStates.SobTest)
		{
			Destroy(gameObject);
			if (IsLocalTurn)
			{
				try
				{
					GoogAdController.Instance.BannerUnhide();
				}
				catch (System.Exception e)
				{
					UnityEngine.Debug.Log("AdController exception while STController was trying to resync state.");
					UnityEngine.Debug.LogException(e);
				}
			}
			return;
		}

		if (gdmNonNull)
			updateDataSync();
	}

	private void updateDataSync()
	{
		bool syncout = GDM.IsLocalTurn;

		var data = GDM.STestData;
		// Padding vals to the incoming dataset size keeps the reads below in range.
		while (vals.Count < data.Count)
			vals.Add(0f);
		if (syncout)
		{
			// The scripts write into vals first, then the values are copied to an array for
			// sending.
			foreach (var t in testScripts)
				t.SyncWrite();
			if (temp.Length != vals.Count)
				temp = new float[vals.Count];
			for (int i = 0; i < temp.Length; i++)
				temp[i] = vals[i];
			UnityEngine.Debug.Log(Utilities.Print(temp));

			GDM.SetInput(GameController.Instance.NetTime.EstimatedServerTime(), temp);
		}
		else
		{
			// The remote player's values overwrite local ones before the scripts read them.
			for (int i = 0; i < data.Count; i++)
				vals[i] = System.Convert.ToSingle(data[i]);

			foreach (var t in testScripts)
				t.SyncRead();
		}
	}

	#endregion Monobehaviour Functions.

	#region Start of game - show active player.

	private void setupObserveDisplay()
	{
		if (GDM != null && !GDM.IsLocalTurn)
		{
			WatchingPlayerDisplay.gameObject.SetActive(true);

			UnityEngine.TextMesh[] tms = WatchingPlayerDisplay.GetComponentsInChildren<UnityEngine.TextMesh>();
			string playerName = GDM == null ? "No one" : GDM.CurrentPlayerId;
			foreach (UnityEngine.TextMesh tm in tms)
			{
				string s = tm.text;
				// Each text mesh's own text is the format string, and {0} gets the active player's
				// id.
				tm.text = string.Format(s, playerName);
			}
		}
		else
		{
			WatchingPlayerDisplay.gameObject.SetActive(false);
		}
	}

	#endregion Start of game - show active player.
}
