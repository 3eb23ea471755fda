/// <summary>
/// 睡眠状態
/// </summary>
public class CharacterStatusSleep : CharacterStatus
{
    /// <summary>
    /// Base duration in seconds; under 1 it is replaced by effectTimeDefault.
    /// </summary>
    private float effectTime;
    private const float healValueDefault = 0.0f;
    private const float effectTimeDefault = 10.0f;

    public CharacterStatusSleep()
    {
    }

    public void Setup(Character owner, AttackTable.HitData hit, StageObject attacker)
    {
        // Runs before Setup, because the hit-based Setup scales effectTime by badStatusTimeUpRate.
        SetBadStatusTimeUpRate(owner, attacker);
        Setup(owner, hit);
    }

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        // Num1 takes priority over statVal2; if neither is positive, effectTime keeps its earlier
        // value, and with the initial 0 the default 10 seconds is used.
        if (hit.Num1 > 0f)
        {
            effectTime = hit.Num1;
            timer = hit.Num1;
        }
        else if (hit.statVal2 > 0)
        {
            effectTime = hit.statVal2;
            timer = hit.statVal2;
        }

        // For example, 8 seconds with a rate of 0.25 gives 10 seconds.
        effectTime *= (1.0f + badStatusTimeUpRate);

        base.Setup(owner, hit, 24);
        statusId = 2;

        owner.Idle();

        ResetCharge();
    }

    public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1, int weaponParamStatVal2, StageObject attacker)
    {
        float time = effectTimeDefault;
        float healVal = healValueDefault;

        if (weaponParamStatVal1 > 0)
        {
            healVal = weaponParamStatVal1;
        }

        if (weaponParamStatVal2 > 0)
        {
            time = weaponParamStatVal2;
        }

        SetBadStatusTimeUpRate(owner, attacker);
        Setup(owner, healVal, time);
    }

    public void Setup(Character owner, float heal, float time)
    {
        effectTime = time;
        timer = time;

        base.Setup(owner, hit, 24);

        statusId = 2;

        // This overload scales timer rather than effectTime, after base.Setup has run.
        timer *= (1.0f + badStatusTimeUpRate);

        owner.Idle();

        ResetCharge();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // すでに削除されているならチャージ表示リセットしない
        if (null == owner || null == owner.StateContext) return;

        IState state = owner.StateContext.CurrentState;
        // Only a current state whose id is 0 is sent to Idle again.
        if (state != null && state.GetID() == 0)
        {
            owner.Idle();
        }
    }

    protected override float GetEffectTime()
    {
        // For example, 0.5 falls back to 10 seconds, while 1 or more is used as given.
        return 1.0f <= effectTime ? effectTime : effectTimeDefault;
    }

    protected override float GetDefaultTime()
    {
        return 1.0f <= effectTime ? effectTime : effectTimeDefault;
    }

    private void ResetCharge()
    {
        UserController user = owner.controller as UserController;
        if (user != null)
        {
            // Any charge in progress is dropped and the normal attack combo restarts from its
            // first hit.
            user.ResetCharge();
            user.NormalAttackIndex = 0;
        }
    }
}
