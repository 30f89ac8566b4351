/*
 * Shows the current drink card with a timer, then slides it out. Start sorts the two title meshes
 * so the brighter one is colored, and plays the sounds. Update loads title, text and flags from
 * RensanixDB once a title is ready, fills in the player name and drink counts, and colors the
 * title by flag. The first Update with a positive Duration starts KardTimer; later frames clamp
 * the timer, show it once under EnableTimerAtTime, and begin the slide-out so it matches the time
 * left.
 */
using UnityEngine;

public class RensaNixcreenController : MonoBehaviour
{
	public const string DrinkStr = "take {0} drink{1}";

	public string Title;
	public string Text;
	public float Duration;
	public float EnableTimerAtTime;
	public AudioClip Paper;
	public AudioClip Bell;
	public AudioClip Intro;
	public Color PermanentColor;
	public Color DangerousColor;
	public Color TimedColor;
	public Color NormalColor;
	public TimerAction KardTimer;

	/// <summary>
	/// Name text put in place of "[P]"; DGameScreen sets it to the current player's id.
	/// </summary>
	public string PStr = "the person who drew this card";

	TextMesh titleMesh0, titleMesh1;
	WordWrapper textWrapper;
	SlideAnimation anim;
	bool timerInit;

	void Awake()
	{
		Title = Text = string.Empty;
	}

	bool IsTimedKard
	{
		get { return (RensanixDB.Instance.CurrentFlags & DrinkardFlags.TimedDrink) != 0; }
	}

	internal void SkipKardTimer()
	{
		if (KardTimer != null) {
			// Shortens the timer to at most 2.25 seconds left, leaving longer-timed cards and
			// shorter remainders as they are.
			KardTimer.TimeRemaining = Mathf.Min(KardTimer.TimeRemaining, 2.25f);
		}
	}

	void Start()
	{
		foreach (Transform t in transform) {
			if (t.gameObject.name.StartsWith("title")) {
				if (titleMesh0 == null) {
					titleMesh0 = t.GetComponent<TextMesh>();
				} else {
					titleMesh1 = t.GetComponent<TextMesh>();
				}
			} else if (t.gameObject.name == "text") {
				textWrapper = t.GetComponent<WordWrapper>();
			}
		}
		Color col0 = titleMesh0.color;
		Color col1 = titleMesh1 == null ? col0 : titleMesh1.color;
		// After the swap titleMesh0 is the mesh with the larger color sum, and it is the one
		// recolored by card flags.
		if (col0.r+col0.g+col0.b < col1.r+col1.g+col1.b) {
			TextMesh swapper = titleMesh0;
			titleMesh0 = titleMesh1;
			titleMesh1 = swapper;
		}
		titleMesh0.color = NormalColor;
		anim = GetComponent<SlideAnimation>();

		if (Bell != null) {
			SfxMgr.Inst.Play(Bell, 1f);
		}
		if (Paper != null) {
			SfxMgr.Inst.Play(Paper, 1f);
		}
	}

	void Update()
	{
		if (string.IsNullOrEmpty(Title) || string.IsNullOrEmpty(Text)) {
			if (!string.IsNullOrEmpty(RensanixDB.Instance.CurrentTitle)) {
				Debug.Log("Getting title and text!");
				Title = RensanixDB.Instance.CurrentTitle;
				Text = RensanixDB.Instance.CurrentText;
				ReplaceNameText(ref Text, PStr);
				int drinkMult = GameDataMgr.Instance != null ? GameDataMgr.Instance.DrinkMultiple : HostSetupMenu.DrinkMultiple;
				FormatDrinksText(ref Text, drinkMult);

				DrinkardFlags flags = RensanixDB.Instance.CurrentFlags;
				// Flags are checked in priority order: Permanent, then TimedDrink, then
				// DangerWarning.
				if ((flags & DrinkardFlags.Permanent) > 0) {
					titleMesh0.color = PermanentColor;
				} else if ((flags & DrinkardFlags.TimedDrink) > 0) {
					titleMesh0.color = TimedColor;
				} else if ((flags & DrinkardFlags.DangerWarning) > 0) {
					titleMesh0.color = DangerousColor;
				} else {
					titleMesh0.color = NormalColor;
				}
			}
		}
		if (titleMesh0 != null) {
			titleMesh0.text = Title;
		}
		if (titleMesh1 != null) {
			titleMesh1.text = Title;
		}
		textWrapper.Text = "    "+Text;

		if (Duration > 0f && KardTimer != null && !timerInit) {
			timerInit = true;
			KardTimer.TimeRemaining = Duration;

			// Only timed cards pulse. Setting EnableTimerAtTime to the full Duration makes their
			// timer visible from the start.
			PulseScaleAnimation pulse = !IsTimedKard ? null : KardTimer.GetComponent<PulseScaleAnimation>();
			if (pulse != null) {
				pulse.enabled = true;
				EnableTimerAtTime = Duration;
			}
		} else if (KardTimer != null) {
			updateTime();
		}
	}

