/*
 * Runs a hidden boss that plays a hiding effect while untargetable and ignores damage in that
 * state. Each frame it clears its hate and checks the enemies popped under its hand key. If none
 * of them is a Monster_2069, it sends OnDown, and it keeps sending it every frame until one
 * appears. On death it sends a fixed set of messages; its rotation can be reset to the one
 * captured at Start.
 */
using UnityEngine;

public class Monster_2067 : BossMonster
{
    /// <summary>
    /// Key used with GetPopEnemyParamPopedEnemy in CheckCorrectEnemy.
    /// </summary>
    private enum ePopEnemyParamKey
    {
        Hand = 0,   // 手(右)
    }

    /// <summary>
    /// Captured in Start, then restored by InitRotate.
    /// </summary>
    private Quaternion defaultRotate = Quaternion.identity;

    /// <summary>
    /// Sent together when the boss dies, through ForceExecActionObjectName.
    /// </summary>
    private string[] execActionObjectName = new string[] {
        "InitRotate",
        "SetupRotateSpeed",
        "SetTargetable",
        "SetHitMode",
        "PopEnemyParamSetThinkingOrdering"
    };      // 死亡時に同時メッセージ送信を行う設定

    protected override void Start()
    {
        base.Start();
        defaultRotate = myTransform.localRotation;
    }

    protected override void Update()
    {
        base.Update();

        this.ClearHateMap();

        this.CheckCorrectEnemy();
    }

    public override void Death()
    {
        // エフェクト停止
        StopEffect(Effect.DarkKingHidingEffect);

        // The hiding effect is stopped before the base death handling.
        base.Death();
    }

    /// <summary>
    /// 色付き手が出現しているのかをチェック
    /// </summary>
    private void CheckCorrectEnemy()
    {
        var list = this.GetPopEnemyParamPopedEnemy((int)ePopEnemyParamKey.Hand);

        // A null list skips the check, while an empty list leads straight to OnDown.
        if (null == list)
        {
            return;
        }

        for (var i = 0; i < list.Count; i++)
        {
            if (IsRightHand(list[i]))
            {
                return;
            }
        }

        OnMessageTrriger("OnDown");
    }

    /// <summary>
    /// 色彩付き手を判定する
    /// </summary>
    /// <param name="enemy"></param>
    /// <returns></returns>
    protected virtual bool IsRightHand(Character enemy)
    {
        // Virtual, so a subclass can choose a different enemy type as the coloured hand.
        return enemy as Monster_2069 != null;
    }

    /// <summary>
    /// ダメージを受けることが可能かどうか
    /// </summary>
    protected override bool IsDamageableState(GameObject hitObj, AttackCollision ac)
    {
        if (!this.IsTargetable)
        {
            return false;
        }

        return base.IsDamageableState(hitObj, ac);
    }

    /// <summary>
    /// ターゲット可能かどうか設定
    /// </summary>
    /// <param name="enable">If set to <c>true</c> enable.</param>
    public override void SetTargetable(bool enable)
    {
        base.SetTargetable(enable);

        // Making the boss targetable removes the hiding effect; making it untargetable plays the
        // effect again.
        if (enable)
        {
            // 隠れ状態解除
            StopEffect(Effect.DarkKingHidingEffect);
        }
        else
        {
            // 隠れ状態
            PlayEffect(Effect.DarkKingHidingEffect, string.Empty, Vector3.zero);
        }
    }


    /// <summary>
    /// アクションからの面向きリセットコール
    /// </summary>
    private void InitRotate()
    {
        this.TargetRotate = this.defaultRotate;
    }

    /// <summary>
    /// アクションからの回転速度設定
    /// </summary>
    /// <param name="speed"></param>
    public override void SetupRotateSpeed(float speed)
    {
        // A speed of 0 or below restores the default rotate speed.
        this.RotateSpeed = speed > 0 ? speed : GetDefaultRotateSpeed();
    }

    /// <summary>
    /// 死亡時に同時に送られるメッセージの定義.
    /// </summary>
    /// <returns>送信するメッセージ配列</returns>
    public override string[] ForceExecActionObjectName()
    {
        return this.execActionObjectName;
    }

    /// <summary>
    /// ビックリマーク出ないよ.
    /// </summary>
    public override void ShowExplamationMark()
    { }

    /// <summary>
    /// 歩くモーション：見えないので.
    /// </summary>
    public override void PlayMotionWalk()
    { PlayMotionIdle(); }

    /// <summary>
    /// 走るモーション：見えないので.
    /// </summary>
    public override void PlayMotionRun()
    { PlayMotionIdle(); }
}
