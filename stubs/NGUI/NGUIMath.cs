// A stand-in for the NGUI UI library (not NGUI itself): NGUIMath, the geometry helpers of widgets, panels and scroll views.
using UnityEngine;

public static class NGUIMath
{
	internal static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		Vector2 v = Vector2.zero;
		if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
		else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
		if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
		else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
		return v;
	}

	/// <summary>Bounds of the widgets under content, in relativeTo's local space (inactive ones too when considerInactive).</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive)
	{
		if (content == null || relativeTo == null) return new Bounds(Vector3.zero, Vector3.zero);
		bool any = false;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>(considerInactive))
		{
			if (!considerInactive && !w.enabled) continue;
			foreach (Vector3 c in w.worldCorners)
			{
				Vector3 p = relativeTo.InverseTransformPoint(c);
				if (!any) { b = new Bounds(p, Vector3.zero); any = true; }
				else b.Encapsulate(p);
			}
		}
		return b;
	}
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content) { return CalculateRelativeWidgetBounds(relativeTo, content, false); }

	/// <summary>
	/// Offset along one axis that brings min..max inside amin..amax. Content larger than the area is kept
	/// covering it, aligned to the left (x) or the top (y).
	/// </summary>
	internal static float ConstrainAxis(float min, float max, float amin, float amax, bool horizontal)
	{
		if (max - min <= amax - amin)
		{
			if (min < amin) return amin - min;
			if (max > amax) return amax - max;
			return 0f;
		}
		if (horizontal)
		{
			if (min > amin) return amin - min;
			if (max < amax) return amax - max;
		}
		else
		{
			if (max < amax) return amax - max;
			if (min > amin) return amin - min;
		}
		return 0f;
	}
}
