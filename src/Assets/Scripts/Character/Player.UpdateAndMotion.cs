/*
 * Runs the player's per-frame logic and chooses its animations. Update ticks the in-game
 * subsystems, refills or restores the shield, drops a shield the character should no longer hold,
 * turns the character during manual-direction skills, ends the armed-orb state when SP runs out
 * and fires queued fall-off bullets. UpdatePosition and LateUpdate track dash time, weapon outline
 * width and the flying override, and FixedUpdate keeps the target object inside the field.
 * UpdateGroundAttribute samples the field colour under the player to apply poison damage and
 * slipping. The motion methods resolve a motion name from unit or unit.Card, with carrying,
 * carrying-style-change, charge-mode and special-action variants, store it in currentAnimationName
 * and play it through Motion.CrossFade or Motion.Play.
 */
using System;
using static Refer;
using UnityEngine;
using Message;

/// <summary>
/// プレイヤー用
/// </summary>
public partial class Player : Character
{
	/// <summary>
	/// IsMain selects rootShadows or rootShadowsSub. Each list is filled by searching under
	/// myTransform only while it is empty, then every entry is activated or deactivated. If the
	/// search finds nothing, the list stays empty and the search runs again on the next call.
	/// </summary>
	public void SetShadowRootVisible(bool isVisible, bool IsMain = true)
	{
		if (IsMain)
		{
			if (rootShadows.Count == 0)
			{
				SearchShadowRoot(myTransform, ref rootShadows);
			}
			rootShadows.ForEach(x => x.gameObject.SetActive(isVisible));
		}
		else
		{
			if (rootShadowsSub.Count == 0)
			{
				SearchShadowRootSub(myTransform, ref rootShadowsSub);
			}
			rootShadowsSub.ForEach(x => x.gameObject.SetActive(isVisible));
		}
	}
	/// <summary>
	/// args[0] and args[1] must both be boxed bools. A shorter array throws
	/// IndexOutOfRangeException, and any other boxed type throws InvalidCastException.
	/// </summary>
	public void SetShadowRootVisibleOrdering(object[] args)
	{
		bool isVisible = (bool)args[0];
		bool IsMain = (bool)args[1];
		SetShadowRootVisible(isVisible, IsMain);
	}

	/// <summary>
	/// The block guarded by InGameManager runs only during gameplay. Everything else here,
	/// including shield handling, motion direction and death state, also runs outside gameplay
	/// whenever this component updates.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		ControllWeapon();
		UpdateGroundAttribute();

		// ゲーム中のみ
		if (Singleton<InGameManager>.IsValid() == true)
		{
			UpdateCounter();
			UpdateNonTargetingTimer();

			UpdateParameter();
			UpdateRegeneration();
			UpdateSpecialActionUp();
			UpdatePuppet();
			UpdateAttracted();
			UpdatePursuitOnHit();
			UpdateRevivalField();
			UpdateRecastTime();
			UpdateChangeActionSkill();

			UpdateChangeTimer();
			UpdateBurstGaugePassive();
			UpdateResidentBuff();
		}

		UpdateWeaponEffectDisplay();

		// シールド回復
		if ((IsShieldBreak == false) && ((int)ShieldValue < (int)ShieldValueMax))
		{
			// Shield regeneration pauses while a sword-guard shield is raised. The int casts
			// truncate, so a shield at 99.6 of 100 reads as 99 and still regenerates.
			bool swordShieldIdle = (m_shieldType == ShieldType.SWORD_GUARD && isShielding == true);
			if (swordShieldIdle == false)
			{
				// The refill is a fraction of max per second, scaled by the 3D delta time. For
				// example, max 100, rate 0.05 and delta 0.5 add 2.5, and the clamp keeps the value
				// within 0 to max.
				ShieldValueFloat += ((int)ShieldValueMax * (float)ShieldRecoverRate) * Singleton<TimeManager>.I.DeltaTime3D;
				ShieldValueFloat = Mathf.Clamp(ShieldValueFloat, 0.0f, (int)ShieldValueMax);
			}
		}

		// During a shield break the remaining time counts down in 3D delta time.
		// RemoveShieldDisable runs in the first frame it reaches zero or below.
		if (IsShieldBreak == true)
		{
			ShieldBreakTime -= Singleton<TimeManager>.I.DeltaTime3D;
			if (ShieldBreakTime <= 0.0f)
			{
				RemoveShieldDisable();
			}
		}

		// ユーザー操作以外でシールドをしているとき
		if (isShielding == true)
		{
			// The standalone or original instance lowers its shield once its controller is not a
			// UserController. Other instances lower it only when a valid CoopManager reports it is
			// not in a stage, and do nothing if there is no CoopManager.
			if (IsStandalone || IsOriginal)
			{
				UserController user = controller as UserController;
				if (user == null)
				{
					// シールドを解除する
					SetShielding(false, true);
				}
			}
			else
			{
				if (Singleton<CoopManager>.IsValid() == true)
				{
					if (Singleton<CoopManager>.I.IsInStage() == false)
					{
						// シールドを解除する
						SetShielding(false, true);
					}
				}
			}
		}

		UpdateShieldEffect();
		UpdateJustGurd();

		// At most one touchable-state update runs per frame, and IsTouchableOnSkill takes
		// precedence over IsTouchableOnSkill2.
		if (IsTouchableOnSkill == true)
		{
			UpdateTouchableStateOnSkill();
		}
		else if(IsTouchableOnSkill2 == true)
		{
			UpdateTouchableStateOnSkill2();
		}

		// The flag is cleared every frame, so it is true only in frames where the stick is held
		// during a manual-direction skill. When it stays false, LookupTarget turns the character
		// toward its target instead.
		m_IsInOrderMove = false;

