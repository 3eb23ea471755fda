/*
 * Applies a player's HP and SP changes in battle: heals corrected by the leader skill, HP
 * overflow, SP damage and SP transfer. It also picks voice variants, resolves which action skill
 * each of four slots holds and its SP cost, and handles damage reactions, death with resurrection
 * checks, and switching the player into an enemy-controlled puppet and back. Heal paths first
 * adjust the amount with GetHealCorrection or GetSPHealCorrection, then apply it and refresh the
 * UI. Slot lookups share the actionSkillDatas grid indexed by slot and skill status. SetupPuppet
 * stores the previous controller and a clear-effect id that ClearPuppet later restores or uses,
 * and IsEnemyPuppet makes each of the pair return early when repeated.
 */
using System;
using UnityEngine;

public partial class Player : Character
{
	#region Sp Distribute

	/// <summary>
	/// Moves a share of oldPlayer's SP to this player. The share is capped at the SP this player is
	/// missing, and nothing happens when the result is zero or less.
	/// </summary>
	private void SpDistribute(Player oldPlayer)
	{
		// Sp is cast to int before the multiply and the product is truncated again, e.g. Sp 80
		// with rate 0.5 gives 40.
		int distributeValue = (int)((int)oldPlayer.Sp * oldPlayer.spDistributeRate);
		int spValue = (int)MaxSp - (int)Sp;
		//盛り込みSPの調整
		if (spValue < distributeValue)
		{
			// Caps the share at the room left below MaxSp, e.g. MaxSp 100 and Sp 90 leave room 10,
			// so a share of 40 becomes 10.
			distributeValue = spValue;
		}

		if (distributeValue > 0)
		{
			// The same amount is healed here and passed as SP damage, together with oldPlayer's
			// slot number, to the two-argument SpDistribute, so both sides of the transfer use one
			// value.
			SpHealData spHeal = new SpHealData(distributeValue, true, Refer.AttackTarget.Myself, this, true);
			SpDamageData spDamage = new SpDamageData(distributeValue, true, Refer.AttackTarget.Myself, Vector3.zero);
			SpHeal(spHeal);
			SpDistribute(spDamage, oldPlayer.PlayerSlotNo);
			CreateSpDistributeEffect();
		}
	}

	/// <summary>
	/// Destroys any previous receive effect before creating a new one, so repeated transfers show
	/// one effect instead of stacking them.
	/// </summary>
	private void CreateSpDistributeEffect()
	{
		if (spReceiveEf != null)
			Singleton<EffectManager>.I.Destroy(spReceiveEf);

		spReceiveEf = Singleton<EffectManager>.I.Create(EffectManager.Effect.SpReceive, myTransform);
		// Creation can return null, so the effect is parented to this player's transform only when
		// it exists; that parenting makes it follow the player.
		if (spReceiveEf != null)
			spReceiveEf.Parent = myTransform;
	}

	#endregion


	/// <summary>
	/// Hpオーバーフロー時に体力を回復する際に調整された量を取得します.
	/// </summary>
	/// <returns>調整された回復量.</returns>
	/// <param name="player">回復を受けるプレイヤー</param>
	/// <param name="healValue">回復量</param>
	/// <param name="hit">回復の属性タイプ</param>
	/// <param name="unit">プレイヤーのユニットのデータ</param>
	public static int GetHealCorrection(Player player, int healValue, AttackTable.HitData hit, UnitModel.Param unit)
	{
		// A null player gets the amount back unchanged, so the static helper can be called without
		// a player.
		if (player == null)
		{
			return healValue;
		}

		var type = (Refer.ValueType)(hit != null ? hit.type : 0);

		// 回復量上昇を適用する
		if (!HealData.IsIgnoreEnhance(hit))
		{
			InGameLeaderSkill leaderSkillData = player.GetValidLeaderSkill();
			if (leaderSkillData != null)
			{
				// Adds the leader-skill heal-up rate as a fraction of the amount, chosen by weapon
				// type and card tribe types, e.g. 200 with rate 0.25 adds Util.Ftoi(50). Hits
				// marked to ignore enhancement skip this.
				healValue += Util.Ftoi(healValue * leaderSkillData.GetHealUpRate(player.EquipWeapon.type, unit.Card.TribeTypes));
			}
		}

		return healValue;
	}

	protected override int EvaluateHeal
	(
		int healValue,
		bool isDrawFont,
		bool isForceHeal = false,
		bool isOverFlowHeal = false,
		bool isTargetOfHpOverflow = false,
		AttackTable.HitData hit = null,
		StageObject healer = null,
		bool isHotSpringsHeal = false
	)
	{
		// The leader-skill correction runs before the base heal, so the base sees the raised
		// amount.
		healValue = GetHealCorrection(this, healValue, hit, unit);
		// Hp is captured before the heal so the part of the result that did not raise Hp can be
		// isolated later.
		int healBefore = Hp;
		int value = base.EvaluateHeal( healValue, isDrawFont, isForceHeal, isOverFlowHeal, isTargetOfHpOverflow, hit, healer, isHotSpringsHeal );
		SetHpInfo();

		// Overflow is only considered for a positive result. It also needs one of two conditions:
		// the heal requests overflow or normal heals may overflow. And it needs one more: a healer
		// is given, or the heal is an overflow target that is not from hot springs.
		if( value > 0 )
		{
			// オーバーフローは行わない場合は何もしない
			if( isOverFlowHeal || OverFlowHp.CanHpOverflowByNormalHeal() )
			{
				// 回復者がいる、もしくは温泉の回復以外でオーバーフロー対象の回復であるか（回復スキル時）
				if( null != healer || (false == isHotSpringsHeal && isTargetOfHpOverflow) )
				{
					// オーバーフロー開始かの評価
					int valueWithoutBarrierSp = value - ( Hp - healBefore );
					// The overflow candidate is the returned value minus the actual Hp gain, e.g.
					// a result of 300 while Hp rises from 900 to 1000 leaves 200.
					if( 0 < valueWithoutBarrierSp )
					{
						// 回復の種類の設定
						PlayerOverflowHPController.Type healType = PlayerOverflowHPController.Type.None;
						// A heal flagged as overflow is recorded as the status kind; any other
						// qualifying heal is recorded as the passive kind.
						if( isOverFlowHeal )
						{
							healType = PlayerOverflowHPController.Type.Status_HealOverFlow;
						}
						else
						{
							healType = PlayerOverflowHPController.Type.Passive_HPOverFlow;
						}
						// Snapshot of the overflow value so OnOverflowHeal runs only when
						// EvaluateOverflow actually raised it.
						int valueBefore = ( int )OverFlowHp.val;

						OverFlowHp.EvaluateOverflow( hit, valueWithoutBarrierSp, healType );

						// オーバーフロー値が増えたら
						if( ( ( int )OverFlowHp.val - valueBefore ) > 0 )
						{
							// Receives the corrected heal amount, not the overflow portion.
							OnOverflowHeal( healValue, healer );
						}
					}
				}
			}
		}

		return value;
	}

