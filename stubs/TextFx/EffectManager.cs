// Stand-in for TextFx's EffectManager (animated text component): holds its text and plays its animation over game time.
using System;
using UnityEngine;

public class EffectManager : MonoBehaviour {
	// TextFx animations are timed in its editor; every animation here takes one second.
	private const float AnimationDuration = 1f;

	private string m_text = "";
	private bool m_playing;
	private float m_timer;
	private float m_endTime;
	private Action m_callback;

	public string Text {
		get { return m_text; }
		set { SetText(value); }
	}

	public bool Playing { get { return m_playing; } }

	public void SetText(string text, bool forceRender = false) {
		m_text = text ?? "";
	}

	// Plays after delay seconds of game time (while active); the callback runs when it finishes.
	public void PlayAnimation(float delay = 0f, Action animationCallback = null) {
		m_playing = true;
		m_timer = 0f;
		m_endTime = delay + AnimationDuration;
		m_callback = animationCallback;
	}

	public void PlayAnimation(Action animationCallback) {
		PlayAnimation(0f, animationCallback);
	}

	// Stops the animation without its callback.
	public void ResetAnimation() {
		m_playing = false;
		m_timer = 0f;
		m_callback = null;
	}

	private void Update() {
		if (!m_playing) return;
		m_timer += Time.deltaTime;
		if (m_timer + 0.0001f < m_endTime) return;
		m_playing = false;
		Action callback = m_callback;
		m_callback = null;
		if (callback != null) callback();
	}

	// Unclamped, so eased progress beyond 0..1 overshoots.
	public static Vector3 Vector3Lerp(Vector3 from, Vector3 to, float progress) {
		return from + (to - from) * progress;
	}
}
