// Stand-in for NGUI's UIProgressBar: a 0..1 value (optionally in steps) with onChange, and its widgets.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour {
	// The bar whose onChange is running, null otherwise.
	public static UIProgressBar current;

	public Transform thumb;
	public UIWidget foregroundWidget;
	public UIWidget backgroundWidget;
	public int numberOfSteps = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected float mValue = 1f;

	// The value, snapped to the nearest step when numberOfSteps > 1.
	public float value {
		get {
			if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set {
			float before = this.value;
			mValue = Mathf.Clamp01(value);
			if (before == this.value) return;
			// As NGUI: onChange runs only while the bar is active and enabled.
			if (current == null && enabled && gameObject.activeInHierarchy) {
				current = this;
				EventDelegate.Execute(onChange);
				current = null;
			}
		}
	}
}
