/// <summary>
/// 全ステータスダウン.
/// </summary>
public class CharacterStatusDebuffAllStatusDown : CharacterStatusDebuffBase
{
    public enum EEffectID{
        ePlayEffect    = 6745,
    }

    /// <summary>
    /// ステータス設定.
    /// </summary>
    /// <param name="owner">対象キャラ.</param>
    /// <param name="hit">被ダメージ情報.</param>
    public override void Setup(Character owner, AttackTable.HitData hit)
	{
        // The base class reads the value from statVal1 and the duration from statVal2.
        base.Setup(owner, hit, (int)EEffectID.ePlayEffect);

        statusId = 159;
    }

}
