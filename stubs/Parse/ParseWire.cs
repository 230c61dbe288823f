// Stand-in for Parse's value encoding: pointers, dates and objects as the server's JSON holds them, Get<T> conversion, JSON text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace Parse {
	// Wire values: null, string, bool, long, double, List<object>, Dictionary<string, object>;
	// {__type: Date, iso}, {__type: Pointer, className, objectId} and {__type: Object, className, objectId, ...fields}.
	internal static class ParseWire {
		const string IsoFormat = "yyyy-MM-dd'T'HH:mm:ss.fff'Z'";

		internal static Dictionary<string, object> Date(DateTime value) {
			// Unspecified times are taken as UTC, as the game builds its server times that way.
			DateTime utc = value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value;
			return new Dictionary<string, object> {
				{ "__type", "Date" },
				{ "iso", utc.ToString(IsoFormat, CultureInfo.InvariantCulture) }
			};
		}

		internal static DateTime ParseIso(string iso) {
			DateTime result;
			var styles = DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal;
			if (DateTime.TryParseExact(iso, IsoFormat, CultureInfo.InvariantCulture, styles, out result)) {
				return result;
			}
			return DateTime.Parse(iso, CultureInfo.InvariantCulture, styles);
		}

		internal static Dictionary<string, object> Pointer(string className, string objectId) {
			return new Dictionary<string, object> {
				{ "__type", "Pointer" },
				{ "className", className },
				{ "objectId", objectId }
			};
		}

		internal static string TypeOf(object wire) {
			var d = wire as Dictionary<string, object>;
			object type;
			if (d != null && d.TryGetValue("__type", out type)) {
				return type as string;
			}
			return null;
		}

		internal static bool IsNumber(object value) {
			return value is long || value is int || value is double || value is float || value is short
				|| value is byte || value is sbyte || value is uint || value is ushort || value is ulong || value is decimal;
		}

		static bool IsNumberType(Type type) {
			return type == typeof(int) || type == typeof(long) || type == typeof(float) || type == typeof(double)
				|| type == typeof(short) || type == typeof(byte) || type == typeof(sbyte) || type == typeof(uint)
				|| type == typeof(ushort) || type == typeof(ulong) || type == typeof(decimal);
		}

		static bool IsIntegral(object value) {
			return value is long || value is int || value is short || value is byte || value is sbyte
				|| value is uint || value is ushort || value is ulong;
		}

		internal static object AddNumbers(object a, object b) {
			if (a == null) {
				a = 0L;
			}
			if (IsIntegral(a) && IsIntegral(b)) {
				return Convert.ToInt64(a) + Convert.ToInt64(b);
			}
			return Convert.ToDouble(a, CultureInfo.InvariantCulture) + Convert.ToDouble(b, CultureInfo.InvariantCulture);
		}

		// A client value as the server takes it. An unsaved object is refused unless forDiff
		// (used only to compare values), where it gets a placeholder id.
		internal static object Encode(object value, bool forDiff = false) {
			if (value == null || value is string || value is bool) {
				return value;
			}
			if (value is DateTime) {
				return Date((DateTime)value);
			}
			var obj = value as ParseObject;
			if (obj != null) {
				string id = obj.ObjectId;
				if (id == null) {
					if (!forDiff) {
						throw new ParseException(ParseException.ErrorCode.MissingObjectId, "Cannot point to an unsaved " + obj.ClassName);
					}
					id = "new:" + RuntimeHelpers.GetHashCode(obj);
				}
				return Pointer(obj.ClassName, id);
			}
			if (value is Enum) {
				throw new ArgumentException("Invalid type for a Parse value: " + value.GetType());
			}
			if (value is float) {
				// Through the float's shortest text, so 45.3f is stored as 45.3.
				return double.Parse(((float)value).ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
			}
			if (IsIntegral(value)) {
				return Convert.ToInt64(value);
			}
			if (value is double || value is decimal) {
				return Convert.ToDouble(value, CultureInfo.InvariantCulture);
			}
			var dictionary = value as IDictionary;
			if (dictionary != null) {
				var result = new Dictionary<string, object>();
				foreach (DictionaryEntry entry in dictionary) {
					result[entry.Key.ToString()] = Encode(entry.Value, forDiff);
				}
				return result;
			}
			// A byte[] reaches this branch and becomes a list of integers, where Parse encodes it
			// as a Bytes value holding base64 text.
			var list = value as IEnumerable;
			if (list != null) {
				var result = new List<object>();
				foreach (object item in list) {
					result.Add(Encode(item, forDiff));
				}
				return result;
			}
			throw new ArgumentException("Invalid type for a Parse value: " + value.GetType());
		}

		// A wire value as the client holds it; objects met twice in one answer are one instance.
		internal static object Decode(object wire, Dictionary<string, ParseObject> seen) {
			var d = wire as Dictionary<string, object>;
			if (d != null) {
				string type = TypeOf(d);
				if (type == "Date") {
					return ParseIso((string)d["iso"]);
				}
				if (type == "Pointer" || type == "Object") {
					ParseObject obj = Instance((string)d["className"], (string)d["objectId"], seen, null);
					if (type == "Object") {
						obj.MergeFromServer(d, seen);
					}
					return obj;
				}
				// Other __type values, such as Bytes, File or GeoPoint, come back here as plain
				// dictionaries, where Parse decodes them into byte[], ParseFile or ParseGeoPoint.
				var result = new Dictionary<string, object>();
				foreach (var entry in d) {
					result[entry.Key] = Decode(entry.Value, seen);
				}
				return result;
			}
			var list = wire as List<object>;
			if (list != null) {
				var result = new List<object>();
				foreach (object item in list) {
					result.Add(Decode(item, seen));
				}
				return result;
			}
			return wire;
		}

		internal static ParseObject Instance(string className, string objectId, Dictionary<string, ParseObject> seen, Type hint) {
			string key = className + ":" + objectId;
			ParseObject obj;
			if (!seen.TryGetValue(key, out obj)) {
				obj = ParseObject.CreateInstance(className, hint);
				obj.ObjectId = objectId;
				seen[key] = obj;
			}
			return obj;
		}

		internal static object Copy(object wire) {
			var d = wire as Dictionary<string, object>;
			if (d != null) {
				var result = new Dictionary<string, object>();
				foreach (var entry in d) {
					result[entry.Key] = Copy(entry.Value);
				}
				return result;
			}
			var list = wire as List<object>;
			if (list != null) {
				var result = new List<object>();
				foreach (object item in list) {
					result.Add(Copy(item));
				}
				return result;
			}
			return wire;
		}

		internal static bool TryConvert<T>(object value, out T result) {
			object converted;
			if (TryConvert(value, typeof(T), out converted)) {
				result = (T)converted;
				return true;
			}
			result = default(T);
			return false;
		}

		// Numbers convert between numeric types, lists and dictionaries to typed ones, as Parse's Get<T> does.
		internal static bool TryConvert(object value, Type type, out object result) {
			result = null;
			Type underlying = Nullable.GetUnderlyingType(type);
			if (value == null) {
				return !type.IsValueType || underlying != null;
			}
			if (underlying != null) {
				type = underlying;
			}
			if (type.IsInstanceOfType(value)) {
				result = value;
				return true;
			}
			if (IsNumber(value) && IsNumberType(type)) {
				try {
					result = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
					return true;
				}
				catch (OverflowException) {
					return false;
				}
			}
			if (type.IsGenericType) {
				Type definition = type.GetGenericTypeDefinition();
				Type[] args = type.GetGenericArguments();
				var list = value as IList;
				if (list != null && (definition == typeof(List<>) || definition == typeof(IList<>) || definition == typeof(IEnumerable<>)
					|| definition == typeof(ICollection<>) || definition == typeof(IReadOnlyList<>))) {
					var typed = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(args[0]));
					foreach (object item in list) {
						object converted;
						if (!TryConvert(item, args[0], out converted)) {
							return false;
						}
						typed.Add(converted);
					}
					result = typed;
					return true;
				}
				var dictionary = value as IDictionary;
				if (dictionary != null && args.Length == 2 && args[0] == typeof(string)
					&& (definition == typeof(Dictionary<,>) || definition == typeof(IDictionary<,>))) {
					var typed = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(args));
					foreach (DictionaryEntry entry in dictionary) {
						object converted;
						if (!TryConvert(entry.Value, args[1], out converted)) {
							return false;
						}
						typed[entry.Key.ToString()] = converted;
					}
					result = typed;
					return true;
				}
			}
			return false;
		}

		internal static T ConvertOrThrow<T>(object value, string key) {
			T result;
			if (!TryConvert(value, out result)) {
				throw new InvalidCastException("Parse value of '" + key + "' (" + (value == null ? "null" : value.GetType().Name) + ") cannot be read as " + typeof(T).Name);
			}
			return result;
		}

		internal static string ToJson(object wire, bool indented = false) {
			using (var stream = new MemoryStream()) {
				using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = indented })) {
					Write(writer, wire);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static void Write(Utf8JsonWriter writer, object value) {
			if (value == null) {
				writer.WriteNullValue();
			}
			else if (value is string) {
				writer.WriteStringValue((string)value);
			}
			else if (value is bool) {
				writer.WriteBooleanValue((bool)value);
			}
			else if (value is long) {
				writer.WriteNumberValue((long)value);
			}
			else if (value is double) {
				double d = (double)value;
				writer.WriteNumberValue(double.IsNaN(d) || double.IsInfinity(d) ? 0.0 : d);
			}
			else if (value is Dictionary<string, object>) {
				writer.WriteStartObject();
				foreach (var entry in (Dictionary<string, object>)value) {
					writer.WritePropertyName(entry.Key);
					Write(writer, entry.Value);
				}
				writer.WriteEndObject();
			}
			else if (value is List<object>) {
				writer.WriteStartArray();
				foreach (object item in (List<object>)value) {
					Write(writer, item);
				}
				writer.WriteEndArray();
			}
			else {
				Write(writer, Encode(value));
			}
		}

		internal static object FromJson(string text) {
			using (JsonDocument document = JsonDocument.Parse(text)) {
				return Read(document.RootElement);
			}
		}

		static object Read(JsonElement element) {
			switch (element.ValueKind) {
				case JsonValueKind.Object:
					var d = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject()) {
						d[property.Name] = Read(property.Value);
					}
					return d;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (JsonElement item in element.EnumerateArray()) {
						list.Add(Read(item));
					}
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					long l;
					if (element.TryGetInt64(out l)) {
						return l;
					}
					return element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}
}
