// Stand-in for the MiniJSON plug-in: JSON text to and from dictionaries, lists and plain values, on System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON {
	public static class Json {
		// Objects become Dictionary<string, object>, arrays List<object>, whole numbers long,
		// other numbers double; malformed text gives null.
		public static object Deserialize(string json) {
			if (string.IsNullOrEmpty(json))
				return null;
			try {
				using (var doc = JsonDocument.Parse(json)) {
					return read(doc.RootElement);
				}
			} catch (Exception) {
				return null;
			}
		}

		public static string Serialize(object obj) {
			var stream = new MemoryStream();
			var options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
			using (var writer = new Utf8JsonWriter(stream, options)) {
				write(writer, obj);
			}
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		static object read(JsonElement e) {
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				var dict = new Dictionary<string, object>();
				foreach (var p in e.EnumerateObject())
					dict[p.Name] = read(p.Value);
				return dict;
			case JsonValueKind.Array:
				var list = new List<object>();
				foreach (var item in e.EnumerateArray())
					list.Add(read(item));
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				long l;
				if (e.TryGetInt64(out l))
					return l;
				return e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}

		static void write(Utf8JsonWriter w, object obj) {
			if (obj == null) {
				w.WriteNullValue();
			} else if (obj is string || obj is char) {
				w.WriteStringValue(obj.ToString());
			} else if (obj is bool) {
				w.WriteBooleanValue((bool)obj);
			} else if (obj is Enum) {
				// An enum is written as its number; MiniJSON writes it as a string of its name.
				w.WriteRawValue(Convert.ToString(Convert.ChangeType(obj, ((Enum)obj).GetTypeCode()), CultureInfo.InvariantCulture));
			} else if (obj is float || obj is double) {
				double d = Convert.ToDouble(obj);
				// MiniJSON writes these unquoted as their ToString text instead of null.
				if (double.IsNaN(d) || double.IsInfinity(d))
					w.WriteNullValue();	// JSON has no NaN or Infinity.
				else
					w.WriteRawValue(obj is float ? ((float)obj).ToString("R", CultureInfo.InvariantCulture) : d.ToString("R", CultureInfo.InvariantCulture));
			} else if (obj is IConvertible && obj.GetType().IsPrimitive || obj is decimal) {
				w.WriteRawValue(Convert.ToString(obj, CultureInfo.InvariantCulture));
			} else if (obj is IDictionary) {
				w.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)obj) {
					w.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
					write(w, entry.Value);
				}
				w.WriteEndObject();
			} else if (obj is IEnumerable) {
				// Any IEnumerable becomes an array; MiniJSON does so only for an IList and quotes
				// the ToString of any other object.
				w.WriteStartArray();
				foreach (object item in (IEnumerable)obj)
					write(w, item);
				w.WriteEndArray();
			} else {
				w.WriteStringValue(obj.ToString());
			}
		}
	}
}
