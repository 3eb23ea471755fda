/*
 * Runs a revive field around its owner and revives dead friendly characters whose charge fills
 * while they stay inside it. Setup reads the radius, penalty and effect IDs from the given hit,
 * and reads the charge, heal and count values from the next hit of the same attack entry.
 * FieldStart arms the field and picks an own character to revive. Each Update then grows or holds
 * every target's Param in m_reviveCharaList and keeps m_playerSlotNoList in step with the targets
 * that are ready. FieldEnd revives those targets, applies the penalty to every charge and clears
 * the list; Param entries live as long as this object, so revive counts build up from one field to
 * the next.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// キャラ蘇生用のフィールドを生成
/// </summary>
/// <remarks>
/// 自キャラの周辺にフィールドを生成。
/// フィールド内にいる対象キャラをタゲッティング、
/// フィールドから出る or チャージ終了で対象者を蘇生する
/// </remarks>
public class CharacterRevivalField
{
    //回収回数に応じて回復量を減算する率
    private float m_subtractionHealRate = 0.0f;

    //本来の回収開始までの時間に加算する数値
    private float m_addRaysActionTime = 0.0f;

    //同期間隔
    private float m_UpdateSyncTime = 0f;

    //更新間隔
    private float m_updateInterval = 0f;

    //フィールドを展開する範囲
    private float m_fieldRange = 2.0f;

    //フィールドのエフェクト
    private EffectController m_fieldEffect = null;

    //オーナー
    private Player player = null;

    /// <summary>
    /// Set by FieldStart and cleared by FieldEnd. FieldStart returns early while it is true, so a
    /// field must end before another can start. Update does no charge work while it is false.
    /// </summary>
    private bool m_fieldActive = false;

    /// <summary>
    /// Cleared at the start of each Update that passes the owner and stage checks. It is set again
    /// when a target in range still has revives left, so IsRevivalFieldActive reflects only the
    /// current frame.
    /// </summary>
    private bool m_isRevival = false;

    //自キャラを蘇生できるか
    private bool m_isCanReviveMyChara = false;

    //CharcterAction回収される際のデフォルト回収量
    private float m_healRate = 1f;

    //回収できる回数
    private int m_raysNum = 1;

    //回収開始までの時間
    private float m_raysActionTime = 5f;

    //フィールド発生時のエフェクトID
    private int m_fieldEffectId = -1;

    //回収エフェクトID
    private int m_raysEffectId = -1;

    //フィールド終了時エフェクトID
    private int m_fieldEndEffectId = -1;

    //アクション中エフェクトID
    private int m_actionEffectId = -1;

    //フィールド解除時に加算するペナルティ
    private float m_penaltyTime = 1f;

    //回収対象キャラスロットNo
    private List<int> m_playerSlotNoList = new List<int>();

    //自キャラ回収する場合のプレイヤースロットNo
    private int m_reviveCharaSlotNo = -1;

    //蘇生対象キャラ情報
    private List<Param> m_reviveCharaList = new List<Param>();

    /// <summary>回収できる上限数</summary>
    public int RevivalLimit { get { return m_raysNum; } }

    /// <summary>蘇生できるかどうか</summary>
    public bool IsCanRevival { get; set; }
    /// <summary>
    /// Copied from the owner's UserController on each active Update. FieldEnd(true) returns early
    /// while it is false, and FieldEnd resets it.
    /// </summary>
    private bool m_isChargeDone { get; set; }


    /// <summary>
    /// フィールド生成準備
    /// </summary>
    /// <remarks>
    /// フィールド生成前のセットアップを行う
    /// </remarks>
    public void Setup(Player owner, AttackTable.HitData hit)
    {
        // Leaves all earlier values in place. If Setup has never succeeded, player stays null,
        // FieldStart returns at once and Update's FieldEnd call does nothing.
        if (owner == null || hit == null)
        {
            return;
        }
        player = owner;

        //スキル拡大の取得
        PassiveSkill.RaysPowerUp raysPowerUpParam = null;
        if (player.GetRaysPowerUpParam != null)
        {
            raysPowerUpParam = player.GetRaysPowerUpParam;
        }

        // num0 gates the value and Num0 supplies it, scaled by 0.01. For example, 250 gives a
        // radius of 2.5; zero or a negative value falls back to 2.
        if (hit.num0 > 0)
        {
            m_fieldRange = hit.Num0 * 0.01f;
        }
        else
        {
            m_fieldRange = 2f;
        }

        int tmpFieldEffectId = -1;
        // The passive-skill bonus radius and replacement field effect apply only when the owner is
        // not a style job and the skill reports a field add.
        if (!owner.IsStyleJob() && raysPowerUpParam != null && raysPowerUpParam.IsFieldAdd())
        {
            m_fieldRange += raysPowerUpParam.fieldAddRad;
            tmpFieldEffectId = raysPowerUpParam.fieldEffect;
        }

        int durationEffect = -1;
        if (0 < hit.num2)
        {
            durationEffect = hit.num2;
        }

        // Num1 is scaled by 0.01 into the penalty that ChargeKeep takes off a full charge. For
        // example, 150 gives 1.5.
        if (0 < hit.num1)
        {
            m_penaltyTime = hit.Num1 * 0.01f;
        }
        else
        {
            m_penaltyTime = 1f;
        }

        // A positive passive-skill effect ID replaces the duration effect from num2. Otherwise the
        // field effect is num2, or -1 when num2 is not positive.
        m_fieldEffectId = tmpFieldEffectId <= 0 ? durationEffect : tmpFieldEffectId;

        AttackTable.Data data = AttackTable.Datas[hit.attackId];
        // The revive tuning comes from the hit that follows this one (orderId + 1) in the same
        // attack entry, so that hit must exist in hitDatas.
        AttackTable.HitData m_HitData = data.hitDatas[hit.orderId + 1];
        if (0 < m_HitData.num0)
        {
            // For example, Num0 of 80 gives a heal rate of 0.8; zero or less gives 0.5.
            m_healRate = m_HitData.Num0 * 0.01f;
        }
        else
        {
            m_healRate = 0.5f;
        }

        if (0 < m_HitData.num1)
        {
            // Base charge time before a revive. For example, 500 gives 5; the default is 5.
            m_raysActionTime = m_HitData.Num1 * 0.01f;
        }
        else
        {
            m_raysActionTime = 5f;
        }

        if (0 < m_HitData.num2)
        {
            // Raw revive count with no scaling; the fallback is 1.
            m_raysNum = m_HitData.num2;
        }
        else
        {
            m_raysNum = 1;
        }

        if (0 < m_HitData.statVal1)
        {
            // Heal taken off per counted revive. For example, statVal1 of 10 lowers the heal rate
            // by 0.1 for each revive.
            m_subtractionHealRate = m_HitData.statVal1 * 0.01f;
        }
        else
        {
            m_subtractionHealRate = 0f;
        }

        if (0 < m_HitData.statVal2)
        {
            // Charge time added per counted revive. For example, statVal2 of 100 adds 1 for each
            // revive.
            m_addRaysActionTime = m_HitData.statVal2 * 0.01f;
        }
        else
        {
            m_addRaysActionTime = 0f;
        }

        m_UpdateSyncTime = 0f;
        m_updateInterval = 0f;
        m_raysEffectId = -1;
        m_fieldEndEffectId = -1;

        // The end, revive and action effect IDs follow num2 in sequence. For example, num2 of 1000
        // gives 1001, 1002 and 1003.
        if (0 < durationEffect)
        {
            m_fieldEndEffectId = durationEffect + 1;
            m_raysEffectId = durationEffect + 2;
            m_actionEffectId = durationEffect + 3;
        }
    }


    /// <summary>
    /// フィールド生成
    /// </summary>
    public void FieldStart()
    {
        bool isPlaying =
            StageManager.StateID.Playing == Singleton<StageManager>.I.GetStageStateId();

        // The field needs a successful Setup and a stage in the Playing state.
        if (m_fieldActive || player == null || !isPlaying)
        {
            return;
        }
        m_fieldActive = true;
        // Only per-field state is reset. m_reviveCharaList is kept, so charges and revive counts
        // carry over between fields.
        m_playerSlotNoList.Clear();
        IsCanRevival = false;
        m_UpdateSyncTime = 0f;
        m_updateInterval = 0f;
        m_reviveCharaSlotNo = -1;
        m_isCanReviveMyChara = false;

        //実行判定
        bool isActive = true;
        bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        if (isCoop)
        {
            // In co-op, only the original or standalone instance of the owner picks a target here.
            // Update applies the same check before touching any charge.
            isActive = player.IsOriginal || player.IsStandalone;
        }

        // Reviving an own character also needs isRodSpecialAction3 on the global player info.
        if (isActive && Singleton<InGameManager>.I.players.Length > 0 &&
            Singleton<GlobalDataManager>.I.m_Player.info.isRodSpecialAction3)
        {
            int count = Singleton<InGameManager>.I.players.Length;
            for (int i = 0; i < count; ++i)
            {
                Player Character = Singleton<InGameManager>.I.players[i];
                if (Character == null || Character.PlayerSlotNo < 0)
                {
                    continue;
                }

                // Only dead players with a valid slot number can be chosen.
                if (Character.IsAlive())
                {
                    continue;
                }

                int playerSlotNo = Character.PlayerSlotNo;

                //キャラ判別
                bool isTarget = false;
                // In co-op the CoopManager decides which slots are own characters. Outside co-op,
                // any slot except 4 that is not a plural helper counts.
                if (isCoop)
                {
                    isTarget = Singleton<CoopManager>.I.IsMyChara(playerSlotNo);
                }
                else
                {
                    isTarget = (playerSlotNo != 4 &&
                        !Singleton<InGameManager>.I.CheckPluralHelper(playerSlotNo));
                }

                if (isTarget)
                {
                    // Keeps the lowest slot number. For example, if slots 3 and 1 are both dead,
                    // slot 1 is chosen.
                    if (m_reviveCharaSlotNo == -1 || m_reviveCharaSlotNo > playerSlotNo)
                    {
                        m_reviveCharaSlotNo = playerSlotNo;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 更新
    /// </summary>
    public void Update()
    {
        bool isPlaying =
            StageManager.StateID.Playing == Singleton<StageManager>.I.GetStageStateId();

        // A missing or dead owner, or a stage that has left Playing, ends the field at once.
        // FieldEnd does nothing if the field is already inactive.
        if (player == null || !player.IsAlive() || !isPlaying)
        {
            FieldEnd();
            return;
        }

        m_isRevival = false;
        if (!m_fieldActive)
        {
            return;
        }

        //実行判定
        bool isActive = true;
        bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        if (isCoop)
        {
            isActive = player.IsOriginal || player.IsStandalone;
        }

        //チャージ判定取得
        if (isActive)
        {
            // Only the owning instance reads the charge state. A controller that is not a
            // UserController ends the field.
            UserController controller = player.controller as UserController;
            if (controller == null)
            {
                FieldEnd();
                return;
            }

            m_isChargeDone = controller.isChargeDone;
            // Once the charge is complete, charges grow every frame. Before that, targets and
            // gauges are refreshed on a throttled timer without gaining charge.
            if (m_isChargeDone)
            {
                UpdateCharging();
            }
            else
            {
                UpdateUncharging();
            }
        }
    }

    /// <summary>
    /// チャージ完了
    /// </summary>
    private void UpdateCharging()
    {
        float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;

        // Sync countdown. When it drops below zero this frame, UpdateReviveFieldChara passes true
        // as the gauge sync flag, and the timer is then set back to 0.3.
        m_UpdateSyncTime -= deltaTime;

        // Field targets are handled only when IsBuddyDead is true, while the own-character charge
        // is tried on every charged frame.
        if (IsBuddyDead())
        {
            UpdateReviveFieldChara(deltaTime, true);
        }

        UpdateReviveMyChara(deltaTime);

        if (m_UpdateSyncTime < 0)
        {
            m_UpdateSyncTime = 0.3f;
        }
    }

    /// <summary>
    /// チャージ未完了
    /// </summary>
    private void UpdateUncharging()
    {
        // Runs every 0.2 of DeltaTime3D. The first call runs at once because the interval starts
        // at 0 and the subtraction makes it negative.
        m_updateInterval -= Singleton<TimeManager>.I.DeltaTime3D;
        if (0 <= m_updateInterval)
        {
            return;
        }

        if (IsBuddyDead())
        {
            // With isChargeDone false, distance counts as 0 and time as 0. Every dead friend is
            // then treated as in range and refreshed without gaining charge.
            UpdateReviveFieldChara(0f, false);
        }
        else
        {
            UpdateDisplayUIGauge();
        }

        m_updateInterval = 0.2f;
        // Zeroing the sync timer makes the first charged frame fall below zero at once, which
        // triggers a gauge sync.
        m_UpdateSyncTime = 0f;
    }

    //蘇生不可キャラのゲージを消す
    private void UpdateDisplayUIGauge()
    {
        //キャラ全員
        foreach (var chara in Singleton<CharacterManager>.I.GetCharas())
        {
            //味方でなければ、スキップ
            if (chara == null ||
                !StageObject.IsMatchedRerationShip(chara, Relationship.Type.Friend,
                                    InGameManager.GetUserTeamId()))
            {
                // Skips null characters and any that are not friendly to the user's team.
                continue;
            }

            Player tmpTargetPlayer = chara as Player;
            if (tmpTargetPlayer == null || tmpTargetPlayer.gameObject == null)
            {
                continue;
            }

            // Hides the gauge of every friendly player that cannot currently be revived.
            if (!tmpTargetPlayer.IsEnableRevival())
            {
                tmpTargetPlayer.VanishUIGauge();
            }
        }
    }

    /// <summary>
    /// フィールド内にいるキャラクターの回収判定を行う
    /// </summary>
    private void UpdateReviveFieldChara(float time, bool isChargeDone)
    {
        List<Character> characters = Singleton<CharacterManager>.I.GetCharas();
        int listSize = characters.Count;
        // Distance is measured on the horizontal plane from the owner's position, because y is
        // zeroed on both points.
        Vector3 cursorPosition = player.myTransform.position;
        cursorPosition.y = 0;
        for (int i = 0; i < listSize; i++)
        {
            if (characters[i] == null || !StageObject.IsMatchedRerationShip(characters[i], Relationship.Type.Friend,
                                    InGameManager.GetUserTeamId()))
            {
                continue;
            }

            Player targetPlayer = characters[i] as Player;
            if (targetPlayer == null || targetPlayer.gameObject == null)
            {
                continue;
            }

            // A target that cannot be revived leaves the ready list and loses its gauge, but its
            // Param keeps its charge.
            if (!targetPlayer.IsEnableRevival())
            {
                DeletePlayerList(targetPlayer.PlayerSlotNo);
                targetPlayer.VanishUIGauge();
                continue;
            }

            Vector3 position = targetPlayer.myTransform.position;
            position.y = 0;
            float distance = !isChargeDone ? 0f : Vector3.Distance(position, cursorPosition);

            Param reviveChargeParam;
            // A dead, non-puppet target inside the radius gains charge. Any other target has its
            // charge clamped by the penalty and leaves the ready list.
            if (targetPlayer.IsDead() && distance < m_fieldRange && !targetPlayer.IsEnemyPuppet)
            {
                //HP回収スキルチャージ増加
                reviveChargeParam =
                    AddReviveChargeTime(time, m_raysActionTime, m_addRaysActionTime,
                            targetPlayer.PlayerSlotNo, m_raysNum, m_healRate,
                            m_subtractionHealRate);

                //フィールドチャージ終了
                if (reviveChargeParam.IsAbleRevive)
                {
                    if (!m_isRevival && reviveChargeParam != null)
                    {
                        m_isRevival = true;
                    }
                }
                else if (!isChargeDone)
                {
                    continue;
                }
            }
            else
            {
                //HP回収スキルチャージ維持
                KeepReviveChargeTime(targetPlayer.PlayerSlotNo);
            }

            // Ready-list membership follows IsCanReviveAction: the charge has passed
            // raysChargeTime and revives remain.
            if (IsCanReviveAction(targetPlayer.PlayerSlotNo))
            {
                AddPlayerList(targetPlayer.PlayerSlotNo);
            }
            else
            {
                DeletePlayerList(targetPlayer.PlayerSlotNo);
            }

            //ゲージVisible
            Param receiveRevive = GetReceiveReviveCharacter(targetPlayer.PlayerSlotNo);
            if (receiveRevive != null)
            {
                //ゲージ更新・蘇生アクションを担当するキャラのスロットNoが返る
                int reviveActionid = targetPlayer.SetActiveReviveActionCharacter(
                        receiveRevive.currentTime, receiveRevive.raysChargeTime,
                        player.PlayerSlotNo, receiveRevive.raysCount,
                        receiveRevive.limitCount, receiveRevive.isEnabale, m_actionEffectId,
                        (m_UpdateSyncTime < 0));
                if (player.PlayerSlotNo != reviveActionid)
                {
                    DeletePlayerList(targetPlayer.PlayerSlotNo);
                }
            }
        }
    }

    private bool IsBuddyDead()
    {
        // Returns false only in 2-player co-op when some buddy member is alive. In every other
        // case, including an empty buddy list, it returns true.
        if (Singleton<CoopManager>.I.IsCoop2p)
        {
            List<Player> players = Singleton<InGameManager>.I.buddyMembers;
            int count = players.Count;
            for (int i = 0; i < count; i++)
            {
                Player player = players[i];
                if (player.IsAlive())
                {
                    return false;
                }
            }
        }
        return true;
    }
    /// <summary>
    /// 自キャラの回収判定を行う
    /// </summary>
    private void UpdateReviveMyChara(float time)
    {
        // Gives up without the special-action flag, in 4-player co-op, or when every playable
        // character is AI-controlled.
        if (!Singleton<GlobalDataManager>.I.m_Player.info.isRodSpecialAction3)
        {
            return;
        }
        if (Singleton<CoopManager>.I.IsCoop4)
        {
            return;
        }
        //全員AIならリターン
        if (Singleton<InGameManager>.IsValid() &&
            Singleton<InGameManager>.I.IsAllPlayableModeAI())
        {
            return;
        }

        if (m_reviveCharaSlotNo != -1)
        {
            // players is indexed by slot number, so the slot chosen by FieldStart must be inside
            // the array.
            Player targetPlayer = Singleton<InGameManager>.I.players[m_reviveCharaSlotNo];
            // The revive count and limits come from InGameManager's shared own-character param, so
            // own-character revives are counted there rather than in this field.
            Param reviveChargeParam = AddReviveChargeTimeToMyChara(time, m_raysActionTime,
                        m_addRaysActionTime,
                        targetPlayer.PlayerSlotNo, m_raysNum, m_healRate,
                        m_subtractionHealRate);

            if (!m_isRevival && reviveChargeParam != null && reviveChargeParam.IsAbleRevive)
            {
                m_isRevival = true;
            }

            //自キャラゲージ更新
            if (reviveChargeParam != null)
            {
                // Gauge update with the sync flag always false.
                targetPlayer.SetActiveReviveActionCharacter(
                            reviveChargeParam.currentTime, reviveChargeParam.raysChargeTime,
                            player.PlayerSlotNo, reviveChargeParam.raysCount,
                            reviveChargeParam.limitCount, reviveChargeParam.isEnabale, m_actionEffectId, false);
            }

            // Re-checked on each charged frame; FieldEnd revives the own character only when this
            // is true.
            m_isCanReviveMyChara = IsCanReviveAction(targetPlayer.PlayerSlotNo);
        }
    }


    /// <summary>
    /// フィールド終了
    /// </summary>
    public void FieldEnd(bool isCheckCharge = false)
    {
        // Does nothing when no field is active or Setup never succeeded.
        if (!m_fieldActive || player == null)
        {
            return;
        }

        //チャージコール制限
        if (isCheckCharge)
        {
            // When called with isCheckCharge, the field ends only if the charge has completed.
            if (!m_isChargeDone)
            {
                return;
            }
        }

        // Applies the penalty to every charge and clears the ready list. In multiplayer this runs
        // from the request callback, which can be after FieldEnd has already reset the field
        // flags.
        System.Action onComplete = () =>
        {
            if (player != null)
            {
                //蘇生チャージのペナルティ適用
                AllResetReviveChargeTime();

                m_playerSlotNoList.Clear();
            }
        };

        bool isPlaying =
            StageManager.StateID.Playing == Singleton<StageManager>.I.GetStageStateId();

        //自キャラ蘇生
        if (isPlaying)
        {
            if (m_isCanReviveMyChara && m_reviveCharaSlotNo != -1)
            {
                // The own character is revived only when the owner is not in a skill, is alive and
                // IsCanRevival has been set.
                if (!player.IsSkillPlaying && !player.IsDead() && IsCanRevival)
                {
                    Param receiveRevive = GetReceiveReviveCharacter(m_reviveCharaSlotNo);
                    if (receiveRevive != null)
                    {
                        Player targetPlayer = Singleton<StageManager>.I.RevivePlayer(m_reviveCharaSlotNo,
                                StageManager.ReviveType.PlayerAction,
                                receiveRevive.GetHealRate, -1, true, null, player, true);
                        // Passing false keeps the local count unchanged. MyCharaRevivalCountUp
                        // raises the shared count instead, and AddReviveChargeTimeToMyChara copies
                        // that count on later calls.
                        ResetReviveChargeTime(m_reviveCharaSlotNo, false);
                        Singleton<InGameManager>.I.MyCharaRevivalCountUp();

                        if (targetPlayer != null)
                        {
                            targetPlayer.PlayVoice(SoundManager.VoiceType.Happy);
                        }
                    }
                }
            }
        }

        //他キャラ蘇生
        if (isPlaying && 0 < m_playerSlotNoList.Count &&
            !player.IsSkillPlaying && !player.IsDead() && IsCanRevival)
        {
            RequestContinueOtherPlayer(m_playerSlotNoList,
                    m_raysEffectId, onComplete);
        }
        else
        {
            onComplete();
        }

        //終了エフェクト生成
        if (m_isChargeDone && Singleton<EffectManager>.IsValid() && m_fieldEndEffectId > 0)
        {
            Transform tsf = player.GetTargetCursorTransform();
            EffectController effCtrl = Singleton<EffectManager>.I.Create(m_fieldEndEffectId, tsf);
            if (effCtrl != null)
            {
                // 回転を無視
                effCtrl.Parent = tsf;
                effCtrl.LocalPosition = Vector3.zero;
                effCtrl.LocalScale = Vector3.one;
                effCtrl.isDependRotation = false;
            }
        }

        //Effect破棄
        DestoryEffect();

        //フィールド消去
        m_fieldActive = false;
        // IsCanRevival is cleared here, so it must be set again for a later field to revive
        // anyone.
        IsCanRevival = false;
        m_reviveCharaSlotNo = -1;
        m_isCanReviveMyChara = false;
        m_isChargeDone = false;
    }

    /// <summary>
    /// エフェクト生成
    /// </summary>
    public void CreateEffect()
    {
        if (player == null)
        {
            return;
        }

        if (Singleton<StageManager>.I.GetStageStateId() != StageManager.StateID.Playing)
        {
            return;
        }

        // Destroys any existing field effect first, so at most one field effect is tracked at a
        // time.
        DestoryEffect();

        if (player != null && Singleton<EffectManager>.IsValid() && m_fieldEffectId > 0)
        {
            Transform tsf = player.GetTargetCursorTransform();
            m_fieldEffect = Singleton<EffectManager>.I.Create(m_fieldEffectId, tsf);
            if (m_fieldEffect != null)
            {
                // 回転を無視
                m_fieldEffect.Parent = tsf;
                m_fieldEffect.LocalPosition = Vector3.zero;
                m_fieldEffect.LocalScale = Vector3.one;
                m_fieldEffect.isDependRotation = false;
            }
        }
    }


    /// <summary>
    /// エフェクト破棄
    /// </summary>
    public void DestoryEffect()
    {
        // When the EffectManager is not valid, nothing is destroyed and the reference is kept.
        if (m_fieldEffect != null && Singleton<EffectManager>.IsValid())
        {
            Singleton<EffectManager>.I.Destroy(m_fieldEffect, true);
            m_fieldEffect = null;
        }
    }


    /// <summary>
    /// 蘇生可能かどうか
    /// </summary>
    public bool IsRevivalFieldActive()
    {
        // True only while the field is active and some target had revives left in this frame's
        // Update.
        return (m_fieldActive && m_isRevival);
    }

    //対象者リストへ追加
    private void AddPlayerList(int slotNo)
    {
        // No duplicates: a slot already in the list is not added again.
        int index = m_playerSlotNoList.FindIndex(n => n == slotNo);
        if (index == -1)
        {
            m_playerSlotNoList.Add(slotNo);
        }
    }

    //対象者リストから外す
    private void DeletePlayerList(int slotNo)
    {
        int index = m_playerSlotNoList.FindIndex(n => n == slotNo);
        if (index != -1)
        {
            m_playerSlotNoList.RemoveAt(index);
        }
    }

    //対象者のチャージ時間を時間分加算する
    private Param AddReviveChargeTime(float time, float chargeTime, float addChargeTime,
                int slotNo, int limit, float defaultHeal,
                float subtractionHealRate)
    {
        if (player == null)
        {
            return null;
        }

        // Finds or creates the Param for the slot. For an existing entry, charge time is rebuilt
        // on each call as base plus GetLimitCount times the per-revive addition, then multiplied
        // by the charge-up. For example, with base 5, add 1, two counted revives and charge-up
        // 0.8: (5 + 2) × 0.8 = 5.6. Time is added only while revives remain.
        bool isNew = true;
        Param param = null;

        if (0 < m_reviveCharaList.Count)
        {
            int index = m_reviveCharaList.FindIndex(r => r.slotNo == slotNo);
            if (index != -1)
            {
                Param tmp = m_reviveCharaList[index];
                tmp.raysChargeTime = chargeTime + (tmp.GetLimitCount * addChargeTime);
                tmp.currentTime += (tmp.IsAbleRevive ? time : 0f);
                tmp.isEnabale = true;
                isNew = false;

                PassiveSkill.RaysPowerUp raysPowerUpParam = player.GetRaysPowerUpParam;
                if (raysPowerUpParam != null)
                {
                    tmp.raysChargeTime *= raysPowerUpParam.GetRaysChargeUp();
                }
                param = tmp;
            }
        }

        if (isNew)
        {
            Param tmpParam = new Param();
            tmpParam.slotNo = slotNo;
            tmpParam.raysChargeTime = chargeTime;
            tmpParam.limitCount = limit;
            // A new entry's limit gains raysAddCount from the passive skill. defaultLimitCount is
            // limit - 1, which caps the revive count used to scale charge time and heal.
            tmpParam.defaultLimitCount = limit - 1;
            tmpParam.currentTime += time;
            tmpParam.isEnabale = true;
            tmpParam.defaultHealRate = defaultHeal;
            tmpParam.subtractionHealRate = subtractionHealRate;

            PassiveSkill.RaysPowerUp raysPowerUpParam = player.GetRaysPowerUpParam;
            if (raysPowerUpParam != null)
            {
                tmpParam.raysChargeTime *= raysPowerUpParam.GetRaysChargeUp();
                tmpParam.limitCount += raysPowerUpParam.raysAddCount;
            }

            m_reviveCharaList.Add(tmpParam);
            param = tmpParam;
        }

        return param;
    }

    //対象者のチャージ時間を時間分加算する
    private Param AddReviveChargeTimeToMyChara(float time, float chargeTime,
                        float addChargeTime,
                        int slotNo, int limit, float defaultHeal,
                        float subtractionHealRate)
    {
        // Same flow as AddReviveChargeTime, but the count and limits come from the shared
        // own-character param. An existing entry refreshes only raysCount, and the method returns
        // null when no shared param exists.
        Param myCharaParam = Singleton<InGameManager>.I.GetMyCharaRevivalParam();
        if (player == null || myCharaParam == null)
        {
            return null;
        }

        bool isNew = true;
        Param param = null;

        if (0 < m_reviveCharaList.Count)
        {
            int index = m_reviveCharaList.FindIndex(r => r.slotNo == slotNo);
            if (index != -1)
            {
                Param tmp = m_reviveCharaList[index];

                //myCharaパラメータ取得
                tmp.raysCount = myCharaParam.raysCount;
                tmp.raysChargeTime = chargeTime + (tmp.GetLimitCount * addChargeTime);
                tmp.currentTime += (tmp.IsAbleRevive ? time : 0f);
                tmp.isEnabale = true;
                isNew = false;

                PassiveSkill.RaysPowerUp raysPowerUpParam = player.GetRaysPowerUpParam;
                if (raysPowerUpParam != null)
                {
                    tmp.raysChargeTime *= raysPowerUpParam.GetRaysChargeUp();
                }
                param = tmp;
            }
        }

        if (isNew)
        {
            Param tmpParam = new Param();
            tmpParam.slotNo = slotNo;
            tmpParam.raysChargeTime = chargeTime;
            tmpParam.currentTime += time;
            tmpParam.isEnabale = true;
            tmpParam.defaultHealRate = defaultHeal;
            tmpParam.subtractionHealRate = subtractionHealRate;

            //myCharaパラメータ取得
            tmpParam.raysCount = myCharaParam.raysCount;
            tmpParam.limitCount = myCharaParam.limitCount;
            tmpParam.defaultLimitCount = myCharaParam.defaultLimitCount;

            PassiveSkill.RaysPowerUp raysPowerUpParam = player.GetRaysPowerUpParam;
            if (raysPowerUpParam != null)
            {
                tmpParam.raysChargeTime *= raysPowerUpParam.GetRaysChargeUp();
            }

            m_reviveCharaList.Add(tmpParam);
            param = tmpParam;
        }

        return param;
    }

    //対象者の蘇生準備完了かどうか
    private bool IsCanReviveAction(int slotNo)
    {
        // An unknown slot is never ready.
        int index = m_reviveCharaList.FindIndex(r => r.slotNo == slotNo);
        if (index != -1)
        {
            Param param = m_reviveCharaList[index];
            return param.IsCanReviveAction;
        }
        return false;
    }

    //対象者の蘇生変数取得
    private Param GetReceiveReviveCharacter(int slotNo)
    {
        int index = m_reviveCharaList.FindIndex(r => r.slotNo == slotNo);
        if (index != -1)
        {
            Param param = m_reviveCharaList[index];
            return param;
        }
        return null;
    }


    // 対象者の蘇生能力を初期化する
    public void ResetReviveChargeTime(int slotNo, bool countUp)
    {
        // Zeros the charge and marks the target outside the field, and counts the revive when
        // countUp is true. The slot leaves the ready list even when no Param exists.
        int index = m_reviveCharaList.FindIndex(r => r.slotNo == slotNo);
        if (index != -1)
        {
            Param param = m_reviveCharaList[index];
            param.ChargeReset();

            //回収数を加算
            if (countUp)
            {
                param.raysCount++;
            }
        }

        DeletePlayerList(slotNo);
    }

    // 対象者の蘇生能力持続
    private void KeepReviveChargeTime(int slotNo)
    {
        int index = m_reviveCharaList.FindIndex(r => r.slotNo == slotNo);
        if (index != -1)
        {
            Param param = m_reviveCharaList[index];
            // The charge is clamped below full by the penalty, then the slot leaves the ready
            // list.
            param.ChargeKeep(m_penaltyTime);
        }

        DeletePlayerList(slotNo);
    }

    //対象者の全蘇生能力を初期化する
    private void AllResetReviveChargeTime()
    {
        // The penalty is applied to every entry. Each target's gauge is then pushed with effect -1
        // and the sync flag true; players is indexed by slotNo.
        m_reviveCharaList.ForEach(r =>
        {
            r.ChargeKeep(m_penaltyTime);
        });

        int size = m_reviveCharaList.Count;
        for (int i = 0; i < size; i++)
        {
            Param param = m_reviveCharaList[i];
            if (param == null)
            {
                continue;
            }

            Player targetPlayer = Singleton<InGameManager>.I.players[param.slotNo];
            if (targetPlayer != null)
            {
                targetPlayer.SetActiveReviveActionCharacter(
                        param.currentTime, param.raysChargeTime,
                        player.PlayerSlotNo, param.raysCount,
                        param.limitCount, param.isEnabale, -1, true);
            }
        }
    }

    //対象者と通信し蘇生する
    private void RequestContinueOtherPlayer(List<int> playerList, int effectId,
                System.Action onComplete = null)
    {
        // An empty list returns without calling onComplete. FieldEnd calls this only when the list
        // is not empty.
        if (playerList == null || playerList.Count <= 0)
        {
            return;
        }

        if (!Singleton<CoopManager>.IsValid() || Singleton<CoopManager>.I.IsSinglePlayer())
        {
            //シングル
            for (int i = 0; i < playerList.Count;)
            {
                int slotNo = playerList[i];
                //蘇生できるかどうか(ローカルなのでtargetTokens不要)
                Param receiveRevive = GetReceiveReviveCharacter(slotNo);
                if (receiveRevive != null)
                {
                    Player targetPlayer =
                                        Singleton<StageManager>.I.RevivePlayer(slotNo,
                                                StageManager.ReviveType.PlayerAction,
                                                receiveRevive.GetHealRate, effectId,
                                                false, null, player, true);

                    ResetReviveChargeTime(slotNo, true);
                }
                else
                {
                    i++;
                }
            }

            if (onComplete != null)
            {
                onComplete();
            }
        }
        else
        {
            //マルチ
            Singleton<InGameManager>.I.RequestQuestContinueRod(
                playerList,
                (b, tokens) =>
                {
                    // On failure, only onComplete runs. On success, the returned tokens are stored
                    // and then passed to each revive.
                    if (b)
                    {
                        //蘇生対象者のトークンを更新
                        if (tokens != null)
                        {
                            Singleton<CoopManager>.I.SetTargetTokens(tokens);
                        }

                        for (int i = 0; i < playerList.Count;)
                        {
                            int slotNo = playerList[i];
                            bool countUp = true;

                            Player targetPlayer = Singleton<InGameManager>.I.players[slotNo];

                            //4p
                            if (Singleton<CoopManager>.I.IsCoop4)
                            {
                                int tokenIndex = -1;
                                int userId = Singleton<CoopManager>.I.GetFriendUserId(slotNo);
                                tokenIndex = tokens.FindIndex(o => o.userId == userId);
                                //回収対象者分のトークンを含んでいなくて、生きている場合
                                if (tokenIndex == -1 && targetPlayer.IsAlive())
                                {
                                    countUp = false;
                                }
                            }

                            //蘇生できるかどうか
                            Param receiveRevive = GetReceiveReviveCharacter(slotNo);
                            if (receiveRevive != null)
                            {
                                Singleton<StageManager>.I.RevivePlayer(slotNo,
                                        StageManager.ReviveType.PlayerAction,
                                        receiveRevive.GetHealRate, effectId,
                                        true, tokens, player, true);

                                ResetReviveChargeTime(slotNo, countUp);
                            }
                            else
                            {
                                i++;
                            }
                        }
                    }

                    if (onComplete != null)
                    {
                        onComplete();
                    }
                });
        }
    }

    /// <summary>蘇生用のパラメータ</summary>
    public class Param
    {
        /// <summary>
        /// slotNo -1 marks an entry without a slot; lookups compare against real slot numbers.
        /// </summary>
        public int slotNo;   //slotNo
        public int raysCount; //回収数
        public int limitCount; //回収してよい数
        public int defaultLimitCount; //回収制限数
        public float raysChargeTime; //回収までのチャージ時間
        public float currentTime; //どれだけ溜まってるか
        public bool isEnabale; //フィールドから出ていないか(True:内側　False:出てる)
        public float defaultHealRate;   //回収時の回復率デフォルト値
        public float subtractionHealRate; //回収回数に応じて回復率を減算する係数

        /// <summary>
        /// Defaults give no revives left (limitCount 0) and a charge time of 1 until the Add
        /// methods fill in the values.
        /// </summary>
        public Param()
        {
            slotNo = -1;
            raysCount = 0;
            raysChargeTime = 1f;
            currentTime = 0f;
            limitCount = 0;
            defaultLimitCount = 0;
            isEnabale = false;
            defaultHealRate = 0f;
            subtractionHealRate = 0f;
        }

        public void ChargeReset()
        {
            currentTime = 0f;
            isEnabale = false;
        }

        /// <summary>
        /// Only entries inside the field are clamped to raysChargeTime - penalty, then every entry
        /// is marked outside. For example, with charge time 5 and penalty 1, a charge of 5.3
        /// becomes 4 and a charge of 3 stays 3.
        /// </summary>
        public void ChargeKeep(float penalty)
        {
            if (isEnabale)
            {
                currentTime = (currentTime > raysChargeTime - penalty)
                        ? raysChargeTime - penalty : currentTime;
            }
            isEnabale = false;
        }

        public float GetChargeRate
        {
            get
            {
                return currentTime / raysChargeTime;
            }
        }

        public bool IsCanReviveAction
        {
            get
            {
                // The check is strict: the charge must pass raysChargeTime, not just reach it, and
                // revives must remain.
                return (currentTime > raysChargeTime && IsAbleRevive);
            }
        }

        public bool IsAbleRevive
        {
            get
            {
                return raysCount < limitCount;
            }
        }

        /// <summary>
        /// 回収数に基づいて減算する
        /// </summary>
        public float GetHealRate
        {
            get
            {
                // For example, with a default of 0.5, a reduction of 0.1 and two counted revives,
                // the heal rate is 0.3. It never drops below 0.01.
                return Mathf.Max(0.01f, defaultHealRate - (GetLimitCount * subtractionHealRate));
            }
        }

        /// <summary>
        /// 回収数（回収制限数を上限とする）
        /// </summary>
        public int GetLimitCount
        {
            get
            {
                // The revive count is capped at defaultLimitCount. For example, with a limit of 3
                // (cap 2), a raysCount of 5 counts as 2.
                return (raysCount <= defaultLimitCount) ? raysCount : defaultLimitCount;
            }
        }
    }
}
