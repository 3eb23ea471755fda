/*
 * Recomputes the player's derived combat parameters each time UpdateParameter runs. It sums every
 * active source of bonuses into local rates and flat values, then writes the totals into the
 * character's fields. Rate sources are added together rather than multiplied, so two +20% attack
 * bonuses give a multiplier of 1.4. After the sum, attack, defence, hit and attack speed go
 * through limit methods that recompute fixed values and cap the rise over the base value, using
 * limits read from the player's global info. The SP methods at the end turn a hit into an SP gain,
 * applying the changing state and a handicap override before calling AddSp.
 */
using System.Linq;
using UnityEngine;

public partial class Player : Character {
    /// <summary>
    /// Rebuilds all parameter fields from scratch on each call. Every temporary total starts from a
    /// fixed baseline, each buff, passive condition and status adds into it, and only the end of
    /// the method assigns the results, so a source that stops being active stops contributing on
    /// the next call.
    /// </summary>
    protected override void UpdateParameter() {
        // Attack, defence and hit multipliers start at 1.0 plus their base up rates, so later
        // bonuses add directly to the multiplier; with atkUpRate 0.1 and a 0.2 leader skill bonus
        // the attack multiplier becomes 1.3.
        float tmpUpAtkRate = 1.0f + atkUpRate;
        float tmpUpDefRate  = 1.0f + defUpRate;
        float tmpUpHitRate  = 1.0f + hitUpRate;
        // The remaining rates start at zero and hold only the bonus part; the attack speed and
        // move speed totals are handed on near the end rather than multiplied here.
        float tmpUpAtkSpeedRate = 0.0f;
        float tmpUpMoveSpeedRate  = 0.0f;
        float tmpDamageCutRate  = 0.0f;
        // Flat values are added after the multiplier is applied, so no rate scales them.
        float tmpAtkValue   = (float)atkUpValue;
        float tmpDefValue   = (float)defUpValue;
        float tmpHitValue   = (float)hitUpValue;
        int tmpSprValue = sprUpValue;
        int tmpSprMaxValue  = sprMaxUpValue;
        float tmpActionSprDamageRate    = 0.0f;
        // The normal attack damage rate starts from AtkNormDamageUpRate rather than zero, unlike
        // the other damage rates.
        float tmpAtkNorDamageRate = AtkNormDamageUpRate;
        float tmpActionSkillDamageRate  = 0.0f;
        float tmpActionSkillRate    = 0.0f;
        float tmpHealUpRate = 0.0f;
        float tmpKillDamageCutRate  = 0.0f;
        float tmpCriticalDamageUpRate   = 0.0f;
        float tmpNormalDamageUpRate = 0f;
        float tmpStatusAilmentSprRate   = 0f;
        float tmpReduceChargeTimeRate  = 0f;

        // The absorption rates and regeneration update parameters are cleared here because the
        // passive conditions and the status ailment calculation below add into these fields
        // directly instead of into locals.
        damageHpDinamicallyAbsorptionRate = 0.0f;
        damageHpDinamicallyAbsorptionRateAS = 0.0f;
        damageHpDinamicallyAbsorptionRateNormal = 0.0f;

        hpRegeneration.ResetUpdateParam();
        spRegeneration.ResetUpdateParam();

        // The per-element arrays are refilled on every call. The normal elemental rate is copied
        // from the buff parameters, while the special and damage-down arrays start at zero and
        // receive charge, HP/SP ratio and status ailment effects.
        for (int i = 0; i < UpdateParamSpecialElementalUpRate.Length; ++i) {
            UpdateParamSpecialElementalUpRate[i] = 0.0f;
        }
        for (int i = 0; i < UpdateParamNormalElementalUpRate.Length; ++i) {
            UpdateParamNormalElementalUpRate[i] = BuffParams.addParam.elementAttackDamageUpRate[i];
        }
        for (int i = 0; i < UpdateParamElementalDamageDownRate.Length; ++i) {
            UpdateParamElementalDamageDownRate[i] = 0.0f;
        }

        // sensorUpValueForStatus is accumulated by several sources below, so it must be zeroed
        // before any of them run.
        sensorUpValueForStatus = 0.0f;

        // リーダースキルの効果を適用
        InGameLeaderSkill leaderSkill = GetValidLeaderSkill();
        // The leader skill bonus depends on the equipped weapon type and the unit's tribe types;
        // the same leaderSkill is reused later for the town attack bonus.
        if (leaderSkill != null) {
            tmpUpHitRate += leaderSkill.GetHitUpRate(EquipWeapon.type,unit.Card.TribeTypes);
            tmpUpAtkRate += leaderSkill.GetAtkUpRate(EquipWeapon.type,unit.Card.TribeTypes);
            tmpUpDefRate += leaderSkill.GetDefUpRate(EquipWeapon.type,unit.Card.TribeTypes);
        }
        // バフ：敵を倒して獲得(時間経過で解除)
        if (IsGainBuffValid()) {
            tmpUpAtkRate += OnKillBuff.addAtkRate;
            tmpUpDefRate += OnKillBuff.addDefRate;
            tmpUpHitRate += OnKillBuff.addHitRate;
            tmpAtkValue += OnKillBuff.addAtkValue;
            tmpDefValue += OnKillBuff.addDefValue;
            tmpHitValue += OnKillBuff.addHitValue;
            tmpUpMoveSpeedRate += OnKillBuff.addMoveSpeedRate;
            tmpUpAtkSpeedRate += OnKillBuff.addAtkSpeedRate;
            tmpActionSkillDamageRate += OnKillBuff.addActionSkillDamageRate;
            tmpActionSkillRate += OnKillBuff.addActionSkillRate;
            tmpActionSprDamageRate += OnKillBuff.addSpOffRate;
            tmpHealUpRate += OnKillBuff.addHealUpRate;
            tmpKillDamageCutRate += OnKillBuff.addDamageCutRate;
            tmpNormalDamageUpRate += OnKillBuff.addNormalDamageUpRate;
            tmpCriticalDamageUpRate += OnKillBuff.addCriticalDamageUpRate;
        }
        // The damage-taken buff only touches stats and speeds, not the skill, SP, heal or damage
        // cut rates that the other buffs carry.
        if (IsOnDamageBuffValid()) {
            tmpUpAtkRate += OnDamageBuff.addAtkRate;
            tmpUpDefRate += OnDamageBuff.addDefRate;
            tmpUpHitRate += OnDamageBuff.addHitRate;
            tmpAtkValue += OnDamageBuff.addAtkValue;
            tmpDefValue += OnDamageBuff.addDefValue;
            tmpHitValue += OnDamageBuff.addHitValue;
            tmpUpMoveSpeedRate += OnDamageBuff.addMoveSpeedRate;
            tmpUpAtkSpeedRate += OnDamageBuff.addAtkSpeedRate;
        }
        if (IsOnActionSkillBuffValid()) {
            tmpUpAtkRate += OnActionSkillBuff.addAtkRate;
            tmpUpDefRate += OnActionSkillBuff.addDefRate;
            tmpUpHitRate += OnActionSkillBuff.addHitRate;
            tmpAtkValue += OnActionSkillBuff.addAtkValue;
            tmpDefValue += OnActionSkillBuff.addDefValue;
            tmpHitValue += OnActionSkillBuff.addHitValue;
            tmpUpMoveSpeedRate += OnActionSkillBuff.addMoveSpeedRate;
            tmpUpAtkSpeedRate += OnActionSkillBuff.addAtkSpeedRate;
            tmpActionSkillDamageRate += OnActionSkillBuff.addActionSkillDamageRate;
            tmpActionSkillRate += OnActionSkillBuff.addActionSkillRate;
            tmpActionSprDamageRate += OnActionSkillBuff.addSpOffRate;
            tmpHealUpRate += OnActionSkillBuff.addHealUpRate;
            tmpKillDamageCutRate += OnActionSkillBuff.addDamageCutRate;
        }
        if (IsOnActionHpConditionAndUseSkillBuffValid()) {
            // Its UpdateParam(this) runs before any of its fields are read, so the values added
            // below are the ones it computes for the current state.
            OnActionHpConditionAndUseSkillBuff.UpdateParam(this);
            tmpUpAtkRate += OnActionHpConditionAndUseSkillBuff.addAtkRate;
            tmpUpDefRate += OnActionHpConditionAndUseSkillBuff.addDefRate;
            tmpUpHitRate += OnActionHpConditionAndUseSkillBuff.addHitRate;
            tmpAtkValue += OnActionHpConditionAndUseSkillBuff.addAtkValue;
            tmpDefValue += OnActionHpConditionAndUseSkillBuff.addDefValue;
            tmpHitValue += OnActionHpConditionAndUseSkillBuff.addHitValue;
            tmpUpMoveSpeedRate += OnActionHpConditionAndUseSkillBuff.addMoveSpeedRate;
            tmpUpAtkSpeedRate += OnActionHpConditionAndUseSkillBuff.addAtkSpeedRate;
            tmpActionSkillDamageRate += OnActionHpConditionAndUseSkillBuff.addActionSkillDamageRate;
            tmpActionSkillRate += OnActionHpConditionAndUseSkillBuff.addActionSkillRate;
            tmpActionSprDamageRate += OnActionHpConditionAndUseSkillBuff.addSpOffRate;
            tmpHealUpRate += OnActionHpConditionAndUseSkillBuff.addHealUpRate;
            tmpKillDamageCutRate += OnActionHpConditionAndUseSkillBuff.addDamageCutRate;
            tmpNormalDamageUpRate += OnActionHpConditionAndUseSkillBuff.addAtkNormDamage;
            sensorUpValueForStatus += OnActionHpConditionAndUseSkillBuff.addSensorRadiusUp;
            tmpReduceChargeTimeRate += OnActionHpConditionAndUseSkillBuff.addReduceChargeTimeRate;
            tmpCriticalDamageUpRate += OnActionHpConditionAndUseSkillBuff.addCriticalDamageUpRate;
        }
        // パッシブスキル：状態異常条件付きパラメータアップ確認
        float tmpJustTouchTimeUpRateFromPassiveSkill = 0f;
        float tmpJustDodgeColliderSizeUpRateFromPassiveSkill = 0f;
        // Each condition is checked on its own and every effective one adds all of its boosts, so
        // several can stack; ResetRegenTimer is called for each effective condition on every
        // update.
        if (passiveSkillStatusRateConditions.Count() > 0) {
            for (int i = 0; i < passiveSkillStatusRateConditions.Count; ++i) {
                PassiveSkillStatusRateCondition condition = passiveSkillStatusRateConditions[i];
                if (condition.IsEffective(this)) {
                    tmpUpAtkRate += condition.atkBoostRate;
                    tmpUpDefRate += condition.defBoostRate;
                    tmpUpHitRate += condition.hitBoostRate;
                    tmpUpAtkSpeedRate += condition.atkSpeedBoostRate;
                    tmpUpMoveSpeedRate += condition.moveSpeedBoostRate;
                    tmpDamageCutRate += condition.damageCutRate;
                    tmpActionSprDamageRate += condition.spBoostRate;
                    tmpAtkNorDamageRate += condition.normDamageBoostRate;
                    tmpActionSkillRate += condition.actionSkillBoostRate;
                    sensorUpValueForStatus += condition.sensorRadiusBoost;
                    tmpReduceChargeTimeRate += condition.reduceChargeTimeRate;
                    tmpCriticalDamageUpRate += condition.criticalDamageBoostRate;
                    damageHpDinamicallyAbsorptionRate += condition.absorptionRate;
                    damageHpDinamicallyAbsorptionRateAS += condition.absorptionRateAS;
                    damageHpDinamicallyAbsorptionRateNormal += condition.absorptionRateNormal;
                    tmpJustTouchTimeUpRateFromPassiveSkill += condition.counterTimeUp.justTouchTimeUpRate;
                    tmpJustDodgeColliderSizeUpRateFromPassiveSkill += condition.counterTimeUp.justDodgeColliderSizeUpRate;
                    condition.ResetRegenTimer(this);
                }
            }
        }
        // The passive counter bonus is added only when the summed passive rate is positive; a
        // total of zero or less leaves the limit at the default scaled by JustTouchTimeUpRate.
        // Example: default 0.5, JustTouchTimeUpRate 0.2 and passive 0.1 give 0.5 × 1.3 = 0.65.
        if (tmpJustTouchTimeUpRateFromPassiveSkill > 0f) {
            justTouchAttackLimit = justTouchAttackLimitDefault * (1f + JustTouchTimeUpRate + tmpJustTouchTimeUpRateFromPassiveSkill);
        } else {
            justTouchAttackLimit = justTouchAttackLimitDefault * (1f + JustTouchTimeUpRate);
        }
        // The collider size rate is added to the default rather than scaling it: a default of 0.2
        // plus a passive 0.1 gives 0.3, and a non-positive passive total restores the default.
        if (tmpJustDodgeColliderSizeUpRateFromPassiveSkill > 0f) {
            JustDodgeColliderSizeUpRate = JustDodgeColliderSizeUpRateDefault + tmpJustDodgeColliderSizeUpRateFromPassiveSkill;
        } else {
            JustDodgeColliderSizeUpRate = JustDodgeColliderSizeUpRateDefault;
        }

        // SPゲージの量による効果
        if (multiSpPinchConditions.Count() > 0) {
            // Both SP comparisons are inclusive. If a pinch condition and an enough condition
            // share the same invokeSp, an SP exactly equal to it applies both.
            foreach (var condition in multiSpPinchConditions) {
                if (Sp <= condition.invokeSp) {
                    tmpAtkNorDamageRate += condition.normDamageBoostRate;
                    tmpActionSkillRate += condition.actionSkillBoostRate;
                }
            }
        }
        if (multiSpEnoughConditions.Count() > 0) {
            foreach (var condition in multiSpEnoughConditions) {
                if (Sp >= condition.invokeSp) {
                    tmpAtkNorDamageRate += condition.normDamageBoostRate;
                    tmpActionSkillRate += condition.actionSkillBoostRate;
                }
            }
        }

        // 変身によるパラメータ変化
        if (parameterUpWithChange.Count() > 0) {
            // IsChangingChanger is read once. Each entry applies only when its isChanger flag
            // matches that state, so changer entries count while changing and the others count
            // only while not changing.
            bool isChanging = IsChangingChanger();
            foreach (var param in parameterUpWithChange) {
                if ((param.isChanger && isChanging) ||
                    (!param.isChanger && !isChanging)
                    ) {
                    tmpUpAtkRate += param.atkRate;
                    tmpUpDefRate += param.defRate;
                    tmpUpHitRate += param.hitRate;
                    tmpUpMoveSpeedRate += param.spdRate;
                    tmpUpAtkSpeedRate += param.atkSpdRate;
                }
            }
        }

        // HP/SP条件付きチャージ時間短縮
        if (reduceChargeTimeConditions.Count() > 0) {
            foreach (var param in reduceChargeTimeConditions) {
                // IsSp chooses whether SP or HP is compared, and the threshold is inclusive both
                // ways: with threshold 500, an IsOver entry applies at 500 and above and the other
                // kind applies at 500 and below.
                int current = param.IsSp ? Sp.value : Hp;
                if ((param.IsOver && param.triggerThreshold <= current) || (!param.IsOver && param.triggerThreshold >= current)) {
                    tmpReduceChargeTimeRate += param.reduceChargeTimeRate;
                }
            }
        }

        // The reduce charge time status rate is added unconditionally, and later effects such as
        // the HP/SP ratio and status ailment conditions can still add to the total.
        tmpReduceChargeTimeRate += GetStatusUpRate(Refer.Status.ReduceChargeTimeBuff);

        // チャージ量による効果
        IschargeParamUpByUpdate = false;
        if (chargeParamUpInfos != null) {
            for (int i = 0; i < chargeParamUpInfos.Count; ++i) {
                // Entries apply cumulatively: every entry whose chargeMode is at or below the
                // current chargeMode adds its rates, so a higher charge mode also gets the lower
                // modes' bonuses. IschargeParamUpByUpdate ends true only if at least one entry
                // applied.
                if (chargeParamUpInfos[i].chargeMode <= chargeMode) {
                    tmpUpAtkRate += chargeParamUpInfos[i].GetParamUpRate(Refer.PassiveSkillParameterUpCategory.AtkUp);
                    tmpUpDefRate += chargeParamUpInfos[i].GetParamUpRate(Refer.PassiveSkillParameterUpCategory.DefUp);
                    tmpUpHitRate += chargeParamUpInfos[i].GetParamUpRate(Refer.PassiveSkillParameterUpCategory.HitUp);
                    tmpCriticalDamageUpRate += chargeParamUpInfos[i].GetParamUpRate(Refer.PassiveSkillParameterUpCategory.CriticaldamageUp);
                    UpdateParamSpecialElementalUpRate[(int)Refer.ElementalType.Fire] += chargeParamUpInfos[i].GetParamUpRate(Refer.PassiveSkillParameterUpCategory.FireUp);
                    UpdateParamSpecialElementalUpRate[(int)Refer.ElementalType.Water] += chargeParamUpInfos[i].GetParamUpRate(Refer.PassiveSkillParameterUpCategory.WaterUp);
                    UpdateParamSpecialElementalUpRate[(int)Refer.ElementalType.Thunder] += chargeParamUpInfos[i].GetParamUpRate(Refer.PassiveSkillParameterUpCategory.ThunderUp);
                    UpdateParamSpecialElementalUpRate[(int)Refer.ElementalType.Dark] += chargeParamUpInfos[i].GetParamUpRate(Refer.PassiveSkillParameterUpCategory.DarkUp);
                    UpdateParamSpecialElementalUpRate[(int)Refer.ElementalType.Light] += chargeParamUpInfos[i].GetParamUpRate(Refer.PassiveSkillParameterUpCategory.LightUp);
                    tmpDamageCutRate += chargeParamUpInfos[i].GetParamUpRate(Refer.PassiveSkillParameterUpCategory.DamageOff);
                    IschargeParamUpByUpdate = true;
                }
            }
        }

        // HP/SP割合によるパラメータUP効果
        if (hpSpRatioUpConditions.Count() > 0) {
            float rate;
            // Mathf.Max(1, …) keeps the divisor at least 1, so a zero maximum gives 0 instead of a
            // division by zero. Clamp01 keeps the ratio within 0–1 even if the current value
            // exceeds the maximum.
            float spRate = Mathf.Clamp01((int)Sp / (float)Mathf.Max(1, (int)MaxSp));
            float hpRate = Mathf.Clamp01((float)Hp / (float)Mathf.Max(1, MaxHp));
            foreach (PassiveSkill.HpSpRatioUpParam param in hpSpRatioUpConditions) {
                rate = param.isSpRate ? spRate : hpRate;
                if (param.isAddStatus) {
                    // isAddStatus replaces the HP/SP ratio with the status count divided by
                    // maxAddStatusNum, clamped to 1: 3 statuses out of a maximum of 5 give 0.6.
                    rate = Mathf.Clamp01((float)GetAddStatusCount() / (float)param.maxAddStatusNum);
                }
                if (param.isRunShort) {
                    // isRunShort turns the ratio into the missing fraction, so the bonus grows as
                    // HP or SP falls.
                    rate = 1.0f - rate;
                }
                // Example: HP 300 of 1000 gives 0.3, isRunShort makes it 0.7, and a param rate of
                // 0.5 adds 0.35 to each listed type.
                rate *= param.rate;
                for (int i = 0; i < param.types.Length; ++i) {
                    // An entry may list several types, and the same scaled rate goes to each of
                    // them; a type with no case is ignored.
                    PassiveSkill.HpSpRatioUpType type = (PassiveSkill.HpSpRatioUpType)param.types[i];
                    switch(type) {
                    case PassiveSkill.HpSpRatioUpType.Atk:
                        tmpUpAtkRate += rate;
                        break;
                    case PassiveSkill.HpSpRatioUpType.Def:
                        tmpUpDefRate += rate;
                        break;
                    case PassiveSkill.HpSpRatioUpType.Hit:
                        tmpUpHitRate += rate;
                        break;
                    case PassiveSkill.HpSpRatioUpType.AtkSpeed:
                        tmpUpAtkSpeedRate += rate;
                        break;
                    case PassiveSkill.HpSpRatioUpType.DamageCut:
                        tmpDamageCutRate += rate;
                        break;
                    case PassiveSkill.HpSpRatioUpType.SPRate:
                        // SPRate is subtracted, not added, from the total that becomes
                        // spConditionRate, the same way the buff spDownRate is subtracted further
                        // down.
                        tmpActionSprDamageRate -= rate;
                        break;
                    case PassiveSkill.HpSpRatioUpType.ReduceCt:
                        tmpReduceChargeTimeRate += rate;
                        break;
                    case PassiveSkill.HpSpRatioUpType.CriticalUp:
                        tmpCriticalDamageUpRate += rate;
                        break;
                    case PassiveSkill.HpSpRatioUpType.ElementalFireAtk:
                        UpdateParamSpecialElementalUpRate[(int)Refer.ElementalType.Fire] += rate;
                        break;
                    case PassiveSkill.HpSpRatioUpType.ElementalWaterAtk:
                        UpdateParamSpecialElementalUpRate[(int)Refer.ElementalType.Water] += rate;
                        break;
                    case PassiveSkill.HpSpRatioUpType.ElementalThunderAtk:
                        UpdateParamSpecialElementalUpRate[(int)Refer.ElementalType.Thunder] += rate;
                        break;
                    case PassiveSkill.HpSpRatioUpType.ElementalDarkAtk:
                        UpdateParamSpecialElementalUpRate[(int)Refer.ElementalType.Dark] += rate;
                        break;
                    case PassiveSkill.HpSpRatioUpType.ElementalLightAtk:
                        UpdateParamSpecialElementalUpRate[(int)Refer.ElementalType.Light] += rate;
                        break;
                    case PassiveSkill.HpSpRatioUpType.ActionSkillDamage:
                        tmpActionSkillDamageRate += rate;
                        break;
                    case PassiveSkill.HpSpRatioUpType.MoveSpd:
                        tmpUpMoveSpeedRate += rate;
                        break;
                    case PassiveSkill.HpSpRatioUpType.NormAtkDamage:
                        tmpAtkNorDamageRate += rate;
                        break;
                    case PassiveSkill.HpSpRatioUpType.ActionSkillDamageRate:
                        tmpActionSkillRate += rate;
                        break;
                    }
                }
            }
        }

        // チェンジ時のSPコスト軽減率初期化
        changeSpCostReductionRateforStatus = 0f;

        // パッシブスキル：状態異常中のパラメータアップ/ダウン
        // 行動スキルのパラメータ補正よりも前に計算する必要があるので、ここで処理を行う
        if (statusAilmentCondtions != null) {
            // The status ailment calculation writes through ref into the locals, the regeneration
            // rates, the absorption fields and the elemental damage-down array. It can therefore
            // read every local summed before this point, and nothing added after it is visible to
            // it.
            statusAilmentCondtions.CalcParameter(this, 
                                                 ref tmpAtkValue,
                                                 ref tmpDefValue,
                                                 ref tmpHitValue,
                                                 ref tmpUpAtkRate, 
                                                 ref tmpUpDefRate,
                                                 ref tmpUpHitRate, ref tmpUpMoveSpeedRate,
                                                 ref tmpUpAtkSpeedRate,
                                                 ref tmpActionSkillRate,
                                                 ref tmpDamageCutRate,
                                                 ref sensorUpValueForStatus,
                                                 ref tmpAtkNorDamageRate,
                                                 ref tmpCriticalDamageUpRate,
                                                 ref tmpReduceChargeTimeRate,
                                                 ref tmpStatusAilmentSprRate,
                                                 ref hpRegeneration.updateParanRate,
                                                 ref spRegeneration.updateParanRate,
                                                 ref damageHpDinamicallyAbsorptionRate,
                                                 ref damageHpDinamicallyAbsorptionRateAS,
                                                 ref damageHpDinamicallyAbsorptionRateNormal,
                                                 ref UpdateParamElementalDamageDownRate);

        }

        // HP/SP回復
        if (hpspRegenerationEx != null) {
            // Each extra regeneration is reset on every update and set again only while its
            // passive is enabled, so disabling the passive leaves it in its reset state on the
            // next call. An enabled passive assigns either the absolute value or the rate, only
            // one of the two per update.
            for (int i = 0; i < hpspRegenerationEx.Count; ++i) {
                HpSpRegenEx regen = hpspRegenerationEx[i];
                PassiveSkill.HpSpRegenEx ps = regen.ps;
                regen.regen.ResetUpdateParam();
                if (ps.IsEnable(this)) {
                    if (ps.IsAbsValue) {
                        regen.regen.updateParamValue = ps.AbsValue;
                    } else {
                        regen.regen.updateParanRate = ps.RateValue;
                    }
                }
            }
        }

        // 指揮官効果UP.
        var orchestraBuff = GetStatus(Refer.Status.OrchestraBuff) as CharacterStatusOrchestraBuff;
        // The as cast yields null when the returned status is null or of another type, and in
        // either case the block is skipped; the status blocks below follow the same pattern.
        if (orchestraBuff != null) {
            tmpUpAtkRate += orchestraBuff.parameter.AtkUpRate;
            tmpUpDefRate += orchestraBuff.parameter.DefUpRate;
            tmpUpMoveSpeedRate += orchestraBuff.parameter.SpeedUpRate;
            tmpUpAtkSpeedRate += orchestraBuff.parameter.AtkSpeedUpRate;
            tmpDamageCutRate += orchestraBuff.parameter.DamageCutRate;
        }

        // 変身効果反映
        var transform = GetStatus(Refer.Status.Transform) as CharacterStatusTransform;
        if (transform != null) {
            tmpUpAtkRate += transform.GetRate((int)Refer.PassiveSkillChangeParameterUpCategory.AtkUp);
            tmpUpDefRate += transform.GetRate((int)Refer.PassiveSkillChangeParameterUpCategory.DefUp);
            tmpUpHitRate += transform.GetRate((int)Refer.PassiveSkillChangeParameterUpCategory.HitUp);
            tmpUpMoveSpeedRate += transform.GetRate((int)Refer.PassiveSkillChangeParameterUpCategory.SpdUp);
            tmpUpAtkSpeedRate += transform.GetRate((int)Refer.PassiveSkillChangeParameterUpCategory.AtkSpdUp);
            tmpDamageCutRate += transform.GetRate((int)Refer.PassiveSkillChangeParameterUpCategory.DamageOff);
        }

        // MC効果
        var mc = GetStatus(Refer.Status.MentalConcentration) as CharacterStatusMentalConcentration;
        if (mc != null) {
            // Mental concentration raises both the SP recovery value and its maximum by the same
            // amount.
            tmpSprValue += mc.GetSprUp();
            tmpSprMaxValue += mc.GetSprUp();
        }

        // シールドレベルバフ効果
        var shieldLevelBuffStatus = GetStatus(Refer.Status.ShieldLevelBuff) as CharacterStatusShieldLevelBuff;
        if (shieldLevelBuffStatus != null) {
            tmpDamageCutRate += shieldLevelBuffStatus.GetDamageCutRatio();
            tmpUpMoveSpeedRate += shieldLevelBuffStatus.GetMoveUpRatio();
            tmpUpAtkSpeedRate += shieldLevelBuffStatus.GetAtkSpeedUpRatio();

            // シールドレベルバフ強化中に適用
            if (hasShieldLevelBuffBoost) {
                tmpDamageCutRate += shieldLevelBuffBoostParam.damageCutUpRatio;
                tmpUpMoveSpeedRate += shieldLevelBuffBoostParam.moveUpRatio;
                tmpUpAtkSpeedRate += shieldLevelBuffBoostParam.atkSpeedUpRaio;
            }
        }

        // 追撃スキル反映
        var doubleSwordPursuitBuffStatus = GetStatus(Refer.Status.DoubleSwordPursuitSuccessBuff) as CharacterStatusDoubleSwordPursuitSuccessBuff;
        if (doubleSwordPursuitBuffStatus != null) {
            tmpDamageCutRate += doubleSwordPursuitBuffStatus.GetDamageCutRatio();
            tmpUpMoveSpeedRate += doubleSwordPursuitBuffStatus.GetMoveUpRatio();
            tmpUpAtkSpeedRate += doubleSwordPursuitBuffStatus.GetAtkSpeedUpRatio();
        }

        // Flying, a specified skill in use and charge damage each add to the same damage cut
        // total.
        if (IsFlying()) {
            tmpDamageCutRate += damageTakenOffFlyingRate;
        }

        // 特定スキル使用中のダメージカット
        if (controller != null) {
            UserController user_controller = controller as UserController;
            if (user_controller != null) {
                // Only a UserController contributes a damage cut for the skill in use; other
                // controller types add nothing.
                tmpDamageCutRate += user_controller.GetDamageCutRateDuringSpecifiedSkill();
            }
        }

        // チャージダメージによるダメージカット.
        if (CheckChargeDamageDead()) {
            tmpDamageCutRate += ChargeDamageRate;
        }

        // 特殊状態.
        if (hasParameterUpBuffNumBoost) {
            // These calculators receive the totals by ref, so they can read and change every bonus
            // summed so far.
            OnParameterUpBuffNumBoost.CalcParameter(this, ref tmpUpAtkRate, ref tmpUpDefRate, ref tmpUpHitRate, ref tmpUpMoveSpeedRate, ref tmpUpAtkSpeedRate);
        }

        if (psAttackHitParam != null) {
            psAttackHitParam.CalcParameter(ref tmpUpAtkRate, ref tmpUpDefRate, ref tmpUpHitRate, ref tmpUpMoveSpeedRate, ref tmpUpAtkSpeedRate,
                                           ref tmpActionSkillRate, ref tmpAtkNorDamageRate, ref tmpDamageCutRate);
        }

        // タイマーアップ.
        m_timerUpParam.UpdateTimer(this);
        // UpdateTimer advances the timer state before CalcParameter reads it, so the bonus
        // reflects the current call.
        m_timerUpParam.CalcParameter(ref tmpUpAtkRate, ref tmpUpDefRate, ref tmpUpHitRate, ref tmpUpMoveSpeedRate, ref tmpUpAtkSpeedRate,
                                     ref tmpActionSkillRate, ref tmpAtkNorDamageRate, ref tmpDamageCutRate);
        
        if (m_spOverflowParam != null) {
            // The SP overflow handler makes two passes: one for the stat rates and normal damage,
            // then UpdateTW for the action skill rate.
            m_spOverflowParam.Update(this, ref tmpUpAtkRate, ref tmpUpDefRate, ref tmpUpHitRate, ref tmpUpMoveSpeedRate, ref tmpUpAtkSpeedRate, ref tmpNormalDamageUpRate);
            m_spOverflowParam.UpdateTW(this, ref tmpActionSkillRate);
        }

        // 連撃ダメージUP.
        if (normalAtkChainDamageUp != null) {
            // Update runs before GetNormalDamageUpRate is read. The skill chain counter is also
            // updated here but adds nothing to the totals in this method.
            normalAtkChainDamageUp.Update();
            tmpAtkNorDamageRate += normalAtkChainDamageUp.GetNormalDamageUpRate();
        }

        // スキル連撃ダメージUP.
        if (skillAtkChainDamageUp != null) {
            skillAtkChainDamageUp.Update();
        }

        // 発動アイテム.
        var mentalStatus = GetStatus(Refer.Status.MentalUpsage) as CharacterStatusMentalUpsage;
        if (mentalStatus != null) {
            tmpAtkNorDamageRate += mentalStatus.normal_damage_up;
        }

        // バフ.
        tmpActionSkillRate += AddActionSkillBuffRate;
        // The buff parameters are the last direct sources added before the speed-dependent bonuses
        // are derived from the totals.
        tmpUpAtkRate += BuffParams.addParam.atkUpRate;
        tmpUpDefRate += BuffParams.addParam.defUpRate;
        tmpUpHitRate += BuffParams.addParam.hitUpRate;
        tmpUpMoveSpeedRate += BuffParams.addParam.spdUpRate;
        tmpUpAtkSpeedRate += BuffParams.addParam.atkSpdUpRate;
        tmpActionSkillRate += BuffParams.addParam.actionSkillUpRate;
        tmpActionSkillDamageRate += BuffParams.addParam.actionSkillDamageUpRate;
        tmpActionSprDamageRate -= BuffParams.addParam.spDownRate;
        // attackSprUp raises both the SP recovery value and its maximum, matching the mental
        // concentration effect above.
        tmpSprValue += BuffParams.addParam.attackSprUp;
        tmpSprMaxValue += BuffParams.addParam.attackSprUp;
        tmpNormalDamageUpRate += BuffParams.addParam.normalAttackDamageUpRate;

        //速度によるパラメータ効果
        UpdateAttackSpeedRate(tmpUpAtkSpeedRate);
        // UpdateAttackSpeedRate has to run before CalcParameterUpBySpeed, which reads
        // AttackSpeedRate. The move speed total is stored in AddCalcSpeedRate rather than applied
        // in this method.
        AddCalcSpeedRate = tmpUpMoveSpeedRate;
        // Speed-based bonuses go into the attack, defence, hit and action skill damage totals
        // before those totals are written out.
        CalcParameterUpBySpeed(ref tmpUpAtkRate, ref tmpUpDefRate, ref tmpUpHitRate, ref tmpActionSkillDamageRate);

        // 計算した値をキャラクターに入れる処理を実装
        if (IsAdvancedJob()) {
            // For an advanced job the town attack rate is added to the multiplier, and a leader
            // skill adds that rate again scaled by its BuildingEffectUpRate: a town rate of 0.1
            // with BuildingEffectUpRate 0.5 adds 0.15 in total.
            tmpUpAtkRate += unit.TownAddAtkRate;
            if (leaderSkill != null) {
                tmpUpAtkRate += unit.TownAddAtkRate * leaderSkill.BuildingEffectUpRate;
            }
        }

        // 攻撃力.
        AttackValue = Util.Ftoi((int)baseAttackValue * tmpUpAtkRate + tmpAtkValue)
            + GetStatusUpValue((int)baseAttackValue, Refer.Status.AtkUp)
            + GetStatusUpValue((int)baseAttackValue, Refer.Status.AtkDown)
            + GetStatusUpValue((int)baseAttackValue, Refer.Status.DebuffAtkDown, Refer.Status.WeakDebuff)
            ;

        // 防御力.
        if (GetStatus(Refer.Status.SuperiorFaint)) {
            // A SuperiorFaint status sets defence to zero here, but LimitRateAdjust and the unit's
            // extra defence still run afterwards and can change the value.
            defence.DefenseValue = 0;
        } else {
            // Each stat is the base times the summed multiplier plus the flat value, and then
            // status up and down values computed from the base are added; with base 1000,
            // multiplier 1.3 and flat 50, the first part is 1350.
            defence.DefenseValue = Util.Ftoi((int)baseDefenseValue * tmpUpDefRate + tmpDefValue)
                + GetStatusUpValue((int)baseDefenseValue, Refer.Status.DefUp)
                + GetStatusUpValue((int)baseDefenseValue, Refer.Status.DefDown)
                + GetStatusUpValue((int)baseDefenseValue, Refer.Status.DebuffDefDown, Refer.Status.WeakDebuff)
                ;
        }

        // 命中.
        Hit = Util.Ftoi((int)baseHit * tmpUpHitRate + tmpHitValue)
            + GetStatusUpValue((int)baseHit, Refer.Status.HitUp)
            + GetStatusUpValue((int)baseHit, Refer.Status.WeakDebuff)
            ;

        // 回避.
        Agi = (int)baseAgi;

        // The remaining totals are copied into the fields that other parts of the character read;
        // normal attack damage and critical damage also add their status rates at this point.
        spConditionRate = tmpActionSprDamageRate;
        sprUp = tmpSprValue;
        sprMaxUp = tmpSprMaxValue;
        attackNormalDamageUpRate = tmpNormalDamageUpRate;
        attackDamageUpRate = tmpAtkNorDamageRate + GetStatusUpRate(Refer.Status.NormalAttackDamageUp);
        actionUpRateTmp = tmpActionSkillRate;
        ActionSkillDamageRate = tmpActionSkillDamageRate;
        damageCutRateTmp = tmpDamageCutRate;
        killHealUpRate = tmpHealUpRate;
        killDamageCutRate = tmpKillDamageCutRate;
        fluctuationReduceChargeTimeRate = tmpReduceChargeTimeRate;
        criticalDamageUpRateForStatusAilmentCondition = tmpCriticalDamageUpRate + GetStatusUpRate(Refer.Status.CriticalUpBuff);
        changeSpCostReductionRateforStatus = tmpStatusAilmentSprRate;

        // The limits run after all fields are assigned. The extra defence added afterwards is
        // therefore not subject to the defence limit.
        LimitRateAdjust();
        if (unit != null) {
            defence.DefenseValue += (int)unit.ExtraParam.def;
        }
    }

