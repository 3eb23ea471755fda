/*
 * Runs a three-part forest boss made of a body (Monster_1804), a head (Monster_1805) and a core
 * (Monster_1806), plus a separate enemy (Monster_1807) that explodes before dying. At Start each
 * part finds its partners' stage entries in the same stage and group by neighbouring val1 or val2
 * numbers, then resolves the live instances every frame in UpdateMonster. A lethal hit on the body
 * does not kill it but calls ModeChange(1), which also sends the head and core to mode 1; the core
 * then detaches, becomes hittable and roams until its IsReturnBody flag is raised. When the core
 * returns to mode 0, it sends the body and head back to mode 0 as well. The body only truly dies
 * through base.Death, once the core is missing or dead, and every mode switch runs through a
 * MonsterStateModeChange state.
 */
using UnityEngine;

using AISystem;


//--------------------------------------------------------------
// ボス(森3)
//--------------------------------------------------------------
public class Monster_1804 : MiddleMonster
{

	/// <summary>
	/// Core's stage entry: the group member whose val1 (or val2 when appear is not 0) is this
	/// entry's value plus 2; UpdateMonster matches live enemies against it.
	/// </summary>
	private InGameManager.Enemy coreMonsterData	         = null; //! コアデータ
	private InGameManager.Enemy headMonsterData          = null; //! 頭データ

	private Monster_1806 coreMonster	                 = null; //! コア
	private Monster_1805 headMonster                     = null; //! 頭

	/// <summary>
	/// AI graph "ModeType" integer; it stays null until the AI runtime exists, and Update uses that
	/// null as its not-yet-initialised signal.
	/// </summary>
	private IntParameter actionTypeParameter             = null;


    /// <summary>
    /// 0 is the normal, hittable body; 1 is the mode entered instead of dying, in which the body
    /// cannot be hit or targeted.
    /// </summary>
    private int modeType = 0;


	//--------------------------------------------------------------
	// プロパティ
	//--------------------------------------------------------------

	public override bool IsMainBody{ get{return false;} }


	//--------------------------------------------------------------
	// 初期化・破棄
	//--------------------------------------------------------------

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();

		//同じグループに関連する敵を探す
		InGameManager.Stage stage = null;

		// Takes the first stage whose enemy list holds this entry; if no stage does, both partner
		// data fields stay null and no core will ever be found.
		foreach( var pair in InGameManager.I.stages)
		{
			if( pair.Value.enemies.Contains( stageEnemyData))
			{
				stage = pair.Value;
				break;
			}
		}
		
		if( stage != null)
		{
			if( stageEnemyData.data.appear == 0)
			{
				// Example: with appear 0 and val1 10, the head is the group member with val1 11
				// and the core the one with val1 12; the head searches -1/+1 and the core -1/-2,
				// so all three agree.
				headMonsterData = stage.enemies.Find( o =>{ return o.data.group == stageEnemyData.data.group && o.data.val1 == stageEnemyData.data.val1 + 1;});
				coreMonsterData = stage.enemies.Find( o =>{ return o.data.group == stageEnemyData.data.group && o.data.val1 == stageEnemyData.data.val1 + 2;});
			}else{
				headMonsterData = stage.enemies.Find( o =>{ return o.data.group == stageEnemyData.data.group && o.data.val2 == stageEnemyData.data.val2 + 1;});
				coreMonsterData = stage.enemies.Find( o =>{ return o.data.group == stageEnemyData.data.group && o.data.val2 == stageEnemyData.data.val2 + 2;});
			}
		}


		// The AI runtime may not exist yet; in that case Update retries this lookup every frame.
		EnemyAIController ai = controller as EnemyAIController;
		if( null != ai && null != ai.aiRuntimeController)
		{
			actionTypeParameter = ai.aiRuntimeController.controller.GetParameter( "ModeType") as IntParameter;
			if( null != actionTypeParameter){actionTypeParameter.Value = modeType;}
		}


