/*
 * Defines a monster that cannot be pushed or knocked back, jumps off to the side of its target,
 * and can turn on the spot under its own angular speed. Another caller drives the turning:
 * SwitchRotate picks a phase and InitAngulerVel zeroes the speed, then UpdateRotation applies that
 * phase every frame. In phase 3 the speed falls until it drops below zero, and then phase 4 holds
 * the body still. OnActionEnd sets the phase back to 0, which returns turning to the base class.
 * Faint buildup from a Character attacker is replaced by the defence block value for axe attacks
 * and by zero for everything else.
 */
using UnityEngine;
using System;

/// <summary>
/// 魔獣クジュラアルバ
/// </summary>
public class Monster_0027 : LowMonster
{
    /// <summary>
    /// Cached cast of controller. It is null until a controller of that type exists, so Update
    /// keeps retrying the cast.
    /// </summary>
    EnemyAIController aiController;
    /// <summary>
    /// Y component of forward × toTarget. With Unity's axes a positive value means the target is to
    /// the right.
    /// </summary>
    float checkCross;
    Vector3 toTargetDir = Vector3.zero;
    int rotateCase = 0; // 0:OFF 1:アクセル 2:加速 3:減速
    /// <summary>
    /// Degrees passed to Transform.Rotate on each UpdateRotation call, so it is an angle per frame
    /// and not per second.
    /// </summary>
    float angulerVel = 0;
    /// <summary>
    /// Deceleration in degrees per second per frame-step used by phase 3. SwitchRotate(3) replaces
    /// the default of 150 with a random value.
    /// </summary>
    private int rotateSlowDown = 150;

