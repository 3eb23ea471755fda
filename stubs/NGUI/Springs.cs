// A stand-in for the NGUI UI library (not NGUI itself): SpringPanel and SpringPosition, which ease a panel (with its
// clip offset) or an object to a target position frame by frame and then stop.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	[SerializeField] internal Vector3 target = Vector3.zero;
	[SerializeField] internal float strength = 10f;
	public OnFinished onFinished;

	UIPanel mPanel;

	void Start() { mPanel = GetComponent<UIPanel>(); }

	void Update()
	{
		if (mPanel == null) mPanel = GetComponent<UIPanel>();
		Transform t = transform;
		Vector3 before = t.localPosition;
		Vector3 after = Vector3.Lerp(before, target, 1f - Mathf.Exp(-strength * Time.unscaledDeltaTime));
		bool done = (after - target).sqrMagnitude < 0.01f;
		if (done) after = target;
		t.localPosition = after;
		Vector3 moved = after - before;
		if (mPanel != null)
		{
			Vector2 co = mPanel.clipOffset;
			co.x -= moved.x;
			co.y -= moved.y;
			mPanel.clipOffset = co;
		}
		if (done)
		{
			enabled = false;
			if (onFinished != null) onFinished();
		}
	}

	/// <summary>Starts easing the panel on the object to the local position.</summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}

public class SpringPosition : MonoBehaviour
{
	internal delegate void OnFinished();

	[SerializeField] internal Vector3 target = Vector3.zero;
	[SerializeField] internal float strength = 10f;
	[SerializeField] internal bool worldSpace;
	internal OnFinished onFinished;

	void Update()
	{
		Transform t = transform;
		Vector3 cur = worldSpace ? t.position : t.localPosition;
		Vector3 next = Vector3.Lerp(cur, target, 1f - Mathf.Exp(-strength * Time.unscaledDeltaTime));
		bool done = (next - target).sqrMagnitude < 0.01f;
		if (done) next = target;
		if (worldSpace) t.position = next; else t.localPosition = next;
		if (done)
		{
			enabled = false;
			if (onFinished != null) onFinished();
		}
	}

	/// <summary>Starts easing the object to the (local) position.</summary>
	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.worldSpace = false;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}
