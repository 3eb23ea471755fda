/*
 * Drives a summoned monster that follows and serves an owner character, built on MiddleMonster.
 * Public actions such as AppearAction, ReturningAction, WaitResurrectionAction, ResurrectionAction
 * and Warp set up a MonsterStateModeChange. The OnPreModeChange and OnModeChange hooks then
 * dispatch by mode id to per-mode handlers, which flip IsActive, IsAppearning, IsReturning and
 * IsResurrction. Start and Update bind named AI parameters, and each frame the monster is sent
 * home once its owner is gone or has lost its summon status. Skill choice is a weighted draw over
 * a table built in Start.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/*
 *	召喚モンスター
 */
public class SummonsMonster : MiddleMonster
{
	/// <summary>
	/// Number of numbered warp offset parameters probed, WarpPositionOffset1 through
	/// WarpPositionOffset4.
	/// </summary>
	protected const int							AI_PARAM_WARP_POS_OFFSET_NUM_MAX = 4;
	/// <summary>
	/// Prefix to which the 1-based slot number is appended when the AI offset parameters are looked
	/// up.
	/// </summary>
	protected static readonly string			AI_PARAM_NAME_WARP_POS_OFFSET = "WarpPositionOffset";	//!< AI内で利用するパラメータから参照するワープ位置オフセット

	//! 参照AIパラメータ
	protected AISystem.GameObjectParameter		SummonsOwnerParameter;
	/// <summary>
	/// Mirrors IsAppearning into the AI graph. It is set false when bound and in OnAppearActionEnd,
	/// and true in OnPreAppearAction. These parameter fields stay null when the graph lacks the
	/// name or it has another type, and every use checks for null.
	/// </summary>
	protected AISystem.BoolParameter			IsAppearningParameter;
	/// <summary>
	/// Used by GetRunSpeed as the distance D inside which speed matches the owner's, easing back to
	/// full speed at 2D.
	/// </summary>
	protected AISystem.FloatParameter			SlowDownDistanceParameter;				//減速開始距離
	/// <summary>
	/// Copied into the move state's RepathRate each time MoveToSummonsOwner issues a move.
	/// </summary>
	protected AISystem.FloatParameter			RepathRateParameter;			

	/// <summary>
	/// Filled lazily from the EnemyAIController. Start, Update and ForcePlayActionSkill each try to
	/// fill it while it is null.
	/// </summary>
	protected AIRuntimeController				aiRuntimeController				= null;
	/// <summary>
	/// Set by ResurrectionAction and invoked from OnResurrectionActionEnd.
	/// </summary>
	private Action								m_ResurrectionActionEndCallback	= null; //!< 復活終了コールバック

	//-------- 状態遷移値
	public struct ModeType
	{
		/// <summary>
		/// Mode ids passed to MonsterStateModeChange.Setup and matched in OnPreModeChange and
		/// OnModeChange. Appear has no initializer, so it is 0.
		/// </summary>
		public static readonly int Appear;
		public static readonly int Returning             = 1;
		public static readonly int Warp                  = 2;
		public static readonly int Resurrection          = 3;
		public static readonly int WaitResurrection      = 4;
	}
	/// <summary>
	/// Debuffs are reported as disabled for summoned monsters.
	/// </summary>
	public override bool IsDebuffEnabled {
		get {return false;}
	}

	//! 召喚されたか
	public bool		IsActive
	{
		// True from OnPreAppearAction until a return, wait-resurrection or resurrection ends.
		// UpdateCheckReturn does nothing while it is false.
		get; protected set;
	}
	//! 召喚モーション内か
	public bool		IsAppearning
	{
		get; protected set;
	}
	//! 帰還モーション内か
	public bool		IsReturning
	{
		get; protected set;
	}
	//! 復活モーション内か
	public bool		IsResurrction
	{
		get; protected set;
	}
	//! 召喚時アクションで使用するスキルNo
	public virtual int AppearActionSkillNo
	{
		// The base values are -1 and an empty clip name, and derived monsters override them per
		// mode. With -1, IgnoreSkillNo matches no slot, and PlayAnimationForce skips an empty clip
		// name.
		get{ return -1; }
	}
	//! 召喚時アクションのアニメーション名
	public virtual string AppearActionSkillAnimationName
	{
		get{ return string.Empty; }
	}
	//! 帰還アクションで使用するスキルNo
	public virtual int ReturningActionSkillNo
	{
		get{ return -1; }
	}
	//! 帰還アクションのアニメーション名
	public virtual string ReturningActionSkillAnimationName
	{
		get{ return string.Empty; }
	}
	//! 復活アクションで使用するスキルNo
	public virtual int ResurrectionActionSkillNo
	{
		get{ return -1; }
	}
	//! 復活アクションのアニメーション名
	public virtual string ResurrectionActionSkillAnimationName
	{
		get{ return string.Empty; }
	}
	//! 復活待機アクションで使用するスキルNo
	public virtual int WaitResurrectionActionSkillNo
	{
		get{ return -1; }
	}
	//! 復活待機アクションのアニメーション名
	public virtual string WaitResurrectionActionSkillAnimationName
	{
		get{ return string.Empty; }
	}
	//! ワープアクションで使用するスキルNo
	public virtual int WarpActionSkillNo
	{
		get{ return -1; }
	}
	public bool IsAddSp
	{
		get { return isAddSp; }
		set { isAddSp = value; }
	}

