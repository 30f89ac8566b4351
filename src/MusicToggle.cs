/// <summary>
/// Restores the stored music on/off state on its first Update; on each later re-enable it flips
/// that state and saves it, unless it is the local player's SobTest turn.
/// </summary>
internal class MusicToggle
: UnityEngine.MonoBehaviour
{
	public UVAnimationFrame Anim;

	public BgmController Bgm;

	private bool firstRun = true;

	private void Update()
	{
		bool isPlaying;
		if (this.firstRun)
		{
			BgmStates storedState = (BgmStates)UnityEngine.PlayerPrefs.GetInt("bgm", (int)this.Bgm.MusicState);
			isPlaying = (storedState == BgmStates.Playing);
			this.Bgm.MusicState = storedState;
			this.Anim.FrameX = ((!isPlaying) ? 1 : 0);
		}
		else if (GameDataMgr.Instance == null || !GameDataMgr.Instance.IsLocalTurn || GameDataMgr.Instance.TurnState != KoreStates.SobTest)
		{
			// Frame 0 marks playing, so a playing track switches to frame 1 and becomes Silenced.
			isPlaying = (this.Anim.FrameX == 0);
			this.Anim.FrameX = ((!isPlaying) ? 0 : 1);
			this.Bgm.MusicState = ((!isPlaying) ? BgmStates.Playing : BgmStates.Silenced);
			UnityEngine.PlayerPrefs.SetInt("bgm", (int)this.Bgm.MusicState);
			UnityEngine.PlayerPrefs.Save();
		}
		this.Anim.FrameY = 0;
		this.firstRun = false;
		// Disabling stops further Updates, so each enable does exactly one step.
		base.enabled = false;
	}
}
