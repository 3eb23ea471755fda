/*
 * Camera states for the area view that glide between poses and follow a location object. Each
 * derives from AreaCameraTrackingState, which blends from the pose captured on entry toward the
 * state's Target properties over one second. AreaCameraTargetTrackingState glides to the current
 * location's object and then hands over to AreaCameraTargetState, which pins the camera to it.
 * Both restart tracking when the location maps to a different object. When the screen leaves
 * Location, Friend or Deck, both switch to AreaCameraMoveBackState, which returns to a saved pose
 * and then yields to touch input.
 */
using UnityEngine;

public class AreaCameraMoveBackState : AreaCameraTrackingState
{
	private readonly Vector3 m_targetPosition;
	private readonly Vector3 m_targetLook;
	private readonly Vector3 m_targetParam;
	private readonly UI_AreaObject m_target;

	/// <summary>
	/// param packs near clip, far clip and field of view as x, y and z.
	/// </summary>
	public AreaCameraMoveBackState(UI_AreaCamera owner, UI_AreaObject target, Vector3 pos, Vector3 look, Vector3 param)
		: base(owner)
	{
		m_target = target;
		m_targetPosition = pos;
		m_targetLook = look;
		m_targetParam = param;
	}

	protected override Vector3 TargetPosition { get { return m_targetPosition; } }
	protected override Vector3 TargetLook { get { return m_targetLook; } }
	protected override Vector3 TargetParam { get { return m_targetParam; } }

	public override IState Update()
	{
		float t = m_trackingTime / 1f;

		// t counts seconds since entry; past one second the state asks for touch idle with no
		// inertia and stops blending.
		if (t > 1f)
		{
			owner.StateContext.SetState(new AreaCameraTouchIdolState(owner, Vector3.zero));
			return this;
		}

		return base.Update();
	}
}

public class AreaCameraMoveToState : AreaCameraTrackingState
{
	readonly Transform m_trans;

	public AreaCameraMoveToState(UI_AreaCamera owner, Transform trans, float duration)
		: base(owner)
	{
		m_trans = trans;
	}

	/// <summary>
	/// The destination is reread from the transform every frame, so moving it mid-glide moves the
	/// target.
	/// </summary>
	protected override Vector3 TargetLook{ get { return owner.GetLookGround (m_trans); } }
	protected override Vector3 TargetPosition{ get { return m_trans.position; } }
	protected override Vector3 TargetParam{ get { return m_trans.localScale; } }

	public override IState Update()
	{
		// This state blends before checking the time and returns the next state directly instead
		// of calling StateContext.SetState.
		base.Update();

		float t = m_trackingTime / 1f;

		if (t >= 1f)
			return new AreaCameraTouchIdolState(owner, Vector3.zero);

		return this;
	}
}

/// <summary>
/// Update sets the transform and camera directly and never calls base.Update, so the zero Target
/// properties are not used.
/// </summary>
public class AreaCameraTargetState : AreaCameraTrackingState
{
	readonly UI_AreaObject m_target;
	int m_currentLocationId;
	AreaCameraMoveBackContext m_moveBack;

	public AreaCameraTargetState(UI_AreaCamera owner, UI_AreaObject target, AreaCameraMoveBackContext moveBack) : base(owner)
	{
		m_target = target;
		m_moveBack = moveBack;
	}

	protected override Vector3 TargetLook { get { return Vector3.zero; } }
	protected override Vector3 TargetPosition { get { return Vector3.zero; } }
	protected override Vector3 TargetParam { get { return Vector3.zero; } }

	/// <summary>
	/// base.OnEnter is not called: the previous tracking state's start pose is copied instead of
	/// capturing the current camera.
	/// </summary>
	public override void OnEnter(IState prev)
	{
		m_trackingTime = 0f;

		var track = prev as AreaCameraTrackingState;

		if (track != null)
		{
			m_trackingStartPosition = track.m_trackingStartPosition;
			m_trackingStartLook = track.m_trackingStartLook;
			m_trackingStartParam = track.m_trackingStartParam;
		}
		m_currentLocationId = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
		// ロケーションの吹き出し表示
		if (m_target != null)
			m_target.SetSelect(true);
	}

	public override void OnExit(IState next_state)
	{
		base.OnExit(next_state);

		// ロケーションの吹き出し非選択
		if (m_target != null)
			m_target.SetSelect(false);
	}

