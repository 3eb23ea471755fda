/*
 * Holds a cubic Bézier curve and evaluates it in Bernstein form. For example, t = 0.5 gives
 * 0.125·p0 + 0.375·p1 + 0.375·p2 + 0.125·p3.
 */
using UnityEngine;

/// <summary>
/// 3次ベジェ曲線（p0:始点 p1,p2:制御点 p3:終点）
/// </summary>
public class Bezier
{
	public Vector3 p0;
	public Vector3 p1;
	public Vector3 p2;
	public Vector3 p3;

	public Bezier(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
	{
		this.p0 = p0;
		this.p1 = p1;
		this.p2 = p2;
		this.p3 = p3;
	}

	/// <summary>t(0～1)の位置</summary>
	public Vector3 GetPointAtTime(float t)
	{
		float u = 1f - t;
		return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
	}
}
