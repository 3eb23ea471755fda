/*
 * A summoned helper that stays near its summon owner. OnAppear refills HP from quest data, clears
 * statuses, takes on the owner, places itself next to the owner and restarts its AI. Warp runs
 * WarpCoroutine, which shrinks the model, moves it beside the owner and grows it back; OnWarpEnd
 * then turns the controller back on and clears the coroutine handle. Reinforcement statuses are
 * blocked except for a small set of buffs and regens.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 飛び回るお手伝い型のヘルパークラス
/// </summary>
public class HelperMonster : SummonsMonster
{
    /// <summary>ワープエフェクト発生タイミングでのコールバック</summary>
    public Action OnWarpAction;
    private Action<float> m_onUpdateWarp;
    /// <summary>
    /// Non-null while a warp is running; Warp uses it to avoid starting a second warp.
    /// </summary>
    private Coroutine m_warpCoroutine;

    /// <summary>アクティブ時に発生するエフェクト</summary>
    public EffectController ActiveEffect;

    /// <summary>武器の再生を Run ではなく Walk にする</summary>
    public override void PlayMotionRun() { PlayMotionWalk(); }

    protected override void Start()
    {
        base.Start();

        // SetSummonPosition で move speed buff が適用されてしまうのを防止
        IsAddSp = false;
    }

    public void UpdateSummonOwner(Character summonOwner)
    {
        SummonsOwner = summonOwner;
        // The owner parameter is set only when the AI exposes it; summonOwner must not be null.
        if (SummonsOwnerParameter != null) SummonsOwnerParameter.Value = summonOwner.gameObject;
    }

    public void OnAppear(Character summonOwner)
    {
        // HP and max HP are both taken from the quest data, so each appearance starts at full
        // health.
        Hp = (int)stageEnemyData.questData.maxHp;
        MaxHp = (int)stageEnemyData.questData.maxHp;

        RemoveStatusAll();
        UpdateSummonOwner(summonOwner);
        // The owner is set before positioning, because SetSummonPosition reads SummonsOwner.
        SetSummonPosition();
        ResetThinking(true);

        Idle(false);
    }

    public void OnReturn()
    {
        RemoveStatusAll();
        DestroyActiveEffect();
    }

    /// <summary>
    /// RushAttack スキルで使われる、死亡状態以外から呼び出し可能な WarpCoroutine のエントリークラス
    /// SummonsMonster の、死亡状態からも呼び出せる版と区別する
    /// </summary>
    public override void Warp()
    {
        // Only the original or standalone instance starts a warp.
        if (!IsOriginal && !IsStandalone)
            return;

        if (m_warpCoroutine == null)
            m_warpCoroutine = StartCoroutine(WarpCoroutine());
    }

    /// <summary>
    /// Warp の中身
    /// Override した側の関数が仮想関数でないために、このような形になっている
    /// </summary>
    public IEnumerator WarpCoroutine()
    {
        Idle(false);
        ActingAction = ActingActionMode.Normal; // Rush アタックからの Warp だとなぜか ActingActionMode が Idle から切り替わらないため

        if (controller != null)
        {
            // 移動スキルの思考ロジックが残ると、Warp スキルを実行した直後に再度ワープしてしまう
            controller.enabled = false;
            controller.isStopThinking = true;
        }

        // The same delegate drives the shrink tween and the grow tween.
        m_onUpdateWarp = (float value) => UpdateWarpEffect(value);

        if (OnWarpAction != null) OnWarpAction();
        iTween.ValueTo
        (
            gameObject,
            iTween.Hash
            (
                "name", "WARP_TO_TARGET", "from", 0f, "to", 1f, "time", 0.3f,
                "easetype", iTween.EaseType.easeInQuad, "onupdate", m_onUpdateWarp
            )
        );
        // The 0.3 s shrink finishes, then the model stays collapsed for the rest of the 0.7 s.
        yield return new WaitForSeconds(0.7f);

        // The helper is moved while collapsed, so the jump cannot be seen.
        SetSummonPosition();

        yield return new WaitForEndOfFrame();
        if (OnWarpAction != null) OnWarpAction();
        iTween.ValueTo
        (
            gameObject,
            iTween.Hash
            (
                "name", "WARP_TO_TARGET", "from", 1f, "to", 0f, "time", 0.3f,
                "easetype", iTween.EaseType.easeOutQuad, "onupdate", m_onUpdateWarp
            )
        );
        // Waits for the 0.3 s grow tween to end before control is handed back.
        yield return new WaitForSeconds(0.3f);

        // OnWarpEnd turns the controller back on and also stops and clears this coroutine's
        // handle.
        OnWarpEnd();
    }

    /// <summary>
    /// A static buffer shared by all instances; it is written and read within a single call.
    /// </summary>
    private static Vector3 _tmp_vec;

    /// <summary>
    /// At value 0 the scale equals the initial scale; as value rises, x and z shrink and y grows.
    /// For an initial scale of (1,1,1), value 0.5 gives (0.5,1.5,0.5) and value 1 gives (0,2,0).
    /// </summary>
    private void UpdateWarpEffect(float value)
    {
        _tmp_vec.x = (1 - value) * InitialTransformScale.x;
        _tmp_vec.y = InitialTransformScale.y + value * 1;
        _tmp_vec.z = (1 - value) * InitialTransformScale.y;
        transform.localScale = _tmp_vec;
    }

    /// <summary>
    /// ワープ中にモンスターが死亡したときなどに、falseback を呼ばないようにする
    /// </summary>
    public void ForceEndWarp()
    {
        // Ends a warp at once: the controller comes back and the coroutine is stopped without
        // waiting for its tweens.
        OnWarpEnd();
    }

    protected override void OnWarpEnd()
    {
        if (controller != null)
        {
            controller.enabled = true;
            controller.isStopThinking = false;
        }

        if (m_warpCoroutine != null)
        {
            StopCoroutine(m_warpCoroutine);
            m_warpCoroutine = null;
        }
    }

    public void SetSummonPosition()
    {
        // With the offset parameter, the offset vector is multiplied by the two radii added
        // together and read in the owner's local space. For example, radii 1 and 2 with an offset
        // of (1,0,0) on an unscaled owner put the helper 3 units to the owner's right. Without the
        // parameter, the helper is placed at the owner's position.
        var posParam = aiRuntimeController.GetParameter(AI_PARAM_NAME_WARP_POS_OFFSET) as AISystem.Vector3Parameter;
        if (posParam != null)
        {
            float offsetDist = GetRadius() + SummonsOwner.GetRadius();
            Vector3 overrideWarpPos = SummonsOwner.myTransform.TransformPoint(posParam.Value * offsetDist);
            InGameManager.SetupSummonCharaTransform(SummonsOwner, this, overrideWarpPos, SummonsOwner.myTransform.rotation);
        }
        else
        {
            InGameManager.SetupSummonCharaTransform(SummonsOwner, this, SummonsOwner.myTransform.position, SummonsOwner.myTransform.rotation);
        }
    }

    protected override bool IsUsingCharaAttackCollision(Refer.Status st)
    {
        // A reinforcement status that is not in the allowed set does not use the character attack
        // collision.
        if (IsReinforcementAttackCollision((int)st, 0) && !IsValidReinforcementStatus(st))
        {
            return false;
        }

        return true;
    }

    private bool IsValidReinforcementStatus(Refer.Status status)
    {
        // Only these six statuses can pass as reinforcements.
        if (status == Refer.Status.AtkUp || status == Refer.Status.DefUp || status == Refer.Status.HitUp || status == Refer.Status.Regen ||
            status == Refer.Status.PartyRegen || status == Refer.Status.SimpleRegen)
        {
            return true;
        }

        return false;
    }

    public override bool IsBlockStatus(Refer.Status statusId)
    {
        // Every reinforcement status is blocked except the allowed set; other statuses follow the
        // base rule.
        if (IsReinforcementAttackCollision((int)statusId, 0))
        {
            return !IsValidReinforcementStatus(statusId);
        }

        return base.IsBlockStatus(statusId);
    }

    public void DestroyActiveEffect()
    {
        Singleton<EffectManager>.I.Destroy(ActiveEffect, true);
        // The reference is cleared so that OnReturn followed by OnDestroy does not pass the same
        // effect twice.
        ActiveEffect = null;
    }

    protected override void OnDestroy()
    {
        DestroyActiveEffect();
        base.OnDestroy();
    }

    /// <summary>
    /// The same array instance is returned on every call.
    /// </summary>
    static readonly String[] execActionObjectName = { "パーツ表示切替", "SetHitMode", "SetNodeActive", "Visible", "SetupRotateSpeed" };
    public override String[] ForceExecActionObjectName()
    {
        return execActionObjectName;
    }

    /// <summary>
    /// true turns the controller on and resets an EnemyAIController to its defaults; false turns it
    /// off and stops its thinking.
    /// </summary>
    public void ResetThinking(bool enable)
    {
        if (controller != null)
        {
            controller.enabled = enable;
            controller.isStopThinking = !enable;

            if (enable)
            {
                var enemy = controller as EnemyAIController;
                if (enemy != null)
                {
                    enemy.SetDefault();
                }
            }
        }
    }
}
