/*
 * Runs a player's ordinary movement state. Setup stores speed, direction and a two-press wait
 * flag, and the three-argument overload also snaps the transform when it has drifted too far.
 * OnEnter copies these onto the player and picks the Walk, Dash or Run mode and its motion. Update
 * turns the player each frame and uses a timer to pace footstep, flight, dash and extend effects
 * and run attack boxes. Setup must come before OnEnter, which reads the stored values. The static
 * Play* helpers are also called by PlayerStateMoveOutside's effect player.
 */
using UnityEngine;

public class PlayerStateMove : CharacterState
{
	// 同期ズレ閾値
	private const float SYNC_DIFF = 2.0f;

	public const float FLYING_SE_INTERVAL = 0.5f;
	public const float RUNNING_SE_INTERVAL = 0.25f;

	/// <summary>
	/// Static, so one timer is shared by every PlayerStateMove instance. It is reset to 0 each time
	/// an effect fires and on any frame the player is moving but not running.
	/// </summary>
	static float runTimer;

	/// <summary>
	/// Alternates between the feet. It is flipped after each footstep, fly or extend effect so
	/// consecutive steps use opposite feet.
	/// </summary>
	bool isRightFoot = true;
	/// <summary>
	/// Passed as isEffect to the Play* helpers, where it only gates creation of the visual effect.
	/// </summary>
	bool isRunEffect = true;

	public PlayerStateMove(Player p) : base(p)
	{
		// 2015/06/29 追加 エリア画面の場合はエフェクト・サウンドを出力しないように
		if (Singleton<OutGameManager>.IsValid() &&
			Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Area)
		{
			isRunEffect = false;
		}
	}

	// 二度押し予約中
	bool isSkillWaiting = false;
	public bool IsSkillWaiting
	{
		get { return isSkillWaiting; }
	}

	// 移動速度
	float speed;
	public float Speed
	{
		get { return speed; }
	}

	// 移動方向
	Vector3 direction;
	public Vector3 Direction
	{
		get { return direction; }
	}

	// カード、スキル関連
	Player player;
	CardModel.Param.DefaultData defaultData;
	AttackTable.Data runAttackData;

	// プレイヤー位置
	public Vector3 PlayerPosition
	{
		private set { owner.myTransform.position = value; }
		get { return owner.myTransform.position; }
	}

	public override int GetID()
	{
		return (int)Character.StateID.Move;
	}

	public override bool IsThinkingValid()
	{
		return true;
	}
	
	public void Setup(float speed, Vector3 direction, Vector3 position, bool isSkillWaiting = false)
	{
		this.isSkillWaiting = isSkillWaiting;

		this.speed = speed;
		this.direction = direction;

		// Straight-line distance between the synced position and the local transform. For example,
		// local (0,0,0) against synced (3,0,0) gives 3, which is above SYNC_DIFF, so the player is
		// moved; a drift of 1.5 is left alone.
		float	diff	= Vector3.Magnitude(position - PlayerPosition);

		// 閾値以上ズレていたら補正
		if (diff > SYNC_DIFF) {
			PlayerPosition = position;
		}
	}

	/// <summary>
	/// Overload without a position, so it never corrects the transform.
	/// </summary>
	public void Setup(float speed, Vector3 direction, bool isSkillWaiting = false)
	{
		this.isSkillWaiting = isSkillWaiting;

		this.speed = speed;
		this.direction = direction;
	}

	public override void OnEnter(IState prevState)
	{
		// Cached here because Start and PlayDashEffect read this field instead of casting owner
		// again.
		player = (Player)owner;

		if (player.unit != null && player.unit.Card != null) {
			// Only looked up when both unit and card exist; otherwise defaultData keeps its
			// previous value and Update may fall through to the fly or foot effects.
			defaultData = player.unit.Card.GetDefaultData(player.CurrentWeaponSubType);
		}

		player.MoveSpeed = speed;
		// A player who cannot run is clamped to walk speed even when Setup asked for more.
		if (!player.CanRunning() && player.MoveSpeed > player.GetWalkSpeed())
		{
			player.MoveSpeed = player.GetWalkSpeed();

		}
		player.MoveDirection = direction.normalized;
		// A zero direction skips the rotation, so the current facing is kept rather than passing a
		// zero vector to LookRotation.
		if (direction != Vector3.zero) player.TargetRotate = Util.LookRotation(direction);

		// One MoveSpeed-length step ahead along the normalized direction. For example, speed 3
		// toward +X puts the target 3 units in front.
		player.TargetPosition = player.myTransform.position + player.MoveDirection * player.MoveSpeed;

		// ２回押しの待機中の場合は移動モードを設定し、歩く動作の場合はモーションを設定する
		if (isSkillWaiting)
		{
			// The cases are checked in order: a two-press wait forces Walk, then slow or
			// berserker-held movement gives Walk, then Dash, then Run. For example, with walk
			// speed 2 and dash speed 6, speed 1 walks, 7 dashes and 4 runs. Dash also needs a
			// nonzero dash speed and no carrying.
			player.MoveState = Character.MoveStateType.Walk;
			if (player.EquipWeapon != null) player.PlayChargeWalk();
		}
		else if ((speed < player.GetWalkSpeed() && (player.IsChangingChanger() || !player.IsFlying())) || player.IsHoldingWeaponBerserker())
		{
			if (player.MoveState != Character.MoveStateType.Walk)
			{
				player.MoveState = Character.MoveStateType.Walk;
			}
			// 歩くモーション
			if (!player.IsWalkPlaying()) player.PlayMotionWalk();
		}
		else if (player.GetDashSpeed() != 0 && speed > player.GetDashSpeed() && !player.isCarrying() && !player.IsCarryingStyleChange()) {
			if (player.MoveState != Character.MoveStateType.Dash)
			{
				player.MoveState = Character.MoveStateType.Dash;
			}
			if (!player.IsDashPlaying()) player.PlayMotionDash();
		}
		else
		{
			if (player.MoveState != Character.MoveStateType.Run)
			{
				player.MoveState = Character.MoveStateType.Run;
			}
			if (!player.IsRunPlaying()) player.PlayMotionRun();
		}
	}

