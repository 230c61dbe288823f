// Stand-in for UnityEngine.Object: Unity's null semantics, names, Destroy, Instantiate, FindObjectOfType; Unity's serializer rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	public class Object {
		static int s_nextId;
		internal int m_id = ++s_nextId;
		internal bool m_destroyed;
		string m_name = "";

		/// <summary>
		/// A destroyed object still returns its stored name in this stub. Unity throws a
		/// MissingReferenceException when a destroyed object's name is read.
		/// </summary>
		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return m_name; }
		internal virtual void SetName(string value) { m_name = value; }

		public override string ToString() {
			return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other) {
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}

		public override int GetHashCode() { return m_id; }

		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { Engine.QueueDestroy(obj, 0f); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			if (go != null) go.transform.root.gameObject.m_dontDestroy = true;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Serializer.Clone(original, null, false, true, position, rotation);
		}
		public static T Instantiate<T>(T original) where T : Object {
			return (T)Serializer.Clone(original, null, false, false, Vector3.zero, Quaternion.identity);
		}

		public static Object FindObjectOfType(Type type) {
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object[] FindObjectsOfType(Type type) {
			List<Object> found = new List<Object>();
			foreach (Object o in Engine.Live(type)) {
				GameObject go = o as GameObject ?? ((Component)o).gameObject;
				if (go.activeInHierarchy) found.Add(o);
			}
			return found.ToArray();
		}
		public static T[] FindObjectsOfType<T>() where T : Object {
			return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
		}
	}

	// Unity's serializer, as the game sees it: which fields are serialized, the fill on AddComponent, and Instantiate's copy.
	internal static class Serializer {
		static readonly Dictionary<Type, FieldInfo[]> s_serialized = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, FieldInfo[]> s_all = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, bool> s_hasRefs = new Dictionary<Type, bool>();
		static readonly HashSet<string> s_unityClasses = new HashSet<string> { "AnimationCurve", "Gradient", "RectOffset", "GUIStyle" };
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static bool IsBase(Type t) {
			return t == null || t == typeof(object) || t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object);
		}

		static bool IsSystem(Type t) {
			return t.Assembly == typeof(object).Assembly || (t.Namespace != null && t.Namespace.StartsWith("System"));
		}

		// False for primitives, enums and structs made only of them: those copy as they are.
		static bool HasRefs(Type t) {
			if (t.IsPrimitive || t.IsEnum || t.IsPointer) return false;
			if (!t.IsValueType) return true;
			bool refs;
			if (s_hasRefs.TryGetValue(t, out refs)) return refs;
			s_hasRefs[t] = false;
			refs = false;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) refs |= HasRefs(f.FieldType);
			return s_hasRefs[t] = refs;
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		// Every instance field down to (not including) the engine's own base classes.
		internal static FieldInfo[] AllFields(Type type) {
			FieldInfo[] fields;
			if (s_all.TryGetValue(type, out fields)) return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; !IsBase(t); t = t.BaseType) list.AddRange(t.GetFields(Declared));
			return s_all[type] = list.ToArray();
		}

		// Fields Unity would serialize: public or [SerializeField], not [NonSerialized], of a type Unity serializes.
		internal static FieldInfo[] SerializedFields(Type type) {
			FieldInfo[] fields;
			if (s_serialized.TryGetValue(type, out fields)) return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			foreach (FieldInfo f in AllFields(type)) {
				if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
				if (IsSerializableType(f.FieldType)) list.Add(f);
			}
			return s_serialized[type] = list.ToArray();
		}

		internal static bool IsSerializableType(Type t) {
			if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
			if (IsList(t)) return IsElement(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.Namespace == "UnityEngine") return t.IsValueType || s_unityClasses.Contains(t.Name);
			if (t.IsGenericType || t.IsInterface || t.IsAbstract || IsSystem(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static bool IsElement(Type t) { return !t.IsArray && !IsList(t) && IsSerializableType(t); }

		static bool IsPlain(Type t) {
			return !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && t.Namespace != "UnityEngine";
		}

		// What Unity's serializer leaves in a new component: empty strings, lists, arrays and [Serializable] instances.
		internal static void Fill(object target, Type type, int depth) {
			foreach (FieldInfo f in SerializedFields(type)) {
				Type ft = f.FieldType;
				object v = f.GetValue(target);
				if (ft == typeof(string)) {
					if (v == null) f.SetValue(target, "");
				}
				else if (ft.IsArray) {
					if (v == null) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
				}
				else if (IsList(ft)) {
					if (v == null) f.SetValue(target, Activator.CreateInstance(ft));
				}
				else if (ft.Namespace == "UnityEngine" && !ft.IsValueType && !typeof(Object).IsAssignableFrom(ft)) {
					if (v == null && ft.GetConstructor(Type.EmptyTypes) != null) f.SetValue(target, Activator.CreateInstance(ft));
				}
				else if (IsPlain(ft) && depth < 7) {
					if (v == null) v = Create(ft);
					Fill(v, ft, depth + 1);
					f.SetValue(target, v);
				}
			}
		}

		static object Create(Type t) {
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}

		internal static Object Clone(Object original, Transform parent, bool worldStays, bool setPose, Vector3 pos, Quaternion rot) {
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject source = original as GameObject;
			if (source == null && original is Component) source = ((Component)original).gameObject;
			if (source == null) {
				Object asset = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
				map[original] = asset;
				foreach (FieldInfo f in FieldsOf(original.GetType())) f.SetValue(asset, Copy(f.GetValue(original), map, false));
				asset.m_id = Engine.NewId();
				asset.m_destroyed = false;
				asset.name = original.name + "(Clone)";
				return asset;
			}
			List<Component> pairs = new List<Component>();
			GameObject root = CloneTree(source, null, map, pairs);
			for (int i = 0; i < pairs.Count; i += 2) CopyComponent(pairs[i], pairs[i + 1], map);
			root.name = source.name + "(Clone)";
			Transform t = root.transform;
			if (parent != null) {
				Vector3 wp = source.transform.position;
				Quaternion wr = source.transform.rotation;
				t.m_parent = parent;
				parent.m_children.Add(t);
				if (worldStays) { t.position = wp; t.rotation = wr; }
			}
			if (setPose) { t.position = pos; t.rotation = rot; }
			Engine.Refresh(root);
			return original is GameObject ? root : (Object)map[original];
		}

		// Fields of a non-scene asset (texture, material...): every field from Object down.
		static List<FieldInfo> FieldsOf(Type type) {
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType) list.AddRange(t.GetFields(Declared));
			return list;
		}

		static GameObject CloneTree(GameObject src, GameObject parent, Dictionary<object, object> map, List<Component> pairs) {
			GameObject g = new GameObject(src.name);
			g.m_activeSelf = src.m_activeSelf;
			g.tag = src.tag;
			g.layer = src.layer;
			g.isStatic = src.isStatic;
			map[src] = g;
			map[src.transform] = g.transform;
			Transform st = src.transform, gt = g.transform;
			gt.m_localPosition = st.m_localPosition;
			gt.m_localRotation = st.m_localRotation;
			gt.m_localScale = st.m_localScale;
			if (parent != null) {
				gt.m_parent = parent.transform;
				parent.transform.m_children.Add(gt);
			}
			foreach (Component c in src.m_components) {
				if (c is Transform) continue;
				Component d = (Component)Create(c.GetType());
				d.m_gameObject = g;
				g.m_components.Add(d);
				Engine.AddLive(d);
				map[c] = d;
				pairs.Add(c);
				pairs.Add(d);
			}
			foreach (Transform child in st.m_children) CloneTree(child.gameObject, g, map, pairs);
			return g;
		}

		// Scripts (MonoBehaviours): serialized fields only, by value, as Unity's Instantiate does; the others keep
		// their initial values. Built-in components (Rigidbody, Camera, Animation...): every field, object graphs
		// copied. References to objects of the clone are remapped to the clone's.
		static void CopyComponent(Component src, Component dst, Dictionary<object, object> map) {
			if (src is Behaviour) ((Behaviour)dst).m_enabled = ((Behaviour)src).m_enabled;
			bool script = src is MonoBehaviour;
			foreach (FieldInfo f in script ? SerializedFields(src.GetType()) : AllFields(src.GetType())) {
				f.SetValue(dst, Copy(f.GetValue(src), map, script));
			}
		}

		static object Copy(object v, Dictionary<object, object> map, bool byValue) {
			if (v == null) return null;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			Type t = v.GetType();
			if (!HasRefs(t) || v is string || v is Type || v is Delegate || v is Pointer) return v;
			if (t.Namespace == "UnityEngine") byValue = false;
			if (!byValue && map.TryGetValue(v, out mapped)) return mapped;
			if (v is Array) {
				Array a = (Array)((Array)v).Clone();
				if (!byValue) map[v] = a;
				if (a.Rank == 1 && HasRefs(t.GetElementType())) {
					for (int i = 0; i < a.Length; i++) a.SetValue(Copy(a.GetValue(i), map, byValue), i);
				}
				return a;
			}
			if (IsList(t)) {
				IList list = (IList)Activator.CreateInstance(t);
				if (!byValue) map[v] = list;
				foreach (object item in (IList)v) list.Add(Copy(item, map, byValue));
				return list;
			}
			if (v is IDictionary && t.IsGenericType && !byValue) {
				PropertyInfo comparer = t.GetProperty("Comparer");
				IDictionary d = (IDictionary)(comparer != null ? Activator.CreateInstance(t, comparer.GetValue(v)) : Activator.CreateInstance(t));
				map[v] = d;
				foreach (DictionaryEntry e in (IDictionary)v) d[Copy(e.Key, map, false)] = Copy(e.Value, map, false);
				return d;
			}
			if (IsSystem(t)) return v;
			if (byValue) {
				object n = t.IsValueType ? v : Create(t);
				foreach (FieldInfo f in SerializedFields(t)) f.SetValue(n, Copy(f.GetValue(v), map, true));
				return n;
			}
			object copy = t.IsValueType ? v : RuntimeHelpers.GetUninitializedObject(t);
			map[v] = copy;
			foreach (FieldInfo f in FieldsOf(t)) f.SetValue(copy, Copy(f.GetValue(v), map, false));
			return copy;
		}
	}
}
