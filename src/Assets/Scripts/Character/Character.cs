/*
 * Resolves an attack collision that reaches a character and decides whether it heals, buffs,
 * recovers, applies statuses, spawns a delayed area attack or deals damage. The collider overload
 * of BeHurt screens out dead, invincible and ghost cases. The AttackCollision overload then tries
 * a chain of effect predicates in order, and the first one that matches handles the hit. The
 * damage branch runs several checks in turn: damageable state, playable-AI evasion, no-damage,
 * avoid-gimmick counters and per-status OnDamageProcess hooks. Only after those does it pick the
 * guard, SP, status-only, HP-rate or normal Status-then-DamageAction path. State shared across
 * calls includes m_isSuccessAvoidGimmick, the m_avoidGimmickCounts counters, the m_attackEffects
 * cache, beforeEffectTime and prevDamageData. In coop, a non-host sends HP-rate damage to the host
 * instead of applying it locally.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Character : StageObject
{
	//--------------------------------------------------

	public void BeHurt(UnityEngine.GameObject hitObj, UnityEngine.Collider collider)
	{
		if (IsDead())
		{
			return;
		}
		
		// A collider without an AttackCollision component is not an attack and is ignored.
		AttackCollision ac = collider.gameObject.GetComponent<AttackCollision>();
		if (ac == null)
		{
			return;
		}

		// このキャラが無敵動作中（移動完了まで攻撃を受けつけない状態）で、
		// かつ 攻撃が無敵動作中攻撃無視で無い場合
		if (IsDuringInvincibleAction() &&
			ac.GetEnemyAttackType() == AttackCollision.EnemyAttackType.None &&
			!ac.IsIgnoreInvincibleActionGimmick()
			)
		{
			// ダメージを受けない
			return;
		}
		
		// キャラがゴーストの場合はダメージを受けない
		if (IsGhost)
		{
			return;
		}

		// Only this overload applies the invincibility and ghost filters above. AffectMultiStatus
		// and CreateAreaAttack call the AttackCollision overload directly and skip them.
		BeHurt(hitObj, ac);
	}

	/**
	* 攻撃が飛んできた時に自分を消滅させるかどうか
	*/
	virtual public bool IsDeleteFieldBullet()
	{
		// The base returns false, so IsIgnoreFieldBullet can only return true for subclasses that
		// override this.
		return false;
	}

	/**
	* フィールド弾ノーダメージエフェクト
	*/
	public void OnIgnoreBulletDamage()
	{
		// Throttles the effect to once per 2 seconds of game time. If the last effect played at
		// 10.0, a hit at 11.5 returns here (12.0 > 11.5), while a hit at 12.1 plays the effect and
		// restamps the time.
		if (beforeEffectTime + 2f > UnityEngine.Time.time)
		{
			return;
		}

		beforeEffectTime = UnityEngine.Time.time;

		EffectController ec = Singleton<EffectManager>.I.Create(GetDeleteFieldBulletEffect(), myTransform);
		if (ec != null && myTransform != null)
		{
			// Parenting makes the effect follow the character while it plays.
			ec.Parent = myTransform;
		}
	}

	/**
	* フィールド弾ノーダメージエフェクトID
	*/
	virtual public int GetDeleteFieldBulletEffect()
	{
		// Subclasses override this to show a different effect for ignored field bullets.
		return 459;
	}

	//--------------------------------------------------
	//攻撃無効化動作判定ここから
	//--------------------------------------------------
	/**
	 * 無敵動作中かどうか
	*/
	virtual public bool IsDuringInvincibleAction()
	{
		// Only the Action state with a skill id other than -1 can count as invincible. A skill id
		// missing from ActionSkillTable, or a null row, yields false.
		StateID stateId = (StateID)this.StateContext.CurrentState.GetID();
		if (StateID.Action == stateId)
		{
			CharacterStateAction csa = this.StateContext.CurrentState as CharacterStateAction;
			if (csa.SkillId != -1)
			{
				if (!ActionSkillTable.Datas.ContainsKey(csa.SkillId))
				{
					return false;
				}

				ActionSkillTable.Data actionSkill = ActionSkillTable.Datas[csa.SkillId];
				if (actionSkill == null)
				{
					return false;
				}
				return actionSkill.isInvincible;
			}
		}
		return false;
	}

	/**
	 * スーパーアーマー動作中かどうか
	*/
	virtual protected bool IsDuringSuperArmorAction()
	{
		// Uses the same lookup as IsDuringInvincibleAction but reads isSuperArmor.
		StateID stateId = (StateID)this.StateContext.CurrentState.GetID();
		if (StateID.Action == stateId)
		{
			CharacterStateAction csa = this.StateContext.CurrentState as CharacterStateAction;
			if (csa.SkillId != -1)
			{
				if (!ActionSkillTable.Datas.ContainsKey(csa.SkillId))
				{
					return false;
				}

				ActionSkillTable.Data actionSkill = ActionSkillTable.Datas[csa.SkillId];
				if (actionSkill == null)
				{
					return false;
				}
				// When a skill action is running, the table flag alone decides, and
				// IsBarrierStatus below is reached only outside skill actions.
				return actionSkill.isSuperArmor;
			}
		}

		// ガードゲージを無視して怯み防止をブチ抜くステータスを持っている場合は吹っ飛ばない
		if (IsBarrierStatus())
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Base characters have no back step. OnEnterJustDodge uses this so that an override returning
	/// true still allows just dodge during an invincible action.
	/// </summary>
	virtual protected bool IsDuringBackStep()
	{
		return false;
	}

	/**
	 * ガードゲージを無視して怯み防止をブチ抜くステータス・スキルステータスを持っているかどうか
	 */
	public bool IsBarrierStatus()
	{
		// Statuses that do not implement ICharacterStatusDamageBarrier cast to null and are
		// skipped. The first one with IsSuperArmor set, in either list, returns true.
		for (int i = 0, count = RELATED_BARRIER_STATUSES.Length; i < count; ++i)
		{
			var stVal = GetStatus(RELATED_BARRIER_STATUSES[i]) as ICharacterStatusDamageBarrier;
			if (stVal != null && stVal.IsSuperArmor)
			{
				return true;
			}
		}

		for (int i = 0, count = RELATED_BARRIER_SKILL_STATUSES.Length; i < count; ++i)
		{
			var stSkillVal = GetStatus(RELATED_BARRIER_SKILL_STATUSES[i]) as ICharacterStatusDamageBarrier;
			if (stSkillVal != null && stSkillVal.IsSuperArmor)
			{
				return true;
			}
		}
		return false;
	}

	private bool IsDuringActionSkillCategory(int category)
	{
		// Unlike the two checks above, this one tolerates a missing StateContext or current state.
		if (StateContext == null || StateContext.CurrentState == null)
		{
			return false;
		}

		StateID stateId = (StateID)this.StateContext.CurrentState.GetID();
		if (StateID.Action == stateId)
		{
			CharacterStateAction csa = this.StateContext.CurrentState as CharacterStateAction;
			if (csa.SkillId != -1)
			{
				if (!ActionSkillTable.Datas.ContainsKey(csa.SkillId))
				{
					return false;
				}

				ActionSkillTable.Data actionSkill = ActionSkillTable.Datas[csa.SkillId];
				if (actionSkill == null)
				{
					return false;
				}
				// The table category is compared as an int against the caller's value.
				return (int)actionSkill.category == category;
			}
		}
		return false;
	}

	// アクションスキルを使用中か
	public bool IsDuringActionSkill()
	{
		if (StateContext == null || StateContext.CurrentState == null)
		{
			return false;
		}

		StateID stateId = (StateID)this.StateContext.CurrentState.GetID();
		if (StateID.Action == stateId)
		{
			CharacterStateAction csa = this.StateContext.CurrentState as CharacterStateAction;
			if (csa.SkillId != -1)
			{
				if (!ActionSkillTable.Datas.ContainsKey(csa.SkillId))
				{
					return false;
				}

				ActionSkillTable.Data actionSkill = ActionSkillTable.Datas[csa.SkillId];
				if (actionSkill == null)
				{
					return false;
				}

				// After the table row is confirmed to exist, IsActionSkill makes the final
				// decision for the skill id.
				return IsActionSkill(csa.SkillId);
			}
		}
		return false;
	}

	//--------------------------------------------------
	//攻撃無効化動作判定ここまで
	//--------------------------------------------------

	public void BeHurt(UnityEngine.GameObject hitObj, AttackCollision ac)
	{
		// The global no-damage switch blocks every effect here, heals and buffs included, not only
		// damage.
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsAllNoDamageActive())
		{
			return;
		}

		if (IsValidAttackCollision(ac))
		{
			// Reset on each valid hit so the flag reflects only the current hit's avoid-gimmick
			// result.
			m_isSuccessAvoidGimmick = false;

			if (IsIgnoreFieldBullet(ac)){
				OnIgnoreBulletDamage();
				return;
			}
			AttackEffect attackEffect = null;
			if (ac.hit.effect != 0)
			{
				// AttackEffect instances are cached per effect code, created once via
				// AttackEffect.Create on first use. Effect 0 skips the lookup entirely.
				attackEffect = DictionaryUtils.GetValueOrAddDefault<int, AttackEffect>(m_attackEffects, ac.hit.effect, k => AttackEffect.Create((Refer.Status)k, this));
			}

			if (attackEffect != null)
			{
				if (!attackEffect.IsCheckDamageableState() || IsDamageableState(hitObj, ac))
				{
					// 状態異常が効いている時 or 状態異常が長押し状態異常状態で
					// ダメージが通る状態なら 状態異常処理を行って戻る
					if(attackEffect.BeHurt(ac))
						return;
				}
			}

			// ヒールか
			if (IsHealAttackCollision(ac.hit.effect))
			{
				HealData healData = ac.CreateHealData(true, this);
				Heal(healData);
			}
			// ステータス強化(HP強化を除く)か
			else if(IsReinforcementAttackCollision(ac.hit.effect, ac.hit.value))
			{
				// The buff is skipped when a condition parameter exists and is not met by this
				// character.
				if ((ac.conditionParam != null) && (!ac.conditionParam.IsEnableCondition(this)))
				{
					return;
				}
				StatusData statusData  = ac.CreateStatusData(defence);
				// Buffs are applied with the knock-back flag cleared.
				statusData.IsStatusKnockBack = false;
				Status(statusData);
				//ホストプレイヤーのHP上昇バフを共有出来るか
				if (ac != null && ac.hit != null && IsSpreadableStatus(ac.hit.effect))
				{
					// SpreadReinforcement only acts when the attacker is this character itself, so
					// a self-buff is what gets copied to allies.
					SpreadReinforcement(ac.Attacker, statusData);
				}
			}
			// ステータス復帰か
			else if (IsStatusRecoveryAttackCollision(ac.hit.effect))
			{
				// With target 5 and a positive num1, recovery also requires the character to be
				// damageable and not under IsNoDamage.
				if (ac.hit.target == 5 && ac.hit.num1 > 0)
				{
					// 以下に該当しないとき回復しない
					//   ダメージを受ける状態である
					//   無傷でない
					if (!IsDamageableState(hitObj, ac) || IsNoDamage)
					{
						return;
					}
				}

				StatusData statusData = ac.CreateStatusData(defence);
				StatusRecovery(statusData);
			}
			// SP回復か
			else if (IsSpHealAttackCollision(ac.hit.effect))
			{
				SpHealData spHealData = ac.CreateSpHealData(true);
				SpHeal(spHealData, false, true, false);
			}
			// DBレコード参照型か
			else if (IsRuleAttackCollision(ac.hit.effect))
			{
				StatusData statusData = ac.CreateStatusData(defence);
				Status(statusData);
			}
			// 設置オブジェクト効果か
			else if (IsPlaceEffectAttackCollision(ac.hit.effect))
			{
				StatusData statusData = ac.CreateStatusData(defence);
				Status(statusData);
			}
			else if (IsReinforcedInvalidAttackCollision(ac.hit.effect))
			{
				// Uses the same target/num1 gate as status recovery before applying the
				// invalidation power-up.
				if (ac.hit.target == 5 && ac.hit.num1 > 0)
				{
					// 以下に該当しないとき回復しない
					//   ダメージを受ける状態である
					//   無傷でない
					if (!IsDamageableState(hitObj, ac) || IsNoDamage)
					{
						return;
					}
				}

				StatusData statusData = ac.CreateStatusData(defence);
				StatusInvalidPowerUp(statusData);
			}
			// 複数の状態異常か
			else if (IsMultiStatusAffectAttackCollision(ac.hit.effect))
			{
				// Re-enters BeHurt once for each following hit row of the same attack.
				AffectMultiStatus(hitObj, ac);
			}
			// バーストゲージ回復か
			else if (IsBurstGaugeHealAttackCollision(ac.hit.effect))
			{
				BurstGaugeHealData burstGaugeHealData = ac.CreateBurstGaugeHealData();
				BurstGaugeHeal(burstGaugeHealData, false, true, false);
			}
			// 範囲ダメージか
			else if (ac.hit.effect == 263)
			{
				CreateAreaAttack(hitObj, ac);
			}
			// ダメージ判定
			else
			{
				if (IsDamageableState(hitObj, ac) == false)
				{
					return;
				}
				
				if(IsEscapePlayableAI())
				{
					// プレイアブルAIが逃げる機能にチェックがある場合は逃げる
					Vector3	cross;
					float	kakudo;

					cross = UnityEngine.Vector3.Normalize(this.TargetPosition - this.transform.position);

					// Range(0, 2) on ints returns 0 or 1. The first branch rotates 270 to 360
					// degrees and the second 0 to 90, so the roll direction lies within 90 degrees
					// either side of the target direction.
					if (UnityEngine.Random.Range(0, 2) == 0)
					{
						kakudo = UnityEngine.Random.Range(3 * Mathf.PI / 2, 2 * Mathf.PI) * Mathf.Rad2Deg;
						cross = UnityEngine.Quaternion.Euler(0, kakudo, 0) *  cross;
					}
					else
					{
						kakudo = UnityEngine.Random.Range(0f, Mathf.PI/2) * Mathf.Rad2Deg;
						cross = UnityEngine.Quaternion.Euler(0, kakudo, 0) * cross;
					}

					// The AI rolls away instead of taking the hit, so no damage or status is
					// applied.
					this.ForceRolling(cross);
					return;
				}

				bool forceDamage = false;

				if (ac != null)
				{
					// Effect 33 sets forceDamage, which lets the hit pass the IsNoDamage check
					// below.
					if (ac.hit != null && ac.hit.effect == 33)
					{
						forceDamage = true;
					}
				}

				if(IsHpSpControlAttackCollision(ac.hit.effect))
				{
					// These hits suppress SP gain and mark the attack's damage as ignored before
					// any damage data is built.
					ac.isForcedCutSpAdd = true;
					ac.attack.IsIgnoreDamage = true;
				}

				// ノーダメージ
				if (IsNoDamage && forceDamage == false && !ac.attack.IsBreakNoDamage)
				{
					return;
				}

				// 多段フック用処理
				if (IsMultiHookShotAttackCollision(ac.hit.effect))
				{
					// The controller is looked up on the parent first, then on the collision
					// object. Registration happens before IsDamageHit, so the enemy is recorded
					// even if that check fails.
					HookShotMultipleBulletController controller = ac.transform.parent != null ? ac.transform.parent.GetComponent<HookShotMultipleBulletController>() : null;
					if (controller == null)
					{
						controller = ac.transform.GetComponent<HookShotMultipleBulletController>();
					}
					if (controller != null)
					{
						// 敵情報を格納
						controller.AddAttractEnemy(this);
					}
				}

				if (IsDamageHit(ac))
				{
					SetJustTouchTime(false);

					//ここでガードゲージ発動判定行う
					m_isSuccessAvoidGimmick = CheckAvoidGimmick(ac);

					// ガードゲージ発動処理
					if (m_isSuccessAvoidGimmick) {

						// Clearing sure-hit before CreateDamageData makes the created data reflect
						// a non-sure hit.
						ac.attack.IsSurehit	= false;	// 攻撃が必中ではなくする

						DamageData damage = this.CreateDamageData(hitObj, ac, false);
						damage.IsGuard		= true;
						damage.IsBarrier	= true;
						damage.DamageValue	= 0;	// 物理
						damage.ElementDamageValue = 0;	// 属性
						// The guarded hit still goes through Damage and OnHitAttack with zero
						// physical and elemental values, so guard and barrier reactions run.
						this.Damage(damage);

						if (ac.Attacker != null)
						{
							ac.Attacker.OnHitAttack(this, damage);
						}
					} else if (IsSpDamageAttackCollision(ac)) {
						SpDamageData spDamageData;
						if (ac.Attacker != null)
						{
							spDamageData = ac.CreateSpDamageData(true);
						}
						else
						{
							// Attacks with no attacker build SP damage from the hit row and
							// action-up rate at this character's position.
							spDamageData = CreateSpDamageData(ac.hit, ac.attack.GetActionUpRate(), true, this.myTransform.position);
						}
						this.SpDamage(spDamageData);

						// SP damage hits also apply their status data afterwards.
						StatusData statusData = ac.CreateStatusData(defence);
						Status(statusData);
					}
					else if (IsStatusOnlyAttackCollision(ac))
					{
						StatusData statusData = ac.CreateStatusData(defence);
						Status(statusData);
					}
					else if (ac.hit.type == 7)
					{
						StatusData	statusData	= ac.CreateStatusData(defence);
						DamageData	damageData	= this.CreateDamageData(hitObj, ac, false);
						if (ac.hit.rateHitEffect > 0)
						{
							damageData.HitEffect = ac.hit.rateHitEffect;
						}
						if (ac.HitEffectId > 0)
						{
							// When both are positive, HitEffectId overwrites rateHitEffect because
							// it is assigned second.
							damageData.HitEffect = ac.HitEffectId;
						}

						this.Status(statusData);

						// The status is applied before the hooks run, so a stopping hook blocks
						// only the HP-rate damage and not the status.
						if (!CheckOnDamageProcess(hitObj, ac, statusData, damageData) && !IsNoDamageWeaponAtb(damageData.AttackerWeaponAttribute))
						{
							this.HpRateDamage(damageData);
						}
					}
					else
					{
						StatusData statusData = ac.CreateStatusData(defence);
						DamageData damageData = this.CreateDamageData(hitObj, ac, false);
						if (!CheckOnDamageProcess(hitObj, ac, statusData, damageData) && !IsNoDamageWeaponAtb(damageData.AttackerWeaponAttribute))
						{
							// DamageProcess applies the status and then the damage, unless any
							// status hook stopped it or the weapon attribute deals no damage.
							this.DamageProcess(hitObj, ac.Attacker, ac.hit, statusData, damageData);
						}
					}
				}
			}
			
			// Single-hit effects clear ac.hit after processing, so the same collision object
			// carries no hit row afterwards.
			if(InGameUtility.IsSingleHitEffect(ac.hit))
				ac.hit = null;
		}
	}

	/// <summary>
	/// 当たり判定を無視するフィールド弾かどうか
	/// </summary>
	/// <param name="ac">被弾側が持つ当たり判定情報</param>
	/// <returns>True:当たり判定無視を行った</returns>
	private bool IsIgnoreFieldBullet(AttackCollision ac){
		// The shooter and the ignorable flag come from the bullet controller if one exists,
		// otherwise from the attacker. Without either, the team id stays 0 and the flag stays
		// false.
		BulletController bCtrl = ac.bulletComponent;
		int shooterTeamId = 0;
		bool fromIgnorableFieldBullet = false;
		if (bCtrl == null)
		{
			if (ac.Attacker != null)
			{
				fromIgnorableFieldBullet = ac.FromIgnorableFieldBullet;
				shooterTeamId = ac.Attacker.TeamID;
			}
		}
		else
		{
			if (bCtrl.Shooter != null)
			{
				fromIgnorableFieldBullet = bCtrl.IsIgnorableFieldBullet();
				shooterTeamId = bCtrl.Shooter.TeamID;
			}
		}

		// 当たり判定無視できる弾であれば当たり判定は無視でいい
		if (fromIgnorableFieldBullet && InGameDefines.IsEnemyTeam(shooterTeamId))
		{
			if (true == IsDeleteFieldBullet())
			{
				// フィールド弾の当たり判定無視を返し
				return true;
			}
		}

		// フィールド弾の当たり判定無視ではないことを返し
		return false;
	}

	private bool CheckOnDamageProcess(
		UnityEngine.GameObject hitObj,
		AttackCollision ac,
		StatusData statusData,
		DamageData damageData)
	{
		bool isStopped = false;

		foreach (CharacterStatus status in GetStatusList())
		{
			if(status == null)
				continue;
			
			// The OR keeps calling every status hook even after one stops processing. For hooks
			// returning true, false, true, all three run and the result is true.
			isStopped |= !status.OnDamageProcess(hitObj, ac.Attacker, ac.hit, statusData, damageData);
		}

		return isStopped;
	}

	protected void HpRateDamage(DamageData damage)
	{
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		// A coop client that is neither host nor single player only sends the damage to the host
		// and applies nothing locally.
		if (isCoop && !Singleton<CoopManager>.I.IsHostPlayer() && !Singleton<CoopManager>.I.IsSinglePlayer())
		{
			Coop_Model_HpRateDamage packet = new Coop_Model_HpRateDamage(damage);
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			Singleton<CoopManager>.I.SendInGameEventPacketToHost(packet, true);
		}
		else
		{
			// If the HP-rate hit is no longer allowed, the damage falls back to a normal
			// DamageAction using the first hit row.
			if (CanHpRateDamageHit())
			{
				damage.IsHpRateDamage = true;
				EvaluateHpRateDamage(damage);

				if(InGameUtility.IsAdventureSkill(damage.SkillId))
				{
					Player p = damage.Attacker as Player;
					if (p != null)
					{
						if(p.IsStealth())
						{
							// Adventure-skill HP-rate hits end the attacking player's stealth.
							p.EndStealth();
						}
					}
				}

				if (isCoop)
				{
					Coop_Model_HpRateDamage packet = new Coop_Model_HpRateDamage(damage);
					packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
					// The host or solo side applies the damage first, then broadcasts it to the
					// other coop members.
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(packet, true);
				}
			}
			else
			{
				damage.SetupHitEffect();
				DamageAction(damage.Attacker, damage.GetHitData(0), damage);
			}
		}
	}

	virtual protected bool CanHpRateDamageHit()
	{
		if (Hp <= 0) return false;
		// EvaluateHpRateDamage sets this flag, so further HP-rate hits on this character are
		// refused while it stays set.
		return !stageEnemyData.isHpRateDamageHit;
	}

	virtual protected void EvaluateHpRateDamage(DamageData damage)
	{
		stageEnemyData.isHpRateDamageHit = true;
		int damageValue = damage.HpRateDamageValue;
		int extraValue = 0;
		// The clamp splits the damage into damageValue and extraValue by reference. The quest
		// event receives their sum, and both later calls receive the same split.
		ClampDamageData(damage, ref damageValue, ref extraValue);
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.QuestTypeEventController != null)
		{
			Singleton<InGameManager>.I.QuestTypeEventController.OnCharacterDamaged(this, damage, damageValue + extraValue);
		}
		AnyDamageProcess(damage, damageValue, extraValue, this);			
		ReceiveDamage(damage, damageValue, extraValue);
	}
	
	//複数の状態異常
	private void AffectMultiStatus(UnityEngine.GameObject hitObj, AttackCollision ac)
	{
		int attackId	= ac.hit.attackId;
		int orderStart	= ac.hit.orderId + 1;
		// Covers rows orderId+1 through orderId+num0. For orderId 2 and num0 3, that is rows 3, 4
		// and 5. The loop stops early at the end of the list or at a null row.
		int orderEnd	= orderStart + ac.hit.num0;

		AttackTable.Data	data	= AttackTable.Datas[attackId];
		AttackTable.HitData	backup	= ac.hit;

		if(null == data)
			return;

		for(int order = orderStart; order < orderEnd; ++order)
		{
			if(order >= data.hitDatas.Count || null == data.hitDatas[order])
				return;

			// ac.hit is swapped for each nested call and restored after the loop, so the caller's
			// remaining code (such as the single-hit check) sees the original row.
			ac.hit = data.hitDatas[order];

			BeHurt(hitObj, ac);
		}

		// 最終的に撃ったものに合わせる(というか、範囲系から固有系を撃った時のために戻すのが目的)
		ac.hit = backup;
	}

	private void CreateAreaAttack(UnityEngine.GameObject hitObj, AttackCollision ac)
	{
		// Values are stored in thousandths. num0 1500 gives a radius of 1.5, and num1 500 gives a
		// first delay of 0.5 s.
		float radius			= ac.hit.num0 / 1000.0f;
		float range				= ac.hit.num1 / 1000.0f;
		int   effectId			= ac.hit.num2;
		int   attackCount		= UnityEngine.Mathf.Max(1, ac.hit.statVal1);
		float afterAttackSec	= ac.hit.statVal2 / 1000.0f;

		int					attackId			= ac.hit.attackId;
		int					orderId				= ac.hit.orderId + 1;
		AttackTable.Data	attackData			= AttackTable.Datas[attackId];
		StageObject			attacker			= ac.Attacker;
		int					skillId				= ac.skillId;
		float				actionUpRate		= ac.attack.ActionUpRate;
		float				actionUpRateToTheEnd	= ac.attack.ActionUpRateToTheEnd;

		Vector3	tmpPosition		= this.myTransform.position;
		Vector3	tmpForward		= this.myTransform.forward;
		bool	isAroundCharacter = ac.hit.statGain == 1;

		for(int i = 0; i < attackCount; ++i)
		{
			// With num1 500, statVal2 1000 and statVal1 3, the pulses fire at 0.5, 1.5 and 2.5
			// seconds. A statVal1 of 0 still gives one pulse.
			Util.InvokeAfterSeconds(this, range + (afterAttackSec * i), () =>
			{
				// this が破棄されていた場合は、ここで処理終了(区間中に破棄された場合を想定した処理)
				if(null == Singleton<CharacterManager>.I || null == Singleton<EffectManager>.I || null == attacker || IsEnableCreateAreaAttack() == false)
					return;

				if(isAroundCharacter)
				{
					// All pulses' lambdas capture the same tmpPosition, so when statGain is 1 each
					// pulse re-centres on the character. tmpForward stays as captured at creation.
					tmpPosition	= myTransform.position;
				}

				Singleton<EffectManager>.I.Create(effectId, tmpPosition, Quaternion.identity);

				// The pulse uses the next row of the attack (orderId+1), scaled to a diameter of
				// radius*2. Its collider is disabled, so only the explicit loop below delivers
				// hits.
				AttackCollision instance = AttackCollision.CreateAttackBoxCollision(attacker, attacker.gameObject, attackData, orderId, Vector3.zero, Vector3.zero, string.Empty, 0.1f);
				instance.skillId = skillId;
				instance.attack.ActionUpRate			= actionUpRate;
				instance.attack.ActionUpRateToTheEnd	= actionUpRateToTheEnd;
				instance.transform.localScale			= UnityEngine.Vector3.one * radius * 2;
				instance.transform.position				= tmpPosition;
				instance.transform.parent				= CreateExternalTransform("AreaAttack");
				instance.collider.enabled				= false;

				List<Character> characters =  Singleton<CharacterManager>.I.GetValidCharas();

				foreach(Character chara in characters)
				{
					float	angle;
					// A 360 degree arc makes this a plain radius test around tmpPosition.
					if(false == AngleArea.IsInsideArea(chara, tmpPosition, tmpForward, radius, 360.0f, 0.0f, -1.0f, out angle))
						continue;

					// Every valid character within the radius is hit, including this one, through
					// the overload that skips the invincibility and ghost checks.
					chara.BeHurt(chara.gameObject, instance);
				}
			});
		}
	}

	/// <summary>
	/// Subclasses override this to cancel pending area attack pulses.
	/// </summary>
	virtual protected bool IsEnableCreateAreaAttack()
	{
		return true;
	}

	private bool CheckAvoidGimmick(AttackCollision ac)
	{
		// Counters are indexed by Refer.AvoidGimmickType values. Non-zero means available,
		// positive values count down by one per use, and negative values never decrease. For
		// example, 2 goes to 1 and then 0 and stops blocking, while -1 blocks every time.
		if (m_avoidGimmickCounts != null)
		{
			if (ac.Attacker == null)
			{
				// An attacker-less hit counts as a gimmick only when it is the first hit row of
				// the current stage's attack.
				AttackTable.Data data = AttackTable.Datas[Singleton<StageManager>.I.CurrentStage.data.atkId];
				// ギミックのダメージを無効化する場合は防ぐ
				if (ac.hit == data.hitDatas[0])
				{
					// Effect 38 checks index 4, other effects check index 3, and if that counter
					// is zero, index 1 is tried next.
					if (ac.hit.effect == 38)
					{
						//? 「パット」は -1
						if (m_avoidGimmickCounts[4] != 0)
						{
							if (m_avoidGimmickCounts[4] > 0)
							{
								m_avoidGimmickCounts[4]--;
							}
							return true;
						}
					}
					else
					{
						//? 「パット」は -1
						if (m_avoidGimmickCounts[3] != 0)
						{
							if (m_avoidGimmickCounts[3] > 0)
							{
								m_avoidGimmickCounts[3]--;
							}
							return true;
						}
					}
					//? 「パット」は -1
					if (m_avoidGimmickCounts[1] != 0)
					{
						if (m_avoidGimmickCounts[1] > 0)
						{
							m_avoidGimmickCounts[1] -= 1;
						}
						return true;
					}
				}
			}
			else if (ac.Attacker is PlacementObject)
			{
				PlacementObject attacker = ac.Attacker as PlacementObject;
				if (attacker.IsEnabledAvoidAttack)
				{
					// Indices 2 to 4 are scanned, but only LavaMarsh with a LavaSwamp attacker
					// consumes a counter. The other types are skipped.
					for (int i = 2; i < 5; i++)
					{
						if (m_avoidGimmickCounts[i] == 0)
						{
							continue;
						}
						Refer.AvoidGimmickType ragt = (Refer.AvoidGimmickType)i;
						switch (ragt)
						{
						case Refer.AvoidGimmickType.LavaMarsh:
							if (attacker is LavaSwamp)
							{
								if (m_avoidGimmickCounts[i] > 0)
								{
									m_avoidGimmickCounts[i]--;
								}
								return true;
							}
							break;
						}
						continue;
					}

					// If no type-specific counter applied, enemy-attack hit rows may still use the
					// general counter at index 1.
					if (IsAttackEnemyHitData(ac.hit))
					{
						if (m_avoidGimmickCounts[1] != 0)
						{
							if (m_avoidGimmickCounts[1] > 0)
							{
								m_avoidGimmickCounts[1] -= 1;
							}
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	protected void SpreadReinforcement(StageObject attacker , StatusData srcStatus){
		if (attacker == null)
		{
			return;
		}
		if (attacker != this || !attacker.EnableSpreadReinforcement)
		{
			return;
		}
		// The same StatusData instance is applied to every living non-enemy character other than
		// this one.
		List<Character> players = Singleton<CharacterManager>.I.characters.FindAll(x => x != null && !x.IsEnemy() && x != this);
		foreach (Character player in players)
		{
			if (player == null || player.IsDead())
			{
				continue;
			}
			player.Status(srcStatus);
		}
	}

	/// <summary>
	/// Mutates and returns the same instance. It removes the flinch gain when the damage is not
	/// elementally effective and leaves the status untouched for null damage.
	/// </summary>
	static private StatusData RemoveStatusGain(StatusData status, DamageData damage)
	{
		if (damage == null)
		{
			return status;
		}
		if (!damage.IsElementalEffecive())
		{
			status.RemoveFlinchGain();
		}
		return status;
	}

	virtual protected void DamageProcess(UnityEngine.GameObject hitObj, StageObject attacker, AttackTable.HitData hit, StatusData status, DamageData damage)
	{
		// The status is applied before the damage, and subclasses may reorder or extend this.
		Status(status);
		DamageAction(attacker, hit, damage);
	}

	private void DamageAction(StageObject attacker, AttackTable.HitData hit, DamageData damage)
	{
		// These values are recorded before the damage is applied, along with the player attacker's
		// ActionUpRateToTheEnd.
		prevDamageData = damage;

		Player p = attacker as Player;
		if (p != null)
		{
			prevActionUpToTheEnd = p.ActionUpRateToTheEnd;
		}
		
		if (!damage.IsAttackerAdvancedJob())
		{
			// ダメージが減らないように小数点以下は四捨五入で丸めます
			damage.DamageValue = Util.Ftoi(damage.DamageValue * (1f + damage.StatusDamageAmpRate + damage.GetLvGapDamageUpRate(this)));
		}
		int value = Damage(damage);

		if (null != attacker)
		{
			attacker.OnHitAttack(this, damage);
		}

		// The value returned by Damage, not DamageValue, drives the HP and SP drain updates.
		UpdateDrain(attacker, hit, value);
		UpdateDrainSp(attacker, hit, value);
	}

	private void SubTimeAttack(DamageData damage)
	{
		// Time penalties skip barrier, slip and attacker-less damage and apply only to
		// Player-layer characters.
		if (damage.IsBarrier)
			return;
		if (damage.IsSlipDamage)
			return;
		if (damage.Attacker == null)
			return;
		if (gameObject.layer != LayerMask.NameToLayer("Player"))
			return;



		float subValue = damage.Attacker.GetTimeAttackMinusScoreValue();

		if(subValue < 0.0f)
		{
			// Adding the negative value shortens the remaining quest time. SubTowerAttack and
			// SubRacing differ from this only in the UI call.
			Singleton<InGameManager>.I.QuestGameRestTime += subValue;
			Singleton<InGameManager>.I.InGameUI.PlayTimeAttackScoreTime(subValue, GetCenterPosition());
		}
	}

	private void SubTowerAttack(DamageData damage)
	{
		if (damage.IsBarrier)
			return;
		if (damage.IsSlipDamage)
			return;
		if (damage.Attacker == null)
			return;
		if (gameObject.layer != LayerMask.NameToLayer("Player"))
			return;



		float subValue = damage.Attacker.GetTimeAttackMinusScoreValue();

		if (subValue < 0.0f)
		{
			Singleton<InGameManager>.I.QuestGameRestTime += subValue;
			Singleton<InGameManager>.I.InGameUI.PlayTowerAttackScoreTime(subValue, GetCenterPosition());
		}
	}

	private void SubRacing(DamageData damage)
	{
		if (damage.IsBarrier)
			return;
		if (damage.IsSlipDamage)
			return;
		if (damage.Attacker == null)
			return;
		if (gameObject.layer != LayerMask.NameToLayer("Player"))
			return;



		float subValue = damage.Attacker.GetTimeAttackMinusScoreValue();

		if (subValue < 0.0f)
		{
			Singleton<InGameManager>.I.QuestGameRestTime += subValue;
			Singleton<InGameManager>.I.InGameUI.PlayRacingScoreTime(subValue, GetCenterPosition());
		}
	}

	protected void OnEnterJustDodge(UnityEngine.Collider collider)
	{
		AttackCollision ac = collider.gameObject.GetComponent<AttackCollision>();
		OnEnterJustDodge(ac);
	}

	protected void OnEnterJustDodge(AttackCollision ac)
	{
		if (null == ac) return;
		// A limit of zero or less disables just dodge for this character.
		if (0.0f >= justTouchAttackLimit) return;
		if (IsDead()) return;

		// Invincible actions block just dodge unless IsDuringBackStep is true.
		if (IsDuringInvincibleAction() && !IsDuringBackStep()) return;

		if (!IsValidAttackCollision(ac)) return;

		// Heals, buffs, recoveries, SP effects and burst gauge heals cannot trigger a dodge.
		if (IsHealAttackCollision(ac.hit.effect)) return;
		if (IsReinforcementAttackCollision(ac.hit.effect, ac.hit.value)) return;
		if (IsStatusRecoveryAttackCollision(ac.hit.effect)) return;

		if (IsSpHealAttackCollision(ac.hit.effect)) return;
		if (IsSpDamageAttackCollision(ac)) return;
		if (IsBurstGaugeHealAttackCollision(ac.hit.effect)) return;

		// A running just-touch timer prevents retriggering until it expires.
		if (0.0f < JustTouchAttackTime) return;

		bool isCalc = false;
		// Only character attackers qualify. Bullets must be moving and inside their valid just
		// window, while collisions without a bullet always qualify.
		if (ac.Attacker is Character)
		{
			BulletController bulletCtrl = ac.gameObject.GetComponent<BulletController>();

			if (null == bulletCtrl)
			{
				isCalc = true;
			}
			else if (bulletCtrl.IsMoving && bulletCtrl.IsValidJustTime())
			{
				isCalc = true;
			}
		}

		if (isCalc)
		{
			this.SetJustTouchTime(false);
			// The timer is set to the full limit, and the attack-up flash runs for that same
			// duration.
			JustTouchAttackTime = justTouchAttackLimit;

			// 攻撃回避に成功したので無敵フラッシュを行う
			SetupAttackUpFlash(JustTouchAttackTime);

			Singleton<SoundManager>.I.PlaySplitSE(SoundManager.DirectActionSe.se_as_00070004_1);

			EffectController ec = Singleton<EffectManager>.I.Create(EffectManager.Effect.JustDodge, myTransform);
			if (ec != null)
			{
				ec.Parent = myTransform;
			}
			Singleton<InGameManager>.I.InGameUI.RequestJustTouchMark(statusTransform);
		}
	}

	private void ApplySpDamageDependsOnHpDamage(StageObject attacker, AttackTable.HitData hit, int hpDamage)
	{
		SpDamageData data = CreateSpDamageDataDependsOnHpDamage(attacker, hit, hpDamage);
		if (data != null)
		{
			SpDamageStandAlone(data);
		}
	}

	private SpDamageData CreateSpDamageDataDependsOnHpDamage(StageObject attacker, AttackTable.HitData hit, int hpDamage)
	{
		if (hit == null)
		{
			return null;
		}

		int value = 0;
		Refer.Status effect = (Refer.Status)hit.effect;
		switch (effect)
		{
		case Refer.Status.SpDmgProportionalToHpDmg:
			// Only this effect yields SP damage, and any positive HP damage yields at least 1. All
			// other cases return null, so ApplySpDamageDependsOnHpDamage does nothing.
			if (hpDamage > 0)
			{
				value = Mathf.Max(1, SpDamageData.CalculateDamageValueProportionalToHpDamage(hit, hpDamage));
			}
			break;
		}

		if (value == 0)
		{
			return null;
		}

		SpDamageData data = new SpDamageData(value, true, (Refer.AttackTarget)hit.target, new Vector3());
		// The SP damage is flagged to be aggregated with the HP damage and tagged with the
		// attacker's team id.
		data.AggregateInHpDamage = true;
		data.AttackerTeamId = DamageData.GetAttackerTeamId(attacker);

		return data;
	}
}
