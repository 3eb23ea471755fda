/*
 * Turns high-level commands such as targeting, moving, idling, guarding, skills and action-path
 * playback into new state objects handed to StateContext.SetState, which replaces the character's
 * current behaviour. Many motion and event methods are empty virtual hooks for subclasses to fill.
 * The helpers taking object[] unpack their arguments and forward them to the current
 * CharacterStateAction, and do nothing when the character is in any other state. OnActionEnd
 * clears the per-action flags, pending statuses and timers that those helpers and states set.
 * Target changes are broadcast to coop peers only by the original instance, and death completion
 * runs the depop callback, records the death time and plays the death effects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Character : StageObject
{
    /// <summary>
    /// Only an original or standalone instance changes its target locally; a puppet skips the
    /// assignment. Broadcasting needs three things at once: coop synchronization, this instance
    /// being the original, and a target that passes the sync check.
    /// </summary>
    public void SetTargetObject(StageObject target)
    {
        if( IsOriginal || IsStandalone )
        {
            SetTargetObjectImpl( target );
        }

        // The sync check runs for every caller, but its result matters only for broadcasting. With
        // the base rule, a null or standalone target returns false, so clearing the target is
        // never broadcast.
        bool synchronized = SetTargetObjectWithCheckSyncTarget( target );

        if( CoopManager.IsSynchronize && IsOriginal )
        {
            if( synchronized )
            {
                // The packet carries the stage object ids of both the new target and this
                // character, so a peer can find the matching pair on its side.
                Coop_Model_Target param = new Coop_Model_Target();
                param.TargetObjectId = Singleton<StageManager>.I.GetStageObjectId( target );
                param.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( this );
                Singleton<CoopManager>.I.SendInGameEventPacketBroadcast( param );
            }
        }
    }

    /// <summary>
    /// Base rule: sync a target only if it exists and is not standalone. Subclasses may widen or
    /// narrow this.
    /// </summary>
    protected virtual bool SetTargetObjectWithCheckSyncTarget(StageObject target)
    {
        return target != null && target.IsStandalone == false;
    }

    protected virtual void SetTargetObjectImpl( StageObject target )
    {
        // The previous target is captured before assignment so the code can tell whether the
        // target actually changed.
        StageObject prevTarget = TargetObject;

        TargetObject = target;

        // Assigning the same target again, or clearing it to null, leaves the sensor area
        // untouched. The cleanup runs only when the target changes to a different non-null object.
        if( TargetObject == prevTarget )
        {
            return;
        }

        if ( TargetObject == null )
        {
            return;
        }

        CleanupSensorArea();
    }

    /// <summary>
    /// A dead character returns null and keeps its current state. Otherwise a fresh
    /// move-to-position state replaces whatever is running and is sent with the sync flag set.
    /// </summary>
    public virtual CharacterStateMoveToPos MovePos(Vector3 targetPosition, bool use_path_find = true, bool forcedRun = false)
    {
        if (IsDead())
        {
            return null;
        }

        CharacterStateMoveToPos state = new CharacterStateMoveToPos(this);
        state.goalPosition = targetPosition;
        state.IsUsePathFinding = use_path_find;
        state.IsForcedRun = forcedRun;
        StateContext.SetState(state, true);

        return state;
    }

    /// <summary>
    /// 通常のIdle
    /// </summary>
    public virtual void Idle(bool isSkillWaitingMode = false)
    {        
        CharacterStateIdle state = new CharacterStateIdle(this);
        state.Setup(isSkillWaitingMode);
        // Unlike the move states, which always pass true, idle transitions use
        // m_isRequiredSyncIdle as the sync flag, so whether idles are synchronized is decided per
        // character.
        StateContext.SetState(state, m_isRequiredSyncIdle);
    }

    /// <summary>
    /// Actionからの移行で使用するIdle
    /// </summary>
    /// <param name="skillId">Skill identifier.</param>
    /// <param name="actionTimer">Action timer.</param>
    public virtual void IdleFromAction(int skillId, float actionTimer, bool isSkillWaiting = false)
    {
        CharacterStateIdle state = new CharacterStateIdle(this);
        state.Setup(isSkillWaiting);
        // The skill id and action timer of the action being left are stored on the new idle state
        // before it is installed.
        state.PrevSkillId = skillId;
        state.PrevActionTime = actionTimer;
        StateContext.SetState(state, m_isRequiredSyncIdle);
    }

    public virtual void Move()
    {
    }

    /// <summary>
    /// コントローラのリーダーキャラクターに近づいていく
    /// </summary>
    public virtual void MoveToLeader()
    {
        // Nothing happens when there is no controller or no leader, so the current state keeps
        // running.
        if(controller != null && controller.GetLeaderCharacter() != null)
        {
            MovePos(controller.GetLeaderCharacter().myTransform.position, true, false);
        }
    }

    /// <summary>
    /// 狙っているターゲットに近づく（戦闘とかに使用する）
    /// ロールもできる
    /// </summary>
    public virtual void MoveToAimPosition(float rollingThreshold)
    {
        // The base version ignores rollingThreshold and simply follows the leader; subclasses
        // override this for real aiming.
        MoveToLeader();
    }

    /// <summary>
    /// AIターゲットポジションまでの距離を返す
    /// </summary>
    public virtual float GetAITargetPositionDistance(bool isIgnoreEscape)
    {
        return 0f;
    }

    /// <summary>
    /// ターゲットの方を向く。
    /// </summary>
    public void LookupTarget()
    {
        if (null == TargetObject)
        {
            return;
        }

        // Zeroing y keeps the facing purely horizontal. For example, a target 3 units higher and 4
        // ahead gives diff (0,0,4), a pure yaw toward it. This variant only sets TargetRotate and
        // leaves the transform's rotation as it is.
        Vector3 diff = GetTargetPosition() - myTransform.position;
        diff.y = 0f;
        TargetRotate = Util.LookRotation(diff);
    }

    public void FoceLookupTarget()
    {
        if (null == TargetObject)
        {
            return;
        }

        // Same horizontal direction as LookupTarget, but this version also writes the transform's
        // rotation at once instead of only setting TargetRotate.
        Vector3 diff = GetTargetPosition() - myTransform.position;
        diff.y = 0f;
        Quaternion rot = Util.LookRotation(diff);
        myTransform.rotation = TargetRotate = rot;
    }

    public void LookUpFookShotTarget()
    {
        // On a synchronized puppet, FookTarget is searched for locally, within radius 6 and a 120
        // degree cone. Everywhere else the already assigned FookTarget is used.
        if (CoopManager.IsSynchronize && IsPuppet)
        {
            FookTarget = GetNearestFookShotTarget(6, 120);
        }

        // Without a hook-shot target, the character falls back to snapping toward its regular
        // target.
        if (FookTarget == null)
        {
            FoceLookupTarget();
            return;
        }

        // Setting y to the character's own height before subtracting makes the vertical difference
        // zero, so the rotation stays level with the ground.
        Vector3 diff = FookTarget.GetWeakPointTransform().position;
        diff.y = myTransform.position.y;
        diff -= myTransform.position;
        Quaternion rot = Util.LookRotation(diff);
        myTransform.rotation = TargetRotate = rot;
    }

    /// <summary>
    /// ターゲットのほうに近づいて行く（戦闘）
    /// </summary>
    public virtual CharacterStateMoveToTarget MoveToTarget()
    {
        // Combat approach: path finding on, forced run off.
        return MoveToTarget(true, false);
    }

    /// <summary>
    /// ターゲットのほうに走って近づいて行く（移動時）
    /// </summary>
    public CharacterStateMoveToTarget RunToTarget()
    {
        // Same approach, but with forced run on.
        return MoveToTarget(true, true);
    }

    public virtual void RollToTargetDirection(float threshold)
    {
    }

    /// <summary>
    /// Valid only when the direction is at least threshold long and a character capsule cast along
    /// it hits nothing on the masked layers. For example, with threshold 2 and a direction of
    /// length 1.5, the result is false whatever the cast finds.
    /// </summary>
    public virtual bool CanRollingForAI(Vector3 direction, float threshold)
    {
        bool isValid = true;

        isValid &= direction.magnitude >= threshold;

        //GroundCheck
        //Stage/StageObject/CharaHit
        //HitAreaはたぶん取らないので、ここででこの楽ちんな方法が使えるぜ
        int layerMask = 1 << LayerMask.NameToLayer("Stage");
        layerMask |= 1 << LayerMask.NameToLayer("StageObject");
        layerMask |= 1 << LayerMask.NameToLayer("StageCharaHit");
        // After inversion, the mask includes every layer except Stage, StageObject and
        // StageCharaHit, so only other layers can block the roll.
        layerMask = ~layerMask;
        
        RaycastHit hit;

        // The bool &= operator does not short-circuit, so the capsule cast runs even when the
        // length test has already failed.
        isValid &= 
            ! (
                //rigidbodyだとうまく判定取れないので、直接呼ぼう
                Util.CapsuleCastForCharacter(this, direction, direction.magnitude, layerMask, out hit)
              );

        return isValid;
    }

    /// <summary>
    /// ターゲットのほうに近づいて行く（戦闘）
    /// </summary>
    public virtual CharacterStateMoveToTarget MoveToTarget(bool use_path_find, bool forcedRun)
    {	
        // Dead or time-stopped characters get null and no state change.
        if (IsDead())
        {
            return null;
        }

        if (IsStatusActive(Refer.Status.TimeStop))
        {
            return null;
        }

        // When already moving to the target with path finding requested, the running state is
        // returned as is, and forcedRun is not applied to it. Without path finding, a fresh state
        // always replaces it.
        if (StateContext.CurrentState.GetID() == CharacterState.ID.MoveToTarget)
        {
            if (use_path_find)
            {
                return (CharacterStateMoveToTarget)StateContext.CurrentState;
            }
        }

        CharacterStateMoveToTarget state = new CharacterStateMoveToTarget(this);
        state.IsUsePathFinding = use_path_find;
        state.IsForcedRun = forcedRun;
        StateContext.SetState(state, true);

        return state;
    }

    /// <summary>
    /// Same gating as the two-argument overload. In the reuse case, the passed stopDistance is not
    /// applied to the returned existing state.
    /// </summary>
    public virtual CharacterStateMoveToTarget MoveToTarget(bool use_path_find, bool forcedRun, float stopDistance)
    {	
        if (IsDead())
        {
            return null;
        }

        if (IsStatusActive(Refer.Status.TimeStop))
        {
            return null;
        }

        if (StateContext.CurrentState.GetID() == CharacterState.ID.MoveToTarget)
        {
            if (use_path_find)
            {
                return (CharacterStateMoveToTarget)StateContext.CurrentState;
            }
        }
        
        CharacterStateMoveToTarget state = new CharacterStateMoveToTarget(this);
        state.IsUsePathFinding = use_path_find;
        state.IsForcedRun = forcedRun;
        state.StopDistance = stopDistance;
        StateContext.SetState(state, true);

        return state;
    }

    /// <summary>
    /// Restarts the approach by copying path finding, forced run and stop distance from prevState
    /// into a new state. It skips the dead, time-stop and reuse checks, and prevState must not be
    /// null.
    /// </summary>
    public CharacterStateMoveToTarget MoveToTargetForced(CharacterStateMoveToTarget prevState)
    {
        CharacterStateMoveToTarget state = new CharacterStateMoveToTarget(this);
        state.IsUsePathFinding = prevState.IsUsePathFinding;
        state.IsForcedRun = prevState.IsForcedRun;
        state.StopDistance = prevState.StopDistance;
        StateContext.SetState(state, true);
        
        return state;
    }

    /// <summary>
    /// Moves to a list of goals that is passed in
    /// The agent goes to the last one in the list, and then stops
    /// </summary>
    public virtual CharacterStateMoveToTargetPaths MoveToTargetPaths(List<Vector3> paths)
    {
        // If a paths state is already running, it is returned and the new paths list is ignored.
        if (StateContext.CurrentState is CharacterStateMoveToTargetPaths)
        {
            return StateContext.CurrentState as CharacterStateMoveToTargetPaths;
        }

        CharacterStateMoveToTargetPaths state = new CharacterStateMoveToTargetPaths(this);

        // Each point is copied into the state's own list, so later changes to the caller's list do
        // not affect it. A null list throws here.
        foreach (Vector3 path in paths) {
            state.paths.Add(path);	
        }

        StateContext.SetState(state, true);

        return state;
    }

    public virtual CharacterStateMoveTurning MoveTurning()
    {
        CharacterStateMoveTurning state = new CharacterStateMoveTurning(this);
        StateContext.SetState(state, true);
        return state;
    }

    public virtual CharacterStateMoveBack MoveBack()
    {
        CharacterStateMoveBack state = new CharacterStateMoveBack(this);
        StateContext.SetState(state, true);
        return state;
    }

    public virtual void StepIn(Vector3 dir)
    {
    }

    public int GetPlayingSkillId()
    {
        int returnSkillId = -1;
        // Returns -1 when there is no state context, no current state, or the current state is not
        // an Action.
        if (StateContext != null && StateContext.CurrentState != null && StateContext.CurrentState.GetID() == CharacterState.ID.Action)
        {
            CharacterStateAction state = StateContext.CurrentState as CharacterStateAction;
            returnSkillId = state.SkillId;
        }

        return returnSkillId;
    }


    public virtual CharacterStateAction Skill(int skillId)
    {
        // An attackId of -1 is passed when no specific attack is chosen.
        return Skill(skillId, -1);
    }

    public virtual CharacterStateAction Skill(int skillId, bool isNoDamage)
    {
        // The base version ignores isNoDamage and behaves exactly like Skill(skillId).
        return Skill(skillId);
    }

    public virtual CharacterStateAction Skill(int skillId, int attackId)
    {
        // An invalid skill returns null and leaves the current state untouched.
        if (!IsValidSkill(skillId))
        {
            return null;
        }

        CharacterStateAction state = new CharacterStateAction(this);
        state.Setup(skillId, attackId);
        StateContext.SetState(state, true);
        return state;
    }

    public virtual void SetupAttackFlash(Refer.ActionSkillCategory skillCategory, int skillId)
    {
        // NonAlert skills show no flash and do not advance totalAttackCount.
        if (skillCategory == Refer.ActionSkillCategory.NonAlert)
        {
            return;
        }

        // Any running flash tween, warning effect or blink coroutine is stopped first, so a new
        // attack never overlaps the previous warning. The coroutine is started by name, which is
        // what lets StopCoroutine with a string halt it.
        iTween.StopByName(gameObject, "HitFlash");
        StopEffect(EffectManager.Effect.AlwaysHitAttackWarning);
        StopCoroutine("UpdateAlwaysHitAttackColor");
        if (skillCategory == Refer.ActionSkillCategory.ThrowAttack)
        {
            EffectController ec = PlayEffect(EffectManager.Effect.AlwaysHitAttackWarning, name, Vector3.zero);
            if (null != ec && null != characterController)
            {
                // The warning ring is flat (y scale 0) with a diameter of four radii. For example,
                // radius 0.5 gives scale (2,0,2). It is only resized when both the effect and
                // characterController exist, but the blink coroutine starts either way.
                float diameter = GetRadius() * 4f;
                ec.LocalScale = new Vector3(diameter, 0f, diameter);
                ec.isDependScale = false;
                ec.isDependRotation = false;
            }
            StartCoroutine("UpdateAlwaysHitAttackColor");
        }
        else
        {
            // The add color jumps to attackFlashColor. The tween then drives a value from 1 to 0
            // over 0.5 s with easeInQuad, and OnUpdateAttackColor fades the color back to black.
            SetAddColor(attackFlashColor);
            iTween.ValueTo(gameObject, iTween.Hash(
                "id", "attack" + totalAttackCount.ToString(),
                "name", "AttackFlash",
                "from", 1.0f,
                "to", 0.0f,
                "time", 0.5f,
                "easetype", iTween.EaseType.easeInQuad,
                "onupdate", "OnUpdateAttackColor"
            ));
        }
        // The count makes each tween id unique, and it wraps to 0 on reaching int.MaxValue so the
        // increment cannot overflow.
        totalAttackCount++;
        if (totalAttackCount >= int.MaxValue)
        {
            totalAttackCount = 0;
        }
    }

    /// <summary>
    /// Runs four blink cycles, each with two phases of about 0.1 s. Each step adds
    /// Time.fixedDeltaTime to the phase timer while waiting 0.02 s, so the number of steps depends
    /// on fixedDeltaTime. It finishes by restoring a white multiply color and a black add color.
    /// </summary>
    IEnumerator UpdateAlwaysHitAttackColor()
    {
        SetAddColor(Color.red);
        for (int loop = 0; loop < 4; ++loop)
        {
            //0.1秒で点滅
            float time = 0;
            while (0.1f > time)
            {
                time += Time.fixedDeltaTime;
                SetMulColor(Color.Lerp(Color.white, alwaysHitAttackFlashMulColor, 0.1f/time));
                yield return new WaitForSeconds(0.02f);
            }
            //0.1秒で戻る
            time = 0;
            while (0.1f > time)
            {
                time += Time.fixedDeltaTime;
                SetMulColor(Color.Lerp(alwaysHitAttackFlashMulColor, Color.white, 0.1f/time));
                yield return new WaitForSeconds(0.02f);
            }
        }
        SetMulColor(Color.white);
        SetAddColor(Color.black);
    }

    void OnUpdateAttackColor(float value)
    {
        // Called by the attack-flash tween with a value falling from 1 to 0, which fades the add
        // color from attackFlashColor down to black.
        SetAddColor(Color.Lerp(Color.black, attackFlashColor, value));
    }

    //json無視で再生
    //skillIdじゃないので注意
    //プレイヤーキャラのアイドル変更とかで使う
    //controllable: 再生中もユーザー操作を受け付ける（終了時に戻す）
    //pcStuckAction: PCの硬直アクション（硬直中は無敵）
    public CharacterStateAction PlayActionPath(string skillPath, ActingActionMode actingActiong = ActingActionMode.Normal, bool isNoDamage = false, Action onComplete = null, bool isSync = true, bool controllable = false, bool pcStuckAction = false)
    {
        // Plays an action from a path, not a skill id. A stuck action always makes the character
        // immune to damage, whatever isNoDamage says.
        CharacterStateAction state = new CharacterStateAction(this);
        state.SetupSkillPath(skillPath, actingActiong, onComplete);
        state.IsNoDamage = isNoDamage || pcStuckAction;

        UserController uc = controller as UserController;
        // Control is granted only to a UserController that currently lacks it, and it is taken
        // away on completion. If control was already allowed, nothing is changed, so completion
        // leaves it on.
        if (controllable && uc != null && !uc.CanControll)
        {
            uc.CanControll = true;
            state.onCompleteAction += () => uc.CanControll = false;
        }

        // isSync is passed straight through, so callers can play a local-only action.
        StateContext.SetState(state, isSync);

        return state;
    }

    /// <summary>
    /// アイドル
    /// </summary>
    public virtual void OnIdleStart()
    {
    }
    /// <summary>
    /// アイドル終了
    /// </summary>
    public virtual void OnIdleEnd()
    {
    }

    /// <summary>
    /// ダメージ状態のに入ったら。
    /// </summary>
    public virtual void OnStateDamageStart()
    {
        // The damage motion starts first. The character then faces its target using a full 3D
        // LookAt, which can also tilt it, and its movement stops.
        PlayMotionDamage();

        // 先に方向を反転させる
        this.myTransform.LookAt(GetTargetPosition());

        MoveState = MoveStateType.Stop;
        // AlwaysAnimate keeps the damage animation running even when the renderer is off-screen.
        // This method does not restore the previous culling type.
        animation.cullingType = AnimationCullingType.AlwaysAnimate;
    }

    /// <summary>
    /// ダメージ状態が終わったら。
    /// </summary>
    public virtual void OnStateDamageEnd()
    {
    }

    /// <summary>
    /// 吹き飛びに入ったとき。
    /// </summary>
    public virtual void OnStateDamageBlastStart()
    {
    }

    /// <summary>
    /// 吹き飛びが終わったとき。
    /// .
    /// </summary>
    public virtual void OnStateDamageBlastEnd()
    {
    }

    /// <summary>
    /// Actionスキルの反応した時
    /// </summary>
    /// <param name="skill">Skill.</param>
    public virtual void OnActionStart(ActionSkillTable.Data skill)
    {
        // onActionStartDelegate is invoked without a null check, so it must be assigned before any
        // action starts.
        onActionStartDelegate(skill);

        if (controller != null)
        {
            controller.OnActionStart(skill);
        }
    }

    /// <summary>
    /// Actionスキル終了時
    /// </summary>
    public virtual void OnActionEnd(ActionSkillTable.Data skill)
    {
        //----------
        // スキル効果終了
        //----------
        if (skill != null)
        {
            // A null skill skips both finish routines, but every reset below still runs.
            if (skill.IsActionSkill()) //必殺スキルじゃないほう
            {
                ActionSkillFinish(skill);
            }
            else //いつものスキル終了。
            {
                NotActionSkillFinish(skill);
            }
        }

        // Every per-action flag and saved value is cleared, so the next state starts with no
        // leftover speed, direction, loop or input-mode settings.
        IsShoot = false;
        IsSkillPlaying = false;
        m_IsInOrderMove = false;
        m_IsManualDirection = false;
        IsCanTouchAndLookTarget = false;
        IsBlockOverrideSpeed = false;
        IsOperableRush = false;
        IsOperableSkill = false;
        BeforeSetSpeed = 0;
        SavedMoveDirection = Vector3.zero;
        IsInputDirectionOnly = false;
        IsLateLookingDirectionTouch = false;
        m_LoopCount = 0;
        ResetTapLoopAction();
        IsSkipCurrentAction = false;
        if (EquipWeapon != null)
        {
            EquipWeapon.SetTrailActive(false);
        }

        if (controller != null)
        {
            controller.OnActionEnd(skill);
        }
        if (null != effectArea)
        {
            // The skill's angle area is erased with zero delay, and the reference is dropped so it
            // is not erased twice.
            EraseAngleArea(effectArea, 0f);
            effectArea = null;
        }
        InitThinkDelayCounter();
        InitCharacterScale();
        ResetSensorUp();

        // Statuses queued in the holder during the action are applied only now, then the holder is
        // emptied.
        if (m_StatusHolder.IsActive())
        {
            m_StatusHolder.ApplyAll();
            m_StatusHolder.Clear();
        }

        // Every action timer is reset before the list is cleared, so none keeps running into the
        // next action.
        int timerCount = Util.Size(m_actionTimerList);
        if( timerCount > 0 )
        {
            for(int i = 0; i < timerCount; ++i)
            {
                m_actionTimerList[ i ].Reset();
            }
            m_actionTimerList.Clear();
        }
    }

    protected virtual void ActionSkillReStart()
    {
        // Only statuses listed in callbackStatus and currently present on the character are
        // notified; missing ones are skipped.
        int size = callbackStatus.Length;
        for( int i = 0; i < size; ++i)
        {
            CharacterStatus state = GetStatusByRealStatusId(callbackStatus[i]);
            if( state != null )
            {
                state.OnActionSkillRestart();
            }
        }
    }

    /// <summary>
    /// アクションスキル終了時のみ
    /// これがないと必殺の変身などが解けちゃうのよ
    /// </summary>
    protected virtual void ActionSkillFinish(ActionSkillTable.Data skill)
    {
        //強制移動解除
        ForceCancelAction();

		// Forced movement is cancelled first, then each present callback status gets
		// OnActionSkillFinish.
		for( int i = 0, imax = callbackStatus.Length; i < imax; i++)
		{
			CharacterStatus state = GetStatusByRealStatusId(callbackStatus[i]);
			if( state != null )
			{
				state.OnActionSkillFinish( skill );
			}
		}
    }

    /// <summary>
    /// Mirrors ActionSkillFinish for ordinary skills, but calls OnNotActionSkillFinish on each
    /// present callback status.
    /// </summary>
    private void NotActionSkillFinish(ActionSkillTable.Data skill)
    {
        //強制移動解除
        ForceCancelAction();

        for (int i = 0, imax = callbackStatus.Length; i < imax; i++)
        {
            CharacterStatus state = GetStatusByRealStatusId(callbackStatus[i]);
            if (state != null)
            {
                state.OnNotActionSkillFinish( skill );
            }
        }
    }

    float GetThinkDelayTime()
    {
        // SpeedDown takes precedence: when both debuffs exist, its delay is returned. Without
        // either, the result is 0.
        CharacterStatusSpeedDown GenericDebuffStatus = GetStatus(Refer.Status.SpeedDown) as CharacterStatusSpeedDown;
        if (GenericDebuffStatus != null)
        {
            return GenericDebuffStatus.ThinkDelayTime;
        }
        CharacterStatusWeakDebuff WeakDebuffStatus = GetStatus(Refer.Status.WeakDebuff) as CharacterStatusWeakDebuff;
        if (WeakDebuffStatus != null)
        {
            return WeakDebuffStatus.ThinkDelayTime;
        }
        return 0f;
    }

    public bool IsThinkDelayActive()
    {
        // Requires one of the two debuffs to be present and time still left on the counter. Once a
        // debuff is removed, the delay stops at once even if time remains.
        bool isStatus = GetStatus(Refer.Status.SpeedDown) != null
            || GetStatus(Refer.Status.WeakDebuff) != null;
        
        return isStatus && m_ThinkDelayTimeRemain > 0;
    }

    public void InitThinkDelayCounter()
    {
        // The counter is re-armed only when global data is valid and the player's slow-think-delay
        // option is on; otherwise the remaining value is left unchanged.
        if (Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_Player.info.IsActiveSlowThinkDelay)
        {
            m_ThinkDelayTimeRemain = GetThinkDelayTime();
        }
    }

    public void UpdateThinkDelayCounter()
    {
        if (m_ThinkDelayTimeRemain > 0 && Singleton<TimeManager>.IsValid())
        {
            // The counter counts down by the 3D delta time and may go below zero. For example,
            // 0.01 remaining minus a 0.016 step gives -0.006, which ends the delay.
            m_ThinkDelayTimeRemain -= Singleton<TimeManager>.I.DeltaTime3D;
        }
    }

    /// <summary>
    /// Actionスキル終了直後の反応した時。
    ///  ActionSkillの終了 "後"に、この関数が呼ばれます。
    ///  ステートが変わった時点で、ステートが終了命令と共に破棄されます。
    /// </summary>
    /// <param name="state"></param>
    public virtual void OnActionEndAfter( IState state )
    {
    }

    /// <summary>
    /// ガード
    /// </summary>
    public virtual void Guard()
    {
        // With no argument, guard lasts 1 second.
        Guard(1f);
    }

    /// <summary>
    /// ガード
    /// </summary>
    /// <param name="time">時間</param>
    public virtual void Guard(float time)
    {
        CharacterStateGuard state = new CharacterStateGuard(this);
        state.time = time;
        StateContext.SetState(state, true);
    }

    /// <summary>
    /// ガード終了時の処理
    /// </summary>
    public virtual void OnGuardEnd()
    {
    }

    /// <summary>
    /// モンスターダウン開始
    /// </summary>
    public virtual void StartMonsterDown()
    {
    }

    /// <summary>
    /// アイドルモーション再生
    /// </summary>
    public virtual void PlayMotionIdle()
    {
    }

    public virtual void PlayMotionIdleCharge()
    {
    }

	public virtual void PlayMotionIdleStun()
    {
    }

    /// <summary>
    /// スキル待機時モーション再生
    /// </summary>
    public virtual void PlayMotionSkillWaiting()
    {
    }
    
    /// <summary>
    /// ガードモーション再生
    /// </summary>
    public virtual void PlayMotionGuard()
    {
    }

    /// <summary>
    /// ガード終了時モーション再生
    /// </summary>
    public virtual void PlayMotionGuardEnd()
    {
    }

    /// <summary>
    /// 歩きモーション再生
    /// </summary>
    public virtual void PlayMotionWalk()
    {
    }

    public virtual void PlayChargeWalk()
    {
    }

    public virtual void PlayWalkStealthily(bool isRight)
    {
    }

    /// <summary>
    /// 走りモーション再生
    /// </summary>
    public virtual void PlayMotionRun()
    {
    }

    /// <summary>
    /// ダッシュモーション再生
    /// </summary>
    public virtual void PlayMotionDash()
    {
    }
    
    /// <summary>
    /// ダメージモーション再生
    /// </summary>
    public virtual void PlayMotionDamage()
    {
    }

    /// <summary>
    /// 死亡モーション再生
    /// </summary>
    public virtual void PlayMotionDie()
    {
    }

    /// <summary>
    /// 死亡後モーション再生
    /// </summary>
    public virtual void PlayMotionDieLoop()
    {
    }

    /// <summary>
    /// 勝利モーション再生
    /// </summary>
    public virtual void PlayMotionWin()
    {
    }

    /// <summary>
    /// ステップインの動き
    /// </summary>
    public virtual void PlayMotionStepIn()
    {
    }

    /// <summary>
    /// 起き上がりモーション再生
    /// </summary>
    public virtual void PlayMotionStandUp()
    {
    }

    public virtual void PlayMotionDownStart ()
    {
    }

    public virtual void PlayMotionDown ()
    {
    }

    public virtual void PlayMotionDownEnd ()
    {
    }

    public virtual void PlayMotionStartFlying ()
    {
    }

    public virtual void PlayMotionStartLanding ()
    {
    }

    /// <summary>
	/// モーションを直接しているする。
    /// </summary>
    public void PlayMotionDirect(int id)
    {
        // The resolved name is stored so PlayCurrentMotion can cross-fade back to the same motion
        // later.
        currentAnimationName = GetMotionName(id);
        Motion.CrossFade(animation, currentAnimationName);
    }

    /// <summary>
    /// 現在のモーションの再生
    /// </summary>
    public void PlayCurrentMotion()
    {
        Motion.CrossFade(animation, currentAnimationName);
    }


    /// <summary>
    /// アニメーションのIDからアニメーションの名前を取得
    /// </summary>
    protected virtual string GetMotionName(int id)
    {
        // In the format item, the part after the comma is an alignment width, which parses to zero
        // here, so no padding is added. For example, id 12 yields "anm_12".
        return string.Format("anm_{0,00000000}", id);
    }

    public virtual List<Character> GetCharactersInsideSensorArea()
    {
        // ここには来ない
        return new List<Character>();
    }

    public virtual Character GetNearestCharacterInsideSensorArea(Relationship.Type targetRelation)
    {
        // ここには来ない
        return null;
    }

    /// <summary>
    /// Picks the nearest hook-shot target by horizontal distance that lies both within reach and
    /// inside the forward cone. Returns null when there is no stage manager, no list, or no target
    /// qualifies.
    /// </summary>
    public FookShotTarget GetNearestFookShotTarget(float radius, float degree)
    {
        if (Singleton<StageManager>.IsValid() == false)
        {
            return null;
        }

        List<FookShotTarget> targetList = Singleton<StageManager>.I.GetFookShotTargetObject();
        if (targetList == null)
        {
            return null;
        }

        FookShotTarget targetObj = null;
        float minLength = float.MaxValue;
        foreach (FookShotTarget info in targetList)
        {
            Vector3 diff = info.GetWeakPointTransform().position - myTransform.position;
            diff.y = 0;
            // The reach is the search radius plus the weak point's own radius, compared squared.
            // For example, radius 6 and a weak-point radius of 1 give a limit of 49.
            float val = radius + info.GetWeakPointRadius();
            float sqrMagnitude = diff.sqrMagnitude;
            if (sqrMagnitude < val * val)
            {
                float d = Vector3.Dot(myTransform.forward, diff.normalized);
                // degree is the full cone angle, so half of it is tested on each side. With 120,
                // the dot product must exceed cos 60° = 0.5. A target exactly at the character's
                // position has a zero direction and fails this test.
                if (d > Mathf.Cos(Mathf.Deg2Rad * degree * 0.5f) && minLength > sqrMagnitude)
                {
                    targetObj = info;
                    minLength = sqrMagnitude;
                }
            }
        }
        return targetObj;
    }

    /// <summary>
    /// ターゲット消失
    /// </summary>
    public virtual void LostTarget()
    {
        // The target is always cleared. The character drops to Idle only if it was moving to a
        // target and one actually existed; other states keep running.
        bool isExistsTarget = TargetObject != null;

        TargetObject = null;
        IState currentState = StateContext.CurrentState;
        if (currentState != null)
        {
            if (currentState.GetID() == CharacterState.ID.MoveToTarget)
            {
                if (isExistsTarget)
                {
                    Idle();
                }
            }
        }
    }

    /// <summary>
    /// 死亡終了。
    /// </summary>
    public virtual void OnCompleteDead()
    {
        // Enemies placed by stage data get the depop callback, a recorded death time and death
        // effects. Characters without stage data only get depop with true.
        if (stageEnemyData != null)
        {
            // パーティーのコールバック
            if (DepopCharacter != null)
            {
                // 苔玉の場合再出現ウィンドウ表示
                if (stageEnemyData.data.stageParam == 4)
                {
                    DepopCharacter(this, false);
                    SetHitMode(false);
                    PlayMotionDieLoop();
                }
                else
                {
                    DepopCharacter(this, true);
                }
            }

            // 死亡時間を記録
            if (Singleton<InGameManager>.IsValid())
            {
                // The death time comes from the in-game playing timer, or 0 when no InGameManager
                // exists.
                stageEnemyData.deadTime = Singleton<InGameManager>.I.playingTimer;
            }
            else
            {
                stageEnemyData.deadTime = 0f;
            }

            // 死亡エフェクト(葉っぱと石の時は再生しない)
            if ((stageEnemyData.data.stageParam != 3)
                && (stageEnemyData.data.stageParam != 4))
            {
                DeadPlayEffect();

                // 死亡音再生
                DeadPlaySE();
            }
        }
        else if (DepopCharacter != null)
        {
            DepopCharacter(this, true); // 苔玉未採集で死亡時、デポップ
        }
    }

    protected virtual void DeadPlayEffect()
    {
        EffectController deadEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.Dead, myTransform);
        if (deadEffect != null)
        {
            deadEffect.PlayDefault();
        }
    }

    protected virtual void DeadPlaySE()
    {
        Singleton<SoundManager>.I.Play(SoundManager.SE.dead);
    }

    public virtual float GetSensorRadius()
    {
        // A negative value marks the radius as not yet computed. It is then cached as 4 ×
        // baseScale; for example, baseScale 1.5 gives 6. Later changes to baseScale are not
        // reflected while the cache holds.
        if( _sensorRadius < 0f )
        {
            _sensorRadius = 4f * baseScale;
        }

        return _sensorRadius;
    }

    public override float GetRadius()
    {
        if (characterController != null)
        {
            // Cached from the controller radius × baseScale on first use; for example, 0.5 × 2
            // gives 1. Without a controller, the base radius is used and nothing is cached.
            if( _radius < 0f )
            {
                _radius = characterController.radius * baseScale;
            }

            return _radius;
        }
        else
        {
            return base.GetRadius();
        }
    }

    /**
    * 指定したアニメーションを流す。
    */
    public void PlayAnime(string anime_name)
    {
        Motion.CrossFade(animation, anime_name);
    }

    public virtual void ActionPlayAnime(string anime_name, float now_timer)
    {
        // All clips are stopped, then the named clip is cross-faded and jumped to now_timer, so an
        // action can resume partway through. An unknown clip name skips the time jump.
        animation.Stop();
        PlayAnime(anime_name);
        AnimationState state = animation[anime_name];
        if (state != null )
        {
            state.time = now_timer;
        }
    }

    public void SetMoveDecelerate(object[] args)
    {
        // The object[] overloads expect boxed floats in a fixed order. Any other boxed type, such
        // as an int or a double, throws InvalidCastException on the cast.
        float speed = (float)args[0];
        float time = (float)args [1];

        SetMoveDecelerate(speed, time);
    }

    public void SetMoveDecelerate(float speed, float time)
    {
        // Like every helper below, this does nothing unless the current state is an action.
        CharacterStateAction action = StateContext.CurrentState as CharacterStateAction;
        if (action == null)
        {
            return;
        }

        action.StartMoveDecelerate(speed, time);
    }

    public void SetMoveEaseInQuad(object[] args)
    {
        SetMoveEase(args, iTween.EaseType.easeInQuad);
    }

    public void SetMoveEaseOutQuad(object[] args)
    {
        SetMoveEase(args, iTween.EaseType.easeOutQuad);
    }

    public void SetMoveEaseInOutQuad(object[] args)
    {
        SetMoveEase(args, iTween.EaseType.easeInOutQuad);
    }


    public void SetMoveEase(object[] args, iTween.EaseType easeType)
    {
        float from = (float)args[0];
        float to = (float)args[1];
        float time = (float)args[2];

        SetMoveEase(from, to, time, easeType);
    }

    public void SetMoveEase(float from, float to, float time, iTween.EaseType ease)
    {
        CharacterStateAction action = StateContext.CurrentState as CharacterStateAction;
        if (action == null)
        {
            return;
        }

        action.StartMoveEase(from, to, time, ease);
    }
	
    public void StartDirectionRotate(object[] args)
    {
        // args must hold the angle then the time, both boxed floats.
        float angle = (float)args[0];
        float time = (float)args[1];

        StartDirectionRotate(angle, time);
    }

    public void StartDirectionRotate(float angle, float time)
    {
        CharacterStateAction action = StateContext.CurrentState as CharacterStateAction;
        if (action == null)
        {
            return;
        }

        action.StartDirectionRotate(angle, time);
    }

    public void StartDirectionRotateEasing(object[] args)
    {
        float angle = (float)args[0];
        float time = (float)args[1];

        StartDirectionRotateEasing(angle, time);
    }

    public void StartDirectionRotateEasing(float angle, float time)
    {
        CharacterStateAction action = StateContext.CurrentState as CharacterStateAction;
        if (action == null)
        {
            return;
        }

        action.StartDirectionRotateEasing(angle, time);
    }

    public void StartMoveRotateEasing(object[] args)
    {
        float angle = (float)args[0];
        float time = (float)args[1];

        StartMoveRotateEasing(angle, time);
    }

    public void StartMoveRotateEasing(float angle, float time)
    {
        CharacterStateAction action = StateContext.CurrentState as CharacterStateAction;
        if (action == null)
        {
            return;
        }

        action.StartMoveRotateEasing(angle, time);
    }

    public void StartMoveRotateEasingRotateRange(object[] args)
    {
        float angle = (float)args[0];
        float time = (float)args[1];
        float rotateRange = (float)args[2];

        StartMoveRotateEasingRotateRange(angle, time, rotateRange);
    }

    public void StartMoveRotateEasingRotateRange(float angle, float time, float rotateRange)
    {
        CharacterStateAction action = StateContext.CurrentState as CharacterStateAction;
        if (action == null)
        {
            return;
        }

        action.StartMoveRotateEasing(angle, time, rotateRange);
    }

    public void StartMoveCenteringTargetRotate(object[] args)
    {
        CharacterStateAction action = StateContext.CurrentState as CharacterStateAction;
        if (action == null)
        {
            return;
        }

        // args order here is clockwise flag, adjust flag, distance; the distance is passed to the
        // action before isAdjust.
        bool isCW = (bool)args[0];
        bool isAdjust = (bool)args[1];
        float distUp = (float)args[2];

        action.StartMoveCenteringTarget(isCW, distUp, isAdjust);
    }

	public void SetMoveUniformlyByDirectCall(float speed, bool isForced = false)
	{
		// Unless forced, a speed change is ignored while override speed is blocked or a rush is
		// operable.
		if (!isForced)
		{
			if (IsBlockOverrideSpeed
				|| IsOperableRush)
			{
				return;
			}
		}
		SetMoveUniformly(speed);
	}

    public void SetMoveUniformly(float speed)
    {
        CharacterStateAction action = StateContext.CurrentState as CharacterStateAction;
        if (action == null)
        {
            return;
        }

        // BeforeSetSpeed records the last speed applied to an action; OnActionEnd resets it to 0.
        BeforeSetSpeed = speed;
        action.moveSpeed = speed;
    }

    public void SetMoveDirection(float rotate)
    {
        CharacterStateAction action = StateContext.CurrentState as CharacterStateAction;
        if (action == null)
        {
            return;
        }

        // rotate is a yaw in degrees around the world Y axis.
        action.moveRotation = Quaternion.Euler(0f, rotate, 0f);
    }

    protected void SetMoveToTargetTimeAction(float time)
    {
        CharacterStateAction action = StateContext.CurrentState as CharacterStateAction;
        if (action == null)
        {
            return;
        }

        action.StartMoveToTargetTime(time);
    }

    protected void SetMoveToRollTimeAction(float time)
    {
        CharacterStateAction action = StateContext.CurrentState as CharacterStateAction;
        if (action == null)
        {
            return;
        }

        action.StartMoveToRollTime(time);
    }

    //即座に目当ての位置に飛んでいく
	protected void SetInstantlyApproachAction(float approachOffset)
    {
        CharacterStateAction action = StateContext.CurrentState as CharacterStateAction;
        if (action == null)
        {
            return;
        }

		action.StartInstantlyApproachAction(approachOffset);
    }

	protected void SetTeleportationMoveAction(float targetOffset, float nodamageTime)
	{
		CharacterStateAction action = StateContext.CurrentState as CharacterStateAction;
		if (action == null)
		{
			return;
		}

		action.StartTeleportationMoveAction(targetOffset, nodamageTime);
	}

	protected void LookAtCamera(bool isLook)
    {
		CharacterStateAction action = StateContext.CurrentState as CharacterStateAction;
        if (action == null)
        {
            return;
        }

		// The camera position is captured once, at call time, and is not followed afterwards. It
		// is stored even when isLook is false, and an InGameManager instance must exist.
		action.IsForceRotate = isLook;
		action.ForceTargetPosition = Singleton<InGameManager>.I.FieldCamera.transform.position;
    }

    protected void AimCameraAtTarget(object[] args)
    {
        // Only the original or standalone instance drives the camera.
        if(IsStandalone == false && IsOriginal == false ){
            return;
        }

        // args holds an enable flag, a comma-separated list of monster ids, and the camera lerp
        // time.
        bool flag = (bool)args[0];
        string monsterIdList = (string)args [1];
        float time = (float)args [2];
        string[] InfoArray = monsterIdList.Split(',');
        if (Singleton<InGameManager>.IsValid())
        {
            // A call made while the camera already has a forced-look object, or one with flag
            // false, turns forced look off, sets every aim-to-target button back ON, and returns.
            // This makes repeated calls toggle the aim.
            if ((Singleton<InGameManager>.I.FieldCamera.IsForceLookTarget && Singleton<InGameManager>.I.FieldCamera.ForceLookTargetObject != null) || flag == false)
            {
                Singleton<InGameManager>.I.FieldCamera.IsForceLookTarget = false;
                Singleton<InGameManager>.I.FieldCamera.ForceLookTargetObject = null;
                for (int i = 0; i < Singleton<InGameManager>.I.InGameUI.ui_adventureButtons.Count; i++)
                {
                    UI_AdventureSkillStatus ui_as = Singleton<InGameManager>.I.InGameUI.ui_adventureButtons[i];
                    if (ui_as.IsAimToTargetSkill())
                    {
                        ui_as.ChangeMode(UI_AdventureSkillStatus.Mode.ON);
                    }
                }
                return;
            }
            else
            {
                Singleton<InGameManager>.I.FieldCamera.IsForceLookTarget = true;
                Singleton<InGameManager>.I.FieldCamera.ForceRotateHLeapTime = time;
            }
        }

        for (int InfoIndex = 0; InfoIndex < InfoArray.Length; ++InfoIndex)
        {
            int targetMonsterId = -1;
            // When parsing fails, TryParse sets targetMonsterId to 0, replacing the -1.
            int.TryParse(InfoArray[InfoIndex], out targetMonsterId);

            // View
            if (Singleton<InGameManager>.I.FieldCamera.IsForceLookTarget)
            {
                if (Singleton<CharacterManager>.IsValid())
                {
                    List<Character> characterList = Singleton<CharacterManager>.I.cacheCharacters;
                    for (int i = 0; i < characterList.Count; ++i)
                    {
                        Character target = characterList[i];
						// Inactive, non-enemy, fully dead and excluded characters are skipped. The
						// remaining ones must have stageEnemyData, since its fields are read
						// without a null check.
						if( target == null || !target.gameObject.activeSelf )
						{
							continue;
						}
                        if (!InGameDefines.IsEnemyTeam(target.TeamID))
                        {
                            continue; // 敵じゃない
                        }
                        if (target.IsDeadComplete())
                        {
                            continue; // すでに死んでる
                        }
                        if (target.stageEnemyData.data.excludeType == (int)Refer.ExcludeType.DeadLook)
                        {
                            continue; // 戦闘カウントに含まない敵はスキップ
                        }

                        if ((int)target.stageEnemyData.param.monsterId == targetMonsterId)
                        {
                            // The first matching enemy becomes the look target and the aim buttons
                            // switch OFF. The outer loop goes on through the remaining ids, so a
                            // later match replaces it.
                            Singleton<InGameManager>.I.FieldCamera.ForceLookTargetObject = target;
                            for (int j = 0; j < Singleton<InGameManager>.I.InGameUI.ui_adventureButtons.Count; j++)
                            {
                                UI_AdventureSkillStatus ui_as = Singleton<InGameManager>.I.InGameUI.ui_adventureButtons[j];
                                if (ui_as.IsAimToTargetSkill())
                                {
                                    ui_as.ChangeMode(UI_AdventureSkillStatus.Mode.OFF);
                                }
                            }
                            break;
                        }
                    }
                }
            }
        }
    }

    public override Vector3 GetCenterPosition()
    {
        // Falls back to 0.2 units above the transform's origin when no root transform exists.
        if (rootTransform != null)
        {
            return rootTransform.position;
        }
        else
        {
            return myTransform.position + Vector3.up * 0.2f;
        }
    }

    /// <summary>
    /// 当たり判定の中心。単純に指定して良いのはターゲットが「登るもの」の時だけ。
    /// </summary>
    /// <returns>The collision center position.</returns>
    public override Vector3 GetCollisionCenterPosition()
    {
        if (null != characterController)
        {
            // The controller center is scaled, rotated with the character and offset from its
            // position. For example, center (0,1,0), scale 2 and position (5,0,5) give (5,2,5).
            return myTransform.position + (myTransform.rotation * characterController.center * baseScale  );
        }

        return base.GetCollisionCenterPosition();
    }

	void OnTriggerEnter(Collider collider)
	{
		// Every trigger entry is forwarded to BeHurt with this character's GameObject and the
		// entering collider.
		BeHurt(this.gameObject, collider);
	}
}
