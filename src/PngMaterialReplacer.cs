using UnityEngine;
using System.Collections;

// Loads its images (Resources paths, one per renderer) into its renderers' materials, one a frame,
// so the loading screen can show PercentComplete going from 0 to 1.
public class PngMaterialReplacer : MonoBehaviour
{
	public Renderer[] Renderers;
	public string[] ImageNames;

	public float PercentComplete { get; private set; }

	void Start()
	{
		StartCoroutine(loadImages());
	}

	IEnumerator loadImages()
	{
		int count = Renderers == null || ImageNames == null ? 0 : Mathf.Min(Renderers.Length, ImageNames.Length);
		for (int i = 0; i < count; i++) {
			PercentComplete = (float)i / count;
			yield return null;

			Texture2D tex = Resources.Load<Texture2D>(ImageNames[i]);
			if (tex == null) {
				Debug.LogWarning("PngMaterialReplacer could not load image=" + ImageNames[i]);
			} else if (Renderers[i] != null) {
				Renderers[i].material.mainTexture = tex;
			}
		}
		PercentComplete = 1f;
	}
}