	public override void Start()
	{
		// ２回押しの待機中の場合は、ここでは WALK にしない
		if (isSkillWaiting) return;

		// 移動モードが走る、又はダッシュの場合は、WALK にしない
		if (player.MoveState != Character.MoveStateType.Run &&
			player.MoveState != Character.MoveStateType.Dash)
		{
			player.MoveState = Character.MoveStateType.Walk;
		}
		// Reached only outside a two-press wait. A mode other than Run or Dash has just been
		// forced to Walk.
		player.IsFirstAttack = true;
	}

	public override IState Update()
	{
		// Counted every frame before any early return, so time in this state is tallied even in
		// the Normal acting mode.
		if(Singleton<InGameManager>.IsValid())
			Singleton<InGameManager>.I.UpdateTotalActionTime(owner);

		Player player = (Player)owner;
		// In the Normal acting mode the state does nothing further: no turning, no effects and no
		// switch to Idle.
		if (player.ActingAction == Character.ActingActionMode.Normal)
		{
			return this;
		}

		// 移動の向き（攻撃と向きを合わせている為）
		if (player.MoveSpeed > 0)
		{
			// With the inverse flag set the player faces away from the direction of travel.
			if (player.IsLookAtMoveDirectionInv) player.TargetRotate = Util.LookRotation(-player.MoveDirection);
			else                                 player.TargetRotate = Util.LookRotation( player.MoveDirection);

			// IsRunning also counts some two-press waiting walks as running, so those walks get
			// step effects too.
			if (IsRunning(player.MoveState, player.EquipWeapon) ||
				player.MoveState == Character.MoveStateType.Dash )
			{
				// Accumulated in 3D game time, not real time.
				runTimer += Singleton<TimeManager>.I.DeltaTime3D;

				// ExtendDataとDefaultData何れか使用
				CardModel.Param.ExtendData extendData = player.GetExtendData();
				// Effect sources in priority order: extend data with a positive interval, then
				// card default data, then a flying step every 0.5 s, then a foot step every 0.25
				// s.
				if (extendData != null && 0.0f < extendData.runSEInterval) {
					if (runTimer > extendData.runSEInterval) {
						runTimer = 0;
						// An extend effect needs both a positive effect id and an SE name.
						// Otherwise the fly or foot effect plays, still at the extend interval.
						if (0 < extendData.runEffect && !string.IsNullOrEmpty(extendData.runSE)) {
							PlayExtendEffect(player, extendData.runEffect, extendData.runEffectGround, extendData.runSE, extendData.runEffectNode, isRightFoot, isRunEffect);
							isRightFoot = !isRightFoot;
							if (player.MoveState == Character.MoveStateType.Dash) {
								// Passing false skips the dash sound, so only the extend SE is
								// heard with the dash visual.
								PlayDashEffect(false);
							}
						}else if (player.IsFlying()) {
							PlayFlyEffect(player, isRunEffect);
							isRightFoot = !isRightFoot;
						} else {
							PlayFootEffect(player, isRightFoot, isRunEffect);
							isRightFoot = !isRightFoot;
						}
						// ここに走りエフェクトの発生する当たり判定が
						if (0 < extendData.runAttackId ) {
							CreateMoveAttackCollision(extendData.runAttackId, extendData.runAttackSize);
						}
					}
				}else if (defaultData != null) {
					if (runTimer > defaultData.runEffectInterval) {
						runTimer = 0;
						// Whether the SE plays is decided separately by
						// IsEnablePlayRunningEffectSE, which can mute RuneSaber waiting walks.
						PlayRunDefaultEffect(defaultData, player, isRightFoot, IsEnablePlayRunningEffectSE(player.MoveState, player.EquipWeapon), isRunEffect);
						isRightFoot = !isRightFoot;
						if (player.MoveState == Character.MoveStateType.Dash) {
							PlayDashEffect();
						}
						// ここに走りエフェクトの発生する当たり判定が
						if (0 < defaultData.runAttackId) {
							CreateMoveAttackCollision(defaultData.runAttackId, defaultData.runAttackSize);
						}
					}
				}else if (player.IsFlying()) {
					if (runTimer > FLYING_SE_INTERVAL) {
						runTimer = 0;
						PlayFlyEffect(player,isRunEffect);
						isRightFoot = !isRightFoot;
					}
				} else {
					// 走りエフェクト
					if (runTimer > RUNNING_SE_INTERVAL) {
						runTimer = 0;
						PlayFootEffect(player, isRightFoot,isRunEffect);
						isRightFoot = !isRightFoot;
					}
				}
			} else {
				runTimer = 0;
			}
		}else
		{
			if (player.MoveState == Character.MoveStateType.Walk ||
				player.MoveState == Character.MoveStateType.Run ||
				player.MoveState == Character.MoveStateType.Dash )
			{
				// Speed 0 while in a moving mode ends the move. The wait flag is handed to Idle so
				// a pending two-press skill is carried over.
				player.Idle(isSkillWaiting);
			}
		}

		return this;
	}

