// Stand-in for NGUI's UIScrollView: scrolls its panel's content by moving the panel against its clip offset.
using UnityEngine;

public class UIScrollView : MonoBehaviour {
	public enum Movement { Horizontal, Vertical, Unrestricted }

	public Movement movement = Movement.Horizontal;

	[System.NonSerialized] bool mCaptured;
	[System.NonSerialized] Vector3 mStartPos;
	[System.NonSerialized] Vector2 mStartOffset;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }
	public bool canMoveHorizontally { get { return movement != Movement.Vertical; } }
	public bool canMoveVertically { get { return movement != Movement.Horizontal; } }

	void Start() { Capture(); }

	// Remembers where the content starts (scrolled to its beginning), as the scene laid it out.
	void Capture() {
		if (mCaptured) return;
		mCaptured = true;
		mStartPos = transform.localPosition;
		UIPanel p = panel;
		mStartOffset = p != null ? p.clipOffset : Vector2.zero;
	}

	// Scrolls back to the beginning of the content.
	public void ResetPosition() {
		Capture();
		transform.localPosition = mStartPos;
		UIPanel p = panel;
		if (p != null) p.clipOffset = mStartOffset;
	}

	// Moves the content by a local offset, keeping the clip region over the same content.
	public void MoveRelative(Vector3 relative) {
		Capture();
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null) p.clipOffset -= new Vector2(relative.x, relative.y);
	}
}
