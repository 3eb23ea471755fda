/*
 * Rule that breaks after the owner finishes a skill that InGameUtility.IsActionSkillIgnoreAllUnit
 * accepts. It ends afterwards unless Num1 is -1.
 */
using UnityEngine;

/// <summary>
/// 規制ルール：スキル不可.
/// </summary>
public class CharacterStatusRuleNoSkill : CharacterStatusRule {
	private bool	enable;
	private bool	isEffectState;

	// オーバーライドによるセットアップ内容の変更防止
	public override void Setup( Character owner, AttackTable.HitData hit ){
		SetupRule( owner, hit, false );
	}
	
	public void SetupRule( Character owner, AttackTable.HitData hit,bool hostFlag) {
		base.SetupRule( (int)Refer.Status.RuleNoSkill ,owner,hit,1813 ,hostFlag);
	}


	protected override void Update(){
		base.Update();
		// Without a state context or a current state, the skill checks below cannot read the
		// action state, so the frame is skipped.
		if(owner.StateContext == null || owner.StateContext.CurrentState == null)	return;
		// Uses the same arming as the rolling rule: a skill already playing at setup is ignored.
		// Only an accepted skill of the current CharacterStateAction sets enable, and the break
		// fires on the first frame after that skill stops.
		if( !owner.IsSkillPlaying && !isEffectState ) {
			isEffectState	= true;
		}
		if( owner.IsSkillPlaying && isEffectState ) {
			CharacterStateAction state	= owner.StateContext.CurrentState as CharacterStateAction;
			if( state != null &&
				InGameUtility.IsActionSkillIgnoreAllUnit( state.SkillId ) ) {
				enable	= true;
			}
		}
		if( enable && !owner.IsSkillPlaying ) {
			// スキルを発動してから破棄
			BerakRule();
			enable	= false;
			
			// 解除
			if( !IsContinueStatus() ) {
				End();
			}
		}
	}
}
