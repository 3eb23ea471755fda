
/// <summary>
/// Non-main-body part. It never moves itself, ignores status changes, and maps every motion to
/// idle.
/// </summary>
public class Monster_2061 : BossMonster
{
    /// <summary>
    /// 本体フラグ.
    /// </summary>
    public override bool IsMainBody
    {
        // false marks this as a part rather than the main body.
        get { return false; }
    }

    /// <summary>
    /// 起動時処理.
    /// </summary>
    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// 更新処理.
    /// </summary>
    protected override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// 判定処理.
    /// </summary>
    protected override void LateUpdate()
    {
        base.LateUpdate();
    }

    /// <summary>
    /// 位置情報の更新.
    /// </summary>
    public override void UpdatePosition()
    {
        // 本体しか動かさないのでなにもしない
    }

    /// <summary>
    /// ステータス変動があった場合の処理.
    /// </summary>
    /// <param name="status">ステータス(絶対値で渡される).</param>
    public override void Status(StatusData status)
    {
        // 本体で制御するのでスルー
    }

    /// <summary>
    /// スタンモーション：モーションは本体のが使われる.
    /// </summary>
    public override void PlayMotionIdleStun()
    { PlayMotionIdle(); }

    /// <summary>
    /// 歩くモーション：モーションは本体のが使われる.
    /// </summary>
    public override void PlayMotionWalk()
    { PlayMotionIdle(); }

    /// <summary>
    /// 走るモーション：モーションは本体のが使われる.
    /// </summary>
    public override void PlayMotionRun()
    { PlayMotionIdle(); }

    /// <summary>
    /// ダメージモーション：モーションは本体のが使われる.
    /// </summary>
    public override void PlayMotionDamage()
    { PlayMotionIdle(); }

    /// <summary>
    /// ガードモーション：モーションは本体のが使われる.
    /// </summary>
    public override void PlayMotionGuard()
    { PlayMotionIdle(); }

    /// <summary>
    /// ビックリマーク出ないよ.
    /// </summary>
    public override void ShowExplamationMark()
    { }

    /// <summary>
    /// キックバックさせない.
    /// </summary>
    /// <returns></returns>
    protected override bool CanKnockBack()
    {
        // Knockback is always refused for this part.
        return false;
    }

    /// <summary>
    /// ボス出現PUのフラグ.
    /// </summary>
    /// <returns></returns>
    public override bool IsShowNameBossAppear()
    {
        return false;
    }

    /// <summary>
    /// Only defers to base.
    /// </summary>
    public override bool IsDisplayMinimap()
    {
        return  base.IsDisplayMinimap();
    }

    /// <summary>
    /// 死亡時の処理.
    /// </summary>
    public override void Death()
    {
        base.Death();
    }

    /// <summary>
    /// DeadPlayEffectで死亡時エフェクト処理の隠蔽.
    /// </summary>
    protected override void DeadPlayEffect()
    {
    }
}
