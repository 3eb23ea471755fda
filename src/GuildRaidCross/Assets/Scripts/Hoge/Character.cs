/*
 * Builds and queries a character's attack-skill tables, and manages which animations follow the
 * attack speed rate, how movement speed is derived, hate-list lookups, bad-status damage boosts
 * and per-frame timers. SetAttackSkillId fills attackSkillIds along with the two motion-name
 * lists; the AttackSpeedRate setter then calls SetupMotionSpeed, which reads those lists to decide
 * which animation states change speed. Skill lookups walk a chain of style types from
 * GetStyleType(0), GetStyleType(1) and so on, and stop once a style type of 0 has been checked.
 * Awake sets up the push trigger and resets state. Each Update runs AI thinking, recomputes the
 * buff speed rate that MoveSpeedCoefficient reads, and counts down the timers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class Character : StageObject
{
	public bool HasAutoSupportSkill
	{
		get { return AutoSupport != null; }
	}

	public bool IsAutoSupportSkillActive
	{
		get { return HasAutoSupportSkill && AutoSupport.IsSkillActive; }
	}

	/// <summary>
	/// A number is accepted when this client has no stored number yet, or when the new one is
	/// strictly greater. For example, with 5 stored, sendNo 5 gives false and 6 gives true.
	/// </summary>
	public bool IsValidSequenceNo(int clientId, int sendNo)
	{
		var xorInt = (XorInt)(-1);
		return !currentSequenceIds.TryGetValue(clientId, out xorInt) || (xorInt.value < sendNo);
	}

	/// <summary>
	/// Writes into the stored XorInt's value when the client already has an entry, and otherwise
	/// adds a fresh one, so IsValidSequenceNo compares against the last number set here.
	/// </summary>
	public void SetSequenceNo(int clientId, int sendNo)
	{
		if (currentSequenceIds.ContainsKey(clientId))
		{
			currentSequenceIds[clientId].value = sendNo;
		}
		else
		{
			var xorInt = new XorInt();
			xorInt.value = sendNo;
			currentSequenceIds.Add(clientId, xorInt);
		}
	}

	public bool IsSpeedUpAttackMotion(string motionName)
	{
		return speedUpAttackAnimations.Contains(motionName);
	}

	/// <summary>
	/// The setter does nothing at all unless InGameManager is valid. Otherwise the value is floored
	/// at 0.1 and then capped by the forced speed. The Berserker reset to 1 only applies when that
	/// cap did not trigger. For example, value 0.05 gives 0.1, and value 2 with a forced speed of
	/// 1.2 gives 1.2.
	/// </summary>
	public float AttackSpeedRate
	{
		get
		{
			return attackSpeedRate;
		}
		set
		{
			if (Singleton<InGameManager>.IsValid() == false) return;

			attackSpeedRate = Mathf.Max(0.1f, value);

			if (IsSpeedForceDefined && attackSpeedRate > ForceDefinedAttackSpeed)
			{
				attackSpeedRate = ForceDefinedAttackSpeed;
			}
			else if (EquipWeapon != null && EquipWeapon.type == Refer.WeaponType.Berserker)
			{
				attackSpeedRate = 1f;
			}
			// Pushes the final rate to the animation states listed in speedUpAttackAnimations.
			SetupMotionSpeed(attackSpeedRate);
		}
	}

	/// <summary>
	/// Goes through the setter, so the default rate gets the same floor, cap and weapon rule.
	/// </summary>
	public virtual void ResetAttackSpeedRate()
	{
		AttackSpeedRate = DefaultAttackSpeedRate;
	}

	public virtual float ShadowCloneStandSpeed
	{
		get { return AttackSpeedRate; }
	}


	public bool IsNotSpeedUpAttackAnimation(string motionName)
	{
		return notSpeedUpAttackAnimations.Contains(motionName);
	}

	/// <summary>
	/// Rebuilds both motion-name lists but leaves existing attackSkillIds entries in place. Skill
	/// ids are added only when their subtype slot is empty, so the first skill seen for a slot wins
	/// and a repeated call adds nothing new. Skills missing from ActionSkillTable are skipped.
	/// </summary>
	public void SetAttackSkillId(StyleTable.Data styleData)
	{
		speedUpAttackAnimations.Clear();
		notSpeedUpAttackAnimations.Clear();

		Refer.SpecialActionType burst1st = GetAdvJobBurstFirstAction();

		foreach (var skill in styleData.skills)
		{
			if (ActionSkillTable.Datas.ContainsKey(skill.skillId) == false) continue;
			// The style entry is created before the action type is checked, so an AddBurst-only
			// style still gets an empty entry.
			if (attackSkillIds.ContainsKey(skill.type) == false)
			{
				var data = new CharacterActionData();
				attackSkillIds.Add(skill.type, data);
			}

			var action = ActionSkillTable.Datas[skill.skillId];

			// Type 1 is a normal-attack step. Each new subtype adds one to maxNormalComboNum, and
			// its motions always follow the attack speed.
			if (action.type == 1)
			{
				if (attackSkillIds[skill.type].normalAttackSkillIds.ContainsKey(action.subType) == false)
				{
				    List<string> list = GetMotionNameFromAction(action);
                    speedUpAttackAnimations.AddRange(list);

					attackSkillIds[skill.type].normalAttackSkillIds.Add(action.subType, action.skillId);
					attackSkillIds[skill.type].maxNormalComboNum++;
				}
			}
            else if (action.type == 2)
			{
                
				// AddBurst actions are skipped completely, so they get neither a slot nor
				// motion-list entries.
				if( action.subType == (int)Refer.SpecialActionType.AddBurst)
                {
                    continue;
                }
				if (attackSkillIds[skill.type].specialAttackSkillIds.ContainsKey(action.subType) == false)
				{
					List<string> list = GetMotionNameFromAction(action);

					// Bow and Rod special motions are always excluded from speed-up. For other
					// weapons, the subtype checks below decide.
					int weaponType = InGameUtility.GetWeaponType(skill.skillId);
					switch (weaponType)
					{
						case (int)Refer.WeaponType.Bow:
						case (int)Refer.WeaponType.Rod:
							// 弓、付与魔法は突進してなかったらアニメ速度アップしない
							notSpeedUpAttackAnimations.AddRange(list);
							break;
						default:
							if(weaponType == (int)Refer.WeaponType.Glove  &&
							action.subType == (int)Refer.SpecialActionType.Instigate)
							{
							    notSpeedUpAttackAnimations.AddRange(list);				
							}
							
							else if (action.subType == (int)Refer.SpecialActionType.Duel && IsStyleJob())
							{
								// 真剣の渾身はスピードアップ対象外
								notSpeedUpAttackAnimations.AddRange(list);
							}
							else if(action.subType == (int)Refer.SpecialActionType.Pyre && IsStyleJob())
							{
								notSpeedUpAttackAnimations.AddRange(list);
							}
							else if (action.subType == (int)Refer.SpecialActionType.AdvBurst2At)
							{
								notSpeedUpAttackAnimations.AddRange(list);
							}
							else if (action.subType == (int)burst1st  && burst1st != Refer.SpecialActionType.None)
							{
								notSpeedUpAttackAnimations.AddRange(list);
							}
							else if( action.subType == (int)Refer.SpecialActionType.AdvBurst5 ||
									 action.subType == (int)Refer.SpecialActionType.AdvBurst5Reinf ||
									 action.subType == (int)Refer.SpecialActionType.AdvBurst5At ||
									 action.subType == (int)Refer.SpecialActionType.AdvBurst5Coop)
							{
								notSpeedUpAttackAnimations.AddRange( list);
							}
							else
							{
								speedUpAttackAnimations.AddRange(list);
							}
							break;
					}

					// The special slot is keyed by subtype, and GetAttackSkillId looks it up with
					// the raw SpecialActionType value.
					attackSkillIds[skill.type].specialAttackSkillIds.Add(action.subType, action.skillId);
				}
			}
		}
	}

	public virtual SpecialAction GetSpecialAction(Refer.SpecialActionType type) { return null; }
	public virtual Refer.SpecialActionType GetAdvJobBurstFirstAction() { return Refer.SpecialActionType.None; }

	/// <summary>
	/// Collects motion names from every attack id of the action that exists in AttackTable; unknown
	/// attack ids are skipped.
	/// </summary>
	private List<string> GetMotionNameFromAction(ActionSkillTable.Data action)
	{
		List<string> list = new List<string>();
		foreach (var attackSkillId in action.attackIds)
		{
			if (AttackTable.Datas.ContainsKey(attackSkillId) == false) continue;
			AttackTable.Data attack = AttackTable.Datas[attackSkillId];

			// 装備なしモーションを使うようにする
			list.AddRange(CardModel.Param.GetMotionNameFromActionId(attack.actionId, 0));
		}
		return list;
	}

	/// <summary>
	/// True only when the subtype appears in chargeActionSubTypeList.
	/// </summary>
	public bool IsChargeAttack(int type)
	{
		return Array.IndexOf(chargeActionSubTypeList, (Refer.SpecialActionType)type) >= 0;
	}

	public virtual int GetStyleType(int prevIndex = 0)
	{
		return 0;
	}

	/// <summary>
	/// Uses the current style from GetStyleType() and returns 0 when that style has no entry.
	/// </summary>
	public int GetMaxNormalCombo()
	{
		int styleType = GetStyleType();
		if (attackSkillIds.ContainsKey(styleType))
		{
			return attackSkillIds[styleType].maxNormalComboNum;
		}

		return 0;
	}

	public int GetMaxNormalCombo(int styleType)
	{
		if (attackSkillIds.ContainsKey(styleType))
		{
			return attackSkillIds[styleType].maxNormalComboNum;
		}

		return 0;
	}


	/// <summary>
	/// Searches each style in the chain and returns the subtype key (the combo slot) holding
	/// skillId, or -1. Every style in the chain must exist in attackSkillIds, because the
	/// dictionary indexer throws for a missing key. The base GetStyleType always returns 0, so
	/// there the loop runs once.
	/// </summary>
	public virtual int GetNormalAttackSkillIndex(int skillId)
	{
		int styleType = 0;
		int result = 0;

		do
		{
			styleType = GetStyleType(result);
			var normalDic = attackSkillIds[styleType].normalAttackSkillIds;

			if (normalDic.ContainsValue(skillId))
			{
				// When several slots hold the same skill id, the first one in dictionary
				// enumeration order is returned.
				return normalDic.First(t => t.Value == skillId).Key;
			}

			++result;
		} while (styleType != 0);

		return -1;
	}


	/// <summary>
	/// comboNum is zero-based, and GetAttackSkillId adds 1 for normal attacks, so comboNum 0 reads
	/// slot 1.
	/// </summary>
	public int GetNormalAttackSkillIdFromType(int comboNum)
	{
		return GetAttackSkillId(Refer.ActionType.NormalAttack, comboNum);
	}

	/// <summary>
	/// Same chain search as the normal-attack version, but over the special slots.
	/// </summary>
	public virtual int GetSpecialAttackSkillIndex(int skillId)
	{
		int styleType = 0;
		int result = 0;

		do
		{
			styleType = GetStyleType(result);
			var specialDic = attackSkillIds[styleType].specialAttackSkillIds;

			if (specialDic.ContainsValue(skillId))
			{
				return specialDic.First(t => t.Value == skillId).Key;
			}

			++result;
		} while (styleType != 0);

		return -1;
	}

	public int GetSpecialAttackSkillIdFromType(Refer.SpecialActionType type)
	{
		return GetAttackSkillId(Refer.ActionType.SpecialAttack, (int)type);
	}

	/// <summary>
	/// Returns -1 for any other action type, or as soon as a style in the chain has no entry. The
	/// first style that holds the index wins.
	/// </summary>
	public int GetAttackSkillId(Refer.ActionType actionType, int index)
	{
		if (actionType != Refer.ActionType.NormalAttack && actionType != Refer.ActionType.SpecialAttack) return -1;

		int styleType = 0;
		int result = 0;
		bool pantsuEnabled = false;

		do
		{
			styleType = GetStyleType(result);

			if (attackSkillIds.ContainsKey(styleType) == false) return -1;

			// Once any style of 90000 or above has been seen, reaching the Normal style returns -1
			// instead of falling back to it. For example, with a chain of 90001 then Normal, a
			// miss on 90001 ends with -1.
			pantsuEnabled |= (styleType >= 90000);

			if (styleType == (int)Refer.StyleType.Normal && pantsuEnabled)
			{
				return -1;
			}

			var data = attackSkillIds[styleType];

			switch (actionType)
			{
				case Refer.ActionType.NormalAttack:
					{
						// Normal slots are one-based, which turns a zero-based combo index into a
						// key.
						int normalAttackSkillType = index + 1;
						if (data.normalAttackSkillIds.ContainsKey(normalAttackSkillType))
						{
							return data.normalAttackSkillIds[normalAttackSkillType];
						}
					}
					break;

				case Refer.ActionType.SpecialAttack:
					{
						if (data.specialAttackSkillIds.ContainsKey(index))
						{
							return data.specialAttackSkillIds[index];
						}
					}
					break;
			}

			++result;
		} while (styleType != 0);

		return -1;
	}

	/// <summary>
	/// Scans every style, first its normal skills and then its special skills, and returns the
	/// first hit data whose effect matches status. The order follows dictionary enumeration.
	/// </summary>
	public AttackTable.HitData GetHitData(Refer.Status status)
	{
		AttackTable.HitData hitData;

		foreach (var data in attackSkillIds.Values)
		{
			foreach (var normalSkill in data.normalAttackSkillIds.Values)
			{
				hitData = GetHitData(status, normalSkill);
				if (hitData != null) return hitData;
			}

			foreach (var specialSkill in data.specialAttackSkillIds.Values)
			{
				hitData = GetHitData(status, specialSkill);
				if (hitData != null) return hitData;
			}
		}

		return null;
	}

	/// <summary>
	/// specialActionType is passed as the index. For NormalAttack it is therefore read as a
	/// zero-based combo index.
	/// </summary>
	public AttackTable.HitData GetHitData(Refer.Status status, Refer.ActionType actionType, Refer.SpecialActionType specialActionType)
	{
		int skillId = GetAttackSkillId(actionType, (int)specialActionType);
		if (skillId < 0) return null;
		return GetHitData(status, skillId);
	}

	/// <summary>
	/// A negative skillId returns null. Otherwise skillId and each of its attack ids must exist in
	/// their tables, because the indexers are used without checks. Attacks and hit data are
	/// searched in list order.
	/// </summary>
	public AttackTable.HitData GetHitData(Refer.Status status, int skillId)
	{
		AttackTable.Data attackData;
		int effect = (int)status;

		if (skillId >= 0)
		{
			ActionSkillTable.Data actionSkillData = ActionSkillTable.Datas[skillId];

			for (int iAttackId = 0; iAttackId < actionSkillData.attackIds.Count; ++iAttackId)
			{
				int attackId = actionSkillData.attackIds[iAttackId];

				attackData = AttackTable.Datas[attackId];

				for (int iHitData = 0; iHitData < attackData.hitDatas.Count; ++iHitData)
				{
					if (attackData.hitDatas[iHitData].effect == effect)
					{
						return attackData.hitDatas[iHitData];
					}
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Only states in the speed-up list that are not also in the not-speed-up list change speed. A
	/// motion in both lists is left alone, and all other states keep their current speed.
	/// </summary>
	public override void SetupMotionSpeed(float speed)
	{
		if (animation == null) return;

		foreach (AnimationState animState in animation)
		{
			string animName = animState.name;
			if (IsSpeedUpAttackMotion(animName) && IsNotSpeedUpAttackAnimation(animName) == false)
			{
				animState.speed = speed * DeltaTime3DScale;
			}
		}
	}

	/// <summary>
	/// Outside the battle lists, every animation state is set to the same speed, and only while
	/// OutGameManager is valid.
	/// </summary>
	public void SetupMotionSpeedInOutGame(float speed)
	{
		if (animation == null || Singleton<OutGameManager>.IsValid() == false) return;


		foreach (AnimationState animState in animation)
		{
			animState.speed = speed * DeltaTime3DScale;
		}
	}

	public bool IsGravity
	{
		get { return isGravity; }
		set { isGravity = value; }
	}

	public float CarryingSpeedCoefficient
	{
		get { return m_CarryingSpeedCoefficient; }
		set { m_CarryingSpeedCoefficient = value; }
	}

	/// <summary>
	/// When not fixed, the value is base × buff rate × (1 + add rates). For example, 1 × 0.8 × (1 +
	/// 0.1 + 0) = 0.88. The forced cap is applied next, then the player limit: with a limit of 0.5,
	/// 1.7 exceeds 1 + 0.5 and 1.5 is returned. Finally the result is floored at 0.01.
	/// </summary>
	public float MoveSpeedCoefficient
	{
		get
		{
			float calcSpeed = 1.0f;
			if( IsMoveSpeedFixed )
			{	
				//-----移動速度を固定する場合は別計算
				calcSpeed = FixedAddBuffSpeedRate * ( 1f + FixedMoveSpeed );	//速度固定後に変更された移動速度割合
			}
			else
			{
				calcSpeed = m_MoveSpeedCoefficient 
					  		* AddBuffBaseSpeedRate
							* (1f + AddSpeedRate + AddCalcSpeedRate);
			}

			//-----強制速度定義オブジェクトにHITした場合は関係なく速度を固定
			if( IsSpeedForceDefined && calcSpeed > ForceDefinedMoveSpeed)
			{
				return ForceDefinedMoveSpeed;
			}

			//-----速度の割合が制限値を超えた場合は　制限値+1を割合とする--------------------------
			if(Singleton<GlobalDataManager>.I.m_Player.info.movSpdRateLimit < (calcSpeed - 1f)){
				return (Singleton<GlobalDataManager>.I.m_Player.info.movSpdRateLimit + 1f);
			}

			return Math.Max(0.01f, calcSpeed);
		}
		// The setter stores only the base multiplier; every get recomputes the modifiers.
		set { m_MoveSpeedCoefficient = value; }
	}

	public float WalkSpeed { get; set; }
	public float RunSpeed { get; set; }
	public float DashSpeed { get; set; }
	public int DamageNum { get; set; }
	public int GuardNum { get; set; }
	public int PredationNum { get; set; }
	public bool IsMoveEnd { get; set; }
	public bool IsMoving { get; set; }

	#region 攻撃対象
	public List<HateWrapper> HateMap
	{
		get { return hates; }
	}

	public bool ContainsHateMap(StageObject key)
	{
		return GetHate(key) != null;
	}

	/// <summary>
	/// A linear search that returns the first wrapper whose Key equals key, or null.
	/// </summary>
	public HateWrapper GetHate(StageObject key)
	{
		for (int i = 0; i < Util.Size(hates); ++i)
		{
			HateWrapper hateWrapper = hates[i];
			if (hateWrapper.Key == key)
			{
				return hateWrapper;
			}
		}

		return null;
	}

	/// <summary>
	/// For each non-null entry that passes checker (every entry when checker is null), both
	/// Accumulation and Volatilization are lowered to max. For example, with max 100, 150 becomes
	/// 100 and 80 stays 80.
	/// </summary>
	protected void ClampMaxHateMap(float max, Func<StageObject, bool> checker)
	{
		for (int i = 0; i < Util.Size(hates); ++i)
		{
			HateWrapper hateWrapper = hates[i];
			if (hateWrapper == null)
			{
				continue;
			}

			if (checker != null && checker(hateWrapper.Key) == false)
			{
				continue;
			}

			float accumulation = hateWrapper.Value.Accumulation;
			float volatilization = hateWrapper.Value.Volatilization;

			hateWrapper.Value.Accumulation = Mathf.Min(accumulation, max);
			hateWrapper.Value.Volatilization = Mathf.Min(volatilization, max);
		}
	}

	/// <summary>
	/// ヘイトマップから消す
	/// </summary>
	public void RemoveFromHateMap(StageObject key)
	{
		// Removes only the first matching entry; nothing happens when there is none.
		int index = hates.FindIndex(h => h.Key == key);
		if (index < 0) return;
		hates.RemoveAt(index);
	}
	#endregion

	public Vector3 PushVelocity { get; set; }
	public FieldCamera MainCamera { get; set; }
	public override MonsterTable.Data GetMonsterData(){ return monsterData; }
	public Refer.BlockType GetBlockType(){ return blockType.Type; }
	public override bool IsAdvantagedElement(Refer.ElementType element)
	{
		return monsterData == null ? false : monsterData.IsAdvantage(element);
	}

	public override bool IsDisAdvantagedElement(Refer.ElementType element)
	{
		return monsterData == null ? false : monsterData.IsDisAdvantage(element);
	}


	/// <summary>
	/// Gives the percentage above the base value, with the base truncated to int first. For
	/// example, attack 120 over base 100 gives 20.
	/// </summary>
	public virtual float GetAttackUpRate()
	{
		return (((float)AttackValue / (int)baseAttackValue) - 1f) * 100f;
	}


	public virtual float GetDefenceUpRate()
	{
		return (((float)defence.DefenseValue / (int)baseDefenseValue) - 1f) * 100f;
	}


	public virtual float GetHitUpRate()
	{
		return (((float)Hit / (int)baseHit) - 1f) * 100f;
	}


	public virtual int GetAdvancedJobLv()
	{
		return 0;
	}


	/// <summary>
	/// The getter is also true while the auto-support skill is active. Setting false clears only
	/// the stored flag, not that case.
	/// </summary>
	public bool IsNoDamage
	{
		get { return IsAutoSupportSkillActive || isNoDamage; }
		set { isNoDamage = value; }
	}

	public float NoDamageTimer { get; set; }

	public bool IsIgnoreEnemyAttack { get; set; }
	public float IgnoreEnemyAttackTimer { get; set; }
	public bool IsIgnoreStatusDamage { get; set; }
	public float IgnoreStatusDamageTimer { get; set; }

	public AttackEffect GetAttackEffect(Refer.Status status)
	{
		AttackEffect effect;

		if (m_attackEffects.TryGetValue((int)status, out effect))
		{
			return effect;
		}

		return AttackEffect.AttackEffectNone;
	}

	public void AddAttackEffect(Refer.Status status, AttackEffect effect)
	{
		m_attackEffects[(int)status] = effect;
	}

	public void RemoveAttackEffect(Refer.Status status)
	{
		m_attackEffects.Remove((int)status);
	}

	/// <summary>
	/// Each attribute is one bit of the mask, at the position given by its enum value. For example,
	/// attribute 3 tests bit 8.
	/// </summary>
	public bool IsActiveDeadlyWeaponAtb(Refer.WeaponAttribute atb)
	{
		return (deadlyWeaponAtb & (1 << (int)atb)) != 0;
	}

	public bool IsNoDamageWeaponAtb(Refer.WeaponAttribute atb)
	{
		return (noDamageWeaponAtb & (1 << (int)atb)) != 0;
	}

	// 対象にならない
	public bool IsNonTarget { get; protected set; }

	public float TargetPriority
	{
		get { return targetPriority; }
		set { targetPriority = value; }
	}

	// キャラの種族
	public int Race { get; private set; }
	public int Race2 { get; private set; }
	public int Race3 { get; private set; }

	/// <summary>
	/// True when the id matches any of the three race slots.
	/// </summary>
	public bool IsRace(int race_id) {
		return (Race == race_id || Race2 == race_id || Race3 == race_id );
	}

	public float AddHateRatio { get; protected set; }
	public float AddHatePlus { get; protected set; }
	public Vector3 InitialTransformScale { get; protected set; }

	// ガード、回避開始時に攻撃を受けていた場合はジャスト扱い
	// 持続時間内に攻撃アニメしても連続ヒットしなくなる
	public float JustTouchAttackTime { get; set; }

	// 攻撃中断(目標変更、地味に使える)
	public float JustTouchPursuitTime { get; set; }

	// 移動中断(ジャグリング中断等)
	// move_pursuit_class_data を参照
	public float[] MovePursuitTime { get; set; }

	// 反撃(回避突進等)出来ない
	// counter_pursuit_class_data を参照
	public float[] CounterPursuitTime { get; set; }

	/// <summary>
	/// The rate is applied, then the flat value is added, then the forced rate is applied. For
	/// example, 10 s with rate 0.2, value 1 and forced rate 0.5 gives (12 + 1) × 1.5 = 19.5 s.
	/// </summary>
	public virtual float GetBuffTime(float time)
	{
		return (time * (1f + BuffTimeUpRate) + BuffTimeUpValue) * (1f + BuffForceTimeUpRate);
	}

	public float SensorUpValueForAction
	{
		get { return sensorUpValueForAction; }
	}

	public float SensorUpValueForSneak
	{
		get { return sensorUpValueForSneak; }
		set
		{
			sensorUpValueForSneak = value;
			OnSensorUpValueForSneakChanged(value);
		}
	}

	public float BadStatusAddUpRate { get; set; }

	public float FaintUpRate { get; protected set; }

	/// <summary>
	/// When HealUp is a rate status, its rate is added here. Otherwise GetHealUpValue adds a flat
	/// amount derived from AttackValue, so the two never both apply the status.
	/// </summary>
	public virtual float GetHealUpRate()
	{
		float addRate = 0f;
		if (IsStatusUpRate(Refer.Status.HealUp))
		{
			addRate += GetStatusUpRate(Refer.Status.HealUp);
		}

		return HealUpRate + addRate;
	}

	public int GetHealUpValue()
	{
		int addValue = 0;
		if (IsStatusUpRate(Refer.Status.HealUp) == false)
		{
			addValue += GetStatusUpValue(AttackValue, Refer.Status.HealUp);
		}

		return HealUpValue + addValue;
	}

	public override bool HasBadStatusKiller
	{
		get { return m_HasBadStatusKiller; }
		set { m_HasBadStatusKiller = value; }
	}

	protected virtual void InitBadStatusKiller()
	{
		HasBadStatusKiller = false;
		HasBadStatusKillerElement = false;
		BadStatusKillerElementInfoList.Clear();
		for (int i = 0; i < (int)Refer.Status.MAX; ++i)
		{
			BadStatusKiller[i] = 0f;
		}
	}

	/// <summary>
	/// Returns 0 when the array is missing or the id is at or past MAX.
	/// </summary>
	public override float GetBadStatusKillerAmp(int statudId)
	{
		if (BadStatusKiller == null)
		{
			return 0f;
		}

		if (statudId < (int)Refer.Status.MAX)
		{
			return BadStatusKiller[statudId];
		}

		return 0f;
	}

	// 状態異常キラー(属性)を持っているか
	public bool HasBadStatusKillerElement
	{
		get { return m_HasBadStatusKillerElement; }
		protected set { m_HasBadStatusKillerElement = value; }
	}

	// 状態異常ダメージ倍率計算(属性)
	public float CalcBadStatusKillerElementAmp(List<int> statusIds)
	{
		if (statusIds.Count == 0)
		{
			return 0f;
		}

		float amp = 0f;
		for (int i = 0; i < BadStatusKillerElementInfoList.Count; ++i)
		{
			for (int j = 0; j < statusIds.Count; ++j)
			{
				if (BadStatusKillerElementInfoList[i].TargetStatuses.Contains(statusIds[j]) == false)
				{
					continue;
				}

				amp += BadStatusKillerElementInfoList[i].Ratio;
				break; // 1つの状態異常ダメージ減少(属性)に対し状態は1つ以上いるが、減少は1回分だけ
			}
		}

		return amp;
	}

	public virtual bool IsAttractEnabled
	{
		get { return true; }
	}

	public int ResurrectionCount
	{
		get { return resurrectionCount; }
		set { resurrectionCount = value; }
	}

	public StageObject OwnerHandlingTargetObject
	{
		get { return ownerHandlingTargetObject; }
		set { ownerHandlingTargetObject = value; }
	}

	/// <summary>
	/// Saves the controller's current mode in tempTargetMode before overwriting it. Nothing happens
	/// without a controller.
	/// </summary>
	public virtual void SetTargetMode(int mode)
	{
		if (controller != null)
		{
			tempTargetMode = controller.targetMode;
			controller.targetMode = (ControllerBase.TargetMode)mode;
		}
	}

	public int TargetId
	{
		get { return targetId; }
		set { targetId = value; }
	}
	public int CarryingStyleId
	{
		get { return carryingStyleId; }
		set { carryingStyleId = value; }
	}
	public GameObject HitForOtherChara
	{
		get { return hitForOtherChara; }
	}

	public bool IsNPC
	{
		get { return isNPC; }
		set { isNPC = value; }
	}

	public bool IsChatchable
	{
		get { return isChatchable; }
		set { isChatchable = value; }
	}

	// AIの制御更新開始フラグ
	public bool IsStartUp
	{
		get { return isStartUp; }
		set { isStartUp = value; }
	}

	/// <summary>
	/// Update decrements m_GuardCatchTime only while it is positive, so this goes false once the
	/// timer runs out.
	/// </summary>
	public bool IsEnableGuardCatch
	{
		get { return m_GuardCatchTime > 0f; }
	}

	public bool IsGlove
	{
		get { return GetWeaponType() == (int)Refer.WeaponType.Glove; }
	}

	public bool IsUseMentalUpsageWithBurst
	{
		get { return GetWeaponType() == (int)Refer.WeaponType.Glove && IsStyleJob(); }
	}

	protected virtual int GetWeaponType()
	{
		return (int)Refer.WeaponType.None;
	}

	/// <summary>
	/// Positive amounts are zeroed when healing is blocked. Lethal damage is reduced so that 1 HP
	/// remains when death is blocked: Hp 30 with num -50 becomes -29. The hot-springs flag is
	/// always passed to the base as false.
	/// </summary>
	public override int AddHp(int num, bool forceHeal = false, bool isHotSpringsHeal = false)
	{
		if (CanHeal() == false && 0 < num)
		{
			num = 0;
		}

		if (CanDeath() == false && num < 0 && Hp + num <= 0)
		{
			num = 1 - Hp;
		}

		return base.AddHp(num, forceHeal, false);
	}

	/// <summary>
	/// Creates the param on first use. Before that, EndSoulBoost does nothing and
	/// GetSoulBoostDamageRate returns 0.
	/// </summary>
	public void SetupSoulBoost(AttackTable.HitData hit)
	{
		if (soulBoostParam == null)
		{
			soulBoostParam = new SoulBoostParam();
		}

		soulBoostParam.Setup(this, hit);
	}

	public void EndSoulBoost()
	{
		if (soulBoostParam == null)
		{
			return;
		}

		soulBoostParam.End();
	}

	public float GetSoulBoostDamageRate(AttackTable.HitData hit)
	{
		if (soulBoostParam == null)
		{
			return 0f;
		}

		return soulBoostParam.GetDamageRate(hit);
	}

	protected override void Awake()
	{
		base.Awake();

		InitialTransformScale = myTransform.localScale;

		isUpdateOutline = true;

		// The speeds read the getter, not the value 1 just set, so they already include the
		// modifiers in effect at this point.
		MoveSpeedCoefficient = 1;
		WalkSpeed = 1.5f * MoveSpeedCoefficient;
		RunSpeed = 1.5f * MoveSpeedCoefficient;
		DashSpeed = 1.5f * MoveSpeedCoefficient;
		TargetRotate = Quaternion.identity;

		MoveState = MoveStateType.Stop;

		characterManager = Singleton<CharacterManager>.I;
		characterController = SetupCharacterController();

		hitForOtherChara = new GameObject("HitForOtherChara");
		hitForOtherChara.transform.parent = myTransform;
		hitForOtherChara.transform.localPosition = Vector3.zero;
		hitForOtherChara.transform.localScale = Vector3.one;

		if (null != characterController)
		{
			// The trigger capsule is made slightly larger than the movement collider (height +
			// 0.1, radius × 1.2) so that it overlaps nearby characters before their controllers
			// touch.
			var cc = hitForOtherChara.AddComponent<CapsuleCollider>();
			cc.isTrigger = true;
			cc.height = characterController.height + 0.1f;
			cc.radius = characterController.radius * 1.2f;
			cc.center = characterController.center;

			hitForOtherChara.gameObject.layer = LayerMask.NameToLayer("CharacterPusher");

			var pusherListener = hitForOtherChara.AddComponent<CharacterPushListener>();
			pusherListener.parentChara = this;
		}

		// The Rigidbody is added even without a controller, with gravity turned off.
		var rigid = hitForOtherChara.AddComponent<Rigidbody>();
		rigid.useGravity = false;

		IsSkillPlaying = false;
		currentAnimationName = string.Empty;

		rootTransform = SearchTransform("Root", false);

		defence.defencer = this;

		SetStatusColor(this, Color.white);

		Race = 0;
		Race2 = 0;
		Race3 = 0;
		Races.Clear();

		AddHateRatio = 1f;
		AddHatePlus = 0f;

		InitAttenuatorMap();
		InitBadStatusKiller();

		// The pursuit arrays are sized here. Update indexes them up to MovePursuitNum and
		// CounterPursuitNum, so Awake must run before Update.
		MovePursuitTime = new float[MovePursuitNum];
		CounterPursuitTime = new float[CounterPursuitNum];

		IsSpeedForceDefined = false;
		currentSequenceIds.Clear();

		blockType = BlockType.BlockTypeNone;

		m_StatusHolder.SetTarget(this);

		PredationNum = 0;
		recentAttacker = null;

		weakResistDrawInterval = 0;
		weakResistThreshold = null;
	}

	/// <summary>
	/// Reuses an existing CharacterController or adds one, so the result is not null.
	/// </summary>
	protected virtual CharacterController SetupCharacterController()
	{
		CharacterController cc = GetComponent<CharacterController>();
		if (null == cc)
		{
			cc = gameObject.AddComponent<CharacterController>();
		}
		return cc;
	}

	public virtual void StageIn(bool isFirstStage)
	{
		if (controller != null)
		{
			controller.OnStageIn(isFirstStage);
		}
	}

	public virtual void StartUp()
	{
		IsStartUp = true;
	}

	/// <summary>
	/// Includes inactive children and skips renderers that are already listed, so repeated calls
	/// add no duplicates.
	/// </summary>
	protected void SetToonRenderers<T>(GameObject go) where T : Renderer
	{
		T[] renderers = go.GetComponentsInChildren<T>(true);
		for (int i = 0; i < renderers.Length; i++)
		{
			T renderer = renderers[i];
			if (Singleton<GraphicsManager>.I.IsToonRenderesMaterial(renderer.sharedMaterial))
			{
				if (toonRenderers.Contains(renderer))
				{
					continue;
				}

				toonRenderers.Add(renderer);
			}
		}
	}
	
	/// <summary>
	/// 操作可能かどうか
	/// </summary>
	public void SetCollidersState( bool isActive )
	{
		// The movement collider and the push trigger are toggled together. Both are created in
		// Awake.
		characterController.enabled = isActive;
		hitForOtherChara.SetActive( isActive );
	}

	protected override void Start()
	{
		// Renderers under SensorArea are removed after collection so they are excluded even though
		// they are child renderers.
		SetToonRenderers<MeshRenderer>(gameObject);
		SetToonRenderers<SkinnedMeshRenderer>(gameObject);

		if (SensorArea != null)
		{
			Renderer[] sensorAreaRenderers = SensorArea.gameObject.GetComponentsInChildren<Renderer>();
			foreach (Renderer renderer in sensorAreaRenderers)
			{
				toonRenderers.Remove(renderer);
			}
		}

		base.Start();
	}

	/// <summary>
	/// AI thinking runs only in a stage or in town. A disabled controller has all its just-touch
	/// and pursuit timers zeroed before the base update. The timers then count down by DeltaTime3D
	/// and may dip just below zero, which the positive checks treat as expired.
	/// </summary>
	protected override void Update()
	{
		float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;

		if (controller != null)
		{
			if (Singleton<StageManager>.IsValid())
			{
				controller.Thinking();
			}
			else if (Singleton<TownManager>.IsValid())
			{
				controller.Thinking();
			}

			if (controller.enabled == false)
			{
				JustTouchAttackTime = 0;
				SetJustTouchTime(false);
				JustTouchPursuitTime = 0;
				for (int i = 0; i < MovePursuitNum; i++)
				{
					MovePursuitTime[i] = 0;
				}

				for (int i = 0; i < CounterPursuitNum; i++)
				{
					CounterPursuitTime[i] = 0;
				}
			}
		}

		base.Update();

		// Refreshes AddBuffBaseSpeedRate and FixedAddBuffSpeedRate each frame, and
		// MoveSpeedCoefficient reads both.
		UpdateMoveSpeedRate();

		if (0 < JustTouchAttackTime)
		{
			JustTouchAttackTime -= deltaTime;
		}

		if (0 < JustTouchPursuitTime)
		{
			JustTouchPursuitTime -= deltaTime;
		}

		for (int i = 0; i < MovePursuitNum; i++)
		{
			if (0 < MovePursuitTime[i])
			{
				MovePursuitTime[i] -= deltaTime;
			}
		}

		for (int i = 0; i < CounterPursuitNum; i++)
		{
			if (0 < CounterPursuitTime[i])
			{
				CounterPursuitTime[i] -= deltaTime;
			}
		}

		// ステートのAwake前を抜く
		if (StateContext == null || StateContext.CurrentState == null) return;

		if (statusAilments != null && Singleton<InGameManager>.IsValid())
		{
			statusAilments.Update();
		}

		UpdatePosition();

		UpdateNoDamage();
		UpdateIgnoreEnemyAttack();
		UpdateIgnoreStatusDamage();
		UpdateAttackEffect();
		UpdateTargetPriority();
	   	UpdateThinkDelayCounter();

		SetMulColor(StatusColor);
		if (IsEnableGuardCatch )
		{
			m_GuardCatchTime -= deltaTime;
		}

		int actionTimerCount = Util.Size(m_actionTimerList);
		if (actionTimerCount > 0)
		{
			bool isDirty = false;

			// Finished timers are reset and nulled during the loop, then removed in a single pass
			// afterwards, so indices stay stable while iterating.
			for (int i = 0; i < actionTimerCount; ++i)
			{
				ActionTimer actionTimer = m_actionTimerList[i];
				actionTimer.Update(deltaTime);
				if (actionTimer.IsFinished())
				{
					actionTimer.Reset();
					m_actionTimerList[i] = null;
					isDirty = true;
				}
			}

			if (isDirty)
			{
				m_actionTimerList.RemoveAll(actionTimer => actionTimer == null);
			}
		}

		// The loop runs backwards so that RemoveAt does not shift entries that have not been
		// visited yet.
		for (int i = Util.Size(playingEffects) - 1; i >= 0; --i)
		{
			if (playingEffects[i] == null || playingEffects[i].IsDestroyed)
			{
				playingEffects.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Sums the status rates on top of 1. For example, SpeedDown -0.3 plus SpeedUp 0.2 gives 0.9.
	/// </summary>
	private void UpdateMoveSpeedRate()
	{
		float speedRate = 1f;

		speedRate += GetStatusUpRate(Refer.Status.SpeedDown); // スローは移動速度が下がる状態異常
		speedRate += GetStatusUpRate(Refer.Status.BeeInfest); // ビーインフェストは移動速度が下がる状態異常
		speedRate += GetStatusUpRate(Refer.Status.SpeedUp);
		speedRate += GetStatusUpRate(Refer.Status.DebuffSpeedDown);
		// 速度指定はかち合うので最後に付与したものを優先
		speedRate += GetStatusUpRate(Refer.Status.MoveSpeedScale);

		AddBuffBaseSpeedRate = speedRate;

		UpdateFixedAddBuffSpeedRate();
	}

	//-----NOTE:  スキル使用時に必要であれば速度固定後の移動速度のみ再計算(速度固定中に使用した場合に必要となるかも)
	private void UpdateFixedAddBuffSpeedRate()
	{
		if( IsMoveSpeedFixed == false ){
			return;
		}

		float speedRate = 1f;

		speedRate += GetStatusUpRate(Refer.Status.SpeedDown); // スローは移動速度が下がる状態異常
		speedRate += GetStatusUpRate(Refer.Status.BeeInfest); // ビーインフェストは移動速度が下がる状態異常
		speedRate += GetStatusUpRate(Refer.Status.DebuffSpeedDown);

		FixedAddBuffSpeedRate = speedRate;
	}

	/// <summary>
	/// Sets the stored flag and the duration together.
	/// </summary>
	public void SetNoDamage( float time )
	{
		IsNoDamage = true;
		NoDamageTimer = time;
	}
}
