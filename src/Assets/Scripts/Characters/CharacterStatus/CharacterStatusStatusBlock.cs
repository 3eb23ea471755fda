/// <summary>
/// 指定の状態異常を防ぐ. hit.num0: 防ぐ状態異常ID（0以下なら悪い状態異常すべて）, hit.num1: 防げる回数（0以下なら時間切れまで）
/// </summary>
public class CharacterStatusStatusBlock : CharacterStatus
{
	private int blockCount = 0;

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, (0 < hit.num2) ? hit.num2 : 0);
		statusId = (int)Refer.Status.StatusBlock;
		blockCount = 0;
	}

	public bool IsBlockedStatus(Refer.Status id)
	{
		// With num0 at zero or less, any status accepted by CheckCharacterBadStates is blocked.
		if (hit.num0 <= 0)
		{
			return Character.CheckCharacterBadStates(id);
		}
		return (int)id == hit.num0;
	}

	// 防いだ時. 防げる回数を使い切ったら解ける
	public void OnBarriered()
	{
		blockCount++;
		// With num1 2 the status ends on the second block. A num1 of zero or less never ends it by
		// count.
		if (0 < hit.num1 && hit.num1 <= blockCount)
		{
			End();
		}
	}

	public override bool IsBad()
	{
		return false;
	}
}
