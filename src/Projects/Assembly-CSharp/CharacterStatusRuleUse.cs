/*
 * Rules that reward using an action rather than forbid it. CharacterStatusRuleUseInTime is the
 * shared base. When its timer runs out it calls BerakRule, which applies the penalty and removes
 * the status effect. It then restarts the timer when statVal1 is non-zero, or ends the status.
 * Each subclass watches its own action: costume change, rolling, running or dashing, or a skill.
 * On that action it resets the timer or ends the status without calling BerakRule. In this family,
 * IsContinueStatus depends on statVal1 instead of Num1.
 */
using UnityEngine;

/// <summary>
/// 便利ルール：コスプレ変更使用可能
/// </summary>
public class CharacterStatusRuleUseChange : CharacterStatusRuleUseInTime {
	public const int StatusEffectNo	= 4543;		// ステータスエフェクト
	
	// オーバーライドによるセットアップ内容の変更防止
	public override void Setup( Character owner, AttackTable.HitData hit ){
		SetupRule( owner, hit, false );
	}

	public void SetupRule( Character owner, AttackTable.HitData hit,bool hostFlag) {
		base.SetupRule( (int)Refer.Status.RuleUseChange ,owner,hit,StatusEffectNo,hostFlag);
	}

	/// <summary>
	/// Completing a costume change satisfies the rule. The status keeps going with a fresh timer
	/// when statVal1 is non-zero, and ends otherwise.
	/// </summary>
	public override void OnCompleteCharaChangeApper() {
		if (IsContinueStatus() ) {
			ResetTimer();
		} else {
			End();
		}
	}

}

/// <summary>
/// 便利ルール：時間制限有り
/// </summary>
public class CharacterStatusRuleUseInTime : CharacterStatusRule {

	/// <summary>
	/// The penalty always runs first. Returning false after ResetTimer keeps the status alive;
	/// otherwise the base class decides what a timeout does.
	/// </summary>
	public override bool OnTimeupStatus() {
		BerakRule();
		if ( IsContinueStatus() ) {
			ResetTimer();
			return false;
		} else {
			return base.OnTimeupStatus();
		}
	}
	/// <summary>
	/// Also removes the status effect, which ResetTimer plays again when the rule continues.
	/// </summary>
	public override void BerakRule() {
		base.BerakRule();
		DestoryEffect();
	}

	/// <summary>
	/// After the base reset, the old status effect is destroyed and replayed from esn. A negative
	/// esn leaves the rule with no visible effect.
	/// </summary>
	protected override void ResetTimer() {
		base.ResetTimer();
		DestoryEffect();
		if ( 0 <= esn){
			PlayEffect( esn );
		}
	}

	/// <summary>
	/// Replaces the base Num1 = -1 check, so any non-zero statVal1 makes the rule restart instead
	/// of ending.
	/// </summary>
	protected override bool IsContinueStatus(){
		if(hit.statVal1 != 0){
			return true;
		}
		return false;
	}
}


/// <summary>
/// 便利ルール：回避使用可能
/// </summary>
public class CharacterStatusRuleUseRolling : CharacterStatusRuleUseInTime {
	public const int StatusEffectNo	= 4542;		// ステータスエフェクト
	private bool	enable;
	private bool	isEffectState;
	
	// オーバーライドによるセットアップ内容の変更防止
	public override void Setup( Character owner, AttackTable.HitData hit ){
		SetupRule( owner, hit, false );
	}

	public void SetupRule( Character owner, AttackTable.HitData hit,bool hostFlag) {
		base.SetupRule( (int)Refer.Status.RuleUseRolling ,owner,hit,StatusEffectNo,hostFlag);
	}

	protected override void Update(){
		base.Update();
		// Same arming as the rolling ban: a roll already running at setup is ignored. enable is
		// cleared before the reset or end, so one roll is counted only once.
		if( !owner.IsRolling() && !isEffectState ) {
			isEffectState	= true;
		}
		if( owner.IsRolling() && isEffectState ) {
			enable	= true;
		}
		if( enable && !owner.IsRolling() ) {
			enable	=false;
			// 回避を行ってから破棄
			if ( IsContinueStatus() ) {
				ResetTimer();
			} else {
				End();
			}
		}
	}
}

/// <summary>
/// 便利ルール：ダッシュ使用可能
/// </summary>
public class CharacterStatusRuleUseRun : CharacterStatusRuleUseInTime {
	public const int StatusEffectNo	= 4544;		// ステータスエフェクト
	
	// オーバーライドによるセットアップ内容の変更防止
	public override void Setup( Character owner, AttackTable.HitData hit ){
		SetupRule( owner, hit, false );
	}

	public void SetupRule( Character owner, AttackTable.HitData hit,bool hostFlag) {
		base.SetupRule( (int)Refer.Status.RuleUseRun ,owner,hit,StatusEffectNo,hostFlag);
	}
		
	protected override void Update(){
		base.Update();
		// Runs on every frame of running or dashing. With a non-zero statVal1, the timer keeps
		// resetting for as long as the owner dashes.
		if( owner.IsRunning() || owner.IsDash() ) {
			// ダッシュを検出して破棄
			if ( IsContinueStatus() ) {
				ResetTimer();
			} else {
				End();
			}
		}
	}
}

/// <summary>
/// 便利ルール：スキル使用可能
/// </summary>
public class CharacterStatusRuleUseSkill : CharacterStatusRuleUseInTime {
	public const int StatusEffectNo	= 4541;		// ステータスエフェクト
	private bool	enable;
	private bool	isEffectState;

	// オーバーライドによるセットアップ内容の変更防止
	public override void Setup( Character owner, AttackTable.HitData hit ){
		SetupRule( owner, hit, false );
	}
	
	public void SetupRule( Character owner, AttackTable.HitData hit,bool hostFlag) {
		base.SetupRule( (int)Refer.Status.RuleUseSkill ,owner,hit,StatusEffectNo,hostFlag );
	}


	protected override void Update() {
		base.Update();
		if(owner.StateContext == null || owner.StateContext.CurrentState == null)	return;
		if( !owner.IsSkillPlaying && !isEffectState ) {
			isEffectState	= true;
		}
		// Only an accepted skill arms enable. The else branch with enable set can only be reached
		// on a frame with no skill playing, so the reward fires once, right after the skill ends.
		if( owner.IsSkillPlaying && isEffectState ) {
			CharacterStateAction state	= owner.StateContext.CurrentState as CharacterStateAction;
			if( state != null &&
				InGameUtility.IsActionSkillIgnoreAllUnit( state.SkillId ) ) {
				enable	= true;
			}
		} else if( enable ) {
			enable	=false;
			// スキルを発動してから破棄
			if ( IsContinueStatus() ) {
				ResetTimer();
			} else {
				End();
			}
		}
	}
}
