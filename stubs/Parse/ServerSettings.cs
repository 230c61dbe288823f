// Stand-in for the game server's config and settings: read from Parse/settings.json beside the program, overridable by tests.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Parse {
	// Host/test-facing (not part of Parse's API): the settings file is read fresh after each engine reset;
	// Override replaces one top-level key (config or server setting) until the next reset.
	public static class ParseServerSettings {
		static Dictionary<string, object> s_file;
		static readonly Dictionary<string, object> s_overrides = new Dictionary<string, object>();

		static ParseServerSettings() {
			Engine.ResetHooks += () => {
				s_file = null;
				s_overrides.Clear();
			};
		}

		public static void Override(string key, object value) {
			s_overrides[key] = ParseWire.Encode(value);
		}

		static string FilePath {
			get { return Path.Combine(AppContext.BaseDirectory, "Parse", "settings.json"); }
		}

		// Every key, overrides applied, in stored (wire) form.
		internal static Dictionary<string, object> Current {
			get {
				if (s_file == null) {
					s_file = File.Exists(FilePath)
						? (Dictionary<string, object>)ParseWire.FromJson(File.ReadAllText(FilePath))
						: new Dictionary<string, object>();
				}
				var current = new Dictionary<string, object>(s_file);
				foreach (var entry in s_overrides) {
					current[entry.Key] = entry.Value;
				}
				return current;
			}
		}

		// A number under a path of keys, e.g. Number(0, "transaction", "items", "NewOpposition", "price", "coins").
		internal static long Number(long fallback, params string[] path) {
			object value = Current;
			foreach (string key in path) {
				var d = value as Dictionary<string, object>;
				if (d == null || !d.TryGetValue(key, out value)) {
					return fallback;
				}
			}
			return ParseWire.IsNumber(value) ? Convert.ToInt64(value) : fallback;
		}
	}
}
