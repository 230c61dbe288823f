// Stand-in for NGUI's UIWidget: colour, alpha, depth, size and pivot of a UI element, and its local corners.
using UnityEngine;

public class UIWidget : UIRect {
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public virtual int width { get { return mWidth; } set { mWidth = Mathf.Max(value, 2); } }
	public virtual int height { get { return mHeight; } set { mHeight = Mathf.Max(value, 2); } }
	public Vector2 localSize { get { return new Vector2(width, height); } }

	// Where the pivot sits inside the rectangle: (0,0) bottom-left .. (1,1) top-right.
	Vector2 pivotOffset {
		get {
			int i = (int)mPivot;
			return new Vector2((i % 3) * 0.5f, 1f - (i / 3) * 0.5f);
		}
	}

	// Corners in the widget's local space: bottom-left, top-left, top-right, bottom-right.
	public Vector3[] localCorners {
		get {
			Vector2 po = pivotOffset;
			float x0 = -po.x * width, y0 = -po.y * height;
			float x1 = x0 + width, y1 = y0 + height;
			return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	public void SetDimensions(int w, int h) {
		width = w;
		height = h;
	}
}
