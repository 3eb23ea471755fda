/*
 * Computes and carries the outcome of one hit. Setup sends advanced-job attackers to
 * SetupAdvancedJobDamage and everyone else down a standard path. Both start with SetParameter,
 * which records attacker, defender, the defender's block tables and block type, and rolls the
 * critical. They then gather additive up-rates, compute normal damage (CalculateNormalDamage on
 * top of CalcBaseDamage) and element damage (CalculateElementDamage), and store the results in
 * DamageValue and ElementDamageValue. The advanced path scales with fixed-point long arithmetic
 * and applies the square-root block and damage barrier itself; the standard path leaves those to
 * CalculateFinalDamage. PlayHitEffect later turns HitEffect, HitSE and the damage values into
 * effects, sounds and damage text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Instances are filled by one of the Setup calls, by the long Setup overload that copies finished
/// values, or by plain property setters. The critical flag, weapon attribute and block type chosen
/// early are read by the efficacy, effect and rate steps that follow them.
/// </summary>
public class DamageData
{
	/// <summary>
	/// Ordered from strongest to weakest hit. SetupHitEfficacy chooses one from the defender's
	/// block value for the attacker's weapon attribute. SetupHitEffect maps it to an effect id and
	/// to a small or large hit sound.
	/// </summary>
	public enum Efficacy
	{
		Excellent,
		Great,
		Normal,
		Bad
	}

	/// <summary>
	/// Set by SetupWeakResist only for hits made by the local player's character. PlayHitEffect
	/// draws weak or resist text whenever it is not None.
	/// </summary>
	public enum WeakResistType
	{
		None,
		Weak,
		Resist
	}

	/// <summary>
	/// Per-victim record that PlayHitEffect passes to damage text drawing. Its height is also used
	/// to place critical text.
	/// </summary>
	public class VictimInfo
	{
		public int victimID;

		public int count;

		public float height;

		/// <summary>
		/// Cycle length for count. IncreaseCount wraps count to 0 on reaching this value, so count
		/// stays within 0 to 99.
		/// </summary>
		private int DAMAGE_EFFECT_COUNT_MAX = 100;

		public VictimInfo()
		{
		}

		/// <summary>
		/// Captures the owner's instance id and height. The height is what PlayHitEffect hands to
		/// DrawCriticalText.
		/// </summary>
		public static DamageData.VictimInfo Create(StageObject owner)
		{
			return new DamageData.VictimInfo
			{
				victimID = owner.GetInstanceID(),
				height = owner.Height
			};
		}

		/// <summary>
		/// Id-only variant. Height stays 0, so critical text for such a victim is placed with a
		/// zero height.
		/// </summary>
		public static DamageData.VictimInfo Create(int ownerId)
		{
			return new DamageData.VictimInfo
			{
				victimID = ownerId
			};
		}

		/// <summary>
		/// Example: a count of 99 becomes 100, reaches the limit and resets to 0.
		/// </summary>
		public void IncreaseCount()
		{
			this.count++;
			if (this.count >= this.DAMAGE_EFFECT_COUNT_MAX)
			{
				this.count = 0;
			}
		}
	}

	/// <summary>
	/// Guard-value cutoffs that SetupHitEfficacy applies as literals. A value at or below -50 gives
	/// Excellent, at or below -10 gives Great, at or below 20 gives Normal, and anything higher
	/// gives Bad.
	/// </summary>
	public const int THRESHOLD_BLOCK_VALUE_EXCELLENT = -50;

	public const int THRESHOLD_BLOCK_VALUE_GREAT = -10;

	public const int THRESHOLD_BLOCK_VALUE_NORMAL = 20;

	/// <summary>
	/// Same value as the resist fallback that SetupWeakResist uses when the defender reports a
	/// threshold of 0.
	/// </summary>
	public const int THRESHOLD_BLOCK_VALUE_MONSTER = 30;

	/// <summary>
	/// Divisors for the three defense bands in CalcBaseDamage. Defense below th1 is divided by 2,
	/// the next 70 points by 3.5, and everything beyond by 5.
	/// </summary>
	private const float lowDefenceCoeff = 2f;

	private const float midDefenceCoeff = 3.5f;

	private const float highDefenceCoeff = 5f;

	/// <summary>
	/// Band edges for CalcBaseDamage. The middle band runs 70 points past th1, which ends exactly
	/// at th2.
	/// </summary>
	private const float th1 = 130f;

	private const float th2 = 200f;

	public int shieldBreakEffectId = 1309;

	/// <summary>
	/// Defender's block behaviour. It is copied from the defending Character in SetParameter,
	/// rebuilt without an owner in the long Setup overload, or replaced by SetPerfect.
	/// SetupHitEffect queries it for hit sounds and effects.
	/// </summary>
	private BlockType blockType = BlockType.BlockTypeNone;

	/// <summary>
	/// Total status-based amplification written by SetPreStatusDamageAmp. The advanced-job path
	/// adds it into damageUpRate.
	/// </summary>
	public float StatusDamageAmpRate;

	public BulletController bulletComponent;

	/// <summary>
	/// Defender block tables and element-invalid flags captured in SetParameter. GetGuardValue and
	/// the correction methods read them, so those methods give meaningful results only after
	/// SetParameter has run.
	/// </summary>
	private WeaponAttributeBlock defenderWeaponAttributeBlock;

	private AttributeBlock defenderAttributeBlock;

	private ElementInvalid elementInvalid;

	/// <summary>
	/// Bonus added only to a positive weapon weakness correction. SetupActionEffect resets it and
	/// may set it on every SetParameter.
	/// </summary>
	private float weaponWeakPointKillerRate;

	public DamageData.WeakResistType WeakResist;

	/// <summary>
	/// When ForceSetAttackerTeamId has set this, it replaces the attacker's own team id in
	/// GetAttackerTeamId.
	/// </summary>
	private int? overwriteAttackerTeamId;

	public int DamageValue
	{
		get;
		set;
	}

	public Refer.ElementType Element
	{
		get;
		private set;
	}

	public int ElementDamageValue
	{
		get;
		set;
	}

	public int ShieldDamageValue
	{
		get;
		set;
	}

	/// <summary>
	/// The calculation methods here never write this; the long Setup overload copies it in.
	/// </summary>
	public int ElementAbsorptValue;

	/// <summary>
	/// A negative value means there is no upper limit (see IsUpperLimit). SetParameter loads it
	/// from the action skill table when the skill has an entry.
	/// </summary>
	public int LimitDamageUpRate = -1;

	/// <summary>
	/// Normal damage plus LimitDamageUpRate percent, taken before up-rates are applied. Example:
	/// 400 with a rate of 50 gives 600. The advanced path clamps it to int.MaxValue.
	/// </summary>
	public int LimitDamageValue;

	public bool IsUpperLimit()
	{
		return this.LimitDamageUpRate >= 0;
	}

	/// <summary>
	/// For AbsoluteHpRateOnce hits, a ceiling percentage of current HP kept separately from
	/// DamageValue.
	/// </summary>
	public int HpRateDamageValue;

	public bool IsHpRateDamage;

	/// <summary>
	/// Percentage taken from hitData.rate. Both Setup paths store it before CalculateNormalDamage
	/// reads it for AbsoluteHpRateOnce.
	/// </summary>
	private int damageHpRate;

	public Vector3 AttackerPosition
	{
		get;
		set;
	}

	public StageObject Attacker
	{
		get;
		private set;
	}

	public StageObject Defencer
	{
		get;
		private set;
	}

	public int SkillId
	{
		get;
		set;
	}

	public int DrainSkillId
	{
		get;
		set;
	}

	public string HitObjName
	{
		get;
		set;
	}

	public StageObject ReceivedDefencer
	{
		get;
		set;
	}

	public DamageData.Efficacy HitEfficacy
	{
		get;
		private set;
	}

	public int HitEffect
	{
		get;
		set;
	}

	public int HitId
	{
		get;
		private set;
	}

	public SoundManager.SE HitSE
	{
		get;
		set;
	}

	public int GuardStgObjId
	{
		get;
		set;
	}

	public bool IsCritical
	{
		get;
		set;
	}

	public bool IsGuard
	{
		get;
		set;
	}

	public bool IsShield
	{
		get;
		set;
	}

	public bool IsJustGurd
	{
		get;
		set;
	}

	public bool IsShieldBreak
	{
		get;
		set;
	}

	public int ShieldValue
	{
		get;
		set;
	}

	public int ShieldTotalDamage
	{
		get;
		set;
	}

	public int ShieldLevel
	{
		get;
		set;
	}

	public bool IsProjectileWeapon
	{
		get;
		private set;
	}

	public bool IsBow
	{
		get;
		private set;
	}

	public bool IsBackAttack
	{
		get;
		private set;
	}

	public bool IsSlipDamage
	{
		get;
		private set;
	}

	public bool IsDestruct
	{
		get;
		set;
	}

	public bool IsInstantDeath
	{
		get;
		set;
	}

	public bool IsForcedCutSpAdd
	{
		get;
		set;
	}

	public bool IsBarrier
	{
		get;
		set;
	}

	public bool IsIgnoreDamage
	{
		get;
		set;
	}

	public bool IsLongRange
	{
		get;
		set;
	}

	public bool IsAbsoluteDamage
	{
		get;
		set;
	}

	public bool IsFixDamage
	{
		get;
		set;
	}

	public bool IsFixDamageBarrier
	{
		get;
		set;
	}

	public bool IsChanging
	{
		get;
		set;
	}

	public bool IsDistanceAttenator
	{
		get;
		set;
	}

	public bool IsParry
	{
		get;
		set;
	}

	public bool IsInvalidNormalDamage
	{
		get;
		set;
	}

	public bool IsRollOver
	{
		get;
		set;
	}

	public bool IsBurning
	{
		get;
		set;
	}

	public bool IsIgnoreDamageCut
	{
		get;
		set;
	}

	public bool IsMuteHitSE
	{
		get;
		set;
	}

	public DamageFontBase.ColorType FontColorType
	{
		get;
		set;
	}

	public int HitNum
	{
		get;
		set;
	}

	public float Distance
	{
		get;
		set;
	}

	public int ChainCount
	{
		get;
		set;
	}

	public Refer.WeaponAttribute AttackerWeaponAttribute
	{
		get;
		private set;
	}

	public int AttackHitType
	{
		get;
		set;
	}

	public int RaceKillerGroupId
	{
		get;
		set;
	}

	public int RaceKillerSecondGroupId
	{
		get;
		set;
	}

	public bool IsForceDamageEnemyKnockDownAttack
	{
		get;
		set;
	}

	/// <summary>
	/// Element attack before defense correction. CalculateElementDamage scales it by the defender's
	/// element correction, but returns it unchanged for fix damage or absorption.
	/// </summary>
	private int ElementAttack
	{
		get;
		set;
	}

	public BlockType BlockType
	{
		get
		{
			return this.blockType;
		}
	}

	/// <summary>
	/// A perfect block makes damage 1, or 2 on a critical, and zeroes element damage. It also skips
	/// status amplification, the level-gap rate and the enemy damage rate.
	/// </summary>
	public bool IsBlockTypePerfect
	{
		get
		{
			return this.blockType.Type == Refer.BlockType.Perfect;
		}
	}

	/// <summary>
	/// With a square-root block, damage values are raised to GlobalDataManager.monsterMultiInfo.
	/// CalculateFinalDamage or the advanced-job path does this.
	/// </summary>
	public bool IsBlockTypeSqrt
	{
		get
		{
			return this.blockType.Type == Refer.BlockType.SquareRoot;
		}
	}

	/// <summary>
	/// Reset by SetupActionEffect, then raised by the player's own boost. Several killer rates add
	/// it once, and only when their own result is positive.
	/// </summary>
	public float KillerBoostRate
	{
		get;
		set;
	}

	/// <summary>
	/// Fallback team source in GetAttackerTeamId when the attacker yields a negative id.
	/// </summary>
	public StageObject BadStatusDamageAttacker
	{
		get;
		private set;
	}

	/// <summary>
	/// Puts every flag in its neutral state. The ids that mean "none" start at -1 (SkillId,
	/// DrainSkillId, GuardStgObjId), efficacy starts at Normal and the block at BlockTypeNone.
	/// </summary>
	public DamageData()
	{
		this.DamageValue = 0;
		this.AttackerPosition = Vector3.zero;
		this.Attacker = null;
		this.Defencer = null;
		this.SkillId = -1;
		this.DrainSkillId = -1;
		this.HitObjName = string.Empty;
		this.HitEfficacy = DamageData.Efficacy.Normal;
		this.HitId = 0;
		this.GuardStgObjId = -1;
		this.IsCritical = false;
		this.IsGuard = false;
		this.IsShield = false;
		this.IsJustGurd = false;
		this.IsShieldBreak = false;
		this.IsProjectileWeapon = false;
		this.IsBow = false;
		this.IsBackAttack = false;
		this.IsDestruct = false;
		this.IsInstantDeath = false;
		this.IsForcedCutSpAdd = false;
		this.IsBarrier = false;
		this.IsIgnoreDamage = false;
		this.IsLongRange = false;
		this.IsChanging = false;
		this.IsDistanceAttenator = false;
		this.IsParry = false;
		this.IsRollOver = false;
		this.IsFixDamage = false;
		this.IsFixDamageBarrier = false;
		this.IsMuteHitSE = false;
		this.IsBurning = false;
		this.IsIgnoreDamageCut = false;
		this.Element = Refer.ElementType.None;
		this.ElementAttack = 0;
		this.FontColorType = DamageFontBase.ColorType.ToEnemy;
		this.HitNum = 0;
		this.Distance = 0f;
		this.ShieldValue = 0;
		this.ShieldTotalDamage = 0;
		this.ShieldLevel = 0;
		this.RaceKillerGroupId = 0;
		this.RaceKillerSecondGroupId = 0;
		this.IsForceDamageEnemyKnockDownAttack = false;
		this.ChainCount = 0;
		this.blockType = BlockType.BlockTypeNone;
		this.WeakResist = DamageData.WeakResistType.None;
	}

	/// <summary>
	/// Unlike the parameterless constructor, this one leaves other members at their language
	/// defaults. SkillId and DrainSkillId are 0 instead of -1, and HitEfficacy is Excellent, the
	/// enum's zero value. Field initializers such as LimitDamageUpRate = -1 and blockType still
	/// apply.
	/// </summary>
	public DamageData(StageObject attacker, int damageValue, int elementDamageValue)
	{
		this.Attacker = attacker;
		this.DamageValue = damageValue;
		this.ElementDamageValue = elementDamageValue;
	}

	public void SetAttacker(StageObject attacker)
	{
		this.Attacker = attacker;
	}

	/// <summary>
	/// Turns attack and defense into base physical damage. Defense 100 gives a reduction of 50;
	/// defense 160 gives 65 + 30/3.5 ≈ 73.6; defense 300 gives 65 + 20 + 100/5 = 105. With attack
	/// 200 and defense 100, a standard hit gives (200 - 50) / 2 = 75.
	/// </summary>
	private float CalcBaseDamage(float attackerBaseAttack, float defenderBaseDefense)
	{
		float restDefense = defenderBaseDefense;
		float defenseReduction = 0f;
		// Piecewise reduction whose bands join without a step: 130/2 = 65 and 70/3.5 = 20 are
		// exactly the constants added at each band edge.
		if (restDefense < th1)
		{
			defenseReduction = restDefense / lowDefenceCoeff;
		}
		else
		{
			defenseReduction += 65f;
			restDefense -= th1;
			if (restDefense < 70f)
			{
				defenseReduction += restDefense / midDefenceCoeff;
			}
			else
			{
				defenseReduction += 20f;
				restDefense -= 70f;
				defenseReduction += restDefense / highDefenceCoeff;
			}
		}
		// A critical halves the reduction before it is used.
		if (this.IsCritical)
		{
			defenseReduction /= 2f;
		}
		// Advanced jobs subtract only half the reduction and do not halve the total. With attack
		// 200 and reduction 50 that gives 175, against 75 on the standard formula. Both forms
		// floor at 1, so this step never returns 0.
		if (this.IsAttackerAdvancedJob())
		{
			return Mathf.Max(1f, attackerBaseAttack - defenseReduction / 2f);
		}
		return Mathf.Max(1f, (attackerBaseAttack - defenseReduction) / 2f);
	}

	/// <summary>
	/// The rate is the hit-value curve plus occurrenceUpRate, and a back attack forces it to 1.
	/// Guard or barrier hits never crit, whatever the roll. Random.Range on floats can return 1, so
	/// a rate of 1 always succeeds.
	/// </summary>
	private bool CheckCriticalOccur(int hitValue, bool isBackAttack, float occurrenceUpRate = 0f)
	{
		float occurrenceRate = 0f;
		occurrenceRate = this.CalculateCriticalOccurrenceRate(hitValue);
		occurrenceRate += occurrenceUpRate;
		if (isBackAttack)
		{
			occurrenceRate = 1f;
		}
		return !this.IsGuard && !this.IsBarrier && UnityEngine.Random.Range(0f, 1f) <= occurrenceRate;
	}

	/// <summary>
	/// Both critical curves share criticalHitThresholds from the player info but use separate
	/// coefficient lists and clamp ranges.
	/// </summary>
	private float CalculateCriticalOccurrenceRate(int hitValue)
	{
		return this.CalculateAccumuratedRate(hitValue, Singleton<GlobalDataManager>.I.m_Player.info.criticalHitThresholds, Singleton<GlobalDataManager>.I.m_Player.info.criticalOccurrenceCoefficients, Singleton<GlobalDataManager>.I.m_Player.info.criticalOccurrenceRange);
	}

	private float CalculateCriticalDamageUpRate(int hitValue)
	{
		return this.CalculateAccumuratedRate(hitValue, Singleton<GlobalDataManager>.I.m_Player.info.criticalHitThresholds, Singleton<GlobalDataManager>.I.m_Player.info.criticalDamageCoefficients, Singleton<GlobalDataManager>.I.m_Player.info.criticalDamageUpRange);
	}

	/// <summary>
	/// Integrates hitValue over bands whose per-point coefficients are in thousandths. With
	/// thresholds [100, 200] and coefficients [5, 3], hitValue 150 gives 100 × 0.005 + 50 × 0.003 =
	/// 0.65, which is then clamped to range. coefficients needs at least as many entries as
	/// thresholds.
	/// </summary>
	private float CalculateAccumuratedRate(int hitValue, List<int> thresholds, List<float> coefficients, UserInfoModel.CriticalRange range)
	{
		float rate = 0f;
		float coefficient = 0f;
		int originalHitValue = hitValue;
		for (int i = 0; i < thresholds.Count; i++)
		{
			int threshold = thresholds[i];
			coefficient = coefficients[i] * 0.001f;
			// The comparison uses the original value, while the hitValue added here is only what
			// remains after the lower bands were removed.
			if (originalHitValue < threshold)
			{
				rate += (float)hitValue * coefficient;
				break;
			}
			// Thresholds are cumulative, so each band's width is its difference from the previous
			// threshold.
			if (i > 0)
			{
				threshold -= thresholds[i - 1];
			}
			rate += (float)threshold * coefficient;
			hitValue -= threshold;
		}
		// If hitValue passes every threshold, the loop ends without the break, and the part beyond
		// the last threshold adds nothing.
		return Mathf.Clamp(rate, range.min, range.max);
	}

	/// <summary>
	/// A penetration that also pierces weapon resistance lifts a Bad efficacy to Normal. Other
	/// efficacies are left as they are.
	/// </summary>
	private void SetupHitEfficacyWithSkill()
	{
		this.SetupHitEfficacy();
		if (this.Attacker != null && this.Attacker.IsPenetrate(this.IsCritical) && this.Attacker.IsPenetrateWeaponRegist(this.IsCritical) && this.HitEfficacy == DamageData.Efficacy.Bad)
		{
			this.HitEfficacy = DamageData.Efficacy.Normal;
		}
	}

	/// <summary>
	/// HitEfficacy comes from the defender's block value for the attacker's weapon attribute, using
	/// the THRESHOLD_BLOCK_VALUE cutoffs. Example: a block of -20 gives Great and 25 gives Bad.
	/// PlayHitEffect later sets Excellent on criticals before drawing text.
	/// </summary>
	private void SetupHitEfficacy()
	{
		if (this.IsCritical)
		{
			this.HitEfficacy = DamageData.Efficacy.Excellent;
		}
		int guardValue = this.GetGuardValue(this.AttackerWeaponAttribute);
		if (guardValue <= -50)
		{
			this.HitEfficacy = DamageData.Efficacy.Excellent;
		}
		else if (guardValue <= -10)
		{
			this.HitEfficacy = DamageData.Efficacy.Great;
		}
		else if (guardValue <= 20)
		{
			this.HitEfficacy = DamageData.Efficacy.Normal;
		}
		else
		{
			this.HitEfficacy = DamageData.Efficacy.Bad;
		}
	}

	/// <summary>
	/// Only a BlockTypeElement block can report elemental effectiveness; any other block type
	/// yields false.
	/// </summary>
	public bool IsElementalEffecive()
	{
		BlockTypeElement blockTypeElement = this.BlockType as BlockTypeElement;
		return !(blockTypeElement == null) && blockTypeElement.IsEffective(this);
	}

	/// <summary>
	/// Chooses the normal-damage formula from hitData.type. Without hitData or damageValue it
	/// returns the raw attack value. The rate formulas (Rate, DefenseIgnore, the HP-rate types)
	/// never return less than 1. Value can return 0. Example for Rate: attack 200, defense 100 and
	/// a +0.2 weapon correction give 75 × 1.2 = 90 at a neutral roll, and damageValue 150 then
	/// yields 135.
	/// </summary>
	private int CalculateNormalDamage(AttackCollision.Attack attack, StageObject.Defence defense, AttackTable.HitData hitData, int? damageValue)
	{
		int damage = 0;
		// Guard, barrier, ignore-damage and defender-side invalidation zero normal damage before
		// any random roll.
		if (this.IsGuard || this.IsBarrier || this.IsIgnoreDamage || defense.IsInvalidNormalDamage)
		{
			return 0;
		}
		Refer.ValueType? valueType = (hitData == null) ? null : new Refer.ValueType?((Refer.ValueType)hitData.type);
		bool atLeastOne = false;
		if (valueType != null && damageValue != null)
		{
			// Shared ±5% spread, used by the rate-based formulas.
			float rand = UnityEngine.Random.Range(0.95f, 1.05f);
			Character character = defense.defencer as Character;
			// A deadly-weapon match overrides the type to 100% of max HP. Otherwise penetration
			// switches the type to defense-ignoring damage. The deadly check wins when both apply.
			if (character != null && character.IsActiveDeadlyWeaponAtb(this.AttackerWeaponAttribute))
			{
				valueType = new Refer.ValueType?(Refer.ValueType.MaxHpRateFix);
				damageValue = new int?(100);
			}
			else if (this.Attacker != null && this.Attacker.IsPenetrate(this.IsCritical))
			{
				valueType = new Refer.ValueType?(Refer.ValueType.DeffenseIgnore);
			}
			if (valueType != null)
			{
				switch (valueType.Value)
				{
				case Refer.ValueType.Rate:
				case Refer.ValueType.Rate10:
					damage = this.CalcRateDamage(attack, defense, rand, damageValue.Value);
					atLeastOne = true;
					break;
				// Uses damageValue verbatim without setting atLeastOne, so a value of 0 stays 0.
				case Refer.ValueType.Value:
					damage = damageValue.Value;
					break;
				// Base damage with zero defense. When penetration also pierces weapon resistance,
				// a negative attribute correction is floored at 0, so resistance cannot lower the
				// damage while weaknesses still add. damageValue then acts as a percentage: 200
				// base with 150 gives 300 at a neutral roll.
				case Refer.ValueType.DeffenseIgnore:
				{
					float baseDamage = this.CalcBaseDamage(attack.AttackValue, 0f);
					if (this.Attacker != null && this.Attacker.IsPenetrateWeaponRegist(this.IsCritical))
					{
						float val = this.GetNormalDamageAttributeCorrection(defense);
						val = Mathf.Max(val, 0f);
						damage = (int)(baseDamage * (1f + val) * rand);
					}
					else
					{
						damage = (int)(baseDamage * (1f + this.GetNormalDamageAttributeCorrection(defense)) * rand);
					}
					damage = (int)((float)damage * (float)damageValue.Value / 100f);
					atLeastOne = true;
					break;
				}
				case Refer.ValueType.MaxHpRateFix:
					damage = this.CalcHpRateDamage(defense, false, damageValue.Value);
					atLeastOne = true;
					break;
				case Refer.ValueType.NowHpRateFix:
					damage = this.CalcHpRateDamage(defense, true, damageValue.Value);
					atLeastOne = true;
					break;
				// Deals current-HP damage only when the player info enables absolute boss hits and
				// the stage is not a boss map. It reads hitData.value, not damageValue. Otherwise
				// damage stays 0, and the floor below turns it into 1 whenever a defender exists.
				case Refer.ValueType.AbsoluteHpRate:
				{
					bool isBossMap = Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.IsBossMap();
					bool isAbsoluteBossHit = Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_Player != null && Singleton<GlobalDataManager>.I.m_Player.info != null && Singleton<GlobalDataManager>.I.m_Player.info.IsAbsoluteBossHit;
					if (defense.defencer != null)
					{
						if (isAbsoluteBossHit && !isBossMap)
						{
							damage = this.CalcHpRateDamage(defense, true, hitData.value);
						}
						atLeastOne = true;
					}
					break;
				}
				// Records the HP-rate part in HpRateDamageValue using damageHpRate, and returns
				// ordinary rate damage as the normal value.
				case Refer.ValueType.AbsoluteHpRateOnce:
					if (defense.defencer != null)
					{
						this.HpRateDamageValue = this.CalcHpRateDamage(defense, true, this.damageHpRate);
						damage = this.CalcRateDamage(attack, defense, rand, damageValue.Value);
						atLeastOne = true;
					}
					break;
				}
			}
			// Formulas that set atLeastOne never deal less than 1.
			if (atLeastOne && damage <= 0)
			{
				damage = 1;
			}
		}
		else
		{
			damage = attack.AttackValue;
		}
		return damage;
	}

	/// <summary>
	/// Standard-path normal damage: the formula from CalculateNormalDamage, then the limit value,
	/// the perfect block, and finally the up-rates unless IsNotCorrection says to skip them.
	/// </summary>
	private int CalculateDamage(AttackCollision.Attack attack, StageObject.Defence defense, AttackTable.HitData hitData, int? damageValue, float damageUpRate, float criticalDamageUpRate)
	{
		// Fix damage returns hitData.value directly, so hitData must be non-null whenever
		// IsFixDamage is set. No rate, block or limit step applies to it.
		if (this.IsFixDamage)
		{
			return hitData.value;
		}
		int damage = 0;
		damage = this.CalculateNormalDamage(attack, defense, hitData, damageValue);
		Refer.ValueType? valueType = (hitData == null) ? null : new Refer.ValueType?((Refer.ValueType)hitData.type);
		if (this.IsUpperLimit())
		{
			this.LimitDamageValue = damage + Util.Ftoi((float)damage * (float)this.LimitDamageUpRate * 0.01f);
		}
		// A perfect block fixes the result at 1, or 2 on a critical, but runs after the limit
		// value has already been recorded.
		if (this.IsBlockTypePerfect)
		{
			return (!this.IsCritical) ? 1 : 2;
		}
		if (this.IsNotCorrection(attack, defense, valueType))
		{
			return damage;
		}
		// The up-rates compound: the base up-rate first, then the critical up-rate on the raised
		// value. Example: 100 with 0.5 and 0.2 gives 150, then 180. Each cast truncates toward
		// zero.
		damage += (int)((float)damage * (attack.DamageUpRate + damageUpRate));
		damage += (int)((float)damage * criticalDamageUpRate);
		return damage;
	}

	/// <summary>
	/// True means up-rates must be skipped. Missing inputs count as "apply correction". HP-rate
	/// types skip correction only on same-team hits, where attack.TeamId equals the defender's
	/// TeamID, which needs a non-null defender. AbsoluteHpRate always skips. Every other type is
	/// corrected.
	/// </summary>
	private bool IsNotCorrection(AttackCollision.Attack attack, StageObject.Defence defense, Refer.ValueType? damageValueType)
	{
		if (attack == null || defense == null || damageValueType == null)
		{
			return false;
		}
		if (damageValueType != null)
		{
			switch (damageValueType.Value)
			{
			case Refer.ValueType.MaxHpRateFix:
			case Refer.ValueType.NowHpRateFix:
			case Refer.ValueType.AbsoluteHpRateOnce:
				return attack.TeamId == defense.defencer.TeamID;
			case Refer.ValueType.AbsoluteHpRate:
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Rate damage: base damage times (1 + weapon attribute correction) times the roll, then
	/// damageValue as a percentage. Each stage goes through Util.Ftoi.
	/// </summary>
	private int CalcRateDamage(AttackCollision.Attack attack, StageObject.Defence defense, float rand, int damageValue)
	{
		int damage = 0;
		float baseDamage = this.CalcBaseDamage(attack.AttackValue, defense.DefenseValue);
		damage = Util.Ftoi(baseDamage * (1f + this.GetNormalDamageAttributeCorrection(defense)) * rand);
		return Util.Ftoi((float)damage * (float)damageValue / 100f);
	}

	/// <summary>
	/// Percentage of current or max HP, rounded up. Example: HP 1234 at 10% gives 123.4, which
	/// becomes 124. A null defender yields 0.
	/// </summary>
	private int CalcHpRateDamage(StageObject.Defence defense, bool currentHp, int damageValue)
	{
		int result = 0;
		if (defense.defencer != null)
		{
			float hp;
			if (currentHp)
			{
				hp = (float)defense.defencer.Hp;
			}
			else
			{
				hp = (float)defense.defencer.MaxHp;
			}
			result = Mathf.CeilToInt(hp * ((float)damageValue / 100f));
		}
		return result;
	}

	/// <summary>
	/// Element damage is 0 for ignored hits and perfect blocks, and the raw ElementAttack for fix
	/// damage.
	/// </summary>
	private long CalculateElementDamage(AttackCollision.Attack attack, StageObject.Defence defence)
	{
		if (this.IsIgnoreDamage || this.IsBlockTypePerfect)
		{
			return 0L;
		}
		if (this.IsFixDamage)
		{
			return (long)this.ElementAttack;
		}
		Character character = defence.defencer as Character;
		float absorptRate = this.GetAbsorptRate(character);
		// Any positive absorb rate returns the full element attack unchanged and records
		// absorption advice. Only the sign of the rate matters here. A null or non-Character
		// defender gives rate 0.
		if (absorptRate > 0f)
		{
			character.UpdateMonsterAdvice(MonsterAdvice.ConditionCategory.AbsorptElement, null);
			return (long)this.ElementAttack;
		}
		// long math keeps the product from overflowing, and the division truncates toward zero.
		// Example: ElementAttack 300 with correction 75 gives 225; with correction -30 it gives
		// -90.
		return (long)this.ElementAttack * (long)this.GetDefenseElementAttributeCorrection(this.Element, defence) / 100L;
	}

	/// <summary>
	/// Absorb percentage for the current Element, read from monster data as a fraction (e.g. 50
	/// becomes 0.5). Elements without a case, such as None, give 0, as do null objects and objects
	/// with no monster data.
	/// </summary>
	public float GetAbsorptRate(StageObject obj)
	{
		if (obj == null)
		{
			return 0f;
		}
		MonsterTable.Data monsterData = obj.GetMonsterData();
		if (monsterData == null)
		{
			return 0f;
		}
		float result = 0f;
		switch (this.Element)
		{
		case Refer.ElementType.Fire:
			result = (float)monsterData.fireAbsorpt / 100f;
			break;
		case Refer.ElementType.Water:
			result = (float)monsterData.waterAbsorpt / 100f;
			break;
		case Refer.ElementType.Thunder:
			result = (float)monsterData.thunderAbsorpt / 100f;
			break;
		case Refer.ElementType.Dark:
			result = (float)monsterData.blackAbsorpt / 100f;
			break;
		case Refer.ElementType.Light:
			result = (float)monsterData.whiteAbsorpt / 100f;
			break;
		}
		return result;
	}

	/// <summary>
	/// Scales by the character's base normal element multiplier, then adds its flat bonus. Example:
	/// 100 with a rate of 1.2 and a value of 10 gives 130. A null character returns elementVal
	/// untouched.
	/// </summary>
	private int CulcBaseElementNormalAtk(Character i_chara, Refer.ElementType i_elmType, int elementVal)
	{
		int elementAtk = elementVal;
		if (i_chara == null)
		{
			return elementAtk;
		}
		elementAtk = Util.Ftoi((float)elementAtk * i_chara.GetBaseElmNorAtkAddRate(i_elmType));
		return elementAtk + i_chara.GetBaseElmNorAtkAddValue(i_elmType);
	}

	/// <summary>
	/// Standard-path finishing step for non-advanced attackers. It applies the square-root block
	/// exponent, then the defender's HP damage barrier. Each step writes back both the ref
	/// arguments and the DamageValue/ElementDamageValue properties. Advanced-job attackers skip it
	/// because SetupAdvancedJobDamage already does both.
	/// </summary>
	public void CalculateFinalDamage(ref int damageValue, ref int elementDamageValue)
	{
		if (!this.IsAttackerAdvancedJob())
		{
			if (this.IsBlockTypeSqrt)
			{
				damageValue = (int)Math.Pow((double)damageValue, Singleton<GlobalDataManager>.I.monsterMultiInfo);
				elementDamageValue = (int)Math.Pow((double)elementDamageValue, Singleton<GlobalDataManager>.I.monsterMultiInfo);
				this.DamageValue = damageValue;
				this.ElementDamageValue = elementDamageValue;
			}
			if (this.IsFixDamageBarrier)
			{
				// The barrier status is looked up on Defencer, falling back to ReceivedDefencer
				// when no defender was set.
				Character character = ((this.Defencer == null) ? this.ReceivedDefencer : this.Defencer) as Character;
				if (character != null)
				{
					CharacterStatus status = character.GetStatus(Refer.Status.HpDamageBarrier);
					if (status != null)
					{
						CharacterStatusHpDamageBarrier characterStatusHpDamageBarrier = status as CharacterStatusHpDamageBarrier;
						characterStatusHpDamageBarrier.CalculateFinalDamage(ref damageValue, ref elementDamageValue);
						this.DamageValue = damageValue;
						this.ElementDamageValue = elementDamageValue;
					}
				}
			}
		}
	}

	/// <summary>
	/// Advanced-job calculation. It collects normal, element and critical up-rates as plain
	/// additive fractions. It then computes base values, applies each rate in fixed-point long
	/// arithmetic, runs the global advanced-job percentages, the perfect block, the defender's
	/// received-damage multiplier, the square-root block and the barrier, and clamps into int. Its
	/// steps run in a set order and each one works on the output of the step before, so moving one
	/// changes results.
	/// </summary>
	public void SetupAdvancedJobDamage(AttackCollision.Attack attack, StageObject attacker, int skillId, StageObject.Defence defence, AttackTable.HitData hitData, bool isBackAttack, bool isSlipDamage, bool isForcedCutSpAdd, DamageFontBase.ColorType fontColorType = DamageFontBase.ColorType.ToEnemy, bool isDistanceAttenator = true)
	{
		this.SetParameter(attack, attacker, skillId, defence, hitData, isBackAttack, isSlipDamage, isForcedCutSpAdd, fontColorType, isDistanceAttenator);
		Player player = attacker as Player;
		SummonsMonster summonsMonster = attacker as SummonsMonster;
		Character character = defence.defencer as Character;
		bool isAllUnitActionSkill = InGameUtility.IsAllUnitActionSkill(skillId);
		bool isSkillID = false;
		Refer.ValueType? valueType = null;
		int? damageValue = null;
		float damageUpRate = 0f;
		float elementDamageUpRate = 0f;
		float criticalDamageUpRate = 0f;
		if (hitData != null)
		{
			valueType = new Refer.ValueType?((Refer.ValueType)hitData.type);
			damageValue = new int?(hitData.value);
			// NoDamageHit stops here after zeroing values and choosing the hit effect. No
			// efficacy, weak/resist or damage step runs.
			if (valueType == Refer.ValueType.NoDamageHit && valueType != null)
			{
				this.SetupNoDamageWithEffect();
				return;
			}
			// Stored before CalculateNormalDamage, which reads it for AbsoluteHpRateOnce.
			if (valueType == Refer.ValueType.AbsoluteHpRateOnce && valueType != null)
			{
				this.damageHpRate = hitData.rate;
			}
		}
		if (hitData != null && player != null)
		{
			// A CheckStatusDamageUp hit adds Num1 percent when the attacker has the status named
			// by num0.
			if (hitData.effect == (int)Refer.Status.CheckStatusDamageUp)
			{
				CharacterStatus status = player.GetStatus((Refer.Status)hitData.num0);
				if (status != null)
				{
					damageUpRate += (float)hitData.Num1 / 100f;
				}
			}
			// For action skills, element and damage rates are collected only when CanAddBuffRate
			// allows it and the skill is not an all-unit skill. In that case the fixed element
			// bonus is also added straight to ElementAttack.
			isSkillID = player.IsActionSkill(skillId);
			if (isSkillID)
			{
				this.AttackerWeaponAttribute = this.GetActionWeaponAttribute(hitData.attribute, player.EquipWeapon.WeaponAttribute);
				this.Element = player.GetElement(hitData, true);
				this.ElementAttack = player.GetElementAttack(hitData, true);
				if (this.CanAddBuffRate(player, hitData, defence) && !isAllUnitActionSkill)
				{
					this.ElementAttack += this.GetElemetAttackForActionSkillValue((int)this.Element, player);
					elementDamageUpRate += player.GetActionSkillUpRate(this.SkillId);
					elementDamageUpRate += player.GetActionSkillCategoryElementAtkBuffRate(this.SkillId);
					elementDamageUpRate += attack.GetActionUpRate();
					elementDamageUpRate += this.GetElemetAttackForActionSkillRate((int)this.Element, player, defence, this.IsCritical, hitData, attack);
					damageUpRate += player.GetActionSkillUpRate(this.SkillId);
					damageUpRate += player.GetActionSkillCategoryAtkBuffRate(this.SkillId);
					damageUpRate += attack.SkillDamageUpRate;
					damageUpRate += player.ActionSkillDamageRate;
					if (this.IsCritical)
					{
						criticalDamageUpRate += player.CriticalActionDamageUpRate + player.BuffParams.addParam.criticalDamageUpRate;
						if (attack.IsEnableChargeParamUp())
						{
							criticalDamageUpRate += player.GetParameterRateChargeParamUp(Refer.PassiveSkillParameterUpCategory.CriticaldamageUp);
						}
					}
				}
			}
			else if (InGameUtility.IsAdventureSkill(skillId) || player.IsSpecialActionAreaEffect)
			{
				// Adventure skills and special area actions take element and element attack
				// straight from hitData and collect no element or critical rates.
				this.Element = (Refer.ElementType)hitData.elem;
				this.ElementAttack = hitData.elemAtk;
			}
			else
			{
				// Normal attacks: the weapon attribute may be overridden by hitData, and flat
				// element bonuses go into ElementAttack while rate bonuses go into
				// elementDamageUpRate.
				this.AttackerWeaponAttribute = this.GetActionWeaponAttribute(hitData.attribute, player.EquipWeapon.WeaponAttribute);
				this.Element = player.GetElement(hitData, 0 != hitData.elem);
				this.ElementAttack = player.GetElementAttack(hitData, 0 != hitData.elem);
				this.ElementAttack += this.GetElemetAttackForNormalValue((int)this.Element, player);
				this.ElementAttack += player.GetBaseElmNorAtkAddValue(this.Element);
				float[] townAddElmAtkRate = player.unit.GetTownAddElmAtkRate();
				// The base rate is a multiplier, so 1 is subtracted to make it additive. Example:
				// 1.15 adds 0.15.
				elementDamageUpRate += player.GetBaseElmNorAtkAddRate(this.Element) - 1f;
				elementDamageUpRate += this.GetElemetAttackForNormalRate((int)this.Element, player, defence, this.IsCritical, hitData, attack);
				if (InGameUtility.IsNormalAttack(skillId))
				{
					damageUpRate += player.AttackNormalDamageUpRate;
				}
				damageUpRate += player.AttackDamageUpRate;
				damageUpRate += attack.RejectBurstDamageUpRate;
				if (player.IsJustDodgeAttack(skillId))
				{
					damageUpRate += player.GetStatusUpRate(Refer.Status.CounterAttackBuff) + player.CounterAttackDamageUpRate;
				}
				int specialAttackSkillIndex = player.GetSpecialAttackSkillIndex(skillId);
				damageUpRate += player.GetSpecialActionDamageUpRate(specialAttackSkillIndex);
				CharacterStatusShowEnemyRegist characterStatusShowEnemyRegist = player.GetStatus(Refer.Status.ShowEnemyRegist) as CharacterStatusShowEnemyRegist;
				// Marks the defender for resistance display when the status allows it for any
				// character, or when the defender is the player's current target.
				if (defence.defencer != null && characterStatusShowEnemyRegist != null && ((character != null && characterStatusShowEnemyRegist.IsShowEnemyRegist()) || (player.TargetObject != null && Singleton<StageManager>.I.GetStageObjectId(player.TargetObject) == Singleton<StageManager>.I.GetStageObjectId(defence.defencer))))
				{
					characterStatusShowEnemyRegist.SetShowRegistChara(character, defence);
				}
				if (this.IsCritical)
				{
					criticalDamageUpRate += player.CriticalNormalDamageUpRate + player.BuffParams.addParam.criticalDamageUpRate;
					if (attack.IsEnableChargeParamUp())
					{
						criticalDamageUpRate += player.GetParameterRateChargeParamUp(Refer.PassiveSkillParameterUpCategory.CriticaldamageUp);
					}
				}
			}
			damageUpRate += this.GetDamageUpRateWithSkillEffect(hitData, attack, player);
			// Simultaneous attacks add the same extra rate to both normal and element damage; see
			// GetSimultaneousAtkDamageRate.
			if (attack.SimultaneousAtkNum > 1)
			{
				float simultaneousAtkDamageRate = this.GetSimultaneousAtkDamageRate(attack, hitData);
				damageUpRate += simultaneousAtkDamageRate;
				elementDamageUpRate += simultaneousAtkDamageRate;
			}
			if (this.IsBackAttack)
			{
				damageUpRate += player.BackAttackDamageUpRate;
			}
			// Race killer, status amplification, level gap and distance bonuses apply only against
			// Character defenders.
			if (character != null)
			{
				damageUpRate += this.CalculateRaceKillerDamageAddRate(character);
				this.SetPreStatusDamageAmp(character, hitData);
				damageUpRate += this.StatusDamageAmpRate;
				damageUpRate += this.GetLvGapDamageUpRate(character);
				damageUpRate += this.GetDistanceAmplificationSkillCorrection();
			}
			if (this.IsCritical && Singleton<GlobalDataManager>.I.m_Player.info.isNewHitSpecification && !player.IsEnemy())
			{
				criticalDamageUpRate += this.CalculateCriticalDamageUpRate(attack.HitValue);
			}
		}
		else if (hitData != null && attacker.IsUsing)
		{
			// A non-player attacker in use takes its element from hitData plus summons base
			// bonuses and the terrain rate. No weapon attribute is set here.
			if (hitData.effect == (int)Refer.Status.CheckStatusDamageUp)
			{
				CharacterStatus summonsStatus = summonsMonster.GetStatus((Refer.Status)hitData.num0);
				if (summonsStatus != null)
				{
					damageUpRate += (float)hitData.Num1 / 100f;
				}
			}
			this.Element = (Refer.ElementType)hitData.elem;
			this.ElementAttack = hitData.elemAtk;
			this.ElementAttack += summonsMonster.GetBaseElmNorAtkAddValue(this.Element);
			elementDamageUpRate += summonsMonster.GetBaseElmNorAtkAddRate(this.Element) - 1f;
			elementDamageUpRate += Singleton<InGameManager>.I.terrainEffectData.GetElementUpRate(this.Element);
		}
		// Efficacy, hit effect and weak/resist need the critical flag and the weapon attribute
		// chosen above, so they run after the rate collection.
		this.SetupHitEfficacyWithSkill();
		this.SetupHitEffect();
		this.SetupWeakResist(character);
		// All-unit action skills get neither the action up-rate nor the situational damage rates.
		if (!isAllUnitActionSkill)
		{
			damageUpRate += attack.GetActionUpRate();
			damageUpRate += this.GetDamageUpRate(hitData, player, character, isSkillID, attack);
		}
		damageUpRate += attack.DamageUpRate;
		long damage = 0L;
		long elementDamage = 0L;
		damage = (long)this.CalculateNormalDamage(attack, defence, hitData, damageValue);
		elementDamage = this.CalculateElementDamage(attack, defence);
		if (this.IsUpperLimit())
		{
			// The limit is derived from pre-rate damage in long, then clamped so the int field
			// cannot overflow.
			long limitDamage = damage + damage * (long)this.LimitDamageUpRate / 100L;
			if (limitDamage > int.MaxValue)
			{
				limitDamage = int.MaxValue;
			}
			this.LimitDamageValue = (int)limitDamage;
		}
		// Rates apply in fixed point: each one becomes an integer count of 1/10000 and is
		// multiplied in long. Damage 1000 with damageUpRate 0.355 becomes 1000 + 1000 × 3550 /
		// 10000 = 1355. The critical rate then compounds on that.
		if (!this.IsNotCorrection(attack, defence, valueType))
		{
			UserInfoModel.Param.AdvancedJobCalcInfo advancedJobCalcInfo = Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfo;
			// IsInvalidNormalDamage leaves normal damage unscaled, but element damage is still
			// raised below.
			if (!this.IsInvalidNormalDamage)
			{
				damage += damage * (long)Util.Ftoi(damageUpRate * 10000f) / 10000L;
				damage += damage * (long)Util.Ftoi(criticalDamageUpRate * 10000f) / 10000L;
				if (attack.DivergenceNum > 1)
				{
					damage = this.DivergenceDamageValue(damage, attack.DivergenceNum);
				}
				// The global advanced-job percentage from player info scales the result last.
				// Example: damageRate 80 turns 1355 into 1084.
				damage = damage * (long)advancedJobCalcInfo.damageRate / 100L;
			}
			elementDamage += elementDamage * (long)Util.Ftoi(elementDamageUpRate * 10000f) / 10000L;
			if (attack.DivergenceNum > 1)
			{
				elementDamage = this.DivergenceDamageValue(elementDamage, attack.DivergenceNum);
			}
			elementDamage = elementDamage * (long)advancedJobCalcInfo.elementDamageRate / 100L;
		}
		// A perfect block overrides everything computed so far with 1, or 2 on a critical, and
		// drops element damage.
		if (this.IsBlockTypePerfect)
		{
			damage = (long)((!this.IsCritical) ? 1 : 2);
			elementDamage = 0L;
		}
		if (defence.defencer != null)
		{
			// The defender's received-damage rate multiplies normal damage only, in the same
			// 1/10000 fixed point. A rate of 1.0 leaves it unchanged.
			damage = damage * (long)Util.Ftoi(defence.defencer.ReceiveDamageUpRate() * 10000f) / 10000L;
		}
		if (this.IsBlockTypeSqrt)
		{
			damage = (long)Math.Pow((double)damage, Singleton<GlobalDataManager>.I.monsterMultiInfo);
			elementDamage = (long)Math.Pow((double)elementDamage, Singleton<GlobalDataManager>.I.monsterMultiInfo);
		}
		if (this.IsFixDamageBarrier)
		{
			Character barrierCharacter = ((this.Defencer == null) ? this.ReceivedDefencer : this.Defencer) as Character;
			if (barrierCharacter != null)
			{
				CharacterStatus barrierStatus = barrierCharacter.GetStatus(Refer.Status.HpDamageBarrier);
				if (barrierStatus != null)
				{
					CharacterStatusHpDamageBarrier characterStatusHpDamageBarrier = barrierStatus as CharacterStatusHpDamageBarrier;
					characterStatusHpDamageBarrier.CalculateFinalDamage(ref damage, ref elementDamage);
				}
			}
		}
		// Fix damage discards all of the above and reports the table value and the raw element
		// attack, so hitData must be non-null here.
		if (this.IsFixDamage)
		{
			this.DamageValue = hitData.value;
			this.ElementDamageValue = this.ElementAttack;
			return;
		}
		// Values at or above int.MaxValue are stored as int.MaxValue.
		if (damage < int.MaxValue)
		{
			this.DamageValue = (int)damage;
		}
		else
		{
			this.DamageValue = int.MaxValue;
		}
		if (elementDamage < int.MaxValue)
		{
			this.ElementDamageValue = (int)elementDamage;
		}
		else
		{
			this.ElementDamageValue = int.MaxValue;
		}
	}

	/// <summary>
	/// Shared first step of both Setup paths. It records who hit whom and the defender's block
	/// tables, resets and reapplies hit-value bonuses, loads skill limits and killer groups, rolls
	/// instant death, and sets distance, block type and the critical flag. Everything computed
	/// later reads these fields.
	/// </summary>
	private void SetParameter(AttackCollision.Attack attack, StageObject attacker, int skillId, StageObject.Defence defence, AttackTable.HitData hitData, bool isBackAttack, bool isSlipDamage, bool isForcedCutSpAdd, DamageFontBase.ColorType fontColorType = DamageFontBase.ColorType.ToEnemy, bool isDistanceAttenator = true)
	{
		this.Attacker = attacker;
		this.Defencer = defence.defencer;
		this.SkillId = skillId;
		this.defenderWeaponAttributeBlock = defence.WeaponAttributeBlock;
		this.defenderAttributeBlock = defence.AttributeBlock;
		this.elementInvalid = defence.ElementInvalid;
		this.FontColorType = fontColorType;
		this.IsBackAttack = isBackAttack;
		this.IsSlipDamage = isSlipDamage;
		this.IsForcedCutSpAdd = isForcedCutSpAdd;
		this.IsProjectileWeapon = attack.IsFlying;
		this.IsIgnoreDamage = attack.IsIgnoreDamage;
		this.IsInvalidNormalDamage = defence.IsInvalidNormalDamage;
		Character attackerCharacter = attacker as Character;
		Player player = attacker as Player;
		Character character = this.Defencer as Character;
		// The Attack object keeps its pre-bonus hit value in DefaultHitValue. Restoring it here
		// stops charge and extra-hit bonuses from stacking when the same Attack is set up again.
		if (attack.DefaultHitValue > 0)
		{
			attack.HitValue = attack.DefaultHitValue;
		}
		attack.DefaultHitValue = attack.HitValue;
		this.SetupActionEffect(hitData);
		ActionSkillTable.Data actionSkillTableData = Util.GetActionSkillTableData(skillId);
		if (actionSkillTableData != null)
		{
			this.LimitDamageUpRate = actionSkillTableData.limitDamageUpRate;
		}
		if (player != null)
		{
			if (attack.IsEnableChargeParamUp())
			{
				float parameterRateChargeParamUp = player.GetParameterRateChargeParamUp(Refer.PassiveSkillParameterUpCategory.HitUp);
				if (parameterRateChargeParamUp > 0f)
				{
					attack.HitValue = player.GetCalcLimitRateAdjustParam(Refer.PassiveSkillParameterUpCategory.HitUp, attack.HitValue, parameterRateChargeParamUp);
				}
			}
			if (player.unit != null)
			{
				attack.HitValue += (int)player.unit.ExtraParam.hit;
			}
			// Adds to the value SetupActionEffect has just reset, so SetupActionEffect must run
			// first.
			this.KillerBoostRate += player.KillerBoostRate;
			if (hitData != null && hitData.effect == (int)Refer.Status.ChainDamage)
			{
				this.ChainCount = player.ChainCount;
			}
			// When the player is in use and has a summons owner, the changer state comes from that
			// owner.
			if (player.IsUsing && null != attackerCharacter.SummonsOwner)
			{
				this.IsChanging = player.SummonsOwner.IsChangingChanger();
			}
			else
			{
				this.IsChanging = player.IsChangingChanger();
			}
			if (player.EquipWeapon.type == Refer.WeaponType.Bow)
			{
				this.IsBow = true;
			}
			// A roll below InstantDeathRate marks the hit. A rate of 0.05 succeeds on about 5% of
			// hits.
			if (player.HasInstantDeath)
			{
				float roll = UnityEngine.Random.Range(0f, 1f);
				if (roll < player.InstantDeathRate)
				{
					this.IsInstantDeath = true;
				}
			}
			// Primary race killer group from the player's own status, and a second group from a
			// MultiBuff's nested status. CalculateRaceKillerDamageAddRate reads both.
			CharacterStatusRaceKillerAdd characterStatusRaceKillerAdd = player.GetStatus(Refer.Status.RaceKillerAdd) as CharacterStatusRaceKillerAdd;
			if (characterStatusRaceKillerAdd != null)
			{
				this.RaceKillerGroupId = characterStatusRaceKillerAdd.GroupId;
			}
			CharacterStatusMultiBuff characterStatusMultiBuff = player.GetStatus(Refer.Status.MultiBuff) as CharacterStatusMultiBuff;
			if (characterStatusMultiBuff != null)
			{
				CharacterStatusRaceKillerAdd multiBuffRaceKillerAdd = characterStatusMultiBuff.GetStatus(Refer.Status.RaceKillerAdd) as CharacterStatusRaceKillerAdd;
				if (multiBuffRaceKillerAdd != null)
				{
					this.RaceKillerSecondGroupId = multiBuffRaceKillerAdd.GroupId;
				}
			}
		}
		if (hitData != null)
		{
			this.HitId = hitData.orderId;
			this.IsLongRange = hitData.IsLongRange;
			this.IsDestruct = (hitData.effect == (int)Refer.Status.Destruct);
			if (this.IsDestruct || hitData.type == (int)Refer.ValueType.AbsoluteHpRate)
			{
				this.IsCritical = false;
			}
			// Fix damage makes CalculateDamage and CalculateElementDamage return table values
			// unchanged.
			this.IsFixDamage = (hitData.type == (int)Refer.ValueType.Fix);
			this.DrainSkillId = -1;
			// For drain effects on non-action-skill hits, DrainSkillId takes the action skill of
			// the first shadow-clone stand status found, scanning Player.STAND_STATUS in order. It
			// stays -1 otherwise.
			if (hitData.effect == (int)Refer.Status.DrainMyself || hitData.effect == (int)Refer.Status.DrainFriend || hitData.effect == (int)Refer.Status.DrainMyself2 || hitData.effect == (int)Refer.Status.DrainFriend2 || hitData.effect == (int)Refer.Status.DrainSpMyself || hitData.effect == (int)Refer.Status.DrainSpFriend || hitData.effect == (int)Refer.Status.DrainSpMyself2 || hitData.effect == (int)Refer.Status.DrainSpFriend2)
			{
				if (attackerCharacter != null && !attackerCharacter.IsActionSkill(skillId))
				{
					int standStatusCount = Player.STAND_STATUS.Length;
					for (int i = 0; i < standStatusCount; i++)
					{
						if (player != null)
						{
							CharacterStatusShadowCloneStand characterStatusShadowCloneStand = player.GetStatus(Player.STAND_STATUS[i]) as CharacterStatusShadowCloneStand;
							if (characterStatusShadowCloneStand != null)
							{
								this.DrainSkillId = characterStatusShadowCloneStand.GetActionSkillId();
								break;
							}
						}
					}
				}
			}
		}
		// The distance feeds the distance amplification rates. Without both parties it is 0, and
		// the attenuator flag is off.
		if (null != attacker && null != this.Defencer)
		{
			this.Distance = Vector3.Distance(attacker.myTransform.position, this.Defencer.myTransform.position);
			this.IsDistanceAttenator = isDistanceAttenator;
		}
		else
		{
			this.Distance = 0f;
			this.IsDistanceAttenator = false;
		}
		if (character != null)
		{
			this.blockType = character.blockType;
		}
		// Slip damage and defenders that invalidate criticals skip this block and keep the current
		// IsCritical. Otherwise the order is: certain critical, then a hit effect that forces one,
		// then the random roll.
		if (!this.IsSlipDamage && !defence.IsInvalidCritical)
		{
			bool isCertainCritical = defence.IsDeterminedCritical;
			if (player != null)
			{
				for (int j = 0; j < player.passiveSkillStatusRateConditions.Count; j++)
				{
					PassiveSkillStatusRateCondition passiveSkillStatusRateCondition = player.passiveSkillStatusRateConditions[j];
					if (passiveSkillStatusRateCondition.IsEffective(player))
					{
						// Index 0 forces a critical on every attack, index 2 on action skills, and
						// index 1 on everything else.
						bool[] allAttackCritical = passiveSkillStatusRateCondition.allAttackCritical;
						if (allAttackCritical[0])
						{
							isCertainCritical = true;
						}
						else if (InGameUtility.IsActionSkill(this.SkillId))
						{
							isCertainCritical |= allAttackCritical[2];
						}
						else
						{
							isCertainCritical |= allAttackCritical[1];
						}
					}
				}
			}
			if (isCertainCritical)
			{
				this.IsCritical = true;
			}
			else if (hitData != null && (hitData.effect == (int)Refer.Status.CriticalAttack || hitData.effect == (int)Refer.Status.CriticalSingleHit))
			{
				this.IsCritical = true;
			}
			else
			{
				float criticalOccurrenceRate = 0f;
				if (player != null)
				{
					criticalOccurrenceRate = player.CriticalOccurrenceUpRate + player.BuffParams.addParam.criticalOccurrenceUpRate;
				}
				this.IsCritical = this.CheckCriticalOccur(attack.HitValue, isBackAttack, criticalOccurrenceRate);
			}
		}
	}

	/// <summary>
	/// Only hits made by the local player's character on a Character, with the config option on and
	/// the defender allowing display, get a weak/resist mark. Any other hit leaves WeakResist
	/// unchanged.
	/// </summary>
	private void SetupWeakResist(Character defenceCharacter)
	{
		if (defenceCharacter == null)
		{
			return;
		}
		if (this.Attacker != Singleton<CharacterManager>.I.myChara)
		{
			return;
		}
		if (!Singleton<GlobalDataManager>.IsValid() || !Singleton<GlobalDataManager>.I.m_Config.isVisibleWeakResist)
		{
			return;
		}
		if (!defenceCharacter.IsVisibleWeakResist(this.Attacker))
		{
			return;
		}
		defenceCharacter.SetRecentAttacker(this.Attacker);
		int weakResistThreshold = defenceCharacter.GetWeakResistThreshold();
		// A threshold of 0 falls back to 30 for resist only. The defender is Weak if guard < 0 and
		// Resist if guard > 30. A threshold of 10 gives Weak below 10 and Resist above 10.
		int resistThreshold = (weakResistThreshold != 0) ? weakResistThreshold : 30;
		int guardValue = this.GetGuardValue(this.AttackerWeaponAttribute);
		if (guardValue < weakResistThreshold)
		{
			this.WeakResist = DamageData.WeakResistType.Weak;
		}
		else if (guardValue > resistThreshold)
		{
			this.WeakResist = DamageData.WeakResistType.Resist;
		}
	}

	/// <summary>
	/// Sum of race killer rates against a defender with at least one positive race id. It adds the
	/// action skill rate when the table hit qualifies, the passive rate, and both status groups.
	/// KillerBoostRate is added once if the sum is positive.
	/// </summary>
	public float CalculateRaceKillerDamageAddRate(Character defenceCharacter)
	{
		Player player = this.Attacker as Player;
		if (player == null || player.EquipWeapon == null)
		{
			return 0f;
		}
		if (!defenceCharacter.Races.Any((int r) => r > 0))
		{
			return 0f;
		}
		float rate = 0f;
		// Uses the table hit data for SkillId and HitId, not the hit passed to Setup. Num0 holds
		// the normal-damage group, and the element variant uses Num1.
		AttackTable.HitData hitData = this.GetHitData(0);
		if (hitData != null && DamageData.IsAddRaceKillerAS(player, hitData, defenceCharacter.defence))
		{
			rate += player.GetRaceKillerRateAS(defenceCharacter.Races, (int)hitData.Num0);
		}
		rate += player.GetRaceKillerRatePS(defenceCharacter.Races);
		rate += player.GetRaceKillerRateAdd(defenceCharacter.Races, this.RaceKillerGroupId);
		rate += player.GetRaceKillerRateAdd(defenceCharacter.Races, this.RaceKillerSecondGroupId);
		if (this.KillerBoostRate > 0f && rate > 0f)
		{
			rate += this.KillerBoostRate;
		}
		return rate;
	}

	/// <summary>
	/// Sums bonus rates from statuses on the defender: sleep for any attacker; freeze with a Beat
	/// weapon and stickiness on enemy normal attacks for player attackers; then the bad-status
	/// killers. The total goes into StatusDamageAmpRate. With an attacker present, hitData must be
	/// non-null.
	/// </summary>
	public void SetPreStatusDamageAmp(Character defenceCharacter, AttackTable.HitData hitData)
	{
		if (this.IsDestruct)
		{
			return;
		}
		if (this.IsBlockTypePerfect)
		{
			return;
		}
		float damageAmpRate = 0f;
		float sleep = Singleton<GlobalDataManager>.I.m_Player.info.badstatusDamageUp.sleep;
		float freeze = Singleton<GlobalDataManager>.I.m_Player.info.badstatusDamageUp.freeze;
		float stickiness = Singleton<GlobalDataManager>.I.m_Player.info.badstatusDamageUp.stickiness;
		// Sleep or SuperiorSleep adds the sleep bonus from player info.
		if (defenceCharacter.GetStatus(Refer.Status.Sleep) != null || defenceCharacter.GetStatus(Refer.Status.SuperiorSleep))
		{
			damageAmpRate += sleep;
		}
		CharacterStatus characterStatus = null;
		if (this.Attacker != null)
		{
			Player player = this.Attacker as Player;
			if (player != null)
			{
				if (defenceCharacter.GetStatus(Refer.Status.Freeze) != null || defenceCharacter.GetStatus(Refer.Status.DevilFreeze) != null)
				{
					if (this.AttackerWeaponAttribute == Refer.WeaponAttribute.Beat)
					{
						damageAmpRate += freeze;
					}
				}
				// Stickiness counts only against enemies, and only for hits that are neither
				// action nor adventure skills.
				if (defenceCharacter.GetStatus(Refer.Status.Stickiness) != null && Singleton<InGameManager>.I.IsEnemy(defenceCharacter) && !InGameUtility.IsActionSkill(this.SkillId) && !InGameUtility.IsAdventureSkill(this.SkillId))
				{
					damageAmpRate += stickiness;
				}
				characterStatus = player.GetStatus(Refer.Status.StatusKillerAdd);
			}
			// Saved so KillerBoostRate is added only when killer effects actually raised the rate
			// beyond the sleep, freeze and stickiness bonuses.
			float rateBeforeStatusKiller = damageAmpRate;
			if (this.Attacker.HasBadStatusKiller || hitData.effect == (int)Refer.Status.StatusKiller || hitData.effect == (int)Refer.Status.StatusKillerRevised || characterStatus != null)
			{
				int statusCount = (int)Refer.Status.Max;
				bool addedBadStatusKiller = false;
				bool addedSkillStatusKiller = false;
				CharacterStatus[] statusList = defenceCharacter.GetStatusList();
				// Status index 0 is skipped. Every active status index up to Refer.Status.Max is
				// checked.
				for (int i = 1; i < statusCount; i++)
				{
					if (statusList[i] != null)
					{
						if (this.Attacker.HasBadStatusKiller)
						{
							// The generic bad-status amp (index 0) is added once, for the first
							// bad state found. The per-status amp is added for each active status.
							if (!addedBadStatusKiller && Character.CheckCharacterBadStates((Refer.Status)i))
							{
								damageAmpRate += this.Attacker.GetBadStatusKillerAmp(0);
								addedBadStatusKiller = true;
							}
							damageAmpRate += this.Attacker.GetBadStatusKillerAmp(i);
						}
						if (characterStatus != null)
						{
							CharacterStatusStatusKillerAdd characterStatusStatusKillerAdd = characterStatus as CharacterStatusStatusKillerAdd;
							if (characterStatusStatusKillerAdd != null && i == characterStatusStatusKillerAdd.TargetStatusId)
							{
								damageAmpRate += characterStatusStatusKillerAdd.GetRate();
							}
						}
						if (hitData.effect == (int)Refer.Status.StatusKiller || hitData.effect == (int)Refer.Status.StatusKillerRevised)
						{
							// Negative num1 values pick a status category, and num0 percent is
							// added once, for the first match. Other values name specific statuses
							// in num1 or num2.
							switch (hitData.num1)
							{
							case -7:
								if (!addedSkillStatusKiller && statusList[i].IsDebuff())
								{
									damageAmpRate += (float)hitData.num0 * 0.01f;
									addedSkillStatusKiller = true;
								}
								break;
							case -6:
								if (!addedSkillStatusKiller && statusList[i].IsRule())
								{
									damageAmpRate += (float)hitData.num0 * 0.01f;
									addedSkillStatusKiller = true;
								}
								break;
							case -5:
								if (!addedSkillStatusKiller && Character.CheckCharacterBadStates((Refer.Status)i) && statusList[i].IsBad())
								{
									damageAmpRate += (float)hitData.num0 * 0.01f;
									addedSkillStatusKiller = true;
								}
								break;
							case -4:
								if (!addedSkillStatusKiller && !statusList[i].IsBad() && !statusList[i].IsRule() && !statusList[i].IsDebuff())
								{
									damageAmpRate += (float)hitData.num0 * 0.01f;
									addedSkillStatusKiller = true;
								}
								break;
							case -3:
								if (!addedSkillStatusKiller && statusList[i].IsBad())
								{
									damageAmpRate += (float)hitData.num0 * 0.01f;
									addedSkillStatusKiller = true;
								}
								break;
							case -2:
								if (!addedSkillStatusKiller)
								{
									damageAmpRate += (float)hitData.num0 * 0.01f;
									addedSkillStatusKiller = true;
								}
								break;
							default:
								// Specific ids add num0 percent for each match, so two matching
								// statuses add it twice.
								if (i == hitData.num1 || i == hitData.num2)
								{
									damageAmpRate += (float)hitData.num0 * 0.01f;
								}
								break;
							}
						}
					}
				}
			}
			if (this.KillerBoostRate > 0f && damageAmpRate > rateBeforeStatusKiller)
			{
				damageAmpRate += this.KillerBoostRate;
			}
		}
		this.StatusDamageAmpRate = damageAmpRate;
	}

	/// <summary>
	/// Zero for destruct hits and perfect blocks, and without an attacker; otherwise the level-gap
	/// rate.
	/// </summary>
	public float GetLvGapDamageUpRate(Character defenceCharacter)
	{
		float rate = 0f;
		if (this.IsDestruct)
		{
			return 0f;
		}
		if (this.IsBlockTypePerfect)
		{
			return 0f;
		}
		if (this.Attacker != null)
		{
			float lvGapAddRate = this.CalculateDamageUpLvGapAddRate(defenceCharacter);
			rate += lvGapAddRate;
		}
		return rate;
	}

	/// <summary>
	/// Level-gap rate from the attacker's passive entries and from a DamageUpLvGap table hit. Both
	/// levels must be above 0, taken from a player unit or monster stage data. The gap is defender
	/// level minus attacker level.
	/// </summary>
	public float CalculateDamageUpLvGapAddRate(Character defenceCharacter)
	{
		float rate = 0f;
		int attackerLevel = -1;
		int defenderLevel = -1;
		AttackTable.HitData hitData = this.GetHitData(0);
		Refer.Status status = Refer.Status.None;
		if (hitData != null)
		{
			status = (Refer.Status)hitData.effect;
		}
		List<PassiveSkill.ParamUpLvGap> list = null;
		Player player = this.Attacker as Player;
		if (player != null)
		{
			list = player.GetPsParamUpLvGaps;
		}
		// Nothing to do without a DamageUpLvGap hit or any passive entries.
		if (status != Refer.Status.DamageUpLvGap && (list == null || list.Count == 0))
		{
			return 0f;
		}
		if (player != null)
		{
			attackerLevel = player.unit.Level;
		}
		else
		{
			Monster monster = this.Attacker as Monster;
			if (monster != null)
			{
				attackerLevel = (int)monster.stageEnemyData.param.level;
			}
		}
		Player defencePlayer = defenceCharacter as Player;
		if (defencePlayer != null)
		{
			defenderLevel = defencePlayer.unit.Level;
		}
		else
		{
			Monster defenceMonster = defenceCharacter as Monster;
			if (defenceMonster != null)
			{
				defenderLevel = (int)defenceMonster.stageEnemyData.param.level;
			}
		}
		if (attackerLevel > 0 && defenderLevel > 0)
		{
			int lvGap = defenderLevel - attackerLevel;
			if (player != null && list != null && list.Count > 0)
			{
				for (int i = list.Count - 1; i >= 0; i--)
				{
					rate += this.CalcDamageUpLvGapRate(lvGap, list[i].hiDamageRate, list[i].lowDamageRate, list[i].limitRate);
				}
			}
			if (status == Refer.Status.DamageUpLvGap)
			{
				// The table values are in thousandths: num0 1.5 would be written as 1500.
				rate += this.CalcDamageUpLvGapRate(lvGap, (float)hitData.num0 * 0.001f, (float)hitData.num1 * 0.001f, (float)hitData.num2 * 0.001f);
			}
		}
		return rate;
	}

	/// <summary>
	/// A positive gap uses hi and a negative gap uses low, each times the gap's size; the result is
	/// clamped to ±max. Example: gap 5 with hi 0.02 and max 0.08 gives 0.1, clamped to 0.08. Gap -3
	/// with low 0.01 gives 0.03.
	/// </summary>
	private float CalcDamageUpLvGapRate(int lvGap, float hi, float low, float max)
	{
		float rate = 0f;
		if (lvGap > 0)
		{
			rate += (float)lvGap * hi;
		}
		if (lvGap < 0)
		{
			rate += -(float)lvGap * low;
		}
		if (rate > max)
		{
			rate = max;
		}
		if (rate < -max)
		{
			rate = -max;
		}
		return rate;
	}

	/// <summary>
	/// Distance bonus for player attackers, from passive distance skills and from
	/// DistanceAmplification hit effects, both read from this.Distance.
	/// </summary>
	public float GetDistanceAmplificationSkillCorrection()
	{
		float rate = 0f;
		Player player = this.Attacker as Player;
		if (player != null)
		{
			if (player.EquipWeapon != null && player.IsDistanceAmplificationSkill())
			{
				// SkillId -1 returns before the hit-data bonus below as well.
				if (this.SkillId == -1)
				{
					return 0f;
				}
				List<PassiveSkill.DistanceAmplificationInfo> distanceAmplificationInfos = player.GetDistanceAmplificationInfos();
				bool isActionSkill = player.IsActionSkill(this.SkillId);
				float distance = this.Distance;
				using (List<PassiveSkill.DistanceAmplificationInfo>.Enumerator enumerator = distanceAmplificationInfos.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						PassiveSkill.DistanceAmplificationInfo current = enumerator.Current;
						// Mode 0 applies to non-action hits, mode 1 to action skills, and mode 2
						// to both.
						if ((!isActionSkill && current.mode == 0) || ((isActionSkill && current.mode == 1) || current.mode == 2))
						{
							// Each entry grows linearly with distance up to its own cap. Example:
							// 0.02 per unit at distance 10 gives 0.2 before the cap.
							rate += Math.Min(current.maxAmplification, current.amplification * distance);
						}
					}
				}
			}
			AttackTable.HitData hitData = this.GetHitData(0);
			if (hitData != null)
			{
				Refer.Status effect = (Refer.Status)hitData.effect;
				// The rate ramps between Num1 and Num2. With Num0 50, near 5, far 15 and distance
				// 10, the ramp is 0.5, giving 0.25 for both variants. At distance 15, Far gives
				// 0.5 and Near gives 0. The span is floored at 1 to avoid dividing by zero.
				if (effect == Refer.Status.DistanceAmplificationFar || effect == Refer.Status.DistanceAmplificationNear)
				{
					float maxRate = (float)hitData.Num0 / 100f;
					float nearDistance = (float)hitData.Num1;
					float farDistance = (float)hitData.Num2;
					bool isNear = hitData.effect == (int)Refer.Status.DistanceAmplificationNear;
					float overDistance = this.Distance;
					overDistance = Mathf.Max(overDistance - nearDistance, 0f);
					farDistance = Mathf.Max(farDistance - nearDistance, 1f);
					float amplification = Mathf.Clamp01(overDistance / farDistance);
					amplification = maxRate * ((!isNear) ? amplification : (1f - amplification));
					rate += amplification;
				}
			}
		}
		return rate;
	}

	/// <summary>
	/// num0 percent per simultaneous attacker, with the count capped at num1, minus 1 because the
	/// result is added to a base of 1. Example: num0 60 with 3 attackers gives 1.8 - 1 = 0.8.
	/// </summary>
	private float GetSimultaneousAtkDamageRate(AttackCollision.Attack attack, AttackTable.HitData hitData)
	{
		int atkNum = attack.SimultaneousAtkNum;
		if (atkNum < 1)
		{
			return 0f;
		}
		if (atkNum >= hitData.num1)
		{
			atkNum = hitData.num1;
		}
		float rate = (float)hitData.num0 * 0.01f * (float)atkNum;
		return rate - 1f;
	}

	/// <summary>
	/// Entry point for a live hit. Advanced-job attackers that are not dealing slip damage go to
	/// SetupAdvancedJobDamage. Otherwise SetParameter runs, element attack is built as an absolute
	/// value per attacker kind, damage up-rates are summed, and CalculateDamage,
	/// CalculateElementDamage and ApplyEnemyDamageRate produce the stored values.
	/// </summary>
	public void Setup(AttackCollision.Attack attack, StageObject attacker, int skillId, StageObject.Defence defence, AttackTable.HitData hitData, bool isBackAttack, bool isSlipDamage, bool isForcedCutSpAdd, DamageFontBase.ColorType fontColorType = DamageFontBase.ColorType.ToEnemy, bool isDistanceAttenator = true, StageObject badStatusDamageAttacker = null)
	{
		this.BadStatusDamageAttacker = badStatusDamageAttacker;
		if (attacker != null && attacker.IsAdvancedJob() && !isSlipDamage)
		{
			this.SetupAdvancedJobDamage(attack, attacker, skillId, defence, hitData, isBackAttack, isSlipDamage, isForcedCutSpAdd, fontColorType, isDistanceAttenator);
			return;
		}
		this.SetParameter(attack, attacker, skillId, defence, hitData, isBackAttack, isSlipDamage, isForcedCutSpAdd, fontColorType, isDistanceAttenator);
		Character character = this.Defencer as Character;
		Refer.ValueType? valueType = null;
		int? damageValue = null;
		float damageUpRate = 0f;
		float criticalDamageUpRate = 0f;
		bool isAllUnitActionSkill = InGameUtility.IsAllUnitActionSkill(skillId);
		Character attackerCharacter = null;
		PlacementObject placementObject = null;
		Player player = null;
		bool isSkillID = false;
		if (hitData != null)
		{
			valueType = new Refer.ValueType?((Refer.ValueType)hitData.type);
			damageValue = new int?(hitData.value);
			if (valueType == Refer.ValueType.NoDamageHit && valueType != null)
			{
				this.SetupNoDamageWithEffect();
				return;
			}
			if (valueType == Refer.ValueType.AbsoluteHpRateOnce && valueType != null)
			{
				this.damageHpRate = hitData.rate;
			}
			attackerCharacter = (attacker as Character);
			placementObject = (attacker as PlacementObject);
			// Characters with a weapon (players) follow the skill-type branches; weaponless
			// characters take the monster branch below.
			if (attackerCharacter != null)
			{
				if (hitData.effect == (int)Refer.Status.CheckStatusDamageUp)
				{
					CharacterStatus status = attackerCharacter.GetStatus((Refer.Status)hitData.num0);
					if (status != null)
					{
						damageUpRate += (float)hitData.Num1 / 100f;
					}
				}
				if (attackerCharacter.EquipWeapon != null)
				{
					player = (attackerCharacter as Player);
					isSkillID = attackerCharacter.IsActionSkill(skillId);
					// Unlike the advanced path, action skills here bake their rates into absolute
					// values: ElementAttack is raised directly, and the table damageValue is
					// scaled by the skill up-rates.
					if (isSkillID)
					{
						this.AttackerWeaponAttribute = this.GetActionWeaponAttribute(hitData.attribute, attackerCharacter.EquipWeapon.WeaponAttribute);
						this.Element = player.GetElement(hitData, true);
						int elementAttack = player.GetElementAttack(hitData, true);
						if (this.CanAddBuffRate(attacker, hitData, defence) && !isAllUnitActionSkill)
						{
							float elementAtkUpRate = player.GetActionSkillUpRate(this.SkillId) + player.GetActionSkillCategoryElementAtkBuffRate(this.SkillId);
							// Example: element attack 100 with rate 0.25 becomes 125 before the
							// action-skill element step.
							this.ElementAttack = elementAttack + Util.Ftoi((float)elementAttack * elementAtkUpRate);
							this.ElementAttack = this.CalcElemetAttackForActionSkill(this.ElementAttack, (int)this.Element, player, defence, this.IsCritical, hitData, attack);
							float actionUpElementAttack = (float)this.ElementAttack * attack.GetActionUpRate();
							this.ElementAttack = Util.Ftoi((float)this.ElementAttack + actionUpElementAttack);
							float skillDamageUpRate = player.GetActionSkillUpRate(this.SkillId) + player.GetActionSkillCategoryAtkBuffRate(this.SkillId) + attack.SkillDamageUpRate;
							int? num7;
							if (damageValue == null)
							{
								num7 = null;
							}
							else
							{
								// damageValue is a percentage for the rate formulas, so raising it
								// by skillDamageUpRate scales the final damage; 150 with 0.2
								// becomes 180.
								num7 = new int?(damageValue.Value + Util.Ftoi((float)damageValue.Value * skillDamageUpRate));
							}
							damageValue = num7;
							damageUpRate += player.ActionSkillDamageRate + this.GetDamageUpRateWithSkillEffect(hitData, attack, player);
							if (this.IsCritical)
							{
								criticalDamageUpRate += player.CriticalActionDamageUpRate + player.BuffParams.addParam.criticalDamageUpRate;
								if (attack.IsEnableChargeParamUp())
								{
									criticalDamageUpRate += player.GetParameterRateChargeParamUp(Refer.PassiveSkillParameterUpCategory.CriticaldamageUp);
								}
							}
						}
						else
						{
							this.ElementAttack = elementAttack;
						}
					}
					else if (InGameUtility.IsAdventureSkill(skillId) || player.IsSpecialActionAreaEffect)
					{
						this.Element = (Refer.ElementType)hitData.elem;
						this.ElementAttack = hitData.elemAtk;
					}
					else
					{
						this.AttackerWeaponAttribute = this.GetActionWeaponAttribute(hitData.attribute, attackerCharacter.EquipWeapon.WeaponAttribute);
						this.Element = player.GetElement(hitData, 0 != hitData.elem);
						// The base normal element bonus is applied first, then
						// CalcElementAttackForNormal adds passive and leader bonuses.
						int elementVal = this.CulcBaseElementNormalAtk(attackerCharacter, this.Element, player.GetElementAttack(hitData, 0 != hitData.elem));
						this.ElementAttack = this.CalcElementAttackForNormal(elementVal, (int)this.Element, player, defence, this.IsCritical, hitData, attack);
						if (InGameUtility.IsNormalAttack(skillId))
						{
							damageUpRate += player.AttackNormalDamageUpRate;
						}
						damageUpRate += player.AttackDamageUpRate;
						damageUpRate += attack.RejectBurstDamageUpRate;
						if (player.IsJustDodgeAttack(skillId))
						{
							damageUpRate += attackerCharacter.GetStatusUpRate(Refer.Status.CounterAttackBuff) + player.CounterAttackDamageUpRate;
						}
						int specialAttackSkillIndex = player.GetSpecialAttackSkillIndex(skillId);
						damageUpRate += player.GetSpecialActionDamageUpRate(specialAttackSkillIndex);
						if (this.IsCritical)
						{
							criticalDamageUpRate += player.CriticalNormalDamageUpRate + player.BuffParams.addParam.criticalDamageUpRate;
							if (attack.IsEnableChargeParamUp())
							{
								criticalDamageUpRate += player.GetParameterRateChargeParamUp(Refer.PassiveSkillParameterUpCategory.CriticaldamageUp);
							}
						}
						CharacterStatusShowEnemyRegist characterStatusShowEnemyRegist = player.GetStatus(Refer.Status.ShowEnemyRegist) as CharacterStatusShowEnemyRegist;
						if (defence.defencer != null && characterStatusShowEnemyRegist != null && ((character != null && characterStatusShowEnemyRegist.IsShowEnemyRegist()) || (player.TargetObject != null && Singleton<StageManager>.I.GetStageObjectId(player.TargetObject) == Singleton<StageManager>.I.GetStageObjectId(defence.defencer))))
						{
							characterStatusShowEnemyRegist.SetShowRegistChara(character, defence);
						}
					}
					if (this.IsBackAttack)
					{
						damageUpRate += player.BackAttackDamageUpRate;
					}
					if (this.IsCritical && Singleton<GlobalDataManager>.I.m_Player.info.isNewHitSpecification && !attackerCharacter.IsEnemy())
					{
						criticalDamageUpRate += this.CalculateCriticalDamageUpRate(attack.HitValue);
					}
				}
				else
				{
					// Weaponless characters use the hitData element plus their base bonus and the
					// terrain rate.
					this.Element = (Refer.ElementType)hitData.elem;
					this.ElementAttack = this.CulcBaseElementNormalAtk(attackerCharacter, this.Element, hitData.elemAtk);
					this.ElementAttack = this.CalcElementAttackForMonster(this.ElementAttack, this.Element, attackerCharacter);
				}
			}
			else if (placementObject != null)
			{
				// Placement objects take element from their own lookup. Against a plain Monster
				// (not a summons), a special monster attack multiplies the damage percentage by
				// its value.
				this.Element = placementObject.GetElement(hitData, 0 != hitData.elem);
				this.ElementAttack = placementObject.GetElementAttack(hitData, 0 != hitData.elem);
				Monster monster = this.Defencer as Monster;
				SummonsMonster summonsMonster = this.Defencer as SummonsMonster;
				if (monster != null && summonsMonster == null && placementObject.IsSpecialMonsterAttack() && placementObject.GetSpecialMonsterAttackValue() > 0)
				{
					int? num8 = damageValue;
					int? num9;
					if (num8 == null)
					{
						num9 = null;
					}
					else
					{
						num9 = new int?(num8.Value * placementObject.GetSpecialMonsterAttackValue());
					}
					damageValue = num9;
				}
			}
		}
		// Efficacy, effects and weak/resist run after the element and weapon attribute are chosen
		// and before damage is computed.
		this.SetupHitEfficacyWithSkill();
		this.SetupHitEffect();
		this.SetupWeakResist(character);
		if (character != null && hitData != null)
		{
			this.SetPreStatusDamageAmp(character, hitData);
		}
		if (!isAllUnitActionSkill)
		{
			damageUpRate += attack.GetActionUpRate();
			damageUpRate += this.GetDamageUpRate(hitData, player, character, isSkillID, attack);
		}
		this.DamageValue = this.CalculateDamage(attack, defence, hitData, damageValue, damageUpRate, criticalDamageUpRate);
		this.ElementDamageValue = (int)this.CalculateElementDamage(attack, defence);
		// Runs last so that enemy-versus-enemy scaling applies to the finished values.
		this.ApplyEnemyDamageRate(character, attackerCharacter);
	}

	/// <summary>
	/// Scales damage between two non-user enemies. A non-third-force attacker with a positive rate
	/// uses its own rate. A third-force attacker uses its own rate whatever the value. Otherwise a
	/// third-force defender's rate applies, and in any other case nothing changes. Example: rate 50
	/// turns 400 into 200.
	/// </summary>
	private void ApplyEnemyDamageRate(Character defender, Character attacker)
	{
		if (defender == attacker)
		{
			return;
		}
		if (this.IsBlockTypePerfect)
		{
			return;
		}
		if (defender == null || !defender.IsEnemy())
		{
			return;
		}
		if (attacker == null || !attacker.IsEnemy())
		{
			return;
		}
		if (InGameDefines.IsUserTeam(attacker.TeamID) || InGameDefines.IsUserTeam(defender.TeamID))
		{
			return;
		}
		bool isAttackerThirdForce = InGameDefines.IsThirdForceTeam(attacker.TeamID);
		bool isDefenderThirdForce = InGameDefines.IsThirdForceTeam(defender.TeamID);
		int attackerDamageRate = (int)attacker.stageEnemyData.param.enemyDamageRate;
		int defenderDamageRate = (int)defender.stageEnemyData.param.enemyDamageRate;
		int damageRate;
		if (!isAttackerThirdForce && attackerDamageRate > 0)
		{
			damageRate = attackerDamageRate;
		}
		else if (isAttackerThirdForce)
		{
			damageRate = attackerDamageRate;
		}
		else
		{
			if (!isDefenderThirdForce)
			{
				return;
			}
			damageRate = defenderDamageRate;
		}
		this.DamageValue = Util.Ftoi((float)this.DamageValue * ((float)damageRate / 100f));
		this.ElementDamageValue = Util.Ftoi((float)this.ElementDamageValue * (float)damageRate / 100f);
	}

	/// <summary>
	/// Resets both action-effect rates each setup, then sets one from hitData's Num0 percent when
	/// the effect matches.
	/// </summary>
	private void SetupActionEffect(AttackTable.HitData hitData)
	{
		this.KillerBoostRate = 0f;
		this.weaponWeakPointKillerRate = 0f;
		if (hitData == null)
		{
			return;
		}
		switch (hitData.effect)
		{
		case (int)Refer.Status.WeaponWeakPointKiller:
			this.weaponWeakPointKillerRate = (float)hitData.Num0 * 0.01f;
			break;
		case (int)Refer.Status.KillerBoost:
			this.KillerBoostRate = (float)hitData.Num0 * 0.01f;
			break;
		}
	}

	/// <summary>
	/// Extra damage rate from the hit's own effect, with attack.SoulBoostDamageUpRate always added.
	/// hitData must be non-null.
	/// </summary>
	private float GetDamageUpRateWithSkillEffect(AttackTable.HitData hitData, AttackCollision.Attack attack, Player attackPlayer)
	{
		float rate = 0f;
		float percent = 0.01f;
		switch (hitData.effect)
		{
		case (int)Refer.Status.AttackDependOnMAXHP:
		{
			// The rate scales with attacker max HP between num2 and num1. With num2 1000, num1
			// 5000 and MaxHp 3000 the factor is 0.5, so num0 40 gives 0.2.
			float hpFactor = Mathf.Clamp01((float)(this.Attacker.MaxHp - hitData.num2) / (float)(hitData.num1 - hitData.num2));
			rate += (float)hitData.num0 * percent * hpFactor;
			break;
		}
		case (int)Refer.Status.ChainDamage:
		{
			// Num0 percent for each chained hit recorded on the attack.
			float chainRate = (float)hitData.Num0 * percent * (float)attack.ChainDamageNum;
			rate += chainRate;
			break;
		}
		// Applies only when the reserved element count for num0 is 0.
		case (int)Refer.Status.UseReserverElement:
			if (attackPlayer != null && attackPlayer.GetReserverElement(hitData.num0) == 0)
			{
				rate += (float)hitData.num1 * percent;
			}
			break;
		case (int)Refer.Status.RevengeAttack:
			// Grows as the attacker loses HP: at 30% HP with Num0 50 this gives 0.35.
			rate += (1f - this.Attacker.HpRate) * (float)hitData.Num0 * percent;
			break;
		case (int)Refer.Status.BuffNumActUp:
		{
			// num0 is in tenths of a percent per active added status, up to num2 statuses. num0 50
			// with 3 statuses gives 150 × 0.001 = 0.15.
			int addStatusValue = hitData.num0 * Mathf.Min(hitData.num2, attackPlayer.GetAddStatusCount());
			addStatusValue = Mathf.Max(0, addStatusValue);
			rate += (float)addStatusValue * 0.1f * percent;
			break;
		}
		}
		return rate + attack.SoulBoostDamageUpRate;
	}

	/// <summary>
	/// Splits both values evenly across divisionNum targets with truncation; 1000 over 3 gives 333
	/// each.
	/// </summary>
	public void ApplyDivergenceDamage(int divisionNum)
	{
		this.DamageValue = (int)this.DivergenceDamageValue((long)this.DamageValue, divisionNum);
		this.ElementDamageValue = (int)this.DivergenceDamageValue((long)this.ElementDamageValue, divisionNum);
	}

	/// <summary>
	/// A count below 1 leaves the value unchanged, so division by zero cannot happen.
	/// </summary>
	private long DivergenceDamageValue(long damageValue, int divisionNum)
	{
		if (divisionNum < 1)
		{
			return damageValue;
		}
		return damageValue / (long)divisionNum;
	}

	/// <summary>
	/// Multiplies both values by num0 percent per simultaneous attacker, capped at num1. Example:
	/// 100 with 3 attackers at 60 gives 180. A count below 1 changes nothing.
	/// </summary>
	public void ApplySimultaneousAtkDamage(int simNum, AttackTable.HitData hitData)
	{
		if (simNum < 1)
		{
			return;
		}
		if (simNum >= hitData.num1)
		{
			simNum = hitData.num1;
		}
		float rate = (float)hitData.num0 * 0.01f;
		this.DamageValue = (int)((float)this.DamageValue * (float)simNum * rate);
		this.ElementDamageValue = (int)((float)this.ElementDamageValue * (float)simNum * rate);
	}

	/// <summary>
	/// A nonzero attribute on the hit overrides the attacker's weapon attribute.
	/// </summary>
	private Refer.WeaponAttribute GetActionWeaponAttribute(int attribute, Refer.WeaponAttribute attackerEquipWeaponAttribute)
	{
		Refer.WeaponAttribute result = Refer.WeaponAttribute.None;
		if (attribute != 0)
		{
			result = (Refer.WeaponAttribute)attribute;
		}
		else
		{
			result = attackerEquipWeaponAttribute;
		}
		return result;
	}

	/// <summary>
	/// Copies an already computed result into this instance field by field, rebuilding the block
	/// type with no owner. weakResist is cast straight to the enum.
	/// </summary>
	public void Setup(int damageValue, Refer.ElementType element, int elementDamageValue, Vector3 attackerPosition, StageObject attacker, int skillId, int drainSkillId, string hitObjName, DamageData.Efficacy hitEfficacy, int hitEffect, int hitId, SoundManager.SE hitSE, int guardStgObjId, bool isCritical, bool isGuard, bool isProjectileWeapon, bool isBow, bool isBackAttack, bool isSlipDamage, bool isDestruct, bool isForcedCutSpAdd, int hitNum, bool isInstantDeath, DamageFontBase.ColorType fontColorType, float distance, bool isShield, bool isJustGurd, bool isShieldBreak, int shieldValue, int shieldTotalDamage, int shieldLevel, bool isBarrier, bool isIgnoreDamage, bool isLongRange, bool isDistanceAttenator, int raceKillerGroupId, int raceKillerSecondGroupId, bool isChanging, bool isAbsoluteDamage, bool isFixDamage, bool isFixDamageBarrier, float killerBoostRate, int chainCount, Refer.BlockType blockType, bool isParry, Refer.WeaponAttribute attackerWeaponAttribute, bool isInvalidNormalDamage, bool isRollOver, int limitDamageValue, int limitDamageUpRate, int hpRateDamageValue, bool isHpRateDamage, int elementAbsorptValue, int weakResist, bool isMuteHitSE, bool isIgnoreDamageCut)
	{
		this.DamageValue = damageValue;
		this.Element = element;
		this.ElementDamageValue = elementDamageValue;
		this.AttackerPosition = attackerPosition;
		this.Attacker = attacker;
		this.SkillId = skillId;
		this.DrainSkillId = drainSkillId;
		this.HitObjName = hitObjName;
		this.HitEfficacy = hitEfficacy;
		this.HitEffect = hitEffect;
		this.HitId = hitId;
		this.HitSE = hitSE;
		this.GuardStgObjId = guardStgObjId;
		this.IsCritical = isCritical;
		this.IsGuard = isGuard;
		this.IsProjectileWeapon = isProjectileWeapon;
		this.IsBow = isBow;
		this.IsBackAttack = isBackAttack;
		this.IsSlipDamage = isSlipDamage;
		this.IsDestruct = isDestruct;
		this.IsForcedCutSpAdd = isForcedCutSpAdd;
		this.IsBarrier = isBarrier;
		this.IsIgnoreDamage = isIgnoreDamage;
		this.IsLongRange = isLongRange;
		this.IsDistanceAttenator = isDistanceAttenator;
		this.FontColorType = fontColorType;
		this.HitNum = hitNum;
		this.IsInstantDeath = isInstantDeath;
		this.Distance = distance;
		this.IsShield = isShield;
		this.IsJustGurd = isJustGurd;
		this.IsShieldBreak = isShieldBreak;
		this.ShieldValue = shieldValue;
		this.ShieldTotalDamage = shieldTotalDamage;
		this.ShieldLevel = shieldLevel;
		this.RaceKillerGroupId = raceKillerGroupId;
		this.RaceKillerSecondGroupId = raceKillerSecondGroupId;
		this.IsChanging = isChanging;
		this.IsAbsoluteDamage = isAbsoluteDamage;
		this.IsFixDamage = isFixDamage;
		this.IsFixDamageBarrier = isFixDamageBarrier;
		this.KillerBoostRate = killerBoostRate;
		this.ChainCount = chainCount;
		this.blockType = BlockType.Create(blockType, null);
		this.IsParry = isParry;
		this.AttackerWeaponAttribute = attackerWeaponAttribute;
		this.IsInvalidNormalDamage = isInvalidNormalDamage;
		this.IsRollOver = isRollOver;
		this.LimitDamageValue = limitDamageValue;
		this.LimitDamageUpRate = limitDamageUpRate;
		this.HpRateDamageValue = hpRateDamageValue;
		this.IsHpRateDamage = isHpRateDamage;
		this.ElementAbsorptValue = elementAbsorptValue;
		this.WeakResist = (DamageData.WeakResistType)weakResist;
		this.IsMuteHitSE = isMuteHitSE;
		this.IsIgnoreDamageCut = isIgnoreDamageCut;
	}

	/// <summary>
	/// Always reports a hit; the arguments are not read.
	/// </summary>
	public static bool IsHit(int baseHit, int baseAgi)
	{
		return true;
	}

	/// <summary>
	/// The defender's block value for the given attribute. None maps to the monster block, and
	/// unknown attributes give 0. Requires SetParameter to have set the block table.
	/// </summary>
	protected int GetGuardValue(Refer.WeaponAttribute weaponAttribute)
	{
		Refer.WeaponAttribute result = weaponAttribute;
		switch (result)
		{
		case Refer.WeaponAttribute.Slash:
			return this.defenderWeaponAttributeBlock.SlashBlock;
		case Refer.WeaponAttribute.Beat:
			return this.defenderWeaponAttributeBlock.BeatBlock;
		case Refer.WeaponAttribute.Stab:
			return this.defenderWeaponAttributeBlock.StabBlock;
		case Refer.WeaponAttribute.Magic:
			return this.defenderWeaponAttributeBlock.MagicBlock;
		case Refer.WeaponAttribute.None:
			return this.defenderWeaponAttributeBlock.MonsterBlock;
		}
		return 0;
	}

	/// <summary>
	/// Chooses HitEffect and HitSE in layers: efficacy, then weapon attribute sound, then a
	/// Berserker weapon override, then the critical effect, and finally block-type overrides. Later
	/// layers win, so the order matters. Guard and barrier hits keep the defaults.
	/// </summary>
	public void SetupHitEffect()
	{
		this.HitEffect = 3;
		this.HitSE = SoundManager.SE.None;
		if (this.IsGuard || this.IsBarrier)
		{
			return;
		}
		// Each efficacy maps to its own effect id.
		if (this.HitEfficacy == DamageData.Efficacy.Excellent)
		{
			this.HitEffect = 10;
		}
		else if (this.HitEfficacy == DamageData.Efficacy.Great)
		{
			this.HitEffect = 4;
		}
		else if (this.HitEfficacy == DamageData.Efficacy.Normal)
		{
			this.HitEffect = 3;
		}
		else
		{
			this.HitEffect = 9;
		}
		// Excellent or Great picks the large sound, Bad the ineffective sound, and Normal the
		// small one. Attributes outside the four named give the generic damage sound.
		Refer.WeaponAttribute attackerWeaponAttribute = this.AttackerWeaponAttribute;
		switch (attackerWeaponAttribute)
		{
		case Refer.WeaponAttribute.Slash:
			this.HitSE = SoundManager.SE.sword_hit_small;
			if (this.HitEfficacy == DamageData.Efficacy.Excellent || this.HitEfficacy == DamageData.Efficacy.Great)
			{
				this.HitSE = SoundManager.SE.sword_hit_large;
			}
			else if (this.HitEfficacy == DamageData.Efficacy.Bad)
			{
				this.HitSE = SoundManager.SE.ineffective;
			}
			break;
		case Refer.WeaponAttribute.Beat:
			this.HitSE = SoundManager.SE.hammer_hit_small;
			if (this.HitEfficacy == DamageData.Efficacy.Excellent || this.HitEfficacy == DamageData.Efficacy.Great)
			{
				this.HitSE = SoundManager.SE.hammer_hit_large;
			}
			else if (this.HitEfficacy == DamageData.Efficacy.Bad)
			{
				this.HitSE = SoundManager.SE.ineffective;
			}
			break;
		case Refer.WeaponAttribute.Stab:
			this.HitSE = SoundManager.SE.lance_hit_small;
			if (this.HitEfficacy == DamageData.Efficacy.Excellent || this.HitEfficacy == DamageData.Efficacy.Great)
			{
				this.HitSE = SoundManager.SE.lance_hit_large;
			}
			else if (this.HitEfficacy == DamageData.Efficacy.Bad)
			{
				this.HitSE = SoundManager.SE.ineffective;
			}
			break;
		case Refer.WeaponAttribute.Magic:
			this.HitSE = SoundManager.SE.magic_hit_small;
			if (this.HitEfficacy == DamageData.Efficacy.Excellent || this.HitEfficacy == DamageData.Efficacy.Great)
			{
				this.HitSE = SoundManager.SE.magic_hit_large;
			}
			else if (this.HitEfficacy == DamageData.Efficacy.Bad)
			{
				this.HitSE = SoundManager.SE.ineffective;
			}
			break;
		default:
			this.HitSE = SoundManager.SE.damage;
			break;
		}
		Character character = this.Attacker as Character;
		if (character != null && character.EquipWeapon != null)
		{
			Refer.WeaponType type = character.EquipWeapon.type;
			if (type == Refer.WeaponType.Berserker)
			{
				this.HitSE = SoundManager.SE.berserker_hit_small;
				if (this.HitEfficacy == DamageData.Efficacy.Excellent || this.HitEfficacy == DamageData.Efficacy.Great)
				{
					this.HitSE = SoundManager.SE.berserker_hit_large;
				}
				else if (this.HitEfficacy == DamageData.Efficacy.Bad)
				{
					this.HitSE = SoundManager.SE.ineffective;
				}
			}
		}
		// Criticals with a weapon attribute replace the efficacy effect.
		if (this.AttackerWeaponAttribute != Refer.WeaponAttribute.None && this.IsCritical)
		{
			this.HitEffect = 241;
		}
		// The block type overrides the sound when it returns something other than None, and the
		// effect when it returns a nonzero id.
		SoundManager.SE hitSE = this.BlockType.GetHitSE(this);
		if (hitSE != SoundManager.SE.None)
		{
			this.HitSE = hitSE;
		}
		int hitEffect = this.BlockType.GetHitEffect(this);
		if (hitEffect != 0)
		{
			this.HitEffect = hitEffect;
		}
	}

	private void SetupElementalEffect(Character diffence_character)
	{
		if (diffence_character == null)
		{
			return;
		}
	}

	/// <summary>
	/// Convenience overloads: this one uses the parent's transform, and the next one uses this
	/// hit's Element.
	/// </summary>
	public DamageFont PlayHitEffect(int value, int elementDamageValue, Vector3 fontStartPosition, Vector3 attackerPosition, StageObject parent, bool isDispFont, DamageData.VictimInfo victimInfo)
	{
		return this.PlayHitEffect(value, elementDamageValue, fontStartPosition, attackerPosition, parent.myTransform, isDispFont, victimInfo);
	}

	public DamageFont PlayHitEffect(int value, int elementDamageValue, Vector3 fontStartPosition, Vector3 attackerPosition, Transform parentTransform, bool isDispFont, DamageData.VictimInfo victimInfo)
	{
		return this.PlayHitEffect(value, elementDamageValue, fontStartPosition, attackerPosition, parentTransform, this.Element, isDispFont, victimInfo);
	}

	/// <summary>
	/// Spawns the hit effect, plays the sound and draws damage or guard text. The effect is spawned
	/// before the low-multi and show-damage checks, so it appears even when sound and text are
	/// suppressed.
	/// </summary>
	public DamageFont PlayHitEffect(int value, int elementDamageValue, Vector3 fontStartPosition, Vector3 attackerPosition, Transform parentTransform, Refer.ElementType element, bool isDispFont, DamageData.VictimInfo victimInfo)
	{
		if (Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll && this.HitEffect > 0)
		{
			Singleton<EffectManager>.I.Create(this.HitEffect, parentTransform);
		}
		if (Singleton<InGameManager>.I.IsLowMultiMode(this.Attacker))
		{
			return null;
		}
		if (!Singleton<InGameManager>.I.IsShowDamage(this.Attacker))
		{
			return null;
		}
		// A shield break puts its effect on the guarding player when the parent is a Player, and
		// otherwise on the parent. It sets the break sound. Shield or barrier hits use the shield
		// sound, and damage barriers mute the sound.
		if (this.IsShieldBreak)
		{
			Player component = parentTransform.gameObject.GetComponent<Player>();
			if (component != null)
			{
				Player guardPlayer = component.GetGuardPlayer(this);
				Singleton<EffectManager>.I.Create(this.shieldBreakEffectId, guardPlayer.myTransform);
			}
			else
			{
				Singleton<EffectManager>.I.Create(this.shieldBreakEffectId, parentTransform);
			}
			this.HitSE = SoundManager.SE.shield_break;
		}
		else if (this.IsShield || this.IsBarrier)
		{
			this.HitSE = SoundManager.SE.shield;
		}
		else if (this.IsFixDamageBarrier)
		{
			this.HitSE = SoundManager.SE.None;
		}
		// A guard swaps in the guard sound only when some sound was already chosen and not muted.
		if (!this.IsMuteHitSE && this.HitSE != SoundManager.SE.None)
		{
			if (this.IsGuard)
			{
				this.HitSE = SoundManager.SE.guard;
			}
			Singleton<SoundManager>.I.Play(this.HitSE, false, 0f);
		}
		if (!isDispFont || this.IsIgnoreDamage)
		{
			return null;
		}
		DamageFont result = null;
		if (this.IsGuard)
		{
			// The guard text is borrowed from the object cache. Its position is found by
			// projecting the parent through the 3D camera to screen and back through the 2D
			// camera, with z fixed at -0.05.
			CachedObject cachedObject = Singleton<CachedObjectManager>.I.BorrowObject(Resources.Load("Common/Prefabs/GuardFont") as GameObject);
			GameObject guardFont = cachedObject.gameObject;
			guardFont.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;
			Vector3 position = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(parentTransform.position));
			position.z = -0.05f;
			guardFont.transform.position = position;
		}
		else
		{
			if (this.IsBarrier)
			{
				return null;
			}
			// Critical text is drawn separately unless the config aggregates critical damage, and
			// efficacy is raised to Excellent so the damage text shows the strongest style.
			if (this.IsCritical)
			{
				this.HitEfficacy = DamageData.Efficacy.Excellent;
			}
			if (this.IsCritical && !Singleton<GlobalDataManager>.I.m_Config.doAggregateCriticalDamage)
			{
				Singleton<InGameManager>.I.InGameUI.DrawCriticalText(fontStartPosition, victimInfo.height);
			}
			if (this.WeakResist != DamageData.WeakResistType.None)
			{
				Singleton<InGameManager>.I.InGameUI.DrawWeakResistText(fontStartPosition, this.GetWeakRegistFontPosY(), this.WeakResist, this.AttackerWeaponAttribute);
			}
			Singleton<InGameManager>.I.InGameUI.DrawDamageText(value, this.FontColorType, elementDamageValue, element, fontStartPosition, attackerPosition, this.HitEfficacy, victimInfo, this.GetAttackerTeamId());
		}
		return result;
	}

	/// <summary>
	/// The vertical offset for weak/resist text moves down as the field camera's distance rate
	/// grows: rate 1 gives -1.9.
	/// </summary>
	public float GetWeakRegistFontPosY()
	{
		return -0.8f - 1.1f * Singleton<InGameManager>.I.FieldCamera.GetDistanceRate();
	}

	/// <summary>
	/// Percentage of element attack that gets through: 100 minus (the defender's element block plus
	/// any all-element-down debuff value). An invalidated element gives 0. Results below -100 are
	/// clamped to -100. Example: block 30 gives 70; block 130 gives -30, which makes element damage
	/// negative.
	/// </summary>
	private int GetDefenseElementAttributeCorrection(Refer.ElementType type, StageObject.Defence defence)
	{
		int correction = 0;
		int allElementDown = 0;
		Character character = defence.defencer as Character;
		if (character != null)
		{
			CharacterStatusDebuffAllElementDown characterStatusDebuffAllElementDown = character.GetStatus(Refer.Status.DebuffAllElementDown) as CharacterStatusDebuffAllElementDown;
			if (characterStatusDebuffAllElementDown != null)
			{
				allElementDown = characterStatusDebuffAllElementDown.GetValue();
			}
		}
		switch (type)
		{
		case Refer.ElementType.None:
			correction = 0;
			break;
		case Refer.ElementType.Fire:
			if (this.elementInvalid.IsFireInvalid)
			{
				correction = 0;
			}
			else
			{
				correction = 100 - (this.defenderAttributeBlock.FireBlock + allElementDown);
			}
			break;
		case Refer.ElementType.Water:
			if (this.elementInvalid.IsWaterInvalid)
			{
				correction = 0;
			}
			else
			{
				correction = 100 - (this.defenderAttributeBlock.WaterBlock + allElementDown);
			}
			break;
		case Refer.ElementType.Thunder:
			if (this.elementInvalid.IsThunderInvalid)
			{
				correction = 0;
			}
			else
			{
				correction = 100 - (this.defenderAttributeBlock.ThunderBlock + allElementDown);
			}
			break;
		case Refer.ElementType.Dark:
			if (this.elementInvalid.IsDarkInvalid)
			{
				correction = 0;
			}
			else
			{
				correction = 100 - (this.defenderAttributeBlock.DarkBlock + allElementDown);
			}
			break;
		case Refer.ElementType.Light:
			if (this.elementInvalid.IsLightInvalid)
			{
				correction = 0;
			}
			else
			{
				correction = 100 - (this.defenderAttributeBlock.LightBlock + allElementDown);
			}
			break;
		}
		// With a Character defender, 0 to 99 records resistance advice and a negative value
		// records absorption advice. The advice is recorded before the clamp.
		if (character != null)
		{
			if (0 <= correction && correction < 100)
			{
				character.UpdateMonsterAdvice(MonsterAdvice.ConditionCategory.ResistElement, null);
			}
			else if (correction < 0)
			{
				character.UpdateMonsterAdvice(MonsterAdvice.ConditionCategory.AbsorptElement, null);
			}
		}
		if (correction < -100)
		{
			correction = -100;
		}
		return correction;
	}

	/// <summary>
	/// Weapon attribute correction as a fraction. A weakness (positive) is reduced by a
	/// weak-block-down debuff and raised by the weapon weak-point killer rate. A resistance
	/// (negative) records advice on the defender.
	/// </summary>
	private float GetNormalDamageAttributeCorrection(StageObject.Defence defence)
	{
		float weaponAttributeCorrection = this.GetWeaponAttributeCorrection(defence, this.defenderWeaponAttributeBlock);
		Character character = defence.defencer as Character;
		if (weaponAttributeCorrection > 0f)
		{
			if (character != null)
			{
				CharacterStatusDebuffWeakBlockDown characterStatusDebuffWeakBlockDown = character.GetStatus(Refer.Status.DebuffWeakBlockDown) as CharacterStatusDebuffWeakBlockDown;
				if (characterStatusDebuffWeakBlockDown != null)
				{
					weaponAttributeCorrection -= characterStatusDebuffWeakBlockDown.GetRate();
				}
			}
			if (this.weaponWeakPointKillerRate > 0f)
			{
				weaponAttributeCorrection += this.weaponWeakPointKillerRate;
			}
		}
		else if (weaponAttributeCorrection < 0f && character != null)
		{
			character.UpdateMonsterAdvice(MonsterAdvice.ConditionCategory.ResistType, null);
		}
		return weaponAttributeCorrection;
	}

	/// <summary>
	/// Minus the defender's block for the attacker's weapon attribute, over 100. Block -50 gives
	/// +0.5 and block 20 gives -0.2. Unlisted attributes give 0.
	/// </summary>
	public float GetWeaponAttributeCorrection(StageObject.Defence defence, WeaponAttributeBlock attributeBlock)
	{
		float result = 0f;
		switch (this.AttackerWeaponAttribute)
		{
		case Refer.WeaponAttribute.None:
			result = -((float)attributeBlock.MonsterBlock / 100f);
			break;
		case Refer.WeaponAttribute.Slash:
			result = -((float)attributeBlock.SlashBlock / 100f);
			break;
		case Refer.WeaponAttribute.Beat:
			result = -((float)attributeBlock.BeatBlock / 100f);
			break;
		case Refer.WeaponAttribute.Stab:
			result = -((float)attributeBlock.StabBlock / 100f);
			break;
		case Refer.WeaponAttribute.Magic:
			result = -((float)attributeBlock.MagicBlock / 100f);
			break;
		}
		return result;
	}

	/// <summary>
	/// Enemy attackers never get skill buff rates. Destruct hits get them only against enemy
	/// defenders. hitData must be non-null.
	/// </summary>
	private bool CanAddBuffRate(StageObject attacker, AttackTable.HitData hitData, StageObject.Defence defence)
	{
		Character attackerCharacter = attacker as Character;
		if (attackerCharacter != null && attackerCharacter.IsEnemy())
		{
			return false;
		}
		Refer.Status effect = (Refer.Status)hitData.effect;
		if (effect == Refer.Status.Destruct)
		{
			Character character = defence.defencer as Character;
			return character != null && character.IsEnemy();
		}
		return true;
	}

	/// <summary>
	/// Situational up-rates shared by both paths: giant killer, back attack, revenge, same-enemy
	/// chain, and for action skills the used-SP bonus. Each is computed with its normal-damage
	/// variant.
	/// </summary>
	private float GetDamageUpRate(AttackTable.HitData hitData, Player attacker, Character defencer, bool isActionSkill, AttackCollision.Attack attack)
	{
		float rate = 0f;
		rate += this.GetEnemySizeDamageUpRate(hitData, defencer, false);
		rate += this.GetBackAttackDamageUpRate(hitData, defencer, false);
		rate += this.GetRevengeDamageUpRate(hitData, attacker, defencer, false);
		rate += this.GetSameEnemyChainDamageUpRate(hitData, attacker, defencer, false);
		if (isActionSkill)
		{
			for (int i = 0; i < attacker.GetSkillDamageUpByUsedSpParams.Count; i++)
			{
				rate += attacker.GetSkillDamageUpByUsedSpParams[i].GetSkillDamageUpRateByUsedSp(attack.UsedSpBySkill);
			}
		}
		return rate;
	}

	/// <summary>
	/// Absolute element attack for an action skill in the standard path. The rate bonus is taken
	/// from the incoming value, while the fixed bonuses are added before the rate multipliers
	/// compound. Example: 100 with +20 fixed, +0.1 rate and a 0.3 added rate gives 120, then 132,
	/// then 132 + 30 = 162.
	/// </summary>
	private int CalcElemetAttackForActionSkill(int elementAttack, int element, Player attackerPlayer, StageObject.Defence defence, bool IsCritical, AttackTable.HitData hitData, AttackCollision.Attack attack)
	{
		int rateBonus = Util.Ftoi((float)elementAttack * this.GetAddElementRate(element, attackerPlayer, defence, IsCritical, false, hitData, attack));
		int upElementAttack = elementAttack + attackerPlayer.GetElementActionSkillUpFixed(element);
		upElementAttack += attackerPlayer.GetElementUpFixed(element);
		InGameLeaderSkill validLeaderSkill = attackerPlayer.GetValidLeaderSkill();
		if (validLeaderSkill != null)
		{
			upElementAttack += validLeaderSkill.GetElementActionSkillUpFixed(attackerPlayer.EquipWeapon.type, element);
			upElementAttack += validLeaderSkill.GetElementUpFixed(attackerPlayer.EquipWeapon.type, element);
		}
		upElementAttack += attackerPlayer.GetElementActionSkillUpRateValue(upElementAttack, element);
		upElementAttack += Util.Ftoi((float)upElementAttack * attackerPlayer.GetElementUpRate(element));
		if (validLeaderSkill != null)
		{
			upElementAttack += Util.Ftoi((float)upElementAttack * validLeaderSkill.GetElementActionSkillUpRate(attackerPlayer.EquipWeapon.type, element));
			upElementAttack += Util.Ftoi((float)upElementAttack * validLeaderSkill.GetElementUpRate(attackerPlayer.EquipWeapon.type, element, attackerPlayer.unit.Card.TribeTypes));
		}
		return upElementAttack + rateBonus;
	}

	/// <summary>
	/// Additive-rate counterpart used by the advanced path; GetElemetAttackForActionSkillValue
	/// supplies the fixed part.
	/// </summary>
	private float GetElemetAttackForActionSkillRate(int element, Player attackerPlayer, StageObject.Defence defence, bool IsCritical, AttackTable.HitData hitData, AttackCollision.Attack attack)
	{
		float rate = 0f;
		rate += this.GetAddElementRate(element, attackerPlayer, defence, IsCritical, false, hitData, attack);
		rate += attackerPlayer.GetElementActionSkillUpRate(element);
		rate += attackerPlayer.GetElementUpRate(element);
		InGameLeaderSkill validLeaderSkill = attackerPlayer.GetValidLeaderSkill();
		if (validLeaderSkill != null)
		{
			rate += validLeaderSkill.GetElementActionSkillUpRate(attackerPlayer.EquipWeapon.type, element);
			rate += validLeaderSkill.GetElementUpRate(attackerPlayer.EquipWeapon.type, element, attackerPlayer.unit.Card.TribeTypes);
		}
		return rate;
	}

	private int GetElemetAttackForActionSkillValue(int element, Player attackerPlayer)
	{
		int addValue = 0;
		addValue += attackerPlayer.GetElementActionSkillUpFixed(element);
		addValue += attackerPlayer.GetElementUpFixed(element);
		InGameLeaderSkill validLeaderSkill = attackerPlayer.GetValidLeaderSkill();
		if (validLeaderSkill != null)
		{
			addValue += validLeaderSkill.GetElementActionSkillUpFixed(attackerPlayer.EquipWeapon.type, element);
			addValue += validLeaderSkill.GetElementUpFixed(attackerPlayer.EquipWeapon.type, element);
		}
		return addValue;
	}

	/// <summary>
	/// Extra element rate from action skill effects. It checks for bad statuses named in num1 or
	/// num2, active or recoverable, and for the weak-point killer when num1 is one of the
	/// defender's weak elements. A non-Character defender gives 0.
	/// </summary>
	private float CalcElemetAttackForActionSkillHit(StageObject.Defence defence, AttackTable.HitData hitData)
	{
		Character target = defence.defencer as Character;
		if (target == null)
		{
			return 0f;
		}
		float rate = 0f;
		if (hitData.effect == (int)Refer.Status.ElementDamageUpToBadStatus || hitData.effect == (int)Refer.Status.StatusKillerRevised)
		{
			Func<int, bool> func = (int index) => target.GetStatusByRealStatusId((Refer.Status)index) != null || target.IsEnableStatusRecovery(index);
			if (func(hitData.num1) || func(hitData.num2))
			{
				rate += (float)hitData.num0 * 0.01f;
			}
		}
		if (hitData.effect == (int)Refer.Status.ElementWeakPointKiller && InGameUtility.GetWeakPointElementTypes(defence).FindIndex((Refer.ElementType elementType) => (int)elementType == hitData.num1) != -1)
		{
			rate += (float)hitData.num0 * 0.01f;
		}
		return rate;
	}

	/// <summary>
	/// Normal-attack version of CalcElemetAttackForActionSkill, using the normal fixed and rate
	/// bonuses in the same order.
	/// </summary>
	private int CalcElementAttackForNormal(int elementAttack, int element, Player attackerPlayer, StageObject.Defence defence, bool IsCritical, AttackTable.HitData hitData, AttackCollision.Attack attack)
	{
		int rateBonus = Util.Ftoi((float)elementAttack * this.GetAddElementRate(element, attackerPlayer, defence, IsCritical, true, hitData, attack));
		int upElementAttack = elementAttack + attackerPlayer.GetElementNormalUpFixed(element);
		upElementAttack += attackerPlayer.GetElementUpFixed(element);
		InGameLeaderSkill validLeaderSkill = attackerPlayer.GetValidLeaderSkill();
		if (validLeaderSkill != null)
		{
			upElementAttack += validLeaderSkill.GetElementNormalUpFixed(attackerPlayer.EquipWeapon.type, element);
			upElementAttack += validLeaderSkill.GetElementUpFixed(attackerPlayer.EquipWeapon.type, element);
		}
		upElementAttack += attackerPlayer.GetElementNormalUpRateValue(upElementAttack, element);
		upElementAttack += Util.Ftoi((float)upElementAttack * attackerPlayer.GetElementUpRate(element));
		if (validLeaderSkill != null)
		{
			upElementAttack += Util.Ftoi((float)upElementAttack * validLeaderSkill.GetElementNormalUpRate(attackerPlayer.EquipWeapon.type, element));
			upElementAttack += Util.Ftoi((float)upElementAttack * validLeaderSkill.GetElementUpRate(attackerPlayer.EquipWeapon.type, element, attackerPlayer.unit.Card.TribeTypes));
		}
		return upElementAttack + rateBonus;
	}

	/// <summary>
	/// Additive-rate counterpart for normal attacks in the advanced path.
	/// </summary>
	private float GetElemetAttackForNormalRate(int element, Player attackerPlayer, StageObject.Defence defence, bool IsCritical, AttackTable.HitData hitData, AttackCollision.Attack attack)
	{
		float rate = 0f;
		rate += this.GetAddElementRate(element, attackerPlayer, defence, IsCritical, true, hitData, attack);
		rate += attackerPlayer.GetElementNormalUpRate(element);
		rate += attackerPlayer.GetElementUpRate(element);
		InGameLeaderSkill validLeaderSkill = attackerPlayer.GetValidLeaderSkill();
		if (validLeaderSkill != null)
		{
			rate += validLeaderSkill.GetElementNormalUpRate(attackerPlayer.EquipWeapon.type, element);
			rate += validLeaderSkill.GetElementUpRate(attackerPlayer.EquipWeapon.type, element, attackerPlayer.unit.Card.TribeTypes);
		}
		return rate;
	}

	private int GetElemetAttackForNormalValue(int element, Player attackerPlayer)
	{
		int addValue = 0;
		addValue += attackerPlayer.GetElementNormalUpFixed(element);
		addValue += attackerPlayer.GetElementUpFixed(element);
		InGameLeaderSkill validLeaderSkill = attackerPlayer.GetValidLeaderSkill();
		if (validLeaderSkill != null)
		{
			addValue += validLeaderSkill.GetElementNormalUpFixed(attackerPlayer.EquipWeapon.type, element);
			addValue += validLeaderSkill.GetElementUpFixed(attackerPlayer.EquipWeapon.type, element);
		}
		return addValue;
	}

	/// <summary>
	/// Element rate from every player-side source: critical, charge, passives, conditional
	/// passives, special actions, chain bonuses, leader skill, race killer, terrain and bad-status
	/// killers. Action skills also get skill-hit effects, used-SP bonuses and BuffNumActUp. The
	/// element variants of the situational rates are added last. Requires hitData and attack to be
	/// non-null.
	/// </summary>
	private float GetAddElementRate(int element, Player attackerPlayer, StageObject.Defence defence, bool isCritical, bool isNormal, AttackTable.HitData hitData, AttackCollision.Attack attack)
	{
		if (attackerPlayer == null)
		{
			return 0f;
		}
		float rate = 0f;
		Character character = defence.defencer as Character;
		if (isCritical)
		{
			rate += attackerPlayer.GetElementCriticalDamageUp(element);
		}
		if (attack.IsEnableChargeParamUp())
		{
			rate += attackerPlayer.GetElementChargeUpDamageUp(element);
		}
		if (!isNormal)
		{
			rate += attackerPlayer.GetElementChargeLevelDamageUp(element, attack.ChargeModeValue);
		}
		rate += attackerPlayer.passiveElementUpRate[element];
		for (int i = 0; i < attackerPlayer.passiveSkillStatusRateConditions.Count; i++)
		{
			PassiveSkillStatusRateCondition passiveSkillStatusRateCondition = attackerPlayer.passiveSkillStatusRateConditions[i];
			if (passiveSkillStatusRateCondition.IsEffective(attackerPlayer))
			{
				rate += passiveSkillStatusRateCondition.elementBoostRate[element];
				if (isNormal)
				{
					rate += passiveSkillStatusRateCondition.normalElementDamageUpRate[element];
				}
				else
				{
					rate += passiveSkillStatusRateCondition.actionElementDamageUpRate[element];
				}
			}
		}
		int specialAttackSkillIndex = attackerPlayer.GetSpecialAttackSkillIndex(this.SkillId);
		rate += attackerPlayer.GetSpecialActionElementDamageUpRate(specialAttackSkillIndex);
		if (isNormal && attackerPlayer.GetNormalAtkChainDamageUp != null)
		{
			rate += attackerPlayer.GetNormalAtkChainDamageUp.GetElementDamageUpRate();
		}
		else if (!isNormal && attackerPlayer.GetSkillAtkChainDamageUp != null)
		{
			rate += attackerPlayer.GetSkillAtkChainDamageUp.GetElementDamageUpRate();
		}
		InGameLeaderSkill validLeaderSkill = attackerPlayer.GetValidLeaderSkill();
		if (validLeaderSkill != null)
		{
			rate += validLeaderSkill.GetAddElementUpRate(attackerPlayer);
			rate += validLeaderSkill.GetAdditionalElementUpRate();
			rate += validLeaderSkill.GetTargetEventTypeParamUp(Refer.LeaderSkillCategory.AllElementUp, attackerPlayer.EquipWeapon.type, attackerPlayer.unit.Card.TribeTypes, attackerPlayer.unit.Card.eventType, element);
		}
		rate += this.CalculateRaceKillerElementDamageAddRate(attackerPlayer, defence);
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.terrainEffectData.IsActive)
		{
			rate += Singleton<InGameManager>.I.terrainEffectData.GetElementUpRate((Refer.ElementType)element);
		}
		if (attackerPlayer.HasBadStatusKillerElement && character != null)
		{
			// Collects the index of every active status on the defender, skipping index 0, for the
			// player's element killer calculation.
			int statusCount = (int)Refer.Status.Max;
			List<int> list = new List<int>(4);
			for (int j = 1; j < statusCount && character != null; j++)
			{
				if (character.GetStatus((Refer.Status)j))
				{
					list.Add(j);
				}
			}
			rate += attackerPlayer.CalcBadStatusKillerElementAmp(list);
		}
		if (hitData.effect == (int)Refer.Status.CheckStatusDamageUp)
		{
			CharacterStatus status = attackerPlayer.GetStatus((Refer.Status)hitData.num0);
			if (status != null)
			{
				rate += (float)hitData.Num2 / 100f;
			}
		}
		if (!isNormal)
		{
			rate += this.CalcElemetAttackForActionSkillHit(defence, hitData);
			for (int k = 0; k < attackerPlayer.GetSkillDamageUpByUsedSpParams.Count; k++)
			{
				rate += attackerPlayer.GetSkillDamageUpByUsedSpParams[k].GetSkillElementDamageUpRateByUsedSp(attack.UsedSpBySkill);
			}
			// num1 is in tenths of a percent per added status, up to num2 statuses; num1 30 with 2
			// statuses gives 0.06.
			if (hitData.effect == (int)Refer.Status.BuffNumActUp)
			{
				int addStatusValue = hitData.num1 * Mathf.Min(hitData.num2, attackerPlayer.GetAddStatusCount());
				addStatusValue = Mathf.Max(0, addStatusValue);
				rate += (float)addStatusValue / 1000f;
			}
		}
		rate += this.GetEnemySizeDamageUpRate(hitData, character, true);
		rate += this.GetBackAttackDamageUpRate(hitData, character, true);
		rate += this.GetRevengeDamageUpRate(hitData, attackerPlayer, character, true);
		rate += this.GetSameEnemyChainDamageUpRate(hitData, attackerPlayer, character, true);
		return rate;
	}

	/// <summary>
	/// Monster element attack raised by the terrain rate only; 200 with a rate of 0.1 gives 220.
	/// </summary>
	private int CalcElementAttackForMonster(int elementAttack, Refer.ElementType elementType, Character chara)
	{
		float rate = 0f;
		rate += Singleton<InGameManager>.I.terrainEffectData.GetElementUpRate(elementType);
		return elementAttack + Util.Ftoi((float)elementAttack * rate);
	}

	/// <summary>
	/// Looks up the table hit data for SkillId, the attack at index and HitId. It returns null when
	/// the skill or attack is missing or HitId is out of range. index must lie within the skill's
	/// attackIds.
	/// </summary>
	public AttackTable.HitData GetHitData(int index = 0)
	{
		ActionSkillTable.Data data = null;
		ActionSkillTable.Datas.TryGetValue(this.SkillId, out data);
		if (data == null)
		{
			return null;
		}
		AttackTable.Data attackData = null;
		AttackTable.Datas.TryGetValue(data.attackIds[index], out attackData);
		if (attackData == null)
		{
			return null;
		}
		if (this.HitId >= attackData.hitDatas.Count)
		{
			return null;
		}
		return attackData.hitDatas[this.HitId];
	}

	/// <summary>
	/// True only for a RaceKiller hit by a non-enemy Character against an enemy Character.
	/// </summary>
	public static bool IsAddRaceKillerAS(StageObject attacker, AttackTable.HitData hitData, StageObject.Defence defence)
	{
		if (hitData == null)
		{
			return false;
		}
		Refer.Status effect = (Refer.Status)hitData.effect;
		if (effect != Refer.Status.RaceKiller)
		{
			return false;
		}
		Character attackerCharacter = attacker as Character;
		if (attackerCharacter == null)
		{
			return false;
		}
		if (attackerCharacter.IsEnemy())
		{
			return false;
		}
		if (defence.defencer == null)
		{
			return false;
		}
		Character defenceCharacter = defence.defencer as Character;
		return !(defenceCharacter == null) && defenceCharacter.IsEnemy();
	}

	/// <summary>
	/// Element version of the action-skill race killer rate, reading the group from Num1.
	/// KillerBoostRate is added once if the rate is positive.
	/// </summary>
	private float CalculateRaceKillerElementDamageAddRate(Player attackerPlayer, StageObject.Defence defence)
	{
		if (attackerPlayer == null || attackerPlayer.EquipWeapon == null)
		{
			return 0f;
		}
		Character character = defence.defencer as Character;
		if (character == null)
		{
			return 0f;
		}
		if (!character.Races.Any((int r) => r > 0))
		{
			return 0f;
		}
		float rate = 0f;
		AttackTable.HitData hitData = this.GetHitData(0);
		if (hitData != null && DamageData.IsAddRaceKillerAS(attackerPlayer, hitData, defence))
		{
			rate += attackerPlayer.GetRaceKillerRateAS(character.Races, (int)hitData.Num1);
		}
		if (this.KillerBoostRate > 0f && rate > 0f)
		{
			rate += this.KillerBoostRate;
		}
		return rate;
	}

	/// <summary>
	/// Giant killer rate against enemies taller than Num0 hundredths. The next hit row holds the
	/// step sizes: height per step in Num0, and rate per step in Num1 (normal) or Num2 (element).
	/// Example: base 3.0, quest height 5.0, step 0.5 and 5 per step give 4 × 0.05 = 0.2, capped by
	/// the max. The next row must exist.
	/// </summary>
	public float GetEnemySizeDamageUpRate(AttackTable.HitData hitData, Character enemy, bool IsElement)
	{
		if (enemy == null || !enemy.IsEnemy())
		{
			return 0f;
		}
		if (hitData == null)
		{
			return 0f;
		}
		if (hitData.effect != (int)Refer.Status.GiantKiller && hitData.effect != (int)Refer.Status.SingleGiantKiller)
		{
			return 0f;
		}
		float questHeight = enemy.GetQuestHeight();
		float overHeight = questHeight - (float)hitData.Num0 * 0.01f;
		if (overHeight <= 0f)
		{
			return 0f;
		}
		AttackTable.Data data = AttackTable.Datas[hitData.attackId];
		AttackTable.HitData nextHitData = data.hitDatas[hitData.orderId + 1];
		float heightStep = (float)nextHitData.Num0 * 0.01f;
		float maxRate = 0f;
		float rateStep = 0f;
		if (IsElement)
		{
			maxRate = (float)hitData.Num2 * 0.01f;
			rateStep = (float)nextHitData.Num2 * 0.01f;
		}
		else
		{
			maxRate = (float)hitData.Num1 * 0.01f;
			rateStep = (float)nextHitData.Num1 * 0.01f;
		}
		float steps = overHeight / heightStep;
		float rate = rateStep * steps;
		if (rate > maxRate)
		{
			rate = maxRate;
		}
		if (this.KillerBoostRate > 0f && rate > 0f)
		{
			rate += this.KillerBoostRate;
		}
		return rate;
	}

	/// <summary>
	/// Back-attack bonus only against enemies without a weapon, when CharacterUtility.IsBack says
	/// the attacker is behind. It is Num0 percent for normal damage and Num1 for element damage.
	/// </summary>
	private float GetBackAttackDamageUpRate(AttackTable.HitData hitData, Character enemy, bool IsElement)
	{
		Monster monster = enemy as Monster;
		if (enemy == null || enemy.EquipWeapon != null || !enemy.IsEnemy())
		{
			return 0f;
		}
		if (hitData == null || hitData.effect != (int)Refer.Status.BackAttackDamageUp)
		{
			return 0f;
		}
		float result = 0f;
		if (CharacterUtility.IsBack(this.Attacker, monster))
		{
			result = (float)((!IsElement) ? hitData.Num0 : hitData.Num1) * 0.01f;
		}
		return result;
	}

	/// <summary>
	/// Revenge rate applies when any race in the attacker's LastRevengeRaces matches one of the
	/// enemy's races while the revenge status is active.
	/// </summary>
	private float GetRevengeDamageUpRate(AttackTable.HitData hitData, Player attacker, Character enemy, bool IsElement)
	{
		if (attacker == null || enemy == null || attacker.LastRevengeRaces.Count <= 0)
		{
			return 0f;
		}
		CharacterStatusRevengeDamageUp characterStatusRevengeDamageUp = attacker.GetStatus(Refer.Status.RevengeDamageUp) as CharacterStatusRevengeDamageUp;
		if (characterStatusRevengeDamageUp == null)
		{
			return 0f;
		}
		if (!attacker.LastRevengeRaces.Any((int race) => enemy.Races != null && enemy.Races.Any((int r) => r == race)))
		{
			return 0f;
		}
		return (!IsElement) ? characterStatusRevengeDamageUp.GetNormalRate() : characterStatusRevengeDamageUp.GetElementRate();
	}

	/// <summary>
	/// Chain bonus per hit on the same enemy with the same root skill, capped by statVal1 (normal)
	/// or statVal2 (element). Example: 5 per hit with 4 hits and a cap of 15 gives 0.15. hitData
	/// must be non-null.
	/// </summary>
	private float GetSameEnemyChainDamageUpRate(AttackTable.HitData hitData, Player attacker, Character enemy, bool IsElement)
	{
		if (attacker == null || enemy == null)
		{
			return 0f;
		}
		if (hitData.effect != (int)Refer.Status.SameEnemyChainDamageUp)
		{
			return 0f;
		}
		int stageObjectId = Singleton<StageManager>.I.GetStageObjectId(enemy);
		int rootSkillId = attacker.skillHierarchyMemory.GetRootSkillId(this.SkillId);
		int count = attacker.sameEnemyChain.GetCount(rootSkillId, stageObjectId);
		int ratePerChain = (!IsElement) ? hitData.num0 : hitData.num1;
		int maxRate = (!IsElement) ? hitData.statVal1 : hitData.statVal2;
		return (float)Mathf.Min(ratePerChain * count, maxRate) * 0.01f;
	}

	/// <summary>
	/// Zeroes both values and installs a perfect block, so later IsBlockTypePerfect checks see it.
	/// </summary>
	public void SetPerfect(Character owner)
	{
		this.DamageValue = 0;
		this.ElementDamageValue = 0;
		this.blockType = BlockType.Create(Refer.BlockType.Perfect, owner);
	}

	public bool IsAttackerAdvancedJob()
	{
		return this.Attacker != null && this.Attacker.IsAdvancedJob();
	}

	/// <summary>
	/// The hit effect and sound are chosen from the current state before the ignore and critical
	/// flags change.
	/// </summary>
	public void SetupNoDamageWithEffect()
	{
		this.DamageValue = 0;
		this.ElementDamageValue = 0;
		this.SetupHitEffect();
		this.IsIgnoreDamage = true;
		this.IsCritical = false;
	}

	public void ForceSetAttackerTeamId(int attackerTeamId)
	{
		this.overwriteAttackerTeamId = new int?(attackerTeamId);
	}

	/// <summary>
	/// Destruct hits report -1. Otherwise the forced id replaces the attacker's team id, and a
	/// still negative id falls back to the bad-status attacker's team.
	/// </summary>
	public int GetAttackerTeamId()
	{
		if (this.IsDestruct)
		{
			return -1;
		}
		int result = DamageData.GetAttackerTeamId(this.Attacker);
		if (this.overwriteAttackerTeamId != null)
		{
			result = this.overwriteAttackerTeamId.Value;
		}
		if (result < 0 && this.BadStatusDamageAttacker != null)
		{
			result = this.BadStatusDamageAttacker.TeamID;
		}
		return result;
	}

	/// <summary>
	/// A null attacker gives -1.
	/// </summary>
	public static int GetAttackerTeamId(StageObject attacker)
	{
		return (!(attacker == null)) ? attacker.TeamID : -1;
	}
}
