/// <summary>
/// Applies a superior faint bad status that sets up only once per instance. It uses hit.num2 as the
/// effect id, or 25 when that is not positive, scales the timer by the bad-status time-up rate,
/// idles the owner and clears player charge. Each evaluated damage hit raises a counter, and once
/// it exceeds hit.statVal1 the status times out early. On timeout a positive hit.num0 blocks this
/// status id for that value, and on destroy an owner that is still idle is idled again.
/// </summary>
public class CharacterStatusSuperiorFaint : CharacterStatus
{
	public CharacterStatusSuperiorFaint(){}
    private int m_hitCount;


	public override void Setup(Character pOwner, AttackTable.HitData pHit)
	{
        // もう掛かっている場合は掛けない
        if (this.hit != null)
        {
            return;
        }
        int faintEffectId = pHit.num2;
        if ( faintEffectId <= 0)
        {
            faintEffectId = 25;
        }
        base.Setup(pOwner, pHit, faintEffectId );

        this.statusId = (int)Refer.Status.SuperiorFaint;
        this.timer   *= 1.0f + this.badStatusTimeUpRate;
        pOwner.Idle();
        UserController userController = pOwner.controller as UserController;
        if( userController != null )
        {
            userController.ResetCharge();
            userController.NormalAttackIndex = 0;
        }
    }
    
    protected override void Update()
    {
        base.Update();
        if (this.m_hitCount > this.hit.statVal1)
        {
            this.OnTimeupStatus();
        }

    }

    public override void OnEvaluateDamagedata()
    {
         ++m_hitCount;
    }


    public override bool OnTimeupStatus()
    {
        if (this.owner && hit.num0 > 0 )
        {
            SetStatusBlock(this.statusId, hit.num0);
        }

        return base.OnTimeupStatus();
    }

    public override bool IsBad()
    {
        return true;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        IState state = owner.StateContext.CurrentState;
        if (state != null && state.GetID() == (int)Character.StateID.Idle)
        {
            owner.Idle();
        }
    }
}
