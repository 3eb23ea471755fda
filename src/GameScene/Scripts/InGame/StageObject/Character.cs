/*
 * Handles status effects on a character: ending or removing them one id at a time or across ids 0
 * to 289, and clearing them by recovery category. It also holds helpers that classify status ids,
 * plus nested data types, enums and delegates used by the rest of this partial class.
 * ReflectStatusRecovery takes either a single status id or one of the negative StatusRecoveryType
 * codes. It removes matching statuses unless m_StatusHolder holds them, and resets statusAilments
 * hardening for the ids it visits. EnemyExtension scales an enemy's base parameters by its step
 * values, given in thousandths.
 */
using System.Collections.Generic;
using System;

/// <summary>
/// キャラクター
/// </summary>
public partial class Character : StageObject {

	/// <summary>
	/// Ends the status for the given id through CharacterStatus.End rather than removing it; ids at
	/// or past statusList.Length and ids with no status are ignored.
	/// </summary>
	public void StatusEnd(Refer.Status statusId)
	{
		if ((int)statusId >= statusList.Length)
		{
			return;
		}

		CharacterStatus charaStatus = GetStatus(statusId);
		if (charaStatus == null)
		{
			return;
		}

		charaStatus.End();
	}

	public void StatusAllEnd()
	{
		// Walks ids 0 to 289; any id at or beyond statusList.Length is dropped by the guard in
		// StatusEnd.
		for (int i = 0; i < 290; ++i)
		{
			StatusEnd((Refer.Status)i);
		}
	}

	/// <summary>
	/// Works on the CharacterStatus components attached to the game object rather than on status
	/// ids. Each one gets PreDestroy before Unity's Destroy, which only takes effect at the end of
	/// the frame, so the components still exist for the rest of this frame.
	/// </summary>
	public virtual void RecoverAllAbnormalStatus()
	{
		CharacterStatus[] characterStatuses = gameObject.GetComponents<CharacterStatus>();
		foreach (CharacterStatus status in characterStatuses)
		{
			if (status != null)
			{
				status.PreDestroy();

				UnityEngine.Object.Destroy(status);
			}
		}
	}

