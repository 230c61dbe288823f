// Stand-in for NGUI's UIPanel: alpha and depth of a group of widgets, its clip region and sides.
using UnityEngine;

public class UIPanel : UIRect {
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] Vector4 mClipRange = Vector4.zero;	// centre x, y, size x, y; a size of 0 means no clipping
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
	public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }
	public bool hasClipping { get { return mClipRange.z > 0f && mClipRange.w > 0f; } }

	// The clip region moved by the clip offset; without clipping, the screen centred on the panel.
	public Vector4 finalClipRegion {
		get {
			if (!hasClipping) return new Vector4(0f, 0f, Screen.width, Screen.height);
			return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
		}
	}

	// Widgets are not batched into draw calls here, so there is nothing to rebuild.
	public void Refresh() { }

	// Midpoints of the left, top, right and bottom sides of the visible region, in relativeTo's local space.
	public Vector3[] GetSides(Transform relativeTo) {
		Vector4 r = finalClipRegion;
		float hx = r.z * 0.5f, hy = r.w * 0.5f;
		Vector3[] sides = {
			new Vector3(r.x - hx, r.y), new Vector3(r.x, r.y + hy),
			new Vector3(r.x + hx, r.y), new Vector3(r.x, r.y - hy)
		};
		for (int i = 0; i < 4; ++i) {
			sides[i] = transform.TransformPoint(sides[i]);
			if (relativeTo != null) sides[i] = relativeTo.InverseTransformPoint(sides[i]);
		}
		return sides;
	}
}