		// Partners are resolved before mode 0 is applied, so the first OnModeChange already sees
		// the current links.
		UpdateMonster();
		OnModeChange( modeType);
	}

	protected override void Update()
	{
		base.Update();

		//関連モンスターの情報を更新
		UpdateMonster();

		//初期化を終えていないならば続行
		EnemyAIController ai = controller as EnemyAIController;
		// Runs at most once after the parameter appears, because a found parameter is no longer
		// null on later frames.
		if( null != ai && null != ai.aiRuntimeController && null == actionTypeParameter)
		{
			actionTypeParameter = ai.aiRuntimeController.controller.GetParameter( "ModeType") as IntParameter;
			if( null != actionTypeParameter){actionTypeParameter.Value = modeType;}

			Idle();
			ModeChange( modeType);
		}
	}

	protected override void OnDestroy()
	{
        // A body removed while still alive has its Hp set back to MaxHp before the base cleanup
        // runs.
        if( false == IsDead())
        {
			Hp = MaxHp;
        }

		base.OnDestroy();
	}


	//--------------------------------------------------------------
	// 処理
	//--------------------------------------------------------------

	protected void UpdateMonster()
	{
		if( null == coreMonster)
		{
			// Searched among live enemies of this group by stage entry; it stays null until the
			// core has spawned and is retried every frame.
			coreMonster = CharacterManager.I.GetEnemiesFromGroup( GroupID).Find( o =>{ return o.stageEnemyData == coreMonsterData;}) as Monster_1806;
			if( null == coreMonster && false == IsDead())
			{
				// Only the instance that runs the logic ends the fight, and it calls base.Death to
				// skip this class's Death override, which would turn the death into a mode change;
				// the core must therefore already be registered when the body starts, or the body
				// dies at once.
				if( true == IsOriginal || true == IsStandalone)
				{
					base.Death();
				}
			}
		}else if( true == coreMonster.IsDead() && false == IsDead())
		{
			// A core that has died, for example after being worn down in mode 1, ends the whole
			// boss in the same way.
			if( true == IsOriginal || true == IsStandalone)
			{
				base.Death();
			}
		}
		if( null == headMonster)
		{
			headMonster = CharacterManager.I.GetEnemiesFromGroup( GroupID).Find( o =>{ return o.stageEnemyData == headMonsterData;}) as Monster_1805;
		}
	}

	/// <summary>
	/// 影を作る
	/// </summary>
	protected override void SetupShadow()
	{
		// Shadows are searched under the "body" node only while the list is empty; later calls
		// reuse it.
		if( shadows.Count == 0){SearchShadows( new string[]{"body"}, myTransform, ref shadows);}
		base.SetupShadow( 0.75f);
	}


	//--------------------------------------------------------------
	// キャラクターステータスイベント
	//--------------------------------------------------------------

	public override void Status( StatusData status)
	{
		//モード変更状態なら続行しない
		if( StateContext.CurrentState is MonsterStateModeChange){return;}

		//モードが本体でないなら続行しない
		if( 0 != modeType){return;}

		base.Status( status);
	}

	/// <summary>
	/// Replaces dying with the switch to mode 1; calls during a mode change or while already in
	/// mode 1 are dropped, so the real death comes only from UpdateMonster.
	/// </summary>
	public override void Death()
	{
		//モード変更状態なら続行しない
		if( StateContext.CurrentState is MonsterStateModeChange){return;}

		//モードが本体でないなら続行しない
		if( 0 != modeType){return;}

		ModeChange( 1);
	}


	//--------------------------------------------------------------
	// キャラクターアクションイベント
	//--------------------------------------------------------------

	public override void OnActionEnd( ActionSkillTable.Data skill)
	{
		base.OnActionEnd( skill);
	}


	//--------------------------------------------------------------
	// モーション再生 ( アニメーション "act" プロパティの制御)
	//--------------------------------------------------------------

	/// <summary>
	/// アイドル 
	/// </summary>
	public override void PlayMotionIdle()
	{
		if( 0 == modeType)
		{
			base.PlayMotionIdle();
		}else{
			// In mode 1 the idle, stun idle and death motions all play motion index 6 instead of
			// the base animations.
			currentAnimationName = GetMotionName( 6);
			Motion.CrossFade( animation, currentAnimationName, -1.0f);
		}
	}

	/// <summary>
	/// スタン状態のアイドル
	/// </summary>
	public override void PlayMotionIdleStun()
	{
		if( 0 == modeType)
		{
			base.PlayMotionIdleStun();
		}else{
			currentAnimationName = GetMotionName( 6);
			Motion.CrossFade( animation, currentAnimationName, -1.0f);
		}
	}

	/// <summary>
	/// 死亡
	/// </summary>
	public override void PlayMotionDie()
	{
		currentAnimationName = GetMotionName( 6);
		Motion.CrossFade( animation, currentAnimationName, -1.0f);
	}


	//--------------------------------------------------------------
	// 取得
	//--------------------------------------------------------------

	public override Transform GetWeakPointTransform( StageObject attacker)
	{
		// In mode 1, attacks aim at the "chest" node if the model has one, otherwise at the base
		// weak point.
		if( 0 != modeType)
		{
			Transform chestTrans = SearchTransform( "chest", false);
			if( null != chestTrans){return chestTrans;}
		}

		return base.GetWeakPointTransform( attacker);
	}


	//--------------------------------------------------------------
	// モード
	//--------------------------------------------------------------

	public void ModeChange( int mode)
	{
		//本体か単体以外は続行しない
		if( false == IsOriginal && false == IsStandalone){return;}

		//変更無しなら続行しない
		if( modeType == mode){return;}

		//考えない
		Idle();


		//アクション名を取得
		string action = string.Empty;

		// Mode 0 plays the return action; any other mode plays the split action, and only that
		// branch pushes head and core into the new mode and ends the DefenceChangeDamageBarrier
		// status.
		if( 0 == mode)
		{
			action = "act_11804005";
		}else{
			action = "act_11804004";

			//他の敵を子モードに変更
			if( null != headMonster){headMonster.ModeChange( mode);}
			// Each partner applies its own IsOriginal/IsStandalone and mode checks, so a partner
			// that is not allowed to act ignores the call.
			if( null != coreMonster){coreMonster.ModeChange( mode);}

			//タゲ補正を削除
			CharacterStatusDefenceChangeDamageBarrier ds = GetStatus( Refer.Status.DefenceChangeDamageBarrier) as CharacterStatusDefenceChangeDamageBarrier;
			if( null != ds){ds.End();}
		}


		//アクション開始設定
		MonsterStateModeChange state = new MonsterStateModeChange( this);
		// The third argument is 0 here, whereas the core passes its body's yaw.
		state.Setup( mode, action, 0.0f);

		// modeType is only assigned in OnModeChange, so until that runs the checks in this class
		// still see the old mode.
		StateContext.SetState( state);
	}

	public override void OnModeChange( int id)
	{
		modeType = id;


		if( null != actionTypeParameter){actionTypeParameter.Value = modeType;}


		// Returning to mode 0 refills Hp to MaxHp, so each cycle the body starts again at full
		// health.
		if( 0 == id)
		{
			SetHitMode( true);
			IsTargetable = true;
			Hp = MaxHp;
		}else{
		    // Mode 1 hides the HP bar and blocks hits and targeting, leaving the core as the part
		    // that can be attacked.
		    HideHpBar();
			SetHitMode( false);
			IsTargetable = false;
		}
	}


	//--------------------------------------------------------------
	// アタック
	//--------------------------------------------------------------

	public void BreakAttack()
	{
		//本体か単体以外は続行しない
		if( false == IsOriginal && false == IsStandalone){return;}

		//子モードでなければ続行しない
		if( 1 != modeType){return;}

		// Only forwards while split; the head itself decides whether its skill can run.
		if( null != headMonster){headMonster.BreakAttack();}
	}
}


