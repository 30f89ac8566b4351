// Stand-in for the Unity engine's UI components: Text, InputField and Slider.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public class UnityEvent<T0>
	{
		readonly List<Action<T0>> listeners = new List<Action<T0>>();
		public void AddListener(Action<T0> call) { listeners.Add(call); }
		public void Invoke(T0 arg) { foreach (var l in listeners.ToArray()) { l(arg); } }
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = string.Empty;
		public Color color = Color.white;
	}

	public class InputField : Behaviour
	{
		public class SubmitEvent : Events.UnityEvent<string> { }
		public string text = string.Empty;
		public bool interactable = true;
		[NonSerialized] public SubmitEvent onEndEdit = new SubmitEvent();

		// What the engine does when the user finishes typing into the field.
		public void EndEdit(string typed) {
			text = typed;
			onEndEdit.Invoke(text);
		}
	}

	public class Slider : Behaviour
	{
		public float value;
	}
}
