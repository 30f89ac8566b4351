// Stand-in for the engine's serialized event wiring: when Source triggers (a button's tap, a timer
// running out, an input field's end of edit), Method is called on Target, as a scene wires it.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class EventWire : MonoBehaviour
{
	public Component Source;
	public UnityEngine.Object Target;
	public string Method;
	public string Argument;

	void Awake() {
		if (Source is OneShotAction) {
			((OneShotAction)Source).CallbackOnTrigger += osa => call(null);
		} else if (Source is InputField) {
			((InputField)Source).onEndEdit.AddListener(text => call((InputField)Source));
		}
	}

	void call(InputField field) {
		if (Target == null) { return; }
		foreach (var m in Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)) {
			if (m.Name != Method) { continue; }
			var ps = m.GetParameters();
			if (ps.Length == 0) { m.Invoke(Target, null); return; }
			if (ps.Length != 1) { continue; }
			if (ps[0].ParameterType == typeof(InputField)) { m.Invoke(Target, new object[] { field }); return; }
			if (ps[0].ParameterType == typeof(bool)) { m.Invoke(Target, new object[] { Argument == "true" }); return; }
		}
		throw new MissingMethodException(Target.GetType().Name, Method);
	}
}
