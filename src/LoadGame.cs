/*
 * Loads SceneToLoad in the background, holds activation until OnAgreedToTerms is called, and fills
 * ProgBar every 0.2 s.
 */
using UnityEngine;
using System.Collections;

public class LoadGame : MonoBehaviour {

	public PngMaterialReplacer ImageLoader;
	public string SceneToLoad;

	public UnityEngine.UI.Slider ProgBar;

	bool agreed;
	public void OnAgreedToTerms()
	{
		agreed = true;
	}

	void Start() {
		StartCoroutine(loadGameScene());
	}

	IEnumerator loadGameScene() {
		AsyncOperation res = Application.LoadLevelAsync(SceneToLoad);
		WaitForSeconds waitTime = new WaitForSeconds(.2f);
		float lastProg = res.progress;

		res.allowSceneActivation = false;
			
		bool imagesLoaded = ImageLoader == null || ImageLoader.PercentComplete >= 1f;
		while(!res.isDone)
		{
			if( agreed && !res.allowSceneActivation)
			{
				res.allowSceneActivation = true;
				// The bar appears on agreement only while tracked progress is below 0.9.
				if( ProgBar != null && !(ProgBar.gameObject.activeSelf) && lastProg < .9f )
					ProgBar.gameObject.SetActive(true);
			}

			res.allowSceneActivation = agreed;
			yield return waitTime;

			// A stalled progress value is moved forward anyway, by 0.075 below 0.9 and then by
			// half the remaining gap, giving 0.9, 0.95, 0.975.
			if (lastProg == res.progress)
				lastProg += lastProg < .9f ? .075f : (1 - lastProg)/2;
			else
				lastProg = Mathf.Min(1, Mathf.Max(lastProg, res.progress));

			if (ProgBar != null)
				ProgBar.value = Mathf.Min(lastProg, ImageLoader == null ? 1 : ImageLoader.PercentComplete);
			imagesLoaded = ImageLoader == null || ImageLoader.PercentComplete >= 1f;
		}
		if (ProgBar != null)
			ProgBar.value = 1;
	}
}
