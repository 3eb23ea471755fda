/// @file ShiftAttack.cs
/// @brief
/// スキル
/// シフトアタック
/// 通常攻撃と連動する
using System;
using UnityEngine;

public class ShiftAttack : SpecialAction
{
	public ShiftAttack()
	{
	}

	public override int GetID()
	{
		return (int)Refer.SpecialActionType.ShiftAttack;
	}

	/// <summary>
	/// Pairs a shift-attack skill id with the special action type set on the controller while it
	/// plays.
	/// </summary>
	public class SkillInfo
	{
		public int skillId;
		public Refer.SpecialActionType specialActionType;
		
		public SkillInfo(int skId, Refer.SpecialActionType spType)
		{
			skillId = skId;
			specialActionType = spType;
		}
	}
	
	/// <summary>
	/// Ordered cycle of shift skills; a position in this array is the shift index derived from the
	/// normal attack combo index.
	/// </summary>
	private SkillInfo[] m_SkillInfos = null;
	private SkillInfo[] SkillInfos
	{
		get { return m_SkillInfos; }
	}
	
	/// <summary>
	/// Cache of the skill ids in m_SkillInfos, rebuilt by SetSkillInfo and read by IsShiftSkill,
	/// GetShiftSkillIndex and NormalIdxToShiftIdx.
	/// </summary>
	private int[] ShiftSkillIds = null;
	private float m_RuneDriveHealRate = 0f;
	private float RuneDriveHealRate
	{
		get { return m_RuneDriveHealRate; }
	}
	
	public override void Setup(Player player)
	{
		base.Setup(player);
		
		UserInfoModel.Param.ShiftAttackInfo shiftAttackInfo = Singleton<GlobalDataManager>.I.m_Player.info.shiftAttackInfo;
		if (shiftAttackInfo != null)
		{
			// シフトアタック成功時のルンドライブ回復割合を受け取る
			m_RuneDriveHealRate = shiftAttackInfo.rdHealRate;
		}
	}
	
	/// <summary>
	/// Checks the global ActionSkillTable rather than this instance's list, so it answers for any
	/// skill whose subType is one of the four shift attack types.
	/// </summary>
	public static bool IsShiiftAttackSkill(int _skillId)
	{
		if (ActionSkillTable.Datas.ContainsKey(_skillId))
		{
			ActionSkillTable.Data skillData = ActionSkillTable.Datas[_skillId];
			if (skillData == null)
			{
				return false;
			}
			
			// シフトアタックで指定されているアクションＳＫＩＬＬタイプかどうか判定
			if (skillData.subType == (int)Refer.SpecialActionType.ShiftAttack ||
				skillData.subType == (int)Refer.SpecialActionType.ShiftAttack2 ||
				skillData.subType == (int)Refer.SpecialActionType.ShiftAttack3 ||
				skillData.subType == (int)Refer.SpecialActionType.ShiftAttack4)
			{
				return true;
			}
		}

		return false;
	}

	public void SetSkillInfo(SkillInfo[] infos)
	{
		m_SkillInfos = infos;
		
		// SetSkillInfo needs a non-null array, because GetSkillIds reads SkillInfos.Length.
		ShiftSkillIds = GetSkillIds();
	}
	public int[] GetSkillIds()
	{
		int[] ids = new int[SkillInfos.Length];
		for (int i = 0; i < SkillInfos.Length; ++i)
		{
			ids[i] = SkillInfos[i].skillId;
		}
		return ids;
	}
	private void TryPlayShiftAttackByComboIdx(UserController uc)
	{
		if (uc == null || owner == null)
		{
			return;
		}

		// The combo is continued before the index check, so it happens even when no shift action
		// fires.
		owner.NormalAttackComboContinue();

		// Out-of-range normal indices map to 0, so the range check below fails only when
		// SkillInfos is empty.
		int shiftIdx = NormalIdxToShiftIdx(uc.NormalAttackIndex);
		if (shiftIdx >= 0 && shiftIdx <= SkillInfos.Length - 1)
		{	
			TryPlayShiftAction(uc, shiftIdx);
		}
	}
	
	////次に出すシフトアタックスキルのIDを保持しておく変数
	private int m_NextShiftAttackSkillId = -1;
	
