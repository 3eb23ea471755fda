/*
 * Rule that breaks once the owner finishes a roll started after the status began. It ends
 * afterwards unless Num1 is -1.
 */
using UnityEngine;

/// <summary>
/// 規制ルール：回避不可.
/// </summary>
public class CharacterStatusRuleNoRolling : CharacterStatusRule {
	private bool	enable;
	private bool	isEffectState;
	
	// オーバーライドによるセットアップ内容の変更防止
	public override void Setup( Character owner, AttackTable.HitData hit ){
		SetupRule( owner, hit, false );
	}

	public void SetupRule( Character owner, AttackTable.HitData hit,bool hostFlag) {
		base.SetupRule( (int)Refer.Status.RuleNoRolling ,owner,hit, 1814 ,hostFlag);
	}
	
	/// <summary>
	/// Debuff系の場合はfalse
	/// </summary>
	public override bool IsBad()
	{
		return false;
	}
	
	protected override void Update(){
		base.Update();
		// isEffectState turns on only after a frame without rolling, so a roll already running at
		// setup does not count. enable is set when a later roll starts. The break fires on the
		// first frame after that roll ends.
		if( !owner.IsRolling() && !isEffectState ) {
			isEffectState	= true;
		}
		if( owner.IsRolling() && isEffectState ) {
			enable	= true;
		}
		if( enable && !owner.IsRolling() ) {
			// 回避を行ってから破棄
			BerakRule();
			enable	= false;
			
			// 解除
			if( !IsContinueStatus() ) {
				End();
			}
		}
	}
}
