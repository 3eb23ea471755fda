/// <summary>
/// ため攻撃の残像. 状態IDで、ためのみ/ためて攻撃/ためてオートを切り替える
/// </summary>
public class CharacterStatusAttackInChargeStand : CharacterStatusShadowCloneAutoStand
{
	private AttackInChargeStand attackInChargeStand;

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit);

		// The ID is taken from hit.effect, so one class serves three status IDs, and the switch
		// below picks the stand's mode from it.
		statusId = hit.effect;
		attackInChargeStand = stand as AttackInChargeStand;
		// If stand is not an AttackInChargeStand, the attack type is left unset and rotation
		// updates stay off.
		if (attackInChargeStand == null)
		{
			return;
		}
		switch ((Refer.Status)statusId)
		{
		case Refer.Status.AttackInChargeStand:
			attackInChargeStand.SetStandAttackType(AttackInChargeStand.StandAttackType.ChargeOnly);
			break;
		case Refer.Status.AttackInAtkChargeStand:
			attackInChargeStand.SetStandAttackType(AttackInChargeStand.StandAttackType.ChargeAndAttack);
			break;
		case Refer.Status.ChargeAndAutoAttackAlma:
			attackInChargeStand.SetStandAttackType(AttackInChargeStand.StandAttackType.ChargeAndAuto);
			break;
		}
	}

	protected override ShadowCloneStand CreateStand()
	{
		// Supplies the stand as an AttackInChargeStand, which is the type Setup casts stand to.
		return owner.gameObject.AddComponent<AttackInChargeStand>();
	}

	public override bool CanUpdateRotation()
	{
		// Rotation updates are allowed only while the stand is charging, and never when there is
		// no stand.
		return attackInChargeStand != null && attackInChargeStand.IsCharge();
	}
}
