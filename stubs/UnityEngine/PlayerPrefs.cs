// Stand-in for UnityEngine's PlayerPrefs: ints, floats and strings kept in PlayerPrefs.json in the persistent data folder.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
	public static class PlayerPrefs {
		sealed class Store {
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static Store s_store = new Store();

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		internal static void Load() {
			s_store = new Store();
			if (File.Exists(FilePath)) {
				try {
					s_store = JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) ?? new Store();
				}
				catch (JsonException e) {
					Debug.LogWarning("PlayerPrefs file unreadable, starting empty: " + e.Message);
				}
			}
		}

		public static void Save() {
			if (Application.persistentDataPath == null) return;
			File.WriteAllText(FilePath, JsonSerializer.Serialize(s_store, new JsonSerializerOptions { WriteIndented = true }));
		}

		static void Remove(string key) {
			s_store.ints.Remove(key);
			s_store.floats.Remove(key);
			s_store.strings.Remove(key);
		}

		/// <summary>
		/// Each set writes the whole file at once through Save, while Unity keeps changes in memory
		/// until Save is called or the application quits normally.
		/// </summary>
		public static void SetInt(string key, int value) { Remove(key); s_store.ints[key] = value; Save(); }
		public static void SetString(string key, string value) { Remove(key); s_store.strings[key] = value ?? ""; Save(); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) {
			int v;
			return s_store.ints.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue) {
			float v;
			return s_store.floats.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) {
			string v;
			return s_store.strings.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static bool HasKey(string key) {
			return s_store.ints.ContainsKey(key) || s_store.floats.ContainsKey(key) || s_store.strings.ContainsKey(key);
		}

		public static void DeleteKey(string key) { Remove(key); Save(); }
	}
}
