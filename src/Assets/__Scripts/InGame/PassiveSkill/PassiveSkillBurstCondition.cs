/// <summary>
/// Burst-dependent parameter-up condition. The constructor taking a ParamUpStatusRateCondition
/// keeps that object only if it is a ParamUpBurstCondition. SetupInvokeValue stores nothing, and
/// IsEffective defers to the kept condition with the player, returning false when none was kept, as
/// after the other two constructors.
/// </summary>
public class PassiveSkillBurstCondition : PassiveSkillStatusRateCondition
{
    ParamUpBurstCondition condition;

    public PassiveSkillBurstCondition() { }
    public PassiveSkillBurstCondition(ParamUpStatusRateCondition param)
        : base(param)
    {
        condition = param as ParamUpBurstCondition;
    }
    public PassiveSkillBurstCondition(float invokeVauleRate, PassiveSkillParameterUpBase.ParameterUp param, bool pinch)
        : base(invokeVauleRate, param, pinch)
    {

    }

    public override void SetupInvokeValue(Player player)
    {
        //バーストはバースト時に確定するのでRateは保存
    }

    public override bool IsEffective(Player player)
    {
        if (condition == null) return false;
        return condition.IsEffective(player);
    }
}
