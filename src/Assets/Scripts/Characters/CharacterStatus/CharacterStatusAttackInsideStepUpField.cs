// 段階強化の結界
public class CharacterStatusAttackInsideStepUpField : CharacterStatusAttackInsideField
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit);
		// Replaces the ID set by base Setup so this field reports AttackInsideStepUpField.
		statusId = (int)Refer.Status.AttackInsideStepUpField;
	}
}
