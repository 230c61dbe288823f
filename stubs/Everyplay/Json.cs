// Stand-in for Everyplay's bundled MiniJSON (EveryplayMiniJSON.Json): plain objects to JSON text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Boomlagoon.JSON;

namespace EveryplayMiniJSON {
	public static class Json {
		// Dictionaries become objects, other collections arrays; numbers, strings, bools and null as such;
		// anything else is written as its ToString() text.
		public static string Serialize(object obj) {
			StringBuilder sb = new StringBuilder();
			Write(obj, sb);
			return sb.ToString();
		}

		private static void Write(object obj, StringBuilder sb) {
			if (obj == null) {
				sb.Append("null");
			}
			else if (obj is string || obj is char || obj is Enum) {
				JSONValue.WriteString(obj.ToString(), sb);
			}
			else if (obj is bool) {
				sb.Append((bool)obj ? "true" : "false");
			}
			else if (obj is IDictionary) {
				sb.Append('{');
				bool first = true;
				foreach (DictionaryEntry entry in (IDictionary)obj) {
					if (!first) sb.Append(',');
					first = false;
					JSONValue.WriteString(entry.Key.ToString(), sb);
					sb.Append(':');
					Write(entry.Value, sb);
				}
				sb.Append('}');
			}
			else if (obj is IEnumerable) {
				sb.Append('[');
				bool first = true;
				foreach (object item in (IEnumerable)obj) {
					if (!first) sb.Append(',');
					first = false;
					Write(item, sb);
				}
				sb.Append(']');
			}
			else if (obj is float) {
				float f = (float)obj;
				// NaN and infinity become null, whereas MiniJSON writes the float's R-format text.
				sb.Append(float.IsNaN(f) || float.IsInfinity(f) ? "null" : f.ToString("R", CultureInfo.InvariantCulture));
			}
			else if (obj is double) {
				JSONValue.Write(new JSONValue((double)obj), sb);
			}
			else if (obj is sbyte || obj is byte || obj is short || obj is ushort || obj is int || obj is uint || obj is long || obj is ulong || obj is decimal) {
				sb.Append(Convert.ToString(obj, CultureInfo.InvariantCulture));
			}
			else {
				JSONValue.WriteString(obj.ToString(), sb);
			}
		}
	}
}
