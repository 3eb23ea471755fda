/*
 * Drives a boss with two attack modes, Fight (0) and Shoot (1). The current mode lives in a field
 * that is mirrored into the AI graph's "AttackMode" parameter once that parameter is found, in
 * Start or on a later Update. ModeChange requests a switch by looking up the matching mode-change
 * skill and entering a mode-change state. OnModeChange then applies the new mode by switching
 * defence data and clearing knockback hardening. The mode also picks which of two motion-list
 * entries each PlayMotion override plays, and which defence data GetMonsterData reads.
 */
using UnityEngine;
using AISystem;

/// <summary>
/// Monster_2091
/// </summary>
public class Monster_2091 : BossMonster
{
	/// <summary>
	/// 現在の攻撃モード.
	/// </summary>
	int attackMode = 0;
	/// <summary>
	/// Null until the AI runtime controller is available; while it is null, the AttackMode setter
	/// only updates the field.
	/// </summary>
	IntParameter attackModeParameter = null;

	/// <summary>
	/// ActionオブジェクトのOBJECT名格納用配列.
	/// </summary>
	protected string[] execActionObjectName = {	"OnCoolDownAngry"
		,"StopForceMovePlayer"
		,"SetParameterIntOrdering"
		,"SetTargetable"
		,"SetHitMode"
		,"SetColliderSize"
		,"EndBarrierSafely"
		,"SetNodeActive"
	};

	private enum eActionNumType
	{
		ModeChangeFightToShoot = 8,
		ModeChangeShootToFight = 10,
	}

	private enum eAttackMode
	{
		Fight,
		Shoot,
		MAX,
	}

	/// <summary>
	/// Writing this keeps the field and the AI graph parameter in step, so mode changes should go
	/// through the property rather than the field.
	/// </summary>
	int AttackMode
	{
		set
		{
			attackMode = value;
			if (attackModeParameter != null)
			{
				attackModeParameter.Value = attackMode;
			}
		}
		get { return attackMode; }
	}

	public override int AngryEffectId { get { return 5034; } }
	public override Transform AngryEffectParent { get {
			Transform trans = SearchTransform("Root");
			if (trans != null)
			{
				return trans;
			}
			return base.AngryEffectParent;
		} }

	/// <summary>
	/// 初期化.
	/// </summary>
	protected override void Start ()
	{
		base.Start ();

		EnemyAIController eprefab = controller as EnemyAIController;
		if (eprefab != null && eprefab.aiRuntimeController != null)
		{
			attackModeParameter = (IntParameter)eprefab.aiRuntimeController.controller.GetParameter("AttackMode");
			// Reassigning the current value pushes it into the freshly fetched AI parameter.
			AttackMode = attackMode;
		}
		else
		{
			// Without an AI runtime controller the mode-change setup runs directly here, applying
			// defence data for the starting mode.
			SetupOnAIStart();
		}

		//ボス戦かどうか.
		InGameManager.Stage targetStage = null;
		foreach(var eStage in Singleton<InGameManager>.I.stages)
		{
			if (eStage.Value.enemies.Contains(this.stageEnemyData))
			{
				targetStage = eStage.Value;
				break;
			}
		}

		// An enemy that is not listed in any stage is killed at once, and the rest of setup is
		// skipped.
		if (targetStage == null)
		{	//異常なので即死させる.
			Death();
			return;
		}
		if(StageManager.IsUseVal2SpawnTrigger((Refer.SpawnTrigger)this.stageEnemyData.data.appear) == false)
		{	//設定を見てモード変更.
			// IsDefined accepts any member value of eAttackMode, so a val2 of 0, 1 or 2 passes,
			// and any other value leaves the mode unchanged.
			if (System.Enum.IsDefined(typeof(eAttackMode), this.stageEnemyData.data.val2) == true)
			{
				AttackMode = this.stageEnemyData.data.val2;
			}
		}
	}

	void SetupOnAIStart()
	{
		OnCoolDownAngry();
		
		// HP設定.
		OnModeChange (AttackMode);
	}

