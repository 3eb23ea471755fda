/*
 * Applies the status effect carried by one attack hit to this Character and returns the status
 * component that results, or null when nothing was applied. SetupStatusImpl first runs the hit
 * through shared rejection checks. It then switches on the effect: most harmful ailments also need
 * defence to allow ailments and a nonzero per-effect block value, while buffs go straight to
 * SetStatus or a dedicated Setup helper. A few cases reuse or replace a status already on the
 * GameObject instead of adding a new one. A few cases, such as QuickRevive and SoulBoost, act and
 * still return null.
 */
using UnityEngine;
using Ionic.Zlib;
using static Beehive;

public partial class Character : StageObject
{
	/// <summary>
	/// Returns the status that was created, refreshed or kept, and null both for rejected hits and
	/// for effects this switch does not handle. upRate and skillId are only read by the cases that
	/// build heal data, fields, multi-buffs or skill-bound statuses; hit supplies the effect id and
	/// the parameters every case passes on.
	/// </summary>
	private CharacterStatus SetupStatusImpl(StageObject attacker, float upRate, bool badStatusBlock, int skillId, AttackTable.HitData hit)
    {
		// The int is cast straight to the enum, so an id with no matching case reaches the end of
		// the switch and yields null.
		Refer.Status effect = (Refer.Status)hit.effect;
		// The bad-status filter only runs when the caller asks for it; with badStatusBlock false,
		// IsBlockedBadStatus is never consulted.
		if(badStatusBlock && IsBlockedBadStatus(effect))
			return null;

		// These early returns come before the switch, so they reject buffs and barriers as well as
		// ailments, e.g. nothing at all is applied while FriendshipOwner is set.
		if(FriendshipOwner != null)
			return null;

		// While IsUsing is true, only effects that IsUsingCharaAttackCollision accepts get
		// through; every other effect is dropped here.
		if(IsUsing && !IsUsingCharaAttackCollision(effect))
			return null;

		if(IsBlockStatus(effect))
			return null;

		// Looked up once for the incoming effect and shared by the gated cases below; for those
		// cases a value of 0 means the ailment is skipped.
		int blockValue = defence.StatusAilmentsBlock.GetBlockValue(effect);

		switch(effect)
		{
	    case Refer.Status.Stun:       
	        // Stun checks the faint field of the block data directly rather than blockValue,
	        // unlike the other ailments.
	        if(!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.faint != 0)
	        	return Stun(hit, attacker);
			break;

		case Refer.Status.Freeze:     
			// Freeze is refused while a DevilFreeze status is present, so DevilFreeze is not
			// overwritten by an ordinary Freeze; the reverse case below has no such check.
			if(!defence.IsPreventStatusAilments && blockValue != 0 && GetStatus(Refer.Status.DevilFreeze) == null)
				return Freeze(hit, attacker);
			break;

		case Refer.Status.DevilFreeze:
			if(!defence.IsPreventStatusAilments && blockValue != 0)
				return DevilFreeze(hit, attacker);
			break;

		case Refer.Status.Shock:       
	        if(!defence.IsPreventStatusAilments && blockValue != 0)
	        	return Shock(hit, attacker);
			break;

		case Refer.Status.DontMove:       
	        if(!defence.IsPreventStatusAilments && blockValue != 0)
	        	return DontMove(hit, attacker);
			break;

		case Refer.Status.Poison:       
	        if(!defence.IsPreventStatusAilments && blockValue != 0)
	        	return Poison(hit, attacker);
			break;

		case Refer.Status.SpPoison:       
	        if(!defence.IsPreventStatusAilments && blockValue != 0)
	        	return SpPoison(hit, attacker);
			break;

		case Refer.Status.SuperiorPoison:       
	        if(!defence.IsPreventStatusAilments && blockValue != 0)
	        	return SuperiorPoison(hit, attacker);
			break;

		case Refer.Status.SpeedDown:
	        if(!defence.IsPreventStatusAilments && blockValue != 0)
	        	return SpeedDown(hit, attacker);
			break;

		case Refer.Status.Sleep:      
	        if(!defence.IsPreventStatusAilments && blockValue != 0)
	        	return Sleep(hit, attacker);
			break;

		case Refer.Status.SuperiorSleep:
	        if(!defence.IsPreventStatusAilments && blockValue != 0)
	        	return SuperiorSleep(hit, attacker);
			break;

		case Refer.Status.SuperiorBurning:
	        if(!defence.IsPreventStatusAilments && blockValue != 0)
	        	return SuperiorBurning(hit, attacker);
			break;

		case Refer.Status.Confusion:   
	        if(!defence.IsPreventStatusAilments && blockValue != 0)
	        	return Confusion(hit);
			break;

	    case Refer.Status.ChocolateCovered:
	        if(!defence.IsPreventStatusAilments && blockValue != 0)
	        	return ChocolateCovered(hit);
			break;

		case Refer.Status.HpSpControl:
	        // The ailment only lands once the invalid counter is used up. Each blocked hit with a
	        // positive counter consumes one charge, whether or not the other gates pass. Example:
	        // counter 2 blocks two hits (2→1→0), and the third hit can apply.
	        if(!defence.IsPreventStatusAilments && blockValue != 0 && defence.InvalidCounter.hpSpControl <= 0)
				return HpSpControl(hit);
			if(defence.InvalidCounter.hpSpControl > 0)
				defence.InvalidCounter.hpSpControl--;
			break;

		case Refer.Status.Infect:     
	        if(!defence.IsPreventStatusAilments && blockValue != 0)
				return Infect(hit, attacker);
			break;

		case Refer.Status.LockOn:     
	        if(!defence.IsPreventStatusAilments && blockValue != 0)
				return LockOn(hit, attacker);
			break;

		case Refer.Status.SuperiorFaint:
	        if(!defence.IsPreventStatusAilments && blockValue != 0)
			{
				// Any existing Stun is removed before the SuperiorFaint status is set, so the two
				// are not left active together.
				RemoveStatus(Refer.Status.Stun);
				return SetStatus<CharacterStatusSuperiorFaint>(hit);
			}
			break;

		// Buffs like these bypass the ailment gates and go straight to their setup.
		case Refer.Status.DebuffSpeedDown:      return SetupDebuffSpeedDown(hit);
		case Refer.Status.SpeedUp:              return SpeedUp(hit);
		case Refer.Status.AttackSpeedUp:        return SetStatus<CharacterStatusAttackSpeedUp>(hit);
		case Refer.Status.AttackSpeedDown:      return SetStatus<CharacterStatusAttackSpeedDown>(hit);
	
		case Refer.Status.Conversion:
	        if(!defence.IsPreventStatusAilments && blockValue != 0)
			{
				// A direct cast, so attacker must be a Character or null; any other StageObject
				// raises InvalidCastException here.
				Character chara = (Character)attacker;
				return Conversion(chara, hit);
			}
			break;

		case Refer.Status.BeeInfest:
			{
				// attacker must be a BeehiveTree or null for this cast; a null attacker or a tree
				// without a beehive falls through to return null.
				BeehiveTree beehiveTree = (BeehiveTree)attacker;
				if(beehiveTree != null && beehiveTree.beehive != null)
					return beehiveTree.beehive.SetupInfestToChara(this, hit);
			}
			break;

	    case Refer.Status.DamageDown:           return SetStatus<CharacterStatusDamageDown>(hit);
		case Refer.Status.DamageReflection:     return SetStatus<CharacterStatusDamageReflection>(hit);
		case Refer.Status.Invincible:           return SetStatus<CharacterStatusInvincible>(hit);
	
		case Refer.Status.Stealth:              return SetupStealth(hit);
		case Refer.Status.ForceTarget:          return SetupForceTarget(hit);
	    
		case Refer.Status.Burning:
	        if(!defence.IsPreventStatusAilments && blockValue != 0)
	        	return SetupBurning(hit, attacker);
			break;
		
		case Refer.Status.Darkness:
	        if(!defence.IsPreventStatusAilments && blockValue != 0)
	        	return SetupDarkness(hit, attacker);
			break;
		
		case Refer.Status.Stickiness:
	        if(!defence.IsPreventStatusAilments && blockValue != 0)
	        	return SetupStickiness(hit, attacker);
			break;

		case Refer.Status.AtkUp:                return SetStatus<CharacterStatusAtkUp>(hit);
		case Refer.Status.AtkDown:              return SetStatus<CharacterStatusAtkDown>(hit);
	
		case Refer.Status.DefUp:                return SetStatus<CharacterStatusDefUp>(hit);
		case Refer.Status.DefDown:              return SetStatus<CharacterStatusDefDown>(hit);
	
		case Refer.Status.HitUp:                return SetStatus<CharacterStatusHitUp>(hit);
	
		case Refer.Status.ElementDamageUp:      return SetStatus<CharacterStatusElementDamageUp>(hit);
		case Refer.Status.HealUp:               return SetStatus<CharacterStatusHealUp>(hit);
		
		case Refer.Status.AtkUpTimes:           return SetStatus<CharacterStatusAtkUpTimes>(hit);
		case Refer.Status.RaceKillerAdd:        return SetStatus<CharacterStatusRaceKillerAdd>(hit);
		case Refer.Status.StatusKillerAdd:      return SetStatus<CharacterStatusStatusKillerAdd>(hit);
		case Refer.Status.AttackDrain:          return SetStatus<CharacterStatusAttackDrain>(hit);
		case Refer.Status.Smart:                return SetStatus<CharacterStatusSmart>(hit);
		
		case Refer.Status.Regen:
			{
				// The heal data is built by the attacker with this character as target, so a null
				// or non-Character attacker leaves the regen unapplied.
				Character chara = attacker as Character;
				if(chara != null)
					return SetupRegen(chara.CreateHealData(hit, upRate, true, skillId, this, true), hit);
			}
			break;

		case Refer.Status.PartyRegen:
			{
				Character chara = attacker as Character;
				if(chara != null)
					return SetupPartyRegen(chara.CreateHealData(hit, upRate, true, skillId, this, true), hit);
			}
			break;

		case Refer.Status.ShadowClone:	             return SetStatus<CharacterStatusShadowClone>(hit);
		case Refer.Status.ShadowCloneFunnel:	     return SetStatus<CharacterStatusShadowCloneFunnel>(hit);
	    case Refer.Status.ShadowCloneFunnelDownClear: return SetStatus<CharacterStatusShadowCloneFunnelDownClear>(hit);
	    case Refer.Status.ShadowCloneStand:          return SetStatus<CharacterStatusShadowCloneStand>(hit);
	    case Refer.Status.ShadowCloneOrbStand:       return SetStatus<CharacterStatusShadowCloneOrbStand>(hit);
	    case Refer.Status.ShadowCloneAutoStand:      return SetStatus<CharacterStatusShadowCloneAutoStand>(hit);
	    case Refer.Status.ShadowCloneLongAtkStand:   return SetStatus<CharacterStatusShadowCloneLongAtkStand>(hit);
	    // Several status ids share one component type here and in the next group, so they end up
	    // set up through the same class.
	    case Refer.Status.AttackInChargeStand:
	    case Refer.Status.AttackInAtkChargeStand:
	    case Refer.Status.ChargeAndAutoAttackAlma:   return SetStatus<CharacterStatusAttackInChargeStand>(hit);
	    case Refer.Status.ShootInChargeStand:
	    case Refer.Status.ShootInAtkChargeStand:
	    case Refer.Status.ChargeAndAutoShootStand:   return SetStatus<CharacterStatusShootInChargeStand>(hit);
		
	    case Refer.Status.ChargeAndGuardStand:       return SetStatus<CharacterStatusGuardInStand>(hit);
	    
		case Refer.Status.SkillBan:
	        if(!defence.IsPreventStatusAilments && blockValue != 0)
	        	return SetupSkillBan(hit);
			break;

	    case Refer.Status.ChainChaseStand:           return SetStatus<CharacterStatusChainChaseStand>(hit);
	    case Refer.Status.ShadowCloneChargeChainChase: return SetStatus<CharacterStatusChargeChainChase>(hit);
		case Refer.Status.ElementUp:				 return SetStatus<CharacterStatusElementUp>(hit);

	    // DamageBarrier
		case Refer.Status.DamageBarrier:                  return SetupDamageBarrier<CharacterStatusDamageBarrier>(hit);
		case Refer.Status.DamageBarrierOfDefence:         return SetupDamageBarrier<CharacterStatusDamageBarrierOfDefence>(hit);
		case Refer.Status.DamageBarrierHeal:              return SetupDamageBarrier<CharacterStatusDamageBarrierHeal>(hit);
		case Refer.Status.DamageBarrierLongRange:         return SetupDamageBarrier<CharacterStatusDamageBarrierLongRange>(hit);
		case Refer.Status.AccumulationDamageBarrier:      return SetupDamageBarrier<CharacterStatusAccumulationDamageBarrier>(hit);
		case Refer.Status.SpDamageBarrier:                return SetupDamageBarrier<CharacterStatusSpBarrier>(hit);
		case Refer.Status.DefenceChangeDamageBarrier:     return SetupDamageBarrier<CharacterStatusDefenceChangeDamageBarrier>(hit);
		case Refer.Status.HpDamageBarrier:                return SetupDamageBarrier<CharacterStatusHpDamageBarrier>(hit);
		case Refer.Status.RevengeBarrier:                 return SetStatus<CharacterStatusRevengeBarrier>(hit);
		case Refer.Status.RaceRevengeBarrier:             return SetStatus<CharacterStatusRaceRevengeBarrier>(hit);
		case Refer.Status.DamageBarrierSkill:             return SetupDamageBarrier<CharacterStatusDamageBarrierSkill>(hit);

		// Rule statuses have dedicated setups and no ailment gating.
		case Refer.Status.RuleNoSkill:              return SetupRuleNoSkill(hit);
		case Refer.Status.RuleNoRolling:            return SetupRuleNoRolling(hit);
		case Refer.Status.RuleNoChange:             return SetupRuleNoChange(hit);
		case Refer.Status.RuleNoRun:                return SetupRuleNoRun(hit);
		
		case Refer.Status.RuleUseSkill:             return SetupRuleUseSkill(hit);
		case Refer.Status.RuleUseRolling:           return SetupRuleUseRolling(hit);
		case Refer.Status.RuleUseChange:            return SetupRuleUseChange(hit);
		case Refer.Status.RuleUseRun:               return SetupRuleUseRun(hit);
		
		case Refer.Status.RuleAnswerTrue:           return SetupRuleAnswerTrue(hit);
		case Refer.Status.RuleAnswerFalse:          return SetupRuleAnswerFalse(hit);
		
		// エリアギミック
	    case Refer.Status.PlaceEffectGasBlind:      return SetupPlaceEffectGasBlind(hit);
	    case Refer.Status.PlaceEffectGasDamage:     return SetupPlaceEffectGasDamage(hit);
	    
	    // SP regen builds SP heal data from the attacker, passing attacker itself as the source;
	    // without a Character attacker nothing is set.
	    case Refer.Status.PartySPRegen:
			{
				Character chara = attacker as Character;
				if(chara != null)
					return SetupPartySpRegen(chara.CreateSpHealData(hit, upRate, true, attacker, skillId), hit);
			}
	    	break;
	    
		case Refer.Status.SkillAtkUpTimes:           return SetStatus<CharacterStatusSkillAtkUpTimes>(hit);
	    case Refer.Status.SkillSpDownTimes:          return SetStatus<CharacterStatusSkillSpDownTimes>(hit);

	    // 演奏.
	    case Refer.Status.OrchestraBuff:
	    // Every orchestra buff variant shares SetupOrchestraBuff, which receives the hit and so
	    // its effect id.
	    case Refer.Status.OrchestraAtkBuff:
	    case Refer.Status.OrchestraDefBuff:
	    case Refer.Status.OrchestraSpeedBuff:
	    case Refer.Status.OrchestraAtkSpeedBuff:
	    case Refer.Status.OrchestraDamageCutBuff:
		{
	        return SetupOrchestraBuff(hit);
		}

	    // LimitBreak is a separate case but makes the same call as the group above.
	    case Refer.Status.OrchestraLimitBreak:
		{
	        return SetupOrchestraBuff(hit);
		}

		case Refer.Status.Resurrection:
	        // Allowed only while fewer resurrections have been recorded than the hit permits and
	        // the character is not IsUsing. Example: a limit of 1 sets it up at count 0 and skips
	        // it at count 1.
	        if(resurrectionCount < CharacterStatusResurrection.GetResurrectionCount(hit) && !IsUsing)
				return SetupResurrection(hit);
			break;

	    case Refer.Status.SimpleRegen:
			{
				Character chara = attacker as Character;
				// Same heal-data path as Regen, with the simple regen setup.
				if(chara != null)
					return SetupSimpleRegen(chara.CreateHealData(hit, upRate, true, skillId, this, true), hit);
			}
			break;

	    case Refer.Status.SimpleSPRegen:
			{
				Character chara = attacker as Character;
				// Same SP heal-data path as PartySPRegen, with the simple SP regen setup.
				if(chara != null)
					return SetupSimpleSpRegen(chara.CreateSpHealData(hit, upRate, true, attacker, skillId), hit);
			}
			break;
	    
	    case Refer.Status.ShadowCloneRound:         return SetupShadowCloneRound(hit);
	    case Refer.Status.ShadowCloneChase:         return SetupShadowCloneChase(hit);
	    case Refer.Status.RoundBullet:              return SetupRoundBullet(hit);
	    
	    case Refer.Status.StatusBarrier:
		{
	    	// overInvalid is true only when hit.target equals 2.
	    	bool overInvalid = hit.target == 2;
			return SetupStatusBarrier(hit, overInvalid);
		}

	    case Refer.Status.StatusDownBarrier:
		{
	    	// Uses the same hit.target test as StatusBarrier.
	    	bool overInvalid = hit.target == 2;
			return SetupStatusDownBarrier(hit, overInvalid);
		}

	    // 変身
	    case Refer.Status.Transform:                return SetStatus<CharacterStatusTransform>(hit);

	    case Refer.Status.MentalConcentration:          return SetStatus<CharacterStatusMentalConcentration>(hit);
		// Lv2 is set up with the same component type and passes MentalConcentration as the extra
		// argument to SetStatus.
		case Refer.Status.MentalConcentrationLv2:       return SetStatus<CharacterStatusMentalConcentration>(hit, Refer.Status.MentalConcentration);
		case Refer.Status.CounterAttackBuff:            return SetStatus<CharacterStatusCounterAttackBuff>(hit);
		case Refer.Status.Absorption:
		case Refer.Status.GenericAbsorption:            return SetStatus<CharacterStatusAbsorption>(hit);
		case Refer.Status.TransAmSystem:                return SetStatus<CharacterStatusTransAm>(hit);
		case Refer.Status.ChangeNormalAttack:           return SetStatus<CharacterStatusChangeNormalAttack>(hit);
		case Refer.Status.ModeChange:                   return SetStatus<CharacterStatusModeChange>(hit);
		case Refer.Status.SuperParamUp:                 return SetStatus<CharacterStatusSuperParamUp>(hit);
		case Refer.Status.ShadowCloneFunnelAuto:        return SetStatus<CharacterStatusShadowCloneFunnelAuto>(hit);
		case Refer.Status.ShadowCloneFunnelRevise:      return SetStatus<CharacterStatusShadowCloneFunnelRevise>(hit);
		case Refer.Status.ShadowCloneFunnelAutoDownClear: return SetStatus<CharacterStatusShadowCloneFunnelAutoDownClear>(hit);
		case Refer.Status.BulletCloneFunnel:            return SetStatus<CharacterStatusBulletCloneFunnel>(hit);
	    case Refer.Status.MentalUpsage:				    return SetupMentalUpsage(hit);		
	    case Refer.Status.ShieldLevelBuff:              return SetStatus<CharacterStatusShieldLevelBuff>(hit);
	    case Refer.Status.NogateAttackBarrier:          return SetStatus<CharacterStatusNogateAttackBarrier>(hit);
	    case Refer.Status.AbnormalAcumulationGrant:     return SetStatus<CharacterStatusAbnormalAcumulationEnchant>(hit);
	    case Refer.Status.SummonsMonster:               return SetStatus<CharacterStatusSummonsMonster>(hit);
	    case Refer.Status.ReduceChargeTimeBuff:         return SetStatus<CharacterStatusReduceChargeTime>(hit);
	    // The field-type statuses pass their own status id and skillId to SetupAttackInsideField
	    // along with the component type.
	    case Refer.Status.AttackInsideField:            return SetupAttackInsideField<CharacterStatusAttackInsideField>(Refer.Status.AttackInsideField, hit, skillId);
	    // MultiBuff is one of the few cases that passes upRate on.
	    case Refer.Status.MultiBuff:                    return SetupMultiBuff(hit, skillId, upRate);
	    case Refer.Status.TreasureHunting:              return SetStatus<CharacterStatusTreasureHunting>(hit);
	    case Refer.Status.NormalAttackDamageUp:         return SetStatus<CharacterStatusNormalAttackDamageUp>(hit);
	    case Refer.Status.CriticalUpBuff:               return SetStatus<CharacterStatusCriticalUp>(hit);
	    case Refer.Status.SprUpBuff:                    return SetStatus<CharacterStatusSprUp>(hit);
		case Refer.Status.DoubleSwordPursuitSuccessBuff: return SetStatus<CharacterStatusDoubleSwordPursuitSuccessBuff>(hit);
		case Refer.Status.AttackInsideRectField:        return SetupAttackInsideField<CharacterStatusAttackInsideRectField>(Refer.Status.AttackInsideRectField, hit, skillId);
	    case Refer.Status.ShootBulletField:             return SetupAttackInsideField<CharacterStatusShootBulletField>(Refer.Status.ShootBulletField, hit, skillId);
	    case Refer.Status.ShieldGuard:                  return SetupShieldGuard(hit, attacker);
	    case Refer.Status.DebuffGrant:					return SetStatus<CharacterStatusDebuffGrantEnchant>(hit);
	    case Refer.Status.AtkUpDependOnHp:			    return SetStatus<CharacterStatusAtkUpDependOnConsumeHp>(hit);
	    case Refer.Status.ShowEnemyRegist:				return SetStatus<CharacterStatusShowEnemyRegist>(hit);
	    
	    case Refer.Status.MonsterRegen:
			{
				Character chara = attacker as Character;
				// Applies only when both the caster and this character count as enemies, and never
				// to a Player that is an enemy puppet.
				if(chara != null && chara.IsEnemy() && this.IsEnemy())
				{
					Player selfPlayer = this as Player;
					if(selfPlayer != null && selfPlayer.IsEnemyPuppet)
						return null;

					return SetupMonsterRegen(chara.CreateHealData(hit, upRate, true, skillId, this, true), hit);
				}
			}
	    	break;

	    case Refer.Status.CountdownDeath:               return SetupCountdownDeath(hit);
	    case Refer.Status.AttackRect:                   return SetupAttackInsideField<CharacterStatusAttackRect>(Refer.Status.AttackRect, hit, skillId);
	    case Refer.Status.ShadowCloneFunnelCharge:      return SetStatus<CharacterStatusShadowCloneFunnelCharge>(hit);
	    case Refer.Status.ShootBulletLevelup:
		{	
			// An existing level-up status is reused, and Setup runs again on each hit with
			// skillId; otherwise a new component is added first.
			var status = GetStatus(Refer.Status.ShootBulletLevelup);
			if(status == null)
				status = gameObject.AddComponent<CharacterStatusShootBulletLevelUp>();
			
			status.Setup(this, hit, 0, skillId);
			return status;
		}
	
	    case Refer.Status.ChargeShootBullet:
		{
			// Only the first hit adds and sets up this status; while one exists the case breaks
			// and the method returns null.
			var status = GetStatus((Refer.Status)hit.effect);
			if(status == null)
			{
				status = gameObject.AddComponent<CharacterStatusShootBulletCharge>();
				status.Setup(this, hit);
				return status;
			}
		}
	    	break;

	    case Refer.Status.ExtremeKnockDown:
	    	return SetupExtremeKnockDown(hit, attacker);
		
		case Refer.Status.LevelupAttackRect:
		{
			// SetSkillId is called before Setup, and only when the status is new; later hits with
			// one already present return null.
			var status = GetStatus((Refer.Status)hit.effect) as CharacterStatusLevelupAttackRect;
			if(status == null)
			{
				status = gameObject.AddComponent<CharacterStatusLevelupAttackRect>();
		        status.SetSkillId(skillId);
		        status.Setup(this, hit);
		        return status;
			}
		}
			break;

	    case Refer.Status.SkillBall:                    return SetStatus<CharacterStatusSkillBall>(hit);
	    case Refer.Status.TerrainEffect:                return SetStatus<CharacterStatusTerrainEffect>(hit);
	    case Refer.Status.ElementDamageCut:             return SetStatus<CharacterStatusElementDamageCut>(hit);
	    
	    case Refer.Status.TimeScale:
	        // TimeScale is gated like an ailment before any existing status is examined.
	        if(!defence.IsPreventStatusAilments && blockValue != 0)
			{
		        var status = GetStatus(Refer.Status.TimeScale) as CharacterStatusTimeScale;
		        if(status != null)
				{	
					// An identical hit only restarts the timer. A higher-priority existing status
					// is kept and the new hit is dropped. Otherwise the old one is torn down and
					// replaced.
					if(status.EqualHit(hit))
					{	
						status.ResetTimer();
						return status;
					}
					else if(status.IsHightPriority(hit))
					{
						return status;
					}
					else
					{
						status.PreDestroy();
						// Unity's Destroy takes effect after the current frame, so the old and new
						// components both sit on the GameObject until then.
						Destroy(status);
					}
		        }

		        status = gameObject.AddComponent<CharacterStatusTimeScale>();
		        status.Setup(this, hit, attacker);
		        return status;
	        }
	        break;

		case Refer.Status.MoveSpeedScale:
		{
			// Same replace-or-refresh rules as TimeScale, but with no ailment gating and
			// ResetBuffTimer for the refresh.
			var status = GetStatus(Refer.Status.MoveSpeedScale) as CharacterStatusMoveSpeedScale;
			if(status != null)
			{
				if(status.EqualHit(hit))
				{
					status.ResetBuffTimer();
					return status;
				}
				else
				if(status.IsHightPriority(hit))
				{
					return status;
				}
				else
				{
					status.PreDestroy();
					Destroy(status);
				}
			}

			status = gameObject.AddComponent<CharacterStatusMoveSpeedScale>();
			status.Setup(this, hit, attacker);
			return status;
		}

	    case Refer.Status.ForcedCancelAttack:
	        // Forced cancel is gated like an ailment and handled by SetForceActionCancel.
	        if(!defence.IsPreventStatusAilments && blockValue != 0)
				return SetForceActionCancel(hit);
	        break;

	    case Refer.Status.AutoMode:            		return SetStatus<CharacterStatusAutoMode>(hit);		
	    case Refer.Status.FlyBuff:            		return SetStatus<CharacterStatusFly>(hit);		
	    case Refer.Status.ChangeSubWeaponType:
		{
			// The first hit creates the status through SetStatus; later hits re-run Setup(hit) on
			// the existing component instead of adding another.
			var status = GetStatus(Refer.Status.ChangeSubWeaponType) as CharacterStatusChangeSubWeaponType;
			if(status == null)
			{
				return SetStatus<CharacterStatusChangeSubWeaponType>(hit);
			}
			status.Setup(hit);
			return status;
		}
	
		case Refer.Status.TimeStop:
	        // TimeStop is gated like an ailment and receives the attacker.
	        if(!defence.IsPreventStatusAilments && blockValue != 0)
				return TimeStop(hit, attacker);
	        break;

	    case Refer.Status.Immortal:						return SetStatus<CharacterStatusImmortal>(hit);
	    case Refer.Status.ShootVarietyBulletLevelup:
		{
			// Same reuse-or-add pattern as ShootBulletLevelup, for the variety bullet status.
			var status = GetStatus(Refer.Status.ShootVarietyBulletLevelup);
			if (status == null) 
				status = gameObject.AddComponent<CharacterStatusShootVarietyBulletLevelUp>();
			status.Setup(this, hit, 0, skillId);
			return status;
		}
	    
	    case Refer.Status.SpecialStatusUp:				return SetStatus<CharacterStatusSpecialStatusUp>(hit);
	    case Refer.Status.SpMax:						return SetStatus<CharacterStatusSpMax>(hit);
	    case Refer.Status.BerserkGaugeUpBuff:			return SetStatus<CharacterStatusBerserkGaugeUp>(hit);
	    // SoulBoost runs its setup but then breaks, so the caller always gets null for this
	    // effect.
	    case Refer.Status.SoulBoost:					SetupSoulBoost(hit);break;
	    case Refer.Status.SpUnreduced:					return SetStatus<CharacterStatusSpUnreduced>(hit);
	    
	    case Refer.Status.TransBurst:
		{
	    	// Created only when absent; a repeat hit while it exists returns null.
	    	var status = GetStatus(Refer.Status.TransBurst) as CharacterStatusTransBurst;
			if(status == null)
			{
				status = gameObject.AddComponent<CharacterStatusTransBurst>();
				status.Setup(this, hit);
				return status;
			}
		}
	    	break;
	    	
	    case Refer.Status.CounterAttack:
			{
				// The result of SetStatus is used without a null check before SetBuffer is given
				// the attacker, so this case expects SetStatus to return a
				// CharacterStatusCounterAttack.
				CharacterStatusCounterAttack status = SetStatus<CharacterStatusCounterAttack>(hit) as CharacterStatusCounterAttack;
				status.SetBuffer(attacker);
				return status;
			}

		case Refer.Status.CounterHeal:
			{
				// Same pattern as CounterAttack, storing the attacker on the heal status.
				CharacterStatusCounterHeal status = SetStatus<CharacterStatusCounterHeal>(hit) as CharacterStatusCounterHeal;
				status.SetBuffer(attacker);
				return status;
			}

	    case Refer.Status.StandbyHeal:					return SetStatus<CharacterStatusStandbyHeal>(hit);
	    case Refer.Status.WeakDebuff:					return SetStatus<CharacterStatusWeakDebuff>(hit);
	    case Refer.Status.StatusBlock:					return SetStatus<CharacterStatusStatusBlock>(hit);

	    case Refer.Status.ParamUpBuffChargeAttack:
		{
			// Created only when absent, as with LevelupAttackRect.
			var status = GetStatus((Refer.Status)hit.effect) as CharacterStatusLevelupParamUpChargeAttack;
			if (status == null)
			{
				status = gameObject.AddComponent<CharacterStatusLevelupParamUpChargeAttack>();
				status.Setup(this, hit);
				return status;
			}
		}
			break;

	    case Refer.Status.SwordChargeAttackBuff:		return SetStatus<CharacterStatusSwordChargeAttackBuff>(hit);
	    case Refer.Status.BurstComboCharge:				return SetStatus<CharacterStatusBurstComboCharge>(hit);
		case Refer.Status.FlameVeil:			        return SetStatus<CharacterStatusFlameVeil>(hit);
	    case Refer.Status.FlameDiffuser:
		{
			// Unlike LevelupAttackRect, an existing diffuser is reused, and each hit sets the
			// skill id and re-runs Setup on it.
			var status = GetStatus((Refer.Status)hit.effect) as CharacterStatusFlameDiffuser;
			if (status == null) 
				status = gameObject.AddComponent<CharacterStatusFlameDiffuser>();

			status.SetSkillId(skillId);
			status.Setup(this, hit);
			return status;
		}
		
		case Refer.Status.ShootBulletUnionLevelup:
		{	
			// Same reuse-or-add pattern as the other bullet level-up statuses.
			var status = GetStatus(Refer.Status.ShootBulletUnionLevelup);
			if(status == null)
				status = gameObject.AddComponent<CharacterStatusShootBulletUnionLevelUp>();
			
			status.Setup(this, hit, 0, skillId);
			return status;
		}
		
		case Refer.Status.CounterVeil:			        return SetStatus<CharacterStatusCounterVeil>(hit);		
		case Refer.Status.CounterDiffuser:
		{
			// Same reuse pattern as FlameDiffuser.
			var status = GetStatus((Refer.Status)hit.effect) as CharacterStatusCounterDiffuser;
			if (status == null) 
				status = gameObject.AddComponent<CharacterStatusCounterDiffuser>();

			status.SetSkillId(skillId);
			status.Setup(this, hit);
			return status;
		}
	    // These few statuses go through SetStatusNotOverride instead of SetStatus.
	    case Refer.Status.BlockParam:					return SetStatusNotOverride<CharacterStatusBlockParam>(hit);
		case Refer.Status.WeaponModelChangeParamUp:		return SetStatusNotOverride<CharacterStatusWeaponModelChangeParamUp>(hit);
		case Refer.Status.RevengeDamageUp:				return SetStatus<CharacterStatusRevengeDamageUp>(hit);
	    case Refer.Status.SongDiffuser:					return SetStatus<CharacterStatusSongDiffuser>(hit);
		case Refer.Status.HitCountParamUp:				return SetStatusNotOverride<CharacterStatusHitCountParamUp>(hit);

		case Refer.Status.QuickRevive:
			{
                // num0 is the search radius and num1 a percentage turned into a rate, e.g. num1 =
                // 50 gives 0.5f.
                float range = hit.num0;
                float quickReviveHpRate = ((float)hit.num1) * 0.01f;
                int spawnEffectId = 11529;
				
				var myPlayer = this as Player;
				// Only a Player caster can revive others; any other character returns null here.
				if (myPlayer == null)
					return null;

				// During synchronized co-op, only the original or a standalone caster runs the
				// revive, so it is not run again from other copies of the character.
				if (CoopManager.IsSynchronize && !IsOriginal && !IsStandalone)
					return null;

				var players = InGameManager.I.players;
				for (int i = 0; i < players.Length; ++i)
				{
					// Empty player slots are skipped, and so are players who are still alive.
					if (players[i] == null)
						continue;

					var player = players[i];
					int playerSlotNo = player.PlayerSlotNo;

					if (!player.IsDead())
						continue;

                    // Active dead players are revived only if they share the caster's TeamID and
                    // are inside range.
                    if (player.gameObject.activeSelf)
                    {
						if (player.TeamID != myPlayer.TeamID)
							continue;

						if (!IsInsideRadius(player, range))
							continue;


                        StageManager.I.RevivePlayer(playerSlotNo, StageManager.ReviveType.PlayerAction, quickReviveHpRate, spawnEffectId, true, null, myPlayer, false);
                    }
                    else
                    {
                        // Inactive dead players skip the team and range checks; in co-op they must
                        // be this client's own original character, and no skill revive happens in
                        // a four-player co-op battle.
                        if (CoopManager.IsValid() && CoopManager.I.IsCoop)
                        {
							if (!player.IsOriginal)
								continue;//他の人のキャラクターと、自分のキャラクターでないなら

							if (CoopManager.I.IsMyChara(playerSlotNo) == false)
								continue;//自分のキャラクターでないなら

							if (CoopManager.I.IsCoop4)
								continue;//4人マルチバトルならスキルで復活しない
						}

                        //復活演出を行う間に点滅などを行ってしまう為
						if (InGameManager.IsValid() && InGameManager.I.IsAllPlayableModeAI())
							continue;

						// The revive uses the same arguments as the active branch; the loop
						// continues for every player, and the case itself always ends in null.
						StageManager.I.RevivePlayer(playerSlotNo, StageManager.ReviveType.PlayerAction, quickReviveHpRate, spawnEffectId, true, null, myPlayer, false);
                    }
				}
			}
			break;

		// The step-up field passes an extra false argument to SetupAttackInsideField.
		case Refer.Status.AttackInsideStepUpField:      return SetupAttackInsideField<CharacterStatusAttackInsideStepUpField>(Refer.Status.AttackInsideStepUpField, hit, skillId, false);
		case Refer.Status.ComboChargeAccelerator: return SetupComboChargeAccelerator(hit);
	    }
	    
	    // Reached by unhandled effect ids, by gated cases whose checks failed, and by cases that
	    // break after acting.
	    return null;
    }
}
