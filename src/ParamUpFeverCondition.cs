/*
 * True only when InGameManager is valid and its quest event listener is a UI_InGameHitScoreAttack
 * that reports fever.
 */
using UnityEngine;

public class ParamUpFeverCondition : ParamUpStatusRateCondition
{
	public bool IsEffective()
	{
		bool result;
		if (!Singleton<InGameManager>.IsValid())
		{
			result = false;
		}
		else
		{
			// The `as` cast yields null for any other listener type, which the check below turns
			// into false.
			UI_InGameHitScoreAttack hitScoreAttackUI = Singleton<InGameManager>.I.QuestTypeEventController.Listener as UI_InGameHitScoreAttack;
			if (hitScoreAttackUI == null)
			{
				result = false;
			}
			else
			{
				result = hitScoreAttackUI.IsFever();
			}
		}
		return result;
	}
}
