/*
 * Locks a moving-floor switch behind placement conditions. Hits from a collider or an
 * AttackCollision go through one check against the ConditionalChecker built in SetupQuestData. A
 * passing hit sets IsUnlock and runs the base switch reaction. A failing one plays the guard sound
 * and effect and, in co-op, a CONDITIONAL_GUARD broadcast that peers replay without sending again.
 * When the switch logic later changes with IsUnlock set and the checker still locked, the checker
 * is unlocked and the child objects named crystal_disappear shrink away. The guard effect is
 * destroyed along with the switch.
 */
using UnityEngine;

public class ConditionalMoveFloorSwitch : MoveFloorSwitch 
{
    /// <summary>
    /// The current guard effect; it is replaced on each refused hit and destroyed in OnDestroy.
    /// </summary>
    private EffectController m_GurdEffect;

    private ConditionalChecker m_conditionalChecker;


    /// <summary>
    /// クエストデータの設定
    /// </summary>
    /// <param name="data"></param>
    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);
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

    void HitReaction_Impl(AttackCollision ac)
    {
        // ターゲット判定
        if(m_conditionalChecker.IsValidAttackable(ac) == true)
        {
            // Only the switch flag is set here. The checker itself stays locked until
            // OnLogicChange sees this flag.
            IsUnlock = true;			// ロックを解除する
            base.HitReaction(ac);
        }
        else
        {
            PlayGurdReaction(true);
        }
    }
    
    /// <summary>
    /// 条件を満たしているか判定.
    /// 条件を満たしていれば.
    /// </summary>
    protected override void OnLogicChange()
    {
        // Base logic runs first. The unlock step then fires at most once, because the checker no
        // longer reports locking after it.
        base.OnLogicChange();

        if(IsUnlock && m_conditionalChecker.IsLocking() == true)
        {
            m_conditionalChecker.UnLock(); // ロックを解除する
            DisappearCrystal();
        }
    }

    /// <summary>
    /// Disappearオブジェクトの削除
    /// </summary>
    protected virtual void DisappearCrystal()
    {
        // Only direct children are visited, so a deeper object with the same name is not shrunk.
        foreach (Transform child in transform)
        {
            if (child.name.Equals("crystal_disappear"))
            {
                // Each crystal scales to zero in local space over 0.5 s after a 0.1 s delay, with
                // an ease-in-back curve; the object itself stays in the hierarchy.
                iTween.ScaleTo(
                    child.gameObject,
                    iTween.Hash("scale", Vector3.zero,
                                "delay", 0.1f,
                                "time", 0.5f,
                                "islocal", true,
                                "easetype", iTween.EaseType.easeInBack));
            }
        }
    }

    /// <summary>
    /// ガードエフェクトを登場させる.
    /// </summary>
    private void PlayGurdReaction(bool isSync)
    {
        Singleton<SoundManager>.I.Play(SoundManager.SE.guard, false, 0.0f);
        if (m_GurdEffect != null)
        {
            // Keeps a single guard effect by destroying any previous one before creating the next.
            Singleton<EffectManager>.I.Destroy(m_GurdEffect);
            m_GurdEffect = null;
        }

        m_GurdEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.PuzzleSwitchSkillAtk, transform);
        m_GurdEffect.LocalScale = myTransform.lossyScale;
        m_GurdEffect.Parent = myTransform;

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

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removes a guard effect still showing so it does not outlive the switch.
        if (m_GurdEffect != null)
        {
            Singleton<EffectManager>.I.Destroy(m_GurdEffect);
        }
    }

    public override bool HandleCoopEvent(Coop_Model_Base model)
    {
        var type = model.packet_type;

        switch (type)
        {
            // ガードエフェクト登場
            case PACKET_TYPE.CONDITIONAL_GUARD:
                // Replays a peer's guard with isSync false so it is not broadcast again; other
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