	/// <summary>
	/// HPオーバーフローステータス設定
	/// </summary>
	/// <param name="hit"> オーバーフロー時のHit情報</param>
	public void SetupHpOverFlowStatus(AttackTable.HitData hit)
	{
		// A blocked HPOverflowBarrier status ends the setup before any status object is created.
		if (IsBlockStatus(Refer.Status.HPOverflowBarrier))
		{
			return;
		}
		CharacterStatusHPOverflow statusHpOverflow = SetStatus<CharacterStatusHPOverflow>(hit, Refer.Status.HPOverflowBarrier) as CharacterStatusHPOverflow;

		if (statusHpOverflow != null)
		{
			// SetStatus may produce null or another type, and only a real overflow status is
			// added.
			AddStatus(statusHpOverflow);
		}
	}

	/// <summary>
	/// SPの回復におけるプレイヤーのSP回復量の補正後の回復量を取得します
	/// </summary>
	/// <param name="player">SP獲得者</param>
	/// <param name="spHealValue">SP回復量</param>
	/// <param name="hitData">SP回復時のヒット情報</param>
	/// <returns>プレイヤーのSP回復量の補正後のSP回復量</returns>
	public static int GetSPHealCorrection(Player player, int spHealValue, AttackTable.HitData hitData)
	{
		if (player == null)
		{
			return spHealValue;
		}

		// A null hit is treated as type 0.
		int type = hitData != null ? hitData.type : 0;
		// リーダースキル効果を適用する
		if (type == (int)Refer.ValueType.HEAL_RELATIVE_SP)
		{
			//絶対値ではなく、相対値は増幅・spBoostともに未対策
			//MAXSPに指定された割合を乗算した結果をSPとして回復させる
			spHealValue = (spHealValue * (int)player.MaxSp) / 100;
		}
		else
		{
			InGameLeaderSkill leaderSkillData = player.GetValidLeaderSkill();
			if (leaderSkillData != null)
			{
				// For absolute SP heals the leader-skill bonus depends only on weapon type, unlike
				// the HP version, which also uses tribe types.
				spHealValue += Util.Ftoi(spHealValue * leaderSkillData.GetSpHealUpRate(player.EquipWeapon.type));
			}

		}

		return spHealValue;
	}

	protected override void EvaluateSpHeal(int spHealValue, bool isDrawFont, bool isFouceHeal = false, AttackTable.HitData hitData = null, bool isStopRecoveryLimiter = false)
	{
		// Dead players ignore SP heals entirely, including the leader-skill correction.
		if (IsDead())
		{
			return;
		}

		spHealValue = GetSPHealCorrection(this, spHealValue, hitData);

		// AddSp returns the change actually applied, which decides whether any heal text is drawn.
		int value = AddSp(spHealValue, isFouceHeal, isStopRecoveryLimiter);
		if (isDrawFont && value != 0)
		{
			DrawSpHealText(value);
		}
	}

	/// <summary>
	/// Subtracts SP and plays hit feedback. The dead are skipped.
	/// </summary>
	protected override void EvaluateSpDamage(int spDamageValue, bool isDrawFont, Vector3 attackerPosition, bool aggregateInHpDamage, int attackerTeamId)
	{
		if (IsDead())
		{
			return;
		}
		SetHitFlash();
		// Damage is applied as a negative AddSp without forcing and without stopping the recovery
		// limiter.
		int value = AddSp(-spDamageValue, false, false);
		if (isDrawFont && value != 0)
		{
			// The text shows the requested damage, while the check uses the applied change.
			DrawSpDamageText(spDamageValue, attackerPosition, aggregateInHpDamage, attackerTeamId);
		}

		// The damage effect and sound play even when AddSp changed nothing.
		Singleton<EffectManager>.I.Create(EffectManager.Effect.Damage, myTransform);
		Singleton<SoundManager>.I.Play(SoundManager.SE.damage, false, 0f);

		if (controller != null && controller.IsUser())
		{
			// The camera shakes only for a player driven by a user controller.
			Singleton<StageManager>.I.mainCamera.Shake(Vector3.up * 0.2f, 0.3f);
		}
		if (PlayerSlotNo >= 0)
		{
			// The helper is slot 4 outside two-player coop, and the buddy slot inside it. Either
			// case shakes the helper icon instead of a party icon.
			bool isSingleHelper = !Singleton<CoopManager>.I.IsCoop2p && (PlayerSlotNo == 4);
			bool isBuddyHelper = Singleton<CoopManager>.I.IsCoop2p && (PlayerSlotNo == Singleton<CoopManager>.I.buddyPlayerSlotNo);
			if (isSingleHelper || isBuddyHelper)
			{
				Singleton<InGameManager>.I.InGameUI.ShakeHelperIcon();
			}
			else if (Singleton<CharacterManager>.I.myChara == this)
			{
				Singleton<InGameManager>.I.InGameUI.ShakeMyCharaIcon();
			}
			else if (!Singleton<GlobalDataManager>.I.m_CurrentQuest.IsPluralHelper)
			{
				// Other players' icons shake only when the quest has no plural helpers.
				Singleton<InGameManager>.I.InGameUI.ShakeCharaIcon(PlayerSlotNo);
			}
		}
	}

