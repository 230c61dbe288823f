// Stand-in for NGUI's EventDelegate: a callback (code delegate or target + method name) kept in lists and run by Execute.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate {
	public delegate void Callback();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	[NonSerialized] Callback mCallback;

	public bool oneShot = false;

	public EventDelegate() { }
	public EventDelegate(Callback call) { Set(call); }

	public bool isValid { get { return mCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); } }

	public void Set(Callback call) {
		mCallback = call;
		mTarget = call != null ? call.Target as MonoBehaviour : null;
		mMethodName = call != null ? call.Method.Name : null;
	}

	// Runs the callback; a target + method name (as set in a scene) is found by reflection, private methods too.
	public bool Execute() {
		if (mCallback != null) {
			mCallback();
			return true;
		}
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
		MethodInfo m = null;
		// Only a parameterless method is looked for, up the base types; NGUI's EventDelegate can
		// also call methods with serialized parameters.
		for (Type t = mTarget.GetType(); t != null && m == null; t = t.BaseType)
			m = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
		if (m == null) {
			Debug.LogError("EventDelegate: " + mTarget.GetType() + " has no method " + mMethodName + "()");
			return false;
		}
		m.Invoke(mTarget, null);
		return true;
	}

	public override bool Equals(object obj) {
		if (obj == null) return !isValid;
		Callback call = obj as Callback;
		if (call != null) return mCallback != null ? mCallback.Equals(call) : (mTarget == (call.Target as MonoBehaviour) && mMethodName == call.Method.Name);
		EventDelegate del = obj as EventDelegate;
		if (del == null) return false;
		if (mCallback != null && del.mCallback != null) return mCallback.Equals(del.mCallback);
		return mTarget == del.mTarget && mMethodName == del.mMethodName;
	}

	public override int GetHashCode() { return mMethodName != null ? mMethodName.GetHashCode() : 0; }

	public override string ToString() {
		if (mTarget != null) return mTarget.GetType().Name + "/" + mMethodName;
		return mMethodName;
	}

	// Runs every delegate of the list; one-shot ones are removed once run. The list may change while it runs.
	public static void Execute(List<EventDelegate> list) {
		if (list == null) return;
		for (int i = 0; i < list.Count; ) {
			EventDelegate del = list[i];
			if (del != null) {
				try {
					del.Execute();
				} catch (Exception ex) {
					Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
					Debug.LogError(inner.ToString());
				}
				if (i >= list.Count) break;
				if (list[i] != del) continue;
				if (del.oneShot) {
					list.RemoveAt(i);
					continue;
				}
			}
			++i;
		}
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback) {
		if (list == null) return null;
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot) {
		if (list == null) return null;
		foreach (EventDelegate existing in list)
			if (existing != null && existing.Equals(callback)) return existing;
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot) {
		if (list == null) return;
		foreach (EventDelegate existing in list)
			if (existing != null && existing.Equals(ev)) return;
		EventDelegate copy = new EventDelegate();
		copy.mCallback = ev.mCallback;
		copy.mTarget = ev.mTarget;
		copy.mMethodName = ev.mMethodName;
		copy.oneShot = oneShot;
		list.Add(copy);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback) {
		if (list == null) return false;
		for (int i = 0; i < list.Count; ++i) {
			if (list[i] != null && list[i].Equals(callback)) {
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate ev) {
		if (list == null) return false;
		for (int i = 0; i < list.Count; ++i) {
			if (list[i] != null && list[i].Equals(ev)) {
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
}
