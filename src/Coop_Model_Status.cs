/*
 * Flattens StatusData into a compact packet and restores it on receipt. The constructor stores the
 * attacker's stage object id, the skill id, the gains and three abnormal-status blocks (base,
 * enchant, debuff) as ints in vals, indexed by StatusValueType. It also packs eight booleans into
 * the flags bit mask. ConvertToStatusData reads the same slots and bits back and passes them to
 * StatusData.Setup, while position and action-up rate travel as plain fields.
 */
using UnityEngine;

using Message;

public class Coop_Model_Status : Coop_Model_Base
{

	/// <summary>
	/// Each member is a slot index into vals, and Max gives the array length. Adding a value means
	/// inserting it before Max, then writing it in the constructor and reading it in
	/// ConvertToStatusData.
	/// </summary>
	public enum StatusValueType
	{
		KnockBackGain,
		FaintGain,
		AbnormalStateType,
		AbnormalStateValue,
		EnchantStateType,
		EnchantStateValue,
		DebuffStateType,
		DebuffStateValue,
		AttackerObjectId,
		AttackSkillId,
		AttackId,
		HitId,
		EnchantAttackId,
		EnchantHitId,
		DebuffEnchantAttackId,
		DebuffEnchantHitId,
		StatusId,
		Max
	}

	/// <summary>
	/// There is one bit per StatusData boolean, and the values must stay distinct single bits,
	/// because decoding tests each one with a bitwise and.
	/// </summary>
	private enum StatusFlagType
	{
		None				= 0x00,
		IsStatusKnockBack	= 0x00000001,		// bit0
		IsIgnoreDamage		= 0x00000002,		// bit1
		IsBadStatusBlock	= 0x00000004,		// bit2
		IsFromHitData		= 0x00000008,		// bit3
		IsStatusOnly		= 0x00000010,		// bit4
		IsLongRange			= 0x00000020,		// bit5
		IsDuringSuperArmor	= 0x00000040,		// bit6
		IsBreakNoDamage		= 0x00000080,		// bit7
	}

	public Vector3 AttackerPosition;
	public float ActionUpRate;
	public int[] vals;
	/// <summary>
	/// For example, knockback plus long range gives 0x01 | 0x20 = 0x21, and decoding then sees bit0
	/// and bit5 as true and every other flag as false.
	/// </summary>
	public int flags;

	/// <summary>
	/// This constructor leaves vals null, so ConvertToStatusData needs vals filled with Max entries
	/// before it runs.
	/// </summary>
	public Coop_Model_Status() : base()
	{
		packet_type = PACKET_TYPE.STATUS;
	}