	/// <summary>
	/// Removes SP like EvaluateSpDamage, with no hit flash, effect, sound, camera or icon shake.
	/// Text shows the requested amount when something changed.
	/// </summary>
	protected override void EvaluateSpDistribute(int spDamageValue, bool isDrawFont)
	{
		if (IsDead())
		{
			return;
		}

		int value = AddSp(-spDamageValue, false, false);
		if (isDrawFont && value != 0)
		{
			DrawSpDistributeText(spDamageValue);
		}
	}

	protected override void EvaluateBurstGaugeHeal(int burstGaugeHealValue)
	{
		if (IsDead())
		{
			return;
		}

		if ((burstSkillGaugeController != null) && (burstSkillGaugeController.IsEnableUpdateGaugeVal))
		{
			// The gain is scaled by the controller's rate for this player and added only while the
			// gauge accepts updates.
			burstSkillGaugeController.AddGaugeVal(Util.Ftoi(burstGaugeHealValue * burstSkillGaugeController.GetAddGaugeRate(this)));
		}
	}

	protected override Vector3 GetHealFontPosition()
	{
		// 非アクティブになってるのは退場済みのヘルパーなので、その場合はUIからフォント表示座標を取得する
		if (!gameObject.activeInHierarchy)
		{
			// Slot numbers are converted to UI slot numbers in two-player coop, and then
			// range-checked against playerInfos before use.
			int charaSlot = PlayerSlotNo;
			if (Singleton<CoopManager>.I.IsCoop2p)
			{
				charaSlot = Singleton<InGameManager>.I.InGameUI.GetUISlotNo(charaSlot);
			}

			if (0 <= charaSlot && charaSlot < Singleton<InGameManager>.I.InGameUI.playerInfos.Length)
			{
				var ui = Singleton<InGameManager>.I.InGameUI.playerInfos[charaSlot];
				if (ui != null)
				{
					return ui.transform.position;
				}
			}
		}

		// Active players, and inactive ones without a valid UI entry, use the base position.
		return base.GetHealFontPosition();
	}

	protected override bool IsAbleDrawHealText()
	{
		// During a tournament an inactive player draws no heal text. Outside one, the base rule
		// decides.
		if (Singleton<InGameManager>.IsValid() && !gameObject.activeSelf &&
			Singleton<InGameManager>.I.IsTournament)
		{
			return false;
		}

		return base.IsAbleDrawHealText();
	}

	protected override bool IsAbleDrawSpHealText()
	{
		// Same tournament rule as IsAbleDrawHealText, applied to SP heal text.
		if (Singleton<InGameManager>.IsValid() && !gameObject.activeSelf &&
			Singleton<InGameManager>.I.IsTournament)
		{
			return false;
		}

		return base.IsAbleDrawSpHealText();
	}

	public override void PlayVoice(SoundManager.VoiceType type)
	{
		// Ghosts play no voice at all.
		if (IsGhost)
		{
			return;
		}

		// A voice type of 1 or more swaps skill, attack, damage, bath and rest voices for their
		// _Change variants.
		if (1 <= CurrentVoiceType)
		{
			switch (type)
			{
			case SoundManager.VoiceType.Skill:
				type = SoundManager.VoiceType.Skill_Change;
				break;
			case SoundManager.VoiceType.Attack1:
				type = SoundManager.VoiceType.Attack1_Change;
				break;
			case SoundManager.VoiceType.Attack2:
				type = SoundManager.VoiceType.Attack2_Change;
				break;
			case SoundManager.VoiceType.Damage1:
				type = SoundManager.VoiceType.Damage1_Change;
				break;
			case SoundManager.VoiceType.Damage2:
				type = SoundManager.VoiceType.Damage2_Change;
				break;
			case SoundManager.VoiceType.Damage3:
				type = SoundManager.VoiceType.Damage3_Change;
				break;
			case SoundManager.VoiceType.Bath:
				type = SoundManager.VoiceType.Bath_Change;
				break;
			case SoundManager.VoiceType.Rest:
				type = SoundManager.VoiceType.Rest_Change;
				break;
			}

			// At 2 or more, appear, return, win, die, emotion and greet voices also switch, e.g.
			// Win stays Win at level 1 but becomes Win_Change at 2.
			if (2 <= CurrentVoiceType)
			{
				switch (type)
				{
				case SoundManager.VoiceType.Appear:
					type = SoundManager.VoiceType.Appear_Change;
					break;
				case SoundManager.VoiceType.Return:
					type = SoundManager.VoiceType.Return_Change;
					break;
				case SoundManager.VoiceType.Win:
					type = SoundManager.VoiceType.Win_Change;
					break;
				case SoundManager.VoiceType.Die:
					type = SoundManager.VoiceType.Die_Change;
					break;
				case SoundManager.VoiceType.Happy:
					type = SoundManager.VoiceType.Happy_Change;
					break;
				case SoundManager.VoiceType.Angry:
					type = SoundManager.VoiceType.Angry_Change;
					break;
				case SoundManager.VoiceType.Sad:
					type = SoundManager.VoiceType.Sad_Change;
					break;
				case SoundManager.VoiceType.Greet1:
					type = SoundManager.VoiceType.Greet1_Change;
					break;
				}
			}
		}

		// The voice is played for this player's card id.
		PlayVoice(unit.Card.cardId, type);
	}

