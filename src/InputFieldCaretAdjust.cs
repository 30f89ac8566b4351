/*
 * On its first working frame, shifts the InputField's first non-Text child, taken as the caret, by
 * CaretOffset and adds an end-edit logging listener, then disables itself.
 */
using UnityEngine;

public class InputFieldCaretAdjust : MonoBehaviour {

	public Vector2 CaretOffset;

	UnityEngine.UI.InputField inpField;
	GameObject caret;

	void Update () {
		if( (inpField=GetComponent<UnityEngine.UI.InputField>())==null ) {
			Debug.LogWarning ("No InputField component.");
			enabled = false;
			return;
		}

		foreach( Transform ct in transform )
			if( ct.GetComponent<UnityEngine.UI.Text>()==null ) {
				caret = ct.gameObject;
				break;
			}
		// Without such a child the component stays enabled and searches again next frame.
		if( caret==null ) return;

		UnityEngine.RectTransform ct2 = caret.transform as RectTransform;
		ct2.anchoredPosition += CaretOffset;

		inpField.onEndEdit.AddListener(str=>{
			Debug.LogWarning ("Text entry finished: " + inpField.text);
		});

		enabled = false;
	}

	void OnDestroy() {
		Debug.Log("InputField Destroyed. gob=" + transform.parent.gameObject.name);
	}
}
