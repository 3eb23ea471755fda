/*
 * Player set-up and tear-down. SetupParameterFromUnitModel builds a playable character from a
 * unit. It gathers passive skills from party members into the unit's own list, then derives
 * defence, SP, action-skill slots, camera animations and special skills in a fixed order, because
 * later steps read what earlier ones set. The other setup methods build a character from a bare
 * card or from enemy data. The return pair clears carry, style and snipe states first, then
 * detaches control and hides the character. The auto-support chain runs from appear, through the
 * skill, to the return action, using onCompleteAction callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

public partial class Player : Character
{
    /// <summary>
    /// First half of a character-change return. It ends any active carry, style-change and snipe
    /// state, then calls the rune drive controller last, as its existing comment requires.
    /// OnCompleteCharaChangeReturn does the rest.
    /// </summary>
    public void OnBeforeCharaChangeReturn()
    {
        if (isCarrying())
        {
            RemoveCarrying();
        }

        if (IsCarryingStyleChange())
        {
            RemoveCarryingStyleChange();
        }

        if (IsSnipeMode())
            EndSnipeMode();

        // ルーンドライブが呼ばれる前にスレッシュドライブのパラメータを初期化しないと、まずいのでここで呼んでしまう。・・・汚い
        if (runeDriveController != null)
        {
            runeDriveController.OnBeforeCharaChangeReturn();
        }
    }

    /// <summary>
    /// Finishes a return. It removes the UserController component, drops the target and moves the
    /// object to the "Friend" layer. A Move state is reset to Idle. The damage flag and its reset
    /// coroutine are cleared, and the quest event controller is notified. Unless canDeactive is
    /// false, the object is hidden. Its UI slot is then marked changeable again and IsReturning is
    /// cleared. InGameManager is dereferenced here without an IsValid check, so the call needs a
    /// live in-game manager.
    /// </summary>
    public void OnCompleteCharaChangeReturn(bool canDeactive = true)
    {
        // 色をリセット
        ResetColor();

        // OBJの削除
        UnityEngine.Object.Destroy(gameObject.GetComponent<UserController>());
        LostTarget();
        gameObject.layer = LayerMask.NameToLayer("Friend");

        // ★wait中の次キャラ戻り判定無しとの事なので
        if (StateContext.CurrentState is PlayerStateMove)
        {
            // Only the Move state is forced to Idle; any other current state is left as it is.
            Idle();
        }

        // The reset coroutine is stopped by its string name before isDamage is cleared, so the
        // flag ends up false when the return finishes.
        StopCoroutine("ResetDamageFlag");
        isDamage = false;

        if (Singleton<InGameManager>.IsValid() &&
            null != Singleton<InGameManager>.I.QuestTypeEventController)
        {
            Singleton<InGameManager>.I.QuestTypeEventController.OnReturnPlayer(this);
        }

        // フレンドロボ撃破後、前線に出ているロボが消えてしまうという問題があり
        // OBの切り替えが実装されるまではフレンドロボを消さないように抜け穴を作る
        if (canDeactive)
        {
            gameObject.SetActive(false);
        }

        // PlayerSlotNo is mapped to the UI slot index before playerInfos is indexed; the two
        // numberings are not assumed to match.
        int no = Singleton<InGameManager>.I.InGameUI.GetUISlotNo(this.PlayerSlotNo);
        Singleton<InGameManager>.I.InGameUI.playerInfos[no].IsPlayerChangeable = true;
        this.IsReturning = false;
        DeleteChangeSkillEffect();
    }


    /// <summary>
    /// Main setup for a playable unit. unit.m_passiveSkills is seeded by SetupPassiveSkill and then
    /// extended with party skills. It is published as PassiveSkills before the passive-derived
    /// parameters are computed. SP overflow is sized after the condition passives, and the start-up
    /// SP is then clamped against MaxSp plus MaxOverSp. Camera animations are registered only while
    /// InGameManager is valid.
    /// </summary>
    public virtual void SetupParameterFromUnitModel(UnitModel.Param unit)
    {
        this.unit = unit;
        unit.SetupPassiveSkill(IsGhost == true && IsFriendshipGhost == false);

        // The do/while(false) lets the break statements skip the whole party gathering. This
        // happens outside a game scene, and for ghosts that are not friendship ghosts, so those
        // keep only their own passives.
        do // for break;
        {
            if (!Singleton<InGameManager>.IsValid())
                break;
            if ((IsGhost == true) && (IsFriendshipGhost == false))
                break;

            // 2-player co-op: the local hand units plus the buddy's units, if buddy info exists.
            if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop2p == true)
            {
                AddPassiveSkillsToUnit(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits);
                if (Singleton<CoopManager>.I.buddyInfo != null)
                {
                    AddPassiveSkillsToUnit(Singleton<CoopManager>.I.buddyInfo.UnitParams);
                }
            }
            else if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop4 == true)
            {
                // 4-player co-op: only slots whose status is APPLIED and that have both client
                // info and a unit param contribute. Each slot contributes one unit.
                for (int no = 0; no < 4; ++no)
                {
                    if (Singleton<CoopManager>.I.SlotList[no].status != RoomModel.SlotInfo.Status.APPLIED)
                    {
                        continue;
                    }
                    CoopManager.ClientInfo c = Singleton<CoopManager>.I.SlotList[no].clientInfo;
                    if (c == null)
                    {
                        continue;
                    }
                    UnitModel.Param u = c.UnitParam;
                    if (u == null)
                    {
                        continue;
                    }
                    AddPassiveSkillToUnit(u);
                }
            }
            else
            {
                // Solo play: the hand units plus the helper unit. AddPassiveSkillToUnit skips
                // nulls and the unit itself.
                AddPassiveSkillsToUnit(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits);
                AddPassiveSkillToUnit(Singleton<GlobalDataManager>.I.m_Helper);
            }

        } while (false);

        // Assigned after gathering, so PassiveSkills refers to the list that now includes party
        // skills.
        PassiveSkills = unit.m_passiveSkills;

        SetupDefaultDefenceParam();
        SetupParameterFromPassiveSkill();
        InitSameEnemyChainBuff();
        SetupWeapon(this.unit.Weapon);
        ComboNum = (int)unit.Card.comboNum;

        if (Singleton<InGameManager>.IsValid())
        {
            SetupParameterFromLeaderSkill();
        }

        // 初期判定の前に計算する必要がある
        SetupConditionPassiveSkill();

        if( m_spOverflowParam != null )
        {
            // The overflow cap is a multiple of MaxSp, converted with Util.Ftoi. For example,
            // MaxSp 100 with a rate of 0.5 gives MaxOverSp 50.
            MaxOverSp = Util.Ftoi( MaxSp * m_spOverflowParam.GetSpOverflowRate( ) );

            if ( Singleton<InGameManager>.IsValid( ) && Singleton<InGameManager>.I.InGameUI != null )
            {
                Singleton<InGameManager>.I.InGameUI.CreateSpOverflowGage( );
            }
        }

        defence.WeaponAttributeBlock.SlashBlock = (int)unit.Card.slashBlock;  // 斬属性耐性ブロック(パッシブ)
        defence.WeaponAttributeBlock.BeatBlock = (int)unit.Card.beatBlock;   // 打属性耐性ブロック(パッシブ)
        defence.WeaponAttributeBlock.StabBlock = (int)unit.Card.stabBlock;   // 突属性耐性ブロック(パッシブ)
        defence.WeaponAttributeBlock.MagicBlock = (int)unit.Card.magicBlock;  // 魔属性耐性ブロック(パッシブ)
        defence.AttributeBlock.FireBlock = (int)unit.Card.fireBlock;      // 炎属性耐性ブロック(パッシブ)
        defence.AttributeBlock.WaterBlock = (int)unit.Card.waterBlock;     // 水属性耐性ブロック(パッシブ)
        defence.AttributeBlock.ThunderBlock = (int)unit.Card.thunderBlock;   // 雷属性耐性ブロック(パッシブ)
        defence.AttributeBlock.DarkBlock = (int)unit.Card.elementDarkBlock;   // 闇属性耐性ブロック(パッシブ)
        defence.AttributeBlock.LightBlock = (int)unit.Card.lightBlock;    // 光属性耐性ブロック(パッシブ)

        //属性通常攻撃補正(攻撃の+状態異常と足し合わせる)
        {
            // The loop uses indices 1 to 5 only, so index 0 of both arrays is never touched. Town
            // rates are percentages: a value of 10 adds 0.1 to the base rate.
            float[] townAddRateList = unit.GetTownAddElmAtkRate();

            for (int i = 1; i < 6; ++i)
            {
                m_baseElementNormalAtkAddRate[i] += townAddRateList[i] * 0.01f;
            }
        }

        // Rebuilt here so the ailment object wraps the block tables that SetupDefaultDefenceParam
        // and the passive setup just filled.
        statusAilments = new StatusAilments(defence.StatusAilmentsBlock, defence.StatusDebuffBlock);

        InitWeaponActionSkill(unit);// アクションスキル


        // スキル4スロの回復時間計算
        for (int i = 0; i < 4; i++)
        {
            // Column 0 of actionSkillDatas holds the slot's skill and column 1 its change skill.
            // An empty slot leaves column 1 and the timers untouched.
            int skillId = GetSlotActionSkillId(i);
            var data = Util.GetActionSkillTableData(skillId);
            actionSkillDatas[i, 0] = data;

            if (data == null)
            {
                continue;
            }

            // 変化技
            actionSkillDatas[i, 1] = Util.GetActionSkillTableData(data.changeSkillId);
            // Charge-type change skills are locked for the remain time plus one second; for
            // example, a remain time of 5 gives 6.0. Other skills get 0.
            changeUnableTime[i] = (data.IsChangeSkillCharge()) ? data.changeSkillEnableRemainTime + 1.0f : 0.0f;

            // 初動スキル
            if (data.isRecastAtStart)
            {
                // Skills marked to recast at start begin with their cooldown already running,
                // passed through GetSkillCoolTime.
                skillRecastTimer[i] = GetSkillCoolTime(data.skillRecastTime);
            }
        }

        // Runs after SP overflow has been sized, because its upper clamp includes MaxOverSp.
        SetupStartUpParameter();

        SetupHandicap(); // ハンデの設定

        // 状態異常ブロックとHPの再計算
        SetHpInfo();

        // 滞在技切り替わるやつ！
        SetupChangeActionSkill();

        SetupDeathDropBulletData();

        // Registers camera animations for both the base and the change skill of all four slots;
        // null entries are ignored by SetFourceCameraAnimation.
        if (Singleton<InGameManager>.IsValid())
        {
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    SetFourceCameraAnimation(actionSkillDatas[i, j]);
                }
            }
        }

        SetBatonTouchSkill();

        // 初動スキル
        SetupStartUpSkill();

        // カリスマ
        SetupCharismaSkill();

        SetupAutoSupportSkill();

        // カリスマ・初動：★2スキルのみカメラアニメを保持して流す(カメラアニメに関してはカリスマ指定と決まっている様なので、データベースを参照する必要は無い)
        // パッシブ等により発動するようになった場合、ActionSkillTableの_ExTableIdは、-1へ変更するなり、カメラアニメ指定カラムを追加して、
        // 上記同様カメラアニメをsetupする必要がある
        if (Singleton<InGameManager>.IsValid())
        {
            // Extension skills and the advanced-job start-up skill get their camera animations
            // preloaded even though they are not in the four slots.
            if (((int)unit.Card.asExtId1 > 0))
            {
                ActionSkillTable.Data skillData = Util.GetActionSkillTableData((int)unit.Card.asExtId1);
                SetFourceCameraAnimation(skillData);
            }

            if (((int)unit.Card.asExtId2 > 0))
            {
                ActionSkillTable.Data skillData = Util.GetActionSkillTableData((int)unit.Card.asExtId2);
                SetFourceCameraAnimation(skillData);
            }

            if (unit.Card.advancedJobInfo.startUpSkillId > 0)
            {
                ActionSkillTable.Data skillData = Util.GetActionSkillTableData(unit.Card.advancedJobInfo.startUpSkillId);
                SetFourceCameraAnimation(skillData);
            }
        }

        // Reset to 1.0 on every setup so repeated calls don't stack. For a style job, a table
        // value of 20 gives 1.2.
        shadowSpeedAdjustRate = 1.0f;

        if (IsStyleJob())
        {
            shadowSpeedAdjustRate += unit.Card.GetDefaultData(Refer.DefaultSettingOther.StandComboSpeedRate, CurrentWeaponSubType) / 100f;

            SetupStyleJobParam(unit);
        }
    }


    /// <summary>
    /// Sets the starting SP from a start-up passive, if one exists. ABS uses the value directly;
    /// otherwise it is a percentage of MaxSp. For example, MaxSp 200 and value 30 gives 60. Either
    /// result is clamped to 1..MaxSp+MaxOverSp, so SP never starts at 0.
    /// </summary>
    private void SetupStartUpParameter()
    {
        if (m_startUpSpParam == null)
        {
            return;
        }

        int lowerLimit = 1;
        int upperLimit = (int)MaxSp + (int)MaxOverSp;

        if (m_startUpSpParam.valueType == (int)PassiveSkill.ValueTypeEnum.ABS)
        {
            Sp = Mathf.Clamp(m_startUpSpParam.value, lowerLimit, upperLimit);
        }
        else
        {
            Sp = Mathf.Clamp(Util.Ftoi(MaxSp * m_startUpSpParam.value * 0.01f), lowerLimit, upperLimit);
        }
    }

    /// <summary>
    /// Applies weapon-type-specific style job data for the current weapon subtype. Only Bow and Axe
    /// are handled; every other type changes nothing.
    /// </summary>
    private void SetupStyleJobParam(UnitModel.Param unit)
    {
        switch (unit.Card.WeaponType)
        {
            case Refer.WeaponType.Bow:

                // Bow: enables kept charge when the flag is positive and sets the charge reduce
                // time. It adds the status gain and duration rates as percentages (10 adds 0.1),
                // and turns off combo stiffness.
                EnableKeepCharge = unit.Card.GetDefaultData(Refer.DefaultSettingOther.IsEnableReduceCharge, CurrentWeaponSubType) > 0;
                ChargeReduceTime = unit.Card.GetDefaultData(Refer.DefaultSettingOther.ChargeReduceTime, CurrentWeaponSubType);
                BadStatusAddUpRate += unit.Card.GetDefaultData(Refer.DefaultSettingOther.StatusGainAddRate, CurrentWeaponSubType) * 0.01f;
                badStatusTimeUpRate += unit.Card.GetDefaultData(Refer.DefaultSettingOther.StatusTimeAddRate, CurrentWeaponSubType) * 0.01f;
                IsEnableComboStiff = false;

                break;

            case Refer.WeaponType.Axe:
                // Axe: one integer packs two rates. It is zero-padded to five digits. The first
                // two digits, divided by 100, give ChargePatienceRate and the last three give
                // ChargeDamageRate. For example, 12150 becomes "12150", giving 0.12 and 1.5. A
                // value of 0 or less disables the feature and leaves both rates unchanged.
                int chargeDamageDead = unit.Card.GetDefaultData(Refer.DefaultSettingOther.ChargeDamageDead, CurrentWeaponSubType);
                EnableChargeDamageDead = chargeDamageDead > 0;

                if (EnableChargeDamageDead)
                {
                    string chargeDamageDeadCode = string.Format("{0:D5}", chargeDamageDead);
                    ChargePatienceRate = float.Parse(chargeDamageDeadCode.Substring(0, 2)) / 100f;
                    ChargeDamageRate = float.Parse(chargeDamageDeadCode.Substring(2, 3)) / 100f;
                }
                break;
        }
    }

    /// <summary>
    /// A null list is ignored; each element goes through the single-unit version.
    /// </summary>
    void AddPassiveSkillsToUnit(IEnumerable<UnitModel.Param> list)
    {
        if (list == null)
        {
            return;
        }
        foreach (UnitModel.Param u in list)
        {
            AddPassiveSkillToUnit(u);
        }
    }

    /// <summary>
    /// Appends the All-target passives of another unit to this unit's list. These come from its
    /// card, weapon, weapon combine, every accessory and its ex board. Weapon, accessory and
    /// ex-board skills are looked up at this unit's job rank, not the other unit's. No
    /// de-duplication is done, so a skill shared by two members is added twice.
    /// </summary>
    void AddPassiveSkillToUnit(UnitModel.Param u)
    {
        if (u == null)
        {
            return;
        }
        // Matching ucId means it is this unit, whose own passives were already set by
        // SetupPassiveSkill.
        if (u.ucId == unit.ucId)
        {
            return;    // 使用ユニットは除く
        }
        int level = unit.Card.advancedJobInfo.level;                    // 現在のジョブランク
        unit.m_passiveSkills.AddRange(u.Card.GetPassiveSkillList(PassiveSkill.TargetType.All));                    // 装着カードのパッシブスキル
        unit.m_passiveSkills.AddRange(u.Weapon.GetPassiveSkillList(PassiveSkill.TargetType.All, level));       // 装着武器のパッシブスキル
        unit.m_passiveSkills.AddRange(u.Weapon.Combine.GetPassiveSkillList(PassiveSkill.TargetType.All, level));          // 装着武器の強化によるパッシブスキル
        List<AccessoryModel.Param> aList = u.Accessories;
        for (int i = 0, iMax = aList.Count; i < iMax; i++)
        {
            unit.m_passiveSkills.AddRange(aList[i].GetPassiveSkillList(PassiveSkill.TargetType.All, level));     // 装着アクセサリのパッシブスキル
        }
        List<PassiveSkill> exBoardPassiveList = UnitExBoardModel.GetExBoardPartyPassiveSkillList(u.ExBoard, level);    // 拡張パラメータのパッシブスキル
        unit.m_passiveSkills.AddRange(exBoardPassiveList);
    }

    /// <summary>
    /// ステータスエリアで発動するカリスマスキルのカメラアニメをセットする
    /// </summary>
    private void SetupCharismaSkill()
    {
        if (!Singleton<InGameManager>.IsValid())
        {
            return;
        }

        // Both normal skill ids are checked; HasCharismaSkill returns a positive id of the
        // charisma skill to register, otherwise 0 or less.
        int[] iArray = new int[2] { (int)unit.Card.asId1, (int)unit.Card.asId2 };

        foreach (int skill in iArray)
        {
            int resultId = InGameUtility.HasCharismaSkill(skill);
            if (resultId > 0)
            {
                ActionSkillTable.Data skillData = Util.GetActionSkillTableData(resultId);
                SetFourceCameraAnimation(skillData);
            }
        }
    }

    // カメラアニメの登録
    private void SetFourceCameraAnimation(ActionSkillTable.Data data)
    {
        // Registers the camera animations a skill may play. Nothing is registered when the data is
        // null or no CameraManager exists.
        if (data == null || !Singleton<CameraManager>.IsValid())
        {
            return;
        }

        // A forced camera motion registers just its single named animation, and the attack scan
        // below is skipped.
        if (data.IsForceCameraMotion == true)
        {
            // 強制でカメラアニメをセットアップする場合は4スロスキルをセットアップする必要がある為此方式に変更する
            // ほけん（データ破壊防止のため）
            SetupForceCameraAnimationInternal(data.cameraMotionName);
            return;
        }

        var cameraMotionNameList = new List<string>();
        // Otherwise, animation names are collected from the action of each attack of the skill.
        // For touchable skills, each tap action up to TouchActionLength is scanned too. Actions
        // that fail to load as ActionObjectTable are skipped. All names are registered once the
        // scan is done.
        List<int> attackIds = ActionSkillTable.Datas[data.skillId].attackIds;
        for (int i = 0; i < attackIds.Count; i++)
        {
            AttackTable.Data attackData = AttackTable.Datas[attackIds[i]];
            var playActionPath = Singleton<CharacterManager>.I.LoadAction(attackData.actionId) as ActionObjectTable;
            if (playActionPath == null)
            {
                continue;
            }

            playActionPath.GetCameraAnimationNameList(cameraMotionNameList);

            if (data.Touchable)
            {
                for (int j = 0; j < data.TouchActionLength; ++j)
                {
                    var keyNum = CharacterStateAction.GetTapActId(attackData, j);
                    var touchAction = Singleton<CharacterManager>.I.LoadAction(keyNum) as ActionObjectTable;
                    if (touchAction == null)
                    {
                        continue;
                    }
                    touchAction.GetCameraAnimationNameList(cameraMotionNameList);
                }
            }
        }

        for (int i = 0; i < cameraMotionNameList.Count; ++i)
        {
            SetupForceCameraAnimationInternal(cameraMotionNameList[i]);
        }
    }

    // カメラアニメの登録をサブ関数化
    private void SetupForceCameraAnimationInternal(string animationName)
    {
        // Registers one animation on the shared skill camera player. The player's Setup runs only
        // while it is not ready. CamAnimRoot is created once as a child of this transform, placed
        // at the target root with the player's rotation, and reused by later calls.
        CreateTargetObject();

        if (!m_skillCameraAnimePlayer.IsReady())
        {
            m_skillCameraAnimePlayer.Setup();
        }

        if (m_camAnimRoot == null)
        {
            m_camAnimRoot = new GameObject("CamAnimRoot");
            m_camAnimRoot.transform.parent = this.myTransform.transform;
            m_camAnimRoot.transform.position = m_targetRoot.transform.position;
            m_camAnimRoot.transform.rotation = this.myTransform.rotation;
        }

        m_skillCameraAnimePlayer.SetupAnimation(animationName, m_camAnimRoot.transform);
    }

    /// <summary>
    /// Picks the baton-touch skill from the extension skills. asExtId1 wins; asExtId2 is checked
    /// only if the first did not qualify, so at most one is kept. A qualifying skill has a
    /// condition type other than NONE. Nothing is chosen in the modes excluded by
    /// IsEnableBatonTouchSkill.
    /// </summary>
    private void SetBatonTouchSkill()
    {
        // 条件に当てはまらない場合はタッチスキルを無効化
        if (!IsEnableBatonTouchSkill())
        {
            return;
        }

        if (unit.Card.asExtId1 > 0)
        {
            var actionSkillData = Util.GetActionSkillTableData((int)unit.Card.asExtId1);
            if (actionSkillData != null && actionSkillData.batonTouchConditionType != (int)Refer.BatonTouchConditionType.NONE)
            {
                batonTouchSkill = actionSkillData;
            }
        }

        // 4スロットには一本しか登録されていないという保証が出来ないので仕方なくif分岐しかない
        // どちらかが登録されていた場合は片方に入る事は無い
        if (unit.Card.asExtId2 > 0 && batonTouchSkill == null)
        {
            var actionSkillData = Util.GetActionSkillTableData((int)unit.Card.asExtId2);
            if (actionSkillData != null && actionSkillData.batonTouchConditionType != (int)Refer.BatonTouchConditionType.NONE)
            {
                batonTouchSkill = actionSkillData;
            }
        }

        if (batonTouchSkill != null)
        {
            SetFourceCameraAnimation(batonTouchSkill);
        }
    }

    /// <summary>
    /// Baton touch is allowed only in a valid in-game scene outside all-playable, relay, 4-player
    /// co-op and domination modes.
    /// </summary>
    bool IsEnableBatonTouchSkill()
    {
        if (!Singleton<InGameManager>.IsValid())
        {
            return false;
        }

        if (Singleton<InGameManager>.I.IsAllPlayableMode())
        {
            return false;
        }

        // アライズ救出はNG
        if (Singleton<InGameManager>.I.IsRelay)
        {
            return false;
        }

        if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop4)
        {
            return false;
        }

        if (Singleton<InGameManager>.I.IsDominationMode())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Auto support has the same limits as baton touch and is also excluded in the all-playable AI
    /// mode. Because the first check fails when InGameManager is invalid, the later dereferences
    /// only run when it exists.
    /// </summary>
    bool IsEnableAutoSupportSkill()
    {
        if (!IsEnableBatonTouchSkill())
        {
            return false;
        }

        if (Singleton<InGameManager>.I.IsAllPlayableModeAI())
        {
            return false;
        }

        if (Singleton<InGameManager>.I.IsDominationMode())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 初動スキルをセット.
    /// </summary>
    private void SetupStartUpSkill()
    {
        // A negative id means no start-up skill; in that case startUpSkill keeps whatever value it
        // had.
        int skillId = GetStartUpSkillId();
        if (skillId < 0)
        {
            return;
        }

        startUpSkill = Util.GetActionSkillTableData(skillId);

    }

    /// <summary>
    /// 初動スキルのスキルIDを返す.
    /// </summary>
    /// <returns></returns>
    int GetStartUpSkillId()
    {
        // Card extension skills are searched first, and the first start-up one found wins. The
        // advanced-job skill is the fallback, and -1 means none.
        foreach (int extSkillId in unit.Card.ExtSkillIds)
        {
            if (InGameUtility.IsStartUpSkill(extSkillId) == true)
            {
                return extSkillId;
            }
        }

        if (InGameUtility.IsStartUpSkill(unit.Card.advancedJobInfo.startUpSkillId))
        {
            return unit.Card.advancedJobInfo.startUpSkillId;
        }

        return -1;
    }


    // 滞在技が切り替わるやつ
    private void SetupChangeActionSkill()
    {
        // 素手はスタイルが無いので何もしないで返す
        if (unit.Card.weaponSubId == 0) { return; }

        // Finds the style for this unit's weapon. changeCancellActionSkillId is set to the first
        // style skill that IsChangeSkill accepts; later matches are ignored. A missing style id
        // leaves the field unchanged.
        if (unit == null || unit.Card == null) { return; }

        int styleId = GetStyleId();

        if (!StyleTable.Datas.ContainsKey(styleId)) { return; }

        StyleTable.Data stylePramData = StyleTable.Datas[styleId];

        foreach (StyleTable.Data.SkillList data in stylePramData.skills)
        {
            if (IsChangeSkill(data.skillId))
            {
                // 変化スキル発見したのでループから脱出
                changeCancellActionSkillId = data.skillId;
                break;
            }
        }
    }

    /// <summary>
    /// Only the first extension skill with a positive id, table data and autoSupportInfo becomes
    /// the auto-support skill. Its trigger conditions are built from the skill's attack ids, and
    /// the player is then registered with InGameManager.
    /// </summary>
    private void SetupAutoSupportSkill()
    {
        if (!IsEnableAutoSupportSkill())
        {
            return;
        }

        int[] extSkillIds = new int[2] { (int)unit.Card.asExtId1, (int)unit.Card.asExtId2 };
        foreach (int actionSkillId in extSkillIds)
        {
            if (actionSkillId <= 0)
            {
                continue;
            }
            var actionSkillData = Util.GetActionSkillTableData(actionSkillId);
            if (actionSkillData == null)
            {
                continue;
            }
            if (actionSkillData.autoSupportInfo == null)
            {
                continue;
            }

            actionSkillData.autoSupportInfo.SetupAutoSupportSkillCondition(actionSkillData.attackIds);

            AutoSupport = new AutoSupportComponent(this, actionSkillData);
            Singleton<InGameManager>.I.AddAutoSupportPlayers(this);

            break;
        }
    }

    /// <summary>
    /// Starts an auto-support appearance. The support state is activated, the player is removed
    /// from every enemy's hate map and placed at the support appear position with its root reset.
    /// The object is shown and the appear action plays. The skill itself starts only when that
    /// action completes.
    /// </summary>
    public void StartAutoSupport()
    {
        ChangeAutoSupportConditions(true);

        Singleton<CharacterManager>.I.RemoveFromHateMapOfAllEnemies(this);

        AutoSupport.SetupSupportPlayerAppearPos();
        rootTransform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

        gameObject.SetActive(true);

        CharacterStateAction stateAction
            = PlayActionPath(unit.GetChangeAppearActionName(CurrentWeaponSubType, CardModel.Param.JobStyleScene.InGame), ActingActionMode.Normal);

        stateAction.onCompleteAction = PlayAutoSupportSkill;
    }

    /// <summary>
    /// Runs when the appear action ends. If support was deactivated in the meantime, the state is
    /// reverted and nothing plays. Otherwise the skill plays unsynced and marked as running without
    /// a user controller, and EndAutoSupport is chained onto that action if the current state is a
    /// CharacterStateAction.
    /// </summary>
    private void PlayAutoSupportSkill()
    {
        if (!AutoSupport.IsSkillActive)
        {
            ChangeAutoSupportConditions(false);
            return;
        }

        PlaySkillParam skillParam = new PlaySkillParam();
        skillParam.isSync = false;

        PlaySkill(AutoSupport.SkillData.skillId, skillParam);

        CharacterStateAction stateAction = StateContext.CurrentState as CharacterStateAction;
        if (stateAction != null)
        {
            stateAction.isPlayingSkillWithoutUserController = true;
            stateAction.onCompleteAction = EndAutoSupport;
        }
    }

    /// <summary>
    /// Runs after the skill. It plays the return action; when that completes, the object is hidden,
    /// the support state is reverted and the recast timer is reset. If support was already
    /// inactive, only the revert happens.
    /// </summary>
    private void EndAutoSupport()
    {
        if (!AutoSupport.IsSkillActive)
        {
            ChangeAutoSupportConditions(false);
            return;
        }

        CharacterStateAction stateAction
            = PlayActionPath(unit.GetChangeReturnActionName(CurrentWeaponSubType, CardModel.Param.JobStyleScene.InGame), ActingActionMode.Normal);

        stateAction.onCompleteAction = ()=>
        {
            gameObject.SetActive(false);
            ChangeAutoSupportConditions(false);
            AutoSupport.ResetRecastTime();
        };
    }

    /// <summary>
    /// Toggles the support state as one unit. Activation enables the character controller and catch
    /// immunity and stops the idle-sync requirement. It also disables every status listed in
    /// CharacterStatusRule.ruleStatuses that the player currently has; deactivation does the
    /// reverse.
    /// </summary>
    private void ChangeAutoSupportConditions(bool isActivate)
    {
        AutoSupport.IsSkillActive = isActivate;
        this.characterController.enabled = isActivate;
        IsEnableIgnoreCatch = isActivate;
        m_isRequiredSyncIdle = !isActivate;

        for (int i = 0; i < CharacterStatusRule.ruleStatuses.Length; ++i)
        {
            CharacterStatus s = GetStatus(CharacterStatusRule.ruleStatuses[i]);
            if (s != null)
            {
                s.enabled = !isActivate;
            }
        }
    }

	/// <summary>
	/// Registers death-drop bullet data for each of the four slot skills with a non-negative id.
	/// </summary>
	private void SetupDeathDropBulletData()
	{
		if(unit == null || unit.Card == null)
		{
			return;
		}
		for(int i = 0; i < 4; ++i)
		{
			int skillId = GetSlotActionSkillId(i);
			if(skillId >= 0)
			{
				SetupDeathDropBulletData_Work(skillId);
			}
		}
	}
		
	private void SetupDeathDropBulletData_Work(int skillId)
	{
		// A skill already registered is skipped, so a skill in several slots is stored once.
		for(int i = 0; i < m_deathDropBulletHitDatas.Count; ++i)
		{
			if(skillId == m_deathDropBulletHitDatas[i].m_skillId)
			{
				return;
			}
		}
		ActionSkillTable.Data skillData = null;
		if(ActionSkillTable.Datas.TryGetValue(skillId, out skillData))
		{
			// Only the skill's first attack is examined. Within it, the first hit with the
			// EnemyDropBullet effect is used, and the method returns there whether or not an entry
			// was added.
			int attackId = skillData.attackIds[0];
			AttackTable.Data attackData = null;
			if(AttackTable.Datas.TryGetValue(attackId, out attackData))
			{
				for(int i = 0; i < attackData.hitDatas.Count; ++i)
				{
					Refer.Status effect = (Refer.Status)attackData.hitDatas[i].effect;
					if(effect == Refer.Status.EnemyDropBullet)
					{
						
						AttackTable.HitData shootData = attackData.hitDatas[i];
						// num0 on the drop hit is the index of the bullet's own hit data in the
						// same hitDatas list. An index outside 0..Count-1 adds nothing.
						int idonDeathHitData = shootData.num0;
						
						if(0 <= idonDeathHitData && idonDeathHitData < attackData.hitDatas.Count)
						{
							DeathDropBulletData data = new DeathDropBulletData();
							data.m_skillId = skillId;
							data.m_baseHitData = shootData;
							data.m_bulletHitData = attackData.hitDatas[idonDeathHitData];
							
							m_deathDropBulletHitDatas.Add(data);
						}
						return;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Fires a registered death-drop bullet. The type comes from the drop hit's num1, and the
	/// attack value from the bullet hit. The bullet is tagged with the skill id and the action
	/// rate.
	/// </summary>
	private void ShootDeathDropBullet(DeathDropBulletShoot shootData)
	{
		int bulletType = shootData.m_data.m_baseHitData.num1;
		int attackVal = GetAttackValue(shootData.m_data.m_bulletHitData);
		BulletController shotBullet = Shoot(shootData.m_data.m_bulletHitData,bulletType,0, shootData.m_pos, 0.0f,attackVal,Hit,shootData.m_target);
		shotBullet.SkillId = shootData.m_data.m_skillId;
		shotBullet.ActionUpRateToTheEnd = shootData.ActionUpRateToTheEnd;
		
		// For a PumpkinBomb, its id and the result of CheckBulletCount are sent as BodyId and
		// DeleteId. Other bullets send -1 for both.
		PumpkinBomb pumpkinBullet = shotBullet as PumpkinBomb;
		int bodyId = -1;
		int deleteId = -1;
		if (pumpkinBullet != null)
		{
			deleteId = pumpkinBullet.CheckBulletCount();
			bodyId = pumpkinBullet.Id;
		}

		// Only shots flagged m_isSend are broadcast. The player's stage object id is used as both
		// destination and shooter.
		if(shootData.m_isSend)
		{
			Coop_Model_BulletShootSync shootModel = new Coop_Model_BulletShootSync();
			shootModel.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			shootModel.shooterId = shootModel.dest_object_id;
			shootModel.bulletType = bulletType;
			shootModel.skillId = shootData.m_data.m_skillId;
			shootModel.hitId = shootData.m_data.m_bulletHitData.orderId;
			shootModel.attackValue = attackVal;
			shootModel.position = shootData.m_pos;
			shootModel.BodyId = bodyId;
			shootModel.DeleteId = deleteId;
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(shootModel);
		}
	}

    /// <summary>
    ///     dataやbattledataを参照してはいけない
    /// </summary>
    protected void SetupDefaultDefenceParam()
    {
        // Base defence that every setup starts from. Knockback thresholds are 10, 30 and 100, and
        // faint is 100. Each ailment block is 100 scaled by the card's percentage: for example,
        // flameBlock 20 gives 120 and -50 gives 50. TimeScale and TimeStop are fixed at 100 and
        // SuperiorFaint at 1. Every debuff block is 100.
        defence.StatusAilmentsBlock.knockBack[(int)Character.KnockBackType.Small] = 10;        // 小怯み判定値パラメータの取得
        defence.StatusAilmentsBlock.knockBack[(int)Character.KnockBackType.Middle] = 30;       // 中怯み判定値パラメータの取得
        defence.StatusAilmentsBlock.knockBack[(int)Character.KnockBackType.Large] = 100;      // 大怯み判定値パラメータの取得
        defence.StatusAilmentsBlock.faint = 100;      //スーパーアーマー
        defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Flame, (int)(100 * (1 + (int)unit.Card.flameBlock / 100f)));
        defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Slow, (int)(100 * (1 + (int)unit.Card.slowBlock / 100f)));
        defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Shock, (int)(100 * (1 + (int)unit.Card.shockBlock / 100f)));
        defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Poison, (int)(100 * (1 + (int)unit.Card.poisonBlock / 100f)));
        defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.SpPoison, (int)(100 * (1 + (int)unit.Card.spPoisonBlock / 100f)));
        defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.SkillBan, (int)(100 * (1 + (int)unit.Card.skillBanBlock / 100f)));
        defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Conversion, (int)(100 * (1 + (int)unit.Card.conversionBlock / 100f)));
        defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Dark, (int)(100 * (1 + (int)unit.Card.darkBlock / 100f)));
        defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Freeze, (int)(100 * (1 + (int)unit.Card.freezeBlock / 100f)));
        defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Sleep, (int)(100 * (1 + (int)unit.Card.sleepBlock / 100f)));
        defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Confusion, (int)(100 * (1 + (int)unit.Card.confusionBlock / 100f)));
        defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.ChocolateCovered, (int)(100 * (1 + (int)unit.Card.chocolateCoveredBlock / 100f)));
        defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.HpSpControl, (int)(100 * (1 + (int)unit.Card.hpSpControlBlock / 100f)));
        defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Infect, (int)(100 * (1 + (int)unit.Card.infectBlock / 100f)));
        defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Stickiness, (int)(100 * (1 + (int)unit.Card.stickinessBlock / 100f)));
        defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.TimeScale, 100);
        defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.TimeStop, 100);
        defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Dominant, (int)(100 * (1 + (int)unit.Card.dominant / 100f)));
        defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.SuperiorFaint, 1);

        defence.StatusDebuffBlock.atkDown = 100;
        defence.StatusDebuffBlock.defDown = 100;
        defence.StatusDebuffBlock.allElementDown = 100;
        defence.StatusDebuffBlock.sprDown = 100;
        defence.StatusDebuffBlock.allStatusDown = 100;
        defence.StatusDebuffBlock.paramDown = 100;
        defence.StatusDebuffBlock.healAndEnhanceBlock = 100;
        defence.StatusDebuffBlock.weakBlockDown = 100;
    }

    /// <summary>
    /// Minimal setup from a bare card: the default weapon for the card's weapon type and full HP
    /// from the card. Ailments are rebuilt on the current defence tables before HP info is
    /// recalculated.
    /// </summary>
    public void SetupParameterFromCardModel(CardModel.Param card)
    {
        SetupWeapon(WeaponModel.GetDefaultWeapon(card.WeaponType));

        MaxHp = Hp = (int)card.hp;
        statusAilments = new StatusAilments(defence.StatusAilmentsBlock, defence.StatusDebuffBlock);

        // 状態異常ブロックとHPの再計算
        SetHpInfo();
    }


    // 相棒招集での武器はどうすっぺ・・・いうかややこしいわね・・・
    public override void SetupParameterFromEnemyData(InGameManager.Enemy enemy)
    {
        // _SpHit()を読んでるのでDefence情報の更新は先にしておかないと駄目っぽ(3.09.106)
        SetupDefaultDefenceParam();

        // weaponId が0（未設定）のときは戦う武器タイプに対応するデフォルトの武器をセット。
        if (enemy.param.weaponId == 0)
        {
            // A weaponId of 0 falls back to the default weapon for the monster's weapon class in
            // MonsterTable.
            SetupWeapon(WeaponModel.GetDefaultWeapon((Refer.WeaponType)MonsterTable.Datas[enemy.param.monsterId].weaponClass));
        }
        else
        {
            SetupWeapon(enemy.param.weaponId, -1);
        }

        // Enemy-driven players start with 100 SP of 100, set before the base enemy setup runs.
        MaxSp = Sp = 100;

        base.SetupParameterFromEnemyData(enemy);
        // false skips the SP-based thresholds; the HP-based ones are still computed.
        SetupConditionPassiveSkill(false);

        ComboNum = 1;

        // Rebuilt after the base enemy setup so the ailment object uses the final defence tables.
        statusAilments = new StatusAilments(defence.StatusAilmentsBlock, defence.StatusDebuffBlock);

        // 状態異常ブロックとHPの再計算
        SetHpInfo();
    }

    /// <summary>
    /// Fixes the trigger values of conditional passives from the current HP and SP, so it must run
    /// after those are set. SP thresholds are a fraction of current Sp; for example, Sp 200 at rate
    /// 0.3 gives 60. From SetupParameterFromUnitModel this runs before SetupStartUpParameter, so it
    /// uses the Sp that was current at that moment.
    /// </summary>
    private void SetupConditionPassiveSkill(bool setupSpCondition = true)
    {
        UpdatePatienceHp();

        // HP条件依存検索パッシブ
        foreach (PassiveSkillStatusRateCondition cond in passiveSkillStatusRateConditions)
        {
            cond.SetupInvokeValue(this);
        }

        // 行動ごとのHP条件満たしてたら使用スキル変更パッシブ
        if (OnActionHpConditionAndUseSkillBuff != null)
        {
            OnActionHpConditionAndUseSkillBuff.SetupInvokeValue(this);
        }

        // 必殺技成功時スキルを変更
        if (OnKillBuff != null)
        {
            OnKillBuff.SetupInvokeValue(this);
        }

        if (setupSpCondition)
        {
            foreach (var passive in multiSpPinchConditions)
            {
                passive.invokeSp = Util.Ftoi(Sp * passive.invokeSpRate);
            }

            foreach (var passive in multiSpEnoughConditions)
            {
                passive.invokeSp = Util.Ftoi(Sp * passive.invokeSpRate);
            }
        }

        // Charge-time conditions split by resource. SP ones are updated only when setupSpCondition
        // is true, and HP ones are updated every time.
        foreach (PassiveSkill.CondReduceChargeTimeParam cond in reduceChargeTimeConditions)
        {
            if (setupSpCondition && cond.IsSp)
            {
                cond.triggerThreshold = Util.Ftoi(Sp * cond.thresholdRate);
            }
            else if (!cond.IsSp)
            {
                cond.triggerThreshold = Util.Ftoi(Hp * cond.thresholdRate);
            }
        }

        OverFlowHp.SetOwner(this);
    }

    /// <summary>
    ///     dataやbattledataを参照してもよい
    /// </summary>
    private void InitParameterFromPassiveSkill()
    {
        // Clears passive-derived flags before they are recomputed; the penetrate type falls back
        // to NONE.
        m_penetrateType = PassiveSkill.PenetrateType.NONE;

        InitActionSkillCategoryBuff();
    }

    /// <summary>
    /// The parameter object is created once, then Init runs on every call, and the enable flag is
    /// refreshed from it.
    /// </summary>
    private void InitMentalUpsage()
    {
        if (paramMentalUpsage == null)
        {
            paramMentalUpsage = new MentalUpsageParam();
        }
        paramMentalUpsage.Init(this);
        isEnableMentalUpsage = paramMentalUpsage.IsEnableMentalUpsage();
    }

    public void ResetMentalUpsageAtkHitCount()
    {
        if (paramMentalUpsage != null)
        {
            paramMentalUpsage.ResetMentalUpSageAtkHitCount();
        }
    }

    /// <summary>
    /// Unless forced, nothing is removed while mental upsage is in use with burst. Otherwise the
    /// status is ended and removed, and the hit count is reset even when no status was present.
    /// </summary>
    public void RemoveAllMentalUpsage(bool isForce = false)
    {
        if (IsUseMentalUpsageWithBurst && !isForce)
        {
            return;
        }
        CharacterStatus status = GetStatus(Refer.Status.MentalUpsage);
        if (status != null)
        {
            status.End();
            RemoveStatus(Refer.Status.MentalUpsage);
        }
        ResetMentalUpsageAtkHitCount();
    }

    /// <summary>
    /// Same pattern as the mental upsage removal: End runs on the status before it is taken off,
    /// and nothing happens if it is absent.
    /// </summary>
    public void RemoveShieldLevelBuff()
    {
        CharacterStatus status = GetStatus(Refer.Status.ShieldLevelBuff);
        if (status != null)
        {
            status.End();
            RemoveStatus(Refer.Status.ShieldLevelBuff);
        }
    }

    /// <summary>
    /// Ends and removes the double-sword pursuit buff if present, in the same End-then-remove
    /// order.
    /// </summary>
    public void RemoveDoubleSwordPursuitSuccessBuff()
    {
        CharacterStatus status = GetStatus(Refer.Status.DoubleSwordPursuitSuccessBuff);
        if (status != null)
        {
            status.End();
            RemoveStatus(Refer.Status.DoubleSwordPursuitSuccessBuff);
        }
    }
}
