/*
 * Runs a player's per-frame skill timers and several skill-time behaviours. It counts down recast
 * timers, and for each of four action-skill slots it decides from HP or SP rate whether the slot
 * shows its normal or changed skill, with an optional grace time before reverting. It times out a
 * transformation and returns to idle once the player is idle or moving. Coroutines started from
 * positional object[] arguments watch the distance to a target during one action and either skip
 * that action object or fire a limited series of box collisions. Two tap-during-skill sessions
 * share tapIndexes, tapNumOnSkill and touchableTimer, so each must be ended through its own stop
 * method, which also removes its tap handler.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public partial class Player : Character
{

	//--------------------------------------------------------------------------
	#region UpdateChangeActionSkill
	public void UpdateBatonTouchRecastTime()
	{
		// While returning or appearing, the countdown pauses rather than resets.
		if (IsReturning || IsAppearing)
		{
			return;
		}
		if (batonTouchRecastTimer > 0.0f)
		{
			// This can step below zero by up to one frame's time, so readers compare the timer
			// against zero rather than test for equality.
			batonTouchRecastTimer -= Singleton<TimeManager>.I.DeltaTime3D;
		}
	}

	private void UpdateChangeActionSkill()
	{
		if (IsReturning || IsAppearing || gameObject.activeInHierarchy == false)
		{
			return;
		}

		ActionSkillTable.Data actionSkill;

		// The four slots are fixed. Each slot keeps its own changeUnableTime and
		// bEnableChangeSkillRamainTime entry across frames.
		for (int slot = 0; slot < 4; ++slot)
		{
			actionSkill = GetNormalActionSkill(slot);

			if (actionSkill == null)
			{
				continue;
			}
			if (actionSkill.IsChangeSkillByStatusType() == false)
			{
				continue;
			}

			// Because && binds tighter than ?:, the rate check runs only when the recast is
			// finished and HP is positive. Otherwise the slot cannot change.
			bool can_change = (skillRecastTimer[slot] <= 0.0f) && (Hp > 0) ? EnableChangeActionSkill(actionSkill) : false;
			bool is_now_change = GetActionSkillStatusSlot(slot) != ActionSkillStatus.Normal;

			//変化を可能にするエフェクト生成
			if (can_change == true)
			{
				// The hint effect is created only on the local or standalone copy, and only once.
				// It stays in m_ChangeSkillEffect until DeleteChangeSkillEffect clears it.
				if (IsOriginal || IsStandalone)
				{
					if (m_ChangeSkillEffect == null)
					{
						m_ChangeSkillEffect = PlayEffectFollow(actionSkill.changeSkillEffect);
					}
				}
			}

			// For charge-type skills, changeUnableTime measures how long the condition has been
			// unmet. IsChargeChangeActionSkill keeps treating the slot as changeable while that
			// time is below changeSkillEnableRemainTime.
			if (actionSkill.IsChangeSkillCharge() == true)
			{
				//チャージで変化するスキルの処理
				if (can_change == true)
				{
					//変化可能継続時間設定がされているか確認
					if (changeUnableTime[slot] != 0.0f && !IsDead())
					{
						// Arming the flag here means the remain-time window will be used the next
						// time the condition drops.
						bEnableChangeSkillRamainTime[slot] = true;
					}
					//変化可能!
					changeUnableTime[slot] = 0.0f;
				}
				else
				{
					//変化可能継続時間設定がされているか確認
					if (bEnableChangeSkillRamainTime[slot] == false || (changeUnableTime[slot] <= actionSkill.changeSkillEnableRemainTime && (changeUnableTime[slot] + Singleton<TimeManager>.I.DeltaTime3D) > actionSkill.changeSkillEnableRemainTime))
					{
						// The enclosing check passes on the first unmet frame while the flag is
						// off, or on the single frame where the time crosses the limit. With a
						// limit of 2.0, a time of 1.99 and a delta of 0.02, it passes once because
						// 1.99 <= 2.0 and 2.01 > 2.0.
						if (bEnableChangeSkillRamainTime[slot] == false)
						{
							//初回だけフラグを立てて、時間を上限にset
							bEnableChangeSkillRamainTime[slot] = true;
							// Starting at the limit makes IsChargeChangeActionSkill return false
							// at once, since it tests strictly below the limit.
							changeUnableTime[slot] = actionSkill.changeSkillEnableRemainTime;
						}


						DeleteChangeSkillEffect();
						// The slot is switched back, and its icons reset, only if it is currently
						// in a non-normal status.
						if (is_now_change != can_change)
						{
							ChangeActionSkillStatus(slot, ActionSkillStatus.Normal);

							UserController userController = controller as UserController;
							// The icons are refreshed only for a user controller that is in charge
							// mode.
							if (userController != null && userController.IsCharge())
							{
								userController.SetSkillCategoryIcon(slot);
								userController.SetPunicon(false, slot, actionSkill.skillId);
								userController.SetPuniconSpecialInVisible(slot);
								userController.ResetChargeSkillTimer(slot);
							}
						}
					}
					// The counter keeps growing every unmet frame. After the crossing frame, the
					// check above no longer passes.
					changeUnableTime[slot] += Singleton<TimeManager>.I.DeltaTime3D;
				}
			}
			else
			{
				//遷移中は残り時間を開始しない
				if (skillRecastTimer[slot] > 0.0f)
				{
					// During recast the slot keeps its status and its grace timer is frozen.
					continue;
				}

				// When the wanted and current states agree, there is nothing to do, so the grace
				// timer is cleared.
				if (can_change == is_now_change)
				{
					changeUnableTime[slot] = 0.0f;
				}
				else
				{
					//変化可能状態から変化不可能に遷移中&出る残り時間が設定されている場合
					if (!can_change && bEnableChangeSkillRamainTime[slot])
					{
						// The changed-to-normal grace period: with a limit of 1.5, the slot stays
						// changed until the accumulated unmet time reaches 1.5.
						changeUnableTime[slot] += Singleton<TimeManager>.I.DeltaTime3D;
						if (changeUnableTime[slot] < actionSkill.changeSkillEnableRemainTime)
						{
							continue;
						}
					}

					changeUnableTime[slot] = 0.0f;
					// After any transition the flag is armed, so later drops wait for the grace
					// period. While the flag is off, a drop is applied in the same frame.
					bEnableChangeSkillRamainTime[slot] = true;
					//トリガー式の変化
					if (can_change)
					{
						ChangeActionSkillStatus(slot, ActionSkillStatus.Changed);
					}
					else
					{
						DeleteChangeSkillEffect();
						ChangeActionSkillStatus(slot, ActionSkillStatus.Normal);
					}

					//アイコンスワップ
					UserController userController = controller as UserController;
					if (userController != null && userController.IsCharge())
					{
						userController.SetSkillCategoryIcon(slot);
						userController.SetPunicon(false, slot, actionSkill.skillId);
						if (!can_change)
						{
							userController.SetPuniconSpecialInVisible(slot);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Charge skills that are not status-driven always count as changeable. Status-driven ones
	/// count only inside the remain-time window.
	/// </summary>
	public bool IsChargeChangeActionSkill(int slot, ActionSkillTable.Data skillData)
	{
		if (skillData.IsChangeSkillCharge() == true)
		{
			if (skillData.IsChangeSkillByStatusType() == true)
			{
				//変化可能!
				if (changeUnableTime[slot] < skillData.changeSkillEnableRemainTime)
				{
					return true;
				}
			}
			else
			{
				return true;
			}
		}
		return false;
	}

	public bool EnableChangeActionSkill(ActionSkillTable.Data skillData)
	{
		// The rate is clamped to 0..1, so only a full gauge enables the change.
		return GetChangeActionSkillRate(skillData) >= 1.0f;
	}

	public float GetChangeActionSkillRate(ActionSkillTable.Data skillData)
	{
		// A skill with no change target, or whose change skill needs no SP or lacks SP, reports
		// zero.
		if (skillData.changeSkillId == 0 || IsNeedSpSkill(skillData.changeSkillId) == false || HasSkillSp(skillData.changeSkillId) == false)
		{
			return 0.0f;
		}

		// Orb-changed variants also require the player to be mid-transformation.
		if (skillData.changeSkill_OrbChanged && IsChangingChanger() == false) return 0.0f;

		float rate = 0.0f;
		switch (skillData.changeSkillCondition)
		{
			case ActionSkillTable.ChangeSkillCondition.HpRateUpper:
				// With a threshold of 0.8, HP at 60% gives 0.75 and does not enable the change. At
				// 80% or more the clamped rate is 1.
				rate = Mathf.Clamp01(HpRate) / skillData.changeSkillRate;
				break;
			case ActionSkillTable.ChangeSkillCondition.HpRateLower:
				// Lower conditions scale the missing part. With a threshold of 0.3, HP at 20%
				// gives 0.8/0.7, which clamps to 1, while HP at 40% gives 0.6/0.7, about 0.86.
				rate = (1.0f - Mathf.Clamp01(HpRate)) / (1.0f - skillData.changeSkillRate);
				break;
			case ActionSkillTable.ChangeSkillCondition.SpRateUpper:
				rate = Mathf.Clamp01(SpRate) / skillData.changeSkillRate;
				break;
			case ActionSkillTable.ChangeSkillCondition.SpRateLower:
				rate = (1.0f - Mathf.Clamp01(SpRate)) / (1.0f - skillData.changeSkillRate);
				break;
			default:
				break;
		}
		// Unknown conditions leave rate at 0. Clamping lets the value serve as a 0..1 gauge.
		rate = Mathf.Clamp01(rate);

		return rate;
	}

	#endregion UpdateChangeActionSkill

	//--------------------------------------------------------------------------
	#region SkillRecast
	public void ResetRecastTimer()
	{
		// Each slot has two skill entries but only one timer. When both entries qualify, the
		// second entry's setting is the one kept.
		for (int i = 0; i < 4; ++i)
		{
			for (int j = 0; j < 2; ++j)
			{
				ActionSkillTable.Data skill = actionSkillDatas[i, j];
				if (skill == null || skill.skillRecastTime <= 0.0f)
				{
					continue;
				}
				if (skill.isRecastAtStart)
				{
					skillRecastTimer[i] = GetSkillCoolTime(skill.skillRecastTime);
				}
				else
				{
					skillRecastTimer[i] = 0.0f;
				}
			}
		}

		// The baton-touch recast is always cleared, whatever the skill data.
		batonTouchRecastTimer = 0.0f;

		if (EquipWeapon != null)
		{
			EquipWeapon.ChangeAppearance(WeaponAppearance.AppearanceIndex.DEFAULT);
		}
	}
	#endregion SkillRecast

	//--------------------------------------------------------------------------
	#region SkillChange
	public void UpdateInvalidChangeRecastTime()
	{
		// Counts down while positive, like the baton-touch timer.
		if (invalidChangeRecastTimer > 0f)
		{
			invalidChangeRecastTimer -= Singleton<TimeManager>.I.DeltaTime3D;
		}
	}
	#endregion SkillChange

	//--------------------------------------------------------------------------
	#region 変身用変数
	private void UpdateChangeTimer()
	{
		// Only the local or standalone copy ends the transformation.
		if (IsStandalone || IsOriginal)
		{
			if (IsChangingChanger() && metamorphoseTransformTimer > 0.0f)
			{
				metamorphoseTransformTimer -= Singleton<TimeManager>.I.DeltaTime3D;
				if (metamorphoseTransformTimer <= 0.0f)
				{
					// The transformation ends only when the player is idle or moving, so an action
					// in progress is not cut off.
					if (IsChangeEndState())
					{
						metamorphoseTransformTimer = 0.0f;
						ChaingePrevSubWeaponTypePlayEffect();
						Idle();
					}
					else
					{
						// A tiny positive value keeps the timer alive, so the end-state check is
						// retried on the next frame.
						metamorphoseTransformTimer = 0.00001f;
					}
				}
			}
		}
	}

	private bool IsChangeEndState()
	{
		IState nowState = StateContext.CurrentState;
		if (nowState is CharacterStateIdle || nowState is PlayerStateMove)
		{
			return true;
		}
		return false;
	}

	public void RemoveAutoMode()
	{
		CharacterStatusAutoMode autoMode = GetStatus(Refer.Status.AutoMode) as CharacterStatusAutoMode;
		if (autoMode != null)
		{
			autoMode.End();
			RemoveStatus(Refer.Status.AutoMode);
		}
	}

	#endregion

	//--------------------------------------------------------------------------
	#region 敵の死亡判定を自分以外が取った場合にモーションをスキップする処理

	public void SkipCurrentActionObject(object[] args)
	{
		// The current action id is captured so the coroutine stops if another action replaces this
		// one.
		PlayerStateAction state = StateContext.CurrentState as PlayerStateAction;
		if (state == null)
		{
			return;
		}
		StartCoroutine(SkipCurrentPlayActionObject(args, state.nowPlayingActionId));
	}

	protected IEnumerator SkipCurrentPlayActionObject(object[] args, int targetActionId)
	{
		// args[0] is the skip condition. For TARGET_DISTANCE, args[1] is a float distance.
		CharacterStateAction.SKIP_ACTION_OBJECT_CONDITION condition = (CharacterStateAction.SKIP_ACTION_OBJECT_CONDITION)args[0];
		StageObject target = null;
		float timeLimit = -1.0f;
		{
			PlayerStateAction state = StateContext.CurrentState as PlayerStateAction;
			if (state != null)
			{
				// If no action state is current, timeLimit stays -1, but the loop then exits on
				// its first null-state check anyway.
				timeLimit = state.GetCurrentActionObjectEndTime();
			}
		}

		while (true)
		{
			// Checks run once per frame, after rendering.
			yield return new WaitForEndOfFrame();

			PlayerStateAction currentState = StateContext.CurrentState as PlayerStateAction;
			if (currentState == null)
			{
				break;
			}
			if (currentState.nowPlayingActionId != targetActionId)
			{
				break;
			}
			// The watch also ends once the action object's end time is reached.
			if (timeLimit <= currentState.Timer)
			{
				break;
			}


			switch (condition)
			{
				case CharacterStateAction.SKIP_ACTION_OBJECT_CONDITION.TARGET_DISTANCE:
					{
						if (TargetObject == null)
						{
							// Without a lock-on target, the front object is used, but only if it
							// is on the Monster or StageObject layer.
							target = controller.GetObjectFrontAndDistance();
							if (target == null)
							{
								continue;
							}
							if (target.gameObject.layer != LayerMask.NameToLayer("Monster") && target.gameObject.layer != LayerMask.NameToLayer("StageObject"))
							{
								continue;
							}
						}
						else
						{
							target = TargetObject;
						}

						float targetDistance = (float)args[1];
						Vector3 targetPosition = target.transform.position;
						Vector3 playerPosition = myTransform.transform.position;
						// The height is ignored and the target's radius is subtracted. Centres 5
						// apart with radius 2 give 3, which triggers a skip when the configured
						// distance is 3.5.
						targetPosition.y = 0.0f;
						playerPosition.y = 0.0f;
						float distance = (targetPosition - playerPosition).magnitude - target.GetRadius();

						if (targetDistance > distance)
						{
							SkipCurrentPlayActionObject(targetActionId);
							yield break;
						}
					}
					break;
				// Any other condition ends the coroutine on its first frame.
				default:
					yield break;
			}
		}
	}

	private void SkipCurrentPlayActionObject(int targetActionId)
	{
		PlayerStateAction state = StateContext.CurrentState as PlayerStateAction;
		if (state == null)
		{
			return;
		}
		state.SkipCurrentActionObject(targetActionId);
	}
	#endregion

	//--------------------------------------------------------------------------
	#region 小型爆弾（ヘラクレス戦）
	public void OperateBomb(object[] args)
	{
		PlayerStateAction state = StateContext.CurrentState as PlayerStateAction;
		if (state == null)
		{
			return;
		}
		StartCoroutine(SkipCurrentPlayActionForCollisionCount(args, state.nowPlayingActionId));
	}

	/// <summary>
	/// args holds distance, recast seconds, hit index, box size, maximum hit count and burst sound
	/// name, in that order. The hit data's Num0 and Num1 supply the loop and burst effect ids.
	/// </summary>
	protected IEnumerator SkipCurrentPlayActionForCollisionCount(object[] args, int targetActionId)
	{
		StageObject target = null;
		collisionCountEffect = null;
		int count_collision = 0;
		int colSkillId = GetCurrentSkillId();

		float targetDist = (float)args[0];
		float recast = (float)args[1];
		int colHitId = (int)args[2];
		float size = (float)args[3];
		int max_collision = (int)args[4];
		collisionCountBurstSe = (string)args[5];
		collisionCountBurstId = (int)currentAttack.hitDatas[colHitId].Num1;
		// The marker array is sized to the maximum hit count before the parameters are validated.
		collisionCountEffectChildren = new GameObject[max_collision];

		// The box is size by 5 by size, offset 2.5 upward.
		Vector3 center = new Vector3(0, 2.5f, 0);
		Vector3 colSize = Vector3.one * size;
		colSize.y = 5;

		bool lowMulti = Singleton<InGameManager>.I.IsLowMultiMode(this);

		// Invalid parameters exit before collisionCountStart is set.
		if (targetDist <= 0f || recast <= 0f || colHitId < 0 || size <= 0f || max_collision <= 0)
		{
			yield break;
		}

		if (!lowMulti)
		{
			collisionCountEffect = Singleton<EffectManager>.I.Create((int)currentAttack.hitDatas[colHitId].Num0, myTransform);
			collisionCountEffect.Parent = myTransform;
			collisionCountEffect.LocalScale = Vector3.one;
			collisionCountEffect.LocalPosition = Vector3.zero;

			// Fills collisionCountEffectChildren with the numbered marker objects under the loop
			// effect.
			SetChildEffect(collisionCountEffect.transform);
		}

		collisionCountStart = true;
		while (true)
		{
			yield return new WaitForEndOfFrame();

			PlayerStateAction currentState = StateContext.CurrentState as PlayerStateAction;
			if (currentState == null)
			{
				break;
			}
			if (currentState.nowPlayingActionId != targetActionId)
			{
				break;
			}
			if (currentAttack == null)
			{
				break;
			}

			if (TargetObject == null)
			{
				target = controller.GetObjectFrontAndDistance();
				if (target == null)
				{
					continue;
				}
				if (target.gameObject.layer != LayerMask.NameToLayer("Monster") && target.gameObject.layer != LayerMask.NameToLayer("StageObject"))
				{
					continue;
				}
			}
			else
			{
				target = TargetObject;
			}

			Vector3 targetPosition = target.transform.position;
			Vector3 playerPosition = myTransform.transform.position;
			targetPosition.y = 0.0f;
			playerPosition.y = 0.0f;
			float dist = (targetPosition - playerPosition).magnitude - target.GetRadius();

			// Within range, one hit fires per recast interval. Out of range, the loop re-checks on
			// the next frame.
			if (targetDist >= dist)
			{
				// Non-local copies keep looping but never fire.
				if (!IsStandalone && !IsOriginal)
				{
					continue;
				}
				// With a maximum of 3, counts 0 and 1 fire normally. Count 2 gives 3 >= 3, so it
				// fires and then skips the action object.
				bool skipFlag = count_collision + 1 >= max_collision;
				// The broadcast carries the hit count and whether this is the final hit.
				Coop_Model_OperateBomb model = new Coop_Model_OperateBomb(count_collision, skipFlag);
				model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model, true);

				PlayOperateBombEffect(count_collision);
				var ac = AttackCollision.CreateAttackBoxCollision(this, gameObject, currentAttack, colHitId, center, colSize, String.Empty, 0.1f);
				ac.isForcedCutSpAdd = true;
				ac.skillId = colSkillId;

				count_collision++;
				if (skipFlag)
				{
					SkipCurrentPlayActionObject(targetActionId);
					break;
				}
				// During the wait, state and target checks are paused.
				yield return new WaitForSeconds(recast);
			}
		}
		// Every exit from the loop, by break, tears down the effect and clears the start flag.
		DestroyOperateBombEffect();
		collisionCountStart = false;
	}

	/// <summary>
	/// The loop effect exists only outside low-multi mode, so only then is there anything to
	/// destroy.
	/// </summary>
	public void DestroyOperateBombEffect()
	{
		if (!Singleton<InGameManager>.I.IsLowMultiMode(this))
		{
			if (collisionCountEffect == null)
			{
				return;
			}
			Singleton<EffectManager>.I.Destroy(collisionCountEffect, true);
		}
	}

	/// <summary>
	/// Hides the count-th marker, then plays the burst sound and effect. A missing marker entry
	/// skips the burst as well.
	/// </summary>
	private void PlayOperateBombEffect(int count)
	{
		if (collisionCountEffectChildren == null)
		{
			return;
		}
		if (!Singleton<InGameManager>.I.IsLowMultiMode(this))
		{
			if (collisionCountEffectChildren.Length > count)
			{
				if (collisionCountEffectChildren[count] == null)
				{
					return;
				}
				collisionCountEffectChildren[count].SetActive(false);
			}

			Singleton<SoundManager>.I.PlaySE(collisionCountBurstSe);
			Singleton<EffectManager>.I.Create(collisionCountBurstId, myTransform);
		}
	}

	/// <summary>
	/// Descends into children named "blt". A child named like "bomb_3" fills index 2, so the
	/// numeric suffix must run from 1 to the array length.
	/// </summary>
	private void SetChildEffect(Transform efcTransform)
	{
		foreach (Transform child in efcTransform)
		{
			if (child.name == "blt")
			{
				SetChildEffect(child);
			}
			string[] childName = child.name.Split('_');
			if (childName.Length == 2)
			{
				int idx = int.Parse(childName[1]) - 1;
				collisionCountEffectChildren[idx] = child.gameObject;
				collisionCountEffectChildren[idx].SetActive(true);
			}
		}
	}
	#endregion

	//--------------------------------------------------------------------------
	#region 操作不可時演出スキル（リンボ戦）
	public void SetCanUserControll()
	{
		//操作可能状態
		SetUserControllable_Impl(false, false);
	}

	public void SetCanUserControllFixedPos()
	{
		//位置移動制限
		SetUserControllable_Impl(true, false);
	}

	public void SetUserControllable(object[] args)
	{
		//状態の設定
		bool fixedPosition = (bool)args[0];
		bool fixedRotation = (bool)args[1];

		SetUserControllable_Impl(fixedPosition, fixedRotation);
	}

	/// <summary>
	/// Enables control and applies the position and rotation locks. ResetCanUserControll clears all
	/// three.
	/// </summary>
	public void SetUserControllable_Impl(bool fixedPosition, bool fixedRotation)
	{
		//本実装
		UserController controller = this.controller as UserController;
		if (controller == null)
		{
			return;
		}

		controller.CanControll = true;
		controller.FixedPosition = fixedPosition;
		controller.FixedRotation = fixedRotation;
	}

	public void ResetCanUserControll()
	{
		//操作可能状態をリセット
		UserController controller = this.controller as UserController;
		if (controller == null)
		{
			return;
		}

		controller.CanControll = false;
		controller.FixedPosition = false;
		controller.FixedRotation = false;
	}
	#endregion

	//--------------------------------------------------------------------------
	#region 発動中の画面タップを判定しないスキル
	public void SetEnableLateLookingDirection(bool enable)
	{
		// Cleared first, so a non-user controller leaves the flag false.
		IsLateLookingDirectionTouch = false;
		UserController controller = this.controller as UserController;
		if (controller == null)
		{
			return;
		}

		IsInputDirectionOnly = enable;
		controller.CanControll = enable;

		// On disable, the move vector and the stick-touch state are saved for
		// LookLateLookingDirection.
		if (!enable)
		{
			SavedMoveDirection = controller.GetMoveVector();
			IsLateLookingDirectionTouch = controller.virtualStick.IsDuringTouch;
		}
	}

	public void LookLateLookingDirection(bool isLookTargetNoneTouch)
	{
		//プレイヤー向きの自動ロックオンをするか
		if (IsLateLookingDirectionTouch == false && isLookTargetNoneTouch == true)
		{
			// Auto lock-on is used only when the stick was not held and the caller asks for it.
			// Otherwise the saved direction is restored.
			FoceLookupTarget();
		}
		else
		{
			MoveDirection = SavedMoveDirection;

			myTransform.rotation = Util.LookRotation(SavedMoveDirection);
			TargetRotate = Util.LookRotation(SavedMoveDirection);
		}
	}
	#endregion

	//--------------------------------------------------------------------------
	#region タップ操作タイプスキル
	public void StartTapOnSkill(object[] args)
	{
		// args[0] holds comma-separated action indexes and args[1] the time limit in seconds.
		string indexes = (string)args[0];
		float limitTime = (float)args[1];

		IsTouchableOnSkill = true;
		foreach (string tapIndex in indexes.Split(','))
		{
			int index = -1;
			// A failed TryParse writes 0, so "2,x,-1" adds 2 and 0 and drops only -1.
			Int32.TryParse(tapIndex, out index);
			if (index >= 0)
			{
				// The list is appended, not replaced. EndTapOnSkill is what clears it.
				tapIndexes.Add(index);
			}
		}
		maxTapNumOnSkill = tapIndexes.Count();
		touchableLimitTime = limitTime;

		UserController userController = controller as UserController;
		if (userController != null)
		{
			// StopTapOnSkill removes this handler again.
			userController.OnShortTapDelegate += OnTapOnSkill;
		}
	}

	private void OnTapOnSkill(Vector2 pos)
	{
		if (IsTouchableOnSkill == false)
		{
			return;
		}
		if (IsSkillPlaying == false)
		{
			return;
		}
		CharacterStateAction stateAction = StateContext.CurrentState as CharacterStateAction;
		if (stateAction == null)
		{
			return;
		}
		// A tap that arrives after all taps are used ends the session.
		if (maxTapNumOnSkill <= tapNumOnSkill)
		{
			StopTapOnSkill();
			return;
		}

		// The first tap caches the running action object before a tap action replaces it.
		if (tapNumOnSkill == 0)
		{
			stateAction.CacheCurrentActionObject();
		}

		tapNumOnSkill++;

		int actionIndex = tapIndexes[tapNumOnSkill - 1];
		stateAction.PlayTapActionObject(actionIndex);

		// Local taps are broadcast as version 1. OnPuppetTapOnSkill plays them on other copies.
		if (CoopManager.IsSynchronize)
		{
			if (IsOriginal || IsStandalone)
			{
				Coop_Model_SkillTouch model = new Coop_Model_SkillTouch();
				model.index = actionIndex;
				model.invalidTime = 0.0f;
				model.version = 1;
				model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model, true);
			}

		}
	}

	/// <summary>
	/// Version 2 packets come from PlayTapAction and carry an invalid time. Other versions use the
	/// simpler OnTapOnSkill counting.
	/// </summary>
	private void OnPuppetTapOnSkill(int index, float invalidTime, int version)
	{
		CharacterStateAction stateAction = StateContext.CurrentState as CharacterStateAction;
		if (stateAction == null)
		{
			return;
		}

		if (version == 2)
		{
			bool isMiss = index == MISS_ACTION_INDEX;

			if (isMiss && forceEndFlag)
			{
				if (stateAction.IsPlayingTapActionObject())
				{
					stateAction.EndTapActionObject();
				}
			}
			else
			{
				// サーバーのスキップが追いつかない場合にスキップを失敗するケースがあるため先にスキップしておいて、成功を流し込むようにする
				if (tapNumOnSkill == 0)
				{
					stateAction.CacheCurrentActionObject();
					IsTouchableOnSkill2 = true;
				}
			}

			// クライアント先行でスキップしているときはここでスキップしない（ミスタップで二重でスキップが動いてしまうため）
			IsSkipMissAction = true;

			if (!isMiss)
				tapNumOnSkill++;

			// isSendPacket is false so a received tap is not broadcast again.
			PlayTapAction(stateAction, index, invalidTime, false);
		}
		else
		{
			if (tapNumOnSkill == 0)
			{
				stateAction.CacheCurrentActionObject();
				IsTouchableOnSkill = true;
			}
			if (maxTapNumOnSkill <= tapNumOnSkill)
			{
				StopTapOnSkill();
				return;
			}

			tapNumOnSkill++;

			stateAction.PlayTapActionObject(index);
		}
	}

	public void StopTapOnSkill()
	{
		IsTouchableOnSkill = false;
		EndTapOnSkill();

		UserController userController = controller as UserController;
		if (userController != null)
		{
			userController.OnShortTapDelegate -= OnTapOnSkill;
		}
	}

	private void UpdateTouchableStateOnSkill()
	{
		// With a limit of 3 and three taps, the friend AI taps at 1.0 and 2.0. At 3.0 the session
		// stops first, so the auto-tap then returns early.
		touchableTimer += Singleton<TimeManager>.I.DeltaTime3D;
		if (touchableTimer >= touchableLimitTime)
		{
			StopTapOnSkill();
		}

		if (controller is FriendAIController)
		{
			var tapTime = touchableLimitTime / maxTapNumOnSkill;
			if (touchableTimer >= (tapNumOnSkill + 1) * tapTime)
			{
				OnTapOnSkill(Vector2.zero);
			}
		}
	}

	/// <summary>
	/// Clears every counter shared with the tap-two session and ends any tap action that is
	/// playing.
	/// </summary>
	private void EndTapOnSkill()
	{
		tapIndexes.Clear();
		tapNumOnSkill = 0;
		maxTapNumOnSkill = 0;
		touchableLimitTime = 0;
		touchableTimer = 0;

		CharacterStateAction stateAction = StateContext.CurrentState as CharacterStateAction;
		if (stateAction != null)
		{
			stateAction.EndTapActionObject();
		}
	}

	/// <summary>
	/// Gates CheckTapAction and StopTapOnSkill2. Only the tap-two session sets it.
	/// </summary>
	private bool IsTouchableOnSkill2
	{
		get;
		set;
	}

	// ミスアクション再生中かを管理する
	private bool IsStartMissAction
	{
		get;
		set;
	}

	// foreach等でクライアント側が先にタップアクションを再生したかを管理する
	private bool IsSkipMissAction
	{
		get;
		set;
	}

	// 実装用変数をセットアップ
	private void TapSkillSetup(string indexes, string tapInvalidTime, float limitTime)
	{
		// Reads indexes and invalid times in pairs up to the shorter list. With "0,1,2" and
		// "0.5,0.3", only two pairs are read.
		string[] tapIndex = indexes.Split(',');
		string[] invalidTime = tapInvalidTime.Split(',');
		int length = tapIndex.Length;
		if (length != invalidTime.Length)
		{
			length = Mathf.Min(length, invalidTime.Length);
		}
		int i = 0;
		string index;
		int validIndex;
		float invalidLimitTime;
		for (; i < length; i++)
		{
			index = tapIndex[i];
			validIndex = -1;
			Int32.TryParse(index, out validIndex);
			if (validIndex >= 0)
			{
				tapIndexes.Add(validIndex);
			}
			index = invalidTime[i];
			invalidLimitTime = 0.0f;
			// A failed parse gives 0, which is kept, while negative times are dropped. A dropped
			// entry in one list is not dropped in the other, so the two lists can differ in
			// length.
			Single.TryParse(index, out invalidLimitTime);
			if (invalidLimitTime >= 0.0f)
			{
				tapInvalidLimitTimeList.Add(invalidLimitTime);
			}
		}

		int validLength = tapIndexes.Count();
		if (length != invalidTime.Length)
		{
			length = Mathf.Min(validLength, tapInvalidLimitTimeList.Count());
		}

		maxTapNumOnSkill = validLength;
		touchableLimitTime = limitTime;
		touchableTimer = 0.0f;
		tapInvalidTimer = 0.0f;
	}

	// OnTapOnSkill2 実装用変数/値リセット
	private void EndTapOnSkill2()
	{
		// Removes the handler from whichever delegate StartTapOnSkill2 chose, so isOnTouchDown and
		// tapNum must not change between start and end.
		EndTapOnSkill();
		tapInvalidLimitTimeList.Clear();
		tapInvalidTimer = 0.0f;
		successTime = 0.0f;
		missNum = 0;
		forceEndFlag = false;
		IsTouchableOnSkill2 = false;
		IsStartMissAction = false;
		IsSkipMissAction = false;

		UserController userController = controller as UserController;
		if (userController != null)
		{
			if (isOnTouchDown)
			{
				userController.OnTouchDownDelegate -= OnTapOnSkill2;
			}
			else if (tapNum == 2)
			{
				userController.OnDFShortTapDelegate -= OnTapOnSkill2;
			}
			else
			{
				userController.OnShortTapDelegate -= OnTapOnSkill2;
			}
		}
		tapNum = 0;
		isOnTouchDown = false;
	}

	public void CheckStatusAction(object[] args)
	{
		int status = (int)args[0];
		int actionSkillID = (int)args[1];
		// args[0] is the status id and args[1] the skill. The skill plays only if that status is
		// present and accepts the args.
		CharacterStatus conditions = GetStatus((Refer.Status)status);

		if (conditions != null)
		{
			if (!conditions.IsChangeStatusAction(args))
			{
				return;
			}

			PlayForceActionSkillByOAT(actionSkillID);
		}
	}

	public void ConditionalJumpAction(object[] args)
	{
		int actionSkillID = (int)args[0];
		bool isVoice = (bool)args[1];
		bool findTarget = (bool)args[2];

		bool findTouch = false;
		bool findSwipe = false;
		// Touch and swipe checks are read only when more than three args are given.
		if (args.Length > 3)
		{
			findTouch = (bool)args[3];
			findSwipe = (bool)args[4];
		}

		if (
			(findTarget && TargetObject != null)
			|| (findTouch && IsNowUserTouching)
			|| (findSwipe && IsNowUserSwiping)
		)
		{
			PlayForceActionSkillByOAT(actionSkillID, isVoice);
		}
	}

	public void ConditionalJobNumAction(object[] args)
	{
		int actionSkillID = (int)args[0];
		int jobNum = (int)args[1];
		bool includeSelf = (bool)args[2];
		bool includeFriend = (bool)args[3];
		bool isVoice = (bool)args[4];
		// Plays the skill when the party's job count meets args[1].
		int cntJobNum = InGameSkillUtillty.GetPartyJobNum(this, includeSelf, includeFriend);
		if (cntJobNum >= jobNum)
		{
			PlayForceActionSkillByOAT(actionSkillID, isVoice);
		}
	}

	private void PlayForceActionSkill(int actionSkillID, bool isVoice)
	{
		// Nothing happens during predation or for a non-positive skill id.
		if (IsPredation() || actionSkillID <= 0)
			return;

		// もし別スキルからの上書きならスキル再開できるように Id を残しておく
		int currentSkillId = GetCurrentSkillId();
		if (currentSkillId > 0)
		{
			// Registering the interrupted skill lets it resume after the forced skill.
			skillHierarchyMemory.Register(currentSkillId, actionSkillID);
		}

		// デフォルトのチャージを解除
		ActionSkillReStart();

		// Going idle first ends the current action before the forced skill starts.
		Idle();

		Character.PlaySkillParam skillParam = new Character.PlaySkillParam(
			CharacterStateAction.SKILL_TYPE.NONE,
			isVoice,
			true,
			true
			);
		PlaySkill(actionSkillID, skillParam);
	}

	public void PlayForceActionSkillByOAT(int actionSkillId, bool isVoice = false)
	{
		if (actionSkillId == -1)
			return;

		// -1 is the no-skill value. Otherwise the previous charge mode is restored before the
		// skill plays.
		chargeMode = m_prevChargeMode;
		PlayForceActionSkill(actionSkillId, isVoice);
	}

	public void StartTapOnSkill2(object[] args)
	{
		string indexes = (string)args[0];
		string invalidTimes = (string)args[1];
		float limitTime = (float)args[2];
		tapNum = (int)args[3];
		successTime = (float)args[4];
		missNum = (int)args[5];
		forceEndFlag = (bool)args[6];
		// The eighth arg is optional. Without it, the tap-delegate choice falls to tapNum.
		if (7 < args.Length)
		{
			isOnTouchDown = (bool)args[7];
		}

		TapSkillSetup(indexes, invalidTimes, limitTime);

		// 先頭の操作タップがなくすべてタップ判定の場合はスルー
		if (1 >= maxTapNumOnSkill || tapIndexes[0] != 0)
		{
			// With one tap or fewer, or a first entry other than 0, both flags are set so
			// StopTapOnSkill2 passes its guards and ends at once.
			IsSkipMissAction = true;
			IsTouchableOnSkill2 = true;
			StopTapOnSkill2();
			return;
		}

		// Entry 0 is the reserved lead. With "0,3,4" the maximum becomes 2, and taps play 3 and
		// then 4 because the count is incremented before indexing.
		maxTapNumOnSkill -= 1;

		UserController userController = controller as UserController;
		if (userController != null)
		{
			if (isOnTouchDown)
			{
				userController.OnTouchDownDelegate += OnTapOnSkill2;
			}
			else if (tapNum == 2)
			{
				userController.OnDFShortTapDelegate += OnTapOnSkill2;
			}
			else
			{
				userController.OnShortTapDelegate += OnTapOnSkill2;
			}
		}

		IsTouchableOnSkill2 = true;
		IsStartMissAction = false;
		IsSkipMissAction = false;
	}

	private void OnTapOnSkill2(Vector2 pos)
	{
		if (IsSkipMissAction)
		{
			return;
		}

		CharacterStateAction stateAction = StateContext.CurrentState as CharacterStateAction;
		if (!CheckTapAction(stateAction))
		{
			return;
		}

		if (maxTapNumOnSkill <= tapNumOnSkill)
		{
			StopTapOnSkill2();
			return;
		}

		// 新規処理：
		// 先にミスタップが来た時にミスタップ後に成功タップが来ないので弾く
		if (successTime > touchableTimer)
		{
			// Too early counts as a miss. It is recorded but plays nothing.
			IsStartMissAction = true;
			return;
		}

		if (tapNumOnSkill == 0)
		{
			stateAction.CacheCurrentActionObject();
		}

		tapNumOnSkill++;

		int actionIndex = tapIndexes[tapNumOnSkill];
		float invalidTime = tapInvalidLimitTimeList[tapNumOnSkill];

		PlayTapAction(stateAction, actionIndex, invalidTime, true);
		// The success counter is not reset in this file.
		tapSuccessNumInOneSkill++;
	}

	// OnTapOnSkill2 ミスタップ方法
	private bool OnTapOnMiss()
	{
		CharacterStateAction stateAction = StateContext.CurrentState as CharacterStateAction;
		if (!CheckTapAction(stateAction))
		{
			return false;
		}
		// With forceEnd, a miss cuts off a playing tap action. Otherwise the first miss caches the
		// running action object, as a first success does.
		if (forceEndFlag)
		{
			if (stateAction.IsPlayingTapActionObject())
			{
				stateAction.EndTapActionObject();
			}
		}
		else
		{
			// ミスタップ演出は成功演出の先に流れるとスキップを実装する人が楽なのでスキップしておく
			if (tapNumOnSkill == 0)
			{
				stateAction.CacheCurrentActionObject();
			}
		}
		int actionIndex = tapIndexes[MISS_ACTION_INDEX];
		float invalidTime = tapInvalidLimitTimeList[MISS_ACTION_INDEX];
		PlayTapAction(stateAction, actionIndex, invalidTime, true);
		return true;
	}

	/// <summary>
	/// A tap is accepted only during a skill action, with the session open and no invalid time
	/// pending.
	/// </summary>
	private bool CheckTapAction(CharacterStateAction csa)
	{
		if (csa == null)
		{
			return false;
		}
		if (IsTouchableOnSkill2 == false)
		{
			return false;
		}
		if (IsSkillPlaying == false)
		{
			return false;
		}
		if (tapInvalidTimer > 0)
		{
			return false;
		}

		return true;
	}

	private void PlayTapAction(CharacterStateAction csa, int index, float invalidTime, bool isSendPacket = true)
	{
		csa.PlayTapActionObject(index);
		// Blocks further taps while positive. The same amount is removed from touchableTimer, so
		// 1.2 with 0.5 becomes 0.7 and the lock time does not use up the limit.
		tapInvalidTimer = invalidTime;
		touchableTimer -= invalidTime;

		if (isSendPacket && CoopManager.IsSynchronize)
		{
			if (IsOriginal || IsStandalone)
			{
				Coop_Model_SkillTouch model = new Coop_Model_SkillTouch();
				model.index = index;
				model.invalidTime = invalidTime;
				// Version 2 tells receivers to use the invalid-time handling in
				// OnPuppetTapOnSkill.
				model.version = 2;
				model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model, true);
			}
		}
	}

	public void StopTapOnSkill2()
	{
		if (!IsTouchableOnSkill2)    // OnTapOnSkill2内の処理で本状態になる
		{
			return;
		}
		if (tapNumOnSkill <= missNum && IsSkipMissAction == false)    // 先に空タップを再生済みならライブラリ側から空タップを流せない
		{
			// With missNum 1 and one tap so far, the session stays open and a miss is flagged.
			IsStartMissAction = true;
			return;
		}
		EndTapOnSkill2();
	}
	#endregion
}
