/*
 * Drives a boss with two AI modes chosen by MonsterAi. In Normal mode it keeps count of its
 * summoned minions and runs timers that raise the IsValidPop, IsValidAngry and IsValidBarrier
 * flags on the AI runtime controller. It also clears the barrier flag once skill 6 finishes. In
 * DtBarrier mode it holds a hit counter, dtBarrierLife, which blocks damage while it lasts and
 * swaps a green, yellow or red effect as it falls. When the counter runs out, skill 8 fires, and a
 * countdown set through SetupChargeAngryTime fires skill 9. Angry start and cool-down switch
 * forced attack mode, attack speed and the AtkUp, DefUp and SpeedUp statuses.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// バフ君
/// </summary>
public class Monster_2032 : BossMonster
{
    /// <summary>
    /// AIタイプ
    /// </summary>
    private enum eAiType
    {
        /// <summary>
        /// The two values are compared against MonsterAi as ints, so their order matters: Normal is
        /// 0 and DtBarrierType is 1.
        /// </summary>
        Normal,
        DtBarrierType,   // dt減弱バリア型
    }

    /// <summary> 沸き待ち時間 </summary>
    private const float WAIT_POP_MONSTER_TIME = 30.0f;

    /// <summary> 沸き待ち時間 </summary>
    private const float WAIT_ANGRY_TIME = 20.0f;

    /// <summary> 沸き待ち時間 </summary>
    private const float WAIT_BARRIER_TIME = 20.0f;

    /// <summary> 召喚ポイント </summary>
    Transform[] popPosTransform = new Transform[2];

    /// <summary> 敵AI </summary>
    AIRuntimeController aiRuntimeController = null;

    AISystem.IntParameter modeIdParameter = null;
    /// <summary>
    /// Set to false in setup and cleared again at the end of every action.
    /// </summary>
    AISystem.BoolParameter isTackleParameter = null;
    /// <summary>
    /// Rewritten every frame in Normal mode with the live number of enemies that match
    /// popMonsterData.
    /// </summary>
    AISystem.IntParameter popCountParameter = null;

    /// <summary>
    /// The timers in this class only latch these flags to true. Only IsValidBarrier is cleared
    /// again here, in OnActionEnd after skill 6.
    /// </summary>
    AISystem.BoolParameter isValidPopParameter = null;
    AISystem.BoolParameter isValidAngryParameter = null;
    AISystem.BoolParameter isValidBarrierParameter = null;

    /// <summary>
    /// The stage entry that serves as the template for summons. It stays null outside Normal mode
    /// or when no entry matches, and then both the minion count and PopEnemy do nothing.
    /// </summary>
    InGameManager.Enemy popMonsterData = null;

    /// <summary>
    /// Each timer adds DeltaTime3D seconds, and only while its flag is still false.
    /// </summary>
    float popMonsterTimer = 0.0f;
    float angryTimer = 0.0f;
    float barrierTimer = 0.0f;

    /// <summary>
    /// Countdown in seconds, run in UpdateAngry. A value of zero means no countdown is running.
    /// </summary>
    float chargeAngryTime = 0.0f;

    /// <summary>
    /// Default hit count for the DT barrier. Start replaces it with stage val2 when that is
    /// positive.
    /// </summary>
    int dtBarrierLifeMax = 30;
    /// <summary>
    /// Hits left on the barrier. Any value above zero makes IsDtBarrier true.
    /// </summary>
    int dtBarrierLife = 0;

    /// <summary>
    /// The barrier effect now playing. SetDtBarrierEffect stops it before storing a new one, so
    /// only one plays at a time.
    /// </summary>
    EffectController dtBarrierEffect = null;

    /// <summary>
    /// Name of the child transform that the barrier effects are played at.
    /// </summary>
    readonly string BarrierEffectTransformName = "Eff_pos";

    ////////////////////

    /// <summary>
    /// AIタイプは通常か
    /// </summary>
    private bool AiToNormal { get { return this.MonsterAi == (int)eAiType.Normal; } }

    /// <summary>
    /// AIタイプはdt減弱バリア型か
    /// </summary>
    private bool AiToDtBarrierType { get { return this.MonsterAi == (int)eAiType.DtBarrierType; } }

    /// <summary>
    /// dt減弱バリア中
    /// </summary>
    private bool IsDtBarrier { get { return 0 < this.dtBarrierLife; } }

    ////////////////////

    /// <summary>
    /// 敵ステートID.アングリー時.
    /// </summary>
    public override int AngryEffectId
    {
        get
        {
            // A fixed effect ID that does not depend on the AI mode.
            return 4600; // このボスのアングリーエフェクトID
        }
    }

    /// <summary>
    /// スタート.
    /// </summary>
    protected override void Start()
    {
        // The base runs first, and the steps below then read inherited members such as
        // stageEnemyData and controller.
        base.Start();

        if (this.AiToNormal)
        {
            // Summon anchors. PopEnemy matches the nth spawned object to index n, so 0 is the left
            // anchor and 1 the right.
            this.popPosTransform[0] = StageObject.FindTransformInChildren(this.myTransform, "Summon_L_pos");
            this.popPosTransform[1] = StageObject.FindTransformInChildren(this.myTransform, "Summon_R_pos");

            // The key is checked first so that a stage missing from the table skips the lookup
            // instead of throwing from the indexer.
            if (Singleton<InGameManager>.I.stages.ContainsKey(Singleton<InGameManager>.I.currentStageId))
            {
                var data = Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId];
                if (data != null)
                {
                    // List.Find returns the first match or null. The match is an entry in the same
                    // group whose val1 is this boss's val1 plus 1 and whose appear is 6.
                    this.popMonsterData = data.enemies.Find((InGameManager.Enemy o) =>
                    {
                        return
                            o.data.group == this.stageEnemyData.data.group &&
                            o.data.val1 == (this.stageEnemyData.data.val1 + 1) &&  // 期待するのはv2=1ではなくv1 +1の召喚モンスター
                            o.data.appear == 6;  // 自身(Appear.SUMMON_BY_SELF)ではなく nt_enemy_tableのappear == 6(SUMMON_BY_OTHER_ENEMY) な召喚モンスター
                    });
                }
            }
        }
        else if (this.AiToDtBarrierType)
        {
            // A val2 of zero or below keeps the default of 30.
            if (0 < this.stageEnemyData.data.val2)
            {
                this.dtBarrierLifeMax = this.stageEnemyData.data.val2;
            }
        }

        // The as cast yields null for any other controller type, and then no AI parameters are
        // bound here.
        EnemyAIController ai = this.controller as EnemyAIController;

        if (ai != null)
        {
            this.aiRuntimeController = ai.aiRuntimeController;
            if (this.aiRuntimeController != null)
            {
                // Each parameter is found by name and cast. A missing parameter or one of the
                // wrong type stays null, and every later use checks for null.
                this.isTackleParameter = this.aiRuntimeController.controller.GetParameter("IsTackle") as AISystem.BoolParameter;
                if (this.isTackleParameter != null)
                {
                    this.isTackleParameter.Value = false;
                }

                this.popCountParameter = this.aiRuntimeController.controller.GetParameter("PopCount") as AISystem.IntParameter;
                if (this.popCountParameter != null)
                {
                    this.popCountParameter.Value = 0;
                }

                this.isValidPopParameter = this.aiRuntimeController.controller.GetParameter("IsValidPop") as AISystem.BoolParameter;
                if (this.isValidPopParameter != null)
                {
                    this.isValidPopParameter.Value = false;
                }

                this.isValidAngryParameter = this.aiRuntimeController.controller.GetParameter("IsValidAngry") as AISystem.BoolParameter;
                if (this.isValidAngryParameter != null)
                {
                    this.isValidAngryParameter.Value = false;
                }

                this.isValidBarrierParameter = this.aiRuntimeController.controller.GetParameter("IsValidBarrier") as AISystem.BoolParameter;
                if (this.isValidBarrierParameter != null)
                {
                    this.isValidBarrierParameter.Value = false;
                }
            }
        }
    }

    /// <summary>
    /// 更新.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // If the AI runtime controller was not ready at Start, this retries every frame until it
        // is. It then repeats Start's parameter setup, and once the field is set this block no
        // longer runs.
        if (this.aiRuntimeController == null)
        {
            var ai = this.controller as EnemyAIController;
            if (ai != null)
            {
                this.aiRuntimeController = ai.aiRuntimeController;
                if (this.aiRuntimeController != null)
                {
                    this.isTackleParameter = this.aiRuntimeController.controller.GetParameter("IsTackle") as AISystem.BoolParameter;
                    if (this.isTackleParameter != null)
                    {
                        this.isTackleParameter.Value = false;
                    }

                    this.popCountParameter = this.aiRuntimeController.controller.GetParameter("PopCount") as AISystem.IntParameter;
                    if (this.popCountParameter != null)
                    {
                        this.popCountParameter.Value = 0;
                    }

                    this.isValidPopParameter = this.aiRuntimeController.controller.GetParameter("IsValidPop") as AISystem.BoolParameter;
                    if (this.isValidPopParameter != null)
                    {
                        this.isValidPopParameter.Value = false;
                    }

                    this.isValidAngryParameter = this.aiRuntimeController.controller.GetParameter("IsValidAngry") as AISystem.BoolParameter;
                    if (this.isValidAngryParameter != null)
                    {
                        this.isValidAngryParameter.Value = false;
                    }

                    this.isValidBarrierParameter = this.aiRuntimeController.controller.GetParameter("IsValidBarrier") as AISystem.BoolParameter;
                    if (this.isValidBarrierParameter != null)
                    {
                        this.isValidBarrierParameter.Value = false;
                    }

                    // Hit mode and idle are set only on this late path, not when Start bound the
                    // controller.
                    this.SetHitMode(true);

                    // Idle is not forced on a monster that is already dead.
                    if (this.IsAlive())
                    {
                        this.Idle(false);
                    }
                }
            }
        }

        // Each frame the pop state is updated first, then the barrier timer.
        this.UpdatePopMonster();
        this.UpdateBarrierTimer();
    }

    /// <summary>
    /// バリア(buff)復元ための時間制御
    /// </summary>
    private void UpdateBarrierTimer()
    {
        // Only Normal mode restores the barrier buff.
        if (this.AiToNormal == false)
        {
            return;
        }

        if (this.isValidBarrierParameter == null)
        {
            return;
        }

        // A DamageBarrierOfDefence status counts as an active barrier.
        bool barrier = (this.GetStatus(Refer.Status.DamageBarrierOfDefence) != null);

        // The timer runs only while the buff is absent and the flag is still false. While the
        // barrier is up the timer keeps its value rather than resetting. For example, after the
        // buff ends, the flag rises about 20 s later.
        if (barrier == false && this.isValidBarrierParameter.Value == false)
        {
            this.barrierTimer += Singleton<TimeManager>.I.DeltaTime3D;
            // The check is strict, and the timer resets to 0 instead of subtracting 20, so the
            // overshoot of the last frame is dropped.
            if (this.barrierTimer > WAIT_BARRIER_TIME)
            {
                this.isValidBarrierParameter.Value = true;
                this.barrierTimer = 0.0f;
            }
        }
    }

    /// <summary>
    /// 怒り状態更新.
    /// </summary>
    public override void UpdateAngry()
    {
        // The base update runs before the timers below, so IsAngry reflects its result.
        base.UpdateAngry();

        // アングリーに入れたか？
        if (this.isValidAngryParameter != null && this.isValidAngryParameter.Value == false && this.IsAngry == false)
        {
            // In effect, DtBarrier mode pauses the angry timer while the barrier is up, and every
            // other mode always counts.
            if (this.AiToDtBarrierType == false || (this.AiToDtBarrierType && this.IsDtBarrier == false))
            {
                this.angryTimer += Singleton<TimeManager>.I.DeltaTime3D;
                if (this.angryTimer > WAIT_ANGRY_TIME)
                {
                    this.isValidAngryParameter.Value = true;
                    this.angryTimer = 0.0f;
                }
            }
        }

        // The charge countdown runs only on an instance where IsOriginal or IsStandalone is true.
        if (this.IsOriginal || this.IsStandalone)
        {
            if (this.AiToDtBarrierType)
            {
                // The positive check makes zero mean idle.
                if (0.0f < this.chargeAngryTime)
                {
                    this.chargeAngryTime -= Singleton<TimeManager>.I.DeltaTime3D;

                    // Example: with 0.5 s left and a 0.7 s frame, the value reaches -0.2 and is
                    // clamped to 0, and skill 9 fires. The next frame fails the positive check, so
                    // each setup fires the skill once.
                    if (this.chargeAngryTime <= 0.0f)
                    {
                        if (this.chargeAngryTime < 0.0f)
                        {
                            this.chargeAngryTime = 0.0f;
                        }

                        // Enemy skill slot 9 is used for charge angry.
                        var st = this.GetEnemySkillId(9); // 9 is charge_angry
                        this.Skill(st);
                    }
                }
            }
        }
    }

    /// <summary>
    /// モンスター召喚状態更新.
    /// </summary>
    private void UpdatePopMonster()
    {
        if (this.AiToNormal == false)
        {
            return;
        }

        // Both the template and the parameter are needed to publish the count.
        if (this.popMonsterData != null && this.popCountParameter != null)
        {
            // 現在の数を取得
            List<Character> popEnemies = Singleton<CharacterManager>.I.GetEnemies(false).FindAll((Character o) =>
                {
                    // A minion counts when its group, val1 and appear all match the template.
                    return
                        o.stageEnemyData.data.group == this.popMonsterData.data.group &&
                        o.stageEnemyData.data.val1 == this.popMonsterData.data.val1 &&        // v1
                        o.stageEnemyData.data.appear == this.popMonsterData.data.appear;      // appear
                });
            this.popCountParameter.Value = popEnemies.Count;
        }

        // The pop flag is raised after more than 30 s of accumulated time.
        if (this.isValidPopParameter != null && this.isValidPopParameter.Value == false)
        {
            this.popMonsterTimer += Singleton<TimeManager>.I.DeltaTime3D;
            if (this.popMonsterTimer > WAIT_POP_MONSTER_TIME)
            {
                this.isValidPopParameter.Value = true;
                this.popMonsterTimer = 0.0f;
            }
        }
    }

    /// <summary>
    /// チャージ怒りへ移行する時間
    /// </summary>
    /// <param name="value">DTバリア回数。</param>
    public void SetupChargeAngryTime(float value)
    {
        // UpdateAngry counts this value down by DeltaTime3D. Passing 0 cancels a pending
        // countdown.
        this.chargeAngryTime = value;
    }

    /// <summary>
    /// DTバリア状態
    /// </summary>
    /// <param name="life">life.</param>
    public void SetupDtBarrier_Impl(int life)
    {
        // A positive life shows the green effect, and zero or below clears any barrier effect.
        this.dtBarrierLife = life;

        if (0 < this.dtBarrierLife)
        {
            this.SetDtBarrierEffect(this.PlayEffect(Monster.Effect.BafoDtBarrierGreen, this.BarrierEffectTransformName, Vector3.zero));
        }
        else
        {
            this.SetDtBarrierEffect();
        }
    }

    /// <summary>
    /// DTバリア状態
    /// </summary>
    public void SetupDtBarrier()
    {
        // Fills the barrier to its maximum, which is 30 or val2.
        this.SetupDtBarrier_Impl(this.dtBarrierLifeMax);
    }

    /// <summary>
    /// DTバリア状態全体担
    /// </summary>
    public void ResetDtBarrier()
    {
        // Ends the barrier and removes its effect.
        this.SetupDtBarrier_Impl(0);
    }

    /// <summary>
    /// DTバリア状態ライフ変更
    /// </summary>
    /// <param name="value">Value.</param>
    protected void SetDtBarrierLife(int value)
    {
        // The value is the number of hits to take off, and the result is clamped at 0.
        int newlife = Mathf.Max(0, this.dtBarrierLife - value);

        if (0 < newlife)
        {
            // The effect changes only when a threshold is crossed. For max 30, the thresholds are
            // floor(18.0)=18 and floor(6.0)=6. Going from 20 to 17 turns the effect yellow, and
            // from 7 to 5 turns it red. A single drop from 20 to 5 runs only the yellow branch.
            if (Mathf.FloorToInt((float)this.dtBarrierLifeMax * 0.6f) < this.dtBarrierLife
                && newlife <= Mathf.FloorToInt((float)this.dtBarrierLifeMax * 0.6f))
            {
                this.SetDtBarrierEffect(this.PlayEffect(Monster.Effect.BafoDtBarrierYellow, this.BarrierEffectTransformName, Vector3.zero));
            }
            else if (Mathf.FloorToInt((float)this.dtBarrierLifeMax * 0.2f) < this.dtBarrierLife
                     && newlife <= Mathf.FloorToInt((float)this.dtBarrierLifeMax * 0.2f))
            {
                this.SetDtBarrierEffect(this.PlayEffect(Monster.Effect.BafoDtBarrierRed, this.BarrierEffectTransformName, Vector3.zero));
            }
        }
        else
        {
            // At zero the effect is removed.
            this.SetDtBarrierEffect();
        }

        // The new life is stored last because the threshold checks above compare against the old
        // value.
        this.dtBarrierLife = newlife;
    }

    /// <summary>
    /// DTバリア用のエフェクトを設定する
    /// </summary>
    public void SetDtBarrierEffect(EffectController effect = null)
    {
        // The previous effect is stopped first so that barrier effects do not stack.
        if (this.dtBarrierEffect != null)
        {
            this.StopEffect(this.dtBarrierEffect);
            this.dtBarrierEffect = null;
        }

        if (effect != null)
        {
            // The new effect takes the monster's local scale.
            effect.LocalScale = myTransform.localScale;
        }

        // Passing null leaves no barrier effect.
        this.dtBarrierEffect = effect;
    }

    /// <summary>
    /// ダメージ.
    /// </summary>
    /// <param name="damage">Damage.</param>
    public override int Damage(DamageData damage)
    {
        // Damage with no attacker skips the barrier. This method does not change dtBarrierLife;
        // EvaluateDamageData does.
        if (this.IsDtBarrier && damage.Attacker != null)
        {
            int eventDtBarrierCount = this.GetDtBarrierAttackNum(damage);

            // Damage is zeroed only if the barrier survives this hit. For example, with life 5 and
            // a count of 2, 3 remains, so the damage becomes 0. With a count of 5, 0 remains and
            // the damage goes through.
            if (0 < this.dtBarrierLife - eventDtBarrierCount)
            {
                // 通常時ゼロダメージ
                damage.DamageValue = 0;
                damage.ElementDamageValue = 0;
                damage.IsGuard = true;
            }
        }

        // The possibly zeroed data still passes through the base.
        return base.Damage(damage);
    }

    /// <summary>
    /// ダメージを一号評価する
    /// </summary>
    /// <param name="damage">DamageData.</param>
    protected override int EvaluateDamageData(DamageData damage)
    {
        // The barrier life is actually used up here, in DtBarrier mode only.
        if (this.AiToDtBarrierType && this.IsDtBarrier)
        {
            int eventDtBarrierCount = this.GetDtBarrierAttackNum(damage);

            this.SetDtBarrierLife(eventDtBarrierCount);

            // DTバリア尽きたら怒り状態へ強制移行.
            if (this.IsDtBarrier == false)
            {
                // The charge countdown is cleared so that skill 9 does not also fire later.
                this.SetupChargeAngryTime(0.0f);

                // Enemy skill slot 8 fires once, when the life reaches zero.
                var st = this.GetEnemySkillId(8); // 8 is 特性発動
                this.Skill(st);
            }
        }

        return base.EvaluateDamageData(damage);
    }

    /// <summary>
    /// ステータス異常を評価する
    /// </summary>
    /// <param name="status">StatusData.</param>
    protected override void EvaluateStatusData(StatusData status)
    {
        // The base runs first, so the new status is in place before HaveBadStatus is checked.
        base.EvaluateStatusData(status);

        // A bad status while the DT barrier is up also fires skill 8.
        if (this.AiToDtBarrierType && this.IsDtBarrier && this.HaveBadStatus())
        {
            var st = this.GetEnemySkillId(8); // 8 is 特性発動
            this.Skill(st);
        }
    }

    /// <summary>
    /// スキル怒り状態へ入る直後に呼ばれる.
    /// </summary>
    protected override void OnStartAngry()
    {
        // Anger turns on forced attack mode and scales attack speed by 1.5.
        base.OnStartAngry();

        // モード変更
        this.IsForceAttackMode = true;

        // 攻撃速度UPの係数変更
        this.SetupAttackSpeedRate(1.5f);
    }

    /// <summary>
    /// 怒り時間の経過
    /// </summary>
    public override void OnCoolDownAngry()
    {
        // Reverses OnStartAngry and ends three buff statuses.
        base.OnCoolDownAngry();

        // 強制攻撃モード解除
        this.IsForceAttackMode = false;

        // 攻撃速度UP係数リセット.
        this.ResetAttackSpeedRate();

        this.StatusEnd(Refer.Status.AtkUp);
        this.StatusEnd(Refer.Status.DefUp);
        this.StatusEnd(Refer.Status.SpeedUp);
    }

    /// <summary>
    /// バフ削除演出
    /// </summary>
    public void RemoveBuff()
    {
        // Only an angry monster is cooled down. The barrier buff is then removed, which lets
        // UpdateBarrierTimer start counting again.
        if (this.IsAngry)
        {
            this.OnCoolDownAngry();
        }

        this.StatusEnd(Refer.Status.DamageBarrierOfDefence);
    }

    private void PlayRemoveBuffAction()
    {
        // Builds a state action from a fixed skill path in Normal acting mode.
        var action = new CharacterStateAction(this);
        action.SetupSkillPath(
            "act_12032012",
            Character.ActingActionMode.Normal,
            null
        );
        // The action is pushed into the state context.
        this.StateContext.SetState(action, true);
    }

    /// <summary>
    /// 状態異常を終了.
    /// </summary>
    /// <param name="stId">状態異常ID.</param>
    private void StatusEnd(Refer.Status stId)
    {
        // Does nothing when the status is absent. Otherwise it ends the status and then removes
        // it.
        CharacterStatus st = this.GetStatus(stId);
        if (st != null)
        {
            st.End();
            this.RemoveStatus(stId);
        }
    }

    /// <summary>
    /// 待機のモーションを再生.
    /// </summary>
    public override void PlayMotionIdle()
    {
        // モーションを再生
        if (this.IsAngry)
        {
            // Angry idle uses the ANGRY_RUN motion. Both branches use a cross-fade time of -1.
            this.currentAnimationName = this.GetMotionName((int)Monster.Motion.ANGRY_RUN);
            Motion.CrossFade(this.animation, this.currentAnimationName, -1.0f);
        }
        else
        {
            this.currentAnimationName = this.GetMotionName((int)Monster.DefaultMotionId.Idle);
            Motion.CrossFade(this.animation, this.currentAnimationName, -1.0f);
        }
    }

    /// <summary>
    /// 移動のモーションを再生.
    /// </summary>
    public override void PlayMotionRun()
    {
        // モーションを再生
        if (this.IsAngry)
        {
            // Angry movement uses PEDIGREE_4 instead of the default run motion.
            this.currentAnimationName = this.GetMotionName((int)Monster.Motion.PEDIGREE_4);
            Motion.CrossFade(this.animation, this.currentAnimationName, -1.0f);
        }
        else
        {
            this.currentAnimationName = this.GetMotionName((int)Monster.DefaultMotionId.Run);
            Motion.CrossFade(this.animation, this.currentAnimationName, -1.0f);
        }
    }

    /// <summary>
    /// アクションの終了時に呼ばれる
    /// </summary>
    /// <param name="skill">アクションスキル</param>
    public override void OnActionEnd(ActionSkillTable.Data skill)
    {
        base.OnActionEnd(skill);

        // Hit mode is restored after every action.
        this.SetHitMode(true);

        // The tackle flag is cleared only if it is set.
        if (this.isTackleParameter != null && this.isTackleParameter.Value)
        {
            this.isTackleParameter.Value = false;
        }

        if (this.AiToNormal)
        {
            if (this.isValidBarrierParameter != null)
            {
                // バリアをはるアクション
                if (skill != null && skill.skillId == (int)this.GetEnemySkillId(6))
                {
                    // When the finished action is enemy skill 6, the barrier flag is cleared,
                    // which lets the 20 s barrier timer run again.
                    this.isValidBarrierParameter.Value = false;
                }
            }
        }
        else if (this.AiToDtBarrierType)
        {
            // In DtBarrier mode, the end of any action cancels a pending charge countdown.
            this.SetupChargeAngryTime(0.0f);
        }
    }

    /// <summary>
    /// 素早さUPの対象モーションかどうか.
    /// </summary>
    /// <returns>The speed up.</returns>
    /// <param name="name">名前.</param>
    public override bool IsSpeedUpEnableMotion(string name)
    {
        // A fixed list of motion names that speed up can affect. Any other name returns false.
        if (name == "anm_12032100" || name == "anm_12032101" ||
            name == "anm_12032200_s" || name == "anm_12032200_l" || name == "anm_12032200_2" ||
            name == "anm_12032201" || name == "anm_12032202")
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// モンスターの召喚
    /// </summary>
    /// <param name="count">出現体数.</param>
    private void PopEnemy(int count)
    {
        // Returns early with no template, a non-owner client in sync mode, no owner data or no
        // spawn point.
        if (this.popMonsterData == null)
        {
            return;
        }

        // In sync mode only the room owner spawns, and without sync the monster spawns locally.
        bool isSynchronize = CoopManager.IsSynchronize;
        bool isRoomOwner = isSynchronize && Singleton<CoopManager>.I.IsRoomOwner();

        if (isSynchronize && isRoomOwner == false)
        {
            return;
        }

        var owner = this.baseData as InGameManager.Enemy;

        if (owner == null)
        {
            return;
        }

        QuestGenerateModel.Stage.Enemy ownerData = owner.data;

        if (ownerData == null)
        {
            return;
        }

        // The spawn point is only checked to exist and is not used further.
        var spawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint(ownerData.spawnId);

        if (spawnPoint == null)
        {
            return;
        }

        // Holds a single key, since every copy shares the template's spawnId. SpawnEnemies takes
        // one key and list pair.
        Dictionary<int, List<InGameManager.Enemy>> spawns = new Dictionary<int, List<InGameManager.Enemy>>();

        if (!spawns.ContainsKey(this.popMonsterData.data.spawnId))
        {
            spawns.Add(this.popMonsterData.data.spawnId, new List<InGameManager.Enemy>());
        }

        // 召喚生成
        for (int i = 0; i < count; i++)
        {
            // Each copy is a new Enemy built from the template's param and data, with isItemDroped
            // set to true.
            var e = new InGameManager.Enemy(this.popMonsterData.param, this.popMonsterData.data);
            e.isItemDroped = true;
            spawns[e.data.spawnId].Add(e);
        }

        foreach (KeyValuePair<int, List<InGameManager.Enemy>> spawn in spawns)
        {
            var generateStageObjectIds = Singleton<StageManager>.I.SpawnEnemies(spawn, false, false);
            if (generateStageObjectIds == null)
            {
                continue;
            }

            // The index pairs each generated object with a summon anchor. Objects past the second
            // still get hate but keep their spawn position.
            foreach (var n in generateStageObjectIds.Select((v, i) => new { v, i }))
            {
                var character = Singleton<StageManager>.I.GetStageObject(n.v) as Character;
                if (character == null)
                {
                    continue;
                }

                if (this.TargetObject != null)
                {
                    // Each summon gains hate toward the boss's current target.
                    character.AddHate(this.TargetObject, 0.0f, 1.0f);
                }

                if (this.popPosTransform.Length <= n.i)
                {
                    continue;
                }

                Vector3 popPos = this.popPosTransform[n.i].position;

                // noを基準にして左右に分ける
                if (null != character.characterController)
                {
                    // The mask is built from the stage layers used to check the line from the boss
                    // to the summon.
                    int layerMask = 0;
                    layerMask = layerMask | (1 << LayerMask.NameToLayer("Stage"));
                    layerMask = layerMask | (1 << LayerMask.NameToLayer("StageAction"));
                    layerMask = layerMask | (1 << LayerMask.NameToLayer("StageObject"));
                    layerMask = layerMask | (1 << LayerMask.NameToLayer("BreakableStageObject"));
                    layerMask = layerMask | (1 << LayerMask.NameToLayer("StageCharaHit"));
                    layerMask = layerMask | (1 << LayerMask.NameToLayer("HitStageOnly"));

                    Vector3 distVec = character.myTransform.position - this.myTransform.position;
                    Ray toCharaRay = new Ray(this.myTransform.position, distVec);

                    RaycastHit hit;

                    // The ray goes from the boss to the summon's spawned position. If stage
                    // geometry blocks it, the pop position moves back toward the boss from the hit
                    // point by four controller radii, with y clamped to 0 or above.
                    if (Physics.Raycast(toCharaRay, out hit, distVec.magnitude, layerMask))
                    {
                        Vector3 tmpPopPos = hit.point + distVec.normalized * -1 * (character.characterController.radius * 4);

                        if (tmpPopPos.y < 0)
                        {
                            tmpPopPos.y = 0;
                        }

                        popPos = tmpPopPos;
                    }
                }

                // ここから召喚した敵の位置が地面か障害物の上にいるかをチェック

                Ray upRay = new Ray(popPos, Vector3.down);

                int mask = 0;
                mask = mask | (1 << LayerMask.NameToLayer("Stage"));
                mask = mask | (1 << LayerMask.NameToLayer("StageCharaHit"));

                // With no ground below, or no stage hit in any of the four horizontal directions,
                // the summon is placed at the boss's position.
                if (!Physics.Raycast(upRay, float.PositiveInfinity, mask))
                {
                    popPos = this.myTransform.position;
                }
                // 最後にAIする場所が陸の真下かどうかをチェック
                else if (!Physics.Raycast(new Ray(popPos, Vector3.forward), float.PositiveInfinity, mask)
                         || !Physics.Raycast(new Ray(popPos, Vector3.back), float.PositiveInfinity, mask)
                         || !Physics.Raycast(new Ray(popPos, Vector3.right), float.PositiveInfinity, mask)
                         || !Physics.Raycast(new Ray(popPos, Vector3.left), float.PositiveInfinity, mask))
                {
                    // 置く場所がないので本体の場所に配置
                    popPos = this.myTransform.position;
                }

                // The summon takes the chosen position and the boss's rotation.
                character.myTransform.position = popPos;

                character.myTransform.rotation = this.myTransform.rotation;

                // In sync mode the final position and yaw are broadcast for this stage object.
                if (isSynchronize)
                {
                    var send_data = new Coop_Model_Position();
                    send_data.position = character.myTransform.position;
                    send_data.direction = character.myTransform.rotation.eulerAngles.y;
                    send_data.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(character);
                    Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Position>(send_data, true, null);
                }
            }
        }
    }

    /// <summary>
    /// ステータスエフェクトの親子付け関係を変更する
    /// </summary>
    /// <param name="args">デバッグ用のボタンに登録する際の引数</param>
    private void ChangeStatusEffectParent(object[] args)
    {
        // args[0] must be an int status ID and args[1] a string transform name, or the casts
        // throw.
        int buffId = (int)args[0];
        string parentName = (string)args[1];

        CharacterStatus buff = GetStatus((Refer.Status)buffId);

        if (buff != null)
        {
            Transform newParent = this.SearchTransform(parentName, false);
            if (newParent != null)
            {
                // The buff effect is reparented and reset to zero position, identity rotation and
                // unit scale.
                buff.effect.Parent = newParent;
                buff.effect.LocalPosition = Vector3.zero;
                buff.effect.LocalRotation = Quaternion.identity;
                buff.effect.LocalScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// キャラクタの回転速度をセットする(主に移動先に向かって回転する系の処理に使われる)
    /// </summary>
    /// <param name="speed">回転速度</param>
    public override void SetupRotateSpeed(float speed)
    {
        // Zero and above are used as given, and a negative speed falls back to 10.
        if (0.0f <= speed)
        {
            this.RotateSpeed = speed;
        }
        else
        {
            this.RotateSpeed = 10.0f;
        }
    }
}
