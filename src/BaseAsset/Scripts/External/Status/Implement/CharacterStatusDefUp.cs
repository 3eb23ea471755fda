/// <summary>
/// 防御力アップ状態.
/// </summary>
public class CharacterStatusDefUp : ComparableStatus
{
    /// <summary>
    /// ステータス設定.
    /// </summary>
    /// <param name="owner">対象キャラ.</param>
    /// <param name="hit">被ダメージ情報.</param>
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 293);

        // Def UP効果
        statusId = 22;
    }

    /// <summary>
    /// 割合取得.
    /// </summary>
    public override float GetRate()
    {
        // Includes any statVal2 bonus: Num0 10 plus a bonus of 5 gives 0.15.
        return GetRawNum(hit) * 0.01f;
    }

    /// <summary>
    /// 状態がBADかどうかを返す
    /// </summary>
    /// <returns>状態がBADだったら:true / BADじゃなかったら:false</returns>
    public override bool IsBad()
    {
        return false;
    }

    /// <summary>
    /// 実際に比較する処理.
    /// </summary>
    /// <param name="hit_1">被ダメージ情報1.</param>
    /// <param name="hit_2">被ダメージ情報2.</param>
    protected override bool Compare(AttackTable.HitData hit_1, AttackTable.HitData hit_2)
    {
        // Ordering and equality both use the bonus-adjusted value, not Num0 alone.
        return GetRawNum(hit_1) >= GetRawNum(hit_2);
    }

    /// <summary>
    /// 実際に等価性を比較する処理.
    /// </summary>
    /// <param name="hit_1">被ダメージ情報1.</param>
    /// <param name="hit_2">被ダメージ情報2.</param>
    protected override bool Equals(AttackTable.HitData hit_1, AttackTable.HitData hit_2)
    {
        return GetRawNum(hit_1) == GetRawNum(hit_2);
    }

    /// <summary>
    /// 実際に使用する値を算出.
    /// </summary>
    private float GetRawNum(AttackTable.HitData inHitData)
    {
        float result = inHitData.Num0;
        // statVal1 packs three fields: 20305 gives eventType 2, attbType 3 and tagId 5.
        if (0 < inHitData.statVal1)
        {
            // Non-player owners never get the bonus.
            Player player = this.owner as Player;
            if (player != null)
            {
                int eventType = inHitData.statVal1 / 10000;
                int attbType = (inHitData.statVal1 / 100) % 100;
                int tagId = inHitData.statVal1 % 100;

                // A single positive field that matches the player's card is enough; fields that
                // are zero are skipped.
                if (0 < tagId && player.unit.Card.IsTribe(tagId) ||
                    (0 < attbType && player.unit.Card.IsElementType(attbType)) ||
                    0 < eventType && player.unit.Card.IsEventType(eventType))
                {
                    result += inHitData.statVal2;
                }
            }
        }

        return result;
    }
}