		// 攻撃中はキャラクターの向きを、スティックによる補正可能。
		if (controller != null)
		{
			if (IsSkillPlaying == true
				&& m_IsManualDirection == true)
			{
				var user = controller as UserController;

				if (user != null)
				{
					// 左スティックが倒されているかどうか
					m_IsInOrderMove = user.virtualStick.StickDirection.sqrMagnitude > 1.0f && user.IsEnableLookTarget();
				}

				if (m_IsInOrderMove == false)
				{
					LookupTarget();
				}
			}
		}

		ReduceChainEffect();

		// SPが尽きたら武装オーブ状態を解除
		if (IsStandalone == true || IsOriginal == true)
		{
			// Only the owning instance ends the armed-orb state. Sp is truncated, so 0.9 counts as
			// empty. The sub type returns to None with its effect, and the character goes idle.
			if (IsInvalidWeaponSubType == false
				&& unit.Card.WeaponType == WeaponType.Orb
				&& CurrentWeaponSubType != (int)Refer.ChangerSubType.None
				&& (int)Sp <= 0
				&& IsChangeEndState())
			{
				ChaingeSubWeaponTypePlayEffect((int)Refer.ChangerSubType.None);
				Idle();
			}
		}

		// 場外に落下した時の弾発射発動
		int start = Mathf.Max(m_deathDropBulletShoots.Count - 3, 0);
		// Only the last three queued fall-off shots fire. With five queued, start is 2, so indices
		// 2 to 4 fire, and the Clear drops the rest so nothing carries into the next frame.
		for (int i = start; i < m_deathDropBulletShoots.Count; ++i)
		{
			ShootDeathDropBullet(m_deathDropBulletShoots[i]);
		}
		m_deathDropBulletShoots.Clear();

		if (IsTargetMode == true)
		{
			UpdateTargetObject();
		}

		if (chargeAttackSkill != null)
		{
			chargeAttackSkill.Update();
		}

		shieldGuardData.Update();

		if (IsDead())
		{
			// Called every frame while dead. It only shows the revival gauge when the global flag
			// and revival conditions allow it.
			UpdateDead();
		}

		// 復活攻撃発動中
		if (IsActiveRevengeAttack())
		{
			m_revengeAttack.Update();
		}

		if (burstSkillGaugeController != null)
		{
			burstSkillGaugeController.Update();
		}

