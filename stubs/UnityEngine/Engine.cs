// Stand-in for the Unity player loop: the host-facing Engine class (frames, scenes, prefabs, logs, input) and the lifecycle behind it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		internal enum Phase { Idle, Fixed, Update, Late, EndOfFrame }

		sealed class LoadRequest {
			internal string name;
			internal bool additive;
			internal AsyncOperation op;
		}

		sealed class Method {
			internal MethodInfo info;
			internal Type[] args;
		}

		// Where Debug.Log and friends go (besides LogLines); the host may replace it.
		public static Action<string, LogType> Log = DefaultLog;
		// Everything logged since Reset, errors prefixed "ERROR: " and warnings "WARNING: ".
		public static readonly List<string> LogLines = new List<string>();
		// Other stand-ins subscribe here to clear their own static state on Reset.
		public static event Action ResetHooks;

		static bool QuitRequested { get; set; }
		static bool IsPaused { get; set; }

		internal static Phase s_phase;
		internal static int s_buildingTemplate;
		internal static bool s_quitPending, s_loadingNow;

		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<Component> s_components = new List<Component>();
		static readonly List<Component> s_pendingStart = new List<Component>();
		static readonly List<KeyValuePair<Object, double>> s_destroyQueue = new List<KeyValuePair<Object, double>>();
		static readonly List<LoadRequest> s_loads = new List<LoadRequest>();
		static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Func<GameObject>> s_prefabBuilders = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<Type, Dictionary<string, Method[]>> s_methods = new Dictionary<Type, Dictionary<string, Method[]>>();
		static bool s_dirty;
		static int s_lastId = 1 << 30;

		// ---- host API ----

		public static void Reset(string dataPath) {
			foreach (GameObject go in s_objects) go.m_destroyed = true;
			foreach (Component c in s_components) c.m_destroyed = true;
			s_objects.Clear();
			s_components.Clear();
			s_pendingStart.Clear();
			s_destroyQueue.Clear();
			s_loads.Clear();
			s_prefabs.Clear();
			Scheduler.Reset();
			Time.Reset();
			Random.InitState(Environment.TickCount);
			Input.Reset();
			Screen.Reset();
			Resources.Reset();
			s_phase = Phase.Idle;
			s_buildingTemplate = 0;
			s_quitPending = s_loadingNow = false;
			IsPaused = false;
			QuitRequested = false;
			LogLines.Clear();
			Application.Reset(dataPath);
			PlayerPrefs.Load();
			if (ResetHooks != null) ResetHooks();
		}

		public static void RegisterScene(string name, Action build) {
			s_scenes[name] = build;
		}

		public static void RegisterPrefab(string resourcesPath, Func<GameObject> build) {
			s_prefabBuilders[resourcesPath] = build;
			s_prefabs.Remove(resourcesPath);
		}

		public static void Step() {
			if (IsPaused) {
				Time.s_realtime += Time.FrameTime;
				Time.s_unscaledTime += Time.FrameTime;
				return;
			}
			Time.s_frameCount++;
			Time.s_unscaledDeltaTime = Time.FrameTime;
			Time.s_deltaTime = Time.FrameTime * Time.timeScale;
			Time.s_time += Time.s_deltaTime;
			Time.s_unscaledTime += Time.FrameTime;
			Time.s_realtime += Time.FrameTime;
			Input.BeginFrame();
			s_phase = Phase.Fixed;
			RunStarts();
			// This loop has no upper limit on fixed steps per frame; Unity caps the catch-up, and
			// deltaTime itself, with Time.maximumDeltaTime.
			while (Time.s_fixedTime + Time.fixedDeltaTime <= Time.s_time + 1e-6) {
				Time.s_fixedTime += Time.fixedDeltaTime;
				Time.s_inFixed = true;
				Each("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
				Scheduler.Resume(Phase.Fixed);
				Time.s_inFixed = false;
			}
			s_phase = Phase.Update;
			RunStarts();
			Each("Update");
			Scheduler.Resume(Phase.Update);
			s_phase = Phase.Late;
			Each("LateUpdate");
			s_phase = Phase.EndOfFrame;
			Scheduler.Resume(Phase.EndOfFrame);
			ProcessDestroys();
			ProcessLoads();
			if (s_quitPending) Quit();
			s_phase = Phase.Idle;
			Compact();
		}

		public static void Run(float seconds) {
			if (IsPaused) {
				Time.s_realtime += seconds;
				Time.s_unscaledTime += seconds;
				return;
			}
			int frames = (int)Math.Ceiling(seconds / Time.FrameTime - 1e-4);
			for (int i = 0; i < frames; i++) Step();
		}

		// The device hangs: real time passes with no frame run (game time stands still).
		public static void Stall(float seconds) {
			Time.s_realtime += seconds;
			Time.s_unscaledTime += seconds;
		}

		public static void SetNetwork(bool reachable) {
			Application.s_reachability = reachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
		}

		// Going to the background: focus lost, then paused; coming back: resumed, then focus.
		public static void Pause(bool paused) {
			if (paused == IsPaused) return;
			if (paused) {
				SendAll("OnApplicationFocus", false);
				SendAll("OnApplicationPause", true);
				IsPaused = true;
			}
			else {
				IsPaused = false;
				SendAll("OnApplicationPause", false);
				SendAll("OnApplicationFocus", true);
			}
		}

		public static void Quit() {
			s_quitPending = false;
			if (QuitRequested) return;
			QuitRequested = true;
			// Only OnApplicationQuit is sent, and Step can still run frames afterwards; a Unity
			// player that quits also disables and destroys its objects, calling OnDisable and
			// OnDestroy on them.
			SendAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		// Every live object of type T in the scenes, active or not (prefab templates left out).
		public static T[] AllObjects<T>() where T : Object {
			return Live(typeof(T)).ConvertAll(o => (T)o).ToArray();
		}

		public static void Touch(Vector2 screenPos, TouchPhase phase) { Input.QueueTouch(screenPos, phase); }

		public static void PressKey(KeyCode key) { Input.QueueKey(key); }

		// ---- logging ----

		static string Prefix(LogType type) {
			return type == LogType.Log ? "" : type == LogType.Warning ? "WARNING: " : "ERROR: ";
		}

		static void DefaultLog(string message, LogType type) { Console.WriteLine(Prefix(type) + message); }

		internal static void Write(string message, LogType type, string stackTrace) {
			LogLines.Add(Prefix(type) + message);
			if (Log != null) Log(message, type);
			Application.Notify(message, stackTrace, type);
		}

		// ---- objects ----

		internal static int NewId() { return ++s_lastId; }

		internal static void AddLive(GameObject go) { s_objects.Add(go); }
		internal static void AddLive(Component c) { s_components.Add(c); }

		static bool IsTemplate(GameObject go) {
			Transform t = go.transform;
			while (t.m_parent != null) t = t.m_parent;
			return t.m_gameObject.m_template;
		}

		static void Compact() {
			if (!s_dirty) return;
			s_dirty = false;
			s_objects.RemoveAll(g => g.m_destroyed);
			s_components.RemoveAll(c => c.m_destroyed);
		}

		internal static List<Object> Live(Type type) {
			Compact();
			List<Object> list = new List<Object>();
			if (type.IsAssignableFrom(typeof(GameObject))) {
				foreach (GameObject go in s_objects) if (!go.m_destroyed && !IsTemplate(go)) list.Add(go);
			}
			if (type.IsAssignableFrom(typeof(Component)) || typeof(Component).IsAssignableFrom(type)) {
				foreach (Component c in s_components) {
					if (!c.m_destroyed && type.IsInstanceOfType(c) && !IsTemplate(c.m_gameObject)) list.Add(c);
				}
			}
			return list;
		}

		internal static List<GameObject> LiveObjects() {
			return Live(typeof(GameObject)).ConvertAll(o => (GameObject)o);
		}

		// ---- lifecycle ----

		// Brings a component's callbacks in line with its object's active state and its enabled flag.
		internal static void UpdateState(Component c) {
			GameObject go = c.m_gameObject;
			if (c.m_destroyed || go == null || go.m_destroyed) return;
			if (!c.m_awoken && go.activeInHierarchy) {
				c.m_awoken = true;
				CallLifecycle(c, "Awake", null);
				if (c.m_destroyed) return;
			}
			bool active = go.activeInHierarchy;
			Behaviour b = c as Behaviour;
			bool live = active && (b == null || b.m_enabled);
			if (live && !c.m_live) {
				c.m_live = true;
				if (!c.m_started) s_pendingStart.Add(c);
				CallLifecycle(c, "OnEnable", null);
			}
			else if (!live && c.m_live) {
				c.m_live = false;
				CallLifecycle(c, "OnDisable", null);
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (!active && mb != null && mb.m_coroutines.Count > 0) mb.StopAllCoroutines();
		}

		internal static void Refresh(GameObject go) {
			if (go.m_destroyed) return;
			foreach (Component c in go.m_components.ToArray()) UpdateState(c);
			foreach (Transform t in go.transform.m_children.ToArray()) Refresh(t.m_gameObject);
		}

		static void RunStarts() {
			Component[] batch = s_pendingStart.ToArray();
			s_pendingStart.Clear();
			foreach (Component c in batch) {
				if (c.m_destroyed || c.m_started || !c.m_live) continue;
				c.m_started = true;
				CallLifecycle(c, "Start", null);
			}
		}

		static void Each(string method) {
			foreach (Component c in s_components.ToArray()) {
				if (!c.m_live || !c.m_started || c.m_destroyed) continue;
				MethodInfo m = FindMethod(c.GetType(), method, 0, null);
				if (m != null) Call(c, m, null);
			}
		}

		static void SendAll(string method, object arg) {
			foreach (Component c in s_components.ToArray()) {
				if (c.m_destroyed || !c.m_awoken || !c.m_gameObject.activeInHierarchy) continue;
				CallLifecycle(c, method, arg == null ? null : new[] { arg });
			}
		}

		static void CallLifecycle(Component c, string method, object[] args) {
			MethodInfo m = FindMethod(c.GetType(), method, args == null ? 0 : 1, args == null ? null : args[0]);
			if (m != null) Call(c, m, args);
		}

		// Calls a method as the engine does: exceptions are logged, an IEnumerator result runs as a coroutine.
		internal static object Call(object target, MethodInfo m, object[] args) {
			try {
				object r = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
				System.Collections.IEnumerator routine = r as System.Collections.IEnumerator;
				MonoBehaviour mb = target as MonoBehaviour;
				// Any method whose result is an IEnumerator starts a coroutine here, Update and
				// LateUpdate included; Unity runs Start and event messages as coroutines but
				// reports a script error for an Update that is one.
				if (routine != null && mb != null) Scheduler.Start(mb, routine, null, false);
				return r;
			}
			catch (Exception e) {
				Debug.LogException(e);
				return null;
			}
		}

		static Method[] Methods(Type type, string name) {
			Dictionary<string, Method[]> byName;
			if (!s_methods.TryGetValue(type, out byName)) s_methods[type] = byName = new Dictionary<string, Method[]>();
			Method[] found;
			if (byName.TryGetValue(name, out found)) return found;
			List<Method> list = new List<Method>();
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					ParameterInfo[] p = m.GetParameters();
					if (p.Length <= 1) list.Add(new Method { info = m, args = Array.ConvertAll(p, x => x.ParameterType) });
				}
			}
			return byName[name] = list.ToArray();
		}

		// The most derived method of that name taking argc arguments (the argument, if given, must fit).
		internal static MethodInfo FindMethod(Type type, string name, int argc, object arg) {
			foreach (Method m in Methods(type, name)) {
				if (m.args.Length != argc) continue;
				if (argc == 1 && arg != null && !m.args[0].IsInstanceOfType(arg)) continue;
				return m.info;
			}
			return null;
		}

		// SendMessage: every component of an active object with a method of that name, private too.
		internal static bool Send(GameObject go, string method, object value, bool hasValue, SendMessageOptions options) {
			bool received = false;
			if (go.activeInHierarchy) {
				foreach (Component c in go.m_components.ToArray()) {
					if (c.m_destroyed) continue;
					MethodInfo one = FindMethod(c.GetType(), method, 1, value);
					MethodInfo none = FindMethod(c.GetType(), method, 0, null);
					// With no value given and only a one-parameter method, this stub still calls
					// it, with null or the parameter type's default; Unity instead logs that the
					// function requires a parameter and does not call it.
					if (one != null && (hasValue || none == null)) {
						Type p = one.GetParameters()[0].ParameterType;
						object arg = value != null || !p.IsValueType ? value : Activator.CreateInstance(p);
						Call(c, one, new[] { arg });
					}
					else if (none != null) Call(c, none, null);
					else continue;
					received = true;
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("SendMessage " + method + " has no receiver!");
			}
			return received;
		}

		// ---- destruction ----

		internal static void QueueDestroy(Object o, float delay) {
			if (Object.IsNull(o)) return;
			s_destroyQueue.Add(new KeyValuePair<Object, double>(o, Time.s_time + delay));
		}

		static void ProcessDestroys() {
			List<KeyValuePair<Object, double>> due = s_destroyQueue.FindAll(e => Time.s_time >= e.Value - 1e-9);
			s_destroyQueue.RemoveAll(e => Time.s_time >= e.Value - 1e-9);
			foreach (KeyValuePair<Object, double> e in due) DestroyNow(e.Key);
		}

		internal static void DestroyNow(Object o) {
			if (Object.IsNull(o)) return;
			if (o is GameObject) {
				DestroyTree((GameObject)o);
			}
			else if (o is Transform) {
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			}
			else if (o is Component) {
				Component c = (Component)o;
				if (c.m_live) {
					c.m_live = false;
					CallLifecycle(c, "OnDisable", null);
				}
				Kill(c);
				c.m_gameObject.m_components.Remove(c);
			}
			else {
				o.m_destroyed = true;
			}
		}

		static void DestroyTree(GameObject root) {
			if (root.m_destroyed || root.m_destroying) return;
			List<GameObject> all = new List<GameObject>();
			Gather(root, all);
			foreach (GameObject g in all) g.m_destroying = true;
			foreach (GameObject g in all) {
				foreach (Component c in g.m_components.ToArray()) {
					if (!c.m_live) continue;
					c.m_live = false;
					CallLifecycle(c, "OnDisable", null);
				}
			}
			foreach (GameObject g in all) foreach (Component c in g.m_components.ToArray()) Kill(c);
			foreach (GameObject g in all) g.m_destroyed = true;
			Transform p = root.transform.m_parent;
			if (p != null) p.m_children.Remove(root.transform);
			s_dirty = true;
		}

		static void Gather(GameObject g, List<GameObject> all) {
			if (g.m_destroyed || g.m_destroying) return;
			all.Add(g);
			foreach (Transform t in g.transform.m_children) Gather(t.m_gameObject, all);
		}

		static void Kill(Component c) {
			if (c.m_destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) {
				mb.StopAllCoroutines();
				Scheduler.CancelInvoke(mb, null);
			}
			if (c.m_awoken) CallLifecycle(c, "OnDestroy", null);
			c.m_destroyed = true;
			c.m_live = false;
			s_dirty = true;
		}

		// ---- scenes and prefabs ----

		internal static bool IsLoading { get { return s_loads.Count > 0 || s_loadingNow; } }

		internal static bool HasScene(string name) { return name != null && s_scenes.ContainsKey(name); }

		internal static AsyncOperation RequestLoad(string name, bool additive) {
			if (!HasScene(name)) {
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return null;
			}
			AsyncOperation op = new AsyncOperation(false);
			s_loads.Add(new LoadRequest { name = name, additive = additive, op = op });
			return op;
		}

		// End of frame: the old scene's objects go (unless kept), then the new scene is built.
		static void ProcessLoads() {
			LoadRequest[] batch = s_loads.ToArray();
			s_loads.Clear();
			s_loadingNow = true;
			foreach (LoadRequest r in batch) {
				if (!r.additive) {
					foreach (GameObject go in s_objects.ToArray()) {
						if (!go.m_destroyed && go.transform.m_parent == null && !go.m_dontDestroy && !go.m_template) DestroyTree(go);
					}
					Compact();
					Application.s_loadedLevelName = r.name;
				}
				try {
					s_scenes[r.name]();
				}
				catch (Exception e) {
					Debug.LogException(e);
				}
				r.op.m_done = true;
			}
			s_loadingNow = false;
		}

		// A registered prefab: built once, kept as an inactive template outside the scenes.
		internal static GameObject LoadPrefab(string path) {
			GameObject go;
			if (s_prefabs.TryGetValue(path, out go) && !Object.IsNull(go)) return go;
			Func<GameObject> build;
			if (!s_prefabBuilders.TryGetValue(path, out build)) return null;
			s_buildingTemplate++;
			try {
				go = build();
			}
			catch (Exception e) {
				Debug.LogException(e);
				go = null;
			}
			finally {
				s_buildingTemplate--;
			}
			if (Object.IsNull(go)) return null;
			go.m_template = true;
			s_prefabs[path] = go;
			return go;
		}

		internal static List<string> PrefabPaths() { return new List<string>(s_prefabBuilders.Keys); }
	}
}
