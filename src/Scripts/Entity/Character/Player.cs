/*
 * Handles several player actions: the charge effect and sound for each charge stage, removing that
 * effect, applying hate to one target or to everyone in an area, counting down the counter window,
 * starting a pursuit once a tracked bullet has burst and hit, and tracking how long the player has
 * had no target. The charge path goes from CreateChargeEffect through GetChargeEffect, which
 * supplies a card or extend-data effect id. A positive id there wins over the weapon-based effect.
 * m_ChargeEffect holds at most one charge effect, replaced on each stage and cleared by
 * DeleteChargeEffect. UpdatePursuitOnHit stores pursuitOnHitPosition, which SetMovePursuitTarget
 * reads to aim the player and size its speed.
 */
using System.IO;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
///     プレイヤーキャラクタクラス
/// </summary>
public partial class Player : Character
{
    /// <summary>
    /// チャージエフェクトを作る
    /// </summary>
    /// <param name="mode">段階</param>
    private void CreateChargeEffect( int mode, int maxCount )
    {
        // ゆらゆら上に登っていくエフェクト
        PlayEffect(EffectManager.Effect.Charge, this.name, Vector3.zero);

        // チャージエフェクト
        if (null != this.m_ChargeEffect)
        {
            // The previous stage's effect is destroyed before a new one is made, so charge stages
            // never stack effects on the player.
            Singleton<EffectManager>.I.Destroy(m_ChargeEffect, true);
            this.m_ChargeEffect = null;
        }

        // デフォルト
        var seId   = SoundManager.DirectActionSe.se_as_00050180_0;
        var effId  = EffectManager.Effect.ChargePhase0;
        var cardId = this.GetChargeEffect(mode);

        if (this.EquipWeapon != null)
        {
            switch (this.EquipWeapon.type)
            {
                // 剣
                case Refer.WeaponType.Sword:
                    // Sword sets its own sound and effect for every stage. Only stage 1 of a
                    // two-stage charge with a gauge attack action switches to the special card
                    // effect.
                    seId = SoundManager.DirectActionSe.se_as_00010180_0;
                    effId = EffectManager.Effect.ChargePhase2;

                    if (this.gaugeAttackAction != null)
                    {
                        if (mode == 1 && maxCount == 2)
                        {
                            seId = SoundManager.DirectActionSe.se_as_00050180_2;
                            cardId = (int)QuestGenerateModel.ActionSkill.SpecialActionChargeEffectId;
                        }
                    }
                    break;
                // 格闘
                case Refer.WeaponType.Glove:
                    // Glove ignores maxCount, so any stage-1 charge with a gauge attack action
                    // gets the special effect and sound.
                    seId = SoundManager.DirectActionSe.se_as_00020180_0;
                    effId = EffectManager.Effect.ChargePhase0;

                    if (mode == 1 && this.gaugeAttackAction != null)
                    {
                        seId = SoundManager.DirectActionSe.se_as_00050180_3;
                        cardId = (int)QuestGenerateModel.ActionSkill.SpecialActionChargeEffectId;
                    }
                    break;
                // 杖
                case Refer.WeaponType.Rod:
                    // Rod gives each of stages 0 to 2 its own sound and effect. Stage 0 uses the
                    // rod-only special id, and stages 1 and 2 use the common special id.
                    switch (mode)
                    {
                        case 0:
                            seId = SoundManager.DirectActionSe.se_as_00060180_0;
                            effId = EffectManager.Effect.ChargePhase2;

                            if (this.gaugeAttackAction != null)
                                cardId = (int)QuestGenerateModel.ActionSkill.SpecialActionChargeEffectIdForRod;
                            break;

                        case 1:
                            seId = SoundManager.DirectActionSe.se_as_00050180_2;
                            effId = EffectManager.Effect.ChargeRodPhase2;

                            // With a gauge attack action but maxCount other than 2, stage 1 keeps
                            // ChargeRodPhase2 and whatever card id GetChargeEffect returned.
                            if (this.gaugeAttackAction != null && maxCount == 2)
                            {
                                seId = SoundManager.DirectActionSe.se_as_00050180_3;
                                cardId = (int)QuestGenerateModel.ActionSkill.SpecialActionChargeEffectId;
                            }
                            break;
                            
                        case 2:
                            seId = SoundManager.DirectActionSe.se_as_00050180_3;
                            effId = EffectManager.Effect.ChargePhase3;

                            if (this.gaugeAttackAction != null)
                                cardId = (int)QuestGenerateModel.ActionSkill.SpecialActionChargeEffectId;
                            break;
                    }
                    break;
                // 斧
                case Refer.WeaponType.Axe:
                    // Axe stage 3 leaves effId at the default but always sets the special card id,
                    // so the weapon effect is never shown at that stage. Stage 2 needs both
                    // maxCount 3 and a burst gauge controller instead of a gauge attack action.
                    switch (mode)
                    {
                        case 0:
                            seId = SoundManager.DirectActionSe.se_as_00030180_0;
                            effId = EffectManager.Effect.ChargePhase0;
                            break;
                        case 1:
                            seId = SoundManager.DirectActionSe.se_as_00030180_1;
                            effId = EffectManager.Effect.ChargePhase2;
                            break;
                        case 2:
                            seId = SoundManager.DirectActionSe.se_as_00030180_1;
                            effId = EffectManager.Effect.ChargePhase3;

                            if (maxCount == 3 && this.burstSkillGaugeController != null)
                                cardId = (int)QuestGenerateModel.ActionSkill.SpecialActionChargeEffectId;
                            break;
                        case 3:
                            seId = SoundManager.DirectActionSe.se_as_00030180_1;
                            cardId = (int)QuestGenerateModel.ActionSkill.SpecialActionChargeEffectId;
                            break;
                    }
                    break;

                // 槍
                case Refer.WeaponType.Spear:
                    // Spear keeps the default sound and effect at every stage unless the special
                    // condition below holds.
                    if (this.gaugeAttackAction != null)
                    {
                        if (mode == 1 && maxCount == 2)
                        {
                            seId = SoundManager.DirectActionSe.se_as_00050180_2;
                            cardId = (int)QuestGenerateModel.ActionSkill.SpecialActionChargeEffectId;
                        }
                    }
                    break;
                // 弓
                case Refer.WeaponType.Bow:
                    // Bow stage 0 falls through with the defaults. Stage 4 changes nothing unless
                    // it is the last of five stages with a burst gauge controller.
                    switch (mode)
                    {
                        case 1:
                            seId = SoundManager.DirectActionSe.se_as_00050180_1;
                            effId = EffectManager.Effect.ChargePhase1;
                            break;
                        case 2:
                            seId = SoundManager.DirectActionSe.se_as_00050180_2;
                            effId = EffectManager.Effect.ChargePhase2;
                            break;
                        case 3:
                            seId = SoundManager.DirectActionSe.se_as_00050180_3;

                            // Example: a bow charge with maxCount 4 reaching stage 3 with a burst
                            // gauge controller gets the special card id while effId stays at the
                            // default, which goes unused. Without the controller it gets
                            // ChargePhase3, though a positive id from GetChargeEffect still takes
                            // precedence.
                            if (maxCount == 4 && this.burstSkillGaugeController != null)
                                cardId = (int)QuestGenerateModel.ActionSkill.SpecialActionChargeEffectId;
                            else
                                effId = EffectManager.Effect.ChargePhase3;
                            break;
                        case 4:
                            if (maxCount == 5 && this.burstSkillGaugeController != null)
                            {
                                seId = SoundManager.DirectActionSe.se_as_00050180_3;
                                cardId = (int)QuestGenerateModel.ActionSkill.SpecialActionChargeEffectId;
                            }
                            break;
                    }
                    break;
                // 双剣
                case Refer.WeaponType.DoubleSword:
                    // DoubleSword and RiderLance below use the same sound, effect and stage-1
                    // special rule.
                    seId = SoundManager.DirectActionSe.se_as_00070180_0;
                    effId = EffectManager.Effect.ChargePhase2;
                    if (mode == 1 && this.gaugeAttackAction != null)
                    {
                        seId = SoundManager.DirectActionSe.se_as_00050180_3;
                        cardId = (int)QuestGenerateModel.ActionSkill.SpecialActionChargeEffectId;
                    }
                    break;
                // 騎装槍
                case Refer.WeaponType.RiderLance:
                    seId = SoundManager.DirectActionSe.se_as_00070180_0;
                    effId = EffectManager.Effect.ChargePhase2;
                    if (mode == 1 && this.gaugeAttackAction != null)
                    {
                        seId = SoundManager.DirectActionSe.se_as_00050180_3;
                        cardId = (int)QuestGenerateModel.ActionSkill.SpecialActionChargeEffectId;
                    }
                    break;

                // 盾
                case Refer.WeaponType.Orb:
                    // チェンジャー変形中は段階1、それ以外は段階0の時だけバースト演出入れる
                    if (mode == ( this.IsChangingChanger() ? 1 : 0 ) && this.burstSkillGaugeController != null)
                    {
                        seId = SoundManager.DirectActionSe.se_as_00050180_3;
                        cardId = (int)QuestGenerateModel.ActionSkill.SpecialActionChargeEffectId;
                    }
                    else
                    {
                        seId = SoundManager.DirectActionSe.se_as_00050180_1;
                        // Sub-type 0 keeps the plain stage-1 effect; any other sub-type value
                        // selects the changer colour.
                        if (this.CurrentWeaponSubType == 0)
                        {
                            effId = EffectManager.Effect.ChargePhase1;
                        }
                        else
                        {
                            // ビーストチェンジャー時だけエフェクトを黄色にする
                            effId = EffectManager.Effect.ChargeOrbChanger;
                        }
                    }
                    break;

                // 狂戦士
                case Refer.WeaponType.Berserker:
                    // Berserker leaves stage 0 at the defaults. Stage 3 uses the special id
                    // whenever a gauge attack action exists, whatever maxCount is.
                    switch (mode)
                    {
                        case 1:
                            seId = SoundManager.DirectActionSe.se_as_00050180_1;
                            effId = EffectManager.Effect.ChargePhase1;
                            break;
                        case 2:
                            seId = SoundManager.DirectActionSe.se_as_00050180_2;
                            effId = EffectManager.Effect.ChargePhase2;
                            break;
                        case 3:
                            seId = SoundManager.DirectActionSe.se_as_00050180_3;
                            effId = EffectManager.Effect.ChargePhase3;

                            if (this.gaugeAttackAction != null)
                                cardId = (int)QuestGenerateModel.ActionSkill.SpecialActionChargeEffectId;
                            break;
                    }
                    break;

                // RuneSaber sets only stages 0 and 1; any later stage keeps the defaults and the
                // id from GetChargeEffect.
                case Refer.WeaponType.RuneSaber:
                    switch (mode)
                    {
                        case 0:
                            seId = SoundManager.DirectActionSe.se_as_00030180_0;
                            effId = EffectManager.Effect.ChargePhase0;
                            break;
                        case 1:
                            seId = SoundManager.DirectActionSe.se_as_00030180_1;
                            effId = EffectManager.Effect.ChargePhase2;

                            if (this.burstSkillGaugeController != null)
                            {
                                seId = SoundManager.DirectActionSe.se_as_00050180_3;
                                cardId = (int)QuestGenerateModel.ActionSkill.SpecialActionChargeEffectId;
                            }
                            break;
                    }
                    break;
            }
        }

        // The sound plays on every call, including weapon types with no case here, which use the
        // default sound.
        Singleton<SoundManager>.I.PlaySplitSE(seId, false, 0f, false, false);

        // エフェクト作る
        if (cardId > 0)
        {
            // カードエフェクト
            this.m_ChargeEffect = Singleton<EffectManager>.I.Create(cardId, this.myTransform);
        }
        else
        {
            // 武器エフェクト
            this.m_ChargeEffect = Singleton<EffectManager>.I.Create(effId, this.myTransform);
        }

        // Parenting to the player and zeroing the local offset and scale keeps the effect centred
        // on the player as it moves.
        this.m_ChargeEffect.Parent = this.myTransform;
        this.m_ChargeEffect.LocalPosition = Vector3.zero;
        this.m_ChargeEffect.LocalScale = Vector3.one;

        // 特定カードの奥義の時だけエフェクトを回転に追従させる
        if (cardId > 0 && unit.Card.cardId == 20104420 && (!this.IsAdvancedJob() || !this.IsStyleJob()))
        {
            // Rotation follows only for a card effect on that one card id, unless the player is
            // both an advanced job and a style job.
            this.m_ChargeEffect.isDependRotation = true;
        }
        else
        {
            // Both branches set the flag, so a new effect never keeps a value from elsewhere.
            this.m_ChargeEffect.isDependRotation = false;
        }
    }

