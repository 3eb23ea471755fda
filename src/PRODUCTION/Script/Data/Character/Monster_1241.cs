/*
 * Runs a monster that switches between two attack modes, 0 (Knight) and 1 (Wizard), and keeps a
 * separate defence and table row for each mode. Start finds the stage that holds this enemy's
 * entry. For each mode it builds a Defence from a sibling stage enemy, then applies the starting
 * mode through OnModeChange. The AI reads three parameters that this class writes: AttackMode,
 * IsModeChange and IsAttackField. Update binds them late if needed and runs a countdown that
 * raises IsModeChange. ModeChange enters a mode-change state, and OnModeChange commits the new
 * mode and resets the wait and timer. Damage, knockback, motions, outgoing damage data and
 * GetMonsterData all branch on the current AttackMode.
 */
using System;
using System.Linq;
using UnityEngine;
using AISystem;

/// <summary>
/// The enum value AttackMode is used as an array index into attackDefence and resistDatas, so it
/// must stay 0 or 1 wherever those arrays are read.
/// </summary>
public class Monster_1010 : MiddleMonster
{
    ////////////////////////////////////////////////////////////////////////////////
    /// \!brief
    /// AI:行動ID
    private enum eActionNumType
    {
        /// <summary>
        /// These are action numbers passed to GetEnemySkillId, not modes. GetSkillIdChangeMode maps
        /// the target mode Knight to 5 and the target mode Wizard to 0.
        /// </summary>
        ModeChangeKnightToWizard = 0,
        ModeChangeWizardToKnight = 5,
    }

    ////////////////////////////////////////////////////////////////////////////////
    /// \!brief
    /// AI:行動番号
    private enum eAttackMode
    {
        /// <summary>
        /// These are the integer values stored in AttackMode. Code elsewhere compares AttackMode
        /// with the literals 0 and 1, which stand for Knight and Wizard.
        /// </summary>
        Knight = 0,
        Wizard,
        MAX,
    } //end enum eAttackMode

    public Monster_1010()
    {
    }

    /// <summary>
    /// The setter copies every assignment into the AI's "AttackMode" parameter once it is bound.
    /// Before binding only the field changes, so Start and Update reassign AttackMode = attackMode
    /// right after binding to push the current value.
    /// </summary>
    private int AttackMode
    {
        get { return attackMode; }
        set
        {
            attackMode = value;
            if (attackModeParameter != null)
            {
                attackModeParameter.Value = attackMode;
            }
        }
    }

    private int attackMode;

    /// \!brief
    /// AI:遷移条件
    private AISystem.IntParameter attackModeParameter;

    /// <summary>
    /// Holds one Defence per mode, indexed by AttackMode and filled by SetAttackDefence. An entry
    /// stays null when the matching stage enemy or table row is missing, and then the base defence
    /// is used instead.
    /// </summary>
    private StageObject.Defence[]   attackDefence       = new StageObject.Defence[2];

    /// <summary>
    /// Works like AttackMode but for the AI's "IsModeChange" flag. Update sets it true to request a
    /// switch, and OnModeChange clears it.
    /// </summary>
    private bool    IsModeChange
    {
        get { return isModeChange; }
        set
        {
            isModeChange = value;
            if (isModeChangeParameter != null)
            {
                isModeChangeParameter.Value = isModeChange;
            }
        }
    }

    private bool    isModeChange;

    /// \!brief
    /// AI:遷移条件
    private AISystem.BoolParameter  isModeChangeParameter;

    /// \!brief
    /// AI:遷移条件
    private AISystem.BoolParameter  isAttackField;

    /// <summary>
    /// OnModeChange resets this to attackWaitMax (10), and AddAttackWait adds to it. While it is 0
    /// or less, Update requests a mode change at once without waiting for the timer.
    /// </summary>
    private int             attackWait          = 0;

    private readonly int    attackWaitMax       = 10;

    /// <summary>
    /// These are the bounds for the random countdown picked in OnModeChange. For example, a draw of
    /// 20 means IsModeChange turns true once 20 units of DeltaTime3D have passed with a target
    /// present.
    /// </summary>
    private float           attackModeTimeRangeMin = 15.0f;

    private float           attackModeTimeRangeMax = 30.0f;

    private float           attackModeTime      = 0.0f;

    /// <summary>
    /// Stores the attacker position of the last evaluated hit. Escape flees from this point when
    /// there is no target.
    /// </summary>
    private Vector3         lastDamagePosition  = Vector3.zero;

