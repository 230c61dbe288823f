// Stand-in for Boomlagoon.JSON's parser: reads JSON text (RFC 8259) into JSONObject/JSONArray/JSONValue.
using System;
using System.Globalization;
using System.Text;

namespace Boomlagoon.JSON {
	internal class JSONReader {
		private readonly string m_text;
		private int m_pos;

		private JSONReader(string text) {
			m_text = text;
		}

		// Reads one value (of the expected kind, if given) filling the whole text; null and a logged error otherwise.
		internal static JSONValue Read(string text, JSONValueType? expected) {
			if (text == null) {
				UnityEngine.Debug.LogError("JSON parse error: no text");
				return null;
			}
			JSONReader reader = new JSONReader(text);
			try {
				reader.SkipSpace();
				JSONValue value = reader.ReadValue();
				reader.SkipSpace();
				if (reader.m_pos < text.Length) throw reader.Error("unexpected text after the value");
				if (expected != null && value.Type != expected) throw reader.Error("expected " + expected.ToString().ToLowerInvariant() + " at the top level");
				return value;
			}
			catch (FormatException e) {
				UnityEngine.Debug.LogError("JSON parse error: " + e.Message);
				return null;
			}
		}

		private FormatException Error(string message) {
			return new FormatException(message + " at position " + m_pos);
		}

		private void SkipSpace() {
			while (m_pos < m_text.Length && (m_text[m_pos] == ' ' || m_text[m_pos] == '\t' || m_text[m_pos] == '\n' || m_text[m_pos] == '\r' || m_text[m_pos] == '\uFEFF'))
				m_pos++;
		}

		private char Peek() {
			if (m_pos >= m_text.Length) throw Error("unexpected end of text");
			return m_text[m_pos];
		}

		private void Expect(char c) {
			if (Peek() != c) throw Error("expected '" + c + "'");
			m_pos++;
		}

		private JSONValue ReadValue() {
			char c = Peek();
			switch (c) {
			case '{': return new JSONValue(ReadObject());
			case '[': return new JSONValue(ReadArray());
			case '"': return new JSONValue(ReadString());
			case 't': ReadWord("true"); return new JSONValue(true);
			case 'f': ReadWord("false"); return new JSONValue(false);
			case 'n': ReadWord("null"); return new JSONValue(JSONValueType.Null);
			default:
				if (c == '-' || (c >= '0' && c <= '9')) return new JSONValue(ReadNumber());
				throw Error("unexpected character '" + c + "'");
			}
		}

		private void ReadWord(string word) {
			if (string.CompareOrdinal(m_text, m_pos, word, 0, word.Length) != 0) throw Error("expected " + word);
			m_pos += word.Length;
		}

		private JSONObject ReadObject() {
			JSONObject obj = new JSONObject();
			Expect('{');
			SkipSpace();
			if (Peek() == '}') {
				m_pos++;
				return obj;
			}
			while (true) {
				SkipSpace();
				if (Peek() != '"') throw Error("expected a key");
				string key = ReadString();
				SkipSpace();
				Expect(':');
				SkipSpace();
				obj[key] = ReadValue();
				SkipSpace();
				if (Peek() == ',') {
					m_pos++;
					continue;
				}
				Expect('}');
				return obj;
			}
		}

		private JSONArray ReadArray() {
			JSONArray array = new JSONArray();
			Expect('[');
			SkipSpace();
			if (Peek() == ']') {
				m_pos++;
				return array;
			}
			while (true) {
				SkipSpace();
				array.Add(ReadValue());
				SkipSpace();
				if (Peek() == ',') {
					m_pos++;
					continue;
				}
				Expect(']');
				return array;
			}
		}

		private string ReadString() {
			Expect('"');
			StringBuilder sb = new StringBuilder();
			while (true) {
				char c = Peek();
				m_pos++;
				if (c == '"') return sb.ToString();
				if (c < ' ') throw Error("control character in string");
				if (c != '\\') {
					sb.Append(c);
					continue;
				}
				char e = Peek();
				m_pos++;
				switch (e) {
				case '"': sb.Append('"'); break;
				case '\\': sb.Append('\\'); break;
				case '/': sb.Append('/'); break;
				case 'b': sb.Append('\b'); break;
				case 'f': sb.Append('\f'); break;
				case 'n': sb.Append('\n'); break;
				case 'r': sb.Append('\r'); break;
				case 't': sb.Append('\t'); break;
				case 'u':
					int code;
					if (m_pos + 4 > m_text.Length || !int.TryParse(m_text.Substring(m_pos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
						throw Error("bad \\u escape");
					sb.Append((char)code);
					m_pos += 4;
					break;
				default:
					throw Error("bad escape '\\" + e + "'");
				}
			}
		}

		private double ReadNumber() {
			int start = m_pos;
			if (m_text[m_pos] == '-') m_pos++;
			int digits = SkipDigits();
			if (digits == 0) throw Error("expected a digit");
			if (digits > 1 && m_text[m_pos - digits] == '0') throw Error("leading zero in number");
			if (m_pos < m_text.Length && m_text[m_pos] == '.') {
				m_pos++;
				if (SkipDigits() == 0) throw Error("expected a digit after '.'");
			}
			if (m_pos < m_text.Length && (m_text[m_pos] == 'e' || m_text[m_pos] == 'E')) {
				m_pos++;
				if (m_pos < m_text.Length && (m_text[m_pos] == '+' || m_text[m_pos] == '-')) m_pos++;
				if (SkipDigits() == 0) throw Error("expected a digit in the exponent");
			}
			return double.Parse(m_text.Substring(start, m_pos - start), NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		private int SkipDigits() {
			int start = m_pos;
			while (m_pos < m_text.Length && m_text[m_pos] >= '0' && m_text[m_pos] <= '9') m_pos++;
			return m_pos - start;
		}
	}
}
