/*
 * A boss part that rides on another enemy and can later be fired off on its own. On Start it finds
 * its parent in the current stage: the enemy with the same group and a clusterId one lower. It
 * attaches to that parent's "Effect{val1}_pos" node and dies at once if either cannot be found.
 * While attached, each Update snaps it back onto the node and runs a damage field that hurts
 * nearby friendly characters, with a per-character cooldown. RequestShootAttack detaches it,
 * starts enemy skill 0 and sets isValidStandaloneUpdate. That flag turns on base position updates
 * and the plain Wait idle motion, and turns off the field. It also makes a later return to the
 * idle state kill the part.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/**
 * 2036
 */
public class Monster_2036 : BossMonster {
    /// <summary>
    /// The same index is read for the stat check and passed to the collision. Start keeps the table
    /// only when hitDatas has at least two entries, so index 1 exists.
    /// </summary>
    private const int DAMAGE_FIELD_HIT_IDX              = 1;
    /// <summary>
    /// Compared against the gap between the two body surfaces: centre distance minus both radii.
    /// </summary>
    private const float DAMAGE_FIELD_RANGE              = 1.0f;
    /// <summary>
    /// Seconds a character must wait before the field can hit it again, counted down with
    /// DeltaTime3D.
    /// </summary>
    private const float DAMAGE_FIELD_INTERVAL_TIME      = 3.0f;

    public override bool IsMainBody { get { return false; } }

    private InGameManager.Enemy parentEnemyData;
    private Monster parentMonster;
    private Transform parentOriginal;
    private string attachNodeName;
    /// <summary>
    /// True only while parented to the parent's effect node. UpdateMonster re-snaps only while it
    /// is set.
    /// </summary>
    private bool isAttachParent;

    /// <summary>
    /// Only RequestShootAttack sets this. It gates UpdatePosition, the idle-state death check, the
    /// idle motion and the damage field.
    /// </summary>
    private bool isValidStandaloneUpdate;

    /// <summary>
    /// Remaining cooldown per character. Death sets it to null, which stops updateDamageField.
    /// </summary>
    private Dictionary<Character, float> damageFieldAttackTimer;
    private AttackTable.Data damageFieldAttackTable;
    private EffectController damageFieldEffect;

    #region MonoBehaviour function
    protected override void Awake() {
        base.Awake();
        this.AddDamageSphere( this.SearchTransform( "Root", false), 0.5f, Vector3.zero );
        this.IsEnableCage = false;
    }

    protected override void Start() {
        base.Start();

        // 親を抽出
        if ( Singleton<InGameManager>.I.stages.ContainsKey( Singleton<InGameManager>.I.currentStageId ) ) {
            InGameManager.Stage stageData = Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId];
            if ( stageData != null ) {
                // The parent is matched by group and by the cluster just before this one, e.g.
                // clusterId 3 looks for clusterId 2. If the stage is missing, parentEnemyData
                // stays null.
                parentEnemyData = stageData.enemies.Find(
                    o => o.data.group == this.stageEnemyData.data.group && o.data.clusterId == this.stageEnemyData.data.clusterId - 1 );
            }
        }

        this.damageFieldAttackTimer = new Dictionary<Character, float>();
        // The field uses the first attack of enemy skill 0, the same skill RequestShootAttack
        // fires.
        int damageFieldAttackId = ActionSkillTable.Datas[this.GetEnemySkillId(0)].attackIds[0];
        this.damageFieldAttackTable = AttackTable.Datas[damageFieldAttackId];
        if ( this.damageFieldAttackTable.hitDatas.Count <= 1 )
        {
            this.damageFieldAttackTable = null;
        }

        this.isAttachParent = false;
        // Saved so RequestShootAttack can restore the original parent after detaching.
        this.parentOriginal = this.myTransform.parent;
        this.parentMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup( GroupID ).Find( o => o.stageEnemyData == this.parentEnemyData ) as Monster;
        if ( null != this.parentMonster ) {
            // For example, val1 of 2 gives "Effect2_pos".
            this.attachNodeName = "Effect" + this.stageEnemyData.data.val1.ToString() + "_pos";
            Transform effectTrans = this.parentMonster.SearchTransform( this.attachNodeName, false );
            if ( null != effectTrans ) {
                this.myTransform.parent = effectTrans;
                this.myTransform.localPosition = Vector3.zero;
                this.myTransform.localRotation = Quaternion.identity;
                this.isAttachParent = true;
            }
        }

