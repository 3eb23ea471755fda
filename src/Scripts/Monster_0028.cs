/*
 * Defines a monster that backs away from its target, breathes a fire area that can hurt everything
 * inside at intervals, answers ordinary hits with a delayed counter box, and can self-destruct
 * when it dies. Start picks the element that triggers self-destruction from the block type, and
 * only the Water block type sets up the counter. Damage records the element of each hit. When
 * Death runs, a match with that element starts the slot-4 skill and raises the AI flag
 * IsLastSkill. OnActionEnd then finishes the real death. While isLastSkill is set, damage and
 * status ailments are ignored. If the AI controller attaches late, Update copies the flag across
 * and resumes the matching behaviour.
 */
using AISystem;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 魔獣フルッティトルトゥース
/// </summary>
public class Monster_0028 : LowMonster
{
    /// <summary>
    /// Enemy skill slot that holds the counter skill.
    /// </summary>
    private const int COUNTER_SKILLID_NUM = 5;

    /// AIコントローラー.
    private EnemyAIController aiController = null;
    /// AIランタイムコントローラー.
    private AIRuntimeController aiRuntimeController = null;
    /// 火炎エリア.
    private AngleArea fireBreathArea = null;
    /// 判定.
    private AttackCollision ac = null;
    /// 影オブジェクト.
    private GameObject shadowRoot = null;

    /// 最終スキルフラグ.
    private BoolParameter isLastSkillParameter = null;
    /// <summary>
    /// Set once Death begins. It blocks damage, status ailments and re-entry into Death, and Update
    /// mirrors it into the AI parameter.
    /// </summary>
    private bool isLastSkill = false;
    /// <summary>
    /// 被ダメージ時の属性
    /// </summary>
    private Refer.ElementType damageElement = Refer.ElementType.None;
    /// <summary>
    /// 自爆に反応する属性
    /// </summary>
    private Refer.ElementType explodeElementType = Refer.ElementType.None;

    /// <summary>
    /// 反撃エフェクト
    /// </summary>
    private Vector3 counterRange;//射程
    /// <summary>
    /// Zero keeps the counter disabled. Only SetupCounter assigns a value.
    /// </summary>
    private int counterEffectId = 0;
    private AttackTable.Data counterAttackData = null;
    /// <summary>
    /// The counter is allowed once counterDelayTimer reaches this value. It stays 0, so the timer
    /// never advances, until SetupCounter runs.
    /// </summary>
    private float counterDelay = 0;//次攻撃までの待機時間
    private float counterDelayTimer = 0;//次攻撃までの待機時間

    #region Unity

    /// <summary>
    /// 影の生成
    /// </summary>
    protected override void SetupShadow()
    {
        // The shadow root is kept so that SetObjVisible can hide it along with the body.
        shadowRoot = base.SetupShadow( 1.75f, false, false );
    }

    /// <summary>
    /// 逃げる
    /// </summary>
    protected virtual void Escape()
    {
        // A retreat already in progress is not restarted.
        if ( StateContext.CurrentState is CharacterStateMoveToTargetPaths )
        {
            return;
        }

        if ( null == TargetObject )
        {
            return;
        }

        CharacterStateMoveToTargetPaths state = new CharacterStateMoveToTargetPaths( this );

        // 逃げた時の移動幅を計算
        float distance = Vector3.Distance( TargetObject.myTransform.position, myTransform.position );
        // The retreat distance is the current gap clamped to 3–6. For example, 10 becomes 6 and 1
        // becomes 3.
        if ( 6.0f < distance )
        {
            distance = 6.0f;
        }
        else if ( 3.0f > distance )
        {
            distance = 3.0f;
        }

        // プレイヤーと魔獣の間に壁があるなら、そこまでしか下がらない
        Vector3 escapePos = myTransform.position - ( ( TargetObject.myTransform.position - myTransform.position ).normalized * distance );

        // escapePos is distance units straight back, away from the target.
        Vector3 vec = escapePos - myTransform.position;

        // 魔獣からrayを飛ばして間に壁がないかチェック
        Ray ray = new Ray( myTransform.position, vec );
        RaycastHit hitInfo = new RaycastHit();

        // The ray is limited to the retreat length, so only a wall before the destination shortens
        // it to the hit point.
        if ( Physics.Raycast( ray, out hitInfo, vec.magnitude ) )
        {
            escapePos = hitInfo.point;
        }

        state.paths.Add( escapePos );
        // Finishing the retreat returns the monster to idle.
        state.onComplete = () =>
        {
            // 通常へ戻す
            Idle( false );
        };
        StateContext.SetState( state );
    }


    /// <summary>
    /// 初期化
    /// </summary>
    protected override void Awake()
    {
        MoveSpeed = 1.0f;
        RotateSpeed = 2.0f;
        base.Awake();
    }