	//! 召喚思考に使用するスキルリスト
	protected Dictionary<int,int>	skillList				= new Dictionary<int,int>();
	//! 召喚思考に使用する重み付けの最大値
	protected int					skillWeightMax			= 0;
	//! アニメーションを強制再生中か
	protected bool					isPlayAnimationForce	= false;
	//! 待機演出に変更するエフェクトID
	protected int					changeAuraEffectId		= -1;
	/// <summary>
	/// Plain flag behind IsAddSp; it starts true.
	/// </summary>
	private bool					isAddSp					= true;
	//! パスファインディングを使用するか
	private bool					isUsePathFinding		= true;


	//***********************************************************************
	//! 開始
	//***********************************************************************
	protected override void Start ()
	{
		base.Start();

		// AIのパラメータ参照をここで行う
		if(controller is EnemyAIController)
		{
			var EnemyController = controller as EnemyAIController;

			// May still be null here; Update repeats this binding on later frames until the
			// runtime appears.
			aiRuntimeController = EnemyController.aiRuntimeController;
			if(aiRuntimeController != null)
			{
				// 召喚モンスターの親
				SummonsOwnerParameter = aiRuntimeController.controller.GetParameter("SummonsOwner") as AISystem.GameObjectParameter;
				if(SummonsOwnerParameter != null && SummonsOwner != null)
				{
					// Puts the owner's GameObject into the AI graph's SummonsOwner parameter.
					SummonsOwnerParameter.Value = SummonsOwner.gameObject;
				}
				IsAppearningParameter = aiRuntimeController.controller.GetParameter("IsAppearning") as AISystem.BoolParameter;
				if(IsAppearningParameter != null)
				{
					// Starts false; OnPreAppearAction raises it for the appear motion.
					IsAppearningParameter.Value = false;
				}
				//親追随時の減速距離
				SlowDownDistanceParameter = aiRuntimeController.controller.GetParameter("SlowDownDistance") as AISystem.FloatParameter;
				//パスファインディングで使用する探索間隔
				RepathRateParameter = aiRuntimeController.controller.GetParameter("RepathRate") as AISystem.FloatParameter;
			}
		}

		// All phase flags start cleared, and the monster becomes active only through the Appear
		// mode.
		IsActive	= false;
		IsAppearning = false;
		IsReturning  = false;
		IsResurrction = false;

		// スキルリストのセットアップ
		SetupSkillList();
	}
	//***********************************************************************
	//! 召喚思考に使用するスキルリストの作成
	//***********************************************************************
	protected void SetupSkillList()
	{
		// Scans skill slots 0 to 11 and skips the appear and return slots and any slot without a
		// valid enemy skill. It sums the weights, so three valid slots at the default 100 give
		// skillWeightMax 300. It runs once: Dictionary.Add throws if a slot is already in the
		// list.
		for(int i=0, max = 12; i<max; ++i)
		{
			if(IgnoreSkillNo(i))
			{
				continue;
			}
			var EnemySkillId = GetEnemySkillId(i);
			if(IsValidSkill(EnemySkillId) == false)
			{
				continue;
			}

			//重み付けの値が0はありえないのでチェックはしない
			var weight = SetSkillWeight(i);

			skillList.Add(i,weight);

			skillWeightMax += weight;
		}
	}
	//! 引数のスキルNoが、思考に使用しないかを判定する
	protected virtual bool IgnoreSkillNo(int skillNo)
	{
		if(skillNo == AppearActionSkillNo || skillNo == ReturningActionSkillNo)
		{
			return true;
		}
		return false;
	}
	//***********************************************************************
	//! スキルの重み付けを取得
	//***********************************************************************
	protected virtual int SetSkillWeight(int skillNo)
	{
		// Default weight for every slot; derived classes override it to bias ThinkingSkillNo's
		// draw.
		return 100;
	}

