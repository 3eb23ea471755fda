/*
 * Extends the stackable buff with a fixed starting bonus and an HP-threshold condition. Param.Init
 * copies the stack cap, the starting values from a passive-skill parameter's param1 and param2,
 * and the per-stack units from addParam1 and addParam2 onto the owning unit.
 * SetParameterUpCheckInfo decodes a packed check value into a pinch flag and a percentage.
 * SetupInvokeValue turns that percentage of the player's Hp into a threshold, and IsEffective
 * compares Hp against it. The overridden UpdateParam makes each bonus its start value plus count
 * times unit.
 */
using System;

public class ActionSkillBuffParamUnitExtens : ActionSkillBuffParamUnit
{
	/// <summary>
	/// Holds the condition state and the zero-stack starting bonuses for one
	/// ActionSkillBuffParamUnitExtens.
	/// </summary>
	public class Param
	{
		/// <summary>
		/// Fraction of Hp taken from the check value; 0.3 means 30 percent.
		/// </summary>
		public float conditionRate { get; set; }

		/// <summary>
		/// True means the buff applies at or below the threshold; false means at or above it.
		/// </summary>
		public bool isPinch;

		/// <summary>
		/// Hp threshold written by SetupInvokeValue. Until then it is 0, so a non-pinch check
		/// passes for any Hp of 0 or more.
		/// </summary>
		public int invokeValue { get; set; }

		public float startAtkValue { get; set; }

		public float startDefValue { get; set; }

		public float startHitValue { get; set; }

		public float startAtkRate { get; set; }

		public float startDefRate { get; set; }

		public float startHitRate { get; set; }

		public float startAtkSpeedRate { get; set; }

		public float startMoveSpeedRate { get; set; }

		public float startDamageCutRate { get; set; }

		public float startActionSkillDamageRate { get; set; }

		public float startHealUpRate { get; set; }

		public float startSpOffRate { get; set; }

		public float[] startElementNormalUpRateArray = new float[Enum.GetNames(typeof(Refer.ElementType)).Length];

		public float[] startElementActionSkillUpRateArray = new float[Enum.GetNames(typeof(Refer.ElementType)).Length];

		public float startActionSkillRate { get; set; }

		public float[] startElementUpRateArray = new float[Enum.GetNames(typeof(Refer.ElementType)).Length];

		public float startAtkNormDamage { get; set; }

		public float startSensorRadiusUp { get; set; }

		public float startReduceChargeTimeRate { get; set; }

		public float startCriticalDamageUpRate { get; set; }

		/// <summary>
		/// Writes into both this Param and the given unit: the stack cap, the starting values and
		/// the per-stack units. Call it after unitParam.Init, because Init zeroes the units and the
		/// cap. The unit's results do not change until its UpdateParam runs.
		/// </summary>
		public void Init(ActionSkillBuffParamUnit unitParam, PassiveSkill.OnActionHpConditionAndUseSkillBuffParam param)
		{
			unitParam.BuffCountMax = param.param1.buffLimitCount;
			this.startAtkRate = param.param1.atkUpRate;
			this.startDefRate = param.param1.defUpRate;
			this.startHitRate = param.param1.hitUpRate;
			this.startAtkValue = param.param1.atkUpValue;
			this.startDefValue = param.param1.defUpValue;
			this.startHitValue = param.param1.hitUpValue;
			this.startAtkSpeedRate = param.param1.atkSpeedUpRate;
			this.startMoveSpeedRate = param.param1.moveSpeedUpRate;
			this.startDamageCutRate = param.param2.damageCutRate;
			this.startHealUpRate = param.param2.healUpRate;
			this.startActionSkillDamageRate = param.param2.actionSkillDamageRate;
			this.startActionSkillRate = param.param2.actionSkillRate;
			this.startSpOffRate = param.param2.spOffRate;
			this.startAtkNormDamage = param.param2.atkNormDamage;
			this.startSensorRadiusUp = param.param2.sensorRadiusUp;
			this.startReduceChargeTimeRate = param.param2.reduceChargeTimeRate;
			this.startCriticalDamageUpRate = param.param2.criticalDamageUpRate;
			unitParam.addAtkRateUnit = param.addParam1.atkUpRate;
			unitParam.addDefRateUnit = param.addParam1.defUpRate;
			unitParam.addHitRateUnit = param.addParam1.hitUpRate;
			unitParam.addAtkValueUnit = param.addParam1.atkUpValue;
			unitParam.addDefValueUnit = param.addParam1.defUpValue;
			unitParam.addHitValueUnit = param.addParam1.hitUpValue;
			unitParam.addAtkSpeedRateUnit = param.addParam1.atkSpeedUpRate;
			unitParam.addMoveSpeedRateUnit = param.addParam1.moveSpeedUpRate;
			unitParam.addDamageCutRateUnit = param.addParam2.damageCutRate;
			unitParam.addHealUpRateUnit = param.addParam2.healUpRate;
			unitParam.addActionSkillDamageRateUnit = param.addParam2.actionSkillDamageRate;
			unitParam.addActionSkillRateUnit = param.addParam2.actionSkillRate;
			unitParam.addSpOffRateUnit = param.addParam2.spOffRate;
			unitParam.addAtkNormDamageUnit = param.addParam2.atkNormDamage;
			unitParam.addSensorRadiusUpUnit = param.addParam2.sensorRadiusUp;
			unitParam.addReduceChargeTimeRateUnit = param.addParam2.reduceChargeTimeRate;
			unitParam.addCriticalDamageUpRateUnit = param.addParam2.criticalDamageUpRate;
			// Element-up start values and units are copied slot by slot for indices 0 through 5.
			for (int i = 0; i < 6; i++)
			{
				this.startElementUpRateArray[i] = param.param2.elementUpRate[i];
				unitParam.addElementUpRateUnitArray[i] = param.addParam2.elementUpRate[i];
			}
		}
	}

