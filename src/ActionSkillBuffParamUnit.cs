/*
 * Tracks one stackable buff as a set of stat bonuses, each equal to the current stack count times
 * a per-stack unit value. Callers run Init, then fill the Unit values and BuffCountMax. After
 * that, StackBuff adds one stack up to the cap and ClearStack drops to zero. Both recompute every
 * bonus through the virtual UpdateParam, so subclasses can change the formula. IsEffective,
 * SetParameterUpCheckInfo and SetupInvokeValue are hooks that do nothing here, with IsEffective
 * always true; ActionSkillBuffParamUnitExtens overrides them with an HP condition.
 */
using System;

public class ActionSkillBuffParamUnit
{
	/// <summary>
	/// The add properties with protected setters are computed results: callers read them, and Init
	/// and UpdateParam (including overrides) write them.
	/// </summary>
	public float addAtkValue { get; protected set; }

	public float addDefValue { get; protected set; }

	public float addHitValue { get; protected set; }

	public float addAtkRate { get; protected set; }

	public float addDefRate { get; protected set; }

	public float addHitRate { get; protected set; }

	public float addAtkSpeedRate { get; protected set; }

	public float addMoveSpeedRate { get; protected set; }

	public float addDamageCutRate { get; protected set; }

	public float addActionSkillDamageRate { get; protected set; }

	public float addHealUpRate { get; protected set; }

	public float addSpOffRate { get; protected set; }

	/// <summary>
	/// One slot per Refer.ElementType name; like the scalar results, the slots are rewritten from
	/// the matching unit array by UpdateParam.
	/// </summary>
	public float[] addElementNormalUpRateArray = new float[Enum.GetNames(typeof(Refer.ElementType)).Length];

	public float[] addElementActionSkillUpRateArray = new float[Enum.GetNames(typeof(Refer.ElementType)).Length];

	public float addActionSkillRate { get; protected set; }

	public float[] addElementUpRateArray = new float[Enum.GetNames(typeof(Refer.ElementType)).Length];

	/// <summary>
	/// Current stack count, from 0 up to BuffCountMax; protected so overrides of UpdateParam can
	/// scale by it.
	/// </summary>
	protected int m_BuffCount;

	/// <summary>
	/// Stack cap. Init sets it to 0, so StackBuff fails until a caller sets a positive cap.
	/// </summary>
	public int BuffCountMax;

	/// <summary>
	/// These four results have public setters, unlike the ones above, but the next UpdateParam
	/// overwrites any value set directly.
	/// </summary>
	public float addAtkNormDamage { get; set; }

	public float addSensorRadiusUp { get; set; }

	public float addReduceChargeTimeRate { get; set; }

	public float addCriticalDamageUpRate { get; set; }

	/// <summary>
	/// Per-stack increments, set by configuration such as ActionSkillBuffParamUnitExtens.Param.Init
	/// and multiplied by the stack count in UpdateParam.
	/// </summary>
	public float addAtkValueUnit { get; set; }

	public float addDefValueUnit { get; set; }

	public float addHitValueUnit { get; set; }

	public float addAtkRateUnit { get; set; }

	public float addDefRateUnit { get; set; }

	public float addHitRateUnit { get; set; }

	public float addAtkSpeedRateUnit { get; set; }

	public float addMoveSpeedRateUnit { get; set; }

	public float addDamageCutRateUnit { get; set; }

	public float addActionSkillDamageRateUnit { get; set; }

	public float addHealUpRateUnit { get; set; }

	public float addSpOffRateUnit { get; set; }

	public float[] addElementNormalUpRateUnitArray = new float[Enum.GetNames(typeof(Refer.ElementType)).Length];

	public float[] addElementActionSkillUpRateUnitArray = new float[Enum.GetNames(typeof(Refer.ElementType)).Length];

	public float addActionSkillRateUnit { get; set; }

	public float[] addElementUpRateUnitArray = new float[Enum.GetNames(typeof(Refer.ElementType)).Length];

	public float addAtkNormDamageUnit { get; set; }

	public float addSensorRadiusUpUnit { get; set; }

	public float addReduceChargeTimeRateUnit { get; set; }

	public float addCriticalDamageUpRateUnit { get; set; }

