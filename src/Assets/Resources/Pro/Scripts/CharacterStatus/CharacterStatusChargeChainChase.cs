/*
 * A shadow clone stand variant with status id 251. It creates a ShadowCloneChargeChainChase stand
 * and forwards attacks to it, except special attacks whose subtype is one of the four shift
 * attacks.
 */
using UnityEngine;

// スタンド.
public class CharacterStatusChargeChainChase : CharacterStatusShadowCloneStand
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit);
		statusId = 251;
	}

	protected override ShadowCloneStand CreateStand()
	{
		return owner.gameObject.AddComponent<ShadowCloneChargeChainChase>();
	}

	public override void Attack(CharacterStateAction.SKILL_TYPE skillType, int skillId = -1)
	{
		// The stand plays the skill type unless the skill id is a shift attack; the default id of
		// -1 never counts as one.
		if( stand != null && !IsRuneSlash(skillId))
		{
			stand.PlayAttack(skillType);
		}
	}
	
	private static bool IsRuneSlash(int skillId)
	{
		// Negative ids and skills that are not special attacks return false before the table
		// lookup.
		if(skillId < 0 || !InGameUtility.IsSpecialAttack(skillId)) { return false; }
		var skill = ActionSkillTable.Datas[skillId];
		var type = (Refer.SpecialActionType)skill.subType;
		if(type == Refer.SpecialActionType.ShiftAttack1 || type == Refer.SpecialActionType.ShiftAttack2 ||
			type == Refer.SpecialActionType.ShiftAttack3 || type == Refer.SpecialActionType.ShiftAttack4)
		{
			return true;
		}
		return false;
	}
}