	//***********************************************************************
	//! スキル思考ルーチン
	//***********************************************************************
	protected void ThinkingSkillNo()
	{
		// Weighted draw: rand lies in [0, skillWeightMax), and each entry's weight is subtracted
		// until rand reaches 0 or below. With weights 100,100,100, rand 150 becomes 50 after the
		// first entry and -50 after the second, so the second slot wins. With an empty list,
		// skillNo stays -1.
		var rand = UnityEngine.Random.Range(0,skillWeightMax);
		var skillNo = -1;

		foreach(var p in skillList)
		{
			rand -= p.Value;
			if(rand <= 0)
			{
				skillNo = p.Key;
				break;
			}
		}
		if(aiRuntimeController != null)
		{
			// The result reaches the AI only through its SkillNo parameter; nothing is written
			// when the runtime or that parameter is absent.
			var SkillNoParam = aiRuntimeController.controller.GetParameter("SkillNo") as AISystem.IntParameter;
			if(SkillNoParam != null)
			{
				SkillNoParam.Value = skillNo;
			}
		}
	}
	//***********************************************************************
	//! 更新
	//***********************************************************************
	protected override void Update()
	{
		base.Update();

		// Late binding for when the AI runtime was not ready in Start; it repeats the Start
		// lookups once the runtime exists.
		if(aiRuntimeController == null && controller is EnemyAIController)
		{
			var EnemyController = controller as EnemyAIController;
			aiRuntimeController = EnemyController.aiRuntimeController;
			if(aiRuntimeController != null)
			{
				// 召喚モンスターの親
				SummonsOwnerParameter = aiRuntimeController.controller.GetParameter("SummonsOwner") as AISystem.GameObjectParameter;
				if(SummonsOwnerParameter != null && SummonsOwner != null)
				{
					SummonsOwnerParameter.Value = SummonsOwner.gameObject;
				}
				IsAppearningParameter = aiRuntimeController.controller.GetParameter("IsAppearning") as AISystem.BoolParameter;
				if(IsAppearningParameter != null)
				{
					IsAppearningParameter.Value = false;
				}
				//親追随時の減速距離
				SlowDownDistanceParameter = aiRuntimeController.controller.GetParameter("SlowDownDistance") as AISystem.FloatParameter;
				//パスファインディングで使用する探索間隔
				RepathRateParameter = aiRuntimeController.controller.GetParameter("RepathRate") as AISystem.FloatParameter;
			}
		}
		UpdateCheckReturn();
	}
	//! 帰還状態に遷移するかのチェック
	protected virtual void UpdateCheckReturn()
	{
		//起動してないなら弾く
		if(IsActive == false)
		{
			// The checks are ordered so that an inactive monster, or one already returning or
			// resurrecting, is not sent back again.
			return;
		}
		//帰還アニメーション中か
		if(IsReturning)
		{
			return;
		}
		//復活アニメーション中か
		if(IsResurrction)
		{
			return;
		}
		//召喚術師のステータスを持っていないなら、帰還状態に移行する
		if(SummonsOwner == null
		|| (SummonsOwner.GetStatus(Refer.Status.SummonsMonster) as CharacterStatusSummonsMonster)==null)
		{
			//思考を止める
			var EnemyController = controller as EnemyAIController;
			// Thinking is stopped and the controller reset before statuses are removed and the
			// return motion starts.
			if(EnemyController != null)
			{
				EnemyController.isStopThinking = true;
				EnemyController.SetDefault();
			}
			//参照を外す
			RemoveStatusAll();
			//帰還状態へ遷移
			ReturningAction();
		}
	}
	//***********************************************************************
	//! 崖落下
	//***********************************************************************
	protected override void OnFallDown()
	{
		//起動していないか、召喚術師がいない時はベースのを使う
		if(IsUsing == false || SummonsOwner == null || SummonsOwner.stageEnemyData != null)
		{
			// Falls back to the base behaviour when the monster is not in use, has no owner, or
			// when the owner carries stage enemy data.
			base.OnFallDown();
			return;
		}
		// Without a StageManager or a start transform, the monster is placed at the world origin.
		var pos = Vector3.zero;
		if(Singleton<StageManager>.IsValid())
		{
			//StageManagerから召喚モンスターの出現位置を探してみる。
			bool isAssignX;
			var startTransform = Singleton<StageManager>.I.GetStartTransform(out isAssignX);
			if(startTransform != null)
			{
				//落とし穴に落ちないように少し浮かせておく
				pos = startTransform.position + Vector3.up*0.01f;
			}
		}
		myTransform.position = pos;
	}
	//***********************************************************************
	//! 死亡
	//***********************************************************************
	public override void Death()
	{
	}
	//***********************************************************************
	//! スキルを強制再生
	//***********************************************************************
	public void PlayAnimationAndActionSkillNo(string animationName, int skillNo, int modeType)
	{
		//サーバ側は何もしない
		if(IsOriginal == false && IsStandalone == false)
			return;

		//ローカルのスキルNoを変換する
		var localSkillNo = GetEnemySkillId(skillNo);

		// skillNo is a slot number. An invalid converted id aborts before any animation or state
		// change.
		if(IsValidSkill(localSkillNo) == false)
			return;

		PlayAnimationForce(animationName);

		// Idle(false) ends any mode change already running before the new one is set.
		if(StateContext.CurrentState is MonsterStateModeChange)
			Idle(false);

		// Uses the skill's first attack id. currentAttack is left unchanged when that id is
		// missing from AttackTable.
		var attackData = ActionSkillTable.Datas[localSkillNo].attackIds[0];
		if(AttackTable.Datas.ContainsKey(attackData))
		{
			currentAttack = AttackTable.Datas[attackData];
		}

		//自分で状態遷移
		var modeChangeState = new MonsterStateModeChange(this);
		modeChangeState.Setup(modeType, localSkillNo, 0f);
		StateContext.SetState(modeChangeState, true);
	}
	//***********************************************************************
	//! モーションを強制的に再生する
	//***********************************************************************
	public void PlayAnimationAndActionSkillName(string animationName, string skillName, int modeType)
	{
		//サーバ側は何もしない
		if(IsOriginal == false && IsStandalone == false)
			return;
		
		// Same flow as the slot-number version, but the skill name goes straight to Setup, with no
		// validity check and no attack lookup.
		PlayAnimationForce(animationName);
		
		if(StateContext.CurrentState is MonsterStateModeChange)
			Idle(false);

		//自分で状態遷移
		var modeChangeState = new MonsterStateModeChange(this);
		modeChangeState.Setup(modeType, skillName, 0f);
		StateContext.SetState(modeChangeState, true);
	}
	//***********************************************************************
	//! アニメーションを強制的に再生する
	//***********************************************************************
	protected void PlayAnimationForce(string animationName)
	{
		// Nothing is forced for an empty name or a missing Animation. Otherwise culling switches
		// to AlwaysAnimate so the clip plays off screen, until OnModeChange restores
		// BasedOnRenderers.
		if(string.IsNullOrEmpty(animationName))
			return;
		
		if(animation == null)
			return;
		
		isPlayAnimationForce = true;
		
		animation.cullingType = AnimationCullingType.AlwaysAnimate;
		currentAnimationName = animationName;
		Motion.Play(animation, currentAnimationName);
	}