    /// <summary>
    /// パラメータの最大値を補正.
    /// </summary>
    private void LimitRateAdjust() {
        // Each stat is recomputed or capped in turn; attack speed uses the rate that
        // UpdateAttackSpeedRate set earlier in the same update.
        AttackValue = LimitAttackRateAdjust(AttackValue);
        defence.DefenseValue = LimitDefenceRateAdjust(defence.DefenseValue);
        Hit = LimitHitRateAdjust(Hit);
        AttackSpeedRate = LimitAtkSpeedRateAdjust(AttackSpeedRate);
    }

    /// <summary>
    /// 攻撃力の最大値補正.
    /// </summary>
    private int LimitAttackRateAdjust(int attackValue)
    {
        // 制限超えていたら計算し直し.
        UserInfoModel.Param Param = GlobalDataManager.I.m_Player.info;
        // When attack is fixed, the value passed in is discarded and recomputed from the base with
        // only the town bonus and the fixed rate, so buffs and status changes no longer count.
        int atkResult = attackValue;
        if (paramUpFixed != null && paramUpFixed.IsAttackParamFixed())
        {
            float tempRate = 0.0f;
            if (IsAdvancedJob()) {
                tempRate += unit.TownAddAtkRate;
                var leaderSkill = GetValidLeaderSkill();
                if (leaderSkill != null) {
                    tempRate += unit.TownAddAtkRate * leaderSkill.BuildingEffectUpRate;
                }
            }
            tempRate += paramUpFixed.GetAttackUpRate();
            atkResult = Util.Ftoi((int)baseAttackValue * (1.0f + tempRate));
        }
        // Advanced jobs read their attack limit from a separate section of the player info.
        float limitRate;
        if (IsAdvancedJob()) {
            limitRate = Param.advancedJobCalcInfo.atkRateLimit;
        } else {
            limitRate = Param.atkRateLimit;
        }
        // The cap compares the rise over base with the limit: with base 1000, result 2600 and
        // limit 1.5, the rise of 1.6 exceeds the limit, so the result becomes 2500. A base of zero
        // skips the cap, and a result within the limit, including a lowered one, is returned
        // unchanged.
        if ((int)baseAttackValue > 0 && limitRate < ((float)atkResult / (int)baseAttackValue) - 1)
        {
            atkResult = Util.Ftoi((int)baseAttackValue * (1.0f + limitRate));
        }
        return atkResult;
    }