	/// <summary> ステータス回復の適用 </summary>
	public bool ReflectStatusRecovery(int val)
	{
		// A val from 0 to 289 is treated as one status id; any other value goes to the category
		// loop, where it is matched against the StatusRecoveryType codes -2 to -7. An unmatched
		// value such as -1 clears nothing and returns false.
		bool isRecovery = false;

		if (val >= 0 && val < 290)
		{
			Refer.Status status = (Refer.Status)val;

			// A status held by m_StatusHolder is kept and not counted as recovered, but its
			// hardening is still reset below.
			if (m_StatusHolder.HoldTargetStatus(status) == false)
			{
				// Read before RemoveStatus so the result reflects whether the status existed
				// beforehand.
				isRecovery = GetStatus(status) != null;
				RemoveStatus(status);
			}
			// 固定値ダメージバリアのリセット
			if (this.statusAilments != null)
			{
				this.statusAilments.ResetHarding(status);
			}
		}
		else
		{
			for (int i = 0; i < 290; ++i)
			{
				Refer.Status status = (Refer.Status)i;
				bool clear = false;
				bool havingStatus = false;

				CharacterStatus characterStatus = GetStatus((Refer.Status)i);

				// StatusRecovery itself is never cleared, and an existing status whose IsCancel is
				// false is skipped; an id with no status (null) still goes on to CanRemoveStatus.
				if (status == Refer.Status.StatusRecovery ||
					 ((characterStatus != null) && !characterStatus.IsCancel()))
				{
					continue;
				}
				// Ids rejected here are neither cleared nor have their hardening reset.
				if (CanRemoveStatus(characterStatus) == false)
				{
					// 状態異常回復のキャンセルに含まれない（解除できない）場合は処理を行わない。
					continue;
				}

				// clear chooses removal and havingStatus chooses the hardening reset; GOOD_ALL and
				// RULE_ALL set only clear, so they never reset hardening.
				switch (val)
				{
					case (int)StatusRecoveryType.RECOVERY_ALL: //全て
						//アビリティとか気にせず全部解除できちゃう
						clear = true;
						havingStatus = true;
						break;
					// Clears only present statuses that report IsBad, but resets hardening for
					// every id that reaches this case.
					case (int)StatusRecoveryType.RECOVERY_BAD_ALL: //悪い状態
																						 //状態異常かつ悪いもの
						if ((characterStatus != null) && characterStatus.IsBad())
						{
							clear = true;
						}
						havingStatus = true;
						break;
					case (int)StatusRecoveryType.RECOVERY_GOOD_ALL: //良い状態
						// The status is passed to CharacterUtility.IsGoodStatus even when it is
						// null.
						clear = CharacterUtility.IsGoodStatus(characterStatus);
						break;
					case (int)StatusRecoveryType.RECOVERY_AILMENTS_STATUS_ALL: //状態異常解除
						{
							// Only the listed ailment ids can be cleared, and only when present
							// and IsBad; every id reaching this case still gets its hardening
							// reset.
							switch (status)
							{
								case Refer.Status.KnockBack:
								case Refer.Status.Burning:
								case Refer.Status.Darkness:
								case Refer.Status.Shock:
								case Refer.Status.Freeze:
								case Refer.Status.Poison:
								case Refer.Status.Stun:
								case Refer.Status.SpeedDown:
								case Refer.Status.SuperiorBurning:
								case Refer.Status.DontMove:
								case Refer.Status.SpPoison:
								case Refer.Status.Confusion:
								case Refer.Status.DevilFreeze:
								case Refer.Status.Infect:
								case Refer.Status.LockOn:
								case Refer.Status.SuperiorFaint:
								case Refer.Status.SuperiorPoison:
									if ((characterStatus != null) && characterStatus.IsBad())
									{
										clear = true;
									}
									break;
							}
							havingStatus = true;
						}
						break;

					case (int)StatusRecoveryType.RECOVERY_RULE_ALL:
						// Clears present statuses marked IsRule; hardening is left alone for this
						// code.
						if ((characterStatus != null) && characterStatus.IsRule())
						{// ルール属性の状態異常を解除する
							clear = true;
						}
						break;

					// Same shape as BAD_ALL but tested with IsDebuff.
					case (int)StatusRecoveryType.RECOVERY_DEBUFF_ALL:
						if ((characterStatus != null) && characterStatus.IsDebuff())
						{
							clear = true;
						}
						havingStatus = true;
						break;
				}

				// Counted as recovered before the hold check, so an id held back by m_StatusHolder
				// still makes the method return true.
				isRecovery |= clear;
				if (clear == true)
				{
					if (m_StatusHolder.HoldTargetStatus(status) == false) {
						// 状態を消去
						RemoveStatus(status);
					}
				}

				if (havingStatus == true)
				{
					// 固定値ダメージバリアのリセット
					if (this.statusAilments != null)
					{
						this.statusAilments.ResetHarding(status);
					}
				}
			}
		}

		return isRecovery;
	}

	/// <summary> 悪い状態で、キャラクター移動、攻撃が出来なくなっている </summary>
	public virtual bool IsDisableThinkingByBadStatus()
	{
		// True when a binding status or a thinking delay is active; subclasses can override to add
		// conditions.
		if (IsBindStatus())
		{
			return true;
		}
		if (IsThinkDelayActive())
		{ // 思考停止中
			return true;
		}
		return false;
	}

	/**
	 * 効果の格納（可変ステータス アビリティ効果の格納に使う）
	 *
	 * @param status 格納するステータス
	 */
	public void SetStatusList(CharacterStatus status)
	{
		// Null is ignored; otherwise the status goes straight to AddStatus.
		if ((status == null))
		{
			return;
		}

		this.AddStatus(status);
	}

