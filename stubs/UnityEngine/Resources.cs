// Stand-in for UnityEngine's Resources and TextAsset: data files under <app>/Resources (text and textures) and registered prefabs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine {
	public class TextAsset : Object {
		readonly byte[] m_bytes;

		internal TextAsset(string name, byte[] bytes) {
			this.name = name;
			m_bytes = bytes;
		}

		public string text {
			get {
				int bom = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_bytes, bom, m_bytes.Length - bom);
			}
		}

		public override string ToString() { return text; }
	}

	public static class Resources {
		static readonly HashSet<string> s_textExtensions = new HashSet<string> { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };
		static readonly HashSet<string> s_imageExtensions = new HashSet<string> { ".png", ".jpg", ".jpeg" };
		static SortedDictionary<string, List<string>> s_index;
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

		internal static void Reset() {
			s_index = null;
			s_cache.Clear();
		}

		static string Key(string path) { return path.Replace('\\', '/').Trim('/').ToLowerInvariant(); }

		// Resources-relative path without extension (lower case) -> files.
		static SortedDictionary<string, List<string>> Index() {
			if (s_index != null) return s_index;
			s_index = new SortedDictionary<string, List<string>>(StringComparer.Ordinal);
			string root = Path.Combine(AppContext.BaseDirectory, "Resources");
			if (!Directory.Exists(root)) return s_index;
			foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories)) {
				string ext = Path.GetExtension(file).ToLowerInvariant();
				// Files with any other extension are never found by Load or LoadAll here, while
				// Unity loads every asset type under a Resources folder.
				if (!s_textExtensions.Contains(ext) && !s_imageExtensions.Contains(ext)) continue;
				string rel = Path.GetRelativePath(root, file);
				string key = Key(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length));
				List<string> files;
				if (!s_index.TryGetValue(key, out files)) s_index[key] = files = new List<string>();
				files.Add(file);
				files.Sort(StringComparer.Ordinal);
			}
			return s_index;
		}

		static Object LoadFile(string file) {
			Object asset;
			if (s_cache.TryGetValue(file, out asset) && !Object.IsNull(asset)) return asset;
			string ext = Path.GetExtension(file).ToLowerInvariant();
			string name = Path.GetFileNameWithoutExtension(file);
			byte[] bytes = File.ReadAllBytes(file);
			if (s_textExtensions.Contains(ext)) {
				asset = new TextAsset(name, bytes);
			}
			else {
				Texture2D tex = new Texture2D(2, 2);
				tex.LoadImage(bytes);
				tex.name = name;
				asset = tex;
			}
			return s_cache[file] = asset;
		}

		static Object AsType(Object asset, Type type) {
			if (asset == null) return null;
			if (type.IsInstanceOfType(asset)) return asset;
			GameObject go = asset as GameObject;
			if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return null;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance) {
			string key = Key(path);
			Object found = AsType(Engine.LoadPrefab(key), systemTypeInstance);
			if (found != null) return found;
			List<string> files;
			if (!Index().TryGetValue(key, out files)) return null;
			foreach (string file in files) {
				found = AsType(LoadFile(file), systemTypeInstance);
				if (found != null) return found;
			}
			return null;
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

		// Every asset in the folder and its subfolders (or in the file of that path), by path.
		public static Object[] LoadAll(string path, Type systemTypeInstance) {
			string key = Key(path);
			SortedDictionary<string, Object> found = new SortedDictionary<string, Object>(StringComparer.Ordinal);
			foreach (KeyValuePair<string, List<string>> e in Index()) {
				if (!Under(e.Key, key)) continue;
				for (int i = 0; i < e.Value.Count; i++) {
					Object asset = AsType(LoadFile(e.Value[i]), systemTypeInstance);
					if (asset != null) found[e.Key + "\0" + i] = asset;
				}
			}
			foreach (string prefab in Engine.PrefabPaths()) {
				string p = Key(prefab);
				if (!Under(p, key)) continue;
				Object asset = AsType(Engine.LoadPrefab(p), systemTypeInstance);
				if (asset != null) found[p + "\0p"] = asset;
			}
			return new List<Object>(found.Values).ToArray();
		}

		static bool Under(string key, string folder) {
			return folder.Length == 0 || key == folder || key.StartsWith(folder + "/", StringComparison.Ordinal);
		}

		/// <summary>
		/// Frees nothing here, unlike Unity, which unloads the assets that nothing references any
		/// longer.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(true); }

		public static void UnloadAsset(Object assetToUnload) {
			if (assetToUnload is GameObject || assetToUnload is Component) {
				Debug.LogError("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components or AssetBundles");
				return;
			}
			foreach (KeyValuePair<string, Object> e in new List<KeyValuePair<string, Object>>(s_cache)) {
				if (ReferenceEquals(e.Value, assetToUnload)) s_cache.Remove(e.Key);
			}
		}
	}
}
