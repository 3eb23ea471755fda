/*
 * Moves a platform along a list of stage target markers and carries characters that step onto it.
 * SetupQuestData reads the generated stage data first: wait time, speed, type, the target id list
 * and options. Start needs the target id list already filled: it sizes the floor, snaps it to the
 * first target, parents objects resting on it, and self-starts only the AllwaysMove type. Update
 * runs a Move/Wait/Idle cycle in which each finished leg either stops or waits and then calls
 * MoveToNextTarget. Riding is handled in two parts: trigger and raycast checks put characters into
 * a floor step state, and RegistPlayer/UnregistPlayer keep the rider list and transform parenting.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Overrides Start, Update, OnTriggerEnter, OnDisable and SetupQuestData of PlacementObject and
/// calls the base version first in each.
/// </summary>
public class MoveFloor : PlacementObject
{
    /** Enum Declaration */
    public enum MoveFloorState
    {
        /// <summary>
        /// Idle waits for OnSwitchOn (or Start for AllwaysMove); Move interpolates toward
        /// m_TargetPos; Wait pauses at a target for m_WaitTime before the next leg. Ride on and
        /// ride off checks only run outside Move.
        /// </summary>
        Idle    = 0,
        Move,
        Wait,
    }

    /// <summary>
    /// Read by UpdateMove when a leg ends. OneWay stops at either end of the list, RoundTrip stops
    /// only on reaching index 0, and both AllwaysMove values always go to Wait and so keep cycling.
    /// </summary>
    public enum MoveFloorType
    {
        OneWay            = 0,
        RoundTrip,
        AllwaysMove,
        AllwaysMoveOnSwitch,
    }
    
    /// <summary>
    /// How MoveToNextTarget picks the next index. With three targets starting at 0: PingPong visits
    /// 1,2,1,0,1; Loop visits 1,2,0 by travelling back; LoopReset at index 2 teleports to index 0
    /// and immediately plans the leg to 1.
    /// </summary>
    public enum MoveDirection
    {
        PingPong = 0,
        Loop,
        LoopReset,
    }

    /// <summary>
    /// Animator bool set true on entering Move and false on entering Idle or Wait.
    /// </summary>
    private const string ANIMATOR_PARAM_NAME_MOVE = "Move";
    /// <summary>
    /// Child searched for the MeshRenderer when the floor object has none of its own.
    /// </summary>
    private const string MESH_ROOT_NAME = "board";

    /// <summary>
    /// Used when the data's atk field is 0 or less; a target's own non-negative WaitTime overrides
    /// it anyway.
    /// </summary>
    private const float DEFAULT_WAIT_TIME   = 0f;
    /// <summary>
    /// Units per second; a 6 unit leg at the default 2 takes 3 seconds.
    /// </summary>
    private const float DEFAULT_SPEED       = 2f;

    /// <summary>
    /// Degrees allowed between a ray hit normal and the player's facing. Riding on is tested
    /// against this floor's collider; riding off is tested against the stage hit collider, using
    /// the big angle for floors scaled above 4 on x or z.
    /// </summary>
    private const int RIDE_ON_ANGLE     = 40;
    private const int RIDE_OFF_ANGLE    = 30;
    private const int RIDE_OFF_BIG_ANGLE = 20;

    /** == Public == **/
    public MoveFloorState   moveFloorState;

    public MoveFloorType    type;

    public MoveDirection    m_MoveDirection;
    /// <summary>
    /// Called through OnMoveEnd only when a OneWay or RoundTrip floor reaches its stopping index
    /// and goes Idle.
    /// </summary>
    public System.Action    onMoveEnd;

    /** == Private == **/
    private int m_RideOffAndle;
    /// <summary>
    /// Replaced by SetupQuestData_Impl from the data's num field.
    /// </summary>
    private float   m_Speed = DEFAULT_SPEED;
    /// <summary>
    /// Per-floor wait fallback, used when the current target's WaitTime is negative.
    /// </summary>
    private float   m_MyWaitTime;

    /** == Property == **/
    private int IncrementParam
    {
        // Index step for PingPong: +1 while heading toward the end of the list, -1 on the way
        // back.
        get { return ( m_IsAhead ) ? 1 : -1; }
    }

    /// <summary>
    /// Wait for the target just planned, chosen anew on each leg.
    /// </summary>
    protected float m_WaitTime;


    // Target info.
    private int                m_CurrentTargetIndex;
    /// <summary>
    /// Marker of the leg in progress; its position, not its index, gives m_TargetPos.
    /// </summary>
    protected MoveFloorTarget       m_CurrentTarget;
    /// <summary>
    /// Object ids of MoveFloorTarget markers in travel order. Index 0 is where Start places the
    /// floor, so the list must hold at least one id before Start.
    /// </summary>
    private List<int>          m_TargetIdList = new List<int>();

    // Move info.
    private float           m_WaitTimer;
    /// <summary>
    /// Duration of the current leg in seconds; 0 when start and target coincide, which finishes the
    /// leg on the next Move frame.
    /// </summary>
    private float           m_MoveTime;
    /// <summary>
    /// Shared by UpdateMove across frames and reset to 0 when a leg ends.
    /// </summary>
    private float           m_MoveTimer;

    // On/Off poisition.
    private Vector3         m_StartPos;
    /// <summary>
    /// Both leg ends keep the floor's fixed height -m_OffsetY, so legs are purely horizontal.
    /// </summary>
    protected Vector3       m_TargetPos;
    /// <summary>
    /// Floor height is -m_OffsetY. By default this is half the mesh height, so a floor 1 unit tall
    /// sits at y -0.5; data "offset:50" gives -0.5 here and y 0.5.
    /// </summary>
    protected float         m_OffsetY;

    // Character list.
    protected List<Character>   m_Characters    = new List<Character>();
    /// <summary>
    /// Ride off ray target; when it is not found, ride off checks stop early.
    /// </summary>
    private Transform           m_StageHitChara;
    /// <summary>
    /// Cached in Start; only when true are puppet riders dragged along each Move frame.
    /// </summary>
    private bool                m_IsCoop                = false;

    /// <summary>
    /// Travel direction for PingPong; also chooses which way the floor faces when turning toward
    /// targets.
    /// </summary>
    protected bool              m_IsAhead              = true;
    /// <summary>
    /// Data "putobj:t" keeps this true and any other value turns it off; when true, Start parents
    /// overlapping stage objects.
    /// </summary>
    private bool                m_PutOnOtherObject      = true;
    /// <summary>
    /// Set when data supplies an offset, so Start keeps that value instead of half the mesh height.
    /// </summary>
    private bool                m_SetOffsetByData       = false;
    /// <summary>
    /// Set by the "turnnext" option; the floor then turns on each new leg.
    /// </summary>
    private bool                m_ShouldRotateToNextTarget = false;

    /// <summary>
    /// May be null; the state hooks skip it.
    /// </summary>
    private Animator            m_Animator             = null;

    /// <summary>
    /// World bounds size of the mesh; IsPositionInsideFloor uses it as the reach on each side of
    /// the centre.
    /// </summary>
    protected Vector3           m_FloorSize;

    protected override void Start()
    {
        base.Start();

        // Check size.
        m_FloorSize  = Vector3.one;
        // Falls back to the child named by MESH_ROOT_NAME when the floor itself has no renderer.
        MeshRenderer mesh = this.gameObject.GetComponent<MeshRenderer>();
        if( mesh == null)
        {
            mesh = this.transform.FindChild( MESH_ROOT_NAME ).GetComponent<MeshRenderer>();
        }
        m_FloorSize = mesh.bounds.size;

        // Animator
        m_Animator = GetComponent<Animator>();

        // Check characters.
        if( false == Singleton<SceneManager>.I.IsTargetScene( SceneManager.Scene.StageEditor )
            && m_PutOnOtherObject )
        {
            // Skipped in the stage editor scene, where objects should keep their own hierarchy.
            SetRideObject();
        }

        // 位置からほしい値を指定するポジションが独自に設定されていない場合
        if( false == m_SetOffsetByData)
        {
            // Must run before the floor is placed below, since placement uses m_OffsetY.
            m_OffsetY = m_FloorSize.y / 2f;
        }

        // Snaps x and z to the first target and y to -m_OffsetY, so every later leg starts from a
        // marker.
        m_CurrentTarget = GetMoveFloorTargetObject( m_TargetIdList[ m_CurrentTargetIndex ] );
        myTransform.position = new Vector3( m_CurrentTarget.myTransform.position.x, -m_OffsetY, m_CurrentTarget.myTransform.position.z );

        m_StageHitChara = Singleton<StageManager>.I.FieldModel.transform.FindChild("Inside/HitChara0");

        // 自動で動く設定なら移動開始する.
        if( MoveFloorType.AllwaysMove == type )
        {
            // Other types stay Idle until OnSwitchOn.
            MoveToNextTarget();
        }

        m_IsCoop = ( Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop );

        // Wide floors get the smaller ride off angle, so leaving them needs a surface more
        // directly ahead.
        if( myTransform.localScale.x > 4f || myTransform.localScale.z > 4f )
        {
            m_RideOffAndle = RIDE_OFF_BIG_ANGLE;
        }
        else
        {
            m_RideOffAndle = RIDE_OFF_ANGLE;
        }
    }

    /**
     * 床の上に乗っかっているgimmickを床のchildにする.
     */
    protected void SetRideObject()
    {
        // Objects that overlap the floor become its children and keep their local y, but x and z
        // are set to 0. This centres them on the floor so they travel with it. Targets and other
        // floors are skipped.
        for( int i = 0; i < Singleton<StageManager>.I.stageObjects.Count; i++ )
        {
            StageObject obj = Singleton<StageManager>.I.stageObjects[ i ];
            if( obj is MoveFloorTarget || obj is MoveFloor ) { continue; }

            // 床の上に物が乗っかっているか
            if( IsPositionInsideFloor( obj.myTransform.position ) )
            {
                obj.myTransform.parent = base.transform;

                Vector3 p = obj.myTransform.localPosition;
                p.x = p.z = 0;
                obj.myTransform.localPosition = p;
            }
        }
    }

    /**
     * 指定位置が床の上に乗っているかどうかを判定する.
     */
    protected bool IsPositionInsideFloor( Vector3 pos )
    {
        // Open box test on x and z only; height is ignored and edge points fail. For a floor at x
        // 10 with size x 2, points with 8 < x < 12 pass.
        float xP, xM, zP, zM;

        xP = this.myTransform.position.x + this.m_FloorSize.x;
        xM = this.myTransform.position.x - this.m_FloorSize.x;
        zP = this.myTransform.position.z + this.m_FloorSize.z;
        zM = this.myTransform.position.z - this.m_FloorSize.z;
        if( pos.x < xP && pos.x > xM
            && pos.z < zP && pos.z > zM )
        {
            return true;
        }
        return false;
    }

    /**
     * 動き始める
     */
    public void OnSwitchOn()
    {
        // Ignored while moving or waiting, so repeated switch presses cannot skip targets.
        if( moveFloorState == MoveFloorState.Idle )
        {
            MoveToNextTarget();
        }
    }

    /**
     * 次のtargetにMoveする
     */
    private void MoveToNextTarget()
    {
        // Set only by LoopReset when it wraps to index 0, to request a teleport there.
        bool wasStartPoint = false;

        switch( m_MoveDirection )
        {
            case MoveDirection.PingPong:
                {
                    // 次の目標地点を計算.
                    if( m_IsAhead && m_CurrentTargetIndex + 1 >= m_TargetIdList.Count )
                    {
                        m_IsAhead = false;
                    }
                    else if( !m_IsAhead && m_CurrentTargetIndex - 1 < 0 )
                    {
                        m_IsAhead = true;
                    }

                    m_CurrentTargetIndex = Mathf.Clamp( m_CurrentTargetIndex + IncrementParam , 0, m_TargetIdList.Count - 1 );
                }
                break;
            case MoveDirection.Loop:
                {
                    m_CurrentTargetIndex = ( m_CurrentTargetIndex + 1 < m_TargetIdList.Count ) ? m_CurrentTargetIndex + 1 : 0;
                }
                break;

            case MoveDirection.LoopReset:
                {
                    if( m_CurrentTargetIndex + 1 >= m_TargetIdList.Count )
                    {
                        m_CurrentTargetIndex    = 0;
                        wasStartPoint           = true;
                    }
                    else
                    {
                        m_CurrentTargetIndex++;
                    }
                    break;
                }
        }

        // 次のMove目標位置を見つける.
        m_CurrentTarget = GetMoveFloorTargetObject( m_TargetIdList[ m_CurrentTargetIndex ] );
        // Starts from the floor's actual x and z, not the previous marker, so a leg begun mid-way
        // stays continuous.
        m_StartPos      = new Vector3( myTransform.position.x, -m_OffsetY, myTransform.position.z );
        m_TargetPos     = new Vector3( m_CurrentTarget.myTransform.position.x, -m_OffsetY, m_CurrentTarget.myTransform.position.z );

        // Example: start (0,-0.5,0), target (3,-0.5,4) and speed 2 give distance 5 and 2.5
        // seconds.
        m_MoveTime      = Vector3.Distance( m_StartPos, m_TargetPos ) / m_Speed;

        // 待機位置.
        m_WaitTime      = ( m_CurrentTarget.WaitTime >= 0f ) ? m_CurrentTarget.WaitTime : m_MyWaitTime;

        // Teleports to the first marker and plans the leg to the second. The outer call then turns
        // and enters Move using the fields the inner call left. A one-target list never teleports.
        if( wasStartPoint && m_TargetIdList.Count > 1 )
        {
            MoveImmediate();
            MoveToNextTarget();
        }

        // 向きも次の目標位置に合わせる.
        if( m_ShouldRotateToNextTarget )
        {
            // On the way back the floor faces the reverse of travel, so under PingPong it keeps
            // one facing on both passes.
            if( m_IsAhead )
            {
                myTransform.rotation = Quaternion.LookRotation( m_TargetPos - m_StartPos );
            }
            else
            {
                myTransform.rotation = Quaternion.LookRotation( m_StartPos - m_TargetPos);
            }
        }

        // Runs the state hook before storing the state, which starts the Move animation.
        UpdateState( MoveFloorState.Move );
    }

    /// <summary>
    /// Teleport used by LoopReset; virtual so subclasses can add their own effects.
    /// </summary>
    protected virtual void MoveImmediate()
    {
        this.myTransform.position = m_TargetPos;
    }

    protected override void Update()
    {
        base.Update();

        if( moveFloorState == MoveFloorState.Wait )
        {
            // Idle does no per-frame work; only OnSwitchOn or Start leave it.
            UpdateWait();
        }
        else if( moveFloorState == MoveFloorState.Move )
        {
            UpdateMove();
        }

        // Wait OR Idle の場合のみ、乗っている判定を行う.
        if( this.moveFloorState != MoveFloorState.Move && this.m_Characters.Count > 0 )
        {
            // Only runs when someone is registered, so empty floors skip the raycasts.
            CheckPlayerRideOff();
        }
    }

    /// <summary>
    /// Movement freezes during setup, stage entry and stage change. UpdateWait does not check this,
    /// so wait timers still run then.
    /// </summary>
    private bool IsValidStageState()
    {
        if( Singleton<StageManager>.IsValid() == false ) { return false; }

        StageManager.StateID id = Singleton<StageManager>.I.GetStageStateId();
        switch( id )
        {
        case StageManager.StateID.FirstSetting:
        case StageManager.StateID.Setting:
        case StageManager.StateID.StageIn:
        case StageManager.StateID.StageChange:
            return false;
        }
        return true;
    }

    private void UpdateMove()
    {
        if( !IsValidStageState() ) { return; }

        // Uses the 3D game clock from TimeManager rather than Unity's frame time.
        m_MoveTimer += Singleton<TimeManager>.I.DeltaTime3D;

        // On arrival the floor snaps exactly to the target, so float drift does not build up over
        // legs.
        if( m_MoveTimer >= m_MoveTime )
        {
            m_MoveTimer = 0;

            myTransform.position = m_TargetPos;

            // 移動終了.
            switch( type )
            {
                case MoveFloorType.OneWay:
                    // Under PingPong with targets 0,1,2: a switch from index 0 runs to 2 via a
                    // Wait at 1, then stops. The next switch returns to 0 and stops.
                    if( m_CurrentTargetIndex + 1 == m_TargetIdList.Count
                        || m_CurrentTargetIndex == 0 )
                    {
                        UpdateState( MoveFloorState.Idle );

                        // 到着時処理.
                        OnMoveEnd();
                    }
                    else
                    {
                        UpdateState( MoveFloorState.Wait );
                    }
                    break;
                case MoveFloorType.RoundTrip:
                    // Stops only back at the start, so a switched floor completes the whole trip
                    // out and back.
                    if( m_CurrentTargetIndex == 0 )
                    {
                        UpdateState( MoveFloorState.Idle );

                        // 到着時処理.
                        OnMoveEnd();
                    }
                    else
                    {
                        UpdateState( MoveFloorState.Wait );
                    }
                    break;
                case MoveFloorType.AllwaysMove:
                case MoveFloorType.AllwaysMoveOnSwitch:
                    {
                        UpdateState( MoveFloorState.Wait );
                    }
                    break;
            }
        }
        else
        {
            // t grows from 0 toward 1 over m_MoveTime.
            float t = m_MoveTimer / m_MoveTime;
            myTransform.position = Vector3.Lerp( m_StartPos, m_TargetPos, t );

            // Puppet riders get the floor's x and z each frame but keep their own height.
            if( m_Characters != null && m_IsCoop )
            {
                for( int i = 0; i < m_Characters.Count; ++i )
                {
                    Character chara = m_Characters[ i ];
                    if( chara != null && chara.gameObject.activeInHierarchy && chara.IsPuppet )
                    {
                        Vector3 pos = myTransform.position;
                        pos.y = chara.myTransform.position.y;
                        chara.myTransform.position = pos;
                    }
                }
            }
        }
    }

    private void UpdateWait()
    {
        // Uses the same clock as UpdateMove; reaching m_WaitTime (0 by default) starts the next
        // leg at once.
        m_WaitTimer += Singleton<TimeManager>.I.DeltaTime3D;
        if( m_WaitTimer >= m_WaitTime )
        {
            m_WaitTimer = 0;

            // 次の目標位置を探す.
            MoveToNextTarget();
            return;
        }
    }

    /// <summary>
    /// Ride off is only tested for the local player when that player is alive, registered, in Move
    /// state and pushing the stick.
    /// </summary>
    private void CheckPlayerRideOff()
    {
        // シーンマネージャからプレイヤーの値を取得
        Character myPlayer = Singleton<CharacterManager>.I.myChara;

        // プレイヤーがnullか
        if( myPlayer == null )
        {
            return;
        }

        // Listにプレイヤーが入っていないか
        if( !this.m_Characters.Contains( myPlayer ) )
        {
            return;
        }

        // プレイヤーが動いていないか
        if( myPlayer.IsDead() )
        {
            return;
        }

        if( m_StageHitChara == null )
        {
            return;
        }

        // Only the Move state counts; standing still or attacking never triggers a ride off.
        Character.StateID stateId = (Character.StateID)myPlayer.StateContext.CurrentState.GetID();
        if ( stateId != Character.StateID.Move )
        {
            return;
        }

        UserController userController = myPlayer.controller as UserController;
        if ( userController == null )
        {
            return;
        }

        float sqrLen = userController.virtualStick.StickDirection.sqrMagnitude;
        if ( sqrLen <= 0f  )
        {
            return;
        }

        CheckPlayerRideOffInput( myPlayer );
    }

    protected virtual void CheckPlayerRideOffInput( Character myPlayer )
    {
        // プレイヤーから床へのレイ
        Vector3 startPosition = myPlayer.GetCenterPosition() + myPlayer.myTransform.forward + ( Vector3.up * 0.5f );
        // The ray starts one unit in front of and half a unit above the player's centre and points
        // back at the player. It can only hit a stage surface whose normal is close to the
        // player's facing.
        Vector3 dir = -myPlayer.myTransform.forward;
        Ray ray = new Ray( startPosition, dir );
        RaycastHit hit = new RaycastHit();

        //player半径を考慮する.
        if( m_StageHitChara.collider.Raycast( ray, out hit, 1f )
         && Vector3.Angle( hit.normal, -ray.direction ) < m_RideOffAndle )
        {
            // Exit point lies ahead of the floor centre along the player's facing. A hit 1.5 from
            // the centre with radius 0.3 puts it 1.8 ahead.
            float dis = Vector3.Distance( this.myTransform.position, hit.point ) + myPlayer.GetWeakPointRadius();
            PlayerExitFloor( myPlayer, this.myTransform.position + myPlayer.myTransform.forward * dis );
        }
    }

    void OnTriggerStay( Collider collider )
    {
        // No boarding while moving; the floor only accepts riders while Idle or Waiting.
        if( this.moveFloorState == MoveFloorState.Move ) { return; }

        if( (int)StageManager.StateID.Playing != Singleton<StageManager>.I.StateContext.CurrentState.GetID() ) { return; }

        // Only the Player layer can board here; friends are carried by PlayerEnterFloor instead.
        if( collider.gameObject.layer == LayerMask.NameToLayer( "Player" ) )
        {
            Character chara = collider.gameObject.GetComponent<Character>();

            if( null == chara ) { return; }
            if ( chara.IsEnemy() ) { return; }

            // 既に床に乗っているプレイヤーか.
            if( m_Characters.Contains( chara ) ) { return; }

            if( ( chara.StateContext == null ) || ( chara.StateContext.CurrentState == null ) ) { return; }

            // プレイヤーが動いているか
            Character.StateID stateId = (Character.StateID)chara.StateContext.CurrentState.GetID();
            if ( stateId != Character.StateID.Move ) { return; }

            // Mirrors and puppets are excluded so only a locally controlled character starts
            // boarding.
            if ( chara.IsMirror || chara.IsPuppet ) { return; }

            if( CheckPlayerRide( chara )  )
            {
                PlayerEnterFloor( chara );
            }
        }
    }

    protected override void OnTriggerEnter( Collider collider )
    {
        // A PumpkinBomb fired by a current rider is parented to the floor, so it travels with the
        // floor.
        if( (int)StageManager.StateID.Playing != Singleton<StageManager>.I.StateContext.CurrentState.GetID() ) { return; }

        PumpkinBomb pumpkinBomb = collider.gameObject.GetComponent< PumpkinBomb >();
        if ( pumpkinBomb == null ) { return; }

        Character chara = pumpkinBomb.Shooter as Character;
        if ( !m_Characters.Contains( chara ) ) { return; }

        pumpkinBomb.myTransform.parent = this.myTransform;
    }

    /// <summary>
    /// Virtual hook; the base version only checks the player's stick input.
    /// </summary>
    protected virtual bool CheckPlayerRide( Character player )
    {
        if ( CheckPlayerInput( player ) ) { return true; }
        return false;
    }

    private bool CheckPlayerInput( Character player )
    {
        // プレイヤーが入力を行ったか
        UserController userController = player.controller as UserController;
        if ( userController == null ) { return false; }

        float sqrLen = userController.virtualStick.StickDirection.sqrMagnitude;
        if ( sqrLen > 0f  )
        {
            // The ray starts half a unit behind the player's centre and is cast 1.5 units forward
            // against this floor's collider. The hit face must oppose the player's facing within
            // RIDE_ON_ANGLE.
            Vector3 startPosition = player.GetCenterPosition() - player.myTransform.forward * 0.5f;
            Vector3 dir = player.myTransform.forward;
            Ray ray = new Ray( startPosition, dir );
            RaycastHit hit = new RaycastHit();

            if( this.collider.Raycast( ray, out hit, 1.5f )
                && Vector3.Angle( hit.normal, -ray.direction ) < RIDE_ON_ANGLE )
            {
                return true;
            }
        }
        return false;
    }

    /**
     * プレイヤーが床から降りたかを判定する
     */
    protected virtual void OnTriggerExit( Collider collider )
    {
        // Characters on the Player or Friend layers are removed only when IsFallableCharacter
        // finds them below the floor; the floor's own position is the drop point for their
        // summons.
        if( collider.gameObject.layer == LayerMask.NameToLayer( "Player" )
         || collider.gameObject.layer == LayerMask.NameToLayer( "Friend" ) )
        {
            Character chara = collider.gameObject.GetComponent<Character>();
            if ( IsFallableCharacter( chara ) )
            {
                UnregistPlayer( chara, myTransform.position );
            }
        }
    }

    protected virtual bool IsFallableCharacter( Character c )
    {
        // Puppets and summons never count as fallen here, since summons follow their owner.
        if ( c == null || c.IsPuppet || c is SummonsMonster )
        {
            return false;
        }

        Vector3 pos = c.myTransform.position;
        // 床より下にいる?
        return pos.y < myTransform.position.y;
    }

    /// <summary>
    /// Virtual so subclasses can move the point riders and summons are placed at.
    /// </summary>
    protected virtual Vector3 GetRideOnPosition()
    {
        return myTransform.position;
    }

    /// <summary>
    /// Factory for the step state used for both boarding and leaving, so subclasses can supply
    /// their own.
    /// </summary>
    protected virtual CharacterStateMoveFloorStep CreateNewMoveFloorStepState( Character player, Vector3 pos, bool isRide )
    {
        return new CharacterStateMoveFloorStep( player, pos, this, isRide, true );
    }

    protected virtual void PlayerEnterFloor( Character player )
    {
        // Sets the step state only; m_Characters is filled through RegistPlayer and AddPlayer.
        CharacterStateMoveFloorStep moveFloorState = CreateNewMoveFloorStepState( player, GetRideOnPosition(), true );
        player.StateContext.SetState( moveFloorState, true );

        // NOTICE: とりあえず味方もついでにのせちゃおう
        foreach( Character chara in Singleton<CharacterManager>.I.helpers )
        {
            // Living helpers are teleported to the player and given their own boarding state.
            if( chara != null && chara.IsAlive() )
            {
                chara.myTransform.position = player.myTransform.position;
                CharacterStateMoveFloorStep state = CreateNewMoveFloorStepState( chara, GetRideOnPosition(), true );
                chara.StateContext.SetState( state, true );
            }
        }

        bool isCoop = ( Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop );
        if( isCoop && Singleton<CoopManager>.I.IsCoop2p )
        {
            List<Character> coopFriends = Singleton<CharacterManager>.I.GetActiveFriends();
            foreach( Character chara in coopFriends )
            {
                // In two-player coop, only the first alive standalone friend other than the player
                // boards too, because of the break.
                if( chara != player && chara.IsStandalone && chara.IsAlive() )
                {
                    chara.myTransform.position = player.myTransform.position;
                    CharacterStateMoveFloorStep state = CreateNewMoveFloorStepState( chara, GetRideOnPosition(), true );
                    chara.StateContext.SetState( state, true );
                    break;
                }
            }
        }
    }

    /**
     * プレイヤー(と仲間)を床に登録する
     */
    public void RegistPlayer( Character player )
    {
        // Two-player coop adds the whole party for the local player, else the buddy members.
        // Four-player coop adds only the given player. Solo play adds all user players except
        // helpers and summons for the local player, else just the given player.
        if( Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop2p )
        {
            if( player == Singleton<CharacterManager>.I.myChara )
            {
                foreach( Player member in Singleton<InGameManager>.I.partyMembers )
                {
                    AddPlayer( member );
                }
            }
            else
            {
                foreach( Player member in Singleton<InGameManager>.I.buddyMembers )
                {
                    AddPlayer( member );
                }
            }
        }
        else if( Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop4 )
        {
            AddPlayer( player );
        }
        else if( player == Singleton<CharacterManager>.I.myChara )
        {
            foreach( Character chara in Singleton<CharacterManager>.I.GetUserPlayers() )
            {
                if( Singleton<CharacterManager>.I.CheckHelper( chara ) ) { continue; }
                if( chara == null || chara is SummonsMonster ) { continue; }

                AddPlayer( chara );
            }
        }
        else
        {
            AddPlayer( player );
        }
    }

    private void AddPlayer( Character p )
    {
        // Duplicate registrations are ignored, so calling this twice for one character is
        // harmless.
        if( m_Characters.Contains( p ) ) { return; }

        m_Characters.Add( p );
        // Parenting makes the rider move with the floor without per-frame code.
        p.CurrentMoveFloor = this;
        p.myTransform.parent = myTransform;

        // 召喚モンスターも一緒に乗せる.
        List<Character> friends = Singleton<CharacterManager>.I.GetFriends( null );
        foreach( Character summon in friends )
        {
            // Only the first friend owned by p is checked; that summon is placed 1 unit above the
            // ride point.
            if( summon.SummonsOwner == p )
            {
                if( !m_Characters.Contains( summon ) )
                {
                    m_Characters.Add( summon );
                    summon.myTransform.parent = myTransform;
                    summon.myTransform.position = GetRideOnPosition() + Vector3.up * 1f;
                }
                break;
            }
        }
    }

    protected virtual void RemoveCharacter( Character c, Vector3 pos )
    {
        // Ignores characters that are not riding; riders move back under the character manager's
        // friend root.
        if( !m_Characters.Contains( c ) ) { return; }

        m_Characters.Remove( c );
        c.CurrentMoveFloor = null;
        c.gameObject.transform.parent = Singleton<CharacterManager>.I.FriendRootTransform;
        RemoveSummonMonster( c, pos );
    }

    protected void RemoveSummonMonster( Character ownerChara, Vector3 pos )
    {
        List<Character> friends = Singleton<CharacterManager>.I.GetFriends( null );
        foreach( Character summon in friends )
        {
            // Matches AddPlayer: only the first friend owned by the character is released, 1 unit
            // above pos.
            if( summon.SummonsOwner == ownerChara )
            {
                if( m_Characters.Contains( summon ) )
                {
                    m_Characters.Remove( summon );
                    summon.myTransform.parent = Singleton<CharacterManager>.I.FriendRootTransform;
                    summon.myTransform.position = pos + Vector3.up * 1f;
                }
                break;
            }
        }
    }

    protected void PlayerExitFloor( Character player, Vector3 pos )
    {
        // Leaving is refused mid-leg, in line with the ride off checks, which only run outside
        // Move.
        if( this.moveFloorState == MoveFloorState.Move ) { return; }

        CharacterStateMoveFloorStep exitState = CreateNewMoveFloorStepState( player, pos, false );
        player.StateContext.SetState( exitState, true );

        foreach( Character chara in Singleton<CharacterManager>.I.helpers )
        {
            // Unlike boarding, only helpers already registered get a leaving state, and they are
            // not teleported.
            if( chara != null && chara.IsAlive() && m_Characters.Contains( chara ) )
            {
                CharacterStateMoveFloorStep state = CreateNewMoveFloorStepState( chara, pos, false );
                chara.StateContext.SetState( state, true );
            }
        }

        bool isCoop = ( Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop );
        if( isCoop && Singleton<CoopManager>.I.IsCoop2p )
        {
            List<Character> coopFriends = Singleton<CharacterManager>.I.GetActiveFriends();
            foreach( Character chara in coopFriends )
            {
                if( chara != player && chara.IsStandalone && chara.IsAlive() )
                {
                    CharacterStateMoveFloorStep state = CreateNewMoveFloorStepState( chara, pos, false );
                    chara.StateContext.SetState( state, true );
                    break;
                }
            }
        }
    }

    /**
     * プレイヤー(と仲間)を床から外す
     */
    public void UnregistPlayer( Character player, Vector3 pos )
    {
        // Mirrors RegistPlayer branch for branch, so a group added together is removed together.
        if( Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop2p )
        {
            if( player == Singleton<CharacterManager>.I.myChara )
            {
                foreach( Player member in Singleton<InGameManager>.I.partyMembers )
                {
                    RemoveCharacter( member, pos );
                }
            }
            else
            {
                foreach( Player member in Singleton<InGameManager>.I.buddyMembers )
                {
                    RemoveCharacter( member, pos );
                }
            }
        }
        else if( Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop4 )
        {
            RemoveCharacter( player, pos );
        }
        else if( player == Singleton<CharacterManager>.I.myChara )
        {
            foreach( Character chara in Singleton<CharacterManager>.I.GetUserPlayers() )
            {
                if( Singleton<CharacterManager>.I.CheckHelper( chara ) ) { continue; }
                if( chara == null || chara is SummonsMonster ) { continue; }

                RemoveCharacter( chara, pos );
            }
        }
        else
        {
            RemoveCharacter( player, pos );
        }
    }

    public override void SetupQuestData( InGameManager.PlacementObject data )
    {
        base.SetupQuestData( data );

        // Reads the stored base data rather than the argument. Without generate data, the defaults
        // stay and the target list stays empty.
        InGameManager.PlacementObject unspecifiedData = this.baseData as InGameManager.PlacementObject;
        if( unspecifiedData.generateData == null ) { return; }

        this.SetupQuestData_Impl( unspecifiedData.generateData );
    }

    protected virtual void SetupQuestData_Impl( QuestGenerateModel.Stage.PlacementObject generateData )
    {
        // atk is in milliseconds and num in thousandths of a unit per second: atk 1500 waits 1.5
        // seconds and num 3000 moves at 3 units per second.
        m_MyWaitTime = generateData.atk <= 0 ? DEFAULT_WAIT_TIME : generateData.atk / 1000f;
        m_Speed      = generateData.num <= 0 ? DEFAULT_SPEED : generateData.num / 1000f;

        // Undefined def values fall back to OneWay.
        if( Enum.IsDefined( typeof( MoveFloorType ), generateData.def ) )
        {
            type = ( MoveFloorType )generateData.def;
        }
        else
        {
            type = MoveFloorType.OneWay;
        }

        string variable = generateData.variable;
        if( string.IsNullOrEmpty( variable ) == false )
        {
            // Reset before parsing, so these options apply only when the data names them.
            m_MoveDirection             = MoveDirection.PingPong;
            m_ShouldRotateToNextTarget  = false;

            {
                // 0:1:2
                string[] param_dir = variable.Split('|');
                foreach( string val in param_dir )
                {
                    // Example "0:1:2|dir:1|turnnext|offset:50|putobj:t" gives targets 0,1,2, Loop,
                    // turning on, m_OffsetY -0.5 and object parenting. A segment starting with a
                    // number replaces the whole list, and its non-numeric fields are skipped.
                    string[] dataparam = val.Split(':');
                    string first = dataparam[0];
                    int num = 0;
                    if( int.TryParse(first, out num) )
                    {
                        m_TargetIdList.Clear();
                        foreach( string val2 in dataparam )
                        {
                            int buff = 0;
                            if( int.TryParse(val2, out buff) )
                            {
                                m_TargetIdList.Add(buff);
                            }
                        }
                    }
                    else
                    {
                        // Other segments are key or key:value pairs; a key with no value gets an
                        // empty string.
                        ImportVariable(dataparam[0], dataparam.Length > 1 ? dataparam[1] : string.Empty);
                    }
                }
            }
        }
    }

    protected virtual void ImportVariable(string key, string val)
    {
        // Unknown keys are ignored; virtual so subclasses can add their own keys.
        switch(key)
        {
            case "dir":
                {
                    int buff = 0;
                    if (int.TryParse(val, out buff))
                    {
                        // The number is cast straight to MoveDirection: 0 PingPong, 1 Loop, 2
                        // LoopReset.
                        m_MoveDirection = (MoveDirection)buff;
                    }
                }
                break;
            case "turnnext":
                m_ShouldRotateToNextTarget = true;
                break;
            case "offset":
                {
                    int buff = 0;
                    if( int.TryParse( val, out buff ) )
                    {
                        // Value is in hundredths of a unit above zero: 50 stores -0.5, giving
                        // floor height 0.5.
                        m_OffsetY   = -buff * 0.01f;
                        m_SetOffsetByData = true;
                    }
                }
                
                break;
            case "putobj":
                m_PutOnOtherObject = ( val.Equals( "t" ) );
                break;
        }
    }
    /**
     * 指定したobjectIdのtargetobjecを返す
     */
    private MoveFloorTarget GetMoveFloorTargetObject( int objectId )
    {
        // Linear search over stage objects; returns the first marker with that id, or null when
        // none matches.
        MoveFloorTarget t = null;
        foreach( var stageObject in Singleton<StageManager>.I.stageObjects )
        {
            MoveFloorTarget tar = stageObject as MoveFloorTarget;
            if( tar != null && tar.objectId == objectId )
            {
                t = tar;
                break;
            }
        }
        return t;
    }

    private void OnMoveEnd()
    {
        // Not cleared after calling, so the same handler fires at every stop.
        if( null != onMoveEnd )
        {
            onMoveEnd();
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Riders are moved back under the friend root so they leave this floor's hierarchy. The
        // list and each rider's CurrentMoveFloor are left unchanged.
        if( Singleton<CharacterManager>.IsValid() && null != Singleton<CharacterManager>.I.FriendRoot )
        {
            for( int i = 0; i < m_Characters.Count; ++i )
            {
                Character chara = m_Characters[ i ];
                if( chara != null )
                {
                    chara.myTransform.parent = Singleton<CharacterManager>.I.FriendRootTransform;
                }
            }
        }
    }

    private void UpdateState( MoveFloorState newState )
    {
        // Hooks run before moveFloorState is stored, so they still see the previous state.
        switch ( newState )
        {
            case MoveFloorState.Idle:
                OnChangeStateIdle();
                break;
            case MoveFloorState.Move:
                OnChangeStateMove();
                break;
            case MoveFloorState.Wait:
                OnChangeStateWait();
                break;
            default:
                break;
        }

        this.moveFloorState = newState;
    }

    /// <summary>
    /// Idle and Wait both clear the Move bool; only Move sets it.
    /// </summary>
    protected virtual void OnChangeStateIdle()
    {
        if( null != this.m_Animator )
        {
            this.m_Animator.SetBool( ANIMATOR_PARAM_NAME_MOVE, false );
        }
    }

    protected virtual void OnChangeStateMove()
    {
        if( null != this.m_Animator )
        {
            this.m_Animator.SetBool( ANIMATOR_PARAM_NAME_MOVE, true );
        }
    }

    protected virtual void OnChangeStateWait()
    {
        if( null != this.m_Animator )
        {
            this.m_Animator.SetBool( ANIMATOR_PARAM_NAME_MOVE, false );
        }
    }
}
