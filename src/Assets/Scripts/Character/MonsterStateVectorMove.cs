/*
 * Moves the monster by a velocity vector for Time seconds, then returns a new idle state. The
 * vector's length is the speed and its direction is the heading.
 */
using UnityEngine;

public class MonsterStateVectorMove : CharacterState
{
	public float Time { get; set; }

	public Vector3 Vector { get; set; }

	public MonsterStateVectorMove(Character p, Vector3 vec, float time) : base(p)
	{
		Vector = vec;
		Time = time;
	}

	public override int GetID() { return 39; }

	public override void Start()
	{
		owner.IsMoveEnd = false;

		// 移動モーションに切り替える
		owner.PlayMotionRun();
		owner.ActingAction = Character.ActingActionMode.IsCancelable;
		owner.MoveState = Character.MoveStateType.Run;
		owner.myTransform.rotation = owner.TargetRotate;

		owner.MoveDirection = Vector.normalized;
		// E.g. Vector (3,0,4) gives direction (0.6,0,0.8) and MoveSpeed 5.
		owner.MoveSpeed = Vector.magnitude;
	}

	public override IState Update()
	{
		Time -= Singleton<TimeManager>.I.DeltaTime3D;

		IState bkState = this;
		if (Time <= 0) { bkState = new CharacterStateIdle(owner); }
		return bkState;
	}

	public override void OnExit(IState next_state)
	{
		owner.IsMoveEnd = true;
	}
}
