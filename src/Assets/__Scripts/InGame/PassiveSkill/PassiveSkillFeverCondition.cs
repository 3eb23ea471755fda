/// <summary>
/// Fever-dependent parameter-up condition. Only the constructor given a ParamUpFeverCondition keeps
/// a condition, and IsEffective returns that condition's own result without using the player.
/// SetupInvokeValue stores nothing, and IsEffective returns false when no condition was kept.
/// </summary>
public class PassiveSkillFeverCondition : PassiveSkillStatusRateCondition
{
    ParamUpFeverCondition condition;

    public PassiveSkillFeverCondition() { }
    public PassiveSkillFeverCondition(ParamUpStatusRateCondition param)
        : base (param)
    {
        condition = param as ParamUpFeverCondition;
    }
    public PassiveSkillFeverCondition(float invokeVauleRate, PassiveSkillParameterUpBase.ParameterUp param, bool pinch)
        : base(invokeVauleRate, param, pinch)
    {

    }

    public override void SetupInvokeValue(Player player)
    {
        //HOがDynamicなのでインスタンス生成時に計算しない
    }

    public override bool IsEffective(Player player)
    {
        if (condition == null) return false;
        return condition.IsEffective();
    }
}
