/*
 * Moves the monster in a straight line to a fixed Position at Speed, bypassing the character
 * controller, then returns a new idle state.
 */
using UnityEngine;

public class MonsterStateForceMove : CharacterState
{
	public float Speed { get; set; }
	public Vector3 Position { get; set; }
	private float m_time;

	public MonsterStateForceMove(Character p, Vector3 pos, float speed) : base(p)
	{
		Position = pos;
		Speed = speed;
	}

	public override int GetID() { return 36; }

	public override void Start()
	{
		owner.IsMoveEnd = false;

		// 移動モーションに切り替える
		owner.PlayMotionRun();

		owner.ActingAction = Character.ActingActionMode.IsCancelable;
		owner.MoveState = Character.MoveStateType.Run;
		// Travel time is distance over speed; e.g. a point 10 units away at Speed 5 gives 2
		// seconds.
		m_time = (Position - owner.myTransform.position).magnitude / Speed;

		// 対象のほうを向く
		Vector3 from = Position - owner.myTransform.position;
		from.y = 0.0f;
		owner.TargetRotate = Util.LookRotation(from);
		owner.myTransform.rotation = owner.TargetRotate;
		owner.MoveDirection = owner.myTransform.forward;
		owner.MoveSpeed = 0.0f;

		if (owner.characterController != null)
		{
			// The controller is disabled so that the direct transform writes in Update are not
			// blocked by collision; OnExit turns it back on.
			owner.characterController.enabled = false;
		}
	}

	public override IState Update()
	{
		float dt = Singleton<TimeManager>.I.DeltaTime3D;
		owner.myTransform.position += owner.myTransform.forward * Speed * dt;
		m_time -= dt;

		IState bkState = this;
		if (m_time <= 0) { bkState = new CharacterStateIdle(owner); }
		return bkState;
	}

	public override void OnExit(IState next_state)
	{
		owner.IsMoveEnd = true;
		// Snaps to the exact destination, which corrects any overshoot from the last frame's step.
		owner.myTransform.position = Position;
		if (owner.characterController != null)
		{
			owner.characterController.enabled = true;
		}
	}
}
