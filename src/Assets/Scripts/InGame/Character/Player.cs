/*
 * Part of the Player character: nested enums and data holders, plus handlers that action and
 * animation data call with positional object[] arguments to run skill effects. It covers SP
 * payment for action skills, choosing, showing and hitting a summoned player, tap-area camera
 * attacks, pushing trigger actions onto enemy statuses, the accumulation (burst) gauge, copying
 * the strongest nearby buffs onto allies, clone-player animations, phase-based effects and
 * snapping toward a target. Some state is shared between calls: SummonPlayerUI writes
 * selectSummonPlayerIndex and AppearSummonPlayer consumes it, and
 * DuplicateBuffFromAroundCharacters uses up effectArea. In a synchronized coop session, several
 * handlers act only on the original object and broadcast the result.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// プレイヤー
/// </summary>
public partial class Player : Character
{
    // 型の列挙
    public enum ActionSkillStatus
    {
        /// <summary>
        /// Max doubles as the "none" value, so code holding a Max status has no usable state.
        /// </summary>
        Normal,		// 通常
        Changed,	// 変化
        Max			// 無し or 最大
    }

    /// <summary>
    /// Guard variants; NONE is 0, so a freshly zeroed field means no guard.
    /// </summary>
    public enum ShieldType
    {
        NONE,
        LANCER_GUARD,		// 槍のガード
        NORMAL_GUARD,		// 通常のガード
        SWORD_GUARD,		// 剣のガード
        ADV_LANCER_GUARD,	// 槍の高威力ガード
    }

    /// <summary>
    /// Max equals the slot count (4) and can size arrays indexed by this enum.
    /// </summary>
    public enum ActionSkillSlot
    {
        ActionSkill1,	// アクションスキルスロット１
        ActionSkill2,	// アクションスキルスロット２
        WeaponSkill1,	// 装備武器タイプ毎アクションスキルスロット１
        WeaponSkill2,	// 装備武器タイプ毎アクションスキルスロット２

        /// <summary>
        /// Keep Max last so it stays equal to the number of real slots.
        /// </summary>
        Max
    }
    
    /// <summary>
    /// Values run from 0 in steps of one, so a level can index an array of length MAX.
    /// </summary>
    public enum ShieldLevel
    {
        LV1         = 0,                // レベル１
        LV2         = LV1 + 1,          // レベル２

        /// <summary>
        /// MAX is 2, the number of shield levels.
        /// </summary>
        MAX         = LV2 + 1,
    }

    /// <summary>
    /// 連続攻撃発生しないターゲットタイプ
    /// </summary>
    private enum TapSkillVersion
    {
        /// <summary>
        /// The explicit values start at 1, so a zero version matches neither member.
        /// </summary>
        eTapSkillVer_1 = 1,   // フレンド，ヘルパー
        eTapSkillVer_2 = 2,   // フレンド，ヘルパー，敵
    }

    #region class ElementCriticalData
    /// <summary>
    /// type starts at -1 when built with the empty constructor, which marks the entry as having no
    /// element set.
    /// </summary>
    private class ElementCriticalData
    {
        public int type = -1;
        public float rate;

        public ElementCriticalData() { }
        public ElementCriticalData(int nType, float fRate) { type = nType; rate = fRate; }
    }
    #endregion

    #region class PassiveSkillMultiSpCondition
    /// <summary>
    /// Plain holder for SP thresholds and the boost rates that go with them; every field starts at
    /// zero.
    /// </summary>
    private class PassiveSkillMultiSpCondition
    {
        public int invokeSp;
        public float invokeSpRate;
        public float normDamageBoostRate;
        public float actionSkillBoostRate;

        public PassiveSkillMultiSpCondition()
        {
        }
    }
    #endregion

    #region class PassiveSkillKillGain
    /// <summary>
    /// Each field pairs a ratio of the maximum with a flat amount for HP and for SP; the
    /// constructor sets all of them to zero.
    /// </summary>
    private class PassiveSkillKillGain
    {
        /// <summary>
        /// The gain check uses this kill count as its interval.
        /// </summary>
        public int intervalKillGainCount;       // 指定のキル数毎の判定
        public int gainEffectId;                // 獲得時のエフェクトID
        
        public float hpKillGainRate;        // HP獲得MAX比
        public float hpKillGainValue;       // HP獲得固定値

        public float spKillGainRate;        // SP獲得MAX比
        public float spKillGainValue;       // SP獲得固定値

        public PassiveSkillKillGain()
        {
            intervalKillGainCount = 0;
            gainEffectId = 0;
            hpKillGainRate = 0f;
            hpKillGainValue = 0f;
            spKillGainRate = 0f;
            spKillGainValue = 0f;
        }
    }
    #endregion

    /// <summary>
    /// アクションスキルポイント追加処理
    /// </summary>
    protected void AddSpAction()
    {
        // -1 means no action skill is current; the guard below leaves before any SP changes.
        int skillId = -1;

        // Original is the copy this client owns and Standalone is play outside a synchronized
        // session; only these copies pay SP themselves.
        bool isLocal = IsOriginal || IsStandalone;
        // A puppet in a synchronized session returns here and leaves the SP change to the owning
        // client's broadcast below.
        if (CoopManager.IsSynchronize && !isLocal) return;

        // The assignment and the -1 test are one step, so skillId is only set when a skill is
        // current.
        if ((skillId = GetCurrentSkillId()) == -1) return;

        int needSp = GetNeedSPforActionSkill(skillId);

        // AddSp takes a signed amount, so the cost is passed as a negative number; a skill that
        // needs 30 SP calls AddSp(-30).
        this.AddSp(-needSp);

        // Only the owning copy broadcasts, and it addresses the packet by its stage object id so
        // other clients update the right player.
        if (CoopManager.IsSynchronize && IsOriginal)
        {
            Coop_Model_Sp coopModel = new Coop_Model_Sp(-needSp);
            coopModel.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);

            Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Sp>(
                coopModel
            );
        }
    }

    /// <summary>
    /// selectSummonPlayerIndex uses -1 for "no choice"; it is set through SummonPlayerUI or that
    /// method's menu callback.
    /// </summary>
    public void AppearSummonPlayer()
    {
        if (selectSummonPlayerIndex < 0)
        {
            return;
        }

        InGameManager.I.AppearSummonPlayer(selectSummonPlayerIndex);

        // The choice is cleared after use, so each selection spawns at most one summon.
        selectSummonPlayerIndex = -1;
    }

    /// <summary>
    /// attackId indexes currentAttack.hitDatas; an index that is out of range or holds a null entry
    /// makes the call do nothing.
    /// </summary>
    public void AttackSummonPlayer(int attackId)
    {
        if (CharacterManager.I.SummonPlayer == null)
        {
            return;
        }

        if (currentAttack == null)
        {
            return;
        }

        // With 3 hit entries, attackId 3 or more returns here.
        if (currentAttack.hitDatas.Count <= attackId)
        {
            return;
        }

        if (currentAttack.hitDatas[attackId] == null)
        {
            return;
        }

        // The skill id for the collision comes from the current action state, so the call does
        // nothing outside PlayerStateAction.
        PlayerStateAction playerStateAction = StateContext.CurrentState as PlayerStateAction;
        if(playerStateAction == null) { return; }

        AngleArea playerArea = CreateAngleArea();
        if (playerArea == null)
        {
            return;
        }

        // The angle area only carries the attack data into BeHurt; it is never placed to collide.
        AttackCollision playerAttackCollision = playerArea.gameObject.AddComponent<AttackCollision>();

        playerAttackCollision.SetupAttacker(this);
        playerAttackCollision.hit = currentAttack.hitDatas[attackId];
        playerAttackCollision.skillId = playerStateAction.SkillId;

        Character targetCharacter = CharacterManager.I.SummonPlayer;
        if (targetCharacter == null)
        {
            // Every return after the area is created destroys its GameObject, so a failed call
            // leaves no stray collider.
            GameObject.Destroy(playerArea.gameObject);
            return;
        }

        // 存在していたら召喚プレイヤーを攻撃
        SummonPlayerController summonPlayerController = targetCharacter.gameObject.GetComponent<SummonPlayerController>();
        if (summonPlayerController == null)
        {
            GameObject.Destroy(playerArea.gameObject);
            return;
        }

        // ヒット処理
        targetCharacter.BeHurt(targetCharacter.GetWeakPointTransform().gameObject, playerAttackCollision);
        // ステータスにも設定しとく
        summonPlayerController.AddStatus(playerAttackCollision.hit.effect);

        // 攻撃判定削除
        GameObject.Destroy(playerArea.gameObject);
    }

    /// <summary>
    /// limit_time is passed on to the selection menu as its time limit.
    /// </summary>
    public void SummonPlayerUI(float limit_time)
    {
        List<Player> enableSummonPlayers = CharacterManager.I.GetEnableSummonPlayers();

        // With no summon candidates, selectSummonPlayerIndex keeps its current value.
        if (enableSummonPlayers.Count <= 0)
        {
            return;
        }

        // One candidate is chosen at once by mapping its player slot to a UI slot number, with no
        // menu and no pause.
        if (enableSummonPlayers.Count <= 1)
        {
            // The index stored here is a UI slot number, not an index into enableSummonPlayers.
            selectSummonPlayerIndex = InGameManager.I.InGameUI.GetUISlotNo(enableSummonPlayers[0].PlayerSlotNo);
            return;
        }

        // The touch effect opened here is closed in onComplete below.
        UIManager.I.CommonUI.OpenTouchEffect();

        // The current action is paused while the menu is open; onComplete resumes it.
        CharacterStateAction action = this.StateContext.CurrentState as CharacterStateAction;
        action.IsPauseAction = true;

        // The menu prefab is loaded and instantiated on each call and then placed under the system
        // GUI parent at local zero with unit scale.
        UI_InGameCharismaSkillMenu selectMenu = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_InGameCharismaSkillMenu"))).GetComponent<UI_InGameCharismaSkillMenu>();
        selectMenu.Owner = this;
        selectMenu.TimeLimit = limit_time;

        selectMenu.transform.parent = UIManager.I.SystemGUIParent.transform;
        selectMenu.transform.localPosition = Vector3.zero;
        selectMenu.transform.localScale = Vector3.one;

        // The menu returns the chosen index through this callback; the choice takes effect when
        // AppearSummonPlayer runs.
        selectMenu.onComplete = (int index) =>
        {
            selectSummonPlayerIndex = index;
            action.IsPauseAction = false;

            UIManager.I.CommonUI.CloseTouchEffect();
        };
    }

    #region tap area attack
    /// <summary>
    /// args[0] is the on/off flag; the remaining entries go unread here and are passed whole to
    /// TapAreaAttack.Setup.
    /// </summary>
    protected void TapAreaAttack(object[] args)
    {
        bool turnOn = (bool)args[0];

        // Any running tap-area attack is ended first, so at most one TapAreaAttack component is
        // active; false only ends it.
        EndTapAreaAttack();

        if (turnOn)
        {
            // The target root is placed on the player and its capsule collider is switched off for
            // the attack; the end callback turns it back on.
            tapAreaAttack = gameObject.AddComponent<TapAreaAttack>();
            m_targetRoot.SetActive(true);
            m_targetRoot.transform.position = myTransform.position;
            m_targetRoot.transform.rotation = myTransform.rotation;
            CapsuleCollider col = m_targetRoot.GetComponent<CapsuleCollider>();
            if (col != null)
            {
                col.enabled = false;
            }

            // The first callback moves the camera root to the target root plus the shake offset
            // each time it runs; the second puts the camera back on the player and hides the
            // target root.
            tapAreaAttack.Setup(args,
                this,
                (Vector3 shake)=>{
                    // 振り子値を反映させた位置へカメラを移動させる
                    m_camAnimRoot.transform.position = m_targetRoot.transform.position + shake;
                    m_camAnimRoot.transform.rotation = m_targetRoot.transform.rotation;
                },
                () =>
                {
                    m_camAnimRoot.transform.position = myTransform.position;

                    m_camAnimRoot.transform.rotation = myTransform.rotation;
                    m_targetRoot.SetActive(false);
                    if (col != null)
                    {
                        col.enabled = true;
                    }
                });
        }
    }
    #endregion

    /// <summary>
    /// トリガースキルのプレイヤーへのステータス操作
    /// </summary>
    /// <param name="args">StateTriggerActionToCharacterStatusの型と同じ</param>
    public void OnTriggerActionToCharacterStatus(object[] args)
    {
        // The argument order matches StateTriggerActionToCharacterStatus; each cast throws if an
        // entry has a different type.
        int status = (int)args[0];      // ステータス
        string attackId = (string)args[1];    // 攻撃ID(指定したIDにのみ作用)
        string bonusState = (string)args[2];  // 付与参照ステータス
        int bonusValue = (int)args[3];   // 参照ステータスが付与済みだった場合のボーナス付与SP
        float power = (float)args[4];
        bool add_from_func = (bool)args[5]; // 関数用

        // Status ids outside 0 to 290 are ignored before being cast to Refer.Status.
        if (status < 0 || status > 290)
        {
            return;
        }

        // 文字列配列化
        if (string.IsNullOrEmpty(bonusState))
        {
            bonusState = string.Empty;
        }
        // "a,b" becomes ["a","b"]; a null or empty string becomes an array holding one empty
        // string, never null.
        string[] bonus_state_arr = bonusState.Split(',');

        Refer.Status cond_status = (Refer.Status)status;

        List<Character> enemyChars = CharacterManager.I.GetEnemies(false);
        // Each enemy that holds the status and accepts attackId gets the add-attack with this
        // player as the source; the others are skipped.
        foreach (Character c in enemyChars)
        {
            CharacterStatus c_status = c.GetStatus(cond_status);
            if (c_status != null &&
                c_status.IsAddAttack(attackId))
            {
                c_status.OnAddAttack(this, bonus_state_arr, bonusValue, power, add_from_func);
            }
        }
    }

    #region AccumulationSkill
    /// <summary>
    /// アニメーションイベント用：蓄積スキルのループアニメーション
    /// </summary>
    public void PlayAccumulationSkillLoop()
    {
        // Plays the AccumulationSkillLoop special action if one is registered and does nothing
        // otherwise.
        SpecialAction toLoopAction = GetSpecialAction(Refer.SpecialActionType.AccumulationSkillLoop);
        if (toLoopAction != null)
        {
            toLoopAction.Play();
        }
    }

    /// <summary>
    /// アニメーションイベント：発射判定
    /// </summary>
    public void TryAccumulationSkillFinish()
    {
        // Looks up the AccumulationSkillLoop special action and plays it when present.
        SpecialAction toFinishAction = GetSpecialAction(Refer.SpecialActionType.AccumulationSkillLoop);
        if (toFinishAction != null)
        {
            toFinishAction.Play();
        }
    }

    /// <summary>
    /// Like TryAccumulationSkillFinish, but it plays only once the current action has run for at
    /// least time seconds.
    /// </summary>
    public void TryAccumulationSkillFinishTimer(float time)
    {
        SpecialAction toFinishAction = GetSpecialAction(Refer.SpecialActionType.AccumulationSkillLoop);
        if (toFinishAction == null)
        {
            return;
        }

        // 蓄積中ではない
        var act = StateContext.CurrentState as CharacterStateAction;
        // No action state, or an elapsed time shorter than time (for example 0.8 s against 1.0 s),
        // skips playing.
        if (act == null ||
            act.ElapsedTimer < time)
        {
            return;
        }

        toFinishAction.Play();
    }

    /// <summary>
    /// アニメーションイベント用：蓄積スキルゲージ開始
    /// </summary>
	public void StartAccumulationSkillDecrease()
	{
		// A negative card setting for the current weapon subtype means none is set, and the global
		// player gauge time is used instead.
		float time = unit.Card.GetDefaultData (Refer.DefaultSettingOther.GaugeSkillTime, CurrentWeaponSubType);
		if (time < 0.0f) {
			time = GlobalDataManager.I.m_Player.info.gaugeSkillTime;
		}

        // The gauge runs down over the chosen time; without a gauge controller the call has no
        // effect.
        if (burstSkillGaugeController != null)
        {
            burstSkillGaugeController.StartDecreaseGauge(time);
        }
    }
    /// <summary>
    /// アニメーションイベント用：蓄積スキルゲージリセット
    /// </summary>
    public void PlayAccumulationSkillSingle()
    {
        // Resets the gauge and also removes the combo effect on the special action gauge UI.
        if (burstSkillGaugeController != null)
        {
            burstSkillGaugeController.ResetGauge();
        }

        // コンボエフェクト削除
        InGameManager.I.InGameUI.specialActionGauge.DestroyEffect();
    }
    /// <summary>
    /// 蓄積スキルゲージ減少時に、段階より下の段階まで落とす
    /// </summary>
    public void ExecClampChargeIndexUnderBurst()
    {
        // Only a UserController keeps charge steps; with any other controller the call does
        // nothing.
        UserController userController = controller as UserController;
        if (userController != null)
        {
            userController.ClampChargeIndexUnderBurst();
        }
    }
    /// <summary>
    /// 蓄積スキルチャージ段階を元に戻す
    /// </summary>
    public void ExecResetCharge()
    {
        UserController userController = controller as UserController;
        if (userController != null)
        {
            userController.ResetCharge(false);
        }
    }
    #endregion

    /// <summary>
    /// Regeneration amount is a flat base plus a ratio of the maximum, with update values added on
    /// top; timer and intervalTime set how often it applies.
    /// </summary>
    public class RegenerationClass
    {
        const float TIME_REGENERATION = 5.0f;                   // HP再生の間隔

        /// <summary>
        /// Starts at 5 seconds; HpSpRegenEx overwrites it with the passive skill's time.
        /// </summary>
        public float intervalTime = TIME_REGENERATION;          // HP再生の間隔

        public int baseValue;
        public float baseRate;

        public float timer;
        public int updateParamValue;        // 更新パラメータの固定値
        public float updateParanRate;       // 更新パラメータのＭＡＸＨＰ比率

        public int effectId;                // エフェクトID
        public EffectController ec; // エフェクトコントローラ

        /// <summary>
        /// True while any flat or ratio part is non-zero, meaning some regeneration would apply.
        /// </summary>
        public bool isEnable
        {
            get
            {
                return baseValue != 0 ||
                    baseRate != 0.0f ||
                    updateParamValue != 0 ||
                    updateParanRate != 0.0f;
            }
        }

        /// <summary>
        /// While enabled, only the update parameters are cleared and the base parts and timer stay;
        /// when nothing is enabled, the timer is reset to 0 instead.
        /// </summary>
        public void ResetUpdateParam()
        {
            if (isEnable)
            {
                updateParamValue = 0;
                updateParanRate = 0.0f;
            }
            else
            {
                timer = 0;
            }
        }

        // 最大値に依存した現在の値を取得
        public int GetCurrentValue(int max)
        {
            // Flat parts first: baseValue 10 plus updateParamValue 5 gives 15.
            int currentValue = baseValue + updateParamValue;

            // Ratios apply to max: with rates 0.02 and 0.01 and max 1000, Util.Ftoi(1000 * 0.03)
            // is added to the 15.
            if (baseRate != 0f || updateParanRate != 0f)
            {
                currentValue += Util.Ftoi(max * (baseRate + updateParanRate));
            }

            return currentValue;
        }
    }

    /// <summary>
    /// Pairs one passive regen entry with its own RegenerationClass; isHp picks HP or SP.
    /// </summary>
    public class HpSpRegenEx
    {
        public PassiveSkill.HpSpRegenEx ps;
        public RegenerationClass regen = new RegenerationClass();
        public bool isHp;

        public HpSpRegenEx(PassiveSkill.HpSpRegenEx p, bool bHp)
        {
            ps = p;
            isHp = bHp;      // HPかSPか

            // The interval and effect come from the passive skill, replacing the 5-second default.
            regen.intervalTime = ps.time;
            regen.effectId = p.effectId;
        }
    }

    #region class SameEnemyChain
    /// <summary>
    /// Counts hits per action skill id and then per stage object id; a pair never seen reads as 0.
    /// </summary>
    public class SameEnemyChain
    {
        /// <summary>
        /// Per stage object running totals; the first CountUp for an id stores addCount as it is.
        /// </summary>
        private class Counter
        {
            private Dictionary<int, int> countDict = new Dictionary<int, int>();

            public void CountUp(int stageObjectId, int addCount)
            {
                if (countDict.ContainsKey(stageObjectId))
                {
                    countDict[stageObjectId] += addCount;
                }
                else
                {
                    countDict.Add(stageObjectId, addCount);
                }
            }

            public int GetCount(int stageObjectId)
            {
                if (countDict.ContainsKey(stageObjectId)) return countDict[stageObjectId];

                return 0;
            }
        }

        /// <summary>
        /// Keyed by action skill id; Clear drops every skill's counters at once.
        /// </summary>
        private Dictionary<int, Counter> countDict = new Dictionary<int, Counter>();

        /// <summary>
        /// Counts add up: CountUp(7, 100, 1) twice makes GetCount(7, 100) return 2.
        /// </summary>
        public void CountUp(int asId, int stageObjectId, int addCount)
        {
            if(!countDict.ContainsKey(asId)) countDict.Add(asId, new Counter());
            
            countDict[asId].CountUp(stageObjectId, addCount);
        }

        public int GetCount(int asId, int stageObjectId)
        {
            if (countDict.ContainsKey(asId)) return countDict[asId].GetCount(stageObjectId);

            return 0;
        }

        public void Clear()
        {
            countDict.Clear();
        }
    }
    #endregion

    #region class SkillHierarchyMemory
    /// <summary>
    /// Parallel lists store (parent, child) pairs at the same index; a child's parent is found by
    /// the child's first index in childSkillIds.
    /// </summary>
    public class SkillHierarchyMemory
    {
        /// <summary>
        /// Depth limit for the parent walk, so a cycle such as 1 to 2 to 1 ends after 20 steps and
        /// does not recurse forever.
        /// </summary>
        private const int SKILL_HIERARCHY_MAX = 20; // 親スキルＩＤ階層検索最大数
        /// <summary>
        /// Shared by the recursive calls in GetRootSkillId and reset to 0 on each way out.
        /// </summary>
        int _hierarychyCount = 0; // 親スキルＩＤ階層検索数

        /// <summary>
        /// 切り替え用スキルＩＤを上書きするスキルＩＤを登録(ＰＳが無い場合はチェンジスペシャルで使用している物を登録)
        /// </summary>
        /// <param name="parentSkillId">親スキルＩＤ</param>
        /// <param name="childSkillId">子スキルＩＤ</param>
        public void Register(int parentSkillId, int childSkillId)
        {
            // 登録されている個数を調べる
            List<int> indeces = new List<int>();

            // Collects every index where parentSkillId is already stored, searching from one past
            // the last hit until IndexOf returns -1.
            int index = -1;
            do
            {
                index = parentSkillIds.IndexOf(parentSkillId, index + 1);
                if (index != -1)
                {
                    indeces.Add(index);
                }
            }
            while (index != -1);

            // An existing identical (parent, child) pair ends the call, so duplicates are never
            // stored; otherwise the pair is appended to both lists.
            for (int i = 0; i < indeces.Count(); i++)
            {
                // 子の属性が同じものがあれば終了
                if (childSkillIds[indeces[i]] == childSkillId)
                {
                    return;
                }
            }

            // 新規登録
            parentSkillIds.Add(parentSkillId);
            childSkillIds.Add(childSkillId);
        }

        /// <summary>
        /// 指定したスキルＩＤに対応するスキルＩＤが複数登録されていた場合、規定順に一番古い（アイテムで登録されたスキル）親スキル
        /// が返る
        /// </summary>
        /// <returns>親を持たないスキルＩＤは戻り値に登録されたスキルＩＤが戻る</returns>
        public int GetRootSkillId(int skillId)
        {
            // フリーズを回避するためにreturnは最後に定義
            _hierarychyCount++;
            // Once past the limit, the current id is returned as the root.
            if (_hierarychyCount > SKILL_HIERARCHY_MAX)
            {
                _hierarychyCount = 0;
                return skillId;
            }

            // With pairs (10,20) and (20,30), GetRootSkillId(30) goes 30 to 20 to 10; 10 has no
            // parent, so 10 is returned.
            int parentSkillId = GetParentSkillId(skillId);
            if (parentSkillId != -1)
            {
                // さらに親検索
                return GetRootSkillId(parentSkillId);
            }
            // Normal end: the walk found an id with no parent.
            _hierarychyCount = 0;
            return skillId;
        }

        // 親スキルＩＤを検索
        public int GetParentSkillId(int childSkillId)
        {
            // Only the first registration of a child counts, so a child registered under two
            // parents resolves to the earlier one.
            int index = childSkillIds.IndexOf(childSkillId);

            if (index == -1) return -1;

            return parentSkillIds[index];
        }

        /// <summary>
        /// Kept the same length as childSkillIds; Register is the only method that adds to either
        /// list.
        /// </summary>
        private List<int> parentSkillIds = new List<int>();

        private List<int> childSkillIds = new List<int>();
    }
    #endregion

    /// <summary>
    /// m_skillId -1 means no skill is set.
    /// </summary>
    public class DeathDropBulletData
    {
        public int m_skillId = -1;
        public AttackTable.HitData m_baseHitData;
        public AttackTable.HitData m_bulletHitData;
    }
    /// <summary>
    /// Holds one pending drop shot with its data, target and the action up rate carried over from
    /// earlier.
    /// </summary>
    public class DeathDropBulletShoot
    {
        public DeathDropBulletData m_data;
        public bool m_isSend;
        public Vector3 m_pos;
        public Transform m_target;
        public float ActionUpRateToTheEnd;

        public DeathDropBulletShoot(DeathDropBulletData data, bool isSend, Vector3 pos, Transform target, float prevActionUpRateToTheEnd)
        {
            m_data = data;
            m_isSend = isSend;
            // Only x and z are copied, so m_pos.y keeps its default of 0.
            m_pos.x = pos.x;
            m_pos.z = pos.z;
            m_target = target;
            ActionUpRateToTheEnd = prevActionUpRateToTheEnd;
        }
    }

    /// <summary>
    /// Holds only the group id.
    /// </summary>
    public class RaceKillerSkillData
    {
        public int groupId;
    }

    #region ブースト用変数群
    /// <summary>
    /// Stores the effect to play on cancel, then starts a SkillCancelTimer for _time seconds on the
    /// action timer.
    /// </summary>
    private void SetSkillRollingCancel(float _time, EffectGeneralModel.Param _effectInfo)
    {
        actionSkillRollingCancel.SetCancelEffectInfo(_effectInfo);

        SkillCancelTimer cancelTimer = new SkillCancelTimer(this);
        this.StartActionTimer(cancelTimer, _time);
    }
    /// <summary>
    /// args: [0] time in seconds, [1] effect id, [2] Vector3 offset applied in the XZ plane.
    /// </summary>
    protected void SetSkillCancelTime(object[] args)
    {
        EffectGeneralModel.Param param = new EffectGeneralModel.Param();
        param.SetParam(gameObject.transform, (int)args[1]);
        param.SetOffset((UnityEngine.Vector3)args[2], EffectGeneralModel.CoordinateType.XZ);
        this.SetSkillRollingCancel((float)args[0], param);
    }

    /// <summary>
    /// Same arguments as SetSkillCancelTime plus [3], the action id to switch to when cancelling.
    /// </summary>
    protected void SetSkillChangeTime(object[] args)
    {
        // The change action is stored before the timer starts.
        actionSkillRollingCancel.SetChangeActionInfo((int)args[3]);

        EffectGeneralModel.Param param = new EffectGeneralModel.Param();
        param.SetParam(gameObject.transform, (int)args[1]);
        param.SetOffset((UnityEngine.Vector3)args[2], EffectGeneralModel.CoordinateType.XZ);
        this.SetSkillRollingCancel((float)args[0], param);
    }

    /// <summary>
    /// 周囲のキャラにバフを付与する
    /// </summary>
    /// <param name="orderNo"></param>
    protected void DuplicateBuffFromAroundCharacters(int orderNo)
    {
        // Does nothing until effectArea has been set, and clears it at the end, so each area
        // yields one copy pass.
        if (effectArea == null)
        {
            return;
        }

        // Puppets return unless an auto support skill is active; the owner's broadcast below
        // carries the result.
        if (CoopManager.IsSynchronize)
        {
            if (IsPuppet && !IsAutoSupportSkillActive) return;
        }

        // Starts from the characters standing inside the effect area.
        List<Character> cs = new List<Character>();
        effectArea.GetCharactersInside(ref cs, null);

        // ヘルパーを含めるか
        if (!Singleton<CoopManager>.I.IsCoop && !InGameManager.I.IsAllPlayableMode() && !InGameManager.I.IsAllPlayableModeAI() && !InGameManager.I.IsRelay && !InGameManager.I.IsDominationMode())
        {
            // 各味方キャラクター
            List<Character> charas = CharacterManager.I.GetFriends();
            // In solo-style modes every friend except this client's own character and the helper
            // is added, even outside the area, with duplicates skipped.
            for (int i = 0; i < charas.Size(); ++i)
            {
                if (charas[i] == characterManager.myChara) continue;
                if (charas[i] == characterManager.helper) continue;
                // 足りなければ追加
                if (cs.Any(c => c == charas[i])) continue;
                cs.Add(charas[i]);
            }
        }
        else if (Singleton<CoopManager>.I.IsCoop2p && IsOriginal)
        {
            // 各味方キャラクター
            List<Character> charas = CharacterManager.I.GetFriends();
            // In two-player coop the owner adds every friend except its own character, helper
            // included.
            for (int i = 0; i < charas.Size(); ++i)
            {
                if (charas[i] == characterManager.myChara) continue;
                // 足りなければ追加
                if (cs.Any(c => c == charas[i])) continue;
                cs.Add(charas[i]);
            }
        }

        // 監視するステータスを列挙
        List<Refer.Status> inspectedStatuses = new List<Refer.Status>(BASIC_ENHANCE_STATUSES);
        // Starts from the basic enhance statuses and adds up to three more from the hit's num0 to
        // num2 through AddCopiableBuff.
        AddCopiableBuff(inspectedStatuses, currentAttack.hitDatas[orderNo].num0);
        AddCopiableBuff(inspectedStatuses, currentAttack.hitDatas[orderNo].num1);
        AddCopiableBuff(inspectedStatuses, currentAttack.hitDatas[orderNo].num2);

        // value is passed on with the override and in the coop packet; statVal1 and statVal2 are
        // caps applied to each copied buff.
        float value = currentAttack.hitDatas[orderNo].value;

        // 上限値判定取得
        int statVal1 = currentAttack.hitDatas[orderNo].statVal1;

        // 回復量上限値度数
        int statVal2 = currentAttack.hitDatas[orderNo].statVal2;

        // Keeps the peak instance of each inspected status across the gathered characters.
        List<CharacterStatus> pickedStatuses = FindAllPeakBuffFromCharacters(cs, inspectedStatuses);

        // 各ステータスをオーバーライド
        List<AttackTable.HitData> overrideHitDatas = new List<AttackTable.HitData>();

        for (int i = 0; i < pickedStatuses.Size(); ++i)
        {
            // Each peak buff is copied, so the caps below change the copy, not the source hit
            // data.
            AttackTable.HitData copyHit = CreateOverrideStatusData(pickedStatuses[i].hit);    // 上限値を制限してコピー
            ApplyEnhanceUpperLimit(copyHit, statVal1);                                         // エンハンス上限値
            ApplySimpleRegenUpperLimit(copyHit, statVal2);                                     // 回復量上限値

            overrideHitDatas.Add(copyHit);                                                    //add
        }

        // Keeps every non-enemy, and enemies only while in use with an active GameObject.
        List<Character> friends = cs.FindAll(c => !c.IsEnemy() || (c.IsUsing && c.gameObject.activeInHierarchy));

        // 倍率を計算
        float actionUpRate = 0;
        // The rate is the sum of the current up rate and the rate that lasts to the end of the
        // action.
        actionUpRate += this.ActionUpRate + this.ActionUpRateToTheEnd;

        // オーバーライド
        OverrideMultiStatusToCharacters(overrideHitDatas, friends, actionUpRate, value);

        // Coop: OverrideMultiStatus
        if (CoopManager.IsSynchronize && IsOriginal)
        {
            // The packet holds the rate and value, each copied status by attack and order id, and
            // each target by stage object id.
            Coop_Model_StatusFromOthers coopModel = new Coop_Model_StatusFromOthers();
            coopModel.SetInfo(Singleton<StageManager>.I.GetStageObjectId(this), value);
            coopModel.SetUpRate(actionUpRate);
            // A cap of zero or less is not sent.
            if (statVal1 > 0) coopModel.SetEnhanceLimit(statVal1);
            if (statVal2 > 0) coopModel.SetHealLimit(statVal2);

            for (int i = 0; i < overrideHitDatas.Size(); ++i)
            {
                coopModel.AddStatusData(overrideHitDatas[i].attackId, overrideHitDatas[i].orderId);
            }
            for (int i = 0; i < friends.Size(); ++i)
            {
                coopModel.AddTargetData(Singleton<StageManager>.I.GetStageObjectId(friends[i]));
            }

            coopModel.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);

            Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_StatusFromOthers>(
                coopModel,
                true
            );
        }

        // The area is erased after 0.5 seconds and the field is cleared at once, so a second call
        // returns at the first check.
        EraseAngleArea(effectArea, 0.5f);
        effectArea = null;
    }
    #endregion

    #region Old

    #region NewSkill

    protected void PlayBurstDrive(object[] args)
    {
        // Burst drive passives come from the global player info; an empty list makes the call do
        // nothing.
        List<UserInfoModel.Param.BurstPassiveParam> burstDrivePs = GlobalDataManager.I.m_Player.info.swordBurstDrivePs;
        // Both the gauge action and the gauge controller are needed for the steps that follow.
        if (GaugeAttackAction == null || burstSkillGaugeController == null || burstDrivePs.Count == 0) {
            return;
        }

        int nLoopEffId = (int)args[0];
        int nEndEffId = (int)args[1];

        // Passives from an earlier run are removed before the new ones are added.
        GaugeAttackAction.RemoveUsePsForSkill();

        for (int i = 0; i < burstDrivePs.Count; ++i) {

            // バフ倍率取得
            ParamUpBurstCondition param = new ParamUpBurstCondition();
            // Six slots: slot 0 stays 0 and slots 1 to 5 take num2 to num6 of each entry.
            int paramCount = 6;
            var paramValues = new List<int>(paramCount);
            for (int paramIndex = 0; paramIndex < paramCount; ++paramIndex) {
                paramValues.Add(0);
            }
            // For each burst drive passive, num2..num6 go into parameter slots 1..5.
            paramValues[1] = burstDrivePs[i].num2;
            paramValues[2] = burstDrivePs[i].num3;
            paramValues[3] = burstDrivePs[i].num4;
            paramValues[4] = burstDrivePs[i].num5;
            paramValues[5] = burstDrivePs[i].num6;
            param.SetupParameter(paramValues, string.Empty);

            var ps = new PassiveSkillBurstCondition(param);
            if (ps == null) {
                continue;
            }

            GaugeAttackAction.AddUsePsForSkill(ps);
        }

        // The gauge is set to UseUp and starts being used.
        GaugeAttackAction.ChangeUseType(GaugeLoopFinish.UseType.UseUp);
        GaugeAttackAction.StartUseGauge();

        // The loop effect does not follow the player's rotation and is stopped when the gauge
        // resets.
        EffectController loopEffControl = PlayEffect(nLoopEffId, "Root", Vector3.zero);
        loopEffControl.isDependRotation = false;

        // The handler is added on each call; on reset it stops the loop effect, lowers the charge
        // step and removes the passives.
        burstSkillGaugeController.onResetGauge += () =>
        {
            if (loopEffControl != null)
            {
                StopEffect(loopEffControl);
                loopEffControl = null;
            }

            ExecClampChargeIndexUnderBurst();

            // Only when alive and the gauge has stopped decreasing does the end effect play and
            // the shield recover.
            if (!IsDead() && !GaugeAttackAction.IsEnableDecreaseGauge())
            {
                this.PlayEffect(nEndEffId, "Root", Vector3.zero);

                // シールド回復
                if (IsShieldBreak)
                {
                    // A broken shield has its break time set to 0; an intact shield is filled to
                    // its maximum.
                    this.ShieldBreakTime = 0.0f;
                }
                else
                {
                    this.ShieldValueFloat = (float)ShieldValueMax.value;
                }
            }

            // The passives added for this burst are removed on every reset, whether or not the end
            // effect played.
            GaugeAttackAction.RemoveUsePsForSkill();
        };
    }

    #region クローンプレイヤーの表示

    /// <summary>
    /// クローンプレイヤーのアニメ
    /// </summary>
    /// <param name="args">
    /// 1: インデックス
    /// 2: position
    /// 3: rotation(angle)
    /// 4: animationName
    /// </param>
    protected void PlayClonePlayerAnimation(object[] args)
    {
        // args[0] is 1-based, so 1 selects clonePlayers[0].
        int index = (int)args[0] - 1;
        Vector3 offset = (Vector3)args[1];
        float angle = (float)args[2];
        string animationkey = (string)args[3];

        // When index equals Count one clone is created and appended, at the clone list's next
        // index.
        if (clonePlayers.Count <= index)
        {
            CreateClonePlayer(offset, angle);
        }

        // The clone takes the current renderer index, plays the animation, moves to offset and
        // angle, and becomes visible.
        ReservePlayerAnim clonePlayer = clonePlayers[index];
        clonePlayer.ChangeRenderer(ModelRendererUnit.CurrentIndex);
        clonePlayer.PlayAnimation(animationkey);
        clonePlayer.SetPosAndRotate(offset, angle);
        clonePlayer.SetActiveRenderer(true);
    }

    /// <summary>
    /// クローンプレイヤーを作成
    /// </summary>
    /// <param name="offset">座標</param>
    /// <param name="angle">角度(0～360)</param>
    private void CreateClonePlayer(Vector3 offset, float angle)
    {
        // The clone is built from this player, shows the "_d" transform, carries the equipped
        // weapon and is kept in clonePlayers.
        ReservePlayerAnim clonePlayer = new ReservePlayerAnim();
        clonePlayer.CreatePlayerObject(this, this);
        clonePlayer.SetActiveTransform("_d", true);

        clonePlayer.CreateWeapon(EquipWeapon.param);

        clonePlayers.Add(clonePlayer);
    }

    /// <summary>
    /// クローンプレイヤーのアニメ終了
    /// </summary>
    private void EndClonePlayerAnimation()
    {
        // Ends the animation of every clone; the clone list keeps them all.
        for (int i = 0; i < clonePlayers.Count; ++i)
        {
            clonePlayers[i].EndAnimation();
        }
    }

    /// <summary>
    /// クローンプレイヤーの描画切り替え
    /// </summary>
    /// <param name="args">
    /// 1: インデックス
    /// 2: 描画切り替えフラグ
    /// </param>
    protected void SetActiveClonePlayerRenderer(object[] args)
    {
        // args[0] is 1-based, as in PlayClonePlayerAnimation.
        int index = (int)args[0] - 1;
        bool isActive = (bool)args[1];

        // An index past the end of the list is ignored.
        if (clonePlayers.Count > index)
        {
            clonePlayers[index].SetActiveRenderer(isActive);
        }
    }
    #endregion
    #endregion

    #region 指定条件のエフェクト再生
    /// <summary>
    /// args: [0] mode, [1] effect ids separated by '|', [2] attach point name, [3] offset.
    /// </summary>
    protected void PlayEffectByConditions(object[] args)
    {
        int mode = (int)args[0];
        string effectIds = (string)args[1];
        string effectAttachPointName = (string)args[2];
        Vector3 offset = (Vector3)args[3];

        // |区切りで条件毎の発動するエフェクトのID指定
        string[] ids = effectIds.Split('|');

        // modeによってエフェクトを起動する条件を切り替える
        int currentPhase = -1;

        // Mode 0 uses the reject-burst phase as the index; every other mode returns without
        // playing.
        switch (mode)
        {
            case 0:	// ガイド時
                if (m_rejectBurstParam != null)
                {
                    currentPhase = m_rejectBurstParam.GetCurrentPhase();
                }
                break;

            default:
                return;
        }

        // インデックスの値チェック
        if (currentPhase < 0 || currentPhase >= ids.Length)
        {
            return;
        }

        // With "0|101|102" and phase 2, effect 102 plays; a phase outside the list, a non-numeric
        // entry or an id of 0 or less plays nothing.
        int effectId;
        if (int.TryParse(ids[currentPhase], out effectId))
        {
            if (effectId > 0)
            {
                PlayEffect(effectId, effectAttachPointName, offset);
            }
        }
    }
    #endregion

    #region 術進状態での処理
    /// <summary>
    /// ヘビィ状態、抜刀状態
    /// </summary>
    protected void PlayRejectBurst()
    {
        // Sets up the reject burst first, then resets the gauge and removes the combo effect.
        SetupRejectBurst();

        // バースト状態へ
        PlayAccumulationSkillSingle();
    }
    #endregion

    //--------------------------------------------------------------------------------------------------//

    protected void InstantlyApproach(object[] args)
    {
        // args: [0] search range, [1] time added to the target's weak point radius, [2] whether to
        // move forward when nothing is found, [3] that move speed.
        float range = (float)args[0];
        float time = (float)args[1];
        bool enableMoveToTail = (bool)args[2];
        float speed = (float)args[3];

        // ターゲットが空なら周囲から探す
        StageObject target = targetObject;
        // An existing targetObject skips the search and is used as it is.
        if (target == null)
        {
            if (SensorArea == null)
            {
                return;
            }

            // The current sensor value is saved so it can be restored after the narrow search.
            float sensor_up_value = SensorUpValueForAction;
            // 狭目の範囲に変更↑
            SetSensorUp(range);

            // The frame count is reset so the sensor recalculates at the new range in this frame.
            SensorArea.ResetLastCalcFrameCount();

            // Targetable objects are joined by enemies on another team that are neither stealthed
            // nor mimicking toward this player.
            List<StageObject> targets = SensorArea.GetTargetableObjectsInside();
            List<Character> enemies = GetCharactersInsideSensorArea();
            // A character that appears in both lists is added twice.
            for (int i = 0, max = enemies.Count; i < max; i += 1)
            {
                if (enemies[i].IsStealth()) continue;
                if (enemies[i].IsMimicry(this)) continue;
                if (enemies[i].TeamID != TeamID)
                {
                    targets.Add(enemies[i]);
                }
            }

            // 遮蔽物を弾く
            int mask = 0;
            // Stage, stage action, breakable, chara-hit and stage-only layers count as blockers.
            mask |= 1 << LayerMask.NameToLayer("Stage");
            mask |= 1 << LayerMask.NameToLayer("StageAction");
            mask |= 1 << LayerMask.NameToLayer("BreakableStageObject");
            mask |= 1 << LayerMask.NameToLayer("StageCharaHit");
            mask |= 1 << LayerMask.NameToLayer("HitStageOnly");

            // The index only advances when nothing is removed, so no element is skipped after
            // RemoveAt.
            for (int i = 0; i < targets.Count; )
            {
                Vector3 distance = targets[i].GetCenterPosition() - GetCenterPosition();
                distance.y = 0;

                // The ray runs flat from this character's centre to the candidate's centre;
                // candidates that are untargetable or have a blocker in between are dropped.
                if (!targets[i].IsTargetable ||
                    Physics.Raycast(GetCenterPosition(), distance, distance.magnitude, mask))
                {
                    targets.RemoveAt(i);
                }
                else ++i;
            }

            // 複数候補があったら距離順ソートして配当
            if (targets.Count == 1)
            {
                target = targets[0];
            }
            else if (targets.Count > 1)
            {
                // Sorting with erp puts the nearest candidate by horizontal distance first.
                targets.Sort(erp);

                target = targets[0];
            }
            // The saved sensor range is restored before the "no target" return below.
            SetSensorUp(sensor_up_value);
            SensorArea.ResetLastCalcFrameCount();

            GetNearestCharacterInsideSensorArea(Relationship.Type.Enemy);

            // 対象がいないなら終了
            if (target == null)
            {
                // With no target, the player moves forward at speed when enableMoveToTail is true,
                // then the call ends.
                if (enableMoveToTail)
                {
                    SetMoveUniformly(speed);
                }
                return;
            }

            // The target found is stored so later actions use it.
            SetTargetObject(target);
        }

        // The approach duration is the target's weak point radius plus time; for example, 0.5 +
        // 0.2 gives 0.7.
        SetInstantlyApproachAction(target.GetWeakPointRadius() + time);
    }

    /// <summary>
    /// Horizontal-only distance comparison used by InstantlyApproach.
    /// </summary>
    private int erp(StageObject lhs, StageObject rhs)
    {
        Vector3 l = lhs.myTransform.position - myTransform.position;
        l.y = 0;
        Vector3 r = rhs.myTransform.position - myTransform.position;
        r.y = 0;
        // Returns -1 when lhs is closer and 1 otherwise, never 0.
        return l.sqrMagnitude < r.sqrMagnitude ? -1 : 1;
    }

    #region 指定属性攻撃を蓄積で参照し、ゲージの蓄積量をコントロールする
    /// <summary>
    /// ゲージ攻撃用のアクションをリセットする
    /// </summary>
    public void ResetGaugeAttackAction()
    {
        // Each part is reset only if present, so the call works without either one.
        if (GaugeAttackAction != null) GaugeAttackAction.Reset();
        if (burstSkillGaugeController != null)
        {
            burstSkillGaugeController.ResetGauge();
        }
    }
    #endregion

    #endregion
}