    /// <summary>
    /// 防御力の最大値補正.
    /// </summary>
    private int LimitDefenceRateAdjust(int defenceValue)
    {
        // 制限超えていたら計算し直し.
        UserInfoModel.Param Param = GlobalDataManager.I.m_Player.info;
        int defResult = defenceValue;
        // A fixed defence replaces the incoming value, including the zero set by SuperiorFaint,
        // with the base scaled by the fixed rate.
        if (paramUpFixed != null && paramUpFixed.IsDefenceParamFixed())
        {
            defResult = Util.Ftoi((int)baseDefenseValue * (1.0f + paramUpFixed.GetDefenceUpRate()));
        }
        // This is the same cap as for attack but with a single defRateLimit for every job: base
        // 400, result 1000 and limit 1.0 give a rise of 1.5, so the result becomes 800.
        if ((int)baseDefenseValue > 0 && Param.defRateLimit < ((float)defResult / (int)baseDefenseValue) - 1)
        {
            defResult = Util.Ftoi((int)baseDefenseValue * (1.0f + Param.defRateLimit));
        }
        return defResult;
    }

    /// <summary>
    /// 命中率の最大値補正.
    /// </summary>
    private int LimitHitRateAdjust(int hitValue)
    {
        // 制限超えていたら計算し直し.
        UserInfoModel.Param Param = GlobalDataManager.I.m_Player.info;
        int hitResult = hitValue;
        // Hit follows the defence pattern with hitRateLimit; a fixed hit ignores every bonus and
        // status summed in UpdateParameter.
        if (paramUpFixed != null && paramUpFixed.IsHitParamFixed())
        {
            hitResult = Util.Ftoi((int)baseHit * (1.0f + paramUpFixed.GetHitUpRate()));
        }
        if ((int)baseHit > 0 && Param.hitRateLimit < ((float)hitResult / (int)baseHit) - 1)
        {
            hitResult = Util.Ftoi((int)baseHit * (1.0f + Param.hitRateLimit));
        }
        return hitResult;
    }
    
