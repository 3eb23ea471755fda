//攻撃吸収（与えたダメージの割合だけHP回復）
public class CharacterStatusAttackDrain : CharacterStatus
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		// Duration comes from num2 when it is positive, otherwise 0.
		base.Setup(owner, hit, (0 < hit.num2) ? hit.num2 : 0);
		statusId = (int)Refer.Status.AttackDrain;
	}

	// 吸収する割合
	public override float GetRate()
	{
		// A Num0 of 25 gives a rate of 0.25 of the damage dealt.
		return hit.Num0 * 0.01f;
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