    #region Override
    /// <summary>
    /// キャラクターの属性が引き寄せられるものかどうか
    /// </summary>
    public override bool IsAttractEnabled
    {
        get
        {
            // A negative id means no skill is running, so attraction stays enabled.
            int skillId = GetCurrentSkillId();
            if ( skillId < 0 )
            {
                return true;
            }
            // Attraction is disabled only while the skill in enemy slot 0 or 4 runs, which are the
            // two jumps MoveJamp can start.
            return ( skillId != GetEnemySkillId( 0 ) && skillId != GetEnemySkillId( 4 ) );
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// 初期処理
    /// </summary>
    protected override void Start()
    {
        base.Start();
        // The cast yields null when the controller is missing or of another type. Update handles
        // that case.
        aiController = controller as EnemyAIController;
    }
    #endregion

    #region Overrideではない
    /// <summary>
    /// 更新
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // コントローラ更新
        if ( null == aiController )
        {
            aiController = controller as EnemyAIController;
            if ( null != aiController )
            {
                // Idle is started once, on the frame the AI controller first appears.
                Idle( false );
            }
        }
    }

    protected void MoveJamp( bool isPop )
    {
        if ( TargetObject == null ) return;

        // isPop selects the skill in slot 4, otherwise the one in slot 0. An invalid skill leaves
        // the current state unchanged.
        int skillId = GetEnemySkillId( isPop ? 4 : 0 );
        if ( !IsValidSkill( skillId ) ) { return; }

        CharacterStateAction state = new CharacterStateAction( this );
        state.Setup( skillId );
        toTargetDir = TargetObject.myTransform.position - myTransform.position;
        // Within 3 units the target's side is not reliable, so the ±45° jump direction is picked
        // at random.
        if ( 3.0f >= toTargetDir.magnitude )
        {
            // Random.Range for floats includes both ends, so each side comes up about half the
            // time.
            if ( UnityEngine.Random.Range( 0.0f, 1.0f ) >= 0.5f )
            {
                state.moveRotation = Quaternion.Euler( 0f, 45f, 0f );
            }
            else
            {
                state.moveRotation = Quaternion.Euler( 0f, -45f, 0f );
            }
            StateContext.SetState( state );
            return;
        }
        checkCross = Vector3.Cross( myTransform.forward, toTargetDir ).y;

        // The jump is angled toward the target's side. Target on the right (cross y ≥ 0) gives
        // +45° yaw, otherwise −45°.
        if ( checkCross >= 0.0f )
        {
            state.moveRotation = Quaternion.Euler( 0f, 45f, 0f );
        }
        else
        {
            state.moveRotation = Quaternion.Euler( 0f, -45f, 0f );
        }

        StateContext.SetState( state );
    }

    /// <summary>
    /// プレーヤー(ターゲット)に向く
    /// </summary>
    public void LookToTarget()
    {
        if ( TargetObject == null ) return;

        Vector3 toTargetDir = TargetObject.myTransform.position - myTransform.position;
        CharacterStateRotate state = new CharacterStateRotate( this );

        // The rotate state ends on its own once the body faces the target within the given margin.
        state.TargetRotate = Util.LookRotation( toTargetDir );
        state.IsStopWhenLookToTarget = true;
        state.Margin = 10f;
        StateContext.SetState( state );
    }

    /// <summary>
    /// 回転行動切り替え
    /// </summary>
    /// <param name="rotateId"></param>
    public void SwitchRotate( int rotateId )
    {
        rotateCase = rotateId;
        if ( rotateCase == 3 )
        {
            // Integer Random.Range excludes its maximum, so the deceleration is between 60 and
            // 149.
            rotateSlowDown = UnityEngine.Random.Range( 60, 150 );
        }
    }

    /// <summary>
    /// 回転行動加速の初期化
    /// </summary>
    public void InitAngulerVel()
    {
        // Call this before SwitchRotate(1) so that acceleration starts from rest rather than from
        // the last speed.
        angulerVel = 0;
    }



    /// <summary>
    /// 回転更新
    /// </summary>
    protected override void UpdateRotation()
    {
        // 回転を切り替え
        float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;
        switch ( rotateCase )
        {
            case 1:
                // At 60 fps deltaTime is about 0.0167, so the speed grows by about 1 each frame.
                // After one second the body turns about 60° per frame.
                angulerVel += deltaTime * 60.0f;
                Vector3 rotate1 = new Vector3( 0.0f, angulerVel, 0.0f );
                myTransform.Rotate( rotate1 );
                break;
            case 2:
                // 回転を適応
                Vector3 rotate2 = new Vector3( 0.0f, angulerVel, 0.0f );
                // Phase 2 keeps whatever speed phase 1 reached.
                myTransform.Rotate( rotate2 );

                break;
            case 3:
                // For example, a speed of 60 with rotateSlowDown 120 reaches zero after about 0.5
                // s.
                angulerVel -= deltaTime * rotateSlowDown;

                // 回転を適応
                Vector3 rotate3 = new Vector3( 0.0f, angulerVel, 0.0f );
                myTransform.Rotate( rotate3 );

                // 停止
                if ( angulerVel < 0.0f )
                {
                    // Phase 4 matches no turning code, so base rotation stays off until the phase
                    // is reset.
                    rotateCase = 4;
                    angulerVel = 0.0f;
                }

                break;
            case 4:
                // 何もしない
                break;
            default: // 0
                // Phase 0, and any value not listed, falls back to the base facing logic.
                base.UpdateRotation();
                break;
        }
    }

    /// <summary>
    /// 振り向き(移動)
    /// 回転量を調整するため
    /// </summary>
    /// <param name="time">振り向き時間</param>
    public void MoveToTargetOnAction( float time )
    {
        SetMoveToTargetTimeAction( time );
    }

    /// <summary>
    /// アクティブスキル終了イベント
    /// </summary>
    /// <param name="skill">スキルレコード</param>
    public override void OnActionEnd( ActionSkillTable.Data skill )
    {
        // Resetting before the base call makes sure a spin never outlives the action that started
        // it.
        rotateCase = 0;
        base.OnActionEnd( skill );
        SetHitMode( true );
    }

    public override void Status( StatusData status )
    {
        // Faint gain is rewritten only when not bound and when the attacker is a Character.
        // Otherwise the incoming value passes through unchanged.
        if ( !IsBindStatus() )
        {
            // 麻痺蓄積量の計算(攻撃側が斧かどうか)
            var attacker = status.Attacker as Character;
            if ( null != attacker )
            {
                if ( attacker.EquipWeapon != null )
                {
                    if ( attacker.EquipWeapon.type == Refer.WeaponType.Axe )
                    {
                        // An axe hit uses this monster's own faint block value as the gain. Any
                        // other weapon, or no weapon, gives zero.
                        status.FaintGain = defence.StatusAilmentsBlock.faint;
                    }
                    else
                    {
                        status.FaintGain = 0;
                    }
                }
                else
                {
                    status.FaintGain = 0;
                }
            }
        }

        // 処理
        base.Status( status );
    }

    #endregion

    #region キャラクター挙動

    /// <summary>
    /// 押し返しされるかどうか
    /// falseなら押し返されない
    /// </summary>
    /// <returns></returns>
    public override bool IsEnablePush()
    {
        return false;
    }

    /// <summary>
    /// push状況(ダメージ受けている状態の時動きを止める)による押し出しを行うかどうか
    /// </summary>
    protected override bool IsKnockBackMove()
    {
        return false;
    }

    /// <summary>
    /// 徘徊モーション
    /// </summary>
    public override void PlayMotionWalk()
    {
        PlayMotionIdle();
    }

    /// <summary>
    /// 逃走モーション
    /// </summary>
    public override void PlayMotionRun()
    {
        PlayMotionIdle();
    }

    /// <summary>
    /// 死亡モーション
    /// </summary>
    public override void PlayMotionDie()
    {
        //変異状態だけモーションを差し替え
        if ( this.MonsterDiff == 3 )
        {
            // MonsterDiff 3 plays motion slot 14 instead of the base death motion.
            currentAnimationName = GetMotionName( 14 );
            Motion.CrossFade( animation, currentAnimationName );
        }
        else
        {
            base.PlayMotionDie();
        }
    }
    #endregion
}
