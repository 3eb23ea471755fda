/*
 * Attaches this monster hidden at the body partner's Root transform in mode 0, and lets it fight
 * as a separate enemy in any other mode. Start finds two partner stage entries in the same group,
 * and UpdateMonster keeps looking up their live instances until it finds them. While detached,
 * Update runs a timer and sets the AI's IsReturnBody flag when the timer runs out or when the
 * monster gets close to the body. ModeChange starts a mode-change state. OnPreModeChange and
 * OnModeChange then reparent the monster and write the new mode into the AI's ModeType parameter.
 */
using UnityEngine;
using System.Collections.Generic;

public class Monster_1013 : MiddleMonster
{
	/// <summary>
	/// Seconds a nonzero mode lasts before Update asks the AI to return; OnModeChange reloads it on
	/// each detach.
	/// </summary>
	private const float MaxMoveTime	= 30f;
	/// <summary>
	/// Base return distance, scaled by stage scale in Update; once the monster is this close to the
	/// body, IsReturnBody is raised before the timer ends.
	/// </summary>
	private const float recoverRadius	= 2.0f;
	
	private InGameManager.Enemy bodyMonsterData			= null;
	private InGameManager.Enemy headMonsterData			= null;
	private Monster_1011 bodyMonster						= null;
	private Monster_1012 headMonster						= null;
	private AISystem.BoolParameter isReturnBodyParameter	= null;
	private AISystem.IntParameter actionTypeParameter	= null;
	/// <summary>
	/// 0 means attached and hidden under the body; any other value means detached and hittable. It
	/// is mirrored into the AI's ModeType parameter.
	/// </summary>
	private int modeType									= 0;
	private float moveTime								= 0f;
	
	//初期化する
	protected override void Awake()
	{
		base.Awake ();
	}
	
	// Use this for initialization
	protected override void Start()
	{
		base.Start ();
		
		// Starts with the controller off, matching mode 0 where the monster rides the body's Root;
		// OnPreModeChange turns it back on.
		characterController.enabled = false;
		
		InGameManager.Stage stage = null;
		
		// Picks the stage whose enemy list holds this enemy's data, so partners are searched only
		// within that stage.
		foreach(KeyValuePair<int, InGameManager.Stage> pair in Singleton<InGameManager>.I.stages)
		{
			if(pair.Value.enemies.Contains(stageEnemyData) == true){
				stage = pair.Value;
				break;
			}
		}
		
		if(stage != null){
			if(stageEnemyData.data.appear == 0){
				// Partners share the group and sit one and two steps lower: with val1 5, the head
				// data has val1 4 and the body data val1 3. When appear is nonzero, val2 is used
				// the same way.
				headMonsterData = stage.enemies.Find( o => (o.data.group == stageEnemyData.data.group && o.data.val1 == stageEnemyData.data.val1 - 1));
				bodyMonsterData = stage.enemies.Find( o => (o.data.group == stageEnemyData.data.group && o.data.val1 == stageEnemyData.data.val1 - 2));
			}
			else{
				headMonsterData = stage.enemies.Find( o => (o.data.group == stageEnemyData.data.group && o.data.val2 == stageEnemyData.data.val2 - 1));
				bodyMonsterData = stage.enemies.Find( o => (o.data.group == stageEnemyData.data.group && o.data.val2 == stageEnemyData.data.val2 - 2));
			}
		}

		EnemyAIController aiController = controller as EnemyAIController;
		if( null != aiController && null != aiController.aiRuntimeController ) {
		
			actionTypeParameter						= aiController.aiRuntimeController.controller.GetParameter( "ModeType" ) as AISystem.IntParameter;
			if( null != actionTypeParameter ){
				actionTypeParameter.Value		= modeType;
			}
			
			isReturnBodyParameter					= aiController.aiRuntimeController.controller.GetParameter( "IsReturnBody" ) as AISystem.BoolParameter;
			if( null != isReturnBodyParameter ){
				isReturnBodyParameter.Value		= false;
			}
		}
		
		// Links the partners first so that OnModeChange(0) can attach to the body's Root from the
		// start.
		UpdateMonster();
		
		OnModeChange(modeType);
	}
	
