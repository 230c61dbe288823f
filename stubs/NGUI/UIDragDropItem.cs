// Stand-in for NGUI's UIDragDropItem: an object that follows a drag and is released on the surface under the touch.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour {
	[System.NonSerialized] protected bool mDragging;
	[System.NonSerialized] protected Transform mParent;

	// SendMessage targets from the event system.
	protected virtual void OnDragStart() {
		if (!enabled || mDragging) return;
		OnDragDropStart();
	}

	protected virtual void OnDrag(Vector2 delta) {
		if (mDragging && enabled) OnDragDropMove(new Vector3(delta.x, delta.y, 0f));
	}

	protected virtual void OnDragEnd() {
		if (!enabled || !mDragging) return;
		mDragging = false;
		OnDragDropRelease(UICamera.hoveredObject);
	}

	// The drag begins: the item stops catching touches so the surface under it can be found.
	protected virtual void OnDragDropStart() {
		mParent = transform.parent;
		Collider col = GetComponent<Collider>();
		if (col != null) col.enabled = false;
		mDragging = true;
	}

	protected virtual void OnDragDropMove(Vector3 delta) {
		transform.localPosition += delta;
	}

	// Released over surface (null for none): the item catches touches again and stays under its parent.
	protected virtual void OnDragDropRelease(GameObject surface) {
		Collider col = GetComponent<Collider>();
		if (col != null) col.enabled = true;
		if (transform.parent != mParent) transform.parent = mParent;
		NGUITools.MarkParentAsChanged(gameObject);
	}
}
