/*
 * SetupRule fixes the status id to RuleAnswerTrue and the effect to StatusEffectNo, and forwards
 * owner, hit and host flag to the shared rule setup.
 */
using UnityEngine;

/// <summary>
/// 模範解答(○)案件・ルールステータス
/// </summary>
public class CharacterStatusRuleAnswerTrue : CharacterStatusRuleAnswerBase {
	public const int StatusEffectNo = 4784;		// ステータスエフェクト
	
	public override void SetupRule( Character owner, AttackTable.HitData hit,bool hostFlag) {
		base.SetupRule( (int)Refer.Status.RuleAnswerTrue ,owner,hit,StatusEffectNo,hostFlag);
	}
}
