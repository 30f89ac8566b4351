/*
 * Plays background music from two child AudioSources, found by the names "theme" and "sobtest".
 * The choice depends on MusicState and on the turn state of GameDataMgr. Start keeps a single live
 * controller and starts the theme. Update compares this frame's flags with those saved from the
 * last frame to spot transitions, and fades the theme back up after it restarts.
 */
using UnityEngine;

class BgmController : MonoBehaviour
{
    public float VolFadeMult;
    public BgmStates MusicState;
    
    AudioSource theme, sobtest;
    bool wasSobTest, wasPlayingST;
    float themeVol;
    bool wasThemeSilent;

    static BgmController instance;

    // Use this for initialization
    void Start()
    {
        // A second controller destroys its own object, so the first one keeps playing.
        if (instance != this && instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;

        var auds = GetComponentsInChildren<AudioSource>(true);
        foreach (var audio in auds)
        {
            if (audio.gameObject.name == "theme") theme = audio;
            else if (audio.gameObject.name == "sobtest") sobtest = audio;
            else Debug.LogWarning("Unknown AudioSource in BgmController. name=" + audio.name + ", audio=" + audio.clip.name);
        }

        theme.Play();
        // The configured volume becomes the target of every later fade.
        themeVol = theme.volume;
    }

    // Update is called once per frame
    void Update()
    {
        bool isMuted = MusicState == BgmStates.Silenced;
        bool isSobTestOnly = MusicState == BgmStates.OnlySobTest || isMuted;
        bool isSobTest = GameDataMgr.Instance != null && GameDataMgr.Instance.TurnState == KoreStates.SobTest;
        bool isSlotspinning = GameDataMgr.Instance != null && GameDataMgr.Instance.TurnState > KoreStates.EvaluatingOutcomes;

        // While silenced the theme is held at zero. On the first frame after silence it jumps back
        // to full volume.
        if (isSobTestOnly || wasThemeSilent)
        {
            theme.volume = isSobTestOnly ? 0 : themeVol;
        }

        wasThemeSilent = isSobTestOnly;

        if (isMuted) return;

        // The fade rises by VolFadeMult per second; with 0.5 it goes from 0 to 1 in two seconds.
        if (!isSobTestOnly && theme.volume < themeVol && theme.isPlaying) theme.volume = Mathf.Min(themeVol, theme.volume + Time.deltaTime * VolFadeMult);

        // On entering SobTest the theme is paused and the sobtest track starts.
        if (wasSobTest != isSobTest)
        {
            if (!wasSobTest)
            {
                theme.Pause();
                sobtest.Play();
            }
        }
        else if (sobtest.isPlaying != wasPlayingST)
        {
            Debug.Log("PLAY theme.");
            theme.Play();
            theme.volume = 0;
        }
        else if (sobtest.isPlaying && isSlotspinning)
        {
            Debug.Log("STOP sob. PLAY theme.");
            sobtest.Stop();
            theme.PlayDelayed(0.02f);
            theme.volume = 0;
        }

        // These saved flags let the next frame detect changes.
        wasPlayingST = sobtest.isPlaying;
        wasSobTest = isSobTest;
    }
}