	/**
	 * 指定のステータスがデバフ状態にあるかを返す
	 * @param status ステータス
	 * @return デバフ状態ならtrue、それ以外はfalse
	 */
	protected bool IsDebuff(StatusData statusData)
	{
		// An attack id missing from AttackTable counts as not a debuff; a present one must have
		// HitId inside hitDatas, and that hit's effect id is then looked up in debuffStatuses.
		if (!AttackTable.Datas.ContainsKey(statusData.AttackId))
		{
			// not found.
			return false;
		}
		var data = AttackTable.Datas[statusData.AttackId];
		var hitData = data.hitDatas[statusData.HitId];
		var effect = (Refer.Status)hitData.effect;
		// Array.Exists stops at the first entry equal to the effect id.
		return Array.Exists(debuffStatuses, n => n == effect);
	}

	/// <summary>
	/// バフ状態（好転率強化の対象となるステータス）かを判定
	/// </summary>
	/// <param name="status"></param>
	/// <returns></returns>
	public bool IsBuffBoostableStatus(Refer.Status status)
	{
		// IndexOf returns -1 when absent, so any non-negative index means the status is in
		// buffBoostableStatuses.
		return Array.IndexOf(buffBoostableStatuses, status) > -1;
	}

	/// <summary>
	/// 拡散可能な効果かを判定
	/// </summary>
	protected bool IsSpreadableStatus(int acHitEffectId)
	{
		// The hit effect id is cast straight to a status id; only the listed buff, debuff and
		// barrier ids return true.
		Refer.Status id = (Refer.Status)acHitEffectId;

		switch (id)
		{
			case Refer.Status.AtkUp:
			case Refer.Status.DefUp:
			case Refer.Status.SpeedUp:
			case Refer.Status.ElementUp:
			case Refer.Status.HitUp:
			case Refer.Status.ElementDamageUp:
			case Refer.Status.AttackSpeedUp:
			case Refer.Status.Smart:
			case Refer.Status.AtkDown:
			case Refer.Status.DefDown:
			case Refer.Status.DebuffSpeedDown:
			case Refer.Status.DamageBarrier:
			case Refer.Status.SpDamageBarrier:
			case Refer.Status.HpDamageBarrier:
			case Refer.Status.DamageBarrierOfDefence:
			case Refer.Status.DefenceChangeDamageBarrier:
			case Refer.Status.RevengeBarrier:
			case Refer.Status.GenericAbsorption:
			case Refer.Status.ReduceChargeTimeBuff:
			case Refer.Status.ForceTarget:
			case Refer.Status.HealUp:
			case Refer.Status.RaceKillerAdd:
			case Refer.Status.OrchestraBuff:
			case Refer.Status.OrchestraAtkBuff:
			case Refer.Status.OrchestraDefBuff:
			case Refer.Status.OrchestraSpeedBuff:
			case Refer.Status.OrchestraAtkSpeedBuff:
			case Refer.Status.OrchestraDamageCutBuff:
			case Refer.Status.OrchestraLimitBreak:
			case Refer.Status.DamageDown:
			case Refer.Status.StatusBarrier:
			case Refer.Status.StatusKillerAdd:
			case Refer.Status.RaceRevengeBarrier:
			case Refer.Status.DamageBarrierHeal:
			case Refer.Status.NormalAttackDamageUp:
			case Refer.Status.DamageBarrierLongRange:
			case Refer.Status.AccumulationDamageBarrier:
			case Refer.Status.AtkUpDependOnHp:
			case Refer.Status.ElementDamageCut:
			case Refer.Status.SprUpBuff:
			case Refer.Status.CriticalUpBuff:
			case Refer.Status.DamageReflection:
			case Refer.Status.Stealth:
			case Refer.Status.NogateAttackBarrier:
				return true;

			default:
				return false;
		}
	}

	//コンフュみたいな味方を襲い始めるエフェクト持ってたらtrue
	public bool IsConfusion()
	{
		// Needs a status under the Confusion id that is also a CharacterStatusConfusion; a
		// different type under the same id yields false.
		CharacterStatusConfusion chataStatus = this.GetStatus(Refer.Status.Confusion) as CharacterStatusConfusion;
		return chataStatus != null;
	}

