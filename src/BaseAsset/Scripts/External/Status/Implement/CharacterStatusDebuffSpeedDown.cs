/// <summary>
/// 移動速度ダウン.
/// </summary>
public class CharacterStatusDebuffSpeedDown : CharacterStatus
{
    private const int EFFECT_ID = 1495;
    private float BaseSpeed;

    /// <summary>
    /// ステータス設定.
    /// </summary>
    /// <param name="owner">対象キャラ.</param>
    /// <param name="hit">被ダメージ情報.</param>
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, EFFECT_ID);

        statusId = 44;
        // Num0 is a percentage turned into a negative rate: 25 gives -0.25 from GetRate.
        BaseSpeed = -(hit.Num0 * 0.01f);

        Player player = owner as Player;
        if (player != null)
        {
            CharacterStatusBeeInfest beeInfest = player.GetStatus(Refer.Status.BeeInfest) as CharacterStatusBeeInfest;
            if (beeInfest != null)
            {
                // A player with the bee infest status has that status's speed rate reset to 0.
                beeInfest.ResetBaseSpeed();
            }
        }
    }

    /// <summary>
    /// get rate.
    /// </summary>
    public override float GetRate()
    {
        return BaseSpeed;
    }

    public void ResetBaseSpeed()
    {
        // Zeroing the rate makes this debuff contribute no speed change while it stays active.
        BaseSpeed = 0.0f;
    }
}
