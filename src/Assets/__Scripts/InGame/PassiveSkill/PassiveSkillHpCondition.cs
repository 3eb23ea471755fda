/// <summary>
/// HP-threshold parameter-up condition. SetupInvokeValue stores the player's current Hp times
/// invokeValueRate, converted with Util.Ftoi: Hp 800 with rate 0.5 gives 400, based on Hp at setup
/// rather than MaxHp. IsEffective first rejects charisma skills whose player is not the summon
/// player. Pinch conditions then hold at Hp at or below the stored value, and others at Hp at or
/// above it.
/// </summary>
public class PassiveSkillHpCondition : PassiveSkillStatusRateCondition
{
    public PassiveSkillHpCondition() { }
    public PassiveSkillHpCondition(ParamUpStatusRateCondition param)
        : base(param)
    {
    }
    public PassiveSkillHpCondition(float invokeVauleRate, PassiveSkillParameterUpBase.ParameterUp param, bool pinch)
        : base(invokeVauleRate, param, pinch)
    {

    }

    public override void SetupInvokeValue(Player player)
    {
        this.invokeValue = Util.Ftoi((float)player.Hp * invokeValueRate);
    }

    public override bool IsEffective(Player player)
    {
        if (isCharismaSkill)
        {//カリスマスキルに限ってドライブチェックをするようにした
            if (Singleton<CharacterManager>.I.IsSummonPlayer(player) == false)
            {
                return false;
            }
        }

        if (isPinch)
        {
            return player.Hp <= this.invokeValue;
        }
        else
        {
            return this.invokeValue <= player.Hp;
        }
    }
}
