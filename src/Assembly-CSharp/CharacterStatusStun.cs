/// <summary>
/// Applies a stun bad status. The attacker-taking Setup first records the bad-status time-up rate,
/// then the base setup with effect 25 starts the timer, which is stretched by that rate. It idles
/// the owner unless the owner is preying and clears a player's charge and combo index. The default
/// time is five seconds, and on destroy an owner that is still idle is idled again.
/// </summary>
public class CharacterStatusStun : CharacterStatus
{
    public CharacterStatusStun(){}

	public void Setup (Character owner, AttackTable.HitData hit, StageObject attacker)
	{
		SetBadStatusTimeUpRate(owner, attacker);
		this.Setup(owner, hit);
	}

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 25);

        statusId = (int)Refer.Status.Stun;
        timer *= 1.0f + this.badStatusTimeUpRate;
        if( !owner.IsPredation() ) {
			owner.Idle ();
		}
        UserController userController = owner.controller as UserController;
        if( userController != null ) {
            userController.ResetCharge();
            userController.NormalAttackIndex = 0;
        }
    }

    protected override float GetDefaultTime()
    {
        return 5.0f;
    }

	protected override float GetEffectTime()
	{
		return this.GetEffectTime (false);
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
		var state = owner.StateContext.CurrentState;
		if (state != null && state.GetID () == (int)Character.StateID.Idle) {
			owner.Idle ();
		}
    }
}
