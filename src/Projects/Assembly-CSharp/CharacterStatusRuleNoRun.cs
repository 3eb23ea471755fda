/*
 * Rule that breaks on any frame the owner is running or dashing. It passes 0 as its status effect
 * id.
 */
using UnityEngine;

/// <summary>
/// 規制ルール：ダッシュ不可.
/// </summary>
public class CharacterStatusRuleNoRun : CharacterStatusRule {
	// オーバーライドによるセットアップ内容の変更防止
	public override void Setup( Character owner, AttackTable.HitData hit ){
		SetupRule( owner, hit, false );
	}

	public void SetupRule( Character owner, AttackTable.HitData hit,bool hostFlag) {
		// ランニング規制は表示エフェクトが見つからない
		base.SetupRule( (int)Refer.Status.RuleNoRun ,owner,hit,0,hostFlag);
	}

	
	protected override void Update(){
		base.Update();
		// When Num1 is -1 the status is not ended, so BerakRule runs again on every frame the
		// owner keeps running or dashing.
		if( owner.IsRunning() || owner.IsDash() ) {
			// ダッシュを検出して壊していく
			BerakRule();
			
			// 解除
			if( !IsContinueStatus() ) {
				End();
			}
		}
		
	}
}