	//***********************************************************************************
	//! 召喚モンスターの親のパーツの表示切替
	//***********************************************************************************
	protected void SummonsOwnerPartsSetActive(bool enable)
	{
		// Only a Player owner has option parts to toggle; other owner types are left as they are.
		if(SummonsOwner is Player)
		{
			var player = SummonsOwner as Player;
			//浮き玉系
			if(player.OptionNode != null){player.OptionNode.gameObject.SetActive(enable);}
		}
	}
	//***********************************************************************
	//! 状態遷移の前段
	//***********************************************************************
	public override void OnPreModeChange(int id)
	{
		if(Singleton<CharacterManager>.IsValid() == false)
			return;

		// Appear, Returning and Resurrection make the monster immune to damage, and OnModeChange
		// clears that for the same three ids. Warp and WaitResurrection leave IsNoDamage as it is.
		if(id == ModeType.Appear || id == ModeType.Returning || id == ModeType.Resurrection)
		{
			//召喚/帰還/復活中は無敵フラグを立てる
			IsNoDamage = true;
		}

		if(id == ModeType.Appear)
		{
			OnPreAppearAction();
		}
		else if(id == ModeType.Returning)
		{
			OnPreReturningAction();
		}
		else if(id == ModeType.Warp)
		{
			OnPreWarp();
		}
		else if(id == ModeType.Resurrection)
		{
			OnPreResurrectionAction();
		}
		else if(id == ModeType.WaitResurrection)
		{
			OnPreWaitResurrectionAction();
		}
	}
	//***********************************************************************
	//! 状態遷移の後段
	//***********************************************************************
	public override void OnModeChange(int id)
	{
		if(Singleton<CharacterManager>.IsValid() == false)
			return;

		// Undoes PlayAnimationForce whenever any mode ends, forced or not.
		if(animation != null)
		{
			//CullingTypeを通常に戻す
			animation.cullingType = AnimationCullingType.BasedOnRenderers;
			isPlayAnimationForce  = false;
		}

		if(id == ModeType.Appear || id == ModeType.Returning || id == ModeType.Resurrection)
		{
			//無敵フラグを外す
			IsNoDamage = false;
		}

		if(id == ModeType.Appear)
		{
			OnAppearActionEnd();
		}
		else if(id == ModeType.Returning)
		{
			OnReturningActionEnd();
		}
		else if(id == ModeType.Warp)
		{
			OnWarpEnd();
		}
		else if(id == ModeType.Resurrection)
		{
			OnResurrectionActionEnd();
		}
		else if(id == ModeType.WaitResurrection)
		{
			OnWaitResurrectionActionEnd();
		}
	}

