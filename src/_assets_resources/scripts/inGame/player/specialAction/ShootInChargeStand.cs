/*
 * Stand action for shooting weapons that also stands on short or long presses and removes a status
 * chosen by the stand attack type. It differs from its base only in that status choice and in
 * always reporting orb attacks as invalid.
 */
using UnityEngine;

/// <summary>
/// 短押し、長押し行動でスタンドする。
/// </summary>
public class ShootInChargeStand : AttackInChargeStand {

    public ShootInChargeStand() : base() {

    }

    private Refer.Status GetStatusId() {
        // Each stand type maps to its own status, and any other type maps to None.
        switch ( standAttackType ) {
            case StandAttackType.ChargeOnly:
                return Refer.Status.ShootInChargeStand;
            case StandAttackType.ChargeAndAttack:
                return Refer.Status.ShootInAtkChargeStand;
            case StandAttackType.ChargeAndAuto:
                return Refer.Status.ChargeAndAutoShootStand;
            default:
                return Refer.Status.None;
        }
    }

    protected override void RemoveStand() {
        owner.RemoveStatus( this.GetStatusId() );
    }

    //================================================================================
    // AttackInChargeStandとの違い
    //================================================================================
    protected override bool IsInValidOrbAttack() {
        // Always true, the one rule changed from AttackInChargeStand.
        return true;
    }
}
