/*
 * Variant of the scalable fan for the own-view display. The drawn fan is turned by minus half its
 * angle plus DegreeOffset, and IsInside measures from myTransform.forward turned back by half the
 * angle. Distance and angle rules otherwise match the base class.
 */
using UnityEngine;

/// <summary>
/// スケール調整付きのキャラクター向き判定．（自分視点用）
/// </summary>
public class ScalableRotateAngleArea : ScalableAngleArea
{
	public float DegreeOffset
	{
		get;
		set;
	}

	/**
	 * 扇型の見た目のアップデート．
	 */
	protected override void UpdateAngle()
	{
		renderer.material.SetFloat("_Angle", degree);
		renderer.material.color = color;
		// Turning by minus half the angle makes the fan start at DegreeOffset and sweep across the
		// full degree.
		transform.localRotation = Quaternion.Euler(0, -degree * 0.5f + DegreeOffset, 0);
		transform.localScale = Vector3.one * radius * 2;
	}

	public override bool IsInside(StageObject chara)
	{
		if (!chara.IsTargetable)
		{
			return false;
		}

		// 中心からのベクトル．
		Vector3 id = chara.GetWeakPointTransform().position - myTransform.position;
		id.y = 0.0f;

		// 大体範囲に入っているならば処理．
		float rr = radius * myTransform.parent.localScale.x + chara.GetWeakPointRadius();
		if (id.sqrMagnitude < rr * rr) {
			// The test axis is forward rotated by plus half the angle, so a character passes when
			// it lies within half the fan angle of that axis.
			float a = Vector3.Dot(Quaternion.Euler(0, degree * 0.5f, 0) * myTransform.forward, id.normalized);
			return a >= Mathf.Cos(Mathf.Deg2Rad * degree * 0.5f);
		}
		return false;
	}
}
