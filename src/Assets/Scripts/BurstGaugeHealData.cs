/*
 * Holds a burst gauge heal amount with its target type and attacker. One constructor derives the
 * amount from an attack value and hit data through CalculateHealValue.
 */
using UnityEngine;

public class BurstGaugeHealData
{
    public BurstGaugeHealData(int attackValue, AttackTable.HitData hit, float actionSkillBuffRate, StageObject attacker)
        : this(CalculateHealValue(attackValue, hit, actionSkillBuffRate), (Refer.AttackTarget)hit.target, attacker)
    {
    }

    public BurstGaugeHealData(int healValue, Refer.AttackTarget targetType = Refer.AttackTarget.Myself, StageObject attacker = null)
    {
        this.HealValue = healValue;
        this.TargetType = targetType;
        this.Attacker = attacker;
    }

	public int HealValue { get; private set; }
	public Refer.AttackTarget TargetType { get; set; }
	public StageObject Attacker { get; set; }

    /// <summary>
    /// With a num0 other than 1, the action buff scales the rate: value 20 with buff 0.5 gives 30,
    /// and Rate on attack 200 yields 60. Value0 returns the rate itself, and other value types
    /// return attackValue unchanged.
    /// </summary>
    public static int CalculateHealValue(int attackValue, AttackTable.HitData hit, float actionSkillBuffRate)
    {
		float attackRate = hit.value;
		if(1 != hit.num0)
			attackRate *= (1.0f + actionSkillBuffRate);

		Refer.ValueType valueType = (Refer.ValueType)hit.type;
		if(Refer.ValueType.Rate == valueType || Refer.ValueType.Rate10 == valueType)
		{
			attackValue = Util.Ftoi(attackValue * attackRate / 100.0f);
		}
		else if(Refer.ValueType.Value0 == valueType)
		{
			attackValue = (int)attackRate;
		}

        return attackValue;
    }

}