	/// <summary>
	/// Empty hook; subclasses supply the behaviour.
	/// </summary>
	protected virtual void CheckNormalAttackCancel() { }

	/// <summary>
	/// The base character reports no barrier effect ids, so callers must allow null.
	/// </summary>
	public virtual int[] GetBarrierEffectIds() { return null; }

	public bool IsStatusActive(Refer.Status s)
	{
		CharacterStatus status = GetStatus(s);
		// A status that exists but fails IsValidState does not count as active.
		return status != null && status.IsValidState();
	}

	public virtual void OnChangeStatusState(Refer.Status s)
	{ }

	/// <summary>
	/// The base rate is zero; overriding types supply their own.
	/// </summary>
	public virtual float GetBadStatusTimeUpRate(CharacterStatus status)
	{
		return 0f;
	}

	/// <summary> スキル再生パラメータ </summary>
	public class PlaySkillParam
	{
		/// <summary> スキル種別（ヒーロー時の切り替え用途） </summary>
		public CharacterStateAction.SKILL_TYPE skillType;
		/// <summary> スキル経由のボイス再生フラグ </summary>
		public bool skillVoice;
		/// <summary> スキルを同期で再生するか </summary>
		public bool isSync;
		/// <summary> モーション不可状態を解除してでも再生する </summary>
		public bool isForcePlaySkill;

		/// <summary>
		/// Defaults are no skill type, voice on, synchronous playback, and no forced playback.
		/// </summary>
		public PlaySkillParam()
		{
			skillType = CharacterStateAction.SKILL_TYPE.NONE;
			skillVoice = true;
			isSync = true;
			isForcePlaySkill = false;
		}

		/// <summary> コンストラクタ </summary>
		public PlaySkillParam(CharacterStateAction.SKILL_TYPE _skillType,
		                      bool _skillVoice,
		                      bool _isSync,
		                      bool _isForcePlaySkill)
		{
			skillType = _skillType;
			skillVoice = _skillVoice;
			isSync = _isSync;
			isForcePlaySkill = _isForcePlaySkill;
		}
	}

	//アクションデータ
	public class CharacterActionData
	{
		public int maxNormalComboNum;

		/// <summary> 通常攻撃スキルID（key: index, value: skillId） </summary>
		public Dictionary<int, int> normalAttackSkillIds = new Dictionary<int, int>();

		/// <summary> 特殊攻撃スキルID（key: index, value: skillId） </summary>
		public Dictionary<int, int> specialAttackSkillIds = new Dictionary<int, int>();
	}

	//ヘイト情報
	public class HateWrapper
	{
		public StageObject Key	= null;
		public Hate Value = null;

		public HateWrapper(StageObject key, Hate value) {
			Key = key;
			Value = value;
		}
	}

	protected class BadStatusKillerElementInfo
	{
		public float Ratio = 0f;
		public List<int> TargetStatuses = new List<int>();
	}

	private class AttenuatorData
	{
		/// <summary> 適用範囲 </summary>
		public float range = 0f;

		/// <summary> 乗算値 </summary>
		public float val;
	}

	public class AnyDamageArgs
	{
		/// <summary>
		/// Bundles the owner, damage data and the two damage amounts; every property stays settable
		/// afterwards.
		/// </summary>
		public AnyDamageArgs(StageObject owner, DamageData damageData, int damageValue, int elementDamageValue)
		{
			Owner = owner;
			DamageData = damageData;
			DamageValue = damageValue;
			ElementDamageValue = elementDamageValue;
		}

		public StageObject Owner { get; set; }

		public DamageData DamageData { get; set; }

		public int DamageValue { get; set; }

		public int ElementDamageValue { get; set; }
	}

	/// <summary> 行動中時の振る舞い </summary>
	public enum ActingActionMode
	{
		None = 0,             // 何も起こらない
		Normal,               // 攻撃中でも移動、回避出来る、退場処理を不可
		IsCancelable,         // 移動できる強制退場可能
	}