    /// <summary>
    /// 攻撃速度の最大値補正.
    /// </summary>
    public float LimitAtkSpeedRateAdjust(float atkSpeedRate)
    {
        // 制限超えていたら計算し直し.
        UserInfoModel.Param Param = GlobalDataManager.I.m_Player.info;
        float atkSpdResult = atkSpeedRate;
        // Attack speed is a rate around 1.0, so the fixed case returns 1 plus the fixed rate, and
        // the cap compares the excess over 1.0 directly: 1.8 with atkSpdRateLimit 0.5 becomes 1.5.
        // A rate of zero or less is returned unchanged.
        if (paramUpFixed != null && paramUpFixed.IsAttackSpeedParamFixed())
        {
            atkSpdResult = 1.0f + paramUpFixed.GetAtkSpeedUpRate();
        }
        if (atkSpdResult > 0.0f && Param.atkSpdRateLimit < (atkSpdResult - 1.0f))
        {
            atkSpdResult = 1.0f + Param.atkSpdRateLimit;
        }
        return atkSpdResult;
    }

    /// <summary>
    /// 最大値補正が適用された倍率から算出したステータス値を算出
    /// </summary>
    /// <param name="type">ステータスの種類</param>
    /// <param name="paramValue">基礎ステータス値</param>
    /// <param name="rate">比率</param>
    /// <returns></returns>
    public int GetCalcLimitRateAdjustParam(Refer.PassiveSkillParameterUpCategory type, int paramValue, float rate)
    {
        // The value is built from paramValue and rate, but the limit methods measure the rise
        // against the character's own base stat, not paramValue, and replace the value entirely
        // when that stat is fixed. Types other than hit, attack and defence return the unlimited
        // value.
        int result = Util.Ftoi(paramValue * (1.0f + rate));

        switch (type)
        {
            case Refer.PassiveSkillParameterUpCategory.HitUp:
                result = LimitHitRateAdjust(result);
                break;

            case Refer.PassiveSkillParameterUpCategory.AtkUp:
                result = LimitAttackRateAdjust(result);
                break;

            case Refer.PassiveSkillParameterUpCategory.DefUp:
                result = LimitDefenceRateAdjust(result);
                break;
            default:
                break;
        }

        return result;
    }

