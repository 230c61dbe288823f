// Stand-in for Boomlagoon.JSON's JSONObject: an ordered string-keyed JSON object, parsed and written as JSON.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Boomlagoon.JSON {
	public class JSONObject : IEnumerable<KeyValuePair<string, JSONValue>> {
		private readonly List<string> m_keys = new List<string>();
		private readonly Dictionary<string, JSONValue> m_values = new Dictionary<string, JSONValue>();

		public JSONObject() {
		}

		// Null when the key is missing; setting adds or replaces.
		public JSONValue this[string key] {
			get {
				JSONValue value;
				return m_values.TryGetValue(key, out value) ? value : null;
			}
			set {
				if (!m_values.ContainsKey(key)) m_keys.Add(key);
				m_values[key] = value;
			}
		}

		public bool ContainsKey(string key) {
			return m_values.ContainsKey(key);
		}

		public bool Has(string key) {
			return m_values.ContainsKey(key);
		}

		public JSONValue GetValue(string key) {
			return this[key];
		}

		public string GetString(string key) {
			JSONValue value = this[key];
			return value == null ? string.Empty : value.Str;
		}

		public double GetNumber(string key) {
			JSONValue value = this[key];
			return value == null ? double.NaN : value.Number;
		}

		public bool GetBoolean(string key) {
			JSONValue value = this[key];
			return value != null && value.Boolean;
		}

		public JSONArray GetArray(string key) {
			JSONValue value = this[key];
			return value == null ? null : value.Array;
		}

		// Null (and an error in the log) when the text is not a JSON object.
		public static JSONObject Parse(string text) {
			JSONValue value = JSONReader.Read(text, JSONValueType.Object);
			return value == null ? null : value.Obj;
		}

		public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator() {
			foreach (string key in m_keys.ToArray())
				yield return new KeyValuePair<string, JSONValue>(key, m_values[key]);
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		internal void Write(StringBuilder sb) {
			sb.Append('{');
			for (int i = 0; i < m_keys.Count; i++) {
				if (i > 0) sb.Append(',');
				JSONValue.WriteString(m_keys[i], sb);
				sb.Append(':');
				JSONValue.Write(m_values[m_keys[i]], sb);
			}
			sb.Append('}');
		}
	}
}