	/// <summary> アクションスキルが使用される条件 </summary>
	public enum ActionSkipConditionType : int
	{
		ActionSplice,
		ReactionPower,
		HpRate,
		Snipe,
		OnTouch,
		RandomSkip,
		Always,
		RoopCounter,
		SpRate,
		TargetObject,
		Catching,
		MyState,
		ShieldLevel,
		TapLoopSkillStart,
		TapLoopSkillEnd,
		Changing,
		Odds,
	}

	public delegate void AnyBuffHandler(StageObject owner, StageObject attacker, CharacterStatus charaStatus);
	/// <summary>
	/// overflow defaults to false, so callers may omit it.
	/// </summary>
	public delegate void AnyHealHandler(StageObject owner, StageObject healer, int healValue, bool overflow = false);
	public delegate void AnyDamageHandler(StageObject owner, StageObject attacker, DamageData damage);
	public delegate void AnyReviveHandler(StageObject owner, StageObject reviver);

	protected enum AvoidableStatusType
	{
		NONE,
		FLYING,
	}

	public struct ExtWeakPointInfo
	{
		public UnityEngine.Transform transform;
		public float radius;
	}

	/// <summary> 移動時速度タイプ </summary>
	public enum MoveStateType
	{
		/// <summary> 停止中 </summary>
		Stop = 0,

		/// <summary> 移動時（歩き） </summary>
		Walk,

		/// <summary> 移動時（走り） </summary>
		Run,

		/// <summary> 移動時（ダッシュ） </summary>
		Dash,

		/// <summary> 移動時種類数 </summary>
		Max,
	}

	protected enum PlayableAIEscapeMode
	{
		None,     // 逃げない
		Escape,   // player から逃げる
		NonEscape,// player に近づく
	}

	/// <summary>
	/// 受けている効果をリセットするパターン
	/// ターゲット切り替え時などに使用する
	/// </summary>
	public enum RemoveStatusType
	{
		REMOVE_NONE,      // 消さない
		REMOVE_ALL_BUFF,  // バフだけ消す（体力回復とかも消える）
		REMOVE_GOOD_BUFF, // 永続のGood効果以外消す
	}

	/// <summary>
	/// 受けている効果をリセットするパターン
	/// ターゲット切り替え時などに使用する
	/// </summary>
	public enum RemovePassiveSkillType
	{
		REMOVE_NONE,               // 消さない
		REMOVE_ALL,                // 全て消す
		REMOVE_KILL_BUFF,          // 撃破Buff
		REMOVE_DAMAGE_BUFF,        // ダメージ効果Buff
		REMOVE_ACTIONSKILL_BUFF,   // ActionSkillBuff
		REMOVE_ATKHIT_BUFF,        // AtkHitBuff
		REMOVE_CHAIN_BUFF,         // Chainバフ
		REMOVE_DASH_BUFF,          // Dashバフ
	}


	/// <summary>
	/// 状態異常回復効果のID
	/// </summary>
	public enum StatusRecoveryType
	{
		/// <summary>
		/// Negative codes keep these apart from status ids 0 to 289, which ReflectStatusRecovery
		/// treats as a single id.
		/// </summary>
		RECOVERY_ALL = -2,                    //全回復
		RECOVERY_BAD_ALL = -3,                //悪い状態回復
		RECOVERY_GOOD_ALL = -4,               //良い状態回復
		RECOVERY_AILMENTS_STATUS_ALL = -5,    //状態異常回復
		RECOVERY_RULE_ALL = -6,               //ルール属性の回復
		RECOVERY_DEBUFF_ALL = -7,             //デバフ全て解除
	}

