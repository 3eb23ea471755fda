/*
 * Runs one boss that cycles between a normal mode, a knocked-down mode and a lightning-rod mode,
 * and adds a breakable barrier, timed spawns of two helper monsters and a grab attack. Start looks
 * up sibling stage entries and builds separate defence data for the barrier and for the weak
 * point. Update counts down each mode's timers and publishes flags to the AI runtime through
 * parameters. The AI then calls the action handlers here by name (PopEnemy, CreateBarrier,
 * StartCatch, SetKnockDownTime and others). Damage reduces the barrier, knock-down, wake-up and
 * rod life pools that drive those flags, and the mode change callbacks reset them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Boss雷龍弥九郎.
/// </summary>
public class Monster_2034 : BossMonster
{

    /// <summary>
    /// The integer values (0, 1, 2) are what modeType stores and what the AI "ModeType" parameter
    /// receives, so their order must not change.
    /// </summary>
    private enum ModeType
    {
        Normal = 0,
        KnockDown,
        LightningRodMode,
    }

    /// <summary>
    /// Skill paths played through CharacterStateAction or MonsterStateModeChange when the barrier
    /// ends or the boss enters or leaves knock-down.
    /// </summary>
    public const string BarrierBreakActionName = "act_12034007";
    public const string BarrierRemoveActionName = "act_12034008";
    public const string KnockDownStartName = "act_12034005";
    public const string KnockDownEndName = "act_12034006";

    protected const string LightningRodTransformName = "rod";
    protected const string WeakPointTransformName = "Weak_pos";

    private Transform lightninhRodBaseTransform;        //!< 避雷針用.
    private Transform weakPointTransform;               //!< boss倒した後用弱点.

    /// <summary>
    /// Squared and compared against each player's distance to CatchTransform every frame; zero
    /// turns the per-frame grab check off.
    /// </summary>
    private float catcherRadius;                        //!< 捕縛の範囲.

    /// <summary>
    /// Stored as int so it can be copied straight into the AI parameter; compare it against casts
    /// of ModeType.
    /// </summary>
    private int modeType;                               //!< 状態種別.
    private bool isBarrier;                             //!< バリアを張っているか.
    private int barrierLife;                            //!< バリアのライフ.
    /// <summary>
    /// Counts down to zero while the barrier is up, and the barrier is removed once it reaches
    /// zero.
    /// </summary>
    private float barrierTime;                          //!< バリアが継続するタイムカウント用
    /// <summary>
    /// Counts down only while no barrier is up; IsWaitBarrier stays true until it reaches zero.
    /// </summary>
    private float barrierIntervalTime;                  //!< バリアの再生成が可能になるまでのタイムカウント用

    private float popIntervalTime;                      //!< 生段の基本沸きインターバル.
    /// <summary>
    /// While positive, both helper-spawn flags are held false, which keeps the AI from spawning
    /// again.
    /// </summary>
    private float popWaitTimer;                         //!< 生段を沸かす間隔.

    /// <summary>
    /// Reduced only by thunder element damage in lightning-rod mode; it is overwritten by
    /// SetLightningLodTime and set to 0 when the boss returns to normal.
    /// </summary>
    private int lightningRodLife = 3000;                //!< 避雷針が破壊されるまでのライフ値.
    private float lightningRodTime = 30.0f;             //!< 避雷針モードが継続するタイムカウント用.

    /// <summary>
    /// Reduced by thunder element damage in normal mode; reaching zero raises IsKnockDown. Start
    /// replaces the default with the weak-point entry's HP.
    /// </summary>
    private int knockDownLife = 3000;                   //!< 倒れるまでのライフ値.
    /// <summary>
    /// A value of exactly 0 means no knock-down timer is running, and UpdateKnockDown skips the
    /// countdown.
    /// </summary>
    private float knockDownTIme = 30.0f;                //!< 倒れた後の経過時間.
    /// <summary>
    /// Damage to the weak point during knock-down reduces it, and reaching zero ends the knock-down
    /// early.
    /// </summary>
    private int wakeupLife = 3000;                      //!< 起きるまでのライフ値.

    /// <summary>
    /// Sibling stage entries found in Start by clusterId offsets +1 to +4 from the boss; each may
    /// be null when the stage has no such entry.
    /// </summary>
    private InGameManager.Enemy barrierMonsterData;     //!< バリア用Monster情報.
    private InGameManager.Enemy weakpointMonsterData;   //!< 倒した後のMonster情報.
    private InGameManager.Enemy popMonster1Data;        //!< 右湧きMonster情報.
    private InGameManager.Enemy popMonster2Data;        //!< 左湧きMonster情報.

    /// <summary>
    /// Used in place of the boss's own defence in CreateDamageData, so the barrier and the weak
    /// point can have different resistances.
    /// </summary>
    private StageObject.Defence barrierDefence;         //!< バリアの防御情報.
    private StageObject.Defence weakPointDefence;       //!< 弱点の防御情報.

    /// <summary>
    /// May still be null after Start if the controller was not ready; Update keeps retrying until
    /// it is set.
    /// </summary>
    private AIRuntimeController aiRuntimeController;
    private AISystem.IntParameter modeTypeParameter;                //!< 状態切り替え用.
    private AISystem.BoolParameter isValidKnockDownParameter;       //!< ダウン状態判断.
    private AISystem.BoolParameter isBarrierParameter;              //!< バリア状態判断.
    private AISystem.BoolParameter isWaitBarrierParameter;          //!< バリアの再装填中か判断.
    private AISystem.BoolParameter isValidPopMonster1Parameter;     //!< 右湧きMonster生存確認.
    private AISystem.BoolParameter isValidPopMonster2Parameter;     //!< 左湧きMonster生存確認.
    private AISystem.BoolParameter isKnockDownParameter;            //!< ダウン判断用.
    private AISystem.BoolParameter isKnockDownRecoverParameter;     //!< ダウン後の復帰判断用.
    private AISystem.BoolParameter isChangeNormalParameter;         //!< 状態回復判断用.

    /// <summary>
    /// Disabled except in knock-down mode, so hits on the weak-point object are only taken while
    /// the boss is down.
    /// </summary>
    private HitListener weakHitListener;


    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        // Base Awake must run first because SearchTransform and the character setup depend on it.
        base.Awake();	//Classの初期化.

        // 避雷針のbaseを取得.
        lightninhRodBaseTransform = SearchTransform(LightningRodTransformName);

        if (null != lightninhRodBaseTransform)
        {
            // The rod model starts hidden and is shown only when lightning-rod mode begins.
            lightninhRodBaseTransform.gameObject.SetActive(false);
        }

        // 弱点取得.
        weakPointTransform = SearchTransform(WeakPointTransformName);

        if (null != weakPointTransform)
        {
            // Forwards hits on the weak-point object to this character. ApplyWeakPointEnabled then
            // disables it, because modeType is still Normal (0) at this point.
            weakHitListener = weakPointTransform.gameObject.AddComponent<HitListener>();
            weakHitListener.SetSendCharacter(this);
            ApplyWeakPointEnabled();
        }
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    protected override void Start()
    {
        base.Start();	// 基底クラスのメソッドの呼び出し.

        SetupDefaultShader();

        // Both checks are needed because the stage dictionary is read by currentStageId, and a
        // missing key would throw.
        if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.stages.ContainsKey(Singleton<InGameManager>.I.currentStageId))
        {
            InGameManager.Stage curstage = Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId];
            if (curstage != null)
            {
                // bossのバリアのmonster情報取得.
                barrierMonsterData  = curstage.enemies.Find(o => o.data.group == this.stageEnemyData.data.group && o.data.clusterId == this.stageEnemyData.data.clusterId + 1 && o.data.appear == 6);
                if (barrierMonsterData != null)
                {
                    // Resistances come from the monster table row of the barrier entry, while the
                    // defence value comes from the stage entry's own parameters.
                    MonsterTable.Data data = MonsterTable.Datas[(int)barrierMonsterData.param.monsterId];
                    barrierDefence = new StageObject.Defence();
                    barrierDefence.DefenseValue = (int)barrierMonsterData.param.def;
                    barrierDefence.AttributeBlock.FireBlock = data.fireBlock;
                    barrierDefence.AttributeBlock.WaterBlock = data.waterBlock;
                    barrierDefence.AttributeBlock.ThunderBlock = data.thunderBlock;
                    barrierDefence.AttributeBlock.DarkBlock = data.darkBlock;
                    barrierDefence.AttributeBlock.LightBlock = data.lightBlock;
                    barrierDefence.WeaponAttributeBlock.SlashBlock = data.slashBlock;
                    barrierDefence.WeaponAttributeBlock.BeatBlock = data.beatBlock;
                    barrierDefence.WeaponAttributeBlock.StabBlock = data.stabBlock;
                    barrierDefence.WeaponAttributeBlock.MagicBlock = data.magicBlock;
                    barrierDefence.WeaponAttributeBlock.MonsterBlock = data.monsterBlock;
                    barrierDefence.StatusAilmentsBlock.Copy(data);
                    barrierDefence.StatusDebuffBlock.atkDown = data.atkDown;
                    barrierDefence.StatusDebuffBlock.defDown = data.defDown;
                    barrierDefence.StatusDebuffBlock.allElementDown = data.elementDown;
                    barrierDefence.StatusDebuffBlock.allStatusDown = data.statusDown;
                    barrierDefence.StatusDebuffBlock.sprDown = data.sprDown;
                    barrierDefence.StatusDebuffBlock.paramDown = data.paramDown;
                    barrierDefence.StatusDebuffBlock.weakBlockDown = data.weakDown;
                    barrierDefence.defencer = this;
                    // Critical hits are turned off against the barrier, and the same is done for
                    // the weak point below.
                    barrierDefence.IsInvalidCritical = true;
                }

                // bossのダウン後の弱点のmonster情報取得.
                weakpointMonsterData = curstage.enemies.Find(o => o.data.group == this.stageEnemyData.data.group && o.data.clusterId == this.stageEnemyData.data.clusterId + 2 && o.data.appear == 6);
                if (weakpointMonsterData != null)
                {
                    MonsterTable.Data data = MonsterTable.Datas[(int)weakpointMonsterData.param.monsterId];
                    weakPointDefence = new StageObject.Defence();
                    weakPointDefence.DefenseValue = (int)weakpointMonsterData.param.def;
                    weakPointDefence.AttributeBlock.FireBlock = data.fireBlock;
                    weakPointDefence.AttributeBlock.WaterBlock = data.waterBlock;
                    weakPointDefence.AttributeBlock.ThunderBlock = data.thunderBlock;
                    weakPointDefence.AttributeBlock.DarkBlock = data.darkBlock;
                    weakPointDefence.AttributeBlock.LightBlock = data.lightBlock;
                    weakPointDefence.WeaponAttributeBlock.SlashBlock = data.slashBlock;
                    weakPointDefence.WeaponAttributeBlock.BeatBlock = data.beatBlock;
                    weakPointDefence.WeaponAttributeBlock.StabBlock = data.stabBlock;
                    weakPointDefence.WeaponAttributeBlock.MagicBlock = data.magicBlock;
                    weakPointDefence.WeaponAttributeBlock.MonsterBlock = data.monsterBlock;
                    weakPointDefence.StatusAilmentsBlock.Copy(data);
                    weakPointDefence.StatusDebuffBlock.atkDown = data.atkDown;
                    weakPointDefence.StatusDebuffBlock.defDown = data.defDown;
                    weakPointDefence.defencer = this;
                    weakPointDefence.IsInvalidCritical = true;
                    // The weak-point entry's HP becomes the thunder damage needed to knock the
                    // boss down.
                    knockDownLife = (int)weakpointMonsterData.param.hp;
                }

                // ボスと一緒に湧く右側のmonster情報取得.
                popMonster1Data = curstage.enemies.Find(o => o.data.group == this.stageEnemyData.data.group && o.data.clusterId == this.stageEnemyData.data.clusterId + 3 && o.data.appear == 6);
                // ボスと一緒に湧く左側のmonster情報取得.
                popMonster2Data = curstage.enemies.Find(o => o.data.group == this.stageEnemyData.data.group && o.data.clusterId == this.stageEnemyData.data.clusterId + 4 && o.data.appear == 6);
            }
        }

        // AIの初期化.
        var aic = controller as EnemyAIController;
        if (null != aic)
        {
            aiRuntimeController = aic.aiRuntimeController;
            if (null != aiRuntimeController)
            {
                modeTypeParameter        = (AISystem.IntParameter)aiRuntimeController.GetParameter("ModeType");     //!< 状態切り替え用.
                if (null != modeTypeParameter)
                {
                    // Seeds each AI parameter from current state. The counters and flags the AI
                    // reads start false, so no action fires on the first evaluation.
                    modeTypeParameter.Value = modeType;
                }

                isValidKnockDownParameter = (AISystem.BoolParameter)aiRuntimeController.GetParameter("IsValidKnockDown");      //!< ダウン状態判断.
                if (null != isValidKnockDownParameter)
                {
                    isValidKnockDownParameter.Value = (modeType == (int)ModeType.KnockDown);
                }

                isBarrierParameter = (AISystem.BoolParameter)aiRuntimeController.GetParameter("IsBarrier"); ;     //!< バリア状態判断.
                if (null != isBarrierParameter)
                {
                    isBarrierParameter.Value = isBarrier;
                }

                isWaitBarrierParameter = (AISystem.BoolParameter)aiRuntimeController.GetParameter("IsWaitBarrier"); ;     //!< バリアの再装填中か判断.
                if (null != isWaitBarrierParameter)
                {
                    isWaitBarrierParameter.Value = false;
                }

                isValidPopMonster1Parameter = (AISystem.BoolParameter)aiRuntimeController.GetParameter("IsValidPopMonster1"); ;     //!< 右湧きMonster生存確認.
                if (null != isValidPopMonster1Parameter)
                {
                    isValidPopMonster1Parameter.Value = false;
                }

                isValidPopMonster2Parameter = (AISystem.BoolParameter)aiRuntimeController.GetParameter("IsValidPopMonster2"); ;     //!< 左湧きMonster生存確認.
                if (null != isValidPopMonster2Parameter)
                {
                    isValidPopMonster2Parameter.Value = false;
                }

                isKnockDownParameter = (AISystem.BoolParameter)aiRuntimeController.GetParameter("IsKnockDown");     //!<ダウン判断用.
                if (null != isKnockDownParameter)
                {
                    isKnockDownParameter.Value = false;
                }

                isKnockDownRecoverParameter = (AISystem.BoolParameter)aiRuntimeController.GetParameter("IsKnockDownRecover");     //!<ダウン後の復帰判断用.
                if (null != isKnockDownRecoverParameter)
                {
                    isKnockDownRecoverParameter.Value = false;
                }

                isChangeNormalParameter = (AISystem.BoolParameter)aiRuntimeController.GetParameter("IsChangeNormal");     //!<状態回復判断用.
                if (null != isChangeNormalParameter)
                {
                    isChangeNormalParameter.Value = false;
                }
            }
        }
    }

    /// <summary>
    /// Shadow準備.
    /// </summary>
    protected override void SetupShadow()
    {
        if (shadows.Count == 0)
        {
            string[] partsNames = { "Arm_L", "Arm_R", "Wep_Shamisen", "Head", "Hair" };
            SearchShadows(partsNames, myTransform, ref shadows);
        }
        // The parts list is searched only while shadows is empty, so repeated calls do not add the
        // same renderers twice.
        base.SetupShadow(1.75f, false, false);
    }

    /// <summary>
    /// Update is called every frame
    /// </summary>
    /// <remarks>
    /// Observerにより、変化を更新する.
    /// </remarks>
    protected override void Update()
    {
        base.Update();

        // Covers the case where the AI runtime was not available in Start. It repeats the same
        // parameter lookup, then drops any grabbed players, turns hits back on and idles the boss
        // so the AI starts from a known state.
        if(null == aiRuntimeController)
        {
            var aic = controller as EnemyAIController;
            if (null != aic)
            {
                aiRuntimeController = aic.aiRuntimeController;
                if (null != aiRuntimeController)
                {
                    modeTypeParameter = (AISystem.IntParameter)aiRuntimeController.GetParameter("ModeType");     //!< 状態切り替え用.
                    if (null != modeTypeParameter)
                    {
                        modeTypeParameter.Value = modeType;
                    }

                    isValidKnockDownParameter = (AISystem.BoolParameter)aiRuntimeController.GetParameter("IsValidKnockDown");      //!< ダウン状態判断.
                    if (null != isValidKnockDownParameter)
                    {
                        isValidKnockDownParameter.Value = (modeType == (int)ModeType.KnockDown);
                    }

                    isBarrierParameter = (AISystem.BoolParameter)aiRuntimeController.GetParameter("IsBarrier"); ;     //!< バリア状態判断.
                    if (null != isBarrierParameter)
                    {
                        isBarrierParameter.Value = isBarrier;
                    }

                    isWaitBarrierParameter = (AISystem.BoolParameter)aiRuntimeController.GetParameter("IsWaitBarrier"); ;     //!< バリアの再装填中か判断.
                    if (null != isWaitBarrierParameter)
                    {
                        isWaitBarrierParameter.Value = false;
                    }

                    isValidPopMonster1Parameter = (AISystem.BoolParameter)aiRuntimeController.GetParameter("IsValidPopMonster1"); ;     //!< 右湧きMonster生存確認.
                    if (null != isValidPopMonster1Parameter)
                    {
                        isValidPopMonster1Parameter.Value = false;
                    }

                    isValidPopMonster2Parameter = (AISystem.BoolParameter)aiRuntimeController.GetParameter("IsValidPopMonster2"); ;     //!< 左湧きMonster生存確認.
                    if (null != isValidPopMonster2Parameter)
                    {
                        isValidPopMonster2Parameter.Value = false;
                    }

                    isKnockDownParameter = (AISystem.BoolParameter)aiRuntimeController.GetParameter("IsKnockDown");     //!<ダウン判断用.
                    if (null != isKnockDownParameter)
                    {
                        isKnockDownParameter.Value = false;
                    }

                    isKnockDownRecoverParameter = (AISystem.BoolParameter)aiRuntimeController.GetParameter("IsKnockDownRecover");     //!<ダウン後の復帰判断用.
                    if (null != isKnockDownRecoverParameter)
                    {
                        isKnockDownRecoverParameter.Value = false;
                    }

                    isChangeNormalParameter = (AISystem.BoolParameter)aiRuntimeController.GetParameter("IsChangeNormal");     //!<状態回復判断用.
                    if (null != isChangeNormalParameter)
                    {
                        isChangeNormalParameter.Value = false;
                    }

                    ReleaseAllCatchCharacter(false);
                    SetHitMode(true);
                    Idle();
                }
            }
        }

        // The five updates run in this order on every frame. Each returns early or does nothing
        // when its mode or timer is not active.
        UpdateKnockDown();
        UpdateLightningRod();
        UpdateBarrier();
        UpdatePopMonster();
        UpdateCatchChara();
    }

    //! ダウン状態更新処理.
    protected void UpdateKnockDown()
    {
        if(modeType != (int)ModeType.KnockDown)
        {
            return;
        }

        // Entering knock-down sets this to 0, so the timer runs only after SetKnockDownTime
        // supplies a positive duration.
        if(knockDownTIme == 0.0f)
        {
            return;
        }

        knockDownTIme -= Singleton<TimeManager>.I.DeltaTime3D;

        // The check uses strictly less than zero. With a 30 s duration, the recover flag is raised
        // on the first frame the count passes zero and stays raised until the AI consumes it.
        if((0.0f > knockDownTIme )
        && (null != isKnockDownRecoverParameter))
        {
            isKnockDownRecoverParameter.Value = true;
        }
    }

    //! 避雷針状態更新処理.
    protected void UpdateLightningRod()
    {
        if (modeType != (int)ModeType.LightningRodMode)
        {
            return;
        }

        // No zero guard is needed here because this runs only in lightning-rod mode. When the time
        // is used up, IsChangeNormal asks the AI to return to normal.
        lightningRodTime -= Singleton<TimeManager>.I.DeltaTime3D;

        if ((0.0f > lightningRodTime)
        && (null != isChangeNormalParameter))
        {
            isChangeNormalParameter.Value = true;
        }
    }

    //! バリア状態更新処理.
    protected void UpdateBarrier()
    {
        if (isBarrier)
        {
            if (0.0f < barrierTime)
            {
                barrierTime -= Singleton<TimeManager>.I.DeltaTime3D;

                // Clamped to zero so the removal branch below starts on the next frame.
                if(0.0f >= barrierTime)
                {
                    barrierTime = 0.0f;
                }
            }
            else
            {
                // RemoveBarrier puts the boss into a CharacterStateAction, so while that action
                // (or any other action) runs, the removal is not requested again. isBarrier itself
                // is cleared only by DestroyBarrier.
                if(!(StateContext.CurrentState is CharacterStateAction))
                {
                    RemoveBarrier(false);
                }
            }
        }
        else
        {
            if (0.0f < barrierIntervalTime)
            {
                barrierIntervalTime -= Singleton<TimeManager>.I.DeltaTime3D;
            }

            if(null != isWaitBarrierParameter)
            {
                // True while the reload interval is still positive. With a 10 s interval, the AI
                // sees IsWaitBarrier for about 10 s after the barrier drops.
                isWaitBarrierParameter.Value = !(0.0f >= barrierIntervalTime);
            }
        }
    }

    //! 産段更新処理.
    protected void UpdatePopMonster()
    {
        if (0.0f < popWaitTimer)
        {
            // While the cooldown runs, both spawn flags are forced false every frame, whatever
            // helpers are alive.
            popWaitTimer -= Singleton<TimeManager>.I.DeltaTime3D;

            if (null != isValidPopMonster1Parameter)
            {
                isValidPopMonster1Parameter.Value = false;
            }
            if (null != isValidPopMonster2Parameter)
            {
                isValidPopMonster2Parameter.Value = false;
            }

            return;
        }

        var enemies = Singleton<CharacterManager>.I.GetEnemies();

        if (null != isValidPopMonster1Parameter && popMonster1Data != null)
        {
            // A helper counts as alive when a current enemy has the same group, clusterId and
            // appear as the stored entry. The flag becomes true only when none match, which
            // invites the AI to spawn that side again.
            var findList = enemies.FindAll(o => o.stageEnemyData.data.group == popMonster1Data.data.group && o.stageEnemyData.data.clusterId == popMonster1Data.data.clusterId && o.stageEnemyData.data.appear == popMonster1Data.data.appear);
            isValidPopMonster1Parameter.Value = 0 >= findList.Count;
        }

        if (null != isValidPopMonster2Parameter && popMonster2Data != null)
        {
            var findList = enemies.FindAll(o => o.stageEnemyData.data.group == popMonster2Data.data.group && o.stageEnemyData.data.clusterId == popMonster2Data.data.clusterId && o.stageEnemyData.data.appear == popMonster2Data.data.appear);
            isValidPopMonster2Parameter.Value = 0 >= findList.Count;
        }

    }

    /// <summary>
    /// 捕縛させるキャラクターのチェック.
    /// </summary>
    protected void UpdateCatchChara()
    {
        // A zero radius means no grab is in progress, and a missing CatchTransform means
        // StartCatch never found its anchor.
        if((0 == catcherRadius) || (null == CatchTransform))
        {
            return;
        }

        Vector3 position = CatchTransform.position;


        List<Character> playerlist = Singleton<CharacterManager>.I.SearchValidFriends();
        foreach (Character chara in playerlist)
        {
            Player player = chara as Player;
            if (null == player)
            {
                continue;
            }

            // Bossは予約キャラは捕縛させない
            if (!player.IsOriginal && !player.IsStandalone)
            {
                continue;
            }

            // 捕食中の味方は対象外.
            if (player.IsPredation())
            {
                continue;
            }

            // 出現中のキャラクターは対象外.
            if (player.IsAppearing)
            {
                continue;
            }

            // 死んだキャラクターは対象外.
            if (player.IsDead())
            {
                continue;
            }

            // 距離チェック.
            if ((player.GetCenterPosition() - position).sqrMagnitude < catcherRadius * catcherRadius)
            {
                CatchCharacter(player);
            }
        }
    }


    /// <summary>
    /// ダメージ情報作成.(bossは部位が複数あるので、それ用に部位でダメージ判定を行う)
    /// </summary>
    /// <returns>ダメージ情報。</returns>
    protected override DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack)
    {
        // The barrier takes priority over everything else. Otherwise, in knock-down, a hit on the
        // weak-point object uses the weak point's resistances, and all other hits use the boss's
        // own defence.
        StageObject.Defence def = defence;

        // バリア中なら.
        if (isBarrier && null != barrierDefence)
        {
            def = barrierDefence;
        }
        // 弱点チェック
        else if(modeType == (int)ModeType.KnockDown && WeakPointTransformName == hitObj.name)
        {
            def = weakPointDefence;
        }

        DamageData damageData = ac.CreateDamageData(def, isBackAttack);
        // The hit object's name is recorded so Damage can tell weak-point hits apart from body
        // hits.
        damageData.HitObjName = hitObj.name;

        return damageData;
    }

    /// <summary>
    /// 状態異常設定.
    /// </summary>
    /// <param name="status">状態異常情報.</param>
    public override void Status(StatusData status)
    {
        //モード変更中はすべての異常を無効にする.
        if (StateContext.CurrentState is MonsterStateModeChange)
        {
            // Status ailments are ignored during any mode transition and for the whole knock-down.
            return;
        }

        // ダウン中は弱点取られない限りやられない.
        if (modeType == (int)ModeType.KnockDown)
        {
            return;
        }

        base.Status(status);
    }


    /// <summary>
    /// ダメージをあたえるのに成功したか.
    /// </summary>
    /// <param name="damage">ダメージ情報。</param>
    /// <returns>ダメージ。</returns>
    public override int Damage(DamageData damage)
    {
        if (!IsOriginal && !IsStandalone)
        {
            // Copies of the boss owned by other clients skip all barrier, weak-point and mode
            // bookkeeping, so those pools change only on the owning client.
            return base.Damage(damage);
        }

        // ダウン中であれば弱点以外の攻撃はないものとして扱う.
        if (modeType == (int)ModeType.KnockDown)
        {
            // 弱点以外の攻撃は無効.
            if (damage.HitObjName != WeakPointTransformName)
            {
                return 0;
            }

            // 起こすための削り倒し.
            if (0 < wakeupLife)
            {
                // Physical and element damage both count. With 2000 left, a hit of 1500 + 400
                // leaves 100, and the next hit raises the recover flag.
                wakeupLife -= (damage.DamageValue + damage.ElementDamageValue);
                if (0 >= wakeupLife && null != isKnockDownRecoverParameter)
                {
                    isKnockDownRecoverParameter.Value = true;
                }
            }
        }
        // ダウン中以外で弱点に攻撃がどいてた時は、ダメージ無効.
        else if (WeakPointTransformName == damage.HitObjName)
        {
            // Weak-point hits outside knock-down are discarded entirely, so the weak-point object
            // only takes damage while the boss is down.
            return 0;
        }

        // バリア中 or 非表示中 は範囲.
        if (isBarrier)
        {
            Character character = damage.Attacker as Character;
            if (null != character)
            {
                // 斧武器はバリアを一発で壊す.
                if(null != character.EquipWeapon && character.EquipWeapon.type == Refer.WeaponType.Axe)
                {
                    // Setting the physical part to the remaining barrier life makes the
                    // subtraction below reach zero or less (when element damage is not negative),
                    // so an axe breaks the barrier in one hit.
                    damage.DamageValue = barrierLife;
                }

                // Marks the hit so EvaluateDamageData shows the effect but deals no HP damage.
                damage.IsBarrier = true;

                // With 5000 barrier life, a hit of 1200 + 300 leaves 3500. At zero or below, the
                // break action plays.
                barrierLife -= (damage.DamageValue + damage.ElementDamageValue);

                if (0 >= barrierLife)
                {
                    RemoveBarrier(true);
                }
            }
        }
        // Bossの耐属性
        else if (damage.Element == Refer.ElementType.Thunder)
        {
            switch ((ModeType)modeType)
            {
                case ModeType.LightningRodMode:
                    {
                        PlayEffect(Effect.LightninhDamage, "Rod_L_pos");	//!< 雷ダメージエフェクト再生
                        PlayEffect(Effect.LightninhDamage, "Rod_R_pos");	//!< 雷ダメージエフェクト再生
                        // Rod life drops by element damage only, and the check uses strictly less
                        // than zero, so a rod with exactly 0 left does not trigger the return to
                        // normal.
                        lightningRodLife -= damage.ElementDamageValue;
                        if (0 > lightningRodLife && (null != isChangeNormalParameter))
                        {
                            isChangeNormalParameter.Value = true;
                        }
                        // The element damage is drawn into the rod and zeroed, so the boss takes
                        // only the physical part of thunder hits in this mode.
                        damage.ElementDamageValue = 0;
                    }
                    break;
                case ModeType.Normal:
                    {
                        // With knockDownLife 3000, four thunder hits of 800 element damage bring
                        // it to -200, which raises IsKnockDown for the AI.
                        knockDownLife -= damage.ElementDamageValue;
                        if (0 >= knockDownLife && (null != isKnockDownParameter))
                        {
                            isKnockDownParameter.Value = true;
                        }
                    }
                    break;
            }
        }

        return base.Damage(damage);
    }


    /// <summary>
    /// 解析したダメージ情報解析.
    /// </summary>
    /// <param name="damage">ダメージ情報。</param>
    protected override int EvaluateDamageData(DamageData damage)
    {
        // バリア中なら0ダメージ.
        if (damage.IsBarrier)
        {
            // The damage numbers and effect still appear at the barrier, but the boss's HP is not
            // reduced.
            PlayDamageEffect(this, damage, damage.DamageValue, damage.ElementDamageValue, damage.AttackerPosition);
            return 0;
        }
        else
        {
            return base.EvaluateDamageData(damage);
        }
    }


    /// <summary>
    /// 産段処理.
    /// </summary>
    /// <param name="args">Arguments.</param>
    protected void PopEnemy(object[] args)
    {
        // AI call arguments: args[0] is the side (0 = right helper, anything else = left), args[1]
        // is the name of the spawn anchor transform, and args[2] is the cooldown before the next
        // spawn.
        if (args.Length < 3)
        {
            return;
        }

        int idx = (int)args[0];
        string dummyName = (string)args[1];
        // The cooldown is set before the anchor and ownership checks, so every client, including
        // non-owners, holds its spawn flags false for the same time.
        popWaitTimer = (float)args[2];

        var dummy = SearchTransform(dummyName);
        if (null == dummy)
        {
            return;
        }

        bool isSynchronize = CoopManager.IsSynchronize;
        bool isServer = isSynchronize && Singleton<CoopManager>.I.IsRoomOwner();

        // マルチで同期させる場合はサーバー以外は素通りさせる.
        if (isSynchronize && !isServer)
        {
            // In a synchronized room only the room owner spawns, and it broadcasts the final
            // position below.
            return;
        }

        InGameManager.Enemy enemy = null;
        if(idx != 0)
        {
            enemy = popMonster2Data;
        }
        else
        {
            enemy = popMonster1Data;
        }

        if(null == enemy)
        {
            return;
        }

        // SpawnEnemies takes a spawnId-keyed pair, so a one-entry dictionary is built just to feed
        // it.
        var popData = new Dictionary<int, List<InGameManager.Enemy>>();

        if (!popData.ContainsKey(enemy.data.spawnId))
        {
            popData.Add(enemy.data.spawnId, new List<InGameManager.Enemy>());
        }

        // A new Enemy is built from the stored entry's param and data for each spawn, and it is
        // marked as already dropped before it is passed to SpawnEnemies.
        InGameManager.Enemy tmpEnemy = new InGameManager.Enemy(enemy.param, enemy.data);
        tmpEnemy.isItemDroped = true;
        popData[tmpEnemy.data.spawnId].Add(tmpEnemy);

        foreach (var pair in popData)
        {
            var enemyIds = Singleton<StageManager>.I.SpawnEnemies(pair, false);
            if (null == enemyIds) continue;

            foreach (var val in enemyIds.Select((v, i) => new { v, i }))
            {
                var enemyObject = Singleton<StageManager>.I.GetStageObject(val.v);
                Character chara = enemyObject as Character;

                if (null == chara)
                {
                    continue;
                }

                if (null != TargetObject)
                {
                    chara.AddHate(TargetObject, 0.0f, 1.0f);
                }

                // 湧き位置
                Vector3 basepos = dummy.position;

                int layerMask = 0;
                // Masking with 31 keeps the shift inside an int. LayerMask.NameToLayer returns -1
                // for an unknown layer name, and -1 & 31 is 31.
                layerMask |= (1 << (LayerMask.NameToLayer("Stage") & 31));					//!< レイヤーマスク「ステージ当たり判定設定」
                layerMask |= (1 << (LayerMask.NameToLayer("StageAction") & 31));
                layerMask |= (1 << (LayerMask.NameToLayer("StageObject") & 31));				//!< レイヤーマスク「ステージオブジェクト」
                layerMask |= (1 << (LayerMask.NameToLayer("BreakableStageObject") & 31));	//!< レイヤーマスク「ステージブレイクオブジェクト」
                layerMask |= (1 << (LayerMask.NameToLayer("StageCharaHit") & 31));
                layerMask |= (1 << (LayerMask.NameToLayer("HitStageOnly") & 31));

                //モンスターが地面に埋まってたら,
                //移動可能なところまで座標を移動しておく.
                var distVec = chara.myTransform.position - myTransform.position;
                var ray = new Ray(myTransform.position, distVec);
                var hit = new RaycastHit();
                if (Physics.Raycast(ray, out hit, distVec.magnitude, layerMask))
                {
                    //当たった位置から半径*4離れたところに移動する.
                    Vector3 newPos = hit.point + ((distVec * -1.0f).normalized) * (chara.characterController.radius * 4);
                    if (0 > newPos.y)
                    {
                        // Heights below zero are raised to zero.
                        newPos.y = 0; //地面にめりこまないように.
                    }
                    basepos = newPos;
                }

                // 対象レイヤーマスク
                int esLayerMask = 0;
                esLayerMask |= (1 << (LayerMask.NameToLayer("Stage") & 31));
                esLayerMask |= (1 << (LayerMask.NameToLayer("StageCharaHit") & 31));

                //改めて撃ち直し
                if (!Physics.Raycast(new Ray(basepos, Vector3.down), Mathf.Infinity, esLayerMask))
                {
                    //地面が見当たらないので、有効な座標ではない。
                    basepos = myTransform.position;
                }
                //3mくらいまわりに壁がないか探す。
                else if (!Physics.Raycast(new Ray(basepos, Vector3.forward), Mathf.Infinity, esLayerMask) ||
                        !Physics.Raycast(new Ray(basepos, Vector3.back), Mathf.Infinity, esLayerMask) ||
                        !Physics.Raycast(new Ray(basepos, Vector3.right), Mathf.Infinity, esLayerMask) ||
                        !Physics.Raycast(new Ray(basepos, Vector3.left), Mathf.Infinity, esLayerMask))
                {
                    //1つでも壁に当たった場合は、
                    //移動不能なので座標補正しないで、そのまま出してしまう。
                    basepos = myTransform.position;
                }

                chara.myTransform.position = basepos;
                // The spawned monster faces the same way as the boss.
                chara.myTransform.rotation = this.myTransform.rotation;

                //出現位置の同期
                if (isSynchronize)
                {
                    // Other clients receive the owner's corrected position and yaw for the spawned
                    // object.
                    var packet = new Coop_Model_Position();
                    packet.position = chara.myTransform.position;
                    packet.direction = chara.myTransform.rotation.eulerAngles.y;
                    packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(chara);
                    Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(packet);
                }
            }
        }
    }


    /// <summary>
    /// バリア削除.
    /// </summary>
    /// <param name="isBreak">壊されたかどうか.</param>
    protected void RemoveBarrier(bool isBreak)
    {
        // Only the owning client starts the break or remove action. Remote copies follow the
        // owner's state.
        if (!IsOriginal && !IsStandalone)
        {
            return;
        }

        // Idle clears the current action first, so the barrier action can replace it without
        // blending.
        Idle();

        CharacterStateAction state = new CharacterStateAction(this);
        if (isBreak)
        {
            state.SetupSkillPath(BarrierBreakActionName, ActingActionMode.Normal);
        }
        else
        {
            state.SetupSkillPath(BarrierRemoveActionName, ActingActionMode.Normal);
        }
        StateContext.SetState(state, true);
    }


    /// <summary>
    /// バリア作成.
    /// </summary>
    /// <param name="args">引数.</param>
    protected void CreateBarrier(object[] args)
    {
        if (args.Length < 2)
        {
            return;
        }

        // AI call arguments: args[0] is how long the barrier lasts, and args[1] is the reload
        // interval that starts counting once the barrier is gone.
        barrierTime = (float)args[0];
        barrierIntervalTime = (float)args[1];
        // The barrier entry's HP is the barrier life, or 5000 when the stage has no barrier entry.
        barrierLife = barrierMonsterData == null ? 5000 : barrierMonsterData.param.hp.value;

        isBarrier = true;

        if (null != isBarrierParameter)
        {
            isBarrierParameter.Value = isBarrier;
        }

        if (null != isWaitBarrierParameter)
        {
            // IsWaitBarrier is raised at once so the AI does not request another barrier while
            // this one is up.
            isWaitBarrierParameter.Value = true;
        }
    }

    //! バリアを外から消す.
    protected void DestroyBarrier()
    {
        // Zeroing the life and the time means a later barrier always starts from CreateBarrier's
        // values. barrierIntervalTime is left alone, so the reload countdown starts from whatever
        // CreateBarrier set.
        barrierLife = 0;
        barrierTime = 0;
        isBarrier = false;

        if (null != isBarrierParameter)
        {
            isBarrierParameter.Value = isBarrier;
        }
    }

    /// <summary> 捕縛開始 </summary>
    private void StartCatch(object[] args)
    {
        // AI call arguments: args[0] is the name of the anchor transform, and args[1] is the base
        // grab radius before scaling.
        if (args.Length < 2)
        {
            return;
        }

        string transformName = (string)args[0];
        float radius = (float)args[1];

        // 当初全員を解放する.
        ReleaseAllCatchCharacter(false);

        //捕縛開始時に使用する位置（Transform）を検索
        Transform target = SearchTransform(transformName);
        if (null == target)
        {
            return;
        }

        SetCatchTransform(target);

        float scale = 1.0f;
        if (stageEnemyData != null)
        {
            scale = stageEnemyData.param.scale;
        }

        // The radius grows with the stage entry's scale. A base of 2 at scale 1.5 gives a radius
        // of 3.
        catcherRadius = scale * radius;
    }

    /// <summary> 捕縛終了 </summary>
    private void EndCatch()
    {
        // Zero radius makes UpdateCatchChara return at once, but players already held stay held.
        catcherRadius = 0.0f;
    }

    /// <summary> キャラクター解放 </summary>
    private void ReleaseChara()
    {
        EndCatch();
        // Grabbing is stopped before the release, so no player is grabbed again in the same frame.
        ReleaseAllCatchCharacter(true);
    }

    /// <summary>捕縛ダメージ.</summary>
    public void CatchDamage(object[] args)
    {
        // This needs an active attack, a grab anchor, and two arguments: args[0] is the attack id
        // and args[1] is the merge radius.
        if (currentAttack == null)
        {
            return;
        }

        if (null == CatchTransform)
        {
            return;
        }

        if (args.Length < 2)
        {
            return;
        }

        int attackId = (int)args[0];
        float mergeAreaSize = (float)args[1];

        // Starts from the players already held and then adds players near the anchor within the
        // scaled merge radius. Players already in the list are skipped, so nobody is hit twice.
        var targetList = new List<Character>(GetCatchCharacters());

        if (0.0f < mergeAreaSize)
        {
            Vector3 position = CatchTransform.position;
            float radius = stageEnemyData.param.scale * mergeAreaSize;

            List<Character> playerlist = Singleton<CharacterManager>.I.SearchValidFriends();
            foreach (Character chara in playerlist)
            {
                if (!chara.IsOriginal && !chara.IsStandalone)
                {
                    continue;
                }

                if (targetList.Contains(chara))
                {
                    continue;
                }

                if ((chara.GetCenterPosition() - position).sqrMagnitude < radius * radius)
                {
                    targetList.Add(chara);
                }
            }
        }

        // One small box collision built from currentAttack and the given attack id carries the
        // damage to every target.
        AttackCollision ac = AttackCollision.CreateAttackBoxCollision(this, gameObject, currentAttack, attackId, Vector3.zero, Vector3.one, string.Empty, 0.1f);

        foreach (Character chara in targetList)
        {
            // 弱点側の部位を取得して結果を反映させる
            chara.BeHurt(chara.GetWeakPointTransform(this).gameObject, ac);
        }
    }

    //! ModeType強制変更.
    protected void SetModeType(int type)
    {
        modeType = type;

        // The weak-point listener follows the mode, so it is re-applied on every mode change
        // before the AI sees the new value.
        ApplyWeakPointEnabled();

        if (null != modeTypeParameter)
        {
            modeTypeParameter.Value = modeType;
        }
    }

    private void ApplyWeakPointEnabled()
    {
        if (null == weakHitListener)
        {
            return;
        }
        // The weak-point hit listener is enabled only in knock-down mode, so the weak point takes
        // hits only while the boss is down.
        weakHitListener.enabled = (modeType == (int)ModeType.KnockDown);
    }

    //! モードの変更.
    private void ChangeMode(int type)
    {
        // Only the owning client starts a mode-change state.
        if (!IsOriginal && !IsStandalone)
        {
            return;
        }

        Idle();

        string actionPath = string.Empty;

        // Normal has no case, so the change to normal plays with an empty action path.
        // Lightning-rod mode plays the knock-down end action.
        switch ((ModeType)type)
        {
            // ダウンモードへの変更.
            case ModeType.KnockDown:
                actionPath = KnockDownStartName;
                break;

            // 避雷針モードへの変更.
            case ModeType.LightningRodMode:
                actionPath = KnockDownEndName;
                break;
        }

        MonsterStateModeChange state = new MonsterStateModeChange(this);
        // The change-over itself is left to MonsterStateModeChange, which calls OnPreModeChange
        // and OnModeChange around its action.
        state.Setup(type, actionPath, 0.0f);
        StateContext.SetState(state, true);
    }

    /// <summary>
    /// モード変更の直前に呼ばれる.
    /// </summary>
    /// <param name="id">ID.</param>
    public override void OnPreModeChange(int id)	//モード変更
    {
        switch ((ModeType)id)
        {
            // 通常モードへの変更.
            case ModeType.Normal:
                // ランタイムデータ更新
                knockDownLife       = weakpointMonsterData == null ? 3000 : weakpointMonsterData.param.hp.value;
                lightningRodLife    = 0;
                lightningRodTime    = 0.0f;
                break;
            // ダウンモードへの変更.
            case ModeType.KnockDown:
                // ランタイムデータ更新
                knockDownTIme   = 0.0f;
                wakeupLife      = 0;
                // Knock-down takes effect before the transition ends, so from then on damage,
                // status and knock-back use knock-down rules.
                SetModeType(id);
                // Any barrier is cleared when the boss goes down, so barrier hits cannot cover the
                // weak point.
                DestroyBarrier();
                break;
                // 避雷針モードへの変更.
            case ModeType.LightningRodMode:
                // 避雷針モデル配置.
                if(null != lightninhRodBaseTransform)
                {
                    lightninhRodBaseTransform.gameObject.SetActive(true);
                }
                break;
        }
    }

    /// <summary>
    /// モード変更の直後に呼ばれる.
    /// </summary>
    /// <param name="id">ID.</param>
    public override void OnModeChange(int id)	//モード変更
    {
        // All modes are stored at the end of the transition. For knock-down this repeats the
        // earlier store.
        SetModeType(id);

        switch ((ModeType)id)
        {
            // 通常モードへの変更.
            case ModeType.Normal:
                // 避雷針モデル非表示.
                if(null != lightninhRodBaseTransform)
                {
                    lightninhRodBaseTransform.gameObject.SetActive(false);
                }
                break;
        }
    }

    /// <summary>ダウン時間、ダウン状態からの回復に必要な累積ダメージを設定する.</summary>
    private void SetKnockDownTime(object[] args)
    {
        if (args.Length < 2)
        {
            return;
        }

        // AI call arguments: args[0] is the knock-down duration in seconds, and args[1] is the
        // weak-point damage needed to wake the boss early.
        knockDownTIme  = (float)args[0];
        wakeupLife     = (int)args[1];
    }

    /// <summary>避雷針の初期パラメータ設定.</summary>
    private void SetLightningLodTime(object[] args)
    {
        if (args.Length < 2)
        {
            return;
        }

        // AI call arguments: args[0] is how long lightning-rod mode lasts, and args[1] is the
        // thunder damage the rod absorbs before the boss returns to normal.
        float time  = (float)args[0];
        int life    = (int)args[1];

        lightningRodLife = life;
        lightningRodTime = time;
    }

    /// <summary>ノックバックできるかどうか.</summary>
    protected override bool CanKnockBack()
    {
		// ダウン中はノックバックしない.
        if (modeType == (int)ModeType.KnockDown)
        {
			// The downed boss stays in place and cannot be knocked back.
			return false;
		}

		return base.CanKnockBack();
	}

    /// <summary> 攻撃側から見た弱点(当たり判定)を取得する </summary>
    public override Transform GetWeakPointTransform(StageObject attacker)
    {
        // While the boss is down, attacks (including CatchDamage targeting through this method)
        // are steered to the weak-point object instead of the default.
        if(modeType == (int)ModeType.KnockDown)
        {
            // 弱点の設定.
            return weakPointTransform;

        }
        return base.GetWeakPointTransform(attacker);
    }

    //! パラメータ更新(弱点側のパラメータを最新にする)
    protected override void UpdateParameter()
    {
        base.UpdateParameter();

        if( weakPointDefence != null )
        {
            // Runs after base recalculates the boss's defence, so buffs and debuffs to the boss's
            // defence value also apply to the weak point.
            weakPointDefence.DefenseValue = defence.DefenseValue;
        }
    }
}
