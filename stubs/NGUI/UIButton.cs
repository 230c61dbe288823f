// Stand-in for NGUI's UIButton (with UIButtonColor's state colours): runs onClick when clicked while enabled.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour {
	public enum State { Normal, Hover, Pressed, Disabled }

	// The button whose onClick is running, null otherwise.
	public static UIButton current;

	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	[System.NonSerialized] bool mInit;
	[System.NonSerialized] Color mDefaultColor;
	[System.NonSerialized] State mState = State.Normal;
	[System.NonSerialized] bool mEnabledNoCollider = true;

	// The target widget's colour in the normal state (read from the widget the first time it is needed).
	public Color defaultColor {
		get { Init(); return mDefaultColor; }
		set {
			Init();
			mDefaultColor = value;
			ApplyColor();
		}
	}

	// Enabled and clickable: the component is enabled and its collider (if any) is on. Setting it switches the collider.
	public bool isEnabled {
		get {
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			return col != null ? col.enabled : mEnabledNoCollider;
		}
		set {
			if (isEnabled == value) return;
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			mEnabledNoCollider = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	public void SetState(State state, bool instant) {
		Init();
		mState = state;
		ApplyColor();
	}

	void Init() {
		if (mInit) return;
		mInit = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		mDefaultColor = w != null ? w.color : Color.white;
	}

	void ApplyColor() {
		UIWidget w = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null;
		if (w == null) return;
		switch (mState) {
			case State.Hover: w.color = hover; break;
			case State.Pressed: w.color = pressed; break;
			case State.Disabled: w.color = disabledColor; break;
			default: w.color = mDefaultColor; break;
		}
	}

	// SendMessage target of a click.
	void OnClick() {
		if (current != null || !isEnabled) return;
		current = this;
		try {
			EventDelegate.Execute(onClick);
		} finally {
			current = null;
		}
	}
}
