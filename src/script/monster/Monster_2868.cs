/*
 * Implements a boss part whose barrier flag and barrier element are mirrored into the AI's
 * "hasBarrier" and "BarrierElement" parameters. Outside TimeStop, it is switched back to not
 * hittable and not targetable in Start and whenever an action ends. While TimeStop is active,
 * requests to disable either are ignored. SetupBehaviour attaches a Partial behaviour parented to
 * the monster with offset cluster id 1. FetchAIParam writes that parent into the "Parent"
 * parameter, reading behaviourPartial, so the behaviour must exist before the fetch. Update
 * retries the fetch until the AI runtime controller is found. SelectBarrierElement moves this part
 * off any element already held by another barrier-bearing part.
 */
using UnityEngine;
using System.Collections.Generic;

//=============================================================================
//　エネミー定義（No.2868 / デルデイラオフセットコアLeft・Right）
//=============================================================================
public partial class Monster_2868 : BossMonster
{
	#region Field declaration

	//=================================================================
	//!	メンバ変数.
	//=================================================================

	// 属性.
	private Refer.ElementType barrierElementType;

	/// <summary>
	/// Stays null until FetchAIParam finds it. Update keeps retrying while it is null.
	/// </summary>
	private AIRuntimeController aiRuntimeController;

	// 父モンスター.
	private AISystem.GameObjectParameter aiParamParent;

	// バリアの有無.
	private AISystem.BoolParameter aiParamHasBarrier;

	// バリアの属性.
	private AISystem.IntParameter aiParamElement;	// バリアの属性.

	// 親コンポーネント.
	protected MonsterBehaviourPartial behaviourPartial;

	// 必要なメソッド名のリスト.
	private string[] execActionObjectName = new string[] { 
		"SetTargetable",                // ボスのターゲットの有無
		"SetHitMode"                    // 被ダメージ判定の有無
	};

	#endregion

	/// <summary>
	/// Barrier.
	/// </summary>
	public bool HasBarrier
	{
		get
		{
			// Reads false while the AI parameter has not been found.
			return aiParamHasBarrier != null && aiParamHasBarrier.Value;
		}
		set
		{
			// Writes are silently dropped until the parameter is fetched.
			if( aiParamHasBarrier != null )
			{
				aiParamHasBarrier.Value = value;
			}
		}
	}
	
	/// <summary>
	/// Barrier.
	/// </summary>
	public Refer.ElementType BarrierElementType
	{
		get
		{
			return this.barrierElementType;
		}
		set
		{
			this.barrierElementType = value;
		}
	}

	/// <summary>
	/// 常に実行する必要のあるメソッドを登録する.
	/// </summary>
	/// <returns></returns>
	public override string[] ForceExecActionObjectName()
	{
		return this.execActionObjectName;
	}

	/// <summary>
	/// 歩きモーション再生.
	/// </summary>
	public override void PlayMotionWalk()
	{
		PlayMotionIdle();
	}
	
	/// <summary>
	/// 走りモーション再生.
	/// </summary>
	public override void PlayMotionRun()
	{
		PlayMotionIdle();
	}

	//! 待機モーション再生.
	public override void PlayMotionIdle()
	{
		// Cross-fades into the IDLE motion. Walk, run and stealth moves all route here through the
		// overrides above.
		this.currentAnimationName = GetMotionName( ActionMode.IDLE );
		Motion.CrossFade( this.animation, this.currentAnimationName );
	}

	//! ステルス移動モーション
	//! @param[in] isRight 右に旋回するか
	public override void PlayWalkStealthily( bool isRight )
	{
		PlayMotionIdle();
	}

	/// <summary>
	/// Start.
	/// </summary>
	protected override void Start()
	{
		// The base start runs first, then hit and targeting are switched off, then the AI
		// parameters are fetched.
		base.Start();

		// 当たり判定無効化.
		SetHitMode( false );

		// ターゲット無効化.
		SetTargetable( false );

		// パラメータ所得.
		FetchAIParam();
	}

