/*
 * Homing form of the target bullet. Each frame after the base update, it replaces a target that
 * died, went inactive or became unchaseable, re-aims its flight direction at the target, and turns
 * its transform toward the target's weak point. It turns slowly within 25 degrees of the target
 * and fast beyond that.
 */
using UnityEngine;

public class TargetHomingBulletController : TargetMagicBulletController
{
	private const float			DEFAULT_SPEED					= 1;
	private const float			ROTATE_SPEED					= 30.0f;
	private const float			CHECK_ANGLE_DISTANCE			= 25.0f;
	private const float			TARGET_POS_Y_RATE				= 9.0f;

	private float		rotateSpeed ;

	protected override void SetHitDataParam ()
	{
		// Unlike the base, num0 is never read here, so the scatter radius stays 0 and the aim
		// point is never jittered. A rate of 50 gives a 0.5 forward offset.
		if (m_HitData != null && 0 < m_HitData.rate) {
			//誘導の場合は中心点を0として下詰め
			m_TargetPosRate = ((float)m_HitData.rate) / 100f;
		}
	}

	protected override Vector3 SetTargetOffsetForward() {
		if (m_TargetPosRate > 0.1f) {
			return Vector3.forward * m_TargetPosRate;
		}
		return Vector3.forward * TARGET_POS_Y_RATE;
	}

	protected override void Update()
	{
		base.Update();

		UpdateTargetPoint();

		if(m_Target == null)
			return;

		float	deltaTime = Singleton<TimeManager>.I.DeltaTime3D;

		Vector3	targetPos = m_Target.GetWeakPointTransform(null).position;
		Vector3	vecTarget = targetPos - myTransform.position;

		// 目標座標への方向ベクトル
		Quaternion	to = Util.LookRotation(vecTarget);

        // The homing bullet turns at rate 1 within 25 degrees of the target and at ROTATE_SPEED
        // beyond.
        float angle = Mathf.Abs(Vector3.Angle(myTransform.forward, vecTarget));
        if( angle < CHECK_ANGLE_DISTANCE) {
          rotateSpeed = 1;
        } else {
          rotateSpeed = ROTATE_SPEED;
        }
        

		// The lerp factor is rotateSpeed * deltaTime. Beyond 25 degrees at 60 fps it is about 0.5
		// per frame; within 25 degrees it is about 0.017.
		myTransform.rotation = Quaternion.Lerp(myTransform.rotation, to, rotateSpeed * deltaTime);
	}

	protected virtual	void	UpdateTargetPoint()
	{
		if(m_Target != null)
		{
			if(m_Target.IsDead() || !m_Target.gameObject.activeInHierarchy || IsStealthTarget(m_Target))		// 非アクティブになっているか死亡しているなら
			{
				// ターゲットを選択
				m_Target = ChoiceTarget();
			}
		}
		if(m_Target != null)
		{
			SetBulletTargetPoint();
		}
	}
}
