/*
 * Single-finger touch states for the area camera. Idle lets the last slide decay and switches to a
 * pan after enough drag, or to the two-finger state. The move state turns finger motion into a
 * ground-plane pan in world units scaled by pitch, and hands its smoothed last move back to idle
 * as inertia on release.
 */
using UnityEngine;

public class AreaCameraTouchIdolState : AreaCameraTouchState
{
	/// <summary>
	/// Multiplied by 0.9 each frame, so about 35% remains after ten frames.
	/// </summary>
	Vector3 m_lastMove;
	Vector2 m_lastPos;
	float m_moveVal;

	public AreaCameraTouchIdolState(UI_AreaCamera owner, Vector3 lastMove) : base(owner)
	{
		m_lastMove = lastMove;
	}

	public override void TouchControl()
	{
		base.TouchControl();

		// 情報吹き出し表示中は動かない
		if (UICamera.lastHit.collider != null)
		{
			m_lastMove *= 0.9f;
			Move(m_lastMove);
			return;
		}

		if (m_touchCount > 1)
		{
			owner.StateContext.SetState(new AreaCameraDoubleTouchState(owner));
			return;
		}
		else if (m_touchCount > 0)
		{
			if (m_lastPos == Vector2.zero)
			{
				m_lastPos = m_pos1;
			}
			else
			{
				// m_lastPos stays at the first touch, so each frame adds the current distance from
				// it: held 4 pixels away for three frames gives 12.
				m_moveVal += (m_lastPos - m_pos1).magnitude;
				if (m_moveVal >= owner.MoveSwitchValue)
				{
					owner.StateContext.SetState(new AreaCameraTouchMoveState(owner));
					return;
				}
			}
			m_lastMove = Vector3.zero;
		}
		else
		{
			m_moveVal = 0f;
		}

		m_lastMove *= 0.9f;
		Move(m_lastMove);
	}
}

public class AreaCameraTouchMoveState : AreaCameraTouchState
{
	Vector2 m_lastPos;
	Vector3 m_lastMove;

	public AreaCameraTouchMoveState(UI_AreaCamera owner) : base(owner) { }

	public override void TouchControl()
	{
		base.TouchControl();

		owner.TouchControlTime = Time.time;
		if (!owner.CanUserControl)
			return;

		// 指の数
		if (m_touchCount == 0)
		{
			// 放したらスライドアウトしていく
			owner.StateContext.SetState(new AreaCameraTouchIdolState(owner, m_lastMove));
			return;
		}
		else if (m_touchCount > 1)
		{
			// 二本以上で拡大縮小・回転
			owner.StateContext.SetState(new AreaCameraDoubleTouchState(owner));
			return;
		}

		// 最初に座標だけ記録
		if (m_lastPos == Vector2.zero)
		{
            m_lastPos = m_pos1;
            return;
        }

		// このサイクルの移動量
		Vector3 ground;
		// When the centre misses the ground the frame is skipped and m_lastPos is kept.
		if (!owner.ScreenCenterToGround(out ground))
		{
			return;
		}

		// カメラから中心地面までの距離
		float _distance = Vector3.Distance(ground, owner.transform.position);
		// 距離を指定して、スクリーン座標1つ分がワールド座標でどれだけの大きさに当たるかを求める
		Vector3 v1 = owner.camera.ScreenToWorldPoint(new Vector3(0f, 0f, _distance));
		Vector3 v2 = owner.camera.ScreenToWorldPoint(new Vector3(1f, 0f, _distance));
		// _diff is the world length of one pixel at the ground distance.
		float _diff = Vector3.Distance(v1, v2);

		// カメラ移動方向ベクトル(Z=0)
		Vector3 _forward = owner.transform.TransformDirection(Vector3.forward);
		Vector3 _right = owner.transform.TransformDirection(Vector3.right);
		_forward.z = 0f;
		_right.z = 0f;

		// タッチ量からカメラ移動方向に進んだ距離を求める
		Vector2 v = (m_pos1 - m_lastPos) * _diff;
		Vector3 _val = v.x * _right.normalized + v.y * _forward.normalized;

		// XYを反転
		_val = -_val;
		_val.z = 0f;

		// 斜め見下ろしの角度を考慮（水平に近いほど移動量が大きくなる）
		float _pitchMove = 1f + Mathf.Sin((owner.PitchAngleOnPoint (ground) - owner.MinPitchAngle) * Mathf.Deg2Rad) * owner.TouchMoveScale;
		_val *= _pitchMove;

		// 移動（クランプなし）
		MoveUnclamped(_val);

        m_lastPos = m_pos1;
        m_lastMove = (m_lastMove + _val) / 2f; // 離した時のスライドアウトのため滑らかな移動量にする
	}
}
