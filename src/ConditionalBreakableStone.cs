/*
 * Makes a breakable object that can only be damaged when the placement's conditions are met; it
 * plays a statue sound and no visual effect when it breaks. SetupQuestData builds the
 * ConditionalChecker that every hit path and validity filter relies on, so it must run before hits
 * arrive. A hit that passes the checker unlocks it and continues into the base reaction. A hit
 * that fails plays the guard sound and effect, and in co-op broadcasts a CONDITIONAL_GUARD packet
 * that peers replay through HandleCoopEvent with syncing off.
 */
using UnityEngine;

/// <summary>
/// 条件付き破壊可能.
/// </summary>
public class ConditionalBreakableStone : BreakableObjectBase
{
    private EffectController guardEffect = null;	// ガードエフェクト
    private ConditionalChecker m_conditionalChecker;

    /// <summary>
    /// Breaking shows no visual effect; only the sound from PlayBreakSE marks it.
    /// </summary>
    public override void PlayBreakEffect()
    {
    }

    public override void PlayBreakSE()
    {
        Singleton<SoundManager>.I.Play(SoundManager.SE.statue, false, 0.0f);
    }

    /// <summary>
    /// クエストデータの設定
    /// </summary>
    /// <param name="data"></param>
    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);
        // Reads the placement from the baseData stored by the base setup; if baseData is not a
        // PlacementObject, the checker is built from null.
        var placement = baseData as InGameManager.PlacementObject;
        m_conditionalChecker = new ConditionalChecker(placement);
    }

    /// <summary>
    /// ヒット時の反応
    /// </summary>
    protected override void HitReaction(Collider collider)
    {
        var ac = collider.gameObject.GetComponent<AttackCollision>();
        HitReaction_Impl(ac);
    }

    /// <summary>
    /// ヒット時の反応
    /// </summary>
    protected override void HitReaction(AttackCollision ac)
    {
        HitReaction_Impl(ac);
    }

    /// <summary>
    /// Both HitReaction overloads converge here, so collider hits and direct attack hits get the
    /// same condition check.
    /// </summary>
    private void HitReaction_Impl(AttackCollision ac)
    {
        // ターゲット判定
        if (m_conditionalChecker.IsValidAttackable(ac) == true)
        {
            m_conditionalChecker.UnLock(); // ロックを解除する
            base.HitReaction(ac);
        }
        else
        {
            PlayGurdReaction(true);
        }
    }

    /// <summary>
    /// ガードエフェクトを登場させる.
    /// </summary>
    protected virtual void PlayGurdReaction(bool isSync)
    {
        Singleton<SoundManager>.I.Play(SoundManager.SE.guard, false, 0.0f);
        if (guardEffect != null)
        {
            // Destroys any guard effect still shown before spawning a new one, so repeated refused
            // hits keep a single effect.
            Singleton<EffectManager>.I.Destroy(guardEffect);
            guardEffect = null;
        }

        guardEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.PuzzleSwitchSkillAtk, transform);
        guardEffect.LocalScale = myTransform.lossyScale;
        guardEffect.Parent = myTransform;

        // Co-op only counts when the CoopManager singleton exists, so offline play never builds a
        // packet.
        var isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;

        //----------------------------------------------
        // パケット送受信
        if (isSync == true)
        {
            if (isCoop == true)
            {
                var packet = new Coop_Model_ConditionalGuard();
                packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this); // 送信先は「対象のオブジェクト」
                Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_ConditionalGuard>(packet);
            }
        }
        //----------------------------------------------
    }

    public override bool HandleCoopEvent(Coop_Model_Base model)
    {
        var type = model.packet_type;

        switch (type)
        {
            // ガードエフェクト登場
            case PACKET_TYPE.CONDITIONAL_GUARD:
                // Replays a peer's guard locally with isSync false, which prevents an echo; other
                // packets go to the base handler.
                PlayGurdReaction(false);
                return true;
        }

        return base.HandleCoopEvent(model);
    }

    /// <summary>
    /// コールバック.
    /// 優先度の高い攻撃を受けたか.
    /// </summary>
    protected override bool IsValidAttackCollision(AttackCollision ac)
    {
        // Whether an attack collision is accepted is decided by the checker, given this object's
        // IsAttackable and placement data.
        return m_conditionalChecker.IsValidAttackCollisionForPlacementObject(
            ac,
            IsAttackable,
            baseData);
    }

    /// <summary>
    /// コールバック.
    /// 優先度の高い攻撃を受けたか.
    /// </summary>
    protected override bool IsValidDamage(Collider collider)
    {
        return m_conditionalChecker.IsValidDamageForPlacementObject(
            collider,
            IsAttackable,
            baseData);
    }
};
