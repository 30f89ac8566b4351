using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;

public class UnityVidAdFSAP : FullStopAdProvider {

	private int frameDelay=10;
	
	protected override void OnBeginLoad () {
		// skipping because apparently IsReady() is volatile, and nothing will ever happen after we find out if an ad is ready
	}
	
	protected override void OnUpdateLoad(out bool isLoaded, out bool loadingFailed) {
		loadingFailed = false;
		// Never reports failure itself, so a provider that stays unready fails only through the
		// base timeout.
		isLoaded = Advertisement.IsReady();
	}
	
	protected override IEnumerator OnShow()
	{
		// Caps the wait at 30 s of frame time so a show that never ends cannot hold the coroutine
		// forever.
		float timeout = 30;
	
		Advertisement.Show();
		while (Advertisement.isShowing && (timeout -= Time.deltaTime) > 0f) {
			yield return null;
		}
	}



}
