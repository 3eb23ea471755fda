/*
 * Drives the player character's reactions during play: win, stand-up, spa, carry-leave and emotion
 * motions, and the damage pipeline with shield, just guard, counter, guard roll and damage cut.
 * Damage goes through Damage, which can end the hit early or edit the DamageData before
 * base.Damage runs. The base class then calls back into the CalculateDamage,
 * CalculateElementDamage, AdjustDamageValue and OnDamageReaction overrides here.
 * CalculateShieldDamage and SuccessJustGurd share the shield fields (ShieldValue, m_shieldType,
 * m_shieldLevel, m_justGurdCout), which also feed SP, HP and burst gauge recovery after a guard.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public partial class Player : Character
{
	/// <summary>
	/// Picks the spa loop clip for the current weapon subtype and job style, then cross-fades to
	/// it. Nothing plays if the unit or its card is missing.
	/// </summary>
	public void PlayMotionSpaLoop()
	{
		if (unit == null) return;
		if (unit.Card == null) return;
		currentAnimationName = unit.Card.GetSpaLoopMotion(CurrentWeaponSubType, jobStyleScene);
		Motion.CrossFade(animation, currentAnimationName);
	}

	/// <summary>
	/// Unlike the cross-fade motions, this goes through PlayActionPath with the action name for the
	/// card's own weapon subtype, not CurrentWeaponSubType.
	/// </summary>
	public override void PlayMotionWin()
	{
		if (unit == null) return;
		if (unit.Card == null) return;
		PlayActionPath(unit.GetWinActionName(unit.Card.WeaponSubType, jobStyleScene));
	}

	/// <summary>
	/// onComplete is handed to PlayActionPath, so it is never called when the unit or card is null
	/// and the method returns early.
	/// </summary>
	public void PlayMotionSwing(System.Action onComplete)
	{
		if (unit == null) return;
		if (unit.Card == null) return;
		PlayActionPath(
			unit.GetSwingActionName(CurrentWeaponSubType, jobStyleScene)
			, Character.ActingActionMode.Normal
			, false
			, onComplete);
	}

	/// <summary>
	/// Only raises IsEndWinMotion when the stage manager exists and its current state is the
	/// stage-clear state; in any other state the call does nothing.
	/// </summary>
	public void EndWinMotion()
	{
		if (false == Singleton<StageManager>.IsValid())
		{
			return;
		}

		StageManagerStateStageClear state = Singleton<StageManager>.I.StateContext.CurrentState as StageManagerStateStageClear;
		if (state == null)
		{
			return;
		}

		state.IsEndWinMotion = true;
	}

	public override void PlayMotionStandUp()
	{
		if (unit == null) return;
		if (unit.Card == null) return;
		// The wake clip comes from unit.GetWakeMotion, while the spa and carry-leave clips come
		// from unit.Card.
		currentAnimationName = unit.GetWakeMotion(CurrentWeaponSubType, jobStyleScene);
		Motion.CrossFade(animation, currentAnimationName);
	}

	public void PlayMotionCarryLeave()
	{
		if (unit == null) return;
		if (unit.Card == null) return;
		currentAnimationName = unit.Card.GetCarryLeaveMotion(CurrentWeaponSubType, jobStyleScene);
		Motion.CrossFade(animation, currentAnimationName);
	}

	/// <summary>
	/// Returns the started action so the caller can track or cancel it; the action is played as
	/// cancelable.
	/// </summary>
	public CharacterStateAction PlayEmotion(Refer.EmotionType emotionType, bool isVoice = true)
	{
		string name = string.Empty;

		// Any carry state is removed before the emotion starts, so the emotion clip never plays
		// while carrying.
		if ( isCarrying() )
		{
			RemoveCarrying();
		}

		// 姫様だっこ状態だと未定義モーションになるでごじゃるからはがしとくでごじゃるーギラガギラガ
		if (IsCarryingStyleChange())
		{
			RemoveCarryingStyleChange();
		}

		// The log name defaults to the unit name. In co-op it is replaced by the player name of
		// the client in this slot, but only when the slot number is in range and the slot entry
		// and its client info are set.
		if (unit != null) 
		{
			name = unit.Name;

			if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && PlayerSlotNo != -1 && Singleton<CoopManager>.I.SlotList.Length > PlayerSlotNo && Singleton<CoopManager>.I.SlotList[PlayerSlotNo] != null)
			{
				CoopManager.ClientInfo client = Singleton<CoopManager>.I.SlotList[PlayerSlotNo].clientInfo;
				if (client != null)
				{
					name = client.userName;
				}
			}
		}

		if (isVoice) 
		{
			PlayEmotionVoice(emotionType);
		}

		if (Singleton<InGameManager>.IsValid())
		{
			Singleton<InGameManager>.I.AddEmotionLog(name, emotionType);
		}

		// unit is used here without the null check above.
		string actionName = unit.GetEmotionActionName((int)emotionType, CurrentWeaponSubType, jobStyleScene);
		CharacterStateAction act = PlayActionPath(actionName, Character.ActingActionMode.IsCancelable);
		return act;
	}

	/// <summary>
	/// Maps emotions to voices: Banzai and HighFive play Happy, Bowing and Handwaving play Greet1,
	/// Distress and Dogeza play Sad. Any other emotion plays no voice.
	/// </summary>
	private void PlayEmotionVoice(Refer.EmotionType emotionType)
	{
		switch (emotionType)
		{
		case Refer.EmotionType.Banzai:
			PlayVoice(SoundManager.VoiceType.Happy);
			break;
		case Refer.EmotionType.Bowing:
			PlayVoice(SoundManager.VoiceType.Greet1);
			break;
		case Refer.EmotionType.Distress:
			PlayVoice(SoundManager.VoiceType.Sad);
			break;
		case Refer.EmotionType.Dogeza:
			PlayVoice(SoundManager.VoiceType.Sad);
			break;
		case Refer.EmotionType.Handwaving:
			PlayVoice(SoundManager.VoiceType.Greet1);
			break;
		case Refer.EmotionType.HighFive:
			PlayVoice(SoundManager.VoiceType.Happy);
			break;
		}
	}

	/// <summary>
	/// With no current state the player cannot die. Enemy-side players defer to the base rule.
	/// </summary>
	protected override bool CurrentStateCanDie()
	{
		if (StateContext.CurrentState == null) return false;
		if (IsEnemy()) return base.CurrentStateCanDie();

		int stateId = StateContext.CurrentState.GetID();
		// A MoveOutside state may veto death through CanDie. After that the general CharacterState
		// flag can veto it too.
		if (stateId == (int)StateID.MoveOutside)
		{
			PlayerStateMoveOutside state = StateContext.CurrentState as PlayerStateMoveOutside;
			if (false == state.CanDie())
			{
				return false;
			}
		}

		CharacterState characterState = StateContext.CurrentState as CharacterState;
		if (characterState != null && !characterState.IsEnableDie())
		{
			return false;
		}

		// Death is also held off during KnockBack, DamageBlast, PsychokinesisKnockBack and
		// Valkyrie, and then the base rule must agree.
		return stateId != (int)StateID.KnockBack &&
				stateId != (int)StateID.DamageBlast &&
				stateId != (int)StateID.PsychokinesisKnockBack &&
				stateId != (int)StateID.Valkyrie &&
				base.CurrentStateCanDie();
	}

	/// <summary>
	/// Extra super armor sources are only checked when the base says no. These are an active
	/// shield, any special action reporting super armor, or the rays-field knockback check.
	/// </summary>
	protected override bool IsDuringSuperArmorAction()
	{
		bool result = base.IsDuringSuperArmorAction();
		if (!result)
		{
			// シールドは発動中のみスーパーアーマー.
			if (IsShieldActive())
			{
				result = true;
			}

			// 追加されたアクションスキルかどうかを確認.
			if (specialActions != null)
			{
				for (int i = 0; i < specialActions.Count; i++)
				{
					if (specialActions[i].IsDuringSuperArmor())
					{
						result = true;
						break;
					}
				}
			}

			if (IsInvalidKnockBackInRaysField())
			{
				result = true;
			}
			// ﾊﾟｲﾙﾊﾝﾏー　ﾁｬｰｼﾞｱﾀｯｸのｽｰﾊﾟｰｱｰﾏｰ
			if( result == false )
			{
				if(  unit != null && unit.Card != null && unit.Card.weaponClass == 10 )
				{   
					// PC
					UserController userController = controller as UserController;
					if( userController != null && userController.IsCharge() )
					{
						result = true;
					}
			
				}
			}
		}

		return result;
	}

	/// <summary>
	/// A back step is an Action state whose skill id is not -1, exists in ActionSkillTable with
	/// non-null data, is allowed by CanSpecialAttack(BackStep) and equals the back-step skill id.
	/// Any other case returns false.
	/// </summary>
	protected override bool IsDuringBackStep()
	{
		if ((StateID)StateContext.CurrentState.GetID() == StateID.Action)
		{
			CharacterStateAction state = StateContext.CurrentState as CharacterStateAction;
			if (-1 != state.SkillId)
			{
				if (false == ActionSkillTable.Datas.ContainsKey(state.SkillId))
				{
					return false;
				}

				ActionSkillTable.Data skillData = ActionSkillTable.Datas[state.SkillId];
				if (skillData == null)
				{
					return false;
				}

				if ( !CanSpecialAttack(Refer.SpecialActionType.BackStep) )
				{
					return false;
				}
				return state.SkillId == GetSpecialAttackSkillIdFromType(Refer.SpecialActionType.BackStep);
			}
		}

		return false;
	}

	/// <summary>
	/// The order matters. Returning or appearing players take 0. Absolute damage skips every player
	/// rule. A running counter window eats the hit. IsNoDamage blocks all but destruct hits. Then
	/// the shield and the random guard edit the data, and special actions may replace it before
	/// base.Damage.
	/// </summary>
	public override int Damage(DamageData damage)
	{
		if (IsReturning || IsAppearing)
		{
			return 0;
		}

		if (damage.IsAbsoluteDamage)
		{
			return base.Damage(damage);
		}

		// The current shield value is copied into the hit first. CalculateShieldDamage overwrites
		// it when the guarding player's shield is used.
		damage.ShieldValue = (int)this.ShieldValue;

		// カウンター中ならカウンター反撃発動
		if ((0f < this.counterTime) && (damage.Attacker != null) && (damage.Attacker as Character) != null)
		{
			this.SetTargetObject(damage.Attacker);
			this.CounterAttack();
			this.counterTime = 0;
			return 0;
 		}
		
		if (IsNoDamage && !damage.IsDestruct)
		{
			return 0;
		}

		// Slip damage never touches the shield. The just-guard flag is only honoured when the
		// guarding player is in its judging window and the attacker is a Character.
		if (!damage.IsSlipDamage && IsShieldActive() )
		{
			damage.GuardStgObjId = GetGuardPlayerStageObjectId();
			Player guardPlayer = GetGuardPlayer(damage);

			CalculateShieldDamage(guardPlayer, damage, guardPlayer.isJustGurdJudging && damage.Attacker is Character);
		}

		if (hasGuard)
		{
			// Random.Range with float bounds returns a value from 0 to 1. With guardRate 0.3
			// roughly three hits in ten are fully guarded, with damage and element damage zeroed.
			float isGuard = UnityEngine.Random.Range(0, 1f);
			if (isGuard < guardRate)
			{
				damage.IsGuard = true;
				damage.DamageValue = 0;
				damage.ElementDamageValue = 0;
			}
		}

		// Each special action sees the damage as left by the one before it. A null return keeps
		// the current data.
		for (int i = 0; i < specialActions.Count; i++)
		{
			DamageData changedData = specialActions[i].OnDamaged(damage);
			if (changedData != null)
			{
				damage = changedData;
			}
		}

		return base.Damage(damage);
	}

	/// <summary>
	/// Fills the shield fields of the hit: the damage the shield absorbs, whether the shield
	/// counts, its level, and the shield value left over or whether it broke.
	/// </summary>
	protected void CalculateShieldDamage(Player guardPlayer, DamageData damage, bool isJustGuard)
	{
		// IsShield is cleared before the two damage calculations, so their shield cut branches are
		// skipped and ShieldTotalDamage holds the uncut damage the shield has to absorb.
		damage.IsShield = false;
		int counterDamage = CalculateDamage(damage);
		int counterElementDamage = 0;
		if (guardPlayer.IsEnableElementCutShield())
		{
			counterElementDamage = CalculateElementDamage(damage);
		}
		int counterTotalDamage = counterDamage + counterElementDamage;
		damage.ShieldTotalDamage = counterTotalDamage; 
		damage.IsShield = true;

        // The guarding player's own shield pays only if no other player's shield guard is active,
        // or that guard is the lancer type, or it is this player's own shield.
        bool isOwnerShield = true;
        if (shieldGuardData.IsShieldGuardActive() 
            && shieldGuardData.GetShieldGuardPlayer().GetShieldType() != Player.ShieldType.ADV_LANCER_GUARD 
            && shieldGuardData.IsOwnerShield() == false)
        {
            isOwnerShield = false;
        }

		// 敵をガードしていた場合
		if (!this.IsMatchedRerationShip(guardPlayer, Relationship.Type.Friend))
		{
            isOwnerShield = false;
			damage.IsShield = false;
		}

		damage.ShieldLevel = guardPlayer.GetShieldLevel();

		// A just guard zeroes both damage parts, marks the hit as ignored and reports the shield
		// as full. Shield value is only spent on the non-just branch.
		if (isJustGuard)
		{
			damage.IsJustGurd = true;
			damage.DamageValue = 0;
			damage.ElementDamageValue = 0;
			damage.IsIgnoreDamage = true;
			damage.ShieldValue = (int)guardPlayer.ShieldValueMax;
		}
		else if (isOwnerShield)
		{
            //guardplayerのシールド値を参照する
			damage.ShieldValue = Mathf.Clamp((int)guardPlayer.ShieldValue - counterTotalDamage, 0, (int)guardPlayer.ShieldValueMax);

			if (damage.ShieldValue <= 0)
			{
				damage.IsShieldBreak = true;
			}
		}


	}

	/// <summary>
	/// Force knockdown applies only to hits that carry the force-knockdown flag and were not
	/// guarded, parried, barriered or shielded. It also needs a skill to be playing and no revenge
	/// attack or dangerous-attack block; the player is then blasted with a zero vector.
	/// </summary>
	protected override void OnForceKnockDownDamageReaction(DamageData damage)
	{
		//ガード成功、もしくは大技のときは何もしない
		if (damage.IsJustGurd || damage.IsGuard || damage.IsBarrier || damage.IsParry || !damage.IsForceDamageEnemyKnockDownAttack || damage.IsShield)
		{
			return;
		}
		//スキル発動＋一部チャージ中はこない
		if (IsSkillPlaying == false)
		{
			return;
		}
		if( IsActiveRevengeAttack() )
		{
			return;
		}
		if( IsBlockDangerousAttack() )
		{
			return;
		}
		DamageBlast(Vector3.zero);
	}

	/// <summary>
	/// Reacts to a just guard: shows feedback, may strike back, and grants recovery.
	/// </summary>
	private void SuccessJustGurd(DamageData damage)
	{
		// ジャストガードエフェクト表示
		CachedObject cache = Singleton<CachedObjectManager>.I.BorrowObject(Resources.Load("Common/Prefabs/JustGuardFont") as GameObject);
		GameObject go = cache.gameObject;
		go.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;
		Vector3 fontPosition = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(myTransform.position));
		fontPosition.z = -0.05f;
		go.transform.position = fontPosition;

		// Any earlier just-guard effect is destroyed first, so only one stays attached to the
		// player.
		DeleteJustGurdEffect();
		m_JustGurdEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.JustGurd, myTransform);
		m_JustGurdEffect.Parent = myTransform;
		m_JustGurdEffect.LocalPosition = Vector3.zero;
		m_JustGurdEffect.isDependRotation = false;
		Singleton<SoundManager>.I.PlaySE(SoundManager.SE.just_guard.ToString());

        int justGuardSkillId = GetSpecialAttackSkillIdFromType(Refer.SpecialActionType.JustGuard);
        // The strike back uses the first attack id of the just-guard skill.
        int justGuardAttackId = ActionSkillTable.Datas[justGuardSkillId].attackIds[0];
        // The strike back runs only on the original or standalone side. It needs a melee,
        // non-projectile hit from a Character attacker in hit mode. The collision is marked to
        // ignore damage and cut SP gain.
        if (IsOriginal || IsStandalone)
        {
            if (damage.IsProjectileWeapon == false && damage.Attacker != null && damage.IsLongRange == false)
            {
                Character attacker = damage.Attacker as Character;
                if (attacker != null && attacker.IsHitMode() && AttackTable.Datas.ContainsKey(justGuardAttackId))
                {
                    AttackTable.Data attackData = AttackTable.Datas[justGuardAttackId];
                    var attackCollision = AttackCollision.CreateAttackBoxCollision((StageObject)this, gameObject, attackData, 0, Vector3.zero, Vector3.zero);
                    attackCollision.skillId = justGuardSkillId;
                    attackCollision.isForcedCutSpAdd = true;
                    attackCollision.attack.IsIgnoreDamage = true;
                    attacker.BeHurt(gameObject, attackCollision);
                }
            }
        }

		// Skill readiness is sampled before SP is added, so the ready effect plays only when this
		// guard makes a skill usable.
		bool useable = CanUseSkill();

		// SP回復呼び出し
		SpHealByGuard(Refer.SpecialActionType.JustGuard, false);
		// 執心更新呼び出し.
		UpdatePunicon(true);

		if (!useable && CanUseSkill())
		{
			PlayCanUseSkillEffect();
		}

		// HP回復呼び出し.
		HealByGuard(Refer.SpecialActionType.JustGuard);

		// バーストゲージ回復.
		BurstGaugeHealByGuard(damage.IsJustGurd);

		//エリアエフェクト回復
		SpecialActionAreaEffect(Refer.SpecialActionType.JustGuard, false);
		// The area effect is recreated only when the special action area effect is enabled and has
		// a listener; the old one is destroyed first.
		if (hasSpecialActionAreaEffect && OnSpecialActionAreaEffect != null)
		{
			DeleteJustGuardAreaEffect();
			m_JustGuardAreaEffect = Singleton<EffectManager>.I.Create((int)EffectManager.InGameEffect.JustGuardAreaEffect, myTransform);
			if (m_JustGuardAreaEffect != null)
			{
				m_JustGuardAreaEffect.Parent = myTransform;
				m_JustGuardAreaEffect.LocalScale = Vector3.one;
				m_JustGuardAreaEffect.isDependScale = false;
				m_JustGuardAreaEffect.isDependRotation = false;
			}
		}
		foreach (CharacterStatus s in GetStatusList())
		{
			if (s == null)
				continue;

			s.OnSuccessJustGurd();
		}


		// A lancer-type shield at level 0 counts just guards. When the count reaches
		// m_needJustGurdCountForLvUp the shield moves to level 1.
		if (ShieldType.ADV_LANCER_GUARD == m_shieldType && 0 == m_shieldLevel)
		{
			m_justGurdCout++;
			if (m_justGurdCout >= m_needJustGurdCountForLvUp)
			{
				ChangeShieldLevel(1);
			}
		}
	}

	/// <summary>
	/// HP recovery rate comes from the just-guard or parry rate; other types get 0 and nothing
	/// happens.
	/// </summary>
	public void HealByGuard(Refer.SpecialActionType type)
	{
		float recoverRate = 0;
		if (type == Refer.SpecialActionType.JustGuard)
		{
			recoverRate = justGuardHpRecoverRate;
		}
		else if (type == Refer.SpecialActionType.Parry)
		{
			recoverRate = parryHpRecoverRate;
		}

		if (0f < recoverRate)
		{
			// Example: MaxHp 2000 and rate 0.05 give a base of 100.
			int healValue = Util.Ftoi(MaxHp * recoverRate);

			// 回復効果アップ
			int realHealValue = EvaluateHeal(healValue, false, false, false, true, null, null);

			if (0 < healValue)
			{
				// 回復
				int drawValue = healValue;

				// リーダースキルによる回復アップ
				InGameLeaderSkill leader = GetValidLeaderSkill();
				if (leader != null)
				{
					// The leader skill adds a share of the base value to the shown number only.
					drawValue += Util.Ftoi(healValue * leader.GetHealUpRate(EquipWeapon.type, unit.Card.TribeTypes));
				}

				CharacterStatusDebuffHealEnhanceBlock block = GetStatus(Refer.Status.DebuffHealEnhanceBlock) as CharacterStatusDebuffHealEnhanceBlock;
				if (block != null)
				{
					if (block.BlockableHeal())
					{
						return;
					}
				}
				//回復系統は最後に回復
				//ジャスガ、パリィフィーバー
				if (handicapParam != null && handicapParam.IsHandicapNotHpRecover)
				{
				}
				else if (handicapParam != null && handicapParam.ReverseHeal != null)
				{
					StartCoroutine(DrawHpFontLater(realHealValue, 0.2f));
				}
				else if (handicapParam != null && handicapParam.GetHpGainDownRate > 0f)
				{
					CharacterStatusHealUp healUpStatus = GetStatus(Refer.Status.HealUp) as CharacterStatusHealUp;
					float healRate = 0f;
					if (healUpStatus != null)
					{
						healRate = healUpStatus.GetRate();
					}
					// The factor never goes above 1: a heal-up rate above the handicap rate is
					// ignored. Example: drawValue 100, heal-up 0.1, handicap 0.3 gives 100 × 0.8 =
					// 80. The shown value is then raised to at least 1.
					drawValue = Util.Ftoi(drawValue * (1f + Mathf.Min(0f, healRate - handicapParam.GetHpGainDownRate)));
					drawValue = Mathf.Max(1, drawValue);
					StartCoroutine(DrawHpFontLater(drawValue, 0.2f));
				}
				else
				{
					StartCoroutine(DrawHpFontLater(drawValue, 0.2f));
				}
			}
		}
	}

	/// <summary>
	/// ジャストガード時にSP回復を
	/// </summary>
	/// <param name="type">回復タイプ</param>
	public void SpHealByGuard(Refer.SpecialActionType type, bool isChaging)
	{
		// ガード系から発動するものは固有値＋スキル回復量＋スキル成功率
		int val = 0;
		if (type == Refer.SpecialActionType.JustGuard)
		{
			val += Util.Ftoi((int)MaxSp * Singleton<GlobalDataManager>.I.m_Player.info.justGurdSprRatio) + Util.Ftoi(shieldSPRUpValue + m_addJustGuardSPRUpValue);
			if (0 < justGuardSpRecoverRate)
			{
				val += Util.Ftoi((int)MaxSp * justGuardSpRecoverRate);
			}
		}
		else if (type == Refer.SpecialActionType.Parry)
		{
			val += Util.Ftoi((int)this.MaxSp * Singleton<GlobalDataManager>.I.m_Player.info.parrySprRatio);
			if (0 < parrySpRecoverRate)
			{
				val += Util.Ftoi((int)MaxSp * parrySpRecoverRate);
			}
		}

        // The special-action SP bonus for this type is added for every type, including types with
        // no ratio of their own.
        val += GetSpecialActionSPRUpValue((int)type);
		AddSpProcess(val, isChaging);
	}

	/// <summary>
	/// Nothing happens without a gauge controller or while it refuses updates. Just guards only pay
	/// for the lancer-type shield. Normal guards pay for the sword and lancer shield types, using
	/// m_shieldBurstUpValue.
	/// </summary>
	public void BurstGaugeHealByGuard(bool isJustGuard)
	{
		if (burstSkillGaugeController == null || burstSkillGaugeController.IsEnableUpdateGaugeVal == false)
		{
			return;
		}

		float value = 0f;
		// JustGuardの回復。現状はランサーセカンドのみ.
		if (isJustGuard)
		{
			if (m_shieldType != ShieldType.ADV_LANCER_GUARD)
			{
				return;
			}
			value = m_justGuardBurstUpValue;
		}
		// 通常ガードの回復
		else
		{
			// 現状はアデルシールドと直剣課金シールドで、直剣課金シールドは固定で0が入っている。
			// 項目が埋まっていない場合は何もしない処理で進んでいく。
			if (m_shieldType != ShieldType.SWORD_GUARD && m_shieldType != ShieldType.ADV_LANCER_GUARD)
			{
				return;
			}
			value = m_shieldBurstUpValue;
		}

		// The gain is scaled by the controller's add rate for this player and then converted to an
		// int.
		burstSkillGaugeController.AddGaugeVal(Util.Ftoi(value * burstSkillGaugeController.GetAddGaugeRate(this)));
	}

	/// <summary>
	/// Coroutine that shows the heal number after the given delay in seconds.
	/// </summary>
	IEnumerator DrawHpFontLater(int recoverVal, float wait)
	{
		yield return new WaitForSeconds(wait);
		DrawHealText(recoverVal);
	}

	/// <summary>
	/// The old effect is destroyed first, so repeated calls keep one catch-guard effect attached to
	/// the player.
	/// </summary>
	public void CreateChatchGuardEffect()
	{
		DeleteChatchGuardEffect();
		m_ChatchGurdEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.CatchGuard, myTransform);
		m_ChatchGurdEffect.Parent = myTransform;
		m_ChatchGurdEffect.LocalPosition = Vector3.zero;
		m_ChatchGurdEffect.isDependRotation = false;

	}

	private void DeleteChatchGuardEffect()
	{
		if (m_ChatchGurdEffect != null)
		{
			Singleton<EffectManager>.I.Destroy(m_ChatchGurdEffect, true);
			m_ChatchGurdEffect = null;
		}
	}

	/// <summary>
	/// Applies a shield-level buff taken from the just-guard attack's hit data. It uses entry 12
	/// for the lancer-type shield at level 1 and entry 1 otherwise. The status is registered in the
	/// status list after it is set.
	/// </summary>
	private void SetShieldLevelBuff()
	{
		int index = 1;
		if (ShieldType.ADV_LANCER_GUARD == m_shieldType && 1 == m_shieldLevel)
		{
			index = 12;
		}

		int justGuardSkillId = GetSpecialAttackSkillIdFromType(Refer.SpecialActionType.JustGuard);
		int justGuardAttackId = ActionSkillTable.Datas[justGuardSkillId].attackIds[0];
		var status = this.SetStatus<CharacterStatusShieldLevelBuff>(AttackTable.Datas[justGuardAttackId].hitDatas[index]);
		this.SetStatusList(status);

	}

	private void DeleteJustGurdEffect()
	{
		if (m_JustGurdEffect != null)
		{
			Singleton<EffectManager>.I.Destroy(m_JustGurdEffect, true);
			m_JustGurdEffect = null;
		}

	}

	private void DeleteJustGuardAreaEffect()
	{
		if (m_JustGuardAreaEffect != null)
		{
			Singleton<EffectManager>.I.Destroy(m_JustGuardAreaEffect, true);
			m_JustGuardAreaEffect = null;
		}
	}

	/// <summary>
	/// The field reference is kept after its effect is destroyed.
	/// </summary>
	private void DeleteRivivalField()
	{
		if (revivalField != null)
		{
			revivalField.DestoryEffect();
		}
	}

	public void DeleteChangeSkillEffect()
	{
		if (m_ChangeSkillEffect != null)
		{
			Singleton<EffectManager>.I.Destroy(m_ChangeSkillEffect, true);
			m_ChangeSkillEffect = null;
		}

	}

	/// <summary>
	/// Attacks from non-Player attackers use the base rule. A Player's attack counts as a puppet
	/// attack only when the attacker is a puppet and neither side is an enemy puppet.
	/// </summary>
	protected override bool IsAttackPuppet(AttackCollision ac)
	{
		Player pl = ac.Attacker as Player;

		//雑魚虚像の攻撃も人形とする仕様になるらしく、
		//敵対人形は、敵対人形出ない対象かつ、敵対人形の攻撃を有効とする感じに
		if (null == pl)
		{
			return base.IsAttackPuppet(ac);
		}

		bool res = pl.IsPuppet && !IsEnemyPuppet && !pl.IsEnemyPuppet;
		// Support hits never count as puppet attacks: heal, reinforcement, status recovery, SP
		// heal, multi-status and burst gauge heal.
		return
		(
			(false == IsHealAttackCollision(ac.hit.effect))
			&& (false == IsReinforcementAttackCollision(ac.hit.effect, ac.hit.value))
			&& (false == IsStatusRecoveryAttackCollision(ac.hit.effect))
			&& (false == IsSpHealAttackCollision(ac.hit.effect))
			&& (false == IsMultiStatusAffectAttackCollision(ac.hit.effect))
			&& (false == IsBurstGaugeHealAttackCollision(ac.hit.effect))
			&& res
		);
	}

	/// <summary>
	/// Decides whether a hit can land at all; false drops it before any damage maths. Puppets,
	/// players with no state, and returning or appearing players are never hit.
	/// </summary>
	protected override bool IsDamageableState(GameObject hitObj, AttackCollision ac)
	{
		if (IsPuppet)
		{
			return false;
		}

		if (StateContext == null)
		{
			return false;
		}

		if (StateContext.CurrentState == null)
		{
			return false;
		}

		if (IsReturning || IsAppearing)
		{
			return false;
		}

		// These state rules apply only to non-enemy players. Rolling dodges unless the attack hits
		// rolling players. Capsule isolation dodges everything. Blast and upper reactions take
		// only REVENGE_INVALID hits. A state with damage disabled dodges all.
		if (!IsEnemy())
		{
			StateID state = (StateID)StateContext.CurrentState.GetID();
			switch (state)
			{
				case StateID.Rolling:
					if (ac != null && ac.IsHitRolling())
					{
						// ﾛｰﾘﾝｸﾞ無敵状態を得ると致命傷を避けられないだろとのご意見がありましたが、仕様です.
					}
					else
					{
						// ﾛｰﾘﾝｸﾞアクション中はﾀﾞﾒｰｼﾞを受けない.
						return false;
					}
					break;
				case StateID.InCapsule:
					//隔離状態はダメージを受け付けない
					return false;
				case StateID.DamageBlast:
				case StateID.DamageUpper:
					if (ac.hit.effect != (int)AttackTable.Type.REVENGE_INVALID)
					{
						return false;
					}
					break;
			}

			CharacterState characterState = StateContext.CurrentState as CharacterState;
			if (characterState != null && !characterState.IsEnableDamage())
			{
				return false;
			}

		}

		if (null != ac.Attacker)
		{
			PlacementObject pobj = ac.Attacker as PlacementObject;
			if (null != pobj)
			{
				// Placed objects can spare flying players and same-team players.
				if (pobj.IsDisableFlying() && IsFlying())
				{	// 飛行状態がダメになる攻撃
					return false;
				}

				if (pobj.IsDisableFriendlyFire() && ac.Attacker.TeamID == this.TeamID)
				{	// 味方の設置オブジェクトのダメージが無効.
					return false;
				}
			}
		}

		// valkyrieAttack marks hits that get through skill and passive invincibility. These are
		// PLAYER_MODE_TARGET hits, and enemy-type or gimmick-ignoring hits when the
		// dangerous-attack block is off. It is only set for players with no stage enemy data.
		bool valkyrieAttack = false;
		if (this.stageEnemyData == null && ac != null)
		{
			if (ac.hit != null && ac.hit.effect == (int)AttackTable.Type.PLAYER_MODE_TARGET)
			{
				valkyrieAttack = true;
			}

			if ( ac.GetEnemyAttackType() != AttackCollision.EnemyAttackType.None || ac.IsIgnoreInvincibleActionGimmick() )
			{
				if (IsBlockDangerousAttack() == false)
				{
					valkyrieAttack = true;
				}
			}
		}

		//消防ﾌﾞｯｼｭの硬直中は無敵化・カードスキルもジャンプ中の硬直中は無敵化
		CharacterStateAction charaAction = StateContext.CurrentState as CharacterStateAction;
		if (charaAction != null)
		{
			// An action with IsNoDamage dodges the hit unless it is a rolling action and the
			// attack hits rolling players.
			if (charaAction.IsNoDamage)
			{
				if (charaAction.IsRolling && ac != null && ac.IsHitRolling())
				{
					//ﾛｰﾘﾝｸﾞ無敵を得るとﾀﾞﾒｰｼﾞを受けない
				}
				else
				{
					return false;
				}
			}
			if (stageEnemyData == null)
			{
				// During action skills or IsIgnoreEnemyAttack, the hit lands when damage is
				// allowed while the skill plays. Otherwise it needs valkyrieAttack, a force-damage
				// status, or a running counter window.
				if (IsActionSkill(charaAction.SkillId) || IsIgnoreEnemyAttack)
				{
					if (IsDamagePlayingSkill())
					{
						return true;
					}

					foreach (CharacterStatus status in GetStatusList())
					{
						if (status != null && status.IsForceDamageInSkill())
						{
							valkyrieAttack = true;
							break;
						}
					}

					if (!valkyrieAttack)
					{
						if( 0 >= counterTime )
						{	// カウンター中はカウンターからのコンボ以外はダメージを受ける.
							return false;
						}
					}
				}
				else if (!valkyrieAttack && IsChangingChanger())
				{
					// 交代直後はダメージを受けない.
					return false;
				}
			}
		}

		// The invincible dash passive stops only hits that are not valkyrieAttack.
		if (!valkyrieAttack)
		{
			if (IsInvinciblePassiveSkill())
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// True when any passive skill has HasDeleteFieldBullet.
	/// </summary>
	public override bool IsDeleteFieldBullet()
	{
		for (int i = 0; i < PassiveSkills.Count; i++)
		{
			PassiveSkill skill = PassiveSkills[i];
			if (skill.HasDeleteFieldBullet)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the effect id of the first passive skill that deletes field bullets. With none, it
	/// falls back to MikofireAreaExplosion.
	/// </summary>
	public override int GetDeleteFieldBulletEffect()
	{
		for (int i = 0; i < PassiveSkills.Count; i++)
		{
			PassiveSkill skill = PassiveSkills[i];
			if (skill.HasDeleteFieldBullet)
			{
				return skill.DeleteFieldBulletEffectId;
			}
		}
		return (int)EffectManager.Effect.MikofireAreaExplosion;
	}

    public override bool IsDuringInvincibleAction()
    {
        if( IsInvinciblePassiveSkill() ) 
        {
            return true;
        }

        return base.IsDuringInvincibleAction();
    }

	/// <summary>
	/// Only dashing with the invincible-dash passive counts.
	/// </summary>
	public bool IsInvinciblePassiveSkill()
	{
		if (this.HasInvincibleDash && this.MoveState == MoveStateType.Dash)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Adds the damage cut rates from every source into one fraction for CalculateDamage.
	/// </summary>
	private float CalculateDamageCut()
	{
		float rate = UserInfoModel.Param.defDamageCutRate;
		float under = (int)UserInfoModel.Param.defDamageCutUnderValue;

		float totalRate = damageTakenOffRate;
		InGameLeaderSkill leader = GetValidLeaderSkill();
		if (leader != null)
		{
			totalRate += leader.GetDamageTakenDownRate(EquipWeapon.type, unit.Card);
			totalRate += leader.GetTargetEventTypeParamUp(Refer.LeaderSkillCategory.DefenceUp, EquipWeapon.type, unit.Card.TribeTypes, unit.Card.eventType);
		}

		// ステータス効果による軽減の追加
		totalRate += GetStatusUpRate(Refer.Status.DamageDown);

		CharacterStatusMentalUpsage mentalUpsage = GetStatus(Refer.Status.MentalUpsage) as CharacterStatusMentalUpsage;
		if (mentalUpsage != null)
		{
			totalRate += mentalUpsage.damage_cut_rate;
		}

		// 近接武器ダメージカットアップ
		totalRate += killDamageCutRate;
		// 一時的なダメージカット（ロウ状態等）
		totalRate += damageCutRateTmp;

		// 使用スキルによる可変ダメージ軽減
		if (StateContext != null && StateContext.CurrentState != null)
		{
			// The normal-attack cut applies in an Action state with no skill type, or right after
			// a normal-attack cancel. Applying it resets isNormalAttackCancel, so one cancel
			// grants it once.
			foreach (KeyValuePair<PassiveSkill.SpecialDamageOff, float> pair in specialDamageOffValues)
			{
				switch (pair.Key)
				{
					case PassiveSkill.SpecialDamageOff.OnNormalAttack:
						{
							// 近接武器　勝手な片思い発動のチェック.
							PlayerStateAction action = StateContext.CurrentState as PlayerStateAction;
							if (action != null && action.SkillType != CharacterStateAction.SKILL_TYPE.NONE)
							{	// 通常攻撃以外.
								continue;
							}

							int stateId = StateContext.CurrentState.GetID();
							if ((int)StateID.Action != stateId && !isNormalAttackCancel)
							{	// 通常攻撃状態以外かつ、通常攻撃からのキャンセル以外はダメージ軽減にならない.
								continue;
							}
							isNormalAttackCancel = false;
							// 通常攻撃中なら継続的に被ダメージカット上昇（近接）
							totalRate += pair.Value;
						}
						break;
					default:
						break;
				}
			}
		}

		if (rate > 0f)
		{
			// Defense above the threshold adds a cut. Example: defense 150, threshold 100, rate
			// 0.2 gives 50 × 0.2 / 100 = 0.1.
			totalRate += Mathf.Max((defence.DefenseValue - under), 0f) * rate / 100f;
		}

        // The total is capped at 0.9, so at least 10% of the damage goes through; there is no
        // lower bound.
        totalRate = Mathf.Clamp(totalRate, totalRate, 0.9f);

		return totalRate;
	}

	/// <summary>
	/// Starts from the base damage. Absolute and fixed damage return unchanged. Otherwise it
	/// applies the damage cut, the range corrections and the shield cut, then the nogate barrier
	/// and the minimum of 1.
	/// </summary>
	protected override int CalculateDamage(DamageData damage)
	{
		int damageValue = base.CalculateDamage(damage);

		if (damage.IsAbsoluteDamage || damage.IsFixDamage)
		{
			return damageValue;
		}

		if (false == damage.IsDestruct)
		{
			// 防御力に対するダメージ計算
			float damageCut = CalculateDamageCut();
			if (damage.IsIgnoreDamageCut)
			{	/// ダメージ軽減無視.
				damageCut = 0;
			}

			// Example: base 1000 with a 0.25 cut gives 750.
			damageValue = (int)((float)damageValue * (1.0f - damageCut));

			// 遠距離攻撃補正
			if (!damage.IsAttackerAdvancedJob())
			{
				float correction = 1f;
				correction += damage.GetDistanceAmplificationSkillCorrection();
				bool isDefence = correction > 0f;
				damageValue = CalculateCorrectionDamage(damage, damageValue, correction);
				if (!isDefence)
				{
					correction = GetBowDistanceCorrection(damage);
					damageValue = CalculateCorrectionDamage(damage, damageValue, correction);
				}
				correction = GetSwordHitNumCorrection(damage);
				damageValue = CalculateCorrectionDamage(damage, damageValue, correction);
			}

			// 上位シールドチェック
			if (damage.IsShield)
			{
				// When another player's shield guard covers this hit, its own formula replaces the
				// local one.
				if (shieldGuardData.IsOwnerShield() == false && shieldGuardData.IsShieldGuardActive())
				{
					damageValue = shieldGuardData.CulcShiledDamage(damageValue);
				}
				else
				{
					// シールドダメージカット率
					int calcValue = Mathf.Min(damageValue, (int)this.ShieldValue);
					int NotCalcValue = Mathf.Max(0, damageValue - (int)this.ShieldValue);
					damageValue = (int)(calcValue * (1.0f - GetShieldDamageCutRate(true))) + NotCalcValue;
				}
			}
		}

		bool isEnableNormalizeDamage = true;
		if (damage.IsBarrier
			|| damage.IsIgnoreDamage)
		{
            isEnableNormalizeDamage = false;
        }

		// ノゲイト化の場合はチェックを行う.
		UserInfoModel.Param info = (false == Singleton<GlobalDataManager>.IsValid()) ? null : Singleton<GlobalDataManager>.I.m_Player.info;
		// The nogate barrier is checked when there is no player info, when info turns the check
		// off, or when the hit is normalizable and neither destruct nor a fixed barrier hit.
		bool isCheckNogate = (null == info) || false == info.IsCheckNogateAttack || (isEnableNormalizeDamage && (false == damage.IsDestruct && false == damage.IsFixDamageBarrier));
		if (isCheckNogate)
		{	// ノゲイト化はデストラクトやフィックスの攻撃でも受ける.
			CharacterStatus nogateBarrier = GetStatus(Refer.Status.NogateAttackBarrier);
			if (nogateBarrier != null)
			{
				CharacterStatusNogateAttackBarrier nogateStatus = nogateBarrier as CharacterStatusNogateAttackBarrier;

				if (nogateStatus != null && nogateStatus.OnDamage(damageValue))
				{
					damageValue = nogateStatus.GetDamage();
				}
			}
		}

		// Barrier and ignored hits may end at 0; every other hit deals at least 1.
		if (isEnableNormalizeDamage && damageValue <= 0)
		{
			// ダメージは最低で１は与える.
			damageValue = 1;
		}

		return damageValue;
	}

	protected override int CalculateElementDamage(DamageData damage)
	{
		int elementValue = base.CalculateElementDamage(damage);

		// A zero element value returns at once and skips the shield.
		if (elementValue == 0)
		{
			return elementValue;
		}
		Player guardPlayer = GetGuardPlayer(damage);
		// The element shield cut needs the guarding player's element-cut shield. It splits the
		// value at ShieldValue the same way as physical damage.
		if (damage.IsShield && guardPlayer.IsEnableElementCutShield())
		{
			if (shieldGuardData.IsOwnerShield() == false && shieldGuardData.IsShieldGuardActive())
			{
				elementValue = shieldGuardData.CulcShiledElementDamage(elementValue);
			}
			else
			{
				// シールドダメージカット率
				int calcValue = Mathf.Min(elementValue, (int)this.ShieldValue);
				int NotCalcValue = Mathf.Max(0, elementValue - (int)this.ShieldValue);
				elementValue = (int)(calcValue * (1.0f - GetShieldElementDamageCutRate(true))) + NotCalcValue;
			}
		}
		return elementValue;
	}

	/// <summary>
	/// UpdateChargeDamageDead runs on every call, before any adjustment.
	/// </summary>
	protected override int AdjustDamageValue(int damageValue, bool isAbsoluteDamage, bool isFixDamageBarrier)
	{
		UpdateChargeDamageDead();

		// Patience saves a player from a lethal hit. Example: Hp 50, PatienceHp 30, no overflow
		// HP, 80 damage becomes 49 and leaves 1 HP. The patience buff starts and overflow HP ends.
		// The HP floor is at least 2, so patience never triggers at 1 HP.
		if (HasPatience && !isAbsoluteDamage && !isFixDamageBarrier)
		{
			// 赤ランスのパッシブ.
			int patienceHp = Mathf.Max(2, (int)this.PatienceHp);
			if (Hp >= patienceHp && damageValue >= Hp+(int)this.OverFlowHp.val)
			{
				damageValue = Hp - 1;
				if (null != this.OnPatienceBuff)
				{
					this.OnPatienceBuff.OnBuffStart();
				}
				ForceEndOverFlowHP();
			}
		}

		return damageValue;
	}

	protected override void OnDamageReaction(DamageData damage)
	{
		base.OnDamageReaction(damage);

		SetHpInfo();

		// 狙撃状態ならダメージで解除
		if( damage != null && IsSnipeMode() && !damage.IsSlipDamage )
		{
			EndSnipeMode();
		}

		// Only a user-controlled player shakes the main camera.
		if (controller != null && controller.IsUser())
		{
			Singleton<StageManager>.I.mainCamera.Shake(Vector3.up * 0.2f, 0.3f);
		}

		// アイコンシェイク
		if (PlayerSlotNo >= 0)
		{
			// The helper icon shakes for slot 4 outside two-player co-op, or for the buddy slot
			// inside it. Otherwise the own icon shakes, or the slot icon when the quest has no
			// plural helpers.
			bool isHelper = !Singleton<CoopManager>.I.IsCoop2p && PlayerSlotNo == 4;
			bool isBuddy = Singleton<CoopManager>.I.IsCoop2p && PlayerSlotNo == Singleton<CoopManager>.I.buddyPlayerSlotNo;
			if (isHelper || isBuddy)
			{
				Singleton<InGameManager>.I.InGameUI.ShakeHelperIcon();
			}
			else if (Singleton<CharacterManager>.I.myChara == this)
			{
				Singleton<InGameManager>.I.InGameUI.ShakeMyCharaIcon();
			}
			else if (false == Singleton<GlobalDataManager>.I.m_CurrentQuest.IsPluralHelper)
			{
				Singleton<InGameManager>.I.InGameUI.ShakeCharaIcon(PlayerSlotNo);
			}
		}
	}

	/// <summary>
	/// 強制チェンジ
	/// </summary>
	/// <param name="recastTime">復帰時間</param>
	public override void ForceChange(float recastTime)
	{
		// Works only on the local player's own character, when changing is enabled and the player
		// is alive with HP above 0.
		if (Singleton<CharacterManager>.I.myChara != this)
		{
			return;
		}

		if (!IsEnableChangePlayer())
		{
			return;
		}

		if (!IsAlive() || Hp <= 0)
		{
			return;
		}

		List<Player> targetList;

		// In two-player co-op the own slot picks from party members; otherwise it picks from alive
		// friends.
		if (Singleton<CoopManager>.I.IsCoop2p && Singleton<CoopManager>.I.IsMyChara(PlayerSlotNo))
		{
			targetList = Singleton<InGameManager>.I.partyMembers;
		}
		else
		{
			targetList = Singleton<CharacterManager>.I.SearchAliveFriends();
		}

		// The recast timer is set and this GameObject is turned off only when ChangePlayer returns
		// a player.
		if (ChangePlayer(targetList, true) != null)
		{
			invalidChangeRecastTimer = recastTime;
			gameObject.SetActive(false);
		}
	}

}
