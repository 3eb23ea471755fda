/*
 * Sets up a stand as a ShootInChargeStand and picks its charge mode from hit.effect. Rotation
 * updates are allowed only while that stand is charging.
 */
using UnityEngine;
public class CharacterStatusShootInChargeStand : CharacterStatusShadowCloneAutoStand
{
    private ShootInChargeStand shootInChargeStand;

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit);

        // ここを入れないと、ためショットが使えない
        statusId = hit.effect;
        shootInChargeStand = stand as ShootInChargeStand;
        // たまりモードの登録
        switch (statusId)
        {
        case 191:
            // 生成時に設定されたモードに準じる（ tapActionTableに設定されている ）
            break;
        case 209:
            // ためて攻撃
            shootInChargeStand.SetStandAttackType(AttackInChargeStand.StandAttackType.ChargeAndAttack);
            break;
        case 214:
            // ためてオート
            shootInChargeStand.SetStandAttackType(AttackInChargeStand.StandAttackType.ChargeAndAuto);
            break;
        }

    }
    protected override ShadowCloneStand CreateStand()
    {
        return owner.gameObject.AddComponent<ShootInChargeStand>();
    }
    /// <summary>
    /// Returns false when no ShootInChargeStand was obtained, otherwise whether it is charging.
    /// </summary>
    public override bool CanUpdateRotation()
    {
        if (shootInChargeStand == null)
        {
            return false;
        }

        return (shootInChargeStand.IsCharge());
    }
}