    /// <summary>
    /// Holds the table row used for each mode, filled only when SetAttackDefence succeeds.
    /// GetMonsterData returns the row for the current mode.
    /// </summary>
    private MonsterTable.Data[]   resistDatas  = new MonsterTable.Data[2];

    protected override void Start()
    {
        base.Start();
        var ai = controller as EnemyAIController;
        if ((null != ai) && (null != ai.aiRuntimeController))
        {
            // The binding follows the same steps as the late binding in Update. Reassigning each
            // property pushes the field's current value into the freshly bound parameter.
            attackModeParameter = (IntParameter)ai.aiRuntimeController.controller.GetParameter("AttackMode");
            AttackMode          = attackMode;

            isModeChangeParameter = (BoolParameter)ai.aiRuntimeController.controller.GetParameter("IsModeChange");
            IsModeChange          = isModeChange;

            isAttackField = (BoolParameter)ai.aiRuntimeController.controller.GetParameter("IsAttackField");

            if (isAttackField != null)
            {
                isAttackField.Value = false;
            }
        }

        // Without the owning stage, the sibling entries that give the per-mode defence can't be
        // found, so the monster dies at once.
        InGameManager.Stage   stage   = null;
        foreach (var kv in Singleton<InGameManager>.I.stages)
        {
            if (kv.Value.enemies.Contains(this.stageEnemyData))
            {
                stage = kv.Value;
                break;
            }
        }

        if (stage == null)
        {
            Death();
            return;
        }

        // Mode ii reads the entry in the same group with clusterId + ii + 1. For example,
        // clusterId 10 uses 11 for mode 0 and 12 for mode 1.
        for (int ii = 0; ii < 2; ++ii)
        {
            attackDefence[ii] = SetAttackDefence(stage, stageEnemyData.data.group, stageEnemyData.data.clusterId + (ii + 1), ii);
        }

        // val2 chooses the starting mode only if it is a defined eAttackMode value. Otherwise the
        // field keeps its current value, which is 0 unless set elsewhere.
        if (stageEnemyData != null && Enum.IsDefined(typeof(eAttackMode), stageEnemyData.data.val2))
        {
            AttackMode = stageEnemyData.data.val2;
        }

        // OnModeChange is called even if the mode did not change, so the wait, timer, flags and
        // barrier effect get set up for the starting mode.
        OnModeChange(AttackMode);
    }

    /// <summary>
    /// Builds a Defence for one mode and returns null if no matching stage enemy or table row
    /// exists. It records the table row in resistDatas[mode] only when it succeeds.
    /// </summary>
    protected     StageObject.Defence SetAttackDefence(InGameManager.Stage stageData, int group, int clusterId, int mode)
    {
        StageObject.Defence defence = null;

        // Only entries in the given group and cluster with appear == 6 qualify.
        InGameManager.Enemy  stageEnemyData = stageData.enemies.Find(o => { return o.data.group == group && o.data.clusterId == clusterId && o.data.appear == 6; });
        if (stageEnemyData == null)
        {
            return (defence);
        }

        MonsterTable.Data monsterData = MonsterTable.Datas[(int)stageEnemyData.param.monsterId];
        if (monsterData == null)
        {
            return (defence);
        }

        // The weapon and element block values come from the sibling's table row. The defence
        // value, element-invalid flags, ailment blocks and debuff blocks are copied from this
        // monster's own defence.
        defence      = new StageObject.Defence();
        defence.defencer           = this.defence.defencer;
        defence.DefenseValue       = this.defence.DefenseValue;
        defence.WeaponAttributeBlock.SlashBlock                = monsterData.slashBlock;
        defence.WeaponAttributeBlock.BeatBlock                 = monsterData.beatBlock;
        defence.WeaponAttributeBlock.StabBlock                 = monsterData.stabBlock;
        defence.WeaponAttributeBlock.MagicBlock                = monsterData.magicBlock;
        defence.WeaponAttributeBlock.MonsterBlock              = monsterData.monsterBlock;
        defence.AttributeBlock.FireBlock                       = monsterData.fireBlock;
        defence.AttributeBlock.WaterBlock                      = monsterData.waterBlock;
        defence.AttributeBlock.ThunderBlock                    = monsterData.thunderBlock;
        defence.AttributeBlock.DarkBlock                       = monsterData.darkBlock;
        defence.AttributeBlock.LightBlock                      = monsterData.lightBlock;
        defence.ElementInvalid.IsFireInvalid                   = this.defence.ElementInvalid.IsFireInvalid;
        defence.ElementInvalid.IsWaterInvalid                  = this.defence.ElementInvalid.IsWaterInvalid;
        defence.ElementInvalid.IsThunderInvalid                = this.defence.ElementInvalid.IsThunderInvalid;
        defence.StatusAilmentsBlock.Copy(this.defence.StatusAilmentsBlock);
        defence.StatusDebuffBlock.atkDown                      = this.defence.StatusDebuffBlock.atkDown;
        defence.StatusDebuffBlock.defDown                      = this.defence.StatusDebuffBlock.defDown;
        defence.StatusDebuffBlock.allElementDown               = this.defence.StatusDebuffBlock.allElementDown;
        defence.StatusDebuffBlock.sprDown                      = this.defence.StatusDebuffBlock.sprDown;
        defence.StatusDebuffBlock.allStatusDown                = this.defence.StatusDebuffBlock.allStatusDown;
        defence.StatusDebuffBlock.paramDown                    = this.defence.StatusDebuffBlock.paramDown;
        defence.StatusDebuffBlock.weakBlockDown                = this.defence.StatusDebuffBlock.weakBlockDown;

        // The copied defencer is overwritten here, so the result names this monster as its
        // defencer.
        defence.defencer           = this;

        resistDatas[mode] = monsterData;

        return (defence);
    }

