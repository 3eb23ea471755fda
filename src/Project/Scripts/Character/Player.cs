/*
 * Player behaviour outside core movement is handled here: cancelling actions, swapping the
 * character model and re-shading its toon renderers, weapon and body visibility, the revive-charge
 * (rays) gauge, clearing passive buffs, attaching special-action components, baton-touch swap
 * checks and AI rolling and positioning. Revive entries live in revivalActionCharacterList keyed
 * by slot number, and the enabled entry with the highest charge rate is the one shown on
 * raysGaugeUI. SetupAllSpecialAction adds SpecialAction components to specialActions, and
 * GetSpecialAction finds them later by ID. IsEnableAppearSkill opens a swap window in
 * batonTouchEnableWaitTime, UpdateBatonTouchEnableWaitTime counts it down, IsBatonTouchWaitEnable
 * reads it and ResetBatonTouchEnableWaitTime closes it. MoveToAimPosition keeps m_EscapeMode
 * between calls, so each choice depends on the previous one.
 */
using UnityEngine;
using static CardModel;
using System;
using System.Collections.Generic;
using System.Linq;
using ExtensionSkillDatas = CardModel.Param.ExtendData.ExtendSkill;
using ExtensionAttackDatas = CardModel.Param.ExtendData.ExtendAttack;

/// <summary>
/// キャラクター Player制御担当
/// </summary>
public partial class Player : Character
{
	/// <summary>
	/// Acts only for a user-controlled player; AI-controlled players return at once with nothing
	/// reset.
	/// </summary>
	public override void ForceCancelAction() {
		UserController uc = controller as UserController;
		if (uc == null)
			return;

		if (uc.CanControll) {
			uc.ResetPlayingSkillNormalMove();
		}

		if (IsLookTargetMove) {
			SetLookTargetMoveFlag(false);
		}
	}

	/// <summary>
	/// Writes the charge limit through the ref argument. The extend data's chargeTime list is used
	/// when it has an entry at the special attack's index; otherwise the card default is read at
	/// the enum value minus one, so a type with value 3 reads default index 2.
	/// </summary>
	private void SetupSpecialAttackExtendData(Refer.SpecialActionType specialAction, ref float specialActionLimit)
	{
		var extData = GetExtendData();
		int specialActionIdx = extData != null ? extData.GetSpecialAttackIdx((int)specialAction) : -1;
		// A null extend data gives index -1, so this short-circuits before extData is
		// dereferenced.
		if(0 <= specialActionIdx && extData.attack.chargeTime.Count > specialActionIdx)
		{
			specialActionLimit = extData.attack.chargeTime[specialActionIdx];
		}
		else
		{
			specialActionLimit = unit.Card.GetDefaultDataSpecialAttackTime((int)specialAction - 1, CurrentWeaponSubType);
		}
	}

	/// <summary>
	/// Each listed status that is currently present is ended before it is removed; absent statuses
	/// are skipped.
	/// </summary>
	public void RemoveAttackInChargeStatus() {
		for (int i = 0; i < AttackInChargeStatus.Length; i++) {
			Refer.Status status = AttackInChargeStatus[i];
			CharacterStatus effect = GetStatus(status);
			if (effect != null) {
				effect.End();
				RemoveStatus(status);
			}
		}
	}

	/// <summary>
	/// args[0] is the bool passed to ChangeModelRenderer and args[1] a percent chance. A negative
	/// rate applies the change unconditionally; otherwise a roll in 0–100 is drawn and the change
	/// applies when rate is at least the roll, so rate 30 applies on a roll of 25 but not 70, and
	/// rate 100 always applies.
	/// </summary>
	protected void ChangeModel(object[] args)
	{
		bool isChange = (bool)args[0];
		float rate = (float)args[1];
		if (rate < 0)
		{
			ChangeModelRenderer(isChange);
			return;
		}

		float dise = UnityEngine.Random.Range(0f, 100f);
		if (rate >= dise)
		{
			ChangeModelRenderer(isChange);
		}
	}

	/// <summary>
	/// Model index 1 is the changed model and 0 the normal one. The toon list is cleared before
	/// refilling so renderers of the previous model are not kept, and the default shader is
	/// reapplied to the new renderers.
	/// </summary>
	protected void ChangeModelRenderer(bool isChange) {
		int index = isChange ? 1 : 0;
		m_ModelRendererUnit.ChangeModel(index);

		toonRenderers.Clear();
		var renderers = m_ModelRendererUnit.GetCurrentMeshRenderers();
		toonRenderers.AddRange(renderers);

		InitToonRenderers();
	}

	/// <summary>
	/// Renderers are skipped when null or when GraphicsManager does not report their shared
	/// material as a toon material. Unity's renderer.materials hands back per-renderer material
	/// instances, so the shader change does not touch the shared material.
	/// </summary>
	protected void InitToonRenderers() {
		for (int i = 0; i < toonRenderers.Count; i++) {
			var renderer = toonRenderers[i];
			if (renderer == null)
				continue;

			if (Singleton<GraphicsManager>.I.IsToonRenderesMaterial(renderer.sharedMaterial) == false)
				continue;

			for (int j = 0; j < renderer.materials.Length; j++) {
				var material = renderer.materials[j];
				material.shader = GetDefaultShader();
			}
		}
	}
	/// <summary>
	/// Reads the name from the overhead label; returns null when no overhead name display exists.
	/// </summary>
	public string GetUserName()
	{
		if(null != nameOverhead)
		{
			return nameOverhead.nameLabel.text;
		}
		return null;
	}
	/// <summary>
	/// Weapon visibility is set before the body and shadow.
	/// </summary>
	public override void SetVisible(bool isVisible) {
		SetWeaponVisible(isVisible);
		SetCharacterVisible(isVisible);
	}

