/*
 * Base class for camera glides: on entry it captures the current position, ground look point and
 * near/far/field of view, and each Update advances a timer and blends all three toward the
 * subclass's Target properties.
 */
using UnityEngine;

public abstract class AreaCameraTrackingState : StateBase<UI_AreaCamera>
{
	protected float m_trackingTime;
	/// <summary>
	/// Public so AreaCameraTargetState can copy the start pose of the state it replaces.
	/// </summary>
	public Vector3 m_trackingStartPosition;
	public Vector3 m_trackingStartLook;
	public Vector3 m_trackingStartParam;
	protected Vector3 m_crossOffset;
	protected abstract Vector3 TargetLook { get; }
	protected abstract Vector3 TargetPosition { get; }
	protected abstract Vector3 TargetParam { get; }

	protected AreaCameraTrackingState(UI_AreaCamera owner) : base(owner) { }

	public override void OnEnter(IState prevState)
	{
		base.OnEnter(prevState);

		m_trackingTime = 0f;
		m_trackingStartPosition = owner.transform.position;
		m_trackingStartLook = owner.GetLookGround(owner.transform);
		m_trackingStartParam = new Vector3(owner.camera.nearClipPlane, owner.camera.farClipPlane, owner.camera.fieldOfView);
	}

	public override IState Update()
	{
		m_trackingTime += Time.deltaTime;

		TrackingControl();

		return base.Update();
	}

	void TrackingControl()
	{
		// Vector3.Lerp clamps t, so once the curve value reaches 1 the pose holds at the target.
		float t = m_trackingTime / 1f;
		t = owner.TrackingCurve.Evaluate(t);

		owner.transform.position = Vector3.Lerp(m_trackingStartPosition, TargetPosition, t);
		var look = Vector3.Lerp(m_trackingStartLook, TargetLook, t);
		owner.transform.rotation = Quaternion.LookRotation(look - owner.transform.position, Vector3.back);

		var param = Vector3.Lerp(m_trackingStartParam, TargetParam, t);
		owner.camera.nearClipPlane = param.x;
		owner.camera.farClipPlane = param.y;
		owner.camera.fieldOfView = param.z;
	}
}
