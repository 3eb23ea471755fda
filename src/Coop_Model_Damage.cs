/*
 * Packs one DamageData hit into a compact packet and rebuilds it on the receiving side. The
 * DamageData constructor copies each integer or enum field into the vals array at the slot named
 * by DamageValueType, and sets one bit of the flags integer per true boolean using DamageFlagType.
 * Position, distance, hit object name and killer boost rate are not integers, so they travel as
 * separate fields. ConvertToDamageData reverses this: it looks up the attacker's stage object id
 * in StageManager, passes every value to DamageData.Setup, then attaches the receiving defender
 * and the sent team id.
 */
using UnityEngine;

public class Coop_Model_Damage : Coop_Model_Base
{
	/// <summary>
	/// Slot indices into vals. Each member's value is its array position, and Max equals the member
	/// count (27), which is the size used for the array. Sender and receiver read slots by these
	/// values, so inserting or reordering a member changes what every later slot means.
	/// </summary>
	private enum DamageValueType : int
	{
		AttackerObjectId = 0,
		AttackSkillId,
		DrainAttackSkillId,
		RaceKillerGroupId,
		RaceKillerSecondGroupId,
		HitId,

		DamageValue,
		Element,
		ElementDamageValue,
		HitEfficacy,
		HitEffect,
		HitSE,
		HitNum,
		FontColorType,
		ShieldValue,
		ChainCount,
		BlockType,

		AttackerWeaponAttribute,
		LimitDamageValue,
		LimitDamageUpRate,
		HpRateDamage,
		ElementAbsorptValue,
		WeakResistType,
		ShieldTotalDamage,
		ShieldLevel,
		GuardStgObjId,
		AttackerTeamId,

		Max,
	}
	/// <summary>
	/// Bit masks for the flags integer. Each boolean of DamageData owns one bit, from bit 0 up to
	/// bit 25. For example, a critical back attack gives 1 | 16 = 17, and ConvertToDamageData tests
	/// each mask with &amp; to get the booleans back.
	/// </summary>
	private enum DamageFlagType : int
	{
		None						= 0,
		IsCritical					= (1 <<  0),
		IsGuard						= (1 <<  1),
		IsProjectileWeapon			= (1 <<  2),
		IsBow						= (1 <<  3),
		IsBackAttack				= (1 <<  4),
		IsSlipDamage				= (1 <<  5),
		IsDestruct					= (1 <<  6),
		IsForcedCutSpAdd			= (1 <<  7),
		IsInstantDeath				= (1 <<  8),
		IsShield					= (1 <<  9),
		IsJustGurd					= (1 << 10),
		IsShieldBreak				= (1 << 11),
		IsBarrier					= (1 << 12),
		IsIgnoreDamage				= (1 << 13),
		IsLongRange					= (1 << 14),
		IsDistanceAttenator			= (1 << 15),
		IsChanging					= (1 << 16),
		IsAbsoluteDamage			= (1 << 17),
		IsParry						= (1 << 18),
		IsInvalidNormalDamage		= (1 << 19),
		IsRollOver					= (1 << 20),
		IsHpRateDamage				= (1 << 21),
		IsFixDamage					= (1 << 22),
		IsFixDamageBarrier			= (1 << 23),
		IsMuteHitSE					= (1 << 24),
		IsIgnoreDamageCut			= (1 << 25),
	}

	/// <summary>
	/// Values that are not integers are kept as their own fields, since vals holds only ints.
	/// </summary>
	public Vector3 AttackerPosition;
	public float Distance;
	public float KillerBoostRate;
	public string HitObjName;
	/// <summary>
	/// Sized to DamageValueType.Max by the DamageData constructor. The parameterless constructor
	/// leaves it null, and ConvertToDamageData indexes it directly, so it must be filled before
	/// conversion.
	/// </summary>
	public int[] vals;
	/// <summary>
	/// Bitwise OR of DamageFlagType masks. Zero means every boolean is false.
	/// </summary>
	public int flags;

	// デフォルトコンストラクタ
	public Coop_Model_Damage()
	{
		// Only the packet type is set here. vals stays null and flags stays zero.
		packet_type = PACKET_TYPE.DAMAGE;
	}