/// <summary>
/// Head: it never takes damage or status effects, cannot be targeted, and each frame sits on the
/// body's "Head_Pos" node; it follows mode changes and uses one skill on BreakAttack.
/// </summary>
public class Monster_1805 : MiddleMonster
{

	private InGameManager.Enemy coreMonsterData	         = null; //! コアデータ
	private InGameManager.Enemy bodyMonsterData          = null; //! 体データ

	private Monster_1806 coreMonster	                 = null; //! コア
	private Monster_1804 bodyMonster                     = null; //! 体

	private IntParameter actionTypeParameter             = null;


	protected int modeType = 0;


	//--------------------------------------------------------------
	// プロパティ
	//--------------------------------------------------------------

	
	public override bool IsMainBody{ get{return false;} }


	//--------------------------------------------------------------
	// 初期化・破棄
	//--------------------------------------------------------------

	protected override void Awake()
	{
		base.Awake();

		//攻撃処理を行わないように変更
		characterController.enabled = false;
		// With the controller disabled and IsNonTarget set already in Awake, the head neither
		// collides nor gets picked as a target before Start.
		IsNonTarget = true;
	}

	protected override void Start()
	{
		base.Start();

		SetHitMode( false);
		IsTargetable = false;
        HideHpBar();

		//同じグループに関連する敵を探す
		InGameManager.Stage stage = null;

		foreach( var pair in InGameManager.I.stages)
		{
			if( pair.Value.enemies.Contains( stageEnemyData))
			{
				stage = pair.Value;
				break;
			}
		}
		
		if( stage != null)
		{
			if( stageEnemyData.data.appear == 0)
			{
				// Offsets are relative to the head: the body is one below and the core one above.
				bodyMonsterData = stage.enemies.Find( o =>{ return o.data.group == stageEnemyData.data.group && o.data.val1 == stageEnemyData.data.val1 - 1;});
				coreMonsterData = stage.enemies.Find( o =>{ return o.data.group == stageEnemyData.data.group && o.data.val1 == stageEnemyData.data.val1 + 1;});
			}else{
				bodyMonsterData = stage.enemies.Find( o =>{ return o.data.group == stageEnemyData.data.group && o.data.val2 == stageEnemyData.data.val2 - 1;});
				coreMonsterData = stage.enemies.Find( o =>{ return o.data.group == stageEnemyData.data.group && o.data.val2 == stageEnemyData.data.val2 + 1;});
			}
		}

		EnemyAIController ai = controller as EnemyAIController;
		if( null != ai && null != ai.aiRuntimeController)
		{
			actionTypeParameter = ai.aiRuntimeController.controller.GetParameter( "ModeType") as IntParameter;
			if( null != actionTypeParameter){actionTypeParameter.Value = modeType;}
		}

		// OnModeChange(0) turns hit mode back on after the SetHitMode(false) above; damage is
		// still discarded by the Damage override.
		UpdateMonster();
		OnModeChange( modeType);



		//ゲーム参考用HP比率制御判定フラグを true にしておく
		//  直後に Damage() 時の判定が Update() 処理数分発動しなくなるため
		stageEnemyData.isHpRateDamageHit = true;
	}

