// Stand-in for the Parse SDK's client state: the current user, installation and config kept in a file in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace Parse {
	internal static class ParseClient {
		static bool s_loaded;
		static ParseUser s_currentUser;
		static ParseInstallation s_currentInstallation;
		static ParseConfig s_currentConfig;

		static ParseClient() {
			Engine.ResetHooks += () => {
				s_loaded = false;
				s_currentUser = null;
				s_currentInstallation = null;
				s_currentConfig = null;
			};
		}

		static string FilePath {
			get { return Application.persistentDataPath + "/parse_client.json"; }
		}

		// Read on first need after an engine reset, so the next start finds the signed-in user.
		static void Load() {
			if (s_loaded) {
				return;
			}
			s_loaded = true;
			if (!File.Exists(FilePath)) {
				return;
			}
			var state = (Dictionary<string, object>)ParseWire.FromJson(File.ReadAllText(FilePath));
			object wire;
			if (state.TryGetValue("currentUser", out wire) && wire != null) {
				s_currentUser = (ParseUser)ParseWire.Decode(wire, new Dictionary<string, ParseObject>());
			}
			if (state.TryGetValue("currentInstallation", out wire) && wire != null) {
				s_currentInstallation = (ParseInstallation)ParseWire.Decode(wire, new Dictionary<string, ParseObject>());
			}
			if (state.TryGetValue("currentConfig", out wire) && wire != null) {
				s_currentConfig = new ParseConfig((Dictionary<string, object>)ParseWire.Decode(wire, new Dictionary<string, ParseObject>()));
			}
		}

		static void Save() {
			var state = new Dictionary<string, object>();
			if (s_currentUser != null) {
				var user = s_currentUser.ToWireObject();
				user["sessionToken"] = s_currentUser.SessionToken;
				state["currentUser"] = user;
			}
			if (s_currentInstallation != null) {
				state["currentInstallation"] = s_currentInstallation.ToWireObject();
			}
			if (s_currentConfig != null) {
				state["currentConfig"] = ParseWire.Encode(s_currentConfig.Values, true);
			}
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, ParseWire.ToJson(state, true));
		}

		internal static ParseUser CurrentUser {
			get {
				Load();
				return s_currentUser;
			}
			set {
				Load();
				s_currentUser = value;
				Save();
			}
		}

		internal static string SessionToken {
			get { return CurrentUser != null ? CurrentUser.SessionToken : null; }
		}

		internal static ParseInstallation CurrentInstallation {
			get {
				Load();
				if (s_currentInstallation == null) {
					s_currentInstallation = new ParseInstallation();
					s_currentInstallation["installationId"] = Guid.NewGuid().ToString();
					// The device type and time zone are fixed values here, whereas the Parse SDK
					// fills them in from the platform the game runs on and from the device's own
					// time zone.
					s_currentInstallation["deviceType"] = "dotnet";
					s_currentInstallation["timeZone"] = "UTC";
					Save();
				}
				return s_currentInstallation;
			}
		}

		internal static ParseConfig CurrentConfig {
			get {
				Load();
				return s_currentConfig ?? new ParseConfig(new Dictionary<string, object>());
			}
			set {
				Load();
				s_currentConfig = value;
				Save();
			}
		}

		// Called after an object was saved or fetched: the current user and installation are kept on disk.
		internal static void Persist(ParseObject obj) {
			if (obj != null && s_loaded && (obj == s_currentUser || obj == s_currentInstallation)) {
				Save();
			}
		}

		// Every server call completes at once: a result, or a faulted task holding the error.
		internal static Task<T> Run<T>(Func<T> call) {
			try {
				CheckNetwork();
				return Task.FromResult(call());
			}
			catch (ParseException e) {
				return Task.FromException<T>(e);
			}
			catch (Exception e) {
				if (!(e is InvalidCastException || e is KeyNotFoundException || e is ArgumentException || e is InvalidOperationException)) {
					Debug.LogError("Parse stand-in: " + e);
				}
				return Task.FromException<T>(e);
			}
		}

		internal static Task Run(Action call) {
			return Run<bool>(() => {
				call();
				return true;
			});
		}

		static void CheckNetwork() {
			// Whenever Unity reports no reachable network, every call fails with ConnectionFailed
			// before it runs; with the Parse SDK, that error comes from the failed request
			// instead.
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				throw new ParseException(ParseException.ErrorCode.ConnectionFailed, "The network is unreachable.");
			}
		}
	}
}
