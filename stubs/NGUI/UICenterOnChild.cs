// Stand-in for NGUI's UICenterOnChild: scrolls the scroll view above it so a child sits in the panel's centre.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour {
	// Moves at once (NGUI springs there over a few frames).
	public void CenterOn(Transform target) {
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (target == null || sv == null) return;
		UIPanel p = sv.panel;
		Transform pt = sv.transform;
		Vector3 cp = pt.InverseTransformPoint(target.position);
		Vector4 clip = p != null ? p.finalClipRegion : Vector4.zero;
		Vector3 offset = cp - new Vector3(clip.x, clip.y, cp.z);
		if (!sv.canMoveHorizontally) offset.x = 0f;
		if (!sv.canMoveVertically) offset.y = 0f;
		sv.MoveRelative(-offset);
	}
}