	/// <summary>
	/// 更新処理.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		EnemyAIController eprefab = controller as EnemyAIController;
		// Retries the parameter lookup each frame until the AI runtime controller appears, then
		// syncs the stored mode into it once.
		if (null != eprefab && null != eprefab.aiRuntimeController
			&& null == attackModeParameter)
		{
			attackModeParameter = (IntParameter)eprefab.aiRuntimeController.controller.GetParameter ("AttackMode");
			AttackMode = attackMode;
		}
	}

	/// <summary>
	/// モード変更時のスキル取得.
	/// </summary>
	/// <returns>モード変更スキルのID.</returns>
	/// <param name="mode">Mode.</param>
	int GetSkillIdChangeMode(int mode)
	{
		// The skill is chosen by the requested mode: asking for Fight (0) uses action number 10,
		// and asking for Shoot (1) uses 8.
		switch((eAttackMode)mode)
		{
		case eAttackMode.Fight:
			return this.GetEnemySkillId ((int)eActionNumType.ModeChangeShootToFight);
		case eAttackMode.Shoot:
			return this.GetEnemySkillId ((int)eActionNumType.ModeChangeFightToShoot);
		}
		// Zero makes ModeChange drop the request.
		return 0;
	}

	/// <summary>
	/// モード変更要求.
	/// </summary>
	/// <param name="mode">Mode.</param>
	public void ModeChange(int mode)
	{
		// Requests for the current mode, or requests made while dead, are ignored.
		if (IsDead () || AttackMode == mode)
			return;
		
		int skillId = GetSkillIdChangeMode (mode);
		if (skillId <= 0)
		{
			return;
		}
		
		MonsterStateModeChange stateModeChange = new MonsterStateModeChange(this);
		stateModeChange.Setup(mode, skillId);
		this.StateContext.SetState(stateModeChange, true);
	}
	
	/// <summary>
	/// モード変更時呼び出し
	/// </summary>
	/// <param name="id"></param>
	public override void OnModeChange(int id)
	{
		if (IsDead ()) {
			return;
		}

		// HP設定.
		AttackMode = id;
		// Mode 0 maps to 0 and any other mode maps to 1, so for id 1 the defence data is set up as
		// (1, 1) and its key becomes 1.
		int val = id == 0 ? 0 : 1;
		SetupDefenceDataParam(id, val);
		SetDefenceDataParamCurrentKey(id);

		// ひるまない状態を外しておく
		this.statusAilments.ResetHarding(Refer.Status.KnockBack);
	}
	
	/// <summary>
	/// 怒り効果時間切れ時呼び出し
	/// </summary>
	public override void OnCoolDownAngry()
	{
		base.OnCoolDownAngry();
		
		// 強制攻撃モードオフ
		IsForceAttackMode = false;
	}

	// モーション再生.
	public override void PlayMotionIdle()
	{
		// Mode 0 plays the first idle entry and any other mode plays the second; an empty name
		// falls back to the base idle.
		currentAnimationName = GetMotionNameWithMotionList(AttackMode == 0 ? (int)eMotionListName.TriggerAIIdle : (int)eMotionListName.TriggerAIIdle2);
		if(string.IsNullOrEmpty (currentAnimationName))
		{
			base.PlayMotionIdle ();
		}
		else
		{
			animation.CrossFade(currentAnimationName);
		}
	}
	public override void PlayMotionWalk()
	{
		// Walking uses the idle-stun motion entries of the current mode, and running reuses this
		// method.
		currentAnimationName = GetMotionNameWithMotionList(AttackMode == 0 ? (int)eMotionListName.TriggerAIIdleStun : (int)eMotionListName.TriggerAIIdleStun2);
		animation.CrossFade(currentAnimationName);
	}
	public override void PlayMotionRun()
	{
		PlayMotionWalk();
	}
	public override void PlayMotionDamage()
	{
		// Damage reuses the walk motion entries of the current mode.
		currentAnimationName = GetMotionNameWithMotionList(AttackMode == 0 ? (int)eMotionListName.TriggerAIWalk : (int)eMotionListName.TriggerAIWalk2);
		animation.CrossFade(currentAnimationName);
	}
	public override void PlayMotionIdleStun()
	{
		// Idle-stun reuses the walk-stun motion entries of the current mode.
		currentAnimationName = GetMotionNameWithMotionList(AttackMode == 0 ? (int)eMotionListName.TriggerAIWalkStun : (int)eMotionListName.TriggerAIWalkStun2);
		animation.CrossFade(currentAnimationName);
	}

	public override MonsterTable.Data GetMonsterData() {
		// Monster data comes from the defence data for the key set in OnModeChange, so it follows
		// the attack mode; when that key has no defence data, the base data is used.
		var defenceParam = GetDefenceDataParam(defenceDataParamCurrentKey);
		if (defenceParam != null) {
			return defenceParam.MonsterData;
		}
		else {
			return base.GetMonsterData();
		}
	}



	/// <summary>
	/// ActionオブジェクトのOBJECT名取得用関数.
	/// </summary>
	/// <returns>ActionオブジェクトのOBJECT名格納用配列.</returns>
	public override string[] ForceExecActionObjectName()
	{
		// The same array instance is returned on each call, so every caller shares it.
		return execActionObjectName;
	}
}
