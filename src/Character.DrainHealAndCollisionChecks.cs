/*
 * Turns the damage an attack deals into HP or SP drain heals, and answers yes/no questions about
 * what an attack collision's hit effect id means. UpdateDrainSp and UpdateDrain first check the
 * hit effect. They then build one heal record with CreateDrainSpHealData, CreateDrainHealData or
 * CreateAttackDrainHealData. Based on the effect and the coop mode, they pass that record to the
 * attacker, the local player, friends or helpers. Heal then either sends the heal as a coop packet
 * or evaluates it locally, depending on synchronization and on whether this object is an original,
 * standalone or mirror. The Is...AttackCollision predicates classify effect ids, and most of them
 * reject any id of 290 or more before checking.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class Character : StageObject
{
	// SPドレイン(&デトネイトなど、SP変動になるダメージ)
	protected override void UpdateDrainSp(StageObject attacker, AttackTable.HitData hit, int damageValue )
	{
		// エフェクトがドレイン以外は処理を行わない
		// ドレインがヒットしたかどうか
		if(attacker == null) return;
		
		// The attacker null check above runs first, so every branch below can call SpHeal on the
		// attacker without a null check; effects that are not SP drains do nothing here.
		if (IsDrainSpHit((Refer.Status)hit.effect) ) {
			// One heal record is built once and shared by every recipient below, so all of them
			// get the same amount and target.
			SpHealData healData = CreateDrainSpHealData(hit, damageValue);
			
			// The "Myself" effects heal only the attacker; the "Friend" effects fan out below
			// according to the coop mode.
			if(hit.effect == (int)Refer.Status.LossSpMyself || hit.effect == (int)Refer.Status.LossPropSpMyself) {
				attacker.SpHeal(healData);
			} else if(hit.effect == (int)Refer.Status.LossSpFriend || hit.effect == (int)Refer.Status.LossPropSpFriend) {

					// In two-player coop the local character is healed in both branches; only in
					// the single-player branch is the buddy at buddyPlayerSlotNo also healed
					// directly.
					if(CoopManager.I.IsCoop2p) {
                        if(!CoopManager.I.IsSinglePlayer())
                        {
                            CharacterManager.I.myChara.SpHeal(healData, true, true);
                        } else
                        {
                            CharacterManager.I.myChara.SpHeal(healData, true, true);
                            Player buddy = InGameManager.I.players[CoopManager.I.buddyPlayerSlotNo];
                            buddy.SpHeal(healData, true, true);
                        }
                    }
					
					else if(CoopManager.I.IsCoop) {
						// In networked coop each client heals its own character, and only the host
						// also heals living friends whose controller is a FriendAIController.
						if(!CoopManager.I.IsSinglePlayer()) {
							CharacterManager.I.myChara.SpHeal(healData, false, true);
							if(CoopManager.I.IsHostPlayer()) {
								// 自身と仲間全体が回復対象だからAIのみ判定なしで回復させる
								foreach(Character f	in CharacterManager.I.GetFriends()) {
									if(f.IsDead()) continue;
									FriendAIController ctrl = f.controller as FriendAIController;
									if(ctrl != null) {
										f.SpHeal(healData, false, true);
									}
								}
							}
						}
						else {
							// ソロ
							// 自身と仲間全体が回復対象だからAIのみ判定なしで回復させる
							foreach(Character f	in CharacterManager.I.GetFriends()) {
								if(f.IsDead()) continue;
								f.SpHeal(healData, false, true);
							}
						}
					}

					else{
						// Outside coop the attacker is cast to Character so it can be checked
						// against the helper list.
						Character a = attacker as Character;
						// 敵がドレインを持っていたら影分身も回復する
						if( CharacterManager.I.IsHelper(a) ) {
							// Helper entries are null-checked and skipped when dead; the local
							// character is healed afterwards if it exists.
							foreach(Character f in CharacterManager.I.helpers) {
								if(f != null && !f.IsDead()) f.SpHeal(healData, false, true);
							}
							if(CharacterManager.I.myChara != null) CharacterManager.I.myChara.SpHeal(healData, false, true);
						}
						else {
							// When every playable character is AI, each living friend is healed;
							// otherwise only the attacker is. Helpers are healed in both cases.
							if (InGameManager.I.IsAllPlayableModeAI()) {
								List<Character> friends = CharacterManager.I.GetFriends();
								for (int i = 0; i < friends.Count; i++) {
									Character c = friends[i];
									if (c.IsDead()) continue;
									c.SpHeal(healData, false, true);
								}
							}
							else {
								a.SpHeal(healData, false, true);
							}
							foreach(Character f in CharacterManager.I.helpers) {
								if(f != null && !f.IsDead()) f.SpHeal(healData, false, true);
							}
						}
					}
			}
		}
	}

	// ダメージからSP吸収に必要な値を生成する
	private SpHealData CreateDrainSpHealData( AttackTable.HitData hit, int damageValue ) {		
		int healValue = 0;
		bool IsDrawFont = false;
		
		// Below 1 damage the record keeps a heal of 0 and no damage font. At 1 or more, the font
		// is shown and a minimum heal of 1 applies further down.
		if(1 <= damageValue) {
			IsDrawFont = true;
			float healPer = 0f;
			int maxValue = 0;
			if (hit.effect == (int)Refer.Status.LossPropSpMyself ||
				hit.effect == (int)Refer.Status.LossPropSpFriend) { 
					// The proportional effects use the ratio Num0 / Num1 and take num2 as an upper
					// cap.
					healPer = hit.Num0 / hit.Num1;
					maxValue = hit.num2;
			}
			else {
				// Num0 is read as a percent and Num1 as per-mille. Example: damage 200, Num0 5,
				// Num1 3 gives 0.05 + 0.003 = 0.053, so 200 × 0.053 = 10.6 before Util.Ftoi
				// converts it.
				healPer = (hit.Num0 * 0.01f);
				if ( 0f < hit.Num1 ) { healPer += ( hit.Num1 * 0.001f ); }
			}
			
			healValue = Util.Ftoi((damageValue) * healPer);
			
			// Any hit that did at least 1 damage drains at least 1 SP, even if rounding produced
			// 0.
			if( healValue <= 0 ) healValue = 1;
			
			// The cap applies only when it is positive, so a num2 of 0 means no limit.
			if( maxValue > 0 && healValue > maxValue ) healValue = maxValue;
		}
		
		// The table's target is the default, but the four SP drain effects always force Myself or
		// Friend.
		Refer.AttackTarget target = (Refer.AttackTarget)hit.target;
		if(hit.effect == (int)Refer.Status.LossSpMyself || hit.effect == (int)Refer.Status.LossPropSpMyself) {
			target = Refer.AttackTarget.Myself;
		} else if(hit.effect == (int)Refer.Status.LossSpFriend || hit.effect == (int)Refer.Status.LossPropSpFriend) {
			target = Refer.AttackTarget.Friend;
		}

		SpHealData healData = new SpHealData(healValue, IsDrawFont, target, null, false);
		
		return healData;
	}

	// ダメージ量からドレイン量を取得して吸収処理を行う
	protected override void UpdateDrain(StageObject attacker, AttackTable.HitData hit, int damageValue)
	{
		// ドレインがヒットしたかどうか
		if(attacker == null) return;
		
		// Only drain effects take this branch; otherwise the AttackDrain status of this character
		// is checked further down.
		if (IsDrainHit((Refer.Status)hit.effect))
		{
			HealData healData = CreateDrainHealData( hit, damageValue, attacker );
			
			if(hit.effect == (int)Refer.Status.OneselfDrain || hit.effect == (int)Refer.Status.PropOneselfDrain) {
				attacker.Heal(healData);
			} else if(hit.effect == (int)Refer.Status.FriendDrain || hit.effect == (int)Refer.Status.PropFriendDrain) {
					// Same distribution as the SP version, except the coop and solo heals call the
					// single-argument Heal, so healReserves is false and coopReserves is true.
					if(CoopManager.I.IsCoop2p) {
						if(!CoopManager.I.IsSinglePlayer()) {
							CharacterManager.I.myChara.Heal(healData, true, true);
						}
						else {
							CharacterManager.I.myChara.Heal(healData, true, true);
							Player buddy = InGameManager.I.players[CoopManager.I.buddyPlayerSlotNo];
							buddy.Heal(healData, true, true);
						}
					}
					else if(CoopManager.I.IsCoop) {
						if(!CoopManager.I.IsSinglePlayer()) {
							CharacterManager.I.myChara.Heal(healData);
							if(CoopManager.I.IsHostPlayer()) {
								// 自身と仲間全体が回復対象だからAIのみ判定なしで回復させる
								foreach(Character f	in CharacterManager.I.GetFriends()) {
									if(f.IsDead()) continue;
									FriendAIController ctrl = f.controller as FriendAIController;
									if(ctrl != null) {
										f.Heal(healData);
									}
								}
							}
						}
						else {
							// ソロ
							// 自身と仲間全体が回復対象だからAIのみ判定なしで回復させる
							foreach(Character f	in CharacterManager.I.GetFriends()) {
								if(f.IsDead()) continue;
								f.Heal(healData);
							}
						}
					}

					else{
						Character a = attacker as Character;
						// 敵がドレインを持っていたら影分身も回復する
						if( CharacterManager.I.IsHelper(a) ) {
							foreach(Character f in CharacterManager.I.helpers) {
								if(f != null && !f.IsDead()) f.Heal(healData);
							}
							if(CharacterManager.I.myChara != null) CharacterManager.I.myChara.Heal(healData);
						}
						else {
							// In all-AI mode the living friends are healed instead of the
							// attacker, and helpers are healed after either choice.
							if (InGameManager.I.IsAllPlayableModeAI()) {
								List<Character> friends = CharacterManager.I.GetFriends();
								for (int i = 0; i < friends.Count; i++) {
									Character c = friends[i];
									if (c.IsDead()) continue;
									c.Heal(healData);
								}
							}
							else {
								attacker.Heal(healData);
							}
							foreach(Character f in CharacterManager.I.helpers) {
								if(f != null && !f.IsDead()) f.Heal(healData);
							}
						}
					}
			}
		}
		else if (GetStatus(Refer.Status.AttackDrain) != null) {
			HealData healData = CreateAttackDrainHealData(damageValue);
			attacker.Heal(healData);
		}
	}

	// ダメージからドレインに必要な処理を作成する
	protected HealData CreateDrainHealData(AttackTable.HitData hit, int damageValue, StageObject attacker) {

		float healPer = 0f;
		int maxHealValue = 0;

		// Num2 picks the base value: 0 or anything else uses the damage dealt, 1 uses this
		// character's MaxHp, and 2 uses the attacker's MaxHp.
		int defineDamageValue = damageValue;
		if(hit.Num2 == 1) defineDamageValue = this.MaxHp;
		else if(hit.Num2 == 2) defineDamageValue = attacker.MaxHp;
		
		int healValue = 0;
		if (hit.effect == (int)Refer.Status.PropOneselfDrain ||
			hit.effect == (int)Refer.Status.PropFriendDrain) { 
				// Proportional drains multiply the base by Num0 / Num1 and are capped by num2
				// further down.
				healPer = hit.Num0 / hit.Num1;
				maxHealValue = hit.num2;

				healValue = Util.Ftoi( defineDamageValue * healPer );
		}
		else {
			// Num0 × 10 + Num1, scaled by 0.001, reads Num0 as a percent and Num1 as per-mille.
			// Example: base 500, Num0 2, Num1 5 gives 25, so 500 × 25 × 0.001 = 12.5 before Ftoi.
			healPer = (hit.Num0 * 10f);
			if ( 0f < hit.Num1 ) { healPer += hit.Num1; }
			healValue = Util.Ftoi( defineDamageValue * healPer * 0.001f );
		}
		
		bool IsDrawFont = true;
		// Unlike the SP drain, there is no minimum of 1 here: a zero or negative result becomes 0
		// and suppresses the font.
		if(healValue <= 0) {
			healValue = 0;
			IsDrawFont = false;
		}
		
		// The cap only applies when maxHealValue is positive, and only the proportional branch
		// sets it.
		if( maxHealValue > 0 && healValue > maxHealValue ) healValue = maxHealValue;
		
		Refer.AttackTarget target = (Refer.AttackTarget)hit.target;
		if(hit.effect == (int)Refer.Status.OneselfDrain ||
			hit.effect == (int)Refer.Status.PropOneselfDrain) {
			target = Refer.AttackTarget.Myself;
		} else if(hit.effect == (int)Refer.Status.FriendDrain||
			hit.effect == (int)Refer.Status.PropFriendDrain) {
			target = Refer.AttackTarget.Friend;
		}

		// The attacker is passed as healer, the forced target decides the fan-out in Heal, and the
		// trailing flags are fixed for every drain heal.
		HealData healData = new HealData(
			healValue, 
			IsDrawFont, 
			attacker, 
			target, 
			false, false, true);

		return healData;
	}

	// ダメージから生成
	protected HealData CreateAttackDrainHealData(int damageValue) {
		// The heal amount comes from the AttackDrain status's scaling of the damage, and the same
		// non-positive-to-zero rule applies.
		int healValue = GetStatusUpValue(damageValue, Refer.Status.AttackDrain);
		bool IsDrawFont = true;
		if(healValue <= 0) {
			healValue = 0;
			IsDrawFont = false;
		}
		HealData healData = new HealData(healValue, IsDrawFont, this, Refer.AttackTarget.Myself, false, false, true);
		return healData;
	}

	// 第２世代の能力追加に伴い、攻撃が通るかチェックする
	public bool IsReinforcementAttackCollision( int acHitEffectId, int acHitValue )
	{
		// Returns true when an attack carrying this effect passes through rather than reacting.
		// The first list passes whatever acHitValue is.
		Refer.Status acHitEffect = (Refer.Status)acHitEffectId;

		switch(acHitEffect) {
			case Refer.Status.ChargeAndAutoAttackAlma:
			case Refer.Status.CounterAttack:
			case Refer.Status.CounterHeal:
			case Refer.Status.StandbyHeal:
			case Refer.Status.ParamUpBuffChargeAttack:
			case Refer.Status.IgnoreAttack:
			case Refer.Status.SwordChargeAttackBuff:
			case Refer.Status.BurstComboCharge:
			case Refer.Status.ShadowCloneChargeChainChase:
			case Refer.Status.FlameVeil:
			case Refer.Status.FlameDiffuser:
			case Refer.Status.ShootBulletUnionLevelup:
			case Refer.Status.TransBurst:
			case Refer.Status.BlockParam:
			case Refer.Status.CounterVeil:
			case Refer.Status.CounterDiffuser:
			case Refer.Status.WeaponModelChangeParamUp:
			case Refer.Status.HpDamageBarrier:
			case Refer.Status.AttackInsideRectField:
			case Refer.Status.ShadowCloneAutoStand:
			case Refer.Status.ShootBulletField:
			case Refer.Status.ShadowCloneLongAtkStand:
			case Refer.Status.StatusKillerAdd:
			case Refer.Status.AtkUpDependOnHp:
			case Refer.Status.SpDamageBarrier:
			case Refer.Status.MonsterRegen:
			case Refer.Status.DefenceChangeDamageBarrier:
			case Refer.Status.AttackRect:
			case Refer.Status.ShadowCloneFunnelCharge:
			case Refer.Status.AttackInChargeStand:
			case Refer.Status.ShootBulletLevelup:
			case Refer.Status.ChargeShootBullet:
			case Refer.Status.ShadowCloneRound:
			case Refer.Status.SimpleRegen:
			case Refer.Status.SimpleSPRegen:
			case Refer.Status.ShadowCloneChase:
			case Refer.Status.CounterAttackBuff:
			case Refer.Status.Absorption:
			case Refer.Status.GenericAbsorption:
			case Refer.Status.ShadowCloneFunnelAuto:
			case Refer.Status.ShadowCloneStand:
			case Refer.Status.BerserkGaugeUpBuff:
			case Refer.Status.SpMax:
			case Refer.Status.ChargeAndGuardStand:
			case Refer.Status.SoulBoost:
			case Refer.Status.ChainChaseStand:
			case Refer.Status.HPOverflowBarrier:
			case Refer.Status.SpUnreduced:
			case Refer.Status.LevelupAttackRect:
			case Refer.Status.ShootInChargeStand:
			case Refer.Status.SkillBall:
			case Refer.Status.TerrainEffect:
			case Refer.Status.ElementDamageCut:
			case Refer.Status.AutoMode:
			case Refer.Status.ShootVarietyBulletLevelup:
			case Refer.Status.AttackInAtkChargeStand:
			case Refer.Status.ShootInAtkChargeStand:
			case Refer.Status.Immortal:
			case Refer.Status.ChargeAndAutoShootStand:
			case Refer.Status.QuickRevive:
			case Refer.Status.AttackInsideStepUpField:
			case Refer.Status.ComboChargeAccelerator:
			case Refer.Status.PartyRegen:
			case Refer.Status.PartySPRegen:
			case Refer.Status.SongDiffuser:
			case Refer.Status.HitCountParamUp:
			case Refer.Status.RoundBullet:
			case Refer.Status.SummonsMonster:
			case Refer.Status.DamageBarrierHeal:
			case Refer.Status.TreasureHunting:
			case Refer.Status.Regen:
			case Refer.Status.ElementDamageUp:
			case Refer.Status.AtkUpTimes:
			case Refer.Status.SkillAtkUpTimes:
			case Refer.Status.SkillSpDownTimes:
			case Refer.Status.AttackInsideField:
			case Refer.Status.ShadowCloneFunnelAutoDownClear:
			case Refer.Status.ShadowCloneFunnelRevise:
			case Refer.Status.ShadowCloneOrbStand:
				return true;
		}
		
		// 以下判定だけど通過するステータス(溜まる値が0)
		// 溜まる値が0で「通過しない」ステータスはありえない
		if( acHitValue != 0 )	{ 
			return false; 
		}
		
		
		// These effects pass only when their value is 0. Effects that also appear in the first
		// list already returned true there.
		switch(acHitEffect) {
			case Refer.Status.RevengeBarrier:
			case Refer.Status.OrchestraBuff:
			case Refer.Status.OrchestraAtkBuff:
			case Refer.Status.OrchestraDefBuff:
			case Refer.Status.OrchestraSpeedBuff:
			case Refer.Status.OrchestraAtkSpeedBuff:
			case Refer.Status.OrchestraDamageCutBuff:
			case Refer.Status.ShadowCloneFunnel:
			case Refer.Status.Resurrection:
			case Refer.Status.Transform:
			case Refer.Status.StatusBarrier:
			case Refer.Status.MentalConcentration:
			case Refer.Status.TransAmSystem:
			case Refer.Status.ChangeNormalAttack:
			case Refer.Status.ElementUp:
			case Refer.Status.AttackSpeedUp:
			case Refer.Status.AtkDown:
			case Refer.Status.DefDown:
			case Refer.Status.DebuffSpeedDown:
			case Refer.Status.DamageBarrier:
			case Refer.Status.ForceTarget:
			case Refer.Status.HealUp:
			case Refer.Status.RaceKillerAdd:
			case Refer.Status.RaceRevengeBarrier:
			case Refer.Status.SuperParamUp:
			case Refer.Status.NormalAttackDamageUp:
			case Refer.Status.DamageBarrierLongRange:
			case Refer.Status.AccumulationDamageBarrier:
			case Refer.Status.SprUpBuff:
			case Refer.Status.CriticalUpBuff:
			case Refer.Status.ShowEnemyRegist:
			case Refer.Status.AtkUp:
			case Refer.Status.DefUp:
			case Refer.Status.HitUp:
			case Refer.Status.AttackDrain:
			case Refer.Status.Smart:
			case Refer.Status.ShadowClone:
			case Refer.Status.MentalUpsage:
			case Refer.Status.ReduceChargeTimeBuff:
			case Refer.Status.NogateAttackBarrier:
			case Refer.Status.ShieldLevelBuff:
			case Refer.Status.DamageBarrierOfDefence:
			case Refer.Status.AbnormalAcumulationGrant:
			case Refer.Status.DamageDown:
			case Refer.Status.DamageReflection:
			case Refer.Status.Stealth:
			case Refer.Status.StatusDownBarrier:
			case Refer.Status.RevengeDamageUp:
			case Refer.Status.OrchestraLimitBreak:
			case Refer.Status.ComboChargeAccelerator:
			case Refer.Status.MultiBuff:
			case Refer.Status.ModeChange:
			case Refer.Status.SpeedUp:
			case Refer.Status.DoubleSwordPursuitSuccessBuff:
			case Refer.Status.FlyBuff:
			case Refer.Status.CarryingStyleChange:
			case Refer.Status.ShieldGuard:
			case Refer.Status.DebuffGrant:
			case Refer.Status.BulletCloneFunnel:
			case Refer.Status.ShadowCloneFunnelDownClear:
			case Refer.Status.ChangeSubWeaponType:
			case Refer.Status.SpecialStatusUp:
			case Refer.Status.MentalConcentrationLv2:
			case Refer.Status.HPOverflowBarrier:
			case Refer.Status.DamageBarrierSkill:
				return true;
		}
		

		// それ以外は攻撃に反応する
		return false;
	}

	// 回復状態のチェック
	protected bool IsHealAttackCollision( int acHitEffectId )
	{
		// The same 290 guard opens most predicates below, so ids at or above it never count as any
		// of these kinds.
		if(290 <= acHitEffectId)	{ 
			return false; 
		}
		
		// Which ids count as healing is decided by InGameUtility.IsHealStatus, not by a list here.
		if( InGameUtility.IsHealStatus( (Refer.Status)acHitEffectId) ) {
			return true;
		}
		
		return false;
	}

	protected bool IsSpHealAttackCollision( int acHitEffectId )
	{
		if(290 <= acHitEffectId)	{ 
			return false; 
		}
		
		
		if( acHitEffectId == (int)Refer.Status.SPMaxHeal ) {
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// This predicate checks the hit effect on the collision directly and has no 290 guard.
	/// </summary>
	protected bool IsSpDamageAttackCollision( AttackCollision ac )
	{
		// SP即減り＋継続型は判定なし
		if( ac.hit.effect == (int)Refer.Status.SpCollapse||
			ac.hit.effect == (int)Refer.Status.SpCollapseAttack ) {
			return true;
		}
		
		return false;
	}

	protected bool IsStatusRecoveryAttackCollision( int acHitEffectId )
	{
		if(290 <= acHitEffectId)	{ 
			return false; 
		}
		
		// 状態回復
		if( acHitEffectId == (int)Refer.Status.StatusRecovery ) {
			return true;
		}
		
		return false;
	}

	protected bool IsRuleAttackCollision( int acHitEffectId )
	{
		if(290 <= acHitEffectId)	{ 
			return false; 
		}

		// ルール型のステータス変化だが、attackEffectIDに設定しているか？
		if( Array.IndexOf(CharacterStatusRule.ruleStatuses, (Refer.Status)acHitEffectId ) == -1 ) {
			return false;
		}
		return true;
	}
	
	protected bool IsPlaceEffectAttackCollision( int acHitEffectId )
	{
		if(290 <= acHitEffectId )	{ 
			return false; 
		}

		// PlaceObjectからの派生が可能なステータス変化だが、attackEffectIDに設定しているか？
		if( Array.IndexOf(CharacterStatusPlaceEffect.DerivationType, (Refer.Status)acHitEffectId ) == -1 ) {
			return false;
		}
		return true;
	}

	// 強力デバフ状態のチェック
	protected bool IsReinforcedInvalidAttackCollision( int acHitEffectId )
	{
		if(290 <= acHitEffectId)	{ 
			return false; 
		}
		
		if( acHitEffectId == (int)Refer.Status.ReinforcedInvalidAtk ) {
			return true;
		}
		
		return false;
	}

	protected bool IsMultiStatusAffectAttackCollision( int acHitEffectId )
	{
		if(290 <= acHitEffectId)	{ 
			return false; 
		}
		
		if( acHitEffectId == (int)Refer.Status.MultiStatusAffect ) {
			return true;
		}
		
		return false;
	}
	
	// マルチフックショット状態のチェック
	protected bool IsMultiHookShotAttackCollision( int acHitEffectId )
	{
		if(290 <= acHitEffectId) return false;
		
		if( acHitEffectId == (int)Refer.Status.FiringCableChargeAttack ) {
			return true;
		}
		return false;
	}

	protected bool IsBurstGaugeHealAttackCollision(int acHitEffectId)
	{
		if(290 <= acHitEffectId)
		{
			return false;
		}
		if(acHitEffectId == (int)Refer.Status.BurstGaugeHeal)
		{
			return true;
		}
		return false;
	}

	protected bool IsAvoidableAttack( int acHitEffectId )
	{
		if(290 <= acHitEffectId)	{ 
			return false; 
		}
		
		if( acHitEffectId == (int)Refer.Status.Avoidable ) {
			return true;
		}
		
		return false;
	}

	protected bool IsAvoidableNowStates( int acAvoidStatus )
	{
		bool isRet = false;
		
		// Only FLYING is handled, and it is true only while IsFlying holds; every other avoid type
		// returns false.
		AvoidableStatusType avoidType = (AvoidableStatusType)acAvoidStatus;
		
		switch( avoidType ) {
			case AvoidableStatusType.FLYING:
				if(IsFlying()) {
					isRet = true;
				}
				break;
			default:
				break;
		}

		return isRet;
	}

	// ステータス変化用攻撃なら
	protected bool IsStatusOnlyAttackCollision(AttackCollision ac) {
		// The result starts from the attack's IsStatusOnly flag, but the switch below can
		// overwrite it in either direction.
		bool isRet = false;
		if( ac.attack.IsStatusOnly) {
			isRet = true;
		}
		
		Refer.Status Status = (Refer.Status)ac.hit.effect;
		switch(Status)
		{
		case Refer.Status.CountdownDeath:
			isRet = true;
			break;
		case Refer.Status.TimeScale:
		case Refer.Status.MoveSpeedScale:
			// The comparison is against 0.1: a value of 0.05 makes the hit status-only, while 0.5
			// makes it false even when IsStatusOnly was set.
			isRet = !(ac.hit.value > 0.1f);
			break;
		case Refer.Status.SuperiorSleep:	//効果発揮時は対象外とする 敵のスリープ破壊の攻撃は先行入力が能動になっていてスリープ破壊できないため
			isRet = true;
			break;
		}
		
		// 効果なし以外受け付けない
		if( ac.hit.stat == (int)Refer.Status.NoStatus ) {
			isRet = true;
		}
		
		if( isRet ) {
			// This has a side effect: every status-only result also turns off status knockback on
			// the collision object passed in.
			ac.isStatusKnockBack = false;
		}
		
		return isRet;
	}

	protected bool IsHpSpControlAttackCollision( int acHitEffectId )
	{
		if(290 <= acHitEffectId)	{
			return false;
		}
		
		if( acHitEffectId == (int)Refer.Status.MaxHpSpControl ) {
			return true;
		}

		return false;
	}

	// 使用するキャラへの攻撃
	protected virtual bool IsUsingCharaAttackCollision(Refer.Status st) {

		// Only ids below 290 are checked; this method is virtual, so subclasses may change the
		// list.
		if((int)st < 290) {
			switch(st) {
				case Refer.Status.None:
				case Refer.Status.Stun:
				case Refer.Status.SpeedUp:
				case Refer.Status.BeeInfest:
				case Refer.Status.Heal:
				case Refer.Status.DamageDown:
				case Refer.Status.KnockBack:
				case Refer.Status.DebuffSpeedDown:
				case Refer.Status.DamageBarrier:
				case Refer.Status.ForceTarget:
				case Refer.Status.DamageBarrierLongRange:
				case Refer.Status.AccumulationDamageBarrier:
				case Refer.Status.AtkUp:
				case Refer.Status.DefUp:
				case Refer.Status.StatusRecovery:
				case Refer.Status.PartyRegen:
				case Refer.Status.SimpleRegen:
				case Refer.Status.DamageBarrierHeal:
				case Refer.Status.SpDamageBarrier:
				case Refer.Status.HealOverFlow:
				case Refer.Status.HpDamageBarrier:
				case Refer.Status.Heal_StageEnemyParam:
					return true;
			}
		}

		return false;
	}

	public virtual bool IsChangingChanger() {
		return false;
	}
	public virtual bool IsHoldingWeaponBerserker() {
		return false;
	}

	public void ForceDeath()
	{
		// Uses CanDeath to decide between killing the character and leaving it at 1 HP.
		ForceDeath(CanDeath());
	}

	public virtual void ForceDeath(bool canDeath) {
		if (canDeath) {
			// A character that may not die is left at 1 HP instead of 0.
			Hp = 0;
		}
		else {
			Hp = 1;
		}
	}

	// 死亡判定が可能かどうか
	public bool CanDeath() {
		// An existing Immortal status can veto death through its own CanDeath, and an active
		// revenge attack vetoes it too.
		CharacterStatus status = GetStatus(Refer.Status.Immortal);
		if(status != null) {	//すでに生成されている
			CharacterStatusImmortal immortal = status as CharacterStatusImmortal;
			if(!immortal.CanDeath()) {	//死亡しない
				return false;
			}
		}
		if(IsActiveRevengeAttack()) return false;
		return true;
	}

	// 回復が可能かどうか
	public bool CanHeal() {
		// Any Immortal status blocks healing, even one whose CanDeath would allow dying.
		CharacterStatus status = GetStatus(Refer.Status.Immortal);
		if(status != null) {	//すでに生成されている
			return false;
		}		
		return true;
	}

	// 敵ステージ情報の回復攻撃データを取得する
	public override AttackTable.HitData GetHitDataHealStageEnemyParam(){
		
		// 既にデータを持っているなら、代入されているデータを返す
		if(m_StageHealHit != null) return m_StageHealHit;
		// The first valid hit is cached in m_StageHealHit. Null results are not cached, so a
		// failed lookup repeats on the next call.
		if(stageEnemyData == null || stageEnemyData.param == null) return null;
		
		// 回復攻撃IDを取得
		int attackId = (int)(stageEnemyData.param).healAtkId;
		
		if(!AttackTable.Datas.ContainsKey(attackId)) return null;
		
		AttackTable.Data ad = ( AttackTable.Datas[attackId] );
		
		// Only the first hit data of the heal attack is used.
		if(ad == null || Util.Size( ad.hitDatas ) < 1) {
			return null;
		}
		
		m_StageHealHit = ad.hitDatas[ 0 ];
		
		return m_StageHealHit;
	}

	// 敵ステージ情報で設定された上限を返す
	public override int GetStageParamHealLimit(){
		// Returns 0 when there is no stage enemy data or param.
		if(stageEnemyData == null || stageEnemyData.param == null) return 0;
		return (int)((stageEnemyData).param).healValMax;
	}
	
	// 回復実行
	public override void Heal(HealData healData) {
		// The override never reserves heals, and leaves coopReserves at its default of true.
		Heal(healData, false);
	}
	public void Heal(HealData healData, bool healReserves, bool coopReserves = true) {
		// When synchronized, the heal is wrapped in a packet addressed to this object's stage id,
		// and who evaluates it depends on ownership.
		if(CoopManager.IsSynchronize) {
			Coop_Model_Heal model = new Coop_Model_Heal(healData, healReserves);
			model.dest_object_id = StageManager.I.GetStageObjectId(this);

			if(healData.IsEnemyMultiBugFix) {
				EnemyMultiBugFixHeal(model, healData, healReserves, coopReserves);
			}
			else if(IsOriginal || IsStandalone) {
				// An original or standalone object sends the heal and also applies it locally; a
				// mirror only sends, with the mirror flag set.
				SendHealPacket(model, false);
				// ただのAIは各AIのホストのみ計算実行
				EvaluateHeal(healData.HealValue, healData.IsDrawFont, healData.IsForceHeal, healData.IsOverFlowHeal, healData.IsTargetOfHpOverflow, healData.HitData, healData.Healer, healData.isStopRecoveryLimiter);
			}
			else if(IsMirror) {
				SendHealPacket(model, true);
			}

			// In two-player coop the heal is also reserved for display, unless the caller passed
			// coopReserves as false.
			if(CoopManager.I.IsCoop2p) {
				if(coopReserves) {
					HealReserves(healData);	//青色用
				}
			}
		}
		else if(this == characterManager.myChara) {
			// Without sync, the local character heals itself for Myself or Friend, and heals
			// friends for Friend or FriendWithoutMyself, so Friend does both.
			if(healData.TargetType == Refer.AttackTarget.Myself ||
				healData.TargetType == Refer.AttackTarget.Friend
			)
			{	// 自分
				EvaluateHeal(healData.HealValue, healData.IsDrawFont, healData.IsForceHeal, healData.IsOverFlowHeal, healData.IsTargetOfHpOverflow, healData.HitData, healData.Healer, healData.isStopRecoveryLimiter);
			}
			if(healData.TargetType == Refer.AttackTarget.Friend ||
				healData.TargetType == Refer.AttackTarget.FriendWithoutMyself
			)
			{	// 仲間全員
				for (List<Character>.Enumerator it = CharacterManager.I.GetFriends().GetEnumerator(); it.MoveNext();) {
					Character friend = it.Current;
						// Friends are skipped when the character manager is valid and CheckReserve
						// rejects them, and also when they are flagged IsUsing.
						if( CharacterManager.IsValid() && !CharacterManager.I.CheckReserve( characterManager.myChara, friend, true ) ) { continue; }
					if(!friend.IsUsing){
						friend.EvaluateHeal(healData.HealValue, healData.IsDrawFont, healData.IsForceHeal, healData.IsOverFlowHeal, healData.IsTargetOfHpOverflow, healData.HitData, healData.Healer, healData.isStopRecoveryLimiter);
					}
				}
			}
		}
		else{
			// Any other character simply applies the heal to itself.
			EvaluateHeal(healData.HealValue, healData.IsDrawFont, healData.IsForceHeal, healData.IsOverFlowHeal, healData.IsTargetOfHpOverflow, healData.HitData, healData.Healer, healData.isStopRecoveryLimiter);
		}
	}

	private void EnemyMultiBugFixHeal(Coop_Model_Heal model, HealData healData, bool healReserves, bool coopReserves = true) {
		if(IsOriginal || IsStandalone) {
			SendHealPacket(model, false);
			EvaluateHeal(healData.HealValue, healData.IsDrawFont, healData.IsForceHeal, healData.IsOverFlowHeal, healData.IsTargetOfHpOverflow, healData.HitData, healData.Healer, healData.isStopRecoveryLimiter);
		}
		else if(IsMirror) {
			// In this branch a mirror sends its packet only when there is no healer or the healer
			// is standalone; otherwise nothing happens on this client.
			if(healData.Healer == null || healData.Healer.IsStandalone) {
				SendHealPacket(model, true);
			}
		}
	}
}
