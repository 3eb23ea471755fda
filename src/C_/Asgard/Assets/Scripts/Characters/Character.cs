/*
 * Runs a character's tap-loop skills, replays action skips received in co-op play, applies skill
 * helpers (status protection, revenge attack, cut-ins) and queries and applies status effects. A
 * tap-loop skill subscribes OnTapLoopSkill to the UserController short-tap delegate. Each tap pays
 * SP through UseTapLoopSp and then skips the current CharacterStateAction to either the loop index
 * or the cancel index, broadcasting a Coop_Model_ActionSkip when synchronized;
 * OnActionHandleCoopEvent performs the matching skip from such a model, and ResetTapLoopAction
 * unsubscribes and clears the shared flags. Statuses live in statusList, indexed by Refer.Status
 * value, which every lookup and counting helper reads. The SetupStatusImpl overloads resolve hit
 * data from AttackTable, optionally enhance it for the attacker, and record the adder, while
 * SetupStatusImplFromAilments takes the abnormal state from a faint, a hit entry or the attacker's
 * weapon and dispatches to the matching setup method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using InGame;

/// <summary>
/// キャラクター基底クラス
/// プレイヤー、エネミー問わず継承する
/// </summary>
public partial class Character : StageObject
{
    /// <summary>
    /// 1フレーム待ってから現在のアクションをスキップし、アニメーションを先頭に戻す.
    /// </summary>
    public IEnumerator SkipCurrentActionAnimationReset(CharacterStateAction stateAction, int index)
    {
        // Waits one frame before skipping, so the skip lands on the next coroutine step; the state
        // is read again below because it may have changed during that frame.
        yield return null;

        // The current state is used for the skip, and the passed stateAction is only checked for
        // null.
        CharacterStateAction nowState = this.StateContext.CurrentState as CharacterStateAction;
        if (stateAction != null && nowState != null)
        {
            nowState.SkipCurrentAction(index);
            // The skip may move nowPlayingActionId past the last action. For example, with 3
            // actions and an id of 3, no clip is rewound and the list is not indexed out of range.
            if (nowState.nowPlayingActionId < nowState.actions.Count)
            {
                string animName = nowState.actions[nowState.nowPlayingActionId].aot.currentActionObj.animeName;
                // Rewinds the new action's clip, found by name in the legacy Animation component,
                // so it plays from its first frame.
                animation[animName].time = 0f;
            }
        }
    }

    /// <summary>
    /// タップループ中のタップ処理.
    /// </summary>
    private void OnTapLoopSkill(Vector2 pos)
    {
        // Only one tap is handled per loop step; m_tapLoopTapped stays true until
        // ResetTapLoopAction clears it.
        if (!m_tapLoopRegistered || m_tapLoopTapped)
        {
            return;
        }

        // The || short-circuits, so when the count already exceeds the maximum no SP is spent. For
        // example, with m_tapLoopMax 3 and m_tapLoopCount 4, the cancel path runs directly. An SP
        // failure also leads here.
        if (m_tapLoopCount > m_tapLoopMax || !UseTapLoopSp())
        {
            // 継続できないのでキャンセル側のアクションへ.
            if (m_tapLoopCancelIndex >= 0)
            {
                // Marking the tap as handled stops later taps in the same step from starting a
                // second cancel skip.
                m_tapLoopTapped = true;
                CharacterStateAction cancelAction = this.StateContext.CurrentState as CharacterStateAction;
                if (cancelAction != null)
                {
                    StartCoroutine(SkipCurrentAction(cancelAction, m_tapLoopCancelIndex));
                }

                // Only a synchronized session with IsOriginal true broadcasts.
                // OnActionHandleCoopEvent handles models of this type, and this model is built
                // with true while the continue path below uses false.
                if (CoopManager.IsSynchronize && IsOriginal)
                {
                    Coop_Model_ActionSkip cancelModel = new Coop_Model_ActionSkip(0, 13, true);
                    // The packet names this character by its stage object ID so the receiving side
                    // can find the matching object.
                    cancelModel.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
                    Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_ActionSkip>(cancelModel, false, null);
                }
            }
            return;
        }

        // Set before the effect and the skip so a second tap in the same frame is rejected by the
        // guard above.
        m_tapLoopTapped = true;
        PlayEffect(TapLoopEffectId, "Root", Vector3.zero);

        // A negative loop index means there is no action to jump to, but the effect and the
        // broadcast still happen.
        if (m_tapLoopIndex >= 0)
        {
            CharacterStateAction loopAction = this.StateContext.CurrentState as CharacterStateAction;
            if (loopAction != null)
            {
                StartCoroutine(SkipCurrentAction(loopAction, m_tapLoopIndex));
            }
        }

        if (CoopManager.IsSynchronize && IsOriginal)
        {
            Coop_Model_ActionSkip loopModel = new Coop_Model_ActionSkip(0, 13, false);
            loopModel.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
            Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_ActionSkip>(loopModel, false, null);
        }
    }

    /// <summary>
    /// タップループに必要なSPを消費する.
    /// </summary>
    /// <returns>消費できればtrue.</returns>
    private bool UseTapLoopSp()
    {
        // Only a Player has SP, so for any other character this returns false and the tap loop
        // always ends on the cancel path.
        Player player = this as Player;
        if (player == null)
        {
            return false;
        }

        // A positive cost is a fixed SP amount. A negative one spends the current skill's SP, and
        // zero is free. For example, with a cost of 30 and Sp 25 it returns false and deducts
        // nothing, while Sp 40 deducts 30.
        if (m_tapLoopNeedSp > 0)
        {
            // Sp is converted to int before the comparison, so any fraction is dropped first.
            if ((int)player.Sp < m_tapLoopNeedSp)
            {
                return false;
            }
            player.AddSp(-m_tapLoopNeedSp, false, false);
        }
        else if (m_tapLoopNeedSp != 0)
        {
            // 負の値の場合は現在のスキルのSPを消費する.
            int skillId = GetCurrentSkillId();
            // With a negative cost the check and the spend both go through the current skill's own
            // SP rather than a number.
            if (!player.HasSkillSp(skillId))
            {
                return false;
            }
            player.UseActionSkillSp(skillId, true, false);
        }

        // Reached after a successful deduction, or with a zero cost that spends nothing.
        return true;
    }

    /// <summary>
    /// タップループ状態の解除.
    /// </summary>
    private void ResetTapLoopAction()
    {
        // Unsubscribes only when registered, and only if the controller is a UserController, which
        // is where the tap handler was attached.
        if (m_tapLoopRegistered)
        {
            UserController userController = controller as UserController;
            if (userController != null)
            {
                userController.OnShortTapDelegate -= OnTapLoopSkill;
            }
        }

        // The flags are cleared whether or not a handler was removed, so calling this again leaves
        // the same cleared state.
        m_tapLoopRegistered = false;
        m_tapLoopTapped = false;
        m_tapLoopCount = 0;
    }

    /// <summary>
    /// 協力プレイで受信したアクションスキップの反映.
    /// </summary>
    public void OnActionHandleCoopEvent(Coop_Model_ActionSkip model)
    {
        // The int from the packet is cast to the enum, and any value without a case below is
        // ignored.
        switch ((ActionSkipConditionType)model.actionSkipConditionType)
        {
            case ActionSkipConditionType.OnTouch:
                // A non-cancel touch model changes nothing. For a cancel, model.data is the action
                // index to skip to.
                if (model.cancel)
                {
                    CharacterStateAction touchAction = this.StateContext.CurrentState as CharacterStateAction;
                    if (touchAction != null)
                    {
                        StartCoroutine(SkipCurrentAction(touchAction, model.data));
                    }
                }
                break;

            case ActionSkipConditionType.TapLoopSkillStart:
                // A packet that arrives while no tap loop is registered locally is dropped.
                if (m_tapLoopRegistered)
                {
                    // Marks the step as handled so a local tap cannot also act on it.
                    m_tapLoopTapped = true;
                    if (model.cancel)
                    {
                        // This branch requires a cancel index greater than zero.
                        if (m_tapLoopCancelIndex > 0)
                        {
                            CharacterStateAction cancelAction = this.StateContext.CurrentState as CharacterStateAction;
                            if (cancelAction != null)
                            {
                                StartCoroutine(SkipCurrentAction(cancelAction, m_tapLoopCancelIndex));
                            }
                        }
                    }
                    else if (m_tapLoopIndex >= 0)
                    {
                        CharacterStateAction loopAction = this.StateContext.CurrentState as CharacterStateAction;
                        if (loopAction != null)
                        {
                            StartCoroutine(SkipCurrentAction(loopAction, m_tapLoopIndex));
                        }
                    }
                }
                break;
        }
    }

	#region Skills
	#region Temporary

	/// <summary>
    /// アクション中のステータス保護状態設定.
    /// </summary>
    /// <param name="args">args.</param>
    protected void ProtectStatusDuringAction(object[] args)
    {
      // args[0] must be a boxed bool and every later entry a boxed Refer.Status. For example,
      // {true, A, B} protects A and B. Any other boxed type throws InvalidCastException on
      // unboxing.
      bool enable = (bool)args[0];
      for (int i = 1; i < args.Length; ++i) {
        m_StatusHolder.SetTargetStatus((Refer.Status)args[i], enable);
      }
    }

	protected void StartRevengeAttack(object[] args)
	{
		// Created once on first use and then reused for later revenge attacks.
		if (m_revengeAttack == null)
		{
			m_revengeAttack = new RevengeAttack();
		}

		// The argument array is passed on unchanged for RevengeAttack.Start to read.
		m_revengeAttack.Start(this, args);
	}

	protected void SkipRevengeAttack(int index)
	{
		// A skip request is ignored when no revenge attack has been created or the current one is
		// not active.
		if (IsActiveRevengeAttack())
		{
			m_revengeAttack.SkipAction(index);
		}
	}

	protected bool IsActiveRevengeAttack()
	{
		// Both conditions are needed, because the field stays null until the first
		// StartRevengeAttack.
		if (m_revengeAttack != null && m_revengeAttack.isActive)
		{
			return true;
		}

		return false;
	}

    /// <summary>
    /// 現在のアクションで行われているアクション終了通知.
    /// 再生中のアクションが終了したタイミングで呼ばれる.
    /// </summary>
    public virtual void OnFinishAction(int skillId)
	{
        // By default, the end of an action returns the character to idle; overrides can replace
        // this.
        Idle(false);
	}

	protected void ShowCutIn(object[] args)
	{
		// args needs exactly these nine boxed types in this order: int, int, string, and float,
		// then Vector3 twice, then float three times. An unboxing mismatch throws.
		int spriteId = (int)args[0];
		int bgId = (int)args[1];
		string msg = (string)args[2];
		float viewTime = (float)args[3];
		// The offset and the scale are unboxed as Vector3 and converted to Vector2, which drops
		// the z component.
		Vector2 charaImgOffset = (Vector3)args[4];
		Vector2 charaImgScale = (Vector3)args[5];
		float slashDeg = (float)args[6];
		float sizeDeg = (float)args[7];
		float posY = (float)args[8];
		StartCutInUI(spriteId, bgId, msg, viewTime, charaImgOffset, charaImgScale, slashDeg, sizeDeg, posY);
	}

	protected void StartCutInUI(int spriteId, int bgId, string msg, float viewTime, Vector2 charaImgOffset, Vector2 charaImgScale, float slashDeg, float sizeDeg, float posY)
	{
		// Forwards every value unchanged to the in-game UI's upper cut-in.
		Singleton<InGameManager>.I.InGameUI.PlayCutInUpper(spriteId, bgId, msg, viewTime, charaImgOffset, charaImgScale, slashDeg, sizeDeg, posY);
	}

	/// <summary>
	/// 檻弾の削除フラグを設定する.
	/// </summary>
	/// <param name="enable">有効にするなら true、無効にするなら false</param>
	protected void SetDeleteCageBulletFlag(bool enable)
	{
		IsDeleteCageBullet = enable;
	}

	public static bool IsDownStatus(Refer.Status statusId)
    {
        // A status counts as down if it appears in either the downStatuses array or the
        // debuffStatuses array.
        if (Array.IndexOf(downStatuses, statusId) >= 0) { return true; }
        if (Array.IndexOf(debuffStatuses, statusId) >= 0) { return true; }

        return false;
    }

    // 状態異常計算設定をステータスへ変換
    public Refer.Status AbnormalStateToStatus(Refer.AbnormalState abnormalStateId)
    {
        // Maps each abnormal state to its status, and several names differ between the two enums,
        // such as Flame to Burning, Slow to SpeedDown, Dark to Darkness and WeakDebuffState to
        // WeakDebuff.
        switch (abnormalStateId)
        {
            case Refer.AbnormalState.Flame:           return Refer.Status.Burning;
            case Refer.AbnormalState.Slow:            return Refer.Status.SpeedDown;
            case Refer.AbnormalState.Shock:           return Refer.Status.Shock;
            case Refer.AbnormalState.DontMove:        return Refer.Status.DontMove;
            case Refer.AbnormalState.Poison:          return Refer.Status.Poison;
            case Refer.AbnormalState.SuperiorPoison:  return Refer.Status.SuperiorPoison;
            case Refer.AbnormalState.Dark:            return Refer.Status.Darkness;
            case Refer.AbnormalState.Freeze:          return Refer.Status.Freeze;
            case Refer.AbnormalState.SpPoison:        return Refer.Status.SpPoison;
            case Refer.AbnormalState.Sleep:           return Refer.Status.Sleep;
            case Refer.AbnormalState.Confusion:       return Refer.Status.Confusion;
            case Refer.AbnormalState.DevilFreeze:     return Refer.Status.DevilFreeze;
            case Refer.AbnormalState.ChocolateCovered: return Refer.Status.ChocolateCovered;
            case Refer.AbnormalState.HpSpControl:     return Refer.Status.HpSpControl;
            case Refer.AbnormalState.Infect:          return Refer.Status.Infect;
            case Refer.AbnormalState.Stickiness:      return Refer.Status.Stickiness;
            case Refer.AbnormalState.SkillBan:         return Refer.Status.SkillBan;
            case Refer.AbnormalState.TimeScale:        return Refer.Status.TimeScale;
            case Refer.AbnormalState.TimeStop:         return Refer.Status.TimeStop;
            case Refer.AbnormalState.SuperiorSleep:    return Refer.Status.SuperiorSleep;
            case Refer.AbnormalState.SuperiorFlame:    return Refer.Status.SuperiorBurning;
            case Refer.AbnormalState.LockOn:            return Refer.Status.LockOn;
            case Refer.AbnormalState.Dominant:          return Refer.Status.Dominant;
            case Refer.AbnormalState.SuperiorFaint:     return Refer.Status.SuperiorFaint;
            case Refer.AbnormalState.DebuffAtkDown:     return Refer.Status.DebuffAtkDown;
            case Refer.AbnormalState.DebuffDefDown:     return Refer.Status.DebuffDefDown;
            case Refer.AbnormalState.DebuffAllElementDown:     return Refer.Status.DebuffAllElementDown;
            case Refer.AbnormalState.DebuffSprDown:     return Refer.Status.DebuffSprDown;
            case Refer.AbnormalState.DebuffAllStatusDown:     return Refer.Status.DebuffAllStatusDown;
            case Refer.AbnormalState.DebuffParamDown:     return Refer.Status.DebuffParamDown;
            case Refer.AbnormalState.DebuffHealEnhanceBlock:     return Refer.Status.DebuffHealEnhanceBlock;
            case Refer.AbnormalState.DebuffWeakBlockDown:     return Refer.Status.DebuffWeakBlockDown;
            case Refer.AbnormalState.WeakDebuffState:                           return Refer.Status.WeakDebuff;
        }

        // Any state without a case, including AbnormalState.None, yields Status.None.
        return Refer.Status.None;
    }
	#endregion  // Temporary
	#endregion  // Skills

	//---------------------------------------------------------------------
	#region Status
	public Color StatusColor {
		get { return this._statusColor; }
		set { this._statusColor = value; }
	}

	/// <summary>
	/// 状態に応じたキャラクターの発光色の上書き.
	/// </summary>
	/// <param name="owner">キャラクターの発光色を上書きした対象</param>
	/// <param name="color">キャラクターの変更後の発光色</param>
	public void SetStatusColor(MonoBehaviour owner, Color color)
	{
		// Entries are keyed by the owner's instance ID so each owner can later remove only its own
		// color override.
		statusColorStack.Add(owner.GetInstanceID(), color);
		UpdateStatusColor();
	}

	/// <summary>
	/// 状態に応じたキャラクターの発光色の上書きの解除.
	/// </summary>
	/// <param name="owner">指定したキャラクターの発光色の上書き対象</param>
	public void RemoveStatusColor(MonoBehaviour owner)
	{
		// When the last entry is removed, UpdateStatusColor returns early and StatusColor keeps
		// the color it already had.
		statusColorStack.Remove(owner.GetInstanceID());
		UpdateStatusColor();
	}

	/// <summary>
	/// 状態に応じたキャラクターの発光色の上書きに従って、キャラクターの発光色を変化.
	/// </summary>
	protected void UpdateStatusColor()
	{
		if (statusColorStack == null) { return; }

		int count = statusColorStack.Count;
		if (count <= 0) { return; }

		// The most recently added entry wins. For example, if A adds red and then B adds blue, the
		// color is blue, and after B is removed it is red again.
		Color color = (Color)statusColorStack[count - 1];

		this.StatusColor = color;
	}

    /// <summary>
    /// ステータスを返す.
    /// </summary>
    /// <returns>ステータス.</returns>
    /// <param name="statusId">ステータス種類ID.</param>
    public CharacterStatus GetStatus(Refer.Status statusId)
    {
        // The Refer.Status value is the array index. An out-of-range value returns null instead of
        // throwing, and null also means the status is not present.
        int index = (int)statusId;
        if (index < 0 || index >= statusList.Length)
            return null;

        return statusList[index];
    }

    /// <summary>
    /// ステータス配列を返します.
    /// </summary>
    /// <returns>ステータス配列.</returns>
    public CharacterStatus[] GetStatusList()
    {
        return statusList;
    }

    public CharacterStatus GetStatusByRealStatusId(Refer.Status statusId)
    {
      CharacterStatus findStatus = null;
      switch (statusId)
      {
        // MentalConcentrationLv2 has no slot of its own, so it is found in the MentalConcentration
        // slot, and only when that status's RealStatausId equals 210.
        case Refer.Status.MentalConcentrationLv2:
          CharacterStatus status = GetStatus(Refer.Status.MentalConcentration);
          if (status != null && status.RealStatausId == 210)
          {
            findStatus = status;
          }
          break;
        default:
          // Every other ID uses the plain slot lookup.
          findStatus = GetStatus(statusId);
          break;
      }

      return findStatus;
    }

    /// <summary>
    /// ステータス配列をセットする.
    ///
    /// 主にスキルストックから状態異常ステータスを適用する場合のみ使用する
    /// </summary>
    /// <param name="list">List.</param>
    public void SetStatusList(CharacterStatus[] list)
    {
        // Replaces the array reference itself, so later reads and writes go through the passed
        // array.
        statusList = list;
    }

    /// <summary>
    /// 保有中のCharacterStatusに対し訪問する
    /// </summary>
    public void ForEachStatus(Action<CharacterStatus> visit)
    {
      if (statusList != null)
      {
        // The bound is the fixed 290 rather than the array length, so statusList must hold at
        // least 290 entries or indexing throws.
        for (int i = 0; i < 290; ++i)
        {
          CharacterStatus cs = statusList[i];
          if (cs != null)
          {
            visit(cs);
          }
        }
      }
    }

    /// <summary>
    /// 指定したステータスがブロック可能か.
    /// </summary>
    /// <param name="statusId">ステータスID.</param>
    /// <returns>ブロック可能であればtrue.</returns>
    public virtual bool IsBlockStatus(Refer.Status statusId)
    {
        // Any one of these blocks the status: block parameters, ailment conditions, an active
        // TimeStop or either barrier check. The first match returns true.
        if (m_blockParams.IsBlockStatus(statusId)) { return true; }
      if (this.statusAilmentCondtions != null && this.statusAilmentCondtions.IsBlockStatus(this, statusId)) {
        return true;
      }

        if (IsStatusActive(Refer.Status.TimeStop)) { return true; }

        if (this.IsBarrierStatus(statusId)) { return true; }
        if (this.IsBarrierStatusDown(statusId)) { return true; }
     
        return false;
    }

    /// <summary>
    /// 指定したステータス解除の有効判定を行う
    /// </summary>
    /// <param name="val">入力ボタンが押された値</param>
    /// <returns>有効な値</returns>
    public bool IsEnableStatusRecovery(int val)
    {
      // This helper walks the non-null slots and returns true at the first index the given
      // predicate accepts.
      Func<Func<int, bool>, bool> validatedStatus = (Func<int, bool> checkFunc) => {
        int statusSize = this.statusList.Length;
        for (int i = 0; i < statusSize; ++i)
        {
          if (this.statusList[i] == null)
          {
            continue;
          }

          if (checkFunc(i))
          {
            return true;
          }
        }
        return false;
      };

      // The button value is cast to the enum, and None or any value without a case returns false.
      EnableRecoveryStauts buttonValue = (EnableRecoveryStauts)val;
      switch (buttonValue)
      {
        case EnableRecoveryStauts.None:               // 何もなしを選んでいるなら回復発動しない.
          break;

        case EnableRecoveryStauts.AllEnable:          // スキルストックを使用した場合の回復効果.
          // With AllEnable, any status that is present makes recovery valid.
          return validatedStatus((int index) => { return true; });

        case EnableRecoveryStauts.BadStatus:          // 状態異常のみ回復.
          return validatedStatus((int index) => { return this.statusList[index].IsBad(); });

        case EnableRecoveryStauts.BuffStatus:         // バフ効果のみ回復.
          // A buff here is a status that is not bad, not a rule status and not a debuff.
          return validatedStatus((int index) => { return !this.statusList[index].IsBad() && !this.statusList[index].IsRule() && !this.statusList[index].IsDebuff(); });

        case EnableRecoveryStauts.PossessionBadStatus:      // 所持している状態異常のみ回復.
          // Beyond IsBad, this also requires CheckCharacterBadStates to accept the slot's status
          // ID.
          return validatedStatus((int index) => { return CheckCharacterBadStates((Refer.Status)index) && this.statusList[index].IsBad(); });

        case EnableRecoveryStauts.FlagBadStatus:          // 状態異常フラグで回復.
          return validatedStatus((int index) => { return this.statusList[index].IsRule(); });

        case EnableRecoveryStauts.FlagDebuffEffect:        // デバフ効果をまとめて回復.
          return validatedStatus((int index) => { return this.statusList[index].IsDebuff(); });
      }

      return false;
    }

    public bool HaveBadStatus()
    {
        // Goes through GetStatus, whose bounds check returns null for IDs beyond the array, so a
        // list shorter than 290 is handled here.
        for (int i = 0; i < 290; ++i)
        {
            Refer.Status cStatus = (Refer.Status)i;
            CharacterStatus status = GetStatus(cStatus);
            if (status != null && status.IsBad() == true)
                return true;
        }

        return false;
    }

    public bool HaveDebuffStatus()
    {
        // Returns on the first present status, so scanning backwards does not change the result.
        for (int i = downStatuses.Length - 1; i >= 0; --i)
        {
            CharacterStatus status = GetStatus(downStatuses[i]);
            if (status != null)
            {
                return true;
            }
        }
        for (int i = debuffStatuses.Length - 1; i >= 0; --i)
        {
            CharacterStatus status = GetStatus(debuffStatuses[i]);
            if (status != null)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// バフ効果系のステータスの数を返す.
    /// </summary>
    /// <returns></returns>
    public int GetBasicEnhanceStatusCount()
    {
        int ret = 0;
        // Counts how many of the basic enhance statuses are currently present.
        for (int i = 0; i < BASIC_ENHANCE_STATUSES.Length; ++i)
        {
            CharacterStatus status = GetStatus(BASIC_ENHANCE_STATUSES[i]);
            if (status != null)
            {
                ret++;
            }
        }

        return ret;
    }

    /// <summary>
    /// 加算効果系のステータスの数を返す.
    /// </summary>
    /// <returns>加算ステータスの数</returns>
    public int GetAddStatusCount()
    {
      int count = 0;

      // First counts every present status, then subtracts each category below.
      for (int i = 0, n = this.GetStatusList().Length; i < n; ++i)
      {
        CharacterStatus status = this.GetStatus((Refer.Status)i);
        if (status != null)
        {
          ++count;
        }
      }

      // A present status listed in more than one array is subtracted once per array, and the clamp
      // after the subtractions keeps the result from going below zero.
      count -= this.GetTargetStatusCount(badStatuses);
      count -= this.GetTargetStatusCount(blockNoBadStatus);
      count -= this.GetTargetStatusCount(downStatuses);
      count -= this.GetTargetStatusCount(CharacterStatusRule.ruleStatuses);
      count -= this.GetTargetStatusCount(CLASS_SKILL_STATUS);
      count -= this.GetTargetStatusCount(GAS_STATUS);
      count -= this.GetTargetStatusCount(SPECIAL_STATUS);

      if(count < 0)
      {
        count = 0;
      }

      return count;
    }

    private int GetTargetStatusCount(Refer.Status[] targetStatusArray)
    {
      int count = 0;

      // Each array entry is checked separately, so an ID listed twice counts twice when present.
      for (int i = 0; i < targetStatusArray.Length; i++)
      {
        CharacterStatus status = this.GetStatus(targetStatusArray[i]);
        if (status != null)
        {
          ++count;
        }
      }

      return count;
    }

    public bool SufferFromBadStatuses()
    {
        for (int i = 0; i < badStatuses.Length; i++)
        {
            // Stops at the first bad status found.
            if (GetStatus(badStatuses[i]) != null)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 状態異常ステータスの付与または付与予約。
    /// </summary>
    /// <param name="attacker">攻撃側のキャラ.</param>
    /// <param name="attackId">攻撃の種類ID.</param>
    /// <param name="hitId">攻撃当たりIDか、武器IDか、hitポイントオブジェクトの格納インデックスか.</param>
    /// <param name="isFaint">呼び出し元の処理内容が「ひるみ」か.</param>
    /// <param name="isFromHit">ヒットポイントから呼ばれた場合の真偽値.</param>
    /// <returns>付与したステータス.</returns>
    protected CharacterStatus SetupStatusImplFromAilments(StageObject attacker, int attackId, int hitId, bool isFaint, bool isFromHit, bool isDebuffStatusDown = false)
    {
        // hit stays null on the faint and weapon paths, so the setup methods called below receive
        // a null hit there.
        AttackTable.HitData hit = null;
        Refer.AbnormalState abnormal = Refer.AbnormalState.None;
        int weaponStatVal1 = 0;
        int weaponStatVal2 = 0;

        // The abnormal state comes from one of three sources: a faint, an AttackTable hit entry,
        // or otherwise the attacker's equipped weapon.
        if (isFaint)
        {
            // [ひるみ]
            if (IsBlockStatus(Refer.Status.Stun))
            {
                // ブロック状態に付き付加不可.
                return null;
            }

            // A stun is applied only when ailments are not prevented and the faint value is
            // nonzero; a zero value rejects it.
            if (this.defence.IsPreventStatusAilments == false && this.defence.StatusAilmentsBlock.faint != 0)
            {
                return this.Stun(hit, attacker);
            }

            return null;
        }
        else if (isFromHit)
        {
            // An unknown attackId returns null. hitId indexes that attack's hitDatas directly,
            // with no range check here.
            if (AttackTable.Datas.ContainsKey(attackId))
            {
                hit = AttackTable.Datas[attackId].hitDatas[hitId];

                //-----------------------------------------------------
                //	[バトルの殻を破る] 弱化状態異常対応
                //-----------------------------------------------------
                if (hit.stat == 999)
                {
                    hit = StatusAilments.GetWeakAbnormalStateHitData(hit, this.defence.StatusAilmentsBlock, this.defence.defencer as Character);
                }
                //-----------------------------------------------------
                //	[バトルの殻を破る] 弱化デバフ対応
                //-----------------------------------------------------
                else if (hit.stat == 9999)
                {
                    // A stat of 9999 is replaced likewise, using the debuff block values.
                    hit = StatusAilments.GetWeakDebuffStateHitData(hit, this.defence.StatusDebuffBlock);
                }
                // Read after the replacement, so the substituted hit's stat decides the state.
                abnormal = (Refer.AbnormalState)(hit.stat);
            }
            else
            {
                return null;
            }
        }
        else
        {
            Character chara = attacker as Character;

            // If the attacker is not a Character or has no weapon, abnormal stays None and the
            // method returns null.
            if (chara != null && chara.EquipWeapon != null)
            {
                WeaponModel.Param param = chara.EquipWeapon.param;

                weaponStatVal1 = param.statVal1;
                weaponStatVal2 = param.statVal2;
                abnormal = (Refer.AbnormalState)param.stat;
            }
        }

        if (abnormal != Refer.AbnormalState.None)
        {
            Refer.Status status = AbnormalStateToStatus(abnormal);
            // The mapped status goes through the full IsBlockStatus chain before any block value
            // is read.
            if (IsBlockStatus(status))
            {
                // ブロック状態に付き付加不可.
                return null;
            }

            int blockValue = this.defence.StatusAilmentsBlock.GetBlockValue(abnormal);

            // Ailment cases need IsPreventStatusAilments false and either a nonzero block value or
            // isDebuffStatusDown, which overrides only a zero value. Debuff cases check only their
            // StatusDebuffBlock field. Each setup receives its own subset of the weapon values.
            switch (abnormal)
            {
                case Refer.AbnormalState.Dark:              // 暗闇.
                    if (this.defence.IsPreventStatusAilments == false && (blockValue != 0 || isDebuffStatusDown))
                        return this.SetupDarkness(hit, attacker);
                    break;
                case Refer.AbnormalState.Flame:             // 炎.
                    if (this.defence.IsPreventStatusAilments == false && (blockValue != 0 || isDebuffStatusDown))
                        return this.SetupBurning(hit, isFromHit, weaponStatVal1, weaponStatVal2, attacker);
                    break;
                case Refer.AbnormalState.Freeze:            // 凍結.
                    if (this.defence.IsPreventStatusAilments == false && (blockValue != 0 || isDebuffStatusDown))
                        return this.Freeze(hit, isFromHit, weaponStatVal1, weaponStatVal2, attacker);
                    break;
                case Refer.AbnormalState.DevilFreeze:       // デビル凍結(HPが２０％以下になると発動する凍結効果.)
                    if (this.defence.IsPreventStatusAilments == false && (blockValue != 0 || isDebuffStatusDown))
                        return this.DevilFreeze(hit, isFromHit, weaponStatVal1, weaponStatVal2, attacker);
                    break;
                case Refer.AbnormalState.Poison:            // 毒.
                    if (this.defence.IsPreventStatusAilments == false && (blockValue != 0 || isDebuffStatusDown))
                        return this.Poison(hit, isFromHit, weaponStatVal1, weaponStatVal2, attacker);
                    break;
                case Refer.AbnormalState.SuperiorPoison:    // 猛毒.
                    if (this.defence.IsPreventStatusAilments == false && (blockValue != 0 || isDebuffStatusDown))
                        return this.SuperiorPoison(hit, isFromHit, attacker);
                    break;
                case Refer.AbnormalState.SpPoison:          // SP毒.
                    if (this.defence.IsPreventStatusAilments == false && (blockValue != 0 || isDebuffStatusDown))
                        return this.SpPoison(hit, isFromHit, weaponStatVal1, attacker);
                    break;
                case Refer.AbnormalState.Shock:             // 衝撃.
                    if (this.defence.IsPreventStatusAilments == false && (blockValue != 0 || isDebuffStatusDown))
                        return this.Shock(hit, isFromHit, weaponStatVal1, weaponStatVal2, attacker);
                    break;
                case Refer.AbnormalState.DontMove:          // 拘束.
                    if (this.defence.IsPreventStatusAilments == false && (blockValue != 0 || isDebuffStatusDown))
                        return this.DontMove(hit, isFromHit, weaponStatVal1, weaponStatVal2, attacker);
                    break;
                case Refer.AbnormalState.Slow:              // 減速.
                    if (this.defence.IsPreventStatusAilments == false && (blockValue != 0 || isDebuffStatusDown))
                        return this.SpeedDown(hit, isFromHit, weaponStatVal1, weaponStatVal2, attacker);
                    break;
                case Refer.AbnormalState.Sleep:             // 睡眠.
                    if (this.defence.IsPreventStatusAilments == false && (blockValue != 0 || isDebuffStatusDown))
                        return this.Sleep(hit, isFromHit, weaponStatVal1, weaponStatVal2, attacker);
                    break;
                case Refer.AbnormalState.Confusion:         // 混乱.
                    if (this.defence.IsPreventStatusAilments == false && (blockValue != 0 || isDebuffStatusDown))
                        return this.Confusion(hit, isFromHit, weaponStatVal1, weaponStatVal2);
                    break;
                case Refer.AbnormalState.ChocolateCovered:  // チョコがけ状態.
                    if (this.defence.IsPreventStatusAilments == false && (blockValue != 0 || isDebuffStatusDown))
                        return this.ChocolateCovered(hit, isFromHit, weaponStatVal1, weaponStatVal2);
                    break;
                case Refer.AbnormalState.Infect:            // 細菌感染.
                    if (this.defence.IsPreventStatusAilments == false && (blockValue != 0 || isDebuffStatusDown))
                        return this.Infect(hit, isFromHit, weaponStatVal1, weaponStatVal2, attacker);
                    break;
                case Refer.AbnormalState.Stickiness:        // ネバネバ状態.
                    if (this.defence.IsPreventStatusAilments == false && (blockValue != 0 || isDebuffStatusDown))
                        return this.Stickiness(hit, isFromHit, weaponStatVal2, attacker);
                    break;
                case Refer.AbnormalState.SuperiorSleep:    // 猛烈睡眠.
                    if (this.defence.IsPreventStatusAilments == false && (blockValue != 0 || isDebuffStatusDown))
                        return this.SuperiorSleep(hit, attacker);
                    break;
                case Refer.AbnormalState.SuperiorFlame:    // 火だるま.
                    if (this.defence.IsPreventStatusAilments == false && (blockValue != 0 || isDebuffStatusDown))
                        return this.SuperiorBurning(hit, attacker);
                    break;
                case Refer.AbnormalState.LockOn:           // 被ロックオン.
                    if (this.defence.IsPreventStatusAilments == false && (blockValue != 0 || isDebuffStatusDown))
                        return this.LockOn(hit, isFromHit, weaponStatVal1, weaponStatVal2, attacker);
                    break;
                case Refer.AbnormalState.Dominant:         // 支配.
                    if (this.defence.IsPreventStatusAilments == false && (blockValue != 0 || isDebuffStatusDown))
                        return this.Dominant(hit, attacker);
                    break;
                case Refer.AbnormalState.DebuffAtkDown:         // (デバフ)攻撃ダウン.
                    // For debuffs, IsPreventStatusAilments and isDebuffStatusDown are not
                    // consulted, so a nonzero field is enough.
                    if (this.defence.StatusDebuffBlock.atkDown != 0)
                      return this.DebuffSetup<CharacterStatusDebuffAtkDown>(hit, isFromHit, weaponStatVal1, weaponStatVal2, Refer.Status.DebuffAtkDown);
                    break;
                case Refer.AbnormalState.DebuffDefDown:         // (デバフ)防御ダウン.
                    if (this.defence.StatusDebuffBlock.defDown != 0)
                      return this.DebuffSetup<CharacterStatusDebuffDefDown>(hit, isFromHit, weaponStatVal1, weaponStatVal2, Refer.Status.DebuffDefDown);
                    break;
                case Refer.AbnormalState.DebuffAllElementDown:         // (デバフ)全属性攻撃土防御ダウン.
                    if (this.defence.StatusDebuffBlock.allElementDown != 0)
                      return this.DebuffSetup<CharacterStatusDebuffAllElementDown>(hit, isFromHit, weaponStatVal1, weaponStatVal2, Refer.Status.DebuffAllElementDown);
                    break;
                case Refer.AbnormalState.DebuffSprDown:         // (デバフ)魔法防御ダウン.
                    if (this.defence.StatusDebuffBlock.sprDown != 0)
                      return this.DebuffSetup<CharacterStatusDebuffSprDown>(hit, isFromHit, weaponStatVal1, weaponStatVal2, Refer.Status.DebuffSprDown);
                    break;
                case Refer.AbnormalState.DebuffAllStatusDown:         // (デバフ)全ステータスダウン.
                    if (this.defence.StatusDebuffBlock.allStatusDown != 0)
                      return this.DebuffSetup<CharacterStatusDebuffAllStatusDown>(hit, isFromHit, weaponStatVal1, weaponStatVal2, Refer.Status.DebuffAllStatusDown);
                    break;
                case Refer.AbnormalState.DebuffParamDown:         // (デバフ)ステータスダウン.
                    if (this.defence.StatusDebuffBlock.paramDown != 0)
                      return this.DebuffSetup<CharacterStatusDebuffParamDown>(hit, isFromHit, weaponStatVal1, weaponStatVal2, Refer.Status.DebuffParamDown);
                    break;
                case Refer.AbnormalState.DebuffHealEnhanceBlock:         // (デバフ)回復と強化阻害.
                    if (this.defence.StatusDebuffBlock.healAndEnhanceBlock != 0)
                      return this.DebuffSetup<CharacterStatusDebuffHealEnhanceBlock>(hit, isFromHit, weaponStatVal1, weaponStatVal2, Refer.Status.DebuffHealEnhanceBlock);
                    break;
                case Refer.AbnormalState.DebuffWeakBlockDown:         // 弱体ブロックダウン
                    if (this.defence.StatusDebuffBlock.weakBlockDown != 0)
                      return this.DebuffSetup<CharacterStatusDebuffWeakBlockDown>(hit, isFromHit, weaponStatVal1, weaponStatVal2, Refer.Status.DebuffWeakBlockDown);
                    break;
            }
        }

        // Reached for None, for rejected cases, and for states without a case here, such as
        // HpSpControl, SkillBan, TimeScale, TimeStop, SuperiorFaint and WeakDebuffState.
        return null;
    }
  #endregion Status

    private bool CanStatusEnhancement(Refer.Status status)
    {
        // Only these statuses can take the attacker's enhancement values in SetupStatusImpl.
        switch (status)
        {
            case Refer.Status.AtkUp:
            case Refer.Status.DefUp:
            case Refer.Status.HitUp:
            case Refer.Status.SpeedUp:
            case Refer.Status.DamageDown:
            case Refer.Status.AttackSpeedUp:
            case Refer.Status.DamageBarrier:
            case Refer.Status.AccumulationDamageBarrier:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// 状態異常ステータスの付与または付与予約。
    /// </summary>
    /// <param name="attacker">攻撃側のキャラ.</param>
    /// <param name="upRate">半減か1.5倍かするための係数.</param>
    /// <param name="attackId">攻撃の種類ID.</param>
    /// <param name="hitId">攻撃当たりIDか、武器IDか、hitポイントオブジェクトの格納インデックスか.</param>
    /// <param name="skillId">スキルID.</param>
    /// <returns>付与したステータス.</returns>
    public CharacterStatus SetupStatusImpl(StageObject attacker, float upRate, int attackId, int hitId, int skillId)
    {
        // Passes badStatusBlock false and ignoreEnhancement true, so this public path never
        // applies attacker enhancement.
        return SetupStatusImpl(attacker, upRate, attackId, hitId, false, skillId, true);
    }

    public CharacterStatus SetupStatusImpl(StageObject attacker, AttackTable.HitData hit)
    {
        // Passes upRate 0, badStatusBlock false and skillId -1, and skips the AttackTable lookup
        // and the adder update done below.
        return SetupStatusImpl(attacker, 0, false, -1, hit);
    }

    /// <summary>
    /// 状態異常ステータスの付与または付与予約。
    /// </summary>
    /// <param name="attacker">攻撃側のキャラ.</param>
    /// <param name="upRate">半減か1.5倍かするための係数.</param>
    /// <param name="attackId">攻撃の種類ID.</param>
    /// <param name="hitId">攻撃当たりIDか、武器IDか、hitポイントオブジェクトの格納インデックスか.</param>
    /// <param name="skillId">スキルID.</param>
    /// <param name="ignoreEnhancement">攻撃側の強化値を効果に反映しない場合はtrue.</param>
    /// <returns>付与したステータス.</returns>
    protected CharacterStatus SetupStatusImpl(
        StageObject attacker, 
        float upRate, 
        int attackId, 
        int hitId, 
        bool badStatusBlock, 
        int skillId, 
        bool ignoreEnhancement = false)
    {
        AttackTable.HitData hit = null;
        // An unknown attackId returns null before any status work.
        if (AttackTable.Datas.ContainsKey(attackId))
        {
            hit = AttackTable.Datas[attackId].hitDatas[hitId];

            if (!ignoreEnhancement)
            {
                Player player = attacker as Player;
                Refer.Status status = (Refer.Status)hit.effect;
                // Enhancement applies only when the attacker is a Player, the hit's effect is on
                // the whitelist and the player holds a value for it; the enhanced hit data then
                // replaces hit.
                if (player != null && CanStatusEnhancement(status) && player.HasStatusEnhancementValue(status))
                {
                    hit = player.MakeEnhancedHitData(hit);
                }
            }
        }
        else
        {
            return null;
        }

        // The hit-based overload does the actual application, and this wrapper only records who
        // added the result.
        CharacterStatus baseStatus = SetupStatusImpl(attacker, upRate, badStatusBlock, skillId, hit);

        // The adder is set and AnyBuff raised only when the adder changes, so a repeat from the
        // same attacker raises no event.
        if (baseStatus != null && baseStatus.StatusAdder != attacker)
        {
            baseStatus.SetStatusAdder(attacker);
            if (AnyBuff != null)
            {
                AnyBuff(this, attacker, baseStatus);
            }
        }

        return baseStatus;
    }
  }
