// Stand-in for NGUI's UIInput: an editable text shown by its label; onChange when the value changes, onSubmit on Submit().
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour {
	// The input whose onChange or onSubmit is running, null otherwise.
	public static UIInput current;

	public UILabel label;
	public int characterLimit = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	[SerializeField] protected string mValue;
	[System.NonSerialized] string mDefaultText;	// shown while the value is empty: the label's text at start
	[System.NonSerialized] bool mInit;

	public string value {
		get { return mValue ?? ""; }
		set {
			Init();
			string v = value ?? "";
			if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
			if (v == this.value) return;
			mValue = v;
			UpdateLabel();
			if (current == null) {
				current = this;
				EventDelegate.Execute(onChange);
				current = null;
			}
		}
	}

	void Start() { Init(); }

	// Reads the default text from the label once one is set (scenes set the label after adding the input).
	void Init() {
		if (mInit || label == null) return;
		mInit = true;
		mDefaultText = label.text;
		if (!string.IsNullOrEmpty(mValue)) UpdateLabel();
	}

	void UpdateLabel() {
		if (label != null) label.text = string.IsNullOrEmpty(mValue) ? (mDefaultText ?? "") : mValue;
	}

	// Runs onSubmit (as the return key does in NGUI); the host's `type` command calls it after setting value.
	public void Submit() {
		if (!gameObject.activeInHierarchy || !enabled) return;
		if (current == null) {
			current = this;
			EventDelegate.Execute(onSubmit);
			current = null;
		}
	}
}
