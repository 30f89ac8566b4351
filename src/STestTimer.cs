/// <summary>
/// Times one minigame round: a countdown from CountdownT0, then a moving dash marker until
/// ScoreDelayT1, then a score that rises until TimeoutT2 or until TimeCompleted is set. SyncWrite
/// and SyncRead pass the score and TimeCompleted through STController slots 0 and 1, so a watching
/// client mirrors the local player. After completion the score blinks for three seconds. An
/// analytics event is then sent on the local turn, and the whole minigame object is destroyed.
/// </summary>
internal class STestTimer : STestBehaviour
{
	public float CountdownT0;	//	From level load.
	public float ScoreDelayT1;
	public float TimeoutT2;

	public UnityEngine.TextMesh ScoreDisplay;

	public UnityEngine.TextMesh CountdownDisplay;
	public float CdDigitMinScale, CdDigitMaxScale;

	internal float CurTime = 0;
	internal float TimeCompleted = 0;	//	If >0, indicates ending soon.
	internal float Score01
	{
		get
		{
			float range = TimeoutT2 - ScoreDelayT1;
			// Once TimeCompleted is set, it freezes the score. For example, with T1=1 and T2=5, a
			// time of 3 gives 0.5.
			float t = TimeCompleted <= 0 ? CurTime : TimeCompleted;
			return UnityEngine.Mathf.Clamp01((t - ScoreDelayT1)/range);
		}
		set
		{
			float range = TimeoutT2 - ScoreDelayT1;
			float lerp = UnityEngine.Mathf.Clamp01(value);
			// This is the inverse of the getter, except that 0 maps to CurTime 0 rather than to
			// ScoreDelayT1.
			CurTime = lerp <= 0f ? 0f : ScoreDelayT1 + lerp*range;
		}
	}
	internal bool TimingComplete { get { return TimeCompleted > 0; } }

	internal override void SyncWrite()
	{
		// The score is truncated to thousandths, so 0.12345 is sent as 0.123.
		int intSc = (int)(1000 * Score01);
		float score01 = intSc/1000f;
		STController.SetSyncVal(0, score01);
		STController.SetSyncVal(1, TimeCompleted);
	}
	internal override void SyncRead()
	{
		Score01 = STController.GetSyncVal(0);
		TimeCompleted = STController.GetSyncVal(1);
	}

	private float endingCD = 3;

	float scale;
	UnityEngine.Vector3 initPos;

	private void Start()
	{
		if (ScoreDisplay == null)
			ScoreDisplay = GetComponent<UnityEngine.TextMesh>();
		scale = ScoreDisplay.characterSize;
		initPos = ScoreDisplay.transform.position;
	}

	private void Update()
	{
		if (TimingComplete)
		{
			updateRunningScore();
			updateEnding();
			return;
		}
		if (updateCountdown())
			return;

		CurTime += UnityEngine.Time.deltaTime;
		if (CurTime < ScoreDelayT1)
		{
			updatePrescoringText();
			return;
		}
		else if (CurTime >= TimeoutT2)
			TimeCompleted = CurTime = TimeoutT2;

		updateRunningScore();
	}

	private void updateRunningScore()
	{
		// Zero-padded to three digits, so 0.05 of 100 gives "005".
		string s = (int)(Score01*STController.MaxScore) + "";
		while (s.Length < 3)
			s = '0'+s;

		ScoreDisplay.text = s;
		ScoreDisplay.characterSize = scale;
	}

	private void updatePrescoringText()
	{
		// ind runs from 0 to 8 over the delay, so the marker cycles three times.
		int ind = (int)(9f*CurTime/ScoreDelayT1);
		ScoreDisplay.text = string.Empty;
		for (int i = 0; i < 3; i++)
			ScoreDisplay.text += (i == ind % 3 ? '˗' : '-') + (i < 2 ? " " : string.Empty);
		ScoreDisplay.characterSize = scale*.9f;
	}

	private bool updateCountdown()
	{
		bool active0 = CountdownT0 >= 0 || CountdownDisplay.gameObject.activeSelf;
		if (!active0)
			return false;
		// A CountdownT0 of 2.4 shows "3", scaled by its fraction 0.4. The frame it goes negative
		// hides the display, and scoring starts the frame after.
		if ((CountdownT0 -= UnityEngine.Time.deltaTime) >= 0)
		{
			CountdownDisplay.text = (int)CountdownT0 + 1 + string.Empty;
			CountdownDisplay.transform.localScale = UnityEngine.Vector3.one*UnityEngine.Mathf.Lerp(CdDigitMinScale, CdDigitMaxScale, CountdownT0 - (int)CountdownT0);

			ScoreDisplay.text = "- - -";
			ScoreDisplay.characterSize = scale*.9f;
		}
		else
			CountdownDisplay.gameObject.SetActive(false);
		return true;
	}

	private void updateEnding()
	{
		ScoreDisplay.characterSize = scale;
		if (TimingComplete && Score01 <= 0)
			ScoreDisplay.text = "000";
		// Off-screen for the first quarter of each second counted down, which makes the score
		// blink.
		bool hidden = endingCD - (int)endingCD > .75f;
		ScoreDisplay.transform.position = hidden ? new UnityEngine.Vector3(0,100,100) : initPos;

		if ((endingCD -= UnityEngine.Time.deltaTime) <= 0)
		{
			if (GameDataMgr.Instance != null && GameDataMgr.Instance.IsLocalTurn)
			{
				string eventName = STController.gameObject.name;
				int difficulty = STController.Drunkifiers.Length < 1 ? 0 : STController.Drunkifiers[0].Difficulty;
				var eventParams = new System.Collections.Generic.Dictionary<string, object>();
				eventParams.Add("difficulty", "d" + difficulty);
				eventParams.Add("score", Score01*100f);

				UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventParams);
			}
			UnityEngine.Object.Destroy(STController.gameObject); // Destroy the minigame object.
		}
	}
}
