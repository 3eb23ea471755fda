/*
 * Base class for rule statuses that either forbid an action or reward using it. SetupRule ends
 * every other status listed in ruleStatuses, so a character keeps at most one of them. Subclasses
 * watch the owner's actions and call BerakRule. For the local player, BerakRule idles the owner,
 * plays the break effect and hurts the owner with the status's own attack-table row. GetEffectTime
 * turns a Num1 of -1 into an endless status, and for the local player it writes the remaining time
 * shown to InGameManager.
 */
using UnityEngine;

/// <summary>
/// ルール系ステータス用.
/// ●ダーク先生ステータス
///		ルールステータスとして作成.
///		setTimeは無限.効果エフェクトのない、無効化の種類を判定して破壊エフェクトの発生を抑制する。
/// ●直接ルール作成時
///		TIMEを指定。指定した時間ルールを適用（復活しない）。
///		URLのRULEタイプの色でエフェクトを作成し、継続表示する。
/// </summary>
public class CharacterStatusRule : CharacterStatus{
	/// <summary>
	/// RemoveOtherRule walks this list. Adding a status here makes it mutually exclusive with the
	/// other rules.
	/// </summary>
	public static readonly Refer.Status[] ruleStatuses = new Refer.Status[]{
		Refer.Status.RuleNoSkill,
		Refer.Status.RuleNoRolling,
		Refer.Status.RuleNoChange,
		Refer.Status.RuleNoRun,
		Refer.Status.RuleUseSkill,
		Refer.Status.RuleUseRolling,
		Refer.Status.RuleUseChange,
		Refer.Status.RuleUseRun,
		Refer.Status.RuleAnswerTrue,
		Refer.Status.RuleAnswerFalse
	};
	
	public EffectController		breakEffect;
	public int					breakRuleEffectId = 1811;	// 規制ルール無効化エフェクト：ダーク討伐センセーステータス準拠

	/// <summary>
	/// Remaining time written to InGameManager when Num1 is -1 and Num0 is not negative. The status
	/// itself still runs without a time limit.
	/// </summary>
	private float darkTeacherRuleTime = 15.0f;	// ダーク先生の規制ルールが無効化されるまでの時間

	/// <summary>
	/// 一応Statusとしての生成メソッド。ルール的には使っていない.
	/// </summary>
	/// <param name='owner'>
	/// 対象者
	/// </param>
	/// <param name='hit'>
	/// base参考データ
	/// </param>
	public virtual void SetupRule( int statusId, Character owner, AttackTable.HitData hit,int effectId, bool hostFlag) {
		// Assigned first because RemoveOtherRule at the end compares against it to skip this
		// rule's own status.
		this.statusId	= statusId;
		
		// ベースセットアップ
		base.Setup(owner, hit, effectId);
		
		// While the owner player is changing costume, the status effect is moved half a unit down.
		Player player = owner as Player;
		if ( player != null && player.IsChangingChanger() ) {
			if ( effect != null ) {
				effect.LocalPosition = Vector3.up * -0.5f;
			}
		}
		
		// Chooses the break effect by priority. A positive num2 always wins. Otherwise a negative
		// num0 gives 1811 and anything else gives 1860. For example, num2 = 0 and num0 = -3 gives
		// 1811.
		if (0 < hit.num2) {
			// エフェクトIDがある場合は優先的に使う
			breakRuleEffectId = hit.num2;
		} else if ( hit.num0 < 0 ) {
			// ダーク先生ルールIDだった場合
			breakRuleEffectId = 1811;		//	ダーク先生ルールステータスの破壊エフェクト
		} else {
			// 規制ルールだった場合
			breakRuleEffectId = 1860;		// 規制ルール専用
		}
		// Subclass Setup overrides pass false, so only callers of SetupRule can register the
		// reserve player.
		if( hostFlag ) {
			// プレイヤールール設定
			SetReservePlayer();
		}
		// 既存ルール削除処理
		RemoveOtherRule();
	}

	/// <summary>
	/// エフェクトタイム.ダーク先生ルールは時間の概念なしに動作する.
	/// 経過時間のカウントアップを掛けるとダーク先生が往生する.
	/// </summary>
	/// <returns>
	/// The effect time.
	/// </returns>
	protected override float GetEffectTime() {
		// ダーク先生ステータスの破壊エフェクトは抑制
		if ( hit.Num1 == -1 && hit.Num0 < 0 ) {
			// Handles three cases. If Num1 is -1 and Num0 is negative, the status is endless and
			// the rest time is 0. If Num1 is -1 and Num0 is not negative, the status is endless
			// and the rest time is darkTeacherRuleTime. Otherwise the status lasts Num1 seconds
			// and the rest time matches it. RuleRestTime is written only for the local character
			// and only while InGameManager exists.
			if(owner == Singleton<CharacterManager>.I.myChara && Singleton<InGameManager>.IsValid()){
				Singleton<InGameManager>.I.RuleRestTime =0;
			}
			return Mathf.Infinity;
		} else if(hit.Num1 == -1){
			if(owner == Singleton<CharacterManager>.I.myChara && Singleton<InGameManager>.IsValid()){
				Singleton<InGameManager>.I.RuleRestTime = darkTeacherRuleTime;
			}
			return Mathf.Infinity;
		} else {
			if(owner == Singleton<CharacterManager>.I.myChara && Singleton<InGameManager>.IsValid()){
				Singleton<InGameManager>.I.RuleRestTime = hit.Num1;
			}
			return hit.Num1;
		}
	}