	/// <summary>
	/// Enum fields such as Element, HitEfficacy, HitSE and FontColorType are stored as their
	/// underlying int, and ConvertToDamageData casts them back to the same enum types.
	/// </summary>
	public Coop_Model_Damage(DamageData damage)
	{
		packet_type = PACKET_TYPE.DAMAGE;
		AttackerPosition = damage.AttackerPosition;
		HitObjName = damage.HitObjName;
		Distance = damage.Distance;
		KillerBoostRate = damage.KillerBoostRate;
		vals = new int[(int)DamageValueType.Max];

		vals[(int)DamageValueType.DamageValue] = damage.DamageValue;
		vals[(int)DamageValueType.Element] = (int)damage.Element;
		vals[(int)DamageValueType.ElementDamageValue] = damage.ElementDamageValue;
		// The attacker object is stored as its StageManager id. ConvertToDamageData turns that id
		// back into a StageObject with GetStageObject.
		vals[(int)DamageValueType.AttackerObjectId] = Singleton<StageManager>.I.GetStageObjectId(damage.Attacker);
		vals[(int)DamageValueType.AttackSkillId] = damage.SkillId;
		vals[(int)DamageValueType.DrainAttackSkillId] = damage.DrainSkillId;
		vals[(int)DamageValueType.HitEfficacy] = (int)damage.HitEfficacy;
		vals[(int)DamageValueType.HitEffect] = damage.HitEffect;
		vals[(int)DamageValueType.HitId] = damage.HitId;
		vals[(int)DamageValueType.HitSE] = (int)damage.HitSE;
		vals[(int)DamageValueType.HitNum] = damage.HitNum;
		vals[(int)DamageValueType.FontColorType] = (int)damage.FontColorType;
		vals[(int)DamageValueType.ShieldValue] = damage.ShieldValue;
		vals[(int)DamageValueType.RaceKillerGroupId] = damage.RaceKillerGroupId;
		vals[(int)DamageValueType.RaceKillerSecondGroupId] = damage.RaceKillerSecondGroupId;
		vals[(int)DamageValueType.ChainCount] = damage.ChainCount;
		// Only the Type part of BlockType is stored. It comes back as a bare Refer.BlockType.
		vals[(int)DamageValueType.BlockType] = (int)(damage.BlockType.Type);

		vals[(int)DamageValueType.AttackerWeaponAttribute] = (int)damage.AttackerWeaponAttribute;
		vals[(int)DamageValueType.LimitDamageValue] = damage.LimitDamageValue;
		vals[(int)DamageValueType.LimitDamageUpRate] = damage.LimitDamageUpRate;
		vals[(int)DamageValueType.HpRateDamage] = damage.HpRateDamageValue;
		vals[(int)DamageValueType.ElementAbsorptValue] = damage.ElementAbsorptValue;
		vals[(int)DamageValueType.WeakResistType] = (int)damage.WeakResist;
		vals[(int)DamageValueType.ShieldTotalDamage ] = damage.ShieldTotalDamage;
		vals[(int)DamageValueType.ShieldLevel] = damage.ShieldLevel;
		vals[(int)DamageValueType.GuardStgObjId] = damage.GuardStgObjId;
		// The team id is read through GetAttackerTeamId. On the receiving side it is reapplied
		// with ForceSetAttackerTeamId after Setup.
		vals[(int)DamageValueType.AttackerTeamId] = damage.GetAttackerTeamId();

		// flags starts at zero. Each true boolean ORs in its own bit, and each false one leaves
		// its bit clear.
		if( damage.IsCritical) flags |= (int)DamageFlagType.IsCritical;
		if( damage.IsCritical) flags |= (int)DamageFlagType.IsCritical;
		if( damage.IsGuard) flags |= (int)DamageFlagType.IsGuard;
		if( damage.IsProjectileWeapon) flags |= (int)DamageFlagType.IsProjectileWeapon;
		if( damage.IsBow) flags |= (int)DamageFlagType.IsBow;
		if( damage.IsBackAttack) flags |= (int)DamageFlagType.IsBackAttack;
		if( damage.IsSlipDamage) flags |= (int)DamageFlagType.IsSlipDamage;
		if( damage.IsDestruct) flags |= (int)DamageFlagType.IsDestruct;
		if( damage.IsForcedCutSpAdd) flags |= (int)DamageFlagType.IsForcedCutSpAdd;
		if( damage.IsInstantDeath) flags |= (int)DamageFlagType.IsInstantDeath;
		if( damage.IsShield) flags |= (int)DamageFlagType.IsShield;
		if( damage.IsJustGurd) flags |= (int)DamageFlagType.IsJustGurd;
		if( damage.IsShieldBreak) flags |= (int)DamageFlagType.IsShieldBreak;
		if( damage.IsBarrier) flags |= (int)DamageFlagType.IsBarrier;
		if( damage.IsIgnoreDamage) flags |= (int)DamageFlagType.IsIgnoreDamage;
		if( damage.IsLongRange) flags |= (int)DamageFlagType.IsLongRange;
		if( damage.IsDistanceAttenator) flags |= (int)DamageFlagType.IsDistanceAttenator;
		if( damage.IsChanging) flags |= (int)DamageFlagType.IsChanging;
		if( damage.IsAbsoluteDamage) flags |= (int)DamageFlagType.IsAbsoluteDamage;
		if( damage.IsParry) flags |= (int)DamageFlagType.IsParry;
		if( damage.IsInvalidNormalDamage) flags |= (int)DamageFlagType.IsInvalidNormalDamage;
		if( damage.IsRollOver) flags |= (int)DamageFlagType.IsRollOver;
		if( damage.IsHpRateDamage) flags |= (int)DamageFlagType.IsHpRateDamage;
		if( damage.IsFixDamage) flags |= (int)DamageFlagType.IsFixDamage;
		if( damage.IsFixDamageBarrier) flags |= (int)DamageFlagType.IsFixDamageBarrier;
		if( damage.IsMuteHitSE ) flags |= (int)DamageFlagType.IsMuteHitSE;
		if( damage.IsIgnoreDamageCut ) flags |= (int)DamageFlagType.IsIgnoreDamageCut;

	}

