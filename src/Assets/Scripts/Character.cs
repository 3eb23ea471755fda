/*
 * Applies incoming hits and status effects to a Character and records the result counters. Damage
 * runs barrier and revenge checks, then element damage cut, the base damage, and post-hit
 * reactions. Status filters a StatusData, forwards it to coop peers, and lets only the original or
 * standalone copy call EvaluateStatusData. EvaluateStatusData snapshots current ailments,
 * accumulates ailment and debuff gains, and applies whatever triggers, falling back to the
 * status's own effect. It then decides on knockback or a return to idle. Both paths read and write
 * the same status set through GetStatus, RemoveStatus and statusAilments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;

public partial class Character : StageObject
{
	/**
	 * ダメージ計算
	 */
	public void ApplyRollOverDamage(DamageData damageData, int damageValue, int elementDamageValue, Refer.ElementType element, Vector3 attackerPosition)
	{
		// A dead character gets no hit effect, no HP change, no quest event and no second death
		// update.
		if (IsDead())
		{
			return;
		}
		if (damageData != null)
		{
			Vector3 position = GetCenterPosition();
			CharacterStatus status = GetStatus(Refer.Status.ChargeAndGuardStand);
			if (status != null)
			{
				position += Vector3.up * 0.2f * -1;
			}
			// The hit effect needs a DamageData; with null, HP is still reduced below but nothing
			// is played.
			damageData.PlayHitEffect(damageValue, elementDamageValue, GetCenterPosition(), attackerPosition, myTransform, element, true, PopDamageEffectInfo());
		}
		// Base and element damage are applied together, e.g. 120 + 30 removes 150 HP; the same sum
		// is reported to the quest event controller.
		DecreaseHpAndShowHpBar(damageValue + elementDamageValue, 3f, damageData);
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.QuestTypeEventController != null)
		{
			Singleton<InGameManager>.I.QuestTypeEventController.OnCharacterDamaged(this, damageData, damageValue + elementDamageValue);
		}
		// AnyRollOverDamageProcess runs before UpdateDie, so the death check sees HP after this
		// damage.
		AnyRollOverDamageProcess();
		UpdateDie(damageData);
	}

	/// <summary>
	/// A just guard counts as a guard but not as damage, a plain guard counts as both, and a parry
	/// adds to DamageNum only if it is also a guard. Result totals change only for a
	/// user-controlled, user-team character while the stage is in the Playing state.
	/// </summary>
	private void UpdateDamageStatistics(DamageData damage, int damageValue)
	{
		if (damage.IsGuard || damage.IsJustGurd)
		{
			GuardNum++;
		}
		if (!damage.IsJustGurd && !damage.IsParry)
		{
			DamageNum++;
			if (Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.StateContext != null && Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying && InGameDefines.IsUserTeam(TeamID) && Singleton<InGameManager>.IsValid() && controller != null && controller.IsUser() && IsEnableReflectedResultValue())
			{
				Singleton<InGameManager>.I.result.TotalDamageNum++;
				Singleton<InGameManager>.I.result.TotalDamageAmount += damageValue;
				// Slip damage adds to TotalDamageNum and TotalDamageAmount but not to
				// TotalAttackedDamageNum.
				if (!damage.IsSlipDamage)
				{
					Singleton<InGameManager>.I.result.TotalAttackedDamageNum++;
				}
				// A hit from a placement object is not counted when the avoid-gimmick flag is set.
				if (damage.Attacker is PlacementObject && !m_isSuccessAvoidGimmick)
				{
					Singleton<InGameManager>.I.result.TotalDamageNumFromPlacementObject++;
				}
			}
		}
	}

	/// <summary>
	/// Overrides return false to keep this character's damage and deaths out of the result totals.
	/// </summary>
	protected virtual bool IsEnableReflectedResultValue()
	{
		return true;
	}

	/// <summary>
	/// User and summon-player controllers add to TotalDeadNum, and friend AI and network
	/// controllers add to TotalHelperDeadNum. Any other controller adds nothing.
	/// </summary>
	private void UpdateDeathStatistics()
	{
		if (InGameDefines.IsUserTeam(TeamID) && Singleton<InGameManager>.IsValid() && IsDead() && IsEnableReflectedResultValue() && controller != null)
		{
			if (controller.IsUser())
			{
				Singleton<InGameManager>.I.result.TotalDeadNum++;
			}
			else if (controller.GetType() == typeof(FriendAIController) || controller is NetworkController)
			{
				Singleton<InGameManager>.I.result.TotalHelperDeadNum++;
			}
			else if (controller.GetType() == typeof(SummonPlayerAIController))
			{
				Singleton<InGameManager>.I.result.TotalDeadNum++;
			}
		}
	}

	/// <summary>
	/// Returns true, meaning the status is dropped at stage clear, for attack ids missing from
	/// AttackTable and for every hit effect except the two listed.
	/// </summary>
	private bool IgnoreStatusWithStageClear(StatusData status)
	{
		if (!AttackTable.Datas.ContainsKey(status.AttackId))
		{
			return true;
		}
		// HitId must be a valid index into hitDatas; only the attack id is checked above.
		AttackTable.HitData hitData = AttackTable.Datas[status.AttackId].hitDatas[status.HitId];
		switch (hitData.effect)
		{
		case 161:
		case 157:
			return false;
		default:
			return true;
		}
	}

	/**
	 * ステータス
	 */

	public virtual void Status(StatusData status)
	{
		// ステージクリア時は一部のデバフを無視
		if (Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateStageClear && IgnoreStatusWithStageClear(status))
		{
			return;
		}
		// While time stop is active, no new status is accepted or forwarded to peers.
		if (IsStatusActive(Refer.Status.TimeStop))
		{
			return;
		}
		CharacterStatus characterStatus = GetStatus((Refer.Status)status.StatusId);
		// A locked status of the same id cannot be reapplied or changed.
		if (characterStatus != null && characterStatus.IsLock)
		{
			return;
		}
		// Once bValidMentalConcentaration is false, status 0x4E is dropped. On the original or
		// standalone copy it is cleared when status 0xD2 arrives.
		if (!bValidMentalConcentaration && status.StatusId == 0x4E)
		{
			return;
		}

		if (IsStandalone || IsOriginal)
		{
			if (status.StatusId == 0xD2)
			{
				bValidMentalConcentaration = false;
			}
		}

		// The shield result is written into the StatusData itself, so it goes into the coop packet
		// and is read again in EvaluateStatusData.
		if (IsBadStatusBlockByShield())
		{
			status.IsBadStatusBlock = true;
		}

		// 状態異常にかかるかどうかの判定
		// 一般の特殊行動 + 超必殺かどうか
		if (statusAilments != null)
		{
			// The super armor flags are set before the packet is built, so peers receive this
			// side's values.
			status.IsDuringSuperArmor = IsDuringSuperArmorAction();
			if (GetStatus(Refer.Status.DamageBarrierLongRange) != null && status.IsLongRange)
			{
				status.IsDuringSuperArmor = true;
			}
		}

		// Puppets never resend. Originals and standalone copies broadcast to everyone, and mirrors
		// send only to the host.
		if (CoopManager.IsSynchronize && !IsPuppet)
		{
			Coop_Model_Status coopPacket = new Coop_Model_Status(status);
			coopPacket.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			if (IsOriginal || IsStandalone)
			{
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Status>(coopPacket, true);
			}
			else if (IsMirror)
			{
				Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_Status>(coopPacket, true);
			}
		}

		// Only the original or standalone copy evaluates the status; a mirror just forwards it.
		if (IsOriginal || IsStandalone)
		{
			EvaluateStatusData(status);
		}
	}

	/// <summary>
	/// The base version does nothing and leaves immediateStatusValid true, so the fallback
	/// SetupStatus in EvaluateStatusData stays allowed.
	/// </summary>
	protected virtual void SetBadStatusBlock(StatusData status, ref bool immediateStatusValid)
	{}

	/// <summary>
	/// Gains are added to statusAilments first, then each ailment whose threshold is met is
	/// applied. If nothing is applied, the status's own effect is set up. Knockback and idling come
	/// last.
	/// </summary>
	protected virtual void EvaluateStatusData(StatusData status)
	{
		// A character bound only by a catch ignores all status evaluation.
		if (IsBindOnlyCatch)
		{
			return;
		}

		bool immediateStatusValid = true;

		SetBadStatusBlock(status, ref immediateStatusValid);

		bool existFreeze = false;
		bool existStun = false;
		bool existSleep = false;
		bool existStickiness = false;
		bool existPoison = false;
		bool existSuperiorPoison = false;
		// The existing ailments are recorded before any removal. Any new status breaks an existing
		// sleep, and existSleep stops sleep from being reapplied in this same call.
		if (GetStatus(Refer.Status.Sleep) != null)
		{
			BreakSleep();
			existSleep = true;
		}
		if (GetStatus(Refer.Status.Freeze) != null)
		{
			existFreeze = true;
		}
		if (GetStatus(Refer.Status.Stun) != null)
		{
			existStun = true;
		}
		if (GetStatus(Refer.Status.Stickiness) != null)
		{
			existStickiness = true;
		}
		if (GetStatus(Refer.Status.Poison) != null)
		{
			existPoison = true;
		}
		if (GetStatus(Refer.Status.SuperiorPoison) != null)
		{
			existSuperiorPoison = true;
		}

		// 状態異常は解除される：凍結、スタン
		RemoveStatus(Refer.Status.Freeze);
		// Freeze and stun are removed on every evaluation. existFreeze and existStun still block a
		// fresh freeze or faint in this call, so a hit that clears them does not reapply them at
		// once.
		RemoveStatus(Refer.Status.Stun);

		bool isAilmentsSetuped = false;

		bool isBadStatusBlock = false;
		// This condition-based block is separate from status.IsBadStatusBlock, which comes from
		// the shield. The shield flag skips all gains below. This flag still allows knockback gain
		// but skips ailments and later limits SetupStatus to statuses IsBlockedBadStatus allows.
		if (statusAilmentCondtions != null && statusAilmentCondtions.IsBadStatusBlock(this))
		{
			isBadStatusBlock = true;
		}

		if (statusAilments != null && !status.IsBadStatusBlock)
		{
			// IsBreakNoDamage cancels super armor for this status, so knockback and faint gain
			// still apply.
			bool isActiveSuperArmorAction = status.IsDuringSuperArmor && !status.IsBreakNoDamage;

			// Knockback gain is not added while the character is already down.
			if (isActiveSuperArmorAction == false && this.StateContext.CurrentState.GetID() != (int) Character.StateID.Down)
			{
				statusAilments.AddKnockBackGain(this, status);
			}

			if (!isBadStatusBlock)
			{
				if (isActiveSuperArmorAction == false)
				{
					statusAilments.AddFaintGain(this, status);
				}

				statusAilments.AddStatusGain(this, status);

				bool isFromHit = status.IsFromHitData;
				int value = 0;
				// The DebuffAllStatusDown value goes to every ailment threshold check. A negative
				// value sets isDebuffStatusDown for each SetupAilementsStatus call.
				CharacterStatus characterStatus1 = GetStatus(Refer.Status.DebuffAllStatusDown);
				if (characterStatus1 != null)
				{
					var statusDebuffAllStatusDown = characterStatus1 as CharacterStatusDebuffAllStatusDown;
					if (statusDebuffAllStatusDown != null)
					{
						value = statusDebuffAllStatusDown.GetValue();
					}
				}
				bool isDebuffStatusDown = value < 0;

				if (statusAilments.IsSlow(value))
				{
					// Each ailment follows the same pattern: its force-hit flag selects the
					// enchant attack and hit ids and forces isFromHit to true, otherwise isFromHit
					// comes from the status.
					SetupAilementsStatus(status, status.IsSlowForceHit, status.IsSlowForceHit ? true : isFromHit, isDebuffStatusDown);
					isAilmentsSetuped = true;
				}
				// Poison and superior poison block each other only through what existed before
				// this call. If neither existed, both can be applied here.
				if (!existSuperiorPoison && statusAilments.IsPoison(value))
				{
					SetupAilementsStatus(status, status.IsPoisonForceHit, status.IsPoisonForceHit ? true : isFromHit, isDebuffStatusDown);
					isAilmentsSetuped = true;
				}
				if (!existPoison && statusAilments.IsSuperiorPoison(value))
				{
					SetupAilementsStatus(status, status.IsSuperiorPoisonForceHit, status.IsSuperiorPoisonForceHit ? true : isFromHit, isDebuffStatusDown);
					isAilmentsSetuped = true;
				}
				if (statusAilments.IsDark(value))
				{
					SetupAilementsStatus(status, status.IsDarkForceHit, status.IsDarkForceHit ? true : isFromHit, isDebuffStatusDown);
					isAilmentsSetuped = true;
				}
				if (statusAilments.IsFlame(value))
				{
					SetupAilementsStatus(status, status.IsFlameForceHit, status.IsFlameForceHit ? true : isFromHit, isDebuffStatusDown);
					isAilmentsSetuped = true;
				}
				if (statusAilments.IsSuperiorFlame(value))
				{
					SetupAilementsStatus(status, status.IsSuperiorFlameForceHit, status.IsSuperiorFlameForceHit ? true : isFromHit, isDebuffStatusDown);
					isAilmentsSetuped = true;
				}
				if (statusAilments.IsConfusion(value))
				{
					SetupAilementsStatus(status, status.IsConfusionForceHit, status.IsConfusionForceHit ? true : isFromHit, isDebuffStatusDown);
					isAilmentsSetuped = true;
				}
				if (statusAilments.IsShock(value))
				{
					SetupAilementsStatus(status, status.IsShockForceHit, status.IsShockForceHit ? true : isFromHit, isDebuffStatusDown);
					isAilmentsSetuped = true;

					if (controller != null)
					{
						// Ailments that stop action also force the controller to idle so it drops
						// its current command.
						controller.OnForceCharacterToIdle();
					}
				}
				if (statusAilments.IsDevilFreeze(value))
				{
					SetupAilementsStatus(status, status.IsDevilFreezeForceHit, status.IsDevilFreezeForceHit ? true : isFromHit, isDebuffStatusDown);
					isAilmentsSetuped = true;

					if (controller != null)
					{
						controller.OnForceCharacterToIdle();
					}
				}
				// A normal freeze is skipped while DevilFreeze is present or when a freeze existed
				// before this evaluation.
				if (GetStatus(Refer.Status.DevilFreeze) == null && statusAilments.IsFreeze(value) && !existFreeze)
				{
					SetupAilementsStatus(status, status.IsFreezeForceHit, status.IsFreezeForceHit ? true : isFromHit, isDebuffStatusDown);
					isAilmentsSetuped = true;

					if (controller != null)
					{
						controller.OnForceCharacterToIdle();
					}
				}
				if (statusAilments.IsSleep(value))
				{
					// Sleep is not reapplied when one existed, but superior sleep below has no
					// such check.
					if (!existSleep)
					{
						SetupAilementsStatus(status, status.IsSleepForceHit, status.IsSleepForceHit ? true : isFromHit, isDebuffStatusDown);
						isAilmentsSetuped = true;

						if (controller != null)
						{
							controller.OnForceCharacterToIdle();
						}
					}
				}
				if (statusAilments.IsSuperiorSleep(value))
				{
					SetupAilementsStatus(status, status.IsSuperiorSleepForceHit, status.IsSuperiorSleepForceHit ? true : isFromHit, isDebuffStatusDown);
					isAilmentsSetuped = true;

					if (controller != null)
					{
						controller.OnForceCharacterToIdle();
					}
				}

				// Faint uses the status's own attack and hit ids with no enchant choice and passes
				// true where other ailments pass false. It is skipped if a stun existed before
				// this call.
				if (CanFaint() && statusAilments.IsFaint())
				{
					if (!existStun)
					{
						SetupStatusFromAilments(status.Attacker, status.AttackId, status.HitId, true, isFromHit);
						isAilmentsSetuped = true;

						if (controller != null)
						{
							controller.OnForceCharacterToIdle();
						}
					}
				}
				if (statusAilments.IsStickiness(value))
				{
					if (!existStickiness)
					{
						SetupAilementsStatus(status, status.IsStickinessForceHit, status.IsStickinessForceHit ? true : isFromHit, isDebuffStatusDown);
						isAilmentsSetuped = true;

						if (controller != null)
						{
							controller.OnForceCharacterToIdle();
						}
					}
				}
				if (statusAilments.IsSpPoison(value))
				{
					SetupAilementsStatus(status, status.IsSpPoisonForceHit, status.IsSpPoisonForceHit ? true : isFromHit, isDebuffStatusDown);
					isAilmentsSetuped = true;
				}
				if (statusAilments.IsChocoCovered(value))
				{
					SetupAilementsStatus(status, status.IsChocolateForceHit, status.IsChocolateForceHit ? true : isFromHit, isDebuffStatusDown);
					isAilmentsSetuped = true;
				}
				if (statusAilments.IsInfect(value))
				{
					SetupAilementsStatus(status, status.IsInfectForceHit, status.IsInfectForceHit ? true : isFromHit, isDebuffStatusDown);
					isAilmentsSetuped = true;
				}
				if (statusAilments.IsDontMove(value))
				{
					SetupAilementsStatus(status, status.IsDontMoveForceHit, status.IsDontMoveForceHit ? true : isFromHit, isDebuffStatusDown);
					isAilmentsSetuped = true;
				}
				if (statusAilments.IsLockOn(value))
				{
					SetupAilementsStatus(status, status.IsLockOnForceHit, status.IsLockOnForceHit ? true : isFromHit, isDebuffStatusDown);
					isAilmentsSetuped = true;
				}
				if (statusAilments.IsDominant(value))
				{
					SetupAilementsStatus(status, status.IsDominantHit, status.IsDominantHit ? true : isFromHit, isDebuffStatusDown);
					isAilmentsSetuped = true;
				}
			}
		}

		// Debuff gains are added even when status.IsBadStatusBlock skipped the ailments above;
		// only IsDownStatusBlock stops them.
		if (statusAilments != null)
		{
			if (!IsDownStatusBlock)
			{
				statusAilments.AddDebuffStatusGain(this, status);

				// |= keeps a true result from the ailments above.
				isAilmentsSetuped |= ActuateDebuff(status, status.IsFromHitData);
			}
		}

		// The status's own effect is applied only when no ailment or debuff triggered and no
		// override of SetBadStatusBlock cleared immediateStatusValid.
		if (!isAilmentsSetuped)
		{
			if (immediateStatusValid)
			{
				if (isBadStatusBlock)
				{
                    if (!IsBlockedBadStatus((Refer.Status) status.StatusId))
					{
						SetupStatus(status.Attacker, status.ActionUpRate, status.AttackId, status.HitId, status.IsBadStatusBlock, status.SkillId);
					}
				}
				else
				{
					SetupStatus(status.Attacker, status.ActionUpRate, status.AttackId, status.HitId, status.IsBadStatusBlock, status.SkillId);
				}
			}
		}

		CharacterState knockbackStatus = null;
		// Knockback needs both permission, through IsBreakNoDamage or CanKnockBack, and a status
		// that asks for it.
		if (status.IsBreakNoDamage || CanKnockBack())
		{
			if (status.IsStatusKnockBack == true)
			{
				knockbackStatus = KnockBack(status, status.AttackerPosition);
			}
		}
		// Time stop always forces idle. Otherwise a moving character is stopped when no knockback
		// state was entered and the status is not status-only.
		if (IsStatusActive(Refer.Status.TimeStop))
		{
			Idle();
		}
		else
		{
			if (knockbackStatus == null && !status.IsStatusOnly)
			{
				var stateID = (Character.StateID)this.StateContext.CurrentState.GetID();
				switch (stateID)
				{
				case Character.StateID.Move:
					Idle();
					break;
				}
			}
		}
	}

	/// <summary>
	/// アフィニティに基づいたデバフ処理を実行する.
	/// </summary>
	/// <returns>デバフ効果が発動したか</returns>
	private bool ActuateDebuff(StatusData status, bool isFromHit)
	{
		bool isAilmentsSetuped = false;
		if (statusAilments.IsSprDown())
		{
			SetupDebuffStatus(status, status.IsDebuffSprDownForceHit, status.IsDebuffSprDownForceHit ? true : isFromHit);
			isAilmentsSetuped = true;
		}

		if (statusAilments.IsParamDown())
		{
			SetupDebuffStatus(status, status.IsDebuffParamDownForceHit, status.IsDebuffParamDownForceHit ? true : isFromHit);
			isAilmentsSetuped = true;
		}

		if (statusAilments.IsHealEnhanceBlock())
		{
			SetupDebuffStatus(status, status.IsDebuffHealEnhanceBlockForceHit, status.IsDebuffHealEnhanceBlockForceHit ? true : isFromHit);
			isAilmentsSetuped = true;
		}
		if (!Singleton<InGameManager>.I.IsEnemy(this))
			return isAilmentsSetuped;
		if (statusAilments.IsAtkDown())
		{
			SetupDebuffStatus(status, status.IsDebuffAtkDownForceHit, status.IsDebuffAtkDownForceHit ? true : isFromHit);
			isAilmentsSetuped = true;
		}

		if (statusAilments.IsDefDown())
		{
			SetupDebuffStatus(status, status.IsDebuffDefDownForceHit, status.IsDebuffDefDownForceHit ? true : isFromHit);
			isAilmentsSetuped = true;
		}

		if (statusAilments.IsAllElementDown())
		{
			SetupDebuffStatus(status, status.IsDebuffAllElementDownForceHit, status.IsDebuffAllElementDownForceHit ? true : isFromHit);
			isAilmentsSetuped = true;
		}

		if (statusAilments.IsAllStatusDown())
		{
			SetupDebuffStatus(status, status.IsDebuffAllStatusDownForceHit, status.IsDebuffAllStatusDownForceHit ? true : isFromHit);
			isAilmentsSetuped = true;
		}

		if (statusAilments.IsWeakBlockDown())
		{
			SetupDebuffStatus(status, status.IsDebuffWeakBlockDownForceHit, status.IsDebuffWeakBlockDownForceHit ? true : isFromHit);
			isAilmentsSetuped = true;
		}
		return isAilmentsSetuped;
	}

	/// <summary>
	/// The enchant ids are used only when isEnchant is set and the status carries an attack
	/// enchant; otherwise the status's own attack and hit ids are used.
	/// </summary>
	protected void SetupAilementsStatus(StatusData status, bool isEnchant, bool isFromHit, bool isDebuffStatusDown = false)
	{
		if (isEnchant && status.IsAttackEnchant())
		{
			SetupStatusFromAilments(status.Attacker, status.EnchantAttackId, status.EnchantHitId, false, isFromHit, isDebuffStatusDown);
		}
		else
		{
			SetupStatusFromAilments(status.Attacker, status.AttackId, status.HitId, false, isFromHit, isDebuffStatusDown);
		}
	}

	/// <summary>
	/// Same choice as SetupAilementsStatus but based on the debuff enchant ids, and
	/// isDebuffStatusDown is never passed.
	/// </summary>
	protected void SetupDebuffStatus(StatusData status, bool isEnchant, bool isFromHit)
	{
		if (isEnchant && status.IsDebuffAttackEnchant())
		{
			SetupStatusFromAilments(status.Attacker, status.DebuffEnchantAttackId, status.DebuffEnchantHitId, false, isFromHit);
		}
		else
		{
			SetupStatusFromAilments(status.Attacker, status.AttackId, status.HitId, false, isFromHit);
		}
	}

	public override int Damage(DamageData damage)
	{
		// Stays 0 unless a damage barrier adds a cut rate through SetBarrier; it is added to the
		// element cut rate further down.
		float barrierDamageCutValue = 0.0f;

		CharacterStatusMultiBuff characterStatusMultiBuff = null;
		CharacterStatus multiBuffStatus = GetStatus(Refer.Status.MultiBuff);
		if (multiBuffStatus != null)
		{
			characterStatusMultiBuff = multiBuffStatus as CharacterStatusMultiBuff;
		}

		int originalDamage = damage.DamageValue;

		// Slip and absolute damage skip every barrier, redirect and damage callback, but still get
		// the element cut and the base damage.
		if (!damage.IsSlipDamage && !damage.IsAbsoluteDamage)
		{
			if (!m_isSuccessAvoidGimmick)
			{
				// バリアの発動判定＆ダメージカット判定
				bool isBarrier = false;
				CharacterStatusRevengeBarrier buffRevengeBarrier = null;
				if (multiBuffStatus != null)
				{
					buffRevengeBarrier = characterStatusMultiBuff.GetStatus(Refer.Status.RevengeBarrier) as CharacterStatusRevengeBarrier;
				}
				CharacterStatusRaceRevengeBarrier raceRevengeBarrier = GetStatus(Refer.Status.RaceRevengeBarrier) as CharacterStatusRaceRevengeBarrier;
				CharacterStatusRevengeBarrier revengeBarrier = GetStatus(Refer.Status.RevengeBarrier) as CharacterStatusRevengeBarrier;
				// The first match wins: multi-buff revenge barrier, race revenge barrier (only if
				// IsReact), then revenge barrier. Revenge barriers need an attacker. Damage
				// barriers are checked only if none of these matched and the hit is neither a just
				// guard nor a parry.
				if (null != buffRevengeBarrier &&
				    null != damage.Attacker)
				{
					buffRevengeBarrier.OnDamage(damage);
					isBarrier = true;
				}
				else if (null != raceRevengeBarrier && null != damage.Attacker
						 && raceRevengeBarrier.IsReact(damage))
				{
					raceRevengeBarrier.OnDamage(damage);
					isBarrier = true;
				}
				else if (null != revengeBarrier &&
						 null != damage.Attacker)
				{
					revengeBarrier.OnDamage(damage);
					isBarrier = true;
				}
				else if (!damage.IsJustGurd && !damage.IsParry)
				{
					bool isMarked = false;
					// Every barrier status present in RELATED_BARRIER_STATUSES is applied, and
					// each may set isBarrier or add to the cut rate. Skill barriers are tried only
					// when none of these is present.
					for (int i = 0, length = RELATED_BARRIER_STATUSES.Length; i < length; i++)
					{
						CharacterStatusDamageBarrierBase statusDamageBarrier = GetStatus(RELATED_BARRIER_STATUSES[i]) as CharacterStatusDamageBarrierBase;
						if (statusDamageBarrier == null) continue;
						SetBarrier(statusDamageBarrier, damage, ref isBarrier, ref barrierDamageCutValue);
						isMarked = true;
					}
					if (!isMarked)
					{
						for (int i = 0, length = RELATED_BARRIER_SKILL_STATUSES.Length; i < length; i++)
						{
							CharacterStatusDamageBarrierBase statusDamageBarrier = GetStatus(RELATED_BARRIER_SKILL_STATUSES[i]) as CharacterStatusDamageBarrierBase;
							if (statusDamageBarrier == null) continue;
							SetBarrier(statusDamageBarrier, damage, ref isBarrier, ref barrierDamageCutValue);
						}
					}
					// Fixed damage that a barrier reduced but did not zero is put back, e.g. 500
					// cut to 250 becomes 500 again, while 0 stays 0.
					if(damage.IsFixDamage && damage.DamageValue > 0)
					{
						damage.DamageValue = originalDamage;
					}
					// These redirects run only when no barrier took the hit. Only the first
					// scapegoat receives the damage.
					if (!isBarrier)
					{
						// 召喚獣
						CharacterStatus summonStatus = GetStatus(Refer.Status.SummonsMonster);
						if (null != summonStatus)
						{
							summonStatus.OnDamage(damage);
						}
						// 受け流し
						CharacterStatus chargeStatus = GetStatus(Refer.Status.ChargeAndGuardStand);
						if (null != chargeStatus)
						{
							chargeStatus.OnDamage(damage);
						}
						// ペット防御
						if (!Util.Empty(ScapeGoats))
						{
                            ScapeGoats[0].OnDamage(damage);
						}
					}
				}
				// A full barrier zeroes both damage parts before base.Damage, so the hit still
				// goes through but deals nothing.
				if (isBarrier)
				{
					damage.IsBarrier = true;
					damage.DamageValue = 0;
					damage.ElementDamageValue = 0;
				}
				else
				{
					// Damage callback statuses are looked up by their real status id and see only
					// hits that no barrier stopped.
					for (int i = 0; i < DAMAGE_CALLBACK_STATUS.Length; i++)
					{
						CharacterStatus callbackStatus = GetStatusByRealStatusId(DAMAGE_CALLBACK_STATUS[i]);
						if (callbackStatus != null)
						{
							callbackStatus.OnDamage(damage);
						}
					}
				}
			}
		}

		OnForceKnockDownDamageReaction(damage);

		// Element damage is reduced by the capped total cut rate, e.g. 200 element damage with
		// rate 0.3 loses Ftoi(60) and becomes 140. Base damage is not touched here.
		float rate = barrierDamageCutValue + GetElementDamageCutRateWithoutBarrier(damage);
		rate = ApplyElementDamageCutRateLimit(rate);
		if (damage.ElementDamageValue > 0 && rate > 0)
		{
			damage.ElementDamageValue -= Util.Ftoi(damage.ElementDamageValue * rate);
		}

		int ret = base.Damage(damage);

		// A hit that kills skips the damage flag, the monster advice and OnDamageReaction.
		if (IsDead())
		{
			return ret;
		}

		// StartCoroutine needs an active object. Each hit starts its own 0.3-second reset, so the
		// first pending reset clears isDamage even if a later hit came in between.
		if (this.gameObject.activeInHierarchy)
		{
			isDamage = true;
			StartCoroutine("ResetDamageFlag");
		}

		var attacker = damage.Attacker as Character;

		if (attacker != null)
		{
			if (IsMyChara())
			{
				// When this is the local player's character, the attacking character gets advice
				// about being hurt by this skill id.
				attacker.UpdateMonsterAdvice(MonsterAdvice.ConditionCategory.PlayerHurtByMonsterSkill, damage.SkillId.ToString());
			}

			// A zero-damage hit from the local player's character triggers this character's
			// no-damage advice.
			if (ret == 0 && attacker.IsMyChara())
			{
				UpdateMonsterAdvice(MonsterAdvice.ConditionCategory.MonsterNoDamage);
			}
		}

		OnDamageReaction(damage);

		return ret;
	}

	/// <summary>
	/// The rate is a plain sum of all sources with no limit here; callers cap it with
	/// ApplyElementDamageCutRateLimit. damage.Element is cast to int and used as the index into the
	/// buff array.
	/// </summary>
	public float GetElementDamageCutRateWithoutBarrier(DamageData damage)
	{
		float rate = 0;

		// 耐属性軽減最終値 = 耐性付与割合 + バフ耐性付与割合 + 地形効果の耐性付与割合 + リーダースキルによる軽減割合
		CharacterStatusElementDamageCut characterStatusElementDamageCut =
			GetStatus(Refer.Status.ElementDamageCut) as CharacterStatusElementDamageCut;
		if (characterStatusElementDamageCut != null)
		{
			rate += characterStatusElementDamageCut.GetElementCutRate(damage.Element);
		}
		// バフ耐属性軽減
		var characterStatusMultiBuff = GetStatus(Refer.Status.MultiBuff) as CharacterStatusMultiBuff;
		if (characterStatusMultiBuff != null)
		{
			var characterStatusElementDamageCutMultiBuff =
				characterStatusMultiBuff.GetStatus(Refer.Status.ElementDamageCut) as CharacterStatusElementDamageCut;
			if (characterStatusElementDamageCutMultiBuff != null)
			{
				rate += characterStatusElementDamageCutMultiBuff.GetElementCutRate(damage.Element);
			}
		}

		// 地形効果
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.terrainEffectData.IsActive == true)
		{
			rate += Singleton<InGameManager>.I.terrainEffectData.GetElementCutRate(damage.Element);
		}

		// リーダースキル効果
		rate += GetLeaderSkillElementDamageCutRate(damage);

		// パッシブスキル効果
		rate += GetPassiveSkillElementDamageCutRate(damage);

		rate += BuffParams.addParam.elementDamageCutRate[(int) damage.Element];

		return rate;
	}

	public float ApplyElementDamageCutRateLimit(float elementDamageCutRate)
	{
		if (InGameDefines.IsUserTeam(TeamID))
		{
			// Only user-team characters are capped, e.g. a summed rate of 0.9 with a limit of 0.6
			// gives 0.6. Other teams keep the full sum.
			elementDamageCutRate = Mathf.Min(elementDamageCutRate, Singleton<GlobalDataManager>.I.m_Player.info.elemDmgCutRateLimit);
		}

		return elementDamageCutRate;
	}

	protected virtual void OnForceKnockDownDamageReaction(DamageData damage)
	{
	}

	protected virtual float GetLeaderSkillElementDamageCutRate(DamageData damage)
	{
		return 0f;
	}

	protected virtual float GetPassiveSkillElementDamageCutRate(DamageData damage)
	{
		return 0f;
	}

	/// <summary>
	/// Only players can block through a shield. An enabled shield counts when active, another
	/// owner's shield guard counts when its guard is active, and an ongoing parry judgment counts
	/// as the last option.
	/// </summary>
	private bool IsBadStatusBlockByShield()
	{
		bool ret = false;
		var player = this as Player;
		if (player != null)
		{
			if (player.IsShieldEnable)
			{
				ret = player.IsShieldActive();
			}
			else
			{
				if (!player.shieldGuardData.IsOwnerShield() && player.shieldGuardData.IsShieldGuardActive())
				{
					ret = player.IsShieldActive();
				}
			}
			if (!ret)
			{
				var actionParry = player.GetSpecialAction<SpecialActionParry>((int)Refer.SpecialActionType.Parry);
				if (actionParry != null)
				{
					ret = actionParry.IsJudging;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// ノックバック（吹き飛び）を行うかどうか。押し戻し・弾かれはこれとは別。
	/// </summary>
	protected virtual bool CanKnockBack()
	{
		// Super armor and the down state both stop knockback; push-back is decided elsewhere.
		if (IsDuringSuperArmorAction())
		{
			return false;
		}
		if (this.StateContext.CurrentState.GetID() == (int) Character.StateID.Down)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// ノックバック
	/// </summary>
	protected CharacterState KnockBack(StatusData status, Vector3 attackerPosition)
	{
		// Any real knockback forces a carrying character to drop what it carries, with a forced
		// idle and damage.
		var knockBackType = statusAilments.GetKnockBackType();
		// 吹き飛ばしへの切り替えであれば、運んでいても強制切り替え＆ダメージあり
		if (isCarrying() == true && knockBackType != StatusAilments.KnockBackType.None)
		{
			setCarryingLoseFoceIdele(true);
			setCarryingLoseFoceDamage(true);
			RemoveCarrying();
		}
		return KnockBack(knockBackType, status, attackerPosition);
	}

	protected CharacterState KnockBack(StatusAilments.KnockBackType type, StatusData status, Vector3 attackerPosition)
	{
		// The direction is flattened to the ground plane and normalized. If the attacker stands at
		// the same spot, Unity's Normalize gives a zero vector.
		Vector3 attackerToMeDirection = myTransform.position - attackerPosition;
		attackerToMeDirection.y = 0f;
		attackerToMeDirection.Normalize();

		switch (type)
		{
		case StatusAilments.KnockBackType.KnockBack:
			// Only the full KnockBack type is scaled by the table's knockBackSpeed; other types
			// keep a unit-length direction.
			if (AttackTable.Datas.ContainsKey(status.AttackId))
			{
				int knockBackSpeed = AttackTable.Datas[status.AttackId].hitDatas[status.HitId].knockBackSpeed;
				attackerToMeDirection *= knockBackSpeed;
			}
			break;
		}

		return KnockBack(type, attackerToMeDirection);
	}

	protected CharacterState KnockBack(StatusAilments.KnockBackType type, Vector3 velocity)
	{
		// The accumulated knockback value is cleared even when a revenge attack takes over below.
		statusAilments.ClearKnockBackValue(type);

		// An active revenge attack plays its own knockback and returns null, so the caller may
		// still fall through to the move-to-idle check.
		if (IsActiveRevengeAttack() && type != StatusAilments.KnockBackType.None)
		{
			m_revengeAttack.PlayKnockBack();
			return null;
		}

		switch (type)
		{
		case StatusAilments.KnockBackType.Pushed:
			// When IsKnockBackMove is false, the push or bend keeps playing but without
			// displacement.
			if (IsKnockBackMove())
			{
				velocity *= 1f;
			}
			else
			{
				velocity = Vector3.zero;
			}

			statusAilments.KnockBackPushed(velocity);
			break;
		case StatusAilments.KnockBackType.BendBackward:
			// Bending backward is skipped under shock or DontMove and returns null.
			if (GetStatus(Refer.Status.Shock) == null && GetStatus(Refer.Status.DontMove) == null)
			{
				if (IsKnockBackMove())
				{
					velocity *= 1f;
				}
				else
				{
					velocity = Vector3.zero;
				}

				if (controller != null)
				{
					controller.OnForceCharacterToIdle();
				}
				return DamageKnockBack(velocity);
			}

			break;
		case StatusAilments.KnockBackType.KnockBack:
			if (controller != null)
			{
				controller.OnForceCharacterToIdle();
			}
			// A blast breaks the barrier before the blast state starts.
			KnockBackBreakBarrier();
			return DamageBlast(velocity);
		}
		return null;
	}

	protected virtual bool IsKnockBackMove()
	{
		return true;
	}

	/// <summary>
	/// 気絶するか
	/// </summary>
	protected virtual bool CanFaint()
	{
		if (IsDuringSuperArmorAction())
		{
			return false;
		}
		return true;
	}

	//----インスタンスメソッド

	protected virtual bool IsDamageableState(GameObject hitObj, AttackCollision ac)
	{
		// Puppets, missing state contexts and null states are never damageable. Rolling and
		// actions flagged IsNoDamage are also immune.
		if (IsPuppet)
			return false;
		if (StateContext == null) 
			return false;
		if (this.StateContext.CurrentState == null)
			return false;

		var state = (Character.StateID)this.StateContext.CurrentState.GetID();
		CharacterStateAction stateAction;
		switch (state)
		{
		case Character.StateID.Rolling:
			return false;
		default:
			stateAction = this.StateContext.CurrentState as CharacterStateAction;
			if (stateAction != null)
			{
				if (stateAction.IsNoDamage)
				{
					return false;
				}
			}
			break;
		}
		return true;
	}

	protected virtual bool IsDamageHit(AttackCollision attackCollision)
	{
		// Sure-hit attacks skip the evasion roll; otherwise DamageData.IsHit compares the attack's
		// HitValue with this character's Agi.
		if (attackCollision.attack.IsSurehit)
			return true;
		int hitValue = attackCollision.attack.HitValue;
		return DamageData.IsHit(hitValue, this.Agi);
	}

	protected virtual bool IsDrainHit(Refer.Status s)
	{
		switch (s)
		{
		case Refer.Status.DrainMyself:
		case Refer.Status.DrainFriend:
		case Refer.Status.DrainMyself2:
		case Refer.Status.DrainFriend2:
			return true;
		}
		return false;
	}

	protected virtual bool IsDrainSpHit(Refer.Status s)
	{
		switch (s)
		{
		case     Refer.Status.DrainSpMyself:
		case Refer.Status.DrainSpFriend:
		case     Refer.Status.DrainSpMyself2:
		case Refer.Status.DrainSpFriend2:
			return true;
		}
		return false;
	}

	protected virtual bool IsDrainCpHit(Refer.Status s)
	{
		switch (s)
		{
		case     Refer.Status.DrainCpMyself:
			return true;
		}
		return false;
	}

	/// <summary>
	/// Clears isDamage 0.3 seconds after a hit; started by name from Damage.
	/// </summary>
	IEnumerator ResetDamageFlag()
	{
		yield return new WaitForSeconds(0.3f);
		isDamage = false;
	}

	/// <summary>
	/// Only DamageNum is reset; GuardNum keeps its count.
	/// </summary>
	void ResetDamageNum()
	{
		DamageNum = 0;
	}

	public virtual void ResetNonTargetingTimer()
	{}

	public bool IsActionSkill(int skillId)
	{
		return InGameUtility.IsActionSkill(skillId);
	}

	public bool IsSpecialActionSkill(int skillId)
	{
		return InGameUtility.IsSpecialAttack(skillId);
	}

	public bool IsIgnoreWeoponTypeSkill(int skillId)
	{
		if (skillId == 18 ||	//小カマエクシード
			skillId == 19 )		//大カマエクシード
		{
			return true;
		}
		return false;
	}

    /// <summary>
    /// skillId and attacker are ignored; every death goes through the parameterless Death.
    /// </summary>
    public override void Death(int skillId, StageObject attacker)
    {
        this.Death();
    }
}