	//***********************************************************************
	//! 召喚時の処理を発動
	//***********************************************************************
	public virtual void AppearAction()
	{
		PlayAnimationAndActionSkillNo(AppearActionSkillAnimationName, AppearActionSkillNo, ModeType.Appear);
	}
	//! 召喚時の処理
	protected virtual void OnPreAppearAction()
	{
		//召喚完了だから、これ優先
		IsActive	 = true;
		// IsAppearning and its AI parameter stay true until OnAppearActionEnd.
		IsAppearning = true;
		// Re-enables the object that OnReturningActionEnd or OnResurrectionActionEnd disabled.
		gameObject.SetActive(true);
		//LockOnは外しておく
		LostTarget();

		if(controller != null)
		{
			controller.Thinking();
		}
		if(IsAppearningParameter != null)
		{
			IsAppearningParameter.Value = true;
		}
	}
	//! 召喚時の処理終了
	protected virtual void OnAppearActionEnd()
	{
		IsAppearning = false;
		if(IsAppearningParameter != null)
		{
			IsAppearningParameter.Value = false;
		}
	}
	//***********************************************************************
	//! 帰還時の処理を発動
	//***********************************************************************
	public virtual void ReturningAction()
	{
		//復活中
		if(IsResurrction)
		{
			return;
		}
		//帰還中
		if(IsReturning)
		{
			return;
		}
		// Reached only when neither resurrecting nor already returning, so the per-frame calls
		// from UpdateCheckReturn start a single return.
		PlayAnimationAndActionSkillNo(ReturningActionSkillAnimationName, ReturningActionSkillNo, ModeType.Returning);
	}
	//! 帰還時の処理
	protected virtual void OnPreReturningAction()
	{
		// Every enemy drops this monster from its hate map.
		IsReturning = true;
		//召喚術師を手放す時に、ヘイトを解除する。
		foreach(var p in Singleton<CharacterManager>.I.GetEnemies(false))
		{
			p.RemoveFromHateMap(this);
		}
	}
	//! 帰還時の処理終了
	protected virtual void OnReturningActionEnd()
	{
		// The return leaves the monster inactive, stripped of statuses and with its GameObject
		// disabled; AppearAction brings it back.
		IsActive		= false;
		IsReturning		= false;
		RemoveStatusAll();
		gameObject.SetActive(false);
	}
	//***********************************************************************
	//! 復活待機時の処理を発動
	//***********************************************************************
	public virtual void WaitResurrectionAction()
	{
		PlayAnimationAndActionSkillNo(WaitResurrectionActionSkillAnimationName, WaitResurrectionActionSkillNo, ModeType.WaitResurrection);
	}
	//! 復活待機時の処理
	protected virtual void OnPreWaitResurrectionAction()
	{
		// Waiting for resurrection reuses IsResurrction, which blocks ReturningAction and
		// UpdateCheckReturn.
		IsResurrction = true;
		foreach(var p in Singleton<CharacterManager>.I.GetEnemies(false))
		{
			p.RemoveFromHateMap(this);
		}
	}
	//! 復活待機時の処理終了
	protected virtual void OnWaitResurrectionActionEnd()
	{
		IsActive      = false;
		// IsResurrction stays true after the wait ends, which keeps returns blocked until
		// OnResurrectionActionEnd clears it. The GameObject stays enabled.
		IsResurrction = true;
		RemoveStatusAll();
	}
	//***********************************************************************
	//! 復活時の処理を発動
	//***********************************************************************
	public virtual void ResurrectionAction(System.Action ResurrectionActionEndCallback = null)
	{
		// Replaces any earlier callback. Calling without an argument stores null, and then nothing
		// runs at the end.
		m_ResurrectionActionEndCallback = ResurrectionActionEndCallback;
		PlayAnimationAndActionSkillNo(ResurrectionActionSkillAnimationName, ResurrectionActionSkillNo, ModeType.Resurrection);
	}
	//! 復活時の処理
	protected virtual void OnPreResurrectionAction()
	{
		IsResurrction = true;
		foreach(var p in Singleton<CharacterManager>.I.GetEnemies(false))
		{
			p.RemoveFromHateMap(this);
		}
	}
	//! 復活時の処理終了
	protected virtual void OnResurrectionActionEnd()
	{
		IsActive = false;
		IsResurrction = false;
		RemoveStatusAll();
		// The object is disabled before the callback runs.
		gameObject.SetActive(false);

		if (m_ResurrectionActionEndCallback != null) {
			m_ResurrectionActionEndCallback ();
		}
	}