    /// <summary>
    /// Shadow points are searched only while the list is empty. Later calls reuse the same list.
    /// </summary>
    protected override void SetupShadow()
    {
        if (this.shadows.Count <= 0)
        {
            string[] terms =
            {
                "Foot_R",
                "Foot_L",
                "Spine",
                "Hand_L",
                "Hand_R",
            };

            SearchShadows(terms, myTransform, ref shadows);
        }

        base.SetupShadow(0.5f, false, false);
    }

    protected override void Update()
    {
        base.Update();
        var ai = controller as EnemyAIController;
        // If the AI runtime was not ready during Start, the parameters are bound on the first
        // Update where it is. The current values are pushed and the monster goes idle.
        if ((null != ai) && (null != ai.aiRuntimeController) && (null == attackModeParameter))
        {
            attackModeParameter = (IntParameter)ai.aiRuntimeController.controller.GetParameter("AttackMode");
            AttackMode          = attackMode;

            isModeChangeParameter = (BoolParameter)ai.aiRuntimeController.controller.GetParameter("IsModeChange");
            IsModeChange          = isModeChange;

            isAttackField = (BoolParameter)ai.aiRuntimeController.controller.GetParameter("IsAttackField");

            if (isAttackField != null)
            {
                isAttackField.Value = false;
            }

            Idle();
        }

        // While no switch is pending, a used-up attackWait requests one immediately. Otherwise the
        // timer counts down only while a target exists. The flag stays true until OnModeChange
        // clears it.
        if (IsModeChange == false)
        {
            if (attackWait <= 0)
            {
                IsModeChange = true;
            }
            else if (TargetObject != null)
            {
                attackModeTime -= Singleton<TimeManager>.I.DeltaTime3D;
                if (attackModeTime <= 0.0f)
                {
                    IsModeChange = true;
                }
            }
        }
    }

