// Stand-in for NGUI's UIEventListener: turns the UI events sent to its object into delegate calls.
using UnityEngine;

public class UIEventListener : MonoBehaviour {
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);
	public delegate void ObjectDelegate(GameObject go, GameObject obj);

	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public VectorDelegate onDrag;
	public VoidDelegate onDragStart;
	public VoidDelegate onDragOver;
	public VoidDelegate onDragOut;
	public VoidDelegate onDragEnd;
	public ObjectDelegate onDrop;

	// The object's listener, added if it has none.
	public static UIEventListener Get(GameObject go) {
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}

	// SendMessage targets, named as NGUI's event system sends them.
	void OnClick() { if (onClick != null) onClick(gameObject); }
	void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
	void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }
	void OnDragStart() { if (onDragStart != null) onDragStart(gameObject); }
	void OnDragOver(GameObject dragged) { if (onDragOver != null) onDragOver(gameObject); }
	void OnDragOut(GameObject dragged) { if (onDragOut != null) onDragOut(gameObject); }
	void OnDragEnd() { if (onDragEnd != null) onDragEnd(gameObject); }
	void OnDrop(GameObject dropped) { if (onDrop != null) onDrop(gameObject, dropped); }
}