	protected override void Update()
	{
		base.Update();

		//関連モンスターの情報を更新
		UpdateMonster();

		//初期化を終えていないならば続行
		EnemyAIController ai = controller as EnemyAIController;
		if( null != ai && null != ai.aiRuntimeController && null == actionTypeParameter)
		{
			actionTypeParameter = ai.aiRuntimeController.controller.GetParameter( "ModeType") as IntParameter;
			if( null != actionTypeParameter){actionTypeParameter.Value = modeType;}

			Idle();
			ModeChange( modeType);
		}
	}


	//--------------------------------------------------------------
	// 処理
	//--------------------------------------------------------------

	protected void UpdateMonster()
	{
		if( null == coreMonster)
		{
			coreMonster = CharacterManager.I.GetEnemiesFromGroup( GroupID).Find( o =>{ return o.stageEnemyData == coreMonsterData;}) as Monster_1806;
			// A missing or dead core kills the head too, through its inherited Death, since this
			// class has no Death override.
			if( null == coreMonster)
			{
				if( true == IsOriginal || true == IsStandalone)
				{
					Death();
				}
			}
		}else if( true == coreMonster.IsDead() && false == IsDead())
		{
			if( true == IsOriginal || true == IsStandalone)
			{
				Death();
			}
		}
		if( null == bodyMonster)
		{
			bodyMonster = CharacterManager.I.GetEnemiesFromGroup( GroupID).Find( o =>{ return o.stageEnemyData == bodyMonsterData;}) as Monster_1804;
		}else{
			// Once the body is known, the head snaps to its "Head_Pos" node every frame; only the
			// position is copied, not the rotation.
			Transform headTrans = bodyMonster.SearchTransform( "Head_Pos", false);
			if( null != headTrans)
			{
				myTransform.position = headTrans.position;
			}
		}
	}


	//--------------------------------------------------------------
	// キャラクターイベント
	//--------------------------------------------------------------

	protected override bool CanKnockBack(){return false;}


	/// <summary>
	/// 影を作る
	/// </summary>
	protected override void SetupShadow()
	{
		if( shadows.Count == 0){SearchShadows( new string[]{"body"}, myTransform, ref shadows);}
		base.SetupShadow( 0.75f);
	}


	//--------------------------------------------------------------
	// キャラクターステータスイベント
	//--------------------------------------------------------------

	public override void Status( StatusData status)
	{
		//死亡しないように制御
	}

	/// <summary>
	/// Every hit does zero damage and Status drops every status, so attacks cannot kill the head;
	/// it only dies through UpdateMonster.
	/// </summary>
	public override int Damage( DamageData damage)
	{
		return 0;
	}

	//--------------------------------------------------------------
	// モーション再生 ( アニメーション "act" プロパティの制御)
	//--------------------------------------------------------------

