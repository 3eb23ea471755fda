/// <summary>
/// 回数制攻撃力アップ. hit.value: アップ率, hit.num0: 攻撃回数, hit.num1: 対象スキルカテゴリ（負なら全て）
/// </summary>
public class CharacterStatusAtkUpTimes : CharacterStatus
{
	/// <summary>
	/// The number of attacks remaining before the buff ends.
	/// </summary>
	private int count = 1;

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, (0 < hit.num2) ? hit.num2 : 0);
		statusId = (int)Refer.Status.AtkUpTimes;
		// A num0 of zero or less falls back to a single attack.
		count = (0 < hit.num0) ? hit.num0 : 1;
	}

	public int GetCategoty()
	{
		return hit.num1;
	}

	// 攻撃したら回数を減らし、使い切ったら終了
	public void OnAttack()
	{
		// Each attack uses one charge. With num0 3, the buff ends on the third OnAttack.
		count--;
		if (count <= 0)
		{
			End();
		}
	}

	public override float GetRate()
	{
		// A hit.value of 30 gives a rate of 0.3.
		return hit.value * 0.01f;
	}

	public override bool IsBad()
	{
		return false;
	}

	protected override float GetEffectTime()
	{
		return owner.GetBuffTime(base.GetEffectTime());
	}
}