	public override IState Update()
	{
		var place = owner.Area.CurrentPlace;

		// ロケーション画面以外の場合は初期画面へ戻る
		if (place != UI_Area.Place.Location && place != UI_Area.Place.Friend && place != UI_Area.Place.Deck)
		{
			owner.StateContext.SetState(new AreaCameraMoveBackState(owner, m_target, m_moveBack.position, m_moveBack.look, m_moveBack.param));
			return this;
		}

		// ロケーション切り替わり監視
		var location = Singleton<GlobalDataManager>.I.m_CurrentLocation;

		if (location != null)
		{
			// A new location id restarts tracking only if it maps to a different object; a missing
			// entry leaves target null. Otherwise the new id is just adopted.
			if (m_currentLocationId != location.locationId)
			{
				UI_AreaObject target = null;
				owner.Area.LocationNpcs.TryGetValue(location.locationId, out target);

				if (m_target != target)
				{
					// m_moveBack is passed on so the return still goes to the original pose.
					owner.StateContext.SetState(new AreaCameraTargetTrackingState(owner, m_moveBack));
					return this;
				}

				m_currentLocationId = location.locationId;
			}
		}

		if (m_target == null)
			return this;

		var current = m_target.GetCameraTransform ();
		owner.transform.position = current.position;
		owner.transform.rotation = current.rotation;

		// The x, y and z of the anchor's localScale become near clip, far clip and field of view.
		var arg = current.localScale;
		owner.camera.nearClipPlane = arg.x;
		owner.camera.farClipPlane = arg.y;
		owner.camera.fieldOfView = arg.z;

		return this;
	}
}

public class AreaCameraTargetTrackingState : AreaCameraTrackingState
{
	UI_AreaObject m_target;
	AreaCameraMoveBackContext m_moveBack;
	int m_currentLocationId;

	public AreaCameraTargetTrackingState(UI_AreaCamera owner) : this(owner, null) { }

	public AreaCameraTargetTrackingState(UI_AreaCamera owner, AreaCameraMoveBackContext moveBack) : base(owner)
	{
		m_moveBack = moveBack;
	}

	protected override Vector3 TargetPosition { get { return m_target.GetCameraTransform().position; } }
	protected override Vector3 TargetLook { get { return owner.GetLookGround(m_target.GetCameraTransform()); } }
	protected override Vector3 TargetParam { get { return m_target.GetCameraTransform().localScale; } }

	public override void OnEnter(IState prevState)
	{
		// Runs first because the fallback return pose below is built from the start values it
		// captures; TryGetValue leaves m_target null for an unmapped location.
		base.OnEnter(prevState);

		var location = Singleton<GlobalDataManager>.I.m_CurrentLocation;

		owner.Area.LocationNpcs.TryGetValue(location.locationId, out m_target);
		m_currentLocationId = location.locationId;

		if (m_moveBack == null)
		{
			// ロケーションから別のロケーションに飛ぶ時、戻り場所がキャラクター視点になると酔うので
			// 戻り場所はトラッキング開始位置を戻り場所とする
			m_moveBack = new AreaCameraMoveBackContext
			{
				position = m_trackingStartPosition,
				look = m_trackingStartLook,
				param = m_trackingStartParam
			};
		}
	}

	public override IState Update()
	{
		var place = owner.Area.CurrentPlace;

		// ロケーション画面以外の場合は初期画面へ戻る
		if (place != UI_Area.Place.Location && place != UI_Area.Place.Friend && place != UI_Area.Place.Deck)
		{
			owner.StateContext.SetState(new AreaCameraMoveBackState(owner, m_target, m_moveBack.position, m_moveBack.look, m_moveBack.param));
			return this;
		}

		// ロケーション切り替わり監視
		var location = Singleton<GlobalDataManager>.I.m_CurrentLocation;

		if (location != null)
		{
			if (m_currentLocationId != location.locationId)
			{
				UI_AreaObject target = null;
				owner.Area.LocationNpcs.TryGetValue(location.locationId, out target);

				if (m_target != target)
				{
					owner.StateContext.SetState(new AreaCameraTargetTrackingState(owner, m_moveBack));
					return this;
				}

				m_currentLocationId = location.locationId;
			}
		}

		// 追尾終了
		float t = m_trackingTime / 1f;

		if (t >= 1f)
		{
			owner.StateContext.SetState(new AreaCameraTargetState(owner, m_target, m_moveBack));
			return this;
		}

		// Returning early keeps base.Update from calling the Target getters, which dereference
		// m_target.
		if (m_target == null)
			return this;

		return base.Update();
	}
}