	protected override void Update()
	{
		base.Update();
		
		UpdateMonster();
		
		// Only a detached monster counts down and decides when to go back.
		if(modeType != 0){
			if(0f < moveTime){
				moveTime -= Singleton<TimeManager>.I.DeltaTime3D;
			}
			
			// Timer ran out and no action is playing: it is clamped to zero so ModeChange later
			// picks the timeout action, and the AI is told to return.
			if(moveTime <= 0f && StateContext.CurrentState is CharacterStateAction == false){
				moveTime = 0f;
				if( null != isReturnBodyParameter ){
					isReturnBodyParameter.Value	= true;
				}
			}
			else if( TargetObject == bodyMonster ) {
				// Example: scale 1.5 gives range 3, so a squared center distance of 9 or less
				// counts as reaching the body.
				float range = recoverRadius;
				if( stageEnemyData != null ) {
					range *= stageEnemyData.param.scale;
				}
				Vector3 distanceVector = GetCenterPosition() - GetTargetPosition();
				if( distanceVector.sqrMagnitude <= range * range ) {
					if( null != isReturnBodyParameter ){
						isReturnBodyParameter.Value	= true;
					}
				}
			}
		}

		EnemyAIController aiController = controller as EnemyAIController;
		// Runs only while ModeType hasn't been found, covering an AI runtime not ready in Start;
		// once found, it resets IsReturnBody, idles and replays the current mode through
		// ModeChange.
		if( null != aiController && null != aiController.aiRuntimeController && null == actionTypeParameter ) {

			actionTypeParameter						= aiController.aiRuntimeController.controller.GetParameter( "ModeType" ) as AISystem.IntParameter;
			if( null != actionTypeParameter ){
				actionTypeParameter.Value		= modeType;
			}
			
			isReturnBodyParameter					= aiController.aiRuntimeController.controller.GetParameter( "IsReturnBody" ) as AISystem.BoolParameter;
			if( null != isReturnBodyParameter ){
				isReturnBodyParameter.Value		= false;
			}

			Idle(false);

			ModeChange(modeType);
		}
	}
	
	protected void UpdateMonster()
	{
		// Both lookups repeat every frame until they succeed, matching by the stage data reference
		// found in Start; a result of another type stays null.
		if(null == bodyMonster){
			bodyMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find( o => o.stageEnemyData == bodyMonsterData ) as Monster_1011;
			if(null != bodyMonster){	
				Transform rootTransform	= bodyMonster.SearchTransform("Root");
				if(null != rootTransform){
					myTransform.parent			= rootTransform;
					myTransform.localPosition	= Vector3.zero;
					myTransform.localRotation	= Quaternion.identity;	
					// Zero scale keeps the attached monster invisible while it follows the body's
					// Root.
					myTransform.localScale		= Vector3.zero;	
				}
			}
		}
		
		if(null == headMonster){
			headMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find( o => o.stageEnemyData == headMonsterData ) as Monster_1012;
		}
	}
	
	//状態異常を受ける
	public override void Status( StatusData status )
	{
		if(StateContext.CurrentState is MonsterStateModeChange) return;
		// Status effects apply only in mode 1, while Damage below accepts every mode but 0.
		if(modeType != 1) return;
			
		base.Status( status );
	}
	
	//ダメージを受ける
	public override int Damage( DamageData damage )
	{
		// Hits during the mode-change state or while attached deal nothing and report 0.
		if(StateContext.CurrentState is MonsterStateModeChange) return 0;
		if(modeType == 0) return 0;
		
		return base.Damage( damage );
	}
	
	protected override bool CanHpRateDamageHit()
	{
		if(StateContext.CurrentState is MonsterStateModeChange) return false;
		if(modeType == 0) return false;
		return base.CanHpRateDamageHit();
	}
	