	/// <summary>
	/// True for Run. It is also true for a two-press waiting Walk while holding a RiderLance,
	/// RuneSaber or Axe, so those weapons show step effects while charging.
	/// </summary>
	private bool IsRunning(Character.MoveStateType moveState, Weapon weapon)
	{
		if (moveState == Character.MoveStateType.Run) {
			return true;
		} else if (isSkillWaiting && moveState == Character.MoveStateType.Walk && weapon != null) {
			switch (weapon.type)
			{
			case Refer.WeaponType.RiderLance:
			case Refer.WeaponType.RuneSaber:
			case Refer.WeaponType.Axe:
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Same as IsRunning except that a RuneSaber waiting walk is treated as running for the visual
	/// but plays no SE.
	/// </summary>
	private bool IsEnablePlayRunningEffectSE(Character.MoveStateType moveState, Weapon weapon)
	{
		if (IsRunning(moveState, weapon)) {
			if (weapon != null && weapon.type == Refer.WeaponType.RuneSaber && isSkillWaiting && moveState == Character.MoveStateType.Walk) {
				return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// 走りエフェクト再生
	/// </summary>
	static public void PlayRunDefaultEffect(CardModel.Param.DefaultData defaultData, Player player, bool isRightFoot, bool isRunning, bool isEffect = true)
	{
		if (defaultData == null) {
			return;
		}

		// Visuals depend on the rendering config and isEffect, but the SE check below runs
		// regardless of both.
		if( Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll )
		{
			if (isEffect) {
				Transform t = null;
				if (!string.IsNullOrEmpty(defaultData.runEffectNode)) {
					// "foot" picks the foot that matches isRightFoot, and any other name is
					// searched on the model. If nothing is found the effect attaches to the root
					// transform.
					if ("foot" == defaultData.runEffectNode) {
						t = player.GetFootTransform(isRightFoot);
					} else {
						t = player.SearchTransform(defaultData.runEffectNode);
					}
				}
				if (null == t) {
					t = player.myTransform;
				}

				EffectController c = Singleton<EffectManager>.I.Create(defaultData.runEffect, t);
				if (null != c) {
					// Ground effects are parented to the player and scaled by its radius, and do
					// not inherit its scale or rotation.
					if (defaultData.runEffectGround != 0) {
						c.Parent = player.myTransform;
						c.LocalScale = Vector3.one * player.GetRadius();
						c.isDependScale = false;
						c.isDependRotation = false;
					}
					c.PlayDefault();
				}
			}
		}

		// Sound plays only for the user-controlled player and only while isRunning.
		if( null != player.controller && player.controller.IsUser() && !string.IsNullOrEmpty(defaultData.runEffectSE) ) {
			if (isRunning) {
				Singleton<SoundManager>.I.PlaySE(defaultData.runEffectSE);
			}
		}
	}

	/// <summary>
	/// Uses the cached player field, so it needs OnEnter to have run first.
	/// </summary>
	private void PlayDashEffect(bool isPlaySE = true)
	{
		if( Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll )
		{
			EffectController e = Singleton<EffectManager>.I.Create(EffectManager.Effect.Dash, player.SearchTransform("Head"));
			if( e != null ) {
				e.Parent = player.myTransform;
				e.LocalScale = Vector3.one * player.GetRadius();
				e.LocalRotation = Quaternion.Euler(player.myTransform.forward);
				e.isDependScale = false;
				e.isDependRotation = true;
				e.PlayDefault();
			}
		}

		if( player.controller != null ) {
			if (isPlaySE && player.controller.IsUser()) {
				Singleton<SoundManager>.I.Play(SoundManager.SE.dash_sound);
			}
		}
	}

	/// <summary>
	/// 飛行走り
	/// </summary>
	/// <param name="player">Player.</param>
	static public void PlayFlyEffect(Player player,bool isEffect = true)
	{
		if( Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll )
		{
			if (isEffect) {
				EffectController e = Singleton<EffectManager>.I.Create(EffectManager.Effect.FlyStep, player.myTransform);
				if( e != null ) {
					e.Parent = player.myTransform;
					e.LocalScale = Vector3.one * player.GetRadius();
					e.isDependScale = false;
					e.isDependRotation = false;
					e.PlayDefault();
				}
			}
		}

		// Unlike the effect, the fly sound does not depend on the rendering config or isEffect.
		if( player.controller != null && player.controller.IsUser() ) {
			Singleton<SoundManager>.I.Play(SoundManager.SE.fly);
		}
	}

	/// <summary>
	/// 足走り
	/// </summary>
	/// <param name="player">Player.</param>
	static public void PlayFootEffect(Player player, bool isRightFoot, bool isEffect = true)
	{
		if( Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll )
		{
			if (isEffect) {
				// Foot steps attach directly to the foot transform without reparenting or scaling.
				EffectController e = Singleton<EffectManager>.I.Create(EffectManager.Effect.FootStep, player.GetFootTransform(isRightFoot));
				if( e != null ) {
					e.PlayDefault();
				}
			}
		}

		if( player.controller != null && player.controller.IsUser() ) {
			Singleton<SoundManager>.I.Play(SoundManager.SE.foot);
		}
	}
	

	/// <summary>
	/// エクステンドの走りエフェクト再生
	/// </summary>
	/// <param name="player">Player.</param>
	static public void PlayExtendEffect(Player player, int effectId, int isGround, string seName, string effectNode, bool isRightFoot, bool isEffect = true)
	{
		// A named node takes precedence. Without one, a ground effect (isGround nonzero) goes on
		// the root and any other effect goes on the current foot.
		if( Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll )
		{
			if (isEffect) {
				Transform t = null;
				if (!string.IsNullOrEmpty(effectNode)) {
					t = player.SearchTransform(effectNode);
				}
				if (null == t) {
					if (isGround == 0 ) {
						t = player.GetFootTransform(isRightFoot);
					} else {
						t = player.myTransform;
					}
				}
				EffectController c = Singleton<EffectManager>.I.Create(effectId, t);
				if (c != null) {
					if (isGround != 0) {
						c.Parent = player.myTransform;
						c.LocalScale = Vector3.one * player.GetRadius();
						c.isDependScale = false;
						c.isDependRotation = false;
					}
					c.PlayDefault();
				}
			}
		}

		if (player.controller != null && player.controller.IsUser() && !string.IsNullOrEmpty(seName)) {
			// Extend sounds use PlaySplitSE by name rather than the fixed SE enum used by the
			// other helpers.
			Singleton<SoundManager>.I.PlaySplitSE(seName);
		}
	}

	/// <summary>
	/// Spawns a box of size×size×size on the owner and marks it with isForcedCutSpAdd and
	/// IsIgnoreDamage. The table entry is cached on the first call and reused by later calls
	/// whatever attackId they pass. Nothing happens outside the in-game manager or for unknown ids.
	/// </summary>
	void CreateMoveAttackCollision(int attackId, float size)
	{
		if(Singleton<InGameManager>.IsValid() && AttackTable.Datas.ContainsKey( attackId )){
			if (runAttackData == null)
			{
				runAttackData = AttackTable.Datas[ attackId ];
			}

			AttackCollision ac = AttackCollision.CreateAttackBoxCollision(owner, owner.gameObject, runAttackData, 0, new Vector3(0, 0, 0), Vector3.one * size, "", 0.1f);
			ac.isForcedCutSpAdd = true;
			ac.attack.IsIgnoreDamage = true;
		}
	}

	public override void OnExit(IState next_state)
	{
		// Leaving for another Move state keeps the current mode, so a re-Setup does not drop to
		// Stop. A null next state counts as leaving. The owner cast covers an exit before OnEnter
		// has set player.
		if (next_state == null || GetID() != next_state.GetID()) {
			if (player == null) {
				player = owner as Player;
			}
			if (player != null) {
				player.MoveState = Character.MoveStateType.Stop;
			}
		}

		base.OnExit(next_state);
	}
}
