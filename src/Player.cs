/*
 * Handles what happens to a player after a hit and works out SP gain for attacks and guards. The
 * same player class also ticks HP and SP regeneration with their effects, rebuilds passive
 * special-action bonus tables, kills enemy puppets whose ringleader is gone, and dispatches co-op
 * packets. On a hit, the base evaluation produces the damage value and then, in order: counters
 * and revenge data, the damage voice, shield and guard bookkeeping on the guarding player,
 * special-action notification, and knockback on shield break. SP gain from guarding reuses the
 * attack SP calculation for the first normal attack. Regeneration entries share a timer and an
 * effect reference (`ec`) that the update and stop methods both read and clear.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// プレイヤーキャラの制御を行うクラス。
/// </summary>
public partial class Player : Character
{
    /// <summary>
    /// Returns the base class's damage value unchanged; everything after the base call is side
    /// effects. Shield fields are written on the guarding player, which may be this player or
    /// another one, because a hit on this player can be guarded by someone else.
    /// </summary>
    protected override int EvaluateDamageData(DamageData damage)
    {
        int damageValue = base.EvaluateDamageData(damage);
        // Absolute hits return straight after the base evaluation, so they also skip the damage
        // voice, the shield bookkeeping, the special-action notifications and the knockback.
        if (damage.IsAbsoluteDamage)
        {
            // HPを絶対値だけ減らす場合はカウンターなどは無い想定
            return damageValue;
        }

        // Runs for every non-absolute hit, even when damageValue is zero. Inside, only the reflect
        // and SP-recovery parts need a positive value.
        EvaluateCounter(damageValue, damage);

        // A voice plays unless the hit is slip damage, a barrier, a fix-damage barrier, a parry,
        // or a shield block that did not break. A block that breaks the shield still plays a
        // voice.
        if (!damage.IsSlipDamage && !(damage.IsShield && !damage.IsShieldBreak) && !damage.IsBarrier && !damage.IsFixDamageBarrier && !damage.IsParry)
        {
            PlayDamageVoice();
        }

        Player guardPlayer = GetGuardPlayer(damage);

        // All shield and guard handling below depends on this relationship check. When it fails,
        // only the special-action notifications run.
        bool IsFriend = IsMatchedRerationShip(guardPlayer, Relationship.Type.Friend);

        if (IsFriend == true)
        {
            if (damage.IsShield)
            {
                // Restarts the shield hit effect timer from its maximum on every shielded hit.
                guardPlayer.shieldHitEffectTimer = guardPlayer.shieldHitEffectTimerMax;
            }

            // Only a plain block, not a just guard, grants SP and burst gauge. Both the hit player
            // and a separate guarding player gain SP. Inside this branch the just-guard flag
            // passed to the burst heal is always false.
            if ( damage.IsShield && !damage.IsJustGurd)
            {
                HealSpByGuard(damage);
                if (this != guardPlayer)
                {
                    guardPlayer.HealSpByGuard(damage);
                }
                guardPlayer.BurstGaugeHealByGuard(damage.IsJustGurd);
            }

            // Just-guard success handling runs before the shield level buff is set, and both need
            // the guarding player to have LancerImproveEnable.
            if (guardPlayer.LancerImproveEnable)
            {
                if (damage.IsJustGurd)
                {
                    guardPlayer.SuccessJustGurd(damage);
                }

                if (damage.IsJustGurd)
                {
                    guardPlayer.SetShieldLevelBuff();
                }
            }

            // Shield damage builds up in the reject-burst parameters only while they exist; a
            // shield break clears them through ResetRejectBurst.
            if (damage.IsShield && guardPlayer.m_rejectBurstParam != null)
            {
                guardPlayer.m_rejectBurstParam.AddDamage(damage.ShieldTotalDamage);
            }

            // The shield value carried by the damage is written only when its shield level matches
            // the guard's current level, so a value worked out for another level is never applied.
            if (guardPlayer.GetShieldLevel() == damage.ShieldLevel)
            {
                guardPlayer.ShieldValue = damage.ShieldValue;
            }


            // Acts as a latch: a hit can set IsShieldBreak but can never clear it here.
            if (!guardPlayer.IsShieldBreak)
            {
                guardPlayer.IsShieldBreak = damage.IsShieldBreak;
            }

            if (damage.IsShieldBreak)
            {
                // Each break restarts the break timer from its maximum.
                guardPlayer.ShieldBreakTime = guardPlayer.ShieldBreakTimeMax;

                // 剣盾はシールドブレイクからの回復時に盾値を全快させる
				if (guardPlayer.GetShieldType() == ShieldType.SWORD_GUARD)
				{
                    guardPlayer.CreateShieldDisableEffect();
					// Subscribes a handler that runs when the shield recovers from the break. It
					// refills ShieldValueFloat to ShieldValueMax, removes the disable effect
					// created just above, and plays the end effect.
					guardPlayer.onRecoveryShieldBreak += delegate
					{
						guardPlayer.ShieldValueFloat = (float)guardPlayer.ShieldValueMax.value;
                        guardPlayer.DestroyShieldDisableEffect();
                        guardPlayer.PlayEffect(SwordGuardDisableEndEffectId, string.Empty, Vector3.zero);
                    };
				}

                guardPlayer.ResetRejectBurst();
            }
        }
        // Every special action is told about every non-absolute hit, whether or not the
        // relationship check passed.
        for (int i = 0; i < specialActions.Count; ++i)
        {
            specialActions[i].OnEvaluateDamage(damage);
        }
        if (IsFriend == true)
        {
            // Knockback is applied only where the guarding player is IsOriginal or IsStandalone,
            // so other copies of that player do not apply it too.
            if (guardPlayer.IsOriginal || guardPlayer.IsStandalone)
            {
                if (damage.IsShieldBreak)
                {
                    // Pushes the guard horizontally away from the attacker. Example: guard at
                    // (5,2,0) and attacker at (1,0,0) give (4,2,0), then (4,0,0) with y zeroed,
                    // then (1,0,0) after normalising. If both positions match, Unity's Normalize
                    // leaves a zero vector.
                    Vector3 targetVec = guardPlayer.myTransform.position - damage.AttackerPosition;
                    targetVec.y = 0;
                    targetVec.Normalize();
                    guardPlayer.KnockBack(StatusAilments.KnockBackType.KnockBack, targetVec);
                }
            }
        }
        return damageValue;
    }

    /// <summary>
    /// ガード時のSP回復
    /// </summary>
    /// <param name="damage"></param>
    public void HealSpByGuard(DamageData damage)
    {
        // Skill availability is taken before SP is added, so the can-skill effect plays only when
        // this guard makes the skill usable.
        bool bCanSkill = CanUseSkill();

        // A default of 1 SP applies when the global data is missing, lancer improve is not open,
        // or ShieldValueMax is not above zero.
        var addSpValue = 1;

        var isGuardSuccess = false;
        if (Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_Player.info.lancerImproveOpen && this.ShieldValueMax > 0)
        {
            if (damage.Attacker is Character)
            {
                // A guard against a character gives the SP the first normal attack would give,
                // using the full GetAddSpValue rules. A guard against a non-character gives no
                // base SP, but the shield SPR bonuses below still apply.
                addSpValue = GetAddSpValue(GetNormalAttackSkillId(0));
                isGuardSuccess = true;
            }
            else
            {
                addSpValue = 0;
            }
        }

        // The two shield SPR bonuses are added as floats first and then converted to an integer as
        // one sum.
        var value = addSpValue + Util.Ftoi(ShieldSPRUpValue + AddShieldSPRUpValue);
        AddSpProcess(value, false);
        UpdatePunicon();

        if (!bCanSkill && CanUseSkill())
        {
            PlayCanUseSkillEffect();
        }
    }

    /// <summary>
    /// HPオーバーフロー分を考慮してHPを減らし、HPバーを表示する
    /// </summary>
    /// <param name="damageValue">ダメージ量</param>
    /// <param name="displayTime">バーが表示される時間</param>
    protected override void DecreaseHpAndShowHpBar(int damageValue, float displayTime, DamageData damage = null)
    {
        // HP overflow soaks up damage first. Whatever OverFlowHp.OnDamage returns replaces
        // damageValue, so the base method only takes HP for the part that got through.
        if (OverFlowHp.IsHpOverflow())
        {
            damageValue = OverFlowHp.OnDamage(damageValue);

            // Any damage left after the overflow removes the overflow barrier status, but only
            // when that status is a CharacterStatusHPOverflow.
            if (damageValue > 0)
            {
                if (this.GetStatus(Refer.Status.HPOverflowBarrier) is CharacterStatusHPOverflow)
                {
                    // 防壁を消す
                    this.RemoveStatus(Refer.Status.HPOverflowBarrier);
                }
            }
        }

        base.DecreaseHpAndShowHpBar(damageValue, displayTime, damage);
    }

    /// <summary>
    /// The SP indicator is refreshed only when this player is driven by a UserController; for other
    /// controllers nothing happens.
    /// </summary>
    private void UpdatePunicon(bool isPlayAnimation = true)
    {
        var controller = this.controller as UserController;
        if (controller != null)
        {
            controller.UpdatePunicon(isPlayAnimation);
        }
    }

    /// <summary>
    /// SP gain is built in stages. First come the base, card-default and normal-attack parts plus
    /// sprUp, clamped to [lower, upper]. Then the just-dodge, shield-buff, special-action and
    /// weapon-change bonuses are added after the clamp, so they can go past the cap. Then the total
    /// is floored at lower, and the debuff is taken off with a floor of 0. Example: MaxSp 300 gives
    /// 9, card 10, normal +5, total 24, cap 20 gives 20, shield buff +4 gives 24, debuff 30 gives
    /// 0.
    /// </summary>
    private int GetAddSpValue(int skillId, bool isChanging = false)
    {
        var spValue = 0;
        // Without a per-weapon cap the upper bound is int.MaxValue, so the clamp only enforces the
        // minimum of 1.
        var lower = 1;
        var upper = int.MaxValue;

        if ( Singleton<GlobalDataManager>.I.m_Player.info.sprCap != null && this.EquipWeapon != null)
        {
            var weaponType = (int)this.EquipWeapon.type;
            // Weapon types beyond the cap list keep no upper bound. Otherwise the cap is the
            // listed value plus sprMaxUp.
            if ( weaponType < Singleton<GlobalDataManager>.I.m_Player.info.sprCap.Count)
            {
                upper = (int)Singleton<GlobalDataManager>.I.m_Player.info.sprCap[weaponType] + sprMaxUp;
            }
        }
        
        CardModel.Param.ExtendData extenddata = GetExtendData();

        bool isWeaponChange = false;
        var specialSkillType = InGameUtility.GetCharacterSpecialActionType(skillId); // 変換版
        // When the shift-attack SPR type is set to no-consumption, special action types 35 to 38
        // lower the minimum to 0 and skip both base SPR parts.
        if (Singleton<GlobalDataManager>.I.m_Player.info.shiftAttackInfo.sprType == (int)SprType.WEAPON_CHANGE_ATTACK_TO_NOCONSUMPTION && specialSkillType >= 35 && specialSkillType <= 38)
        {
            // 武器変換動作は無消費に
            isWeaponChange = true;
            lower = 0;
        }

        int skillIndex = -1;
        if (!isWeaponChange)
        {
            // 基礎SPR
            spValue = Util.Ftoi(MaxSp * 0.03f);
        }
        
        // The normal-attack index is lowered by one before it is used to index normalAttackAddSPR,
        // so index 1 reads element 0. This happens only when a weapon is equipped.
        skillIndex = GetNormalAttackSkillIndex(skillId);
        if (EquipWeapon != null)
        {
            skillIndex--;

            if (!isWeaponChange)
            {
                // 基礎SPR
                spValue += unit.Card.GetDefaultDataAttackBaseSPR(CurrentWeaponSubType);
            }

            // 通常攻撃加算値
            if (extenddata != null && 0 < extenddata.attack.normalAttackAddSPR.Count)
            {
                // Extend data takes over whenever its normal list is non-empty. An index outside
                // that list then adds nothing, and the card defaults are not used as a fallback.
                if (0 <= skillIndex && skillIndex < extenddata.attack.normalAttackAddSPR.Count)
                {
                    spValue += extenddata.attack.normalAttackAddSPR[skillIndex];
                }
            }
            else
            {
                spValue += unit.Card.GetDefaultDataNomalAttackAddSPR(skillIndex, CurrentWeaponSubType);
            }
        }

        spValue += sprUp;
        // Only the sum built so far is clamped. Example: upper 20 with a sum of 24 gives 20, and
        // lower 1 with a sum of 0 gives 1.
        spValue = Mathf.Clamp(spValue, lower, upper);

		// 追撃のspR加算
		if ( IsJustDodgeAttack(skillId) )
		{
			// The counter-attack buff bonus applies only to just-dodge follow-up attacks and only
			// while that status is active.
			var statusCounterAttackBuff = GetStatus(Refer.Status.CounterAttackBuff) as CharacterStatusCounterAttackBuff;
			if ( statusCounterAttackBuff != null )
			{
				spValue += statusCounterAttackBuff.GetSprUpValue();
			}
		}

        // シールドレベルバフのSP増加
        var statusShieldLevelBuff = GetStatus( Refer.Status.ShieldLevelBuff ) as CharacterStatusShieldLevelBuff;
        // The shield level buff adds SPR, and the boost parameter adds more only when
        // hasShieldLevelBuffBoost is set.
        if ( statusShieldLevelBuff != null )
        {
            spValue += statusShieldLevelBuff.GetSprByShieldLevelBuff();

            if ( hasShieldLevelBuffBoost == true )
            {
                spValue += shieldLevelBuffBoostParam.sprUp;
            }
        }

        // 特殊攻撃加算値
        skillIndex = GetSpecialAttackSkillIndex(skillId);
        // The special-action SPR bonus, including the passive condition totals, is looked up by
        // the special-attack index and added for every skill.
        spValue += GetSpecialActionSPRUpValue(skillIndex);

        if (extenddata != null && 0 < extenddata.attack.specialAttackAddSPR.Count)
        {
            // Extend data maps the special index through GetSpecialAttackIdx. The card-default
            // path instead passes skillIndex - 1 and is used only when a weapon is equipped.
            var index = extenddata.GetSpecialAttackIdx(skillIndex);
            if (0 <= index && index < extenddata.attack.specialAttackAddSPR.Count)
            {
                spValue += extenddata.attack.specialAttackAddSPR[index];
            }
        }
        else if (EquipWeapon != null)
        {
            spValue += unit.Card.GetDefaultDataSpecialAttackAddSPR(skillIndex - 1, CurrentWeaponSubType);
        }

        if (isChanging)
        {
            // changeSprUpValue is added only when the caller passes isChanging.
            spValue += changeSprUpValue;
        }

        // Brings any total below lower back up to it after the post-clamp additions.
        if (spValue < lower)
        {
            spValue = lower;
        }

        // デバフによるSP減少
        if ( this.BuffParams.addParam.attackSprDown > 0 )
        {
            // The attack SPR debuff is taken off last and can push the result below lower, down to
            // 0.
            spValue -= this.BuffParams.addParam.attackSprDown;
            spValue = Mathf.Max( 0, spValue );
        }

        return spValue;
    }

    /// <summary>
    /// Handles reflected damage, SP recovery on being hit, and the revenge race record, then
    /// notifies every status. The status notification runs for every hit, even when the earlier
    /// parts are skipped.
    /// </summary>
    private void EvaluateCounter(int damageValue, DamageData damage)
    {
        if (!damage.IsDestruct && damage.Attacker != null && damageValue > 0)
        {
            if (CounterRate > 0.0f)
            {
                var data = new AttackCollision.Attack();

                // Reflected damage is the hit scaled by CounterRate. Example: 200 damage with
                // CounterRate 0.25 gives an attack value from 50.
                data.AttackValue = Util.Ftoi(damageValue * CounterRate);

                var damageData = new DamageData();
                // The counter hit is checked against the attacker's own defence and shown in the
                // enemy damage colour.
                damageData.Setup(data, null, -1, damage.Attacker.defence, null, false, false, false, DamageFontBase.ColorType.ToEnemy, true);

                damage.Attacker.Damage(damageData);
            }

            // SP recovery on being hit is skipped for hits marked IsForcedCutSpAdd. Availability
            // is checked before and after so the can-skill effect plays only when this recovery
            // makes the skill usable.
            if (CounterSpRecoverValue > 0.0f && !damage.IsForcedCutSpAdd)
            {
                var bCanSkill = CanUseSkill();

                AddSpProcess(Util.Ftoi(CounterSpRecoverValue), false);

                if (!bCanSkill && CanUseSkill())
                {
                    PlayCanUseSkillEffect();
                }
            }
        }

        if (!damage.IsSlipDamage && !damage.IsJustGurd && !damage.IsDestruct && !damage.IsParry)
        {
            // Runs for hits that are not slip, just guard, destruct or parry, even when
            // damageValue is zero.
            OnDamageGain();

            var c = damage.Attacker as Character;
            // Races are recorded only from a Character on another team whose first race is
            // positive. The list is cleared and refilled with the non-zero races. Example: races
            // [3,0,5] store [3,5], while [0,4] leave the previous record as it was.
            if (c != null && damage.Attacker.TeamID != TeamID && c.Races != null && c.Races.Count > 0 && c.Races[0] > 0)
            {
                LastRevengeRaces.Clear();
                for (int i = 0; i < c.Races.Count; ++i)
                {
                    var race = c.Races[i];
                    if (race != 0)
                    {
                        LastRevengeRaces.Add(race);
                    }
                }
            }
        }
        
        ForEachStatus(s => { s.OnCounter(damage); });
    }
    
    private void PlayCanUseSkillEffect()
    {
        // The can-skill effect is attached to the player's transform only if the effect manager
        // returned one.
        var ec = Singleton<EffectManager>.I.Create(EffectManager.Effect.CanSkill, myTransform);
        if (ec != null)
        {
            ec.Parent = myTransform;
        }
    }

    private void PlayDamageVoice()
    {
        // Range with int bounds excludes 100, giving 0 to 99. That is 33 values for Damage1, 33
        // for Damage2 and 34 for Damage3.
        var percent = UnityEngine.Random.Range(0, 100);
        if (percent < 33)
        {
            PlayVoice(SoundManager.VoiceType.Damage1);
        }
        else if (percent < 66)
        {
            PlayVoice(SoundManager.VoiceType.Damage2);
        }
        else
        {
            PlayVoice(SoundManager.VoiceType.Damage3);
        }
    }
    /// <summary>
    /// Ticks the base HP and SP regeneration, every extra entry by its isHp flag, and every
    /// passive-condition entry. Condition entries that are not currently in effect are passed as
    /// disabled, which stops their effect and pauses their timer.
    /// </summary>
    private void UpdateRegeneration()
    {
        UpdateHpRegeneration(hpRegeneration);
        UpdateSpRegeneration(spRegeneration);
        if ( this.hpspRegenerationEx != null )
        {
            for ( int i=0; i<this.hpspRegenerationEx.Count; ++i )
            {
                var info = this.hpspRegenerationEx[i];
                if (info.isHp)
                {
                    this.UpdateHpRegeneration(info.regen);
                }
                else
                {
                    this.UpdateSpRegeneration(info.regen);
                }
            }
        }
        if ( 0 < passiveSkillStatusRateConditions.Count() )
        {
            for ( int i = 0 ; i < passiveSkillStatusRateConditions.Count ; ++i )
            {
                var e = passiveSkillStatusRateConditions[i];
                var isEffective = e.IsEffective(this);
                if (e.hpRegen != null)
                {
                    this.UpdateHpRegeneration(e.hpRegen.regen, !isEffective);
                }
                if (e.spRegen != null)
                {
                    this.UpdateSpRegeneration(e.spRegen.regen, !isEffective);
                }
            }
        }
    }

    /// <summary>
    /// Only stops the visual effects, for every regeneration source. Timers and enable flags stay
    /// as they are, so the next update recreates the effects if still enabled.
    /// </summary>
    private void StopAllRegenerationEffect()
    {
        StopRegenEffect(hpRegeneration);
        StopRegenEffect(spRegeneration);
        if ( this.hpspRegenerationEx != null )
        {
            for ( int i=0; i<this.hpspRegenerationEx.Count; ++i )
            {
                var info = this.hpspRegenerationEx[i];
                StopRegenEffect(info.regen);
            }
        }
        if ( 0 < passiveSkillStatusRateConditions.Count() )
        {
            for ( int i = 0 ; i < passiveSkillStatusRateConditions.Count ; ++i )
            {
                var e = passiveSkillStatusRateConditions[i];
                if (e.hpRegen != null)
                {
                    StopRegenEffect(e.hpRegen.regen);
                }
                if (e.spRegen != null)
                {
                    StopRegenEffect(e.spRegen.regen);
                }
            }
        }
    }

    /// <summary>
    /// While enabled, not unable to act from predation, and not disabled, the effect is kept alive
    /// and the timer advances. Otherwise the effect stops and the timer is held, not reset, so it
    /// resumes from the same point later.
    /// </summary>
    private void UpdateHpRegeneration(RegenerationClass regen, bool isDisenable=false)
    {
        if ( regen == null ) return;

        if ( regen.isEnable && !IsPredactionUnableAct() && !isDisenable )
        {
            if ( regen.ec == null )
            {
                PlayRegenEffect(regen);
            }
        }
        else
        {
            if ( regen.ec != null )
            {
                StopRegenEffect(regen);
            }
            return;
        }
        
        regen.timer += Singleton<TimeManager>.I.DeltaTime3D;

        // The strict comparison means an exact hit does not fire. Example: interval 3 with delta 1
        // per call fires on the fourth call.
        if (regen.timer > regen.intervalTime)
        {
            // Resetting to zero throws away any overshoot beyond the interval.
            regen.timer = 0.0f;
            // The amount is taken from MaxHp through the entry's own rule, and a result of zero or
            // less heals nothing.
            var hpValue = regen.GetCurrentValue(MaxHp);
            if (hpValue > 0f)
            {
                var data = new HealData(hpValue, true, this, Refer.AttackTarget.Myself, false, false, true);
                Heal(data);
            }
        }
    }

    /// <summary>
    /// Same timing rules as the HP version, but it heals SP using MaxSp converted to int.
    /// </summary>
    private void UpdateSpRegeneration(RegenerationClass regen, bool isDisenable=false)
    {
        if ( regen == null ) return;

        if ( regen.isEnable && !IsPredactionUnableAct() && !isDisenable )
        {
            if ( regen.ec == null )
            {
                PlayRegenEffect(regen);
            }
        }
        else
        {
            if ( regen.ec != null )
            {
                StopRegenEffect(regen);
            }
            return;
        }
        
        regen.timer += Singleton<TimeManager>.I.DeltaTime3D;

        if (regen.timer > regen.intervalTime)
        {
            regen.timer = 0.0f;
            var spValue = regen.GetCurrentValue((int)MaxSp);
            if (spValue > 0f)
            {
                var data = new SpHealData(spValue, true, Refer.AttackTarget.Myself, this, false);
                SpHeal(data);
            }
        }
    }

    /// <summary>
    /// Creates an effect only when the entry has a positive effect id and no live effect. It is
    /// parented to the target cursor and scaled by the character radius, without following the
    /// parent's scale or rotation, and then synced through CharacterEffect.
    /// </summary>
    private void PlayRegenEffect(RegenerationClass regen)
    {
        if ( regen.effectId > 0 && regen.ec == null)
        {
            regen.ec = Singleton<EffectManager>.I.Create(regen.effectId, myTransform);
            if (regen.ec != null)
            {
                regen.ec.Parent = GetTargetCursorTransform();
                regen.ec.LocalPosition = Vector3.zero;
                regen.ec.LocalScale = Vector3.one * GetRadius();
                regen.ec.isDependScale = false;
                regen.ec.isDependRotation = false;
                CharacterEffect.SyncRegenEffect( this );
            }
        }
    }

    /// <summary>
    /// The effect object is destroyed only if the effect manager manages it, but the reference is
    /// always cleared so a new one can be created.
    /// </summary>
    private void StopRegenEffect(RegenerationClass regen)
    {
        if ( regen.effectId > 0 && regen.ec != null)
        {
            if (regen.ec.isManaged)
            {
                Singleton<EffectManager>.I.Destroy(regen.ec);
            }
            regen.ec = null;
        }
    }

    private void UpdateSpecialActionUp()
    {
        // The three bonus tables are rebuilt from scratch on every call, so they only ever hold
        // the totals of conditions that are currently in effect.
        ConditionSpecialActionElementDamageUpRate.Clear();
        ConditionSpecialActionDamageUpRate.Clear();
        ConditionSpecialActionSPRUpValue.Clear();
        
        if ( 0 < passiveSkillStatusRateConditions.Count() )
        {
            for ( int i = 0 ; i < passiveSkillStatusRateConditions.Count ; ++i )
            {
                var e = passiveSkillStatusRateConditions[i];
                var isEffective = e.IsEffective(this);
                if (e.specialActionUp != null)
                {
                    this.UpdateSpecialActionUp(e.specialActionUp, !isEffective);
                }
            }
        }
    }

    /// <summary>
    /// Adds one passive entry's bonuses into the per-type tables, summing when a type repeats.
    /// Example: two active entries each giving +5 SPR to type 2 leave 5 + 5 = 10 for type 2.
    /// </summary>
    private void UpdateSpecialActionUp(PassiveSkill.SpecialActionUp special, bool isDisenable)
    {
        if (isDisenable) return;
        if ( special == null ) return;
        var job = InGameUtility.GetWeaponType(this.unit.Weapon.weaponId);
        // A targetJob of zero or less applies to every weapon type. Otherwise it must match the
        // weapon type worked out from the unit's weapon id.
        if ( special.targetJob > 0 && special.targetJob != job ) return;

        foreach (int type in special.specialActionSPRUpTypes)
        {
            if ( ConditionSpecialActionSPRUpValue.ContainsKey(type) )
            {
                ConditionSpecialActionSPRUpValue[type] += special.specialActionSPRUpValue;
            }
            else
            {
                ConditionSpecialActionSPRUpValue.Add(type, special.specialActionSPRUpValue);
            }
        }

        foreach (int type in special.specialActionDamageUpTypes)
        {
            float addRate = special.specialActionDamageUpRate;
            if (ConditionSpecialActionDamageUpRate.ContainsKey(type))
            {
                ConditionSpecialActionDamageUpRate[type] += addRate;
            }
            else
            {
                ConditionSpecialActionDamageUpRate.Add(type, addRate);
            }
        }

        // Element damage bonuses are keyed by weapon type, not by special action type like the
        // other two tables.
        foreach (int weaponType in special.specialActionElementDamageUpTypes)
        {
            float addRate = special.specialActionElementDamageUpRate;
            if (ConditionSpecialActionElementDamageUpRate.ContainsKey(weaponType))
            {
                ConditionSpecialActionElementDamageUpRate[weaponType] += addRate;
            }
            else
            {
                ConditionSpecialActionElementDamageUpRate.Add(weaponType, addRate);
            }
        }
    }

    /// <summary>
    /// Kills an enemy puppet once its ringleader object can no longer be found or is dead. This is
    /// checked only where the player is standalone or IsOriginal, and only while the puppet is
    /// still alive.
    /// </summary>
    private void UpdatePuppet()
    {
        if(!IsStandalone && !IsOriginal )
            return;

        if( !IsEnemyPuppet )
            return;
        
        if(IsDead() )
            return;
        
        var ringLeaderObject = Singleton<StageManager>.I.GetStageObject( puppetRingleaderObjectId );
        if ( null == ringLeaderObject || ringLeaderObject.IsDead() )
        {
            Death();
        }
    }

    /// <summary>
    /// PacketReceivedEventHandlerのハンドラ内から呼ばれるインゲーム用パケットのハンドリング処理
    /// </summary>
    /// <param name="model"></param>
    public override bool HandleCoopEvent(Coop_Model_Base model)
    {
        // Returns true for every packet type handled here. OPERATE_BOMB returns false before its
        // collision count has started, and every other type returns whatever the base class
        // returns.
        switch(model.packet_type)
        {
            case PACKET_TYPE.TAP_AREA_ATTACK:
                if(this.tapAreaAttack != null)
                {
                    Coop_Model_TapAreaAttack coopModel = model as Coop_Model_TapAreaAttack;
                    this.tapAreaAttack.HandleCoopEvent(coopModel);
                }
                break;
            case PACKET_TYPE.CHARACTER_PREDATION_UNABLE_ACT:
                Coop_Model_CharacterPredationUnableAct predationModel = model as Coop_Model_CharacterPredationUnableAct;
                Character predator = Singleton<StageManager>.I.GetStageObject(predationModel.predatorId) as Character;
                SetPredationUnableAct(predationModel.effectId, predator, false);
                break;
            case PACKET_TYPE.STATUS_FROM_OTHERS:
                Coop_Model_StatusFromOthers coopStatusModel = model as Coop_Model_StatusFromOthers;
                StageObject attacker = Singleton<StageManager>.I.GetStageObject(coopStatusModel.attackerId);
                // The attack id list and order number list are read in pairs by the same index.
                // Each pair becomes one set of override hit data, which is applied to every target
                // that can still be found.
                for (int i = 0; i < Util.Size(coopStatusModel.attackIdList); ++i)
                {
                    int attackId = coopStatusModel.attackIdList[i];
                    int orderNo = coopStatusModel.orderNoList[i];
                    // 読んでいるだけの為、共用パラメータから引っ張ってこれる
                    AttackTable.HitData overridedHitData = CreateOverrideStatusData(AttackTable.Datas[attackId].hitDatas[orderNo]);
                    // 上限値は送信元の値に合わせる
                    // このパケットは状態異常上書き系のもの
                    ApplyEnhanceUpperLimit(overridedHitData, coopStatusModel.enhanceUpperLimit);
                    // Both upper limits come from the sender's packet and are applied before any
                    // target is overridden.
                    ApplySimpleRegenUpperLimit(overridedHitData, coopStatusModel.healUpperLimit);

                    for (int j = 0; j < Util.Size(coopStatusModel.targetIdList); ++j)
                    {
                        Character target = Singleton<StageManager>.I.GetStageObject(coopStatusModel.targetIdList[j]) as Character;
                        if (target == null)
                        {
                            continue;
                        }
                        target.OverrideStatus(attacker, overridedHitData, coopStatusModel.upRate, coopStatusModel.buffTime);
                    }
                }
                break;
            case PACKET_TYPE.RUNE_DRIVE_SET:
                if (this.RuneDriveController != null)
                {
                    var runeModel = (Coop_Model_RuneDriveSet)model;
                    this.RuneDriveController.SetEquipRune(runeModel.runeId);
                }
                break;
            case PACKET_TYPE.ACTION_SKIP:
                var skipModel = (Coop_Model_ActionSkip)model;
                OnActionHandleCoopEvent(skipModel);
                break;
            case PACKET_TYPE.SP_HEAL:
                Coop_Model_SpHeal spHealModel = (Coop_Model_SpHeal)model;
                SpHealData healData = spHealModel.ConvertToSpHealData();

                // Dead players ignore the packet. An IsOriginal player runs the full SpHeal. Other
                // copies only evaluate the heal when this player is the healer and the target is
                // Myself or Friend, or when another player is the healer and the target is a
                // friend type. In two-player co-op they also handle the reserve share.
                if (!IsDead())
                {
                    if (IsOriginal)
                    {
                        SpHeal(healData);
                    }
                    else
                    {
                        if(healData.Attacker == this)
                        {
                            if(healData.TargetType == Refer.AttackTarget.Myself || healData.TargetType == Refer.AttackTarget.Friend)
                            {
                                EvaluateSpHeal(healData.HealValue, healData.IsDrawFont, healData.IsForceHeal, healData.HitData, healData.isStopRecoveryLimiter);
                            }
                        }
                        else if (healData.TargetType == Refer.AttackTarget.Friend
                            || healData.TargetType == Refer.AttackTarget.FriendWithoutMyself
                            || healData.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself)
                        {
                            EvaluateSpHeal(healData.HealValue, healData.IsDrawFont, healData.IsForceHeal, healData.HitData, healData.isStopRecoveryLimiter);
                        }

                        // 予約分は共通して担当の人が処理する
                        if (Singleton<CoopManager>.I.IsCoop2p && spHealModel.HealReserves)
                        {
                            SpHealReserves(healData);
                        }
                    }
                }
                break;
            case PACKET_TYPE.SP_DAMAGE:
                Coop_Model_SpDamage spDamageModel = (Coop_Model_SpDamage)model;
                SpDamageData spDamageData = spDamageModel.ConvertToSpDamageData();

                // Same pattern as SP heal: IsOriginal runs the full SpDamage, while other copies
                // evaluate it and handle reserves only in two-player co-op.
                if (!IsDead())
                {
                    if (IsOriginal)
                    {
                        SpDamage(spDamageData);
                    }
                    else
                    {
                        EvaluateSpDamage(spDamageData);

                        // 予約分は共通して担当の人が処理する
                        if (Singleton<CoopManager>.I.IsCoop2p && spDamageModel.DamageReserves)
                        {
                            SpDamageReserves(spDamageData);
                        }
                    }
                }
                break;
            case PACKET_TYPE.BURST_HEAL:
                Coop_Model_BurstGaugeHeal burstHealModel = (Coop_Model_BurstGaugeHeal)model;
                BurstGaugeHealData burstHealData = burstHealModel.ConvertToBurstGaugeHealData();

                // Same target rules as the SP heal branch, applied to the burst gauge.
                if (!IsDead())
                {
                    if (IsOriginal)
                    {
                        BurstGaugeHeal(burstHealData);
                    }
                    else
                    {
                        if (burstHealData.Attacker == this)
                        {
                            if (burstHealData.TargetType == Refer.AttackTarget.Myself || burstHealData.TargetType == Refer.AttackTarget.Friend)
                            {
                                EvaluateBurstGaugeHeal(burstHealData.HealValue);
                            }
                        }
                        else if (burstHealData.TargetType == Refer.AttackTarget.Friend
                            || burstHealData.TargetType == Refer.AttackTarget.FriendWithoutMyself
                            || burstHealData.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself)
                        {
                            EvaluateBurstGaugeHeal(burstHealData.HealValue);
                        }

                        // 予約分は共通して担当の人が処理する
                        if (Singleton<CoopManager>.I.IsCoop2p && burstHealModel.HealReserves)
                        {
                            BurstGaugeHealReserves(burstHealData);
                        }
                    }
                }
                break;
            case PACKET_TYPE.RAYS_CHARGE:
                var rays_model = (Coop_Model_RaysCharge)model;
                if (rays_model != null)
                {
                    SetActiveReviveActionCharacter(rays_model.currentTime, rays_model.chargeTime, rays_model.playerId, rays_model.raysCount, rays_model.limitCount, rays_model.isEnable, rays_model.effectId, false);
                }
                break;
            case PACKET_TYPE.FORCE_TARGET_COMPONENT:
                var force_model = (Coop_Model_ForceTargetComponent)model;
                if (force_model != null)
                {
                    forceTargetComponent.Setup_Impl(force_model.targetEnemyIds);
                }
                break;
            case PACKET_TYPE.DRAW_LINE_ATTACK:
                if (drawLineAttack != null)
                {
                    var clm = (Coop_Model_DrawLineAttack)model;
                    drawLineAttack.CreateLineAttackCoop(clm);
                }
                break;
            case PACKET_TYPE.DRAG_LOCK_ON_ATTACK:
                if(dragLockOnAttack != null)
                {
                    Coop_Model_LockOnAttack lockModel = model as Coop_Model_LockOnAttack;
                    dragLockOnAttack.HandlePlayEffectEvent(lockModel);
                }
                break;
            case PACKET_TYPE.PLAY_SE:
                if( Singleton<SoundManager>.IsValid())
                {
                    Coop_Model_PlaySe playSEModel = model as Coop_Model_PlaySe;
                    Singleton<SoundManager>.I.HandlePlaySeEvent(playSEModel);
                }
                break;
            case PACKET_TYPE.SKILL_TOUCH:
                var skilltouch_model = (Coop_Model_SkillTouch)model;
                if (skilltouch_model != null)
                {
                    OnPuppetTapOnSkill(skilltouch_model.index, skilltouch_model.invalidTime, skilltouch_model.version);
                }
                break;
            case PACKET_TYPE.SKILL_CHARGE:
                var sk_charge_model = (Coop_Model_SkillCharge)model;
                if (sk_charge_model != null)
                {
                    if(sk_charge_model.isEnter)
                    {
                        OnSkillChargeEnter(false);
                    }
                    else
                    {
                        // Leaving a charge passes the opposite of EnableKeepCharge as the second
                        // argument.
                        OnSkillChargeExit(false,!this.EnableKeepCharge);
                    }
                }
                break;
            case PACKET_TYPE.CHARGE:
                var charge_model = (Coop_Model_Charge)model;
                if (charge_model != null)
                {
                    SetChargeAttackMode(charge_model.isEnable, charge_model.mode, false, charge_model.InSkill, charge_model.max);
                }
                break;
            case PACKET_TYPE.SP:
                Coop_Model_Sp spModel = (Coop_Model_Sp)model;
                AddSp(spModel.SP);
                break;
            case PACKET_TYPE.SP_DISTRIBUTE:
                Coop_Model_SpDistribute spDistributeModel = (Coop_Model_SpDistribute)model;
                SpDamageData data = spDistributeModel.ConvertToSpDamageData();

                // IsOriginal distributes SP from its own slot. In two-player co-op, other copies
                // look up the player in the packet's old slot and evaluate the distribution from
                // that player's side. Both paths show the effect, and any other case does nothing.
                if (!IsDead())
                {
                    if (IsOriginal)
                    {
                        SpDistribute(data, PlayerSlotNo);
                        CreateSpDistributeEffect();
                    }
                    else if (Singleton<CoopManager>.I.IsCoop2p)
                    {
                        // キャラを特定する
                        var player = Singleton<InGameManager>.I.players[spDistributeModel.oldPlayerSlotNo];

                        if (player != null)
                        {
                            // SPを分配した元プレイヤー視点でダメージ評価を入れるけど
                            // spをPuppet側視点で減らす、SpはControllerで見ているのでそちらで処理する
                            player.EvaluateSpDistribute(data.DamageValue, false);

                            // エフェクト
                            CreateSpDistributeEffect();
                        }
                    }
                }
                break;
            case PACKET_TYPE.SHIELD:
                var shield_model = (Coop_Model_Shield)model;
                if (shield_model != null)
                {
                    SetShielding( shield_model.isShield, false );
                }
                break;
            case PACKET_TYPE.OPERATE_BOMB:
                var operateBomb_model = (Coop_Model_OperateBomb)model;
                if(operateBomb_model != null)
                {
                    // Before the collision count has started, the packet is reported as not
                    // handled and no effect or skip happens.
                    if(!collisionCountStart)
                    {
                        return false;
                    }
                    PlayOperateBombEffect(operateBomb_model.CollisionCount);
                    if(operateBomb_model.SkipFlag)
                    {
                        // The current action is skipped only when the state machine is in a
                        // PlayerStateAction.
                        PlayerStateAction actionState = this.StateContext.CurrentState as PlayerStateAction;
                        if(actionState != null)
                        {
                            SkipCurrentPlayActionObject(actionState.nowPlayingActionId);
                        }
                    }
                }
                break;
            case PACKET_TYPE.REMOVE_CARRYING:
                var remove_model = (Coop_Model_RemoveCarrying)model;
                if (remove_model != null)
                {
                    // The object id is compared with 90000 to choose between the normal carry
                    // removal and the style-change removal.
                    if (remove_model.objectId < 90000)
                    {
                        RemoveCarryingImpl(remove_model.CarryableObjectPos, remove_model.endMotionMode);
                    }
                    else
                    {
                        RemoveCarryingStyleChangeImpl(remove_model.CarryableObjectPos, remove_model.endMotionMode);
                    }
                }
                break;
            case PACKET_TYPE.SPECIALACTION:
                var sa_model = model as Coop_Model_SpecialAction;
                if (sa_model != null)
                {
                    // The packet goes to every special action whose ID matches, not just the first
                    // one.
                    for (int i = 0; i < specialActions.Count; i++)
                    {
                        var action = specialActions[i];
                        if (sa_model.SpecialActionType == action.GetID())
                        {
                            action.HandleCoopEvent(sa_model);
                        }
                    }
                }
                break;
            case PACKET_TYPE.BUFF:
                var buff_model = model as Coop_Model_Buff;
                PassiveSkillBuffParam.GenerateBuff(this, buff_model.BuffParam);
                break;
            case PACKET_TYPE.SPECIAL_ACTION_AREA:
                var sa_area_model = model as Coop_Model_SpecialActionArea;
                SpecialActionAreaEffect(sa_area_model.actionType, false);
                break;
            default:
                // Packet types not listed above are passed to the base class, and its result is
                // returned.
                return base.HandleCoopEvent(model);
        }

        return true;

    }

    /// <summary>
    /// ウォーク待機されているかをチェックします。(ステータスには依存しない)
    /// </summary>
    public virtual bool IsWalkPlaying()
    {
        // True when either the normal walk or the carry walk motion for the current weapon subtype
        // and job style is playing on the animation.
        return Motion.IsAnimationPlaying(animation, unit.GetWalkMotion(CurrentWeaponSubType, jobStyleScene)) || Motion.IsAnimationPlaying(animation, unit.Card.GetCarryWalkMotion(CurrentWeaponSubType, jobStyleScene));
    }
}