	public override void OnActionEnd( ActionSkillTable.Data skill )
	{
		base.OnActionEnd(skill);
	}
	
	//モード遷移
	public void ModeChange( int mode )
	{
		// Only the owning or standalone instance starts mode changes.
		if(!IsOriginal && !IsStandalone){
			return;
		}
		
		if(StateContext.CurrentState.GetID() == 13){
			return;
		}
		
		Idle(false);

		string strwType	= string.Empty;
		if(mode == 0){
			// A timer still running means the monster came back early, for example by reaching the
			// body; zero means Update's timeout expired.
			if(0f < moveTime){
				//離れたら戻る
				strwType	= "act_11013005";
			}
			else{
				//やられ
				strwType	= "act_11013007";
			}
		}
		else{
			//起き上がり
			strwType	= "act_11013006";
		}
		
		MonsterStateModeChange state = new MonsterStateModeChange(this);
		// The state gets the body's yaw when the body is known, otherwise this monster's own yaw.
		state.Setup(mode, strwType, (null != bodyMonster) ? bodyMonster.myTransform.rotation.eulerAngles.y : myTransform.rotation.eulerAngles.y);
		StateContext.SetState(state);
	}
	
	//遷移前に呼ばれる
	public override void OnPreModeChange(int id)
	{
		SetShowRender(true);
		if(id != 0){
			//表示情報変更
			myTransform.localPosition = Vector3.zero;
			// Assigning parent keeps world position, so the monster stays where the body's Root
			// was, then gets full scale and its controller back.
			myTransform.parent = Singleton<CharacterManager>.I.EnemyRootTransform;
			myTransform.localScale = Vector3.one * baseScale;
			characterController.enabled = true;
		}
	}
	
	//ダメージなどでモードが遷移したときに呼ばれる
	public override void OnModeChange( int id )
	{
		// The new mode goes into ModeType so the AI can branch on it.
		modeType = id;
		
		if(null != actionTypeParameter){
			actionTypeParameter.Value = modeType;
		}
		
		if(id == 0){
			if(null != bodyMonster){
				Transform rootTransform	= bodyMonster.SearchTransform("Root");
				if(null != rootTransform){
					myTransform.parent			= rootTransform;
					myTransform.localPosition	= Vector3.zero;
					myTransform.localRotation	= Quaternion.identity;	
					myTransform.localScale		= Vector3.zero;	
				}
			}
			characterController.enabled = false;
			SetShowRender(false);
			SetHitMode(false);
			HideHpBar();
			IsTargetable = false;
			
			// Going back to mode 0 also sends the body and the head into mode 0.
			if(null != bodyMonster){
				bodyMonster.ModeChange(id);
			}
			
			if(null != headMonster){
				headMonster.ModeChange(id);
			}
		}
		else{
			// Detaching restarts the 30-second countdown checked in Update.
			moveTime = MaxMoveTime;
			
			if(IsOriginal || IsStandalone){
				// The owning instance stuns itself on detaching.
				SetStatusList(Stun(new AttackTable.HitData(), null));
			}
			
			SetHitMode(true);
			IsTargetable = true;
			
			if( null != isReturnBodyParameter ){
				isReturnBodyParameter.Value	= false;
			}
		}
	}
	
	//戦闘AI用の追跡対象を取得する
	public override StageObject GetHandlingTargetObject()
	{
		// Returns the body, which stays null until UpdateMonster finds it.
		return bodyMonster;
	}
	
	public void FindBody()
	{
		// Drops the current target and rethinks with OwnerHandling targeting; FindEnemy does the
		// same with nearest-enemy targeting.
		LostTarget();
		controller.targetMode = ControllerBase.TargetMode.OwnerHandling;
		controller.Thinking();
	}

	public void FindEnemy()
	{
		LostTarget();
		controller.targetMode = ControllerBase.TargetMode.NearEnemy;
		controller.Thinking();
	}

	// ボス出現演出再生をするかどうか
	public override bool IsShowNameBossAppear(){ return false; }
	
}