	void updateTime()
	{
		// The timer is kept from exceeding Duration, and its renderer shows only at or below
		// EnableTimerAtTime.
		float timeRem = KardTimer.TimeRemaining = Mathf.Min(KardTimer.TimeRemaining, Duration);
		if (KardTimer.GetComponent<Renderer>() != null) {
			KardTimer.GetComponent<Renderer>().enabled = timeRem <= EnableTimerAtTime;
		}

		if (anim == null) {
			return;
		}

		// With the slide at rest and the time left at or under OutTime, OutTime is set to the time
		// left so the slide-out lasts as long as the timer. Timed cards ring the bell when it
		// completes.
		if (anim.SlidePos == 0 && timeRem <= anim.OutTime) {
			bool isTimed = IsTimedKard;
			anim.OutTime = timeRem;
			SfxMgr.Inst.Play(Paper, 1f);
			anim.StartSlideOut(false, delegate(SlideAnimation a) {
				if (isTimed && Bell != null) {
					SfxMgr.Inst.Play(Bell, 1f);
				}
				Destroy(gameObject);
			});
		}
	}

	internal static void ReplaceNameText(ref string target, string replace)
	{
		string namestr = "[P]";
		string formatter = "{0}";

		// A name containing a space that opens the text is capitalized. "[P] drinks" with "the
		// person who drew this card" becomes "The person who drew this card drinks"; later "[P]"
		// tokens keep the name as given.
		if (target.StartsWith(namestr) && replace.IndexOf(' ') > 0) {
			target = string.Format(formatter, replace.Substring(0, 1).ToUpperInvariant()+replace.Substring(1))+target.Substring(namestr.Length);
		}
		target = target.Replace(namestr, string.Format(formatter, replace));
	}

	internal static void FormatDrinksText(ref string target, int drinkMult)
	{
		int kInd = target.IndexOf("[DK");
		// Each "[DKn]" token becomes a drink phrase. With drinkMult 3, "[DK2]" becomes "take 6
		// drinks"; a trailing f ignores the multiplier, so "[DK2f]" gives "take 2 drinks"; "[DK]"
		// or an unparsable count gives at least "take 1 drink".
		while (kInd < target.Length && kInd >= 0) {
			int kEnd = target.IndexOf(']', kInd);
			// A token with no closing bracket, or a closing bracket more than 10 characters on,
			// stops all processing.
			if (kEnd < 0 || kEnd-kInd > 10) {
				Debug.Log("Error processing text="+target+", i="+kInd);
				break;
			}

			int parsed;
			bool fixed1 = false;
			string parse = target.Substring(kInd+3, kEnd-(kInd+3));
			if (string.IsNullOrEmpty(parse)) {
				parsed = 0;
			} else {
				if (fixed1 = parse[parse.Length-1] == 'f') {
					parse = parse.Substring(0, parse.Length-1);
				}
				if (!int.TryParse(parse, out parsed)) {
					Debug.Log("Parse error for text="+target+", i="+kInd);
				}
			}
			parsed = Mathf.Max(1, parsed * (fixed1 ? 1 : drinkMult));

			string s2 = target.Substring(0, kInd);
			string s3 = target.Substring(kEnd+1);
			target = s2+string.Format(DrinkStr, parsed, parsed == 1 ? string.Empty : "s")+s3;
			// The search resumes at the replaced spot, since the inserted phrase holds no "[DK".
			kInd = target.IndexOf("[DK", kInd);
		}
	}
}
