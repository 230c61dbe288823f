// Stand-in for LeanTween (LeanTween, LTDescr): delayedCall runs its action after that much game time;
// cancel drops the calls tied to a GameObject.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr {
	internal readonly float m_dueTime;
	internal readonly Action m_callback;
	internal GameObject m_gameObject;

	internal LTDescr(float dueTime, Action callback) {
		m_dueTime = dueTime;
		m_callback = callback;
	}
}

// Also the hidden object that runs the pending calls each frame; it survives scene loads, as LeanTween's does.
public class LeanTween : MonoBehaviour {
	private static LeanTween s_runner;
	private readonly List<LTDescr> m_pending = new List<LTDescr>();

	// Runs callback once delayTime of game time (Time.time, so it stops while timeScale is 0) has passed.
	public static LTDescr delayedCall(float delayTime, Action callback) {
		if (s_runner == null) {
			GameObject go = new GameObject("~LeanTween");
			DontDestroyOnLoad(go);
			s_runner = go.AddComponent<LeanTween>();
		}
		LTDescr descr = new LTDescr(Time.time + delayTime, callback);
		s_runner.m_pending.Add(descr);
		return descr;
	}

	// The same call, tied to gameObject so that cancel(gameObject) drops it.
	public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback) {
		LTDescr descr = delayedCall(delayTime, callback);
		descr.m_gameObject = gameObject;
		return descr;
	}

	public static void cancel(GameObject gameObject) {
		if (s_runner != null && gameObject != null) s_runner.m_pending.RemoveAll(descr => descr.m_gameObject == gameObject);
	}

	private void Update() {
		foreach (LTDescr descr in m_pending.ToArray()) {
			// A small tolerance absorbs float rounding of the frame-by-frame clock.
			if (Time.time + 0.0001f < descr.m_dueTime) continue;
			// One an earlier call cancelled is no longer pending.
			if (!m_pending.Remove(descr)) continue;
			if (descr.m_callback != null) descr.m_callback();
		}
	}
}
