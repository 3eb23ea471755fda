/*
 * Runs a friend-AI controller for a player character, driven by per-card AI settings.
 * SetupAIController builds the AI model from the first info entry found for the player's card and
 * loads the behavior asset named by that entry. IsEnableAction allows an action only when the
 * target is within reach, is not closer than a minimum keep-away distance, and, for ranged
 * weapons, passes a raycast check. Whenever an action is refused, the AI runtime's ComboNum
 * parameter is reset to zero.
 */
using UnityEngine;
using AISystem;
using FriendAI;
using System.Collections.Generic;

public class PlayableAIController : FriendAIController
{
	QuestGenerateModel.PlayableAIInfo	currentAIInfo;
	
	public QuestGenerateModel.PlayableAIInfo CurrentAIInfo {
		get {
			if ( currentAIInfo != null ) {
				return currentAIInfo;
			}
			// Cached on first read. aiModel must be a PlayableAIModel here, otherwise the cast
			// gives null and reading AIInfo throws.
			currentAIInfo = ( aiModel as PlayableAIModel).AIInfo;
			return currentAIInfo;
		}
	}

	protected override void Start()
	{
		base.Start();
		targetMode = TargetMode.InsideHate;
	}
	
	public virtual void SetupAIController( Refer.WeaponType	weaponType, int aiid )
	{
		if( aiModel == null )
		{
			Player player = owner as Player;
			List<QuestGenerateModel.PlayableAIInfo> plist = Singleton<InGameManager>.I.LookUpPlayableAIInfoList (player.unit.Card);
			// Only the first entry of the looked-up list is used, so the list must not be empty.
			aiModel = new FriendAI.PlayableAIModel( weaponType , aiid, plist[ 0 ]);
		}
		SetupAIController( "AISystem/Player/" + CurrentAIInfo.aiAssetName);
	}
	
	public override bool IsEnableAction(bool is_attack, int nextSkillId) {
		if ( owner.TargetObject == null ) {
			ResetComboNum();
			return false;
		}
		bool isEnableAction = false;
		float targetRadius = 0.0f;
		targetRadius += owner.TargetObject.GetWeakPointRadius();
		if ( is_attack ) {
			targetRadius += GetActionableRadius( nextSkillId );
		}
		float target_distance2 = GetTargetDistanceSqr();
		
		// Compares squared distances, so no square root is needed. For example, a weak-point
		// radius of 1 plus an actionable radius of 2 gives 3, so any squared distance under 9
		// passes.
		isEnableAction = ( target_distance2 < ( targetRadius * targetRadius ) );
		
		// 最低離れていなければならない距離を計算
		var needDistance = owner.GetAITargetPositionDistance( true ) - 0.5f;
		// 最低離れていなければならない距離
		if ( needDistance > 0.0f ) {
			isEnableAction &= ( target_distance2 >= ( needDistance * needDistance ) );
		}
		if ( isEnableAction ) {
			
			if ( owner.EquipWeapon != null &&
			     owner.EquipWeapon.IsFar == true) {	// 武具装備中かつ遠距離攻撃
				if ( IsHitRaycastTarget() == true ) {		// レイキャストに対象が当たっている場合
					ResetComboNum();
					return false;							// 攻撃できない
				}
			}
			return true;
		}
		ResetComboNum();
		return false;
	}

	protected virtual bool IsHitRaycastTarget() {
		return owner.IsHitRaycastTarget();
	}

	protected void	ResetComboNum()
	{
		IntParameter p = (IntParameter)aiRuntimeController.controller.GetParameter("ComboNum");
		p.Value = 0;
	}
	
	public override float GetActionableRadius (int next)
	{
		// Skill id 0 uses a fixed reach of 1 unit. A negative attackRange in the AI info falls
		// back to the base controller's radius.
		if ( next == 0) {
			return 1.0f;
		}
		if ( CurrentAIInfo.attackRange < 0 ) {
			return base.GetActionableRadius( next );
		}
		return CurrentAIInfo.attackRange;
	}
	
}
