// Stand-in for NGUI's UITweener: base of the tweens, moving a factor 0..1 over game time and sampling the value from it.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour {
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong }

	// The tween whose onFinished is running, null otherwise.
	public static UITweener current;

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	[System.NonSerialized] bool mStarted;
	[System.NonSerialized] float mStartTime;
	[System.NonSerialized] float mFactor;
	[System.NonSerialized] int mDirection = 1;
	[System.NonSerialized] List<EventDelegate> mTemp;	// onFinished while it runs

	// Fraction of the way per second, its sign the direction of play.
	public float amountPerDelta { get { return mDirection * (duration > 0f ? 1f / duration : 1000f); } }

	// Advances by this frame's time (unscaled with ignoreTimeScale) once the delay has passed.
	void Update() {
		float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? RealTime.time : Time.time;
		if (!mStarted) {
			mStarted = true;
			mStartTime = time + delay;
		}
		if (time < mStartTime) return;
		mFactor += amountPerDelta * delta;
		if (style == Style.Loop) {
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
		} else if (style == Style.PingPong) {
			if (mFactor > 1f) {
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mDirection = -mDirection;
			} else if (mFactor < 0f) {
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mDirection = -mDirection;
			}
		}
		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f)) {
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			Finish();
		} else {
			Sample(mFactor, false);
		}
	}

	// Runs onFinished once, as NGUI: the list is swapped out while it runs and its lasting entries go back after.
	void Finish() {
		if (current == this) return;
		UITweener before = current;
		current = this;
		mTemp = onFinished;
		onFinished = new List<EventDelegate>();
		EventDelegate.Execute(mTemp);
		foreach (EventDelegate ed in mTemp)
			if (ed != null && !ed.oneShot) EventDelegate.Add(onFinished, ed, false);
		mTemp = null;
		current = before;
	}

	public void AddOnFinished(EventDelegate.Callback del) { EventDelegate.Add(onFinished, del); }

	// Also takes it out of the list being run, so a callback can remove itself for good.
	public void RemoveOnFinished(EventDelegate del) {
		EventDelegate.Remove(onFinished, del);
		EventDelegate.Remove(mTemp, del);
	}

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	public void Play(bool forward) {
		mDirection = forward ? 1 : -1;
		enabled = true;
	}

	// Back to the start of the current direction, with the delay to wait again.
	public void ResetToBeginning() {
		mStarted = false;
		mFactor = mDirection < 0 ? 1f : 0f;
		Sample(mFactor, false);
	}

	public void Sample(float factor, bool isFinished) {
		float val = Mathf.Clamp01(factor);
		if (method == Method.EaseIn) val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
		else if (method == Method.EaseOut) val = Mathf.Sin(0.5f * Mathf.PI * val);
		else if (method == Method.EaseInOut) val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI);
		OnUpdate(val, isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	// The object's tween of type T (added if missing), set to play once from the start over duration.
	public static T Begin<T>(GameObject go, float duration) where T : UITweener {
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.mFactor = 0f;
		comp.mDirection = 1;
		comp.duration = duration;
		comp.style = Style.Once;
		comp.enabled = true;
		return comp;
	}
}