	public Coop_Model_Status(StatusData status) : base()
	{
		packet_type = PACKET_TYPE.STATUS;

		AttackerPosition = status.AttackerPosition;
		ActionUpRate = status.ActionUpRate;

		// The array is sized by Max, giving 17 slots, and all of them are assigned below.
		vals = new int[(int)StatusValueType.Max];

		vals[(int)StatusValueType.AttackerObjectId] = Singleton<StageManager>.I.GetStageObjectId(status.Attacker);
		vals[(int)StatusValueType.AttackSkillId] = status.SkillId;
		vals[(int)StatusValueType.AttackId] = status.AbnormalStatus.AttackId;
		vals[(int)StatusValueType.HitId] = status.AbnormalStatus.HitId;
		vals[(int)StatusValueType.EnchantAttackId] = status.EnchantAbnormalStatus.AttackId;
		vals[(int)StatusValueType.EnchantHitId] = status.EnchantAbnormalStatus.HitId;
		vals[(int)StatusValueType.DebuffEnchantAttackId] = status.DebuffEnchantAbnormalStatus.AttackId;
		vals[(int)StatusValueType.DebuffEnchantHitId] = status.DebuffEnchantAbnormalStatus.HitId;
		vals[(int)StatusValueType.KnockBackGain] = status.KnockBackGain;
		vals[(int)StatusValueType.FaintGain] = status.FaintGain;
		// Enum status types are cast to int for storage in the array and handed back to Setup as
		// ints.
		vals[(int)StatusValueType.AbnormalStateType] = (int)status.AbnormalStatus.Type;
		vals[(int)StatusValueType.EnchantStateType] = (int)status.EnchantAbnormalStatus.Type;
		vals[(int)StatusValueType.DebuffStateType] = (int)status.DebuffEnchantAbnormalStatus.Type;
		vals[(int)StatusValueType.AbnormalStateValue] = status.AbnormalStatus.GainValue;
		vals[(int)StatusValueType.EnchantStateValue] = status.EnchantAbnormalStatus.GainValue;
		vals[(int)StatusValueType.DebuffStateValue] = status.DebuffEnchantAbnormalStatus.GainValue;

		if(status.IsStatusKnockBack)	{ flags |= (int)StatusFlagType.IsStatusKnockBack; }
		if(status.IsIgnoreDamage)		{ flags |= (int)StatusFlagType.IsIgnoreDamage; }
		if(status.IsBadStatusBlock)		{ flags |= (int)StatusFlagType.IsBadStatusBlock; }
		if(status.IsFromHitData)		{ flags |= (int)StatusFlagType.IsFromHitData; }
		if(status.IsStatusOnly)			{ flags |= (int)StatusFlagType.IsStatusOnly; }
		if(status.IsLongRange)			{ flags |= (int)StatusFlagType.IsLongRange; }
		if(status.IsDuringSuperArmor)	{ flags |= (int)StatusFlagType.IsDuringSuperArmor; }
		if(status.IsBreakNoDamage)		{ flags |= (int)StatusFlagType.IsBreakNoDamage; }

		vals[(int)StatusValueType.StatusId] = status.AbnormalStatus.StatusId;
	}

	public StatusData ConvertToStatusData()
	{
		var status = new StatusData();
		// The position is rebuilt component by component through the Vector3 indexer. The argument
		// order must match Setup's parameter list, because every value is a bare int and a swap
		// would not fail to compile.
		status.Setup(new Vector3(AttackerPosition[0], AttackerPosition[1], AttackerPosition[2]), Singleton<StageManager>.I.GetStageObject(vals[(int)StatusValueType.AttackerObjectId]), vals[(int)StatusValueType.AttackSkillId],
					 vals[(int)StatusValueType.KnockBackGain], vals[(int)StatusValueType.FaintGain],
					 vals[(int)StatusValueType.AbnormalStateType], vals[(int)StatusValueType.AbnormalStateValue], vals[(int)StatusValueType.AttackId], vals[(int)StatusValueType.HitId],
					 vals[(int)StatusValueType.EnchantStateType], vals[(int)StatusValueType.EnchantStateValue], vals[(int)StatusValueType.EnchantAttackId], vals[(int)StatusValueType.EnchantHitId],
					 vals[(int)StatusValueType.DebuffStateType], vals[(int)StatusValueType.DebuffStateValue], vals[(int)StatusValueType.DebuffEnchantAttackId], vals[(int)StatusValueType.DebuffEnchantHitId],
					 ActionUpRate,
					 (flags & (int)StatusFlagType.IsStatusKnockBack) != 0,
					 (flags & (int)StatusFlagType.IsIgnoreDamage) != 0,
					 (flags & (int)StatusFlagType.IsBadStatusBlock) != 0,
					 (flags & (int)StatusFlagType.IsFromHitData) != 0,
					 (flags & (int)StatusFlagType.IsStatusOnly) != 0,
					 (flags & (int)StatusFlagType.IsLongRange) != 0,
					 (flags & (int)StatusFlagType.IsDuringSuperArmor) != 0,
					 (flags & (int)StatusFlagType.IsBreakNoDamage) != 0,
					 vals[(int)StatusValueType.StatusId]);

		return status;
	}
}