	private void TryPlayShiftAction(UserController uc, int idx)
	{
		SkillInfo info = SkillInfos[idx];
		if (info == null)
		{
			return;
		}
		
		// 次のシフトアタック可能技IDのインデックスを取得
		int nextShiftAttackIdx = idx + 1;
		// Wraps around so the shift attacks cycle: with three skills, idx 2 gives next index 0.
		if (SkillInfos.Length <= nextShiftAttackIdx)
		{
			// ShiftAttackを丸く回すため最終分の場合はインデックス最初に設定
			nextShiftAttackIdx = 0;
		}
		
		SkillInfo nextShiftAttackInfo = SkillInfos[idx];
		if (nextShiftAttackInfo == null)
		{
			return;
		}
		
		// 次に使うシフトアタック技のIDを保持しておく
		m_NextShiftAttackSkillId = SkillInfos[nextShiftAttackIdx].skillId;
		
		int skillId = info.skillId;
		if (uc == null || skillId < 1)
		{
			return;
		}
		
		// SP不足チェック
		if (!IsSatisfySpForShiftAttack(skillId))
		{
			return;
		}

		// After invoking, the controller's next type becomes ShiftAttack plus the next index,
		// which assumes the ShiftAttack types are consecutive enum values; next index 1 gives
		// ShiftAttack + 1.
		uc.InvokeSpecialAttack(skillId, false);

		// シフトアタックスキルの次のスキルタイプを再設定
		uc.NextSpecialAttackType = (Refer.SpecialActionType)((int)Refer.SpecialActionType.ShiftAttack + nextShiftAttackIdx);
		uc.SpecialActionType = info.specialActionType;

		// Blocks IsControllable, ChargeStartAction and recharging until OnActionEnd clears the
		// flag.
		m_IsPlayingShiftAttack = true;

		// フリックで次段へ
		owner.NormalAttackComboContinue();

		// シフトアタックのインデックス更新
		uc.UpdateNormalAttackIndex(SkillInfos.Length);
	}
	public bool IsShiftSkill(int _skillId)
	{
		if (_skillId < 1
			|| ShiftSkillIds == null
			|| ShiftSkillIds.Length < 1
		)
		{
			return false;
		}

		for (int i = 0; i < ShiftSkillIds.Length; ++i)
		{
			if (ShiftSkillIds[i] == _skillId)
			{
				return true;
			}
		}

		return false;
	}
	/// <summary>
	/// Returns the last matching position, or -1 when the id is below 1, absent, or the cache is
	/// unset.
	/// </summary>
	private int GetShiftSkillIndex(int _skillId)
	{
		int index = -1;
		if (_skillId < 1
			|| ShiftSkillIds == null
		)
		{
			return index;
		}
		
		for (int i = 0; i < ShiftSkillIds.Length; ++i)
		{
			if (ShiftSkillIds[i] == _skillId)
			{
				index = i;
			}
		}
		
		return index;
	}
	/// <summary>
	/// Only a PlayerStateAction current state yields a skill id; any other state, or a null player,
	/// gives -1.
	/// </summary>
	private int GetPlayerPlayingSkillId(Player player)
	{
		if (player == null || player.StateContext.CurrentState.GetID() != (int)Refer.State.Action)
		{
			return -1;
		}
		
		PlayerStateAction playerStateAction = player.StateContext.CurrentState as PlayerStateAction;
		if (playerStateAction != null)
		{
			return playerStateAction.SkillId;
		}
		return -1;
	}
	private int NormalIdxToShiftIdx(int nmrIdx)
	{
		int shiftIdx = nmrIdx;

		if (shiftIdx < 0 || ShiftSkillIds == null || shiftIdx >= ShiftSkillIds.Length)
		{
			// 範囲外ならば、リセット
			shiftIdx = 0;
		}
		
		return shiftIdx;
	}

