// A stand-in for the NGUI UI library (not NGUI itself): UIStretch, which sizes its widget to a container widget /
// panel (or the UI's screen), less a border padding.
using UnityEngine;

public class UIStretch : MonoBehaviour
{
	internal enum Style { None, Horizontal, Vertical, Both }

	[SerializeField] internal GameObject container;
	[SerializeField] internal Style style = Style.None;
	[SerializeField] internal bool runOnlyOnce = true;
	[SerializeField] internal Vector2 relativeSize = Vector2.one;
	/// <summary>Pixels taken off the width (x) and height (y).</summary>
	public Vector2 borderPadding = Vector2.zero;

	bool mStarted;

	void Start() { mStarted = true; Stretch(); }

	void Update()
	{
		if (mStarted && runOnlyOnce) { enabled = false; return; }
		Stretch();
	}

	void Stretch()
	{
		if (style == Style.None) return;
		UIWidget w = GetComponent<UIWidget>();
		if (w == null) return;
		Vector2 size;
		UIRect rc = container != null ? container.GetComponent<UIRect>() : null;
		if (rc != null) { Vector4 e = rc.localEdges; size = new Vector2(e.z - e.x, e.w - e.y); }
		else
		{
			UIPanel p = NGUITools.FindInParents<UIPanel>(gameObject);
			size = p != null ? p.GetViewSize() : new Vector2(Screen.width, Screen.height);
		}
		if (style == Style.Horizontal || style == Style.Both) w.width = Mathf.RoundToInt(size.x * relativeSize.x - borderPadding.x);
		if (style == Style.Vertical || style == Style.Both) w.height = Mathf.RoundToInt(size.y * relativeSize.y - borderPadding.y);
	}
}
