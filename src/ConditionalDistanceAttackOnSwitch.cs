/*
 * Extends the conditional attack switch so it only accepts hits from the local, living, non-Friend
 * player standing within a set distance. It also shows its idle effect only while no qualifying
 * player is near. Until the switch is valid, a coroutine checks every half second on the
 * non-MIRROR side, toggles the Animator's Active flag and sends a boolean packet that peers apply
 * in HandleCoopEvent. Becoming valid, through SetupValid or Validate, stops the coroutine, clears
 * the effect and disables a trigger collider. Distances are measured on the horizontal plane from
 * the position captured in Start.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 条件付き距離攻撃スイッチ.
/// </summary>
public class ConditionalDistanceAttackOnSwitch : ConditionalAttackOnSwitch
{
    private const string ANIM_PARAM_EFFECT = "Active";
    
    /// <summary>
    /// プレイヤーとの距離チェック間隔(秒)
    /// </summary>
    private const float DISTANCE_CHECK_TIME = 0.5f;
    
    /// <summary>
    /// Radius in world units. SetupQuestData replaces the default 5 with atk * 0.01 when atk is
    /// positive; for example, atk 300 gives 3.0.
    /// </summary>
    private float CheckDistance = 5;        // プレイヤーとの有効距離
    /// <summary>
    /// True while the switch is not yet valid, which keeps the DistanceUpdate loop running.
    /// </summary>
    private bool IsDistanceCheckable;       // 有効距離計算可能か    
    private bool IsDistanceEffectActive;    // 通常エフェクトが有効か    
    private Coroutine DistanceUpdateCoroutine;
    private Vector3 MyPosition;
    
    protected override void Start()
    {
        base.Start();
        // Outside a quest scene the animator is stopped and MyPosition is left at its default.
        if(!Singleton<InGameManager>.IsValid() || !Singleton<StageManager>.IsValid())
        {
            // クエストシーンじゃなかったら停止
            m_Animator.enabled = false;
            return;
        }
        // Captured once with its height zeroed, so the check ignores vertical offset and does not
        // follow later movement of the switch.
        this.MyPosition = this.myTransform.position;
        this.MyPosition.y = 0;
    }
    
    protected override void SetupValid(bool isValid)
    {
        // Local distance state is updated first, then the base handles the switch's own validity.
        this.SetValid(isValid);
        base.SetupValid(isValid);
    }

    private void SetValid(bool isValid)
    {
        // An invalid switch checks distance and shows its effect; a valid one does neither.
        this.IsDistanceCheckable = !isValid;
        this.ChangeEffectActive(!isValid);

        if(isValid)
        {
            // Stops the polling so no further effect toggles or packets are sent once the switch
            // is valid.
            if(this.DistanceUpdateCoroutine != null)
            {
                StopCoroutine(this.DistanceUpdateCoroutine);
                this.DistanceUpdateCoroutine = null;
            }
            // Only a trigger collider is disabled, so a valid switch stops receiving trigger
            // contacts.
            if(collider != null && collider.isTrigger)
            {
                // 当たり判定を無効にする
                collider.enabled = false;
            }
        }
        else
        {
            // プレイヤーとの距離確認処理開始
            this.DistanceUpdateCoroutine = this.StartCoroutine(this.DistanceUpdate());
        }
    }

    /// <summary>
    /// クエストデータの設定.
    /// </summary>
    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);
        
        var placement = baseData as InGameManager.PlacementObject;
        // atk doubles as the distance in hundredths of a unit, and talkEventName doubles as the
        // failure message; a missing or zero value keeps the default.
        if(placement.generateData != null)
        {
            if(placement.generateData.atk > 0f)
            {
                // 距離
                this.CheckDistance = placement.generateData.atk * 0.01f;
            }
            
            // 起動失敗時のメッセージ
            if(!string.IsNullOrEmpty(placement.generateData.talkEventName))
            {
                this.m_FailedSwitchMessage = placement.generateData.talkEventName;
            }
        }
    }

    /// <summary>
    /// 起動が成功した時の処理
    /// </summary>
    protected override void Validate()
    {
        // Validation stops distance tracking and hides the effect before the base success handling
        // runs.
        this.SetValid(true);
        base.Validate();
    }

    protected override void HitReaction_Impl(AttackCollision ac)
    {
        // A hit reaches the base handling only when it comes from the local player inside the
        // radius; on the MIRROR side of 2-player co-op every hit is dropped. Dropped hits get no
        // reaction at all.
        if(this.IsValidAttack(ac))
        {
            base.HitReaction_Impl(ac);
        }
    }
    
    /// <summary>
    /// 指定距離プレイヤーがいれば通常エフェクトを非表示にする処理
    /// </summary>
    private IEnumerator DistanceUpdate()
    {
        while(this.IsDistanceCheckable)
        {
            // The wait comes first, so the first check happens half a second after start. The flag
            // is tested again after the wait because the switch may have become valid in the
            // meantime.
            yield return new WaitForSeconds(DISTANCE_CHECK_TIME);

            // MIRROR instances skip the check and rely on the boolean packet from the owning side.
            if(this.IsDistanceCheckable && this.CoopMode != CoopModeType.MIRROR)
            {
                // 通常エフェクトが表示されてるかチェック
                bool showEffect = !this.IsValidPlayerInsideDistance();
                // For example, if the effect is shown (true) and a valid player steps within
                // range, showEffect becomes false, so the effect is hidden and one packet is sent.
                // While nothing changes, no packets go out.
                if(this.IsDistanceEffectActive != showEffect)
                {
                    // 通常エフェクトの有効状態を変更
                    this.ChangeEffectActive(showEffect);
                    // 有効状態変更をマルチクライアントに通知
                    this.SendActiveChangePacket(showEffect);
                }
            }
        }
    }
    
    /// <summary>
    /// 指定の距離に有効なプレイヤーが存在するか
    /// </summary>
    private bool IsValidPlayerInsideDistance()
    {
        if(Singleton<InGameManager>.IsValid())
        {
            for(int i = 0; i < Singleton<InGameManager>.I.players.Length; i++)
            {
                Player player = Singleton<InGameManager>.I.players[i];
                if(player != null)
                {
                    // In 4-player co-op every nearby valid player counts; otherwise only the local
                    // character counts. Both cases also require IsValidAttackableConditional with
                    // 0 to accept the player.
                    if(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop4)
                    {
                        // 4人協力の場合は距離だけで判定
                        if(this.IsValidPlayer(player) && this.IsPlayerInsideDistance(player) && this.m_conditionalChecker.IsValidAttackableConditional(0, player))
                        {
                            // 指定の距離に有効なプレイヤーがいた
                            return true;
                        }
                    }
                    else
                    {
                        // 2Pは MIRROR なのでそれ以外のプレイヤーが処理するものとする
                        if(this.IsValidPlayer(player) && player.IsMyChara() && this.IsPlayerInsideDistance(player) && this.m_conditionalChecker.IsValidAttackableConditional(0, player))
                        {
                            // 指定の距離に有効なプレイヤーがいた
                            return true;
                        }
                    }
                }
            }
        }
        // 指定の距離に有効なプレイヤーはいなかった
        return false;
    }
    
    /// <summary>
    /// 攻撃が有効かどうか
    /// </summary>
    private bool IsValidAttack(AttackCollision ac)
    {
        if(!this.IsValidClient())
        {
            // マルチの場合、無効なクライアント
            return false;
        }
        
        Player player = ac.Attacker as Player;
        // An attacker that is not a Player never counts.
        return player != null && this.IsValidPlayer(player) && player.IsMyChara() && this.IsPlayerInsideDistance(player);
    }
    
    /// <summary>
    /// プレイヤーが有効かどうか
    /// </summary>
    private bool IsValidPlayer(Player player)
    {
        // Players that are inactive in the hierarchy, dead, on the Friend layer, or enemies are
        // rejected.
        if(!player.gameObject.activeInHierarchy || !player.IsAlive() || player.gameObject.layer == LayerMask.NameToLayer("Friend") || player.IsEnemy())
        {
            return false;
        }
        return true;
    }
    
    /// <summary>
    /// プレイヤーがこのオブジェクトの有効距離内にいるか
    /// </summary>
    private bool IsPlayerInsideDistance(Player player)
    {
        // The player centre is flattened to y 0 like MyPosition, so this is a horizontal distance.
        // For example, MyPosition (0,0,0) and a player at (3,2,4) give 5, which is not below the
        // default 5, so that player is outside.
        this.pos = player.GetCenterPosition();
        this.pos.y = 0f;
        float dist = Vector3.Distance(this.MyPosition, this.pos);
        return dist < this.CheckDistance;
    }
    
    Vector3 pos = Vector3.zero;

    public override bool HandleCoopEvent(Coop_Model_Base model)
    {
        var type = model.packet_type;
        switch(type)
        {
            case PACKET_TYPE.BOOLEAN:
                {
                    // Applies the sender's effect state without sending it on, so peers follow the
                    // toggle without echoing it.
                    Coop_Model_Bool model_bool = model as Coop_Model_Bool;
                    this.ChangeEffectActive(model_bool.Value);
                    return true;
                }
        }
        return base.HandleCoopEvent(model);
    }
    
    /// <summary>
    /// MIRROR(他のプレイヤーが操作を行う側)以外がコールバック先になっているかどうか
    /// </summary>
    private bool IsValidClient()
    {
        // Only the MIRROR side of 2-player co-op is refused; solo play and 4-player co-op always
        // pass.
        if(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop2p && this.CoopMode == CoopModeType.MIRROR)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 通常エフェクト有効状態の変更をマルチプレイに通知する処理
    /// </summary>
    private void SendActiveChangePacket(bool val)
    {
        // Sends only when CoopManager reports synchronisation; otherwise the change stays local.
        if (CoopManager.IsSynchronize)
        {
            var packet = new Coop_Model_Bool();
            packet.Value = val;
            packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
            Singleton<CoopManager>.I.SendInGamePacketBroadcast<Coop_Model_Bool>(packet);
        }
    }

    /// <summary>
    /// 通常エフェクトの有効状態を変更する処理
    /// </summary>
    private void ChangeEffectActive(bool showEffect)
    {
        // Records the state so DistanceUpdate only reacts to changes, and drives the Animator's
        // Active bool.
        this.IsDistanceEffectActive = showEffect;
        m_Animator.SetBool(ANIM_PARAM_EFFECT, this.IsDistanceEffectActive);
    }

    protected override void OnDestroy()
    {
        // Stops any running distance coroutine before the base teardown.
        if (this.DistanceUpdateCoroutine != null)
        {
            StopCoroutine(this.DistanceUpdateCoroutine);
            this.DistanceUpdateCoroutine = null;
        }
        base.OnDestroy();
    }
}
