// Stand-in for the game's Parse server: one store of objects per class, kept in one JSON file in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Parse {
	internal static class ParseServer {
		static Dictionary<string, List<Dictionary<string, object>>> s_classes;
		static long s_serial;
		static DateTime s_clockStart;
		static float s_clockStartEngineTime;
		static bool s_holdWrites;
		static DateTime s_lastStamp;

		static ParseServer() {
			Engine.ResetHooks += () => { s_classes = null; };
		}

		static string FilePath {
			get { return Application.persistentDataPath + "/parse_server.json"; }
		}

		// The server clock: the real time when the store was opened, moved on by the engine's unscaled time since then.
		internal static DateTime Now {
			get {
				Open();
				return s_clockStart.AddSeconds(Time.realtimeSinceStartup - s_clockStartEngineTime);
			}
		}

		// createdAt/updatedAt: the clock, at least a millisecond after the last stamp, so that rows
		// written within one frame still sort in the order they were written.
		static Dictionary<string, object> Stamp() {
			DateTime now = Now;
			if (now <= s_lastStamp) {
				now = s_lastStamp.AddMilliseconds(1);
			}
			s_lastStamp = now;
			return ParseWire.Date(now);
		}

		// Read when first needed after an engine reset; an empty store is seeded.
		static void Open() {
			if (s_classes != null) {
				return;
			}
			s_classes = new Dictionary<string, List<Dictionary<string, object>>>();
			s_serial = 0;
			s_clockStart = DateTime.UtcNow;
			s_clockStartEngineTime = Time.realtimeSinceStartup;
			s_lastStamp = DateTime.MinValue;
			if (File.Exists(FilePath)) {
				var file = (Dictionary<string, object>)ParseWire.FromJson(File.ReadAllText(FilePath));
				s_serial = Convert.ToInt64(file["serial"]);
				foreach (var entry in (Dictionary<string, object>)file["classes"]) {
					s_classes[entry.Key] = ((List<object>)entry.Value).Cast<Dictionary<string, object>>().ToList();
				}
			}
			if (s_classes.Values.All(rows => rows.Count == 0)) {
				s_holdWrites = true;
				try {
					ParseServerSeed.Load();
				}
				finally {
					s_holdWrites = false;
				}
				Write();
			}
		}

		static void Write() {
			if (s_holdWrites) {
				return;
			}
			var classes = new Dictionary<string, object>();
			foreach (var entry in s_classes) {
				classes[entry.Key] = entry.Value.Cast<object>().ToList();
			}
			var file = new Dictionary<string, object> { { "serial", s_serial }, { "classes", classes } };
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, ParseWire.ToJson(file));
		}

		// Runs work that changes many rows, writing the file once at the end.
		internal static void Batch(Action work) {
			Open();
			bool outermost = !s_holdWrites;
			s_holdWrites = true;
			try {
				work();
			}
			finally {
				if (outermost) {
					s_holdWrites = false;
					Write();
				}
			}
		}

		/// <summary>
		/// Ids come from the running serial, scrambled into ten characters, so they follow one
		/// fixed sequence, whereas Parse Server draws each objectId at random.
		/// </summary>
		internal static string NewId() {
			const string letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
			s_serial++;
			ulong x = (ulong)s_serial * 0x9E3779B97F4A7C15UL;
			x ^= x >> 31;
			x *= 0xBF58476D1CE4E5B9UL;
			x ^= x >> 29;
			var id = new StringBuilder();
			for (int i = 0; i < 10; i++) {
				id.Append(letters[(int)(x % 62)]);
				x /= 62;
			}
			return id.ToString();
		}

		#region rows
		internal static List<Dictionary<string, object>> Rows(string className) {
			Open();
			List<Dictionary<string, object>> rows;
			if (!s_classes.TryGetValue(className, out rows)) {
				rows = new List<Dictionary<string, object>>();
				s_classes[className] = rows;
			}
			return rows;
		}

		internal static Dictionary<string, object> Get(string className, string objectId) {
			if (objectId == null) {
				return null;
			}
			return Rows(className).FirstOrDefault(row => (string)row["objectId"] == objectId);
		}

		// The row a pointer (or included object) names, null when there is none.
		internal static Dictionary<string, object> Get(object pointer) {
			var d = pointer as Dictionary<string, object>;
			string type = ParseWire.TypeOf(d);
			if (type != "Pointer" && type != "Object") {
				return null;
			}
			return Get((string)d["className"], (string)d["objectId"]);
		}

		internal static Dictionary<string, object> Insert(string className, Dictionary<string, object> fields) {
			Open();
			object id;
			fields.TryGetValue("objectId", out id);
			var now = Stamp();
			var row = new Dictionary<string, object> {
				{ "objectId", id as string ?? NewId() },
				{ "createdAt", now },
				{ "updatedAt", ParseWire.Copy(now) }
			};
			foreach (var entry in fields) {
				if (entry.Key != "objectId") {
					row[entry.Key] = entry.Value;
				}
			}
			Rows(className).Add(row);
			Write();
			return row;
		}

		internal static void Changed(Dictionary<string, object> row) {
			row["updatedAt"] = Stamp();
			Write();
		}

		internal static void Remove(string className, string objectId) {
			Rows(className).RemoveAll(row => (string)row["objectId"] == objectId);
			Write();
		}

		internal static Dictionary<string, object> PointerTo(string className, Dictionary<string, object> row) {
			return ParseWire.Pointer(className, (string)row["objectId"]);
		}

		// Test- and seed-facing: adds a row, or changes the fields of the row with the same objectId.
		// Nested {__type: Object} values become rows of their own, pointed to.
		internal static string Put(string className, Dictionary<string, object> wire) {
			Open();
			foreach (string key in wire.Keys.ToList()) {
				wire[key] = StoreNested(wire[key]);
			}
			object password;
			if (className == "_User" && wire.TryGetValue("password", out password)) {
				wire.Remove("password");
				wire["_hashed_password"] = Hash(password as string);
			}
			object id;
			wire.TryGetValue("objectId", out id);
			var row = Get(className, id as string);
			if (row == null) {
				row = Insert(className, wire);
			}
			else {
				foreach (var entry in wire) {
					row[entry.Key] = entry.Value;
				}
				if (!wire.ContainsKey("updatedAt")) {
					row["updatedAt"] = Stamp();
				}
				Write();
			}
			return (string)row["objectId"];
		}

		static object StoreNested(object value) {
			var d = value as Dictionary<string, object>;
			if (d != null) {
				string type = ParseWire.TypeOf(d);
				if (type == "Object") {
					string className = (string)d["className"];
					var fields = d.Where(e => e.Key != "__type" && e.Key != "className").ToDictionary(e => e.Key, e => e.Value);
					return ParseWire.Pointer(className, Put(className, fields));
				}
				if (type == null) {
					foreach (string key in d.Keys.ToList()) {
						d[key] = StoreNested(d[key]);
					}
				}
				return d;
			}
			var list = value as List<object>;
			if (list != null) {
				return list.Select(StoreNested).ToList();
			}
			return value;
		}
		#endregion

		#region client requests
		static void CheckKey(string key) {
			if (string.IsNullOrEmpty(key) || key.StartsWith("_") || key == "objectId" || key == "createdAt" || key == "updatedAt" || key == "sessionToken") {
				throw new ParseException(ParseException.ErrorCode.InvalidKeyName, "Invalid field name: " + key + ".");
			}
		}

		internal static Dictionary<string, object> Save(string className, string objectId, Dictionary<string, object> operations, string sessionToken) {
			// The token is only checked to name an existing session. No ACL or class-level
			// permission is applied to the write, unlike Parse Server, which enforces both.
			UserForSession(sessionToken);
			bool isNew = objectId == null;
			Dictionary<string, object> row = isNew ? new Dictionary<string, object>() : Get(className, objectId);
			if (row == null) {
				throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Object not found.");
			}
			var answer = new Dictionary<string, object>();
			foreach (var operation in operations) {
				string key = operation.Key;
				if (className == "_User" && key == "password") {
					row["_hashed_password"] = Hash(operation.Value as string);
					continue;
				}
				CheckKey(key);
				var op = operation.Value as Dictionary<string, object>;
				object kind = null;
				if (op != null) {
					op.TryGetValue("__op", out kind);
				}
				if ((string)kind == "Delete") {
					row.Remove(key);
				}
				else if ((string)kind == "Increment") {
					object current;
					row.TryGetValue(key, out current);
					if (current != null && !ParseWire.IsNumber(current)) {
						throw new ParseException(ParseException.ErrorCode.InvalidJSON, "Cannot increment a non-number field: " + key + ".");
					}
					row[key] = ParseWire.AddNumbers(current, op["amount"]);
					answer[key] = row[key];
				}
				else {
					if (className == "_User" && key == "username") {
						CheckUsernameFree(operation.Value as string, objectId);
					}
					row[key] = ParseWire.Copy(operation.Value);
				}
			}
			if (isNew) {
				row = Insert(className, row);
			}
			else {
				Changed(row);
			}
			// The team last linked to a user is that user's team.
			var linkedUser = className == "Team" && operations.ContainsKey("user") ? Get(row["user"]) : null;
			if (linkedUser != null) {
				linkedUser["team"] = PointerTo("Team", row);
				Changed(linkedUser);
			}
			answer["objectId"] = row["objectId"];
			answer["createdAt"] = ParseWire.Copy(row["createdAt"]);
			answer["updatedAt"] = ParseWire.Copy(row["updatedAt"]);
			return answer;
		}

		internal static Dictionary<string, object> Fetch(string className, string objectId) {
			var row = Get(className, objectId);
			if (row == null) {
				throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Object not found.");
			}
			return ParseServerQuery.Expand(className, row, null);
		}

		internal static List<object> Find(string className, Dictionary<string, object> where, List<string> order, int skip, int limit, List<string> includes) {
			var rows = ParseServerQuery.Run(Rows(className), where, order, skip, limit < 0 ? 100 : limit);
			return rows.Select(row => (object)ParseServerQuery.Expand(className, row, includes)).ToList();
		}

		internal static int Count(string className, Dictionary<string, object> where) {
			return Rows(className).Count(row => ParseServerQuery.Matches(row, where));
		}

		internal static Dictionary<string, object> Config() {
			return (Dictionary<string, object>)ParseWire.Copy(ParseServerSettings.Current);
		}
		#endregion

		#region users and sessions
		/// <summary>
		/// The stub keeps an unsalted SHA-256 hex digest, whereas Parse Server stores a bcrypt
		/// hash, so stored password fields of the two differ.
		/// </summary>
		static string Hash(string password) {
			if (string.IsNullOrEmpty(password)) {
				return null;
			}
			using (var sha = SHA256.Create()) {
				return Convert.ToHexString(sha.ComputeHash(Encoding.UTF8.GetBytes(password)));
			}
		}

		static void CheckUsernameFree(string username, string ownObjectId) {
			if (string.IsNullOrEmpty(username)) {
				throw new ParseException(ParseException.ErrorCode.UsernameMissing, "Cannot sign up without a username.");
			}
			if (Rows("_User").Any(row => (row.ContainsKey("username") ? row["username"] as string : null) == username && (string)row["objectId"] != ownObjectId)) {
				throw new ParseException(ParseException.ErrorCode.UsernameTaken, "Account already exists for this username.");
			}
		}

		internal static Dictionary<string, object> SignUp(Dictionary<string, object> operations) {
			object username;
			object password;
			operations.TryGetValue("username", out username);
			operations.TryGetValue("password", out password);
			CheckUsernameFree(username as string, null);
			if (string.IsNullOrEmpty(password as string)) {
				throw new ParseException(ParseException.ErrorCode.PasswordMissing, "Cannot sign up without a password.");
			}
			var fields = new Dictionary<string, object>();
			foreach (var operation in operations) {
				if (operation.Key == "password") {
					continue;
				}
				CheckKey(operation.Key);
				var op = operation.Value as Dictionary<string, object>;
				if (op != null && op.ContainsKey("__op")) {
					if ((string)op["__op"] == "Increment") {
						fields[operation.Key] = op["amount"];
					}
					continue;
				}
				fields[operation.Key] = ParseWire.Copy(operation.Value);
			}
			fields["_hashed_password"] = Hash((string)password);
			return LoginAnswer(Insert("_User", fields));
		}

		internal static Dictionary<string, object> LogIn(string username, string password) {
			var row = Rows("_User").FirstOrDefault(r => r.ContainsKey("username") && r["username"] as string == username);
			object hash = null;
			if (row != null) {
				row.TryGetValue("_hashed_password", out hash);
			}
			if (row == null || string.IsNullOrEmpty(password) || hash as string != Hash(password)) {
				throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Invalid username/password.");
			}
			return LoginAnswer(row);
		}

		static Dictionary<string, object> LoginAnswer(Dictionary<string, object> user) {
			string token = "r:" + NewId() + NewId();
			Insert("_Session", new Dictionary<string, object> {
				{ "sessionToken", token },
				{ "user", PointerTo("_User", user) }
			});
			var answer = ParseServerQuery.Expand("_User", user, null);
			answer["sessionToken"] = token;
			return answer;
		}

		internal static void LogOut(string sessionToken) {
			if (sessionToken != null) {
				Rows("_Session").RemoveAll(row => row["sessionToken"] as string == sessionToken);
				Write();
			}
		}

		// The user row of a session, null without a session; an unknown session is an error.
		internal static Dictionary<string, object> UserForSession(string sessionToken) {
			if (sessionToken == null) {
				return null;
			}
			var session = Rows("_Session").FirstOrDefault(row => row["sessionToken"] as string == sessionToken);
			var user = session != null ? Get(session["user"]) : null;
			if (user == null) {
				throw new ParseException(ParseException.ErrorCode.InvalidSessionToken, "Invalid session token.");
			}
			return user;
		}

		static string FacebookId(Dictionary<string, object> user) {
			object authData;
			object facebook;
			object id;
			if (user.TryGetValue("authData", out authData) && authData is Dictionary<string, object>
				&& ((Dictionary<string, object>)authData).TryGetValue("facebook", out facebook) && facebook is Dictionary<string, object>
				&& ((Dictionary<string, object>)facebook).TryGetValue("id", out id)) {
				return id as string;
			}
			return null;
		}

		/// <summary>
		/// The facebook auth data is taken as given, whereas Parse Server first validates its
		/// access token with Facebook and fails the login if that check fails.
		/// </summary>
		internal static Dictionary<string, object> FacebookLogIn(Dictionary<string, object> facebook) {
			string facebookId = (string)facebook["id"];
			var user = Rows("_User").FirstOrDefault(row => FacebookId(row) == facebookId);
			if (user == null) {
				user = Insert("_User", new Dictionary<string, object> {
					{ "username", NewId() + NewId() },
					{ "authData", new Dictionary<string, object> { { "facebook", facebook } } }
				});
			}
			else {
				((Dictionary<string, object>)user["authData"])["facebook"] = facebook;
				Changed(user);
			}
			return LoginAnswer(user);
		}

		internal static Dictionary<string, object> FacebookLink(string userObjectId, string sessionToken, Dictionary<string, object> facebook) {
			var user = UserForSession(sessionToken);
			if (user == null || (string)user["objectId"] != userObjectId) {
				throw new ParseException(ParseException.ErrorCode.SessionMissing, "A user can only be linked while logged in as that user.");
			}
			// As in FacebookLogIn, the auth data is not validated with Facebook before it is
			// linked, unlike Parse Server.
			string facebookId = (string)facebook["id"];
			if (Rows("_User").Any(row => row != user && FacebookId(row) == facebookId)) {
				throw new ParseException(ParseException.ErrorCode.AccountAlreadyLinked, "This Facebook account is already linked to another user.");
			}
			object authData;
			if (!user.TryGetValue("authData", out authData) || !(authData is Dictionary<string, object>)) {
				authData = new Dictionary<string, object>();
				user["authData"] = authData;
			}
			((Dictionary<string, object>)authData)["facebook"] = facebook;
			Changed(user);
			return new Dictionary<string, object> {
				{ "authData", ParseWire.Copy(authData) },
				{ "updatedAt", ParseWire.Copy(user["updatedAt"]) }
			};
		}
		#endregion
	}

	// Host/test-facing (not part of Parse's API): look into and change the server stand-in's store directly.
	public static class ParseServerStore {
		// Copies of the stored rows of a class: numbers as long/double, dates as UTC DateTime (createdAt and
		// updatedAt too), pointers as {__type: "Pointer", className, objectId} dictionaries.
		public static List<Dictionary<string, object>> Objects(string className) {
			return ParseServer.Rows(className).Select(row => (Dictionary<string, object>)Readable(row)).ToList();
		}

		// Adds a row, or sets fields of the row with the given "objectId"; values may be plain C# values
		// (DateTime, ParseObject as a pointer, lists, dictionaries) or stored forms. Returns the objectId.
		public static string Put(string className, Dictionary<string, object> fields) {
			return ParseServer.Put(className, (Dictionary<string, object>)ParseWire.Encode(fields));
		}

		// The server clock (UTC).
		public static DateTime Now {
			get { return ParseServer.Now; }
		}

		static object Readable(object wire) {
			var d = wire as Dictionary<string, object>;
			if (d != null) {
				if (ParseWire.TypeOf(d) == "Date") {
					return ParseWire.ParseIso((string)d["iso"]);
				}
				return d.ToDictionary(e => e.Key, e => Readable(e.Value));
			}
			var list = wire as List<object>;
			if (list != null) {
				return list.Select(Readable).ToList();
			}
			return wire;
		}
	}
}
