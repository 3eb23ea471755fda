/*
 * Attaches, refreshes and removes the status effects on a character. Each effect is a component on
 * the character's GameObject, with a slot in statusList indexed by its status id. Most Setup
 * methods share one pattern: look up the current status with GetStatus, add a new component only
 * when none is found, then call Setup either every time (a refresh) or only on creation (so a
 * repeat hit changes nothing). Some effects exclude each other, such as stealth against force
 * target, or block each other, such as superior burning against burning, so the order of checks in
 * those methods matters. Removal goes through RemoveStatus, which clears the slot and reports to
 * the quest event controller when one exists.
 */
using UnityEngine;

// キャラクター
public partial class Character : StageObject
{
	#region [ StageObject interfaces ]

	/// <summary>
	/// Ends every speed-related status except the one about to be overwritten. It only calls End
	/// and does not clear the slot here, unlike RemoveBarrierStatus, which also calls RemoveStatus.
	/// </summary>
	private void RemoveSpeedRelatedStatus(Refer.Status exclusionStatus)
	{
		for (int i = 0; i < relatedSpeedStatuses.Length; i++) {
			var statusId = relatedSpeedStatuses[i];

			// 上書き対象のステータスは残します
			if (statusId == exclusionStatus) {
				continue;
			}

			// A missing status is skipped, so this is safe to call when none of the listed
			// statuses are active.
			var chara = GetStatus(statusId);
			if (chara == null) {
				continue;
			}
			chara.End();
		}
	}

