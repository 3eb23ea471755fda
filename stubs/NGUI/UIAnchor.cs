// A stand-in for the NGUI UI library (not NGUI itself): UIAnchor, which keeps its object on a side of a container
// widget / panel, or of the screen seen by a camera. The stand-in's screen has no unsafe margins, so the
// safe-area switches keep their value but change nothing.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	public Camera uiCamera;
	[SerializeField] internal GameObject container;
	public Side side = Side.Center;
	public bool runOnlyOnce = true;
	public Vector2 relativeOffset = Vector2.zero;
	[SerializeField] internal Vector2 pixelOffset = Vector2.zero;
	public bool ignoreSafeAreaX;
	public bool ignoreSafeAreaY;

	bool mIgnoreX;
	bool mStarted;

	/// <summary>Leaves the x position alone when anchoring.</summary>
	public void SetIgnoreAnchorX(bool ignore) { mIgnoreX = ignore; }

	void Start()
	{
		mStarted = true;
		ManualUpdate();
	}

	void Update()
	{
		if (mStarted && runOnlyOnce) { enabled = false; return; }
		ManualUpdate();
	}

	/// <summary>Places the object on its side now.</summary>
	public void ManualUpdate()
	{
		Vector3 bl, tr;
		UIRect rc = container != null ? container.GetComponent<UIRect>() : null;
		if (rc != null)
		{
			Vector4 e = rc.localEdges;
			bl = rc.transform.TransformPoint(new Vector3(e.x, e.y, 0f));
			tr = rc.transform.TransformPoint(new Vector3(e.z, e.w, 0f));
		}
		else if (uiCamera != null)
		{
			bl = uiCamera.ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
			tr = uiCamera.ViewportToWorldPoint(new Vector3(1f, 1f, 0f));
		}
		else return;

		Vector2 f = Factor(side);
		Vector3 size = tr - bl;
		Vector3 v = new Vector3(bl.x + size.x * (f.x + relativeOffset.x), bl.y + size.y * (f.y + relativeOffset.y), transform.position.z);
		Transform t = transform;
		if (pixelOffset != Vector2.zero)
		{
			Transform p = t.parent;
			Vector3 local = p != null ? p.InverseTransformPoint(v) : v;
			local.x += pixelOffset.x; local.y += pixelOffset.y;
			v = p != null ? p.TransformPoint(local) : local;
		}
		if (mIgnoreX) v.x = t.position.x;
		if (t.position != v) t.position = v;
	}

	static Vector2 Factor(Side s)
	{
		switch (s)
		{
			case Side.BottomLeft: return new Vector2(0f, 0f);
			case Side.Left: return new Vector2(0f, 0.5f);
			case Side.TopLeft: return new Vector2(0f, 1f);
			case Side.Top: return new Vector2(0.5f, 1f);
			case Side.TopRight: return new Vector2(1f, 1f);
			case Side.Right: return new Vector2(1f, 0.5f);
			case Side.BottomRight: return new Vector2(1f, 0f);
			case Side.Bottom: return new Vector2(0.5f, 0f);
			default: return new Vector2(0.5f, 0.5f);
		}
	}
}