	public override void PlayVoice(int cardId, SoundManager.VoiceType type)
	{
		// Nothing plays while the SoundManager singleton is not valid.
		if (!Singleton<SoundManager>.IsValid())
		{
			return;
		}

		Singleton<SoundManager>.I.PlayVoice(cardId, type);
	}

	public void SetHpInfo()
	{
		SetHpSlider();
	}

	public bool CanUseSkill()
	{
		// True when any of the four slots holds an SP-consuming skill that current SP can pay for.
		// Negative ids mark empty slots, and change skills never count.
		for(int i = 0 ; i < 4 ; ++i)
		{
			int skillId = GetSlotActionSkillId(i);

			if (0 <= skillId)
			{
				if (IsNeedSpSkill(skillId))
				{
					if (HasSkillSp(skillId))
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	private bool IsChangeCancel()
	{
		// Change cancel needs an Orb weapon whose card sub type and current sub type are both
		// nonzero.
		if (unit.Card.WeaponType == Refer.WeaponType.Orb &&
			unit.Card.WeaponSubType != 0 && CurrentWeaponSubType != 0)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// アクションスキルIDの取得
	/// </summary>
	/// <returns></returns>
	public int GetSlotActionSkillId(int slotNo)
	{
		//出すアクションスキルIDがアクションスキルテーブルにあれば
		ActionSkillTable.Data skillData = GetCurActionSkillData(slotNo);
		// A table entry takes priority. Slot 2 still swaps in the change-cancel skill when
		// IsChangeCancel holds.
		if (skillData != null)
		{
			//攻撃スロット（後にカウンター）で、INコンボ中のチェンジ キャンセル可能であれば
			if(slotNo == 2 && IsChangeCancel())
			{
				return changeCancellActionSkillId;
			}
			//一番優先度の高いアクションスキルを返します。
			return skillData.skillId;
		}
		
		// With no table entry, slots 0 and 1 use the card skills, slot 2 uses change cancel or
		// weapon skill 1, and slot 3 uses weapon skill 2. Any other slot returns -1.
		int	skillId	= -1;
		//出すアクションスキルIDがアクションスキルテーブルになければ
		//スロット0と1は、それぞれユニットスキルID１、２を返します。
		if (slotNo == 0)
		{
			skillId = (int)unit.Card.asId1;
		}
		else if (slotNo == 1)
		{
			skillId = (int)unit.Card.asId2;
		}
		else if(slotNo == 2)
		{
			//INコンボ中のチェンジ キャンセル可能であれば
			if (IsChangeCancel())
			{
				skillId = changeCancellActionSkillId;
			}
			else
			{
				//武器アクションスキル１番を出す
				skillId = weaponActionSkill1;
			}
		}
		else if(slotNo == 3)
		{
			//武器アクションスキル２番を出す
			skillId = weaponActionSkill2;		
		}
		
		return skillId;
	}

	/// <summary>
	/// スロットNoから現在状態のアクションスキルを取得します
	/// </summary>
	public ActionSkillTable.Data GetCurActionSkillData(int slotNo)
	{
		// actionSkillStatusSlot is indexed before the slot check, so slotNo must already be a
		// valid index of it. Only statuses 0 and 1 map into the grid; others give null.
		int skillStatus	= (int)actionSkillStatusSlot[slotNo];
		if( 4 > slotNo && 2 > skillStatus )
		{
			return actionSkillDatas[slotNo, skillStatus];
		}

		return null;
	}

	/// <summary>
	/// スロット番号から通常状態のアクションスキルを取得します
	/// </summary>
	public ActionSkillTable.Data GetNormalActionSkill(int slotNo)
	{
		// No range check: slotNo must be a valid first index of actionSkillDatas.
		return actionSkillDatas[slotNo, (int)Player.ActionSkillStatus.Normal];
	}

	/// <summary>
	/// アクションスキルを取得する
	/// </summary>
	/// <param name="slotNo"></param>
	/// <param name="skillStatus"></param>
	public ActionSkillTable.Data GetActionSkillData(int slotNo, Player.ActionSkillStatus skillStatus)
	{
		return actionSkillDatas[slotNo, (int)skillStatus];
	}

	/// <summary>
	/// Skips null data and non-positive recast times.
	/// </summary>
	public void SetSkillRecastTime(ActionSkillTable.Data skillData)
	{
		if( null != skillData && 0 < skillData.skillRecastTime )
		{
			for( int i = 0; i < 4; i++ )
			{
				for( int j = 0; j < 2; j++ )
				{
					// Searches every slot and status for the same skill id and sets the cool time
					// on the first matching slot only, then stops.
					ActionSkillTable.Data data = actionSkillDatas[i, j];
					if( null != data && data.skillId == skillData.skillId )
					{
						skillRecastTimer[i] = GetSkillCoolTime(skillData.skillRecastTime);
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// スロットNoからスキルのタイプを取得する
	/// </summary>
	public CharacterStateAction.SKILL_TYPE GetSkillType(int slotNo)
	{
		// Slots up to 1 are character skills and 2 to 3 are weapon skills. Anything higher is
		// none, while negative numbers fall into the first branch.
		if( slotNo <= 1 )
		{
			return CharacterStateAction.SKILL_TYPE.CHARA_ACTION_SKIL;
		}
		else if( slotNo <= 3 )
		{
			return CharacterStateAction.SKILL_TYPE.WEAPON_ACTION_SKILL;
		}
		else
		{
			return CharacterStateAction.SKILL_TYPE.NONE;
		}
	}

	/// <summary>
	/// チェンジスキル判定
	/// </summary>
	/// <param name="actionSkillId"></param>
	/// <returns>true:チェンジスキル, false:チェンジスキル以外</returns>
	public override bool IsChangeSkill(int actionSkillId)
	{
		// Ids missing from the table are never change skills.
		if( ActionSkillTable.Datas.ContainsKey( actionSkillId ) && ActionSkillTable.Datas[actionSkillId].category == Refer.ActionSkillCategory.ChangeForm )
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// SP消費をするスキルか
	/// </summary>
	public bool IsNeedSpSkill(int actionSkillId)
	{
		//チェンジスキルの場合はSP消費なしのスキルとして判定
		if (IsChangeSkill(actionSkillId) == true)
		{
			// Change skills cost no SP, and every other id, including unknown ones, counts as
			// needing SP.
			return false;
		}

		//チェンジスキル以外はSP消費ありのスキルとして判定
		return true;
	}

	/// <summary>
	/// スキル使用に必要なSPを満たしているか
	/// </summary>
	/// <param name="actionSkillId">スキルID</param>
	/// <returns>true:成功, false:失敗</returns>
	public bool HasSkillSp(int actionSkillId)
	{
		int needSp = GetNeedSPforActionSkill(actionSkillId);

		// An unknown id needs 0 SP, so this returns true for it.
		if (Sp < needSp)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// スキル使用に必要なSPが最大SPを超えているかどうかを返す
	/// </summary>
	/// <param name="actionSkillId"></param>
	/// <returns></returns>
	public bool HasSkillMaxSp(int actionSkillId)
	{
		int needSp = GetNeedSPforActionSkill(actionSkillId);

		// Compares the adjusted cost with MaxSp instead of current Sp.
		if (MaxSp < needSp)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// このプレイヤーにおける必要sp計算
	/// </summary>
	/// <param name="actionSkillId">アクションスキルのID</param>
	/// <returns>アクションスキルの必要sp</returns>
	public int GetNeedSPforActionSkill(int actionSkillId)
	{
		// Scales the table cost by a multiplier of reductions and increases floored at 0.1, then
		// limits it against MaxSp. Unknown ids cost 0.
		if (ActionSkillTable.Datas.ContainsKey(actionSkillId))
		{
			float needSp = 0f;
			// While a changer is changing and the id is not an action skill, the change reduction
			// always applies and nextSkillSpDownRate is left out.
			if (IsChangingChanger() == true && InGameUtility.IsActionSkill(actionSkillId) == false)
			{
				float changeableCost = 0.0f;

				changeableCost += changeCostReductionRate;

				// E.g. SpCostReductionRate 0.2, change rate 0.3 and status rate 0.1 with no
				// increases give 1 - 0.2 - 0.3 - 0.1 = 0.4.
				float totalSpCond = 1f - SpCostReductionRate - changeableCost + spConditionRate + spLeaderSkillRate - changeSpCostReductionRateforStatus;
				if (totalSpCond < 0.1f)
				{
					totalSpCond = 0.1f;
				}
				needSp = InGameUtility.GetUseNeedSp(actionSkillId, this) * totalSpCond;
			}
			//シフト待機攻撃1 かつ シフト待機攻撃スキル
			else if (GetSpecialAction(Refer.SpecialActionType.ShiftAttack1) != null && ShiftAttack.IsShiiftAttackSkill(actionSkillId))
			{
				// Shift attack skills under ShiftAttack1 pay the full cost without any multiplier.
				needSp = InGameUtility.GetUseNeedSp(actionSkillId, this);
			}
			else
			{
				float changeableCost = 0.0f;

				if (IsChangingChanger() == true)
				{
					changeableCost += changeCostReductionRate;
				}

				// The general case also subtracts nextSkillSpDownRate, and it subtracts the change
				// reduction only while changing.
				float totalSpCond = 1f - SpCostReductionRate - changeableCost + spConditionRate + spLeaderSkillRate - nextSkillSpDownRate-changeSpCostReductionRateforStatus;
				if (totalSpCond < 0.1f)
				{
					totalSpCond = 0.1f;
				}
				needSp = InGameUtility.GetUseNeedSp(actionSkillId, this) * totalSpCond;
			}

			// A cost above MaxSp is cut to current Sp when overflow is active and Sp is lower, and
			// cut to MaxSp without overflow. With overflow and enough Sp the cost stays.
			if (needSp > MaxSp)
			{
				//スキルのSP消費的にフルオーバーフローできる場合は全て消費するように
				if (IsSpOverflow == true && needSp > Sp)
				{
					needSp = Sp;
				}
				else if(IsSpOverflow == false)
				{
					needSp = MaxSp;
				}
			}

			return Util.Ftoi(needSp);
		}

		return 0;
	}

	protected override void CheckNormalAttackCancel()
	{
		// Sets the cancel flag only when the current state is a player action using a character
		// action skill; it is not cleared here.
		PlayerStateAction playerStateAction = StateContext.CurrentState as PlayerStateAction;

		if (playerStateAction != null)
		{
			if (playerStateAction.SkillType == CharacterStateAction.SKILL_TYPE.CHARA_ACTION_SKIL)
			{
				isNormalAttackCancel = true;
			}
		}
	}

	public override CharacterState DamageKnockBack(Vector3 velocity)
	{
		// Each damage reaction checks the cancel flag before changing state, while the action
		// state is still current.
		CheckNormalAttackCancel();
		return base.DamageKnockBack(velocity);
	}

	public override CharacterState DamageBlast(Vector3 velocity)
	{
		CheckNormalAttackCancel();
		// Uses a player-specific blast state instead of the base implementation.
		PlayerStateDamageBlast playerStateDamageBlast = new PlayerStateDamageBlast(this);
		playerStateDamageBlast.Velocity = velocity;
		this.StateContext.SetState(playerStateDamageBlast);

		return playerStateDamageBlast;
	}

	public override CharacterState DamageUpper()
	{
		CheckNormalAttackCancel();
		PlayerStateDamageUpper playerStateDamageUpper = new PlayerStateDamageUpper(this);
		this.StateContext.SetState(playerStateDamageUpper);

		return playerStateDamageUpper;
	}

	public PlayerStateExtremeKnockDown ExtremeKnockDown(Vector3 velocity, float timer, int effectId = -1)
	{
		CheckNormalAttackCancel();
		PlayerStateExtremeKnockDown playerStateExtremeKnockDown = new PlayerStateExtremeKnockDown(this);
		playerStateExtremeKnockDown.Velocity = velocity;
		playerStateExtremeKnockDown.Timer = timer;
		// A negative effectId keeps the state's own default.
		if (effectId > -1)
			playerStateExtremeKnockDown.EffectId = effectId;

		this.StateContext.SetState(playerStateExtremeKnockDown);

		return playerStateExtremeKnockDown;
	}

	public PlayerStateExtremeKnockDown ExtremeKnockDown(StageObject attacker, float dis, float timer, int effectId = -1)
	{
		Vector3 attackerPos = Vector3.zero;
		if (attacker != null)
		{
			// The knockback direction is horizontal, pointing from the attacker to this player. A
			// null attacker leaves it zero, and a zero vector normalizes to zero, giving no push.
			attackerPos = myTransform.position - attacker.myTransform.position;
			attackerPos.y = 0;
		}

		Vector3 knockback = attackerPos.normalized * dis;
		return ExtremeKnockDown(knockback, timer, effectId);
	}


	public override void PlayMotionDie()
	{
		// Base runs first, then a unit-specific death motion replaces its animation when unit and
		// card exist.
		base.PlayMotionDie();

		if (unit == null)
		{
			return;
		}
		else if (unit.Card == null)
		{
			return;
		}

		currentAnimationName = unit.GetDeathMotion(CurrentWeaponSubType, jobStyleScene);
		Motion.CrossFade(animation, currentAnimationName);
	}

	protected override bool UpdateDie(DamageData damage)
	{
		// Puppets return false without consulting the base.
		if (IsPuppet)
		{
			return false;
		}

		return base.UpdateDie(damage);
	}

	protected override bool PrepareToDie()
	{
		// Recast timers, auto mode and change-skill timers are reset even when a resurrection
		// follows.
		ResetRecastTimer();
		RemoveAutoMode();
		for (int i = 0; i < bEnableChangeSkillRamainTime.Length; ++i)
		{
			bEnableChangeSkillRamainTime[i] = false;
		}

		// Enemy puppets skip every resurrection path.
		if (IsEnemyPuppet)
		{
			return base.PrepareToDie();
		}

		var resSummonStatus = GetStatus(Refer.Status.SummonsMonster) as CharacterStatusSummonsMonster;
		//召喚獣蘇生状態異常持ち
		if (resSummonStatus != null)
		{
			PassiveSkill skill = GetPassiveSkill(Refer.PassiveSkillCategory.SummonMonster);
			if (skill != null && skill.IsSummonMonsterResurrection)
			{
				//蘇生を実施
				float hp = skill.SummonMonsterResurrectionPercentage * 0.01f;
				CharacterStateResurrection newState = new CharacterStateResurrection(this, hp, 0f, -1, -1, true, -1);
				// Original or standalone instances pass true to SetState. Each resurrection path
				// returns false after entering the resurrection state.
				bool ignoreDeath = IsOriginal || IsStandalone;
				StateContext.SetState(newState, ignoreDeath);
				return false;
			}
		}
		
		CharacterStatusResurrection response = GetStatus(Refer.Status.Resurrection) as CharacterStatusResurrection;

		// Status resurrection is limited by the status's count, compared against this player's
		// resurrectionCount.
		if (response != null && resurrectionCount < response.ResurrectionCount)
		{
			resurrectionCount++;
			int attackId = response.attackData == null ? -1 : response.attackData.attackId;
			
			//statusAdderのObjectID取得
			int statusAdderObjectId = Array.IndexOf(Singleton<InGameManager>.I.players, response.StatusAdder);

			CharacterStateResurrection newState = new CharacterStateResurrection(this, response.HpRate, 0f, attackId, response.buffHitIndex, false, statusAdderObjectId);
			bool ignoreDeath = IsOriginal || IsStandalone;
			StateContext.SetState(newState, ignoreDeath);
			return false;
		}
		else if (resurrectionParam != null &&
			resurrectionParam.SpRate <= SpRate &&
			resurrectionParam.count < resurrectionParam.maxCount
			)
		{
			CharacterStateResurrection newState = new CharacterStateResurrection(this, resurrectionParam.HpRate, -resurrectionParam.SpRate, -1, -1, false, -1);
			bool ignoreDeath = IsOriginal || IsStandalone;
			StateContext.SetState(newState, ignoreDeath);

			resurrectionParam.count++;
			// Each use raises the required rate, capped at 100, e.g. 40 + 30 = 70, and 80 + 30
			// gives 100.
			resurrectionParam.spRateInteger = (XorInt)Mathf.Min(100, (int)resurrectionParam.spRateInteger + (int)resurrectionParam.spRateIncreaseInteger);

			return false;
		}

		return base.PrepareToDie();
	}

	/// <summary>召喚獣蘇生スキルの場合、召喚した召喚獣を返します。</summary>
	private SummonsMonster GetSummonMonster()
	{
		// Returns the first friend owned by this player, or null when none is found or it is not a
		// SummonsMonster.
		var  members = Singleton<CharacterManager>.I.GetFriends(null);
		foreach (Character memberInfo in members)
		{
			if (memberInfo.SummonsOwner == this)
			{
				return memberInfo as SummonsMonster;
			}
		}
		return null;
	}

	public void ResurrectionSummonMonsterStart()
	{
		// Requires that a summon is found, since the result is used directly.
		SummonsMonster member = GetSummonMonster();
		member.gameObject.SetActive(true);
		member.WaitResurrectionAction();
	}

	/// <summary>召喚獣に蘇生アクションを発生させます。</summary>
	/// <param name="endCallback">蘇生アクション終了時に呼び出すコールバック関数</param>
	public void ResurrectionSummonMonsterAction(Action endCallback)
	{
		// Without a unit and card nothing runs, and endCallback is never invoked.
		if (unit != null && unit.Card != null)
		{
			PassiveSkill skill = GetPassiveSkill(Refer.PassiveSkillCategory.SummonMonster);
			int animID = skill.SummonMonsterResurrectionAnimID;
			if (animID > 0)
			{
				// The animation name is "anm_" plus the id padded to eight digits, e.g. 1234
				// becomes "anm_00001234".
				currentAnimationName = "anm_" + animID.ToString("D8");
				Motion.CrossFade(animation, currentAnimationName);
			}

			SummonsMonster member = GetSummonMonster();
			// endCallback runs when the summon reports that its resurrection action ended.
			member.ResurrectionAction( () =>
			{
				endCallback();
			});
		}
	}

	public override void Death(int skillId, StageObject attacker)
	{
		// Scenario mode ignores death requests, so neither the base death nor the shared cleanup
		// runs.
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsScenario)
		{
			return;
		}

		base.Death(skillId, attacker);
		// Both Death overloads run the same cleanup after the base death.
		CommonDeath();
	}

	public override void Death()
	{
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsScenario)
		{
			return;
		}

		base.Death();
		CommonDeath();
	}

	private void CommonDeath()
	{
		// Carrying is dropped, or the carrying style change is undone.
		if (isCarrying())
		{
			RemoveCarrying();
		}
		else if (IsCarryingStyleChange())
		{
			RemoveCarryingStyleChange();
		}

		if (IsSnipeMode())
		{
			EndSnipeMode();
		}

		// && binds tighter than ||, so the UI slot is locked in two-player coop or when the slot
		// is neither 4 nor a plural helper. A negative UI slot is skipped.
		if (PlayerSlotNo != -1 && Singleton<InGameManager>.IsValid())
		{
			// ヘルパー生体バーの描画スキップ
			bool isSingleHelper = (PlayerSlotNo != 4) && !(Singleton<InGameManager>.I.CheckPluralHelper((int)PlayerSlotNo)) || (Singleton<CoopManager>.I.IsCoop2p);
			//通常有効なHPバー
			if (isSingleHelper)
			{
				int uiSlotNo = Singleton<InGameManager>.I.InGameUI.GetUISlotNo((int)PlayerSlotNo);
				if (0 <= uiSlotNo)
				{
					Singleton<InGameManager>.I.InGameUI.playerInfos[uiSlotNo].IsPlayerChangeable = false;
				}
			}
		}

		// Coop dialogs close only for the local player's own character when it is not a puppet.
		if (Singleton<CoopManager>.I.IsCoop && Singleton<CoopManager>.I.IsMyChara((int)PlayerSlotNo) && !IsEnemyPuppet)
		{
			Singleton<CoopManager>.I.CloseCoopDialogs();
		}

		ClearPassiveSkillBuff();

		for (int i = 0; i < specialActions.Count; i++)
		{
			if (specialActions[i] != null)
				specialActions[i].OnCommonDeath();
		}

		if (gaugeAttackAction != null)
		{
			gaugeAttackAction.Reset();
		}

		if (burstSkillGaugeController != null)
		{
			burstSkillGaugeController.ResetGauge();
		}

		// Bursts are reset and a held berserker weapon returns to sub type 0 before the forced end
		// of HP overflow.
		ResetRejectBurst();

		if (IsHoldingWeaponBerserker())
		{
			ChaingeSubWeaponType(0);
		}

		// HPオーバーフロー強制終了処理
		ForceEndOverFlowHP();
	}


	public override int MaxHp
	{
		get
		{
			int maxHp = base.MaxHp;
			if (IsEnemyPuppet)
			{
				// Enemy puppets have five times the base value, e.g. 2000 becomes 10000. The
				// setter writes the base value unscaled.
				maxHp *= 5;
			}
			return maxHp;
		}
		set
		{
			base.MaxHp = value;
		}
	}

	/// <summary>
	/// Hpオーバーフローを考慮したHP最大値取得
	/// </summary>
	/// <returns></returns>
	public int GetMaxHpNow()
	{
		// During HP overflow the current Hp counts as the maximum.
		if (OverFlowHp.IsHpOverflow())
		{
			return Hp;
		}
		return MaxHp;
	}

	/// <summary>
	/// 操り人形になる前のギミックエフェクト
	/// </summary>
	public void PrePuppet(int effectId)
	{
		// Replaces any existing puppet effect with effectId at the status transform. Nothing
		// happens when EffectManager is invalid.
		if (Singleton<EffectManager>.IsValid())
		{
			if (null != puppetEffectCtrl)
			{
				Singleton<EffectManager>.I.Destroy(puppetEffectCtrl);
				puppetEffectCtrl = null;
			}

			puppetEffectCtrl = Singleton<EffectManager>.I.Create(effectId, statusTransform);
			if (null != puppetEffectCtrl)
			{
				puppetEffectCtrl.Parent = statusTransform;
				puppetEffectCtrl.LocalPosition = Vector3.zero;
				puppetEffectCtrl.LocalScale = Vector3.one;
				puppetEffectCtrl.isDependRotation = false;
			}
		}
	}

	/// <summary>
	/// 操り人形の敵として設定する
	/// </summary>
	public void SetupPuppet(int ringleaderObjectId, int effectId)
	{
		if (IsEnemyPuppet)
		{
			return;
		}

		// The flag is set before Hp = MaxHp, so the puppet starts at the fivefold MaxHp, which
		// also goes into setting.hp.
		IsEnemyPuppet = true;
		puppetRingleaderObjectId = ringleaderObjectId;

		Hp = MaxHp;
		Sp = MaxSp;
		IsCompleteDead = false;
		Idle();
		SetHpInfo();
		ResetColor();
		collider.enabled = true;

		const int defaultEnemyID = 30000000;

		// The enemy parameters copy this player's stats and level with a fixed monster id, and
		// setting.range is 100.
		QuestGenerateModel.Stage.EnemyParam setting = new QuestGenerateModel.Stage.EnemyParam();
		setting.smonId = -1;
		setting.monsterId = defaultEnemyID;
		setting.hp = MaxHp;
		setting.atk = AttackValue;
		setting.def = defence.DefenseValue;
		setting.hit = Hit;
		setting.agi = Agi;
		setting.scale = baseScale;
		setting.level = unit.Level;
		setting.weaponId = EquipWeapon.weaponId;
		setting.range = 100;

		QuestGenerateModel.Stage.Enemy enemyData = new QuestGenerateModel.Stage.Enemy();
		enemyData.id = -1;
		enemyData.spawnId = -1;
		enemyData.group = -1;
		enemyData.smonId = -1;
		enemyData.appear = (int)Refer.SpawnTrigger.SpawnFromEnemy;
		enemyData.boss = 0;

		InGameManager.Enemy enemy = new InGameManager.Enemy( setting, enemyData );
		enemy.isItemDroped = true;
		stageEnemyData = enemy;

		stageObjectType = StageObjectType.Enemy;
		var ringleader = Singleton<StageManager>.I.GetStageObject(puppetRingleaderObjectId);

		// The puppet joins its ringleader's team, or team 1 when the ringleader is not found.
		TeamID = (ringleader != null) ? ringleader.TeamID : 1;
		
		IsTargetable = true;
		HateMap.Clear();
		SetHpBarColor();

		Util.SetLayerInChildren(this.transform, "Monster");

		// Only standalone or original instances swap to the puppet AI. The old controller is
		// disabled and kept so ClearPuppet can restore it.
		if (CoopMode == CoopModeType.STANDALONE || CoopMode == CoopModeType.ORIGINAL)
		{
			prevPlayerController = controller;
			prevPlayerController.enabled = false;
			EnemyAIController ai = gameObject.GetComponent<EnemyAIController>();

			if (null == ai)
			{
				ai = gameObject.AddComponent<EnemyAIController>();
			}

			ai.SetupAIController("AISystem/Player/EnemyAI_Puppet");
			controller = ai;
		}

		if (Singleton<EffectManager>.IsValid())
		{
			if (null != puppetEffectCtrl)
			{
				Singleton<EffectManager>.I.Destroy(puppetEffectCtrl);
				puppetEffectCtrl = null;
			}

			puppetEffectCtrl = Singleton<EffectManager>.I.Create(effectId, statusTransform);
			if (null != puppetEffectCtrl)
			{
				// Stores effectId plus 2 as the effect ClearPuppet creates.
				clearPuppetEffectId = effectId + 2;
				puppetEffectCtrl.Parent = statusTransform;
				puppetEffectCtrl.LocalPosition = Vector3.zero;
				puppetEffectCtrl.LocalScale = Vector3.one;
				puppetEffectCtrl.isDependRotation = false;
			}
		}

		if (null != SensorArea)
		{
			// The sensor radius is recomputed after the type and team change.
			SensorArea.radius = GetSensorRadius();
		}
	}

	/// <summary>
	/// 操り人形の敵だったことをクリアする
	/// </summary>
	public void ClearPuppet()
	{
		if (!IsEnemyPuppet)
		{
			return;
		}

		stageEnemyData = null;
		stageObjectType = StageObjectType.Player;

		TeamID = InGameManager.GetUserTeamId();
		IsTargetable = false;
		HateMap.Clear();
		SetHpBarColor();

		// The puppet AI is removed before a controller is restored.
		EnemyAIController ai = gameObject.GetComponent<EnemyAIController>();

		if (null != ai)
		{
			Destroy(ai);
		}

		if (Singleton<CharacterManager>.I.myChara == this)
		{
			Util.SetLayerInChildren(this.transform, "Player");

			// The local player's character expects prevPlayerController to have been stored by
			// SetupPuppet.
			prevPlayerController.enabled = true;
			controller = prevPlayerController;
			prevPlayerController = null;
		}
		else
		{
			Util.SetLayerInChildren(this.transform, "Friend");
			// Standalone friends get a friend AI following the local character instead of the old
			// controller.
			if (IsStandalone)
			{
				FriendAIController ai2 = gameObject.GetComponent<FriendAIController>();

				if (null == ai2)
				{
					ai2 = gameObject.AddComponent<FriendAIController>();
				}

				if (ai2.owner == null)
				{
					ai2.AttachOwner();
				}
				ai2.SetLeaderCharacter(Singleton<CharacterManager>.I.myChara);
				ai2.SetupAIController(EquipWeapon.type, 0);
				controller = ai2;
				prevPlayerController = null;
			}
			else if(null != prevPlayerController)
			{
				prevPlayerController.enabled = true;
				controller = prevPlayerController;
				prevPlayerController = null;
			}
		}

		if (Singleton<EffectManager>.IsValid() && null != puppetEffectCtrl)
		{
			Singleton<EffectManager>.I.Destroy(puppetEffectCtrl);
			puppetEffectCtrl = null;
		}

		puppetEffectCtrl = Singleton<EffectManager>.I.Create(clearPuppetEffectId, statusTransform);
		if (null != puppetEffectCtrl)
		{
			puppetEffectCtrl.Parent = statusTransform;
			puppetEffectCtrl.LocalPosition = Vector3.zero;
			puppetEffectCtrl.LocalScale = Vector3.one;
			puppetEffectCtrl.isDependRotation = false;
		}

		if (null != SensorArea)
		{
			SensorArea.radius = GetSensorRadius();
		}

		// The flag and ringleader id are cleared last, after the effect and sensor updates.
		IsEnemyPuppet = false;
		puppetRingleaderObjectId = -1;
	}


	/// <summary>
	/// Puppets report no result values.
	/// </summary>
	protected override bool IsEnableReflectedResultValue()
	{
		// 敵の操り人形中の場合はリザルト値を送信しない
		return !IsEnemyPuppet;
	}
}
