/*
 * Holds one passive skill's conditional stat bonuses: attack, defense and speed rates, damage cut,
 * absorption, per-element bonuses, status blocks and HP/SP regen. The parameter constructors route
 * every value through the private Setup, while the parameterless one zeroes the fields. Subclasses
 * decide in IsEffective whether the bonuses apply to a player and may derive an invoke value in
 * SetupInvokeValue. The weapon-type subclass delegates that test to the ParamUpWeaponTypeCondition
 * it was built from. ResetRegenTimer reloads the regen holders from their passive skills.
 */
using UnityEngine;
using System;

public abstract partial class PassiveSkillStatusRateCondition
{
    public float invokeValueRate = 0;	// 発動値と攻撃力が比例する場合に有効、％
    public float atkBoostRate = 0;
    public float defBoostRate = 0;
    public float hitBoostRate = 0;
    public float atkSpeedBoostRate = 0;
    public float moveSpeedBoostRate = 0;
    public float damageCutRate = 0;
    public float spBoostRate = 0;
    public float normDamageBoostRate = 0;		
    public float actionSkillBoostRate = 0;
    /// <summary>
    /// Sized to the number of Refer.ElementType names so an element's enum value can index it;
    /// Setup replaces it with the parameter's own array.
    /// </summary>
    public float[] elementBoostRate = new float[Enum.GetNames(typeof(Refer.ElementType)).Length];
    public bool[] blockStatusList = new bool[Enum.GetNames(typeof(Refer.Status)).Length];
	/// <summary>
	/// Only read through GetElementCutRate; the parameterless constructor zeroes it in the
	/// elementBoostRate loop, which relies on both arrays having the Refer.ElementType length.
	/// </summary>
	private float[] elementDamageCutRate = new float[Enum.GetNames(typeof(Refer.ElementType)).Length];
	public float[] normalElementDamageUpRate = new float[Enum.GetNames(typeof(Refer.ElementType)).Length];
	public float[] actionElementDamageUpRate = new float[Enum.GetNames(typeof(Refer.ElementType)).Length];
    public float sensorRadiusBoost = 0;
	public float reduceChargeTimeRate = 0;
    public float criticalDamageBoostRate = 0;
    public bool isPinch = false;
    public bool isAllBlockDebuffStatus;
    public int comboChargeReduce = 0;
    public float comboChargeCutRate = 0f;
    public float absorptionRate = 0f;
    public float absorptionRateAS = 0f;
    public float absorptionRateNormal = 0f;
    public PassiveSkill.CounterTimeUp counterTimeUp = new PassiveSkill.CounterTimeUp();
    public float burstGaugeGainRate = 0f; // オーバーロードゲージ上昇倍率
    protected bool isCharismaSkill = false;
    public Player.HpSpRegenEx hpRegen = null;
    public Player.HpSpRegenEx spRegen = null;
    public bool[] allAttackCritical = new bool[3];
    public PassiveSkill.SpecialActionUp specialActionUp = null;

    protected int invokeValue = 0;					// 0 : UNUSED or IRREGULAR

    /// <summary>
    /// 攻撃力とスキル発動値を参照して割合を決定する
    /// </summary>
    /// <param name="player">プレイヤー参照</param>
    public abstract void SetupInvokeValue(Player player);

    /// <summary>
    /// Each subclass supplies its own test of whether the stored bonuses apply to the player.
    /// </summary>
    public abstract bool IsEffective(Player player);

    /// <summary>
    /// Resets values to zero, false or null and replaces counterTimeUp and allAttackCritical with
    /// fresh instances. blockStatusList, the two element damage-up arrays and
    /// isAllBlockDebuffStatus keep their field initializers.
    /// </summary>
    public PassiveSkillStatusRateCondition()
    {
        invokeValueRate	= 0.0f;

        atkBoostRate = 0.0f;
        defBoostRate = 0.0f;
        hitBoostRate = 0.0f;
        atkSpeedBoostRate = 0.0f;
        moveSpeedBoostRate = 0.0f;
        damageCutRate = 0.0f;
        spBoostRate = 0.0f;
        normDamageBoostRate = 0.0f;
        actionSkillBoostRate = 0.0f;
        for (int i = 0; i < elementBoostRate.Length; i++)
        {
			elementBoostRate[i] = 0.0f;
			elementDamageCutRate[i] = 0.0f;
        }
        sensorRadiusBoost = 0.0f;
		reduceChargeTimeRate = 0.0f;
        criticalDamageBoostRate = 0.0f;

        isPinch = false;

        comboChargeReduce = 0;

        comboChargeCutRate = 0f;

        absorptionRate = 0f;    
        absorptionRateAS = 0f;
        absorptionRateNormal = 0f;
        
        counterTimeUp = new PassiveSkill.CounterTimeUp();

        isCharismaSkill = false;

        burstGaugeGainRate = 0f;

        hpRegen = null;
        spRegen = null;

		specialActionUp = null;

		allAttackCritical = new bool[3];
    }

