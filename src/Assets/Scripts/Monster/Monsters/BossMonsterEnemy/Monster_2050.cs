/*
 * Runs a boss that catches nearby characters into a predation state, moves them clear of stage
 * geometry, hurts them while held and throws them to the ground on release. Death happens in two
 * stages: Death disables hits, drops items and plays the Death skill, and OnActionEnd runs the
 * real base death when that skill ends. Update keeps the AI's IsClimax flag set from the HP rate
 * and binds to the AI controller later if it was missing at Start. While StartCatch has set a
 * positive radius, Update also catches each eligible friend near the catch transform. Catching and
 * releasing only act on characters that are original or standalone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class Monster_2050 : BossMonster
{
    /// <summary>
    /// Skill numbers that GetEnemySkillId turns into this enemy's skill IDs.
    /// </summary>
    private enum eSkillNoType
    {
        Death       = 3,
        Appear      = 4,
    }

    private enum eMode
    {
        FirstSetup  = 0,   // 汎用モード：最初の初期化をする
    }
    private AIRuntimeController aiRuntimeController = null;
    private AISystem.BoolParameter aiParamIsClimax = null;

    /// <summary>
    /// Restored as RotateSpeed at the end of every action. It starts at 1 and is overwritten with
    /// the current RotateSpeed when mode 0 is received.
    /// </summary>
    private float paramRotateSpeed = 1f;
    /// <summary>
    /// IsClimax turns true once the HP rate drops to this value or below.
    /// </summary>
    private float paramClimaxRate = 0.6f; // 0〜1
    /// <summary>
    /// A value of 0 switches catching off; StartCatch sets a positive radius and EndCatch resets it
    /// to 0.
    /// </summary>
    float catcherRadius = 0f;
    /// <summary>
    /// Set by the first Death call. It makes later Death calls return early and marks the Death
    /// skill's end as the moment of the real death.
    /// </summary>
    bool isLastSkill = false;
    protected override void Start()
    {
        base.Start();
        EnemyAIController enemyAIController = this.controller as EnemyAIController;
        if (null != enemyAIController)
        {
            this.aiRuntimeController = enemyAIController.aiRuntimeController;
            if (null != this.aiRuntimeController)
            {
                // This is a hard cast, so it throws if the IsClimax parameter exists with a
                // different type. It stays null if the parameter is missing.
                this.aiParamIsClimax = (AISystem.BoolParameter)this.aiRuntimeController.controller.GetParameter("IsClimax");
                if (null != this.aiParamIsClimax)
                {
                    this.aiParamIsClimax.Value = false;
                }
            }
        }

        // Stage data can override the threshold as a percentage; for example, val2 = 40 gives 0.4.
        // Zero or negative values keep 0.6.
        if(stageEnemyData.data.val2 > 0)
        {
            paramClimaxRate = (float)stageEnemyData.data.val2 * 0.01f;
        }
    }
    protected override void SetupShadow()
    {
        // Shadow bones are searched only when none are set up yet, so repeated calls do not add
        // duplicates.
        if (0 == this.shadows.Count)
        {
            string[] bones = new string[] { "Root" };
            this.SearchShadows(bones, this.myTransform, ref this.shadows);
        }

        base.SetupShadow(1.5f, false, false);
    }

    protected override bool CanKnockBack() { return false; }

    public override void PlayMotionRun() { this.PlayMotionWalk(); }


    public override void OnActionEnd(ActionSkillTable.Data skill)
    {
        base.OnActionEnd(skill);

        // Undoes any temporary speed set through SetRotateSpeed during the action.
        this.RotateSpeed = this.paramRotateSpeed;

        if ( IsOriginal || IsStandalone )
        {
            // Only the Death skill ending after Death has been called completes the death. Here
            // base.Death is called directly so the override's early return is bypassed.
            if ( isLastSkill && skill != null && skill.skillId == GetEnemySkillId((int)eSkillNoType.Death) )
            {
                base.Death();
                return;
            }
        }

        // While the boss is not dying, hits are re-enabled after every action.
        if ( isLastSkill == false )
        {
            SetHitMode(true);
        }
    }

    /// <summary>
    /// 出現アピール開始アクション
    /// </summary>
    public override void StartAppeal()
    {
        Skill( GetEnemySkillId((int)eSkillNoType.Appear) );
    }

    public override void PlayMotionDie()
    {
        // Held characters are released before the death motion plays.
        ReleaseChara();
        base.PlayMotionDie();
    }

    // 死亡時アクション
    public override void Death()
    {
        // The first call sets the flag so later calls return early.
        if ( isLastSkill ) return;
        isLastSkill = true;
        IsTargetable = false;
        ReleaseChara();

        DropItems(this.items.ToArray());
        DeathEnemyRecode();
        SetHitMode(false);

        IsTargetable = false;

        // On the original or standalone instance, AI thinking is stopped so the Death skill cannot
        // be interrupted. The skill's end then triggers base.Death in OnActionEnd. Other instances
        // do not play the skill.
        if ( IsOriginal || IsStandalone )
        {
            if ( controller is EnemyAIController )
            {
                controller.isStopThinking = true;
            }
            Idle(false);
            Skill( GetEnemySkillId((int)eSkillNoType.Death) );
        }
    }

    #region // GIMICK_BOSS
    protected override void Update()
    {
        base.Update();
        UpdateClimax();
        // Covers an AI controller that becomes available after Start. Once bound, the boss resets
        // IsClimax, releases held characters without throwing them, and makes itself visible and
        // hittable. It then finishes the death if its HP is already gone, or idles otherwise.
        if(null == this.aiRuntimeController)
        {
            EnemyAIController enemyAIController = this.controller as EnemyAIController;
            if (null != enemyAIController)
            {
                this.aiRuntimeController = enemyAIController.aiRuntimeController;
                if (null != this.aiRuntimeController)
                {
                    this.aiParamIsClimax = (AISystem.BoolParameter)this.aiRuntimeController.controller.GetParameter("IsClimax");
                    if (null != this.aiParamIsClimax)
                    {
                        this.aiParamIsClimax.Value = false;
                    }

                    this.ReleaseAllCatchCharacter(false);

                    this.SetShowRender(true);
                    this.SetHitMode(true);

                    if (this.IsDead() || 0 >= this.Hp)
                    {
                        base.Death();
                    }
                    else
                    {
                        this.Idle(false);
                    }
                }
            }
        }

        // Runs every frame; it does nothing while catcherRadius is 0.
        UpdateCatchChara();
    }

    /// <summary>
    /// モード切替
    /// </summary>
    private void ModeChange(eMode mode)
    {
        this.ModeChange((int)mode);
    }
    private void ModeChange(int mode)
    {
        // Ignored on instances that are neither original nor standalone, and ignored once the boss
        // is in the dead state.
        if ( IsOriginal == false && IsStandalone == false ) return;
        if ( this.StateContext.CurrentState is CharacterStateDead ) return;   // 死んだ場合は切り替わらない
        this.Idle(false);

        MonsterStateModeChange state = new MonsterStateModeChange(this);
        state.Setup(mode, 0, 0f);
        this.StateContext.SetState(state, true);
    }

    /// <summary>
    /// コントローラからの通常メッセージ
    /// </summary>
    public override void OnModeChange(int mode)
    {
        switch (mode)
        {
            // Mode 0 records the current rotate speed as the value OnActionEnd restores; other
            // modes are ignored.
            case 0:
                this.subAiMsgFirstSetup();
                break;

            default:
                break;
        }
    }

    private void AiMsgFirstSetup()
    {
        this.ModeChange( eMode.FirstSetup );
    }
    private void subAiMsgFirstSetup()
    {
        this.paramRotateSpeed = this.RotateSpeed;
    }

    private void SetRotateSpeed( float spd )
    {
        RotateSpeed = spd;
    }

    protected void UpdateClimax()
    {
        if (null != this.aiParamIsClimax)
        {
            // Recomputed every frame; with a threshold of 0.6, an HP rate of 0.55 sets true and
            // 0.61 sets false.
            this.aiParamIsClimax.Value = this.paramClimaxRate >= this.HpRate;
        }
    }

    protected void UpdateCatchChara()
    {
        if( 0f < catcherRadius )
        {
            if( null != this.CatchTransform )
            {
                Vector3 pos = this.CatchTransform.position;

                List<Character> _valid_friends = Singleton<CharacterManager>.I.SearchValidFriends();
                foreach ( Character owner in _valid_friends )
                {
                    if ( owner.IsOriginal == false && owner.IsStandalone == false )
                    {
                        continue;
                    }
                    if ( owner.IsPredation() )
                    {
                        continue;
                    }
                    // Squared distances are compared to avoid a square root. With radius 2, a
                    // distance of 1.5 gives 2.25 < 4, so that character is caught. Characters
                    // already in predation were skipped above.
                    if ( (owner.GetCenterPosition() - pos).sqrMagnitude < catcherRadius * catcherRadius )
                    {
                        this.CatchCharacter( owner );
                    }
                }
            }
        }
    }

    private void StartCatch( object[] args )
    {
        // args[0] is a bone name and args[1] is a float radius; the unboxing casts throw if the
        // types differ.
        string trnasName = (string)args[ 0 ];
        float radius = (float)args[ 1 ];

        Transform attachTransform = this.SearchTransform( trnasName, false );
        if( null == attachTransform )
        {
            // When the bone is missing, the catch transform and radius keep their previous values.
            return;
        }
        this.SetCatchTransform( attachTransform );

        float localScale = 1f;
        if ( null != this.stageEnemyData )
        {
            localScale = this.stageEnemyData.param.scale;
        }
        // The radius scales with the stage enemy's scale; a scale of 1.5 and a radius of 2 give 3.
        catcherRadius = localScale * radius;

    }

    private void EndCatch()
    {
        catcherRadius = 0f;
    }

    private void CheckCatchChara()
    {
        if ( IsOriginal == false && IsStandalone == false )
        {
            return;
        }

        Character[] carryChara = this.GetCatchCharacters();
        // Once nothing is held, the boss releases and returns to idle.
        if ( carryChara == null || carryChara.Length <= 0 )
        {
            this.ReleaseChara();                                            
            this.Idle(false);
        }
    }

    public void CatchDamage(int attackId)
    {
        // Without a current attack no collision is built and no one is hurt.
        if ( currentAttack == null ) return;
        AttackCollision attack = AttackCollision.CreateAttackBoxCollision( this, gameObject, currentAttack, attackId, Vector3.zero, Vector3.one, "", 0.1f );

        Character[] catchCharacters = GetCatchCharacters();
        if ( catchCharacters != null )
        {
            foreach ( Character target in catchCharacters )
            {
                target.BeHurt( target.GetWeakPointTransform( this ).gameObject, attack );
                // If the hit has taken the target out of predation while it is above ground, the
                // target is moved down by its height to y = 0.
                if ( target.IsPredation() == false )
                {
                    Vector3 delta;
                    Vector3 pos = target.transform.position;
                    if ( pos.y > 0f && target.characterController != null )
                    {
                        delta = new Vector3( 0f, -target.transform.position.y, 0f );
                        target.characterController.Move( delta );
                    }
                }
            }
        }
    }

    protected override bool CatchCharacter(Character target)
    {
        // Moving the target before the state change keeps the predation state from starting inside
        // a wall.
        if (!this.IsValidCatchCharacter(target)) return (false);

        this.catchCorrectPosition( target );

        CharacterStatePredation state = new CharacterStatePredation( target );
        state.PreyingObject = this;
        state.IsVallidTap = true;
        target.StateContext.SetState(state, true);
        return (true);
    }

    public override bool IsValidCatchCharacter(Character target)
    {
        if ( this.isValidCatchCharacterBase( target ) == false ) return ( false );

        IState state = target.StateContext.CurrentState;
        // Dead or blasted targets are refused, as are players that are returning or appearing.
        if ( state is CharacterStateDead ) return ( false );
        if ( state is CharacterStateDamageBlast ) return ( false );

        if ( target is Player )
        {
            Player chara = target as Player;
            if ( chara.IsReturning || chara.IsAppearing ) return ( false );
        }

        // 地形と当たるかチェックを行う
        int targetMask = 0;
        // The "& 31" keeps each shift inside a 32-bit int; an unknown name gives -1, which maps to
        // bit 31.
        targetMask |= 1 << ( LayerMask.NameToLayer("Stage") & 31 );
        targetMask |= 1 << ( LayerMask.NameToLayer("StageAction") & 31 );
        targetMask |= 1 << ( LayerMask.NameToLayer("StageObject") & 31 );
        targetMask |= 1 << ( LayerMask.NameToLayer("BreakableStageObject") & 31 );
        targetMask |= 1 << ( LayerMask.NameToLayer("StageCharaHit") & 31 );
        targetMask |= 1 << ( LayerMask.NameToLayer("HitStageOnly") & 31 );

        Vector3 rayDelta = target.myTransform.position - myTransform.position;
        Ray ray = new Ray(this.myTransform.position, rayDelta);
        RaycastHit hitInfo = new RaycastHit();
        // Any stage hit between the boss and the target blocks the catch. The one exception is a
        // target in the ballista state whose ray hit belongs to a MountableBallista.
        if (Physics.Raycast(ray, out hitInfo, rayDelta.magnitude, targetMask))
        {
            // 運搬中の乗り物を除いた地形に当たったら
            bool isBallista = false;
            if( state is CharacterStateMountableBallista )
            {
                MountableBallista ballista = hitInfo.collider.gameObject.GetComponentInParent<StageObject>() as MountableBallista;
                if( null != ballista )
                {
                    isBallista = true;
                }
            }
            if ( isBallista == false )
            {
                return (false);
            }
        }

        return ( true );
    }



    /// <summary>
    /// プレイヤーを浮かせているので位置補正をして当たり判定ができるようにする
    /// </summary>
    private void catchCorrectPosition(Character target)
    {
        int targetMask = 0;
        targetMask |= 1 << ( LayerMask.NameToLayer("Stage") & 31 );
        targetMask |= 1 << ( LayerMask.NameToLayer("StageCharaHit") & 31 );

        bool findCorrect = false;
        // The target is pushed off walls by twice its controller radius; a radius of 0.5 gives 1.
        float CorrectRange = target.characterController.radius * 2f;

        Vector3 position = target.transform.position;

        Vector3 rayDelta = position - this.transform.position;
        RaycastHit hitInfo = new RaycastHit();
        // The first ray reaches one range past the target so walls just behind it also count. The
        // magnitude test avoids casting with a zero-length direction when the target stands on the
        // boss.
        if ( rayDelta.magnitude > 1e-06f && Physics.Raycast(new Ray(this.myTransform.position, rayDelta), out hitInfo, rayDelta.magnitude + CorrectRange, targetMask) )
        {
            position = hitInfo.point + (hitInfo.normal * CorrectRange);
            findCorrect = true;
        }

        // From the possibly corrected point, the four horizontal directions are probed in order.
        // Only the first hit pushes the target out.
        if ( Physics.Raycast( new Ray( position, Vector3.forward ), out hitInfo, CorrectRange, targetMask ) )
        {
            position = hitInfo.point + ( hitInfo.normal * CorrectRange );
            findCorrect = true;
        }
        else if ( Physics.Raycast( new Ray( position, Vector3.back ), out hitInfo, CorrectRange, targetMask ) )
        {
            position = hitInfo.point + ( hitInfo.normal * CorrectRange );
            findCorrect = true;
        }
        else if ( Physics.Raycast( new Ray( position, Vector3.right ), out hitInfo, CorrectRange, targetMask ) )
        {
            position = hitInfo.point + ( hitInfo.normal * CorrectRange );
            findCorrect = true;
        }
        else if ( Physics.Raycast( new Ray( position, Vector3.left ), out hitInfo, CorrectRange, targetMask ) )
        {
            position = hitInfo.point + ( hitInfo.normal * CorrectRange );
            findCorrect = true;
        }

        if ( findCorrect )
        {
            if ( null != this.characterController )
            {
                // The boss is moved horizontally by the same offset as the target, so the pair
                // keep their spacing.
                Vector3 delta = position - target.transform.position;
                delta.y = 0.0f;
                this.characterController.Move( delta );
            }
            // The target's height is kept at 0.001 or above.
            if ( position.y < 0.001f )
            {
                position.y = 0.001f;
            }
            target.transform.position = position;
        }
    }

    private void ReleaseChara()
    {
        // Passing true makes each held character get thrown rather than just set idle.
        this.ReleaseAllCatchCharacter(true);
    }

    protected override void ReleaseCatchCharacter(Character target, bool isLast)
    {
        if(null == target)
        {
            return;
        }
        // Characters that are neither original nor standalone are left untouched.
        if ( target.IsOriginal == false && target.IsStandalone == false ) return;

        // A target no longer in predation only gets the release callback.
        if (target.IsPredation() == false)
        {
            this.OnReleaseCatchCharacter(target);
            return;
        }
        if(isLast)
        {
            {
                // The throw direction is the boss's forward with y removed and normalized, so the
                // blast is horizontal.
                Vector3 blast = this.myTransform.forward;
                blast.y = 0f;
                blast.Normalize();
                target.DamageBlast(blast * 1.0f); //、吹っ飛ぶ力。
            }

            // 吸い込んだ敵を地面に吹っ飛ばす
            Vector3 pos;
            Vector3 delta;
            if (this.myTransform.position.y >= 0f)
            {
                // The target is first capped at 0.25 above the boss. Then it is moved 2 units
                // forward and down by its height; for example, with the boss at y 1 and the target
                // at y 3, the target goes to y 1.25 and then moves by -1.25 in y.
                if (target.transform.position.y > this.myTransform.position.y + 0.25f)
                {
                    pos = target.transform.position;
                    pos.y = this.myTransform.position.y + 0.25f;
                    target.transform.position = pos;
                }
            }
            if (null != target.characterController)
            {
                delta = base.transform.forward * 2f;
                delta.y = -target.transform.position.y;
                target.characterController.Move(delta);
            }
        }
        else
        {
            // Without the throw, the target is simply returned to idle.
            target.Idle(false);
        }

    }

    public void MoveRotateEasing( object[] args )
    {
        // args hold angle, angle speed rate and easing rate as floats. The call does nothing
        // unless the current state is an action.
        float angle = (float)args[ 0 ];
        float angleSpeedRate = (float)args[ 1 ];
        float easingRate = (float)args[ 2 ];
        CharacterStateAction current = this.StateContext.CurrentState as CharacterStateAction;
        if ( null == current ) return;
        current.StartMoveRotateEasing( angle, angleSpeedRate, easingRate );
    }


    #endregion
}