    /// <summary>
    /// 速度に応じたパラメータ効果.
    /// </summary>
    private void CalcParameterUpBySpeed(ref float atkRate, ref float defRate, ref float hitRate, ref float tmpActionSkillDamageRate)
    {
        if (parameterUpBySpeeds.Count() > 0)
        {
            // Only the part of attack speed and move speed above 1.0 counts, so a slowed character
            // contributes zero steps.
            float tmpAtkSpeedRate = Mathf.Max(0.0f, AttackSpeedRate - 1.0f);
            float tmpMoveSpeedRate = Mathf.Max(0.0f, MoveSpeedCoefficient - 1.0f);

            int tmpUpCountTotal = 0;
            foreach (var param in parameterUpBySpeeds)
            {
                // The step count is reset for each entry so entries do not share counts, and a
                // condition rate at or below 0.001 disables that side.
                tmpUpCountTotal = 0;
                if (param.condAtkSpeedRate > 0.001f) {
                    // Example: AttackSpeedRate 1.45 and condAtkSpeedRate 0.2 give 0.45 / 0.2 =
                    // 2.25, which Util.Ftoi turns into the step count.
                    tmpUpCountTotal += Util.Ftoi(tmpAtkSpeedRate / param.condAtkSpeedRate);
                }
                if (param.condMoveSpeedRate > 0.001f) {
                    tmpUpCountTotal += Util.Ftoi(tmpMoveSpeedRate / param.condMoveSpeedRate);
                }
                if (tmpUpCountTotal > 0) {
                    // Steps are capped at maxCount, and then each bonus is multiplied by the step
                    // count: 3 steps of atkRate 0.05 add 0.15 to the attack multiplier.
                    tmpUpCountTotal = Mathf.Min (param.maxCount, tmpUpCountTotal);
                    atkRate += param.atkRate * tmpUpCountTotal;
                    defRate += param.defRate * tmpUpCountTotal;
                    hitRate += param.hitRate * tmpUpCountTotal;
                    tmpActionSkillDamageRate += param.actionSkillDamageRate * tmpUpCountTotal;
                }
            }
        }
    }