    /// <summary>
    /// Passes the record's rate, data, pinch flag and charisma flag straight to Setup.
    /// </summary>
    public PassiveSkillStatusRateCondition(ParamUpStatusRateCondition param) 
    {
        Setup(param.conditionRate, param.Data, param.isPinch, param.IsCharismaSkill);
    }

    public PassiveSkillStatusRateCondition(float invokeVauleRate, PassiveSkillParameterUpBase.ParameterUp param, bool pinch)
    {
       Setup(invokeVauleRate, param, pinch, false);
    }

    /// <summary>
    /// Arrays and objects such as blockStatusList, elementDamageCutRate, counterTimeUp and the
    /// regen holders are assigned by reference, so later changes to the parameter's arrays show
    /// through here as well.
    /// </summary>
    private void Setup(float invokeVauleRate, PassiveSkillParameterUpBase.ParameterUp param, bool pinch, bool charisma)
    {
        invokeValueRate = invokeVauleRate;

        atkBoostRate = param.atkRate;
        defBoostRate = param.defRate;
        hitBoostRate = param.hitRate;
        atkSpeedBoostRate = param.atkSpdRate;
        moveSpeedBoostRate = param.spdRate;
        damageCutRate = param.dmgCutRate;
        spBoostRate = param.spOffRate;
        normDamageBoostRate = param.atkNormDamage;
        actionSkillBoostRate = param.addActSkillRate;
        elementBoostRate = param.elementUpRate;
        sensorRadiusBoost = param.SensorRadiusUp;
        reduceChargeTimeRate = param.ReduceChargeTimeRate;
        criticalDamageBoostRate = param.CriticalDamageUpRate;

        isPinch = pinch;

        blockStatusList = param.blockStatusList;
        isAllBlockDebuffStatus = param.isAllBlockDebuffStatus;

        elementDamageCutRate = param.elementDamageCutRate;

        comboChargeReduce = param.comboChargeReduce;
        comboChargeCutRate = param.comboChargeCutRate;

        absorptionRate = param.absorptionRate;
        absorptionRateAS = param.absorptionRateAS;
        absorptionRateNormal = param.absorptionRateNormal;

        counterTimeUp = param.counterTimeUp;

        isCharismaSkill = charisma;

        burstGaugeGainRate = param.burstGaugeGainRate;

        normalElementDamageUpRate = param.normalElementDamageUpRate;

        hpRegen = param.hpRegen;
        spRegen = param.spRegen;

        specialActionUp = param.specialActionUp;

        actionElementDamageUpRate = param.actionElementDamageUpRate;

		allAttackCritical = param.allAttackCritical;
    }

    /// <summary>
    /// Reads the flag by raw index, so a status id outside the array throws
    /// IndexOutOfRangeException.
    /// </summary>
    public bool IsBlockBadStatus(int statusId)
    {
        return blockStatusList[statusId];
    }

    /// <summary>
    /// The enum's integer value is the slot, e.g. an element whose value is 2 reads slot 2.
    /// </summary>
    public float GetElementCutRate(Refer.ElementType elementType)
    {
        return elementDamageCutRate[(int)elementType];
    }

    /// <summary>
    /// Each holder that is set is cleared first and then gets either the absolute value or the rate
    /// from its passive skill, chosen by IsAbsValue.
    /// </summary>
    public void ResetRegenTimer(Player p)
    {
        if (hpRegen != null) {
            hpRegen.regen.ResetUpdateParam();
            var pskillPa = hpRegen.ps;
            if (pskillPa.IsAbsValue) {
                hpRegen.regen.updateParamValue = pskillPa.AbsValue;
            } else {
                hpRegen.regen.updateParanRate = pskillPa.RateValue;
            }
        }
        if (spRegen != null) {
            spRegen.regen.ResetUpdateParam();
            var pskillPa = spRegen.ps;
            if (pskillPa.IsAbsValue) {
                spRegen.regen.updateParamValue = pskillPa.AbsValue;
            } else {
                spRegen.regen.updateParanRate = pskillPa.RateValue;
            }
        }
    }
}

public class PassiveSkillWeaponTypeCondition : PassiveSkillStatusRateCondition
{
    private ParamUpWeaponTypeCondition condition;

    /// <summary>
    /// Neither this constructor nor the rate-based one sets condition, so objects built through
    /// them never report IsEffective as true.
    /// </summary>
    public PassiveSkillWeaponTypeCondition()
    {
    }

    public PassiveSkillWeaponTypeCondition(ParamUpStatusRateCondition param) : base(param)
    {
        // The as-cast leaves condition null when the record is not a weapon-type condition, and
        // IsEffective then returns false.
        condition = param as ParamUpWeaponTypeCondition;
    }

    public PassiveSkillWeaponTypeCondition(float invokeVauleRate, PassiveSkillParameterUpBase.ParameterUp param, bool pinch) : base(invokeVauleRate, param, pinch)
    {
    }

    /// <summary>
    /// This condition type derives no invoke value and leaves every field unchanged.
    /// </summary>
    public override void SetupInvokeValue(Player player)
    {
    }

    public override bool IsEffective(Player player)
    {
        if (condition == null)
            return false;

        return condition.IsEffective(player);
    }
}
