// Stand-in for NGUI's TweenAlpha: tweens the alpha of the object's widget or panel from `from` to `to`.
using UnityEngine;

public class TweenAlpha : UITweener {
	public float from = 1f;
	public float to = 1f;

	[System.NonSerialized] float mAlpha = 1f;	// used when the object has no widget or panel

	// The object's widget or panel, else the first one below it (as NGUI looks it up).
	UIRect rect {
		get {
			UIRect r = GetComponent<UIRect>();
			return r != null ? r : GetComponentInChildren<UIRect>();
		}
	}

	public float value {
		get {
			UIRect r = rect;
			return r != null ? r.alpha : mAlpha;
		}
		set {
			UIRect r = rect;
			if (r != null) r.alpha = value;
			mAlpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha) {
		TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		if (duration <= 0f) {
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