    protected override DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack)
    {
        // Falls back to the base damage data when there is no defence for the current mode,
        // including any mode outside 0..1.
        if (attackDefence == null || AttackMode < 0 || attackDefence.Count() <= AttackMode || attackDefence[AttackMode] == null)
        {
            return (base.CreateDamageData(hitObj, ac, isBackAttack));
        }

        // Builds the outgoing damage from the per-mode Defence instead of the base one.
        DamageData  arg = ac.CreateDamageData(attackDefence[AttackMode], isBackAttack);
        arg.HitObjName  = hitObj.name;

        return (arg);
    }

    /// <summary>
    /// In mode 0, unless TimeStop is active, a hit becomes a zero-damage guard when the attacker is
    /// null, inactive, or more than 4 units away horizontally. The check compares the squared
    /// distance with 16. For example, an offset of (3,3) gives 18, so the hit is guarded.
    /// </summary>
    public override int Damage(DamageData damage)
    {
        if (AttackMode == 0)
        {
            if (!IsStatusActive(Refer.Status.TimeStop))
            {
                bool    isImpossible    = false;
                if (damage.Attacker == null)
                {
                    isImpossible    = true;
                }
                else
                {
                    if (!damage.Attacker.gameObject.activeInHierarchy)
                    {
                        isImpossible    = true;
                    }

                    Vector3 attackerPos = damage.Attacker.GetCenterPosition();
                    // Height is ignored, so an attacker directly above or below counts as being at
                    // distance 0.
                    float   distSq      = Util.SqrMagnitudeIgnoreHeight(attackerPos, myTransform.position);
                    const float checkDist   = 4.0f;
                    if ((checkDist * checkDist) < distSq)
                    {
                        isImpossible    = true;
                    }
                }

                if (isImpossible)
                {
                    damage.IsGuard          = true;
                    damage.DamageValue      = 0;
                    damage.ElementDamageValue   = 0;
                }
            }
        }

        return (base.Damage(damage));
    }

    protected override int EvaluateDamageData(DamageData damage)
    {
        // Records where the attacker stood before base evaluation, for later use by Escape.
        lastDamagePosition  = damage.AttackerPosition;
        return (base.EvaluateDamageData(damage));
    }

    protected override void EvaluateStatusData(StatusData status)
    {
        base.EvaluateStatusData(status);

        // After the status is evaluated, AttackInsideField is removed if the monster has any bad
        // status or is in TimeStop.
        var attackStatus    = GetStatus(Refer.Status.AttackInsideField);
        if (attackStatus != null)
        {
            if (HaveBadStatus() || IsStatusActive(Refer.Status.TimeStop))
            {
                RemoveStatus(Refer.Status.AttackInsideField);
            }
        }
    }

    public override void Death()
    {
        // Clears the field status and the barrier effect so neither outlives the monster.
        RemoveStatus(Refer.Status.AttackInsideField);
        StopEffect(Monster.Effect.MagicKnightLongRangeBarrier);
        base.Death();
    }

    private void AddAttackWait(int add)
    {
        attackWait  += add;
    }

    /// <summary>
    /// Takes the target mode and returns a skill. Target 0 uses action 5, target 1 uses action 0,
    /// and any other mode returns 0, which ModeChange treats as no skill.
    /// </summary>
    private int GetSkillIdChangeMode(int attackMode)
    {
        switch((eAttackMode)attackMode)
        {
        case eAttackMode.Knight: return (this.GetEnemySkillId((int)eActionNumType.ModeChangeWizardToKnight));
        case eAttackMode.Wizard: return (this.GetEnemySkillId((int)eActionNumType.ModeChangeKnightToWizard));
        default: return (0);
        }
    }

    /// <summary>
    /// Leaves AttackMode untouched. It only starts MonsterStateModeChange with the target mode and
    /// skill. Nothing happens when the mode is already active or the skill id is 0 or less.
    /// </summary>
    public void ModeChange(int mode)
    {
        if (AttackMode == mode)  //! 同じだったら何もしない.
        {
            return;
        }

        int skillId = GetSkillIdChangeMode(mode);
        if (skillId <= 0)
        {
            return;
        }

        MonsterStateModeChange  state   = new MonsterStateModeChange(this);
        state.Setup(mode, skillId);
        this.StateContext.SetState(state);
    }

    /// <summary>
    /// Removes the field status and stops the barrier before the switch, whatever the target mode.
    /// </summary>
    public override void OnPreModeChange(int id)
    {
        RemoveStatus(Refer.Status.AttackInsideField);
        StopEffect(Monster.Effect.MagicKnightLongRangeBarrier);
    }

    /// <summary>
    /// Ignored once dead. Otherwise it commits the mode, clears the pending request, sets
    /// attackWait to 10 and draws a timer between 15 and 30.
    /// </summary>
    public override void OnModeChange(int id)
    {
        if (IsDead())
        {
            return;
        }

        AttackMode              = id;
        IsModeChange            = false;
        attackWait              = attackWaitMax;
        attackModeTime          = UnityEngine.Random.Range(attackModeTimeRangeMin, attackModeTimeRangeMax);

        statusAilments.ResetHarding(Refer.Status.KnockBack);

        // Mode 1 sets IsAttackField true. Mode 0 leaves it as is and recreates the barrier effect
        // instead.
        if (AttackMode == 1)
        {
            if (isAttackField != null)
            {
                isAttackField.Value = true;
            }
        }

        switch ((eAttackMode)AttackMode)
        {
        case eAttackMode.Knight:
            CreateLongRangeBarrier();
            break;
        case eAttackMode.Wizard:
            if (isAttackField != null)
            {
                isAttackField.Value = true;
            }
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// Reuses a move state that is already running. Otherwise it moves directly away from the
    /// target, or from lastDamagePosition, by the current distance capped at 6, then goes idle on
    /// arrival. For example, a target 4 units east gives a destination 4 units west, and a target
    /// 10 units away gives 6.
    /// </summary>
    protected virtual CharacterStateMoveToTargetPaths     Escape(float speedRate)
    {
        CharacterStateMoveToTargetPaths state = this.StateContext.CurrentState as CharacterStateMoveToTargetPaths;
        if (state != null)
        {
            return (state);
        }
        
        state   = new CharacterStateMoveToTargetPaths(this);
        Vector3 center  = Vector3.zero;
        if (null == TargetObject)
        {
            center      =lastDamagePosition;
        }
        else
        {
            center      = TargetObject.myTransform.position;
        }

        const float maxDistance = 6.0f;
        float       dist        = Vector3.Distance(center, myTransform.position);
        if (maxDistance < dist)
        {
            dist    = maxDistance;
        }

        // Mirrors the threat's direction through this position. If the two positions coincide,
        // normalized gives zero, so the target is the current position.
        Vector3 target  = myTransform.position - (center - myTransform.position).normalized * dist;

        // 目的地と自分の位置から射線
        var diff = target - myTransform.position;
        var ray = new Ray(myTransform.position, diff);
        // 確認する距離は両間の距離
        var distance = diff.magnitude;
        // ヒットした際はその場所へ
        RaycastHit hit;
        // If the physics ray hits anything before the destination, the hit point becomes the new
        // destination.
        if (Physics.Raycast(ray, out hit, distance))
        {
            target   = hit.point;
        }

        state.SpeedRate         = speedRate;
        state.LookTarget        = true;
        state.paths.Add(target);
        state.onComplete        = () =>
        {
            Idle();
        };

        this.StateContext.SetState(state);

        return (state);
    }

    private void CreateLongRangeBarrier()
    {
        // Stops any running barrier first, so repeated entries into mode 0 don't stack effects.
        StopEffect(Monster.Effect.MagicKnightLongRangeBarrier);
        EffectController effect     = PlayEffect(Monster.Effect.MagicKnightLongRangeBarrier, string.Empty, Vector3.zero);
        if (effect == null)
        {
            return;
        }

        effect.LocalScale   = myTransform.localScale;
        effect.PlayDefault();
    }

    /// <summary>
    /// Mode 0 can't be knocked back.
    /// </summary>
    protected     override bool CanKnockBack()
    {
        if (AttackMode == 0)
        {
            return (false);
        }

        return (base.CanKnockBack());
    }

    private void SetStateCautionIdle()
    {
        MonsterStateCautionIdle state   = new MonsterStateCautionIdle(this, 0.5f, 2.5f);
        this.StateContext.SetState(state);
    }

    public override void PlayMotionIdle()
    {
        // Mode 0 uses the standard motion, and every other mode uses the v10...W variant. The same
        // rule applies to damage, stun and death.
        currentAnimationName    = GetMotionName((AttackMode == 0) ? (int)CharacterMotion.Idle : (int)CharacterMotion.v10IdleW);
        Motion.CrossFade(animation, currentAnimationName);
    }

    public override void PlayMotionWalk()
    {
        // Mode 1 stays in place visually, and PlayMotionRun routes here too.
        if (AttackMode == 1)
        {
            PlayMotionIdle();
        }
        else
        {
            base.PlayMotionWalk();
        }
    }

    public override void PlayWalkStealthily(bool isRight)
    {
        PlayMotionIdle();
    }

    public override void PlayMotionRun()
    {
        PlayMotionWalk();
    }

    public override void PlayMotionDamage()
    {
        currentAnimationName    = GetMotionName((AttackMode == 0) ? (int)CharacterMotion.Knock : (int)CharacterMotion.v10KnockW);
        animation.CrossFade(currentAnimationName);
    }

    public override void PlayMotionIdleStun()
    {
        currentAnimationName    = GetMotionName((AttackMode == 0) ? (int)CharacterMotion.Stun : (int)CharacterMotion.v10StunW);
        Motion.CrossFade(animation, currentAnimationName);
    }

    public override void PlayMotionDie()
    {
        currentAnimationName    = GetMotionName((AttackMode == 0) ? (int)CharacterMotion.Die : (int)CharacterMotion.v10DieW);
        Motion.CrossFade(animation, currentAnimationName);
    }

    public override MonsterTable.Data   GetMonsterData()
    {
        // Returns the table row for the active mode so resist values follow the mode. It falls
        // back to the base data if that mode's row was never filled.
        if (resistDatas[AttackMode] == null)
        {
            return (base.GetMonsterData());
        }

        return (resistDatas[AttackMode]);
    }

    protected override void UpdateParameter()
    {
        base.UpdateParameter();

        // SetAttackDefence copied DefenseValue only once, so each update syncs the active mode's
        // defence with the base value.
        if (attackDefence != null && AttackMode >= 0 && attackDefence.Count() > AttackMode && attackDefence[AttackMode] != null)
        {
            attackDefence[AttackMode].DefenseValue = defence.DefenseValue;
        }
    }
} //end class Monster_1010
