using System.Collections;
using System.Text;
using UnityEngine;

public static class Utilities
{
	public static readonly float[] FloatArr0 = new float[0];
	public static readonly string[] StringArr0 = new string[0];

	// Readable text of a value for logs: dictionaries as {key: value, ...}, lists and arrays as
	// [a, b, ...], nested ones too, and null as "null".
	public static string Print(this object obj)
	{
		StringBuilder sb = new StringBuilder();
		appendPrint(sb, obj);
		return sb.ToString();
	}

	static void appendPrint(StringBuilder sb, object obj)
	{
		if (obj == null) {
			sb.Append("null");
		} else if (obj is string) {
			sb.Append((string)obj);
		} else if (obj is IDictionary) {
			sb.Append('{');
			bool first = true;
			foreach (DictionaryEntry de in (IDictionary)obj) {
				if (!first) sb.Append(", ");
				first = false;
				appendPrint(sb, de.Key);
				sb.Append(": ");
				appendPrint(sb, de.Value);
			}
			sb.Append('}');
		} else if (obj is IEnumerable) {
			sb.Append('[');
			bool first = true;
			foreach (object item in (IEnumerable)obj) {
				if (!first) sb.Append(", ");
				first = false;
				appendPrint(sb, item);
			}
			sb.Append(']');
		} else {
			sb.Append(obj);
		}
	}

	public static T InstantiateObject<T>(T prefab) where T : Object
	{
		return Object.Instantiate(prefab);
	}

	// Destroys the component's whole GameObject; fits as a SlideAnimation callback.
	public static void DestroyObject(Component comp)
	{
		if (comp != null) {
			Object.Destroy(comp.gameObject);
		}
	}

	public static Transform GetRootParent(Transform t)
	{
		while (t != null && t.parent != null) {
			t = t.parent;
		}
		return t;
	}

	// Newlines become spaces, in place (for WordWrapper); returns the same builder.
	public static StringBuilder StripNewlines(StringBuilder sb)
	{
		sb.Replace("\r\n", " ");
		sb.Replace('\n', ' ');
		sb.Replace('\r', ' ');
		return sb;
	}
}