	/// <summary>
	/// アイドル 
	/// </summary>
	public override void PlayMotionIdle()
	{
		if( 0 == modeType)
		{
			base.PlayMotionIdle();
		}else{
			currentAnimationName = GetMotionName( 6);
			Motion.CrossFade( animation, currentAnimationName, -1.0f);
		}
	}

	/// <summary>
	/// スタン状態のアイドル
	/// </summary>
	public override void PlayMotionIdleStun()
	{
		if( 0 == modeType)
		{
			base.PlayMotionIdleStun();
		}else{
			currentAnimationName = GetMotionName( 6);
			Motion.CrossFade( animation, currentAnimationName, -1.0f);
		}
	}

	/// <summary>
	/// 死亡
	/// </summary>
	public override void PlayMotionDie()
	{
		currentAnimationName = GetMotionName( 6);
		Motion.CrossFade( animation, currentAnimationName, -1.0f);
	}


	//--------------------------------------------------------------
	// キャラクターアクションイベント
	//--------------------------------------------------------------

	public override void OnActionEnd( ActionSkillTable.Data skill)
	{
		base.OnActionEnd( skill);
	}


	//--------------------------------------------------------------
	// モード
	//--------------------------------------------------------------

	/// <summary>
	/// モードチェンジ
	/// </summary>
	/// <param name="mode">モード</param>
	public void ModeChange( int mode)
	{
		//本体か単体以外は続行しない
		if( false == IsOriginal && false == IsStandalone){return;}

		//変更無しなら続行しない
		if( modeType == mode){return;}

		//考えない
		Idle();


		//アクション名を取得
		string action = string.Empty;

		if( 0 == mode)
		{
			// When MonsterDiff is 4, the return to mode 0 uses a separate action.
			if (MonsterDiff == 4)
			{
				action = "act_11805015";
			}
			else
			{
				action = "act_11805005";
			}
		}else{
			action = "act_11805004";
		}


		//アクション開始設定
		MonsterStateModeChange state = new MonsterStateModeChange( this);
		state.Setup( mode, action, 0.0f);

		StateContext.SetState( state);
	}

	/// <summary>
	/// モード変更前の処理
	/// </summary>
	/// <param name="id">モードID</param>
	public override void OnPreModeChange( int id)
	{
		// An identity local rotation makes the head match its parent's orientation before the
		// change action starts.
		myTransform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// モードが変わった時の処理
	/// </summary>
	/// <param name="id">モードID</param>
	public override void OnModeChange( int id)
	{
		modeType = id;


		if( null != actionTypeParameter){actionTypeParameter.Value = modeType;}


		// Only hit mode follows the mode; targeting and the HP bar stay off as set in Start.
		if( 0 == id)
		{
			SetHitMode( true);
		}else{
			SetHitMode( false);
		}
	}


	//--------------------------------------------------------------
	// イベント
	//--------------------------------------------------------------

	/// <summary>
	/// ボスの出現時にボス表記を行うか
	/// </summary>
	public override bool IsShowNameBossAppear(){return false;}


	//--------------------------------------------------------------
	// アタック
	//--------------------------------------------------------------

	public void BreakAttack()
	{
		//本体か単体以外は続行しない
		if( false == IsOriginal && false == IsStandalone){return;}

		//子モードでなければ続行しない
		if( 1 != modeType){return;}
		//体が取得できなければ続行しない
		if( null == bodyMonster){return;}

		//頭突きスキルが有効でなければ続行しない
		if( false == IsValidSkill( GetEnemySkillId( 2))){return;}


		// Skill index 2 is checked with IsValidSkill first, so an unusable skill is skipped
		// without effect.
		Skill( GetEnemySkillId( 2));
	}
}


//--------------------------------------------------------------
// ボスの一部
//--------------------------------------------------------------
public class Monster_1806 : MiddleMonster
{

	/// <summary>
	/// Seconds the core may roam in mode 1 before IsReturnBody is forced on; counted down with
	/// TimeManager's DeltaTime3D.
	/// </summary>
	private const float MaxMoveTime     = 30.0f;                //! 移動時間
	private const float recoverRadius   = 2.0f;                //! 復帰に必要な半径

	private InGameManager.Enemy bodyMonsterData          = null; //! 体データ
	private InGameManager.Enemy headMonsterData          = null; //! 頭データ

	private Monster_1804 bodyMonster                     = null; //! 体
	private Monster_1805 headMonster                     = null; //! 頭

