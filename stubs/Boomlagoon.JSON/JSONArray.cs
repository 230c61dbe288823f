// Stand-in for Boomlagoon.JSON's JSONArray: a list of JSON values, parsed and written as JSON.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Boomlagoon.JSON {
	public class JSONArray : IEnumerable<JSONValue> {
		private readonly List<JSONValue> m_values = new List<JSONValue>();

		public JSONArray() {
		}

		public JSONValue this[int index] {
			get { return m_values[index]; }
		}

		public int Length { get { return m_values.Count; } }

		public int Count { get { return m_values.Count; } }

		public void Add(JSONValue value) {
			m_values.Add(value);
		}

		// Null (and an error in the log) when the text is not a JSON array.
		public static JSONArray Parse(string text) {
			JSONValue value = JSONReader.Read(text, JSONValueType.Array);
			return value == null ? null : value.Array;
		}

		public IEnumerator<JSONValue> GetEnumerator() {
			return m_values.GetEnumerator();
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
			sb.Append('[');
			for (int i = 0; i < m_values.Count; i++) {
				if (i > 0) sb.Append(',');
				JSONValue.Write(m_values[i], sb);
			}
			sb.Append(']');
		}
	}
}
