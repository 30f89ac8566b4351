using UnityEngine;

// Reveals its TextMesh's text a letter at a time, after InitialDelay seconds. Text set from outside
// later starts the reveal (and its delay) over.
public class ProgTextAction : MonoBehaviour
{
	public float InitialDelay;
	public float LettersPerSecond = 20;

	TextMesh textMesh;
	string fullText;
	string shownText;
	float elapsed;

	void Update()
	{
		if (textMesh == null && (textMesh = GetComponent<TextMesh>()) == null) {
			Debug.LogWarning("No TextMesh for ProgTextAction on gob=" + gameObject.name);
			enabled = false;
			return;
		}
		if (textMesh.text != shownText) {
			fullText = textMesh.text == null ? string.Empty : textMesh.text;
			elapsed = 0;
		}
		elapsed += Time.deltaTime;
		int count = Mathf.Clamp((int)((elapsed - InitialDelay) * LettersPerSecond), 0, fullText.Length);
		textMesh.text = shownText = fullText.Substring(0, count);
	}
}
