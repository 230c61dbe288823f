// Stand-in for NGUI's UIToggle: an on/off state flipped by a click, one-of-a-group when group is not 0 (for the host's tap).
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour {
	static List<UIToggle> list = new List<UIToggle>();

	// The toggle whose onChange is running, null otherwise.
	public static UIToggle current;

	public int group = 0;
	public bool optionCanBeNone = false;
	public bool startsActive = false;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[System.NonSerialized] bool mIsActive;
	[System.NonSerialized] bool mStarted;

	public bool value {
		get { return mStarted ? mIsActive : startsActive; }
		set {
			if (!mStarted) startsActive = value;
			else if (group == 0 || value || optionCanBeNone) Set(value);
		}
	}

	static UIToggle() { Engine.ResetHooks += () => list.Clear(); }

	void Awake() { list.Add(this); }
	void OnDestroy() { list.Remove(this); }

	void Start() {
		mStarted = true;
		mIsActive = !startsActive;
		Set(startsActive);
	}

	// SendMessage target of a click.
	void OnClick() {
		if (enabled) value = !value;
	}

	void Set(bool state) {
		if (!mStarted) {
			startsActive = state;
			return;
		}
		if (mIsActive == state) return;
		// Turning one of a group on turns the others of that group off.
		if (group != 0 && state) {
			foreach (UIToggle t in list.ToArray())
				if (t != this && t.group == group && t.mStarted) t.Set(false);
		}
		mIsActive = state;
		if (current == null) {
			current = this;
			EventDelegate.Execute(onChange);
			current = null;
		}
	}
}
