// Small working replacement for the NGUI library: grids, tables, scroll views and centring on a child.
using UnityEngine;

// The grid's and table's base: they reposition at start and whenever enabled again (repositionNow).
public abstract class UIWidgetContainer : MonoBehaviour
{
	public bool repositionNow { set { if (value) enabled = true; } }

	void Start() { Reposition(); enabled = false; }
	void Update() { Reposition(); enabled = false; }
	public abstract void Reposition();
}

// Lays out active children in hierarchy order.
public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement;
	public float cellWidth = 200f, cellHeight = 200f;


	// Horizontal: left to right in one row; Vertical: top to bottom in one column.
	public override void Reposition()
	{
		int i = 0;
		foreach (Transform t in transform)
		{
			if (!t.gameObject.activeSelf) continue;
			int a = i, b = 0;
			if (arrangement == Arrangement.Vertical) { int c = a; a = b; b = c; }
			t.localPosition = new Vector3(cellWidth * a, -cellHeight * b, t.localPosition.z);
			i++;
		}
	}
}

// Lays out active children by their widget sizes, left to right, `columns` per row (0: one row).
public class UITable : UIWidgetContainer
{
	public int columns;


	public override void Reposition()
	{
		float x = 0f, y = 0f, rowHeight = 0f;
		int col = 0;
		foreach (Transform t in transform)
		{
			if (!t.gameObject.activeSelf) continue;
			UIWidget w = t.GetComponent<UIWidget>();
			float cw = w != null ? w.width : 0f, ch = w != null ? w.height : 0f;
			t.localPosition = new Vector3(x + cw * 0.5f, y - ch * 0.5f, t.localPosition.z);
			x += cw;
			rowHeight = Mathf.Max(rowHeight, ch);
			if (columns > 0 && ++col >= columns) { col = 0; x = 0f; y -= rowHeight; rowHeight = 0f; }
		}
	}
}

// Scrolls by moving its own transform; its UIPanel's clip offset moves back so the clip region stays put.
public class UIScrollView : MonoBehaviour
{
	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		panel.clipOffset -= (Vector2)relative;
	}
}

// Scrolls the parent scroll view so that the active child nearest the panel's centre sits on it.
public class UICenterOnChild : MonoBehaviour
{
	public void Recenter()
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		Vector3[] c = sv.panel.worldCorners;
		Vector3 center = (c[0] + c[2]) * 0.5f;
		Transform best = null;
		foreach (Transform t in transform)
			if (t.gameObject.activeInHierarchy && (best == null || (t.position - center).sqrMagnitude < (best.position - center).sqrMagnitude)) best = t;
		Transform pt = sv.transform;
		Vector3 offset = pt.InverseTransformPoint(best.position) - pt.InverseTransformPoint(center);
		sv.MoveRelative(new Vector3(-offset.x, -offset.y, 0f));
	}
}