	/// <summary>
	/// AI graph flag: set false when the core leaves the body, set true once it should go back,
	/// either on timeout or when it is near the body.
	/// </summary>
	private BoolParameter isReturnBodyParameter          = null;
	private IntParameter actionTypeParameter             = null;


	private int modeType	= 0; //! モードタイプ
	
	/// <summary>
	/// Remaining roam time; ModeChange also reads it to choose the return action, where above 0
	/// means the core came back before the timer ran out.
	/// </summary>
	private float moveTime = 0.0f; //! 移動時間


	//--------------------------------------------------------------
	// 初期化・破棄
	//--------------------------------------------------------------

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();

		//攻撃処理を行わないように変更
        characterController.enabled = false;


		//同じグループに関連する敵を探す
		InGameManager.Stage stage = null;

		foreach( var pair in InGameManager.I.stages)
		{
			if( pair.Value.enemies.Contains( stageEnemyData))
			{
				stage = pair.Value;
				break;
			}
		}
		
		if( stage != null)
		{
			if( stageEnemyData.data.appear == 0)
			{
				// Offsets are relative to the core: the head is one below and the body two below.
				headMonsterData = stage.enemies.Find( o =>{ return o.data.group == stageEnemyData.data.group && o.data.val1 == stageEnemyData.data.val1 - 1;});
				bodyMonsterData = stage.enemies.Find( o =>{ return o.data.group == stageEnemyData.data.group && o.data.val1 == stageEnemyData.data.val1 - 2;});
			}else{
				headMonsterData = stage.enemies.Find( o =>{ return o.data.group == stageEnemyData.data.group && o.data.val2 == stageEnemyData.data.val2 - 1;});
				bodyMonsterData = stage.enemies.Find( o =>{ return o.data.group == stageEnemyData.data.group && o.data.val2 == stageEnemyData.data.val2 - 2;});
			}
		}



		EnemyAIController ai = controller as EnemyAIController;
		if( null != ai && null != ai.aiRuntimeController)
		{
			actionTypeParameter = ai.aiRuntimeController.controller.GetParameter( "ModeType") as IntParameter;
			if( null != actionTypeParameter){actionTypeParameter.Value = modeType;}

			isReturnBodyParameter = ai.aiRuntimeController.controller.GetParameter( "IsReturnBody") as BoolParameter;
			// Starts false so the AI does not head back before any split.
			if( null != isReturnBodyParameter){isReturnBodyParameter.Value = false;}
		}


		UpdateMonster();
		OnModeChange( modeType);
	}

	protected override void Update()
	{
		base.Update();

		//関連モンスターの情報を更新
		UpdateMonster();

		//子モードなら
		if( 0 != modeType)
		{
			//移動時間を消化
			if( 0.0f < moveTime){moveTime -= TimeManager.I.DeltaTime3D;}
			//攻撃が出来ないなら
			if( 0.0f >= moveTime && false == (StateContext.CurrentState is CharacterStateAction))
			{
				// The timeout only fires outside CharacterStateAction, so a running attack
				// finishes first; clamping to 0 makes ModeChange later pick the timed-out action.
				moveTime = 0.0f;
				if( null != isReturnBodyParameter){isReturnBodyParameter.Value = true;}
			//復帰判定
			}else if( TargetObject == bodyMonster)
			{
				//範囲内なら体へ復帰
				float distance = 2.0f;
				// Example: with scale 1.5 the reach is 3, and the check below compares 9 with the
				// squared distance, avoiding a square root.
				if( null != stageEnemyData){distance *= stageEnemyData.param.scale;}

				Vector3 deltaPos = GetCenterPosition() - GetTargetPosition();
				if( distance * distance >= deltaPos.sqrMagnitude && null != isReturnBodyParameter){isReturnBodyParameter.Value = true;}
			}
		}


		//初期化を終えていないならば続行
		EnemyAIController ai = controller as EnemyAIController;
		if( null != ai && null != ai.aiRuntimeController && null == actionTypeParameter)
		{
			actionTypeParameter = ai.aiRuntimeController.controller.GetParameter( "ModeType") as IntParameter;
			if( null != actionTypeParameter){actionTypeParameter.Value = modeType;}

			isReturnBodyParameter = ai.aiRuntimeController.controller.GetParameter( "IsReturnBody") as BoolParameter;
			if( null != isReturnBodyParameter){isReturnBodyParameter.Value = false;}

			// Unlike the body and head, the core's ModeChange has no unchanged-mode check, so this
			// call starts a mode-change action even in mode 0.
			Idle();
			ModeChange( modeType);
		}
	}


