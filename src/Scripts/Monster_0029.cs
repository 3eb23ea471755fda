/*
 * Defines a monster with a normal mode, a charging mode entered when it takes Thunder damage, and
 * a funnel mode in which up to three floating funnels fire beams. Changes between modes go through
 * ModeChange, which starts a mode-change state. OnPreModeChange records the new mode, keeps the AI
 * parameters IsFunnelMode, IsCharging and ActionCount in step, and clears the funnels when funnel
 * mode ends. In funnel mode, Update moves each funnel that is moving, fires from each funnel that
 * is ready, and switches to mode 10 once CheckFunnels finds no entries. In co-op, moving, firing
 * and deleting a funnel are broadcast by the original instance and replayed by HandleCoopEvent
 * with syncing turned off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AISystem;

/// <summary>
/// 魔獣アジミレインダーク
/// </summary>
public class Monster_0029 : LowMonster
{
    EnemyAIController aiController = null;
    AIRuntimeController aiRuntimeController = null;

    /// <summary>
    /// Id from the last OnPreModeChange. 11 means funnel mode, in which status ailments are
    /// ignored.
    /// </summary>
    private int mode = 0;
    /// <summary>
    /// Charge effect created on entering mode 1 and destroyed on death.
    /// </summary>
    private EffectController chargeEf = null;
    private int effectId = 1351;

    BoolParameter isChargingParameter = null;
    BoolParameter isFunnelModeParameter = null;
    private bool isCharging = false;
    private bool isFunnelMode = false;

    IntParameter actionCountParameter = null;
    /// <summary>
    /// Number of finished skills since the last mode change. It is mirrored to the AI parameter
    /// ActionCount.
    /// </summary>
    int actionCount = 0;

    /// <summary>
    /// Move time from the last launch, reused when Update moves a funnel.
    /// </summary>
    float funnelMoveTime = 0f;
    /// <summary>
    /// Launch point for new funnels, found under the name "Root".
    /// </summary>
    Transform shotTransform;

    /// <summary>
    /// One slot per funnel number 0–2. A slot is filled by LaunchFunnel.
    /// </summary>
    private FunnelController[] Funnels = new FunnelController[3];
    /// <summary>
    /// Both tables are indexed by MonsterDiff. A MonsterDiff outside the table falls back to entry
    /// 0.
    /// </summary>
    private string[] FunnelActionName = new string[] { "act_10029102", "act_10029104", "act_10029105" };
    private int[] FunnelActionId = new int[] { 10029002, 10029004, 10029005 };

    #region Unity
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        // Each AI parameter is optional. A missing one is skipped and its field stays null.
        aiController = controller as EnemyAIController;
        if ( null != aiController && null != aiController.aiRuntimeController )
        {
            aiRuntimeController = aiController.aiRuntimeController;

            //AI連携しているかどうか
            isChargingParameter = aiRuntimeController.controller.GetParameter( "IsCharging" ) as AISystem.BoolParameter;
            if ( null != isChargingParameter )
            {
                isChargingParameter.Value = isCharging;
            }

            //間欠攻撃中フラグ
            isFunnelModeParameter = aiRuntimeController.controller.GetParameter( "IsFunnelMode" ) as AISystem.BoolParameter;
            if ( null != isFunnelModeParameter )
            {
                isFunnelModeParameter.Value = false;
            }

            //間欠攻撃発射回数
            actionCountParameter = aiRuntimeController.controller.GetParameter( "ActionCount" ) as AISystem.IntParameter;
            if ( null != actionCountParameter )
            {
                actionCountParameter.Value = actionCount;
            }
        }

        // shotTransform is needed before any LaunchFunnel call, since that method uses it without
        // a null check.
        shotTransform = SearchTransform( "Root", false );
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
            // Same parameter setup as Start, for a controller that attaches after Start. Idle then
            // starts the behaviour.
            if ( null != aiController && null != aiController.aiRuntimeController && null == aiRuntimeController )
            {
                aiRuntimeController = aiController.aiRuntimeController;

                //AI連携しているかどうか
                isChargingParameter = aiRuntimeController.controller.GetParameter( "IsCharging" ) as AISystem.BoolParameter;
                if ( null != isChargingParameter )
                {
                    isChargingParameter.Value = isCharging;
                }

                //間欠攻撃中フラグ
                isFunnelModeParameter = aiRuntimeController.controller.GetParameter( "IsFunnelMode" ) as AISystem.BoolParameter;
                if ( null != isFunnelModeParameter )
                {
                    isFunnelModeParameter.Value = false;
                }

                //間欠攻撃発射回数
                actionCountParameter = aiRuntimeController.controller.GetParameter( "ActionCount" ) as AISystem.IntParameter;
                if ( null != actionCountParameter )
                {
                    actionCountParameter.Value = actionCount;
                }

                Idle( false );
            }
        }
        else
        {
            // 間欠無敵＆遠距離ファンネル発射モードへの分岐処理
            if ( null != aiController && isFunnelMode )
            {
                // ファンネルがすべて死んだらモードチェンジ
                if ( CheckFunnels() == 0 )
                {
                    // Losing every funnel ends funnel mode through mode 10.
                    ModeChange( 10 );
                }
                else
                {
                    for ( int i = 0; i < Funnels.Length; i++ )
                    {
                        if ( null != Funnels[i] )
                        {
                            // A moving funnel is given a new move each frame with the last
                            // launch's move time.
                            if ( Funnels[i].FunnelStep == FunnelController.Step.Moving )
                            {
                                MoveFunnnel( i, funnelMoveTime );
                            }
                            else if ( Funnels[i].FunnelStep == FunnelController.Step.ReadyToShoot )
                            {
                                // Hit index 0, bullet type 77, speed 20, 4 bullets, 0.25 s apart.
                                // ShootFunnel sets the funnel to Shoot, so this fires once per
                                // ready funnel.
                                ShootFunnel( i, 0/*hitid*/, 77, 20.0f, 4, 0.25f );
                            }
                        }
                    }
                }
            }
        }
    }
    #endregion

    #region Overrideではない
    /// <summary>
    /// Funnel packets are replayed with isSync false so that they are not broadcast again. Type 0
    /// moves, 1 shoots and 2 deletes. Any other packet type goes to the base class, and a funnel
    /// packet with an unknown Type is still reported as handled.
    /// </summary>
    public override bool HandleCoopEvent( Coop_Model_Base model )
    {
        PACKET_TYPE packetType = model.packet_type;

        switch ( packetType )
        {
            case PACKET_TYPE.FUNNEL_BULLET_ACTION:
                {
                    Coop_Model_FunnelBulletAction modelFunnnelBullet = (Coop_Model_FunnelBulletAction)model;

                    switch ( modelFunnnelBullet.Type )
                    {
                        case 0:
                            MoveFunnnel( modelFunnnelBullet.No, modelFunnnelBullet.MoveTime, isSync: false );
                            break;
                        case 1:
                            ShootFunnel( modelFunnnelBullet.No, modelFunnnelBullet.HitId, modelFunnnelBullet.BulletType, modelFunnnelBullet.BulletSpeed, modelFunnnelBullet.bulletNum, modelFunnnelBullet.BulletShootSpan, isSync: false );
                            break;
                        case 2:
                            DeleteFunnnel( modelFunnnelBullet.No, isSync: false );
                            break;
                    }
                }
                break;
            default:
                return base.HandleCoopEvent( model );
        }

        return true;
    }

    /// <summary>
    /// ファンネル移動の分岐処理
    /// </summary>
    /// <param name="no">ファンネル番号.</param>
    /// <param name="moveTime">移動時間.</param>
    public void MoveFunnnel(int no, float moveTime, bool isSync = true)
    {
        // An out-of-range number or an empty slot is ignored.
        if (Funnels.Length <= no) return;
        if (null == Funnels[no]) return;

        Funnels[no].SetFunnelProp(no, moveTime);

        if (CoopManager.IsSynchronize)
        {
            //Originalの時は同期処理を行う
            if (isSync && IsOriginal)
            {
                // Only the original instance broadcasts, so a packet is never sent twice.
                Coop_Model_FunnelBulletAction model = new Coop_Model_FunnelBulletAction();
                model.Type = 0;
                model.No = no;
                model.MoveTime = moveTime;
                model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
                Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model);
            }
        }
    }

    /// <summary>
    /// ファンネル発射の分岐処理
    /// </summary>
    /// <param name="no">ファンネル番号.</param>
    /// <param name="hitId">HID.</param>
    /// <param name="type">タイプ.</param>
    public void ShootFunnel(int no, int hitId, int type, float speed, int bulletNum, float shootSpan, bool isSync = true)
    {
        if (Funnels.Length <= no) return;
        if (null == Funnels[no]) return;

        // The beam coroutine waits and fires on its own. Setting the funnel to Shoot stops Update
        // from firing it again.
        StartCoroutine(FunnelBeam(hitId, type, speed, no, bulletNum, shootSpan));
        Funnels[no].FunnelStep = FunnelController.Step.Shoot;

        if (CoopManager.IsSynchronize)
        {
            //Originalの時は同期処理を行う
            if (isSync && IsOriginal)
            {
                Coop_Model_FunnelBulletAction model = new Coop_Model_FunnelBulletAction();
                model.Type = 1;
                model.No = no;
                model.HitId = hitId;
                model.BulletType = type;
                model.BulletSpeed = speed;
                model.bulletNum = bulletNum;
                model.BulletShootSpan = shootSpan;
                model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
                Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model);
            }
        }
    }

    /// <summary>
    /// 死亡処理
    /// </summary>
    public override void Death(int skillId, StageObject attacker)
    {
        base.Death(skillId, attacker);
        // All funnels are destroyed on death, without sending a packet.
        DeleteFunnel();

        if (null != chargeEf)
        {
            Singleton<EffectManager>.I.Destroy(chargeEf, true);
            chargeEf = null;
        }
    }

    /// <summary>
    /// ステート異常
    /// </summary>
    /// <param name="status">ステータス.</param>
    public override void Status( StatusData status )
    {
        // In funnel mode, status ailments are ignored.
        if ( mode == 11 ) return;

        base.Status( status );
    }

    /// <summary>
    /// ダメージ
    /// </summary>
    public override int Damage( DamageData damage )
    {
        // A Thunder hit while not charging requests mode 1 before damage is applied.
        if ( Refer.ElementType.Thunder == damage.Element && !isCharging )
        {
            ModeChange( 1 );
        }

        return base.Damage( damage );
    }

    /// <summary>
    /// モードチェンジ
    /// </summary>
    /// <param name="modeParam">モード.</param>
    public void ModeChange(int modeParam)
    {
        // A request is ignored while a mode change is already playing.
        if ( StateContext.CurrentState is MonsterStateModeChange ) { return; }

        // Mode 1 keeps an empty action name. Only modes 10 and 11 get one.
        string actionName = string.Empty;

        if (modeParam == 10)
        {
            actionName = "act_10029006";
        }
        else if (modeParam == 11)
        {
            // For example, MonsterDiff 5 is outside the three names, so the first name is used.
            if (FunnelActionName.Length <= MonsterDiff)
            {
                actionName = FunnelActionName[0];
            }
            else
            {
                actionName = FunnelActionName[MonsterDiff];
            }
        }

        // 現在のモードと異なる時は遷移
        if (mode != modeParam)
        {
            // The state runs only when the mode actually differs. Asking for 11 while already in
            // 11 does nothing.
            MonsterStateModeChange state = new MonsterStateModeChange( this );
            state.Setup( modeParam, actionName );
            StateContext.SetState( state );
        }
    }

    /// <summary>
    /// モードチェンジを行う
    /// </summary>
    /// <param name="id">ID.</param>
    public override void OnPreModeChange(int id)
    {
        // Sets the mode and its AI flags. Modes 10 and 1 remove the funnels and clear funnel mode.
        mode = id;

        switch ( id )
        {
            case 10:
                DeleteFunnel();
                isFunnelMode = false;
                if ( null != isFunnelModeParameter )
                {
                    isFunnelModeParameter.Value = isFunnelMode;
                }
                break;
            case 11:
                isFunnelMode = true;
                if ( null != isFunnelModeParameter )
                {
                    isFunnelModeParameter.Value = isFunnelMode;
                }
                break;
            case 1:
                DeleteFunnel();
                isFunnelMode = false;
                if ( null != isFunnelModeParameter )
                {
                    isFunnelModeParameter.Value = isFunnelMode;
                }
                isCharging = true;
                // The charge effect is created only once, even if mode 1 is entered again.
                if (null == chargeEf)
                {
                    chargeEf = PlayEffect( effectId, "Root", Vector3.zero );
                }
                if ( null != isChargingParameter )
                {
                    isChargingParameter.Value = isCharging;
                }
                break;
        }

        // Every mode change, including ids outside the switch, sets the action count back to zero.
        actionCount = 0;
        if ( null != actionCountParameter )
        {
            actionCountParameter.Value = actionCount;
        }
    }

    /// <summary>
    /// ファンネル生成の分岐処理
    /// </summary>
    /// <returns>射出された弾</returns>
    /// <param name="args">引数</param>
    protected BulletController LaunchFunnel( object[] args )
    {
        // args layout: [0] hit index, [1] bullet type, [2] speed, [3] funnel number, [4] move
        // time. The move time is also stored for Update.
        int hitId = (int)args[0];
        int type = (int)args[1];
        float speed = (float)args[2];
        int funnelId = (int)args[3];
        float moveTime = (float)args[4];
        funnelMoveTime = moveTime;
        return LaunchFunnel( hitId, type, speed, funnelId, moveTime );
    }

    public BulletController LaunchFunnel( int hitId, int type, float speed, int funnelId, float moveTime )
    {
        int funnelActionId = FunnelActionId[0];
        if ( FunnelActionId.Length > MonsterDiff )
        {
            funnelActionId = FunnelActionId[MonsterDiff];
        }

        // If no attack is active, the funnel attack for this MonsterDiff is used.
        if ( null == currentAttack )
        {
            currentAttack = AttackTable.Datas[funnelActionId];
        }

        // The bullet gets the id of the running action skill, or −1 when no action state is
        // active.
        int skillId = -1;
        if ( null != this.StateContext && null != this.StateContext.CurrentState )
        {
            var actState = this.StateContext.CurrentState as CharacterStateAction;
            if ( null != actState )
            {
                skillId = actState.SkillId;
            }
        }

        // An X rotation of 270° aims the launch transform straight up.
        shotTransform.rotation = Quaternion.Euler( new Vector3( 270, 0, 0 ) );
        BulletController bind = Shoot( currentAttack.hitDatas[hitId], type, speed, shotTransform.position, shotTransform.rotation, AttackValue, Hit, shotTransform, false, 0, 10, false, false );
        bind.attackCollision.skillId = skillId;

        if ( 2 < funnelId )
        {
            Idle( false );
        }

        // The returned bullet is treated as a FunnelController. Its hit callback lets a hit
        // destroy the funnel.
        FunnelController fnl = bind as FunnelController;
        fnl.SetFunnelProp( funnelId, moveTime );

        fnl.SetHitCallback( OnHitFunnel );
        Funnels[funnelId] = fnl;

        return bind;
    }

    /// <summary>
    /// 個別ファンネル破壊の分岐処理
    /// </summary>
    /// <param name="id">ファンネル番号.</param>
    private void OnHitFunnel( int id )
    {
        // Only the original or standalone instance destroys a funnel that was hit, and it
        // broadcasts the deletion.
        if ( !IsOriginal && !IsStandalone ) { return; }

        DeleteFunnnel( id, isSync: true );
    }

    /// <summary>
    /// ファンネルの枚数チェック
    /// </summary>
    /// <returns>残りのファンネルの枚数.</returns>
    private int CheckFunnels()
    {
        // Counts the slots that compare non-null. Update uses a count of 0 to end funnel mode.
        int funnelCount = 0;
        for (int i = 0; i < Funnels.Length; i++)
        {
            if (null != Funnels[i])
            {
                funnelCount++;
            }
        }
        return funnelCount;
    }

    /// <summary>
    /// 間欠ビーム発射処理
    /// </summary>
    /// <returns>コルーチン</returns>
    public IEnumerator FunnelBeam(int hitId, int type, float speed, int funnelId, int bulletNum, float shotSpan)
    {
        // For example, 4 bullets with a span of 0.25 s fire at 1.0, 1.25, 1.5 and 1.75 s after the
        // shoot call.
        yield return new WaitForSeconds(1);

        int funnelActionId = FunnelActionId[0];
        if ( FunnelActionId.Length > MonsterDiff )
        {
            funnelActionId = FunnelActionId[MonsterDiff];
        }

        int i = 0;
        while ( i < bulletNum )
        {
            if ( null == currentAttack )
            {
                currentAttack = AttackTable.Datas[funnelActionId];
            }

            // The burst stops as soon as the funnel's slot is empty.
            if ( null == Funnels[funnelId] ) { yield break; }

            int skillId = -1;
            if ( null != this.StateContext && null != this.StateContext.CurrentState )
            {
                var actState = this.StateContext.CurrentState as CharacterStateAction;
                if ( null != actState )
                {
                    skillId = actState.SkillId;
                }
            }

            // Each bullet starts from the funnel's position and rotation at that moment, so a
            // moving funnel spreads its shots.
            BulletController bind = Shoot( currentAttack.hitDatas[hitId], type, speed, Funnels[funnelId].transform.position, Funnels[funnelId].transform.rotation, AttackValue, Hit, Funnels[funnelId].transform, false, 0, 10, false, false );
            bind.attackCollision.skillId = skillId;
            yield return new WaitForSeconds( shotSpan );

            i++;
        }
    }

    /// <summary>
    /// ファンネルの個別破壊
    /// </summary>
    /// <param name="id">ファンネル番号.</param>
    protected void DeleteFunnnel( int id, bool isSync = true )
    {
        // DestroyMySelf is called only for a filled slot, but the packet is sent even for an empty
        // one.
        if (Funnels.Length <= id) return;
        if (null != Funnels[id])
        {
            Funnels[id].DestroyMySelf();
        }

        if (CoopManager.IsSynchronize)
        {
            //Originalの時は同期処理を行う
            if (isSync && IsOriginal)
            {
                Coop_Model_FunnelBulletAction model = new Coop_Model_FunnelBulletAction();
                model.Type = 2;
                model.No = id;
                model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);

                Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model);
            }
        }
    }

    /// <summary>
    /// ファンネルの削除(死亡時)
    /// </summary>
    protected void DeleteFunnel()
    {
        // Destroys every funnel without sending a packet. The callers are death and leaving funnel
        // mode.
        for ( int i = 0; i < Funnels.Length; i++ )
        {
            if ( null != Funnels[i] )
            {
                Funnels[i].DestroyMySelf();
            }
        }
    }

    /// <summary>
    /// スキルターン制(アクティブスキル終了時)
    /// </summary>
    /// <param name="skill">終了したスキルのレコード.</param>
    public override void OnActionEnd(ActionSkillTable.Data skill)
    {
        base.OnActionEnd(skill);

        // Only a finished skill record increases the count that the AI reads.
        if ( null != skill )
        {
            actionCount++;
            if ( null != actionCountParameter )
            {
                actionCountParameter.Value = actionCount;
            }
        }
    }

    #endregion

    #region キャラクター挙動

    /// <summary>
    /// 待機モーション開始
    /// </summary>
    public override void PlayMotionIdle()
    {
        // Funnel mode uses the motion slot 30 higher than normal. The damage, stun and death
        // motions below follow the same rule.
        currentAnimationName = GetMotionName( isFunnelMode ? 30 : 0 );
        Motion.CrossFade( animation, currentAnimationName );
    }

    /// <summary>
    /// ダメージモーション開始
    /// </summary>
    public override void PlayMotionDamage()
    {
        currentAnimationName = GetMotionName( isFunnelMode ? 32 : 2 );
        animation.CrossFade( currentAnimationName );
    }

    /// <summary>
    /// スタンモーション開始
    /// </summary>
    public override void PlayMotionIdleStun()
    {
        currentAnimationName = GetMotionName( isFunnelMode ? 33 : 3 );
        Motion.CrossFade( animation, currentAnimationName );
    }

    /// <summary>
    /// 死亡モーション開始
    /// </summary>
    public override void PlayMotionDie()
    {
        currentAnimationName = GetMotionName( isFunnelMode ? 34 : 4 );
        Motion.CrossFade( animation, currentAnimationName );
    }
    #endregion
}
