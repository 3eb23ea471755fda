/*
 * Base class for answer rules. The sealed Setup always routes into the three-argument SetupRule
 * with hostFlag false, and subclasses override that method to supply their status id and effect.
 * Update ends the status for a standalone player owner while a coop session is active.
 */
using UnityEngine;

/// <summary>
/// 模範解答系ルールの規定クラス.
/// </summary>
public class CharacterStatusRuleAnswerBase : CharacterStatusRule {

	/// <summary>
	/// Does nothing here, so calling Setup on this class alone creates no rule.
	/// </summary>
	public virtual void SetupRule( Character owner, AttackTable.HitData hit, bool hostFlag) {
	}

	// オーバーライドによるセットアップ内容の変更防止
	public override sealed void Setup( Character owner, AttackTable.HitData hit ){
		SetupRule( owner, hit, false );
	}
	/// <summary>
	/// Debuff系の場合はfalse
	/// </summary>
	public override bool IsBad () {
		return false;
	}

	protected override void Update(){
		base.Update();

		// Coopプレイで他プレイヤーがルール適用されない
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		// Checks the coop state every frame after the base update, so the status also ends if the
		// owner becomes standalone later.
		if( isCoop && owner is Player && owner.IsStandalone ){
			End();
		}
	}
}
