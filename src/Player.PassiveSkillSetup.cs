/*
 * Builds a player's combat parameters from its list of passive skills. It first initializes the
 * buff containers, then walks the passives in list order. For each passive it adds values into
 * shared rate and value accumulators, appends condition objects to per-kind lists, registers buff
 * units on the per-event buff holders, and sets flags, ailment blocks and single-slot parameters.
 * Most numeric fields are summed across passives, a few single-slot fields keep the last non-null
 * passive's value, and several flags stay true once any passive sets them. After the loop it
 * builds the element critical array, converts float totals to integers, snapshots default rates
 * and caps SP cost reduction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class Player : Character
{
    /// <summary>
    /// Runs once per setup and reads the whole PassiveSkills list. Most fields are accumulated with
    /// += rather than assigned, so what they hold when the loop starts is kept and added to. The
    /// Init calls at the top run before any accumulation, and the buff containers they prepare are
    /// null-checked in the loop before units are added.
    /// </summary>
    private void SetupParameterFromPassiveSkill()
    {
        // With no passive list the method returns before any Init call, so none of the containers
        // or accumulators below are touched.
        if (PassiveSkills == null)
            return;
        // These initializers run before the loop because later steps check OnKillBuff,
        // OnDamageBuff, OnActionSkillBuff and OnActionHpConditionAndUseSkillBuff for null. They
        // also call into OnSpecialActionBuff and OnSpecialActionAreaEffect, which must exist by
        // then.
        InitParameterFromPassiveSkill();
        InitBadStatusKiller();
        InitKillBuff();
        InitOnDamageBuff();
        InitOnActionSkillBuff();
        InitOnActionHpConditionAndUseSkillBuff();
        OnSpecialActionBuff.Init(this);
        OnSpecialActionAreaEffect.Init(this);

        InitMentalUpsage();

        BuffParams.Init(this);

        // Cleared here so it stays null when no passive has a positive element critical entry; it
        // is only rebuilt after the loop when the local list was created.
        elementCriticalBaseDamageUp = null;

        // パッシブスキルの設定
        float healUpValue = 0.0f;
        // Attack SPR, SPR max and heal values are summed as floats in locals and converted to
        // integers only once after the loop. Fractional parts from several passives therefore
        // combine before the single conversion, for example 1.5 + 1.5 gives 3.0 before conversion.
        float attackSprUpValue = 0.0f;
        float attackSprMaxUpValue = 0.0f;
        // Created lazily on the first positive element entry, so a null list after the loop means
        // no passive contributed any.
        List<ElementCriticalData> elementCriticalBaseDamageUpList = null;

        // Passives are applied in list order. That order only matters for the fields that keep the
        // last written value, such as rollingActionId, the block counter, SkillDamageUpDashTime,
        // the start-up SP param and the resurrection param.
        for (int skillIndex = 0; skillIndex < PassiveSkills.Count; skillIndex++)
        {
            var passive = PassiveSkills[skillIndex];
            // ValueType decides which columns of the passive are read. Value reads the flat
            // additions and Rate reads the percentage-style rates. A passive with any other
            // ValueType adds nothing in this switch.
            switch ((Refer.ValueType)passive.ValueType)
            {
                case Refer.ValueType.Value:
                    hpUpValue += passive.HpUpValue;
                    spUpValue += passive.SpUpValue;
                    atkUpValue += passive.AtkUpValue;
                    defUpValue += passive.DefUpValue;
                    hitUpValue += passive.HitUpValue;
                    attackSprUpValue += passive.AttackSprUpValue;
                    attackSprMaxUpValue += passive.AttackSprMaxUpValue;
                    BuffTimeUpValue += passive.BuffTimeUpValue;
                    SkillCoolTimeValue += passive.SkillCoolTimeValue;
                    healUpValue += passive.HealUpValue;
                    sensorUpValue += passive.SensorUpValue;
                    shieldUpValue += passive.ShieldUpValue;
                    shieldSPRUpValue += passive.ShieldSPRUpValue;
                    changeSprUpValue += passive.ChangeSPRUpValue;
                    break;

                case Refer.ValueType.Rate:
                    hpUpRate += passive.HpUpRate;
                    spUpRate += passive.SpUpRate;
                    atkUpRate += passive.AtkUpRate;
                    defUpRate += passive.DefUpRate;
                    hitUpRate += passive.HitUpRate;
                    BuffTimeUpRate += passive.BuffTimeUpRate;
                    BuffForceTimeUpRate += passive.BuffForceTimeUpRate;
                    SkillCoolTimeRate += passive.SkillCoolTimeRate;
                    BuffBoostRate += passive.BuffBoostRate;
                    OrchestraBuffBoostRate += passive.OrchestraBuffBoostRate;
                    HealUpRate += passive.HealUpRate;
                    sensorUpRate += passive.SensorUpRate;
                    shieldUpRate += passive.ShieldUpRate;
                    BackAttackDamageUpRate += passive.BackAttackDamageUpRate;
                    CounterAttackDamageUpRate += passive.CounterAttackDamageUpRate;
                    CounterAttackElementUpRate += passive.CounterAttackElementUpRate;
                    // The just-touch and just-dodge rates come from the counterTimeUp block and
                    // are only read for Rate passives, while its actionId below is read regardless
                    // of ValueType.
                    JustTouchTimeUpRate += passive.counterTimeUp.justTouchTimeUpRate;
                    JustDodgeColliderSizeUpRate += passive.counterTimeUp.justDodgeColliderSizeUpRate;
                    spDistributeRate += passive.SpDistributeRate;
                    criticalActionDamageUpRate += passive.CriticalActionDamageUpRate;
                    criticalNormalDamageUpRate += passive.CriticalNormalDamageUpRate;
                    CriticalOccurrenceUpRate += passive.CriticalOccurrenceUpRate;
                    AtkNormDamageUpRate += passive.AtkNormDamageUpRate;
                    FaintUpRate += passive.FaintUpRate;
                    break;
            }

            // A zero actionId leaves the current rolling action unchanged. When several passives
            // set one, the last nonzero id in list order wins.
            if (passive.counterTimeUp.actionId != 0)
            {
                rollingActionId = passive.counterTimeUp.actionId;
            }

            // For category 135 a first Nums entry of 0 marks the HP-condition param-up as always
            // valid, so it is set up on this player at once. The Nums.Count check keeps the index
            // read from throwing on an empty list.
            if (passive.Category == 135
                && passive.Nums.Count > 0 && passive.Nums[0] == 0)
            {
                ParamUpStatusRateCondition hpCondition = passive.HPConditionParamUp;
                if (hpCondition != null)
                {
                    hpCondition.SetupAlwaysValidHpConditionSkill(this);
                }
            }
            // ついでに"継続0"のHPが一定以下で発動する条件付きスキルも対応しておく
            if (passive.Category == 177
                && passive.Nums.Count > 0 && passive.Nums[0] == 0)
            {
                // Category 177 is handled the same way as 135, but it reads the
                // HP-condition-and-use-skill param-up instead.
                ParamUpStatusRateCondition condition = passive.HpConditionAndUseSkillParamUp;
                if (condition != null)
                {
                    condition.SetupAlwaysValidHpConditionSkill(this);
                }
            }

            // SP cost reduction combines the passive's reduction with its leak. For example
            // SpOffRate 0.3 and SpLeakRate 0.1 net +0.2. The running total is capped at 1.0 only
            // after the loop, so intermediate sums may exceed it.
            SpCostReductionRate += passive.SpOffRate;
            SpCostReductionRate -= passive.SpLeakRate;
            changeCostReductionRate += passive.ChangeSpOffRate;
            damageTakenOffRate += passive.DamageOffRate;
            damageTakenOffFlyingRate += passive.DamageOffWhileFlyingRate;
            damageHpAbsorptionRate += passive.HpAbsorptionRate;
            damageHpAbsorptionRateWithChange += passive.hpAbsorptionRateWithChange;
            CounterRate += passive.CounterRate;
            CounterSpRecoverValue += passive.CounterSpRecoverValue;

            DtBarrierAttackVal += passive.DtBarrierAttackVal;

            // A second switch on the same ValueType: hate gain is read as a flat addition for
            // Value passives and as a ratio for Rate passives.
            switch ((Refer.ValueType)passive.ValueType)
            {
                case Refer.ValueType.Value:
                    AddHatePlus += passive.HateAddValue;
                    break;

                case Refer.ValueType.Rate:
                    AddHateRatio += passive.HateAddRate;
                    break;
            }

            // HP regeneration uses the same split, feeding either the flat base value or the base
            // rate of hpRegeneration.
            switch ((Refer.ValueType)passive.ValueType)
            {
                case Refer.ValueType.Value:
                    hpRegeneration.baseValue += passive.HpRegenerationValue;
                    break;

                case Refer.ValueType.Rate:
                    hpRegeneration.baseRate += passive.HpRegenerationRate;
                    break;
            }

            ActionSkillBuffRate += passive.ActionSkillBuffRate;

            // 攻撃速度をアップする
            AttackSpeedRate += passive.AttackSpeedUp;
            // Move speed and attack speed are summed for every passive regardless of ValueType.
            AddSpeedRate += passive.MoveSpeedUp;

            // チャージ時間短縮
            if (passive.HasReduceChargeTime)
            {
                // Added only when the passive reports the flag, so a nonzero rate on a passive
                // without HasReduceChargeTime is ignored.
                reduceChargeTimeRate += passive.reduceChargeTimeRate;
            }

            // チャージ回数追加
            if (passive.HasReduceComboCharge)
            {
                ReduceComboChargeNum += passive.reduceComboChargeNum;
            }

            // A ChargeUp whose mode is NONE is skipped. Otherwise a fresh ChargeUpInfo is filled
            // from it, so each qualifying passive contributes its own list entry.
            if (passive.ChargeUp != null && passive.ChargeUp.chargeMode != (int)Refer.ChargeMode.NONE)
            {
                var info = new PassiveSkill.ChargeUpInfo();
                info.Set(passive.ChargeUp);
                chargeUpInfos.Add(info);
            }

            if (passive.chargeLevelDamageUp != null)
            {
                // Added directly to the list without the mode filter that ChargeUp and
                // ChargeParamUp use.
                m_chargeLevelDamageUpInfoList.Add(passive.chargeLevelDamageUp);
            }

            if (passive.ChargeParamUp != null && passive.ChargeParamUp.chargeMode != (int)Refer.ChargeMode.NONE)
            {
                var info = new PassiveSkill.ChargeParamUpInfo();
                info.Set(passive.ChargeParamUp);
                chargeParamUpInfos.Add(info);
            }

            // Only positive rates are added, so zero or negative guard and parry recovery values
            // on a passive have no effect.
            if (passive.JustGuardHpRecoverRate > 0.0f)
            {
                justGuardHpRecoverRate += passive.JustGuardHpRecoverRate;
            }
            if (passive.JustGuardSpRecoverRate > 0.0f)
            {
                justGuardSpRecoverRate += passive.JustGuardSpRecoverRate;
            }

            if (passive.ParryHpRecoverRate > 0.0f)
            {
                parryHpRecoverRate += passive.ParryHpRecoverRate;
            }
            if (passive.ParrySpRecoverRate > 0.0f)
            {
                parrySpRecoverRate += passive.ParrySpRecoverRate;
            }

            // The boost flag stays true once any passive has it, and each of the five ratios is
            // summed across those passives.
            if (passive.HasShieldLevelBuffBoost)
            {
                hasShieldLevelBuffBoost = true;
                shieldLevelBuffBoostParam.actionSkillUpRatio += passive.shieldLevelBuffBoostParam.actionSkillUpRatio;
                shieldLevelBuffBoostParam.atkSpeedUpRaio += passive.shieldLevelBuffBoostParam.atkSpeedUpRaio;
                shieldLevelBuffBoostParam.damageCutUpRatio += passive.shieldLevelBuffBoostParam.damageCutUpRatio;
                shieldLevelBuffBoostParam.moveUpRatio += passive.shieldLevelBuffBoostParam.moveUpRatio;
                shieldLevelBuffBoostParam.sprUp += passive.shieldLevelBuffBoostParam.sprUp;
            }

            // Guard works the same way: the flag latches and guardRate sums over every passive
            // that has a guard.
            if (passive.HasGuard)
            {
                hasGuard = true;
                guardRate += passive.GuardRate;
            }

            if (passive.HasInstantDeath)
            {
                // Instant death follows the same pattern: the flag latches and the rates add up.
                HasInstantDeath = true;
                InstantDeathRate += passive.InstantDeathRate;
            }

            if (passive.EnableSpreadBuff)
            {
                // Inside this branch passive.EnableSpreadBuff is true, so the field ends up true
                // and stays true for the rest of the loop.
                m_EnableSpreadReinforcement = m_EnableSpreadReinforcement || passive.EnableSpreadBuff;
            }

            if (passive.penetrateType != PassiveSkill.PenetrateType.NONE)
            {
                // Only passives with a penetrate type other than NONE are passed on. How several
                // such passives combine is decided by UpdatePassiveSkillPenetrate.
                UpdatePassiveSkillPenetrate(passive);
            }

            if (passive.HasHpPinch)
            {
                // Pinch and enough conditions share one constructor. The third argument is true
                // for the pinch case and false for the enough case, and both land in the same list
                // as the other status-rate conditions.
                PassiveSkillHpCondition condition = new PassiveSkillHpCondition(passive.PinchHpRate, passive.PinchHpParamUp, true);
                passiveSkillStatusRateConditions.Add(condition);
            }
            if (passive.HasHpEnough)
            {
                PassiveSkillHpCondition condition = new PassiveSkillHpCondition(
                    passive.EnoughHpRate, passive.EnoughHpParamUp, false);
                passiveSkillStatusRateConditions.Add(condition);
            }
            if (passive.HasMultiSpPinch)
            {
                // Multi-SP pinch and enough entries copy three fields each into new condition
                // objects. They go into two separate lists rather than the shared status-rate
                // list.
                PassiveSkillMultiSpCondition condition = new PassiveSkillMultiSpCondition();
                condition.invokeSpRate = passive.MultiPinchSpRate;
                condition.normDamageBoostRate = passive.MultiSpPinchAttackBoostRate;
                condition.actionSkillBoostRate = passive.MultiSpPinchActionBoostRate;
                multiSpPinchConditions.Add(condition);
            }
            if (passive.HasMultiSpEnough)
            {
                PassiveSkillMultiSpCondition condition = new PassiveSkillMultiSpCondition();
                condition.invokeSpRate = passive.MultiEnoughSpRate;
                condition.normDamageBoostRate = passive.MultiSpEnoughAttackBoostRate;
                condition.actionSkillBoostRate = passive.MultiSpEnoughActionBoostRate;
                multiSpEnoughConditions.Add(condition);
            }
            if (passive.HasStatusAilmentUp)
            {
                // The ailment condition container is created on first use by either the up or the
                // down branch, and both branches then add into that same instance.
                if (statusAilmentCondtions == null)
                {
                    statusAilmentCondtions = new StatusAilmentCondition();
                }

                StatusAilmentCondition.StatusUp statusUp = new StatusAilmentCondition.StatusUp(passive);
                statusAilmentCondtions.AddConditionStatusUp(statusUp);
            }
            if (passive.HasStatusAilmentDown)
            {
                if (statusAilmentCondtions == null)
                {
                    statusAilmentCondtions = new StatusAilmentCondition();
                }

                StatusAilmentCondition.StatusDown statusDown = new StatusAilmentCondition.StatusDown(passive);
                statusAilmentCondtions.AddConditionStatusDown(statusDown);
            }
            if (passive.HasRaceKiller)
            {
                // Each race killer passive adds a separate entry holding only its group id, so two
                // passives with the same group give two entries.
                RaceKillerSkillData raceKillerSkillData = new RaceKillerSkillData();
                raceKillerSkillData.groupId = passive.RaceKillerGroupId;
                psRaceKillerSkillData.Add(raceKillerSkillData);
            }
            if (passive.BadStatusKiller != null && passive.BadStatusKiller.IsActive)
            {
                // Only target indexes below 290 are written. A larger target is ignored and does
                // not set HasBadStatusKiller. Ratios for the same target add up, for example 0.1
                // and 0.2 on one index give 0.3.
                int targetStatus = passive.BadStatusKiller.TargetStatus;
                if (targetStatus < 290)
                {
                    HasBadStatusKiller = true;
                    BadStatusKiller[targetStatus] += passive.BadStatusKiller.Ratio;
                }
            }
            if (passive.MultiBadStatusKiller != null && passive.MultiBadStatusKiller.IsActive)
            {
                // The multi version applies its single Ratio to every listed target, under the
                // same 290 bound.
                foreach (int targetStatus in passive.MultiBadStatusKiller.TargetStatuses)
                {
                    if (targetStatus < 290)
                    {
                        HasBadStatusKiller = true;
                        BadStatusKiller[targetStatus] += passive.MultiBadStatusKiller.Ratio;
                    }
                }
            }
            // Unlike the two killers above, this branch runs on any non-null element killer and
            // sets the flag without an IsActive check.
            if (passive.BadStatusKillerElement != null)
            {
                HasBadStatusKillerElement = true;
                List<int> targetTypes = passive.BadStatusKillerElement.TargetStatuses;
                BadStatusKillerElementInfo info = new BadStatusKillerElementInfo();
                info.Ratio = passive.BadStatusKillerElement.Ratio;
                for (int i = 0; i < targetTypes.Count; ++i)
                {
                    // A target of 0 expands to every entry of badStatuses; any other value is
                    // added as-is. A list such as [0, 0] therefore adds the full set twice.
                    if (targetTypes[i] == 0 /* all*/ )
                    {
                        for (int j = 0; j < badStatuses.Length; ++j)
                        {
                            info.TargetStatuses.Add((int)badStatuses[j]);
                        }
                    }
                    else
                    {
                        info.TargetStatuses.Add(targetTypes[i]);
                    }
                }

                BadStatusKillerElementInfoList.Add(info);
            }


            if (passive.HasKillGain)
            {
                // Each kill-gain passive adds its own condition object; nothing is merged across
                // passives.
                PassiveSkillKillGain condition = new PassiveSkillKillGain();
                condition.intervalKillGainCount = passive.IntervalKillGainCount;
                condition.gainEffectId = passive.GainEffectId;
                condition.hpKillGainRate = passive.HPKillGainRate;
                condition.hpKillGainValue = passive.HPKillGainValue;
                condition.spKillGainRate = passive.SPKillGainRate;
                condition.spKillGainValue = passive.SPKillGainValue;
                multiKillGainConditions.Add(condition);
            }
            // All kill-triggered units are registered only when OnKillBuff exists after the Init
            // calls. When it is null, kill buffs, special kill buffs, element kill params,
            // HP-conditioned kill buffs and the friends registration are all skipped.
            if (OnKillBuff != null)
            {
                if (passive.HasKillBuff && passive.OnKillBuff != null)
                {
                    hasKillBuff = true;
                    KillBuffParam param = this.OnKillBuff;
                    // Each kill buff passive becomes its own unit with its own stack limit. The
                    // unit carries attack, defence and hit as both rates and flat values, plus
                    // attack and move speed rates.
                    KillBuffParamUnit unit = new KillBuffParamUnit();
                    unit.BuffCountMax = passive.OnKillBuff.buffLimitCount;
                    unit.addAtkRateUnit = passive.OnKillBuff.atkUpRate;
                    unit.addDefRateUnit = passive.OnKillBuff.defUpRate;
                    unit.addHitRateUnit = passive.OnKillBuff.hitUpRate;
                    unit.addAtkValueUnit = passive.OnKillBuff.atkUpValue;
                    unit.addDefValueUnit = passive.OnKillBuff.defUpValue;
                    unit.addHitValueUnit = passive.OnKillBuff.hitUpValue;
                    unit.addAtkSpeedRateUnit = passive.OnKillBuff.atkSpeedUpRate;
                    unit.addMoveSpeedRateUnit = passive.OnKillBuff.moveSpeedUpRate;

                    param.AddBuffParam(unit);
                }
                if (passive.HasKillSpecialBuff && passive.OnKillSpecialBuff != null)
                {
                    hasKillBuff = true;
                    KillBuffParam param = this.OnKillBuff;
                    // The special kill buff uses a separate unit with a different set of fields:
                    // damage cut, heal, action-skill damage, action-skill rate and SP reduction.
                    KillBuffParamUnit unit = new KillBuffParamUnit();
                    unit.BuffCountMax = passive.OnKillSpecialBuff.buffLimitCount;
                    unit.addDamageCutRateUnit = passive.OnKillSpecialBuff.damageCutRate;
                    unit.addHealUpRateUnit = passive.OnKillSpecialBuff.healUpRate;
                    unit.addActionSkillDamageRateUnit = passive.OnKillSpecialBuff.actionSkillDamageRate;
                    unit.addActionSkillRateUnit = passive.OnKillSpecialBuff.actionSkillRate;
                    unit.addSpOffRateUnit = passive.OnKillSpecialBuff.spOffRate;

                    param.AddBuffParam(unit);
                }
                if (passive.HasKillElementParam && passive.OnKillElementParam != null)
                {
                    hasKillBuff = true;
                    KillBuffParamUnit unit = new KillBuffParamUnit();
                    unit.BuffCountMax = passive.OnKillElementParam.buffLimitCount;
                    // Copies the first six entries of the passive's per-element normal and
                    // action-skill rate arrays into the unit.
                    for (int i = 0; i < 6; ++i)
                    {
                        unit.addElementNormalUpRateUnitArray[i] = passive.OnKillElementParam.ElementNormalUpRateArray[i];
                        unit.addElementActionSkillUpRateUnitArray[i] = passive.OnKillElementParam.ElementActionSkillUpRateArray[i];
                    }

                    OnKillBuff.AddBuffParam(unit);
                }
                if (passive.HasKillAndHpCondBuff && passive.OnKillAndHpCondBuff != null)
                {
                    hasKillBuff = true;
                    KillBuffParamUnit unit = new KillBuffParamUnit();
                    unit.BuffCountMax = passive.OnKillAndHpCondBuff.buffLimitCount;
                    // This unit has a step limit as well as a count limit. The single
                    // elementUpRate array fills both the normal and the action-skill element
                    // arrays. The unit's HP condition check is set last from the passive's
                    // hpCondition.
                    unit.BuffStepMax = passive.OnKillAndHpCondBuff.buffUpCount;
                    unit.addAtkRateUnit = passive.OnKillAndHpCondBuff.atkUpRate;
                    unit.addDefRateUnit = passive.OnKillAndHpCondBuff.defUpRate;
                    unit.addHitRateUnit = passive.OnKillAndHpCondBuff.hitUpRate;
                    unit.addAtkSpeedRateUnit = passive.OnKillAndHpCondBuff.atkSpeedUpRate;
                    unit.addMoveSpeedRateUnit = passive.OnKillAndHpCondBuff.moveSpeedUpRate;
                    unit.addActionSkillRateUnit = passive.OnKillAndHpCondBuff.actionSkillRate;
                    unit.addNormalDamageUpRateUnit = passive.OnKillAndHpCondBuff.normalDamageUpRate;
                    unit.addCriticalDamageUpRateUnit = passive.OnKillAndHpCondBuff.criticalDamageUpRate;
                    for (int i = 0; i < 6; ++i)
                    {
                        unit.addElementNormalUpRateUnitArray[i] = passive.OnKillAndHpCondBuff.elementUpRate[i];
                        unit.addElementActionSkillUpRateUnitArray[i] = passive.OnKillAndHpCondBuff.elementUpRate[i];
                        unit.addElementDamageCutRateUnitArray[i] = passive.OnKillAndHpCondBuff.elementCutRate[i];
                    }
                    unit.SetParameterUpCheckInfo(passive.OnKillAndHpCondBuff.hpCondition);

                    OnKillBuff.AddBuffParam(unit);
                }
                if (passive.HasKillBuffFriends)
                {
                    // The player is registered with the CharacterManager once for each passive
                    // that has the friends flag. This happens only inside the OnKillBuff branch.
                    Singleton<CharacterManager>.I.AddHasKillBuffCharacter(this);
                }
            }

            // On-damage units mirror the plain kill buff fields and are added only when
            // OnDamageBuff exists.
            if (OnDamageBuff != null && passive.HasOnDamageBuff && passive.OnDamageParam != null)
            {
                hasOnDamageBuff = true;
                OnDamageBuffParam param = this.OnDamageBuff;
                OnDamageBuffUnit unit = new OnDamageBuffUnit();
                unit.BuffCountMax = passive.OnDamageParam.buffLimitCount;
                unit.addAtkRateUnit = passive.OnDamageParam.atkUpRate;
                unit.addDefRateUnit = passive.OnDamageParam.defUpRate;
                unit.addHitRateUnit = passive.OnDamageParam.hitUpRate;
                unit.addAtkValueUnit = passive.OnDamageParam.atkUpValue;
                unit.addDefValueUnit = passive.OnDamageParam.defUpValue;
                unit.addHitValueUnit = passive.OnDamageParam.hitUpValue;
                unit.addAtkSpeedRateUnit = passive.OnDamageParam.atkSpeedUpRate;
                unit.addMoveSpeedRateUnit = passive.OnDamageParam.moveSpeedUpRate;

                param.AddBuffParam(unit);
            }

            if (OnActionSkillBuff != null)
            {
                // The first action-skill buff carries stat rates, flat values and speeds. The
                // second carries damage cut, heal, action-skill damage, action-skill rate and SP
                // reduction. Both go into the same OnActionSkillBuff holder.
                if (passive.HasOnActionSkillBuff && passive.OnActionSkillBuff != null)
                {
                    hasOnActionSkillBuff = true;
                    OnActionSkillBuffParam param = this.OnActionSkillBuff;
                    ActionSkillBuffParamUnit unit = new ActionSkillBuffParamUnit();
                    unit.BuffCountMax = passive.OnActionSkillBuff.buffLimitCount;
                    unit.addAtkRateUnit = passive.OnActionSkillBuff.atkUpRate;
                    unit.addDefRateUnit = passive.OnActionSkillBuff.defUpRate;
                    unit.addHitRateUnit = passive.OnActionSkillBuff.hitUpRate;
                    unit.addAtkValueUnit = passive.OnActionSkillBuff.atkUpValue;
                    unit.addDefValueUnit = passive.OnActionSkillBuff.defUpValue;
                    unit.addHitValueUnit = passive.OnActionSkillBuff.hitUpValue;
                    unit.addAtkSpeedRateUnit = passive.OnActionSkillBuff.atkSpeedUpRate;
                    unit.addMoveSpeedRateUnit = passive.OnActionSkillBuff.moveSpeedUpRate;

                    param.AddBuffParam(unit);
                }
                if (passive.HasOnActionSkillBuff2 && passive.OnActionSkillBuff2 != null)
                {
                    hasOnActionSkillBuff = true;
                    OnActionSkillBuffParam param = this.OnActionSkillBuff;
                    ActionSkillBuffParamUnit unit = new ActionSkillBuffParamUnit();
                    unit.BuffCountMax = passive.OnActionSkillBuff2.buffLimitCount;
                    unit.addDamageCutRateUnit = passive.OnActionSkillBuff2.damageCutRate;
                    unit.addHealUpRateUnit = passive.OnActionSkillBuff2.healUpRate;
                    unit.addActionSkillDamageRateUnit = passive.OnActionSkillBuff2.actionSkillDamageRate;
                    unit.addActionSkillRateUnit = passive.OnActionSkillBuff2.actionSkillRate;
                    unit.addSpOffRateUnit = passive.OnActionSkillBuff2.spOffRate;

                    param.AddBuffParam(unit);
                }
            }
            if (OnActionHpConditionAndUseSkillBuff != null && passive.HasOnActionHpConditionAndUseSkillBuff && passive.OnActionHpConditionAndUseSkillBuff != null)
            {
                hasOnActionHpConditionAndUseSkillBuff = true;
                // The extended unit takes its parameters and HP threshold from the passive.
                // UpdateParam runs right after each add, so the holder's state is refreshed once
                // per qualifying passive rather than once after the loop.
                ActionSkillBuffParamUnitExtens unit = new ActionSkillBuffParamUnitExtens();
                unit.SetParam(passive.OnActionHpConditionAndUseSkillBuff);
                unit.SetParameterUpCheckInfo(this, passive.OnActionHpConditionAndUseSkillBuff.hpConditionValue);
                OnActionHpConditionAndUseSkillBuff.AddBuffParam(unit);
                OnActionHpConditionAndUseSkillBuff.UpdateParam(this);
            }

            if (passive.HasSpecialActionBuff)
            {
                hasSpecialActionBuff = true;
                // Special action buffs and area effects are handed to the holders that were
                // initialized at the top of the method.
                OnSpecialActionBuff.SetCounterBuff(passive.specialActionBuffParam);
            }

            if (passive.HasSpecialActionAreaEffect)
            {
                hasSpecialActionAreaEffect = true;
                OnSpecialActionAreaEffect.SetAreaEffect(passive.specialActionAreaEffectParam);
            }


            // Start-up, resident and patience buffs are written into their shared fields by
            // reference, so each call sees what earlier passives left there.
            if (passive.GetStartUpBuffParam() != null)
            {
                PassiveSkill.StartUpBuffParam param = passive.GetStartUpBuffParam();
                SetupPassiveSkillBuffParam(param.buffParam, ref OnStartUpBuff, param.effectId);
            }
            if (passive.GetResidentBuffParam() != null)
            {
                PassiveSkill.ResidentBuffParam param = passive.GetResidentBuffParam();
                SetupPassiveSkillBuffParam(param.buffParam, ref OnResidentBuff, param.effectId);
            }
            if (passive.GetAttackHitBuffParam() != null)
            {
                PassiveSkill.AttackHitBuffParam param = passive.GetAttackHitBuffParam();
                // The attack-hit buff uses a local that starts null and is passed by reference
                // instead of a shared field. Whatever the call leaves in it is paired with this
                // passive's param in the lazily created AttackHitParam.
                PassiveSkillBuffParam buffParam = null;
                SetupPassiveSkillBuffParam(param.buffParam, ref buffParam, param.effectId);
                if (psAttackHitParam == null)
                {
                    psAttackHitParam = new AttackHitParam();
                }
                psAttackHitParam.AddAttakHitBuff(param, buffParam);
            }
            if (passive.GetPatienceBuffParam() != null)
            {
                PassiveSkill.PatienceBuffParam param = passive.GetPatienceBuffParam();
                SetupPassiveSkillBuffParam(param.buffParam, ref OnPatienceBuff, param.effectId);
            }

            if (passive.HasParameterUpBuffNumBoost)
            {
                hasParameterUpBuffNumBoost = true;
                PassiveSkill.ParameterUpBuffNumBoostParam param = passive.parameterUpBuffNumBoostParam;
                // Every passive with this flag adds its param to the OnParameterUpBuffNumBoost
                // holder; the flag latches true.
                OnParameterUpBuffNumBoost.AddParamter(param);
            }

            if (passive.GetGuardField() != null)
            {
                // Guard fields from passives are always set up at shield level LV1.
                SetupGuardField(passive.GetGuardField(), ShieldLevel.LV1);
            }

            if (passive.SpOverflowData != null)
            {
                // The SP overflow param is created on first use and collects data from every
                // passive that has it.
                if (m_spOverflowParam == null)
                {
                    m_spOverflowParam = new SpOverflowParam();
                }

                m_spOverflowParam.AddParam(passive.SpOverflowData);
            }
            if (passive.GetActUpByNeedSpParam() != null)
            {
                actUpByNeedSpParams.Add(passive.GetActUpByNeedSpParam());
            }
            if (passive.SkillDamageUpByUsedSpParam != null)
            {
                m_skillDamageUpByUsedSpParams.Add(passive.SkillDamageUpByUsedSpParam);
            }
            // ApplyPatience is called for every passive, so any check for whether patience applies
            // happens inside that call.
            ApplyPatience(passive);

            if (passive.OnHpSpRatioUp != null)
            {
                // A new HpSpRatioUpParam is built from each passive's data, so later changes to
                // the list entries do not touch the passive's own object.
                hpSpRatioUpConditions.Add(new PassiveSkill.HpSpRatioUpParam(passive.OnHpSpRatioUp));
            }

            if (passive.HasCondReduceChargeTimeParam)
            {
                // Copies the SP-or-HP choice, the over-or-under direction, the threshold and the
                // reduction rate into a new condition. This keeps conditional charge-time cuts
                // separate from the flat reduceChargeTimeRate summed above.
                PassiveSkill.CondReduceChargeTimeParam param = new PassiveSkill.CondReduceChargeTimeParam();
                param.IsSp = passive.OnCondReduceChargeTimeParam.IsSp;
                param.IsOver = passive.OnCondReduceChargeTimeParam.IsOver;
                param.thresholdRate = passive.OnCondReduceChargeTimeParam.thresholdRate;
                param.reduceChargeTimeRate = passive.OnCondReduceChargeTimeParam.reduceChargeTimeRate;
                reduceChargeTimeConditions.Add(param);
            }

            if (passive.HasSpeedParamterUpParam)
            {
                // Speed-conditioned param-ups are copied field by field into a new object per
                // passive. Each holds its move and attack speed thresholds, a max count and the
                // stat rates to add.
                PassiveSkill.ParameterUpBySpeedParam param = new PassiveSkill.ParameterUpBySpeedParam();
                param.condMoveSpeedRate = passive.OnSpeedParamterUpParam.condMoveSpeedRate;
                param.condAtkSpeedRate = passive.OnSpeedParamterUpParam.condAtkSpeedRate;
                param.maxCount = passive.OnSpeedParamterUpParam.maxCount;
                param.atkRate = passive.OnSpeedParamterUpParam.atkRate;
                param.defRate = passive.OnSpeedParamterUpParam.defRate;
                param.hitRate = passive.OnSpeedParamterUpParam.hitRate;
                param.actionSkillDamageRate = passive.OnSpeedParamterUpParam.actionSkillDamageRate;
                parameterUpBySpeeds.Add(param);
            }

            // A negative mode disables distance amplification for that passive. Otherwise a new
            // info is filled from the passive's data and listed.
            if (passive.distanceAmplificationInfo != null && passive.distanceAmplificationInfo.mode >= 0)
            {
                var info = new PassiveSkill.DistanceAmplificationInfo();
                info.Set(passive.distanceAmplificationInfo);
                distanceAmplificationInfos.Add(info);
            }

            // Applies only when the target id equals the weapon type of this player's own weapon.
            // It adds attack, defence and hit rates plus attack and move speed.
            if (passive.HasParameterUpWithTargetJob &&
                passive.parameterUpWithTargetJob.targetId == InGameUtility.GetWeaponType(unit.Weapon.weaponId))
            {
                atkUpRate += passive.parameterUpWithTargetJob.atkRate;
                defUpRate += passive.parameterUpWithTargetJob.defRate;
                hitUpRate += passive.parameterUpWithTargetJob.hitRate;
                AttackSpeedRate += passive.parameterUpWithTargetJob.atkSpdRate;
                AddSpeedRate += passive.parameterUpWithTargetJob.spdRate;
            }
            // Character, event type, tribe type and element type param-ups are each tested against
            // this player's own card. A passive passing several tests is added once per test.
            if (passive.HasParameterUpWithTargetCharacter && passive.parameterUpWithTargetCharacter.IsParameterUp(unit.Card.cardId))
            {
                AddPassiveSkillParameterUp(passive.parameterUpWithTargetCharacter);
            }
            if (passive.HasParameterUpWithTargetEventType && passive.parameterUpWithTargetEventType.IsParameterUp(unit.Card))
            {
                AddPassiveSkillParameterUp(passive.parameterUpWithTargetEventType);
            }
            if (passive.HasParameterUpWithTargetTribeType && passive.parameterUpWithTargetTribeType.IsParameterUp(unit.Card))
            {
                AddPassiveSkillParameterUp(passive.parameterUpWithTargetTribeType);
            }
            if (passive.HasParameterUpWithTargetElementType && passive.parameterUpWithTargetElementType.IsParameterUp(unit.Card))
            {
                AddPassiveSkillParameterUp(passive.parameterUpWithTargetElementType);
            }

            if (passive.HasTribeGroupUp)
            {
                // The tribe count scales the bonus. In the value case a passive with
                // TribeGroupUpAtk 5 and a count of 3 adds 15 to atkUpValue. In the rate case the
                // stat is read as a percentage: TribeGroupUpAtk 10 with a count of 3 adds 0.3 to
                // atkUpRate.
                int tribeCount = CountOfCharacterType(passive.TribeGroupUpTribe);
                switch (passive.ValueType)
                {
                    case 0:
                        hpUpValue += passive.TribeGroupUpHp * tribeCount;
                        spUpValue += passive.TribeGroupUpSp * tribeCount;
                        atkUpValue += passive.TribeGroupUpAtk * tribeCount;
                        defUpValue += passive.TribeGroupUpDef * tribeCount;
                        hitUpValue += passive.TribeGroupUpHit * tribeCount;
                        break;
                    case 1:
                        hpUpRate += passive.TribeGroupUpHp / 100.0f * tribeCount;
                        spUpRate += passive.TribeGroupUpSp / 100.0f * tribeCount;
                        atkUpRate += passive.TribeGroupUpAtk / 100.0f * tribeCount;
                        defUpRate += passive.TribeGroupUpDef / 100.0f * tribeCount;
                        hitUpRate += passive.TribeGroupUpHit / 100.0f * tribeCount;
                        break;
                }
            }

            if (passive.HasEffectPerCharacterType)
            {
                // Applied only when ValueType is 1, and unlike the tribe group bonus the values
                // are not divided by 100. For example EPCTSpCut 0.05 with a count of 3 adds 0.15
                // to SP cost reduction, which is still subject to the 1.0 cap after the loop.
                int EPCTCount = CountOfCharacterType(passive.EPCTType);
                if (passive.ValueType == 1)
                {
                    SpCostReductionRate += passive.EPCTSpCut * EPCTCount;
                    ActionSkillBuffRate += passive.EPCTActionSkillUp * EPCTCount;
                    AttackSpeedRate += passive.EPCTAttackSpeedUp * EPCTCount;
                    AddSpeedRate += passive.EPCTMoveSpeedUp * EPCTCount;
                    damageTakenOffRate += passive.EPCTDamageCut * EPCTCount;
                }
            }
            if (passive.HasJobGroupUp)
            {
                // Distinct weapon types in the party are collected in a set, so duplicates count
                // once. For example hand units of types A, A, B plus a helper of type B give a
                // count of 2.
                HashSet<Refer.WeaponType> jobSet = new HashSet<Refer.WeaponType>();

                if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop2p)
                {
                    // コラボの場合、デッキ位置で自キャラが選択されていたかどうかで野良か募集かを判別
                    bool isSelectedMyCard =
                        Singleton<GlobalDataManager>.I.m_Player.stockCards.Where(c =>
                                c.ucId == this.unit.Card.ucId)
                            .Count() > 0;
                    // When the player's own card is in the stock cards, the local deck's hand
                    // units supply the weapon types. Otherwise the buddy's unit params do, and
                    // when there is no buddy info the set stays empty.
                    if (isSelectedMyCard)
                    {
                        foreach (UnitModel.Param param in
                            Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits)
                        {
                            jobSet.Add(param.Card.WeaponType);
                        }
                    }
                    else if (Singleton<CoopManager>.I.buddyInfo != null)
                    {
                        foreach (UnitModel.Param param in Singleton<CoopManager>.I.buddyInfo.UnitParams)
                        {
                            jobSet.Add(param.Card.WeaponType);
                        }
                    }
                }
                else if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop4)
                {
                    // In four-player co-op only slots with APPLIED status, a client info and a
                    // unit param contribute a weapon type. Other slots are skipped with continue.
                    for (int i = 0; i < 4; ++i)
                    {
                        if (Singleton<CoopManager>.I.SlotList[i].status !=
                            RoomModel.SlotInfo.Status.APPLIED)
                        {
                            continue;
                        }

                        CoopManager.ClientInfo clientInfo = Singleton<CoopManager>.I.SlotList[i].clientInfo;
                        if (clientInfo == null)
                        {
                            continue;
                        }

                        UnitModel.Param unitParam = clientInfo.UnitParam;
                        if (unitParam == null)
                        {
                            continue;
                        }

                        jobSet.Add(unitParam.Card.WeaponType);
                    }
                }
                else
                {
                    // Outside co-op, the local deck's hand units plus the helper, when one is set,
                    // supply the weapon types.
                    foreach (UnitModel.Param param in
                        Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits)
                    {
                        jobSet.Add(param.Card.WeaponType);
                    }

                    UnitModel.Param helperParam = Singleton<GlobalDataManager>.I.m_Helper;
                    if (helperParam != null)
                    {
                        jobSet.Add(helperParam.Card.WeaponType);
                    }
                }

                // The bonus scales with the distinct type count. In the value case JobGroupUpAtk 5
                // with 2 types adds 10 to atkUpValue. In the rate case JobGroupUpAtk 10 with 2
                // types adds 0.2 to atkUpRate.
                switch (passive.ValueType)
                {
                    case 0:
                        hpUpValue += passive.JobGroupUpHp * jobSet.Count;
                        spUpValue += passive.JobGroupUpSp * jobSet.Count;
                        atkUpValue += passive.JobGroupUpAtk * jobSet.Count;
                        defUpValue += passive.JobGroupUpDef * jobSet.Count;
                        hitUpValue += passive.JobGroupUpHit * jobSet.Count;
                        break;
                    case 1:
                        hpUpRate += passive.JobGroupUpHp / 100.0f * jobSet.Count;
                        spUpRate += passive.JobGroupUpSp / 100.0f * jobSet.Count;
                        atkUpRate += passive.JobGroupUpAtk / 100.0f * jobSet.Count;
                        defUpRate += passive.JobGroupUpDef / 100.0f * jobSet.Count;
                        hitUpRate += passive.JobGroupUpHit / 100.0f * jobSet.Count;
                        break;
                }
            }

            // 相方のキャラが 指定された2キャラの内の1つだったらパラメーターアップ
            if (passive.HasParameterUpWithChara)
            {
                // Set by the first matching card found. Each branch stops searching at that point,
                // so one match is enough however many units qualify.
                bool isPartnerChara = false;

                if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop2p)
                {
                    // In two-player co-op the player's own hand is checked first, and the buddy's
                    // units only when nothing matched.
                    foreach (UnitModel.Param param in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits)
                    {
                        if (isEnableParameterUpWithCharaCardId(passive, param.Card.cardId))
                        {
                            isPartnerChara = true;
                            break;
                        }
                    }

                    // 相方のキャラが 指定されたやつじゃなかったか？
                    if (!isPartnerChara && Singleton<CoopManager>.I.buddyInfo != null)
                    {
                        foreach (UnitModel.Param param in Singleton<CoopManager>.I.buddyInfo.UnitParams)
                        {
                            if (isEnableParameterUpWithCharaCardId(passive, param.Card.cardId))
                            {
                                isPartnerChara = true;
                                break;
                            }
                        }
                    }
                }
                else if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop4)
                {
                    // The four-player branch scans the applied slots with the same null skips as
                    // the job group count.
                    for (int i = 0; i < 4; ++i)
                    {
                        if (Singleton<CoopManager>.I.SlotList[i].status !=
                            RoomModel.SlotInfo.Status.APPLIED)
                        {
                            continue;
                        }

                        CoopManager.ClientInfo clientInfo = Singleton<CoopManager>.I.SlotList[i].clientInfo;
                        if (clientInfo == null)
                        {
                            continue;
                        }

                        UnitModel.Param unitParam = clientInfo.UnitParam;
                        if (unitParam == null)
                        {
                            continue;
                        }

                        if (isEnableParameterUpWithCharaCardId(passive, unitParam.Card.cardId))
                        {
                            isPartnerChara = true;
                            break;
                        }
                    }
                }
                else
                {
                    foreach (UnitModel.Param param in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits)
                    {
                        if (isEnableParameterUpWithCharaCardId(passive, param.Card.cardId))
                        {
                            isPartnerChara = true;
                            break;
                        }
                    }
                    if (!isPartnerChara)
                    {
                        // 相方のキャラ
                        UnitModel.Param helperParam = Singleton<GlobalDataManager>.I.m_Helper;
                        if (helperParam != null)
                        {
                            if (isEnableParameterUpWithCharaCardId(passive, helperParam.Card.cardId))
                            {
                                isPartnerChara = true;
                            }
                        }
                    }
                }

                // A match gives a single fixed bonus, not one per matching unit. In the rate case
                // ParameterUpWithCharaAtk 10 adds 0.1 to atkUpRate. Attack speed is only raised in
                // the rate case.
                if (isPartnerChara)
                {
                    switch (passive.ValueType)
                    {
                        case 0:
                            atkUpValue += passive.ParameterUpWithCharaAtk;
                            defUpValue += passive.ParameterUpWithCharaDef;
                            hitUpValue += passive.ParameterUpWithCharaHit;
                            break;
                        case 1:
                            atkUpRate += passive.ParameterUpWithCharaAtk / 100.0f;
                            defUpRate += passive.ParameterUpWithCharaDef / 100.0f;
                            hitUpRate += passive.ParameterUpWithCharaHit / 100.0f;
                            AttackSpeedRate += passive.ParameterUpWithCharaAtkSpd / 100.0f;
                            break;
                    }
                }
            }

            // 変身条件によるパラメータ変化
            if (passive.HasParameterUpWithChange)
            {
                // A new ParameterUp is filled from the passive for each change-conditioned entry
                // and listed for later evaluation.
                PassiveSkill.ParameterUp param = new PassiveSkill.ParameterUp();
                param.Set(passive.parameterUpWithChange);
                parameterUpWithChange.Add(param);
            }

            // Level-gap param-ups are only collected when the psParamUpLvGaps list already exists;
            // otherwise they are dropped.
            if (passive.GetParamUpLvGap != null && psParamUpLvGaps != null)
            {
                var paramUpLvGap = new PassiveSkill.ParamUpLvGap(passive.GetParamUpLvGap);
                psParamUpLvGaps.Add(paramUpLvGap);
            }

            //仲間がいないほと強くなる
            if (passive.HasLoneWolfUp)
            {
                AddLoneWolfUp(passive);
            }

            if (passive.HpRegenEx != null)
            {
                // The second argument selects HP (true) or SP (false) for the extended
                // regeneration.
                AddHpSpRegenEx(passive.HpRegenEx, true);
            }
            if (passive.SpRegenEx != null)
            {
                AddHpSpRegenEx(passive.SpRegenEx, false);
            }

            {
                if (passive.IsBurningInvalid)
                {
                    // Each invalid flag sets the block value for its ailment to 0. Stun is handled
                    // by writing the faint field directly instead of through SetBlockValue.
                    defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Flame, 0);
                }
                if (passive.IsSlowInvalid)
                {
                    defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Slow, 0);
                }
                if (passive.IsShockInvalid)
                {
                    defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Shock, 0);
                }
                if (passive.IsPoisonInvalid)
                {
                    defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Poison, 0);
                }
                if (passive.IsDarkInvalid)
                {
                    defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Dark, 0);
                }
                if (passive.IsFreezeInvalid)
                {
                    defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Freeze, 0);
                }
                if (passive.IsStunInvalid)
                {
                    defence.StatusAilmentsBlock.faint = 0;
                }
                if (passive.IsSpPoisonInvalid)
                {
                    defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.SpPoison, 0);
                }
                if (passive.IsSkillBanInvalid)
                {
                    defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.SkillBan, 0);
                }
                if (passive.IsConversionInvalid)
                {
                    defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Conversion, 0);
                }
                if (passive.IsConfusionInvalid)
                {
                    defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Confusion, 0);
                }
                if (passive.IsChocolateCoveredInvalid)
                {
                    defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.ChocolateCovered, 0);
                }
                if (passive.IsHpSpControlInvalid)
                {
                    defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.HpSpControl, 0);
                }
                if (passive.IsInfectInvalid)
                {
                    defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Infect, 0);
                }
                if (passive.IsSleepInvalid)
                {
                    defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Sleep, 0);
                }
                if (passive.IsStickinessInvalid)
                {
                    defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Stickiness, 0);
                }

                // Preventing all ailments overrides the individual settings above through
                // SetAllAbnormalStateInvalid and also marks the defence as preventing ailments.
                if (passive.IsPreventStatusAilments)
                {
                    defence.StatusAilmentsBlock.SetAllAbnormalStateInvalid();
                    defence.IsPreventStatusAilments = true;
                }

                // Element invalidation flags are only ever set to true here, so one passive is
                // enough to disable that element for the player.
                if (passive.IsFireInvalid)
                {
                    defence.ElementInvalid.IsFireInvalid = true;
                }
                if (passive.IsWaterInvalid)
                {
                    defence.ElementInvalid.IsWaterInvalid = true;
                }
                if (passive.IsThunderInvalid)
                {
                    defence.ElementInvalid.IsThunderInvalid = true;
                }

                if (passive.StatusBlockCountData != null)
                {
                    // This is an assignment, not a sum, so the last passive in list order with
                    // block count data decides the HP/SP control counter.
                    defence.InvalidCounter.hpSpControl = passive.StatusBlockCountData.hpSpControl;
                }
            }
            // Element rate and fixed additions, for all attacks, action skills and normal attacks,
            // plus the action-skill category buffs, are passed on for every passive. Empty or
            // absent data is left to these helpers.
            AddElementUpRate(passive.ElementUpRateArray);
            AddElementUpFixed(passive.ElementUpFixedArray);
            AddElementActionSkillUpRate(passive.ElementActionSkillUpRateArray);
            AddElementActionSkillUpFixed(passive.ElementActionSkillUpFixedArray);
            AddElementNormalUpRate(passive.ElementNormalUpRateArray);
            AddElementNormalUpFixed(passive.ElementNormalUpFixedArray);
            SetActionSkillCategoryBuff(passive.GetActionSkillCategoryBuffArray());

            // The steps in this block only run while an InGameManager is valid, so outside a game
            // session these categories and regeneration components are not set up.
            if (Singleton<InGameManager>.IsValid())
            {
                if (passive.ConditionRegenDescription != null)
                {
                    // A separate PassiveSkillConditionRegen component is added to the game object
                    // for each passive with a description, so several passives give several
                    // components.
                    PassiveSkillConditionRegen cpConditionRegen = this.gameObject.AddComponent<PassiveSkillConditionRegen>();
                    cpConditionRegen.Setup(this, passive.ConditionRegenDescription);
                }
                switch (passive.Category)
                {
                    // Categories 152, 157, 101 and 121 all feed the attack-hit up param into the
                    // lazily created AttackHitParam. Category 99 adds an attack-hit heal to the
                    // same object.
                    case 152:
                        {
                            if (psAttackHitParam == null)
                            {
                                psAttackHitParam = new AttackHitParam();
                            }
                            psAttackHitParam.AddAttackHitUpParam(passive.GetAttackHitUpParam());
                        }
                        break;
                    case 157:
                        {
                            if (psAttackHitParam == null)
                            {
                                psAttackHitParam = new AttackHitParam();
                            }
                            psAttackHitParam.AddAttackHitUpParam(passive.GetAttackHitUpParam());
                        }
                        break;
                    case 158:
                        {
                            BlockParam blockParam = new BlockParam();
                            blockParam.Setup(this, passive.Nums, passive.AddInfo1);
                            m_blockParams.Add(blockParam);
                        }
                        break;
                    case 159:
                        {
                            m_timerUpParam.AddTimerUpParam(this, passive, passive.GetTimerUpParam());
                        }
                        break;
                    case 98:
                        {
                            // The sub-category selects the special damage-off kind, and rates for
                            // the same kind add up. Two category 98 passives with the same
                            // sub-category and rates 0.1 and 0.2 leave 0.3 under that key.
                            PassiveSkill.SpecialDamageOff specialDamageOffType = (PassiveSkill.SpecialDamageOff)passive.SubCategory;
                            if (!specialDamageOffValues.ContainsKey(specialDamageOffType))
                            {
                                specialDamageOffValues.Add(specialDamageOffType, 0.0f);
                            }
                            specialDamageOffValues[specialDamageOffType] += passive.SpecialDamageOffRate;
                        }
                        break;
                    case 99:
                        {
                            if (psAttackHitParam == null)
                            {
                                psAttackHitParam = new AttackHitParam();
                            }
                            psAttackHitParam.AddAttackHitHeal(passive.GetAttackHitHeal());
                        }
                        break;
                    case 101:
                        {
                            if (psAttackHitParam == null)
                            {
                                psAttackHitParam = new AttackHitParam();
                            }
                            psAttackHitParam.AddAttackHitUpParam(passive.GetAttackHitUpParam());
                        }
                        break;
                    case 121:
                        {
                            if (psAttackHitParam == null)
                            {
                                psAttackHitParam = new AttackHitParam();
                            }
                            psAttackHitParam.AddAttackHitUpParam(passive.GetAttackHitUpParam());
                        }
                        break;
                    case 110:
                        // Five per-gimmick counters are created on first use. A count of 0 or less
                        // sets -1 for that gimmick type, and positive counts are only added while
                        // the entry is not -1. Counts 3 then 2 give 5, but -1 then 3 stays -1, and
                        // 3 then 0 ends at -1.
                        if (m_avoidGimmickCounts == null)
                        {
                            m_avoidGimmickCounts = new int[5];
                        }
                        if (passive.AvoidGimmickCount <= 0)
                        {
                            m_avoidGimmickCounts[(int)passive.AvoidGimmckType] = -1;
                        }
                        else if (m_avoidGimmickCounts[(int)passive.AvoidGimmckType] != -1)
                        {
                            m_avoidGimmickCounts[(int)passive.AvoidGimmckType] += passive.AvoidGimmickCount;
                        }
                        break;
                    case 133:
                        {
                            // Only positive bad-status time and add-up rates are summed, so
                            // non-positive values on category 133 or 137 passives change nothing.
                            if (passive.BadStatusTimeUpRate > 0.0f)
                            {
                                this.badStatusTimeUpRate += passive.BadStatusTimeUpRate;
                            }
                        }
                        break;
                    case 137:
                        {
                            if (passive.BadStatusAddUpRate > 0.0f)
                            {
                                this.BadStatusAddUpRate += passive.BadStatusAddUpRate;
                            }
                        }
                        break;
                }
            }
            if (passive.HasReleaseChargeLevelForBow)
            {
                // The bow charge release flag latches true once any passive has it.
                HasReleaseChargeLevelForBow = passive.HasReleaseChargeLevelForBow;
            }

            KillerBoostRate += passive.KillerBoostRate;

            var specialActionUp = passive.GetSpecialActionUp();
            // The weapon type is taken from this player's own weapon and compared with the special
            // action's target job.
            int weaponType = InGameUtility.GetWeaponType(unit.Weapon.weaponId);
            if (specialActionUp != null)
            {
                // A target job of 0 or less applies the special action bonuses to every weapon
                // type.
                if (specialActionUp.targetJob <= 0 || specialActionUp.targetJob == weaponType)
                {
                    // Each listed special action type gets the passive's value added to its
                    // dictionary entry, or a new entry when the key is absent. A type listed by
                    // two passives with values 5 and 3 ends at 8.
                    foreach (int type in specialActionUp.specialActionSPRUpTypes)
                    {
                        if (SpecialActionSPRUpValue.ContainsKey(type))
                        {
                            SpecialActionSPRUpValue[type] += specialActionUp.specialActionSPRUpValue;
                            continue;
                        }

                        SpecialActionSPRUpValue.Add(type, specialActionUp.specialActionSPRUpValue);
                    }

                    foreach (int type in specialActionUp.specialActionDamageUpTypes)
                    {
                        if (SpecialActionDamageUpRate.ContainsKey(type))
                        {
                            SpecialActionDamageUpRate[type] += specialActionUp.specialActionDamageUpRate;
                            continue;
                        }

                        SpecialActionDamageUpRate.Add(type, specialActionUp.specialActionDamageUpRate);
                    }

                    foreach (int type in specialActionUp.specialActionElementDamageUpTypes)
                    {
                        float rate = specialActionUp.specialActionElementDamageUpRate;
                        if (SpecialActionElementDamageUpRate.ContainsKey(type))
                        {
                            SpecialActionElementDamageUpRate[type] += rate;
                            continue;
                        }

                        SpecialActionElementDamageUpRate.Add(type, rate);
                    }
                }
            }

            if (passive.GetRaysPowerUp() != null)
            {
                var info = passive.GetRaysPowerUp();

                // The rays param is created on first use and merged across passives rather than
                // replaced.
                if (raysPowerUpParam == null)
                {
                    raysPowerUpParam = new PassiveSkill.RaysPowerUp();
                }

                // Field add is skipped for style jobs and otherwise keeps the largest radius seen.
                // Radius and field effect are copied together, so they always come from the same
                // passive.
                if (!IsStyleJob() && info.IsFieldAdd() && 
                    info.fieldAddRad > raysPowerUpParam.fieldAddRad)
                {
                    raysPowerUpParam.fieldAddRad = info.fieldAddRad;
                    raysPowerUpParam.fieldEffect = info.fieldEffect;
                }

                // Charge-up and add-count amounts are summed when positive. The knock-back invalid
                // flag becomes true once any passive sets it.
                if (info.raysChargeUp > 0)
                {
                    raysPowerUpParam.raysChargeUp += info.raysChargeUp;
                }

                if (info.raysAddCount > 0)
                {
                    raysPowerUpParam.raysAddCount += info.raysAddCount;
                }

                if (raysPowerUpParam.isInvalidKnockBack == false &&
                    info.isInvalidKnockBack)
                {
                    raysPowerUpParam.isInvalidKnockBack = info.isInvalidKnockBack;
                }
            }

            // Only the first passive with a force-target param is used. It adds a
            // ForceTargetComponent to the game object, and later passives are ignored once the
            // param is set.
            if (passive.GetForceTargetComponentParam() != null && forceTargetComponentParam == null)
            {
                forceTargetComponentParam = passive.GetForceTargetComponentParam();
                forceTargetComponent = gameObject.AddComponent<ForceTargetComponent>();
                forceTargetComponent.Init(this, forceTargetComponentParam);
            }
            if (passive.TargetJobExistParamUp != null && checkTargetJobExist(passive.TargetJobExistParamUp.targetJobs))
            {
                AddPassiveSkillParameterUp(passive.TargetJobExistParamUp);
            }

            // Charisma HP-condition skills are excluded here. Category 135 passives with Nums[0]
            // of 0 were also set up as always valid near the top of the loop, in addition to this
            // list entry when they are not charisma.
            if (passive.HPConditionParamUp != null && !passive.HPConditionParamUp.IsCharismaSkill)
            {
                PassiveSkillHpCondition hpCondition = new PassiveSkillHpCondition(passive.HPConditionParamUp);
                passiveSkillStatusRateConditions.Add(hpCondition);
            }

            // SP, weapon type, burst, rune drive, fever and spell-burst-end conditions all go into
            // the shared status-rate condition list alongside the HP conditions.
            if (passive.SPConditionParamUp != null)
            {
                PassiveSkillSpCondition spCondition = new PassiveSkillSpCondition(passive.SPConditionParamUp);
                passiveSkillStatusRateConditions.Add(spCondition);
            }
            if (passive.GetChainUpParam != null)
            {
                // Normal attack and skill chain damage-up each use one lazily created
                // ChainUpParam, and every qualifying passive's param is passed to SetParam on it.
                if (normalAtkChainDamageUp == null)
                {
                    normalAtkChainDamageUp = new ChainUpParam();
                }
                normalAtkChainDamageUp.SetParam(passive.GetChainUpParam, this);
            }
            if (passive.GetSkillChainUpParam != null)
            {
                if (skillAtkChainDamageUp == null)
                {
                    skillAtkChainDamageUp = new ChainUpParam();
                }
                skillAtkChainDamageUp.SetParam(passive.GetSkillChainUpParam, this);
            }

            if (passive.GetParamUpFixed != null)
            {
                // All fixed param-ups feed one lazily created ParamUpFixed. Move speed is fixed on
                // the player only during a game, using the rate read after this passive's Setup.
                if (paramUpFixed == null)
                {
                    paramUpFixed = new ParamUpFixed();
                }
                paramUpFixed.Setup(passive.GetParamUpFixed);
                if (paramUpFixed.IsMoveSpeedParamFixed() && Singleton<InGameManager>.IsValid())
                {
                    this.IsMoveSpeedFixed = true;
                    this.FixedMoveSpeed = paramUpFixed.GetMoveSpeedUpRate();
                }
            }

            if (passive.StatusEffectEnhanceParam != null)
            {
                // A single enhancer is created on first use and receives every passive's status
                // effect enhance param.
                if (statusEffectEnhancer == null)
                {
                    statusEffectEnhancer = new StatusEffectEnhancer();
                }
                statusEffectEnhancer.ApplyParam(passive.StatusEffectEnhanceParam);
            }

            if (passive.SpGainDown.Enable)
            {
                // Only enabled SP gain-down entries are kept in the list.
                spGainDowns.Add(passive.SpGainDown);
            }


            // Each positive entry becomes its own element critical record, with the array index as
            // the type. An array [0, 0.2, 0] adds (1, 0.2), and two passives with the same index
            // add two records rather than one summed record.
            for (int i = 0; i < passive.ElementCriticalBaseDamageUp.Length; ++i)
            {
                if (passive.ElementCriticalBaseDamageUp[i] > 0.0f)
                {
                    if (elementCriticalBaseDamageUpList == null)
                    {
                        elementCriticalBaseDamageUpList = new List<ElementCriticalData>();
                    }
                    elementCriticalBaseDamageUpList.Add(new ElementCriticalData(i, passive.ElementCriticalBaseDamageUp[i]));
                }
            }

            if (passive.WeaponTypeConditionParamUp != null)
            {
                PassiveSkillWeaponTypeCondition condition =
                    new PassiveSkillWeaponTypeCondition(passive.WeaponTypeConditionParamUp);
                passiveSkillStatusRateConditions.Add(condition);
            }

            if (passive.BurstConditionParamUp != null)
            {
                // Burst, rune drive and fever conditions are built from their param-ups and added
                // to the shared status-rate list.
                PassiveSkillBurstCondition condition =
                    new PassiveSkillBurstCondition(passive.BurstConditionParamUp);
                passiveSkillStatusRateConditions.Add(condition);
            }

            if (passive.RuneDriveParamUp != null)
            {
                PassiveSkillRuneDrive condition =
                    new PassiveSkillRuneDrive(passive.RuneDriveParamUp);
                passiveSkillStatusRateConditions.Add(condition);
            }

            if (passive.FeverConditionParamUp != null)
            {
                PassiveSkillFeverCondition condition =
                    new PassiveSkillFeverCondition(passive.FeverConditionParamUp);
                passiveSkillStatusRateConditions.Add(condition);
            }

            if (passive.AutoAddBurstGauge != null)
            {
                // Each passive with an auto burst gauge adds its own param object, set up from the
                // whole passive.
                AutoAddBurstGaugeParam data = new AutoAddBurstGaugeParam();
                data.SetUp(passive);
                m_AutoAddBurstGaugeDatas.Add(data);
            }

            if (passive.EndSpellBurstParamUp != null)
            {
                // The spell-burst-end condition is added both to the shared status-rate list and
                // to a separate list, so one object is reachable from both.
                var condition = new PassiveSkillSpellBurstEnd(passive.EndSpellBurstParamUp);
                passiveSkillStatusRateConditions.Add(condition);
                m_SpellBurstEndPassiveList.Add(condition);
            }

            // Invincible dash latches true. The dash-time damage-up, start-up SP and resurrection
            // params take the last non-null value in list order.
            if (passive.HasInvincibleDash)
            {
                HasInvincibleDash = passive.HasInvincibleDash;
            }

            if (passive.GetSkillDamageUpDashTime() != null)
            {
                SkillDamageUpDashTime = passive.GetSkillDamageUpDashTime();
            }

            if (passive.StartUpSp != null)
            {
                m_startUpSpParam = passive.StartUpSp;
            }

            if (passive.Resurrection != null)
            {
                resurrectionParam = passive.Resurrection;
            }
            // HP and SP recovery limits are listed separately, and each is added only when that
            // half of the param is present.
            if (passive.GetHpSpRecoveryLimitParam() != null)
            {
                var param = passive.GetHpSpRecoveryLimitParam();
                if (param.hpRecoveryLimitParam != null)
                {
                    this.hpRecoveryLimitParams.Add(param.hpRecoveryLimitParam);
                }
                if (param.spRecoveryLimitParam != null)
                {
                    this.spRecoveryLimitParams.Add(param.spRecoveryLimitParam);
                }
            }
        }

        // Converts the collected entries into an array of new ElementCriticalData values with the
        // same type and rate. Without entries, the field keeps the null set before the loop.
        if (elementCriticalBaseDamageUpList != null)
        {
            elementCriticalBaseDamageUp = new Player.ElementCriticalData[elementCriticalBaseDamageUpList.Count];
            for (int i = 0; i < elementCriticalBaseDamageUpList.Count; ++i)
            {
                elementCriticalBaseDamageUp[i] =
                    new Player.ElementCriticalData(elementCriticalBaseDamageUpList[i].type,
                        elementCriticalBaseDamageUpList[i].rate);
            }
        }

        // Each float total becomes an integer only after every passive has been summed.
        HealUpValue = Util.Ftoi(healUpValue);
        sprUpValue = Util.Ftoi(attackSprUpValue);
        sprMaxUpValue = Util.Ftoi(attackSprMaxUpValue);

        // Captures the attack speed and just-dodge collider rates after all passive additions,
        // including the job, character and per-type bonuses, as the defaults for this player.
        DefaultAttackSpeedRate = AttackSpeedRate;
        JustDodgeColliderSizeUpRateDefault = JustDodgeColliderSizeUpRate;

        // Only the upper bound is enforced, so the summed reduction is capped at 1.0. For example
        // 0.7 + 0.5 becomes 1.0, while a total that leaks below zero is left as it is.
        if (SpCostReductionRate > 1.0f)
        {
            SpCostReductionRate = 1.0f;
        }
    }

}
