/*
 * Rule that breaks when the owner changes costume. OnOptionalAppear only sets a flag. Update then
 * waits until the player has finished appearing, calls BerakRule, and ends the status unless Num1
 * is -1.
 */
using UnityEngine;

/// <summary>
/// 規制ルール：コスプレ不可.
/// 指定時間(通常６０sec）コスプレを禁ずる
/// 他の規制ルール同様、出現、無効化がある
/// </summary>
public class CharacterStatusRuleNoChange : CharacterStatusRule {
	
	/// <summary>
	/// Set by OnOptionalAppear and cleared once the break has run.
	/// </summary>
	private bool changed = false;

	// オーバーライドによるセットアップ内容の変更防止
	public override void Setup( Character owner, AttackTable.HitData hit ){
		SetupRule( owner, hit, false );
	}

	public void SetupRule( Character owner, AttackTable.HitData hit, bool hostFlag) {
		base.SetupRule( (int)Refer.Status.RuleNoChange ,owner, hit, 1815, hostFlag);
	}

	/// <summary>
	/// 演出用のコスプレの呼び出し.
	/// </summary>
	public void OnOptionalAppear() {
		changed = true;
	}

	protected override void Update(){
		base.Update();
		if (! changed) {
			return;
		}

		Player player = owner as Player;
		// If the owner is not a Player, the flag stays set and this check repeats every frame
		// without breaking the rule.
		if (player != null && ! player.IsAppearing) {
			// コスプレエフェクトの設定が反映されてから、ルールが破れるか判定
			BerakRule();
			changed = false;

			// 解除
			if( ! IsContinueStatus() ) {
				End();
			}
		}

	}
}