    /// <summary>
    /// ユーザー攻撃速度の変化はチャージ減少率に影響を与える、更に上限もあるのでオーバーライドして新処理追加
    /// </summary>
    public override void ResetAttackSpeedRate()
    {
        // Restores the default plus the last speed total saved by UpdateAttackSpeedRate, dropping
        // the attack speed up and down status rates until the next update.
        AttackSpeedRate = DefaultAttackSpeedRate + tmpAttackSpeedUp;
    }

    // チャージバフ(ユーザー側)
    private void UpdateAttackSpeedRate(float atkSpeedRate)
    {
        // The passive total is saved for ResetAttackSpeedRate, and the assigned rate also adds the
        // attack speed up and down status rates: with a default of 1.0, a passive 0.2, an up rate
        // of 0.1 and a down rate of -0.15, the result is 1.15.
        tmpAttackSpeedUp = atkSpeedRate;

        float upRate = GetStatusUpRate(Refer.Status.AttackSpeedUp);
        float downRate = GetStatusUpRate(Refer.Status.AttackSpeedDown);

        // DefaultAttackSpeedRateが1より低い場合はいつまでもDefaultAttackSpeedRateに戻らない事に注意
        float tmpSpeedRate = DefaultAttackSpeedRate + atkSpeedRate + upRate + downRate;
        if (AttackSpeedRate != tmpSpeedRate)
        {
            AttackSpeedRate = tmpSpeedRate;
        }
    }