	/// <summary>
	/// Creates and sets up the conversion status only when none exists, so a second hit returns the
	/// running status without resetting it.
	/// </summary>
	private CharacterStatusConversion Conversion(Character attacker, AttackTable.HitData hit)
	{
		var status = GetStatus(Refer.Status.Conversion) as CharacterStatusConversion;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusConversion>();
			status.Setup(this, hit, attacker);
		}
		return status;
	}

	/// <summary>
	/// ステルスを上書き
	/// </summary>
	public virtual CharacterStatusStealth SetupStealth(AttackTable.HitData hit)
	{
		// A chocolate-covered character cannot gain stealth, and the caller gets null in that
		// case.
		var chatStat = GetStatus(Refer.Status.ChocolateCovered) as CharacterStatusChocolateCovered;
		if (chatStat != null) {
			return null;
		}

		// フォースターゲット状態なら解除しないと挙動がおかしくなる
		var forceTarget = GetStatus(Refer.Status.ForceTarget) as CharacterStatusForceTarget;
		if (forceTarget != null) {
			forceTarget.End();
		}

		// ステルスが上書きされる場合、ステルス状態フラグの再検知する
		CharacterStatusStealth stat = GetStatus(Refer.Status.Stealth) as CharacterStatusStealth;
		if (stat == null) {
			stat = gameObject.AddComponent<CharacterStatusStealth>();
		}
		// Setup runs for both new and existing stealth, so a repeat hit restarts the stealth
		// status rather than stacking a second one.
		stat.Setup(this, hit);
		return stat;
	}
	/// <summary>
	/// タゲ集中を上書き
	/// </summary>
	public virtual CharacterStatusForceTarget SetupForceTarget(AttackTable.HitData hit)
	{
		// Stealth and force target are kept mutually exclusive: gaining force target ends any
		// stealth, just as SetupStealth ends force target.
		var stealth = GetStatus(Refer.Status.Stealth) as CharacterStatusStealth;
		if (stealth != null) {
			stealth.End();
		}

		var status = GetStatus(Refer.Status.ForceTarget) as CharacterStatusForceTarget;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusForceTarget>();
		}
		status.Setup(this, hit);
		return status;
	}

	/// <summary>
	/// Despite its name, this adds nothing: it ends both stealth and force target if either is
	/// present, which leaves the character in neither state.
	/// </summary>
	public virtual void SetupForceTargetComponent()
	{
		var stealth = GetStatus(Refer.Status.Stealth) as CharacterStatusStealth;
		if (stealth != null) {
			stealth.End();
		}

		var status = GetStatus(Refer.Status.ForceTarget) as CharacterStatusForceTarget;
		if (status != null) {
			status.End();
		}
	}

	/// <summary>
	///	ハイヘイト（優先的に狙われるかどうか）
	/// <param name="chara">攻撃側（自分も該当しうる）</param>
	/// <returns>ハイヘイトの場合 true: 通常の場合 false</returns>
	/// </summary>
	public override bool IsHighHateTarget(Character chara)
	{
		// フォースターゲット状態
		if (GetStatus(Refer.Status.ForceTarget) != null) {
			// The result depends only on this character's own statuses, and the chara argument is
			// not read.
			return true;
		}
		// チョコずくめ状態
		if (IsChocolateCovered()) {
			return true;
		}
		return false;
	}

	public override bool IsChocolateCovered()
	{
		// True whenever any status occupies the ChocolateCovered slot, whatever its concrete type.
		var status = GetStatus(Refer.Status.ChocolateCovered);
		if (status == null) {
			return false;
		}
		return true;
	}
	/// <summary>
	/// ステルスの強制解除
	/// </summary>
	public void EndStealth()
	{
		var stealthStatus = GetStatus(Refer.Status.Stealth);
		if (stealthStatus != null) {
			CharacterStatusStealth stealth =
				stealthStatus as CharacterStatusStealth;
			// Stealth ends only when UpdateActionCount reports true, so a single action may only
			// count down toward breaking stealth rather than break it at once.
			if (stealth.UpdateActionCount()) {
				stealthStatus.End();
			}
		}
	}
	/// <summary>
	/// 睡眠を解除する
	/// </summary>
	public void BreakSleep()
	{
		var sleep = GetStatus(Refer.Status.Sleep);
		if (sleep != null) {
			sleep.End();
			return;
		}
	}

	/// <summary>
	/// Burning never overrides SuperiorBurning. When burning is already active, the existing status
	/// is returned unchanged, so its duration is not reset by a repeat hit.
	/// </summary>
	public CharacterStatusBurning SetupBurning(AttackTable.HitData hit, StageObject attacker)
	{
		// 猛毒上位効果発動中は猛毒に掛からない
		if (GetStatus(Refer.Status.SuperiorBurning) != null) {
			return null;
		}

		var status = GetStatus(Refer.Status.Burning) as CharacterStatusBurning;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusBurning>();
			status.Setup(this, hit, attacker);
		}
		return status;
	}

	//武器パッシブスキル
	private CharacterStatusBurning SetupBurning(AttackTable.HitData hit, bool isFromHit, int weaponParamStatVal1, int weaponParamStatVal2, StageObject attacker)
	{
		// 猛毒上位効果発動中は猛毒に掛からない
		if (GetStatus(Refer.Status.SuperiorBurning) != null) {
			return null;
		}

		var status = GetStatus(Refer.Status.Burning) as CharacterStatusBurning;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusBurning>();
			if (isFromHit) {
				status.Setup(this, hit, attacker);
			} else {
				status.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2, attacker);
			}
		}
		return status;
	}

	public CharacterStatusSkillBan SetupSkillBan(AttackTable.HitData hit)
	{
		// 二重状態にかからないよう
		CharacterStatusSkillBan status = GetStatus(Refer.Status.SkillBan) as CharacterStatusSkillBan;
		// An existing skill ban is returned as is, so a repeat hit neither resets nor stacks it.
		if(null != status) {
			return status;
		}

		status = gameObject.AddComponent<CharacterStatusSkillBan>();
		status.Setup(this, hit);
		return status;
	}

	public bool IsSkillBanned()
	{
		CharacterStatusSkillBan status = GetStatus(Refer.Status.SkillBan) as CharacterStatusSkillBan;
		if (status != null) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Like burning, darkness is set up only on creation, and a repeat hit returns the running
	/// status untouched.
	/// </summary>
	public CharacterStatusDarkness SetupDarkness(AttackTable.HitData hit, StageObject attacker)
	{
		var status = GetStatus(Refer.Status.Darkness) as CharacterStatusDarkness;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusDarkness>();
			status.Setup(this, hit, attacker);
		}
		return status;
	}

	//武器パッシブスキル
	public CharacterStatusDarkness SetupDarkness(AttackTable.HitData hit, bool isFromHit, int weaponParamStatVal1, int weaponParamStatVal2, StageObject attacker)
	{
		var status = GetStatus(Refer.Status.Darkness) as CharacterStatusDarkness;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusDarkness>();
			if (isFromHit) {
				status.Setup(this, hit, attacker);
			} else {
				status.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2, attacker);
			}
		}
		return status;
	}

	public CharacterStatusStickiness SetupStickiness(AttackTable.HitData hit, StageObject attacker)
	{
		var status = GetStatus(Refer.Status.Stickiness) as CharacterStatusStickiness;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusStickiness>();
			status.Setup(this, hit, attacker);
			// Idle(false) runs only when stickiness is newly applied, not on a repeat hit.
			Idle(false);
		}
		return status;
	}

	/// <summary>
	/// ダメージ結界・リベンジ結界・無敵系を解除する
	/// </summary>
	/// <param name="exclusionStatus">解除から除外する状態異常</param>
	private void RemoveBarrierStatus(Refer.Status exclusionStatus)
	{
		// Each listed barrier other than exclusionStatus is ended and then fully removed, because
		// RemoveStatus by id also destroys the component. This leaves at most the excluded barrier
		// alive.
		for (int i = 0; i < RELATED_BARRIER_STATUSES.Length; i++) {
			var statusId = RELATED_BARRIER_STATUSES[i];

			// 上書き対象のステータスは残します
			if (statusId == exclusionStatus) {
				continue;
			}

			var status = GetStatus(statusId);
			if (null == status) {
				continue;
			}

			status.End();

			RemoveStatus(statusId);
		}
	}

	/// <summary>
	/// ダメージ結界状態の付与
	/// </summary>
	public TDamageBarrier SetupDamageBarrier<TDamageBarrier>(AttackTable.HitData hit, bool normalBarrierClear = true)
		where TDamageBarrier : CharacterStatusDamageBarrierBase
	{
		// The status id is taken from the hit's effect value, so one generic method serves every
		// barrier kind.
		Refer.Status targetStatusId = (Refer.Status)hit.effect;

		// リベンジ結界・ダメージ結界・無敵を二重掛けしないよう同じ属性のものを一度解除する
		if (normalBarrierClear)
			RemoveBarrierStatus(targetStatusId);

		// If the slot holds a status of another type, the as-cast yields null and a new
		// TDamageBarrier component is added next to it.
		var status = GetStatus(targetStatusId) as TDamageBarrier;
		if (status == null) {
			status = gameObject.AddComponent<TDamageBarrier>();
		}

		// すでに掛かっていた場合は更新（効果回数、継続時間回復）する
		var damageBarrierStatus = status as CharacterStatusDamageBarrierBase;
		if (damageBarrierStatus != null) {
			// Setup is called for new and existing barriers alike, so reapplying a barrier
			// refreshes it in place.
			damageBarrierStatus.Setup(this, hit);
		}

		return status;
	}

	/// <summary>
	/// ダメージ結界・リベンジ結界・無敵状態を解除する
	/// </summary>
	protected void KnockBackBreakBarrier()
	{
		// リベンジ系なら終了
		int i;
		// If any revenge barrier is active, knockback leaves every barrier alone and the method
		// returns at once.
		var endof = RevengeBarrierStatuses.Length;
		for (i = 0; i < endof; ++i) {
			var status = GetStatus(RevengeBarrierStatuses[i]);
			if (status != null) {
				return;
			}
		}

		// ダメージ結界・結界系なら中断
		endof = RELATED_BARRIER_STATUSES.Length;
		// Only the first active barrier found in RELATED_BARRIER_STATUSES is told about the
		// knockback. The skill-based list below is scanned separately, so at most one of each kind
		// reacts.
		for (i = 0; i < endof; ++i) {
			var status = GetStatus(RELATED_BARRIER_STATUSES[i]) as ICharacterStatusDamageBarrier;
			if (status != null) {
				status.OnKnockBack();
				break;
			}
		}

		endof = RELATED_BARRIER_SKILL_STATUSES.Length;
		for (i = 0; i < endof; ++i) {
			var status = GetStatus(RELATED_BARRIER_SKILL_STATUSES[i]) as ICharacterStatusDamageBarrier;
			if (status != null) {
				status.OnKnockBack();
				break;
			}
		}
	}

	/// <summary>
	/// The correction is applied twice: first with this cast to Player, which is null for any
	/// non-player character, then with this as the character. For example, a base heal of 100
	/// passes through the player-based correction, and that result is corrected again for the
	/// character.
	/// </summary>
	public int CalculateHealValue(HealData healData, AttackTable.HitData hit)
	{
		var player = this as Player;
		int healVal = StageObject.GetHealCorrection(player, healData.HealValue, hit);
		healVal = StageObject.GetHealCorrection(this, healVal, hit);
		return healVal;
	}

	/// <summary>
	/// Two Player.GetSPHealCorrection overloads are chained. The first scales the amount by the
	/// hit. The second applies the limit rules, using IsForceHeal and isStopRecoveryLimiter.
	/// </summary>
	public int CalculateSPHealValue(SpHealData healData, AttackTable.HitData hit)
	{
		var player = this as Player;

		// SP回復量増減スキル・アイテムのかかり具合
		int healSpVal = Player.GetSPHealCorrection(player, healData.HealValue, hit);
		// SP回復上限増減スキル・アイテムのかかり具合
		healSpVal = Player.GetSPHealCorrection(player, healSpVal, healData.IsForceHeal, healData.isStopRecoveryLimiter);
		return healSpVal;
	}

	/// <summary>
	/// HP回復状態を付与する
	/// </summary>
	public CharacterStatusRegen SetupRegen(HealData healData, AttackTable.HitData hit)
	{
		var status = GetStatus(Refer.Status.Regen) as CharacterStatusRegen;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusRegen>();
		}
		// Setup runs on every call, so a new regen always replaces the parameters of the running
		// one.
		status.Setup(this, healData, hit);
		return status;
	}

	/// <summary>
	/// パーティ/その他HP回復状態を付与する
	/// </summary>
	public CharacterStatusPartyRegen SetupPartyRegen(HealData healData, AttackTable.HitData hit, bool partyFlag = false)
	{
		var status = GetStatus(Refer.Status.PartyRegen) as CharacterStatusPartyRegen;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusPartyRegen>();
		} else if (CalculateHealValue(healData, hit) < status.CalculateHealValue()) {
			// レコードよりも微量なら更新しない
			return status;
		}
		status.Setup(this, healData, hit, partyFlag);
		return status;
	}

	/// <summary>
	/// パーティ/その他SP回復状態を付与する
	/// </summary>
	public CharacterStatusSpPartyRegen SetupPartySpRegen(SpHealData healData, AttackTable.HitData hit, bool partyFlag = false)
	{
		var status = GetStatus(Refer.Status.PartySPRegen) as CharacterStatusSpPartyRegen;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusSpPartyRegen>();
		} else if (CalculateSPHealValue(healData, hit) < status.CalculateSPHealValue()) {
			// レコードよりも微量なら更新しない
			return status;
		}
		status.Setup(this, healData, hit, partyFlag);
		return status;
	}

	/// <summary>
	/// シンプルなパーティ/その他HP回復状態を付与する
	/// </summary>
	public CharacterStatusPartyRegen SetupSimpleRegen(HealData healData, AttackTable.HitData hit)
	{
		var status = GetStatus(Refer.Status.PartyRegen) as CharacterStatusPartyRegen;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusPartyRegen>();
		} else if (CalculateHealValue(healData, hit) < status.CalculateHealValue()) {
			// レコードよりも微量なら更新しない
			return status;
		}
		status.SimpleSetup(this, healData, hit);
		return status;
	}

	/// <summary>
	/// SP回復状態を付与する
	/// </summary>
	public CharacterStatusSpPartyRegen SetupSimpleSpRegen(SpHealData healData, AttackTable.HitData hit)
	{
		var status = GetStatus(Refer.Status.PartySPRegen) as CharacterStatusSpPartyRegen;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusSpPartyRegen>();
		} else if (CalculateSPHealValue(healData, hit) < status.CalculateSPHealValue()) {
			// レコードよりも微量なら更新しない
			return status;
		}
		status.SimpleSetup(this, healData, hit);
		return status;
	}

	public CharacterStatusOrchestraBuff SetupOrchestraBuff(AttackTable.HitData hit, bool partyFlag = true)
	{
		var status = GetStatus(Refer.Status.OrchestraBuff) as CharacterStatusOrchestraBuff;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusOrchestraBuff>();
		}
		status.Setup(this, hit, partyFlag);
		return status;
	}

	public CharacterStatusResurrection SetupResurrection(AttackTable.HitData hit)
	{
		// 偽物は蘇生無効
		var player = this as Player;
		// Players flagged IsEnemyPuppet never receive resurrection, and the caller gets null.
		if (player != null && player.IsEnemyPuppet) {
			return null;
		}

		var status = GetStatus(Refer.Status.Resurrection) as CharacterStatusResurrection;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusResurrection>();
		}
		status.Setup(this, hit);

		return status;
	}

	/// <summary>
	/// Registers a status in its id slot. It returns null for a status whose id falls outside
	/// statusList, and returns a null input unchanged.
	/// </summary>
	public virtual CharacterStatus AddStatus(CharacterStatus status)
	{
		if (status == null) {
			return status;
		}

		if (status.statusId >= statusList.Length) {
			// An out-of-range status is torn down with PreDestroy and then Destroy, so no orphaned
			// component stays on the GameObject.
			status.PreDestroy();
			Destroy(status);
			return null;
		}

		// Called on every add, before the slot is filled.
		status.OnStartStatusOnce();			// 状態異常開始時の起動を1回だけ処理したい処理

		// 元々持っていないならフラグを追加
		if (statusAilments != null && stageEnemyData != null) {
			// The ailment-resistance update happens only on the first add to an empty slot, and
			// only when both statusAilments and stageEnemyData exist. Replacing an occupied slot
			// skips it.
			if (statusList[status.statusId] == null) {
				statusAilments.UpdateAilmentRegist(status.statusId);
			}
		}

		// Any previous entry is overwritten here and not destroyed, so the caller must deal with
		// the old component itself.
		statusList[status.statusId] = status;

		// The quest event controller is notified only when the InGameManager singleton is valid
		// and has a controller.
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.QuestTypeEventController != null) {
			Singleton<InGameManager>.I.QuestTypeEventController.OnAddStatus(this, status);
		}

		return status;
	}

	// 禁術
	public CharacterStatusRuleNoSkill SetupRuleNoSkill(AttackTable.HitData hit, bool hostFlag = true)
	{
		// Every rule setup below follows the same shape: reuse the existing component or add one,
		// then always call SetupRule with hostFlag.
		var status = GetStatus(Refer.Status.RuleNoSkill) as CharacterStatusRuleNoSkill;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusRuleNoSkill>();
		}
		status.SetupRule(this, hit, hostFlag);
		return status;
	}
	// 禁獣
	public CharacterStatusRuleNoRolling SetupRuleNoRolling(AttackTable.HitData hit, bool hostFlag = true)
	{
		var status = GetStatus(Refer.Status.RuleNoRolling) as CharacterStatusRuleNoRolling;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusRuleNoRolling>();
		}
		status.SetupRule(this, hit, hostFlag);
		return status;
	}
	// 禁速
	public CharacterStatusRuleNoRun SetupRuleNoRun(AttackTable.HitData hit, bool hostFlag = true)
	{
		var status = GetStatus(Refer.Status.RuleNoRun) as CharacterStatusRuleNoRun;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusRuleNoRun>();
		}
		status.SetupRule(this, hit, hostFlag);
		return status;
	}

	// 禁拒
	public CharacterStatusRuleNoChange SetupRuleNoChange(AttackTable.HitData hit, bool hostFlag = true)
	{
		var status = GetStatus(Refer.Status.RuleNoChange) as CharacterStatusRuleNoChange;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusRuleNoChange>();
		}
		status.SetupRule(this, hit, hostFlag);
		return status;
	}

	// 力説
	public CharacterStatusRuleUseSkill SetupRuleUseSkill(AttackTable.HitData hit, bool hostFlag = true)
	{
		var status = GetStatus(Refer.Status.RuleUseSkill) as CharacterStatusRuleUseSkill;
		if (null == status) {
			status = gameObject.AddComponent<CharacterStatusRuleUseSkill>();
		}
		status.SetupRule(this, hit, hostFlag);
		return status;
	}
	// 拘獣
	public CharacterStatusRuleUseRolling SetupRuleUseRolling(AttackTable.HitData hit, bool hostFlag = true)
	{
		var status = GetStatus(Refer.Status.RuleUseRolling) as CharacterStatusRuleUseRolling;
		if (null == status) {
			status = gameObject.AddComponent<CharacterStatusRuleUseRolling>();
		}
		status.SetupRule(this, hit, hostFlag);
		return status;
	}
	// 熱速
	public CharacterStatusRuleUseRun SetupRuleUseRun(AttackTable.HitData hit, bool hostFlag = true)
	{
		var status = GetStatus(Refer.Status.RuleUseRun) as CharacterStatusRuleUseRun;
		if (null == status) {
			status = gameObject.AddComponent<CharacterStatusRuleUseRun>();
		}
		status.SetupRule(this, hit, hostFlag);
		return status;
	}
	// 拒熱
	public CharacterStatusRuleUseChange SetupRuleUseChange(AttackTable.HitData hit, bool hostFlag = true)
	{
		var status = GetStatus(Refer.Status.RuleUseChange) as CharacterStatusRuleUseChange;
		if (null == status) {
			status = gameObject.AddComponent<CharacterStatusRuleUseChange>();
		}
		status.SetupRule(this, hit, hostFlag);
		return status;
	}

	// 誤真
	public CharacterStatusRuleAnswerTrue SetupRuleAnswerTrue(AttackTable.HitData hit, bool hostFlag = true)
	{
		var status = GetStatus(Refer.Status.RuleAnswerTrue) as CharacterStatusRuleAnswerTrue;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusRuleAnswerTrue>();
		}
		status.SetupRule(this, hit, hostFlag);
		return status;
	}

	// 誤偽
	public CharacterStatusRuleAnswerFalse SetupRuleAnswerFalse(AttackTable.HitData hit, bool hostFlag = true)
	{
		var status = GetStatus(Refer.Status.RuleAnswerFalse) as CharacterStatusRuleAnswerFalse;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusRuleAnswerFalse>();
		}
		status.SetupRule(this, hit, hostFlag);
		return status;
	}

	/// <summary>
	/// プレイスエフェクト・ガス暗闇
	/// </summary>
	public CharacterStatusPlaceEffectGasBlind SetupPlaceEffectGasBlind(AttackTable.HitData hit, bool hostFlag = true)
	{
		var status = GetStatus(Refer.Status.PlaceEffectGasBlind) as CharacterStatusPlaceEffectGasBlind;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusPlaceEffectGasBlind>();
		}
		// Place-effect statuses are set up through SetupDerivation rather than Setup, and they
		// refresh on every call.
		status.SetupDerivation(this, hit, hostFlag);
		return status;
	}

	// プレイスエフェクト・ガス継続ダメージ
	public CharacterStatusPlaceEffectGasDamage SetupPlaceEffectGasDamage(AttackTable.HitData hit, bool hostFlag = true)
	{
		var status = GetStatus(Refer.Status.PlaceEffectGasDamage) as CharacterStatusPlaceEffectGasDamage;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusPlaceEffectGasDamage>();
		}
		status.SetupDerivation(this, hit, hostFlag);
		return status;
	}

	// 投影体・周回型
	private CharacterStatusShadowCloneRound SetupShadowCloneRound(AttackTable.HitData hit)
	{
		// A found status is refreshed only if its statusId really is ShadowCloneRound. Otherwise
		// the caller gets null.
		var status = GetStatus(Refer.Status.ShadowCloneRound) as CharacterStatusShadowCloneRound;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusShadowCloneRound>();
			status.Setup(this, hit);
		} else if (status.statusId == (int)Refer.Status.ShadowCloneRound) {
			status.Setup(this, hit);
		} else {
			status = null;
		}
		return status;
	}
	/// <summary>
	/// The RoundBullet status is returned through the ShadowCloneRound return type. It follows the
	/// same create, refresh-or-null rule as SetupShadowCloneRound.
	/// </summary>
	private CharacterStatusShadowCloneRound SetupRoundBullet(AttackTable.HitData hit)
	{
		var status = GetStatus(Refer.Status.RoundBullet) as CharacterStatusRoundBullet;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusRoundBullet>();
			status.Setup(this, hit);
		} else if (status.statusId == (int)Refer.Status.RoundBullet) {
			status.Setup(this, hit);
		} else {
			status = null;
		}
		return status;
	}

	// 投影体・追跡型
	private CharacterStatusShadowCloneChase SetupShadowCloneChase(AttackTable.HitData hit)
	{
		// Same create, refresh-or-null rule as the round type, applied to the ShadowCloneChase
		// slot.
		var status = GetStatus(Refer.Status.ShadowCloneChase) as CharacterStatusShadowCloneChase;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusShadowCloneChase>();
			status.Setup(this, hit);
		} else if (status.statusId == (int)Refer.Status.ShadowCloneChase) {
			status.Setup(this, hit);
		} else {
			status = null;
		}
		return status;
	}

	// ステータス補正バリア
	public CharacterStatusStatusBarrier SetupStatusBarrier(AttackTable.HitData hit, bool partyFlag = true)
	{
		var status = GetStatus(Refer.Status.StatusBarrier) as CharacterStatusStatusBarrier;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusStatusBarrier>();
		}
		status.Setup(this, hit, partyFlag);
		return status;
	}

	// ステータス減少補助
	public CharacterStatusStatusDownBarrier SetupStatusDownBarrier(AttackTable.HitData hit, bool partyFlag = true)
	{
		var status = GetStatus(Refer.Status.StatusDownBarrier) as CharacterStatusStatusDownBarrier;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusStatusDownBarrier>();
		}
		status.Setup(this, hit, partyFlag);
		return status;
	}

	public CharacterStatus SetupMentalUpsage(AttackTable.HitData hit)
	{
		// Held as the base CharacterStatus, so any status in the MentalUpsage slot is refreshed
		// through the base Setup.
		var status = GetStatus(Refer.Status.MentalUpsage);

		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusMentalUpsage>();
		}
		status.Setup(this, hit);
		return status;
	}

	public CharacterStatus SetupComboChargeAccelerator(AttackTable.HitData hit)
	{
		// センスのあるキャラだけ生成
		if (!IsStyleJob()) {
			return null;
		}

		var isNew = false;

		// The accelerator lives inside the MentalUpsage status. isNew tells it whether that status
		// was created by this call.
		CharacterStatus commonstatus = GetStatus(Refer.Status.MentalUpsage);

		if (commonstatus == null) {
			// SetupMentalUpsage already runs Setup, so SetupComboChargeAccelerator then works on a
			// freshly initialised status.
			commonstatus = SetupMentalUpsage(hit);
			isNew = true;
		}

		if (commonstatus != null) {
			var status = commonstatus as CharacterStatusMentalUpsage;

			if (status != null) {
				status.SetupComboChargeAccelerator(this, hit, isNew);
			}
		}
		return commonstatus;
	}

	private CharacterStatusShieldGuard SetupShieldGuard(AttackTable.HitData hit, StageObject attacker)
	{
		var status = GetStatus(Refer.Status.ShieldGuard) as CharacterStatusShieldGuard;

		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusShieldGuard>();
		}
		// Shield guard refreshes on every call, with the latest attacker passed in.
		status.Setup(this, hit, attacker);
		return status;
	}

	/// <summary>
	/// Shared setup for attack-inside-field statuses. The skill id is set before Setup on both the
	/// create and the overwrite paths.
	/// </summary>
	private T SetupAttackInsideField<T>(Refer.Status statusId, AttackTable.HitData hit, int skillId, bool isOverwrite = true)
		where T : CharacterStatusAttackInsideField
	{
		var status = GetStatus(statusId) as T;
		if (status == null) {
			status = gameObject.AddComponent<T>();
			status.SetSkillId(skillId);
			status.Setup(this, hit);
		}
		// 強制上書き
		else if (isOverwrite) {
			// With isOverwrite set, a status found in the slot is refreshed only when its id
			// matches, and otherwise null is returned. With isOverwrite false, the existing status
			// is returned unchanged.
			if (status.statusId == (int)statusId) {
				status.SetSkillId(skillId);
				status.Setup(this, hit);
			} else {
				status = null;
			}
		}
		return status;
	}

	public CharacterStatusMultiBuff SetupMultiBuff(AttackTable.HitData hit, int skillId, float upRate)
	{
		var status = GetStatus(Refer.Status.MultiBuff) as CharacterStatusMultiBuff;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusMultiBuff>();
		}

		// Skill id and upRate are passed to Setup on every call, so the latest multi buff replaces
		// the earlier values.
		status.Setup(this, hit, skillId, upRate);
		return status;
	}

	/// <summary>
	/// 魔族リジェネ専用
	/// </summary>
	public CharacterStatusMonsterRegen SetupMonsterRegen(HealData healData, AttackTable.HitData hit)
	{
		var status = GetStatus(Refer.Status.MonsterRegen) as CharacterStatusMonsterRegen;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusMonsterRegen>();
		}
		// Monster regen refreshes on every call, unlike the party regen methods, which keep a
		// stronger existing value.
		status.Setup(this, healData, hit);
		return status;
	}

	/// <summary>
	/// カウントダウン死亡
	/// </summary>
	public CharacterStatusCountdownDeath SetupCountdownDeath(AttackTable.HitData hit)
	{
		// Countdown death is set up only on creation, so a repeat hit cannot restart the
		// countdown.
		var status = GetStatus(Refer.Status.CountdownDeath) as CharacterStatusCountdownDeath;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusCountdownDeath>();
			status.Setup(this, hit);
		}
		return status;
	}

	/// <summary>
	/// 極体滅
	/// </summary>
	public CharacterStatusExtremeKnockDown SetupExtremeKnockDown(AttackTable.HitData hit, StageObject attacker)
	{
		// Set up only on creation, so later hits return the running status unchanged.
		var status = GetStatus(Refer.Status.ExtremeKnockDown) as CharacterStatusExtremeKnockDown;
		if (status == null) {
			status = gameObject.AddComponent<CharacterStatusExtremeKnockDown>();
			status.Setup(this, hit, attacker);
		}
		return status;
	}
	#endregion

	#region "ReactionToSkill"
	/// <summary>
	/// Sets bValidMentalConcentaration to true when the mental concentration status goes away. This
	/// applies only to Player instances that are standalone or original.
	/// </summary>
	private void ResetMentalConcentration(Refer.Status statusId)
	{
		var player = this as Player;
		if (player != null) {
			if (player.IsStandalone || player.IsOriginal) {
				if (statusId == Refer.Status.MentalConcentration) {
					player.bValidMentalConcentaration = true;
				}
			}
		}
	}
	#endregion

	#region Status Management

	/// <summary>ルール系ステータスを削除する。</summary>
	public void RemoveRuleStatus()
	{
		// Each rule status is ended if present, and RemoveStatus then clears its slot and destroys
		// the component. RemoveStatus returns early for empty slots, so absent ids cost nothing.
		foreach (var status in CharacterStatusRule.ruleStatuses) {
			var cs = GetStatus(status) as CharacterStatusRule;
			if (null != cs) {
				cs.End();
			}

			RemoveStatus(status);
		}
	}

	public void RemovePlaceEffectStatus()
	{
		// Same end-then-remove sequence as RemoveRuleStatus, applied to each place-effect status
		// id.
		foreach (var status in CharacterStatusPlaceEffect.DerivationType) {
			var cs = GetStatus(status) as CharacterStatusPlaceEffect;
			if (null != cs) {
				cs.End();
			}

			RemoveStatus(status);
		}
	}

	/// <summary>ステータスを削除する。</summary>
	/// <param name="status">状態</param>
	public virtual void RemoveStatus(CharacterStatus status)
	{
		if (status == null) {
			return;
		}
		var id = status.statusId;
		// The slot is cleared only when it holds this exact instance, so a stale reference cannot
		// remove a newer status with the same id. This overload does not destroy the component.
		if (id >= statusList.Length || statusList[id] == null)
			return;

		if (statusList[id] == status) {
			ResetMentalConcentration((Refer.Status)id);
			statusList[id] = null;

			if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.QuestTypeEventController != null) {
				Singleton<InGameManager>.I.QuestTypeEventController.OnRemoveStatus(this, (Refer.Status)id);
			}
		}
	}

	/// <summary>ステータスを削除する。</summary>
	/// <param name="statusId">ステータスID</param>
	public void RemoveStatus(Refer.Status statusId)
	{
		// Ids beyond statusList and empty slots are ignored, so calling this for an absent status
		// is harmless.
		if ((int)statusId >= statusList.Length)
			return;

		if (statusList[(int)statusId] == null)
			return;

		// The mental concentration reset happens before the component is destroyed.
		ResetMentalConcentration(statusId);

		var status = statusList[(int)statusId];
		if (status != null) {
			// PreDestroy runs before Destroy so the status can finish its own teardown.
			status.PreDestroy();
			Destroy(status);
		}

		statusList[(int)statusId] = null;

		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.QuestTypeEventController != null) {
			Singleton<InGameManager>.I.QuestTypeEventController.OnRemoveStatus(this, statusId);
		}
	}

	/// <summary>全てのステータスを削除する。</summary>
	public void RemoveStatusAll()
	{
		// Walks ids 0 to 289. Any id at or beyond statusList.Length returns early inside
		// RemoveStatus.
		for (int i = 0; i < 290; ++i) {
			RemoveStatus((Refer.Status)i);
		}
	}

	/// <summary>
	/// ステータスを解除できるかどうか
	/// </summary>
	/// <param name="status">状態</param>
	/// <returns>true: 解除可能 false:解除不可</returns>
	public bool CanRemoveStatus(CharacterStatus status)
	{
		if (status == null) {
			return false;
		}

		// Every registered checker must allow the removal, so a single false vetoes it. With no
		// checkers registered, any non-null status can be removed.
		var endoff = Util.Size(CanRemoveStatusList);
		for (var i = 0; i < endoff; ++i) {
			if (!CanRemoveStatusList[i].CanRemoveStatus(status)) {
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// パッシブスキルを解除できるかどうか
	/// </summary>
	/// <param name="chara">キャラクター</param>
	/// <returns>true: 解除可能 false:解除不可</returns>
	public bool CanRemovePassiveSkill(Character chara)
	{
		// Uses the same veto rule as CanRemoveStatus: one refusing checker blocks the removal, and
		// an empty list allows it.
		var endoff = Util.Size(CanRemovePassiveSkillList);
		for (var i = 0; i < endoff; ++i) {
			if (!CanRemovePassiveSkillList[i].CanRemovePassiveSkill(chara)) {
				return false;
			}
		}

		return true;
	}
	#endregion
}