    /// <summary>
    ///     チャージエフェクトの取得
    /// </summary>
    /// <param name="mode">チャージ段階（０～）</param>
    /// <returns>エフェクトID（-1 = デフォルト）</returns>
    private int GetChargeEffect (int mode)
    {
        // -1 means no override; CreateChargeEffect treats only a positive id as a card effect.
        int id = -1;

        // While carrying a style change no card effect is chosen, so the weapon-based effect is
        // shown.
        if (this.IsCarryingStyleChange())
        {
            return id;
        }

        // デフォルトのエフェクトID取得
        id = this.unit.Card.GetDefaultDataChargeEffect(mode, this.CurrentWeaponSubType);

        // 拡張データから変更するチャージエフェクトID群を取得
        CardModel.Param.ExtendData edata = this.GetExtendData();
        // Extend data overrides only when its list has an entry for this stage and that entry is
        // positive. For example, with chargeEffects [0, 7], mode 1 gives 7, mode 0 keeps the card
        // default, and mode 2 is out of range and keeps the default.
        if (edata != null && edata.chargeData.chargeEffects.Count > mode &&
            edata.chargeData.chargeEffects[mode] > 0)
        {
            // チャージ別エフェクトが設定されていたらそっち優先
            id = edata.chargeData.chargeEffects[mode];
        }

        return id;
    }

