/*
 * Player members that turn leader-skill data into final battle stats, and the callbacks that
 * action and motion data invoke to steer voices, fades, lock-on and charge attacks, reserve
 * characters, status-effect visibility and friendly AI. Most callbacks take an object[] whose
 * entries are unboxed by position, so the caller must pack exactly the expected types in the
 * expected order. Reserve members share currentReserveAnimSlotList and reservePlayers: a slot must
 * be added to the list, and created when missing, before later callbacks can address it by list
 * position. The charge, line-draw and drag lock-on helpers are held in fields across calls, so a
 * start or setup call has to come before the calls that use them.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// プレイヤーキャラクタークラス
/// </summary>
public partial class Player : Character
{
	/// <summary>
	/// リーダースキル情報を使って各パラメータをセットアップする
	/// </summary>
	private void SetupParameterFromLeaderSkill()
	{
		// Without a valid leader skill nothing here runs, so every stat, rate and block below
		// keeps its earlier value.
		InGameLeaderSkill leaderSkill = GetValidLeaderSkill();
		if (leaderSkill == null)
			return;

		// 最大HP
		{
            // Base HP is card HP plus bonus HP plus board HP, scaled by the town rate, which the
            // leader skill's building rate amplifies. Example: 1000 + 100 + 0 with town rate 0.1
            // and building rate 0 gives 1100 after Util.DtoI.
            int val = Util.DtoI(((int)unit.Card.hp + (int)unit.Card.addHp + unit.ExBoard.GetTotalHp) * (1.0 + unit.TownAddHPRate * (1.0 + leaderSkill.BuildingEffectUpRate)));
            // The own and leader rates are added into one multiplier on the already scaled value,
            // and the result is added on top of it. Example: 1100 with rates 0.1 + 0.1 and
            // hpUpValue 0 gives 1100 + 220 = 1320, and a leader flat value of 30 makes 1350.
            val = val + Util.DtoI((val) * ((double)hpUpRate + (double)leaderSkill.GetHpUpRate(EquipWeapon.type, unit.Card)) + hpUpValue) + leaderSkill.GetHpUpValue(EquipWeapon.type, unit.Card);

			//特別強化した武器の強化数値を加算してやる
			val += (int)unit.ExtraParam.hp;
			// Current HP is reset to the new maximum, and the floor of 1 keeps negative rates from
			// producing a zero or negative maximum.
			Hp = MaxHp = Mathf.Max(1, val);
		}
		// 最大SP
		{
            // Same two-step scaling as HP. The SP leader rate is keyed by tribe types rather than
            // the card, and no leader flat value is added.
            int val = Util.DtoI(((int)unit.Card.sp + (int)unit.Card.addSp + unit.ExBoard.GetTotalSp) * (1.0 + unit.TownAddSPRate * (1.0 + leaderSkill.BuildingEffectUpRate)));
            val = val + Util.DtoI((val) * ((double)spUpRate + (double)leaderSkill.GetSpUpRate(EquipWeapon.type, unit.Card.TribeTypes)) + spUpValue);

			//特別強化した武器の強化数値を加算してやる
			val += (int)unit.ExtraParam.sp;
			Sp = MaxSp = Mathf.Max(1, val);
		}
		// 攻撃力
		{
			// The base attack goes into the baseAttackValue field first, and AttackValue is then
			// derived from it with the combined rates and the flat bonus.
			SetBaseAttackValue(leaderSkill);
			AttackValue = Util.DtoI(baseAttackValue * (1.0 + atkUpRate + leaderSkill.GetAtkUpRate(EquipWeapon.type, unit.Card.TribeTypes)) + atkUpValue);
		}
		// 防御力
		{
			// Weapon defense is summed in before the town scaling, unlike HP and SP.
			baseDefenseValue = Util.DtoI(((int)unit.Card.def + (int)unit.Card.addDef + unit.Weapon.defense + unit.ExBoard.GetTotalDef) * (1.0 + unit.TownAddDefRate * (1.0 + leaderSkill.BuildingEffectUpRate)));
			defence.DefenseValue = Util.DtoI(baseDefenseValue * (1.0 + defUpRate + leaderSkill.GetDefUpRate(EquipWeapon.type, unit.Card.TribeTypes)) + defUpValue);

			// The shield maximum is derived from the final DefenseValue computed just above, so
			// this block must stay after it.
			bool isStyleJob = IsStyleJob();
			float upRate = GetShieldUpRate();//最大HP上昇率
			if (IsSwordMaster() && isStyleJob == true)
			{
				//ソードマスター
				SetShieldValueMax(0, SetupShieldValue(defence.DefenseValue, Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.swordGuardVitalRate, upRate, shieldUpValue,
					+Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.swordGuardVitalAdd));//最大HP
				// The shield starts full.
				ShieldValue = ShieldValueMax;//現在HP
				
			}
			else if (IsAdvancedLancer() && isStyleJob == true)
			{
				//LANCER
				upRate = GetShieldUpRate();//最大HP上昇率
				
                // Two shield slots are filled, index 0 from the Lv1 values and index 1 from the
                // Lv2 values. ShieldValue is then set from ShieldValueMax once both are set.
                SetShieldValueMax(0, SetupShieldValue(defence.DefenseValue, Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.algVitalRateLv1, upRate, shieldUpValue,
					+Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.algVitalAddLv1));//最大HP
                SetShieldValueMax(1, SetupShieldValue(defence.DefenseValue, Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.algVitalRateLv2, upRate, shieldUpValue,
					+Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.algVitalAddLv2));//最大HP
                ShieldValue = ShieldValueMax;//現在HP
			} 
			else
			{
				// Jobs other than the two style jobs use the fixed SHIELD_VITAL_RATE with no extra
				// add value.
				SetShieldValueMax(0, SetupShieldValue(defence.DefenseValue, SHIELD_VITAL_RATE, upRate, shieldUpValue));//最大HP
                ShieldValue = ShieldValueMax;//現在HP
			}

		}
		// 命中
		{
			// Hit scales like defense, with the weapon's hit added before the town rate and the
			// leader rate summed with hitUpRate.
			baseHit = Util.DtoI(((int)unit.Card.hit + (int)unit.Card.addHit + unit.Weapon.hit + unit.ExBoard.GetTotalHit) * (1.0 + unit.TownAddHitRate * (1.0 + leaderSkill.BuildingEffectUpRate)));
			Hit = Util.DtoI(baseHit * (1.0 + leaderSkill.GetHitUpRate(EquipWeapon.type, unit.Card.TribeTypes) + hitUpRate) + hitUpValue);
		}
		// 素早さ
		{
			// Agility adds no board value, and only the leader rate is applied afterwards, without
			// any own rate or flat value.
			baseAgi = Util.DtoI(((int)unit.Card.agi + (int)unit.Card.addAgi + unit.Weapon.agi) * (1.0 + unit.TownAddAgiRate * (1.0 + leaderSkill.BuildingEffectUpRate)));
			Agi = Util.DtoI(baseAgi * (1.0 + leaderSkill.GetAgiUpRate(EquipWeapon.type)));
		}

		if ( !IsGhost )
		{
			// These use += so the leader bonus stacks on whatever AttackSpeedRate already holds.
			// Ghost players get no attack speed bonus.
			AttackSpeedRate		+= leaderSkill.GetAttackSpeedUpRate( EquipWeapon.type, unit.Card.TribeTypes );
			AttackSpeedRate		+= leaderSkill.GetTargetEventTypeParamUp(Refer.LeaderSkillCategory.AttackSpeedUp, EquipWeapon.type, unit.Card.TribeTypes, unit.Card.eventType);
		}

		// The snapshot is taken after the leader bonus, so DefaultAttackSpeedRate includes it for
		// non-ghosts and equals the unchanged rate for ghosts.
		DefaultAttackSpeedRate = AttackSpeedRate;

		// Plain assignment, so any earlier spLeaderSkillRate is replaced rather than added to.
		spLeaderSkillRate = leaderSkill.GetSpRate( EquipWeapon.type, unit.Card.TribeTypes );

		if ( !IsGhost )
		{
			// Move speed bonuses are also skipped for ghosts and accumulate with +=.
			AddSpeedRate		+= leaderSkill.GetSpeedUpRate( EquipWeapon.type, unit.Card.TribeTypes );
			AddSpeedRate		+= leaderSkill.GetTargetEventTypeParamUp(Refer.LeaderSkillCategory.MoveSpeedUp, EquipWeapon.type, unit.Card.TribeTypes, unit.Card.eventType);
		}

		// These two rates accumulate, while chargeDamageUpRate just below is overwritten.
		ActionSkillBuffRate	+= leaderSkill.GetActionSkillUpRate( EquipWeapon.type, unit.Card.TribeTypes );
		BadStatusAddUpRate	+= leaderSkill.GetBadStatusAddUpRate( EquipWeapon.type, unit.Card.TribeTypes );
		// チャージ最短化率
		reduceChargeTimeRate += leaderSkill.GetReduceChargeTimeRate( this );
		// チャージダメージ倍率
		chargeDamageUpRate = leaderSkill.GetChargeDamageUpRate( this );

		// デバフ耐性は直接BadStatusフラグに入ってるので無効化してやる
		if (leaderSkill.blockTargetBadStatus != null)
		{
			// Each listed id is handed to SetStatusBlock, which zeroes the matching block value.
			// Ids it does not recognise are ignored.
			List<int> args = leaderSkill.blockTargetBadStatus;
			for ( int i = 0; i < args.Count; ++i )
			{
				SetStatusBlock( args[i] );
			}
		}
	}

    /// <summary>
    /// シールド値の計算
    /// </summary>
    /// <param name="def"></param>
    /// <param name="vitalRate"></param>
    /// <param name="upRate"></param>
    public int SetupShieldValue(float def, float vitalRate, float upRate, float upValue, float addValue = 0.0f)
    {
        // The product is truncated toward zero by the int cast. Example: def 200, vitalRate 1.5,
        // upRate 1.2 gives 360, then + upValue 10 + addValue 0 gives 370.
        return (int)((def * vitalRate * upRate) + upValue + addValue);
    }

	/// <summary>
	/// 指定した状態異常の耐性値をセットする
	/// </summary>
	/// <param name="no"></param>
	private void SetStatusBlock(int no)
	{
		// 10000 is handled apart from the enum and only clears the faint block value.
		if( no == 10000 ) 
		{
			defence.StatusAilmentsBlock.faint = 0; 
		}
		else if (System.Enum.IsDefined(typeof(Refer.AbnormalState), no))
		{
			// Any other id is applied only when it is a defined AbnormalState value, so unknown
			// ids leave the blocks unchanged.
			defence.StatusAilmentsBlock.SetBlockValue((Refer.AbnormalState)no, 0);
		}
	}

	public void SetBaseAttackValue( InGameLeaderSkill leaderSkill )
	{
		// Advanced jobs take the raw base attack with no town-rate scaling, and the other jobs
		// apply the town and building rates as the other stats do.
		if (IsAdvancedJob())
		{
			baseAttackValue = unit.GetBaseAtk();
		}
		else {
			baseAttackValue = Util.DtoI(unit.GetBaseAtk() * (1.0 + unit.TownAddAtkRate * (1.0 + leaderSkill.BuildingEffectUpRate)));
		}

	}

	/// <summary>
	/// 飛行出来るか
	/// </summary>
	/// <param name="args">Arguments.</param>
	public void SetFlying( object[] args )
	{
		// Unboxing needs exactly a bool at [0] and a float at [1]. A boxed double or int would
		// throw InvalidCastException.
		bool flag = (bool)args[0];	// 飛行能力の付与
		float time = (float)args[1];	// 付与時間
		isOverrideFlying = flag;
		flyingTime = time;
	}

	/// <summary>
	/// PlayVoiceAction（スキル詠唱用汎用コールバック）
	/// </summary>
	/// <param name="arg">Argument.</param>
	public void PlayVoiceAction( int arg )
	{
		// The int is cast straight to the enum with no range check.
		SoundManager.VoiceType val = (SoundManager.VoiceType)arg;
		PlayVoice( val );
	}

	/// <summary>
	/// PlayVoiceRandom（VoiceTypeをランダムに再生できる）
	/// </summary>
	/// <param name="arg">Argument.</param>
	public void PlayVoiceRandom(string arg )
	{
		// 空文字は抜ける
		if (string.IsNullOrEmpty(arg))
		{
			// Null or empty input plays nothing.
			return;
		}

		// VoiceTypeの配列で渡されて、ランダムでどれかをセットする
		string[] anyArray = arg.Split(',');
		// Random.Range with int bounds excludes the upper bound, so the index covers 0 to Length -
		// 1. Example: "3,7,12" picks one of the three entries.
		int anyIndex = -1;
		if (anyArray != null)
		{
			// ランダムで選ぶので、上限委の数の整数値をランダム生成
			anyIndex = UnityEngine.Random.Range(0, anyArray.Length); 
		}
	
		// 範囲内のVoiceTypeならボイスを再生する
		if (anyIndex > -1 && anyIndex < anyArray.Length)
		{
			int voiceTypeNum = 0;
			if (int.TryParse(anyArray[anyIndex], out voiceTypeNum))
			{
				// Only parsed values from 0 to 52 are played. Entries that fail to parse or fall
				// outside that range produce no voice and no retry.
				if (voiceTypeNum > -1 && voiceTypeNum < 53)
				{
					var voiceType = (SoundManager.VoiceType)voiceTypeNum;
					PlayVoice(voiceType);
				}
			}
		}
	}

	/// <summary>
	/// ダッシュ時のSEの再生
	/// </summary>
	public void PlayRunSE()
	{
		// Run SE needs a unit with a card and a live SoundManager.
		if (unit == null)
			return;

		if (unit.Card == null)
			return;

		if (!Singleton<SoundManager>.IsValid())
			return;

		// A runSE in the extend data takes priority and is played through PlaySplitSE. Otherwise
		// the default data for the current weapon subtype is tried, and its runEffectSE goes
		// through PlaySE.
		CardModel.Param.ExtendData data = GetExtendData();
		if (data != null && !string.IsNullOrEmpty(data.runSE))
		{
			//エクステンドデータがあった
			Singleton<SoundManager>.I.PlaySplitSE(data.runSE);
			return;
		}
		else
		{
			CardModel.Param.DefaultData defData = unit.Card.GetDefaultData(this.CurrentWeaponSubType);
			if (defData != null && !string.IsNullOrEmpty(defData.runEffectSE))
			{
				Singleton<SoundManager>.I.PlaySE(defData.runEffectSE);
				return;
			}
		}
	}

	/// <summary>
	/// サンクチュアリダンジョンの2D動画継続対応
	/// </summary>
	public void RelayQuest2DDirection()
	{
		// Nothing happens outside a running InGameManager.
		if (!Singleton<InGameManager>.IsValid())
		{
			return;
		}
		if (Singleton<InGameManager>.I.IsTowerTimeAttack || Singleton<InGameManager>.I.IsTournament)
		{ // Nomal/Tournament共通処理
			// Both tower time attack and tournament advance the floor by exactly one per call.
			Singleton<InGameManager>.I.UpdateTowerAttackFloor(Singleton<InGameManager>.I.TowerAttackFloorLevel + 1);
		}
	}

	/// <summary>
	/// 画面のフェード処理を使用して、アニメーションでおじぎした後に戻る演出を使うコールバック
	/// fadeType　0　=　白、　1　=　黒、　2　=　透明
	/// arg1:int　0⇒ＯＣＯＵＴ　⇒　ＩＮ、　1⇒ＩＮ　⇒　ＯＣＯＵＴ
	/// arg2:int　0⇒白、　1⇒黒、　2⇒透明
	/// arg3:float フェードする時間
	/// </summary>
	/// <param name="args">Arguments.</param>
	public void FadeInOutAction(object[] args)
	{
		// The three entries must be boxed as int, int and float in that order.
		int arg1   = (int)args[0];
		int arg2 = (int)args[1];
		float arg3 = (float)args[2];

		if (!Singleton<TransitionManager>.IsValid())
		{
			return;
		}

		// Any arg1 other than 0 takes the IN to OUT branch.
		if (arg1 == 0) // OUT=>IN
		{
			if(arg2 == 0)
			{
				Singleton<TransitionManager>.I.ColorIn(Color.white, 0f, arg3, null);
			}
			else if(arg2 == 1)
			{
				Singleton<TransitionManager>.I.ColorIn(Color.black, 0f, arg3, null);
			}
			else
			{
				// Any arg2 other than 0 or 1 uses FadeIn without a colour, and the same fallback
				// applies to FadeOut below.
				Singleton<TransitionManager>.I.FadeIn(0f, arg3, null, null);
			}
		}
		else // IN=>OUT
		{
			if (arg2 == 0)
			{
				Singleton<TransitionManager>.I.ColorOut(Color.white, 0f, arg3, null, null);
			}
			else if(arg2 == 1)
			{
				Singleton<TransitionManager>.I.ColorOut(Color.black, 0f, arg3, null, null);
			}
			else
			{
				Singleton<TransitionManager>.I.FadeOut(0f, arg3, null, null);
			}
		}
	}
	
	/// <summary>
	/// アクション中のアニメーションを止める必要があるコールバック
	/// myElementedActionId == AnimationName
	/// </summary>
	/// <param name="args">引数、 * で複数指定可可能</param>
	public void EndAction(object[] args)
	{
		// Skipping only applies while the current state is a PlayerStateAction.
		if (StateContext == null)
		{
			return;
		}

		PlayerStateAction action = StateContext.CurrentState as PlayerStateAction;
		if (action != null)
		{
			// スキップできる条件を満たしているか判定し、id取得する
			int myElementedActionId = SatisfyActionSkipCondition(args, action);
			// A negative id from SatisfyActionSkipCondition means the conditions were not met, and
			// the action continues.
			if (myElementedActionId >= 0)
			{
				// The playing index is moved to one past the last entry of actions before
				// SkipCurrentAction runs. The player is then put back to idle with no acting mode.
				action.nowPlayingActionId = action.actions.Count;
				action.SkipCurrentAction(myElementedActionId);

				ActingAction = ActingActionMode.None;
				StateContext.SetState(new CharacterStateIdle(this));
			}
		}
	}

	/// <summary>
	/// エフェクトの透明制御されたかどうか
	/// </summary>
	private bool IsActivateStatusEffectOAT { get; set; }
	/// <summary>
	/// 透明効果中のキャラクター
	/// </summary>
	public void InvisibleStatusEffect()
	{
		// Every non-null status component is disabled, not only its effect.
		IsActivateStatusEffectOAT = true;
		SetAllStatusEnabled(false);
	}

	public void InvisibleTargetStatusEffect(int statusId)
	{
		// Ids already recorded are skipped, so each status is hidden and recorded once. A status
		// that is not present is not recorded.
		if (InvisibleTargetStatusesByOAT.Contains(statusId))
		{
			return;
		}
		var target = GetStatus((Refer.Status)statusId);
		if (target != null)
		{
			InvisibleTargetStatusesByOAT.Add(statusId);
			target.DestroyEffectByOwner();
		}
	}

	public void InvisibleAllStatusEffect()
	{
		// Every present status has its effect destroyed, even one already recorded, and its id is
		// recorded once.
		CharacterStatus[] stas = GetStatusList();
		foreach (var sta in stas)
		{
			if (sta != null)
			{
				if (!InvisibleTargetStatusesByOAT.Contains(sta.statusId))
				{
					InvisibleTargetStatusesByOAT.Add(sta.statusId);
				}
				sta.DestroyEffectByOwner();
			}
		}
	}

	private void ResetInvisibleTargetStatusEffects()
	{
		// Every recorded status that still exists replays its effect. The list is then cleared, so
		// a second call does nothing until something is hidden again.
		if (InvisibleTargetStatusesByOAT.Count == 0)
		{
			return;
		}
		for (int i = 0; i < InvisibleTargetStatusesByOAT.Count; i++)
		{
			var target = GetStatus((Refer.Status)InvisibleTargetStatusesByOAT[i]);
			if (target != null)
			{
				target.PlayEffectByOwner();
			}
		}
		InvisibleTargetStatusesByOAT.Clear();
	}

	/// <summary>
	/// Null entries in the status list are skipped.
	/// </summary>
	private void SetAllStatusEnabled(bool flag)
	{
	    CharacterStatus[] statusList = GetStatusList();
	    for (int index = 0; index < statusList.Length; ++index)
	    {
	        if (statusList[index] != null)
	        {
			    statusList[index].enabled = flag;
	        }
	    }
	}

	/// <summary>
	/// 現在のTapActionObjectを別のものに変更する
	/// </summary>
	/// <param name="args"></param>
	public void ChangeActionByCurrentStatus(object[] args)
	{
		// args[0] must be boxed as Refer.Status and args[1] as int.
		Refer.Status targetStatus = (Refer.Status)args[0];
		int actionId              = (int)args[1];

		var action = StateContext.CurrentState as PlayerStateAction;
		if (action == null)
		{
			return;
		}

		// StatusIdで変更先を検索する
		CharacterStatus targetStatusObject = GetStatus(targetStatus);
		// The status lookup wins. The action id is used only when that status is absent and the id
		// is non-negative.
		if (targetStatusObject != null)
		{
			targetStatusObject.ChangeTapActionObject();
		}
		// ActionIdで変更先を検索する
		else if (actionId >= 0)
		{
			action.ChangeTapActionObject(actionId);
		}
	}

	/// <summary>
	/// プレイヤー専用：複数LockOn攻撃
	/// </summary>
	protected void ExecMultiLockOn(object[] args)
	{
		// args holds 2 entries for a plain attack and 3 when an add time is sent. When there are
		// more than 3, indices 4 to 6 are read as well, so all 7 entries must be present.
		string tapActionName = (string)args[0];
		float damageRate     = (float)args[1];
		float addTime        = 0.0f;
		bool isShortLockon    = false;  // ショートロックオン攻撃か( true: ショートロックオン攻撃フラグをたてる )
		int shortLockonActionId = 0;  // ショートロックオン攻撃アクションID
		int addPoint = 1;
		float maintainTiming = 0.0f;

		//ドラッグ系の時だけ要素が増える
		if (args.Length >2)
		{
			addTime = (float)args[2];
		}
		//ドラッグ系の時だけ要素が増える
		if (args.Length>3)
		{
			//ショートロックオン攻撃
			isShortLockon = (bool)args[3];
			shortLockonActionId = (int)args[4];
			//加算するポイント
			addPoint = (int)args[5];
			//ドラッグ中の可能な接触判定出している時間
			maintainTiming = (float)args[6];
		}

		// ショートロックオン攻撃アクション情報を持っているか探す
		for ( int i = 0; i < specialActions.Count; ++i )
		{
			// The loop uses the first special action that casts to MultiLockOn, and the break
			// after ExecuteAttack means only one attack is issued.
			if ( specialActions[i] == null )
			{
				continue;
			}

			int actionId = specialActions[i].GetID();
			// Id 28 is cast to MultiLockOnWithSkill, and any other id to MultiLockOn. An entry
			// that fails its cast yields null and is skipped.
			MultiLockOn multiLockOn = actionId == 28 ? specialActions[i] as MultiLockOnWithSkill : specialActions[i] as MultiLockOn;
			if ( multiLockOn == null )
			{
				continue;
			}

			int aggTargetType ;

			// ショートロックオン攻撃の場合
			if( isShortLockon )
			{
				// 後枠が追いつく前に複数ロックオンを開始した場合は事前ロックオンリストを使用する
				multiLockOn.ApplyFixedTargetForSpecialAction();
				aggTargetType = 5;	// STGウェポン誘導攻撃
			}
			else
			{
				aggTargetType = 4;	// 複数ロックオン攻撃
			}

			// ショートロックオン攻撃ならロックオン対象を追加する
			if( shortLockonActionId > 0 && multiLockOn.IsShortLockonTarget( shortLockonActionId ) )
			{
				// Extra targets are added only for a positive short lock-on id that this lock-on
				// accepts, independent of isShortLockon.
				multiLockOn.AddEnoughLockonTarget( shortLockonActionId );
			}

			multiLockOn.ExecuteAttack(tapActionName, damageRate, addTime, addPoint, maintainTiming, aggTargetType);
			break;
		}
	}

	/// <summary>
	/// チャージ攻撃スキル用
	/// </summary>
	protected void SetupChargeAttackSkill(object[] args)
	{
		// The charge skill object is created once and reused. Later Setup calls reconfigure the
		// same instance.
		if (chargeAttackSkill == null)
		{
			chargeAttackSkill = new ChargeAttackSkill();
		}
		chargeAttackSkill.Setup(args, this);
	}
 
	/// <summary>
	/// チャージ攻撃用
	/// </summary>
	protected void ChargeAttackSkillPlay(object[] args)
	{
		// Attack and SP decrease do nothing until SetupChargeAttackSkill has created the object.
		if (chargeAttackSkill == null)
		{
			return;
		}
		chargeAttackSkill.Attack(args);
	}

	/// <summary>
	/// チャージ攻撃スキル用
	/// </summary>
	protected void ChargeAttackSkillChargeEnd()
	{
		if (chargeAttackSkill == null)
		{
			return;
		}
		chargeAttackSkill.DecreaseSp();
	}

	/// <summary>
	/// リザーブプレイヤーを再生させる
	/// </summary>
	/// <param name="motionName">Animation name.</param>
	public void AnimateReserveChara(string motionName)
	{
		// Helpers and the all-playable modes never animate reserves.
		if (Singleton<CharacterManager>.IsValid() &&
			Singleton<CharacterManager>.I.IsHelper(this)
			)
        {
            return;
        }

		// Singleton<InGameManager>.I is used here without an IsValid check.
		if (Singleton<InGameManager>.I.IsAllPlayableMode() || Singleton<InGameManager>.I.IsAllPlayableModeAI())
		{
			return;
		}

		// PlayerStateActionクラスを経由せずに、ここから直接実行した場合の処理
		if (enableReservePlayer())
		{
			// AllPlayableWithAIでもリザーブが生成されたらプレイアニメを繰り返す
			ReservePlayerPlayAnime(motionName);
		}
		else
		{
			// 一回も操作していない数が０か、複数プレイで操作しない場合は終了
			Player target = GetReservePlayer();
			if (target != null)
			{
				// ロードしてなかったらロードする
				int targetSlotIndex = target.PlayerSlotNo;
				currentReserveAnimSlotList.Add(targetSlotIndex);
				// reservePlayers is indexed by the target's PlayerSlotNo, so it must be sized for
				// every slot number.
				if (reservePlayers[targetSlotIndex] == null)
				{
					CreateReservePlayer(targetSlotIndex, target);
				}
				ReservePlayerPlayAnime(motionName);
			}
		}
	}

	/// <summary>
	/// リザーブプレイヤーのボイスを再生する
	/// </summary>
	protected void ReservePlayerPlayVoice(int voiceType)
	{
		if (!enableReservePlayer())
		{
			return;
		}
		// The voice always goes to the reserve in the first recorded slot.
		reservePlayers[currentReserveAnimSlotList[0]].PlayVoice((SoundManager.VoiceType)voiceType);
	}

	/// <summary>
	/// リザーブプレイヤー専用：指定したエフェクトを再生（オーバーロードバージョン）
	/// </summary>
	/// <param name="args">[1]:isNoReserve( trueだったら、リザーブプレイヤー以外にエフェクト再生 )</param>
	protected void ReservePlayerPlayEffect(object [] args)
	{
		// Returns early when the reserve state equals isNoReserve, so with no reserve and
		// isNoReserve false it returns.
		bool isNoReserve = (bool)args[1];
		// リザーブプレイヤー以外にエフェクト再生
		if (enableReservePlayer() == isNoReserve)
		{
			return;
		}
	}

	/// <summary>
	/// リザーブの独立した実体のアニメーションを終了する
	/// </summary>
	protected void HideReservePlayer()
	{
		// The count is read once before the loop, and slots whose reserve is not enabled are
		// skipped.
		for (int i = 0, list = currentReserveAnimSlotList.Count; i < list; ++i)
		{
			int slot = currentReserveAnimSlotList[i];
			if (!enableReservePlayer(slot))
			{
				continue;
			}

			reservePlayers[slot].EndAnimation();
		}
	}

	/// <summary>
	/// リザーブプレイヤー専用：指定したエフェクトを再生
	/// </summary>
	/// <param name="isNoReserve">false:リザーブプレイヤー専用エフェクトを生成　true：リザーブプレイヤー生成時にエフェクトを生成</param>
	/// <param name="type">エフェクトのタイプ</param>
	/// <param name="effectName">エフェクト設定ファイルに保存されている名前</param>
	protected void PlayReservePlayerEffect(object[] args)
	{
		// The effect plays only when isNoReserve equals the current reserve state, and the result
		// is kept in noReserveEffect.
		bool isNoReserve = (bool)args[0];
		int type = (int)args[1];
		string effectName = (string)args[2];

		// リザーブプレイヤー専用エフェクトを生成
		if (isNoReserve == enableReservePlayer())
		{
			noReserveEffect = PlayEffect(type, effectName, Vector3.zero);
		}
	}

	/// <summary>
	/// スキル発動時にモーションに設定が無くても、設定したカメラを使用して
	/// スキル演出を行える(リザーブやAIと連携して行ったりできる)
	/// </summary>
	public void PlaySkillCameraManually(string cameraAnimationName)
	{
		// The checks run in this order: fixed stage or disabled skill production, then in coop a
		// non-original copy, then helpers, then any character other than myChara. Only myChara
		// passes.
		if (Singleton<CameraManager>.I.IsFixStage() ||
		    Singleton<CameraManager>.I.IsInvalidSkillProduction())
		{
			return;
		}

		if (Singleton<CoopManager>.I.IsCoop &&
		    !IsOriginal)
		{
            return;
		}

		if (Singleton<CharacterManager>.I.CheckHelper(this))
		{
			return;
		}

		if (Singleton<CharacterManager>.I.myChara != this)
		{
			return;
		}

		PlaySkillCamera(cameraAnimationName);
	}

	protected void DrawLineAttack(object[] args)
	{
		// 範囲開始
		if (args[0].Equals(true) )
		{

			// 重複してないか？
			if ( drawLineAttack != null )
			{
				// A running component is destroyed before a new one is added, so only one
				// DrawLineAttack component is set up from here.
				GameObject.Destroy( drawLineAttack );
				drawLineAttack = null;
			}

			drawLineAttack = gameObject.AddComponent<DrawLineAttack>();

			// ターゲットを現在地でいったん決めておく
			m_targetRoot.SetActive(true);
			m_targetRoot.transform.position = myTransform.position;
			m_targetRoot.transform.rotation = myTransform.rotation;

			// 絶対にターゲットにしたくない
			CapsuleCollider capsuleCol = m_targetRoot.GetComponent<CapsuleCollider>();
			if ( capsuleCol != null )
			{
				capsuleCol.enabled = false;
			}

			drawLineAttack.Setup(args, this,
				m_skillCameraAnimePlayer,
				// 到達したら目標カメラをターゲットに合わせる
				()=>
				{
					// This callback runs when the line reaches its end, and moves the camera
					// animation root onto the target.
					m_camAnimRoot.transform.position = m_targetRoot.transform.position;
					m_camAnimRoot.transform.rotation = m_targetRoot.transform.rotation;
				},
				// 終わったらターゲット位置をプレイヤーと戻す
				()=>
				{
					// The finish callback returns the camera root to the player, hides the target
					// and re-enables the collider that was captured when the attack started.
					m_camAnimRoot.transform.position = myTransform.position;
					m_camAnimRoot.transform.rotation = myTransform.rotation;
					m_targetRoot.SetActive(false);

					// ターゲットを戻す
					if ( capsuleCol != null )
					{
						capsuleCol.enabled = true;
					}
				});
		}
		else if(drawLineAttack != null)
		{
			// Finish runs before the component is destroyed, so the finish callback can still
			// restore the camera and target.
			drawLineAttack.Finish();
			GameObject.Destroy( drawLineAttack );
			drawLineAttack = null;
		}
	}

	protected void EndDrawLineAttack()
	{
		object[] args = new object[1];
		bool end = false;
		args[0] = end;

		// Builds the single-entry array that the end branch of DrawLineAttack expects.
		DrawLineAttack(args);
	}

	protected void DragLockOnAttackStart(object[] args)
	{
		if(dragLockOnAttack == null)
		{
			// The end callback clears the field, so the next start call builds a fresh
			// DragLockOnAttack.
			dragLockOnAttack = new DragLockOnAttack(this,
				() => // Action end.
				{
					dragLockOnAttack = null;
				});
		}

		dragLockOnAttack.StartAction(args);
	}

	protected void DragLockOnAttack(object[] args)
	{
		// Attack and the end check do nothing when no drag lock-on is running.
		if (dragLockOnAttack != null)
		{
			dragLockOnAttack.Attack(args);
		}
	}

	protected void CheckEndDragLockOnAttack()
	{
		if (dragLockOnAttack != null)
		{
			dragLockOnAttack.CheckEndAction();
		}
	}

	/// <summary>
	/// PlayEffectInsideArea（他のコールバック関数と処理が異なるのに注意）
	/// </summary>
	public void PlayEffectInsideArea( object[] args )
	{
		// 低負荷モードならば演出を行わない
		if (!Singleton<InGameManager>.IsValid() || 
			Singleton<InGameManager>.I.IsLowMultiMode(this))
		{
			// Low multi mode and a missing InGameManager skip the effect entirely.
			return;
		}

		if (effectArea == null)  { return; }

        // args must be boxed as int, string, Vector3 and int.
        int no = (int)args[0];
		string parent = (string)args[1];
        Vector3 val = (Vector3)args[2];
        int filter = (int)args[3];

		List<Character> charaList = new List< Character >();
		bool noFilter = false;
		Relationship.Type relationType = Relationship.Type.None;
		// A filter value not listed here leaves the list empty, so no effect plays.
		switch( (Refer.AttackTarget)filter )
		{
		case Refer.AttackTarget.All:					// 全キャラ
			// All, AllWithoutMyself and Myself set noFilter, so the relationship test below is
			// bypassed and relationType stays None.
			effectArea.GetCharactersInside(ref charaList, null);
			noFilter = true;
			break;
		case Refer.AttackTarget.AllWithoutMyself:		// 自分以外の全キャラ
			effectArea.GetCharactersInside(ref charaList, effectArea.FilterOwner);
			noFilter = true;
			break;
		case Refer.AttackTarget.Enemy:					// 敵のみ
			relationType = Relationship.Type.Enemy;
			effectArea.GetCharactersInside( ref charaList, null );
			break;
		case Refer.AttackTarget.Friend:					// 味方（非戦闘員は含まない）
			effectArea.GetCharactersInside( ref charaList, null );
			relationType = Relationship.Type.Friend;
			break;
		case Refer.AttackTarget.FriendWithoutMyself:	// 味方（自身以外）
		case Refer.AttackTarget.FriendAndReservesWithoutMyself:	// 味方含むリザーブ（自身以外）
			effectArea.GetCharactersInside( ref charaList, effectArea.FilterOwner );
			relationType = Relationship.Type.Friend;
			break;
		case Refer.AttackTarget.Myself:					// 自分のみ
			noFilter = true;
			charaList.Add( this );
			break;
		}

		for( int i = 0; i < charaList.Count; ++i )
		{
			// For the Enemy and Friend cases each character must match relationType relative to
			// this player.
			if( noFilter ||
				charaList[i].IsMatchedRerationShip( (StageObject)this , relationType ) )
			{
				EffectController ec = charaList[i].PlayEffect( no, parent, val );
				if( ec != null )
				{
					// The returned effect's local transform is forced to the given position with
					// identity rotation and unit scale.
					ec.LocalPosition = val;
					ec.LocalRotation = Quaternion.identity;
					ec.LocalScale    = Vector3.one;
				}
			}
		}
	}

	/// <summary>
	/// 攻撃判定を何か所か発生させ、一度にエフェクトも再生する
	/// </summary>
	/// <param name="args"> []{num, collids, tapActions, seEffect, vfxPos} / 各要素は文字列。 , で区切る。 collidsは、0要素でひとつのargs[1],args[2]の要素に紐づく </param>
	protected void AttackInsideAreaMulti(object[] args)
	{
		// collids, tapActions and tapSEEffect are comma lists, and vfxPos holds three floats per
		// group. num must be at least 1 because it divides the tapActions count.
		int num = (int)args[0];
		string[] collids = ((string)args[1]).Split(',');
		string[] tapActions = ((string)args[2]).Split(',');
		string[] tapSEEffect = ((string)args[3]).Split(',');
		string[] vfxPos = ((string)args[4]).Split(',');

		object[] parm = null;
		// parm copies the area shape and colour, so the area can be rebuilt from it if it is
		// missing during the loop.
		if (num >= 2 && effectArea != null)
		{
			parm = new object[] {
				effectArea.degree,
				effectArea.radius,
				0f,
				new Vector3(effectArea.color.r, effectArea.color.g, effectArea.color.b)
			};
		}

		// 狙う要素をランダムで決定
		int randomSeed = 0;
		// The seed comes from the action's RandomValue when in a PlayerStateAction. Otherwise a
		// local random seed is used.
		PlayerStateAction action = StateContext.CurrentState as PlayerStateAction;
		if (action != null)
		{
			// 同期を取ったランダマイザを使用するのでseed値を使用する
			randomSeed = action.RandomValue;
		}
		else
		{
			// プレイヤーステート＆同期数値を使わないケース（今後ないことが望ましい）
			randomSeed = UnityEngine.Random.Range(0, int.MaxValue);
		}

		System.Random random = new System.Random( randomSeed );

		// length is the number of groups. Example: six tap actions with num 2 gives 3 groups.
		// Next(30000) returning 17345 gives index 1, covering collids[2] and collids[3].
		int length = tapActions.Count() / num;
		int index = (int)(random.Next(length*10000)) / 10000; 
		// An index outside 0 to length - 1 falls back to group 0.
		if (index < 0 || length <= index)
		{
			index = 0; // error index
		}
		
		int collid = 0;

		int startIndex = (index + 0) * num;
		int end = (index + 1) * num;

		for (int i = startIndex; i < end; i++)
		{
			try
			{
				// A collid that cannot be parsed aborts the rest of the method, including the VFX.
				collid = int.Parse(collids[i]);
			}
			catch (System.FormatException)
			{
				return;
			}
			// -1 marks an unused slot in the group.
			if (collid == -1) { continue; }
			// エフェクトがnullならargsをenfectAreaの内容をコピーしたものにする。argsは参照渡しではない。
			if (effectArea == null && parm != null)
			{
				CreateAngleArea(parm);
			}

			AttackInsideArea(collid);
		}

		// シュミレータ時にエフェクトと音を再生しない
		if ( Singleton<InGameManager>.I.IsLowMultiMode(this) ) { return; }

		// The SE entry is read at the group index, and the position from vfxPos[index*3] to
		// vfxPos[index*3+2].
		PlaySkillVFX(
			int.Parse(tapSEEffect[index]),
			new Vector3(
				float.Parse(vfxPos[index*3+0]),
				float.Parse(vfxPos[index*3+1]),
				float.Parse(vfxPos[index*3+2]))
		);
	}

	/// <summary>
	/// 分身スタンドに指定したアニメーションを再生させる
	/// </summary>
	protected void PlayStandAnimation(string animationName)
	{
		// Does nothing when no shadow clone stand status is present.
		CharacterStatusShadowCloneStand status = GetStandStatus();
		if (status != null)
		{
			status.StandAnimation(animationName);
		}
	}

	/// <summary>
	/// リザーブプレイヤーをoffsetだけ移動してモーションを再生する
	/// </summary>
	public void SetPosAndAnimateReserveChara(object[] args)
	{
		if (Singleton<CharacterManager>.IsValid() &&
			Singleton<CharacterManager>.I.IsHelper(this)
			)
		{
			return;
		}

		if (Singleton<InGameManager>.I.IsAllPlayableMode() || Singleton<InGameManager>.I.IsAllPlayableModeAI())
		{
			return;
		}

		string animName = (string)args[0];
		int reserveSlotNo = (int)args[1];
		float range = (float)args[2];
		Vector3 offset = (Vector3)args[3];
		bool ignoreExistReserveChara = (bool)args[4];

		// A positive slot number is treated as one-based and converted to a list index, so 0 and 1
		// both address the first recorded reserve.
		if (reserveSlotNo > 0)
		{
			reserveSlotNo--;
		}
		
		int slotcnt = currentReserveAnimSlotList.Count;

		// リザーブが存在しているか
		if (slotcnt > reserveSlotNo && enableReservePlayer(currentReserveAnimSlotList[reserveSlotNo]))
		{
			// リザーブが既にジェネレートされている
			int usingSlotNo = currentReserveAnimSlotList[reserveSlotNo];
			SetReservePlayerPosAndRotate(usingSlotNo, offset, range);
			SelectReservePlayerPlayAnim(animName, usingSlotNo);
		}
		else
		{
			Player target = null;

			// The last operated character is taken when ignoreExistReserveChara is set. Otherwise
			// the candidate search is given the slots already in use.
			if (ignoreExistReserveChara)
			{
				// 丁度最後に操作していたキャラクターを取得
				target = GetReserveLastOperatedPlayer();
			}
			else
			{
				// 一回も操作していない数が０か、複数プレイで操作しない場合は終了
				target = GetReservePlayer(currentReserveAnimSlotList);
			}

			if (target != null)
			{
				// Operatedの状態からスロット番号を取得する（ここで操作キャラを登録する必要あり）
				int index = target.PlayerSlotNo;
				// 使用リストに加える
				currentReserveAnimSlotList.Add(index);
				// リザーブがジェネレートされていない
				CreateReservePlayer(index, target);
				// The position and rotation are set before the animation is selected, in both
				// branches.
				SetReservePlayerPosAndRotate(index, offset, range);
				SelectReservePlayerPlayAnim(animName, index);
			}
		}
	}

	/// <summary>
	/// リザーブプレイヤー位置にエフェクトを生成
	/// </summary>
	/// <param name="args">[0]=>PlayerSlotNo,構成はCharacter.csのPlayEffectと同じなので参照すること。</param>
	public void PlayEffectAtReservePlayer(object[] args)
	{
		int reserveSlotNo = (int)args[0];
		int effectType = (int)args[1];
		string effectName = (string)args[2];

		// Uses the same one-based slot conversion as SetPosAndAnimateReserveChara, but only
		// existing enabled reserves are used, and none is created.
		if (reserveSlotNo > 0)
		{
			reserveSlotNo--;
		}

		int slotcnt = currentReserveAnimSlotList.Count;

		// リザーブが存在しているか
		if (slotcnt > reserveSlotNo && enableReservePlayer(currentReserveAnimSlotList[reserveSlotNo]))
		{
			// 使用中のスロット番号
			int usingSlotNo = currentReserveAnimSlotList[reserveSlotNo];
			PlayEffectSelectReservePlayer(usingSlotNo, effectType, effectName);
		}
	}

	/// <summary>
	/// 石像スキルの見た目を変更するコールバック
	/// </summary>
	/// <param name="args"></param>
	protected void ChangeStandAppearance(object[] args)
	{
		string animName = (string)args[0];
		// resetTime must be boxed as an int.
		int resetTime   = (int)args[1];

		CharacterStatusShadowCloneStand status = GetStandStatus();
		if (status != null)
		{
			status.ChangeAppearance(animName, resetTime);
		}
    }

	/// <summary>
	/// アクションの途中からチャージ攻撃に入れるようにするコールバック
	/// </summary>
	public void EnableChargeOnPlayingAction()
	{
		// Allows charging during the current action. For a user controller it also clears
		// IsInvokeNextNormalAttack.
		IsEnableChargeInSkill = true;
		var userController = controller as UserController;
		if (userController != null)
		{
			userController.IsInvokeNextNormalAttack = false;
		}
	}

	/// <summary>
	/// プレイヤーと武器の可視を制御(キャラのチェンジなどで使用)
	/// </summary>
	public void ChangePlayerVisible(object[] args)
	{
		bool charaVisible = (bool)args[0];
		bool weaponVisible = (bool)args[1];

		// Because ChangeWeaponVisible also sets isPlayerDisable when it hides the weapon, a call
		// that keeps the character visible but hides the weapon still sets it.
		if (!charaVisible)
		{
			// この状態はゲーム終了まで戻らない
			isPlayerDisable = true;
		}
		SetCharacterVisible(charaVisible);
		ChangeWeaponVisible(weaponVisible);
    }

	/// <summary>
	/// 武器のみの可視を制御
	/// </summary>
	public void ChangeWeaponVisible(bool visible)
	{
		if (!visible)
		{
			// この状態はゲーム終了まで戻らない
			this.isPlayerDisable = true;
		}
		SetWeaponVisible(visible);
	}

	/// <summary>
	/// 直前まで操作していたキャラクターからStatusを引き継ぐ
	/// </summary>
	/// <param name="args"></param>
	public void PassBuffFromLastOperatedPlayer(object[] args)
	{
		// 直前に操作していたキャラクター
		Player baddy = null;
		
		//2Pの時のみコール
		if(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop2p && !Singleton<CoopManager>.I.IsMyChara(this.PlayerSlotNo))
		{
			// In 2P coop, for a character that is not mine, the buddy's last operated player is
			// the source. Otherwise LastOperatedPlayer is used.
			baddy = Singleton<InGameManager>.I.LastOperatedBaddyPlayer;
		}
		else
		{
			baddy = Singleton<InGameManager>.I.LastOperatedPlayer;
		}

		// 操作キャラがいるか、StatusBaddyか判定
		if (Singleton<InGameManager>.IsValid() && baddy != null)
        {
			// Each basic enhance status present on the source is rebuilt from its hit data and
			// added to this player, and missing ones are skipped.
			for (int i=0;i < BASIC_ENHANCE_STATUSES.Length;i++)
			{
				CharacterStatus existStatus = baddy.GetStatus(BASIC_ENHANCE_STATUSES[i]);
				if (existStatus != null)
				{
					CharacterStatus newStatus = SetupStatusImpl(null, existStatus.hit);
					if (newStatus != null)
					{
						AddStatus(newStatus);
					}
				}
			}
		}
    }

	/// <summary>
	/// 指定した範囲に味方AIを集結させる
	/// </summary>
	protected void GatherFriends(object[] args)
	{
		// args must be boxed as float, float and int. An aiType below 0 means every friend is
		// moved.
		float   range = (float)  args[0];
		float interval= (float)  args[1];
		int   aiType  = (int)    args[2];

		if (Singleton<StageManager>.IsValid() &&
			Singleton<CharacterManager>.IsValid())
		{
			List<Character> friends = Singleton<CharacterManager>.I.GetFriendsWithoutMyChara();
			
			// オンラインでは対象は自分が動かしているキャラのみ
			if (Singleton<CoopManager>.I.IsCoop &&
				!Singleton<CoopManager>.I.IsSinglePlayer())
			{
				// In online coop only characters this client controls are moved.
				friends = friends.Where(chara => chara.IsOriginal).ToList();
			}

			// 指定したAIにのみ処理を行う場合
			if (aiType >= 0)
			{
				friends = friends.Where(friend =>
				{
					var player = friend as Player;
					if (player != null &&
						player.DirectiveAIType == aiType)
					{
						return true;
					}
					return false;
				}).ToList();
			}

			Character my = Singleton<CharacterManager>.I.myChara;
			Vector3 myPos = my.myTransform.position;

			foreach (var friend in friends)
			{
				// The base angle points behind myChara, and each Player is fanned out by
				// (PlayerSlotNo - 2) * interval degrees. Example: yaw 0, slot 3, interval 30 gives
				// 210 degrees, and range 2 places it about (-1, -1.73) from myChara.
				float yawDeg = my.myTransform.localEulerAngles.y + 180.0f;
				var aiFriend = friend as Player;
				if (aiFriend != null)
				{
					yawDeg += (aiFriend.PlayerSlotNo - 2) * interval;
				}

				Vector3 temp = new Vector3(myPos.x + Mathf.Sin(Mathf.Deg2Rad * yawDeg) * range,
				                           myPos.y,
				                           myPos.z + Mathf.Cos(Mathf.Deg2Rad * yawDeg) * range);
				// The point is checked by GetValidStagePosition against myChara's position and the
				// friend's radius before it is stored as the warp target.
				friend.WarpTargetPosition = CharacterUtility.GetValidStagePosition(temp, myPos, friend.characterController.radius);
			}

			// 加えて同期処理を行う
			Singleton<StageManager>.I.StartCoroutine(Singleton<StageManager>.I.ChangePosition_Impl(friends, true));
		}
	}

	/// <summary>
	/// 味方Playerが保持するAIの種類を設定したインデックスへ変更する
	/// </summary>
	/// <param name="index"></param>
	protected void ChangeFriendsDirectiveAIIndex(int index)
	{
		if (Singleton<StageManager>.IsValid() &&
			Singleton<CharacterManager>.IsValid())
		{
			// GetFriends is used here rather than GetFriendsWithoutMyChara.
			List<Character> friends = Singleton<CharacterManager>.I.GetFriends();

			// オンラインでは対象は自分が動かしているキャラのみ
			if (Singleton<CoopManager>.I.IsCoop &&
				!Singleton<CoopManager>.I.IsSinglePlayer())
			{
				friends = friends.Where(chara => chara.IsOriginal).ToList();
			}

			foreach (var friend in friends)
			{
				var aiFriend = friend as Player;
				if (aiFriend != null)
				{
					// Only Players driven by a DirectiveAIController change AI, and the others are
					// skipped.
					var directiveController = aiFriend.controller as DirectiveAIController;
					if (directiveController != null)
					{
						directiveController.ChangeAI(index);
					}
				}
			}
		}
	}
}
