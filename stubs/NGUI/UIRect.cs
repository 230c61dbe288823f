// Stand-in for NGUI's UIRect: base of widgets and panels (cached object and transform, alpha, anchors).
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour {
	// One side's anchor as set in the inspector; held, no layout is computed from it.
	[Serializable]
	public class AnchorPoint {
		public int absolute = 0;
	}

	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();

	public GameObject cachedGameObject { get { return gameObject; } }
	public Transform cachedTransform { get { return transform; } }

	public abstract float alpha { get; set; }
}