    /// <summary>
    /// チャージエフェクトの削除
    /// </summary>
    private void DeleteChargeEffect()
    {
        // Both the weapon or card effect slot and the rising Charge effect started in
        // CreateChargeEffect are removed. The slot part does nothing when it is already empty.
        if (null != this.m_ChargeEffect)
        {
            Singleton<EffectManager>.I.Destroy(m_ChargeEffect, true);
            this.m_ChargeEffect = null;
        }

        StopEffect(EffectManager.Effect.Charge);
    }

    /// <summary>
    /// 単体挑発
    /// </summary>
    private void ProvocationSingle ()
    {
        if (this.TargetObject == null)
        {
            return;
        }

        // Only Character targets receive hate, a fixed 100 credited to this player, and show the
        // provocation effect. Other target objects are ignored.
        Character target = this.TargetObject as Character;
        if (target == null)
        {
            return;
        }

        // 挑発
        target.AddHate(this, 100.0f, 0.0f);

        // エフェクト
        Singleton<EffectManager>.I.Create(EffectManager.Effect.Provocation, target.statusTransform);
    }

    /// <summary>
    /// 範囲挑発
    /// </summary>
    private void ProvocationArea ()
    {
        if (this.effectArea == null)
        {
            return;
        }

        // Every character the area's owner filter lets through gets the same 100 hate and effect.
        // The area is then erased over 0.5 and cleared, so later calls return early until a new
        // area is set.
        List<Character> cs = this.effectArea.GetCharactersInside(this.effectArea.FilterOwner);
        foreach (Character c in cs)
        {
            // 挑発
            c.AddHate(this, 100.0f, 0.0f);

            // エフェクト
            Singleton<EffectManager>.I.Create(EffectManager.Effect.Provocation, c.statusTransform);
        }
        EraseAngleArea(this.effectArea, 0.5f);
        this.effectArea = null;
    }

