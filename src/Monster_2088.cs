/*
 * Boss that, under the ModeChange AI, forms a pair with the monster in the neighbouring cluster
 * (clusterId - 1), where one hides and stops while the other runs. Start finds the partner's stage
 * data and hides this monster before base start. Update mirrors key_stopFlag into the AI's
 * AIStopFlag and looks up the live partner. SetHideAndStopMode hides this monster, wakes the
 * partner through PartnerReboot and broadcasts the stop flag in co-op, and HandleCoopEvent applies
 * that packet on receiving clients. Most pairing steps are gated on IsModeChange.
 */
using UnityEngine;
using System.Collections.Generic;
using AISystem;

public class Monster_2088 : BossMonster
{
	protected enum AIType
	{
		Single,
		ModeChange,
	}
	
	/// <summary>
	/// Stage data for the partner, set in FindPartnerData; partnerMonster is resolved from it later
	/// in UpdateParner.
	/// </summary>
	protected InGameManager.Enemy partnerEnemyData;
	protected Monster partnerMonster;
	
	/// <summary>
	/// Cached AI parameter; once found, SetAIRuntimeController only copies the stop flag into it.
	/// </summary>
	protected AISystem.BoolParameter aiStopParameter = null;
	protected string paramKeyStopFlag = "key_stopFlag";
	protected string paramKeyPartnerDead = "key_partnerDead";
	
	protected bool IsModeChange
	{
		get { return MonsterAi == (int)AIType.ModeChange; }
	}
	
	protected override void SetupShadow()
	{
		if(shadows.Count == 0) {
			var shadowSearchNames = new List<string> {
				"Root",
			};
			
			SearchShadows(shadowSearchNames.ToArray(), myTransform, ref shadows);
		}
		
		base.SetupShadow(1.5f, false, false);
	}
	
	protected override void Start()
	{
		// FindPartnerData runs before PreModeChangeAction so the partner data exists when hiding
		// triggers PartnerReboot.
		FindPartnerData();
		PreModeChangeAction();
		SetAIRuntimeController();
		defaultRotate = transform.localRotation;
		base.Start();
	}
	
	protected virtual void PreModeChangeAction()
	{
		if(IsModeChange == false)
			return;
		SetHideAndStopMode();
	}
	
	protected override void Update()
	{
		base.Update();
		SetAIRuntimeController();
		UpdateParner();
	}
	
	protected virtual void UpdateParner()
	{
		if(IsModeChange == false || partnerEnemyData == null)
			return;
		// The group is searched only until a partner is found: the match is an enemy whose
		// stageEnemyData equals partnerEnemyData.
		if(partnerMonster == null) {
			// パートナー探知
			partnerMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find((o) => o.stageEnemyData == partnerEnemyData) as Monster;
			
			// If this monster is already stopped when the partner is found, it snaps to the
			// partner's x/z position through the override of MoveToSpawnPointImmediately.
			if(this.GetParameter<bool>(paramKeyStopFlag)) {
				MoveToSpawnPointImmediately();
			}
		}
	}
	
	protected virtual void FindPartnerData()
	{
		if(IsModeChange) {
			partnerEnemyData = MonsterUtility.GetEnemyDataFromClusterId(stageEnemyData, stageEnemyData.data.clusterId - 1);
		}
	}
	
	protected override bool IsDamageableState(GameObject hitObj, AttackCollision ac)
	{
		if(IsTargetable == false)
			return false;
		return base.IsDamageableState(hitObj, ac);
	}
	
	public override int GetEnemySkillId_Death()
	{
		// While a living partner remains, death uses enemy skill index 6 instead of
		// monsterData.deathSkillId.
		if(IsModeChange && partnerMonster != null && partnerMonster.IsAlive()) {
			return GetEnemySkillId(6);
		}
		return monsterData.deathSkillId;
	}
	
	public override int GetEnemySkillId_Appear()
	{
		// Mode-change monsters report -1, meaning no appear skill.
		if(IsModeChange)
			return -1;
		return monsterData.appearSkillId;
	}

	protected string[] execActionObjectName = { "SetHitMode", "SetTargetable", "Visible", "PartnerReboot", "SetHideAndStopMode", "StopForceMoveWithPlayer" };
	public override string[] ForceExecActionObjectName()
	{
		return execActionObjectName;
	}

