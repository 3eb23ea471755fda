// A stand-in for the NGUI UI library (not NGUI itself): UIRoot, the top of a UI; it scales the UI so that
// activeHeight virtual pixels fill the screen's height.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	internal enum Scaling { PixelPerfect, FixedSize }

	internal static readonly List<UIRoot> list = new List<UIRoot>();

	[SerializeField] internal Scaling scalingStyle = Scaling.FixedSize;
	public int manualHeight = 720;
	[SerializeField] internal int minimumHeight = 320;
	[SerializeField] internal int maximumHeight = 1536;

	/// <summary>The height, in virtual pixels, that the screen shows.</summary>
	public int activeHeight
	{
		get
		{
			if (scalingStyle == Scaling.FixedSize) return Mathf.Max(2, manualHeight);
			return Mathf.Clamp(Screen.height, minimumHeight, Mathf.Max(minimumHeight, maximumHeight));
		}
	}

	void Awake() { if (!list.Contains(this)) list.Add(this); }
	void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	void OnDestroy() { list.Remove(this); }
	void OnDisable() { list.Remove(this); }

	void Start() { UpdateScale(); }
	void Update() { UpdateScale(); }

	void UpdateScale()
	{
		float s = 2f / activeHeight;
		Transform t = transform;
		Vector3 ls = t.localScale;
		if (!(Mathf.Abs(ls.x - s) <= float.Epsilon) || !(Mathf.Abs(ls.y - s) <= float.Epsilon) || !(Mathf.Abs(ls.z - s) <= float.Epsilon))
			t.localScale = new Vector3(s, s, s);
	}
}
