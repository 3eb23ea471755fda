/*
 * Status 30 with effect 506, not counted as bad, whose rate is Num0 read as a percentage: Num0 25
 * gives 0.25.
 */
using UnityEngine;

/// <summary>
///  スマート
/// </summary>
public class CharacterStatusSmart : CharacterStatus
{
    public CharacterStatusSmart()
    {
    }

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 506);
        statusId = 30;
    }
    public override float GetRate()
    {
        return hit.Num0 * 0.01f;
    }

    public override bool IsBad()
    {
        return false;
    }
}