	/// <summary>
	/// Zeroes every result, every unit, the stack count and the cap, so it must run before units
	/// and cap are configured; calling it later erases them.
	/// </summary>
	public void Init()
	{
		this.addAtkValue = 0f;
		this.addDefValue = 0f;
		this.addHitValue = 0f;
		this.addAtkRate = 0f;
		this.addDefRate = 0f;
		this.addHitRate = 0f;
		this.addAtkSpeedRate = 0f;
		this.addMoveSpeedRate = 0f;
		this.addDamageCutRate = 0f;
		this.addHealUpRate = 0f;
		this.addActionSkillDamageRate = 0f;
		this.addSpOffRate = 0f;
		for (int i = 0; i < 6; i++)
		{
			this.addElementNormalUpRateArray[i] = 0f;
			this.addElementActionSkillUpRateArray[i] = 0f;
		}
		this.addActionSkillRate = 0f;
		for (int j = 0; j < 6; j++)
		{
			this.addElementUpRateArray[j] = 0f;
		}
		this.addAtkNormDamage = 0f;
		this.addSensorRadiusUp = 0f;
		this.addReduceChargeTimeRate = 0f;
		this.addCriticalDamageUpRate = 0f;
		this.addAtkValueUnit = 0f;
		this.addDefValueUnit = 0f;
		this.addHitValueUnit = 0f;
		this.addAtkRateUnit = 0f;
		this.addDefRateUnit = 0f;
		this.addHitRateUnit = 0f;
		this.addAtkSpeedRateUnit = 0f;
		this.addMoveSpeedRateUnit = 0f;
		this.addDamageCutRateUnit = 0f;
		this.addHealUpRateUnit = 0f;
		this.addActionSkillDamageRateUnit = 0f;
		this.addSpOffRateUnit = 0f;
		for (int k = 0; k < 6; k++)
		{
			this.addElementNormalUpRateUnitArray[k] = 0f;
			this.addElementActionSkillUpRateUnitArray[k] = 0f;
		}
		this.addActionSkillRateUnit = 0f;
		for (int l = 0; l < 6; l++)
		{
			this.addElementUpRateUnitArray[l] = 0f;
		}
		this.addAtkNormDamageUnit = 0f;
		this.addSensorRadiusUpUnit = 0f;
		this.addReduceChargeTimeRateUnit = 0f;
		this.addCriticalDamageUpRateUnit = 0f;
		this.m_BuffCount = 0;
		this.BuffCountMax = 0;
	}

	/// <summary>
	/// Adds one stack only while under the cap, then recomputes. At the cap nothing changes and
	/// false is returned; for example, with cap 3 and count 3 it returns false.
	/// </summary>
	public bool StackBuff()
	{
		bool result = false;
		if (this.m_BuffCount < this.BuffCountMax)
		{
			this.m_BuffCount++;
			this.UpdateParam();
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Resets the count to zero and recomputes, so in this class every result becomes 0; an
	/// override of UpdateParam can leave nonzero base values instead.
	/// </summary>
	public void ClearStack()
	{
		this.m_BuffCount = 0;
		this.UpdateParam();
	}

	/// <summary>
	/// Each result is count times unit; for example, count 3 with addAtkRateUnit 0.05 gives
	/// addAtkRate 0.15. Because it is virtual, StackBuff and ClearStack pick up any override.
	/// </summary>
	public virtual void UpdateParam()
	{
		this.addAtkValue = (float)this.m_BuffCount * this.addAtkValueUnit;
		this.addDefValue = (float)this.m_BuffCount * this.addDefValueUnit;
		this.addHitValue = (float)this.m_BuffCount * this.addHitValueUnit;
		this.addAtkRate = (float)this.m_BuffCount * this.addAtkRateUnit;
		this.addDefRate = (float)this.m_BuffCount * this.addDefRateUnit;
		this.addHitRate = (float)this.m_BuffCount * this.addHitRateUnit;
		this.addAtkSpeedRate = (float)this.m_BuffCount * this.addAtkSpeedRateUnit;
		this.addMoveSpeedRate = (float)this.m_BuffCount * this.addMoveSpeedRateUnit;
		this.addDamageCutRate = (float)this.m_BuffCount * this.addDamageCutRateUnit;
		this.addHealUpRate = (float)this.m_BuffCount * this.addHealUpRateUnit;
		this.addActionSkillDamageRate = (float)this.m_BuffCount * this.addActionSkillDamageRateUnit;
		this.addSpOffRate = (float)this.m_BuffCount * this.addSpOffRateUnit;
		for (int i = 0; i < 6; i++)
		{
			this.addElementNormalUpRateArray[i] = (float)this.m_BuffCount * this.addElementNormalUpRateUnitArray[i];
			this.addElementActionSkillUpRateArray[i] = (float)this.m_BuffCount * this.addElementActionSkillUpRateUnitArray[i];
		}
		for (int j = 0; j < 6; j++)
		{
			this.addElementUpRateArray[j] = (float)this.m_BuffCount * this.addElementUpRateUnitArray[j];
		}
		this.addAtkNormDamage = (float)this.m_BuffCount * this.addAtkNormDamageUnit;
		this.addSensorRadiusUp = (float)this.m_BuffCount * this.addSensorRadiusUpUnit;
		this.addReduceChargeTimeRate = (float)this.m_BuffCount * this.addReduceChargeTimeRateUnit;
		this.addCriticalDamageUpRate = (float)this.m_BuffCount * this.addCriticalDamageUpRateUnit;
		this.addActionSkillRate = (float)this.m_BuffCount * this.addActionSkillRateUnit;
	}

	/// <summary>
	/// Base buffs apply unconditionally; overrides test the player.
	/// </summary>
	public virtual bool IsEffective(Player player)
	{
		return true;
	}

	public virtual void SetParameterUpCheckInfo(Player player, int checkInfo)
	{
	}

	public virtual void SetupInvokeValue(Player player)
	{
	}
}
