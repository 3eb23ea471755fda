/*
 * Combines the player's combat modifiers into single values that damage, buff and skill
 * calculations can query. It covers guard-shield state with per-level shield data, elemental and
 * action-skill damage-up tables, reject-burst handling, HP/SP recovery caps and hit-data
 * enhancement. Most getters add together several sources: base arrays, kill buffs, status-ailment
 * conditions, update-param tables, HP-condition buffs and leader skills. The shield members share
 * m_shieldLevel as an index into per-level arrays, so a level change alters what ShieldValueMax,
 * HasGuardField and the guard-field getters return. The Init helpers create each buff object once,
 * reset it and clear its has-flag, and the Add methods accumulate per element into arrays that the
 * matching Get methods read back.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Player : Character
{
    //--------------------------------------------------

    // ◆ Baton touch
    public bool IsBatonTouchSkillActive { get; set; }

    /// <summary>
    /// True only while batonTouchRecastTimer is strictly positive. Zero or any negative value
    /// counts as recast finished.
    /// </summary>
    public bool IsBatonTouchSkillRecastTime
    {
        get
        {
            return batonTouchRecastTimer > 0f;
        }
    }

    public float BatonTouchRecastTimeRate
    {
        get
        {
            // Returns 0 when the skill is missing or not recasting, and this check runs first, so
            // batonTouchSkill is only read when both conditions hold.
            if (!HaveBatonTouchSkill || !IsBatonTouchSkillRecastTime)
            {
                return 0f;
            }
            // Fraction of the recast still pending. For example, a timer of 3 with skillRecastTime
            // 12 gives 0.25.
            return batonTouchRecastTimer / batonTouchSkill.skillRecastTime;
        }
    }

    public bool IsEnemyPuppet { get; set; }

    public bool IsPlayingStartUpSkill { get; set; }

    //--------------------------------------------------
    #region Guard
    // ◆ Dependence;Shield
    public bool IsShieldEnable
    {
        get
        {
            // The shield is off unless GlobalDataManager exists and the player's lancerImproveOpen
            // flag is set, whatever the shield type or level.
            if (!(Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_Player.info.lancerImproveOpen))
                return false;
            // Reads the max for the current shield level, cast to int. A max of zero or less means
            // there is no usable shield at this level.
            if ((int)ShieldValueMax <= 0)
                return false;
            // The character also needs at least one of the Guard or SwordGuard special actions
            // available.
            return CanSpecialAttack(Refer.SpecialActionType.Guard) || CanSpecialAttack(Refer.SpecialActionType.SwordGuard);
        }
    }
    public bool LancerImproveEnable
    {
        get
        {
            // Adds the JustGuard special action on top of every IsShieldEnable condition.
            return IsShieldEnable && CanSpecialAttack(Refer.SpecialActionType.JustGuard);
        }
    }
    public bool AdvLancerGuardEnable
    {
        get
        {
            // Needs the ADV_LANCER_GUARD type and LancerImproveEnable, so this also requires the
            // global flag, a positive max and JustGuard.
            return m_shieldType == ShieldType.ADV_LANCER_GUARD && LancerImproveEnable;
        }
    }
    public bool SwordGuardEnable
    {
        get
        {
            // Unlike the advanced lancer guard, sword guard does not depend on JustGuard.
            return IsShieldEnable && m_shieldType == ShieldType.SWORD_GUARD;
        }
    }

    // Whether the shield can cut elemental damage
    public bool IsEnableElementCutShield()
    {
        // Only these two types cut elemental damage. Any other shield type falls outside this
        // check.
        return m_shieldType == ShieldType.SWORD_GUARD || m_shieldType == ShieldType.ADV_LANCER_GUARD;
    }

    public int GetShieldLevelBufEffectId()
    {
        // Only the advanced lancer guard picks its effect id by shield level.
        if (m_shieldType == ShieldType.ADV_LANCER_GUARD)
        {
            // Shield level 0 maps to the Lv1 id and level 1 maps to the Lv2 id.
            if (m_shieldLevel == 0)
            {
                return AdvLancerGuardLv1ShieldLevelBufEffectId;
            }
            if (m_shieldLevel == 1)
            {
                return AdvLancerGuardLv2ShieldLevelBufEffectId;
            }
        }

        // Every other type, and an advanced lancer guard at any level other than 0 or 1, falls
        // back to this fixed id.
        return 4180;
    }

    // Get the parent for shield level buff effect
    public string GetShieldLevelBufEffectParent()
    {
        // Pairs with GetShieldLevelBufEffectId: only the advanced lancer guard names a parent, and
        // every other type gets string.Empty.
        if (m_shieldType == ShieldType.ADV_LANCER_GUARD)
        {
            return "Root";
        }

        return string.Empty;
    }

    // ◆ Shield type: Lancer, Sword, Advanced-Lancer
    public ShieldType GetShieldType()
    {
        return m_shieldType;
    }

    // ShieldValue float value (private)
    private XorFloat ShieldValueFloat { get; set; }

    public XorInt ShieldValue
    {
        get
        {
            //xorfloatにintを代入するとバグる
            float shieldValueFloat = ShieldValueFloat;
            // The float-to-int cast truncates toward zero, so a stored 12.7 reads back as 12.
            int shieldValueInt = (int)shieldValueFloat;

            return (XorInt)shieldValueInt;
        }

        set
        {
            // The setter narrows to int first and then widens to float, so storage always holds a
            // whole number when written through this property.
            ShieldValueFloat = (XorFloat)(float)(int)value;
        }
    }

    // Current shield level
    public int GetShieldLevel()
    {
        return m_shieldLevel;
    }

    // The maximum value of the shield
    public XorInt ShieldValueMax
    {
        get
        {
            // Depends on m_shieldLevel, so changing the level changes this value without any
            // assignment here.
            return GetShieldValueMax(m_shieldLevel);
        }
        set
        {
            // Writes only the slot for the current shield level. Other levels keep their own
            // maxima.
            SetShieldValueMax(m_shieldLevel, value.value);
        }
    }

    // The maximum value of the shield with specified level
    public XorInt GetShieldValueMax(int index)
    {
        // There is no range check. An index outside m_shieldValMax fails in the indexer rather
        // than returning a default.
        return m_shieldValMax[index];
    }

    // The maximum value of the shield with specified level
    public void SetShieldValueMax(int index, int val)
    {
        m_shieldValMax[index] = (XorInt)val;
    }

    // Shield normal damage cut rate (own shield or other's shield)
    public float GetShieldDamageCutRate(bool isMyself)
    {
        // True selects the cut rate of this player's own shield. False selects the rate used when
        // another player's shield is covering this one.
        return isMyself ? m_shieldDamageCutRate : m_otherShieldDamageCutRate;
    }

    // Shield elemental damage cut rate (own shield or other's shield)
    public float GetShieldElementDamageCutRate(bool isMyself)
    {
        return isMyself ? m_shieldElementDamageCutRate : m_otherShieldElementDamageCutRate;
    }

    // Check shield break
    public bool IsShieldBreak { get; private set; }

    // Shield break time (it represents time from shield break)
    public XorFloat ShieldBreakTime { get; private set; }

    // Status (internal values) [Read-only]
    // Helps to know whether this character is blocking
    public bool isShielding { get; private set; }

    public int GetGuardPlayerStageObjectId()
    {
        // The guard player only matters when a shield guard is active and the guarding player uses
        // ADV_LANCER_GUARD. Every other case returns this player's own id.
        if (shieldGuardData.IsShieldGuardActive() 
            && shieldGuardData.GetShieldGuardPlayer().GetShieldType() == ShieldType.ADV_LANCER_GUARD)
        {
            // This player's own shielding takes precedence: it is credited even when an advanced
            // lancer guard from someone else is also active.
            bool isMyselfGuard = isShielding;
            if (isMyselfGuard)
            {
                return Singleton<StageManager>.I.GetStageObjectId(this);
            }
            // Otherwise the id of the advanced lancer who is guarding this player is returned.
            return Singleton<StageManager>.I.GetStageObjectId(shieldGuardData.GetShieldGuardPlayer());
        }
        else
        {
            return Singleton<StageManager>.I.GetStageObjectId(this);
        }
    }

    // Get Responsible player StageObject when guard.
    public Player GetGuardPlayer(DamageData damage)
    {
        // A GuardStgObjId of -1 means no guard was recorded on this damage. This and each later
        // failure fall back to this player.
        if (damage.GuardStgObjId == -1)
        {
            return this;
        }
        StageObject stageObject = Singleton<StageManager>.I.GetStageObject(damage.GuardStgObjId);
        if (stageObject == null)
        {
            return this;
        }
        // An as-cast gives null for objects that are not a Character or not a Player, and the null
        // check below catches both.
        Character character = stageObject as Character;
        Player player = character as Player;
        if (player == null)
        {
            return this;
        }
        // Only an advanced lancer guard moves responsibility to another player. Every other shield
        // type stays with this player.
        if (player.GetShieldType() == ShieldType.ADV_LANCER_GUARD)
        {
            return player;
        }
        return this;
    }

    // ◆ SP cost reduction
    public float SpCostReductionRate { get; set; }

    // ◆ Counter
    // Rate
    public float CounterRate { get; private set; }



    // ◆ Dependence: RejectBurst
    // Setup RejectBurst
    public void SetupRejectBurst()
    {
        // The reject-burst methods do nothing when m_rejectBurstParam is null, so callers need not
        // check first.
        if (m_rejectBurstParam == null) { return; }

        m_rejectBurstParam.Setup();
    }

    /// <summary>
    /// May return null. Unlike the other reject-burst members, callers must handle that case
    /// themselves.
    /// </summary>
    public RejectBurstParam GetRejectBurstParam() {
        return m_rejectBurstParam;
    }

    // End of RejectBurst
    public void EndRejectBurst()
    {
        if (m_rejectBurstParam == null) { return; }

        m_rejectBurstParam.End();
    }

    // Get damage rate of RejectBurst
    public float GetRejectBurstDamageRate()
    {
        // With no reject-burst parameter the damage rate is 0.
        if (m_rejectBurstParam == null) { return 0.0f; }

        return m_rejectBurstParam.GetDamageRate();
    }

    // RejectBurst reset
    public void ResetRejectBurst()
    {
        if (m_rejectBurstParam == null) { return; }

        m_rejectBurstParam.Reset();
    }
    #endregion //

    #region DamageRate

    // ◆ Shield type is the Lancer, the amount of increase in SP recovery Content of shield
    public float ShieldSPRUpValue { get { return shieldSPRUpValue; } }

    public float AddShieldSPRUpValue
    {
        get { return m_addShieldSPRUpValue; }
        set { m_addShieldSPRUpValue = value; }
    }

    // ◆ Counter
    // SP Recovery Value
    public float CounterSpRecoverValue { get; private set; }

    // ◆ Damage up
    // Damage up rate (when back attack)
    public float BackAttackDamageUpRate { get; private set; }

    // Damage up of  normal attack after counter
    public float CounterAttackDamageUpRate { get; private set; }

    // Attribute damage up rate after counter
    public float CounterAttackElementUpRate { get; private set; }

    // Rejust dodging  Skill activation time increase rate
    public float JustTouchTimeUpRate { get; private set; }

    // Critical damage increase value (Action Skill)
    public float CriticalActionDamageUpRate
    {
        get
        {
            // The same status-ailment bonus is added to the action-skill critical rate and to the
            // normal-attack critical rate below.
            return criticalActionDamageUpRate + criticalDamageUpRateForStatusAilmentCondition;
        }
    }

    // Critical damage increase value (Normal attack)
    public float CriticalNormalDamageUpRate
    {
        get
        {
            return criticalNormalDamageUpRate + criticalDamageUpRateForStatusAilmentCondition;
        }
    }

    // ◆ Critical generator
    public float CriticalOccurrenceUpRate { get; private set; }

    // Constant damage amount for barrier attack
    public int DtBarrierAttackVal { get; private set; }

    // ◆ Killer booster
    // Attack speed  increase rate
    public float KillerBoostRate { get; private set; }

    #endregion //

    // ◆ Status abnormality
    public float BadStatusTimeUpRate
    {
        get
        {
            return badStatusTimeUpRate;
        }
    }


    //--------------------------------------------------
    // Is the behavior to be disabled when dead

    public bool IsActiveOffInDead { get; set; }

    // Action to be performed in the event of state change (delegate)
    public System.Action OnShowWeapon { get; set; }
    public System.Action OnHideWeapon { get; set; }

    // Action to be performed in the event of state change
    public System.Action<bool> OnWeaponVisible { get; set; }



    // Damage absorption rate
    // Absorb HP rate of damage amount from the target
    public float GetDamageHpAbsorptionRate(DamageData damage, bool bActionSkill)
    {
        // Sums the flat and dynamic absorption rates, then adds one of the two attack-kind rates
        // depending on bActionSkill.
        float addRate = damageHpAbsorptionRate + damageHpDinamicallyAbsorptionRate;
        addRate += (bActionSkill ? damageHpDinamicallyAbsorptionRateAS : damageHpDinamicallyAbsorptionRateNormal);
        // A null damage skips only the transform bonus. For example, 0.05 flat + 0.02 dynamic +
        // 0.03 action skill gives 0.10.
        if (damage != null && damage.IsChanging)
        {
            addRate += damageHpAbsorptionRateWithChange;
        }
        return addRate;
    }

    // Status effect time
    public override float GetBuffTime(float time)
    {
        float addValue = BuffTimeUpValue;
        // The leader skill adds a flat amount keyed by weapon type and card tribes, and only when
        // a valid leader skill exists.
        InGameLeaderSkill inGameLeaderSkill = GetValidLeaderSkill();
        if (inGameLeaderSkill != null)
        {
            addValue += inGameLeaderSkill.GetBuffTimeUpValue(EquipWeapon.type, unit.Card.TribeTypes);
        }
        // The force rate multiplies after the flat bonus, so it scales that bonus too. Time 10,
        // rate 0.2, add 2, force 0.5 gives (10*1.2+2)*1.5 = 21.
        return (time * (1f + BuffTimeUpRate) + addValue) * (1f + BuffForceTimeUpRate);
    }

    // Skill recast time
    public float GetSkillCoolTime(float time)
    {
        float addValue = SkillCoolTimeValue;
        // Rate first, then the flat value, with no clamp. Time 20, rate -0.25, value -1 gives
        // 20*0.75-1 = 14, and large negative values can push the result below zero.
        return time * (1f + SkillCoolTimeRate) + addValue;
    }

    // Attribute Critical corresponding damage increase rate
    public float GetElementCriticalDamageUp(int element)
    {
        float result = 0.0f;
        if (elementCriticalBaseDamageUp != null)
        {
            // A null table gives 0. Otherwise every matching entry is summed, not just the first
            // one.
            for (int i = 0; i < elementCriticalBaseDamageUp.Length; ++i)
            {
                // Entries typed None apply to every element, so they add onto any element-specific
                // entries.
                if (elementCriticalBaseDamageUp[i].type == element || elementCriticalBaseDamageUp[i].type == (int)Refer.ElementType.None)
                {
                    result += elementCriticalBaseDamageUp[i].rate;
                }
            }
        }

        return result;
    }

    //--------------------------------------------------
    // ◆ Kill bonus

    private void InitKillBuff()
    {
        // The buff object is created only once and reused on later calls. Init resets it, and the
        // flag records that no kill buff is held yet.
        if (OnKillBuff == null)
        {
            OnKillBuff = new KillBuffParam();
        }
        OnKillBuff.Init();
        hasKillBuff = false;
    }

    //--------------------------------------------------
    // ◆ Effect OnDamage

    private void InitOnDamageBuff()
    {
        if (OnDamageBuff == null)
        {
            OnDamageBuff = new OnDamageBuffParam();
        }
        OnDamageBuff.Init();
        hasOnDamageBuff = false;
    }

    //--------------------------------------------------
    // ◆ Effect SameEnemyChain

    private void InitSameEnemyChainBuff()
    {
        // sameEnemyChain is not null-checked here, so it must exist before this reset runs.
        sameEnemyChain.Clear();
    }

    // ◆ Parameter that is referenced at the time of action skill
    //--------------------------------------------------
    private void InitOnActionSkillBuff()
    {
        // Same create-once, reset and clear-flag pattern as the kill buff.
        if (OnActionSkillBuff == null)
        {
            OnActionSkillBuff = new OnActionSkillBuffParam();
        }
        OnActionSkillBuff.Init();
        hasOnActionSkillBuff = false;
    }

    // ◆ Strengthening
    //--------------------------------------------------

    private void InitOnActionHpConditionAndUseSkillBuff()
    {
        // Uses the same OnActionSkillBuffParam type as the action-skill buff, but a separate
        // instance with its own flag.
        if (OnActionHpConditionAndUseSkillBuff == null)
        {
            OnActionHpConditionAndUseSkillBuff = new OnActionSkillBuffParam();
        }
        OnActionHpConditionAndUseSkillBuff.Init();
        hasOnActionHpConditionAndUseSkillBuff = false;
    }
    //--------------------------------------------------

    // Mind
    public MentalUpsageParam ParamMentalUpsage { get { return paramMentalUpsage; } }
    //--------------------------------------------------

    public override float ShadowCloneStandSpeed
    {
        get
        {
            // Scales with the current attack speed rate, so attack-speed changes move the clone's
            // stand speed as well.
            return AttackSpeedRate * shadowSpeedAdjustRate;
        }
    }

    //--------------------------------------------------

    public override bool IsTargetable
    {
        get
        {
            // stealth
            if (IsStealth())
            {
                // Stealth hides the player from targeting without touching the stored base value,
                // which applies again once stealth ends.
                return false;
            }
            return base.IsTargetable;
        }
        set
        {
            // The setter always writes through to the base, even while stealth makes the getter
            // return false.
            base.IsTargetable = value;
        }
    }

    // Reinforcement of the counter value spreads
    public override bool EnableSpreadReinforcement
    {
        get
        {
            return m_EnableSpreadReinforcement;
        }
        protected set
        {
            m_EnableSpreadReinforcement = value;
        }
    }

    // ◆ Parameter that is referenced at the time of action skill
    // Action skill damage up rate

    public float ActionSkillBuffRate
    {
        get
        {
            return _actionSkillBuffRate;
        }
        private set
        {
            // Runs on every assignment, even of the same value, and before the new rate is stored.
            ClearCachedSkillAttackValueForAI();
            _actionSkillBuffRate = value;
        }
    }

/// <summary>
/// Sums the buff rate with a leader-skill bonus chosen by the skill's category, weapon type and
/// card tribes.
/// </summary>
public float GetActionSkillUpRate(int skillId)
{
    // Leader skills with equipping weapon condition
    float leaderSkillAtkUpRate = 0.0f;
    InGameLeaderSkill inGameLeaderSkill = GetValidLeaderSkill();
    ActionSkillTable.Data skillData;
    // TryGetValue also covers unknown skill ids: these, or a missing leader skill, leave the bonus
    // at 0.
    if (inGameLeaderSkill != null && ActionSkillTable.Datas.TryGetValue(skillId, out skillData))
    {
        leaderSkillAtkUpRate = inGameLeaderSkill.GetCategoryActionSkillUpRate(EquipWeapon.type, unit.Card.TribeTypes, (int)skillData.category);
    }
    return ActionSkillBuffRate + leaderSkillAtkUpRate;
}

    // Attack damage increase rate
    public float AttackNormalDamageUpRate
    {
        get
        {
            return attackNormalDamageUpRate;
        }
        protected set
        {
            attackNormalDamageUpRate = value;
        }
    }

    // Damage increase rate
    public float AttackDamageUpRate
    {
        get
        {
            return attackDamageUpRate;
        }
        protected set
        {
            attackDamageUpRate = value;
        }
    }

    // ◆ Next action SP downs rate
    float nextSkillSpDownRate
    {
        get
        {
            float rate = 0.0f;

            // Rejust initial attack  check SP reduction
            CharacterStatusSkillSpDownTimes statusSkillSpDownTimes = GetStatus(Refer.Status.SkillSpDownTimes) as CharacterStatusSkillSpDownTimes;
            // Starts from the rate of a directly applied SkillSpDownTimes status, or 0 when there
            // is none.
            if (statusSkillSpDownTimes != null)
            {
                rate = statusSkillSpDownTimes.GetRate();
            }
            // Reserve SP to 1 in order to ignore the SP consumption of the skill
            CharacterStatusSpMax statusSpMax = GetStatus(Refer.Status.SpMax) as CharacterStatusSpMax;
            // A direct SpMax status forces the rate to 1.0 and replaces whatever came before.
            if (statusSpMax != null)
            {
                rate = 1.0f;
            }
            // Multi buff edition
            CharacterStatusMultiBuff statusMultiBuff = GetStatus(Refer.Status.MultiBuff) as CharacterStatusMultiBuff;
            // Statuses nested inside a MultiBuff are checked after the direct ones.
            if (statusMultiBuff != null)
            {
                // Rejust initial attack  check SP reduction
                CharacterStatusSkillSpDownTimes temp_statusSkillSpDownTimes =
                    statusMultiBuff.GetStatus(Refer.Status.SkillSpDownTimes) as CharacterStatusSkillSpDownTimes;
                if (temp_statusSkillSpDownTimes != null)
                {
                    // Adds to the running value, including a forced 1.0. A direct 0.3 plus a
                    // nested 0.2 gives 0.5.
                    rate += temp_statusSkillSpDownTimes.GetRate();
                }
                // Reserve SP to 1 in order to ignore the SP consumption of the skill
                CharacterStatusSpMax temp_statusSpMax =
                    statusMultiBuff.GetStatus(Refer.Status.SpMax) as CharacterStatusSpMax;
                if (temp_statusSpMax != null)
                {
                    // A nested SpMax resets the rate to exactly 1.0, dropping any amounts added
                    // before it.
                    rate = 1.0f;
                }
            }
            return rate;
        }
    }

    // ◆ Action boost
    public float ActionUpRate { get; set; }

    // Action until the end boost
    public float ActionUpRateToTheEnd { get; set; }

    // ◆ Action skill damage rate
public float ActionSkillDamageRate { get; set; }

        
    // ◆ Action skill charging compression rate
    public float ReduceChargeTimeRate
    {
        get
        {
			// Sums the fixed reduction rate and the fluctuating reduction rate.
			return reduceChargeTimeRate + fluctuationReduceChargeTimeRate;
        }
    }

    // ◆ Modifier charging combo rate reduce
    #region ActionChargeMode
    // Action skill charge mode
    public int ActionChargeMode { get; set; }

    // Reduce skill charge rate (by charge mode)
    public int ReduceComboChargeNum
    {
        // Only this class can set it. Other code reads it.
        get { return reduceComboChargeNum; }
        private set { reduceComboChargeNum = value; }
    }
    #endregion //

    #region Mode

    //--------------------------------------------------

    // [Section] ～Attack correction table

    //--------------------------------------------------
    // ◆ Mode/Elements

    // Access to the array of effective upside - Normal
    public float[] ElementUpRateArray { get { return elementUpRateArray; } }

    // Access to the array of number of effects plus - Normal
    public int[] ElementUpFixedArray { get { return elementUpFixedArray; } }

    // Attribute damage increase rate - Add
    public void AddElementUpRate(float[] upRateArray)
    {
        // Adds element by element over the argument's length, so the argument must not be longer
        // than elementUpRateArray. Repeated calls keep accumulating, because nothing here resets
        // the array.
        for (int i = 0; i < upRateArray.Length; ++i)
        {
            elementUpRateArray[i] += upRateArray[i];
        }
    }

    // Attribute damage increase rate - Reference

    public float GetElementUpRate(int elementType)
    {
        float elementUpRate = 0.0f;
        // Starts from the accumulated base rate for this element index.
        elementUpRate += elementUpRateArray[elementType];
        // Attribute damage increase rate after counter
        if (IsJustDodgeAttack(GetCurrentSkillId()))
        {
            // The counter bonus counts only while the current skill is a just-dodge attack.
            elementUpRate += CounterAttackElementUpRate;
        }
        // This sum reads the normal elemental update table, while the normal and action-skill
        // getters below read the special table.
        elementUpRate += UpdateParamNormalElementalUpRate[elementType];
        // Strengthening
        if (OnActionHpConditionAndUseSkillBuff != null)
        {
            // The HP-condition buff adds its own per-element rate when that buff object exists.
            elementUpRate += OnActionHpConditionAndUseSkillBuff.addElementUpRateArray[elementType];
        }

        return elementUpRate;
    }

    // Number of effects increase Eraser - Add

    public void AddElementUpFixed(int[] upFixedArray)
    {
        // Same accumulation rule as AddElementUpRate, but for flat integer amounts.
        for (int i = 0; i < upFixedArray.Length; ++i)
        {
            elementUpFixedArray[i] += upFixedArray[i];
        }
    }

    // Number of effects increase Eraser - Reference

    public int GetElementUpFixed(int elementType)
    {
        return elementUpFixedArray[elementType];
    }



    // --

    public int[] ElementNormalUpFixedArray
    {
        get { return elementNormalUpFixedArray; }
    }

    public float[] ElementNormalUpRateArray
    {
        get { return elementNormalUpRateArray; }
    }

    // Element damage up rate - Add

    public void AddElementNormalUpRate(float[] upRateArray)
    {
        // Accumulates into the normal-attack rate array, which GetElementNormalUpRate adds to its
        // other sources.
        for (int i = 0; i < upRateArray.Length; ++i)
        {
            elementNormalUpRateArray[i] += upRateArray[i];
        }
    }

    // Attribute damage increase rate - Reference

    public float GetElementNormalUpRate(int elementType)
    {
        // Kill buff
        float elementNormalUpRate = (OnKillBuff == null) ? 0.0f : OnKillBuff.addElementNormalUpRateArray[elementType];
        // Status ailment condition
        elementNormalUpRate += (statusAilmentCondtions == null) ? 0.0f : statusAilmentCondtions.GetElementUpRate(this, elementType);
        // A null kill buff or null ailment conditions contribute 0. The special update table is
        // always added.
        elementNormalUpRate += UpdateParamSpecialElementalUpRate[elementType];

        if (OnActionHpConditionAndUseSkillBuff != null)
        {
            elementNormalUpRate += OnActionHpConditionAndUseSkillBuff.addElementNormalUpRateArray[elementType];
        }
        // The base array is added last. For example, base 0.1 + kill 0.05 + ailment 0.02 + update
        // 0.03 gives 0.2.
        return elementNormalUpRateArray[elementType] + elementNormalUpRate;
    }

    // Element damage up factor - Reference

    public int GetElementNormalUpRateValue(int attackValue, int elementType)
    {
        float rate = GetElementNormalUpRate(elementType);

        // Converts the product of attack and the combined rate to an int. Attack 200 at rate 0.15
        // gives a product of 30.
        return Util.Ftoi(attackValue * rate);
    }


    //--

    // Number of normal attack effect increase eraser - Add

    public void AddElementNormalUpFixed(int[] upFixedArray)
    {
        // Accumulates flat normal-attack amounts per element, under the same length rule as the
        // other Add methods.
        for (int i = 0; i < upFixedArray.Length; ++i)
        {
            elementNormalUpFixedArray[i] += upFixedArray[i];
        }
    }

    // The number of normal attack effect increase eraser - Reference

    public int GetElementNormalUpFixed(int elementType)
    {
        return elementNormalUpFixedArray[elementType];
    }


    //--

    // Access to the array of action skill element damage up

    public float[] ElementActionSkillUpRateArray
    {
        get { return elementActionSkillUpRateArray; }
    }

    // Access to the array of action skill element damage up(Fix)

    public int[] ElementActionSkillUpFixedArray
    {
        get { return elementActionSkillUpFixedArray; }
    }

    // Action skill attack damage up
    public void AddElementActionSkillUpRate(float[] upRateArray)
    {
        // Accumulates action-skill rates per element into the array read by
        // GetElementActionSkillUpRate.
        for (int i = 0; i < upRateArray.Length; ++i)
        {
            elementActionSkillUpRateArray[i] += upRateArray[i];
        }
    }

    // Action skill attribute damage up rate - Reference

    public float GetElementActionSkillUpRate(int elementType)
    {
        // Kill buff
        float elementActionSkillUpRate = (OnKillBuff == null) ? 0.0f : OnKillBuff.addElementActionSkillUpRateArray[elementType];
        // Status ailment condition
        elementActionSkillUpRate += (statusAilmentCondtions == null) ? 0.0f : statusAilmentCondtions.GetElementUpRate(this, elementType);
        // Mirrors GetElementNormalUpRate, but reads the action-skill arrays of the kill buff and
        // HP-condition buff.
        elementActionSkillUpRate += UpdateParamSpecialElementalUpRate[elementType];

        if (OnActionHpConditionAndUseSkillBuff != null)
        {
            elementActionSkillUpRate += OnActionHpConditionAndUseSkillBuff.addElementActionSkillUpRateArray[elementType];
        }
        // The ailment and special update terms are the same ones the normal-attack rate adds, so
        // they apply to both kinds of attack.
        return elementActionSkillUpRateArray[elementType] + elementActionSkillUpRate;
    }


    // Action skill element damage up factor - Reference

    public int GetElementActionSkillUpRateValue(int attackValue, int elementType)
    {
        float rate = GetElementActionSkillUpRate(elementType);

        // Same conversion as the normal-attack variant, using the action-skill rate.
        return Util.Ftoi(attackValue * rate);
    }

    // --

    // Action skill damage up number plus

    public void AddElementActionSkillUpFixed(int[] upFixedArray)
    {
        for (int i = 0; i < upFixedArray.Length; ++i)
        {
            elementActionSkillUpFixedArray[i] += upFixedArray[i];
        }
    }

    // Action skill attribute damage up factor - Reference

    public int GetElementActionSkillUpFixed(int elementType)
    {
        return elementActionSkillUpFixedArray[elementType];
    }


    //--------------------------------------------------

    //--------------------------------------------------
    // ◆ Mode/Skills

    // Special damage up prix - Reference
    public float GetSpecialActionDamageUpRate(int actionType)
    {
        // Rates from the parameter-up table and the condition table are summed. A missing key
        // contributes 0.
        float rate = 0.0f;
        // For parameter up
        if (SpecialActionDamageUpRate.ContainsKey(actionType))
        {
            rate += SpecialActionDamageUpRate[actionType];

        }
        if (ConditionSpecialActionDamageUpRate.ContainsKey(actionType))
        {
            rate += ConditionSpecialActionDamageUpRate[actionType];
        }
        return rate;
    }

    // Special SP recovery amount up factor - Reference
    public int GetSpecialActionSPRUpValue(int actionType)
    {
        int actionSkillSPRUpFixed = 0;
        if (SpecialActionSPRUpValue.ContainsKey(actionType))
        {
            // The parameter-up value is cast to int before the add, so any fraction is dropped.
            // For example, 2.9 adds 2.
            actionSkillSPRUpFixed += (int)SpecialActionSPRUpValue[actionType];
        }
        if (ConditionSpecialActionSPRUpValue.ContainsKey(actionType))
        {
            actionSkillSPRUpFixed += ConditionSpecialActionSPRUpValue[actionType];
        }
        return actionSkillSPRUpFixed;
    }

    // Special element damage up prix - Reference
    public float GetSpecialActionElementDamageUpRate(int actionType)
    {
        // Same two-table sum for the element rate, and an action type found in neither table gives
        // 0.
        float attributeRate = 0.0f;
        if (SpecialActionElementDamageUpRate.ContainsKey(actionType))
        {
            attributeRate += SpecialActionElementDamageUpRate[actionType];
        }
        if (ConditionSpecialActionElementDamageUpRate.ContainsKey(actionType))
        {
            attributeRate += ConditionSpecialActionElementDamageUpRate[actionType];
        }
        return attributeRate;
    }


    // Initialization of damage up by action skill category table
    private void InitActionSkillCategoryBuff()
    {
        // The slot count comes from the enum's name count, so actionSkillCategoryBuffArray needs
        // at least that many slots.
        int categoryCount = System.Enum.GetNames(typeof(Refer.ActionSkillCategory)).Length;
        for (int i = 0; i < categoryCount; ++i)
        {
            // Each slot is replaced with a fresh instance, so anything accumulated earlier is
            // discarded.
            actionSkillCategoryBuffArray[i] = new PassiveSkill.ActionSkillCategoryBuff();
        }
    }

    // Setting of damage up for action skill category table
    private void SetActionSkillCategoryBuff(PassiveSkill.ActionSkillCategoryBuff[] array)
    {
        // Adds onto the existing slots, so InitActionSkillCategoryBuff must have filled them
        // first. Repeated calls stack.
        for (int i = 0; i < array.Length; ++i)
        {
            actionSkillCategoryBuffArray[i].atkUpRate += array[i].atkUpRate;
            actionSkillCategoryBuffArray[i].elementAtkUpRate += array[i].elementAtkUpRate;
        }
    }

    // Damage rate up by action skill category - Reference
    public float GetActionSkillCategoryAtkBuffRate(int skillId)
    {
        // Unknown skill ids give 0. Known ids look up their slot by category index.
        if (ActionSkillTable.Datas.ContainsKey(skillId))
        {
            ActionSkillTable.Data skillData = ActionSkillTable.Datas[skillId];
            return actionSkillCategoryBuffArray[(int)skillData.category].atkUpRate;
        }
        return 0.0f;
    }

    // Action skill category to attribute damage up rate - Reference
    public float GetActionSkillCategoryElementAtkBuffRate(int skillId)
    {
        // Same lookup as the attack rate, but returns the element part of the category buff.
        if (ActionSkillTable.Datas.ContainsKey(skillId))
        {
            ActionSkillTable.Data skillData = ActionSkillTable.Datas[skillId];
            return actionSkillCategoryBuffArray[(int)skillData.category].elementAtkUpRate;
        }
        return 0.0f;
    }

    #endregion //

    #region Temporary
    //--------------------------------------------------

    // [Section] ..Temporary

    //--------------------------------------------------
    // ◆ change
    // Element acquisition

    public Refer.ElementType GetElement(AttackTable.HitData hit, bool isActionSkill)
    {
        // Action skill
        if (isActionSkill && hit != null)
        {
            // Ignoring the reserve element needs all three conditions: no 2-player coop, slot 4,
            // and not every playable slot under AI.
            bool ignoreReserverElement = !Singleton<CoopManager>.I.IsCoop2p && PlayerSlotNo == 4 && !Singleton<InGameManager>.I.IsAllPlayableModeAI();
            // A reserve-element hit reads its element from the reserve index in num0, unless the
            // reserve element is being ignored.
            if (hit != null && hit.effect == (int)Refer.Status.UseReserverElement && !ignoreReserverElement)
            {
                int reserverElement = GetReserverElement(hit.num0);
                // -1 from the reserve lookup becomes ElementType.None.
                if (reserverElement == -1)
                {
                    return Refer.ElementType.None;
                }
                return (Refer.ElementType)reserverElement;
            }
            // Action skills otherwise use the hit's element directly and skip every status check
            // below.
            return (Refer.ElementType)hit.elem;
        }

        // special
        if (hit != null)
        {
            // A carrying-style change takes priority over element transformation and uses the
            // hit's element.
            CharacterStatusCarryingStyleChange statusCarryingStyleChange = GetStatus(Refer.Status.CarryingStyleChange) as CharacterStatusCarryingStyleChange;
            if (statusCarryingStyleChange != null)
            {
                return (Refer.ElementType)hit.elem;
            }
        }
        // element transformation
        CharacterStatusElementUp statusElementUp = GetStatus(Refer.Status.ElementUp) as CharacterStatusElementUp;
        // Element transformation applies even when hit is null and overrides the remaining rules.
        if (statusElementUp != null)
        {
            return statusElementUp.GetElement();
        }

        if (hit != null)
        {
            CharacterStatusShadowCloneFunnel statusShadow = GetStatus(Refer.Status.ShadowCloneFunnel) as CharacterStatusShadowCloneFunnel;
            CharacterStatusChangeNormalAttack statusNormalAttack = GetStatus(Refer.Status.ChangeNormalAttack) as CharacterStatusChangeNormalAttack;
            CharacterStatus statusMode = GetStatus(Refer.Status.ModeChange);
            CharacterStatus statusSuperParamUp = GetStatus(Refer.Status.SuperParamUp);
            CharacterStatus statusShadowDownClear = GetStatus(Refer.Status.ShadowCloneFunnelDownClear);

            // Any one of these five statuses lets the hit's element win, but only when that
            // element is non-zero.
            if (statusShadow != null || statusNormalAttack != null || statusMode != null || statusSuperParamUp != null || statusShadowDownClear != null)
            {
                Refer.ElementType hitElement = (Refer.ElementType)hit.elem;
                // A zero element falls through to the default weapon or card element.
                if (hitElement != 0) return hitElement;
            }
        }

        // by default
        if (!this.EquipWeapon.HasElement && this.unit.Card.HasElement)
        {
            // The card's element is used only when the weapon has none and the card has one.
            return (Refer.ElementType)this.unit.Card.elementType;
        }

        // Otherwise the weapon's element is returned, whether or not the card has one.
        return this.EquipWeapon.Element;
    }

    // Element attribute value
    public int GetElementAttack(AttackTable.HitData hit, bool isActionSkill)
    {
        // Basic attack
        int addAttack = hit.elemAtk;

        // Action skill
        if (isActionSkill)
        {
            // hit.elemAtk is already read above, so callers must pass a non-null hit. The
            // reserve-ignore test matches the one in GetElement.
            bool ignoreReserverElement = !Singleton<CoopManager>.I.IsCoop2p && PlayerSlotNo == 4 && !Singleton<InGameManager>.I.IsAllPlayableModeAI();
            if (hit != null && hit.effect == (int)Refer.Status.UseReserverElement && !ignoreReserverElement)
            {
                // The reserve attack is computed from the reserve index and the hit's base element
                // attack.
                return GetReserverElementAttack(hit.num0, addAttack);
            }
            // Other action-skill hits keep the hit's own element attack.
            return addAttack;
        }

        // special: Element transformation
        CharacterStatusElementUp statusElementUp = GetStatus(Refer.Status.ElementUp) as CharacterStatusElementUp;
        if (statusElementUp != null)
        {
            // Element transformation supplies its own attack value and replaces the weapon and
            // card values.
            return statusElementUp.GetElementAttack();
        }

        // By default, the basic weapon attribute ratio applies
        if (!this.EquipWeapon.HasElement && this.unit.Card.HasElement)
        {
            // When only the card has an element, the card's element attack alone is returned.
            return this.unit.Card.elementAtk;
        }

        // Add the card's element attack if it matches the weapon's element
        int weaponAddAttack = 0;
        // The card adds its element attack only when its element matches the weapon's. Weapon fire
        // 50 with card fire 20 gives 70, while a card of another element leaves 50.
        if ((int)EquipWeapon.Element == unit.Card.elementType)
        {
            weaponAddAttack = unit.Card.elementAtk;
        }

        return EquipWeapon.ElementAttack + weaponAddAttack;
    }

    //--------------------------------------------------

    // ◆ Advantage/disadvantage
    // Advantageous attribute

    public override bool IsAdvantagedElement(Refer.ElementType element)
    {
        // The card's advantage table is used when unit and card exist. Otherwise the base class
        // decides.
        if (unit != null && unit.Card != null)
        {
            return unit.Card.IsAdvantage(element);
        }
        return base.IsAdvantagedElement(element);
    }

    // Enemy disadvantageous attribute

    public override bool IsDisAdvantagedElement(Refer.ElementType element)
    {
        // Same card-first fallback as IsAdvantagedElement, for disadvantaged elements.
        if(unit != null && unit.Card != null)
        {
            return unit.Card.IsDisAdvantage(element);
        }
        return base.IsDisAdvantagedElement(element);
    }

    // ◆ Special value correction
    // Attack value correction

    public override float GetAttackUpRate()
    {
        int fixedAttackValue = AttackValue;
        // With charge parameter-up active and a positive attack-up rate, the limit-adjusted value
        // replaces AttackValue.
        if (IsEnableChargeParamUpPassiveSkill)
        {
            float atkUpRate = GetParameterRateChargeParamUp(Refer.PassiveSkillParameterUpCategory.AtkUp);
            if (atkUpRate > 0.0f)
            {
                fixedAttackValue = GetCalcLimitRateAdjustParam(Refer.PassiveSkillParameterUpCategory.AtkUp, AttackValue, atkUpRate);
            }
        }
        if (unit != null)
        {
            // The unit's extra attack is added to whichever value was chosen.
            fixedAttackValue += (int)unit.ExtraParam.atk;
        }
        if (IsAdvancedJob())
        {
            // Town of attack up rate
            float townAddAtkRate = unit.TownAddAtkRate;
            InGameLeaderSkill inGameLeaderSkill = GetValidLeaderSkill();
            if (inGameLeaderSkill != null)
            {
                // A leader skill scales the town bonus. For example, town 0.1 with building-effect
                // 0.5 gives 0.15.
                townAddAtkRate += unit.TownAddAtkRate * inGameLeaderSkill.BuildingEffectUpRate;
            }
            // The town bonus portion of base attack is subtracted, so it does not appear in the
            // reported rate. Base 1000 at 0.15 removes 150.
            fixedAttackValue -= Util.Ftoi((int)baseAttackValue * townAddAtkRate);
        }

        // Percent above base. Attack 1200 over base 1000 gives (1.2-1)*100 = 20, and float
        // division keeps the fraction.
        return ((float)(fixedAttackValue / (float)((int)baseAttackValue)) - 1) * 100;
    }

    // Defense value correction
    public override float GetDefenceUpRate()
    {
        int revDef = defence.DefenseValue;
        if (IsEnableChargeParamUpPassiveSkill)
        {
            float defUpRate = GetParameterRateChargeParamUp(Refer.PassiveSkillParameterUpCategory.DefUp);
            if (defUpRate > 0.0f)
            {
                // Same limit adjustment as attack, but without any extra-param or town terms.
                revDef = GetCalcLimitRateAdjustParam(Refer.PassiveSkillParameterUpCategory.DefUp, defence.DefenseValue, defUpRate);
            }
        }
        // Percent above base defence. Defence 900 over base 1000 gives -10.
        return ((float)(revDef / (float)((int)baseDefenseValue)) - 1) * 100; // percent
    }

    // Hit % value correction

    public override float GetHitUpRate()
    {
        int revHit = Hit;
        if (IsEnableChargeParamUpPassiveSkill)
        {
            float hitUpRate = GetParameterRateChargeParamUp(Refer.PassiveSkillParameterUpCategory.HitUp);
            if (hitUpRate > 0.0f)
            {
                // Hit uses the same charge adjustment, and then the unit's extra hit is added
                // below.
                revHit = GetCalcLimitRateAdjustParam(Refer.PassiveSkillParameterUpCategory.HitUp, Hit, hitUpRate);
            }
        }
        if (unit != null)
        {
            revHit += (int)unit.ExtraParam.hit;
        }
        // Percent above base hit, using the same formula as attack and defence.
        return ((float)(revHit / (float)((int)baseHit)) - 1) * 100;
    }

    // Charge the party to be calculated
    private bool IsEnableChargeParamUpPassiveSkill
    {
        // Needs a charge mode of 0 or higher and the update flag. A mode of -1 disables the
        // adjustment.
        get { return (ActionChargeMode > -1 && IschargeParamUpByUpdate); }
    }

    public override int GetAdvancedJobLv()
    {
        // The advanced job level comes from the card when both unit and card exist. Otherwise the
        // base class supplies it.
        if (unit != null && unit.Card != null)
        {
            return unit.Card.advancedJobInfo.level;
        }
        return base.GetAdvancedJobLv();
    }

    #endregion //

    //--------------------------------------------------

    // [Section] ..Patience

    //--------------------------------------------------
    // ◆ Property

    public XorInt PatienceHp { get; private set; }

    public bool HasPatience { get; private set; }

    // Element damage increase rate of charge and further getting charge level - get function

    public float GetElementChargeUpDamageUp(int element)
    {
        // Sums element rates across all charge parameter-up entries. A null list gives 0.
        float result = 0.0f;
        if (chargeParamUpInfos != null)
        {
            for (int i = 0; i < chargeParamUpInfos.Count; ++i)
            {
                result += chargeParamUpInfos[i].GetElementUpRate(element);
            }
        }

        return result;
    }

    // Charge level damage up - get function
    public float GetElementChargeLevelDamageUp(int element, int chargeMode)
    {
        float totalRate = 0.0f;
        // A negative charge mode skips the loop and gives 0. The list itself is not null-checked.
        if (0 <= chargeMode)
        {
            for (int index = 0; index < m_chargeLevelDamageUpInfoList.Count; ++index)
            {
                totalRate += m_chargeLevelDamageUpInfoList[index].GetChargeLevelRate(chargeMode, (Refer.ElementType)element);
            }
        }
        return totalRate;
    }

    // Parameter up the rate that was charlt and get it - get function
    public float GetParameterRateChargeParamUp(Refer.PassiveSkillParameterUpCategory type)
    {
        // Same summing pattern as the element rate, keyed by parameter category. The result feeds
        // the attack, defence and hit adjustments above.
        float result = 0.0f;
        if (chargeParamUpInfos != null)
        {
            for (int i = 0; i < chargeParamUpInfos.Count; ++i)
            {
                result += chargeParamUpInfos[i].GetParamUpRate(type);
            }
        }

        return result;
    }

    // Distance compansation
    public List<PassiveSkill.DistanceAmplificationInfo> GetDistanceAmplificationInfos()
    {
        return distanceAmplificationInfos;
    }

    public bool IsDistanceAmplificationSkill()
    {
        // A null list and an empty list both count as having no distance amplification.
        if (distanceAmplificationInfos != null)
        {
            return (distanceAmplificationInfos.Count > 0);
        }
        return false;
    }

    public PassiveSkill.RaysPowerUp GetRaysPowerUpParam
    {
        get
        {
            return raysPowerUpParam;
        }
    }


    public CharacterRevivalField RevivalField
    {
        get
        {
            return revivalField;
        }
    }



    // My guard field for each shield level
    public bool HasGuardField
    {
        get
        {
            // Reads the flag for the current shield level only.
            return hasGuardField[m_shieldLevel];
        }
        set
        {
            // Writes only the current level's flag. Other levels keep their own.
            hasGuardField[m_shieldLevel] = value;
        }
    }

    // Current guard field data
    public PassiveSkill.GuardField GetCurrentGuardFieldData()
    {
        // Follows m_shieldLevel, so the data returned changes with the shield level.
        return guardField[m_shieldLevel];
    }

    public PassiveSkill.GuardField GetGuardFieldData(ShieldLevel level)
    {
        return guardField[(int)level];
    }

    public void SetupGuardField(PassiveSkill.GuardField data, ShieldLevel level)
    {
        // Stores the data and marks the flag for the given level, regardless of the current level.
        guardField[(int)level] = data;
        hasGuardField[(int)level] = true;
    }

    // Is there an instant kill skill?
    public bool HasInstantDeath { get; private set; }

    // Execution Probability
    public float InstantDeathRate { get; private set; }

    #region Skill

    public List<PassiveSkill.SkillDamageUpByUsedSp> GetSkillDamageUpByUsedSpParams
    {
        get
        {
            return m_skillDamageUpByUsedSpParams;
        }
    }


    public ChainUpParam GetNormalAtkChainDamageUp
    {
        get
        {
            return normalAtkChainDamageUp;
        }
    }

    public ChainUpParam GetSkillAtkChainDamageUp
    {
        get
        {
            return skillAtkChainDamageUp;
        }
    }


    public ParamUpFixed GetParamupFixed
    {
        get
        {
            return paramUpFixed;
        }
    }

    public List<PassiveSkill.SpGainDownParam> GetSpGainDowns
    {
        get { return spGainDowns; }
    }
    #endregion //

    #region HpSp recovery limit

    private int GetMaxRecoveryHpByLimit(int _hpRecoveryVol)
    {
        // Clamps the requested recovery to the smallest cap across all limit entries. With no
        // entries the request is returned unchanged.
        int hpRecoveryFixed = _hpRecoveryVol;
        for (int i = 0; i < hpRecoveryLimitParams.Count; ++i)
        {
            int hpCutVol = 0;
            if (hpRecoveryLimitParams[i].isRate)
            {
                // Rate caps are a percentage of current max HP. Max HP 5000 at rate 20 gives a cap
                // of 1000.
                hpCutVol = Util.Ftoi(GetMaxHpNow() / 100.0f * hpRecoveryLimitParams[i].hpCutRate);
            }
            else
            {
                hpCutVol = hpRecoveryLimitParams[i].hpCutVol;
            }
            // Only ever lowers the value. A request of 1200 with caps of 1000 and 800 becomes 800,
            // and a request below every cap passes through.
            if (hpRecoveryFixed > hpCutVol)
            {
                hpRecoveryFixed = hpCutVol;
            }
        }
        return hpRecoveryFixed;
    }

    private int GetMaxRecoverySpByLimit(int _spRecoveryVol)
    {
        // Mirrors the HP limit using current max SP and the SP cut values.
        int spRecoveryFixed = _spRecoveryVol;
        for (int i = 0; i < spRecoveryLimitParams.Count; ++i)
        {
            int spCutVol = 0;
            if (spRecoveryLimitParams[i].isRate)
            {
                // Max SP 300 at rate 10 gives a cap of 30.
                spCutVol = Util.Ftoi(GetMaxSpNow() / 100.0f * spRecoveryLimitParams[i].spCutRate);
            }
            else
            {
                spCutVol = spRecoveryLimitParams[i].spCutVol;
            }
            if (spRecoveryFixed > spCutVol)
            {
                spRecoveryFixed = spCutVol;
            }
        }
        return spRecoveryFixed;
    }
    #endregion

    //--------------------------------------------------

    // [Control]

    // Strengthening
    public AttackTable.HitData MakeEnhancedHitData(AttackTable.HitData hitSrc)
    {
        // Builds a new HitData from hitSrc and overwrites num0 to num2, passing the slot index 0,
        // 1 or 2 to the enhancer.
        AttackTable.HitData retHit = new AttackTable.HitData(hitSrc);
        // Unlike HasStatusEnhancementValue, this does not test statusEffectEnhancer for null, so
        // it must be set before calling.
        retHit.num0 = statusEffectEnhancer.GetEnhancedValue(hitSrc.effect, hitSrc.num0, 0);
        retHit.num1 = statusEffectEnhancer.GetEnhancedValue(hitSrc.effect, hitSrc.num1, 1);
        retHit.num2 = statusEffectEnhancer.GetEnhancedValue(hitSrc.effect, hitSrc.num2, 2);
        return retHit;
    }

    public bool HasStatusEnhancementValue(Refer.Status status)
    {
        // A missing enhancer reports no enhancement, so no null check is needed by callers.
        return statusEffectEnhancer != null && statusEffectEnhancer.HasEnhancementValue((int)status);
    }
}
