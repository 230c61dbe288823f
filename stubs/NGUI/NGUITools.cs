// Stand-in for NGUI's NGUITools: helpers for activating, destroying and finding UI objects, depths and cameras.
using UnityEngine;

public static class NGUITools {
	public static void SetActiveSelf(GameObject go, bool state) {
		if (go != null && go.activeSelf != state) go.SetActive(state);
	}

	public static void SetActive(GameObject go, bool state) { SetActive(go, state, true); }

	// Activating in compatibility mode also activates the children when none of them is active (recursively).
	public static void SetActive(GameObject go, bool state, bool compatibilityMode) {
		if (go == null) return;
		if (state) Activate(go.transform, compatibilityMode);
		else SetActiveSelf(go, false);
	}

	static void Activate(Transform t, bool compatibilityMode) {
		SetActiveSelf(t.gameObject, true);
		if (!compatibilityMode) return;
		for (int i = 0; i < t.childCount; ++i)
			if (t.GetChild(i).gameObject.activeSelf) return;
		for (int i = 0; i < t.childCount; ++i)
			Activate(t.GetChild(i), true);
	}

	// Destroys at the end of the frame; a GameObject leaves its parent at once so layouts no longer count it.
	public static void Destroy(Object obj) {
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}

	public static T FindInParents<T>(GameObject go) where T : Component {
		return go != null ? FindInParents<T>(go.transform) : null;
	}

	public static T FindInParents<T>(Transform trans) where T : Component {
		for (Transform t = trans; t != null; t = t.parent) {
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	// Tells widgets their parent changed; widgets here cache no panel, so there is nothing to refresh.
	public static void MarkParentAsChanged(GameObject go) { }

	// Moves the depth of every widget under go (or, for a panel, of every panel under it) by adjustment.
	// Returns 1 when panels were adjusted, 2 for widgets, 0 for nothing.
	public static int AdjustDepth(GameObject go, int adjustment) {
		if (go == null) return 0;
		if (go.GetComponent<UIPanel>() != null) {
			foreach (UIPanel p in go.GetComponentsInChildren<UIPanel>(true)) p.depth += adjustment;
			return 1;
		}
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) w.depth += adjustment;
		return 2;
	}

	// The camera drawing the layer: a UI camera's first, then the main camera, then any camera.
	public static Camera FindCameraForLayer(int layer) {
		int mask = 1 << layer;
		foreach (UICamera uc in UICamera.list) {
			Camera cam = uc.cachedCamera;
			if (cam != null && (cam.cullingMask & mask) != 0) return cam;
		}
		Camera main = Camera.main;
		if (main != null && (main.cullingMask & mask) != 0) return main;
		foreach (Camera cam in Object.FindObjectsOfType<Camera>())
			if ((cam.cullingMask & mask) != 0) return cam;
		return null;
	}
}
