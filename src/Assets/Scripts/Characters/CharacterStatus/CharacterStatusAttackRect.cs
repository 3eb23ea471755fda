// 矩形範囲攻撃の結界
public class CharacterStatusAttackRect : CharacterStatusAttackInsideField
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit);
		// Replaces the ID set by base Setup so this field reports AttackRect.
		statusId = (int)Refer.Status.AttackRect;
	}
}
