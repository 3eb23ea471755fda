/// <summary>
/// Death state built on the skill-action base. AI thinking is disabled, and entry and exit call the
/// owner's StateDeathEnter and StateDeathExit after the base handling, when an owner exists.
/// </summary>
public class MonsterStateDeathAction : CharacterStateAction
{
	public MonsterStateDeathAction(Monster m) : base(m) { }

	public override int GetID() { return 37; }

	public override bool IsThinkingValid()
	{
		return false;
	}

	public override void OnEnter(IState prev_state)
	{
		base.OnEnter(prev_state);

		if (owner != null)
		{
			owner.StateDeathEnter();
		}
	}

	public override void OnExit(IState next_state)
	{
		base.OnExit(next_state);

		if (owner != null)
		{
			owner.StateDeathExit();
		}
	}
}