	/// <summary>
	/// シフトアタック発動に必要なSPを満たしているか
	/// </summary>
	/// <returns><c>true</c>, if satisfy spfor shift attack was ised, <c>false</c> otherwise.</returns>
	/// <param name="actionSkillId">Action skill identifier.</param>
	private bool IsSatisfySpForShiftAttack(int actionSkillId)
	{
		// Compares SP truncated to int against the skill's cost, e.g. 29.9 SP fails a cost of 30.
		if (owner == null || ((int)owner.Sp < owner.GetNeedSPforActionSkill(actionSkillId)))
		{
			return false;
		}
		return true;
	}
	private bool CanShiftAttack()
	{
		// With a stage present, only the Boss and ResultBegin stage states allow shifting, and
		// only while not warping; every other stage state returns false.
		if (Singleton<StageManager>.IsValid())
		{
			switch (Singleton<StageManager>.I.StateContext.CurrentState.GetID())
			{
				case(int)Refer.State.Boss:
				case(int)Refer.State.ResultBegin:
				if (!Singleton<StageManager>.I.IsDuringWarp)
				{
					break;
				}
				return false;

				default:
				return false;
			}
		}
		
		if (Singleton<InGameManager>.IsValid()
			   && Singleton<InGameManager>.I.IsValidOperation
		)
		{
			// 続行可能
		}
		else
		{
			return false;
		}
		
		if (owner == null)
		{
			return false;
		}
		
		if (owner.IsDead())
		{
			return false;
		}
		
		// カウントダウンデス
		CharacterStatus characterStatusCountdownDeath = owner.GetStatus(Refer.Status.CountdownDeath);
		if (characterStatusCountdownDeath != null)
		{
			CharacterStatusCountdownDeath countdownDeath = characterStatusCountdownDeath as CharacterStatusCountdownDeath;
			if (countdownDeath.IsEndWithoutStateId())
			{
				return false;
			}
		}
		
		// 運搬中
		if (owner.isCarrying() || owner.IsCarryingStyleChange())
		{
			return false;
		}
		
		// The Idle, Move and Action player states pass; any other state blocks the shift.
		int stateId = owner.StateContext.CurrentState.GetID();
		switch (stateId)
		{
			case (int)Refer.State.Idle:
			case (int)Refer.State.Move:
				// 続行可能
			break;
			
			case (int)Refer.State.Action:
			break;
			
			default:
			// シフト不可
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// アクション終了
	/// </summary>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		// コンボアクション終了するので先にフラグ戻す
		m_IsPlayingShiftAttack = false;

		// The playing flag is cleared before every early return here, so control unblocks whenever
		// a shift action ends.
		if (!CanShiftAttack())
		{
			// シフト不能な状態は外で判定
			return;
		}
		
		// Chaining needs a UserController that is still charging; any other controller stops here.
		UserController uc = owner.controller as UserController;
		// チャージが始まっていない場合
		// ユーザープレイヤーじゃない場合は走ってこない
		if (uc == null || (uc != null && !uc.IsCharge()))
		{
			return;
		}
		
		// コンボ一致チェック
		switch (owner.StateContext.CurrentState.GetID())
		{
			// 解釈：この状態の時はシフトアタックWを出してる筈なのでツリー移行中のこの段で常に一致してる事にしてる筈
			case (int)Refer.State.Idle:
			case (int)Refer.State.Move:
				// チェック対象外
				break;
				
			// アクションの最後にシフトアタック戻し動作が入るので、skillIdチェックを無くした
			default:
			
				// 次に発動させようとしてたシフトアタック技と一致するか
				if (owner.GetCurrentSkillId() != m_NextShiftAttackSkillId)
				{
					// In any state other than Idle or Move, the finished skill must be the one
					// TryPlayShiftAction queued, otherwise the chain stops.
					return;
				}
			break;
		}
		
		TryPlayShiftAttackByComboIdx(uc);
	}
	
	//自分でスキルを一定時間使用禁止しているか
	private bool m_IsPlayingShiftAttack = false;

	// スキルの使用がコントロール可能か
	public override bool IsControllable()
	{
		return !m_IsPlayingShiftAttack;
	}

	public override void ChargeStartAction(UserController uc)
	{
		// Ignored while a shift attack plays, so holding a charge cannot restart the chain
		// mid-action.
		if (SkillInfos == null || m_IsPlayingShiftAttack)
		{
			return;
		}
		
		if (!CanShiftAttack())
		{
			return;
		}

		int playingSkillId = GetPlayerPlayingSkillId(owner);

		bool canPlayTemp = false;
		int stateId = owner.StateContext.CurrentState.GetID();
		switch (stateId)
		{
			case (int)Refer.State.Idle:
			case (int)Refer.State.Move:
				// 走れるプレイヤー
				canPlayTemp = true;
				break;
		}

		// 通常攻撃アクション中
		if (!canPlayTemp && InGameUtility.IsNormalAttack(playingSkillId))
		{
			canPlayTemp = true;
		}

		// 構え攻撃アクション中
		if (InGameUtility.IsSpecialActionTypeSkillId(playingSkillId, Refer.SpecialActionType.RollingAttack))
		{
			canPlayTemp = true;
		}

		// A shift can start from Idle or Move, during a normal attack, or during a RollingAttack
		// stance, whose check applies in any state.
		if (canPlayTemp)
		{
			// シフトアタック開始
			TryPlayShiftAttackByComboIdx(uc);
		}
	}
	public override bool CanChargeDoneIdle(UserController uc)
	{
		// When shifting is impossible the idle transition is allowed. Otherwise a playing shift
		// attack, a normal attack or a RollingAttack keeps the player out of idle.
		if (!CanShiftAttack())
		{
			// シフトアタック(通常攻撃 && RollingAttack以外)中なら待機へ遷移させない
			// シフトアタック不能な状態は外で判定
			return true;
		}
		
		if (m_IsPlayingShiftAttack)
		{
			return false;
		}
		
		// 通常攻撃中か
		if (InGameUtility.IsNormalAttack(GetPlayerPlayingSkillId(owner)))
		{
			return false;
		}
		
		// 構え攻撃か
		if (InGameUtility.IsSpecialActionTypeSkillId(GetPlayerPlayingSkillId(owner), Refer.SpecialActionType.RollingAttack))
		{
			return false;
		}
		
		return true;
	}
	public override bool CanChargeAttack()
	{
		// Outside shiftable conditions only a playing shift attack blocks a recharge; inside them
		// a normal attack blocks it too.
		if (!CanShiftAttack())
		{
			// シフトアタック(通常攻撃 && RollingAttack以外)中なら再度チャージさせない
			return !m_IsPlayingShiftAttack;
		}

		// 通常攻撃中か
		if (InGameUtility.IsNormalAttack(GetPlayerPlayingSkillId(owner)))
		{
			// 通常攻撃中はアクションチェンジさせない
			return false;
		}
		
		return !m_IsPlayingShiftAttack;
	}

	public override bool IsSkillWithDrawingPunicon(int _skillId)
	{
		// 通常攻撃中
		if (InGameUtility.IsNormalAttack(_skillId))
		{
			return true;
		}
		
		// 構え攻撃中
		if (InGameUtility.IsSpecialActionTypeSkillId(_skillId, Refer.SpecialActionType.RollingAttack))
		{
			return true;
		}
		
		// シフトアタック中
		if (IsShiftSkill(_skillId))
		{
			return true;
		}

		return false;
	}

	public override void OnTouchUp()
	{
		// Acts only while a shift attack plays; releasing the touch clears the queued next special
		// attack type.
		if (!m_IsPlayingShiftAttack)
		{
			return;
		}

		UserController uc = owner.controller as UserController;
		if (uc != null)
		{
			uc.NextSpecialAttackType = Refer.SpecialActionType.None;

			if (!uc.IsInvokeNextNormalAttack)
			{
				// チャージ中ならば、何もしない
				if (uc.IsCharge())
				{
					return;
				}

				// プレイ中の技IDを取得
				int formerlyPlayingSkillId = GetPlayerPlayingSkillId(owner);
				if (formerlyPlayingSkillId < 1)
				{
					return;
				}
				
				// シフトアタックのスキルでない場合
				if (!IsShiftSkill(formerlyPlayingSkillId))
				{
					return;
				}

				// Queues the step after the playing shift skill, wrapping to 0 at the owner's
				// ComboNum, e.g. index 2 with ComboNum 3 gives 0.
				int nextIndex = GetShiftSkillIndex(formerlyPlayingSkillId) + 1;
				if (nextIndex < 0 || nextIndex >= owner.ComboNum)
				{
					nextIndex = 0;
				}

				// 専用 モーションコンボから、入力に応じてシフトアタックを発動
				uc.IsInvokeNextNormalAttack = true;
				uc.NormalAttackIndex = nextIndex;
				uc.tmpNormalAttackIndex = nextIndex;
			}
		}
	}
	
}
