/*
 * Base for player-driven controllers: it turns virtual stick input into camera-relative movement
 * and a move speed, picks and marks the lock-on target, and points the field camera at that target
 * or at the nearest visible enemy. Thinking runs each decision step in order: sensor, target
 * choice, target marker, camera. Move builds a PlayerStateMove from GetMoveVector and
 * GetPlayerMoveSpeed. runningTimer is shared state: GetPlayerMoveSpeed advances or resets it, and
 * GetPlayerMoveSpeedRate reads it. OnEnable binds the owner as Player, reads the running time and
 * subscribes gesture handlers that OnDisable removes; subclasses override the empty handlers.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class UserControllerBase : ControllerBase
{
	protected const float RoundingOffMagnitude = 20f;
	/// <summary>
	/// Stick scale: IsRunning compares the sum of the absolute stick axes against it, and walk
	/// speed divides stick magnitude by it.
	/// </summary>
	protected const float RunMagnitude = 100f;
	/// <summary>
	/// Ramp time used when no InGameManager exists or when the player is not an eligible style job.
	/// </summary>
	protected const float DefaultRunningTime = 1f;

	protected Player player;
	public Camera mainCamera;
	public VirtualStick virtualStick;

	// ターゲットの印
	private EffectController targettingEffect;
	/// <summary>
	/// Seconds of running before dash mode can start; also the length of the run speed ramp.
	/// </summary>
	private float runningTime;
	/// <summary>
	/// Seconds of continuous running, reset to zero whenever the player walks or cannot run.
	/// </summary>
	private float runningTimer;

	// =========================================================
	// メソッド
	public override Identity GetIdentity()
	{
		return Identity.User;
	}

	protected float RunningTime
	{
		// Reads return the stored value only while an InGameManager exists; otherwise they return
		// DefaultRunningTime, whatever was set.
		get { return Singleton<InGameManager>.IsValid() ? this.runningTime : DefaultRunningTime; }
		set { this.runningTime = value; }
	}
	public Vector3 GetMoveVector()
	{
		var forward = this.mainCamera.transform.TransformDirection(Vector3.forward);
		var right = this.mainCamera.transform.TransformDirection(Vector3.right);

		// Dropping Y keeps camera pitch from tilting movement; both vectors are normalized at the
		// return so pitch does not shrink them.
		forward = new Vector3(forward.x, 0.0f, forward.z);
		right = new Vector3(right.x, 0.0f, right.z);

		float confusion = 1;
		if(this.player.IsConfusion())
		{
			confusion = -1;
		}

		float moveReverse = 1;
		UserController userController = this as UserController;
		if(userController != null && userController.IsMoveVectorReverce)
		{
			moveReverse = -1;
		}

		// Confusion and reversal each flip the vector, and when both apply they cancel out. The
		// result is scaled by the raw stick values, e.g. stick (100, 0) gives 100 × right, so Move
		// normalizes it.
		return (this.virtualStick.StickDirection.x * right.normalized + this.virtualStick.StickDirection.y * forward.normalized) * confusion * moveReverse;
	}

	/// <summary>
	/// 意志決定(更新)を行う
	/// </summary>
	public override bool Thinking()
	{
		// センサーの新規更新
		if (!this.IsDisableThinking())
		{
			// Only the sensor refresh is skipped when thinking is disabled; target choice, marker
			// and camera still update.
			this.UpdateSensorInside();
		}

		// ターゲットの選定
		StageObject newTargetObject = this.ChoiceTarget();
		// On a switch, the old target's shader is reset first, then TargetRotate snaps to face the
		// new target.
		if (newTargetObject != null && newTargetObject != this.owner.TargetObject)
		{
			if (this.owner.TargetObject != null)
			{
				//新しいターゲットに変わったときにシェーダー戻す
				this.owner.TargetObject.SetupDefaultShader();
			}
			this.owner.SetTargetObject(newTargetObject);
			this.owner.TargetRotate = this.owner.GetTargetObjectLookQuaternion();
		}
		else if (newTargetObject == null && this.owner.TargetObject != null)
		{
			this.owner.TargetObject.SetupDefaultShader();
			this.owner.LostTarget();
		}

		// ターゲットのエフェクトを更新
		this.UpdateTargetEffect();

		// カメラの向き更新
		this.UpdateCamera();

		return true;
	}

	/// <summary>
	/// LateUpdate
	/// </summary>
	void LateUpdate()
	{
		// ターゲットエフェクト
		if (this.targettingEffect != null)
		{
			var pos = this.targettingEffect.transform.position;
			// Height is capped at 0.02 every frame, keeping the marker near the ground although it
			// is parented to the target's cursor transform.
			if (pos.y > 0.02f)
			{
				pos.y = 0.02f;
			}
			this.targettingEffect.transform.position = pos;
			this.targettingEffect.transform.rotation = Quaternion.identity;		// ターゲットの上に乗ってるので回転を打ち消す
		}
	}

	/// <summary>
	/// ターゲットエフェクトの更新
	/// </summary>
	protected virtual void UpdateTargetEffect()
	{
		// A marker is created only when none exists and the target has a cursor transform;
		// otherwise the existing marker is checked for removal.
		if (this.targettingEffect == null)
		{
			if (this.owner.TargetObject != null)
			{
				if (this.owner.TargetObject.GetTargetCursorTransform() != null)
				{
					this.targettingEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.Targetting, this.owner.TargetObject.GetTargetCursorTransform());
				}
				if (this.targettingEffect != null)
				{
					this.targettingEffect.Parent = this.owner.TargetObject.GetTargetCursorTransform();
					float radius = this.owner.TargetObject.GetWeakPointRadius();
					if(this.owner.TargetObject is Character)
					{
						// Radius is divided by the character's baseScale, e.g. weak point radius 2
						// with baseScale 2 gives a local scale of 1.
						radius /= ((Character)this.owner.TargetObject).baseScale;
					}
					this.targettingEffect.LocalScale = Vector3.one * radius;	// 弱点の大きさと合わせておく
					this.targettingEffect.PlayDefault();
				}
			}
		}
		else
		{
			// 消す条件を調べる
			bool isNeedToErase = false;
			// The marker is destroyed when the target is gone, when its parent transform is gone,
			// or when the target no longer matches that parent; a later call then creates a fresh
			// one for the current target.
			if (this.owner.TargetObject == null)
			{
				isNeedToErase = true;
			}
			else if (this.targettingEffect.Parent == null)
			{
				isNeedToErase = true;
			}
			else if (this.owner.TargetObject.IsMatchTargetGameObject(this.targettingEffect.Parent.gameObject) == false)
			{
				isNeedToErase = true;
			}
			if (isNeedToErase)
			{
				Singleton<EffectManager>.I.Destroy(this.targettingEffect, true);
				this.targettingEffect = null;
			}
		}
	}

	/// <summary>
	/// ターゲットの印の色を設定
	/// </summary>
	protected void SetTargetEffectColor(Color c)
	{
		if (this.targettingEffect != null)
		{
			// Both tinted child planes are looked up by name on each call, and a missing child is
			// skipped.
			Transform plane = this.targettingEffect.transform.FindChild("planebace");
			Transform plane2 = this.targettingEffect.transform.FindChild("planebace2");
			if (plane != null)
			{
				plane.renderer.material.SetColor("_TintColor", c);
			}
			if (plane2 != null)
			{
				plane2.renderer.material.SetColor("_TintColor", c);
			}
		}
	}

	/// <summary>
	/// カメラの向きを更新
	/// </summary>
	protected void UpdateCamera()
	{
		//プレイ中でないとスキップ
		if (Singleton<StageManager>.IsValid() && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
		{
			return;
		}

		// 更新しないデバイスはしない
		if (this.ShouldUpdateCamera() == false) return;

		
		bool isFixed = false;

		// A non-placement target locks the camera onto it and returns once zoom is set; otherwise
		// the nearest unobstructed enemy is searched for.
		FieldCamera fieldCamera = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
		
		if (this.owner.TargetObject != null && !(this.owner.TargetObject is PlacementObject))
		{
			fieldCamera.lookTarget = this.owner.TargetObject;
			isFixed = true;
		}

		// Zoom is set before the early return so it applies in both cases: far weapons use the far
		// power, everything else the near power.
		fieldCamera.zoomOutPower = FieldCamera.nearWeaponZoomPower;
			
		if (this.owner.EquipWeapon != null && this.owner.EquipWeapon.IsFar)
		{
			fieldCamera.zoomOutPower = FieldCamera.farWeaponZoomPower;
		}


		if (isFixed == true) return;

		// ターゲットの更新
		var enemies = Singleton<CharacterManager>.I.GetEnemies(false);
		// Live, targetable enemies are collected, and their indices are then sorted by squared
		// distance so the search can stop at the closest visible one.
		var aliveEnemies = new List<Character>(20);
		Character[] alives = null;
		int[] aliveIndexes = null;
		for (int i = 0; i < enemies.Count; ++i)
		{
			if (enemies[i].IsDead() == true) continue;
			if (enemies[i].IsTargetable == false) continue;

			aliveEnemies.Add(enemies[i]);
		}
		alives = aliveEnemies.ToArray();

		aliveIndexes = new int[alives.Length];
		for (int i = 0; i < alives.Length; ++i)
		{
			aliveIndexes[i] = i;
		}

		if (alives.Length == 0) 
		{
			fieldCamera.lookTarget = null;
			return;
		}

		if (alives.Length > 1)
		{
			var mags = new float[alives.Length];
			for (int i = 0; i < mags.Length; ++i)
			{
				mags[i] = (alives[i].myTransform.position - this.owner.myTransform.position).sqrMagnitude;
			}
			System.Array.Sort(aliveIndexes, (l, r) =>
			{
				if (mags[l] < mags[r]) return -1;
				return 1;
			});
		}

		for (int i = 0; i < alives.Length; ++i)
		{
			var enemy = alives[aliveIndexes[i]];

			var dir = enemy.myTransform.position - owner.myTransform.position;
			var sqrdist = dir.sqrMagnitude;

			// Detection range is 4 for near weapons and 10 for far weapons, compared squared: an
			// enemy 5 units away (25) is skipped with a near weapon (16) but kept with a far one
			// (100).
			float fDetectRange = 4.0f;

			if (this.owner.EquipWeapon != null && this.owner.EquipWeapon.IsFar)
			{
				fDetectRange = 10.0f;
			}

			if (sqrdist > fDetectRange * fDetectRange) continue;

			// 間に遮蔽物があるかを判定する
			var obj = new TargetDistance();
			obj.Init(enemy);
			// The first in-range enemy with nothing blocking the line becomes lookTarget; if none
			// qualifies, the camera target is cleared.
			if (IsBlockedObject(obj) == false)
			{
				fieldCamera.lookTarget = enemy;
				return;
			}
		}
		fieldCamera.lookTarget = null;
	}

	/// <summary>
	/// 憎悪値更新
	/// </summary>
	protected override void UpdateHate()
	{
		// ユーザはオワリ
		this.owner.HateMap.Clear();
	}

	/// <summary>
	/// 有効
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		// The owner must be a Player, since player.controller is assigned on the next line without
		// a check.
		player = this.owner as Player;
		player.controller = this;
		if (Singleton<StageManager>.IsValid())
		{
			mainCamera = Singleton<StageManager>.I.mainCamera.camera;
		}

		// Only AixSaber players in a style job read the running time from card defaults for the
		// current weapon subtype.
		if (this.player != null && this.player.IsAixSaber() && this.owner.IsStyleJob())
		{
			RunningTime = this.player.unit.Card.GetDefaultData(Refer.DefaultSettingOther.RunningTime, 
				this.player.CurrentWeaponSubType);
		}
		else
		{
			RunningTime = DefaultRunningTime;
		}

		// Each subscription here has a matching removal in OnDisable, so handlers do not fire
		// while disabled or stack up on re-enable.
		Gesture.onTouchE += this.OnTouch;
		Gesture.onTouchUpE += this.OnTouchUp;
		Gesture.onTouchDownE += this.OnTouchDown;
		Gesture.onSwipeE += this.OnSwipe;
		Gesture.onSwipeStartE += this.OnSwipeStart;
		Gesture.onSwipeEndE += this.OnSwipeEnd;
		Gesture.onSwipingE += this.OnSwiping;
		Gesture.onShortTapE += this.OnShortTap;

		Gesture.onLongTapE += this.OnLongTap;

		Gesture.onDFShortTapE += this.OnDFShortTap;
	}

	protected override void OnDisable()
	{
		Gesture.onTouchE -= this.OnTouch;
		Gesture.onTouchUpE -= this.OnTouchUp;
		Gesture.onTouchDownE -= this.OnTouchDown;
		Gesture.onSwipeE -= this.OnSwipe;
		Gesture.onSwipeStartE -= this.OnSwipeStart;
		Gesture.onSwipeEndE -= this.OnSwipeEnd;
		Gesture.onSwipingE -= this.OnSwiping;
		Gesture.onShortTapE -= this.OnShortTap;

		Gesture.onLongTapE -= this.OnLongTap;

		Gesture.onDFShortTapE -= this.OnDFShortTap;
	}

	protected virtual void OnTouch(Vector2 pos)
	{
	}

	protected virtual void OnTouchUp(Vector2 pos)
	{
	}

	protected virtual void OnTouchDown(Vector2 pos)
	{
	}

	protected virtual void OnShortTap(Vector2 pos)
	{
	}

	protected virtual void OnDFShortTap(Vector2 pos)
	{
	}

	private void OnLongTap(Tap tap)
	{
	}

	protected virtual void OnSwipeStart(SwipeInfo sw)
	{
	}

	protected virtual void OnSwipeEnd(SwipeInfo sw)
	{
	}

	protected virtual void OnSwiping(SwipeInfo sw)
	{
	}

	protected virtual void OnSwipe(SwipeInfo sw)
	{
	}

	protected virtual void Move()
	{
		Move(false);
	}

	/// <summary>
	/// Not charging, or charging with a special action that keeps speed: the normal stick speed is
	/// used. Other charging cases use 0 unless axeImproveOpen is set; then Sword, Axe, Spear and
	/// Rod get the stick speed, Orb gets it only with positive orbMoveSpeed and no changer switch,
	/// and every other weapon walks.
	/// </summary>
	protected void Move(bool isSkillCharging)
	{
		int currentWeaponId = 0;
		if (player.EquipWeapon != null)
		{
			currentWeaponId = (int)player.EquipWeapon.type;
		}

		float moveSpeed = 0;
		bool isMove = false;

		if (isSkillCharging)
		{
			// The loop body is empty: the increment ORs each action's IsKeepMoveSpeedInCharging
			// into isMove, and the condition stops at the first true.
			for (var i = 0; i < this.player.specialActions.Count && !isMove; isMove |= this.player.specialActions[i].IsKeepMoveSpeedInCharging(), i++)
			{
			}
		}

		if (isSkillCharging && !isMove)
		{
			if (	Singleton<GlobalDataManager>.I.m_Player.info.axeImproveOpen
				)
			{
				switch (currentWeaponId)
				{
					case (int)Refer.WeaponType.Sword:
					case (int)Refer.WeaponType.Axe:
					case (int)Refer.WeaponType.Spear:
					case (int)Refer.WeaponType.Rod:
						moveSpeed = GetPlayerMoveSpeed();
						break;
					case (int)Refer.WeaponType.Orb:
						if (Singleton<GlobalDataManager>.IsValid() && 
							Singleton<GlobalDataManager>.I.m_Player != null &&
							Singleton<GlobalDataManager>.I.m_Player.info != null &&
							Singleton<GlobalDataManager>.I.m_Player.info.orbMoveSpeed > 0 && 
							!player.IsChangingChanger())
						{
							moveSpeed = GetPlayerMoveSpeed();
						}
						else
						{
							moveSpeed = owner.GetWalkSpeed();
						}
						break;
					default:
						moveSpeed = owner.GetWalkSpeed();
						break;
				}
			}
		}
		else
		{
			moveSpeed = GetPlayerMoveSpeed();
		}

		var moveVector = GetMoveVector().normalized;

		// A new move state is built on every call and applied through SetState with true.
		var state = new PlayerStateMove(player);
		state.Setup(moveSpeed, moveVector, isSkillCharging);
		this.owner.StateContext.SetState(state, true);
	}

	private void OnCompleteTouchAttack(GameObject attack)
	{
		GameObject.Destroy(attack);
	}

	private void OnUpdateCircle(float value)
	{
	}

	protected override void OnDestroy()
	{
		
		// エフェクト消去
		if (this.targettingEffect != null)
		{
			Singleton<EffectManager>.I.Destroy(this.targettingEffect, true);
			this.targettingEffect = null;
		}
	}


	private bool IsRunning()
	{
		float x = Mathf.Abs(this.virtualStick.StickDirection.x);
		float y = Mathf.Abs(this.virtualStick.StickDirection.y);

		// Running needs |x| + |y| above 100: stick (80, 30) gives 110 and runs, while (70, 0)
		// walks.
		return (x + y) > RunMagnitude;
	}

	/// <summary>
	/// 移動速度を計算
	/// </summary>
	protected virtual float GetPlayerMoveSpeed()
	{
		float dashingSpeedTime = this.GetDashingSpeedTime();
		float moveSpeed = 0f;
		if (this.IsRunning() == false || (this.owner != null && !this.owner.CanRunning()))
		{
			// 通常移動 入力方向に応じて移動速度を決定(歩き→ダッシュ)
			this.runningTimer = 0f;
			// Here |x| + |y| is at most 100, so magnitude is at most 100 and speed at most full
			// walk speed; magnitude 50 gives half walk speed.
			moveSpeed = this.virtualStick.StickDirection.magnitude / RunMagnitude * this.owner.GetWalkSpeed();
		}
		else
		{
			float rate;
			// Dash starts once runningTimer passes RunningTime, or immediately when RunningTime is
			// 0, but only if the owner has a dash speed. Its rate ramps from 1 to 1.3 toward
			// dashingSpeedTime, which is measured from the start of the run: with RunningTime 1
			// and dashingTime 1, a timer of 1.5 gives 1 + 0.75 × 0.3 = 1.225.
			if ((this.runningTimer > this.RunningTime || this.RunningTime == 0) && this.owner.GetDashSpeed() != 0)
			{
				// ダッシュモード
				rate = 0f;
				if (this.runningTimer < dashingSpeedTime)
				{
					this.runningTimer += Singleton<TimeManager>.I.DeltaTime3D;
					rate = 1f + (this.runningTimer / dashingSpeedTime) * 0.3f;

					if (rate > 1.3f)
					{
						rate = 1.3f;
					}
				}
				else
				{
					rate = 1.3f;
				}
				moveSpeed = this.owner.GetDashSpeed() * rate;
			}
			else
			{
				// ラン(通常ダッシュ)モード 
				float userrate = 0f;
				// Run rate ramps from 1 to 1.3 over RunningTime, e.g. RunningTime 1 and timer 0.5
				// give 1.15 × run speed. With RunningTime 0 the comparison fails, so the rate is
				// 1.3 and nothing is divided by zero.
				if (this.runningTimer < this.RunningTime)
				{
					this.runningTimer += Singleton<TimeManager>.I.DeltaTime3D;
					userrate = 1f + (this.runningTimer / this.RunningTime) * 0.3f;
					if (userrate > 1.3f)
					{
						userrate = 1.3f;
					}
				}
				else
				{
					userrate = 1.3f;
				}
				moveSpeed = this.owner.GetRunSpeed() * userrate;
			}
		}

		return moveSpeed;
	}

	private float GetDashingSpeedTime()
	{
		float dashingSpeedTime = 1.0f;
		if (this.player.unit != null && this.player.unit.Card != null)
		{
			CardModel.Param.DefaultData data = this.player.unit.Card.GetDefaultData(this.player.CurrentWeaponSubType);
			if (data != null)
			{
				dashingSpeedTime = data.dashingTime;
			}
		}
		// The card's dashingTime, or 1 without card data, is added to RunningTime because the dash
		// ramp is timed from the start of the run.
		return dashingSpeedTime + this.RunningTime;
	}

	/// <summary>
	/// 移動速度を計算
	/// </summary>
	protected float GetPlayerMoveSpeedRate()
	{
		// Returns the same ramp as run mode but only reads runningTimer; it does not check
		// CanRunning or dash mode. Walking returns stick magnitude / 100.
		if (this.IsRunning() == false)
		{
			return this.virtualStick.StickDirection.magnitude / RunMagnitude;
		}

		//ラン(通常ダッシュ)モード 
		float rate = 0f;
		if (this.runningTimer < this.RunningTime)
		{
			rate = 1f + (this.runningTimer / this.RunningTime) * 0.3f;
			if (rate > 1.3f)
			{
				rate = 1.3f;
			}
		}
		else
		{
			rate = 1.3f;
		}

		return rate;
	}

	protected bool IsInvalidOnTouch()
	{
		CharacterStateAction stateAction;
		UserController userController;

		if (this.owner.StateContext.CurrentState == null)
		{
			return true;
		}

		Character.StateID  id= (Character.StateID)this.owner.StateContext.CurrentState.GetID();

		
		// Damage, dead, rolling and extreme knockdown states always block touch.
		switch (id)
		{
			case Character.StateID.Damage:
			case Character.StateID.DamageBlast:
			case Character.StateID.DamageUpper:
			case Character.StateID.Dead:
			case Character.StateID.Rolling:
			case Character.StateID.ExtremeKnockDown:
				{
					return true;
				}
		}


		stateAction = this.owner.StateContext.CurrentState as CharacterStateAction;
		// Skill checks return early, so an action or touch-blocking skill with
		// UserController.CanControll allows touch even during pinch, snipe mode or bind.
		if (stateAction != null && stateAction.SkillId != -1)
		{

			if (this.player.IsActionSkill(stateAction.SkillId))
			{
				userController = this as UserController;
				if (userController != null && userController.CanControll)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			else if (this.player.IsChangeSkill(stateAction.SkillId))
			{
				return true;
			}
			else if (stateAction.Skill.IsInvalidOnTouch)
			{
				userController = this as UserController;
				if (userController != null && userController.CanControll)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
		}
		
		if (this.player.MainCamera != null && this.player.MainCamera.IsOnPinch)
		{
			return true;
		}

		// スナイプモードはタッチNG
		if (this.player.IsSnipeMode())
		{
			return true;
		}

		// バインド、バインドクリーク状態はタッチNG
		if (this.owner.IsBindStatus())
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// カメラを更新をするか
	/// </summary>
	protected virtual bool ShouldUpdateCamera()
	{
		// Subclasses return false to stop UpdateCamera after its play-state check.
		return true;
	}
}