    //カウンター時間更新
    private void UpdateCounter()
    {
        // A value of zero or less means no counter window is active, so nothing is counted.
        if (counterTime > 0)
        {
            //カウンター時間カウントダウン
            counterTime -= Singleton<TimeManager>.I.DeltaTime3D;

            //カウンター時間が0を回ったら
            if (counterTime <= 0)
            {
                //カウンターエフェクトを消す
                if (counterEffect != null)
                {
                    Singleton<EffectManager>.I.Destroy(counterEffect, true);
                    counterEffect = null;
                }

                //待機状態に戻す
                Idle();

                // The countdown can overshoot below zero, e.g. 0.01 left minus a 0.016 frame gives
                // -0.006, so it is pinned back to exactly 0.
                counterTime = 0;//念のため0初期化
            }
        }
    }

    /// <summary>
    /// Polled while waiting for a pursuit hit, it needs the bullet to have burst and hit its
    /// pursuit target. The wait flag is cleared before the move starts, so the pursuit begins only
    /// once per wait.
    /// </summary>
    void UpdatePursuitOnHit()
    {
        if (!this.isWaitPursuitOnHit)
        {
            return;
        }

        if( this.pursuitOnHitBulletController == null )
        {
            return;
        }

        if (this.pursuitOnHitBulletController.IsBursted && this.pursuitOnHitBulletController.IsHitPursuitTarget() )
        {
            this.isWaitPursuitOnHit = false;

            if (this.pursuitOnHitBulletController != null)
            {
                // The bullet's position at the moment of the hit becomes the destination that
                // SetMovePursuitTarget aims and measures toward.
                this.pursuitOnHitPosition = this.pursuitOnHitBulletController.myTransform.position;

                //移動コールバックを挿入
                SetMovePursuitAttack(0);
            }
        }
    }