	//***********************************************************************
	//! ワープ時の処理を発動
	//***********************************************************************
	public virtual void Warp()
	{
		//サーバ側は何もしない
		if(IsOriginal == false && IsStandalone == false)
			return;
	
		// Unlike the other actions, Warp plays no forced animation and does not validate the
		// converted skill id.
		if(StateContext.CurrentState is MonsterStateModeChange)
			Idle(false);

		var modeChangeState = new MonsterStateModeChange(this);
		modeChangeState.Setup( ModeType.Warp, GetEnemySkillId(WarpActionSkillNo), 0f);
		StateContext.SetState(modeChangeState, true);
	}
	//! ワープ開始時演出時の処理
	protected virtual void OnPreWarp()
	{
	}
	//! ワープ完了時演出時の処理
	protected virtual void OnWarpEnd()
	{
		// Needs an owner, because both the offset search and the fallback use the owner's
		// transform.
		if(SummonsOwner == null)
			return;

		//ワープ演出終了時に移動する
		Vector3? popPosition;

		//移動先位置を取得
		if( TryGetWarpPositionFromParameter( out popPosition ) ){
			//移動先位置が見つかったらワープする
			InGameManager.SetupSummonCharaTransform( SummonsOwner, this, popPosition.Value, SummonsOwner.myTransform.rotation, false );
		}
		else{
			//移動先が無いなら召喚モンスターの親に合わせる
			SetupTransform(SummonsOwner.myTransform);
		}
	}
	//!	ワープの移動先座標を取得する処理
	private bool TryGetWarpPositionFromParameter( out Vector3? popPosition )
	{
		// Gives false and null without an AI runtime. SummonsOwner must be non-null, which both
		// callers check.
		popPosition = null;
		if( aiRuntimeController == null ){
			return false;
		}

		var baseMasterPos	= SummonsOwner.myTransform.position;	//移動元位置
		var baseMasterRot	= SummonsOwner.myTransform.rotation;	//移動元回転
		var radius			= characterController.radius;
		var posOffset		= new Vector3();

		// Tries WarpPositionOffset1 to WarpPositionOffset4 in order and stops at the first one
		// that is missing or not a Vector3 parameter.
		for( int iCnt = 0; iCnt < AI_PARAM_WARP_POS_OFFSET_NUM_MAX; iCnt ++ ){

			//AIパラメータを取得
			var offsetParam = aiRuntimeController.GetParameter( AI_PARAM_NAME_WARP_POS_OFFSET + (iCnt + 1) ) as AISystem.Vector3Parameter;
			if( offsetParam == null ){
				//パラメータが見つからないので完了
				break;
			}

			posOffset = offsetParam.Value;

			//原点指定なら移動元位置を利用して完了
			if( posOffset.magnitude < 0.0001f ){
				// A zero offset means the owner's own position, which is accepted without
				// validation.
				popPosition = baseMasterPos;
				return true;
			}

			//移動候補座標算出（保持オフセットを移動元回転基準に座標変換）
			var candidatePos	= baseMasterPos + baseMasterRot * posOffset;
			//移動候補座標から有効な座標を一つ選択
			var targetPos		= InGameManager.GetValidSummonPopPosition( baseMasterPos, radius, candidatePos );
			//移動先座標までの移動ベクトルを算出
			var moveVector		= targetPos - baseMasterPos;

			//移動先座標と移動元地点が充分離れていれば利用可
			if( moveVector.sqrMagnitude > offsetParam.Value.sqrMagnitude / 2f ){
				popPosition = targetPos;
				return true;
			}

			//入力したい座標
			var prevInputKeyPos	= offsetParam.Value;

			//左右のずれがあるならLR反転して再判定、できなかったら次の座標オフセット保持パラメータを参照する
			if( prevInputKeyPos.x != 0 ){

				//候補座標をLR反転
				posOffset.x	= posOffset.x * -1f;

				//移動候補座標算出（保持オフセットを移動元回転基準に座標変換）
				candidatePos		= baseMasterPos + baseMasterRot * posOffset;
				//移動候補座標から有効な座標を一つ選択
				targetPos			= InGameManager.GetValidSummonPopPosition( baseMasterPos, radius, candidatePos );
				//移動先座標までの移動ベクトルを算出
				moveVector			= targetPos - baseMasterPos;

				//移動先座標と移動元地点が充分離れていれば利用可
				if( moveVector.sqrMagnitude > offsetParam.Value.sqrMagnitude / 2f ){
					popPosition = targetPos;
					return true;
				}
			}
		}

		//条件に適う座標が見つからなかったので失敗
		return false;
	}

	//***********************************************************************
	//! SummonsOwnerに追従
	//***********************************************************************
	public virtual void MoveToSummonsOwner()
	{
		if(SummonsOwner != null)
		{
			// isUsePathFinding comes from the last CheckRaycastStageLayer call and starts true.
			var state = MovePos(SummonsOwner.myTransform.position, isUsePathFinding, false);
			if(state != null && RepathRateParameter != null)
			{
				state.RepathRate = RepathRateParameter.Value;
			}
		}
	}
	// 障害物判定
	//  召喚モンスターの親に向けて走る際に、Stageの障害物をチェックして、
	//  パスファインディングを使用するかを決める
	protected void CheckRaycastStageLayer(float radius)
	{
		if(SummonsOwner != null)
		{
			// Stores the raycast result directly as the path-finding flag for later
			// MoveToSummonsOwner calls.
			isUsePathFinding = CharacterUtility.RaycastStageLayer(myTransform.position, SummonsOwner.myTransform.position, radius);
		}
	}
	//***********************************************************************
	//! ワープ位置へ走る
	//***********************************************************************
	public void RunToWarpPosition()
	{
		if(SummonsOwner == null)
			return;

		// 移動先座標を取得
		Vector3? popPosition;
		// The return value is not needed, because popPosition stays null on failure.
		TryGetWarpPositionFromParameter( out popPosition );

		// 移動先座標が取得できているなら移動先はそちら
		if( popPosition != null ){
			// Both targets move with path finding on and the last MovePos flag true, unlike
			// MoveToSummonsOwner.
			MovePos(popPosition.Value, true, true);
			return;
		}

		//移動先が無い場合は召喚モンスターの親の位置に
		MovePos(SummonsOwner.myTransform.position, true, true);
	}

