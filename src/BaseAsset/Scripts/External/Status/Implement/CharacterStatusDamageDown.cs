/// <summary>
/// ダメージ軽減状態.
/// </summary>
public class CharacterStatusDamageDown : ComparableStatus
{
    /// <summary>
    /// ステータス設定.
    /// </summary>
    /// <param name="owner">対象キャラ.</param>
    /// <param name="hit">被ダメージ情報.</param>
    public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, 293);

        statusId = 11;
    }

    /// <summary>
    /// ダメージ軽減率を返す.
    /// </summary>
    public override float GetRate()
    {
        // Num0 is a percentage, so 30 gives a reduction rate of 0.3.
        return hit.Num0 * 0.01f;
    }

    /// <summary>
    /// 状態がBADかどうかを返す
    /// </summary>
    /// <returns>状態がBADだったら:true / BADじゃなかったら:false</returns>
    public override bool IsBad()
    {
        return false;
    }
}
