/// <summary>
/// 攻撃力ダウン.
/// </summary>
public class CharacterStatusDebuffAtkDown : CharacterStatusDebuffBase
{
    /// <summary>
    /// ステータス設定.
    /// </summary>
    /// <param name="owner">対象キャラ.</param>
    /// <param name="hit">被ダメージ情報.</param>
    public override void Setup(Character owner, AttackTable.HitData hit)
	{
        // The base class reads the value from statVal1 and the duration from statVal2.
        base.Setup(owner, hit, 1175);

        statusId = 106;
    }
}
