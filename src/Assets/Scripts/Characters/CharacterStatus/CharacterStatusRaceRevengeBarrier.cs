/*
 * Revenge barrier limited to one race. The hit's targetType decides which attackers count, while
 * the hit counting and counterattack come from the base barrier.
 */
using UnityEngine;

public class CharacterStatusRaceRevengeBarrier : CharacterStatusRevengeBarrier
{
    protected int targetTypeID = 0;		//対象種族

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit);

        targetTypeID = hit.targetType;
        statusId = (int)Refer.Status.RaceRevengeBarrier;
    }

    /// <summary>
    /// True for any damage when no race is set. Otherwise true only when the attacker is a
    /// Character of that race, so null damage, a missing attacker or a non-character attacker gives
    /// false.
    /// </summary>
    public bool IsReact(DamageData damage)
    {
        // 対象種族なしなら反撃
        if (targetTypeID < 1)
        {
            return true;
        }

        if (damage == null)
        {
            return false;
        }

        if (damage.Attacker == null)
        {
            return false;
        }

        // 種族判別できなければ反撃しない
        Character character = damage.Attacker as Character;
        if (character == null)
        {
            return false;
        }

        return character.IsRace(targetTypeID);
    }
}