    /// <summary>
    /// Applies an SP change through AddSp after the changing check and the handicap adjustment, and
    /// can show the amount that was actually added.
    /// </summary>
    private void AddSpProcess(int addSp, bool isChanging, bool handicapFlag = true, bool drawFontFlag = false)
    {
        // Only a positive gain is blocked while changing; zero or negative amounts still go
        // through.
        if (0 < addSp) {
            if (isChanging) {
                // 追加時点にて末尾以外の技を使用する状態だったら、回復量をどんなに大きな値にしても回復できない。
                return;
            }
        }
        if (handicapParam != null)
        {
            if (handicapFlag)
            {
                // With a handicap and handicapFlag set, a positive forced value replaces the
                // amount outright. Otherwise the handicap amount is added and the total is floored
                // at zero, so a loss of 30 with handicap 10 becomes 0 rather than -20.
                if (handicapParam.GetHandicapForceSpr > 0)
                {
                    addSp = handicapParam.GetHandicapForceSpr;
                }
                else
                {
                    addSp += handicapParam.GetHandicapSpr;
                    addSp = Mathf.Max(addSp, 0);
                }
            }
        }

        // AddSp returns the amount it actually applied, and the text is drawn only for a non-zero
        // change when drawFontFlag is set.
        int plusValue = AddSp(addSp, false, false);
        if (drawFontFlag && plusValue != 0)
        {
            DrawSpHealText(plusValue);
        }
    }

