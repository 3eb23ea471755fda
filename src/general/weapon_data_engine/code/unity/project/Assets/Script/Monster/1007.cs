/*
 * Drives the head of a two-part burrowing monster that pairs with a Monster_1008 tail and switches
 * between a ground mode (0) and an underground mode (1). Start finds the tail's stage data, and
 * Update keeps the AI's ModeType and IsTail parameters in step with modeType and with whether the
 * tail still exists. Animation events open a bite window (StartCatch sets catchRadius), and during
 * it UpdateCatch grabs a nearby character from SearchValidFriends. The catch hooks write the held
 * target into the AI's Hold parameter, which Status checks so it can ignore incoming status while
 * holding. ModeChange queues a mode-change state and forwards the same mode to a living tail, and
 * OnModeChange later stores the mode and applies the targeting, hit and render changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class Monster_1007 : MiddleMonster {

	/// <summary>
	/// Stage data of the tail segment: the entry in the same group whose val1 is one higher than
	/// this one's, so val1 3 here finds val1 4.
	/// </summary>
	private InGameManager.Enemy	tailEnemyData;
	/// <summary>
	/// Live tail instance, set by PopTail and cleared by UpdateTailState once the enemy list no
	/// longer contains it.
	/// </summary>
	private Monster_1008		tailMonster;
	/// <summary>
	/// Bite search radius, already multiplied by the enemy scale; it is zero outside the bite
	/// window, which disables UpdateCatch.
	/// </summary>
	private float				catchRadius;
	/// <summary>
	/// Current mode, 0 for ground and 1 for underground; it changes only in OnModeChange, not in
	/// ModeChange.
	/// </summary>
	private int					modeType;
	private AISystem.IntParameter	modeTypeParam;
	private AISystem.BoolParameter	isValidTailParam;

	protected override void	Awake()
	{
		base.Awake();

		this.RotateSpeed		= 1.0f;
	}

	protected override void	Start()
	{
		base.Start();
		
		// 連結先のモンスターデータを取得
		InGameManager.Stage stage = null;
		// Finds the stage whose enemy list holds this monster's entry, because the tail's data is
		// looked up in that same list.
		foreach ( var _stage in InGameManager.I.stages ) {
			if ( _stage.Value.enemies.Contains( this.stageEnemyData ) ) {
				stage = _stage.Value;
				break;
			}
		}

		this.tailEnemyData = stage.enemies.Find( ( InGameManager.Enemy o ) =>
		{
			return o.data.group == this.stageEnemyData.data.group && o.data.val1 == this.stageEnemyData.data.val1 + 1;
		} );

		// The AI parameters may not exist yet at Start; Update fetches them later if they are
		// still unset.
		EnemyAIController aic = this.controller as EnemyAIController;
		if ( null != aic && null != aic.aiRuntimeController ) {
			this.isValidTailParam	= (AISystem.BoolParameter)aic.aiRuntimeController.controller.GetParameter( "IsTail" );
			this.modeTypeParam		= (AISystem.IntParameter)aic.aiRuntimeController.controller.GetParameter( "ModeType" );
			if ( null != this.modeTypeParam ) {
				this.modeTypeParam.Value	= this.modeType;
			}

			this.UpdateTailState();
		}
	}

	protected override void	Update()
	{
		base.Update();

		EnemyAIController aic = this.controller as EnemyAIController;
		// Runs only while isValidTailParam is null, so normally not at all after a successful
		// Start; if the lookup keeps returning null, the block repeats on every frame.
		if ( null != aic && null != aic.aiRuntimeController && null == this.isValidTailParam ) {
			this.isValidTailParam	= (AISystem.BoolParameter)aic.aiRuntimeController.controller.GetParameter( "IsTail" );
			this.modeTypeParam		= (AISystem.IntParameter)aic.aiRuntimeController.controller.GetParameter( "ModeType" );
			if ( null != this.modeTypeParam ) {
				this.modeTypeParam.Value	= this.modeType;
			}

			// A monster that is still underground when its AI becomes ready is brought to the
			// surface, and one already on the ground is made hittable, targetable and idle
			// directly.
			if ( 0 != this.modeType ) {
				this.ModeChange( 0 );
			} else {
				this.SetHitMode( true );
				this.IsTargetable	= true;
				this.Idle( false );
			}
		}

		this.UpdateCatch();
		this.UpdateTailState();
	}

	protected void	UpdateCatch()
	{
		// A catchRadius above zero marks an open bite window from StartCatch, and without a catch
		// joint there is no center to search from.
		if ( 0.0f >= this.catchRadius || null == this.CatchTransform ) {	// ビジュアルが正常に再生されていない場合の為、条件緩和
			return;
		}

		Character[] catchChars = this.GetCatchCharacters();
		if ( null == catchChars ) {
			return;
		}

		// Only one catch runs at a time: the search is skipped while any character is already
		// held.
		if ( 0 < catchChars.Length ) {
			return;
		}

		// Searches around the midpoint between the body and the catch joint rather than around the
		// joint alone.
		Vector3 searchCenter = ( this.myTransform.position + this.CatchTransform.position ) * 0.5f;	// ビジュアルが正常に再生されていない場合の為、条件緩和
		List<Character> friends = CharacterManager.I.SearchValidFriends();
		foreach ( var p in friends ) {
			// 判定を取る敵を限定
			if ( false == p.IsOriginal &&
				 false == p.IsStandalone ) {
				continue;
			}

			// 捕食中はスルー
			if ( p.IsPredation() ) {
				continue;
			}

			// 範囲内に入っていなかったら判定を飛ばす
			if ( ( p.GetCenterPosition() - searchCenter ).sqrMagnitude >= this.catchRadius * this.catchRadius ) {
				continue;
			}

			// Stops at the first successful catch, so at most one character is taken per frame.
			if ( this.CatchCharacter( p ) ) {
				// キャッチ完了時
				break;
			}
		}

	}

	protected void	UpdateTailState()
	{
		// 破棄されていたら参照も消す
		if ( null != this.tailMonster && false == CharacterManager.I.GetEnemies( false ).Contains( this.tailMonster ) ) {
			this.tailMonster = null;
		}

		// IsTail turns false as soon as the tail is gone, so the AI can branch on whether a tail
		// exists.
		if ( null != this.isValidTailParam ) {
			this.isValidTailParam.Value	= null != this.tailMonster;
		}
	}

	// 通常時の待機モーション
	public override void	PlayMotionIdle()
	{
		// ステータスによって変化
		if ( 0 != this.modeType ) {
			// Underground idle uses a fixed clip; if the clip is missing, nothing is played and
			// currentAnimationName keeps its old value.
			string	motionName = "anm_11007000_u";
			if ( null != this.animation.GetClip( motionName ) ) {
				this.currentAnimationName = motionName;
				Motion.CrossFade( this.animation, this.currentAnimationName, -1.0f );
			}

		} else {
			base.PlayMotionIdle();
		}
	}

	// 二重硬直時の待機モーション
	public override void	PlayMotionIdleStun()
	{
		if ( 0 != this.modeType ) {
			string	motionName = "anm_11007000_u";
			if ( null != this.animation.GetClip( motionName ) ) {
				this.currentAnimationName = motionName;
				Motion.CrossFade( this.animation, this.currentAnimationName, -1.0f );
			}

		} else {
			base.PlayMotionIdleStun();
		}
	}

	// 移動
	// [override]走りモーションの再生
	public override void	PlayMotionRun()
	{
		this.PlayMotionWalk();
	}

	/// <summary>
	/// モード変更（イベントから使用）
	/// 地上にいる尻尾を地面に潜らせる
	/// </summary>
	/// <param name="isInto">未使用</param>
	public void	SetTailIntoTheGround( bool isInto )
	{
		// Only a living tail on the ground (ModeType 0) is sent underground; a dead tail or one
		// already underground is left as it is, and the argument has no effect.
		if ( null != this.tailMonster ) {
			if ( false == this.tailMonster.IsDead() ) {
				if ( 0 != this.tailMonster.ModeType ) {
					return;
				}

				this.tailMonster.ModeChange( 1 );
			}
		}
	}

	/// <summary>
	/// モードチェンジ
	/// </summary>
	/// <param name="mode">0:地上モード 1:地中モード</param>
	public void	ModeChange( int mode )
	{
		// Compares against modeType, which changes only when OnModeChange runs, so a second call
		// with the same target before then queues the state again.
		if ( this.modeType == mode ) {
			return;
		}

		string	actionPath = string.Empty;
		if ( 0 == mode ) {
			actionPath	= "act_11007203";

		} else {
			actionPath	= "act_11007005";
		}

		// The switch runs through MonsterStateModeChange with the surfacing or burrowing action
		// chosen above, instead of changing flags here.
		MonsterStateModeChange setState = new MonsterStateModeChange( this );
		setState.Setup( mode, actionPath, 0.0f );
		this.StateContext.SetState( setState );

		// 尻尾も同調する
		if ( null != this.tailMonster ) {
			if ( false == this.tailMonster.IsDead() ) {
				this.tailMonster.ModeChange( mode );
			}
		}
	}

	public override void	OnPreModeChange( int id )
	{
		// Rendering is turned back on before a surfacing change; it is turned off for mode 1 only
		// in OnModeChange.
		if ( 0 == id ) {
			this.SetShowRender( true );
		}
	}

	public override void	OnModeChange( int id )
	{
		// Keeps the field and the AI's ModeType parameter equal, so AI branches see the new mode.
		this.modeType	= id;
		if ( null != this.modeTypeParam ) {
			this.modeTypeParam.Value	= id;
		}

		// 地上モード
		if ( 0 == id ) {
			this.IsTargetable	= true;
			// 表示ON
			this.SetHitMode( true );

			if ( null != this.controller ) {
				this.controller.OnSetOnGround();
			}

		// 地中モード
		} else {
			// Underground the head cannot be targeted or hit, its HP bar is hidden and it is not
			// rendered.
			this.IsTargetable	= false;
			// 表示OFF
			this.SetHitMode( false );
			// HPバー非表示
			this.HideHpBar();
			// レンダリングOFF
			this.SetShowRender( false );

			if ( null != this.controller ) {
				this.controller.OnSetIntoGround();
			}
		}

	}

	///<summary>
	///尻尾
	///</summary>
	private void	PopTail()
	{
		// In a synchronized co-op session only the room owner spawns or moves the tail; outside
		// co-op every client does.
		bool	c = CoopManager.IsSynchronize;
		bool	core = ( c && CoopManager.I.IsRoomOwner() );

		if ( c && !core) {
			return;
		}
		
		// An existing tail is reused and sent underground instead of spawning a second one.
		this.tailMonster = CharacterManager.I.GetEnemiesFromGroup( this.GroupID ).Find( (Character o ) => o.stageEnemyData == tailEnemyData) as Monster_1008;
		
		if ( null != this.tailMonster ) {
			// 連結解除
			this.tailMonster.ModeChange( 1 );
			return;
		}

		QuestGenerateModel.Stage.Enemy data = ((InGameManager.Enemy)this.baseData).data;
		if(data == null) return;
		// The head's spawn point supplies the rotation given to the tail later.
		EnemySpawnPoint spawn = StageManager.I.GetEnemySpawnPoint( data.spawnId );
		if ( null == spawn ) {
			return;
		}
		
		Dictionary<int, List<InGameManager.Enemy>>	spawnData	= new Dictionary<int, List<InGameManager.Enemy>>();
		if ( !spawnData.ContainsKey( this.tailEnemyData.data.spawnId ) ) {
			spawnData.Add( this.tailEnemyData.data.spawnId, new List<InGameManager.Enemy>() );
		}

		// 尻尾は落下物のフラグを外しておく（これがないと時間をかけて死ぬ）
		InGameManager.Enemy	enemyData	= new InGameManager.Enemy( this.tailEnemyData.param, this.tailEnemyData.data );
		enemyData.isItemDroped			= true;
		// ターゲッティングのボス判定は本体と同じにしておく
		enemyData.data.boss				= this.stageEnemyData.data.boss;
		spawnData[enemyData.data.spawnId].Add( enemyData );

		foreach ( var p in spawnData ) {
			
			// スポーン処理
			int[] spawns = StageManager.I.SpawnEnemies( p, false, false );
			if ( null == spawns ) {
				continue;
			}

			// 位置調整
			float	now_scale = 1f;
			if(stageEnemyData != null) now_scale = stageEnemyData.param.scale;
			// Offset basis is the enemy scale times the controller radius: scale 1.5 and radius 2
			// give 3, which places the tail 6 units directly behind the head.
			float	scale	= now_scale * this.characterController.radius;
			foreach ( var enemyId in spawns ) {
				this.tailMonster = StageManager.I.GetStageObject( enemyId ) as Monster_1008;
				if ( null == this.tailMonster ) {
					continue;
				}
				
				// 本体に対しての相対位置から、スポーンポイントの向きベースの位置に移動
				if(stageEnemyData != null) now_scale = stageEnemyData.param.scale;
				this.tailMonster.myTransform.position	= this.myTransform.position + this.myTransform.rotation * Vector3.back * ( scale * 2 );
				// 壁男エリアとかで地面にめりこんでると下層にいってしまうので調整
				Vector3 ddd = this.tailMonster.myTransform.TransformDirection( Vector3.down );
				// The ray goes down from the tail's new spot and tests only the Stage layer; if it
				// finds no ground there, the tail is put at the head's position instead.
				if ( !Physics.Raycast( new Ray( this.tailMonster.myTransform.position , ddd) , Mathf.Infinity, ( 1 << LayerMask.NameToLayer( "Stage" ) ) ) ) {
					this.tailMonster.myTransform.position = this.myTransform.position;
				}
				this.tailMonster.myTransform.rotation	= spawn.myTransform.rotation;
				
				// Guests receive the final position and yaw so that their copy of the tail matches
				// the owner's.
				if ( c ) {
					// 向きもゲストに合わせる
					Coop_Model_Position	packet	= new Coop_Model_Position();
					packet.position				= this.tailMonster.myTransform.position;
					packet.direction			= spawn.myTransform.rotation.eulerAngles.y;
					packet.dest_object_id		= StageManager.I.GetStageObjectId( this.tailMonster );
					CoopManager.I.SendInGameEventPacketBroadcast< Coop_Model_Position >( packet );
				}
				
				// Only the first spawned Monster_1008 is positioned and kept as tailMonster.
				break;
			}
		}
	}

	/// <summary>
	/// ダメージを受けた時に使用されます。数値の設定はこの値に任意で
	/// 上書き設定が可能です。
	/// </summary>
	public override void Status(StatusData status) {
		// つかみ中ならスルー
		EnemyAIController aic = this.controller as EnemyAIController;
		// While the AI's Hold parameter holds an object, as set in OnCatchCharacter, incoming
		// status is dropped without calling the base.
		if ( null != aic && null != aic.aiRuntimeController ) {
			AISystem.GameObjectParameter hold = (AISystem.GameObjectParameter)aic.aiRuntimeController.controller.GetParameter( "Hold" );
			if ( null != hold && null != hold.Value ) {
				return;
			}
		}
		base.Status ( status );
	}

	// ------------------------------------------------------------------------------------
	// Animationから呼び出し
	// ------------------------------------------------------------------------------------

	// 噛みつきモーション開始
	private void	StartCatch( object[] args )
	{
		// Animation events pass the joint name first and the unscaled radius second.
		string	jointName	= (string)args[0];
		float	radius		= (float)args[1];

		// つかみ位置のトランスフォームを取得
		Transform target	= this.SearchTransform( jointName, false );
		// If the joint is missing, the catch transform and the radius stay as they were.
		if ( null == target ) {
			return;
		}
		this.SetCatchTransform( target );

		// 狩り判定半径を設定
		float	now_scale		= 1.0f;
		if( this.stageEnemyData != null) now_scale = this.stageEnemyData.param.scale;
		// For example, radius 1.2 with scale 2 gives a catch radius of 2.4.
		this.catchRadius		= now_scale * radius;

	}

	// 噛みつきモーション終了
	private void	EndCatch()
	{
		// 狩り判定半径をリセット
		this.catchRadius		= 0.0f;
	}

	// 噛みついた相手のダメージ
	private void	CatchDamage( int attackId )
	{
		// One box collision built from attackId is shared by every held character.
		AttackCollision	attackCollision	=
			AttackCollision.CreateAttackBoxCollision(
				this,
				this.gameObject,
				this.currentAttack,
				attackId,
				Vector3.zero,
				Vector3.one,
				string.Empty,
				0.1f );

		Character[] characters	= this.GetCatchCharacters();
		if ( null != characters ) {
			foreach ( var chara in characters ) {
				chara.BeHurt( chara.GetWeakPointTransform( this ).gameObject , attackCollision );
			}
		}
	}

	// 噛みついてた相手を離す
	private void	CatchRelease( int attackId )
	{
		// Deals damage first, while the targets are still held, and then releases them all.
		this.CatchDamage( attackId );

		// つかみ解除
		this.ReleaseAllCatchCharacter( true );
	}

	// 最後のキャッチキャラクタを離す
	// [override]
	protected override void	ReleaseAllCatchCharacter( bool isLast = false )
	{
		// Zeroing the radius closes the bite window, so UpdateCatch stops searching after a
		// release.
		this.EndCatch();
		this.catchRadius	= 0.0f;
		base.ReleaseAllCatchCharacter( isLast );
	}
	
	// 噛みついた瞬間呼ばれる
	// [override]
	protected override void	OnCatchCharacter( Character target )
	{
		base.OnCatchCharacter( target );

		EnemyAIController aic = this.controller as EnemyAIController;
		if ( null != aic && null != aic.aiRuntimeController ) {
			AISystem.GameObjectParameter hold = (AISystem.GameObjectParameter)aic.aiRuntimeController.controller.GetParameter( "Hold" );
			if ( null != hold ) {
				// InvokeVariableSet tells the AI runtime that the variable changed, and the set
				// value also makes Status ignore input until release.
				hold.Value	= target.gameObject;
				aic.aiRuntimeController.InvokeVariableSet();
			}
		}
	}

	// 噛みつきを離した瞬間に呼ばれる
	// [override]
	protected override void	OnReleaseCatchCharacter( Character target )
	{
		base.OnReleaseCatchCharacter( target );

		EnemyAIController aic = this.controller as EnemyAIController;
		if ( null != aic && null != aic.aiRuntimeController ) {
			AISystem.GameObjectParameter hold = (AISystem.GameObjectParameter)aic.aiRuntimeController.controller.GetParameter( "Hold" );
			if ( null != hold ) {
				// Clearing Hold lets Status process input again.
				hold.Value	= null;
			}
		}
	}

	// [override]
	public override void	OnActionEnd( ActionSkillTable.Data skill )
	{
		base.OnActionEnd( skill );

		// 地中から噛みつきしてた後は、地上に戻してあげる
		if ( 0 == this.modeType ) {
			this.SetShowRender( true );
		}
	}

	// ミニマップ表示判定
	public override bool	IsDisplayMinimap()
	{
		// 地中モードは隠す
		if ( 0 != this.modeType ) {
			return	false;
		}

		return	base.IsDisplayMinimap();
	}

}