        // With no parent monster or no node, the references are cleared and the part dies
        // immediately.
        if ( !this.isAttachParent ) {
            this.parentMonster = null;
            this.attachNodeName = null;
            this.Death();
        }
        else {
            this.UpdateMonster();
        }
    }

    protected override void Update() {
        base.Update();
        this.UpdateMonster();
        this.updateDamageField();
    }

    public override void UpdatePosition() {
        // While attached, the parent node moves it, so base movement runs only after the shot.
        if ( this.isValidStandaloneUpdate ) {
            base.UpdatePosition();
        }
    }
    #endregion

    public override void Status( StatusData status ) {
    }

    protected void UpdateMonster() {
        if ( !this.IsDead() ) {
            // Only original or standalone instances decide death. Other instances just follow the
            // parent node.
            if ( this.IsOriginal || this.IsStandalone ) {
                // 親のゲームオブジェクトがなかったら倒す
                if ( null == this.parentMonster || this.parentMonster.IsDead() ) {
                    this.Death();
                    return;
                }

                // 本体だったら現在のステートを見て判定する
                if ( this.isValidStandaloneUpdate ) {
                    // After the shot, a return to idle means skill 0 has finished, so the part
                    // removes itself.
                    if ( StateContext.CurrentState is CharacterStateIdle ) {
                        this.Death();
                        return;
                    }
                }
            }
            else {
                if ( this.isAttachParent && null != this.parentMonster ) {
                    Transform effectTrans = this.parentMonster.SearchTransform( this.attachNodeName, false );
                    if ( null != effectTrans ) {
                        this.myTransform.parent = effectTrans;
                        this.myTransform.localPosition = Vector3.zero;
                        this.myTransform.localRotation = Quaternion.identity;
                    }
                }
            }
        }
    }

    public void updateDamageField() {
        if ( this.damageFieldAttackTable == null ) {
            return;
        }

        // The field exists only while attached, before RequestShootAttack.
        if ( this.isValidStandaloneUpdate ) {
            return;
        }

        if ( this.damageFieldAttackTimer != null ) {
            float selfRadius = this.GetRadius();
            List<Character> friends = Singleton<CharacterManager>.I.SearchValidFriends();
            foreach( Character chara in friends )
            {
                if ( !chara.IsOriginal && !chara.IsStandalone ) {
                    continue;
                }

                if ( chara.IsEnemy() )
                    continue;

                if ( chara.IsNoDamage )
                    continue;

                if ( chara.IsRolling() )
                    continue;

                Character.StateID stateID = (Character.StateID)chara.StateContext.CurrentState.GetID();
                if ( stateID == Character.StateID.DamageBlast || stateID == Character.StateID.DamageUpper || stateID == Character.StateID.InCapsule )
                    continue;

                if( chara.StateContext.CurrentState is CharacterStateWarp || chara.StateContext.CurrentState is CharacterStateStandbyWarp )
                    continue;

                CharacterStateAction act = chara.StateContext.CurrentState as CharacterStateAction;
                if ( act != null && IsActionSkill( act.SkillId ) )
                    continue;

                // プレイヤーの専用判定
                if ( chara is Player ) {
                    Player player = chara as Player;
                    if ( player.IsReturning || player.IsAppearing ) {
                        continue;
                    }
                }

                // If the second hit's stat is Freeze, characters already frozen are skipped.
                int hitDataIndex = this.damageFieldAttackTable.hitDatas[DAMAGE_FIELD_HIT_IDX].stat;
                switch ( hitDataIndex ) {
                case ( int )Refer.AbnormalState.Freeze : {
                    if ( null != chara.GetStatus( Refer.Status.Freeze ) ) {
                        continue;
                    }

                    break;
                }
                }
                
                float dist = ( chara.GetCenterPosition() - this.myTransform.position ).magnitude;
                // Example: centre distance 2.0, own radius 0.5 and character radius 0.8 give a gap
                // of 0.7, which is a hit. A distance of 3.0 gives 1.7, which is no hit.
                if ( dist - selfRadius - chara.GetRadius() < DAMAGE_FIELD_RANGE ) {
                    if ( !this.damageFieldAttackTimer.ContainsKey( chara ) ) {
                        this.damageFieldAttackTimer.Add( chara, 0.0f );
                    }

                    // A positive timer means the character is still cooling down.
                    if ( 0.0f < this.damageFieldAttackTimer[chara] ) {
                        continue;
                    }

                    AttackCollision atkColl = AttackCollision.CreateAttackBoxCollision(this, chara.gameObject, this.damageFieldAttackTable, DAMAGE_FIELD_HIT_IDX, Vector3.zero, Vector3.zero, string.Empty, 1.0f);
                    chara.BeHurt(this.gameObject, atkColl);
                    // The character cannot be hit again until about three seconds of DeltaTime3D
                    // have passed.
                    this.damageFieldAttackTimer[chara] = DAMAGE_FIELD_INTERVAL_TIME;
                }
            }

            // 経過時間分タイマーを減算
            float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;
            // The keys are copied so values can be written while looping. Timers drop only while
            // positive; a slightly negative value still counts as ready. Entries are never
            // removed.
            List<Character> keys = new List<Character>( this.damageFieldAttackTimer.Keys );
            foreach ( Character key in keys ) {
                if ( 0.0f < this.damageFieldAttackTimer[key] ) {
                    this.damageFieldAttackTimer[key] -= deltaTime;
                }
            }
        }
    }

    public override void Death() {
        if( null != this.damageFieldEffect )
        {
            Singleton<EffectManager>.I.Destroy( this.damageFieldEffect, true );
            this.damageFieldEffect = null;
        }

        this.damageFieldAttackTimer = null;

        base.Death();
    }

    #region Motion

    public override void PlayMotionIdle() {
        if ( this.isValidStandaloneUpdate ) {
            // After the shot, the Wait motion is played directly instead of the base idle.
            this.currentAnimationName = this.GetMotionName(MotionList.Wait);
            Motion.CrossFade(this.animation, this.currentAnimationName, -1);
        }
        else {
            base.PlayMotionIdle();
        }
    }

    // アイドル：やられ中
    public override void PlayMotionIdleStun() {
        // Stun, walk, run, damage and guard motions all fall back to this idle.
        this.PlayMotionIdle();
    }

    // 歩行
    public override void PlayMotionWalk() {
        this.PlayMotionIdle();
    }

    // 移動
    public override void PlayMotionRun() {
        this.PlayMotionIdle();
    }

    // やられ
    public override void PlayMotionDamage() {
        this.PlayMotionIdle();
    }

    // ブロック
    public override void PlayMotionGuard() {
        this.PlayMotionIdle();
    }
    #endregion

    public override void ShowExplamationMark() {
    }

    protected override bool CanKnockBack() {
        return false;
    }

    public override bool IsShowNameBossAppear() {
        return false;
    }

    public override bool IsDisplayMinimap() {
        return false;
    }

    public void RequestShootAttack() {
        // The original parent is restored, and the node's world position and rotation are written
        // as local values under it.
        this.myTransform.parent = this.parentOriginal;
        this.isAttachParent = false;
        if ( null != this.parentMonster && !string.IsNullOrEmpty( this.attachNodeName ) ) {
            Transform effectTrans = this.parentMonster.SearchTransform( this.attachNodeName, false );
            if ( null != effectTrans ) {
                this.myTransform.localPosition = effectTrans.position;
                this.myTransform.localRotation = effectTrans.rotation;
            }
        }

        // Skill 0 starts from idle. Once the flag is set, the next UpdateMonster treats a return
        // to idle as the end of the shot.
        this.Idle( false );
        this.Skill( this.GetEnemySkillId( 0 ) );
        this.isValidStandaloneUpdate = true;
    }
}
