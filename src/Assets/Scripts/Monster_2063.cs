/*
 * Runs a non-main part of a multi-part boss that is tied to a parent monster. It turns in place
 * but never moves itself, and it dies as soon as its parent is dead. While idle it looks up a
 * target and clears its hate every frame. It plays only idle motions, ignores status changes, and
 * shows no death effect, sound, knockback or boss name.
 */
using UnityEngine;

public class Monster_2063 : BossMonster
{
    /// <summary>
    /// Set only through SetParentMonster. While null, the parent-death check is skipped.
    /// </summary>
    private Monster parentMonster;

    /// <summary>
    /// 本体フラグ.
    /// </summary>
    public override bool IsMainBody
    {
        get { return false; }
    }

    /// <summary>
    /// 影生成指定.
    /// </summary>
    protected override void SetupShadow()
    {
        if (this.shadows.Count == 0)
        {
            string[] srcTbl = { "Root" };	// 検索
            SearchShadows(srcTbl, this.myTransform, ref this.shadows);	// 検索
        }

        base.SetupShadow(0.4f, false, false);
    }

    public override bool SetParentMonster(Monster parent, Transform parentTransform)
    {
        // The base call's result is ignored, so this always reports true.
        base.SetParentMonster(parent, parentTransform);

        this.parentMonster = parent;

        return true;
    }

    /// <summary>
    /// ステータス変動があった場合の処理.
    /// </summary>
    /// <param name="status">ステータス(絶対値で渡される).</param>
    public override void Status(StatusData status)
    {
    }

    protected override void Update()
    {
        base.Update();

        // Death spreads from the parent; returning here skips the idle targeting for this frame.
        if (null != this.parentMonster && this.parentMonster.IsDead())
        {
            Death();
            return;
        }

        {
            // On every idle frame a target is found again and the hate map cleared, so the target
            // comes from the lookup and not from built-up hate.
            if (this.StateContext != null && this.StateContext.CurrentState != null && this.StateContext.CurrentState.GetID() == (int)Character.StateID.Idle)
            {
                LookupTarget();
                ClearHateMap();
            }
        }
    }

    /// <summary>
    /// 位置情報の更新.
    /// </summary>
    public override void UpdatePosition()
    {
        // Only rotation is updated, and only while rotation is enabled; the position never changes
        // here.
        if (this.IsEnableRotate())
        {
            this.UpdateRotation();
        }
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

    //! 死亡時エフェクトは出さない
    protected override void DeadPlayEffect()
    { /* nop */ }
    //! 死亡時SEは鳴らさない
    protected override void DeadPlaySE()
    { /* nop */ }

    /// <summary>
    /// キックバックさせない.
    /// </summary>
    /// <returns></returns>
    protected override bool CanKnockBack()
    {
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
}
