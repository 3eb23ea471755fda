// A stand-in for the NGUI UI library (not NGUI itself): UIRect, the base of widgets and panels, with its four anchors.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>One side's anchor: a target, a relative point of its extent (0..1) and a pixel offset.</summary>
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public Transform cachedTransform { get { return transform; } }

	public abstract float alpha { get; set; }

	/// <summary>Edges of this rect (left, bottom, right, top) in its own local space.</summary>
	internal abstract Vector4 localEdges { get; }

	internal bool isAnchored { get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; } }

	/// <summary>Anchors every side to the target, keeping the current offsets.</summary>
	public void SetAnchor(Transform t)
	{
		leftAnchor.target = rightAnchor.target = bottomAnchor.target = topAnchor.target = t;
		ResetAnchors();
		UpdateAnchors();
	}

	/// <summary>Recomputes the anchors' pixel offsets from where this rect stands now.</summary>
	public void ResetAnchors()
	{
		Vector4 mine = EdgesInParent(this.transform, localEdges);
		ResetPoint(leftAnchor, mine.x, true);
		ResetPoint(rightAnchor, mine.z, true);
		ResetPoint(bottomAnchor, mine.y, false);
		ResetPoint(topAnchor, mine.w, false);
	}

	void ResetPoint(AnchorPoint ap, float edge, bool horizontal)
	{
		if (ap.target == null) return;
		Vector4 e = TargetEdges(ap.target);
		float lo = horizontal ? e.x : e.y, hi = horizontal ? e.z : e.w;
		ap.absolute = Mathf.RoundToInt(edge - Mathf.Lerp(lo, hi, ap.relative));
	}

	/// <summary>Moves and resizes this rect so its sides follow their anchors.</summary>
	public void UpdateAnchors()
	{
		if (!isAnchored) return;
		Vector4 cur = EdgesInParent(this.transform, localEdges);
		float l = Edge(leftAnchor, true, cur.x), r = Edge(rightAnchor, true, cur.z);
		float b = Edge(bottomAnchor, false, cur.y), t = Edge(topAnchor, false, cur.w);
		OnAnchor(l, b, r, t);
	}

	float Edge(AnchorPoint ap, bool horizontal, float current)
	{
		if (ap.target == null) return current;
		Vector4 e = TargetEdges(ap.target);
		return Mathf.Lerp(horizontal ? e.x : e.y, horizontal ? e.z : e.w, ap.relative) + ap.absolute;
	}

	/// <summary>Places the rect on the given edges (in the parent's space).</summary>
	internal abstract void OnAnchor(float left, float bottom, float right, float top);

	// the target's edges, in this rect's parent space
	Vector4 TargetEdges(Transform target)
	{
		UIRect rc = target.GetComponent<UIRect>();
		Vector4 local = rc != null ? rc.localEdges : Vector4.zero;
		Vector3 a = target.TransformPoint(new Vector3(local.x, local.y, 0f));
		Vector3 c = target.TransformPoint(new Vector3(local.z, local.w, 0f));
		Transform p = this.transform.parent;
		if (p != null) { a = p.InverseTransformPoint(a); c = p.InverseTransformPoint(c); }
		return new Vector4(Mathf.Min(a.x, c.x), Mathf.Min(a.y, c.y), Mathf.Max(a.x, c.x), Mathf.Max(a.y, c.y));
	}

	static Vector4 EdgesInParent(Transform t, Vector4 local)
	{
		Vector3 pos = t.localPosition, s = t.localScale;
		return new Vector4(pos.x + local.x * s.x, pos.y + local.y * s.y, pos.x + local.z * s.x, pos.y + local.w * s.y);
	}
}
