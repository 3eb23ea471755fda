/// <summary>
/// Setup, GetRate and GetEffectTime make a non-harmful hit-rate buff. Setup takes its effect id
/// from num2 when positive, otherwise 0. GetRate turns Num0 into a fraction (for example, 25 gives
/// 0.25). The owner's buff time scales the duration.
/// </summary>
public class CharacterStatusHitUp : CharacterStatus
{
	public CharacterStatusHitUp()
	{
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		int effectId = 0;
		if (0 < hit.num2)
		{
			effectId = hit.num2;
		}

		base.Setup(owner, hit, effectId);
		statusId = (int)Refer.Status.HitUp;
	}

	public override float GetRate()
	{
		return hit.Num0 * 0.01f;
	}

	public override bool IsBad()
	{
		return false;
	}

	protected override float GetEffectTime()
	{
		float time = base.GetEffectTime();
		return owner.GetBuffTime(time);
	}
}
