/*
 * Collects passive-skill stat bonuses and penalties keyed by the status ailment that triggers
 * them, and sums those whose ailment the character currently has. StatusUp and StatusDown turn a
 * passive skill into values; StatusDown negates its amounts so both kinds merge into one StatusUp
 * per target status. CalcParameter, GetElementUpRate and the block queries walk the stored entries
 * and test each one with CheckTargetStatus. At least one Add call must come first, because the
 * dictionary is created lazily and the queries read it without a null check.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class StatusAilmentCondition
{
    /// <summary>
    /// Bonus set for one target status; Add merges only entries with the same target.
    /// </summary>
    public class StatusUp
    {
        public Refer.Status targetStatus;
        public int atkUpValue;
        public int defUpValue;
        public int hitUpValue;
        public float atkUpRate;
        public float defUpRate;
        public float hitUpRate;
        public float atkSpdRate;
        public float moveSpdRate;
        public float damageCutRate;
        public float actionSkillUpRate;
        /// <summary>
        /// Set when any element up rate is above zero.
        /// </summary>
        public bool hasElemetUp;
        public float extendSensorUpValue;
        public float atkNormDmgUpRate;
        public float crtclDmgUpRate;
        public float reduceChargTimeRate;
        public float spCostReduceRate;
        public float hpRegenRate;
        public float spRegenRate;
        public float absorptionRate;
        public float absorptionRateAS;
        public float absorptionRateNormal;
        public float[] StatusAilmentUpElementUpRateArray = new float[Enum.GetNames(typeof(Refer.ElementType)).Length];
        public float[] StatusElementDamageCutRateArray = new float[Enum.GetNames(typeof(Refer.ElementType)).Length];

        public bool badStatusBlock;
        public bool downStatusBlock;
        /// <summary>
        /// Under ABS the attack, defense and hit amounts are flat. Under RATE those amounts and the
        /// two speeds are percentages divided by 100, e.g. 25 becomes 0.25. Any other value type
        /// leaves them at zero, and the remaining values are copied as given.
        /// </summary>
        public StatusUp(PassiveSkill ps)
        {
            targetStatus = (Refer.Status)ps.StatusAilmentUpTarget;
            switch (ps.ValueType)
            {
                case (int)PassiveSkill.ValueTypeEnum.ABS:
                    atkUpValue = (int)ps.StatusAilmentUpAttack;
                    defUpValue = (int)ps.StatusAilmentUpDef;
                    hitUpValue = (int)ps.StatusAilmentUpHit;
                    break;
                case (int)PassiveSkill.ValueTypeEnum.RATE:
                    atkUpRate = (ps.StatusAilmentUpAttack / 100.0f);
                    defUpRate = (ps.StatusAilmentUpDef / 100.0f);
                    hitUpRate = (ps.StatusAilmentUpHit / 100.0f);
                    atkSpdRate = (ps.StatusAilmentUpAtkSpeed / 100.0f);
                    moveSpdRate = (ps.StatusAilmentUpMoveSpeed / 100.0f);
                    break;
            }
            extendSensorUpValue = ps.StatusAilmentUpExtendSensor;
            atkNormDmgUpRate = ps.StatusAilmentUpAtkNormDmgRate;
            crtclDmgUpRate = ps.StatusAilmentUpCrtclDmgRate;

            reduceChargTimeRate = ps.StatusAilmentUpChargTimeRate;

            spCostReduceRate = ps.StatusAilmentUpSpCostOffRate;

            hpRegenRate = ps.StatusAilmentUpHpRegenRate;
            spRegenRate = ps.StatusAilmentUpSpRegenRate;

            absorptionRate      = ps.StatusAilmentAbsorptionRate;
            absorptionRateAS    = ps.StatusAilmentAbsorptionRateAS;
            absorptionRateNormal= ps.StatusAilmentAbsorptionRateNormal;

            actionSkillUpRate = ps.StatusAilmentUpActionSkillRate;
            damageCutRate = ps.StatusAilmentUpDamageCutRate;
            // Cloning keeps later Add calls from changing the passive skill's own arrays; the
            // damage-cut clone is null when the skill has no such array.
            StatusAilmentUpElementUpRateArray = (float[])ps.StatusAilmentUpElementUpRateArray.Clone();
            StatusElementDamageCutRateArray = (float[])ps.StatusDamageElementDamageCutRateArray?.Clone();
            badStatusBlock = ps.StatusAilmentBadStatusBlock;
            downStatusBlock = ps.StatusAilmentDownStatusBlock;
            int max = Enum.GetNames(typeof(Refer.ElementType)).Length;
            // Scans from the last element down and stops at the first positive rate.
            for (int i = (max - 1); i >= 0; --i)
            {
                if (StatusAilmentUpElementUpRateArray[i] > 0)
                {
                    hasElemetUp = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Starts from zero and adds the penalty, so a penalty-only target still gets a StatusUp
        /// entry holding negative amounts.
        /// </summary>
        public StatusUp(StatusDown param)
        {
            targetStatus = param.targetStatus;
            Add(param);
        }

        /// <summary>
        /// Numbers are summed field by field and element by element, and the two block flags
        /// combine with OR, so one blocking entry makes the merged entry block.
        /// </summary>
        public void Add(StatusUp param)
        {
            if (this.targetStatus != param.targetStatus) {
                return;
            }
            atkUpValue += param.atkUpValue;
            defUpValue += param.defUpValue;
            hitUpValue += param.hitUpValue;
            atkUpRate += param.atkUpRate;
            defUpRate += param.defUpRate;
            hitUpRate += param.hitUpRate;
            atkSpdRate += param.atkSpdRate;
            moveSpdRate += param.moveSpdRate;
            actionSkillUpRate += param.actionSkillUpRate;
            damageCutRate += param.damageCutRate;
            int max = Enum.GetNames(typeof(Refer.ElementType)).Length;
            for (int i = (max - 1); i >= 0; --i)
            {
                StatusAilmentUpElementUpRateArray[i] += param.StatusAilmentUpElementUpRateArray[i];
            }
            // Both damage-cut arrays must exist and hold at least the Refer.ElementType count of
            // slots.
            for (int i = (max - 1); i >= 0; --i)
            {
                StatusElementDamageCutRateArray[i] += param.StatusElementDamageCutRateArray[i];
            }

            extendSensorUpValue += param.extendSensorUpValue;
            atkNormDmgUpRate += param.atkNormDmgUpRate;
            crtclDmgUpRate += param.crtclDmgUpRate;
            reduceChargTimeRate += param.reduceChargTimeRate;
            spCostReduceRate += param.spCostReduceRate;

            hpRegenRate += param.hpRegenRate;
            spRegenRate += param.spRegenRate;
            
            absorptionRate += param.absorptionRate;
            absorptionRateAS += param.absorptionRateAS;
            absorptionRateNormal += param.absorptionRateNormal;

            badStatusBlock = badStatusBlock || param.badStatusBlock;
            downStatusBlock = downStatusBlock || param.downStatusBlock;
        }

        /// <summary>
        /// Only attack, defense and hit change; the amounts are already negative, so adding them
        /// lowers the totals.
        /// </summary>
        public void Add(StatusDown param)
        {
            if (this.targetStatus != param.targetStatus) {
                return;
            }
            atkUpValue += param.atkDownValue;
            defUpValue += param.defDownValue;
            hitUpValue += param.hitDownValue;
            atkUpRate += param.atkDownRate;
            defUpRate += param.defDownRate;
            hitUpRate += param.hitDownRate;
        }
    }

    public class StatusDown
    {
        public Refer.Status targetStatus;
        public int atkDownValue;
        public int defDownValue;
        public int hitDownValue;
        public float atkDownRate;
        public float defDownRate;
        public float hitDownRate;

        /// <summary>
        /// Stores negated amounts, e.g. ABS 10 becomes -10 and RATE 10 becomes -0.1, so merging
        /// them into a StatusUp subtracts.
        /// </summary>
        public StatusDown(PassiveSkill ps)
        {
            targetStatus = (Refer.Status)ps.StatusAilmentDownTarget;
            switch (ps.ValueType)
            {
                case (int)PassiveSkill.ValueTypeEnum.ABS:
                    atkDownValue = -(int)ps.StatusAilmentDownAttack;
                    defDownValue = -(int)ps.StatusAilmentDownDef;
                    hitDownValue = -(int)ps.StatusAilmentDownHit;
                    break;
                case (int)PassiveSkill.ValueTypeEnum.RATE:
                    atkDownRate = -1.0f * ps.StatusAilmentDownAttack / 100.0f;
                    defDownRate = -1.0f * ps.StatusAilmentDownDef / 100.0f;
                    hitDownRate = -1.0f * ps.StatusAilmentDownHit / 100.0f;
                    break;
            }
        }

    }
    /// <summary>
    /// Keyed by the integer of each entry's target status; null until the first Add.
    /// </summary>
    Dictionary<int, StatusUp> ConditionStatus;

    public StatusAilmentCondition()
    {

    }

    /// <summary>
    /// The first entry for a target is stored as the passed object itself, so later merges for that
    /// target change it in place.
    /// </summary>
    public void AddConditionStatusUp(StatusUp param)
    {
        if (ConditionStatus == null) {
            ConditionStatus = new Dictionary<int, StatusUp>();
        }
        if (ConditionStatus.ContainsKey((int)param.targetStatus)) {
            ((ConditionStatus)[(int)param.targetStatus]).Add(param);
        } else {
            ConditionStatus.Add((int)param.targetStatus, param);
        }
    }

    /// <summary>
    /// A penalty for a new target is wrapped in a fresh StatusUp; for an existing target its values
    /// are added to that entry.
    /// </summary>
    public void AddConditionStatusDown(StatusDown param)
    {
        if (ConditionStatus == null) {
            ConditionStatus = new Dictionary<int, StatusUp>();
        }
        if (ConditionStatus.ContainsKey((int)param.targetStatus)) {
            ((ConditionStatus)[(int)param.targetStatus]).Add(param);
        } else {
            StatusUp status = new StatusUp(param);
            ConditionStatus.Add((int)param.targetStatus, status);
        }
    }

    /// <summary>
    /// Adds every entry whose target status is active into the caller's totals without resetting
    /// them; flat amounts go into atkValue, defValue and hitValue, and rates go into the rate
    /// totals.
    /// </summary>
    public void CalcParameter(
          Player player
        , ref float atkValue
        , ref float defValue
        , ref float hitValue

        , ref float atkRate
        , ref float defRate
        , ref float hitRate
        , ref float moveSpdRate
        , ref float atkSpdRate
        , ref float actSkillRate
        , ref float cutRate
        , ref float extendSensorUpValue
        , ref float atkNormDmgUpRate
        , ref float crtclDmgUpRate
        , ref float reduceChargTimeRate
        , ref float spCostReduceRate
        , ref float hpRegenerationRate
        , ref float spRegenerationRate
        , ref float absorptionRate
        , ref float absorptionRateAS
        , ref float absorptionRateNormal

        , ref float[] elementDamage
    )
    {
        bool active = false;
        foreach (StatusUp param in ConditionStatus.Values) {
            active = CheckTargetStatus(player, param);
            if (active == true) {
                atkRate += param.atkUpRate;
                defRate += param.defUpRate;
                hitRate += param.hitUpRate;
                atkSpdRate += param.atkSpdRate;
                moveSpdRate += param.moveSpdRate;
                actSkillRate += param.actionSkillUpRate;
                cutRate += param.damageCutRate;
                atkValue += param.atkUpValue;
                defValue += param.defUpValue;
                hitValue += param.hitUpValue;
                extendSensorUpValue += param.extendSensorUpValue;
                atkNormDmgUpRate += param.atkNormDmgUpRate;
                crtclDmgUpRate += param.crtclDmgUpRate;
                reduceChargTimeRate += param.reduceChargTimeRate;
                spCostReduceRate += param.spCostReduceRate;
                hpRegenerationRate += param.hpRegenRate;
                spRegenerationRate += param.spRegenRate;
                absorptionRate      += param.absorptionRate;
                absorptionRateAS    += param.absorptionRateAS;
                absorptionRateNormal += param.absorptionRateNormal;
                // Walks only the slots both arrays share, so arrays of different length do not
                // throw.
                for (int i = 0; i < elementDamage.Length && i < param.StatusElementDamageCutRateArray.Length; i++) {
                    elementDamage[i] += param.StatusElementDamageCutRateArray[i];
                }
            }
        }
    }

    /// <summary>
    /// Returns true as soon as one active entry blocks bad statuses.
    /// </summary>
    public bool IsBadStatusBlock(Character chara)
    {
        foreach (StatusUp param in ConditionStatus.Values) {
            if (!CheckTargetStatus(chara, param)) continue;
            if (param.badStatusBlock == true) {
                return (true);
            }
        }
        return (false);
    }

    /// <summary>
    /// A target of NONE matches any bad status on the character. A Poison target also matches
    /// SuperiorPoison when plain poison is absent.
    /// </summary>
    private bool CheckTargetStatus(Character chara, StatusUp statusUp)
    {
        if (statusUp.targetStatus != Refer.Status.NONE) {//状態異常条件が無かったら何もしない
            CharacterStatus status = chara.GetStatus(statusUp.targetStatus);
            if (statusUp.targetStatus == Refer.Status.Poison && status == null) {
                status = chara.GetStatus(Refer.Status.SuperiorPoison);
            }
            if (status != null) {//特定の状態異常が存在したら
                return true;
            }
        } else if (chara.HaveBadStatus()) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sums the element's up rate over all active entries; targetElement must be a valid index into
    /// each entry's array.
    /// </summary>
    public float GetElementUpRate(Character chara, int targetElement)
    {
        float value = 0.0f;
        foreach (var param in ConditionStatus.Values) {
            if (CheckTargetStatus(chara, param)) {
                value += param.StatusAilmentUpElementUpRateArray[targetElement];
            }
        }
        return value;
    }

    /// <summary>
    /// Only down statuses can be blocked here; any other status id returns false.
    /// </summary>
    public bool IsBlockStatus(Character chara, Refer.Status statusId)
    {
        return (Character.IsDownStatus(statusId) && IsDownStatusBlock(chara));
    }

    /// <summary>
    /// Checks the cheap block flag before the status lookup, skipping entries that do not block.
    /// </summary>
    public bool IsDownStatusBlock(Character chara)
    {
        foreach (StatusUp param in ConditionStatus.Values) {
            if (!param.downStatusBlock) continue;
            if (!CheckTargetStatus(chara, param)) continue;
            return (true);
        }
        return (false);
    }
}
