/*
 * Runs a boss that grabs characters and can speed up its actions. Walk and run speed are
 * multiplied by moveSpeedRate. Setup fixes the motions that count as speed-up motions, namely
 * motion list entries 5 to 11. Update fetches the AI controller lazily; on the first successful
 * fetch it releases every caught character. The end of the catch skill is kept from releasing
 * grabbed targets.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// リンガー型異形.
/// </summary>
public class Monster_2060 : BossMonster
{
    /// <summary>
    /// Skill index turned into a real id by GetEnemySkillId in OnActionEndRelease.
    /// </summary>
    private const int ATTACK_ID_INDEX_CATCH = 3;    //!< 掴み判定のattackId

    /// <summary>
    /// Starts false; Setup sets it true during Start.
    /// </summary>
    private bool isSpeedUpActionEffect = false;
    private AIRuntimeController aiRuntimeController = null;
    /// <summary>
    /// Multiplier for GetWalkSpeed and GetRunSpeed; 1.0 leaves the base speed unchanged.
    /// </summary>
    private float moveSpeedRate = 1.0f;
    /// <summary>
    /// Holds resolved motion names, not indexes, so IsSpeedUpEnableMotion can compare them directly
    /// with a given name.
    /// </summary>
    private List<string> speedUpAnimationNameList = new List<string>();

    /// <summary>
    /// コルーチンスタート.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        // Setup runs after base.Start so the motion list can be resolved.
        this.Setup();
    }

    /// <summary>
    /// 更新.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // Retries every frame until a controller is found. After that the field stays set, so
        // FetchAIParam is not called again from here.
        if (null == this.aiRuntimeController)
        {
            this.FetchAIParam();
        }
    }

    /// <summary>
    /// 設定.
    /// </summary>
    private void Setup()
    {
        this.isSpeedUpActionEffect = true;
        this.speedUpAnimationNameList.Clear();
        // Adds the seven motions at indexes 5 through 11; earlier entries are cleared first, so
        // calling Setup twice does not create duplicates.
        this.speedUpAnimationNameList.Add(this.GetMotionNameWithMotionList(5));
        this.speedUpAnimationNameList.Add(this.GetMotionNameWithMotionList(6));
        this.speedUpAnimationNameList.Add(this.GetMotionNameWithMotionList(7));
        this.speedUpAnimationNameList.Add(this.GetMotionNameWithMotionList(8));
        this.speedUpAnimationNameList.Add(this.GetMotionNameWithMotionList(9));
        this.speedUpAnimationNameList.Add(this.GetMotionNameWithMotionList(10));
        this.speedUpAnimationNameList.Add(this.GetMotionNameWithMotionList(11));
    }

    /// <summary>
    /// AIからパラメータの取得.
    /// </summary>
    private void FetchAIParam()
    {
        EnemyAIController controller = this.controller as EnemyAIController;
        if (controller == null)
        {
            return;
        }

        this.aiRuntimeController = controller.aiRuntimeController;
        if (this.aiRuntimeController == null)
        {
            return;
        }

        // Runs once, when the AI first attaches, and drops every character currently held.
        this.ReleaseAllCatchCharacter(false);
    }

    /// <summary>
    /// 歩行速度取得.
    /// </summary>
    /// <returns>歩行速度.</returns>
    public override float GetWalkSpeed()
    {
        // For example, a base speed of 2.0 with a rate of 1.5 gives 3.0.
        return base.GetWalkSpeed() * this.moveSpeedRate;
    }

    /// <summary>
    /// 走行速度取得.
    /// </summary>
    /// <returns>走行速度.</returns>
    public override float GetRunSpeed()
    {
        return base.GetRunSpeed() * this.moveSpeedRate;
    }

    /// <summary>
    /// 移動・攻撃速度倍率の設定.
    /// </summary>
    /// <param name="rate">倍率.</param>
    protected void SetSpeedRate(float rate)
    {
        // Move and attack speed get the same multiplier; the other two setters can set them apart.
        this.SetMoveSpeedRate(rate);
        this.SetAttackSpeedRate(rate);
    }

    /// <summary>
    /// 移動速度倍率の設定.
    /// </summary>
    /// <param name="rate">倍率.</param>
    protected void SetMoveSpeedRate(float rate)
    {
        this.moveSpeedRate = rate;
    }

    /// <summary>
    /// 攻撃速度倍率の設定.
    /// </summary>
    /// <param name="rate">倍率.</param>
    protected  void SetAttackSpeedRate(float rate)
    {
        this.SetupAttackSpeedRate(rate);
    }

    /// <summary>
    /// 速度アップ対象モーションかを取得.
    /// </summary>
    /// <param name="name">モーション名.</param>
    /// <returns>flg.</returns>
    public override bool IsSpeedUpEnableMotion(string name)
    {
        // Exact, case-sensitive name match; if the list is cleared, no motion qualifies.
        return this.speedUpAnimationNameList.Contains(name);
    }

    /// <summary>
    /// 速度アップ対象モーション名のクリア.
    /// </summary>
    private void ClearSpeedUpAnimationList()
    {
        this.speedUpAnimationNameList.Clear();
    }

    /// <summary>
    /// 速度アップ対象モーション追加.
    /// </summary>
    /// <param name="index">アニメーションでのモーション名.</param>
    private void AddSpeedUpAnimationList(int index)
    {
        this.speedUpAnimationNameList.Add(this.GetMotionNameWithMotionList(index));
    }

    /// <summary>
    /// 速度アップActionを発動させるか.
    /// </summary>
    /// <returns>flg.</returns>
    public override bool IsSpeedUpActionEffect()
    {
        return this.isSpeedUpActionEffect;
    }

    /// <summary>
    /// 速度アップActionのActiveフラグ.
    /// </summary>
    /// <param name="flag">flg.</param>
    private void SetSpeedUpActionEffect(bool flag)
    {
        this.isSpeedUpActionEffect = flag;
    }

    /// <summary>
    /// スタン状態.
    /// </summary>
    /// <param name="time">経過時間.</param>
    private void ForceStun(int time)
    {
        // A fresh HitData with only statVal2 set carries the stun duration into Stun.
        AttackTable.HitData hitData = new AttackTable.HitData();
        hitData.statVal2 = time;
        this.AddStatus((CharacterStatus)this.Stun(hitData, null));
    }

    /// <summary>
    /// ステータスの削除.
    /// </summary>
    /// <param name="status">指定ステータスID.</param>
    private void RemoveStatus(int status)
    {
        // The int is cast straight to Refer.Status, so callers must pass a valid status value.
        base.RemoveStatus((Refer.Status)status);
    }

    /// <summary>
    /// 走行モーション.
    /// </summary>
    public override void PlayMotionRun()
    {
        // Running plays the walk motion; the run speed still comes from GetRunSpeed.
        PlayMotionWalk();
    }

    /// <summary>
    /// ターゲット補足時の処理.
    /// </summary>
    /// <param name="target">補足するキャラオブジェクト.</param>
    protected override void OnCatchTargetImpl(Character target)
    {
        base.OnCatchTargetImpl(target);
        // The base handling runs before OnStartCatchTarget.
        this.OnStartCatchTarget(target);
    }

    /// <summary>
    /// ThrowをしていないのにStateによってLostされるのを防止.
    /// </summary>
    /// <param name="skill">アクションで指定した状態スキル.</param>
    protected override void OnActionEndRelease(ActionSkillTable.Data skill)
    {
        // A null skill always goes to the base release. The catch skill returns early so its
        // grabbed targets stay held.
        if (skill != null)
        {
            int id_catch = GetEnemySkillId(ATTACK_ID_INDEX_CATCH);
            if (id_catch == skill.skillId)
            {
                return;
            }
        }

        base.OnActionEndRelease(skill);
    }
}
