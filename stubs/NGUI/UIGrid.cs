// Stand-in for NGUI's UIGrid: lays its children out in cells, row by row (or column by column).
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour {
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Alphabetic, Custom }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public System.Comparison<Transform> onCustomSort;	// the order with Sorting.Custom

	void Start() { Reposition(); }

	// The children in layout order (inactive ones left out when hideInactive), sorted as sorting says.
	public List<Transform> GetChildList() {
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i) {
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		else if (sorting == Sorting.Custom && onCustomSort != null) list.Sort(onCustomSort);
		return list;
	}

	// Parents the transform to the grid and lays the grid out again.
	public void AddChild(Transform trans) {
		if (trans == null) return;
		trans.parent = transform;
		Reposition();
	}

	// The first child sits at the origin; the next ones go right (Horizontal) or down (Vertical), maxPerLine to a line.
	public void Reposition() {
		List<Transform> list = GetChildList();
		for (int i = 0; i < list.Count; ++i) {
			int line = maxPerLine > 0 ? i / maxPerLine : 0;
			int cell = maxPerLine > 0 ? i % maxPerLine : i;
			int x = arrangement == Arrangement.Horizontal ? cell : line;
			int y = arrangement == Arrangement.Horizontal ? line : cell;
			Vector3 pos = list[i].localPosition;
			list[i].localPosition = new Vector3(x * cellWidth, -y * cellHeight, pos.z);
		}
	}
}