	/// <summary>
	/// Acts only when the partner is known and currently stopped. The partner is turned to this
	/// monster's facing, made hittable, visible and targetable, unstopped and shown on the minimap.
	/// It then gets MessagePartnerDead or MessageRebootAction, with key_partnerDead set to match,
	/// depending on whether this monster is dying.
	/// </summary>
	protected void PartnerReboot()
	{
		if(partnerMonster != null && partnerMonster.GetParameter<bool>(paramKeyStopFlag)) {
			// パートナーをポップさせる
			partnerMonster.myTransform.rotation = partnerMonster.TargetRotate = TargetRotate;
			partnerMonster.SetHitMode(true);
			partnerMonster.Visible(true);
            partnerMonster.SetTargetable(true);
			partnerMonster.SetParameter(paramKeyStopFlag, false);
			
			// ミニマップに表示する
			MonsterUtility.SetMiniMapVisible(partnerMonster, true);
			
			if(IsDeathState()) {
				// 死亡
				partnerMonster.SetParameter(paramKeyPartnerDead, true);
				partnerMonster.OnMessageTrriger("MessagePartnerDead");
			} else {
				// 起動
				partnerMonster.SetParameter(paramKeyPartnerDead, false);
				partnerMonster.OnMessageTrriger("MessageRebootAction");
			}
		}
	}
	
	protected void SetHideAndStopMode()
	{
		// A monster that is dead or already stopped returns at once, so repeated calls do not
		// repeat the hide or the broadcast.
		if(IsDead() || this.GetParameter<bool>(paramKeyStopFlag)) {
			// 死亡or停止済みの場合行わない
			return;
		}
		// 非表示系処理
		SetHitMode(false);
		Visible(false);
		SetTargetable(false);
		MonsterUtility.SetMiniMapVisible(this, false);
		// The stop flag is set before PartnerReboot so the two monsters swap roles: this one stops
		// and the partner wakes.
		this.SetParameter<bool>(paramKeyStopFlag, true);
		
		OnMessageTrriger("MessageHideAndStop");
		PartnerReboot();

		// 協力戦に送る
		if(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop) {
			Coop_Model_MonsterParameterBool model = new Coop_Model_MonsterParameterBool();
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			model.Key = paramKeyStopFlag;
			model.BoolValue = true;
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model);
		}
	}
	
	public override bool IsShowNameBossAppear()
	{
		if(IsVisible == false)
			return false;
		return base.IsShowNameBossAppear();
	}

	/// <summary>
	/// Running plays the base walk motion.
	/// </summary>
	public override void PlayMotionRun()
	{
		base.PlayMotionWalk();
	}
	
	// AI制御変数セット
	protected void SetAIRuntimeController()
	{
		// Only for ModeChange. The first call that finds AIStopFlag on the EnemyAIController's
		// runtime controller caches it; until then, each Update tries again.
		if(IsModeChange == false)
			return;
		if(aiStopParameter != null) {
			aiStopParameter.Value = this.GetParameter<bool>(paramKeyStopFlag);
			return;
		}
		
		var enemyAIController = controller as EnemyAIController;
		if(enemyAIController == null || enemyAIController.aiRuntimeController == null)
			return;
		aiStopParameter = enemyAIController.aiRuntimeController.controller.GetParameter("AIStopFlag") as AISystem.BoolParameter;
		if(aiStopParameter != null) {
			aiStopParameter.Value = this.GetParameter<bool>(paramKeyStopFlag);
		}
	}
	
	/// <summary>
	/// 角度を合わせる
	/// </summary>
	protected void InitRotation()
	{
		if(partnerMonster == null)
			return;
		myTransform.rotation = TargetRotate = partnerMonster.TargetRotate;
	}
	
	/// <summary>
	/// Moves onto the partner's x and z while keeping this monster's own height; does nothing
	/// without a partner.
	/// </summary>
	protected override void MoveToSpawnPointImmediately()
	{
		if(partnerMonster == null)
			return;
		Vector3 temp = partnerMonster.myTransform.position;
		myTransform.position = new Vector3(temp.x, myTransform.position.y, temp.z);
	}
	
	protected Quaternion defaultRotate = Quaternion.identity;

	public override bool IsInvalidChaseBullet()
	{
		// ターゲット不可 and 非表示ならチェイス弾を喰らわない
		return IsTargetable == false && IsVisible == false;
	}
	
	/// <summary>
	/// A bool-parameter packet setting key_stopFlag to true while this monster is not yet stopped
	/// runs SetHideAndStopMode and reports the packet as handled. Other bool-parameter packets and
	/// all other packet types go to base.
	/// </summary>
	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		switch(model.packet_type) {
		case PACKET_TYPE.MONSTER_PARAMETER_BOOL:
			Coop_Model_MonsterParameterBool ed = model as Coop_Model_MonsterParameterBool;
			if(ed != null) {
				if(this.GetParameter<bool>(paramKeyStopFlag) == false && ed.Key == paramKeyStopFlag && ed.BoolValue) {
					SetHideAndStopMode();
				}
				else {
					return base.HandleCoopEvent(model);
				}
			}
			break;
		default:
			return base.HandleCoopEvent(model);
		}
		return true;
	}
}
