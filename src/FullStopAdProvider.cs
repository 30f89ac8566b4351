/*
 * Base class for an ad source, run as a small state machine. Awake sets State to NeedsReload and,
 * unless DisableAutoReload is set, starts loading. Loading calls OnBeginLoad once, then polls
 * OnUpdateLoad LoadUpdsPerSec times a second until it reports loaded or failed, or until
 * LoadFailureTimeoutSecs of real time pass. Success sets Ready. Failure waits LoadFailSleepSecs
 * and resets, which retries the load. Show runs the subclass's OnShow only from Ready, then
 * returns to Ready, or resets when ResetAfterShowing is set.
 */
using System.Collections;
using UnityEngine;

public abstract class FullStopAdProvider : MonoBehaviour {

	public string ProviderApiKey;
	public bool DisableAutoReload = false;
	public bool ResetAfterShowing;

	public float LoadFailureTimeoutSecs;
	public float LoadFailSleepSecs;

	protected int LoadUpdsPerSec = 2;


	public FSAStates State { get; private set; }

		
	void Awake() {
		Reset();
	}

	public void Reload() {
		// A second load coroutine is not started while one is running.
		if (State != FSAStates.Loading) {
			StartCoroutine(load());
		}
	}
	
	public void Show() {
		if (State != FSAStates.Ready) {
			Debug.LogError("Could not Show ad. State="+State);
		} else {
			StartCoroutine(show());
		}
	}

	protected void Reset() {
		if (State == FSAStates.Loading)
			throw new UnityException("Cannot call OnReset while State="+State);
		State = FSAStates.NeedsReload;
		if (!DisableAutoReload)
			Reload();
	}


	IEnumerator load() {
		Log("Reloading FSA gob="+this.gameObject.name);

		State = FSAStates.Loading;
		bool loaded = false;
		bool failed = false;
		var t = time();
		OnBeginLoad();

		int wfsTime = 0;
		WaitForSeconds wfs = null;
		while (!loaded && !failed && State == FSAStates.Loading) {
			// The rate is clamped to at least 1, and the wait object is rebuilt only when the rate
			// changes. For example, 2 gives a 0.5 s wait.
			LoadUpdsPerSec = Mathf.Max(1, LoadUpdsPerSec);
			if (LoadUpdsPerSec != wfsTime) {
				wfs = new WaitForSeconds(1f / (wfsTime = LoadUpdsPerSec));
			}
			yield return wfs;
			OnUpdateLoad(out loaded, out failed);
			// The timeout is measured with realtimeSinceStartup, so time scale does not affect it.
			failed |= !loaded && time() - t > LoadFailureTimeoutSecs;
		}
		
		// If another state was set during the loop, the load ends and only logs, leaving that
		// state in place.
		if (State != FSAStates.Loading) {
			Debug.LogError("State unexpectedly changed during load(). State="+State);
		} else {
			if (loaded) {
				State = FSAStates.Ready;
			} else {
				//failed
				State = FSAStates.LoadFailed;
				yield return new WaitForSeconds(LoadFailSleepSecs);
				Reset();
			}
		}
	}

	IEnumerator show() {
		State = FSAStates.Showing;
		// Waits for the subclass's show coroutine to finish before picking the next state.
		yield return StartCoroutine(OnShow());
		if (State != FSAStates.Showing) {
			Debug.LogError("State unexpectedly changed during show(). State="+State);
		} else {
			if (ResetAfterShowing) {
				Reset();
			} else {
				State = FSAStates.Ready;
			}
		}
	}

	protected abstract void OnBeginLoad();  // override me

	/// <summary>
	/// Will be called periodically during load process until isLoaded or loadingFailed is true
	/// </summary>
	/// <param name='isLoaded'>
	/// set this to true when done. default false.
	/// </param>
	/// <param name='loadingFailed'>
	/// also can set this to true if something messes up early; an error code would be helpful.
	/// </param>
	protected abstract void OnUpdateLoad(out bool isLoaded, out bool loadingFailed);

	protected abstract IEnumerator OnShow(); // override me

	protected float time() {
		return Time.realtimeSinceStartup;
	}

	protected void Log(string message) {
		Log(message, 0);
	}
	/// <summary>
	/// Severity 0 or below logs as info, 1 as a warning and anything higher as an error. The number
	/// is prefixed to the message.
	/// </summary>
	protected void Log(string message, int severity) {
		message = "("+severity+"): "+message;
		if (severity <= 0) {
			Debug.Log(message);
		} else if (severity == 1) {
			Debug.LogWarning(message);
		} else {
			Debug.LogError(message);
		}
	}

}
