//状態異常キラー（指定の状態異常の相手へのダメージアップ）
public class CharacterStatusStatusKillerAdd : CharacterStatus
{
	/// <summary>
	/// Set from num0 in Setup and 0 until then.
	/// </summary>
	private int targetStatusId = 0;		//対象の状態異常ID

	public int TargetStatusId
	{
		get { return targetStatusId; }
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, (0 < hit.num2) ? hit.num2 : 0);
		statusId = (int)Refer.Status.StatusKillerAdd;
		targetStatusId = hit.num0;
	}

	// ダメージの上昇割合
	public override float GetRate()
	{
		// The rate comes from hit.value, not Num0: 50 gives 0.5.
		return hit.value * 0.01f;
	}

	protected override void PlayEffect(int id)
	{
		// Always plays the effect through PlayEffectGround, using the given id.
		PlayEffectGround(id);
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
