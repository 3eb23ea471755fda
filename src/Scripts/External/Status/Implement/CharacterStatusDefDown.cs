
/// <summary>
/// 防御力ダウン状態.
/// </summary>
public class CharacterStatusDefDown : CharacterStatus
{
    /// <summary>
    /// ステータス設定.
    /// </summary>
    /// <param name="owner">対象キャラ.</param>
    /// <param name="hit">被ダメージ情報.</param>
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 1176);

        statusId = 42;
    }

    /// <summary>
    /// DEF減少割合取得.
    /// </summary>
    public override float GetRate()
    {
        // Num0 is a percentage returned as a positive rate, so 25 gives 0.25.
        return hit.Num0 * 0.01f;
    }
}
