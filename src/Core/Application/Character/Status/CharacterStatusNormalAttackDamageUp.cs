/// <summary>
/// Gives a normal-attack damage rate of hit.Num0 percent, so Num0 25 yields 0.25; effect num2 is
/// used only when positive, otherwise 0.
/// </summary>
public class CharacterStatusNormalAttackDamageUp : ComparableStatus
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		int statusEffectId = 0;
		if (0 < hit.num2)
		{
			statusEffectId = hit.num2;
		}
		base.Setup(owner, hit, statusEffectId);
		statusId = (int)Refer.Status.NormalAttackDamageUp;
	}

	public override float GetRate()
	{
		return (float)hit.Num0 * 0.01f;
	}

	public override bool IsBad()
	{
		return false;
	}
}