	//! 動作の設定.
	public override void SetupBehaviour()
	{
		base.SetupBehaviour();

		// 親コンポーネントの追加.
		this.behaviourPartial = this.CreateBehaviour( MonsterBehaviour.BehaviourType.Partial ) as MonsterBehaviourPartial;
		
		// 親"モンスターID": 10, "マルチクラスタID": 1, "優先順位": 0(デルデイラオフセットコアCenter)
		Monster parentMonster = MonsterUtility.GetMonsterFromOffsetClusterId( this.stageEnemyData, 1 ); 

		// FetchAIParam reads this behaviour's ParentMonster, which is null if no monster was found
		// for cluster id 1.
		this.behaviourPartial.SetParentMonster( parentMonster );
	}

	/// <summary>
	/// Update.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		if( aiRuntimeController == null )
		{
			// パラメータ所得.
			FetchAIParam();
		}
	}

	/// <summary>
	/// パラメータ所得.
	/// </summary>
	private void FetchAIParam()
	{
		EnemyAIController enemyAIController = this.controller as EnemyAIController;

		if( enemyAIController == null )
		{
			return;
		}

		aiRuntimeController = enemyAIController.aiRuntimeController;

		if( aiRuntimeController == null )
		{
			return;
		}

		// Each cast throws if the named parameter exists but has a different type; a missing
		// parameter gives null, which is skipped.
		aiParamParent = (AISystem.GameObjectParameter)aiRuntimeController.controller.GetParameter( "Parent" );

		if( aiParamParent != null )
		{
			aiParamParent.Value = behaviourPartial.ParentMonster == null ? null : behaviourPartial.ParentMonster.gameObject;
		}

		aiParamHasBarrier = (AISystem.BoolParameter)aiRuntimeController.controller.GetParameter( "hasBarrier" );

		if( aiParamHasBarrier != null )
		{
			// Every successful fetch resets the barrier flag to false.
			aiParamHasBarrier.Value = false;
		}

		aiParamElement = (AISystem.IntParameter)aiRuntimeController.controller.GetParameter( "BarrierElement" );

		if( aiParamElement != null )
		{
			// Pushes the element already set on this monster, so a value chosen before the fetch
			// still reaches the AI.
			aiParamElement.Value = (int)this.barrierElementType;
		}
	}

	/// <summary>
	/// スキル終了時通知関数
	/// </summary>
	/// <param name="skill"></param>
	public override void OnActionEnd( ActionSkillTable.Data skill )
	{
		// After every action the part goes back to not hittable and not targetable, unless
		// TimeStop blocks that.
		base.OnActionEnd( skill );

		// 当たり判定無効化.
		SetHitMode( false );

		// ターゲット無効化.
		SetTargetable( false );
	}

	//------------------------
	// ExceclBinに登録されているメソッド群.
	// onAnimationStart, onActionSkill, onTimeMonsterAttack の順番での実行.
	//------------------------

	/// <summary>
	/// バリアの属性付与を決定(onAnimationStart)
	/// </summary>
	public void SetBarrierElementType( int elementType )
	{
		// The element is stored locally and mirrored to the AI when the parameter exists.
		this.barrierElementType = (Refer.ElementType)elementType;

		if( aiParamElement != null )
		{
			aiParamElement.Value = elementType;
		}
	}

	/// <summary>
	/// バリアの属性付与を決定(onAnimationStart)
	/// </summary>
	public void SelectBarrierElement()
	{
		// A bitmask with one bit per element held by another part's active barrier.
		int horerdBarrierElementType = 0; 

		// バリアを持っていないパートの判別.
		List<Character> enemies = Singleton<CharacterManager>.I.GetEnemies( false );
		for( int i = 0; i < enemies.Count; i++ )
		{
			Character enemy = enemies[i];
			
			if( enemy == null || enemy == this )
			{
				continue;
			}

			// In this class any Monster_2868, including the Monster_2869 subclass, counts as the
			// same kind.
			if( IsSameWrongHand( enemy ) )
			{
				Monster_2868 monster = enemy as Monster_2868;

				if( monster.HasBarrier )
				{
					// Sets bit number element; the & 31 keeps the shift inside an int. Example:
					// element 2 sets 0b100.
					horerdBarrierElementType |= 1 << ( (int)monster.BarrierElementType & 31 );
				}
			}
		}

		// 持っているパートがあった場合.
		if( ( horerdBarrierElementType & 1 << (int)barrierElementType ) != 0 )
		{
			// 未所持の属性.
			for( int i = 1; i <= 3; ++i )
			{
				// Checks elements 1 to 3 in order. Example: with elements 1 and 2 held (0b110) and
				// this part on 1, it switches to 3. If all three are held, the element stays as it
				// was.
				if( ( horerdBarrierElementType & 1 << i ) == 0 )
				{
					SetBarrierElementType( i );
					break;
				}
			}
		}
	}

	/// <summary>
	/// 同じ属性（左右）かどうかの判定.
	/// </summary>
	/// <param name="enemy"></param>
	/// <returns></returns>
	protected virtual bool IsSameWrongHand( Character enemy )
	{
		return enemy is Monster_2868;
	}
	
	/// <summary>
	/// バリアの属性付与を決定(onAnimationStart)
	/// </summary>
	public void SelectRandomBarrierElement()
	{
		// The upper bound of Next is exclusive, so this only ever picks 1 or 2.
		var random = new System.Random();

		SetBarrierElementType( random.Next( 1, 3 ) );
	}

	/// <summary>
	/// ヘイトリストのリセット.
	/// </summary>
	protected void ResetHate()
	{
		// オフセット手でDown状態でないもの.
		List<Character> enemies = Singleton<CharacterManager>.I.GetEnemies( false );
		for( int i = 0; i < enemies.Count; i++ )
		{
			Character enemy = enemies[i];

			if( enemy == null || enemy == this )
			{
				continue;
			}

			// For each Monster_2869 found, hate entries on its TargetObject are removed and every
			// other entry is raised by 1.
			if( enemy is Monster_2869 )
			{
				for( int j = 0; j < HateMap.Count; j++ )
				{
					var key = HateMap[j];

					if( key.Key == enemy.TargetObject )
					{
						HateMap.Remove( key );
					}
					else
					{
						// プレイヤーへのヘイトアップ.
						AddHate( key.Key, 1, 0 );
					}
				}
			}
		}
	}

	/// <summary>
	/// ステータス補正
	/// </summary>
	/// <returns></returns>
	protected override void EvaluateStatusData( StatusData status )
	{
		base.EvaluateStatusData( status );

		// status状態.
		if( IsStatusActive( Refer.Status.TimeStop ) )
		{
			// ステータスカットイン終了後が遅いので修正.
			SetHitMode( true );
			// While TimeStop is active, every status evaluation forces the part hittable and
			// targetable again.
			SetTargetable( true );
		}
	}

	/// <summary>
	/// ステータス状態変更.
	/// </summary>
	/// <param name="s"></param>
	public override void OnChangeStatusState( Refer.Status s )
	{
		switch( s )
		{
		case Refer.Status.TimeStop:
			// When TimeStop ends, both are switched off. The overrides below now let the disabling
			// through, because the status is no longer active.
			if( !IsStatusActive( s ) )
			{
				// ステータスカットイン終了後が遅いので修正.
				SetHitMode( false );
				SetTargetable( false );
			}
			break;
		}
	}

	/// <summary>
	/// 当たり判定に関わるモードの設定もする
	/// </summary>
	/// <param name="bHit":true=被ダメージ判定可 / false=被ダメージ判定不可></param>
	public override void SetHitMode( bool bHit )
	{
		// 時空停止中であれば、あたり判定有効.
		if( !bHit && IsStatusActive( Refer.Status.TimeStop ) )
		{
			// Disabling is ignored during TimeStop; enabling always passes through to the base
			// class.
			return;
		}

		// オーバーライド.
		base.SetHitMode( bHit );
	}

	/// <summary>
	/// ターゲット出来るかどうかのフラグを設定する(true:ターゲット出来る状態 / false:ターゲット出来ない状態)
	/// </summary>
	/// <param name="enable"></param>
	public override void SetTargetable( bool enable )
	{
		// 時空停止中であれば、ターゲット可能.
		if( !enable && IsStatusActive( Refer.Status.TimeStop ) )
		{
			// Same rule as SetHitMode: during TimeStop the part cannot be made untargetable.
			return;
		}

		// オーバーライド.
		base.SetTargetable( enable );
	}
}
