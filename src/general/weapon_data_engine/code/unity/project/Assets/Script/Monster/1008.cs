/*
 * Controls the tail segment of the burrowing monster paired with Monster_1007, which starts
 * underground (ModeType 1). Start finds the head's stage entry (same group, val1 one lower) and
 * the live head, and it keeps the AI ModeType parameter equal to ModeType. On original or
 * standalone copies, Update kills the tail once the head is missing or dead. Mode changes mirror
 * the head's, but this ModeChange forwards to nothing, which is what keeps the head's forwarding
 * from looping.
 */
using UnityEngine;
// 大砂蛇：尻尾

public class Monster_1008 : MiddleMonster {
	
	private AISystem.IntParameter	modeTypeParameter;
	private InGameManager.Enemy	headEnemyData;
	private Monster_1007		headMonster;
	
	/// <summary>
	/// Reports to callers that check IsMainBody that this segment is not the main body.
	/// </summary>
	public override bool	IsMainBody
	{
		get { return false; }
	}
	/// <summary>
	/// Read by the head's SetTailIntoTheGround; it is set only in Awake and OnModeChange.
	/// </summary>
	public int		ModeType		{get;private set;}

	protected override void	Awake()
	{
		base.Awake();

		this.RotateSpeed		= 1.0f;
		this.ModeType			= 1;	// 地中モードで始まる
	}

	protected override void	Start()
	{
		base.Start();

		// Uses the current stage, unlike the head, which searches every stage for its own entry.
		InGameManager.Stage stage	= InGameManager.I.stages[InGameManager.I.currentStageId];
		if ( null != stage ) {
			this.headEnemyData = stage.enemies.Find( ( InGameManager.Enemy o ) =>
			{
				// For example, a tail with val1 4 looks for the head with val1 3 in the same
				// group.
				return o.data.group == this.stageEnemyData.data.group && o.data.val1 == this.stageEnemyData.data.val1 - 1;
			} );
			this.headMonster = CharacterManager.I.GetEnemiesFromGroup( this.GroupID ).Find( (Character o ) => o.stageEnemyData == headEnemyData) as Monster_1007;
		}

		Motion.ResetAnimation( this.animation, "anm_11008000_u" );

		EnemyAIController aic = this.controller as EnemyAIController;
		if ( null != aic && null != aic.aiRuntimeController ) {
			this.modeTypeParameter	= (AISystem.IntParameter)aic.aiRuntimeController.controller.GetParameter( "ModeType" );
			if ( null != this.modeTypeParameter ) {
				this.modeTypeParameter.Value	= this.ModeType;
			}
		}
	}

	protected override void	Update()
	{
		base.Update();

		EnemyAIController aic = this.controller as EnemyAIController;
		if ( null != aic && null != aic.aiRuntimeController && null == this.modeTypeParameter ) {
			this.modeTypeParameter	= (AISystem.IntParameter)aic.aiRuntimeController.controller.GetParameter( "ModeType" );
			if ( null != this.modeTypeParameter ) {
				this.modeTypeParameter.Value	= this.ModeType;
			}

			// Surfaces a tail that is still underground once the AI parameter is found; otherwise
			// it makes the tail hittable, targetable and idle.
			if ( 0 != this.ModeType ) {
				this.ModeChange( 0 );
			} else {
				this.SetHitMode( true );
				this.IsTargetable	= true;
				this.Idle( false );
			}
		}

		// Only original or standalone copies judge the head's state, and they kill the tail when
		// the head can no longer be found in the group or is dead.
		if( this.IsOriginal == true || this.IsStandalone == true){
			if( this.headMonster == null){
				this.headMonster = CharacterManager.I.GetEnemiesFromGroup( this.GroupID ).Find( (Character o ) => o.stageEnemyData == headEnemyData) as Monster_1007;
				if( headMonster == null && IsDead() == false ){
					Death();
				}
			}else{
				if( headMonster.IsDead() == true && IsDead() == false ) Death();
			}
		}

	}

	// 通常時の待機モーション
	public override void	PlayMotionIdle()
	{
		// ステータスによって変化
		if ( 0 != this.ModeType ) {
			string	motionName = "anm_11008000_u";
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
		if ( 0 != this.ModeType ) {
			string	motionName = "anm_11008000_u";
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

	private void	SendMoguri()
	{
		// Plays the burrow action directly, without MonsterStateModeChange, so this call does not
		// change ModeType.
		this.PlayActionPath( "act_11008005" , Character.ActingActionMode.Normal , false , null, true);
	}

	/// <summary>
	/// モードチェンジ
	/// </summary>
	/// <param name="mode">0:地上モード 1:地中モード</param>
	public void	ModeChange( int mode )
	{
		// As in the head's version, the guard compares against ModeType, which only OnModeChange
		// updates.
		if ( this.ModeType == mode ) {
			return;
		}
		string	actionPath	= string.Empty;
		if ( 0 == mode ) {
			actionPath	= "act_11008203";

		} else {
			actionPath	= "act_11008005";
		}

		MonsterStateModeChange setState = new MonsterStateModeChange( this );
		setState.Setup( mode, actionPath, 0.0f );
		this.StateContext.SetState( setState );
	}

	public override void	OnPreModeChange( int id )
	{
		// Rendering comes back before surfacing; it is switched off only in OnModeChange for mode
		// 1.
		if ( 0 == id ) {
			this.SetShowRender( true );
		}
	}

	public override void	OnModeChange( int id )
	{
		this.ModeType	= id;
		if ( null != this.modeTypeParameter ) {
			this.modeTypeParameter.Value	= id;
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
			// Underground the tail cannot be targeted or hit, is not rendered and has its HP bar
			// hidden.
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

	// [override]
	public override void	OnActionEnd( ActionSkillTable.Data skill )
	{
		base.OnActionEnd( skill );

		// 地上モードなら表示を戻す
		if ( 0 == this.ModeType ) {
			this.SetShowRender( true );
		}
	}

	// ミニマップ表示判定
	public override bool	IsDisplayMinimap()
	{
		// 地中モードは隠す
		if ( 0 != this.ModeType ) {
			return	false;
		}

		return	base.IsDisplayMinimap();
	}

}