	//--------------------------------------------------------------
	// 処理
	//--------------------------------------------------------------

	protected void UpdateMonster()
	{
		if( null == bodyMonster)
		{
			bodyMonster = CharacterManager.I.GetEnemiesFromGroup( GroupID).Find( o =>{ return o.stageEnemyData == bodyMonsterData;}) as Monster_1804;
			if( null != bodyMonster)
			{
				// When the body is first found, the core is parented to its "Root" node at zero
				// scale, so it rides inside the body unseen until a split.
				Transform rootTrans = bodyMonster.SearchTransform( "Root", false);
				if( null != rootTrans)
				{
					myTransform.parent        = rootTrans;
					myTransform.localPosition = Vector3.zero;
					myTransform.localRotation = Quaternion.identity;
					myTransform.localScale    = Vector3.zero;
				}
			}
		}
		if( null == headMonster)
		{
			headMonster = CharacterManager.I.GetEnemiesFromGroup( GroupID).Find( o =>{ return o.stageEnemyData == headMonsterData;}) as Monster_1805;
		}
	}


	//--------------------------------------------------------------
	// キャラクターステータスイベント
	//--------------------------------------------------------------

	public override void Status( StatusData status)
	{
		//モード変更状態なら続行しない
		if( StateContext.CurrentState is MonsterStateModeChange){return;}
		//モードが本体なら続行しない
		if( modeType != 1){return;}

		base.Status( status);
	}

	public override int Damage( DamageData damage)
	{
		//モード変更状態なら続行しない
		if( StateContext.CurrentState is MonsterStateModeChange){return 0;}
		//子モードでなければ続行しない
		if( 0 == modeType){return 0;}


		// Damage, status and HP-rate hits reach the core only in mode 1 outside a mode change, so
		// it can be worn down only while split.
		return base.Damage( damage);
	}

	//HP 制御によるダメージ判定可能なら
	protected override bool CanHpRateDamageHit()
	{
		//モード変更状態なら続行しない
		if( StateContext.CurrentState is MonsterStateModeChange){return false;}

		//子モードでなければ続行しない
		if( 0 == modeType){return false;}


		return base.CanHpRateDamageHit();
	}


	//--------------------------------------------------------------
	// キャラクターアクションイベント
	//--------------------------------------------------------------

	public override void OnActionEnd( ActionSkillTable.Data skill)
	{
		base.OnActionEnd( skill);
	}


	//--------------------------------------------------------------
	// モード
	//--------------------------------------------------------------

	/// <summary>
	/// モードチェンジ
	/// </summary>
	/// <param name="mode">モード</param>
	public void ModeChange( int mode)
	{
		//本体か単体以外は続行しない
		if( false == IsOriginal && false == IsStandalone){return;}

		//モード変更中なら続行しない
		if( (int)Character.StateID.ModeChange == StateContext.CurrentState.GetID()){return;}


		//考えない
		Idle();


		//アクション名を取得
		string action = string.Empty;

		// Only an active ModeChange state blocks this method, so ModeChange(0) still plays a
		// return action when already in mode 0.
		if( 0 == mode)
		{
			// For example, a return with 12 s left plays act_11806005, and a return after a
			// timeout plays act_11806007.
			if( 0.0f < moveTime)
			{
				action = "act_11806005";
			}else{
				action = "act_11806007";
			}
		}else{
			action = "act_11806006";
		}


		//アクション開始設定
		MonsterStateModeChange state = new MonsterStateModeChange( this);
		// The action is oriented by the body's world yaw when the body is known, otherwise by the
		// core's own yaw.
		state.Setup( mode, action, null != bodyMonster ? bodyMonster.myTransform.rotation.eulerAngles.y : myTransform.rotation.eulerAngles.y);

		StateContext.SetState( state);
	}

	/// <summary>
	/// モード変更前の処理
	/// </summary>
	/// <param name="id">モードID</param>
	public override void OnPreModeChange( int id)
	{
		// Rendering is switched on before either change so the transition is visible; OnModeChange
		// hides the core again on return.
		SetShowRender( true);


		if( 0 != id)
		{
			// The position is zeroed while the core is still under the body's Root, and assigning
			// parent keeps the world position, so the core appears at that node before the real
			// scale and collisions come back.
			myTransform.localPosition = Vector3.zero;

			myTransform.parent      = CharacterManager.I.EnemyRootTransform;
			myTransform.localScale  = Vector3.one * baseScale;

            characterController.enabled = true;
		}
	}