	/// <summary>
	/// Rebuilds a DamageData from the packet. Each flag argument is (flags &amp; mask) != 0, and
	/// each enum argument is cast back from its int slot. The StageObject passed in is not part of
	/// the packet; it becomes ReceivedDefencer.
	/// </summary>
	public DamageData ConvertToDamageData( StageObject receivedDefencer )
	{
		DamageData ret = new DamageData();
		// Arguments follow Setup's parameter order, not the DamageValueType order. A change to
		// Setup's parameters has to be matched here by position.
		ret.Setup(
			vals[(int)DamageValueType.DamageValue],
			(Refer.ElementType)vals[(int)DamageValueType.Element],
			vals[(int)DamageValueType.ElementDamageValue],
			AttackerPosition,
			Singleton<StageManager>.I.GetStageObject(vals[(int)DamageValueType.AttackerObjectId]),
			vals[(int)DamageValueType.AttackSkillId],
			vals[(int)DamageValueType.DrainAttackSkillId],
			HitObjName,
			(DamageData.Efficacy)vals[(int)DamageValueType.HitEfficacy],
			vals[(int)DamageValueType.HitEffect],
			vals[(int)DamageValueType.HitId],
			(SoundManager.SE)vals[(int)DamageValueType.HitSE],
			vals[(int)DamageValueType.GuardStgObjId],
			((flags & (int)DamageFlagType.IsCritical) != 0),
			((flags & (int)DamageFlagType.IsGuard) != 0),
			((flags & (int)DamageFlagType.IsProjectileWeapon) != 0),
			((flags & (int)DamageFlagType.IsBow) != 0),
			((flags & (int)DamageFlagType.IsBackAttack) != 0),
			((flags & (int)DamageFlagType.IsSlipDamage) != 0),
			((flags & (int)DamageFlagType.IsDestruct) != 0),
			((flags & (int)DamageFlagType.IsForcedCutSpAdd) != 0),
			vals[(int)DamageValueType.HitNum],
			((flags & (int)DamageFlagType.IsInstantDeath) != 0),
			(DamageFontBase.ColorType)vals[(int)DamageValueType.FontColorType],
			Distance,
			((flags & (int)DamageFlagType.IsShield) != 0),
			((flags & (int)DamageFlagType.IsJustGurd) != 0),
			((flags & (int)DamageFlagType.IsShieldBreak) != 0),
			vals[(int)DamageValueType.ShieldValue],
			vals[(int)DamageValueType.ShieldTotalDamage],
			vals[(int)DamageValueType.ShieldLevel],
			((flags & (int)DamageFlagType.IsBarrier) != 0),
			((flags & (int)DamageFlagType.IsIgnoreDamage) != 0),
			((flags & (int)DamageFlagType.IsLongRange) != 0),
			((flags & (int)DamageFlagType.IsDistanceAttenator) != 0),
			vals[(int)DamageValueType.RaceKillerGroupId],
			vals[(int)DamageValueType.RaceKillerSecondGroupId],
			((flags & (int)DamageFlagType.IsChanging) != 0),
			((flags & (int)DamageFlagType.IsAbsoluteDamage) != 0),
			((flags & (int)DamageFlagType.IsFixDamage) != 0),
			((flags & (int)DamageFlagType.IsFixDamageBarrier) != 0),
			KillerBoostRate,
			vals[(int)DamageValueType.ChainCount],
			(Refer.BlockType)vals[(int)DamageValueType.BlockType],
			((flags & (int)DamageFlagType.IsParry) != 0),
			(Refer.WeaponAttribute)vals[(int)DamageValueType.AttackerWeaponAttribute],
			((flags & (int)DamageFlagType.IsInvalidNormalDamage) != 0),
			((flags & (int)DamageFlagType.IsRollOver) != 0),
			vals[(int)DamageValueType.LimitDamageValue],
			vals[(int)DamageValueType.LimitDamageUpRate],
			vals[(int)DamageValueType.HpRateDamage],
			((flags & (int)DamageFlagType.IsHpRateDamage) != 0),
			vals[(int)DamageValueType.ElementAbsorptValue],
			vals[(int)DamageValueType.WeakResistType],
			((flags & (int)DamageFlagType.IsMuteHitSE) != 0),
			((flags & (int)DamageFlagType.IsIgnoreDamageCut) != 0)
			);
		ret.ReceivedDefencer = receivedDefencer;
		// The team id comes from the sent value, not from the attacker looked up by id.
		ret.ForceSetAttackerTeamId(vals[(int)DamageValueType.AttackerTeamId]);
		return ret;
	}
}