	private void SetCharacterVisible(bool isVisible) {
		base.SetVisible(isVisible);
		// The shadow call receives false as its second argument while a changer transformation is
		// in progress.
		SetShadowRootVisible(isVisible, !IsChangingChanger());
	}

	/// <summary>
	/// Both renderer lists are toggled, then the weapon's enable or disable hook runs.
	/// OnWeaponVisible is raised even when no weapon is equipped.
	/// </summary>
	private void SetWeaponVisible(bool isVisible) {
		if (EquipWeapon != null) {
			if (EquipWeapon.renderers != null) {
				for (int i = 0; i < Util.Size(EquipWeapon.renderers); ++i) {
					Renderer renderer = EquipWeapon.renderers[i];
					renderer.enabled = isVisible;
				}
			}
			if (EquipWeapon.renderers2 != null) {
				for (int i = 0; i < Util.Size(EquipWeapon.renderers2); ++i) {
					Renderer renderer = EquipWeapon.renderers2[i];
					renderer.enabled = isVisible;
				}
			}
			if (isVisible) {
				EquipWeapon.OnEnable();
			} else {
				EquipWeapon.OnDisable();
			}
		}
		OnWeaponVisible.Invoke(isVisible);
	}

	/// <summary>
	/// Only a dead player takes revive entries; a living one returns -1 with no change. The entry
	/// for slotNo is updated or appended, the gauge shows the best enabled entry, and when co-op
	/// sync is on and isSync is true the values are broadcast. Returns the slot of the shown entry,
	/// or -1 when none is enabled.
	/// </summary>
	public int SetActiveReviveActionCharacter(float time, float chargeTime, int slotNo, int raysCount, int limit, bool enable, int effectId, bool isSync)
	{
		if(IsAlive())
			return -1;

		// Stays true when the list is empty or has no entry for this slot, so an entry is appended
		// below.
		bool isNewAdded = true;
		int foundIdx;
		CharacterRevivalField.Param param;
		if(revivalActionCharacterList.Count > 0) {
			foundIdx = revivalActionCharacterList.FindIndex(r => r.slotNo == slotNo);
			if(foundIdx != -1) {
				// Param is a reference type (it is compared to null elsewhere), so these writes
				// change the stored entry in place.
				param = revivalActionCharacterList[foundIdx];
				param.raysChargeTime = chargeTime;
				param.limitCount = limit;
				param.currentTime = time;
				param.raysCount = raysCount;
				param.isEnabale = enable;
				isNewAdded = false;
			}
		}
		if(isNewAdded) {
			param = new CharacterRevivalField.Param();
			param.slotNo = slotNo;
			param.raysChargeTime = chargeTime;
			param.limitCount = limit;
			param.currentTime = time;
			param.raysCount = raysCount;
			param.isEnabale = enable;
			revivalActionCharacterList.Add(param);
		}
		// The shown entry may belong to a different slot than the one just updated.
		var paramToShow = GetRevivalParam();
		if(raysGaugeUI) {
			raysGaugeUI.SetRaysGaugeParam(paramToShow, effectId);
			bool isDisplay = paramToShow != null;
			raysGaugeUI.SetDisplay(isDisplay);
		}

		if(CoopManager.IsSynchronize) {
			if(isSync) {
				Coop_Model_RaysCharge model = new Coop_Model_RaysCharge();
				model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
				model.chargeTime = chargeTime;
				model.currentTime = time;
				model.limitCount = limit;
				model.raysCount = raysCount;
				model.playerId = slotNo;
				model.isEnable = enable;
				model.effectId = effectId;

				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model);
			}
		}
		return paramToShow == null ? -1 : paramToShow.slotNo;
	}

	/// <summary>
	/// Skips null and disabled entries and keeps the highest charge rate. The comparison is strict,
	/// so on a tie the earlier entry wins: rates 0.4, 0.7 (disabled) and 0.6 select the 0.6 entry.
	/// </summary>
	private CharacterRevivalField.Param GetRevivalParam()
	{
		CharacterRevivalField.Param param = null;
		for(int i = 0; i < revivalActionCharacterList.Count; i++) {
			var info = revivalActionCharacterList[i];
			if(info == null || !info.isEnabale) {
				continue;
			}
			if(param == null || param.GetChargeRate < info.GetChargeRate) {
				param = info;
			}
		}
		return param;
	}

	/// <summary>
	/// 蘇生アクションキャラを取得
	/// </summary>
	/// <returns></returns>
	public int GetActionRevivalSlotNo()
	{
		// Only the top-charged entry is tested; if it cannot revive yet, -1 is returned even when
		// another entry could.
		var param = GetRevivalParam();
		if(param != null && param.IsCanReviveAction) {
			return param.slotNo;
		}
		return -1;
	}

	/// <summary>
	/// rays搭乗キャラをリセット
	/// </summary>
	public void ResetActiveReviveActionCharacter(bool isAnimation = false)
	{
		// All entries are dropped. The gauge stays visible only when isAnimation is true, in which
		// case it plays the full-gauge animation.
		revivalActionCharacterList.Clear();
		if(raysGaugeUI != null) {
			raysGaugeUI.SetDisplay(isAnimation);
			if(isAnimation) {
				raysGaugeUI.PlayFullGauge();
			}
		}
	}

	/// <summary>
	/// rays搭乗キャラをスロット番号指定でリセット
	/// </summary>
	public void ResetActiveReviveActionCharacter(int slotNo)
	{
		// Removes just this slot's entry, then reselects what the gauge shows, passing -1 as the
		// effect ID; the gauge hides when no enabled entry remains.
		int foundIdx = revivalActionCharacterList.FindIndex(i => i.slotNo == slotNo);
		if(foundIdx != -1) {
			revivalActionCharacterList.RemoveAt(foundIdx);
		}
		var paramToShow = GetRevivalParam();
		if(raysGaugeUI != null) {
			raysGaugeUI.SetRaysGaugeParam(paramToShow, -1);
			raysGaugeUI.SetDisplay(paramToShow != null);
		}
	}

	/// <summary>
	/// rayのどんぶら効果中で☆5効果(REXのどんぶら)が有効かどうか
	/// </summary>
	/// <returns></returns>
	private bool IsInvalidKnockBackInRaysField()
	{
		PassiveSkill.RaysPowerUp powerUpParam = GetRaysPowerUpParam;
		// True only when a revival field and a rays power-up parameter both exist, the field is
		// active and the power-up sets isInvalidKnockBack.
		return (revivalField != null && powerUpParam != null) ? revivalField.IsRevivalFieldActive() && powerUpParam.isInvalidKnockBack : false;
	}

	/// <summary>
	/// 蘇生可能フラグ
	/// </summary>
	/// <param name="flag"></param>
	public void SetRevivalAble(bool flag)
	{
		// Without a revival field the flag is silently dropped.
		if(revivalField != null) {
			revivalField.IsCanRevival = flag;
		}
	}

	/// <summary>
	/// 蘇生チャージ時間のリセット
	/// </summary>
	public void ResetRevivalTime(int slotNo) 
	{
		if(revivalField != null) {
			// Resets the charge for one slot only; the second argument is passed as false.
			revivalField.ResetReviveChargeTime(slotNo, false);
		}
	}

	#region Rays
	/// <summary>
	/// レイズのゲージ表示
	/// </summary>
	public void DisplayRaysGaugeUI()
	{
		// Runs on the player whose gauge may be shown and decides whether the locally controlled
		// player should charge it.
		if(raysGaugeUI == null)
			return;

		// 編成から自キャラの取りなおし処理
		if(myPlayer != Singleton<CharacterManager>.I.myChara && Singleton<CharacterManager>.IsValid()) {
			// Re-reads the local character so a team change is picked up.
			myPlayer = Singleton<CharacterManager>.I.myChara as Player;
		}

		// 自分は除く
		if(myPlayer == this)
			return;

		// The gauge is already showing for the local player, so nothing changes.
		if(myPlayer == revivalPlayer && raysGaugeUI.IsDisplay)
			return;

		// プレイしているキャラがレイズ以外の武器か死んでる時とゲージ表示中は処理しない
		if(myPlayer == null || myPlayer.GetWeaponType() != (int)Refer.WeaponType.Rod ||
			!myPlayer.IsAlive() || !(myPlayer.controller as UserController)) {
			if(raysGaugeUI.IsDisplay)
				raysGaugeUI.SetDisplay(false);
			return;
		}

		// ゲージを表示しているキャラの表示リセット
		if(revivalPlayer != null) {
			// Drops the previous charger's entry from this gauge before the local player takes
			// over.
			ResetActiveReviveActionCharacter(revivalPlayer.PlayerSlotNo);
		}

		// 表示するキャラを変える
		revivalPlayer = myPlayer;
		// The local player's revival field is created lazily and started if it is not already
		// active.
		if(myPlayer.RevivalField == null) {
			myPlayer.CreateRivivalField();
		}

		if(myPlayer.RevivalField != null && !myPlayer.RevivalField.IsRevivalFieldActive()) {
			myPlayer.RevivalField.FieldStart();
		}

	}

	/// <summary>
	///  レイズゲージを画面から消す
	/// </summary>
	public void VanishUIGauge()
	{
		// Hides the gauge only while this player's GameObject is inactive in the hierarchy and the
		// gauge reports it may vanish.
		if(raysGaugeUI == null || !raysGaugeUI.IsDisplay)
			return;

		// 生存しているキャラがいる場合はキャンセル
		if(base.gameObject.activeInHierarchy) {
			return;
		}

		if(raysGaugeUI.IsEnableVanish()) {
			raysGaugeUI.SetDisplay(false);
		}
	}
	#endregion

	#region PassiveSkill

	/// <summary>
	/// スキルクリア
	/// </summary>
	/// <param name="type"></param>
	public override void RemovePassiveSkill(int type) {
		// StageClear clears every group; each other type clears only its own group, so TakeDamage
		// resets just the on-damage buff stack. CharacterSwitching also zeroes killCount, and the
		// overflow-HP passive is reset only on StageClear.
		bool isClearAll = type == (int)PassiveSkill.ClearType.StageClear;
		if(isClearAll || type == (int)PassiveSkill.ClearType.CharacterSwitching) {
			if(IsGainBuffValid()) {
				OnKillBuff.ClearStack();
			}
			killCount = 0;
		}
		if(isClearAll || type == (int)PassiveSkill.ClearType.TakeDamage) {
			if(IsOnDamageBuffValid()) {
				OnDamageBuff.ClearStack();
			}
		}
		if(isClearAll || type == (int)PassiveSkill.ClearType.Extend) {
			if(IsOnActionSkillBuffValid()) {
				OnActionSkillBuff.ClearStack();
			}
			if(IsOnActionHpConditionAndUseSkillBuffValid()) {
				OnActionHpConditionAndUseSkillBuff.ClearStack(this);
			}
		}
		if(isClearAll || type == (int)PassiveSkill.ClearType.Hit) {
			if(this.psAttackHitParam != null) {
				psAttackHitParam.ClearAttackHit();
			}
		}
		if(isClearAll || type == (int)PassiveSkill.ClearType.NormalChain) {
			if(normalAtkChainDamageUp != null) {
				normalAtkChainDamageUp.ResetChain();
			}
			if(skillAtkChainDamageUp != null) {
				skillAtkChainDamageUp.ResetChain();
			}
		}
		if(isClearAll || type == (int)PassiveSkill.ClearType.SwitchWeapone) {
			if(SkillDamageUpDashTime != null) {
				SkillDamageUpDashTime.Reset();
			}
		}
		if(isClearAll) {
			if(OverFlowHp.HasPassiveOverflow()) {
				OverFlowHp.OnResetPassive();
			}
		}
	}


	/// <summary>
	/// スキルによるバフ効果をクリアします
	/// </summary>
	private void ClearPassiveSkillBuff()
	{
		if(IsGainBuffValid()) {
			OnKillBuff.ClearStack();
		}
		if(IsOnDamageBuffValid()) {
			OnDamageBuff.ClearStack();
		}
		if(IsOnActionSkillBuffValid()) {
			OnActionSkillBuff.ClearStack();
		}
		if(IsOnActionHpConditionAndUseSkillBuffValid()) {
			OnActionHpConditionAndUseSkillBuff.ClearStack(this);
		}
		if(psAttackHitParam != null) {
			psAttackHitParam.ClearAttackHit();
		}
		if(SkillDamageUpDashTime != null) {
			SkillDamageUpDashTime.Reset();
		}
		if(m_timerUpParam != null) {
			m_timerUpParam.ResetTimer(this);
		}
	}

	#endregion

	/// <summary>
	/// 自分自身のキャラが、myCharaかチェックし、trueなら自分が送ったパケットを無視する
	/// (UpdateTargetがmyCharaのNPCをキャラ操作権限が与えられているクライアントだけ操作する)
	/// </summary>
	public override bool IsMyChara() {
		// Returns false when the character manager is not available.
		if (!Singleton<CharacterManager>.IsValid())
			return false;
		return this == CharacterManager.I.myChara;
	}
	public override CharacterStatusStealth SetupStealth(AttackTable.HitData hit)
	{
		// Any active forced-target component is ended before the stealth status is set up.
		EndForceTargetComponent();

		return base.SetupStealth(hit);
	}

	public override CharacterStatusForceTarget SetupForceTarget(AttackTable.HitData hit)
	{
		// Ends the current forced-target component so a new one does not run alongside it.
		EndForceTargetComponent();

		return base.SetupForceTarget(hit);
	}
	
	public override bool IsHighHateTarget(Character chara)
	{
		// A valid forced-target component that names this character overrides the base hate check.
		if (forceTargetComponent != null && forceTargetComponent.IsValid && forceTargetComponent.IsTarget(chara))
			return true;

		return base.IsHighHateTarget(chara);
	}

	public ActionSkillStatus GetActionSkillStatusSlot(int slotNo)
	{
		// The array index is not range-checked; an out-of-range slot throws.
		return actionSkillStatusSlot[slotNo];
	}
	
	public ActionSkillStatus GetNextActionSkillStatus(int slotNo)
	{
		// Any status other than Normal toggles back to Normal, so only two states alternate here.
		if(actionSkillStatusSlot[slotNo] == ActionSkillStatus.Normal) {
			return ActionSkillStatus.Changed;
		} else {
			return ActionSkillStatus.Normal;
		}
	}

	public void ChangeActionSkillStatus(int slotNo)
	{
		actionSkillStatusSlot[slotNo] = GetNextActionSkillStatus(slotNo);
	}

	public void ChangeActionSkillStatus(int slotNo, ActionSkillStatus nextStatus)
	{
		// Sets the status directly, skipping the toggle rule.
		actionSkillStatusSlot[slotNo] = nextStatus;
	}

	public bool CanAttachSpecialAction(Refer.SpecialActionType type)
	{
		// None needs no permission and always counts as attachable.
		if (type == Refer.SpecialActionType.None)
			return true;

		return CanSpecialAttack(type);
	}

	/// <summary>
	/// Attaches special actions listed in the extend data, then a gauge skill, the advanced-lancer
	/// guard field and shift attacks as the card allows. Types not matched by the switch are
	/// ignored, and each attach can yield nothing when CanSpecialAttack refuses the type.
	/// </summary>
	public void SetupAllSpecialAction()
	{
        var extData = GetExtendData();
        if(extData != null) {
            var skillExtData = extData.skill;
            for(int i = 0; i < skillExtData.specialAttackType.Count; i++) {
                Refer.SpecialActionType specialAction = (Refer.SpecialActionType)skillExtData.specialAttackType[i];
				switch (specialAction)
				{
					case Refer.SpecialActionType.Parry:
						SetupSpecialAction<SpecialActionParry>(specialAction);
						break;
					case Refer.SpecialActionType.ComboDerive:
						SetupSpecialAction<ComboDerive>(specialAction);
						break;
					case Refer.SpecialActionType.ShieldField:
						SetupSpecialAction<ShieldField>(specialAction);
						break;
					case Refer.SpecialActionType.MultiTargetting:
						SetupSpecialAction<MultiLockOn>(specialAction);
						break;
					case Refer.SpecialActionType.MultiSkillTargetting:
						SetupSpecialAction<MultiLockOnWithSkill>(specialAction);
						break;
					case Refer.SpecialActionType.ComboDeriveAll:
						SetupSpecialAction<ComboDeriveActionEnd>(Refer.SpecialActionType.ComboDeriveAll);
						break;
				}
            }
        }

		//gauge skill
		if (CanSpecialAttack(Refer.SpecialActionType.AccumulationSkillLoop))
		{
			SetupGaugeSkill();
		}
		else if (unit.Card.GetDefaultData(Refer.DefaultSettingOther.GaugeSkillType, CurrentWeaponSubType) == (int)eGaugeSkillType.AssaultDrive)
		{
			burstSkillGaugeController = new BurstSkillGaugeController();
			int maxVal = unit.Card.GetDefaultData(Refer.DefaultSettingOther.GaugeSkillMaxVal, CurrentWeaponSubType);
			// A negative per-card value means no setting, so the global player maximum is used.
			if (maxVal < 0)
				maxVal = Singleton<GlobalDataManager>.I.m_Player.info.gaugeSkillMaxVal;

			burstSkillGaugeController.Setup(maxVal);
		}

		// The card's start rate is a percent, so 50 sets the gauge to 0.5 of its maximum.
		if (burstSkillGaugeController != null)
		{
			//UnitInfo読んで初期値設定
			burstSkillGaugeController.SetGaugeValByRate(unit.Card.startBurstGaugeRate / 100f);
		}

		//adv job
		if (IsAdvancedLancer() && IsStyleJob() && CanSpecialAttack(Refer.SpecialActionType.JustGuard))
		{
			SetupAdvLancerGuardField();
		}

		// Shift attack is gated on ShiftAttack1 alone and added directly, bypassing
		// SetupSpecialAction; the one component holds skills for all four shift slots.
		if (CanSpecialAttack(Refer.SpecialActionType.ShiftAttack1))
		{
			ShiftAttack shiftAttack = gameObject.AddComponent<ShiftAttack>();
			shiftAttack.Setup(this);
			specialActions.Add(shiftAttack);

			ShiftAttack.SkillInfo[] skillInfos = new ShiftAttack.SkillInfo[]
			{
			new ShiftAttack.SkillInfo(GetSpecialAttackSkillIdFromType(Refer.SpecialActionType.ShiftAttack1), Refer.SpecialActionType.ShiftAttack1),
			new ShiftAttack.SkillInfo(GetSpecialAttackSkillIdFromType(Refer.SpecialActionType.ShiftAttack2), Refer.SpecialActionType.ShiftAttack2),
			new ShiftAttack.SkillInfo(GetSpecialAttackSkillIdFromType(Refer.SpecialActionType.ShiftAttack3), Refer.SpecialActionType.ShiftAttack3),
			new ShiftAttack.SkillInfo(GetSpecialAttackSkillIdFromType(Refer.SpecialActionType.ShiftAttack4), Refer.SpecialActionType.ShiftAttack4)
			};
			shiftAttack.SetSkillInfo(skillInfos);
		}
	}

	/// <summary>
	/// Adds the component, lets it bind to this player and registers it for lookup; returns null
	/// without adding anything when the type is not allowed.
	/// </summary>
	public T SetupSpecialAction<T>(Refer.SpecialActionType type) where T : SpecialAction
	{
		T action = null;
		if (CanAttachSpecialAction(type))
		{
			action = gameObject.AddComponent<T>();
			action.Setup(this);
			specialActions.Add(action);
		}
		return action;
	}

	public override SpecialAction GetSpecialAction(Refer.SpecialActionType type)
	{
		// Linear search returning the first match by ID; null slots, including destroyed Unity
		// components, are skipped.
		for (int i = 0; i < specialActions.Count; i++)
		{
			if(specialActions[i] != null && specialActions[i].GetID() == (int)type)
				return specialActions[i];
		}
		return null;
	}

	/// <summary>
	/// Returns null both when no action has the ID and when the found action is not of type T.
	/// </summary>
	public T GetSpecialAction<T>(int id) where T : SpecialAction
	{
		SpecialAction action = GetSpecialAction((Refer.SpecialActionType)id);
		if (action != null)
			return action as T;
		return null;
	}

	public void SetPlayingSpecialAction(bool enable)
	{
		// Only a user controller tracks this flag; other controllers ignore the call.
		UserController user = controller as UserController;
		if (user != null)
			user.isPlayingSpecialAction = enable;
	}

	#region GaugeSkill

	/// <summary>
	/// Builds the burst gauge and its loop-finish action: start and finish skill IDs, the triggers
	/// that fire the finish, the gauge maximum and a time limit extended by passives.
	/// </summary>
	private void SetupGaugeSkill()
	{
		burstSkillGaugeController = new BurstSkillGaugeController();

		//burst
		GaugeLoopFinish burstAction = SetupSpecialAction<GaugeLoopFinish>(Refer.SpecialActionType.AccumulationSkillLoop);
		int startId = GetSpecialAttackSkillIdFromType(Refer.SpecialActionType.AccumulationSkillLoop);
		int finishId = GetSpecialAttackSkillIdFromType(Refer.SpecialActionType.AccumulationSkillFinish);
		GaugeLoopFinish.TriggerType triggerType = GaugeLoopFinish.TriggerType.Charge;
		int triggerTypeRaw = unit.Card.GetDefaultData(Refer.DefaultSettingOther.GaugeSkillTriggerType, CurrentWeaponSubType);
		// Out-of-range raw values leave the default Charge trigger in place.
		if (triggerTypeRaw >= 0 && triggerTypeRaw < (int)GaugeLoopFinish.TriggerType.Max)
		{
			triggerType = (GaugeLoopFinish.TriggerType)triggerTypeRaw;
		}

		// Every trigger type begins with the max-charge skill as its first entry; only
		// ChargeOrPursuitDerive adds more.
		List<GaugeLoopFinish.TriggerInfo> triggerInfoList = new List<GaugeLoopFinish.TriggerInfo>(2);
		switch(triggerType)
		{
			default:
			case GaugeLoopFinish.TriggerType.Charge: {
				int chargeSkillId = GetSpecialAttackSkillIdFromType(GetMaxChargeType());
				triggerInfoList.Add(new GaugeLoopFinish.TriggerInfo(GaugeLoopFinish.TriggerSkillCategory.Charge, chargeSkillId));
				break;
			}
			case GaugeLoopFinish.TriggerType.ChargeOrPursuitDerive: {
				int chargeSkillId = GetSpecialAttackSkillIdFromType(GetMaxChargeType());
				triggerInfoList.Add(new GaugeLoopFinish.TriggerInfo(GaugeLoopFinish.TriggerSkillCategory.Charge, chargeSkillId));

				var playSkillIds = GetPlayableSpecialActionSkillIds(GaugeLoopFinish.PursuitDeriveTriggerList);
				if(playSkillIds != null) {
					for(int i = 0; i < playSkillIds.Count; i++) {
						var skillId = playSkillIds[i];
						// Only positive skill IDs become action-derive triggers.
						if(skillId > 0 && playSkillIds.Contains(skillId)) {
							triggerInfoList.Add(new GaugeLoopFinish.TriggerInfo(GaugeLoopFinish.TriggerSkillCategory.ActionDerive, skillId));
						}
					}
				}
				break;
			}
			case GaugeLoopFinish.TriggerType.ChargeOrNormalDerive: {
				int chargeSkillId = GetSpecialAttackSkillIdFromType(GetMaxChargeType());
				triggerInfoList.Add(new GaugeLoopFinish.TriggerInfo(GaugeLoopFinish.TriggerSkillCategory.Charge, chargeSkillId));
				// 未対応
				break;
			}
		}
		burstAction.SetSkillId(startId, finishId, triggerInfoList);


		int maxVal = unit.Card.GetDefaultData(Refer.DefaultSettingOther.GaugeSkillMaxVal, CurrentWeaponSubType);
		if (maxVal < 0)
			maxVal = Singleton<GlobalDataManager>.I.m_Player.info.gaugeSkillMaxVal;

		// A negative card value falls back to the global gauge time.
		float limitTime = unit.Card.GetDefaultData(Refer.DefaultSettingOther.GaugeSkillTime, CurrentWeaponSubType);
		if (limitTime < 0)
			limitTime = Singleton<GlobalDataManager>.I.m_Player.info.gaugeSkillTime;

		//burst drive extension
		var burstInfo = GetBurstDriveExtensionTime();
		// Applies only when the card's weapon type matches the passive. A ratio multiplies, so 10
		// s at 1.5 becomes 15 s; otherwise the value is added, so 10 s plus 3 becomes 13 s.
		if (burstInfo != null && unit.Card.WeaponType == burstInfo.WeaponType)
		{
			if (burstInfo.IsRatio)
				limitTime *= burstInfo.Value;
			else
				limitTime += burstInfo.Value;
		}

		int finishBulletId = unit.Card.GetDefaultData(Refer.DefaultSettingOther.GaugeSkillFinishBurstBulletId, CurrentWeaponSubType);
		burstAction.SetParam(burstSkillGaugeController, maxVal, limitTime, finishBulletId, triggerType);

	}

	/// <summary>
	/// The first passive skill carrying an extension wins; later ones are ignored.
	/// </summary>
	private PassiveSkill.BurstTimeExtendInfo GetBurstDriveExtensionTime()
	{
		for (int i = 0; i < PassiveSkills.Count; i++)
		{
			PassiveSkill.BurstTimeExtendInfo burstInfo = PassiveSkills[i].BurstDriveExtensionTime;
			if (burstInfo != null)
				return burstInfo;
		}
		return null;
	}

	#endregion GaugeSkill


	#region Adv

	private void SetupAdvLancerGuardField()
	{
		// Builds a level-2 guard field with its radius from global advanced-job data and this
		// order ID.
		int orderId = 14;
		PassiveSkill.GuardField guardParam = new PassiveSkill.GuardField();
		guardParam.rad = Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.algGuardRad;
		guardParam.orderId = orderId;
		guardParam.shieldEffectId = AdvLancerGuardShieldLv2EffectId;
		guardParam.shieldFieldEffectId = AdvLancerGuardShieldFieldEffectId;
		SetupGuardField(guardParam, ShieldLevel.LV2);
	}
	#endregion Adv

	public override Refer.SpecialActionType GetAdvJobBurstFirstAction()
	{
		// Only style jobs open a burst with the max-charge action; others get None.
		if (IsStyleJob())
			return GetMaxChargeType();

		return Refer.SpecialActionType.None;
	}

	/// <summary>
	/// 変更スキルならチャージが可能かの判定
	/// </summary>
	/// <param name="slotNo"></param>
	/// <returns></returns>
	public bool IsChargeChangeActionSkill(int slotNo)
	{
		// Requires the slot to be in a changed state and its first skill data entry to allow
		// charging while changed.
		return IsChangeActionSkill(slotNo) && actionSkillDatas[slotNo, 0].IsChangeSkillCharge();
	}

	/// <summary>
	/// スキル状態切り替えしているか
	/// </summary>
	/// <param name="slotNo"></param>
	/// <returns></returns>
	public bool IsChangeActionSkill(int slotNo)
	{
		Player.ActionSkillStatus status = GetActionSkillStatusSlot(slotNo);
		return status != Player.ActionSkillStatus.Normal;
	}
	
	/// <summary>
	/// Checks each currently effective status-rate condition in turn; effects stack, so once a gain
	/// is zeroed it stays zero.
	/// </summary>
	protected override void SetBadStatusBlock(StatusData status, ref bool immediateStatusValid)
	{
		if(0 < passiveSkillStatusRateConditions.Count())
		{
			for(int i = 0; i < passiveSkillStatusRateConditions.Count; ++i)
			{
				PassiveSkillStatusRateCondition prsCdt = passiveSkillStatusRateConditions[i];
				if(!prsCdt.IsEffective(this))
				{
					continue;
				}

				// A stun block removes faint buildup from this hit.
				if(prsCdt.IsBlockBadStatus((int)Refer.Status.Stun))
			    {
				    status.FaintGain = 0;
			    }

		        // The hit's abnormal type is mapped to a status so it can be compared with the
		        // block list.
		        Refer.Status bssStatus = AbnormalStateToStatus(status.AbnormalStatus.Type);
			    if (prsCdt.IsBlockBadStatus((int)bssStatus))
				{
					// AbnormalStateToStatusは状態異常がbitで与えられるため、int変換
				    status.AbnormalStatus.GainValue = 0;
			    }
				// Blocking the hit's own status prevents its immediate application through the ref
				// flag.
				if (prsCdt.IsBlockBadStatus((int)status.StatusId))
				{
					immediateStatusValid = false;
				}

			}
		}

	}

	#region BatonTouch
	/// <summary>
	/// Checks recast, bad status, binding, SP, entry state and life, then picks the condition
	/// target: 1 is this player, 2 the local character and 5 the local character's current target.
	/// Other values leave the target null and fail. On success the swap window opens for the
	/// skill's wait time, or the default when that is not positive.
	/// </summary>
	public bool IsEnableAppearSkill()
	{
		if(batonTouchSkill == null || batonTouchRecastTimer > 0f || HaveBadStatus())
			return false;

		// 行動不能の場合は交代できない
		if(IsBindOnlyCatch) {
			return false;
		}

		// SPが必要スキルの場合はチェックする
		if(IsNeedSpSkill(batonTouchSkill.skillId) && !HasSkillSp(batonTouchSkill.skillId))
			return false;

		// 入場関連では原則交代しない
		if(IsReturning || IsAppearing || !IsAlive())
			return false;

		// 発動対象が自分なら自分自身のチェック
		Character targetChara = null;
		if(batonTouchSkill.batonTouchTarget == 1) {
			targetChara = this;
		} else {
			// 自キャラとチェックする
			Player myChara = CharacterManager.I.myChara as Player;
			// A partner-based swap needs a living local character other than this player.
			if(myChara == null || !myChara.IsAlive() || this == myChara)
				return false;

			// 自分が入場中でも交代しない
			if(myChara.IsReturning || myChara.IsAppearing)
				return false;

			// 対象が相方ならそのままチェック
			if(batonTouchSkill.batonTouchTarget == 2) {
				targetChara = myChara;
			}
			// 対象が相方の場合は敵を想定したチェックへ( = 5 )
			else if(batonTouchSkill.batonTouchTarget == 5) {
				targetChara = myChara.TargetObject as Character;
			}
		}

		// 条件チェックする
		bool isEnable = IsCheckBatonTouchSkillTarget(targetChara);
		if(isEnable) { // 条件が満たされたら一定時間、交代可能にする
			batonTouchEnableWaitTime = batonTouchSkill.batonTouchEnableWaitTime > 0 ? batonTouchSkill.batonTouchEnableWaitTime : defaultBatonTouchEnableWaitTime;
		}

		return isEnable;
	}

	/// <summary>
	/// 条件チェック
	/// </summary>
	/// <param name="target"></param>
	/// <returns></returns>
	private bool IsCheckBatonTouchSkillTarget(Character target)
	{
		// Condition 1 compares HP as a percent, so a value of 30 passes at HpRate 0.3 or below; 4
		// passes when the enhancement count reaches the value. Unknown types return false.
		if(target == null || batonTouchSkill == null) {
			return false;
		}

		switch(batonTouchSkill.batonTouchConditionType) {
			case 1: // HPチェックの場合は
				return target.HpRate <= batonTouchSkill.batonTouchConditionValue * 0.01f;
			case 2: // 状態異常持ちならば
				return target.HaveBadStatus();
			case 3: // デバフ持ちならば
				return target.HaveDebuffStatus();
			case 4: // 強化状態の本数からチェック
				return target.GetBasicEnhanceStatusCount() >= batonTouchSkill.batonTouchConditionValue;
		}

		return false;
	}

	/// <summary>
	/// 交代可能待ち時間更新
	/// </summary>
	public void UpdateBatonTouchEnableWaitTime()
	{
		// Outside the Playing state the window is closed outright; without a stage manager the
		// countdown still runs.
		if(StageManager.IsValid() && StageManager.I.GetStageStateId() != StageManager.StateID.Playing) {
			batonTouchEnableWaitTime = -1;
			return;
		}

		// Counts down in 3D time; the value can go below zero, which IsBatonTouchWaitEnable treats
		// as closed.
		if(batonTouchEnableWaitTime > 0) {
			batonTouchEnableWaitTime -= TimeManager.I.DeltaTime3D;
		}
	}

	/// <summary>
	///  バトンタッチ (状態異常化交代: Taxi) スキル用の判定フラグ
	///  自キャラが交代スキル発動可能かチェック
	/// </summary>
	/// <returns></returns>
	public bool IsBadStatusEnableChange()
	{
		// Applies only to the bad-status swap aimed at the partner (condition 2, target 2); a
		// success also opens the swap window through IsEnableAppearSkill.
		if(batonTouchSkill == null) {
			return false;
		}
		// 状態異常化でなければfalse
		if(batonTouchSkill.batonTouchConditionType != 2 || batonTouchSkill.batonTouchTarget != 2)
			return false;

		// 自キャラ状態のチェック
		return IsEnableAppearSkill();
	}

	/// <summary>
	/// 交代待ち時間の取得
	/// </summary>
	/// <returns></returns>
	public bool IsBatonTouchWaitEnable()
	{
		// True only during Playing with a positive remaining window.
		return StageManager.IsValid() && StageManager.I.GetStageStateId() == StageManager.StateID.Playing && batonTouchEnableWaitTime > 0;
	}

	/// <summary>
	/// 交代待ち条件を無効にする( 交代後に呼ばれる)
	/// </summary>
	public void ResetBatonTouchEnableWaitTime()
	{
		batonTouchEnableWaitTime = -1;
	}
	#endregion

	#region AI
	/// <summary>
	/// Direction is taken on the XZ plane; the roll happens only when CanRollingForAI accepts it
	/// against the threshold.
	/// </summary>
	public override void RollToTargetDirection(float threshold)
	{
		if (TargetObject == null) return;

		Vector3 dir = Util.XZ(TargetObject.myTransform.position) - Util.XZ(myTransform.position);
		if (CanRollingForAI(dir, threshold))
		{
			ForceRolling(dir);
		}
	}


	/// <summary>
	/// Unlike RollToTargetDirection, this rolls toward the leader without any threshold check.
	/// </summary>
	public override void ForceRollingToLeader()
	{
		if (controller == null) 
			return;

		Character leader = controller.GetLeaderCharacter();
		if(leader == null)
			return;

		Vector3 dir = Util.XZ(leader.myTransform.position) - Util.XZ(myTransform.position);

		ForceRolling(dir);
	}

	/// <summary>
	/// Snaps rotation to the direction, then plays the rolling skill when the action table has it,
	/// or else the card's rolling action path. The result is marked as rolling with AI thinking off
	/// for its duration.
	/// </summary>
	public override void ForceRolling(Vector3 direction)
	{
		TargetRotate = Util.LookRotation(direction);
		transform.rotation = TargetRotate;

		int skillId = GetRollingSkillId();
		CharacterStateAction action;
		if (ActionSkillTable.Datas.ContainsKey(skillId))
		{
			action = Skill(skillId, CharacterStateAction.SKILL_TYPE.NONE, 0f, 0f, true, true, true);
		}
		else
		{
			string actionName = unit.Card.GetRollingActionName(skillId);
			action = PlayActionPath(actionName, ActingActionMode.Normal, controllable:true, pcStuckAction:true);
		}
		action.IsRolling = true;
		action.isThinkingValid = false;
	}

	protected override bool IsEscapePlayableAI()
	{
		// Only playable or friend AI may evade, never the local character; the chance comes from
		// the matching AI info.
		if (!IsPlayableAI && !(controller is FriendAIController))
			return false;

		if (CharacterManager.I.myChara == this)
			return false;

		if (!IsValidRollingEscape())
			return false;

		if (!Singleton<InGameManager>.IsValid())
			return false;

		float rate = 0;
		if (controller is PlayableAIController)
		{
			PlayableAIController c = controller as PlayableAIController;
			rate = c.CurrentAIInfo.avoidRate;
		}
		else if (controller is FriendAIController)
		{
			rate = FriendAIController.friendAIInfo.avoidRate;
		}
		else
			return false;

		// A rate of 0.25 evades on roughly one call in four.
		return UnityEngine.Random.Range(0f, 1f) < rate;
	}


	/// <summary>
	/// Picks a standoff distance from the target's weak point and moves or rolls to reach it. With
	/// no target, or an unrecognised controller, it follows the leader. m_EscapeMode carries
	/// between calls: Escape forces no avoid on the next call, and None rolls again against
	/// lowHpEscRate.
	/// </summary>
	public override void MoveToAimPosition(float rollingThreshold)
	{
		if (TargetObject == null)
		{
			MoveToLeader();
			return;
		}

		float rate = 0;
		if (controller is PlayableAIController)
		{
			PlayableAIController c = controller as PlayableAIController;
			rate = c.CurrentAIInfo.lowHpEscRate;
		}
		else if (controller is FriendAIController)
		{
			rate = FriendAIController.friendAIInfo.lowHpEscRate;
		}
		else
		{
			MoveToLeader();
			return;
		}

		Vector3 wpPos = TargetObject.GetWeakPointTransform().position;
		// Direction points from the weak point toward this player, flattened to the ground plane.
		Vector3 dir = myTransform.position - wpPos;
		dir.y = 0;

		bool bAvoid = false;
		switch (m_EscapeMode)
		{
		case PlayableAIEscapeMode.None:
			bAvoid = UnityEngine.Random.Range(0f, 1f) > rate;
			break;
		case PlayableAIEscapeMode.Escape:
			bAvoid = false;
			break;
		case PlayableAIEscapeMode.NonEscape:
			bAvoid = true;
			break;
		}

		// A positive distance means holding a standoff distance; zero or less means closing in on
		// the weak point.
		float distance = GetAITargetPositionDistance(bAvoid);
		if (distance > 0)
		{
			float range = controller.GetActionableRadius(controller.GetNextSkillId()) + 
					TargetObject.GetWeakPointRadius();
			float sqrMag = dir.sqrMagnitude;
			bool bSqrMagneScr = sqrMag <= distance * distance;
			bool bTarget = sqrMag > range * range;
			bool bLongRange = distance > range;

			// A standoff beyond the skill range switches to Escape mode and moves to the point
			// that distance out from the weak point.
			if (bLongRange)
			{
				m_EscapeMode = PlayableAIEscapeMode.Escape;

				wpPos += dir.normalized * distance;
				MovePos(wpPos, true, false);
			}
			else if (bSqrMagneScr || bTarget)
			{
				m_EscapeMode = PlayableAIEscapeMode.None;
				//whidh approach the target using rolling when it has entered the range of skill.
				if (bTarget && CanRollingForAI(-dir.normalized, rollingThreshold))
				{
					RollToTargetDirection(rollingThreshold);
				}
				else
				{
					wpPos += dir.normalized * distance;
					MovePos(wpPos, true, false);
				}
			}
		}
		else
		{
			// Closing in rolls toward the target when allowed; otherwise it moves to the edge of
			// the weak-point radius.
			m_EscapeMode = PlayableAIEscapeMode.None;
			if (CanRollingForAI(-dir.normalized, rollingThreshold))
			{
				RollToTargetDirection(rollingThreshold);
			}
			else
			{
				MovePos(wpPos + dir.normalized * TargetObject.GetWeakPointRadius(), true, false);
			}
		}
	}
	#endregion AI
}
