/// <summary>
/// Circling movement driven by a MoveCirculateParam. Entry stops the monster, plays the stealthy
/// walk toward the param's side and starts the param. Update goes idle once the param disables
/// itself, and exit disables the param.
/// </summary>
public class MonsterStateMoveCirculate : CharacterState
{
	private MoveCirculateParam m_param;
	public MoveCirculateParam Param { get { return m_param; } }

	public MonsterStateMoveCirculate(Character p, MoveCirculateParam param) : base(p)
	{
		m_param = param;
	}

	public override int GetID() { return 0; }

	public override void OnEnter(IState prev_state)
	{
		owner.currentAttack = null;
		owner.ActingAction = Character.ActingActionMode.None;
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0f;

		owner.PlayWalkStealthily(m_param.IsRight);

		m_param.StartMove();
	}

	public override void OnExit(IState next_state)
	{
		m_param.enabled = false;
	}

	public override IState Update()
	{
		if (m_param.enabled == false)
		{
			owner.Idle();
		}
		return this;
	}
}
