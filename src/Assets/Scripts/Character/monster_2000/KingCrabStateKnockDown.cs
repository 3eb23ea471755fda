/// <summary>
/// Knockdown state for Monster_2000. Entry casts the owner and calls SetupKnockDown, Start plays
/// the knockdown animation, Update idles once no animation is playing, and exit calls
/// ClearKnockDown. An owner that is not a Monster_2000 makes the cast throw.
/// </summary>
public class KingCrabStateKnockDown : CharacterState
{
	private Monster_2000 kingcrab;

	public KingCrabStateKnockDown(Character p) : base(p)
	{
	}

	public override int GetID()
	{
		return 48;
	}

	public override void Start()
	{
		kingcrab = (Monster_2000)owner;
		kingcrab.PlayKnockDownAnim();
	}

	public override void OnEnter(IState prev_state)
	{
		kingcrab = (Monster_2000)owner;
		kingcrab.SetupKnockDown();
		base.OnEnter(prev_state);
	}

	public override IState Update()
	{
		if (!owner.animation.isPlaying) owner.Idle();
		return this;
	}

	public override void OnExit(IState next_state)
	{
		kingcrab.ClearKnockDown();
		base.OnExit(next_state);
	}
}
