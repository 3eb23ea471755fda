/*
 * AI controller for a summoned player character. It builds its AI model from the summon AI info
 * for the player's card, gives up its target while isSelectAbsorptEnemy is set, and decides
 * whether the target is within acting range.
 */
using System.Collections.Generic;

public class SummonPlayerAIController : PlayableAIController
{
	public void SetupAIController()
	{
		if (aiModel == null)
		{
			Player player = owner as Player;
			List<QuestGenerateModel.PlayableAIInfo> aiPrior = Singleton<InGameManager>.I.LookUpSummonPlayerAIInfoList(player.unit.Card);
			// Only the first info entry is used, and the model is created once; the AI asset path
			// comes from the model's AI id at index 0.
			aiModel = new FriendAI.SummonAIModel(aiPrior[0]);
		}
		
		SetupAIController(AssetModel.FriendAI.GetAIAssetPath("AISystem/Player/FriendAI_" + aiModel.GetAIId(0)));
	}
	
	protected override StageObject ChoiceTarget()
	{
		// base.ChoiceTarget is still called before its result is dropped.
		var target = base.ChoiceTarget();
	
		if (isSelectAbsorptEnemy)
		{
			return null;
		}
		return target;
	}
	
	public override bool IsEnableAction(bool is_attack, int nextSkillId)
	{
		if (owner.TargetObject == null)
		{
			ResetComboNum();
			return false;
		}
		
		bool bFlag = false;
		float weaponLength = owner.GetWeakPointRadius();
		weaponLength += owner.TargetObject.GetWeakPointRadius();
		if (is_attack)
		{
			weaponLength += GetActionableRadius(nextSkillId);
		}
		
		// ターゲットとの距離
		float distanceSqr = GetTargetDistanceSqr();
		
		// Example: radii of 0.5 and 1.0 plus an actionable radius of 1.5 give 3.0, so the action
		// is allowed inside distance 3.
		bFlag = (distanceSqr < (weaponLength * weaponLength));

		// ターゲットに近づき過ぎて後退する場合の考慮
		float radiusMin = owner.GetAITargetPositionDistance(true) - 0.5f;
		if (0.0f < radiusMin)
		{
			// If GetAITargetPositionDistance returns 2.0, radiusMin is 1.5, so the allowed band
			// becomes 1.5 to 3.0.
			bFlag &= (distanceSqr >= (radiusMin * radiusMin));
		}

		if (bFlag)
		{
			if (null != owner.EquipWeapon && owner.EquipWeapon.IsFar)
			{
				// For a ranged weapon, a hit reported by IsHitRaycastTarget cancels the action.
				if (IsHitRaycastTarget())
				{
					ResetComboNum();
					return false;
				}
			}
			return true;
		}
		else
		{
			ResetComboNum();
		}
		return false;
	}
}