	/// <summary>
	/// モードが変わった時の処理
	/// </summary>
	/// <param name="id">モードID</param>
	public override void OnModeChange( int id)
	{
		modeType = id;


		if( null != actionTypeParameter){actionTypeParameter.Value = modeType;}


		// On return the core gets the same Root attachment as in UpdateMonster, then its
		// controller, rendering, hits, HP bar and targeting are turned off.
		if( 0 == id)
		{
			if( null != bodyMonster)
			{
				Transform rootTrans = bodyMonster.SearchTransform( "Root", false);
				if( null != rootTrans)
				{
					myTransform.parent        = rootTrans;
					myTransform.localPosition = Vector3.zero;
					myTransform.localRotation = Quaternion.identity;
					myTransform.localScale    = Vector3.zero;
				}
			}

			characterController.enabled = false;

			SetShowRender( false);
			SetHitMode( false);
            HideHpBar();
			IsTargetable = false;

			//子モードを変える
			if( null != bodyMonster){bodyMonster.ModeChange( id);}
			// Here the core drives the return, sending body and head back to mode 0, just as the
			// body's ModeChange(1) sent them out.
			if( null != headMonster){headMonster.ModeChange( id);}
		}else{
			//移動時間を指定
			moveTime = MaxMoveTime;

			//単体・自身はスタンさせる
			if(IsOriginal || IsStandalone) SetStatusList( Stun( new AttackTable.HitData(), null));

			// Mode 1 makes the core hittable and targetable and restarts the 30 s roam timer.
			SetHitMode( true);
			IsTargetable = true;

			if( null != isReturnBodyParameter){isReturnBodyParameter.Value = false;}
		}
	}


	//--------------------------------------------------------------
	// 取得
	//--------------------------------------------------------------

	//! 一時的にターゲットにしているオブジェクトを取得
	public override StageObject GetHandlingTargetObject(){return bodyMonster;}


	//--------------------------------------------------------------
	// 制御
	//--------------------------------------------------------------

	//体を探す
	public void FindBody()
	{
		// Drops the current target and rethinks with OwnerHandling targeting;
		// GetHandlingTargetObject supplies the body, and Update's return check runs only while
		// TargetObject is the body.
		LostTarget();
		controller.targetMode = ControllerBase.TargetMode.OwnerHandling;
		controller.Thinking();
	}

	//敵を探す
	public void FindEnemy()
	{
		// Returns to nearest-enemy targeting, after which the distance check in Update applies
		// only if the body becomes the target again.
		LostTarget();
		controller.targetMode = ControllerBase.TargetMode.NearEnemy;
		controller.Thinking();
	}


	//--------------------------------------------------------------
	// イベント
	//--------------------------------------------------------------

	/// <summary>
	/// ボスの出現時にボス表記を行うか
	/// </summary>
	public override bool IsShowNameBossAppear(){return false;}
}


//--------------------------------------------------------------
// 奪われたショゴス
//--------------------------------------------------------------
public class Monster_1807 : Monster_1014
{
	/// <summary>
	/// Ensures Death takes effect only once, including while the explosion skill is still running.
	/// </summary>
	private bool isLastSkill = false; //! 最終スキルを発動済み

	//! 死亡
	public override void Death()
	{
		// On the first call, items are dropped, the kill is recorded, and hits and targeting end
		// before the explosion even starts.
		if( true == isLastSkill){return;}


		//アイテム出現
		DropItems( items.ToArray());
		//討伐モンスター記録
		DeathEnemyRecode();

		//ヒットを無効
		SetHitMode( false);
		//標的不可能に
		IsTargetable = false;


		//実行者なら
		if( true == IsOriginal || true == IsStandalone)
		{
            // Stops the AI from choosing new actions, so nothing interrupts skill 7.
            var eac = controller as EnemyAIController;
            if (eac != null) eac.isStopThinking = true;
			//AIを停止
			Idle();

			//爆発スキルを発動
			Skill( GetEnemySkillId( 7));
		}


		//発動済みFLAG
		isLastSkill = true;
	}

	//実行完了イベント
	public override void OnActionEnd( ActionSkillTable.Data skill)
	{
		// The real death comes only when skill 7 ends after Death has started it; the base handler
		// runs first in either case.
		base.OnActionEnd( skill);


		//爆発スキルなら
		if( isLastSkill && skill.skillId == GetEnemySkillId( 7))
		{
			//死亡状態へ
			base.Death();
		}
	}
}