	//***********************************************************************
	//! Speedを取得
	//***********************************************************************
	public override float GetRunSpeed()
	{
		// With D as SlowDownDistance: inside D the owner's speed is used. Between D and 2D, speed
		// rises linearly from the owner's speed to this monster's own. Beyond 2D, when this
		// monster is not faster than its owner, or without an owner or parameter, the base speed
		// is used.
		if(SummonsOwner != null && SlowDownDistanceParameter != null)
		{
			//減速距離内なら親のスピードに合わせる
			var dist = (myTransform.position - SummonsOwner.myTransform.position).magnitude;
			var slowDaunDistance = SlowDownDistanceParameter.Value;
			if(dist < slowDaunDistance)
			{
				return SummonsOwner.GetRunSpeed();
			}
			//親までの距離が減速距離の2倍以内なら、ちょっとずつ減速していく
			if(dist < slowDaunDistance * 2)
			{
				//自身の速度が親の速度以下なら減速しない
				var tempAdd = base.GetRunSpeed() - SummonsOwner.GetRunSpeed();
				if(tempAdd > 0.0f)
				{
					var tempDist = slowDaunDistance*2 - dist;
					// per equals (dist - D) / D. With D 2, dist 3, own speed 6 and owner speed 4:
					// tempAdd is 2, tempDist is 1, per is 0.5, and the speed is 5.
					var per = 1.0f - tempDist/slowDaunDistance;
					if(per > 0.0f)
					{
						return SummonsOwner.GetRunSpeed() + tempAdd*per;
					}
				}
			}
		}
		return base.GetRunSpeed();
	}
	
	//***********************************************************************
	//! 召喚時の初期位置設定
	//***********************************************************************
	public void SetupTransform(Transform transform)
	{
		myTransform.position	= transform.position;
		myTransform.rotation	= transform.rotation;
		// TargetRotate is set too, so the target heading matches the new facing.
		TargetRotate			= transform.rotation;
	}
	
	//***********************************************************************
	//! 一応、ヒット判定切り分け
	//***********************************************************************
	public override void SetHitMode(bool bHit)
	{
		// The Friend layer with the HitForOtherChara child enabled makes the monster hittable.
		// CharacterIgnore with the child disabled removes it. The child must exist, since
		// FindChild's result is used directly.
		if(bHit)
		{
			gameObject.layer = LayerMask.NameToLayer("Friend");
			transform.FindChild("HitForOtherChara").gameObject.SetActive(true);
		}
		else
		{
			gameObject.layer = LayerMask.NameToLayer("CharacterIgnore");
			transform.FindChild("HitForOtherChara").gameObject.SetActive(false);
		}
	}
	//! ヒットかを取得
	public override bool IsHitMode()
	{
		// Hit mode is read from the layer alone, not from the child's state.
		return gameObject.layer == LayerMask.NameToLayer("Friend");
	}
	
	//***********************************************************************
	//! アクション強制アニメ再生
	//***********************************************************************
	public void ForcePlayActionSkill(int summonMonsterActionNo)
	{
		//! 強制アニメなので、IsForceActionをON
		if(aiRuntimeController == null)
		{
			var EnemyController = controller as EnemyAIController;
			if(EnemyController != null)
			{
				aiRuntimeController = EnemyController.aiRuntimeController;
			}
		}
		if(aiRuntimeController != null)
		{
			// The IsForceAction parameter must exist in the AI graph, since it is set without a
			// null check. The AI is reset to its default state before the skill plays.
			var IsForceActionParam = aiRuntimeController.controller.GetParameter("IsForceAction") as AISystem.BoolParameter;
			IsForceActionParam.Value = true;
			aiRuntimeController.SetDefaultState();
		}

		//スキル再生
		Skill(GetEnemySkillId(summonMonsterActionNo));
	}

	//***********************************************************************
	//! 攻撃ヒット
	//***********************************************************************
	public override void OnHitAttack (StageObject other ,DamageData damage)
	{
		// Hits are reported as the owner's, and the base handler is not called. With no owner, the
		// hit is dropped.
		if (SummonsOwner != null) {
			//親キャラのヒットアタックへ
			SummonsOwner.OnHitAttack (other ,damage);
		}
	}
	
	/// <summary>
	/// Empty hooks for derived monsters.
	/// </summary>
	public virtual void StartWarp()
	{
	}
	public virtual void CompleteWarp()
	{
	}

	//***********************************************************************
	//! 召喚モンスターの親がダメージを受けた時に行う処理
	//***********************************************************************
	public virtual void OnOwnerHitDamage( DamageData damageData )
	{
	}

	//--------------------------
	//! 待機アニメ呼出
	public override void OnIdleStart()
	{
		// While idle the monster animates off screen; OnIdleEnd returns to renderer-based culling.
		animation.cullingType = AnimationCullingType.AlwaysAnimate;
	}
	public override void OnIdleEnd()
	{
		animation.cullingType = AnimationCullingType.BasedOnRenderers;
	}

