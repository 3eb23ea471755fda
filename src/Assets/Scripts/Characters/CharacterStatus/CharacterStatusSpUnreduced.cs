//SPが減らない
public class CharacterStatusSpUnreduced : CharacterStatus
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		// Duration comes from num2 when it is positive, otherwise 0.
		base.Setup(owner, hit, (0 < hit.num2) ? hit.num2 : 0);
		statusId = (int)Refer.Status.SpUnreduced;
	}

	public override bool IsBad()
	{
		return false;
	}

	protected override float GetEffectTime()
	{
		// The duration is scaled by the owner's GetBuffTime.
		return owner.GetBuffTime(base.GetEffectTime());
	}
}