    /// <summary>
    /// Start.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        aiController = controller as EnemyAIController;
        if ( null != aiController && null != aiController.aiRuntimeController )
        {
            aiRuntimeController = aiController.aiRuntimeController;

            // 最終スキルフラグ
            isLastSkillParameter = aiRuntimeController.controller.GetParameter( "IsLastSkill" ) as AISystem.BoolParameter;
            // The AI starts with the last-skill flag cleared.
            isLastSkillParameter.Value = false;
        }

        // The None block type explodes on Fire hits. Water explodes on Water hits and also gets
        // the counter. Other block types leave None, which matches hits that carry no element.
        switch ( GetBlockType() )
        {
            case Refer.BlockType.None:
                explodeElementType = Refer.ElementType.Fire;
                break;
            case Refer.BlockType.Water:
                explodeElementType = Refer.ElementType.Water;
                SetupCounter( 8373 );
                break;
        }
    }

    /// <summary>
    /// 通常時のカウンター(属性で変わるかも)
    /// </summary>
    void SetupCounter( int effectId )
    {
        counterEffectId = effectId;
        var skillId = GetEnemySkillId( COUNTER_SKILLID_NUM );
        if ( ActionSkillTable.Datas.ContainsKey( skillId ) )
        {
            var skillData = ActionSkillTable.Datas[skillId];
            // The counter box is a cube with the skill's range on every axis. Only the first
            // attack id of the skill is used.
            counterRange = Vector3.one * skillData.range;
            var attackId = skillData.attackIds[0];
            if ( AttackTable.Datas.ContainsKey( attackId ) )
            {
                counterAttackData = AttackTable.Datas[attackId];
            }
        }
        counterDelay = 3.5f;
    }
    

    /// <summary>
    /// 更新
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // コントローラ更新
        if ( null == aiRuntimeController )
        {
            aiController = controller as EnemyAIController;
            // If the controller appears after death has begun, the flag is restored and Dead runs
            // directly instead of Idle.
            if ( null != aiController && null != aiController.aiRuntimeController && null == aiRuntimeController )
            {
                aiRuntimeController = aiController.aiRuntimeController;

                isLastSkillParameter = aiRuntimeController.controller.GetParameter( "IsLastSkill" ) as AISystem.BoolParameter;
                isLastSkillParameter.Value = isLastSkill;

                // 行動パターン
                if ( !isLastSkill )
                {
                    Idle( false );
                }
                else
                {
                    Dead();
                }
            }
        }
        // The timer stops once it reaches the delay, so it cannot grow without bound between
        // counters.
        if ( counterDelay > counterDelayTimer )
        {
            counterDelayTimer += Singleton<TimeManager>.I.DeltaTime3D;
        }
    }

    /// <summary>
    /// 火炎の消去
    /// </summary>
    /// <param name="time">(Unused)時間.</param>
    public void ErasefireBreathArea( float time )
    {
        if ( null != fireBreathArea )
        {
            EraseAngleArea( fireBreathArea, time );
            fireBreathArea = null;
        }
    }

    /// <summary>
    /// 火炎の生成
    /// </summary>
    private void CreateFireBreath( object[] args /*bool isWhile, float range, float angle, float time, int hitId, float spaceTime*/ )
    {
        // args layout: [0] start or stop, [1] range, [2] angle, [3] time, [4] hit index into
        // currentAttack, [5] damage interval, [6] whether the area deals damage.
        var isWhile = (bool)args[0];
        bool isDamage = (bool)args[6];
        if ( isWhile )
        {
            fireBreathArea = CreateAngleArea( (float)args[1], (float)args[2], (float)args[3], Color.red );

            if ( isDamage )
            {
                // The attack collision lives on the area object, so it goes away when the area is
                // erased.
                ac = fireBreathArea.gameObject.AddComponent<AttackCollision>();
                ac.SetupAttacker( this );
                ac.attack.IsFlying = true;
                ac.SetCollisionData( 3.5f, AttackValue, Hit );
                if ( null != currentAttack )
                {
                    ac.hit = currentAttack.hitDatas[(int)args[4]];
                }
                StartCoroutine( FireDamage( (float)args[5] ) );
            }

        }
        else
        {
            if ( null != fireBreathArea )
            {
                // Clearing the area also ends any FireDamage loop, because that loop checks
                // whether the area is still the same one.
                ac = null;
                EraseAngleArea( fireBreathArea, (float)args[3] );
                fireBreathArea = null;
            }
        }
    }

    /// <summary>
    /// Hurts every character inside the area every spaceTime seconds, offset by half an interval.
    /// For example, spaceTime 1 hurts at 0.5 s, 1.5 s, 2.5 s and so on.
    /// </summary>
    private IEnumerator FireDamage( float spaceTime )
    {
        AngleArea area = fireBreathArea;
        yield return new WaitForSeconds( spaceTime * 0.5f );

        // The captured reference stops this loop once the area is erased or replaced by a newer
        // breath.
        if ( null != fireBreathArea && area == fireBreathArea )
        {
            var charas = fireBreathArea.GetCharactersInside( fireBreathArea.FilterOwner );

            foreach ( var chara in charas )
            {
                chara.BeHurt( chara.gameObject, ac );
            }

            yield return new WaitForSeconds( spaceTime * 0.5f );

            // The loop restarts itself after the second half-wait, as long as the same area still
            // exists.
            if ( area == fireBreathArea ) StartCoroutine( FireDamage( spaceTime ) );
        }
    }

    /// <summary>
    /// 死亡完了
    /// </summary>
    public override void OnCompleteDead()
    {
        base.OnCompleteDead();

        if ( null != fireBreathArea )
        {
            EraseAngleArea( fireBreathArea, 0.25f );
            fireBreathArea = null;
        }
    }

    /// <summary>
    /// ダメージ(死亡の為、ダメージを受けない)
    /// </summary>
    public override int Damage( DamageData damage )
    {
        // During the self-destruct skill the monster takes no damage, and the recorded element
        // stays fixed.
        if ( isLastSkill )
        {
            return 0;
        }

        // 起爆反応属性を取得
        damageElement = damage.Element;

        // The hit's element is recorded before base damage runs, so a killing blow sets the
        // element that Death compares.
        return base.Damage( damage );
    }

    /// <summary>
    /// ダメージ量
    /// </summary>
    protected override int EvaluateDamageData( DamageData damage )
    {
        int atk = base.EvaluateDamageData( damage );

        // The counter is checked on every evaluated hit, whatever the damage amount.
        NormalAttackCounter( damage );

        return atk;
    }

    void NormalAttackCounter( DamageData damage )
    {
        // The counter does not fire when it is not set up, when the hit comes from an action
        // skill, or when the monster has a blocking status.
        if ( counterEffectId <= 0 || counterAttackData == null ) return;
        //action skill check
        if ( IsActionSkill( damage.SkillId ) ) { return; }
        //ignore when has undesirable status
        if ( HaveUndesirableStatusForCounter() ) { return; }
        // For example, a counter at t=0 ignores a hit at 2 s but answers one at 3.5 s.
        if ( counterDelay > counterDelayTimer ) { return; }
        counterDelayTimer = 0;
        PlayEffect( counterEffectId, myTransform, Vector3.zero );
        AttackCollision.CreateAttackBoxCollision( this, gameObject, counterAttackData, 0, Vector3.zero, counterRange, string.Empty, 1f );
    }

    /// <summary>
    /// 状態異常
    /// </summary>
    public override void Status( StatusData status )
    {
        if ( isLastSkill ) { return; }

        base.Status( status );
    }

    /// <summary>
    /// 死亡処理(自爆)
    /// </summary>
    public override void Death()
    {
        // Only the original or standalone instance decides how the monster dies.
        if ( !IsOriginal && !IsStandalone ) { return; }

        // 最終スキル処理中
        if ( isLastSkill )
        {
            return;
        }
        // Later Death calls now return early, which prevents the skill from starting twice.
        isLastSkill = true;

        // ターゲット不可能
        IsTargetable = false;

        // この段階でHPは0になっている
        HideHpBar();

        Idle( false );

        // 折り返し分
        if ( explodeElementType == damageElement )
        {
            // The final hit matched the trigger element, so the AI is told this is the last skill.
            if ( null != isLastSkillParameter )
            {
                isLastSkillParameter.Value = true;
            }
            // Death is finished later, in OnActionEnd, once this skill ends.
            Skill( GetEnemySkillId( 4 ) );
        }
        // 自爆にダメージしないときは、そのまま死亡
        else
        {
            Dead();
        }
    }

    /// <summary>
    /// Goes straight to base death and skips this class's self-destruct check.
    /// </summary>
    public void Dead()
    {
        base.Death();
    }

    /// <summary>
    /// ビジュアルセットの表示/非表示
    /// </summary>
    /// <param name="isVisible">ビジュアルセットの表示/非表示フラグ</param>
    public void SetObjVisible( bool isVisible )
    {
        shadowRoot.SetActive( isVisible );
        SetVisible( isVisible );
    }

    /// <summary>
    /// 振り向き移動
    /// </summary>
    public override CharacterStateMoveTurning MoveTurning()
    {
        CharacterStateMoveTurning state = new CharacterStateMoveTurning( this );
        // The turn lasts a random 2.5–5.5 s at half speed.
        state.timer = UnityEngine.Random.Range( 2.5f, 5.5f );
        state.speed = 0.5f;

        StateContext.SetState( state );
        return state;
    }

    /// <summary>
    /// アクティブスキル終了イベント
    /// </summary>
    /// <param name="skill">スキルレコード</param>
    public override void OnActionEnd( ActionSkillTable.Data skill )
    {
        base.OnActionEnd( skill );
        // Any breath area left over from the finished action is erased.
        if ( null != fireBreathArea )
        {
            EraseAngleArea( fireBreathArea, 0.25f );
            fireBreathArea = null;
        }

        if ( !IsVisible )
        {
            Visible( true );
        }

        if ( IsOriginal || IsStandalone )
        {
            // 死亡スキルの発動後なら
            if ( isLastSkill )
            {
                // After the self-destruct skill ends, the real base death finally runs.
                base.Death();
            }
        }
    }

    #endregion
}
