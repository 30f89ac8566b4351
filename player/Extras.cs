// The Game scene's music and sound, ads, komments, server settings and debug overlays.
using UnityEngine;

public static partial class Scenes
{
	static void buildExtras(GameController game) {
		var ads = new GameObject("ads");
		ads.AddComponent<AmznIntFSAP>().LoadFailureTimeoutSecs = 10f;
		ads.AddComponent<AmazonAdController>();
	}
}
