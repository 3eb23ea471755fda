/*
 * SetupRule fixes the status id to RuleAnswerFalse and the effect to StatusEffectNo, and forwards
 * owner, hit and host flag to the shared rule setup.
 */
using UnityEngine;

/// <summary>
/// 模範解答(Ｘ)案件・ルールステータス
/// </summary>
public class CharacterStatusRuleAnswerFalse : CharacterStatusRuleAnswerBase {
	public const int StatusEffectNo = 4785;		// ステータスエフェクト
	
	public override void SetupRule( Character owner, AttackTable.HitData hit,bool hostFlag) {
		base.SetupRule( (int)Refer.Status.RuleAnswerFalse ,owner,hit,StatusEffectNo,hostFlag);
	}
}
