// Stand-in for Parse's ParseObject: fields, subclasses, dirty tracking, save (with dirty children), fetch and delete.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Parse {
	public class ParseObject {
		static readonly Dictionary<string, Type> s_subclasses = new Dictionary<string, Type>();
		static readonly Dictionary<Type, Dictionary<string, string>> s_fieldNames = new Dictionary<Type, Dictionary<string, string>>();
		static readonly object s_removed = new object();

		readonly string m_className;
		readonly Dictionary<string, object> m_data = new Dictionary<string, object>();
		// The JSON of each value as the server last had it, to find changed lists and dictionaries.
		readonly Dictionary<string, string> m_serverJson = new Dictionary<string, string>();
		readonly HashSet<string> m_setKeys = new HashSet<string>();
		readonly Dictionary<string, object> m_increments = new Dictionary<string, object>();
		bool m_dataAvailable = true;

		protected ParseObject() {
			m_className = ClassNameOf(GetType());
			if (m_className == null) {
				throw new InvalidOperationException(GetType().Name + " needs a [ParseClassName] attribute");
			}
			RegisterType(GetType(), m_className);
		}

		// A subclass met in use (constructed, or a query's type) counts as registered for its class.
		internal static void RegisterType(Type type, string className) {
			if (type != typeof(ParseObject) && !type.IsAbstract && ClassNameOf(type) == className && !s_subclasses.ContainsKey(className)) {
				s_subclasses[className] = type;
			}
		}

		public ParseObject(string className) {
			if (string.IsNullOrEmpty(className)) {
				throw new ArgumentException("A ParseObject needs a class name");
			}
			m_className = className;
		}

		public string ClassName {
			get { return m_className; }
		}

		public string ObjectId { get; internal set; }

		public DateTime? CreatedAt { get; internal set; }

		public DateTime? UpdatedAt { get; internal set; }

		public object this[string key] {
			get {
				object value;
				if (!m_data.TryGetValue(key, out value)) {
					if (!m_dataAvailable) {
						throw new InvalidOperationException("ParseObject has no data for this key. Call FetchIfNeededAsync() to get the data.");
					}
					throw new KeyNotFoundException("The given key '" + key + "' was not present in the ParseObject.");
				}
				return value;
			}
			set {
				m_data[key] = value;
				m_setKeys.Add(key);
				m_increments.Remove(key);
			}
		}

		public T Get<T>(string key) {
			return ParseWire.ConvertOrThrow<T>(this[key], key);
		}

		public bool TryGetValue<T>(string key, out T result) {
			object value;
			if (m_data.TryGetValue(key, out value)) {
				return ParseWire.TryConvert(value, out result);
			}
			result = default(T);
			return false;
		}

		public bool ContainsKey(string key) {
			return m_data.ContainsKey(key);
		}

		public void Increment(string key) {
			Increment(key, 1L);
		}

		/// <summary>
		/// Only whole amounts are accepted here; the SDK also has an overload taking a double.
		/// </summary>
		public void Increment(string key, long amount) {
			AddIncrement(key, amount);
		}

		void AddIncrement(string key, object amount) {
			object current;
			m_data.TryGetValue(key, out current);
			m_data[key] = ParseWire.AddNumbers(current, amount);
			if (!m_setKeys.Contains(key)) {
				object queued;
				m_increments.TryGetValue(key, out queued);
				m_increments[key] = ParseWire.AddNumbers(queued, amount);
			}
		}

		public bool HasSameId(ParseObject other) {
			return other != null && other.ClassName == ClassName && ObjectId != null && other.ObjectId == ObjectId;
		}

		// Subclass properties: the C# property name is mapped to the key of its [ParseFieldName].
		protected T GetProperty<T>(string propertyName) {
			T result;
			return TryGetValue<T>(FieldNameFor(propertyName), out result) ? result : default(T);
		}

		protected void SetProperty<T>(T value, string propertyName) {
			this[FieldNameFor(propertyName)] = value;
		}

		string FieldNameFor(string propertyName) {
			Dictionary<string, string> names;
			Type type = GetType();
			lock (s_fieldNames) {
				if (!s_fieldNames.TryGetValue(type, out names)) {
					names = new Dictionary<string, string>();
					foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
						var attribute = property.GetCustomAttribute<ParseFieldNameAttribute>();
						if (attribute != null && !names.ContainsKey(property.Name)) {
							names[property.Name] = attribute.FieldName;
						}
					}
					s_fieldNames[type] = names;
				}
			}
			string field;
			return names.TryGetValue(propertyName, out field) ? field : propertyName;
		}

		public static void RegisterSubclass<T>() where T : ParseObject, new() {
			string className = ClassNameOf(typeof(T));
			if (className == null) {
				throw new ArgumentException(typeof(T).Name + " needs a [ParseClassName] attribute");
			}
			s_subclasses[className] = typeof(T);
		}

		public static ParseQuery<ParseObject> GetQuery(string className) {
			return new ParseQuery<ParseObject>(className);
		}

		internal static string ClassNameOf(Type type) {
			var attribute = type.GetCustomAttribute<ParseClassNameAttribute>(false);
			return attribute != null ? attribute.ClassName : null;
		}

		// A fresh instance for a class name: its registered subclass, or the hinted type when that is the class's own.
		internal static ParseObject CreateInstance(string className, Type hint) {
			Type type;
			if (!s_subclasses.TryGetValue(className, out type)) {
				if (hint != null && hint != typeof(ParseObject) && ClassNameOf(hint) == className) {
					type = hint;
				}
				else if (className == "_User") {
					type = typeof(ParseUser);
				}
				else if (className == "_Role") {
					type = typeof(ParseRole);
				}
				else if (className == "_Installation") {
					type = typeof(ParseInstallation);
				}
			}
			ParseObject obj = type != null ? (ParseObject)Activator.CreateInstance(type, true) : new ParseObject(className);
			obj.m_dataAvailable = false;
			return obj;
		}

		public Task SaveAsync() {
			return ParseClient.Run(() => SaveWithChildren(new ParseObject[] { this }));
		}

		public static Task SaveAllAsync<T>(IEnumerable<T> objects) where T : ParseObject {
			return ParseClient.Run(() => SaveWithChildren(objects.Cast<ParseObject>()));
		}

		public static Task<IEnumerable<T>> FetchAllAsync<T>(IEnumerable<T> objects) where T : ParseObject {
			return ParseClient.Run(() => {
				var list = objects.ToList();
				foreach (T obj in list) {
					obj.FetchNow();
				}
				return (IEnumerable<T>)list;
			});
		}

		internal void FetchNow() {
			if (ObjectId == null) {
				throw new ParseException(ParseException.ErrorCode.MissingObjectId, "Cannot fetch an unsaved " + ClassName);
			}
			var wire = ParseServer.Fetch(ClassName, ObjectId);
			var seen = new Dictionary<string, ParseObject> { { ClassName + ":" + ObjectId, this } };
			MergeFromServer(wire, seen);
			ParseClient.Persist(this);
		}

		// Saves every dirty object reachable from the roots, children before the objects that point to them.
		static void SaveWithChildren(IEnumerable<ParseObject> roots) {
			var order = new List<ParseObject>();
			var seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
			foreach (ParseObject root in roots) {
				Collect(root, order, seen);
			}
			foreach (ParseObject obj in order) {
				if (obj.IsDirty) {
					obj.SaveSelf();
				}
			}
		}

		static void Collect(object value, List<ParseObject> order, HashSet<object> seen) {
			if (value == null || value is string) {
				return;
			}
			var obj = value as ParseObject;
			if (obj != null) {
				if (!seen.Add(obj)) {
					return;
				}
				foreach (object child in obj.m_data.Values.ToList()) {
					Collect(child, order, seen);
				}
				order.Add(obj);
				return;
			}
			var dictionary = value as IDictionary;
			if (dictionary != null) {
				foreach (object child in dictionary.Values) {
					Collect(child, order, seen);
				}
				return;
			}
			var list = value as IEnumerable;
			if (list != null) {
				foreach (object child in list) {
					Collect(child, order, seen);
				}
			}
		}

		bool IsChanged(string key) {
			string json;
			return !m_serverJson.TryGetValue(key, out json) || json != ParseWire.ToJson(ParseWire.Encode(m_data[key], true));
		}

		internal virtual bool IsDirty {
			get { return ObjectId == null || m_setKeys.Count > 0 || m_increments.Count > 0 || m_data.Keys.Any(IsChanged); }
		}

		internal virtual Dictionary<string, object> BuildOperations() {
			var operations = new Dictionary<string, object>();
			foreach (string key in m_data.Keys.Union(m_setKeys).Union(m_increments.Keys).ToList()) {
				if (m_increments.ContainsKey(key)) {
					operations[key] = new Dictionary<string, object> { { "__op", "Increment" }, { "amount", m_increments[key] } };
				}
				else if (m_setKeys.Contains(key) && !m_data.ContainsKey(key)) {
					operations[key] = new Dictionary<string, object> { { "__op", "Delete" } };
				}
				else if (m_setKeys.Contains(key) || IsChanged(key)) {
					operations[key] = ParseWire.Encode(m_data[key]);
				}
			}
			return operations;
		}

		internal virtual void SaveSelf() {
			var answer = ParseServer.Save(ClassName, ObjectId, BuildOperations(), ParseClient.SessionToken);
			ApplySaveAnswer(answer);
			ParseClient.Persist(this);
		}

		internal void ApplySaveAnswer(Dictionary<string, object> answer) {
			var seen = new Dictionary<string, ParseObject>();
			foreach (var entry in answer) {
				if (!ReadMeta(entry.Key, entry.Value)) {
					m_data[entry.Key] = ParseWire.Decode(entry.Value, seen);
				}
			}
			m_setKeys.Clear();
			m_increments.Clear();
			m_serverJson.Clear();
			foreach (var entry in m_data) {
				m_serverJson[entry.Key] = ParseWire.ToJson(ParseWire.Encode(entry.Value, true));
			}
			m_dataAvailable = true;
		}

		// Fields the server changed on its own: taken as the server's, other unsaved changes stay.
		internal void TakeServerFields(Dictionary<string, object> answer) {
			var seen = new Dictionary<string, ParseObject>();
			foreach (var entry in answer) {
				if (!ReadMeta(entry.Key, entry.Value)) {
					object value = ParseWire.Decode(entry.Value, seen);
					m_data[entry.Key] = value;
					m_setKeys.Remove(entry.Key);
					m_increments.Remove(entry.Key);
					m_serverJson[entry.Key] = ParseWire.ToJson(ParseWire.Encode(value, true));
				}
			}
		}

		bool ReadMeta(string key, object value) {
			switch (key) {
				case "__type":
				case "className":
					return true;
				case "objectId":
					ObjectId = (string)value;
					return true;
				case "createdAt":
					CreatedAt = (DateTime)ParseWire.Decode(value, null);
					return true;
				case "updatedAt":
					UpdatedAt = (DateTime)ParseWire.Decode(value, null);
					return true;
			}
			return ReadPrivate(key, value);
		}

		internal virtual bool ReadPrivate(string key, object value) {
			return false;
		}

		// Server data replaces what the object held; changes not yet saved stay on top.
		internal void MergeFromServer(Dictionary<string, object> wire, Dictionary<string, ParseObject> seen) {
			var pending = new Dictionary<string, object>();
			foreach (string key in m_setKeys) {
				object value;
				pending[key] = m_data.TryGetValue(key, out value) ? value : s_removed;
			}
			m_data.Clear();
			foreach (var entry in wire) {
				if (!ReadMeta(entry.Key, entry.Value)) {
					m_data[entry.Key] = ParseWire.Decode(entry.Value, seen);
				}
			}
			m_serverJson.Clear();
			foreach (var entry in m_data) {
				m_serverJson[entry.Key] = ParseWire.ToJson(ParseWire.Encode(entry.Value, true));
			}
			foreach (var entry in pending) {
				if (entry.Value == s_removed) {
					m_data.Remove(entry.Key);
				}
				else {
					m_data[entry.Key] = entry.Value;
				}
			}
			foreach (var entry in m_increments) {
				object current;
				m_data.TryGetValue(entry.Key, out current);
				m_data[entry.Key] = ParseWire.AddNumbers(current, entry.Value);
			}
			m_dataAvailable = true;
		}

		// The object as a full wire object (for the client's own file).
		internal Dictionary<string, object> ToWireObject() {
			var wire = new Dictionary<string, object> { { "__type", "Object" }, { "className", ClassName } };
			if (ObjectId != null) {
				wire["objectId"] = ObjectId;
			}
			if (CreatedAt.HasValue) {
				wire["createdAt"] = ParseWire.Date(CreatedAt.Value);
			}
			if (UpdatedAt.HasValue) {
				wire["updatedAt"] = ParseWire.Date(UpdatedAt.Value);
			}
			foreach (var entry in m_data) {
				wire[entry.Key] = ParseWire.Encode(entry.Value, true);
			}
			return wire;
		}
	}

	public static class ParseExtensions {
		public static Task<T> FetchAsync<T>(this T obj) where T : ParseObject {
			return ParseClient.Run(() => {
				obj.FetchNow();
				return obj;
			});
		}
	}
}
