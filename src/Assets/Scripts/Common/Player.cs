/*
 * Player-side combat rules for a character: movement and flight checks, building damage and heal
 * data, race-killer rate totals, voice playback, and the shield, guard and skill-recast logic.
 * Shield setup runs SetupShieldType and then InitializeShieldParam; SetShielding turns the guard
 * on or off, and UpdateShieldEffect and UpdateJustGurd advance it each frame. Effect visuals share
 * state through m_ShieldEffect, its cached default colours and the generate and hit timers.
 * UpdateRecastTime counts down the four skill slot timers, and UpdateCoolTime and
 * UpdateWeaponAppearance react when those timers reach zero.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Player : Character
{
	/// <summary>
	/// True while either the normal run animation or the carry-run animation for the current weapon
	/// subtype and job style is playing.
	/// </summary>
	public virtual bool IsRunPlaying()
	{
		return Motion.IsAnimationPlaying(base.animation, unit.GetRunMotion(CurrentWeaponSubType, jobStyleScene)) || Motion.IsAnimationPlaying(base.animation, unit.Card.GetCarryRunMotion(CurrentWeaponSubType, jobStyleScene));
	}

	public virtual bool IsDashPlaying()
	{
		return Motion.IsAnimationPlaying(base.animation, unit.GetDashMotion(CurrentWeaponSubType, jobStyleScene));
	}

	/// <summary>
	/// The checks run in priority order. A missing unit or carrying returns false before any buff
	/// can count. Buff flags, the override flag and an active fly status each return true. After
	/// that, the weapon type and subtype decide.
	/// </summary>
	public override bool IsFlying()
	{
		if (unit == null)
		{
			return false;
		}
		if (isCarrying())
		{
			return false;
		}
		if (BuffParams != null && BuffParams.addParam.flying)
		{
			return true;
		}
		if (isOverrideFlying)
		{
			return true;
		}
		CharacterStatusFly characterStatusFly = GetStatus(Refer.Status.FlyBuff) as CharacterStatusFly;
		if (characterStatusFly != null && characterStatusFly.IsFlying())
		{
			return true;
		}
		// RiderLance and Orb subtypes 3, 4 and 5 count as flying only while moving. Running is
		// enough on its own. Walking also counts when a user controller has finished charging.
		if ((unit.Card.WeaponType == Refer.WeaponType.RiderLance || (unit.Card.WeaponType == Refer.WeaponType.Orb && CurrentWeaponSubType == 3)) || (unit.Card.WeaponType == Refer.WeaponType.Orb && CurrentWeaponSubType == 5) || (unit.Card.WeaponType == Refer.WeaponType.Orb && CurrentWeaponSubType == 4))
		{
			bool result = IsRunning();
			UserController userController = controller as UserController;
			if (userController != null)
			{
				result |= userController.isChargeDone && IsWalking();
			}
			return result;
		}
		if (unit.Card.WeaponType == Refer.WeaponType.Orb)
		{
			// Any other Orb subtype flies only when it casts to the Bird changer subtype, whatever
			// the movement state.
			Refer.ChangerSubType changerSubType = (Refer.ChangerSubType)CurrentWeaponSubType;
			if (changerSubType == Refer.ChangerSubType.Bird)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Both conditions are needed: the object must be on the teleport layer and also be in a roll.
	/// </summary>
	public bool IsTelepo()
	{
		return base.gameObject.layer == Util.LAYER_TELEPO && IsRolling();
	}

	/// <summary>
	/// The returned data is built from this character's defence.
	/// </summary>
	protected override DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack)
	{
		DamageData damageData = ac.CreateDamageData(defence, isBackAttack);
		damageData.HitObjName = hitObj.name;
		// Outside co-op, a player in slot 4 or a plural helper takes zero damage and zero element
		// damage from any attacker that is neither a Player nor a Monster.
		if (!Singleton<CoopManager>.I.IsCoop)
		{
			if (PlayerSlotNo == 4 || Singleton<InGameManager>.I.CheckPluralHelper(PlayerSlotNo))
			{
				Player player = ac.Attacker as Player;
				Monster monster = ac.Attacker as Monster;
				if (player == null && monster == null)
				{
					damageData.DamageValue = 0;
					damageData.ElementDamageValue = 0;
				}
			}
		}
		// The barrier gets its own damage data, computed against the barrier's defence. That data
		// is separate from the returned value, so the barrier's defence never changes what the
		// character takes.
		CharacterStatusDefenceChangeDamageBarrier defenceChangeDamageBarrier = GetDefenceChangeDamageBarrier();
		if (defenceChangeDamageBarrier != null)
		{
			defenceChangeDamageBarrier.BarrierOnDamage(ac.CreateDamageData(defenceChangeDamageBarrier.Defence, isBackAttack));
		}
		return damageData;
	}

	public override HealData CreateHealData(AttackTable.HitData hit, float upRate, bool isDrawFont, int skillId, StageObject target, bool isAddActionSkillUpRate = true, bool isOverFlowHeal = false, bool isTargetOfHpOverflow = true)
	{
		// The passive heal-up rate is added to the caller's upRate, for example 0.2 + 0.1 = 0.3.
		// The flat heal-up value is passed separately.
		float healUpRate = GetHealUpRate();
		float totalHealUpRate = healUpRate + upRate;
		int healUpValue = GetHealUpValue();
		return new HealData(AttackValue, hit, this, (!isAddActionSkillUpRate) ? 0f : GetActionSkillUpRate(skillId), isDrawFont, totalHealUpRate, healUpValue, false, isOverFlowHeal, isTargetOfHpOverflow, target);
	}

	public override SpHealData CreateSpHealData(AttackTable.HitData hit, float upRate, bool isDrawFont, StageObject attacker, int skillId, bool isAddActionSkillUpRate = true)
	{
		return new SpHealData(AttackValue, hit, upRate + ((!isAddActionSkillUpRate) ? 0f : GetActionSkillUpRate(skillId)), isDrawFont, attacker, false);
	}

	public override SpDamageData CreateSpDamageData(AttackTable.HitData hit, float upRate, bool isDrawFont, Vector3 attackerPosition)
	{
		return new SpDamageData(AttackValue, hit, upRate, isDrawFont, attackerPosition);
	}

	public override BurstGaugeHealData CreateBurstGaugeHealData(AttackTable.HitData hit, float upRate, StageObject attacker, int skillId, bool isAddActionSkillUpRate = true)
	{
		return new BurstGaugeHealData(AttackValue, hit, upRate + ((!isAddActionSkillUpRate) ? 0f : GetActionSkillUpRate(skillId)), attacker);
	}

	public void PlaySE(GachaCharacterEvent.SEType type)
	{
	}

	public void OnBackLightEnable()
	{
	}

	public void OnRareryLogo()
	{
	}

	public void OnChangeTexture1()
	{
	}

	public void OnChangeTexture2()
	{
	}

	/// <summary>
	/// Scans the four skill slots and skips empty slots (negative IDs) and skills that need no SP.
	/// Returns int.MaxValue when no slot needs SP, so a caller comparing current SP against it
	/// never finds enough.
	/// </summary>
	public int GetMinNeedSPForActionSkill()
	{
		int minNeedSp = int.MaxValue;
		for (int i = 0; i < 4; i++)
		{
			int slotActionSkillId = GetSlotActionSkillId(i);
			if (slotActionSkillId < 0)
			{
				continue;
			}
			if (!IsNeedSpSkill(slotActionSkillId))
			{
				continue;
			}
			int needSPforActionSkill = GetNeedSPforActionSkill(slotActionSkillId);
			if (needSPforActionSkill < minNeedSp)
			{
				minNeedSp = needSPforActionSkill;
			}
		}
		return minNeedSp;
	}

	/// <summary>
	/// Results are cached per skill ID in _cachedSkillAttackValueDic. The target and the current
	/// rates only shape the first computation for a given skill; later calls return the stored
	/// value.
	/// </summary>
	public override int GetCachedSkillAttackValueForAI(ActionSkillTable.Data asData, StageObject target)
	{
		int skillId = asData.skillId;
		if (_cachedSkillAttackValueDic.ContainsKey(skillId))
		{
			return _cachedSkillAttackValueDic[skillId];
		}
		float healUpRate = GetHealUpRate();
		int healUpValue = GetHealUpValue();
		int skillAttackValue = ActionSkillTable.CalculateAttackValueForAI(AttackValue, GetActionSkillUpRate(skillId), asData, healUpRate, healUpValue, this, target);
		_cachedSkillAttackValueDic[skillId] = skillAttackValue;
		return skillAttackValue;
	}

	/// <summary>
	/// Computed once and stored in the nullable _isHealer. The card's two action skills and then
	/// the two weapon action skills are checked, and the first Heal-category skill found makes the
	/// player a healer.
	/// </summary>
	public bool IsHealer()
	{
		if (_isHealer.HasValue)
		{
			return _isHealer.Value;
		}
		int asId = (int)unit.Card.asId1;
		if (IsHealActionSkill(asId))
		{
			_isHealer = true;
			return _isHealer.Value;
		}
		int asId2 = (int)unit.Card.asId2;
		if (IsHealActionSkill(asId2))
		{
			_isHealer = true;
			return _isHealer.Value;
		}
		if (IsHealActionSkill(weaponActionSkill1))
		{
			_isHealer = true;
			return _isHealer.Value;
		}
		if (IsHealActionSkill(weaponActionSkill2))
		{
			_isHealer = true;
			return _isHealer.Value;
		}
		_isHealer = false;
		return _isHealer.Value;
	}

	private bool IsHealActionSkill(int asId)
	{
		// Unknown IDs, including negative ones, count as not healing instead of throwing on
		// lookup.
		if (!ActionSkillTable.Datas.ContainsKey(asId))
		{
			return false;
		}
		ActionSkillTable.Data data = ActionSkillTable.Datas[asId];
		if (data.category == Refer.ActionSkillCategory.Heal)
		{
			return true;
		}
		return false;
	}

	public override bool IsEnemy()
	{
		// A puppet or a character with stage enemy data counts as an enemy. IsAlive below is
		// always false for a puppet, even when it is not dead.
		if (IsEnemyPuppet)
		{
			return true;
		}
		if (stageEnemyData != null)
		{
			return true;
		}
		return false;
	}

	public override bool IsAlive()
	{
		return !IsDead() && !IsEnemyPuppet;
	}

	public bool IsRaceKillerTarget(int targetRace, int groupId)
	{
		// Zero for either the race or the group means "no killer" and never matches.
		if (targetRace == 0 || groupId == 0)
		{
			return false;
		}
		RaceKillerMasterModel.Param mRaceKillerMaster = Singleton<GlobalDataManager>.I.m_RaceKillerMaster;
		RaceKillerMasterModel.TargetGroup targetGroup = mRaceKillerMaster.groups.Find((RaceKillerMasterModel.TargetGroup grp) => grp.groupId == groupId);
		if (targetGroup != null)
		{
			RaceKillerMasterModel.RaceParam raceParam = targetGroup.raceParams.Find((RaceKillerMasterModel.RaceParam rcp) => rcp.race == targetRace);
			if (raceParam != null)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the highest ratio listed for the race in the group, converted from percent. For
	/// example, entries of 20 and 50 for the same race give 0.5. Returns 0 when the group or race
	/// is missing.
	/// </summary>
	private float getRaceKillerRateTarget(int race, int groupId)
	{
		if (race == 0 || groupId == 0)
		{
			return 0f;
		}
		float result = 0f;
		bool hasResult = false;
		RaceKillerMasterModel.Param mRaceKillerMaster = Singleton<GlobalDataManager>.I.m_RaceKillerMaster;
		RaceKillerMasterModel.TargetGroup targetGroup = mRaceKillerMaster.groups.Find((RaceKillerMasterModel.TargetGroup grp) => grp.groupId == groupId);
		if (targetGroup != null)
		{
			using (List<RaceKillerMasterModel.RaceParam>.Enumerator enumerator = targetGroup.raceParams.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					RaceKillerMasterModel.RaceParam raceParam = enumerator.Current;
					if (raceParam.race != race)
					{
						continue;
					}
					float ratio = (float)raceParam.ratio / 100f;
					// The hasResult flag makes the first match win even when its ratio is not
					// above the initial 0.
					if (result < ratio || !hasResult)
					{
						result = ratio;
						hasResult = true;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// For each passive race-killer entry, only the best rate among the target races counts, and
	/// the entries' best rates are summed. For example, one entry matching races at 0.2 and 0.5
	/// adds 0.5, and a second entry matching at 0.3 gives a total of 0.8. An empty race list
	/// returns 0.
	/// </summary>
	public float GetRaceKillerRatePS(List<int> targetRaces)
	{
		float totalRate = 0f;
		using (List<RaceKillerSkillData>.Enumerator enumerator = psRaceKillerSkillData.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				RaceKillerSkillData killerSkillData = enumerator.Current;
				bool isTarget = false;
				float maxRate = 0f;
				bool hasMaxRate = false;
				using (List<int>.Enumerator targetRaceEnumerator = targetRaces.GetEnumerator())
				{
					while (targetRaceEnumerator.MoveNext())
					{
						int targetRace = targetRaceEnumerator.Current;
						if (IsRaceKillerTarget(targetRace, killerSkillData.groupId))
						{
							isTarget = true;
							float raceKillerRateTarget = getRaceKillerRateTarget(targetRace, killerSkillData.groupId);
							if (maxRate < raceKillerRateTarget || !hasMaxRate)
							{
								maxRate = raceKillerRateTarget;
								hasMaxRate = true;
							}
						}
					}
				}
				if (isTarget)
				{
					totalRate += maxRate;
				}
			}
		}
		return totalRate;
	}

	/// <summary>
	/// Same best-of-races rule as GetRaceKillerRatePS, but for a single group ID. Returns 0 when no
	/// race matches.
	/// </summary>
	public float GetRaceKillerRateAS(List<int> targetRaces, int groupId)
	{
		float totalRate = 0f;
		bool isTarget = false;
		float maxRate = 0f;
		bool hasMaxRate = false;
		using (List<int>.Enumerator enumerator = targetRaces.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				int targetRace = enumerator.Current;
				if (IsRaceKillerTarget(targetRace, groupId))
				{
					isTarget = true;
					float raceKillerRateTarget = getRaceKillerRateTarget(targetRace, groupId);
					if (maxRate < raceKillerRateTarget || !hasMaxRate)
					{
						maxRate = raceKillerRateTarget;
						hasMaxRate = true;
					}
				}
			}
		}
		if (isTarget)
		{
			totalRate += maxRate;
		}
		return totalRate;
	}

	/// <summary>
	/// Like GetRaceKillerRateAS, but a groupId of zero or below returns 0 at once. BuffBoostRate is
	/// added only when some race matched, so a best rate of 0.3 with a boost of 0.1 gives 0.4, and
	/// no match gives 0.
	/// </summary>
	public float GetRaceKillerRateAdd(List<int> targetRaces, int groupId)
	{
		float killerRate = 0f;
		if (groupId > 0)
		{
			bool isTarget = false;
			float maxRate = 0f;
			bool hasMaxRate = false;
			using (List<int>.Enumerator enumerator = targetRaces.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					int targetRace = enumerator.Current;
					if (IsRaceKillerTarget(targetRace, groupId))
					{
						isTarget = true;
						float raceKillerRateTarget = getRaceKillerRateTarget(targetRace, groupId);
						if (maxRate < raceKillerRateTarget || !hasMaxRate)
						{
							maxRate = raceKillerRateTarget;
							hasMaxRate = true;
						}
					}
				}
			}
			if (isTarget)
			{
				killerRate = maxRate + BuffBoostRate;
			}
		}
		return killerRate;
	}

	/// <summary>
	/// Nothing plays when voice volume is zero or below, while a startup skill is playing, or for a
	/// friendship ghost.
	/// </summary>
	protected void PlaySEVoice(string se)
	{
		if (!(Singleton<GlobalDataManager>.I.m_Config.volumeVoice <= 0f))
		{
			if (!IsPlayingStartUpSkill)
			{
				if (!IsFriendshipGhost)
				{
					Singleton<SoundManager>.I.PlaySplitSE(se, false, 0f, true);
				}
			}
		}
	}

	/// <summary>
	/// args holds the SE name at index 0, a "play if status present" flag at index 1, a status ID
	/// at index 2 and an optional condition value at index 3. A status ID of zero or below plays
	/// nothing.
	/// </summary>
	protected void PlaySEVoiceCondition(object[] args)
	{
		if (!(Singleton<GlobalDataManager>.I.m_Config.volumeVoice <= 0f))
		{
			string se = (string)args[0];
			bool playIfHasStatus = (bool)args[1];
			int statusId = (int)args[2];
			int conditionValue = 0;
			if (3 < args.Length)
			{
				conditionValue = (int)args[3];
			}
			if (statusId > 0)
			{
				CharacterStatus status = GetStatus((Refer.Status)statusId);
				// A positive condition value ignores the flag: the status must exist and must
				// accept that value through CheckPlaySEVoiceCondition.
				if (0 < conditionValue)
				{
					if (status != null && status.CheckPlaySEVoiceCondition(conditionValue))
					{
						Singleton<SoundManager>.I.PlaySplitSE(se, false, 0f, true);
					}
				}
				else if (playIfHasStatus ? (status != null) : (status == null))
				{
					Singleton<SoundManager>.I.PlaySplitSE(se, false, 0f, true);
				}
			}
		}
	}

	/// <summary>
	/// An active shield guard that does not belong to this player counts as shielding regardless of
	/// break state or shield value.
	/// </summary>
	public bool IsShieldActive()
	{
		if (shieldGuardData.IsShieldGuardActive() && !shieldGuardData.IsOwnerShield())
		{
			return true;
		}
		if (IsShieldBreak || (int)ShieldValue <= 0)
		{
			return false;
		}
		// Otherwise the shield is active only while the current state ID is 0 or 2. A missing
		// state context or state maps to -1 and so counts as not shielding.
		switch ((this.StateContext == null || this.StateContext.CurrentState == null) ? (-1) : this.StateContext.CurrentState.GetID())
		{
		case 0:
		case 2:
			break;
		default:
			return false;
		}
		return isShielding;
	}

	/// <summary>
	/// Builds the guard field from the first attack of the JustGuard special skill. currentAttack
	/// and IsSpecialActionAreaEffect are swapped in only for the 360-degree area creation and the
	/// inside-area attack, then restored. Both calls must stay between the swap and the restore.
	/// </summary>
	public void CreateShieldGuard()
	{
		int specialAttackSkillIdFromType = GetSpecialAttackSkillIdFromType(Refer.SpecialActionType.JustGuard);
		// ActionSkillTable.Datas is indexed without a key check, so the JustGuard skill ID must
		// exist in the table.
		int key = ActionSkillTable.Datas[specialAttackSkillIdFromType].attackIds[0];
		if (AttackTable.Datas.ContainsKey(key))
		{
			AttackTable.Data data = currentAttack;
			currentAttack = AttackTable.Datas[key];
			IsSpecialActionAreaEffect = true;
			PassiveSkill.GuardField currentGuardFieldData = GetCurrentGuardFieldData();
			CreateAngleArea(new object[4]
			{
				360f,
				currentGuardFieldData.rad,
				0f,
				new Vector3(1f, 1f, 1f)
			});
			AttackInsideArea(currentGuardFieldData.orderId, specialAttackSkillIdFromType);
			currentAttack = data;
			IsSpecialActionAreaEffect = false;
		}
	}

	/// <summary>
	/// Ends the ShieldGuard status before removing it, so its End logic runs. Does nothing when the
	/// status is absent.
	/// </summary>
	private void DestoryShildGuard()
	{
		CharacterStatus status = GetStatus(Refer.Status.ShieldGuard);
		if (status != null)
		{
			status.End();
			RemoveStatus(Refer.Status.ShieldGuard);
		}
	}

	public void SetShielding(bool isEnable, bool isSync = true)
	{
		// Players with no shield capacity, or who can use neither Guard nor SwordGuard, ignore the
		// call entirely. No state changes and no packet is sent.
		if (0 >= (int)ShieldValueMax)
		{
			return;
		}
		if (!CanSpecialAttack(Refer.SpecialActionType.Guard) && !CanSpecialAttack(Refer.SpecialActionType.SwordGuard))
		{
			return;
		}
		if (isEnable)
		{
			// Turning the shield on is refused while the shield is broken, or for a sword guard
			// while the gauge attack is playing. Turning it off is always allowed.
			if (IsShieldBreak || (m_shieldType == ShieldType.SWORD_GUARD && gaugeAttackAction != null && gaugeAttackAction.IsPlaying))
			{
				return;
			}
		}
		isShielding = isEnable;
		if (isEnable)
		{
			CreateShieldEffect();
			if (LancerImproveEnable)
			{
				// With LancerImproveEnable, the just-guard window opens from zero each time the
				// guard starts. UpdateJustGurd closes it.
				isJustGurdJudging = true;
				justGurdTimer = 0f;
			}
		}
		else
		{
			// Releasing the guard tears down the guard-field status, the shield visuals and any
			// running force-target component.
			if (HasGuardField)
			{
				CharacterStatusShieldGuard characterStatusShieldGuard = GetStatus(Refer.Status.ShieldGuard) as CharacterStatusShieldGuard;
				if (characterStatusShieldGuard != null)
				{
					DestoryShildGuard();
				}
			}
			DeleteShieldEffect();
			EndForceTargetComponent();
			if (LancerImproveEnable)
			{
				isJustGurdJudging = false;
				justGurdTimer = 0f;
			}
		}
		// The local state has already changed before this point. Only the broadcast depends on
		// co-op synchronisation and isSync, and isSync is presumably false when applying a
		// received packet.
		if (!CoopManager.IsSynchronize)
		{
			return;
		}
		if (isSync)
		{
			Coop_Model_Shield coop_Model_Shield = new Coop_Model_Shield();
			coop_Model_Shield.isShield = isEnable;
			coop_Model_Shield.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(coop_Model_Shield);
		}
	}

	/// <summary>
	/// Checks in priority order: sword master style, advanced lancer style, JustGuard, then Guard.
	/// If none applies, m_shieldType keeps its previous value. This must run before
	/// InitializeShieldParam, because ChangeShieldLevel only acts for ADV_LANCER_GUARD.
	/// </summary>
	private void SetupShieldType()
	{
		bool isStyleJob = IsStyleJob();
		if (IsSwordMaster() && isStyleJob)
		{
			m_shieldType = ShieldType.SWORD_GUARD;
		}
		else if (IsAdvancedLancer() && isStyleJob)
		{
			m_shieldType = ShieldType.ADV_LANCER_GUARD;
		}
		else if (CanSpecialAttack(Refer.SpecialActionType.JustGuard))
		{
			m_shieldType = ShieldType.LANCER_GUARD;
		}
		else if (CanSpecialAttack(Refer.SpecialActionType.Guard))
		{
			m_shieldType = ShieldType.NORMAL_GUARD;
		}
	}

	/// <summary>
	/// Resets the level to 0 and loads cut rates, recovery and break time from the global player
	/// tables for the job in use.
	/// </summary>
	private void InitializeShieldParam()
	{
		m_shieldLevel = 0;
		bool isStyleJob = IsStyleJob();
		if (IsSwordMaster() && isStyleJob)
		{
			InitializeSwordMasterShieldParam();
		}
		else if (IsAdvancedLancer() && isStyleJob)
		{
			InitializeAdvancedLancerShieldParam();
		}
		else
		{
			InitializeCommonShieldParam();
		}
	}

	/// <summary>
	/// Self and other cut rates are the same value here, and only this path reads a nonzero break
	/// time from the table.
	/// </summary>
	private void InitializeSwordMasterShieldParam()
	{
		ShieldRecoverRate = Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.swordGuardRecoverRate;
		m_shieldDamageCutRate = Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.swordGuardCutRatio;
		m_otherShieldDamageCutRate = m_shieldDamageCutRate;
		m_shieldElementDamageCutRate = Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.swordGuardElementCutRatio;
		m_otherShieldElementDamageCutRate = m_shieldElementDamageCutRate;
		ShieldBreakTimeMax = Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.swordGuardBreakTimeMax;
		m_shieldBurstUpValue = Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.swordGuardBurstUpValue;
	}

	private void InitializeAdvancedLancerShieldParam()
	{
		// Levels run from 0 to 1 only. A break time of 0 is set here, while the other values come
		// from the advanced-job table.
		m_shieldLevelMax = 1;
		ShieldBreakTimeMax = 0f;
		ShieldRecoverRate = Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.algRecoverRate;
		m_needJustGurdCountForLvUp = Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.algNeedJustGuardCountForGuardLvUp;
		m_addJustGuardSPRUpValue = Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.algJustGuardSPUpValue;
		m_justGuardBurstUpValue = Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.algJustGuardBurstUpValue;
		m_rejectBurstParam = new RejectBurstParam(Singleton<GlobalDataManager>.I.m_Player.info.rejectBurstInitParam);
		// Level 0 setup resets m_justGurdCout to zero, so it must run before the passive skill's
		// starting count is added.
		SetupAdvancedLancerShieldParam(0);
		PassiveSkill passiveSkill = GetPassiveSkill(Refer.PassiveSkillCategory.AdvancedLancerShieldLevel);
		if (passiveSkill != null)
		{
			m_justGurdCout += passiveSkill.StartupJustGuardNum;
			// If the passive's starting just-guard count already meets the requirement, the shield
			// begins at level 1 with a full shield.
			if (m_justGurdCout >= m_needJustGurdCountForLvUp)
			{
				ChangeShieldLevel(1);
			}
		}
	}

	/// <summary>
	/// Level 0 loads the Lv1 table values, clamps the shield to its maximum, clears the just-guard
	/// count and removes any guard-field status. Level 1 loads the Lv2 values, with separate rates
	/// for other sources, and refills the shield. Any other value only stores the level.
	/// </summary>
	private void SetupAdvancedLancerShieldParam(int nextLv)
	{
		m_shieldLevel = nextLv;
		switch (m_shieldLevel)
		{
		case 0:
			m_shieldDamageCutRate = Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.algCutRatioLv1;
			m_otherShieldDamageCutRate = m_shieldDamageCutRate;
			m_shieldElementDamageCutRate = Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.algElementCutRatioLv1;
			m_otherShieldElementDamageCutRate = m_shieldElementDamageCutRate;
			m_addShieldSPRUpValue = Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.algSPUpValueLv1;
			m_shieldBurstUpValue = Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.algBurstUpValueLv1;
			if ((int)ShieldValue > (int)ShieldValueMax)
			{
				ShieldValue = ShieldValueMax;
			}
			m_justGurdCout = 0;
			if (GetStatus(Refer.Status.ShieldGuard) is CharacterStatusShieldGuard)
			{
				DestoryShildGuard();
			}
			break;
		case 1:
			m_shieldDamageCutRate = Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.algCutRatioLv2;
			m_otherShieldDamageCutRate = Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.algCutRatioOtherLv2;
			m_shieldElementDamageCutRate = Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.algElementCutRatioLv2;
			m_otherShieldElementDamageCutRate = Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.algElementCutRatioOtherLv2;
			m_addShieldSPRUpValue = Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.algSPUpValueLv2;
			m_shieldBurstUpValue = Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.algBurstUpValueLv2;
			ShieldValue = ShieldValueMax;
			break;
		}
	}

	/// <summary>
	/// Self and other damage cut rates use the same table value. Element cut rates are not set on
	/// this path.
	/// </summary>
	private void InitializeCommonShieldParam()
	{
		ShieldRecoverRate = Singleton<GlobalDataManager>.I.m_Player.info.shieldRecoverRate;
		m_shieldDamageCutRate = Singleton<GlobalDataManager>.I.m_Player.info.shieldCutRatio;
		m_otherShieldDamageCutRate = Singleton<GlobalDataManager>.I.m_Player.info.shieldCutRatio;
		ShieldBreakTimeMax = 0f;
	}

	/// <summary>
	/// Ignored unless the level actually changes, stays within 0 to m_shieldLevelMax, and the
	/// shield type is ADV_LANCER_GUARD.
	/// </summary>
	public void ChangeShieldLevel(int nextLv)
	{
		if (m_shieldLevel != nextLv && nextLv >= 0 && nextLv <= m_shieldLevelMax && m_shieldType == ShieldType.ADV_LANCER_GUARD)
		{
			SetupAdvancedLancerShieldParam(nextLv);
		}
	}

	/// <summary>
	/// Removes any existing effect first so only one shield effect exists at a time. The effect ID
	/// comes from a default, the lancer-improve override, and finally the guard field's own shield
	/// effect.
	/// </summary>
	protected void CreateShieldEffect()
	{
		DeleteShieldEffect();
		int shieldEffectId = 1334;
		if (LancerImproveEnable)
		{
			shieldEffectId = 4173;
			Singleton<SoundManager>.I.PlaySE(SoundManager.SE.skill_ch_L_01.ToString(), false);
		}
		if (HasGuardField)
		{
			PassiveSkill.GuardField currentGuardFieldData = GetCurrentGuardFieldData();
			if (currentGuardFieldData != null)
			{
				shieldEffectId = currentGuardFieldData.shieldEffectId;
			}
		}
		m_ShieldEffect = Singleton<EffectManager>.I.Create(shieldEffectId, myTransform);
		m_ShieldEffect.Parent = myTransform;
		m_ShieldEffect.LocalPosition = Vector3.zero;
		m_ShieldEffect.isDependRotation = false;
		InitializeShieldEffectColor();
		// This timer lasts 0.2 seconds, or the just-guard time when LancerImproveEnable is set.
		// When it expires, UpdateShieldEffect replaces this opening effect with the steady shield
		// effect.
		shieldGenerateEffectTimer = 0.2f;
		if (LancerImproveEnable)
		{
			shieldGenerateEffectTimer = Singleton<GlobalDataManager>.I.m_Player.info.justGurdTime;
		}
		// Called immediately so the new effect gets its alpha and colour on the same frame it is
		// created.
		UpdateShieldEffect();
	}

	protected void InitializeShieldEffectColor()
	{
		// Default colour and alpha are read from the particle materials. When several particles
		// have the property, the last one read wins. The _TintColor default is taken only from the
		// damagemax_onoff particle.
		foreach (ParticleSystem particle in m_ShieldEffect.particles)
		{
			if (particle.renderer.material.HasProperty("_InnerColor"))
			{
				m_ShieldEffectDefaultColor = particle.renderer.material.GetColor("_InnerColor");
			}
			if (particle.renderer.material.HasProperty("_AlphaPower"))
			{
				m_ShieldEffectDefaultAlphaPower = particle.renderer.material.GetFloat("_AlphaPower");
			}
			if (particle.renderer.material.HasProperty("_TintColor") && particle.name == "damagemax_onoff")
			{
				m_RejectBurstEffectDefaultColor = particle.renderer.material.GetColor("_TintColor");
			}
		}
	}

	/// <summary>
	/// Shield fill as a 0-to-1 fraction, for example 30 of 120 gives 0.25. A maximum of zero or
	/// below gives 0, which renders fully red.
	/// </summary>
	protected float CalculateShieldEffectColorRate()
	{
		if ((int)ShieldValueMax <= 0)
		{
			return 0f;
		}
		return (float)(int)ShieldValue / (float)(int)ShieldValueMax;
	}

	/// <summary>
	/// Blends from red toward the start colour by rate. Rate 1 gives the start colour, rate 0 gives
	/// pure red, and 0.25 gives 25% start colour and 75% red. Alpha is always forced to 0.5.
	/// </summary>
	public Color CalculateShieldEffectColor(Color startColor, float colorRate)
	{
		Color red = Color.red;
		Color color = startColor * colorRate + red * (1f - colorRate);
		color.a = 0.5f;
		return color;
	}

	public void ChangeShieldEffectColor(ParticleSystem particle, Color color)
	{
		if (particle.renderer.material.HasProperty("_InnerColor"))
		{
			particle.renderer.material.SetColor("_InnerColor", color);
		}
		if (particle.renderer.material.HasProperty("_TintColor"))
		{
			particle.renderer.material.SetColor("_TintColor", color);
		}
	}

	/// <summary>
	/// The per-frame shield visual update. It returns at once when no effect exists, which is why
	/// DeleteShieldEffect nulls the reference.
	/// </summary>
	protected void UpdateShieldEffect()
	{
		if (m_ShieldEffect == null)
		{
			return;
		}
		if (shieldGenerateEffectTimer > 0f)
		{
			shieldGenerateEffectTimer -= Singleton<TimeManager>.I.DeltaTime3D;
			if (shieldGenerateEffectTimer <= 0f)
			{
				// When the opening timer runs out, the effect is swapped for the steady one. With
				// a guard field, the guard field itself is created at that moment.
				DeleteShieldEffect();
				if (HasGuardField)
				{
					CreateShieldGuard();
					m_ShieldEffect = Singleton<EffectManager>.I.Create(GetCurrentGuardFieldData().shieldFieldEffectId, myTransform);
				}
				else
				{
					int effectId = (m_shieldType == ShieldType.ADV_LANCER_GUARD) ? AdvLancerGuardShieldLv1EffectId : 1308;
					m_ShieldEffect = Singleton<EffectManager>.I.Create(effectId, myTransform);
				}
				m_ShieldEffect.Parent = myTransform;
				m_ShieldEffect.LocalPosition = Vector3.zero;
				m_ShieldEffect.isDependRotation = false;
				InitializeShieldEffectColor();
			}
		}
		shieldHitEffectTimer -= Singleton<TimeManager>.I.DeltaTime3D;
		if (shieldHitEffectTimer < 0f)
		{
			shieldHitEffectTimer = 0f;
		}
		foreach (ParticleSystem particle in m_ShieldEffect.particles)
		{
			if (particle.renderer.material.HasProperty("_AlphaPower"))
			{
				float mShieldEffectDefaultAlphaPower = m_ShieldEffectDefaultAlphaPower;
				float hitAlphaPower = 0.2f;
				// Alpha power eases from 0.2 back to the default as the hit timer drains. For
				// example, with a default of 1.0 and the timer at half its maximum, the value is
				// 1.0 + (0.2 - 1.0) × 0.5 = 0.6.
				float value = mShieldEffectDefaultAlphaPower + (hitAlphaPower - mShieldEffectDefaultAlphaPower) * (shieldHitEffectTimer / shieldHitEffectTimerMax);
				particle.renderer.material.SetFloat("_AlphaPower", value);
			}
		}
		Color color = CalculateShieldEffectColor(m_ShieldEffectDefaultColor, CalculateShieldEffectColorRate());
		foreach (ParticleSystem particle in m_ShieldEffect.particles)
		{
			// The two ring particles keep their own colours. damagemax_onoff is left to the
			// advanced-lancer block below.
			if (!(particle.name != "Ig_ring_A") || !(particle.name != "Ig_ring_B"))
			{
				continue;
			}
			if (particle.name != "damagemax_onoff")
			{
				ChangeShieldEffectColor(particle, color);
			}
		}
		if (m_shieldType != ShieldType.ADV_LANCER_GUARD)
		{
			return;
		}
		// The damage-max particle shows only when reject-burst damage is fully accumulated and the
		// burst gauge can play. It is restarted or stopped only when that wanted state differs
		// from its current playing state.
		bool showDamageMax = m_rejectBurstParam.IsAccumulationMaxDamage() && burstSkillGaugeController.CanPlay;
		color = CalculateShieldEffectColor(m_RejectBurstEffectDefaultColor, CalculateShieldEffectColorRate());
		foreach (ParticleSystem particle in m_ShieldEffect.particles)
		{
			if (particle.name == "damagemax_onoff")
			{
				if (showDamageMax != particle.isPlaying)
				{
					ChangeShieldEffectColor(particle, color);
					if (showDamageMax)
					{
						particle.Play();
					}
					else
					{
						particle.Clear();
						particle.Stop();
					}
				}
			}
		}
	}

	protected void DeleteShieldEffect()
	{
		if (m_ShieldEffect != null)
		{
			Singleton<EffectManager>.I.Destroy(m_ShieldEffect, false);
			m_ShieldEffect = null;
		}
	}

	/// <summary>
	/// Closes the just-guard window once the timer reaches the configured just-guard time. A
	/// force-target component, if present, starts only at that moment.
	/// </summary>
	private void UpdateJustGurd()
	{
		if (isJustGurdJudging)
		{
			justGurdTimer += Singleton<TimeManager>.I.DeltaTime3D;
			if (justGurdTimer >= Singleton<GlobalDataManager>.I.m_Player.info.justGurdTime)
			{
				isJustGurdJudging = false;
				justGurdTimer = 0f;
				if (forceTargetComponent != null)
				{
					StartForceTargetComponent();
				}
			}
		}
	}

	private void StartForceTargetComponent()
	{
		// In co-op, only the original instance sets up the force-target component.
		if (Singleton<CoopManager>.I.IsCoop && !IsOriginal)
		{
			return;
		}
		forceTargetComponent.Setup();
	}

	private void EndForceTargetComponent()
	{
		if (forceTargetComponent != null && forceTargetComponent.IsValid)
		{
			forceTargetComponent.End();
		}
	}

	private void UpdateRevivalField()
	{
		if (revivalField != null)
		{
			revivalField.Update();
		}
	}

	/// <summary>
	/// Recast timers freeze while the stage state disallows input and while the player is dead.
	/// </summary>
	private void UpdateRecastTime()
	{
		if (Singleton<StageManager>.IsValid() && !((StageManagerStateBase)Singleton<StageManager>.I.StateContext.CurrentState).IsInputEnable())
		{
			return;
		}
		if (IsDead())
		{
			return;
		}
		for (int i = 0; i < 4; i++)
		{
			if (skillRecastTimer[i] > 0f)
			{
				// The slot 2 timer also pauses while the equipped weapon's changed appearance is
				// active.
				if (i != 2 || EquipWeapon == null || !EquipWeapon.IsChangeAppearanceActive())
				{
					skillRecastTimer[i] -= Singleton<TimeManager>.I.DeltaTime3D;
				}
			}
		}
		UpdateBatonTouchRecastTime();
		UpdateCoolTime();
		UpdateWeaponAppearance();
	}

	/// <summary>
	/// The weapon shows its default look while the slot 2 recast is still counting and the change
	/// is inactive. It switches to the changed look once the recast reaches zero or the change is
	/// active.
	/// </summary>
	private void UpdateWeaponAppearance()
	{
		if (EquipWeapon != null)
		{
			if (EquipWeapon.HasChangeAppearance())
			{
				float recastTime = skillRecastTimer[2];
				if (recastTime > 0f && !EquipWeapon.IsChangeAppearanceActive())
				{
					EquipWeapon.ChangeAppearance(WeaponAppearance.AppearanceIndex.DEFAULT);
				}
				else
				{
					EquipWeapon.ChangeAppearance(WeaponAppearance.AppearanceIndex.CHANGE);
				}
			}
		}
	}

	private void UpdateWeaponEffectDisplay()
	{
		if (EquipWeapon != null)
		{
			EquipWeapon.UpdateEffectDisplay();
		}
	}

	/// <summary>
	/// A slot's cooldown flag clears once its recast timer reaches zero or below. The user
	/// controller's UpdatePunicon is called once per frame if any slot finished, not once per slot.
	/// </summary>
	private void UpdateCoolTime()
	{
		bool isCoolTimeEnded = false;
		for (int i = 0; i < 4; i++)
		{
			if (enableSkillCoolTime[i] && !(skillRecastTimer[i] > 0f))
			{
				enableSkillCoolTime[i] = false;
				isCoolTimeEnded = true;
			}
		}
		if (isCoolTimeEnded)
		{
			UserController userController = controller as UserController;
			if (!(userController == null))
			{
				userController.UpdatePunicon(true);
			}
		}
	}
}