	/// <summary>
	/// 状態ID.
	/// </summary>
	public enum StateID
	{
		/// <summary>
		/// None is -1, so Idle starts at 0 and Max equals the number of real states.
		/// </summary>
		None = -1,       // なし
		Idle,            // 立ち
		Action,          // アクション
		Move,            // 地上移動
		MoveToTarget,    // ターゲットの方向に移動
		MoveToPos,       // 指定座標に移動
		MoveToPaths,     // 指定パスに沿って移動
		MoveTurning,     // 旋回
		MoveBackward,    // ハメ回避用特殊移動（被弾中の後ずさり移動）
		Damage,          // 被ダメモーション
		DamageBlast,     // 被ダメ(ブラスト)
		DamageUpper,     // 被ダメ(打ち上げ)
		Down,            // ダウン
		Stun,            // 気絶
		Dead,            // 死亡
		Rolling,         // 回避
		Rotate,          // その場で回転
		SkillWaiting,    // スキル待ち
		StepIn,          // 踏み込み
		Guard,           // 防御姿勢
		Predation,       // よだれスキル、よだれ中
		Warp,            // ワープ
		AngryExpression, // ボス怒りの表現
		ModeChange,      // ボスモード変更
		MoveBack,        // 後退り
		StandbyCannonWarp, // 大砲ワープ開始ステート
		CannonWarp,      // 大砲ワープ
		Immobile,        // 完全撃破後の動き不可
		InCapsule,       // カプセル内にいる
		Resurrection,    // 復活
		FookShootMove,   // フックショット移動
		InHotSprings,    // 温泉効果ゾーンの中にいる
		OnMountableBallista, // 乗り込むタイプの据え置き型の遠距離攻撃用の何か
		MoveFloorStep,       // 床ダメージを避けながら移動中
		OnMountableCar,      // 乗り込むタイプの移動物
		MoveAction,      // アクションとしての移動。500番射出傘　飛行
		MoveSync,      // 移動同期中。TMツインテールイリアの飛行落下攻撃
		MoveForce,     // 隕石落下 着地 衝突時の強制移動
		DeathAction,   // 死亡時のアクション
		ExtremeKnockDown, // 飛翔する種類のダウン
		MoveStraight, // 直進移動
		MoveOutside,  // エリア外への移動
		StandbyJumpWarp, // ジャンプワープ開始ステート
		JumpWarp,      // ジャンプワープ
		StandbyJetCannon, // ジェットキャノン開始ステート
		JetCannon, // ジェットキャノン
		KnockBack, // ノックバック
		PsychokinesisKnockBack, // 念動力によるノックバック
		Valkyrie, // ヴァルキリー
		PlayingSkillNormalMove, // スキル中の通常移動（チャージ攻撃など）
		Max,
	}
}

internal static class EnemyExtension {
	public static EnemyParam GetParam(this InGameManager.Enemy enemy)
	{
		var param = enemy.param;
		var step = enemy.step;

		// Each step value is in thousandths: base atk 200 with step.atk 1500 gives 200 * 1500 /
		// 1000 = 300, and integer division drops any fraction. Only hp is multiplied as long
		// before dividing, so a large hp times its step stays in range until the division.
		EnemyParam data = new EnemyParam() {
			hp = (int)((long)param.hp * step.hp / 1000),
			atk = param.atk * step.atk / 1000,
			def = param.def * step.def / 1000,
			hit = param.hit * step.hit / 1000,
			agi = param.agi * step.agi / 1000,
			level = param.level * step.level / 1000,
			eFireAtk = param.eFireAtk * step.eFireAtk / 1000,
			eWaterAtk = param.eWaterAtk * step.eWaterAtk / 1000,
			eThunderAtk = param.eThunderAtk * step.eThunderAtk / 1000,
			eDarkAtk = param.eDarkAtk * step.eDarkAtk / 1000,
			eLightAtk = param.eLightAtk * step.eLightAtk / 1000,
		};
		return data;
	}

	/// <summary>
	/// Plain holder for the scaled values, with no link back to the enemy it came from.
	/// </summary>
	public class EnemyParam {
		public int hp;

		public int atk;
		public int def;
		public int hit;
		public int agi;
		public int level;

		public int eFireAtk;
		public int eWaterAtk;
		public int eThunderAtk;
		public int eDarkAtk;
		public int eLightAtk;
	}
}
