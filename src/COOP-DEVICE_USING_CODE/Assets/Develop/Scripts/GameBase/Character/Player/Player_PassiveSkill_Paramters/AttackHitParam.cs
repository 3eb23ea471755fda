/*
 * Tracks per-hit passive effects for one character: heals, stacking stat-rate increases and
 * periodic buffs, each driven by its own hit counter. Entries are registered through the Add
 * methods, then UpdateAttackHit is called once per hit and runs the heal, rate-increase and buff
 * updates in that order. Applied rate increases are summed into one shared total, which
 * CalcParameter adds into the caller's running values. The total therefore persists until
 * ClearAttackHit zeroes it along with every counter.
 */
using System;
using System.Collections.Generic;


public class AttackHitParam
{
	/// <summary>
	/// Adds a hit counter and an application limit to the inherited rates: the rates go into the
	/// shared total once per m_hitCountMax matching hits, at most m_limitCountMax times.
	/// </summary>
	public class AttackHitUpParam : AttackHitUpRateParam
	{
		public enum ParamUpType
		{
			AttackHit,
			PlayCounter
		}

		public AttackHitParam.AttackHitUpParam.ParamUpType m_paramUpType;

		public int m_hitCount;

		public int m_hitCountMax;

		public int m_limitCount;

		public int m_limitCountMax;

		/// <summary>
		/// With m_limitCountMax at 0 this is true from the start, so the entry never applies.
		/// </summary>
		public bool IsLimitOver
		{
			get { return this.m_limitCount >= this.m_limitCountMax; }
		}
		
		/// <summary>
		/// Resets only the counters; the rate values are kept.
		/// </summary>
		public void ClearCount()
		{
			this.m_hitCount = 0;
			this.m_limitCount = 0;
		}		

		public bool IsParamUpType(AttackHitParam.AttackHitUpParam.ParamUpType upType)
		{
			return this.m_paramUpType == upType;
		}
	}

	/// <summary>
	/// A heal of m_healValue on m_healType fires each time m_hitCount reaches m_hitCountMax, and
	/// the counter goes back to zero on firing.
	/// </summary>
	public class AttackHitHeal
	{
		public enum HealType
		{
			HP,
			SP,
			BurstGauge
		}

		public AttackHitParam.AttackHitHeal.HealType m_healType;

		public int m_healValue;

		public int m_hitCount;

		public int m_hitCountMax;
	}

	/// <summary>
	/// Holds one value per rate; it serves both as the amounts of a single entry and, in
	/// attackHitUpTotalParam, as their accumulated sum.
	/// </summary>
	public class AttackHitUpRateParam
	{
		public float m_atkUpRate;

		public float m_actionSkillUpRate;

		public float m_moveSpeedUpRate;

		public float m_atkSpeedUpRate;

		public float m_defUpRate;

		public float m_hitUpRate;

		public float m_damageCutUpRate;

		public float m_attackDamageUpRate;

		public void Clear()
		{
			this.m_atkUpRate = 0f;
			this.m_defUpRate = 0f;
			this.m_hitUpRate = 0f;
			this.m_damageCutUpRate = 0f;
			this.m_attackDamageUpRate = 0f;
			this.m_actionSkillUpRate = 0f;
			this.m_moveSpeedUpRate=0f;
			this.m_atkSpeedUpRate=0f;
		}
	}

	/// <summary>
	/// When m_limitBuffCountMax is not null, it is a table of values written into the buff, and
	/// m_limitBuffCount is the index of the next value to use.
	/// </summary>
	public class AttackHitBuff
	{
		public int m_hitCount;

		public int m_hitCountMax;

		public int m_limitBuffCount;

		public int[] m_limitBuffCountMax;

		public PassiveSkillBuffParam m_buff;
	}

	private readonly List<AttackHitParam.AttackHitHeal> attackHitHeals = new List<AttackHitParam.AttackHitHeal>();

	private readonly List<AttackHitParam.AttackHitUpParam> attackHitUpParams = new List<AttackHitParam.AttackHitUpParam>();

	private readonly List<AttackHitParam.AttackHitBuff> attackHitBuffs = new List<AttackHitParam.AttackHitBuff>();

	/// <summary>
	/// Running sum of every applied rate increase; only ClearAttackHit resets it.
	/// </summary>
	private readonly AttackHitParam.AttackHitUpRateParam attackHitUpTotalParam = new AttackHitParam.AttackHitUpRateParam();

