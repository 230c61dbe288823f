// Stand-in for NGUI's UICamera: the UI event system's state (last touch, hovered object), and the host's drag and drop.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour {
	public static List<UICamera> list = new List<UICamera>();
	public static Vector2 lastTouchPosition = Vector2.zero;
	public static GameObject hoveredObject;

	// The event state belongs to the objects Engine.Reset throws away.
	static UICamera() {
		Engine.ResetHooks += () => {
			list.Clear();
			lastTouchPosition = Vector2.zero;
			hoveredObject = null;
		};
	}

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	void Awake() { list.Add(this); }
	void OnDestroy() { list.Remove(this); }

	// Host-facing, not NGUI: drags `from` onto `to` with the events NGUI's event system would send for a touch
	// pressed on `from`, moved onto `to` and released there. UIDragDropItem on `from` sees `to` as the surface.
	public static void SimulateDragAndDrop(GameObject from, GameObject to) {
		Vector2 start = ScreenPosition(from), end = ScreenPosition(to);
		lastTouchPosition = start;
		hoveredObject = from;
		Send(from, "OnPress", true);
		Send(from, "OnDragStart");
		Send(from, "OnDragOver", from);
		lastTouchPosition = end;
		Send(from, "OnDrag", end - start);
		Send(from, "OnDragOut", from);
		hoveredObject = to;
		Send(to, "OnDragOver", from);
		Send(to, "OnDrop", from);
		Send(to, "OnDragOut", from);
		Send(from, "OnDragEnd");
		Send(from, "OnPress", false);
		hoveredObject = null;
	}

	static void Send(GameObject go, string message) {
		if (go != null) go.SendMessage(message, SendMessageOptions.DontRequireReceiver);
	}

	static void Send(GameObject go, string message, object arg) {
		if (go != null) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
	}

	// Where the object shows on screen through the camera that draws its layer (its x, y without one).
	static Vector2 ScreenPosition(GameObject go) {
		if (go == null) return Vector2.zero;
		Camera cam = NGUITools.FindCameraForLayer(go.layer);
		Vector3 p = cam != null ? cam.WorldToScreenPoint(go.transform.position) : go.transform.position;
		return new Vector2(p.x, p.y);
	}
}
