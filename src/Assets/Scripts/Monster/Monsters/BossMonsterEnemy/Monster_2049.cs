using UnityEngine;

/// <summary>
/// Boss that stays in its idle motion for walk, run, stun and damage, with no death effect, death
/// SE, "!" mark or appearance name.
/// </summary>
public class Monster_2049 : BossMonster
{
    /// <summary>
    /// Vanish
    /// </summary>
    private void Vanish()
    {
        this.Death();
    }

    /// <summary>
    /// 歩き再生
    /// </summary>
    public override void PlayMotionWalk()
    {
        // Walk, run, stun and damage all fall back to the idle motion.
        this.PlayMotionIdle();
    }

    /// <summary>
    /// 走り再生
    /// </summary>
    public override void PlayMotionRun()
    {
        PlayMotionIdle();
    }

    /// <summary>
    /// 攻撃を受けて「怯み」状態の場合の待機モーション再生
    /// </summary>
    public override void PlayMotionIdleStun()
    {
        this.PlayMotionIdle();
    }

    /// <summary>
    /// 攻撃を受けた時のモーション再生
    /// </summary>
    public override void PlayMotionDamage()
    {
        this.PlayMotionIdle();
    }

    /// <summary>
    /// 撃破エフェクト再生
    /// </summary>
    protected override void DeadPlayEffect()
    {
        // エフェクト発生しない
    }

    /// <summary>
    /// 撃破SE再生
    /// </summary>
    protected override void DeadPlaySE()
    {
        // SE再生しない
    }

    /// <summary>
    /// 敵がプレイヤーを見つけたときのアクションで「！」を出さない
    /// </summary>
    public override void ShowExplamationMark()
    {

    }

    /// <summary>
    /// The boss name is not shown when it appears.
    /// </summary>
    public override bool IsShowNameBossAppear()
    {
        return ( false );
    }
}