	public void AddAttackHitUpParam(AttackHitParam.AttackHitUpParam param)
	{
		this.attackHitUpParams.Add(param);
	}

	public void AddAttackHitHeal(AttackHitParam.AttackHitHeal param)
	{
		this.attackHitHeals.Add(param);
	}

	/// <summary>
	/// The hit counter starts at 0 and the table index starts at param.limitBuffCount, so the first
	/// trigger uses that table entry.
	/// </summary>
	public void AddAttakHitBuff(PassiveSkill.AttackHitBuffParam param, PassiveSkillBuffParam buff)
	{
		AttackHitParam.AttackHitBuff attackHitBuff = new AttackHitParam.AttackHitBuff
		{
			m_hitCountMax = param.intervalHitCount,
			m_limitBuffCount = param.limitBuffCount,
			m_limitBuffCountMax = param.limitBuffCountMax,
			m_buff = buff
		};
		this.attackHitBuffs.Add(attackHitBuff);
	}

	/// <summary>
	/// Only entries of the given type count the hit. Example: m_atkUpRate 0.1, m_hitCountMax 2 and
	/// m_limitCountMax 3 add 0.1 to the total on hits 2, 4 and 6, leaving 0.3; later hits are
	/// ignored until the counts are cleared. An m_hitCountMax of 0 or 1 applies on every hit.
	/// </summary>
	private void UpdateAttackHitUpParam(AttackHitParam.AttackHitUpParam.ParamUpType paramUpType)
	{
		for (int i = 0; i < this.attackHitUpParams.Count; i++)
		{
			AttackHitParam.AttackHitUpParam attackHitUpParam = this.attackHitUpParams[i];
			if (attackHitUpParam.IsParamUpType(paramUpType))
			{
				if (!attackHitUpParam.IsLimitOver)
				{
					attackHitUpParam.m_hitCount++;
					if (attackHitUpParam.m_hitCount >= attackHitUpParam.m_hitCountMax)
					{
						attackHitUpParam.m_hitCount = 0;
						this.attackHitUpTotalParam.m_atkUpRate += attackHitUpParam.m_atkUpRate;
						this.attackHitUpTotalParam.m_actionSkillUpRate += attackHitUpParam.m_actionSkillUpRate;
						this.attackHitUpTotalParam.m_moveSpeedUpRate+=attackHitUpParam.m_moveSpeedUpRate;
						this.attackHitUpTotalParam.m_atkSpeedUpRate+=attackHitUpParam.m_atkSpeedUpRate;
						this.attackHitUpTotalParam.m_defUpRate += attackHitUpParam.m_defUpRate;
						this.attackHitUpTotalParam.m_hitUpRate += attackHitUpParam.m_hitUpRate;
						this.attackHitUpTotalParam.m_damageCutUpRate += attackHitUpParam.m_damageCutUpRate;
						this.attackHitUpTotalParam.m_attackDamageUpRate += attackHitUpParam.m_attackDamageUpRate;
						attackHitUpParam.m_limitCount++;
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds the totals onto the caller's values instead of overwriting them, so calling it twice on
	/// the same variables adds the totals twice.
	/// </summary>
	public void CalcParameter(ref float atkRate, ref float defRate, ref float hitRate, ref float moveSpdRate,ref float atkSpdRate,ref float tmpActionBuffRate, ref float tmpAttackBuffRate,ref float cutRate)
	{
		atkRate += this.attackHitUpTotalParam.m_atkUpRate;
        tmpActionBuffRate += this.attackHitUpTotalParam.m_actionSkillUpRate;
        moveSpdRate+=this.attackHitUpTotalParam.m_moveSpeedUpRate;
        atkSpdRate+=this.attackHitUpTotalParam.m_atkSpeedUpRate;
        defRate += this.attackHitUpTotalParam.m_defUpRate;
        hitRate += this.attackHitUpTotalParam.m_hitUpRate;
		tmpAttackBuffRate += this.attackHitUpTotalParam.m_attackDamageUpRate;
		cutRate += this.attackHitUpTotalParam.m_damageCutUpRate;
	}

	/// <summary>
	/// Every heal entry counts every hit, whatever its type. Amounts that fire are summed per heal
	/// type, and each type is applied at most once per hit. Example: HP entries of 10 every 3 hits
	/// and 20 every 5 hits both fire on hit 15, giving a single Heal of 30.
	/// </summary>
	private void UpdateAttackHitHeal(Character targetChara)
	{
		int hpHealValue = 0;
		int spHealValue = 0;
		int burstGaugeHealValue = 0;
		for (int i = 0; i < this.attackHitHeals.Count; i++)
		{
			AttackHitParam.AttackHitHeal attackHitHeal = this.attackHitHeals[i];
			attackHitHeal.m_hitCount++;
			if (attackHitHeal.m_hitCount >= attackHitHeal.m_hitCountMax)
			{
				attackHitHeal.m_hitCount = 0;
				switch (attackHitHeal.m_healType)
				{
				case AttackHitParam.AttackHitHeal.HealType.HP:
					hpHealValue += attackHitHeal.m_healValue;
					break;
				case AttackHitParam.AttackHitHeal.HealType.SP:
					spHealValue += attackHitHeal.m_healValue;
					break;
				case AttackHitParam.AttackHitHeal.HealType.BurstGauge:
					burstGaugeHealValue += attackHitHeal.m_healValue;
					break;
				}
			}
		}
		// A zero sum means nothing fired for that type, so no heal call is made.
		if (hpHealValue > 0)
		{
			targetChara.Heal(new HealData(hpHealValue, true, null, Refer.AttackTarget.Myself, false, false, true));
		}
		if (spHealValue > 0)
		{
			targetChara.SpHeal(new SpHealData(spHealValue, true), false);
		}
		if (burstGaugeHealValue > 0)
		{
			targetChara.BurstGaugeHeal(new BurstGaugeHealData(burstGaugeHealValue), false);
		}
	}

	/// <summary>
	/// Example with a table {1, 2, 3} starting at index 0: successive triggers write num0 as 1,
	/// then 2, then 3, and 3 from then on, because the index stops at the last element.
	/// </summary>
	private void UpdateAttackHitBuff()
	{
		for (int i = 0; i < this.attackHitBuffs.Count; i++)
		{
			AttackHitParam.AttackHitBuff attackHitBuff = this.attackHitBuffs[i];
			int hitCount = attackHitBuff.m_hitCount;
			attackHitBuff.m_hitCount = hitCount + 1;
			if (attackHitBuff.m_hitCount >= attackHitBuff.m_hitCountMax)
			{
				attackHitBuff.m_hitCount = 0;
				// Without a table the buff starts with whatever values it already holds.
				if (attackHitBuff.m_limitBuffCountMax != null)
				{
					var c = attackHitBuff.m_buff.GetBuffParam();
					foreach (PassiveSkillBuffParam.BuffParam current in c)
					{
						current.num0 = attackHitBuff.m_limitBuffCountMax[attackHitBuff.m_limitBuffCount];
					}
				}
				attackHitBuff.m_buff.OnBuffStart(true, false);
				if (attackHitBuff.m_limitBuffCountMax != null)
				{
					// Clamps the index so it stays on the last table element.
					attackHitBuff.m_limitBuffCount = Math.Min(attackHitBuff.m_limitBuffCount + 1, attackHitBuff.m_limitBuffCountMax.Length - 1);
				}
			}
		}
	}

	public void UpdateAttackHit(Character chara, AttackHitParam.AttackHitUpParam.ParamUpType paramUpType)
	{
		this.UpdateAttackHitHeal(chara);
		this.UpdateAttackHitUpParam(paramUpType);
		this.UpdateAttackHitBuff();
	}
	
	/// <summary>
	/// The buff index returns to 0, not to the limitBuffCount given when the entry was added.
	/// </summary>
	public void ClearAttackHit()
	{
		for (int i = 0; i < this.attackHitUpParams.Count; i++)
		{
			this.attackHitUpParams[i].ClearCount();
		}
		this.attackHitUpTotalParam.Clear();
		for (int j = 0; j < this.attackHitHeals.Count; j++)
		{
			this.attackHitHeals[j].m_hitCount = 0;
		}
		for (int k = 0; k < this.attackHitBuffs.Count; k++)
		{
			this.attackHitBuffs[k].m_hitCount = 0;
			this.attackHitBuffs[k].m_limitBuffCount = 0;
		}
	}
}