	/// <summary>
	/// 相手に付与する場合はtrue
	/// </summary>
	/// <returns>
	/// 来てほしくないステータス
	/// </returns>
	public override bool IsBad () {
		return false;
	}
	
	/// <summary>
	/// ダーク統治者ルールの場合はtrue
	/// </summary>
	protected virtual bool IsContinueStatus(){
		// A Num1 of -1 keeps the rule in place after it is broken. Subclasses check this before
		// calling End, so such a rule can break again and again.
		if ( hit.Num1 == -1 ) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// ルール破壊処理
	/// </summary>
	public virtual void BerakRule() {
		// 自身がmyCharacterだったらルールを破る処理
		if( Singleton<CharacterManager>.I.myChara != owner ) {
			// Only the local character runs the penalty. On other clients the call does nothing.
			return;
		}

		// 入力の影響を削除
		owner.Idle();
		
		// 演出.
		// ルール種別によって変化させる
		if ( breakRuleEffectId != 0 ) {
			PlayBreakEffect();
		}
		
		// Builds a box collision from this rule's attack-table row at the status position,
		// attached to the stage field object. The owner is then hurt by that collision with its
		// own GameObject as the source.
		AttackTable.Data table = AttackTable.Datas[hit.attackId];
		AttackCollision attack = AttackCollision.CreateAttackBoxCollision(
				null,
				Singleton<StageManager>.I.FieldModel.gameObject,
				table, 1,
				transform.position,
				Vector3.zero, string.Empty, 0.1f);

		owner.BeHurt( owner.gameObject, attack );
		
	}

	/// <summary>
	/// ルール破壊エフェクト.
	/// キャラクターの中央にエフェクトを再生する。
	/// </summary>
	public virtual void PlayBreakEffect() {
		// The break effect is parented to statusTransform at local zero with unit scale. Rotation
		// is not inherited, because isDependRotation is false.
		Transform parent				= owner.statusTransform;
		breakEffect						= Singleton<EffectManager>.I.Create( breakRuleEffectId, parent );
		if ( breakEffect != null ) {
			breakEffect.Parent				= parent;
			breakEffect.LocalPosition		= Vector3.zero;
			breakEffect.LocalScale			= Vector3.one;
			breakEffect.isDependRotation	=	false;
		}
	}

	/// <summary>
	/// 既存のルールを削除する.
	/// </summary>
	public virtual void RemoveOtherRule(){
		// Ends each other rule status the owner holds. This rule's own status is skipped by
		// comparing statusId, so statusId must be set before this runs.
		foreach( Refer.Status rule in ruleStatuses) {
			if ( statusId == (int)rule ) {
				continue;
			}
			CharacterStatusRule	status	= owner.GetStatus( rule ) as CharacterStatusRule;
			if ( null != status ) {
				status.End();
			}
		}
	}

	/// <summary>
	/// ダーク先生ルールに設定したルールタイプを指定ルールへセットアップする.
	/// ルールタイプから優先順を決める.
	/// </summary>
	/// <param name='character'>
	/// Character.
	/// </param>
	protected override CharacterStatus SetupReserveStatus( Character character ){
		// Maps this rule's statusId to the matching Character setup call and returns the status it
		// produces. A statusId not listed here returns null.
		Refer.Status	reserverStatus	= (Refer.Status)statusId;
		switch ( reserverStatus ) {
		case Refer.Status.RuleUseSkill:		return character.SetupRuleUseSkill( hit );		// 常用：スキル
		case Refer.Status.RuleUseRolling:	return character.SetupRuleUseRolling( hit );	// 常用：回避
		case Refer.Status.RuleUseChange:	return character.SetupRuleUseChange( hit );		// 常用：コスプレ
		case Refer.Status.RuleUseRun:		return character.SetupRuleUseRun( hit );		// 常用：ダッシュ
		
		case Refer.Status.RuleNoRolling:	return character.SetupRuleNoRolling( hit );		// 規制：回避
		case Refer.Status.RuleNoSkill:		return character.SetupRuleNoSkill( hit );		// 規制：スキル
		case Refer.Status.RuleNoChange:		return character.SetupRuleNoChange( hit );		// 規制：コスプレ
		case Refer.Status.RuleNoRun:		return character.SetupRuleNoRun( hit );			// 規制：ダッシュ
		
		case Refer.Status.RuleAnswerTrue:	return character.SetupRuleAnswerTrue( hit );	// 解（Ｏ案件）：ルール無効化
		case Refer.Status.RuleAnswerFalse:	return character.SetupRuleAnswerFalse( hit );	// 解（Ｘ案件）：ルール無効化
		}
		
		return null;
	}
	
	/// <summary>
	/// ルールの場合は true
	/// </summary>
	public override bool IsRule(){
		return true;
	}
}