	//--------------------------
	//! 召喚モンスターの親に対しての相対位置をセットアップする
	//--------------------------
	public void SetRelativePositionFromOwner(object[] obj){
		// Expects a float x, a float z and a bool, in that order. Any other boxed type throws
		// InvalidCastException when unboxed.
		SetRelativePositionFromOwner((float)obj[0], (float)obj[1], (bool)obj[2]);
	}
	//--------------------------
	//! 召喚モンスターの親に対しての相対位置をセットアップする
	//--------------------------
	public virtual void SetRelativePositionFromOwner(float x, float z, bool bRotOwner){
		// The current local y goes into the offset and is added on top of the owner's local
		// position. SummonsOwner must be non-null.
		Vector3 pos = new Vector3(x, myTransform.localPosition.y, z);
		//--
		if (bRotOwner) {
			// bRotOwner chooses whose local rotation turns the offset: the owner's or this
			// monster's own.
			pos = SummonsOwner.myTransform.localRotation * pos;
		} else {
			pos = myTransform.localRotation * pos;
		}
		//--
		myTransform.localPosition = pos + SummonsOwner.myTransform.localPosition;
	}

	//! TargetObjectを同期させる
	public virtual void SyncOwnerTarget()
	{
		//召喚モンスターの親のターゲットがいて
		if(SummonsOwner != null && SummonsOwner.TargetObject != null)
		{
			//ターゲットが違う時は
			if(TargetObject != SummonsOwner.TargetObject)
			{
				//召喚モンスターの親のターゲットが、モンスターなら強制更新
				if(SummonsOwner.TargetObject is Monster)
				{
					//召喚モンスターヘイトマップを強制更新
					HateMap.Clear();
					// The hate map is cut down to a single entry for the owner's target, so that
					// target becomes this monster's target.
					HateMap.Add(new HateWrapper(SummonsOwner.TargetObject,new Hate
					{
						Accumulation = 32768.0f,
						Volatilization = 0.0f
					}));
					
					//ターゲットを更新する
					TargetObject = SummonsOwner.TargetObject;	
				}
			}
		}
	}

	//***********************************************************************
	//! エフェクト変えるよー
	//***********************************************************************
	public void ChangeAuraEffect(int effectId)
	{
		//有効な値で変化しているなら変化させる
		if(effectId>0 && changeAuraEffectId!=effectId)
		{
			// Zero, negative and unchanged ids are ignored; only the stored id changes here.
			changeAuraEffectId=effectId;
		}
	}
	
	//***********************************************************************
	//! 召喚モンスターの待機演出エフェクトIDを取得
	//***********************************************************************
	public static int GetExtendSummonMonsterEffect(QuestGenerateModel.Attack.HitInfo hitInfo)
	{
		// A positive statVal2 overrides the table. Otherwise the script number of num0 selects a
		// fixed effect, and unlisted numbers give -1.
		var scriptNo = Monster.GetScriptNo(hitInfo.num0);

		var nextAuraEffectId = -1;
		if(hitInfo.statVal2 > 0)
		{
			return hitInfo.statVal2;
		}
		switch(scriptNo)
		{
		case MonsterTable.No.VEHICLE_SUMMONTABLY_SPRITE:
		case MonsterTable.No.VEHICLE_SUMMONTABLY_SPRITE_MURASAME:
			nextAuraEffectId = (int)EffectTable.No.SUMMONTABLY_SPRITE_GHOST;
			break;
		case MonsterTable.No.VEHICLE_SUMMONTABLY_MOCO_FIRECAT:
			nextAuraEffectId = (int)EffectTable.No.VEHICLE_SUMMONTABLY_MOCO_FIRECAT_ENTRANCE;
			break;
		case MonsterTable.No.VEHICLE_SUMMONTABLY_ENEMYVIRUSHIDE01_CLOG:
			nextAuraEffectId = (int)EffectTable.No.VEHICLE_SUMMONTABLY_ENEMYVIRUSHIDE01_CLOG_EFFECT;
			break;
		case MonsterTable.No.VEHICLE_SUMMONTABLY_FIREBALL:
			nextAuraEffectId = (int)EffectTable.No.VEHICLE_SUMMONTABLY_FIREBALL_EFFECT;
			break;
		case MonsterTable.No.VEHICLE_SUMMONTABLY_PANDA:
			nextAuraEffectId = (int)EffectTable.No.VEHICLE_SUMMONTABLY_PANDA_EFFECT;
			break;
		}
		return nextAuraEffectId;
	}
	
	//***********************************************************************
	//! 上位職のクラス
	//***********************************************************************
	public override bool IsAdvancedJob()
	{
		// Advanced-job status follows the owner; with no owner it is false.
		if(SummonsOwner == null){return false;}
		return SummonsOwner.IsAdvancedJob();
	}
}