    //ターゲットを狙うように移動する　指定時間で到達する速度で移動する
    public void SetMovePursuitTarget(float requiredTime)
    {
        // Does nothing unless the current state is a CharacterStateAction, since the turn is
        // written into that state's moveRotation.
        CharacterStateAction csa = this.StateContext.CurrentState as CharacterStateAction;
        if (csa == null)
        {
            return;
        }

        //向きを合わせる
        Vector3 lookDir = pursuitOnHitPosition - myTransform.position;
        // Height is dropped so turning and distance are measured only on the horizontal plane.
        // When the target is straight above or below, the facing is left unchanged.
        lookDir.y = 0;
        if (lookDir.sqrMagnitude > 0.0f)
        {
            csa.moveRotation = Quaternion.FromToRotation( myTransform.forward, lookDir );
        }

        //そこに辿り着くだけの移動速度を求め
        Vector3 d = pursuitOnHitPosition;
        d.y = 0;

        Vector3 s = myTransform.position;
        s.y = 0;

        // The speed is horizontal distance divided by requiredTime, then divided by
        // MoveSpeedCoefficient and multiplied by AttackSpeedRate. Example: 6 units in 0.5 gives
        // 12, and with a coefficient of 2 and a rate of 1 that becomes 6. requiredTime must be
        // above zero.
        float speed = (Vector3.Distance( d, s ) / requiredTime) / MoveSpeedCoefficient * AttackSpeedRate;

        //指定された到達時間分、そのスピードで移動する
        SetMoveUniformlyByDirectCall( speed, false);//ここで移動方法を指定してはいけない
    }


    /// <summary>
    /// Measures time without a target. It resets whenever a target exists, grows only while the
    /// stage accepts input, and resets when input is disabled. With no valid StageManager it is
    /// left unchanged.
    /// </summary>
    private void UpdateNonTargetingTimer()
    {
        // ターゲットが存在する場合
        if (this.TargetObject != null)
        {
            NonTargetingTimer = 0.0f;
        }
        // ターゲットが存在しない場合
        else
        {
            if (Singleton<StageManager>.IsValid())
            {
                // The cast through object requires the current stage state to derive from
                // StageManagerStateBase.
                if (((StageManagerStateBase)(object)Singleton<StageManager>.I.StateContext.CurrentState).IsInputEnable())
                {
                    // ターゲティングなしタイマーをカウント
                    NonTargetingTimer += Singleton<TimeManager>.I.DeltaTime3D;
                }
                else
                {
                    NonTargetingTimer = 0.0f;
                }
            }
        }
    }
}