    public void AddSpByHitDamage(DamageData damage, int damageValue) {
        // Damage marked IsForcedCutSpAdd gives no SP; otherwise the skill id, elemental
        // effectiveness and changing state are passed to the overload below.
        if (!damage.IsForcedCutSpAdd) {
            AddSpByHitDamage(damage.SkillId, damage.IsElementalEffecive(), damage.IsChanging);
        }
    }


    public void AddSpByHitDamage(int skillId, bool isElementalBonus, bool isChanging)
    {
        if (IsActionSkill(skillId)) {
            // 行動スキルはダメージを受けてもSPを回復しない
            return;
        }

        if (InGameUtility.IsAdventureSkill(skillId)) {
            // イベントキャラの召喚スキルにはSP回復パラメータは無視
            return;
        }

        // The gain comes from GetAddSpValue for the skill, plus ELEMENTAL_EFFECTIVE_BONUS_DEFAULT
        // when the hit was elementally effective.
        int addSp = GetAddSpValue(skillId, isChanging);
        if (isElementalBonus)
        {
            addSp += ELEMENTAL_EFFECTIVE_BONUS_DEFAULT;
        }

        // CanUseSkill is sampled before the SP change so that the effect below plays only on the
        // change from unusable to usable, not on every hit while a skill is already available.
        bool prevUseSkillAbility = CanUseSkill();

        // The call keeps the default handicapFlag of true, so the handicap adjustment applies, and
        // no SP text is drawn.
        AddSpProcess(addSp, isChanging, drawFontFlag: false);

        UpdatePunicon(false);
        // SP加算により使用可能行動に変化した場合はアビリティボタンにエフェクト出力
        if (CanUseSkill() && !prevUseSkillAbility)
        {
            PlayCanUseSkillEffect();
        }
    }
}
