/*
 * Implements a pushable block that a player slides by moveDist by attacking it while facing it. A
 * qualifying player inside its trigger brings up an arrow effect and makes the block attackable. A
 * hit that passes MoveCheck then goes through ChangeState, whose Idle, Wait, Moving and Reset
 * states call back into Move, PositionCheck or ResetPosition when entered. The position lives in
 * baseData's MoveObjectData, so CurrentPos and isMove carry a moved block's position into
 * SetupQuestData. In co-op the room owner's block moves on a hit while other clients enter Wait,
 * and received packets become states in HandleCoopEvent.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoveObject : PlacementObject 
{
    /// <summary>
    /// Values start at 3, so Idle=3, Wait=4, Moving=5, Reset=6 and Max=7; each state class's GetID
    /// returns one of these.
    /// </summary>
    public enum StateID
    {
        Idle = 3,
        Wait,
        Moving,
        Reset,

        Max,
    }

    public class MoveObjectStateIdle : PlacementObjectStateIdle
    {
        public MoveObjectStateIdle( MoveObject mo ) : base(mo) { }

        public override int GetID() { return (int)MoveObject.StateID.Idle; }
    }

    /// <summary>
    /// Holds the position and direction captured when the state was built; entering copies the
    /// direction onto the owner and lets PositionCheck decide whether to move or fall back to Idle.
    /// </summary>
    public class MoveObjectStateWait : PlacementObjectStateIdle
    {
        public Vector3 CurrentPos;
        public Vector3 MoveDir;

        public MoveObjectStateWait( MoveObject mo ) : base(mo) { }

        public override int GetID() { return (int)MoveObject.StateID.Wait; }

        public override void OnEnter( IState prev_state ) 
        {
            base.OnEnter( prev_state );
            MoveObject smo = owner as MoveObject;
            smo.moveDir = MoveDir;
            smo.PositionCheck( CurrentPos );
        }
    }

    /// <summary>
    /// Entering copies the stored direction to the owner before Move, so the step uses the
    /// direction captured when the state was created.
    /// </summary>
    public class MoveObjectStateMove : PlacementObjectStateIdle
    {
        public Vector3 MoveDir;

        public MoveObjectStateMove( MoveObject mo ) : base(mo) { }

        public override int GetID() { return (int)MoveObject.StateID.Moving; }

        public override void OnEnter( IState prev_state ) 
        {
            base.OnEnter( prev_state );
            MoveObject smo = owner as MoveObject;
            smo.moveDir = MoveDir;
            smo.Move();
        }
    }

    public class MoveObjectStateReset : PlacementObjectStateIdle
    {
        public MoveObjectStateReset( MoveObject mo ) : base(mo) { }

        public override int GetID() { return (int)MoveObject.StateID.Reset; }

        public override void OnEnter( IState prev_state ) 
        {
            base.OnEnter( prev_state );
            MoveObject smo = owner as MoveObject;
            smo.ResetPosition();
        }
    }

	private float moveDist;																// 移動する距離
	private EffectController ableMoveEffect;											// 矢印エフェクト
	private Animator animator;															// アニメーターコンポーネント
	/// <summary>
	/// Axis vector chosen by GetMoveDir: either x or z is ±1 and the other component is 0, or the
	/// whole vector is zero when the player is outside both spans.
	/// </summary>
	public Vector3 moveDir;																// 移動方向
	public Vector3 DefaultPos
	{
		get
		{
			var mod = baseData as InGameManager.MoveObjectData;
			return mod.mapData.position;
		}
	}

	/// <summary>
	/// Stored in the MoveObjectData, so the moved position persists in the placement data; Move
	/// updates it at the start of a step, before the tween arrives.
	/// </summary>
	public Vector3 CurrentPos
	{
		get
		{
			var mod = baseData as InGameManager.MoveObjectData;
			return mod.currentPosition;		
		}
		set
		{
			var mod = baseData as InGameManager.MoveObjectData;
			mod.currentPosition = value;	
		}
	}

	private List<DynamicGridObstacle> dgos = new List<DynamicGridObstacle>();	// DynamicGridObstacle 群

	private InGameManager.MoveObjectData moveObjectData
    {
        get
        {
            return baseData as InGameManager.MoveObjectData;
        }
    }

    /// <summary>
    /// Local record of the active state, read by ChangeState's guards, HitReaction and
    /// CreateAbleMoveEffect.
    /// </summary>
    private MoveObject.StateID currentStateId = MoveObject.StateID.Idle;
	
	#region Change State
	/// <summary>
	/// Builds the state object for the requested ID and installs it. Wait is accepted only from
	/// Idle, and Moving is ignored while already Moving, so repeated hits during a step do nothing;
	/// Idle and Reset always apply. Local changes pass true to SetState, while HandleCoopEvent
	/// applies received states with false.
	/// </summary>
	private void ChangeState( MoveObject.StateID nextStateId )
	{
        switch(nextStateId)
        {
            case StateID.Idle:
            {
                var next = new MoveObjectStateIdle( this );
                StateContext.SetState( next, true );
                currentStateId = nextStateId;
                break;
            }
            case StateID.Wait:
            {
                if ( currentStateId != StateID.Idle )
                {
                    return;
                }
                var next = new MoveObjectStateWait( this );
                next.CurrentPos = CurrentPos;
                next.MoveDir = moveDir;
                StateContext.SetState( next, true );
                currentStateId = nextStateId;
                break;
            }
            case StateID.Moving:
            {
                if ( currentStateId == StateID.Moving )
                {
                    return;
                }
                var next = new MoveObjectStateMove( this );
                next.MoveDir = moveDir;
                StateContext.SetState( next, true );
                currentStateId = nextStateId;
                break;
            }
            case StateID.Reset:
            {
                var next = new MoveObjectStateReset( this );
                // Recorded before SetState: if the Reset state's OnEnter runs inside SetState,
                // ResetPosition ends in MoveEnd, which sets Idle, and assigning Reset afterwards
                // would overwrite it.
                currentStateId = nextStateId;
                StateContext.SetState( next, true );
                break;
            }
        }
	}
	#endregion
	
	#region SetupQuestData
    protected override void Awake()
    {
        base.Awake();
		// Without both managers the method stops before StateContext and animator are assigned.
		if ( Singleton<InGameManager>.IsValid() == false || Singleton<StageManager>.IsValid() == false )
		{
			return;
		}
        StateContext = new MoveObjectStateContext();
		animator = GetComponent<Animator>();
		
		var rigidbody = GetComponentInChildren<Rigidbody>();
		if ( rigidbody != null )
		{
			// Kinematic so physics does not push the block; its position changes only through the
			// tween in Move and the assignments in ResetPosition and SetupQuestData.
			rigidbody.isKinematic = true;
		}
    }

	// クエストごとのデータセットアップ
	public override void SetupQuestData( InGameManager.PlacementObject data )
	{
		base.SetupQuestData( data );
		MaxHp = Hp = int.MaxValue;	// HPは無限、攻撃不能
		if ( moveObjectData.generateData == null )
		{
			moveDist = 1.0f;	// デフォルトは1マス分動く
		}
		else
		{
            // 生成データのatkを移動距離にする（パラメータ）
			moveDist = moveObjectData.generateData.atk;
		}
		// A block already moved on this map is placed at its stored CurrentPos; otherwise the
		// stored position is reset to the map's original position.
		if (moveObjectData.isMove == true)
		{
			//マップで動いた後の位置へ移動
			gameObject.transform.position = CurrentPos;
		}
		else
		{
			//マップデータ生成時の位置を初期値に
			CurrentPos = DefaultPos;
		}
	}

    /// <summary>
    /// Adds a DynamicGridObstacle to the GameObject of each non-trigger collider that lacks one, so
    /// Start can gather them for path-graph updates.
    /// </summary>
    public void SetupDynamicGridObstacle()
    {
        var colliders = GetComponentsInChildren<Collider>();
        foreach ( Collider col in colliders )
        {
            if ( col.isTrigger == true )
            {
                continue;
            }

            var dgo = col.gameObject.GetComponent<DynamicGridObstacle>();
            if ( dgo == null )
            {
                col.gameObject.AddComponent<DynamicGridObstacle>();
            }
        }
    }

    protected override void Start()
    {
        // Runs before base.Start and before the manager check, so obstacles are added even when
        // the method returns early.
        SetupDynamicGridObstacle();

        base.Start();

		if ( Singleton<InGameManager>.IsValid() == false || Singleton<StageManager>.IsValid() == false )
		{
			return;
		}

        //CoopModeの設定
        if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
        {
            // The room owner's block gets ORIGINAL and moves on hits; other clients get MIRROR,
            // whose hits enter Wait instead. Outside co-op, CoopMode keeps its inherited value.
            if (Singleton<CoopManager>.I.IsRoomOwner())
            {
                CoopMode = CoopModeType.ORIGINAL;
            }
            else
            {
                CoopMode = CoopModeType.MIRROR;
            }
        }

        // Collects every DynamicGridObstacle under the block, including any on trigger colliders,
        // for DoUpdateDynamicGridObstacle.
        foreach ( var col in GetComponentsInChildren<Collider>() )
        {
            var dgo = col.gameObject.GetComponent<DynamicGridObstacle>();
            if ( dgo == null )
            {
                continue;
            }
            dgo.updateError = 0.01f;
            dgos.Add( dgo );
        }
    }
	#endregion
	
    // HitReaction
    protected override void HitReaction( Collider collider )
    {
        // A valid push moves the block unless it is a co-op MIRROR, which enters Wait instead; an
        // ORIGINAL already in Wait ignores the hit. The arrow is removed once a state change has
        // been requested.
        if( MoveCheck( collider ) == true )
        {
            if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
            {
                if (CoopMode == CoopModeType.ORIGINAL || CoopMode == CoopModeType.STANDALONE)
                {
                    if (currentStateId == MoveObject.StateID.Wait && CoopMode == CoopModeType.ORIGINAL)
                    {
                        //呼び出し元で誰をターゲットにしているかを確認できれば、この分岐は必要ない
                        //安全面のためにいれていたのですが、むしろ全員で動かすことで正しい挙動が得られました
                        return;
                    }
                    ChangeState(StateID.Moving);
                }
                else
                {
                    ChangeState(StateID.Wait);
                }
            }
            else
            {
                ChangeState( StateID.Moving );
            }
			DestroyAbleMoveEffect();
        }
    }

	/// <summary>
	/// Re-evaluated on every physics step while a collider stays inside, so changes in direction,
	/// facing or target show or hide the arrow immediately.
	/// </summary>
	protected void OnTriggerStay( Collider collider )
	{
		CreateAbleMoveEffect( collider );
	}
	
	/// <summary>
	/// The arrow is shared, so any qualifying player leaving removes it; a player still inside gets
	/// it back on the next OnTriggerStay.
	/// </summary>
	protected void OnTriggerExit( Collider collider )
	{
		DestroyAbleMoveEffect( collider );
	}

    // 目的地グラフの更新
    public void DoUpdateDynamicGridObstacle()
    {
        // Leaves the graphs untouched when the A* pathfinder is not usable.
        if ( !Singleton<PathFindingManager>.I.IsAstarValid ) { return; }
        dgos.ForEach( ( dgo ) =>
        {
            dgo.DoUpdateGraphs();
        }
        );
    }

    // 移動可能エリア生成
    private void CreateAbleMoveEffect( Collider collider )
    {
        // No arrow is shown while a step is in progress.
        if ( currentStateId == StateID.Moving )
        {
            return;
        }

        if ( collider.gameObject.layer != LayerMask.NameToLayer( "CharacterPusher" ) )
        {
            return;
        }

        var player = GetPlayer( collider );
        if ( player == null ) { return; }

        // moveDir is recomputed from the player's position on each call, even when the checks
        // below then reject the player.
        moveDir = GetMoveDir( player.gameObject.transform.position );
        if ( CheckPlayerDir( player ) == false )
        {
            DestroyAbleMoveEffect( collider );
            return;
        }

        // A player targeting a different object removes the arrow; having no target, or targeting
        // this block, keeps it.
        if ( player.TargetObject != null && player.TargetObject.gameObject != gameObject )
        {
            // 他のオブジェクトが選択された
			DestroyAbleMoveEffect( collider );
            return;
        }

        // エフェクト位置
        var createPos = CurrentPos;

        // まだエフェクト表示されていなかったら新規作成
        if ( ableMoveEffect == null )
        {
            // The arrow sits on the face the block moves toward and points along moveDir. For
            // example, a block at (2,0,5) with scale 1 and moveDir (0,0,1) gets an arrow at
            // (2,0,5.5) with yaw 0. A zero moveDir creates nothing.
            Quaternion rot;
            if ( moveDir.z == 1 )
            {
                rot = Quaternion.Euler( 0, 0, 0 );
                createPos.z = createPos.z + ( gameObject.transform.lossyScale.z / 2 );
            }
            else if ( moveDir.x == 1 )
            {
                rot = Quaternion.Euler( 0, 90, 0 );
                createPos.x = createPos.x + ( gameObject.transform.lossyScale.x / 2 );
            }
            else if ( moveDir.z == -1 )
            {
                rot = Quaternion.Euler( 0, 180, 0 );
                createPos.z = createPos.z - ( gameObject.transform.lossyScale.z / 2 );
            }
            else if ( moveDir.x == -1 )
            {
                rot = Quaternion.Euler( 0, 270, 0 );
                createPos.x = createPos.x - ( gameObject.transform.lossyScale.x / 2 );
            }
            else
            {
                return;
            }
            ableMoveEffect = Singleton<EffectManager>.I.Create( EffectManager.Effect.Arrow, createPos, rot );
            animator.SetBool("enable", true);

			// The block can take damage only while the arrow exists, which IsValidDamage checks.
			SetAttackable(true);
        }
    }

    // 移動可能エリア破棄
    private void DestroyAbleMoveEffect( Collider collider = null )
    {
		// With a collider, only a qualifying player's CharacterPusher can remove the arrow; with
		// none, as from HitReaction, PositionCheck and OnDestroy, removal is unconditional.
		if ( collider != null )
		{
			if ( collider.gameObject.layer != LayerMask.NameToLayer( "CharacterPusher" ) )
			{
				return;
			}
			var player = GetPlayer( collider );
			if ( player == null ) { return; }
		}
		
        // エフェクトが表示されていたら破棄
        if ( ableMoveEffect != null )
        {
            Singleton<EffectManager>.I.Destroy( ableMoveEffect );
            ableMoveEffect = null;
            animator.SetBool("enable", false);
			
			SetAttackable(false);
        }
    }

    // 衝突したコライダーに付いているCharaから、移動させるPlayerを決定する
    private Player GetPlayer( Collider collider )
    {
        // collider 内に何番目の子オブジェクトか判別するListenerが存在するのでそれを取得し
        // Correlatingされているキャラクターを参照
        CharacterPushListener col = collider.gameObject.GetComponent<CharacterPushListener>();
        // Returns null for non-players, enemies, and players who are dead, returning, appearing or
        // puppets, as well as co-op standalone players and helper characters; only the remaining
        // players can push.
        var chara = col.parentChara;
        var player = chara as Player;

		if ( player == null ) { return null; }					// nullならNPCと判断

        if ( player.IsEnemy() == true ) { return null; }		// 敵味方判定で敵と判断されたら不可

        if ( player.IsDead() == true ) { return null; }			// 死んでいたら不可

        if ( player.IsReturning == true || player.IsAppearing == true )
        {
            return null;																	// 帰還時と登場時は不可
        }

        if ( player.IsPuppet == true ) { return null; }			// 浄化中は不可

		// 協力プレイ時の各判定（充てられたとしてもそっちに行かないように gimmick に判定入れるぜ
		if ( Singleton<CoopManager>.IsValid() == true &&
			 Singleton<CoopManager>.I.IsCoop == true &&
			 player.IsStandalone == true )
		{
			return null;																	// ソロ対象は不可
		}

        if ( Singleton<CharacterManager>.I.IsHelper( chara ) == true )
        {
            return null;																					// CPUフレンドは不可

        }

        return player;
    }

    /// <summary>
    /// True when the player's local yaw is within 45 degrees, inclusive, of moveDir: +X needs
    /// 45–135, -Z needs 135–225, -X needs 225–315, and +Z needs 315–360 or 0–45. For example, yaw
    /// 100 with moveDir (1,0,0) passes and yaw 170 fails. A zero moveDir always fails.
    /// </summary>
    bool CheckPlayerDir( Player player )
    {
        // プレイヤーのY軸回転角度を取得し
        float playerYRot = player.gameObject.transform.localEulerAngles.y;

        if ( moveDir.x == 1 )                                   // 移動オブジェクトの移動方向が -X方向からの場合
        {
            if ( playerYRot >= 45 && playerYRot <= 135 )        // プレイヤーのY軸回転角度が 左と正面向きなら可
            {
                return true;
            }
        }
        else if ( moveDir.z == -1 )                             // 移動オブジェクトの移動方向が -Z方向からの場合
        {
            if ( playerYRot >= 135 && playerYRot <= 225 )       // プレイヤーのY軸回転角度が 左と正面向きなら可
            {
                return true;
            }
        }
        else if ( moveDir.x == -1 )                             // 移動オブジェクトの移動方向が +X方向からの場合
        {
            if ( playerYRot >= 225 && playerYRot <= 315 )       // プレイヤーのY軸回転角度が 左と正面向きなら可
            {
                return true;
            }
        }
        else if ( moveDir.z == 1 )                              // 移動オブジェクトの移動方向が +Z方向からの場合
        {
            if ( ( playerYRot >= 315 && playerYRot <= 360 ) || ( playerYRot >= 0 && playerYRot <= 45 ) )        // プレイヤーのY軸回転角度が 左と正面向きなら可
            {
                return true;
            }
        }
        return false;
    }

	#region Override
	/// <summary>
	/// Damage is accepted only while the arrow is shown and only from the PlayerAction layer.
	/// </summary>
	protected override bool IsValidDamage( Collider collider )
	{
        // 攻撃を受けられない
        if ( IsAttackable == false )
        {
            return false;
        }

		int layer = collider.gameObject.layer;
		if (layer == LayerMask.NameToLayer("PlayerAction"))
		{
			// Playerによる攻撃
			return true;
		}
		return false;
	}
	#endregion
	
	// 移動チェック（移動可能か）
    private bool MoveCheck( Collider collider )
    {
        // Requires the arrow to be shown; a PlayerAction hit from a Player through an
        // AttackCollision or BulletController; an attacker facing moveDir; an attack that is not
        // an action skill; and then a clear path.
        if ( ableMoveEffect == null ) { return false; }   // エリア内に居ない

        // 攻撃を受けたオブジェクトのレイヤーを参照し、
        // 攻撃が プレイヤーが発生させるものではない 場合 移動不可
        var col = collider.gameObject;

        if ( col.layer != LayerMask.NameToLayer( "PlayerAction" ) ) { return false; }

        Player player = null;
        int skillId = -1;

        // AttackCollisionにはparentが存在し、このオブジェクトではparentが nullable
        // それゆえに攻撃が発生したかどうかの判定に呼び出した総指揮官がPlayerクラスかどうかを参照できる
        // 同時にスキルIDから発動したスキルの判断を行う
        var ac = col.GetComponent<AttackCollision>();
        if ( ac != null )
        {
            player = ac.Attacker as Player;
            skillId = ac.skillId;
        }
        else
        {
            var bullet = col.GetComponent<BulletController>();
            if ( bullet != null )
            {
                player = bullet.Shooter as Player;
                skillId = bullet.SkillId;
            }
        }
        if ( player == null ) { return false; }

        if ( CheckPlayerDir( player ) == false )
        {
            return false;
        }

        // Hits whose skillId the player reports as an action skill cannot push.
        if ( player.IsActionSkill( skillId ) == true )
        {
            // 任意発動不可とする
            return false;
        }

        // 移動側の面積で可変させたい
        float len;
        // The sphere radius is half the block's scale along the movement axis minus 0.01; for
        // moveDir (0,0,1) and scale z 2, the radius is 0.99.
        if ( moveDir.x == 0 )
        {
            len = gameObject.transform.lossyScale.z / 2;
        }
        else
        {
            len = gameObject.transform.lossyScale.x / 2;
        }

        // The cast starts at CurrentPos with y set to half the block's height and sweeps moveDist
        // along moveDir.
        var threshRay = CurrentPos;
        threshRay.y = ( gameObject.transform.lossyScale.y / 2 );
        var hits = Physics.SphereCastAll( threshRay,
                                          len - 0.01f,
                                          moveDir, moveDist );

        // ヒットしたオブジェクトを調べ、
        foreach ( var hit in hits )
        {
            // Playerだったらフレンドと協力ソロ対象でなければ不可としたい
            var player_h = hit.collider.gameObject.GetComponent<Player>();
            // Helper players, co-op standalone players and PressSwitch objects do not block; any
            // other hit cancels the push.
            if ( player_h != null )
            {
                if ( Singleton<CharacterManager>.I.IsHelper( player_h ) )
                {
                    continue;
                }

                if ( Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && player_h.IsStandalone )
                {
                    continue;
                }
            }

            // 円スイッチだったら排除したくない
            var switch_h = hit.collider.gameObject.GetComponent<PressSwitch>();
            if ( switch_h != null )
            {
                continue;
            }

            // 他のオブジェクトがあったら移動しない
            return false;
        }

        return true;
    }

    // 移動方向を決定
    private Vector3 GetMoveDir( Vector3 colPos )
    {
        // 移動オブジェクトの Xサイズの半分 と Zサイズの半分を求める
        float objX;
        float objZ;
        // Pushes away from the player. If the player's x lies within the block's x span, movement
        // is along z; otherwise, if z lies within the z span, movement is along x. For example, a
        // block at (0,0,0) with scale 1 and a player at (0.3,0,2) gives (0,0,-1), while a player
        // at (2,0,2) matches neither span and gives zero.
        objX = gameObject.transform.lossyScale.x / 2;
        objZ = gameObject.transform.lossyScale.z / 2;

        // 初期化
        Vector3 moved = new Vector3( 0.0f, 0.0f, 0.0f );

        // 移動オブジェクトの pos.x ＋-移動オブジェクトのXサイズの半分 の範囲内に衝突点が収まっていたら
        // 移動オブジェクトの pos.z の値によって +-移動オブジェクトのZサイズの半分
        // に収まっていたら 移動オブジェクトの移動方向を調べる
        if ( CurrentPos.x + objX >= colPos.x && CurrentPos.x - objX <= colPos.x )
        {
            if ( CurrentPos.z <= colPos.z )
            {
                moved.z--;
            }
            else
            {
                moved.z++;
            }
        }
        else if ( CurrentPos.z + ( objZ ) >= colPos.z && CurrentPos.z - ( objZ ) <= colPos.z )
        {
            if ( CurrentPos.x <= colPos.x )
            {
                moved.x--;
            }
            else
            {
                moved.x++;
            }
        }

        return moved;
    }

    // Move
    private void Move()
    {
		// Marks the block as moved, so SetupQuestData restores CurrentPos instead of the map
		// position.
		if (moveObjectData.isMove == false)
		{
			moveObjectData.isMove = true;
		}
        // CurrentPos jumps to the destination before the tween starts; for example, (2,0,3) with
        // moveDir (1,0,0) and moveDist 2 becomes (4,0,3).
        var nextPosition = CurrentPos + (moveDir * moveDist);
        CurrentPos = nextPosition;
        // Only x and z are tweened, over 0.2 seconds; when done, iTween calls MoveEnd on this
        // GameObject, which returns the state to Idle.
        iTween.MoveTo ( this.gameObject, iTween.Hash( "x", nextPosition.x,
                                                            "z", nextPosition.z,
                                                            "time", 0.2f, 
                                                            "oncomplete", "MoveEnd" ,
                                                            "oncompletetarget", this.gameObject) );
    }
	
	// 移動完了処理
	private void MoveEnd()
	{
        // Returning to Idle lets the next Wait or Moving request pass ChangeState's guards.
        ChangeState( StateID.Idle );

		// 移動完了と共に、自身の占有している地点のタグを直す
		DoUpdateDynamicGridObstacle();
	}
	
	// 攻撃判定（攻撃を受けられるかどうか）
	private void SetAttackable( bool canAttack )
	{
		this.IsAttackable = canAttack;
	}
	
	/// <summary>
	/// Public entry point that goes through the Reset state, whose OnEnter calls ResetPosition.
	/// </summary>
	public void Reset()
	{
        ChangeState( StateID.Reset );
	}
	
    void ResetPosition()
    {
        // Snaps to the map position without a tween, then reuses MoveEnd for the Idle change and
        // the graph update.
        SetAttackable( false );														// 攻撃を受けられない
        CurrentPos = DefaultPos;
        gameObject.transform.position = CurrentPos;
        MoveEnd();																	// 移動に関する終了処理
	}
	
	/// <summary>
	/// Only ORIGINAL or STANDALONE blocks act here. A matching position, by Unity's approximate
	/// Vector3 equality, starts the step and removes the arrow, while a mismatch drops back to
	/// Idle; MIRROR blocks do nothing.
	/// </summary>
	public void PositionCheck(Vector3 pos)
	{
        if (CoopMode == CoopModeType.ORIGINAL || CoopMode == CoopModeType.STANDALONE)
        {
            if (pos == CurrentPos)
            {
                ChangeState(StateID.Moving);
                DestroyAbleMoveEffect();
            }
            else
            {
                ChangeState(StateID.Idle);
            }
        }
	}
	
    void OnDestroy()
    {
        DestroyAbleMoveEffect();
    }

    /// <summary>
    /// Received move-object packets become states applied with false, and those packets return
    /// true; other packet types go to the base handler, whose result is returned.
    /// </summary>
    public override bool HandleCoopEvent(Coop_Model_Base model)
    {
        switch (model.packet_type)
        {
            case PACKET_TYPE.MOVEOBJECT_IDLE:
                {
                    var data = model as Coop_Model_MoveObjectIdle;
                    var state = data.ToState();
                    StateContext.SetState(state, false);
                }
                break;
            case PACKET_TYPE.MOVEOBJECT_WAIT:
                {
                    var data = model as Coop_Model_MoveObjectWait;
                    var state = data.ToState();
                    StateContext.SetState(state, false);
                }
                break;
            case PACKET_TYPE.MOVEOBJECT_MOVE:
                {
                    var data = model as Coop_Model_MoveObjectMove;
                    var state = data.ToState();
                    StateContext.SetState(state, false);
                }
                break;
            case PACKET_TYPE.MOVEOBJECT_RESET:
                {
                    var data = model as Coop_Model_MoveObjectReset;
                    var state = data.ToState();
                    StateContext.SetState(state, false);
                }
                break;
            default:
                return base.HandleCoopEvent(model);
        }

        return true;
    }
}
