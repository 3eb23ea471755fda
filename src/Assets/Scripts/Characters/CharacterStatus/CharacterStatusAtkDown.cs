//攻撃力ダウン
public class CharacterStatusAtkDown : CharacterStatus
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		// Duration comes from num2 when it is positive, otherwise 0.
		base.Setup(owner, hit, (0 < hit.num2) ? hit.num2 : 0);
		statusId = (int)Refer.Status.AtkDown;
	}

	// 攻撃力の減少割合
	public override float GetRate()
	{
		// A Num0 of 20 gives a rate of 0.2.
		return hit.Num0 * 0.01f;
	}
}
