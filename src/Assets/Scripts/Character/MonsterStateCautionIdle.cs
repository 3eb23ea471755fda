/*
 * Makes the monster strafe sideways while facing its target's weak point, then return to idle
 * after a set time. The constructors fix the idle time, strafe speed, side and turning style.
 * OnEnter clears any action and starts the stealthy walk motion. Each Update re-aims the monster,
 * reapplies the sideways direction and speed, and calls Idle once elapsedTime passes idleTime.
 */
using UnityEngine;

public partial class MonsterStateCautionIdle : CharacterState
{
	private float elapsedTime = 0.0f;
	private float idleTime;
	private bool isRight = false;
	private float speed;
	private bool isRotationSlerp;

	public float IdleTime { get { return idleTime; } }
	public bool IsRight { get { return isRight; } }
	public float Speed { get { return speed; } }
	public bool IsRotationSlerp { get { return isRotationSlerp; } }

	public MonsterStateCautionIdle(Character p, float minIdleTime, float maxIdleTime, float speed, bool isRotationSlerp = false) : base(p)
	{
		// Float Random.Range includes both ends, so idleTime can be anywhere in [minIdleTime,
		// maxIdleTime].
		idleTime = UnityEngine.Random.Range(minIdleTime, maxIdleTime);
		this.speed = speed;
		this.isRotationSlerp = isRotationSlerp;
		// Integer Random.Range excludes the upper bound, so 0..49 out of 0..99 gives a 50% chance
		// of strafing right.
		int randIsRight = UnityEngine.Random.Range(0, 100);
		if (randIsRight < 50) { isRight = true; }
	}

	public MonsterStateCautionIdle(Character p, float minIdleTime, float maxIdleTime, float minOffsetSpeed, float maxOffsetSpeed, bool isRotationSlerp = false) : base(p)
	{
		idleTime = UnityEngine.Random.Range(minIdleTime, maxIdleTime);
		var offsetSpeed = UnityEngine.Random.Range(minOffsetSpeed, maxOffsetSpeed);
		var runSpeed = owner.GetRunSpeed();
		// A non-positive sum falls back to plain run speed; e.g. run speed 4 with offset -5 gives
		// -1, so speed stays 4.
		this.speed = runSpeed + offsetSpeed > 0.0f ? runSpeed + offsetSpeed : runSpeed;
		this.isRotationSlerp = isRotationSlerp;
		int randIsRight = UnityEngine.Random.Range(0, 100);
		if (randIsRight < 50) { isRight = true; }
	}

	public MonsterStateCautionIdle(Character p, float idleTime, float speed, bool isRight, bool isRotationSlerp) : base(p)
	{
		this.idleTime = idleTime;
		this.speed = speed;
		this.isRight = isRight;
		this.isRotationSlerp = isRotationSlerp;
	}

	public override int GetID() { return 0; }

	public override void OnEnter(IState prev_state)
	{
		owner.currentAttack = null;
		owner.ActingAction = Character.ActingActionMode.None;
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0f;
		// 時間リセット
		elapsedTime = 0.0f;

		owner.PlayWalkStealthily(isRight);
	}

	public override void Start()
	{
	}

	public override IState Update()
	{
		elapsedTime += Singleton<TimeManager>.I.DeltaTime3D;

		// ターゲットのほうに向く
		if (owner.TargetObject != null)
		{
			Vector3 d = owner.TargetObject.GetWeakPointTransform().position - owner.myTransform.position;
			d.y = 0.0f;
			if (isRotationSlerp)
			{
				// Slerp by a fixed 0.1 each frame closes a tenth of the remaining angle per
				// Update, so turning speed depends on frame rate.
				owner.TargetRotate = Quaternion.Slerp(owner.myTransform.rotation, Util.LookRotation(d), 0.1f);
			}
			else
			{
				owner.TargetRotate = Quaternion.LookRotation(d);
			}
		}

		// 移動向き
		if (isRight)
		{
			owner.MoveDirection = owner.myTransform.right;
		}
		else
		{
			owner.MoveDirection = -owner.myTransform.right;
		}

		// 移動速度
		owner.MoveSpeed = speed;

		// 待機時間が過ぎたら待機に戻る
		if (elapsedTime > idleTime)
		{
			owner.Idle();
		}
		return this;
	}

	public override void OnExit(IState next_state)
	{
	}
}
