/*
 * Runs a cannon that aims in turn at up to three stage events whose IDs follow its own EventID,
 * and fires the player and helpers toward the point it currently aims at. Start gathers the
 * targets and snaps the barrel to the first one. Update then drives a small state machine: Wait
 * counts up and picks the next target, Swing turns the two axes toward it over one second, and
 * Shoot holds still for two seconds before swinging on. Fire is accepted only in Wait. It hands
 * each character a cannon state carrying the current target index, and ShootCharacter_Impl moves
 * that character along an arc to the target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CannonWarp : MoveWarp
{
	/// <summary>
	/// Upper bound on targets; Start's loop uses the literal 3 rather than this constant.
	/// </summary>
	private const int MaxShootPoint = 3;

	private const float swingDuration = 1f;

	private const float swingInterval = 1.2f;

	public Vector3 shootPoint;

	protected const float shootStiffTime = 2f;

	protected float shootTimer;

	public CannonStatus actionStatus;

	public Transform axisX;

	public Transform axisY;

	public Transform gearA;

	public Transform gearB;

	/// <summary>
	/// Parent for the launch effect, found under the barrel in Awake so the effect follows the
	/// barrel's aim.
	/// </summary>
	private Transform effectRoot;

	/// <summary>
	/// Targets in EventID order; index 0 is aimed at first, and a single entry means the cannon
	/// never swings.
	/// </summary>
	protected List<StageEvent> shootPoints = new List<StageEvent>();

	protected int shootPointIndex;

	protected CannonRotation rotationX;

	protected CannonRotation rotationY;

	protected RotateDirection rotateDirection;

	/// <summary>
	/// Shared by Swing (progress of the turn) and Wait (time until the next turn); each state
	/// resets it when it hands over.
	/// </summary>
	private float swingTimer;

	public enum CannonStatus
	{
		Idle,
		Swing,
		Wait,
		Shoot
	}

	protected enum RotateDirection
	{
		Forward,
		Reverse
	}

	protected struct CannonRotation
	{
		public Quaternion fromRotation;

		public Quaternion toRotation;
	}

	/// <summary>
	/// Looks up the yaw pivot "rot" and the pitch pivot nested beneath it, the gears and the effect
	/// root by fixed child paths, so the prefab hierarchy must match these paths.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		axisY = base.myTransform.FindChild("rot");
		axisX = base.myTransform.FindChild("rot/humanCannonRot");
		gearA = base.myTransform.FindChild("rot/humanCannonRot/humanCannon/gearA");
		gearB = base.myTransform.FindChild("rot/humanCannonRot/humanCannon/gearB");
		effectRoot = base.myTransform.FindChild("rot/humanCannonRot/EffectRoot");
	}

	protected override void Start()
	{
		base.Start();
		StageEvent stageEvent = null;
		if (EventID < 0)
		{
			return;
		}
		// Looks up EventID+1 to EventID+3 and stops at the first missing event, so a gap ends the
		// list; for example, if EventID+2 is missing, only EventID+1 becomes a target.
		for (int i = 1; i <= 3; i++)
		{
			stageEvent = Singleton<StageManager>.I.GetStageEvent(EventID + i);
			if (stageEvent == null)
			{
				break;
			}
			shootPoints.Add(stageEvent);
		}
		// With no targets, or with EventID below 0, actionStatus stays Idle and Update never runs
		// the cannon logic.
		if (shootPoints.Count == 0)
		{
			return;
		}
		SetUpFirstRotation();
		shootTimer = 0f;
		actionStatus = CannonStatus.Wait;
	}

	protected override void Update()
	{
		base.Update();
		if (EventID >= 0 && shootPoints.Count != 0)
		{
			UpdateCannon();
		}
	}

	protected virtual void UpdateCannon()
	{
		float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;
		switch (actionStatus)
		{
		case CannonStatus.Swing:
			// When the turn is done, switches to Wait with the timer reset, so the next swing
			// starts only after swingInterval (1.2 s) of waiting.
			if (swingTimer > swingDuration)
			{
				actionStatus = CannonStatus.Wait;
				swingTimer = 0f;
				return;
			}
			// Yaw is slerped in world space and pitch in local space, matching how
			// SetUpNextRotation captured both ends.
			axisY.rotation = Quaternion.Slerp(rotationY.fromRotation, rotationY.toRotation, swingTimer / swingDuration);
			axisX.localRotation = Quaternion.Slerp(rotationX.fromRotation, rotationX.toRotation, swingTimer / swingDuration);
			// Both gears turn at eight times the barrel's current pitch angle, so they stay in
			// step with the slerp.
			gearA.localRotation = Quaternion.Euler(axisX.localRotation.eulerAngles.x * 8f, 0f, 0f);
			gearB.localRotation = Quaternion.Euler(axisX.localRotation.eulerAngles.x * 8f, 0f, 0f);
			swingTimer += deltaTime;
			break;
		case CannonStatus.Wait:
			// A single target gives nothing to swing to, so the cannon stays in Wait, where Fire
			// still works.
			if (shootPoints.Count == 1)
			{
				break;
			}
			if (swingTimer > swingInterval)
			{
				SetUpNextDestination();
				StartSwing();
			}
			else
			{
				swingTimer += deltaTime;
			}
			break;
		case CannonStatus.Shoot:
			// Holding swingTimer at zero means the next Swing starts from the beginning of its
			// turn.
			swingTimer = 0f;
			shootTimer += deltaTime;
			// Literal form of shootStiffTime: two seconds after Fire, the cannon retargets and
			// swings.
			if (shootTimer > 2f)
			{
				SetUpNextDestination();
				StartSwing();
			}
			break;
		}
	}

	protected virtual void SetUpFirstRotation()
	{
		shootPoint = shootPoints[0].myTransform.position;
		axisY.rotation = LookRotation(shootPoint - base.myTransform.position);
		axisX.localRotation = CalcXRotation(base.myTransform.position, shootPoint);
	}

	/// <summary>
	/// Walks the targets back and forth rather than wrapping: with 3 targets the index goes 0, 1,
	/// 2, 1, 0, 1, and so on, flipping rotateDirection at each end.
	/// </summary>
	protected virtual void SetUpNextDestination()
	{
		if (shootPoints.Count == 1)
		{
			return;
		}
		if (rotateDirection == RotateDirection.Forward)
		{
			if (shootPointIndex + 1 < shootPoints.Count)
			{
				shootPointIndex++;
			}
			else
			{
				shootPointIndex--;
				rotateDirection = RotateDirection.Reverse;
			}
		}
		else if (shootPointIndex > 0)
		{
			shootPointIndex--;
		}
		else
		{
			shootPointIndex++;
			rotateDirection = RotateDirection.Forward;
		}
		shootPoint = shootPoints[shootPointIndex].myTransform.position;
		SetUpNextRotation();
	}

	/// <summary>
	/// Takes the current axis rotations as the start of the slerp, so a swing always continues
	/// smoothly from wherever the barrel is.
	/// </summary>
	protected void SetUpNextRotation()
	{
		rotationX.fromRotation = axisX.localRotation;
		rotationY.fromRotation = axisY.rotation;
		rotationX.toRotation = CalcXRotation(base.myTransform.position, shootPoint);
		rotationY.toRotation = LookRotation(shootPoint - base.myTransform.position);
	}

	private void StartSwing()
	{
		if (shootPoints.Count == 1)
		{
			actionStatus = CannonStatus.Wait;
		}
		else
		{
			actionStatus = CannonStatus.Swing;
		}
		swingTimer = 0f;
	}

	/// <summary>
	/// Hands the player and every live helper a cannon state with the current target index, then
	/// clears m_target and the helper list so the cannon takes nothing more until the next
	/// OnPlayerEnter.
	/// </summary>
	public virtual void Fire()
	{
		if (actionStatus != CannonStatus.Wait)
		{
			return;
		}
		actionStatus = CannonStatus.Shoot;
		m_animator.Play("Base Layer.Action");
		Singleton<SoundManager>.I.Play(SoundManager.SE.fire_cannon_warp, false);
		shootTimer = 0f;
		if (m_target != null)
		{
			CharacterStateCannonWarp state = new CharacterStateCannonWarp(m_target, this, shootPointIndex);
			m_target.StateContext.SetState(state);
		}
		foreach (Character helper in m_helpers)
		{
			if (!(helper == null) && helper.IsAlive())
			{
				CharacterStateCannonWarp state2 = new CharacterStateCannonWarp(helper, this, shootPointIndex);
				helper.StateContext.SetState(state2);
			}
		}
		PlayEffect();
		m_target = null;
		ClearHelper();
	}

	protected override void OnPlayerEnter(Character player)
	{
		m_target = player;
		CharacterStateStandbyCannonWarp state = new CharacterStateStandbyCannonWarp(m_target, this);
		m_target.StateContext.SetState(state);
		int num = 0;
		// Puts each live helper on standby too and packs them into m_helpers from slot 0, skipping
		// null and dead entries.
		foreach (Character helper in Singleton<CharacterManager>.I.helpers)
		{
			if (!(helper == null) && helper.IsAlive())
			{
				CharacterStateStandbyCannonWarp state2 = new CharacterStateStandbyCannonWarp(helper, this);
				helper.StateContext.SetState(state2);
				helper.OnStartMoveWarp();
				m_helpers[num] = helper;
				num++;
			}
		}
	}

	protected void PlayEffect()
	{
		int id = 2753;
		// Creates the effect under this transform, then moves it under effectRoot with an identity
		// local transform so it sits at the muzzle.
		EffectController effectController = Singleton<EffectManager>.I.Create(id, base.transform);
		if (effectController != null)
		{
			effectController.Parent = effectRoot;
			effectController.LocalPosition = Vector3.zero;
			effectController.LocalRotation = Quaternion.identity;
			effectController.LocalScale = Vector3.one;
		}
	}

	protected override IEnumerator ShootCharacter_Impl(Character chara, int targetIndex)
	{
		Vector3 startPosition = base.myTransform.position;
		Vector3 endPosition = shootPoints[targetIndex].myTransform.position;
		float distance = Vector3.Distance(startPosition, endPosition);
		// Flight time grows with distance at 12 units per second, and the arc peaks at half the
		// distance; for example, a 24-unit shot takes 2 s and rises to 12.
		float maxHeight = distance / 2f;
		float warpTimer = 0f;
		float T = distance / 12f;
		chara.TargetRotate = LookRotation(endPosition - startPosition);
		while (warpTimer < T)
		{
			warpTimer += Singleton<TimeManager>.I.DeltaTime3D;
			Vector3 nextPosition = Vector3.Lerp(startPosition, endPosition, warpTimer / T);
			if (Singleton<CharacterManager>.I.IsHelper(chara))
			{
				// Helpers trail half a unit behind along their facing, so they do not overlap the
				// player in flight.
				nextPosition += -0.5f * chara.myTransform.forward;
			}
			// Height replaces the lerped y: it follows a sine arc that peaks mid-flight and never
			// drops below 0.3, even near the start and end.
			nextPosition.y = Mathf.Max(maxHeight * Mathf.Sin(warpTimer / T * Mathf.PI), 0.3f);
			chara.myTransform.position = nextPosition;
			// PrepareGround is called on every frame of the last 0.2 s of flight, not just once.
			if (warpTimer > T - 0.2f)
			{
				PrepareGround(chara);
			}
			yield return null;
		}
		OnGround(chara);
	}
}
