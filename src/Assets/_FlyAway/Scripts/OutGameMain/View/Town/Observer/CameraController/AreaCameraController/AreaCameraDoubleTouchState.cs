/*
 * Two-finger camera state: each frame it snapshots both touch points, keeps the gesture's first
 * snapshot and the previous frame's, and delegates to a sub-state that starts idle and switches to
 * zoom or rotate. Switching thresholds compare the current snapshot with the first one, while Zoom
 * and Rotate apply only the change since the last frame, about the ground point at screen centre.
 * Lifting all fingers returns to the touch idle state; dropping to one finger resets, so the next
 * two-finger frame becomes a new first snapshot.
 */
using UnityEngine;

public class AreaCameraDoubleTouchState : AreaCameraTouchState, IAreaCameraDoubleTouchController
{
	private DoubleTouchContext m_first;
	private DoubleTouchContext m_current;
	private DoubleTouchContext m_last;

	private AreaCameraDoubleTouchSubState m_subState;

	private bool m_firstFrame = true;


	public AreaCameraDoubleTouchState(UI_AreaCamera owner) : base(owner) { }

	// タッチ処理
	public override void TouchControl()
	{
		base.TouchControl();

		// Recorded even when user control is off.
		owner.TouchControlTime = Time.time;

		if (!owner.CanUserControl) return;

		// タッチ無し
		if (m_touchCount == 0)
		{
			owner.StateContext.SetState(new AreaCameraTouchIdolState(owner, Vector3.zero), true);
			return;
		}
		// １点タッチ
		else if (m_touchCount == 1)
		{
			// Reset so that a second finger starts a fresh gesture with a new baseline.
			m_firstFrame = true;
			m_subState = null;
			return;
		}

		//----------------------------------------
		// ２点タッチ

		m_current = CreateContext();

		if (m_firstFrame)
		{
			m_firstFrame = false;

			// The first two-finger frame only records the baseline and runs no sub-state, so the
			// comparisons never see an unset snapshot.
			m_first = m_current;
			m_last = m_current;
			return;
		}

		if (m_subState == null)
			m_subState = new AreaCameraDoubleTouchIdleState(this);

		m_subState.DoubleTouchControl();

		m_last = m_current;
	}

	private DoubleTouchContext CreateContext()
	{
		return new DoubleTouchContext()
		{
			pos1 = m_pos1,
			pos2 = m_pos2,

			distance = (m_pos1 - m_pos2).magnitude,
			direction = (m_pos1 - m_pos2),
		};
	}

	public bool Holding()
	{
		var d1 = m_current.pos1 - m_last.pos1;
		var d2 = m_current.pos2 - m_last.pos2;
		// Holding means the squared movements of both points since last frame sum to at most 1;
		// e.g. each moving 0.5 units gives 0.5.
		return d1.sqrMagnitude + d2.sqrMagnitude <= 1f;
	}

	public bool ShouldTransitionToZoom()
	{
		// E.g. with ZoomSwitchValue 0.1, a finger distance below 0.9 or above 1.1 times the
		// starting distance switches to zoom.
		float scale = m_current.distance / m_first.distance;
		return scale < 1f - owner.ZoomSwitchValue || 1f + owner.ZoomSwitchValue < scale;
	}

	public bool ShouldTransitionToRotate()
	{
		float current = Quaternion.FromToRotation(m_current.direction, m_first.direction).eulerAngles.z;
		// eulerAngles.z lies in 0 to 360, so values above 180 are shifted to a signed twist, e.g.
		// 350 becomes -10.
		if (current > 180f) current -= 360f;

		return Mathf.Abs(current) > owner.RotateSwitchAngle;
	}

	public void TransitionToIdle()
	{
		m_firstFrame = true;
		m_subState = new AreaCameraDoubleTouchIdleState(this);
	}

	public void TransitionToZoom()
	{
		m_subState = new AreaCameraTouchZoomState(this);
	}

	public void TransitionToRotate()
	{
		m_subState = new AreaCameraTouchRotateState(this);
	}

	public void Zoom()
	{
		Vector3 hit;
		if (!owner.ScreenCenterToGround(out hit)) return;

		// A frame-to-frame ratio, so the zoom compounds across frames.
		float scale = m_current.distance / m_last.distance;
		Zoom(hit, scale);

		float hitDistance = (hit - owner.transform.position).magnitude;

		//距離補正
		//近い時には仰角を維持して近づいていく
		float d = (hitDistance - owner.MaxPitchAngle_D) / (owner.MinPitchAngle_D - owner.MaxPitchAngle_D);
		float pitchAngle_d = Mathf.Lerp(owner.MaxPitchAngle, owner.MinPitchAngle, d);

		float hitPitchAngle = owner.PitchAngleOnPoint(hit);

		//ズーム補正
		float pVal = scale < 1f ? (-owner.ZoomPichValue / scale + owner.ZoomPichValue) : scale * owner.ZoomPichValue - owner.ZoomPichValue;

		float pitch = hitPitchAngle + pVal;
		// Clamped between the current pitch at the hit point and the distance-based target, so the
		// result stays within the range the two span.
		pitch = Mathf.Clamp(pitch, Mathf.Min(hitPitchAngle, pitchAngle_d), Mathf.Max(hitPitchAngle, pitchAngle_d));
		ApplyPitchAngle(hit, pitch);
	}

	public void Rotate()
	{
		Vector3 hit;
		if (!owner.ScreenCenterToGround(out hit)) return;

		//地表高さを補正
		float ratio = owner.RotateDepressionAdjustThreshold;
		float factor = owner.RotateDepressionAdjustFactor;

		float hitPitchAngle = owner.PitchAngleOnPoint(hit);

		// Above the threshold the pitch used to find the pivot is pulled toward it: threshold 40,
		// pitch 60, factor 0.5 gives 50; a ray cast at that tilt picks a new ground pivot, and if
		// it misses nothing rotates.
		if (hitPitchAngle > ratio)
		{
			float ratioPitchAngle = ratio + (hitPitchAngle - ratio) * factor;

			Vector3 dir = hit - owner.transform.position;

			Quaternion tilt = Quaternion.AngleAxis(ratioPitchAngle, Vector3.Cross(-owner.groundNormal, dir));
			Vector3 direction = tilt * -owner.groundNormal;

			if (!owner.RaycastToGround(new Ray(owner.transform.position, direction), out hit)) return;
		}


		// 回転軸を重心、原点でそのまま
		float rotate = Quaternion.FromToRotation(m_current.direction, m_last.direction).eulerAngles.z;
		if (rotate > 180f) rotate -= 360f;
		Rotate(hit, rotate * owner.RotateValue);
	}
}
