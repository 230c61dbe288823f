// Stand-in for Boomlagoon.JSON's JSONValue and JSONValueType: one typed JSON value.
using System.Globalization;
using System.Text;

namespace Boomlagoon.JSON {
	public enum JSONValueType {
		String,
		Number,
		Object,
		Array,
		Boolean,
		Null
	}

	public class JSONValue {
		public JSONValueType Type { get; private set; }
		public string Str { get; set; }
		public double Number { get; set; }
		public JSONObject Obj { get; set; }
		public JSONArray Array { get; set; }
		public bool Boolean { get; set; }

		public JSONValue(JSONValueType type) { Type = type; }
		public JSONValue(string str) { Type = JSONValueType.String; Str = str; }
		public JSONValue(double number) { Type = JSONValueType.Number; Number = number; }
		public JSONValue(JSONObject obj) { Type = JSONValueType.Object; Obj = obj; }
		public JSONValue(JSONArray array) { Type = JSONValueType.Array; Array = array; }
		public JSONValue(bool boolean) { Type = JSONValueType.Boolean; Boolean = boolean; }

		// Shortcut for Obj[key]; null when this is not an object or the key is missing.
		public JSONValue this[string key] {
			get { return Obj == null ? null : Obj[key]; }
		}

		public static implicit operator JSONValue(string str) { return new JSONValue(str); }
		public static implicit operator JSONValue(double number) { return new JSONValue(number); }
		public static implicit operator JSONValue(JSONObject obj) { return new JSONValue(obj); }
		public static implicit operator JSONValue(bool boolean) { return new JSONValue(boolean); }

		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			Write(this, sb);
			return sb.ToString();
		}

		internal static void Write(JSONValue value, StringBuilder sb) {
			if (value == null) {
				sb.Append("null");
				return;
			}
			switch (value.Type) {
			case JSONValueType.String:
				WriteString(value.Str, sb);
				break;
			case JSONValueType.Number:
				if (double.IsNaN(value.Number) || double.IsInfinity(value.Number))
					sb.Append("null");
				else
					sb.Append(value.Number.ToString("R", CultureInfo.InvariantCulture));
				break;
			case JSONValueType.Object:
				if (value.Obj == null) sb.Append("null");
				else value.Obj.Write(sb);
				break;
			case JSONValueType.Array:
				if (value.Array == null) sb.Append("null");
				else value.Array.Write(sb);
				break;
			case JSONValueType.Boolean:
				sb.Append(value.Boolean ? "true" : "false");
				break;
			default:
				sb.Append("null");
				break;
			}
		}

		internal static void WriteString(string s, StringBuilder sb) {
			if (s == null) {
				sb.Append("null");
				return;
			}
			sb.Append('"');
			foreach (char c in s) {
				switch (c) {
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				default:
					if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
					else sb.Append(c);
					break;
				}
			}
			sb.Append('"');
		}
	}
}
