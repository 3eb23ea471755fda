// A stand-in for the NGUI UI library (not NGUI itself): UIGrid, which lines up its (active) children in cells of
// cellWidth x cellHeight, maxPerLine to a line, in the order its sorting gives.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	internal enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	internal delegate void OnReposition();

	public Arrangement arrangement = Arrangement.Horizontal;
	[SerializeField] internal Sorting sorting = Sorting.None;
	[SerializeField] internal UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool animateSmoothly;
	public bool hideInactive = true;
	public bool keepWithinPanel;
	/// <summary>Sorts the children by name (older switch; same as Sorting.Alphabetic).</summary>
	public bool sorted;
	internal OnReposition onReposition;
	internal System.Comparison<Transform> onCustomSort;

	/// <summary>Set to have the grid reposition on its next update.</summary>
	[SerializeField] internal bool repositionNow;

	protected UIPanel mPanel;
	bool mInitDone;

	void Init()
	{
		mInitDone = true;
		mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
	}

	protected virtual void Start()
	{
		if (!mInitDone) Init();
		Reposition();
	}

	protected virtual void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>The children the grid places, in their current order.</summary>
	internal List<Transform> GetChildList()
	{
		Transform t = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform c = t.GetChild(i);
			if (!hideInactive || c.gameObject.activeSelf) list.Add(c);
		}
		if (sorting != Sorting.None || sorted) Sort(list);
		return list;
	}

	/// <summary>Orders the children by the grid's sorting.</summary>
	protected virtual void Sort(List<Transform> list)
	{
		Sorting s = sorting == Sorting.None && sorted ? Sorting.Alphabetic : sorting;
		switch (s)
		{
			// Names are compared ordinally here; NGUI's own alphabetic sort uses string.Compare,
			// which is culture-aware, so names that differ in case or accents can come out in
			// another order.
			case Sorting.Alphabetic: list.Sort((a, b) => string.CompareOrdinal(a.name, b.name)); break;
			case Sorting.Horizontal: list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x)); break;
			case Sorting.Vertical: list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y)); break;
			case Sorting.Custom: if (onCustomSort != null) list.Sort(onCustomSort); break;
		}
	}

	/// <summary>Places the children in their cells now.</summary>
	[ContextMenu("Execute")]
	public virtual void Reposition()
	{
		if (!mInitDone) Init();
		List<Transform> list = GetChildList();
		int x = 0, y = 0, maxX = 0, maxY = 0;
		Vector3[] positions = new Vector3[list.Count];
		for (int i = 0; i < list.Count; ++i)
		{
			Transform t = list[i];
			float z = t.localPosition.z;
			positions[i] = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			maxX = Mathf.Max(maxX, x);
			maxY = Mathf.Max(maxY, y);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
		if (pivot != UIWidget.Pivot.TopLeft)
		{
			Vector2 po = NGUIMath.GetPivotOffset(pivot);
			float fx, fy;
			if (arrangement == Arrangement.Horizontal) { fx = Mathf.Lerp(0f, maxX * cellWidth, po.x); fy = Mathf.Lerp(-maxY * cellHeight, 0f, po.y); }
			else { fx = Mathf.Lerp(0f, maxY * cellWidth, po.x); fy = Mathf.Lerp(-maxX * cellHeight, 0f, po.y); }
			for (int i = 0; i < positions.Length; ++i) { positions[i].x -= fx; positions[i].y -= fy; }
		}
		for (int i = 0; i < list.Count; ++i)
		{
			if (animateSmoothly && Application.isPlaying) SpringPosition.Begin(list[i].gameObject, positions[i], 15f);
			else list[i].localPosition = positions[i];
		}
		if (keepWithinPanel && mPanel != null) mPanel.ConstrainTargetToBounds(transform, true);
		if (onReposition != null) onReposition();
	}
}
