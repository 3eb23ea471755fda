// 矩形の結界
public class CharacterStatusAttackInsideRectField : CharacterStatusAttackInsideField
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit);
		// Replaces the ID set by base Setup so this field reports AttackInsideRectField.
		statusId = (int)Refer.Status.AttackInsideRectField;
	}
}
