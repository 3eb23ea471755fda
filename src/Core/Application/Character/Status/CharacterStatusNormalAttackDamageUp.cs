public class CharacterStatusNormalAttackDamageUp : ComparableStatus
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		int num = 0;
		if (0 < hit.num2)
		{
			num = hit.num2;
		}
		base.Setup(owner, hit, num);
		statusId = 131;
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