	/// <summary>
	/// Created together with the unit, so SetParam and the condition methods can write into it
	/// directly.
	/// </summary>
	public ActionSkillBuffParamUnitExtens.Param extenParam = new ActionSkillBuffParamUnitExtens.Param();

	/// <summary>
	/// Does not recompute results; call StackBuff or ClearStack afterwards so the starting values
	/// show up.
	/// </summary>
	public void SetParam(PassiveSkill.OnActionHpConditionAndUseSkillBuffParam actParam)
	{
		this.extenParam.Init(this, actParam);
	}

	/// <summary>
	/// The ones digit is the pinch flag (1 means pinch) and the rest is a percentage. For example,
	/// 301 gives pinch with 0.3, and 500 gives non-pinch with 0.5. The player argument is unused.
	/// </summary>
	public override void SetParameterUpCheckInfo(Player player, int checkInfo)
	{
		this.extenParam.isPinch = (checkInfo % 10 == 1);
		this.extenParam.conditionRate = (float)(checkInfo / 10) * 0.01f;
	}

	/// <summary>
	/// Threshold is player.Hp at the time of the call times conditionRate, converted by Util.Ftoi;
	/// for example, Hp 1000 at 0.3 gives 300. It stays fixed while Hp later changes, unless this is
	/// called again.
	/// </summary>
	public override void SetupInvokeValue(Player player)
	{
		this.extenParam.invokeValue = Util.Ftoi((float)player.Hp * this.extenParam.conditionRate);
	}

	/// <summary>
	/// In pinch mode Hp must not exceed the threshold (threshold 300, Hp 250 gives true); otherwise
	/// Hp must reach it. Hp exactly equal to the threshold passes in both modes.
	/// </summary>
	public override bool IsEffective(Player player)
	{
		bool result;
		if (this.extenParam.isPinch)
		{
			result = (player.Hp <= this.extenParam.invokeValue);
		}
		else
		{
			result = (this.extenParam.invokeValue <= player.Hp);
		}
		return result;
	}

	/// <summary>
	/// Same as the base formula plus the starting value, so at zero stacks each result equals its
	/// start value. For example, startAtkRate 0.1, unit 0.05 and count 2 give 0.2.
	/// </summary>
	public override void UpdateParam()
	{
		this.addAtkValue = this.extenParam.startAtkValue + (float)this.m_BuffCount * this.addAtkValueUnit;
		this.addDefValue = this.extenParam.startDefValue + (float)this.m_BuffCount * this.addDefValueUnit;
		this.addHitValue = this.extenParam.startHitValue + (float)this.m_BuffCount * this.addHitValueUnit;
		this.addAtkRate = this.extenParam.startAtkRate + (float)this.m_BuffCount * this.addAtkRateUnit;
		this.addDefRate = this.extenParam.startDefRate + (float)this.m_BuffCount * this.addDefRateUnit;
		this.addHitRate = this.extenParam.startHitRate + (float)this.m_BuffCount * this.addHitRateUnit;
		this.addAtkSpeedRate = this.extenParam.startAtkSpeedRate + (float)this.m_BuffCount * this.addAtkSpeedRateUnit;
		this.addMoveSpeedRate = this.extenParam.startMoveSpeedRate + (float)this.m_BuffCount * this.addMoveSpeedRateUnit;
		this.addDamageCutRate = this.extenParam.startDamageCutRate + (float)this.m_BuffCount * this.addDamageCutRateUnit;
		this.addHealUpRate = this.extenParam.startHealUpRate + (float)this.m_BuffCount * this.addHealUpRateUnit;
		this.addActionSkillDamageRate = this.extenParam.startActionSkillDamageRate + (float)this.m_BuffCount * this.addActionSkillDamageRateUnit;
		this.addSpOffRate = this.extenParam.startSpOffRate + (float)this.m_BuffCount * this.addSpOffRateUnit;
		for (int i = 0; i < 6; i++)
		{
			this.addElementNormalUpRateArray[i] = this.extenParam.startElementNormalUpRateArray[i] + (float)this.m_BuffCount * this.addElementNormalUpRateUnitArray[i];
			this.addElementActionSkillUpRateArray[i] = this.extenParam.startElementActionSkillUpRateArray[i] + (float)this.m_BuffCount * this.addElementActionSkillUpRateUnitArray[i];
		}
		for (int j = 0; j < 6; j++)
		{
			this.addElementUpRateArray[j] = this.extenParam.startElementUpRateArray[j] + (float)this.m_BuffCount * this.addElementUpRateUnitArray[j];
		}
		this.addAtkNormDamage = this.extenParam.startAtkNormDamage + (float)this.m_BuffCount * this.addAtkNormDamageUnit;
		this.addSensorRadiusUp = this.extenParam.startSensorRadiusUp + (float)this.m_BuffCount * this.addSensorRadiusUpUnit;
		this.addReduceChargeTimeRate = this.extenParam.startReduceChargeTimeRate + (float)this.m_BuffCount * this.addReduceChargeTimeRateUnit;
		this.addCriticalDamageUpRate = this.extenParam.startCriticalDamageUpRate + (float)this.m_BuffCount * this.addCriticalDamageUpRateUnit;
		this.addActionSkillRate = this.extenParam.startActionSkillRate + (float)this.m_BuffCount * this.addActionSkillRateUnit;
	}
}