		// 必殺技状態
		if (dragLockOnAttack != null)
		{
			dragLockOnAttack.UpdateState();
		}
	}

	// 死んでいる時の状態
	protected void UpdateDead()
	{
		// With the global gauge flag off, nothing is shown even when revival is possible.
		if (Singleton<GlobalDataManager>.I.m_Player.info.isRodDisplayRaysGauge == false)
		{
			return;
		}

		if (IsEnableRevival())
		{
			// 復活待ち状態
			DisplayRaysGaugeUI();
		}
	}

	public override void UpdatePosition()
	{
		// The position is captured before movement so the dash check below can tell whether this
		// frame actually moved. Writing it straight back when IsIgnoreMove is set skips all
		// movement for the frame.
		prevFramePosition = myTransform.position;

		if( IsIgnoreMove )
		{
			myTransform.position = prevFramePosition;
		}
		else
		{

			base.UpdatePosition();

			if (SkillDamageUpDashTime != null && MoveState == MoveStateType.Dash)
			{
				// Dash time accumulates only when the character is dashing and the position
				// changed, so a dash blocked in place adds nothing.
				if (myTransform.position != prevFramePosition)
				{
					SkillDamageUpDashTime.AddTime(this, DeltaTime3D);
				}
			}
		}
	}

	protected override void OnFallDown()
	{
		// Characters with stage enemy data fall the base way. Others are placed at
		// StageManager.RestartPoint, or at the world origin when there is no StageManager.
		if (stageEnemyData != null)
		{
			base.OnFallDown();
			return;
		}

		// リスタート位置がある場合リスタート位置に戻る
		Vector3 respawnpos = Vector3.zero;
		if (Singleton<StageManager>.IsValid())
		{
			respawnpos = Singleton<StageManager>.I.RestartPoint;
		}
		myTransform.position = respawnpos;
	}

	// 特殊攻撃による移動の設定関数
	protected void OnPlayingingSkillNormalMove_ON(object[] args)
	{
		// args[0] must be a boxed float. args[1] is an optional float acceleration that defaults
		// to 0. A boxed double or int in either slot throws on the cast.
		float speed = (float)args[0];
		float acceleration = 0.0f;
		if (1 < args.Length)
		{
			acceleration = (float)args[1];
		}
		OnPlayingingSkillNormalMove_ON(speed, acceleration);
	}
	private void OnPlayingingSkillNormalMove_ON(float speed, float acceleration)
	{
		// Non-user controllers have no skill-driven normal move, so the call does nothing for
		// them.
		UserController user = controller as UserController;
		if (user == null)
		{
			return;
		}
		user.SetPlayingSkillNormalMove(speed, acceleration);
	}
	protected void OnPlayingingSkillNormalMove_OFF()
	{
		UserController user = controller as UserController;
		if (user == null)
		{
			return;
		}
		user.ResetPlayingSkillNormalMove();
	}

	protected override void LateUpdate()
	{
		// エディタの起動中の時は動かさない（エラー回避）
		if (Application.isPlaying == false)
		{
			// Returning here keeps the edit-mode editor from running the base late update and the
			// material writes.
			return;
		}

		base.LateUpdate();

		// Each frame, outLineSize is pushed into _Outline on every renderer of both weapon models,
		// but only for models whose shader type is Toon. Each model is checked separately.
		if (EquipWeapon != null)
		{
			if (EquipWeapon.model != null && EquipWeapon.shaderType1 == GraphicsManager.ShaderType.Toon)
			{
				for (int i = 0; i < EquipWeapon.renderers.Size(); ++i)
				{
					Renderer renderer = EquipWeapon.renderers[i];

					renderer.material.SetFloat("_Outline", outLineSize);
				}
			}

			if (EquipWeapon.model2 != null && EquipWeapon.shaderType2 == GraphicsManager.ShaderType.Toon)
			{
				for (int i = 0; i < EquipWeapon.renderers2.Size(); ++i)
				{
					Renderer renderer = EquipWeapon.renderers2[i];

					renderer.material.SetFloat("_Outline", outLineSize);
				}
			}
		}

		if (isOverrideFlying)
		{
			// The override clears only through this countdown. When flyingTime hits zero it is
			// clamped to 0 and the flag is reset. If the flag is set with no positive time, it
			// stays set.
			if (flyingTime > 0.0f)
			{
				flyingTime -= Singleton<TimeManager>.I.DeltaTime3D;
				if (flyingTime <= 0.0f)
				{
					flyingTime = 0.0f;
					isOverrideFlying = false;
				}
			}
		}
	}

	protected void FixedUpdate()
	{
		// In target mode the target root is clamped to plus or minus the map-chip sizes on x and z
		// and moved through its rigidbody. For example, width 10 and x 12 give x 10. StageManager
		// and its FieldModel must exist here.
		if (IsTargetMode)
		{
			Vector3 pos = m_targetRoot.transform.position;

			FieldModel fm = Singleton<StageManager>.I.FieldModel;
			float width = fm.mapChipXSize;
			float height = fm.mapChipZSize;

			pos.x = Mathf.Clamp(pos.x, -width, width);
			pos.z = Mathf.Clamp(pos.z, -height, height);

			m_targetRoot.rigidbody.MovePosition(pos);
		}
	}

	// アニメーションのパスを取得
	public override string GetAnimePath()
	{
		return "Character/Animations/Player";
	}

	// 地形状態更新
	private void UpdateGroundAttribute()
	{
		// Each early exit clears both flags. Being off the stage, outside the Playing state or
		// airborne therefore ends any poison cooldown, and landing on poison again damages at
		// once.
		if (Singleton<StageManager>.IsValid() == false)
		{
			isSlipping = false;
			isGroundDamaged = false;
			return;
		}

		// フィールドがない場合は地形状態更新をしない
		if (Singleton<StageManager>.I.FieldModel == null)
		{
			isSlipping = false;
			isGroundDamaged = false;
			return;
		}

		// ゲームプレイ中で無ければ地形状態更新をしない
		if ((Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying) == false)
		{
			isSlipping = false;
			isGroundDamaged = false;
			return;
		}

		// 空中にいたら地形状態更新をしない
		if (IsFlying() == true)
		{
			isSlipping = false;
			isGroundDamaged = false;
			return;
		}

		// The attribute colour is read at the player's x and z. Only exact Color32 matches select
		// the poison and slip behaviour below.
		Color32 attribute = Singleton<StageManager>.I.FieldModel.GetAttributeColor(myTransform.position.x, myTransform.position.z);

		// ポイズンマス
		if (attribute.Equals(new Color32(200, 128, 255, 255)) || attribute.Equals(_spPoisonColor))
		{
			// Poison damages once, then blocks repeats for a one-second window. The hit is a
			// sure-hit box collision built from the stage's attack id, and it is skipped if
			// AttackTable has no entry for that id. The window starts either way.
			if (isGroundDamaged == false)
			{
				// 一定時間内に再度状態異常が入る場合には無効
				if (AttackTable.Datas.ContainsKey(Singleton<StageManager>.I.CurrentStage.data.atkId))
				{
					AttackTable.Data data = AttackTable.Datas[Singleton<StageManager>.I.CurrentStage.data.atkId];
					AttackCollision attackCollision = AttackCollision.CreateAttackBoxCollision(null, Singleton<StageManager>.I.FieldModel.gameObject, data, 0, this.transform.position, new Vector3(0.5f, 0.5f, 0.5f), string.Empty, 0.1f);
					attackCollision.attack.IsSurehit = true;
					BeHurt(gameObject, attackCollision);
				}
				isGroundDamaged = true;
				groundDamageCounter = 1.0f;
			}
		}
		// 滑りマス
		if (attribute.Equals(sripTileColor) && IsTelepo() == false && IsAppearing == false)//登場移動中なら滑らない
			isSlipping = true;
		else
			isSlipping = false;

		// The window counts down in 3D delta time. At about 0.016 per frame, 1.0 lasts roughly 63
		// frames before poison can hit again.
		if (isGroundDamaged == true)
		{
			groundDamageCounter -= Singleton<TimeManager>.I.DeltaTime3D;

			if (groundDamageCounter <= 0.0f)
			{
				isGroundDamaged = false;
				groundDamageCounter = 0.0f;
			}
		}
	}

	// 装備してるものがあれば軌跡を更新
	private void ControllWeapon()
	{
		// Updates the equipped weapon's trail each frame and does nothing when no weapon is
		// equipped.
		if (EquipWeapon != null)
		{
			EquipWeapon.UpdateTrail();
		}
	}

	public override void Move()
	{
		// Each call builds a fresh move state from the current MoveSpeed and MoveDirection, with
		// the third Setup argument false.
		PlayerStateMove nextState = new PlayerStateMove(this);
		nextState.Setup(MoveSpeed, MoveDirection, false);
		StateContext.SetState(nextState);
		return;
	}


	/// <summary>
	/// Shorthand for an idle that is not in skill-waiting mode.
	/// </summary>
	public void Idle()
	{
		Idle(false);
	}

	public override void Idle(bool isSkillWaitingMode)
	{
		base.Idle(isSkillWaitingMode);
	}

	/// <summary>
	/// アクションタイムを引き継いだアイドル状態
	/// </summary>
	/// <param name="skillId"></param>
	/// <param name="actionTimer"></param>
	/// <param name="isSkillWaiting"></param>
	public override void IdleFromAction(int skillId, float actionTimer, bool isSkillWaiting = false)
	{
		base.IdleFromAction(skillId, actionTimer, isSkillWaiting);
	}

	// インターンの時のアイドル
	public void IdleFromInn()
	{
		// A plain idle state marked with IsInnIdle, so the state can tell this idle apart.
		CharacterStateIdle nextState = new CharacterStateIdle(this);
		nextState.Setup(false);
		nextState.IsInnIdle = true;
		StateContext.SetState(nextState);
		return;
	}

	public void CounterIdle(float time)
	{
		// Stores the counter time and spawns a counter-idle effect parented to this transform.
		counterTime = time;
		counterEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.CounterIdle, this.transform);
		counterEffect.Parent = this.transform;
	}

	public void SpecialActionAreaEffect(Refer.SpecialActionType subType, bool sync = false)
	{
		// Returns without doing anything when no area-effect handler is set.
		// IsSpecialActionAreaEffect is true only while OnAreaEffectStart runs.
		if (hasSpecialActionAreaEffect == false || OnSpecialActionAreaEffect == null)
		{
			return;
		}

		IsSpecialActionAreaEffect = true;
		// 地形エフェクト
		OnSpecialActionAreaEffect.OnAreaEffectStart(subType);
		IsSpecialActionAreaEffect = false;

		// 同期処理
		if (sync == true
			&& CoopManager.IsSynchronize == true)
		{
			// Only the original or standalone instance broadcasts, and only when sync was
			// requested and coop synchronisation is on.
			if (IsOriginal == true
				|| IsStandalone == true)
			{
				var data = new Coop_Model_SpecialActionArea(this);
				data.actionType = subType;
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_SpecialActionArea>(data);
			}
		}
	}

	public void SpecialActionBuff(Refer.SpecialActionType subType)
	{
		// The buff handler is optional. A Counter also overrides the terrain with a synced area
		// effect. Every status gets OnSuccessCounterSlash whatever the subType.
		if (hasSpecialActionBuff == true && OnSpecialActionBuff != null)
		{
			OnSpecialActionBuff.OnBuffStart(subType);
		}

		if (subType == SpecialActionType.Counter)
		{
			// 地形上書き
			SpecialActionAreaEffect(SpecialActionType.Counter, sync: true);
		}

		// post イベント
		ForEachStatus((s) => s.OnSuccessCounterSlash());
	}

	/// <summary>
	/// 武器種取得
	/// </summary>
	protected override int GetWeaponType()
	{
		// Precedence: the equipped weapon's type, then the card's weaponId, then 1.
		// PlayMotionIdleCharge compares the result with 4.
		int weaponType = 1; // デフォルトは片手剣とする

		if (EquipWeapon != null)
		{
			weaponType = (int)EquipWeapon.type;
		}
		else
		{
			// データから武器タイプを取ってくる
			if (unit != null && unit.Card != null)
			{
				weaponType = unit.Card.weaponId;
			}
		}

		return weaponType;
	}

	/// スペシャルアクションカードを装備していたらパッシブのモーションにさし替え
	private void GetSpecialActionMotion(ref string motionName, DefaultSettingMotion motionType)
	{
		// Every special action is checked in order, so the last one that can change this motion
		// type wins. With none, motionName is left unchanged.
		for (int i = 0; i < specialActions.Count; i++)
		{
			SpecialAction sa = specialActions[i];
			if (sa.CanChangeMotion(motionType))
			{
				motionName = sa.GetMotion(motionType);
			}
		}
	}

	/// <summary>
	/// スタンバイモーション再生
	/// </summary>
	public override void PlayMotionIdle()
	{
		// The base idle runs first. The name is then chosen with carrying first, then carrying
		// style change, then the normal idle. Only the normal idle can be replaced by a special
		// action.
		base.PlayMotionIdle();

		if (unit == null)
		{
			return;
		}

		if (unit.Card == null)
		{
			return;
		}

		if (isCarrying())
		{
			currentAnimationName = unit.Card.GetCarryIdleMotion(CurrentWeaponSubType, jobStyleScene);
		}
		else
		if( IsCarryingStyleChange() )
		{
			currentAnimationName = unit.Card.GetCarryStyleChangeIdleMotion(CarryingStyleId, jobStyleScene);
		}
		else
		{
			currentAnimationName = unit.GetIdleMotion(CurrentWeaponSubType, jobStyleScene);
			GetSpecialActionMotion(ref currentAnimationName, DefaultSettingMotion.idle);
		}

		Motion.CrossFade(animation, currentAnimationName);
	}

	/// <summary>
	/// Prefers the given weapon's extendData over the card's. There is no null check on unit or
	/// Card, and currentAnimationName is not updated.
	/// </summary>
	public void PlayMotionWeaponIdle(WeaponModel.Param weapon)
	{
		string name;
		if (weapon.extendData != null)
		{
			name = unit.Card.GetIdleMotion(weapon.extendData, CurrentWeaponSubType, jobStyleScene);
		}
		else
		{
			name = unit.Card.GetIdleMotion(unit.Card.extendData, CurrentWeaponSubType, jobStyleScene);
		}
		Motion.CrossFade(animation, name);
	}

	public void PlayMotionIdleNonCrossFade()
	{
		// Uses the same name selection as PlayMotionIdle, but Motion.Play switches instantly with
		// no cross-fade.
		base.PlayMotionIdle();

		if (unit == null)
		{
			return;
		}

		if (unit.Card == null)
		{
			return;
		}

		if (isCarrying())
		{
			currentAnimationName = unit.Card.GetCarryIdleMotion(CurrentWeaponSubType, jobStyleScene);
		}
		else
		if( IsCarryingStyleChange() )
		{
			currentAnimationName = unit.Card.GetCarryStyleChangeIdleMotion(CarryingStyleId, jobStyleScene);
		}
		else
		{
			currentAnimationName = unit.GetIdleMotion(CurrentWeaponSubType, jobStyleScene);
			GetSpecialActionMotion(ref currentAnimationName, DefaultSettingMotion.idle);
		}

		Motion.Play(animation, currentAnimationName);
	}

	/// <summary>
	/// 町のスポットNPCスタンバイモーション再生（３Ｄセルのおじさんとか）
	/// </summary>
	public void PlayMotionAreaNpcIdle()
	{
		// Unlike most motion methods here, this has no null check on unit or Card.
		currentAnimationName = unit.Card.GetTownIdleMotion(CurrentWeaponSubType, jobStyleScene);
		Motion.CrossFade(animation, currentAnimationName);
	}

	// 現在の射撃種によりチャージ攻撃のモーションが可変するかどうか
	public bool IsChangeChargeMotion()
	{
		// True only for an advanced lancer with both the reject-burst parameters and the burst
		// gauge controller present, when the gauge can play and accumulation has reached maximum
		// damage.
		if (!IsAdvancedLancer())
		{
			return false;
		}

		if (m_rejectBurstParam == null || burstSkillGaugeController == null)
		{
			return false;
		}

		return burstSkillGaugeController.CanPlay && m_rejectBurstParam.IsAccumulationMaxDamage();
	}
	
	public string GetSkillChargeMotion()
	{
		// The alternate charge motion is used only when the condition holds and the unit returns a
		// non-empty name. Otherwise it falls back to the standard one. The other three getters
		// work the same way.
		if (IsChangeChargeMotion())
		{
			string motion = unit.GetSkillCharge2Motion(CurrentWeaponSubType, jobStyleScene);
			if (!String.IsNullOrEmpty(motion))
			{
				return motion;
			}
		}

		return unit.GetSkillChargeMotion(CurrentWeaponSubType, jobStyleScene);
	}

	public string GetChargeIdleMotion()
	{
		if (IsChangeChargeMotion())
		{
			string motion = unit.GetChargeIdle2Motion(CurrentWeaponSubType, jobStyleScene);
			if (!String.IsNullOrEmpty(motion))
			{
				return motion;
			}
		}

		return unit.GetChargeIdleMotion(CurrentWeaponSubType, jobStyleScene);
	}
	/// <summary>
	/// チャージアイドルモーション再生
	/// </summary>
	public override void PlayMotionIdleCharge()
	{
		// The weapon type is read first. A carrying style change overrides charge mode, and
		// chargeMode -1 selects the skill charge motion. A lancer (type 4) with the improvement
		// flag fades over 0.15 instead of the default.
		base.PlayMotionIdleCharge();

		if (unit == null)
		{
			return;
		}

		if (unit.Card == null)
		{
			return;
		}

		int weaponType = GetWeaponType();
		if (IsCarryingStyleChange())
		{
			currentAnimationName = unit.Card.GetCarryStyleChangeChargeMotion(CarryingStyleId, jobStyleScene);
			Motion.CrossFade(animation, currentAnimationName);
		}
		else
		if (chargeMode == -1)
		{
			currentAnimationName = GetSkillChargeMotion();
			GetSpecialActionMotion(ref currentAnimationName, DefaultSettingMotion.skillIdle);

			// ランサー　育成強化　再構築　対応
			if ((weaponType == 4)
				&& (Singleton<GlobalDataManager>.I.m_Player.info.lancerImproveOpen == true))
			{
				Motion.CrossFade(animation, currentAnimationName, 0.15f);
			}
			else
			{
				Motion.CrossFade(animation, currentAnimationName);
			}
		}
		else
		{
			currentAnimationName = GetChargeIdleMotion();
			GetSpecialActionMotion(ref currentAnimationName, DefaultSettingMotion.chargeIdle);
			Motion.CrossFade(animation, currentAnimationName);
		}
	}

	/// <summary>
	/// スタンバイモーション再生
	/// </summary>
	public override void PlayMotionIdleStun()
	{
		// Does not call the base method. Carrying variants take precedence over the stun motion,
		// and no special-action override is applied.
		if (unit == null)
		{
			return;
		}

		if (unit.Card == null)
		{
			return;
		}

		if (isCarrying())
		{
			currentAnimationName = unit.Card.GetCarryIdleMotion(CurrentWeaponSubType, jobStyleScene);
		}
		else
		if( IsCarryingStyleChange() )
		{
			currentAnimationName = unit.Card.GetCarryStyleChangeIdleMotion(CarryingStyleId, jobStyleScene);
		}
		else
		{
			currentAnimationName = unit.GetStuneMotion(CurrentWeaponSubType, jobStyleScene);
		}

		Motion.CrossFade(animation, currentAnimationName);
	}

	public void PlayMotionIdleCostumeNoWeapon( bool isFade = false )
	{
		// Always uses InnIdle3 in the Inn scene, whatever the current jobStyleScene. isFade
		// chooses between a cross-fade and an instant switch.
		currentAnimationName = unit.GetInnIdle3Motion( CurrentWeaponSubType, CardModel.Param.JobStyleScene.Inn );
		if (isFade)
		{
			Motion.CrossFade( animation, currentAnimationName );
		}
		else
		{
			Motion.Play( animation, currentAnimationName );
		}
	}

	/// <summary>
	/// Always uses the Town idle in the Town scene, ignoring jobStyleScene.
	/// </summary>
	public void PlayMotionIdleCostumeChangeModel( bool isFade = false)
	{
		// 町通常
		currentAnimationName = unit.Card.GetTownIdleMotion(CurrentWeaponSubType, CardModel.Param.JobStyleScene.Town);
		if (isFade)
		{
			Motion.CrossFade( animation, currentAnimationName );
		}
		else
		{
			Motion.Play( animation, currentAnimationName );
		}
	}

	/// <summary>
	/// インターンアイドルモーション再生
	/// </summary>
	public void PlayMotionIdleInn(int palcementIndex, bool isCrossFade = true)
	{
		if (unit == null)
		{
			return;
		}

		if (unit.Card == null)
		{
			return;
		}

		// Indices 1 to 3 map to InnIdle1 to InnIdle3. Any other value, including 0 or a negative
		// index, uses InnIdle0.
		if (palcementIndex == 1)
			currentAnimationName = unit.GetInnIdle1Motion(CurrentWeaponSubType, jobStyleScene);
		else if (palcementIndex == 2)
			currentAnimationName = unit.GetInnIdle2Motion(CurrentWeaponSubType, jobStyleScene);
		else if (palcementIndex == 3)
			currentAnimationName = unit.GetInnIdle3Motion(CurrentWeaponSubType, jobStyleScene);
		else
			currentAnimationName = unit.GetInnIdle0Motion(CurrentWeaponSubType, jobStyleScene);


		if (isCrossFade)
		{
			Motion.CrossFade(animation, currentAnimationName);
		}
		else
		{
			Motion.Play(animation, currentAnimationName);
		}
	}

	/// <summary>
	/// ガチャ結果モーションを再生
	/// </summary>
	public void PlayMotionGachaResult()
	{
		if (unit == null)
		{
			return;
		}

		if (unit.Card == null)
		{
			return;
		}

		// Played without a cross-fade, so the result motion starts immediately.
		currentAnimationName = unit.Card.GetGachaResultMotion(CurrentWeaponSubType, jobStyleScene);
		Motion.Play(animation, currentAnimationName);
	}

	/// <summary>
	/// インゲームスタート時のモーション再生
	/// </summary>
	public override void PlayMotionStepIn()
	{
		if (unit == null)
		{
			return;
		}

		if (unit.Card == null)
		{
			return;
		}

		// Stopping the animation first means the step-in cross-fade does not blend from whatever
		// clip was playing.
		animation.Stop();
		currentAnimationName = unit.Card.GetStepInMotion(CurrentWeaponSubType, jobStyleScene);
		Motion.CrossFade(animation, currentAnimationName);
	}

	public override void PlayMotionSkillWaiting()
	{
		if (unit == null)
		{
			return;
		}

		if (unit.Card == null)
		{
			return;
		}

		// Uses the same charge-motion selection as charge idle, including the alternate lancer
		// motion, but applies no special-action override.
		currentAnimationName = GetSkillChargeMotion();
		Motion.CrossFade(animation, currentAnimationName);
	}

	/// <summary>
	/// 歩行開始モーション再生
	/// </summary>
	public override void PlayMotionWalk()
	{
		// Mirrors PlayMotionIdle's precedence, with the special-action walk override applied only
		// in the normal branch.
		base.PlayMotionWalk();

		if (unit == null)
		{
			return;
		}

		if (unit.Card == null)
		{
			return;
		}

		if (isCarrying())
		{
			currentAnimationName = unit.Card.GetCarryWalkMotion(CurrentWeaponSubType, jobStyleScene);
		}
		else
		if (IsCarryingStyleChange())
		{
			currentAnimationName = unit.Card.GetCarryStyleChangeWalkMotion(CarryingStyleId, jobStyleScene);
		}
		else
		{
			currentAnimationName = unit.GetWalkMotion(CurrentWeaponSubType, jobStyleScene);
			GetSpecialActionMotion(ref currentAnimationName, DefaultSettingMotion.walk);
		}

		Motion.CrossFade(animation, currentAnimationName);
	}

	public string GetSkillChargeWalkMotion()
	{
		if (IsChangeChargeMotion())
		{
			string motion = unit.GetSkillChargeWalk2Motion(CurrentWeaponSubType, jobStyleScene);
			if (!String.IsNullOrEmpty(motion))
			{
				return motion;
			}
		}

		return unit.GetSkillChargeWalkMotion(CurrentWeaponSubType, jobStyleScene);
	}

	public string GetChargeWalkMotion()
	{
		if (IsChangeChargeMotion())
		{
			string motion = unit.GetChargeWalk2Motion(CurrentWeaponSubType, jobStyleScene);
			if (!String.IsNullOrEmpty(motion))
			{
				return motion;
			}
		}

		return unit.GetChargeWalkMotion(CurrentWeaponSubType, jobStyleScene);
	}

	/// <summary>
	/// チャージ歩行モーションを再生
	/// </summary>
	public override void PlayChargeWalk()
	{
		// Follows PlayMotionIdleCharge's branches without the carrying check or the lancer fade
		// length, and each charge branch has its own special-action override.
		if (unit == null)
		{
			return;
		}

		if (unit.Card == null)
		{
			return;
		}

		if (IsCarryingStyleChange())
		{
			currentAnimationName = unit.Card.GetCarryStyleChangeChargeWalkMotion(CarryingStyleId, jobStyleScene);
		}
		else
		if (chargeMode == -1)
		{
			currentAnimationName = GetSkillChargeWalkMotion();
			GetSpecialActionMotion(ref currentAnimationName, DefaultSettingMotion.skillWalk);
		}
		else
		{
			currentAnimationName = GetChargeWalkMotion();
			GetSpecialActionMotion(ref currentAnimationName, DefaultSettingMotion.chargeWalk);
		}
		Motion.CrossFade(animation, currentAnimationName);
	}

	/// <summary>
	/// ダッシュ開始モーション再生
	/// </summary>
	public override void PlayMotionRun()
	{
		// Unlike walk, this does not call the base method first. Otherwise it follows the same
		// carrying precedence.
		if (unit == null)
		{
			return;
		}

		if (unit.Card == null)
		{
			return;
		}

		if (isCarrying())
		{
			currentAnimationName = unit.Card.GetCarryRunMotion(CurrentWeaponSubType, jobStyleScene);
		}
		else
		if (IsCarryingStyleChange())
		{
			currentAnimationName = unit.Card.GetCarryStyleChangeRunMotion(CarryingStyleId, jobStyleScene);
		}
		else
		{
			currentAnimationName = unit.GetRunMotion(CurrentWeaponSubType, jobStyleScene);
			GetSpecialActionMotion(ref currentAnimationName, DefaultSettingMotion.run);
		}

		Motion.CrossFade(animation, currentAnimationName);
	}

	/// <summary>
	/// ダッシュ移動モーション再生
	/// </summary>
	public override void PlayMotionDash()
	{
		if (unit == null)
		{
			return;
		}

		if (unit.Card == null)
		{
			return;
		}

		// Dash has no carrying variants and no special-action override.
		currentAnimationName = unit.GetDashMotion(CurrentWeaponSubType, jobStyleScene);
		Motion.CrossFade(animation, currentAnimationName);
	}

	/// <summary>
	/// ダメージモーション再生
	/// </summary>
	public override void PlayMotionDamage()
	{
		base.PlayMotionDamage();

		if (unit == null)
		{
			return;
		}

		if (unit.Card == null)
		{
			return;
		}

		// The base damage handling runs before the motion is chosen.
		currentAnimationName = unit.GetDamageMotion(CurrentWeaponSubType, jobStyleScene);
		Motion.CrossFade(animation, currentAnimationName);
	}

	/// <summary>
	/// 吹っ飛びモーション再生
	/// </summary>
	public void PlayMotionBlast()
	{
		if (unit == null)
		{
			return;
		}

		if (unit.Card == null)
		{
			return;
		}

		currentAnimationName = unit.GetBlastMotion(CurrentWeaponSubType, jobStyleScene);
		Motion.CrossFade(animation, currentAnimationName);
	}

	/// <summary>
	/// 大砲開始モーション再生
	/// </summary>
	public void PlayMotionCanonnStart()
	{
		if (unit == null)
		{
			return;
		}

		if (unit.Card == null)
		{
			return;
		}

		// The start motion comes from unit, while the loop and end motions come from unit.Card.
		currentAnimationName = unit.GetCanonStartMotion(CurrentWeaponSubType, jobStyleScene);
		Motion.CrossFade(animation, currentAnimationName);
	}

	/// <summary>
	/// 大砲ループモーション再生
	/// </summary>
	public void PlayMotionCanonnLoop()
	{
		if (unit == null)
		{
			return;
		}

		if (unit.Card == null)
		{
			return;
		}

		currentAnimationName = unit.Card.GetCanonLoopMotion(CurrentWeaponSubType, jobStyleScene);
		Motion.CrossFade(animation, currentAnimationName);
	}

	/// <summary>
	/// 大砲終了モーション再生
	/// </summary>
	public void PlayMotionCanonnEnd()
	{
		if (unit == null)
		{
			return;
		}

		if (unit.Card == null)
		{
			return;
		}

		currentAnimationName = unit.Card.GetCanonEndMotion(CurrentWeaponSubType, jobStyleScene);
		Motion.CrossFade(animation, currentAnimationName);
	}

	/// <summary>
	/// ジャンプ開始モーション再生
	/// </summary>
	public void PlayMotionJumpStart()
	{
		if (unit == null)
		{
			return;
		}

		if (unit.Card == null)
		{
			return;
		}

		currentAnimationName = unit.GetJumpStartMotion(CurrentWeaponSubType, jobStyleScene);
		Motion.CrossFade(animation, currentAnimationName);
	}

	/// <summary>
	/// ジャンプループモーション再生
	/// </summary>
	public void PlayMotionJumpLoop()
	{
		if (unit == null)
		{
			return;
		}

		if (unit.Card == null)
		{
			return;
		}

		currentAnimationName = unit.Card.GetJumpLoopMotion(CurrentWeaponSubType, jobStyleScene);
		Motion.CrossFade(animation, currentAnimationName);
	}

	/// <summary>
	/// ジャンプ終了モーション再生
	/// </summary>
	public void PlayMotionJumpEnd()
	{
		if (unit == null)
		{
			return;
		}

		if (unit.Card == null)
		{
			return;
		}

		currentAnimationName = unit.Card.GetJumpEndMotion(CurrentWeaponSubType, jobStyleScene);
		Motion.CrossFade(animation, currentAnimationName);
	}

	/// <summary>
	/// ジェット大砲ループモーション再生
	/// </summary>
	public void PlayMotionJetCanonnLoop()
	{
		if (this.unit == null)
		{
			return;
		}

		if (this.unit.Card == null)
		{
			return;
		}

		this.currentAnimationName = this.unit.Card.GetJetCanonLoopMotion(this.CurrentWeaponSubType, this.jobStyleScene);
		Motion.CrossFade(this.animation, this.currentAnimationName);
	}

	/// <summary>
	/// 超小型バリスタ搭乗待機モーションを再生
	/// </summary>
	public void PlayMotionMountableBallistaIdle()
	{
		if (this.unit == null)
		{
			return;
		}

		if (this.unit.Card == null)
		{
			return;
		}

		this.currentAnimationName = this.unit.Card.GetMountableBallistaIdleMotion(this.CurrentWeaponSubType, this.jobStyleScene);
		Motion.CrossFade(this.animation, this.currentAnimationName);
	}

	/// <summary>
	/// 超小型バリスタ弦ひっぱりモーションを再生
	/// </summary>
	public void PlayMotionMountableBallistaPull()
	{
		if (this.unit == null)
		{
			return;
		}

		if (this.unit.Card == null)
		{
			return;
		}

		this.currentAnimationName = this.unit.Card.GetMountableBallistaPullMotion(this.CurrentWeaponSubType, this.jobStyleScene);
		Motion.CrossFade(this.animation, this.currentAnimationName);
	}

	/// <summary>
	/// 超小型バリスタ攻撃モーションを再生
	/// </summary>
	public void PlayMotionMountableBallistaShoot()
	{
		if (this.unit == null)
		{
			return;
		}

		if (this.unit.Card == null)
		{
			return;
		}

		this.currentAnimationName = this.unit.Card.GetMountableBallistaShootMotion(this.CurrentWeaponSubType, this.jobStyleScene);
		// Played without a cross-fade so the shot starts on this frame, unlike the idle and pull
		// motions.
		Motion.Play(this.animation, this.currentAnimationName);
	}

	// 大型ランディングの搭乗待機モーションを再生
	public void PlayMotionMountableCarIdle()
	{
		if (this.unit == null)
		{
			return;
		}

		if (this.unit.Card == null)
		{
			return;
		}

		// The mount motions below all follow one pattern: return if unit or Card is null,
		// otherwise cross-fade to the card's motion for the current sub type and scene.
		this.currentAnimationName = this.unit.Card.GetMountableCarIdleMotion(this.CurrentWeaponSubType, this.jobStyleScene);
		Motion.CrossFade(this.animation, this.currentAnimationName);
	}

	// 大型ランディングの移動モーションを再生
	public void PlayMotionMountableCarRun()
	{
		if (this.unit == null)
		{
			return;
		}

		if (this.unit.Card == null)
		{
			return;
		}

		this.currentAnimationName = this.unit.Card.GetMountableCarRunMotion(this.CurrentWeaponSubType, this.jobStyleScene);
		Motion.CrossFade(this.animation, this.currentAnimationName);
	}

	// 空飛ぶ無人機搭乗待機モーションを再生
	public void PlayMotionMountableFloatRingIdle()
	{
		if (this.unit == null)
		{
			return;
		}

		if (this.unit.Card == null)
		{
			return;
		}

		this.currentAnimationName = this.unit.Card.GetMountableFloatRingIdleMotion(this.CurrentWeaponSubType, this.jobStyleScene);
		Motion.CrossFade(this.animation, this.currentAnimationName);
	}

	// 空飛ぶ無人機移動モーションを再生
	public void PlayMotionMountableFloatRingRun()
	{
		if (this.unit == null)
		{
			return;
		}

		if (this.unit.Card == null)
		{
			return;
		}

		this.currentAnimationName = this.unit.Card.GetMountableFloatRingRunMotion(this.CurrentWeaponSubType, this.jobStyleScene);
		Motion.CrossFade(this.animation, this.currentAnimationName);
	}

	// 汎用オブジェクト移動モーションを再生
	public void PlayMotionMountableObjectJump()
	{
		if (this.unit == null)
		{
			return;
		}

		if (this.unit.Card == null)
		{
			return;
		}

		// The object jump motion uses the same null guards and cross-fade as the other mount
		// motions.
		this.currentAnimationName = this.unit.Card.GetMountableObjectJumpMotion(this.CurrentWeaponSubType, this.jobStyleScene);
		Motion.CrossFade(this.animation, this.currentAnimationName);
	}

	// ショートボート搭乗待機モーションを再生
	public void PlayMotionMountableBoatIdle()
	{
		if (this.unit == null)
		{
			return;
		}

		if (this.unit.Card == null)
		{
			return;
		}

		this.currentAnimationName = this.unit.Card.GetMountableBoatIdleMotion(this.CurrentWeaponSubType, this.jobStyleScene);
		Motion.CrossFade(this.animation, this.currentAnimationName);
	}

	// ショートボート移動モーションを再生
	public void PlayMotionMountableBoatRun()
	{
		if (this.unit == null)
		{
			return;
		}

		if (this.unit.Card == null)
		{
			return;
		}

		this.currentAnimationName = this.unit.Card.GetMountableBoatRunMotion(this.CurrentWeaponSubType, this.jobStyleScene);
		Motion.CrossFade(this.animation, this.currentAnimationName);
	}

	// ショートボート離れ小島ジャンプモーションを再生
	public void PlayMotionMountableBoatJump()
	{
		if (this.unit == null)
		{
			return;
		}

		if (this.unit.Card == null)
		{
			return;
		}

		this.currentAnimationName = this.unit.Card.GetMountableBoatJumpMotion(this.CurrentWeaponSubType, this.jobStyleScene);
		Motion.CrossFade(this.animation, this.currentAnimationName);
	}

	// フック移動開始モーションを再生
	public void PlayMotionFookShotMove()
	{
		if (this.unit == null)
		{
			return;
		}

		if (this.unit.Card == null)
		{
			return;
		}

		// The hook-move start motion is taken from the card and cross-faded like the mount
		// motions.
		this.currentAnimationName = this.unit.Card.GetFookShotMoveMotion(this.CurrentWeaponSubType, this.jobStyleScene);
		Motion.CrossFade(this.animation, this.currentAnimationName);
	}

	// 温泉入室モーションを再生
	public void PlayMotionSpaIn()
	{
		if (this.unit == null)
		{
			return;
		}

		if (this.unit.Card == null)
		{
			return;
		}

		// The spa entry motion is taken from the card and cross-faded, using the same null guards
		// as the methods above.
		this.currentAnimationName = this.unit.Card.GetSpaInMotion(this.CurrentWeaponSubType, this.jobStyleScene);
		Motion.CrossFade(this.animation, this.currentAnimationName);
	}
}
