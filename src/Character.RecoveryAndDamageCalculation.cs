/*
 * Applies status recovery, status-nullify effects and burst gauge heals to characters, decides
 * whether an incoming attack collision counts, and adjusts and evaluates the damage a character
 * takes. The recovery and burst gauge entry points follow one pattern. When co-op sync is on, the
 * owner or standalone side broadcasts a packet and applies the effect locally, while a mirror only
 * forwards it to the host. In two-player co-op a reserves method then spreads the effect to buddy
 * or party members that pass IsEnableReserveHeal. Without sync, the hit's target type is resolved
 * locally against my character and the friends list. IsValidAttackCollision filters out ghosts,
 * stage actions, puppets, pumpkin bombs, avoidance and ignore-attack status before
 * IsValidAttackRelationship matches the hit target, and EvaluateDamageData layers status events,
 * absorption healing, mode counters and statistics on top of the base evaluation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Character
public partial class Character : StageObject
{
    /// <summary>
    /// ステータス回復
    /// </summary>
    /// <param name="status">回復ステータス</param>
    public void StatusRecovery(StatusData status)
    {
        // The hit entry is resolved from the attack table by AttackId and then HitId. An unknown
        // attack id or a null entry ends the call with no effect applied and no packet sent.
        AttackTable.HitData hit = null;
        if(AttackTable.Datas.ContainsKey(status.AttackId))
        {
            hit = AttackTable.Datas[status.AttackId].hitDatas[status.HitId];
        }
        else
        {
            return;
        }
        if(hit == null)
        {
            return;
        }
        
        // With sync on, the packet carries this object's stage id as its destination, so receiving
        // sides apply the status to the same character.
        if (CoopManager.IsSynchronize)
        {
            Coop_Model_Status coop_Model_Status = new Coop_Model_Status(status);
            coop_Model_Status.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);

            // 処理実行
			if ( IsOriginal || IsStandalone )
			{
				// Owner or standalone sides both broadcast and apply immediately. The mirror
				// branch only forwards the packet to the host and does not apply anything locally;
				// its comment says it waits for the owner side.
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Status>( coop_Model_Status );
                EvaluateStatusRecovery(status);
			}
			else
			if ( IsMirror )
			{
				Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_Status>( coop_Model_Status );
                // オーナー端末がやってくるまで適用は待機。
			}

            // This check sits outside the owner and mirror branches, so in two-player co-op the
            // reserve spread runs on whichever side called in.
            if (Singleton<CoopManager>.I.IsCoop2p)
            {
                // 予約処理
                StatusRecoveryReserves(status);
            }
        }
        else
        {
            // 自キャラが回復魔法を受けた時
            if (this == characterManager.myChara)
            {
                // 自身・パーティーに掛かる物
                if (hit.target == (int)Refer.AttackTarget.Myself || hit.target == (int)Refer.AttackTarget.Friend)
                {
                    // Only Myself and Friend targets heal my character directly.
                    // FriendWithoutMyself and FriendAndReservesWithoutMyself never reach this
                    // call.
                    EvaluateStatusRecovery(status);
                }

                // フレンドに掛かる物
                if (hit.target == (int)Refer.AttackTarget.Friend || hit.target == (int)Refer.AttackTarget.FriendWithoutMyself)
                {
                    // Friend appears in both conditions, so a Friend hit heals my character above
                    // and then each eligible friend here. A friend is skipped when it is my
                    // character, a helper, or running an auto support skill.
                    foreach (Character friend in Singleton<CharacterManager>.I.GetFriends())
                    {
                        // 自身にはかからない
                        if (friend == characterManager.myChara)
                        {
                            // Skipping my character stops a Friend hit from being applied to it a
                            // second time, since the block above already did.
                            continue;
                        }

                        // ヘルパーはかからない
                        if (characterManager.CheckHelper(friend))
                        {
                            continue;
                        }

                        // アビリティスキルによる自動発動中はかからない
                        if (friend.IsAutoSupportSkillActive)
                        {
                            continue;
                        }

                        friend.EvaluateStatusRecovery(status);
                    }   // foreach
                }   // if

                // 控えを含むフレンドに掛かる物
                if (hit.target == (int)Refer.AttackTarget.FriendAndReservesWithoutMyself)
                {
                    // This target uses the same GetFriends list and the same three exclusions as
                    // the friend loop above.
                    foreach (Character friend in Singleton<CharacterManager>.I.GetFriends())
                    {
                        // 自身にはかからない
                        if (friend == characterManager.myChara)
                        {
                            continue;
                        }

                        // ヘルパーはかからない
                        if (characterManager.CheckHelper(friend))
                        {
                            continue;
                        }

                        // アビリティスキルによる自動発動中はかからない
                        if (friend.IsAutoSupportSkillActive)
                        {
                            continue;
                        }

                        friend.EvaluateStatusRecovery(status);
                    }   // foreach
                }
            }
            // 他キャラ
            else
            {
                // Any character other than my own applies the recovery only to itself, whatever
                // the hit's target type.
                EvaluateStatusRecovery(status);
            }
        }   // CoopManager IsSynchronize
    }   // StatusRecovery

    /// <summary>
    /// ステータス予約回復
    /// </summary>
    /// <param name="status">回復ステータス</param>
    protected void StatusRecoveryReserves(StatusData status)
    {
        // The hit is resolved again here because this method can run without the caller's lookup.
        // A missing attack or null hit spreads nothing.
        AttackTable.HitData hit = null;
        if (AttackTable.Datas.ContainsKey(status.AttackId))
        {
            hit = AttackTable.Datas[status.AttackId].hitDatas[status.HitId];
        }
        else
        {
            return;
        }
        if (hit == null)
        {
            return;
        }

        // The buddy is the player in CoopManager's buddy slot. When this character is the buddy,
        // the effect spreads to buddyMembers; when it is my character, it spreads to partyMembers.
        // The two checks are independent ifs, not an else chain.
        Player buddy = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];

        // 対象は協力キャラ
        if (this == buddy)
        {
            // フレンドに掛かる物
            if (hit.target == (int)Refer.AttackTarget.Friend || hit.target == (int)Refer.AttackTarget.FriendWithoutMyself)
            {
                // Only Friend and FriendWithoutMyself hits spread to reserves. Myself and
                // FriendAndReservesWithoutMyself hits spread nothing.
                foreach (Character friend in Singleton<InGameManager>.I.buddyMembers)
                {
                    // 回復対象外
                    if (!IsEnableReserveHeal(friend, buddy))
                    {
                        continue;
                    }

                    friend.EvaluateStatusRecovery(status);
                }   // foreach
            }   // if
        }

        // 対象は自キャラ
        if (this == characterManager.myChara)
        {
            // フレンドに掛かる物
            if (hit.target == (int)Refer.AttackTarget.Friend || hit.target == (int)Refer.AttackTarget.FriendWithoutMyself)
            {
                // Party members get the same filter as buddy members: never my character, never
                // the buddy, and never anyone in auto support.
                foreach (Character character in Singleton<InGameManager>.I.partyMembers)
                {
                    // 回復対象外
                    if (!IsEnableReserveHeal(character, buddy))
                    {
                        continue;
                    }

                    character.EvaluateStatusRecovery(status);
                }   // foreach
            }   // if
        }
    }   // StatusRecoveryReserves

    /// <summary>
    /// ステータス回復
    /// </summary>
    /// <param name="status">回復ステータス</param>
    private void EvaluateStatusRecovery(StatusData status)
    {
        // This is the shared apply step for local, friend and reserve recipients. A missing attack
        // or null hit does nothing.
        AttackTable.HitData hit = null;
        if (AttackTable.Datas.ContainsKey(status.AttackId))
        {
            hit = AttackTable.Datas[status.AttackId].hitDatas[status.HitId];
        }
        else
        {
            return;
        }
        if (hit == null)
        {
            return;
        }

        // Only a StatusRecovery effect does anything here. Hits with any other effect fall through
        // and the method returns with no change.
        var effect = (Refer.Status)hit.effect;

        // ステータス回復魔法
        if (effect == Refer.Status.StatusRecovery)
        {
            // Num0 is the recovery amount handed to ReflectStatusRecovery. A false result means
            // nothing was recovered, so neither the effect nor the status holder is touched.
            int recoveryNum = (int)hit.Num0;

            // 発動失敗していたら
            if (ReflectStatusRecovery(recoveryNum) == false)
            {
                // 回復エフェクトを出さない
                return;
            }
            // 発動してたら
            else
            {
                // Num2 is the visual effect id. Zero or negative plays nothing. A positive id both
                // spawns the effect on this transform and is stored on the status holder, provided
                // EffectManager is valid.
                int effectId = (int)hit.Num2;

                if (effectId > 0 && Singleton<EffectManager>.IsValid())
                {
                    Singleton<EffectManager>.I.Create(effectId, myTransform);
                    m_StatusHolder.OverwriteEffectId(effectId);
                }
            }
        }
    }   // EvaluateStatusRecovery

    /// <summary>
    /// ステータス変化無効/強化解除回復
    /// </summary>
    /// <param name="status">回復ステータス</param>
    public void StatusInvalidPowerUp(StatusData status)
    {
        // Same lookup as StatusRecovery. An unknown attack or null hit neither sends a packet nor
        // applies anything.
        AttackTable.HitData hit = null;
        if (AttackTable.Datas.ContainsKey(status.AttackId))
        {
            hit = AttackTable.Datas[status.AttackId].hitDatas[status.HitId];
        }
        else
        {
            return;
        }
        if (hit == null)
        {
            return;
        }
        
        // This follows the same owner, mirror and standalone split as StatusRecovery, but has no
        // two-player reserve step, so only this character is affected.
        if (CoopManager.IsSynchronize)
        {
            Coop_Model_Status coop_Model_Status = new Coop_Model_Status(status);
            coop_Model_Status.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);

            // 処理実行
            if (IsOriginal || IsStandalone)
            {
                Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Status>(coop_Model_Status);
                // The already-resolved hit is passed straight to the HitData overload instead of
                // being looked up a second time.
                EvaluateStatusInvalidPowerUp(hit);
            }
            else
            if (IsMirror)
            {
                Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_Status>(coop_Model_Status);
                // オーナー端末がやってくるまで適用は待機。
            }
        }
        else
        {
            // Without sync the effect applies only to this character; no friend or target-type
            // expansion happens here.
            EvaluateStatusInvalidPowerUp(hit);
        }
    }   // StatusInvalidPowerUp

    /// <summary>
    /// ステータス回復
    /// </summary>
    /// <param name="status">回復ステータス</param>
    private void EvaluateStatusInvalidPowerUp(StatusData status)
    {
        // This overload re-resolves the hit from StatusData and forwards it, so both entry points
        // share the HitData implementation.
        AttackTable.HitData hit = null;
        if (AttackTable.Datas.ContainsKey(status.AttackId))
        {
            hit = AttackTable.Datas[status.AttackId].hitDatas[status.HitId];
        }
        else
        {
            return;
        }
        if (hit == null)
        {
            return;
        }

        EvaluateStatusInvalidPowerUp(hit);
    }   // EvaluateStatusInvalidPowerUp

    /// <summary>
    /// ステータス回復
    /// </summary>
    /// <param name="hit">ヒットデータ</param>
    private void EvaluateStatusInvalidPowerUp(AttackTable.HitData hit)
    {
        if (hit == null)
        {
            return;
        }

        // Only the ReinforcedInvalidAtk effect is handled. Any other effect value leaves the
        // character unchanged.
        var effect = (Refer.Status)hit.effect;

        // ステータス変化無効・強化解除魔法
        if (effect == Refer.Status.ReinforcedInvalidAtk)
        {
            // 回復数値
            int statusInvalid = (int)hit.Num0 % 10;
            // Digits are packed into the hit values: Num0's ones digit picks the recovery level,
            // num0's tens digit flags bullet removal, and num0 / 100 gives the passive skill type.
            // With 312 in both, that is level 2 (recovery -4), bullet flag 1 and cancel type 3.
            int recoveryNum = 0;

            // Ones digit 1 maps to -2 and 2 maps to -4. Any other digit leaves 0, which skips
            // ReflectStatusRecovery entirely.
            if (statusInvalid == 1)
            {
                recoveryNum = -2;
            }
            else if (statusInvalid == 2)
            {
                recoveryNum = -4;
            }

            // ステータス回復反映
            if (recoveryNum != 0 && ReflectStatusRecovery(recoveryNum))
            {
                // The status holder's effect id is overwritten only when a nonzero recovery
                // actually took effect.
                m_StatusHolder.OverwriteEffectId(hit.num2);
            }

            // 弾の削除
            int bullet = hit.num0 / 10 % 10;
            // Any nonzero tens digit removes every bullet; the digit's value beyond that is not
            // used.
            if (bullet > 0)
            {
                // 全ブルット削除
                RemoveAllBullets(false);
            }

            // パッシブスキルの削除
            int cancel = hit.num0 / 100;
            // cancel is everything from the hundreds digit up, so 1234 gives 12. It is forwarded
            // only when CanRemovePassiveSkill allows it for this character, and this class's
            // RemovePassiveSkill does nothing unless overridden.
            if (cancel > 0)
            {
                if (CanRemovePassiveSkill(this))
                {
                    // 存在するなら削除
                    RemovePassiveSkill(cancel);
                }
            }

            // エフェクト描画
            if (hit.num2 > 0 && Singleton<EffectManager>.IsValid())
            {
                // The effect plays whenever num2 is positive, even if no recovery happened. This
                // differs from the holder overwrite above, which needs a successful recovery.
                Singleton<EffectManager>.I.Create(hit.num2, myTransform);
            }
        }
    }   // EvaluateStatusInvalidPowerUp

    /// <summary>
    /// ユーザ協力時のバーストゲージ回復
    /// </summary>
    /// <param name="burstGaugeHealData">回復データ</param>
    /// <param name="healReserves">予約回復</param>
    /// <param name="coopReserves">協力予約回復</param>
    /// <param name="forceEvaluate">強制評価</param>
    public void BurstGaugeHeal(BurstGaugeHealData burstGaugeHealData, bool healReserves = false, bool coopReserves = true, bool forceEvaluate = false)
    {
        // The packet carries healReserves, and its destination is this object's stage id, so
        // receivers can route it to the same character.
        if (CoopManager.IsSynchronize)
        {
            Coop_Model_BurstGaugeHeal coop_Model_BurstGaugeHeal = new Coop_Model_BurstGaugeHeal(burstGaugeHealData, healReserves);
            coop_Model_BurstGaugeHeal.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);

            // 処理実行
            if (IsOriginal || IsStandalone)
            {
                // The owner applies locally but filters by target type. When the attacker is this
                // character, only Myself or Friend heals it; for any other attacker, any of the
                // three friend targets does.
                Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_BurstGaugeHeal>(coop_Model_BurstGaugeHeal);
                
                // 通常はハンドラ内で直接処理されるのでこれでよし
                if (burstGaugeHealData.Attacker == this)
                {
                    // 自分なら自分にかけることも……    
                    if (burstGaugeHealData.TargetType == Refer.AttackTarget.Myself || burstGaugeHealData.TargetType == Refer.AttackTarget.Friend)
                    {
                        EvaluateBurstGaugeHeal(burstGaugeHealData.HealValue);
                    }
                }
                else
				{
                    // 他人ならフレンドだけ受けられる
                    if (burstGaugeHealData.TargetType == Refer.AttackTarget.Friend || burstGaugeHealData.TargetType == Refer.AttackTarget.FriendWithoutMyself || burstGaugeHealData.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself)
                    {
                        EvaluateBurstGaugeHeal(burstGaugeHealData.HealValue);
                    }
                }
            }
            else
            if (IsMirror)
            {
                // The mirror only forwards the packet to the host; the local gauge is left as is.
                Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_BurstGaugeHeal>(coop_Model_BurstGaugeHeal);
                // オーナー端末がやってくるまで適用は待機。
            }

            // In two-player co-op the reserve spread runs only when coopReserves is true, so
            // callers that pass false keep the heal to this character.
            if (Singleton<CoopManager>.I.IsCoop2p)
            {
                // 予約処理
                if (coopReserves)
                {
                    BurstGaugeHealReserves(burstGaugeHealData);
                }
            }
        }
        else
        {
            // Without sync the attacker is taken as a Character, and heals from a helper take
            // their own branch before the my-character check.
            Character attacker = burstGaugeHealData.Attacker as Character;

            // 助太刀の側は別処理
            if (Singleton<CharacterManager>.I.IsHelper(attacker))
            {
                // 自キャラが回復魔法を受けた時
                if (this == characterManager.myChara)
                {
                    // フレンドに掛かる物
                    if (burstGaugeHealData.TargetType == Refer.AttackTarget.Friend || burstGaugeHealData.TargetType == Refer.AttackTarget.FriendWithoutMyself || burstGaugeHealData.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself)
                    {
                        // For a helper's heal landing on my character, friend targets heal each
                        // friend that is not a helper and not in auto support. Unlike the
                        // StatusRecovery loop, there is no explicit skip for my character.
                        foreach (Character friend in Singleton<CharacterManager>.I.GetFriends())
                        {
                            // ヘルパーはかからない
                            if (characterManager.CheckHelper(friend))
                            {
                                continue;
                            }

                            // アビリティスキルによる自動発動
                            if (friend.IsAutoSupportSkillActive)
                            {
                                continue;
                            }

                            friend.EvaluateBurstGaugeHeal(burstGaugeHealData.HealValue);
                        }   // foreach
                    }   // if
                }
                else
                {
                    // 特殊なので自分、フレンド以外には受けない
                    if (burstGaugeHealData.TargetType == Refer.AttackTarget.Myself || burstGaugeHealData.TargetType == Refer.AttackTarget.Friend)
                    {
                        // A helper's heal on any other character applies to it only for Myself or
                        // Friend targets.
                        EvaluateBurstGaugeHeal(burstGaugeHealData.HealValue);
                    }
                }
            }
            else
            // 自キャラが回復を受けた時
            if (this == characterManager.myChara)
            {
                // 自分・パーティーに掛かる物
                if (burstGaugeHealData.TargetType == Refer.AttackTarget.Myself || burstGaugeHealData.TargetType == Refer.AttackTarget.Friend)
                {
                    // A non-helper heal on my character applies to my character itself only for
                    // Myself or Friend targets, mirroring StatusRecovery.
                    EvaluateBurstGaugeHeal(burstGaugeHealData.HealValue);
                }

                // フレンドに掛かる物
                if (burstGaugeHealData.TargetType == Refer.AttackTarget.Friend || burstGaugeHealData.TargetType == Refer.AttackTarget.FriendWithoutMyself || burstGaugeHealData.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself)
                {
                    // Friend-range heals go to each friend that CheckReserve accepts relative to
                    // my character. If CharacterManager is not valid, the filter is skipped and
                    // every friend is healed.
                    foreach (Character friend in Singleton<CharacterManager>.I.GetFriends())
                    {
                        // フレンド範囲はフレンドに限る
                        if (Singleton<CharacterManager>.IsValid() && !Singleton<CharacterManager>.I.CheckReserve(characterManager.myChara, friend,true))
                        {
                            continue;
                        }

                        friend.EvaluateBurstGaugeHeal(burstGaugeHealData.HealValue);
                    }   // foreach
                }   // if
            }
            // 他キャラ
            else
            {
                // Other characters accept any of the four self or friend targets. forceEvaluate
                // applies the heal regardless of target type.
                if (burstGaugeHealData.TargetType == Refer.AttackTarget.Myself || burstGaugeHealData.TargetType == Refer.AttackTarget.Friend || burstGaugeHealData.TargetType == Refer.AttackTarget.FriendWithoutMyself || burstGaugeHealData.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself || forceEvaluate)
                {
                    EvaluateBurstGaugeHeal(burstGaugeHealData.HealValue);
                }
            }
        }   // CoopManager IsSynchronize
    }   // BurstGaugeHeal

    /// <summary>
    /// ユーザ協力時のバーストゲージ回復予約
    /// </summary>
    /// <param name="burstGaugeHealData">回復データ</param>
    protected void BurstGaugeHealReserves(BurstGaugeHealData burstGaugeHealData)
    {
        // Same buddy lookup as StatusRecoveryReserves. All three friend target types spread here,
        // unlike status recovery, which spreads only two.
        Player buddy = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];

        // 対象は協力プレイヤー
        if (this == buddy)
        {
            // フレンド範囲は……
            if (burstGaugeHealData.TargetType == Refer.AttackTarget.Friend || burstGaugeHealData.TargetType == Refer.AttackTarget.FriendWithoutMyself || burstGaugeHealData.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself)
            {
                // Each buddy member passing IsEnableReserveHeal gets the heal value directly, with
                // no further target-type check.
                foreach (Character friend in Singleton<InGameManager>.I.buddyMembers)
                {
                    // 回復対象外
                    if (!IsEnableReserveHeal(friend, buddy))
                    {
                        continue;
                    }

                    friend.EvaluateBurstGaugeHeal(burstGaugeHealData.HealValue);
                }   // foreach
            }   // if
        }

        // 対象は自キャラ
        if (this == characterManager.myChara)
        {
            // フレンド範囲は……
            if (burstGaugeHealData.TargetType == Refer.AttackTarget.Friend || burstGaugeHealData.TargetType == Refer.AttackTarget.FriendWithoutMyself || burstGaugeHealData.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself)
            {
                // Party members follow the same rule when this character is my character.
                foreach (Character character in Singleton<InGameManager>.I.partyMembers)
                {
                    // 回復対象外
                    if (!IsEnableReserveHeal(character, buddy))
                    {
                        continue;
                    }

                    character.EvaluateBurstGaugeHeal(burstGaugeHealData.HealValue);
                }   // foreach
            }   // if
        }
    }   // BurstGaugeHealReserves

    /// <summary>
    /// 予約回復可能かどうか
    /// </summary>
    /// <param name="chara">対象キャラ</param>
    /// <param name="buddy">協力者</param>
    private bool IsEnableReserveHeal(Character chara, Player buddy)
    {
        // 自分はダメ
        if (chara == characterManager.myChara)
        {
            // A character qualifies for a reserve heal only if it is neither my character nor the
            // buddy and is not running an auto support skill.
            return false;
        }

        // 協力者はダメ
        if (chara == buddy)
        {
            return false;
        }

        // アビリティスキルによる自動発動
        if (chara.IsAutoSupportSkillActive)
        {
            return false;
        }

        return true;
    }   // IsEnableReserveHeal

	// パッシブスキルを削除
	public virtual void RemovePassiveSkill( int type )
	{
		// 空実装
	}   // RemovePassiveSkill

    /// <summary>
    /// パッシブスキルを取得
    /// </summary>
    /// <param name="category">パッシブスキルのカテゴリ</param>
    public virtual PassiveSkill GetPassiveSkill(Refer.PassiveSkillCategory category)
    {
        // The base class reports no passive skill for any category.
        return null;
    }

    /// <summary>
    /// アタック判定が有効かどうかを返します
    /// </summary>
    /// <param name="ac">ヒットしたアタック判定</param>
    protected virtual bool IsValidAttackCollision(AttackCollision ac)
    {
        // Checks run in order and the first failure rejects: null collision or hit, a ghost
        // attacker or ghost self, unpredictable action, then the stage-action or character rules.
        if (ac == null)
        {
            return false;
        }
        if (ac.hit == null)
        {
            return false;
        }

        if (IsAttackGhost(ac) || IsGhost)
        {
            return false;
        }

        // 予判定不能
        if (IsPredactionUnableAct())
        {
            return false;
        }

        // StageActionかどうか判定
        bool isStageAction = false;

        // A collision with no attacker is treated as a stage action.
        if (ac.Attacker == null)
        {
            isStageAction = true;
        }
        else
        {
            // StageAction, StageObject and BreakableStageObject layers always count as stage
            // actions. HitStageOnly counts only when the attacker is not a friendship ghost.
            int attakcerLayer = ac.Attacker.gameObject.layer;
            isStageAction |= attakcerLayer == LayerMask.NameToLayer("StageAction");
            isStageAction |= attakcerLayer == LayerMask.NameToLayer("StageObject");
            isStageAction |= attakcerLayer == LayerMask.NameToLayer("BreakableStageObject");
            isStageAction |= attakcerLayer == LayerMask.NameToLayer("HitStageOnly") && !ac.Attacker.IsFriendshipGhost;
        }

        // Stage actions start flagged as non-colliding for monsters. A placement object that
        // reports IsAttackableToMonster clears that flag.
        if (isStageAction)
        {
            // 無効化フラグを立てる
            bool nocollision = true;

            // 設置物かどうか
            PlacementObject placementObj = ac.Attacker as PlacementObject;
            if (placementObj!=null && placementObj.IsAttackableToMonster())
            {
                nocollision = false;
            }

            // && binds tighter than ||, so monsters reject the hit only while the flag is still
            // set, whereas the CharacterIgnore layer rejects every stage action on its own.
            int ownLayer = this.gameObject.layer;
            // モンスターには通したら消えるギミックじゃないと、当たらない
            // 同様にフレンド(PC)にも当たらないが、(見えない壁などモンスターにだけ当たるようになってたので)PC対PCなら通すように修正
            //すり抜けさせないように引数に条件を追加
            if (ownLayer == LayerMask.NameToLayer("Monster") && nocollision != false || ownLayer == LayerMask.NameToLayer("CharacterIgnore"))
            {
                return false;
            }
            else
            {
                if (ac.Attacker == null)
                {
                    // For other layers, a stage action with no attacker always hits; one with an
                    // attacker must pass the target relationship check.
                    return true;
                }
                else
                {
                    return IsValidAttackRelationship(ac);
                }
            }
        }
        else
        {
            // 操り（ステージアクションかどうかの判定の後に）
            if (IsAttackPuppet(ac))
            {
                // The puppet check runs only for non-stage attacks, after the stage-action
                // classification.
                return false;
            }

            // パンプキンボムかどうか
            PumpkinBomb pb = ac.gameObject.GetComponent<PumpkinBomb>();
            // A pumpkin bomb on the collision object blocks hits when its own flag says so, and a
            // healing bomb hits only after it has burst.
            if (pb != null)
            {
                // 無敵ヒットをしない
                if (!pb.IsValidAttackCollision)
                {
                    return false;
                }

                // 回復ボムなら追加判定
                PumpkinBombHeal pbHeal = pb as PumpkinBombHeal;
                if (pbHeal != null)
                {
                    // 起動前はヒット判定なし
                    if (!pbHeal.IsBursted)
                    {
                        return false;
                    }
                }
            }


            // 回避
            if (IsAvoidableAttack(ac.hit.effect) && IsAvoidableNowStates(ac.hit.num0))
            {
                // 避けられる物理攻撃か無効状態魔法ならば
                return false;
            }

            // ステータスで攻撃対象を制限
            if (m_attackEffects.Count > 0 && GetAttackEffect(Refer.Status.IgnoreAttack).IsValidAttackCollision(ac) == false)
            {
                // Consulted only when m_attackEffects has entries; the IgnoreAttack effect can
                // then veto the collision.
                return false;
            }

            // A non-stage attack that survives every filter still needs the hit target to match
            // this character's relationship to the attacker.
            if (IsValidAttackRelationship(ac))
            {
                return true;
            }
        }

        // Reached only when a non-stage attack fails the relationship check.
        return false;
    } //IsValidAttackCollision

    /// <summary>
    /// AIがエスケープを行えるか
    /// </summary>
    protected virtual bool IsEscapePlayableAI()
    {
        // The base class never lets AI escape; subclasses decide.
        return false;
    }

    /// <summary>
    /// Rollingエスケープが有効かを判定
    /// </summary>
    protected virtual bool IsValidRollingEscape(){
        // A bind that only catches blocks rolling before any state is checked.
        if (IsBindOnlyCatch)
        {
            return false;
        }
        // The state read is the current one. Damage, blast, upper, dead, rolling, predation and
        // extreme knockdown states all forbid a roll.
        Character.StateID prevStateID = (Character.StateID)StateContext.CurrentState.GetID();
        switch (prevStateID)
        {
        case Character.StateID.Damage:
        case Character.StateID.DamageBlast:
        case Character.StateID.DamageUpper:
        case Character.StateID.Dead:
        case Character.StateID.Rolling:
        case Character.StateID.Predation:
        case Character.StateID.ExtremeKnockDown:
            return false;

        default:
            var prevActionState = StateContext.CurrentState as CharacterStateAction;
            // In an action state that carries a skill (SkillId -1 means none), action skills and
            // change skills forbid rolling.
            if (prevActionState != null && prevActionState.SkillId != -1)
            {
                // アクションスキルによるアクション必殺技中だった場合、ローリングさせない
                if (IsActionSkill(prevActionState.SkillId))
                {
                    return false;
                }

                // アクションスキルによるアクション変化中だった場合、ローリングさせない
                if (IsChangeSkill(prevActionState.SkillId))
                {
                    return false;
                }
            }

            // 縛られた状態では転がれない
            if (IsBindStatus())
            {
                // Any bind status also blocks rolling. Otherwise every other state allows it.
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// アタック判定が操りの状態かを返します
    /// </summary>
    /// <param name="ac">ヒットしたアタック判定</param>
    protected virtual bool IsAttackPuppet(AttackCollision ac)
    {
        // Non-character attackers such as stage objects are never treated as puppets.
        Character attacker = ac.Attacker as Character;

        // キャラクターではなかった場合
        if (null == attacker)
        {
            return false;
        }

        // A puppet attacker is rejected only for harmful hits. Heal, reinforcement, status
        // recovery, SP heal, multi-status and burst gauge heal effects still pass.
        return !IsHealAttackCollision(ac.hit.effect) && !IsReinforcementAttackCollision(ac.hit.effect, ac.hit.value) && !IsStatusRecoveryAttackCollision(ac.hit.effect) && !IsSpHealAttackCollision(ac.hit.effect) &&  !IsMultiStatusAffectAttackCollision(ac.hit.effect) && !IsBurstGaugeHealAttackCollision(ac.hit.effect) && attacker.IsPuppet;
    }

    /// <summary>
    /// アタック判定が体が半透明かどうかを返します
    /// </summary>
    /// <param name="ac">ヒットしたアタック判定</param>
    protected virtual bool IsAttackGhost(AttackCollision ac)
    {
        Character attacker = ac.Attacker as Character;
        // キャラクターではなかった場合
        if (null == attacker)
        {
            return false;
        }
        // Friendship ghosts are exempt, so their attacks are not filtered as ghost hits.
        return attacker.IsGhost && !attacker.IsFriendshipGhost;
    }

    /// <summary>
    /// アタック判定がキャラクターに有効かどうかを返します
    /// </summary>
    /// <param name="ac">ヒットしたアタック判定</param>
    public bool IsValidAttackRelationship(AttackCollision ac)
    {
        StageObject atkObj = ac.Attacker;
        Refer.AttackTarget acTarget = (Refer.AttackTarget)ac.hit.target;
        // All hits everyone, AllWithoutMyself everyone but the attacker, and Myself only the
        // attacker. Enemy also requires IsValidAttackTargetType, and friend kinds require a friend
        // relationship. A null attacker ends as false for Enemy and friend kinds, and
        // PlacementObject and unlisted targets are always false.
        switch (acTarget)
        {
        case Refer.AttackTarget.All:
            return true;

        case Refer.AttackTarget.AllWithoutMyself:
            return atkObj != this;

        case Refer.AttackTarget.Enemy:
            if (atkObj != null)
            {
                return IsMatchedRerationShip(atkObj, Relationship.Type.Enemy) && IsValidAttackTargetType(ac);
            }
            break;

        case Refer.AttackTarget.Friend:
            if (atkObj != null)
            {
                return IsMatchedRerationShip(atkObj, Relationship.Type.Friend);
            }
            break;

        case Refer.AttackTarget.FriendWithoutMyself:
            if (atkObj != null && IsMatchedRerationShip(atkObj, Relationship.Type.Friend))
            {
                return atkObj != this;
            }
            break;

        case Refer.AttackTarget.Myself:
            return atkObj == this;

        case Refer.AttackTarget.FriendAndReservesWithoutMyself:
            if (atkObj != null && IsMatchedRerationShip(atkObj, Relationship.Type.Friend))
            {
                return atkObj != this;
            }
            break;
        case Refer.AttackTarget.PlacementObject:
            return false;
        }

        return false;
    }

    // IsValidAttackTargetType
    private bool IsValidAttackTargetType(AttackCollision ac)
    {
        // タイプが無指定もしくは一致していれば攻撃受ける
        if (ac.hit.targetType == 0 || ac.hit.targetType == Race || ac.hit.targetType == Race2 || ac.hit.targetType == Race3)
        {
            // targetType 0 means any race; otherwise it must equal one of Race, Race2 or Race3.
            return true;
        }
        return false;
    }

    /// <summary>
    /// ダメージを算出する
    /// </summary>
    /// <param name="damage">ダメージデータ</param>
    protected override int CalculateDamage(DamageData damage)
    {
        float damageDown = 0f;
        // Base damage is computed first. Ghost state, then absolute or fixed damage, then
        // invincibility short-circuit in that order, so absolute damage still gets through
        // invincibility.
        int damageValue = base.CalculateDamage(damage);

        // 攻撃を受けるキャラクターにゴースト状態で当たった時はダメージ量を0にする
        if (IsGhost)
        {
            return 0;
        }

        // ダメージ計算固定/絶対ダメージならダメージ修正を行わない
        if (damage.IsAbsoluteDamage || damage.IsFixDamage)
        {
            return damageValue;
        }

        // Invincibility zeroes non-absolute, non-fixed damage before any reduction is applied.
        CharacterStatus invincible = GetStatus(Refer.Status.Invincible);
        if (invincible != null)
        {
            return 0;
        }

        // ダメージ減少
        if (this as Player == null)
        {
            // プレイヤー以外のみダメージ減少を適用する
            damageDown += GetStatusUpRate(Refer.Status.DamageDown);     // ダメージ上昇、ダメージ減少の計算
        }

        // Only non-players add DamageDown; for a player the multiplier stays 1. For example, 200
        // damage at rate 0.25 gives (int)(200 * 0.75) = 150, while a rate of 1 or more gives zero
        // or less.
        damageValue = (int)(damageValue * (1f - damageDown));

        if (!damage.IsGuard && !damage.IsBarrier && !damage.IsIgnoreDamage && damageValue <= 0)
        {
            // An unguarded, unbarriered, non-ignored hit that lands at zero or below is raised to
            // 1.
            damageValue = 1;		    // ダメージを受けているのに結果的に0になってしまうなら、最低保証のダメージ1にする（ゲージ差分関連）
        }

        return damageValue;
    }

    // 属性ダメージ計算
    protected override int CalculateElementDamage(DamageData damage)
    {
        //ゴースト状態で属性値を0にする
        if (IsGhost)
        {
            // Ghost state zeroes element damage before the base calculation runs.
            return 0;
        }

        return (base.CalculateElementDamage(damage));
    }

    /// <summary>
    ///  距離減衰のリストを初期化する・
    /// </summary>
    private void InitAttenuatorMap()
    {
        // The list is created once, then cleared and rebuilt with one entry per configured bow
        // range.
        if (m_AttenuatorMap == null)
        {
            m_AttenuatorMap = new List<AttenuatorData>();
        }
        m_AttenuatorMap.Clear();

        // 表データ分のリスト作る
        foreach (var dis in Singleton<GlobalDataManager>.I.m_Player.info.bowAttenuatorRange)
        {
            // IndexOf returns the first match, so duplicate range values share the amplification
            // at the first index.
            int i = Singleton<GlobalDataManager>.I.m_Player.info.bowAttenuatorRange.IndexOf(dis);

            // 増減要素数分表外になったら0を入れとく（基本的にallデータなので）
            float amp = 0;
            // Ranges with no matching amplification entry get 0.
            if (Singleton<GlobalDataManager>.I.m_Player.info.bowAttenuatorAmp.Count > i)
            {
                amp = Singleton<GlobalDataManager>.I.m_Player.info.bowAttenuatorAmp[i];
            }

            m_AttenuatorMap.Add(new AttenuatorData() { range = dis, val = amp });
        }
    }

    /// <summary>
    /// 矢の距離による減衰計算
    /// </summary>
    /// <param name="damage">ダメージデータ</param>
    /// <returns></returns>
    protected float GetBowDistanceCorrection(DamageData damage)
    {
        float correction = 1f;   // 距離減衰量

        var atker = damage.Attacker as Player;
        // Only player attackers with a bow, the distance-attenuation flag, and a skill that is
        // neither an action nor an adventure skill are attenuated; everyone else gets 1.
        if (atker != null && damage.IsDistanceAttenator && atker.EquipWeapon != null && atker.EquipWeapon.type == Refer.WeaponType.Bow)
        {
            // アクションスキル・アドベンチャースキル以外のスキルで減衰有効
            if (damage.SkillId != -1 && !atker.IsActionSkill(damage.SkillId) && !InGameUtility.IsAdventureSkill(damage.SkillId))
            {
                float dis = damage.Distance;
                // Every entry whose range is below the distance overwrites correction, so the last
                // such entry in list order wins. With ranges [10, 20] and amps [0.9, 0.7],
                // distance 15 gives 0.9 and distance 25 gives 0.7.
                foreach (var data in m_AttenuatorMap)
                {
                    // 距離を超えた範囲の減衰率を適用
                    if (data.range < dis)
                    {
                        correction = data.val;
                    }
                }
            }
        }

        return correction;
    }

    /// <summary>
    /// 片手剣専用攻撃の密着度による減衰計算
    /// </summary>
    /// <param name="damage">ダメージデータ</param>
    /// <returns></returns>
    protected float GetSwordHitNumCorrection(DamageData damage)
    {
        float correction = 1f;   // 密着度減衰量

        var atker = damage.Attacker as Player;
        if (atker != null && atker.EquipWeapon != null)
        {
            float rate = 0;
            // Without a hitsDownRate list, only dual swords attenuate, at 0.5 per hit; every other
            // weapon stays at 1.
            if (Singleton<GlobalDataManager>.I.m_Player.info.hitsDownRate == null)
            {
                // 配列が設定されていない場合 2015/11/05の仕様に戻す
                if (atker.EquipWeapon.type == Refer.WeaponType.DoubleSword)
                {
                    rate = 0.5f;
                }
            }
            else
            {
                // 相手武器タイプにたいする減衰レートを獲得
                int index = (int)atker.EquipWeapon.type - 1 ;
                // The rate list is indexed by weapon type minus one. An index past the end returns
                // 1, meaning no attenuation.
                if (Singleton<GlobalDataManager>.I.m_Player.info.hitsDownRate.Count <= index)
                {
                    return correction;
                }
                rate = Singleton<GlobalDataManager>.I.m_Player.info.hitsDownRate[index];
            }

            // A zero rate means no attenuation rather than zeroing the damage.
            if (rate == 0)
            {
                // 減衰するレートが0の場合は補正なしに
                return correction;
            }

            // アクションスキル・アドベンチャースキル以外のスキルで減衰有効
            if (damage.SkillId != -1 && !atker.IsActionSkill(damage.SkillId) && !InGameUtility.IsAdventureSkill(damage.SkillId))
            {
                // ダメージに密着度をかけまくる コードは可読性を損なう+呼び出し回数すくないっぽいのでこのままにしてある
                for (int i = 0; i < damage.HitNum; i++)
                {
                    // The rate compounds once per hit, so rate 0.8 with HitNum 3 gives 0.8^3 =
                    // 0.512, and HitNum 0 leaves 1.
                    correction *= rate;
                }
            }
        }

        return correction;
    }

    /// <summary>
    /// 相手武器と射程を取る攻撃方に距離や密着度による減衰をかける。
    /// </summary>
    /// <remarks>最低保証ダメージ１</remarks> 
    /// <param name="damage">ダメージデータ</param>
    /// <param name="damageValue">ダメージ値</param>
    /// <param name="correction">補正値</param>
    /// <returns></returns>
    protected int CalculateCorrectionDamage(DamageData damage, int damageValue, float correction)
    {
        // Zero or negative damage passes through unchanged. Positive damage is scaled and
        // truncated but never drops below 1; for example, 3 * 0.2 = 0.6 becomes 1.
        if (damageValue > 0)
        {
            damageValue = (int)(damageValue * correction);
            if (damageValue < 1)
            {
                damageValue = 1;
            }
        }

        return damageValue;
    }

    /// <summary>
    /// ダメージデータから各ステータスへの評価
    /// </summary>
    protected override int EvaluateDamageData(DamageData damage)
    {
        // 攻撃を受けた時に最後に戦ったキャラクターのダメージから結果的に受けたダメージを参照して吸収量を計算するので
        // ベースのダメージ算出以降の（戦闘関数内の）計算をここより前にしてはいけない
        int damageValue = base.EvaluateDamageData(damage);

        // ストーリー会話イベント
        if (Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.IsStageTalkEventQuest)
        {
            // On talk-event quests, every damaged character is registered with the stage talk
            // listener.
            Singleton<InGameManager>.I.InGameUI.stageTalkEventListener.SetCheckCharacter(this);
        }
        // SP damage derived from HP damage runs before the absolute-damage return, so absolute
        // hits still drive it. It reads only the first hit entry.
        ApplySpDamageDependsOnHpDamage(damage.Attacker, damage.GetHitData(0), damageValue);

        // 絶対ダメージは吸収等処理しないようにしていただくしかないので。。
        if (damage.IsAbsoluteDamage)
        {
            // Absolute damage skips status hooks, absorption, controller notification, mode
            // counters, AnyDamageProcess and statistics.
            return damageValue;
        }

        // ステータスイベントの発火
        for (int i = 0; i < 290; ++i)
        {
            // Each status id from 0 to 289 is probed, and every status present gets its
            // damage-evaluation hook.
            CharacterStatus status = GetStatus((Refer.Status)i);
            if (status != null)
            {
                status.OnEvaluateDamagedata();
            }
        }

        Character chara = damage.Attacker as Character;
        // Destruct damage and non-character attackers skip absorption and leave m_LastAttacker
        // unchanged.
        if (chara != null && damage.IsDestruct == false)
        {
            // ここで最後に攻撃したキャラを覚えておく（アビリティの吸収用）
            m_LastAttacker = chara;

            float absorbRate = 0f;

            // 通常攻撃吸収
            CharacterStatusAbsorption  absorption = chara.GetStatus(Refer.Status.Absorption) as CharacterStatusAbsorption;
            CharacterStatusAbsorption  genericAbsorption = chara.GetStatus(Refer.Status.GenericAbsorption) as CharacterStatusAbsorption;

            // マルチバフによる吸収
            CharacterStatusMultiBuff multiBuff = chara.GetStatus(Refer.Status.MultiBuff) as CharacterStatusMultiBuff;
            CharacterStatusAbsorption absorption_multi = null;
            CharacterStatusAbsorption genericAbsorption_multi = null;
            if (multiBuff != null)
            {
                absorption_multi = multiBuff.GetStatus(Refer.Status.Absorption) as CharacterStatusAbsorption;
                genericAbsorption_multi = multiBuff.GetStatus(Refer.Status.GenericAbsorption) as CharacterStatusAbsorption;
            }

            // 行動スキル攻撃かどうか
            bool bIsActionSkill = IsActionSkill(damage.SkillId);
            
            // Rates from the attacker's own Absorption and GenericAbsorption statuses and their
            // MultiBuff copies are summed. The action-skill rate is used for action skills and the
            // normal rate otherwise; missing statuses are skipped.
            foreach (CharacterStatusAbsorption target in new CharacterStatusAbsorption[] { absorption, genericAbsorption, absorption_multi, genericAbsorption_multi })
            {
                // 通常攻撃吸収
                if (target == null) { continue; }
                if (bIsActionSkill)
                {
                    // アクションスキル攻撃時
                    absorbRate += target.GetActionSkillAbsorptionRate();
                }
                else
                {
                    // 通常攻撃時
                    absorbRate += target.GetNormalAttackAbsorptionRate();
                }
            }

            // プレイヤーのダメージによるHP吸収
            Player player = damage.Attacker as Player;
            if (player != null)
            {
                // Player attackers add HP absorption and update mental only when DamageValue is
                // positive.
                if (0 < damage.DamageValue)
                {
                    absorbRate += player.GetDamageHpAbsorptionRate(damage, bIsActionSkill);

                    // 敵に当てた時のメンタル増減
                    player.OnHitAttackMentalUpsage(damage.SkillId);
                }
            }

            // The summed rate scales the evaluated damage: 150 at 0.1 + 0.05 gives (int)22.5 = 22
            // HP returned to the attacker. Results below 1 heal nothing.
            int absorbResult = (int)(damageValue * absorbRate);
            if(0 < absorbResult)
            {
                // 攻撃者のHPを回復させる
                HealData healData = new HealData(absorbResult, true, this, Refer.AttackTarget.Myself, false, false, true);
                chara.Heal(healData);
            }
        }

        //捕食されている時は呼んではいけない。
        if (!IsPredation() && controller != null)
        {
            // The controller is notified unless this character is being preyed on or has no
            // controller.
            controller.OnDamage(damage);
        }

        // ジャストガード・パリィの場合は除外
        if (!damage.IsJustGurd && !damage.IsParry)
        {
            // タイムアタック特殊な仕様があった場合ストップ増減
            if (Singleton<InGameManager>.I.IsTimeAttack)
            {
                // Just guards and parries leave the time-attack, tower and racing counters
                // untouched.
                SubTimeAttack(damage);
            }

            // タワーバトル生命力計算
            if (Singleton<InGameManager>.I.IsTowerAttack)
            {
                SubTowerAttack(damage);
            }

            // タワータイムバトル生命力計算
            if (Singleton<InGameManager>.I.IsTowerTimeAttack)
            {
                // Tower and tower-time modes both call SubTowerAttack, each under its own flag.
                SubTowerAttack(damage);
            }

            //レーシング特殊な仕様があった場合の挙動
            if (Singleton<InGameManager>.I.IsRacing)
            {
                SubRacing(damage);
            }
        }

        if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.QuestTypeEventController != null)
        {
            // The quest-type controller sees the evaluated damage value, not the recalculated one.
            Singleton<InGameManager>.I.QuestTypeEventController.OnCharacterDamaged(this, damage, damageValue);
        }

        // ダメージ共通処理
        AnyDamageProcess(damage, CalculateDamage(damage), CalculateElementDamage(damage), this);

        // AnyDamageProcess above recomputes damage and element damage from the DamageData instead
        // of using damageValue. Statistics then record the evaluated value.
        UpdateDamageStatistics(damage, damageValue);

        return damageValue;
    }   // EvaluateDamageData


    /// <summary>
    /// キャラクターの死亡時の経験イベントを走らせる。
    /// </summary>
    protected virtual void OnDeathEvent(Character killer)
    {
        // A null killer ends the event with no reward.
        Character chara = killer;

        if (chara == null)
        {
            return;
        }

        // サモンモンスターが敵を倒しても経験報酬は召喚主に入るように
        if (chara.IsUsing && chara.SummonsOwner != null)
        {
            // Kills by an in-use summon with an owner are credited to that owner instead.
            chara = killer.SummonsOwner;
        }

        // A credited character that is no longer alive gains nothing from the kill.
        if (chara.IsAlive())
        {
            chara.OnKill(this);
        }
    }
    
    public virtual void OnKill(Character character)
    {
        if (character == null)
        {
            return;
        }

        // A null victim is filtered out above, so OnKillGain always receives a character; the base
        // implementation does nothing.
        OnKillGain(character);
    }

    public virtual void OnKillGain(Character character)
    {
    }

    // プレイヤーのSPのみを増やす
    protected override void UpdatePlayerSp(DamageData damage, int damageValue)
    {
        // Guarded or barriered hits grant no SP to anyone.
        if (damage.IsGuard || damage.IsBarrier)
        {
            return;
        }

        // ダメージ増加/ダメージ減少の時はステータスによって 乗算で数値が変わるので
        // それを参照できる位置で計算する仕様になった（地形ダメージやゲージ差分倍率も参照する位置に来た）ため、
        // ダメージ関数で受け取ったダメージ直 から計算するように修正された

        // Sp計算
        if (damage.Attacker != null)
        {
            // 召喚モンスターの場合の処理としては
            // 召喚モンスターによる攻撃で当たった場合。召喚モンスターの属性相性が反映される使用の元プレイヤーから参照するように。
            // 召喚モンスターの着弾時爆発で当たった場合  ssm.IsAddSpはここでは無効で、属性相性で参照される属性が違う為。
            // 通常攻撃のJumpも同様。
            // 召喚モンスターの呪いで当たった場合は当然計算に加算しない。
            if (damage.Attacker.IsUsing && damage.Attacker.SummonsOwner != null)
            {
                // Hits from an in-use summon credit SP only when its owner is a Player. A
                // non-SummonsMonster attacker with an owner always counts, and a SummonsMonster
                // counts only when IsAddSp is set.
                Player ssmChara = damage.Attacker.SummonsOwner as Player;
                if (ssmChara != null)
                {
                    SummonsMonster ssm = damage.Attacker as SummonsMonster;

                    // 召喚モンスターの場合はSPゲージ加算するのかどうかを確認する
                    if ((ssm != null && ssm.IsAddSp) || ssm == null)
                    {
                        // The owner's first normal-attack skill id is the SP source, and
                        // forced-cut hits add nothing.
                        int setIndex = ssmChara.GetNormalAttackSkillId(0);

                        // 持続ダメージ以外
                        if (damage.IsForcedCutSpAdd == false)
                        {
                            ssmChara.AddSpByHitDamage(setIndex, damage.IsElementalEffecive(), damage.IsChanging);
                        }
                    }
                }
            }
            else
            {
                Player player = damage.Attacker as Player;
                if (player != null)
                {
                    // Direct player hits add SP from the DamageData together with the evaluated
                    // damage value.
                    player.AddSpByHitDamage(damage, damageValue);
                }
            }
        }
    }   // UpdatePlayerSp

    // ダメージ表示
    protected override DamageFont PlayDamageEffect(StageObject hitObj, DamageData damage, int damageValue, int elementDamageValue, Vector3 attackerPosition)
    {
        // The display flag passed on is the negation of IsRollOver, and the popped effect info is
        // handed along with the center position.
        return damage.PlayHitEffect(damageValue, elementDamageValue, GetCenterPosition(), attackerPosition, hitObj, !damage.IsRollOver, PopDamageEffectInfo());
    } //PlayDamageEffect

    public DamageFont PlayDamageEffectSetDispFont(StageObject hitObj, DamageData damage, int damageValue, int elementDamageValue, Vector3 attackerPosition, bool isDisp)
    {
        // Same as PlayDamageEffect, except the display flag also requires isDisp.
        bool bEffective = !damage.IsRollOver && isDisp;
        return damage.PlayHitEffect(damageValue, elementDamageValue, GetCenterPosition(), attackerPosition, hitObj, bEffective, PopDamageEffectInfo());
    }// PlayDamageEffectSetDispFont
}	//Character
