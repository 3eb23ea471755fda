/*
 * Moves a player off the normal stage toward a target point on a layer that ignores raycasts,
 * using a private sub-state machine. For the standalone or original character, take-off glides
 * horizontally toward the target while raising the model, lowering the collider center and
 * shifting the camera by set offsets. Stick-driven movement follows, then death handling or a
 * landing that reverses those offsets. Remote copies idle in StateNone and, in coop, warp back to
 * the start point once they turn standalone. MoveEffectPlayer paces run effects for every copy,
 * and VelocityPacketEmitter broadcasts movement only when enabled. OnExit restores the layer,
 * collider, headers and camera.
 */
using UnityEngine;

public class PlayerStateMoveOutside : CharacterState
{
	/// <summary>
	/// Mask of the Stage and StageCharaHit layers, used by every ground and overlap test here.
	/// </summary>
	private static readonly int	CheckLayer	= (1 << LayerMask.NameToLayer("Stage")) | (1 << LayerMask.NameToLayer("StageCharaHit"));
	private static readonly int OutsideLayer = LayerMask.NameToLayer("Ignore Raycast");
	private static readonly Vector3 CollisionCheckDirection = Vector3.down;

	/// <summary>
	/// Take-off raises the transform by this y while subtracting it from the collider center, so
	/// the model rises and the collider keeps its world height. Landing reverses it. Changing it
	/// with SetOffsetHeight only matters before take-off enters.
	/// </summary>
	private Vector3 m_OffsetHeight = new Vector3(0, 1.0f, 0);
	/// <summary>
	/// Added to the field camera's lookOffset over take-off and removed over landing.
	/// </summary>
	private Vector3 m_CameraOffset = new Vector3(0, 0.4f, 0);

	// 飛び先
	public Vector3 TargetPoint { get{ return m_TargetPoint; } }
	private Vector3 m_TargetPoint;

	private StateContext	m_StateContext = new StateContext();
	private Player m_Player;
	private bool m_IsMyChara;
	/// <summary>
	/// Captured in the constructor and restored by UpdateSettings(false).
	/// </summary>
	private int m_PrevLayer;
	private Vector3 m_StartPoint;
	private UserController m_Controller;
	private VelocityPacketEmitter	m_VelocityPacketEmitter;
	/// <summary>
	/// Set only for non-local characters in a coop session and cleared once the warp has happened.
	/// </summary>
	private bool m_NeedDisconnectCheck;
	private Vector3 m_ColliderCenter;
	private MoveEffectPlayer	m_MoveEffectPlayer;
	private DetectCollisionEffecter	m_CollisionEffecter;
	public int PrevLayer { get{ return m_PrevLayer; } }

	public PlayerStateMoveOutside(Player p, Vector3 targetPoint) : base(p)
	{
		m_Player = p;
		m_TargetPoint = targetPoint;
		m_StartPoint = p.myTransform.position;
		m_PrevLayer = m_Player.gameObject.layer;
		m_ColliderCenter = m_Player.characterController.center;
		// Sends at most once per second; it stays off until UpdateSettingsForMyChara enables it in
		// coop.
		m_VelocityPacketEmitter = new VelocityPacketEmitter(1.0f, p);
	}

	public void SetOffsetHeight(float height)
	{
		m_OffsetHeight.y = height;
	}

	public void SetCameraOffsetHeight(float height)
	{
		m_CameraOffset.y = height;
	}
	
	public override int GetID()
	{
		return (int)Character.StateID.MoveOutside;
	}
	
	public override void OnEnter (IState prev_state)
	{
		m_Player.MoveState = Character.MoveStateType.Run;
		m_MoveEffectPlayer = new MoveEffectPlayer(m_Player);

		// The layer switch happens for both local and remote characters, before the branch.
		UpdateSettings(true);

		// Only the local character runs the take-off, hides headers and records the start point as
		// the stage restart point.
		if( m_Player.IsStandalone || m_Player.IsOriginal )
		{
			m_IsMyChara = true;
			m_Controller = m_Player.controller as UserController;
			m_Controller.ResetCharge(false);
			m_StateContext.ChangeState(new StateTakeOff(this));
			Singleton<InGameManager>.I.InGameUI.RemoveHeaders();
			UpdateSettingsForMyChara(true);
			if( Singleton<StageManager>.IsValid() )
			{
				Singleton<StageManager>.I.RestartPoint = m_StartPoint;
			}
		}
		else
		{
			m_NeedDisconnectCheck = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
			// Remote copies move only through whatever drives their transform; their sub-state
			// does nothing.
			m_StateContext.ChangeState(new StateNone(this));
		}
		
		m_Player.PlayMotionRun();
	}

	public override IState Update()
	{
		// Checked before the sub-state runs, so a remote copy that became standalone is put back
		// at the start and idled instead of moving on.
		if( CheckAndExecWarpToStartPoint() )
		{
			m_Player.Idle();
			return this;
		}

		m_StateContext.Update();
		float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;
		m_MoveEffectPlayer.Update(deltaTime);
		m_VelocityPacketEmitter.Update(deltaTime);
		return this;
	}
	
	public override void OnExit (IState next_state)
	{
		// Order matters: the warp check runs before the layer and collider center are restored, so
		// a pending warp still happens on exit.
		m_Player.MoveState = Character.MoveStateType.Stop;

		CheckAndExecWarpToStartPoint();
		UpdateSettings(false);
		SetCollisionCenterOffset(false);
		Util.SafeDestroy(m_CollisionEffecter);

		if( m_IsMyChara )
		{
			if( Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.InGameUI != null )
			{
				Singleton<InGameManager>.I.InGameUI.AppearHeaders();
			}
			UpdateSettingsForMyChara(false);
		}
		// A player left below ground level is lifted to y 0.01.
		if( m_Player.myTransform.position.y < 0 ) m_Player.myTransform.SetPositionY(0.01f);
	}

	/// <summary>
	/// The effecter is added once per call and destroyed in OnExit.
	/// </summary>
	public void SetDetectCollisionEffect(int effectId)
	{
		m_CollisionEffecter = m_Player.gameObject.AddComponent<DetectCollisionEffecter>();
		m_CollisionEffecter.Interval = 1;
		m_CollisionEffecter.EffectId = effectId;
	}

	public bool CanDie()
	{
		// 奈落からスタートした場合を除く
		Vector3 playerPosition = m_Player.myTransform.position;
		// A player already below ground level (it started over the pit) cannot die here.
		if( playerPosition.y < 0 ) return false;

		RaycastHit hitinfo;
		// Death is allowed only when the downward sphere cast finds stage ground within the center
		// height plus body height.
		return Physics.SphereCast(m_Player.GetCollisionCenterPosition(), m_Player.GetRadius(), CollisionCheckDirection, out hitinfo, m_Player.GetCenterPosition().y + m_Player.Height, CheckLayer);
	}

	private void UpdateSettings(bool on)
	{
		// Gravity and the shadow are toggled only while the stage is in its Fail state.
		m_Player.gameObject.layer = on ? OutsideLayer : m_PrevLayer;
		if( Singleton<StageManager>.IsValid() )
		{
			switch(Singleton<StageManager>.I.StateContext.CurrentState.GetID())
			{
			case (int)StageManager.StateID.Fail:
				m_Player.IsGravity = !on;
				m_Player.ShadowRoot.SetActive(!on);
				break;
			default:
				break;
			}
		}
		if (!on) {
			m_Player.characterController.enabled = false;
			m_Player.characterController.enabled = true;
		}
	}

	// 自キャラのみの設定
	private void UpdateSettingsForMyChara(bool on)
	{
		if (!on) {
			if (Singleton<InGameManager>.IsValid()) {
				// The camera offset is set straight to zero rather than having the take-off amount
				// subtracted.
				Singleton<InGameManager>.I.FieldCamera.lookOffset = Vector3.zero;
			}
		} else {
			// Velocity packets are sent only during a coop session.
			m_VelocityPacketEmitter.Enabled	= Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		}
	}

	private void SetCollisionCenterOffset(bool on)
	{
		if (on)	{
			// 素状態のCenterのyが非負の前提で実装
			m_Player.characterController.center = m_ColliderCenter - m_OffsetHeight;
		} else {
			// 素の状態で設定されている値に更新
			m_Player.characterController.center = m_ColliderCenter;
		}
	}

	/// <summary>
	/// Runs at most once: the flag is cleared before the warp, so later Update or OnExit calls
	/// return false. It returns true only for a flagged remote copy that now reports itself as
	/// standalone.
	/// </summary>
	private bool CheckAndExecWarpToStartPoint()
	{
		if (!m_NeedDisconnectCheck) {
			return false;
		}
		if (m_Player == null) {
			return false;
		}
		if (!m_Player.IsStandalone) {
			return false;
		}

		m_NeedDisconnectCheck = false;

		// 移動前の位置に戻して終了
		m_Player.myTransform.position = m_StartPoint;
		return true;
	}

	// ======================================
	// 状態
	// ======================================

	// 状態コンテキスト
	private class StateContext
	{
		/// <summary>
		/// The current sub-state. ChangeState calls OnExit on the old one before OnEnter on the new
		/// one, and null is accepted on either side.
		/// </summary>
		private StateBase	m_State;

		public StateContext()
		{}
		
		public void ChangeState(StateBase state)
		{
			if (m_State != null) {
				m_State.OnExit();
			}

			m_State = state;

			if (m_State != null) {
				m_State.OnEnter();
			}
		}
		
		public void Update()
		{
			if (m_State == null) {
				return;
			}
			m_State.Update();
		}
	}

	// 状態ベース
	private class StateBase
	{
		protected PlayerStateMoveOutside	m_Owner;

		public StateBase(PlayerStateMoveOutside owner)
		{m_Owner = owner;}
		
		public virtual void OnEnter(){}
		public virtual void OnExit(){}
		public virtual void Update(){}
	}

	// 離陸
	private class StateTakeOff : StateAutoMoveBase
	{
		public StateTakeOff(PlayerStateMoveOutside owner) : base(owner, 1.0f) {}
		
		public override void OnEnter ()
		{
			base.OnEnter ();
			// Horizontal distance over run speed gives the glide time, replacing the 1.0 passed to
			// the base. For example, 6 units at run speed 3 takes 2 s.
			m_Direction = (m_Owner.TargetPoint - m_Player.myTransform.position).XZ();
			m_WholeTime = m_Direction.magnitude / m_Speed;
			m_Direction.Normalize();
			m_MoveOffset = m_Owner.m_OffsetHeight;
			m_CameraMoveOffset = m_Owner.m_CameraOffset;
			Build();
		}

		public override void Update ()
		{
			// 移動し終わっていなければ先に進まない
			if( !ExecuteMove() )
			{
				return;
			}

			// Sets the exact final center, matching what the per-frame subtractions added up to,
			// before handing over to free movement.
			m_Owner.SetCollisionCenterOffset(true);
			m_Owner.m_StateContext.ChangeState(new StateMove(m_Owner));
		}
	}
	
	// 移動中
	private class StateMove : StateBase
	{
		private enum State
		{
			Move,
			Stop,
		}

		private Player m_Player;
		private UserController m_Controller;
		private State m_State;
		
		public StateMove(PlayerStateMoveOutside owner) : base(owner)
		{
			m_Player = m_Owner.m_Player;
			m_Controller = m_Owner.m_Controller;
			m_State = State.Move;
		}
		
		public override void Update ()
		{
			// Checked first each frame, so death takes over even mid-landing check.
			if (m_Player.Hp <= 0) {
				m_Owner.m_StateContext.ChangeState(new StateDeath(m_Owner));
			    return;
			}

			if (m_State == State.Move) {
				Vector3 move = m_Controller.GetMoveVector();
				// Inputs shorter than 0.1 keep the current facing, but the raw vector is still
				// used as the move direction.
				if (move.sqrMagnitude > 0.01f) {
					move.Normalize();
					// m_Speed は UserController の方で決めてます

					// 向きを変えるのは UserController にやらせます
					m_Player.TargetRotate = Util.LookRotation(move);
				}

				// 移動方向は'操作する人'が自分で決めます
				m_Player.MoveDirection = move;

				// Landing needs ground below within reach and no overlap with stage geometry at
				// the current spot.
				if (CheckToLanding()) {
					m_Owner.m_StateContext.ChangeState(new StateLanding(m_Owner));
				} else if (!m_Controller.virtualStick.IsDuringTouch) {
					m_State = State.Stop;
					m_Player.MoveSpeed = 0;
				}
			} else if (m_State == State.Stop) {
				if (m_Controller.virtualStick.IsDuringTouch) {
					m_State = State.Move;
				}
			}
		}

		private bool CheckToLanding()
		{
			// 着地先が存在するか調べる
			RaycastHit hitinfo;
			if (!Physics.SphereCast(m_Player.GetCollisionCenterPosition(), m_Player.GetRadius(), CollisionCheckDirection, out hitinfo, m_Player.GetCenterPosition().y + m_Player.Height, CheckLayer)) {
				return false;
			}
			
			// 障害物と重なる場合は着地しない
			if (Physics.CheckSphere(m_Player.GetCollisionCenterPosition(), m_Player.GetRadius(), CheckLayer)) {
				return false;
			}
			return true;
		}
	}

	// 死亡
	private class StateDeath : StateBase
	{
		private Player m_Player;
		public StateDeath(PlayerStateMoveOutside owner) : base(owner) {}

		public override void OnEnter ()
		{
			m_Player = m_Owner.m_Player;
			// Gravity is switched back on so the player falls.
			m_Player.IsGravity = true;
			m_Player.PlayMotionIdle();
		}

		public override void Update ()
		{
			// 落ちてなければ何もしない
			if(m_Player.myTransform.position.y >= -10.0f) return;

			// ステージがなければ何もできない
			if (!Singleton<StageManager>.IsValid()) {
				return;
			}

			// 移動前の位置に戻す
			m_Player.myTransform.position = m_Owner.m_StartPoint + Vector3.up * 0.01f;
		}

	}

	// 自動移動
	private class StateAutoMoveBase : StateBase
	{
		private float	m_Timer;

		protected float	m_Speed;
		protected float	m_WholeTime;
		protected Vector3	m_Direction;
		protected Player	m_Player;
		protected Vector3	m_MoveOffset;
		protected Vector3	m_CameraMoveOffset;

		private float	m_StartHeight;
		private float	m_LastHeight;

		public StateAutoMoveBase(PlayerStateMoveOutside owner, float time) : base(owner)
		{
			m_WholeTime = time;
			m_Player = owner.m_Player;
		}

		public override void OnEnter ()
		{
			m_Speed = m_Player.GetRunSpeed();
		}

		protected void Build()
		{
			m_StartHeight = m_Player.myTransform.localPosition.y;
			// The target height is the start height plus the offset's y, so landing with a
			// negative offset returns to the ground.
			m_LastHeight = m_StartHeight + m_MoveOffset.y;
		}

		// 動いたら false が返る(動いてないように見える場合もある)、移動し終わったら true が返る
		protected bool ExecuteMove()
		{
			m_Player.MoveDirection = m_Direction;
			m_Player.MoveSpeed = m_Speed;
			
			float deltaTime = m_Player.DeltaTime3D;
			bool isFinish = false;
			// On the last frame the step is cut to the remaining time, so the per-frame fractions
			// add up to exactly 1. For example, with whole time 1.0 and frames of 0.4 the steps
			// are 0.4, 0.4 and 0.2, and the center and camera move by exactly one full offset.
			if (m_Timer + deltaTime >= m_WholeTime) {
				deltaTime = m_WholeTime - m_Timer;
				m_Timer = m_WholeTime;
				isFinish = true;
			}
			m_Timer += deltaTime;
			
			float rate = m_Timer / m_WholeTime;
			float diff = deltaTime / m_WholeTime;
			
			m_Player.characterController.center -= diff * m_MoveOffset;
			m_Player.myTransform.SetLocalPositionY((1.0f-rate) * m_StartHeight + rate * m_LastHeight);
			Singleton<InGameManager>.I.FieldCamera.lookOffset += diff * m_CameraMoveOffset;
			
			return isFinish;
		}
	}

	// 着地
	private class StateLanding : StateAutoMoveBase
	{
		/// <summary>
		/// Fixed duration; landing does not depend on distance.
		/// </summary>
		private const float LANDING_TIME = 0.3f;	// 着地にかかる時間

		public StateLanding(PlayerStateMoveOutside owner) : base(owner, LANDING_TIME) {}

		public override void OnEnter()
		{
			base.OnEnter();
			// Negated offsets undo the take-off. Restoring the layer here makes the player solid
			// again while it settles.
			m_MoveOffset = -m_Owner.m_OffsetHeight;
			m_Direction = m_Player.MoveDirection;
			m_CameraMoveOffset = -m_Owner.m_CameraOffset;
			m_Owner.UpdateSettings(false);

			Build();
		}

		public override void Update ()
		{
			// 移動し終わっていなければ先に進まない
			if( !ExecuteMove() )
			{
				return;
			}
			// Runs after the last step has been applied.
			m_Player.Idle();
		}
	}

	// 何もしない
	private class StateNone : StateBase
	{
		public StateNone(PlayerStateMoveOutside owner) : base(owner) {}
	}

	// ==============================================
	// 走っているときのエフェクト等制御
	// ==============================================
	private class MoveEffectPlayer
	{
		private float						m_RunTimer = 0;
		private float						m_EffectInterval = float.MaxValue;
		private bool						m_IsRightFoot = false;

		/// <summary>
		/// Chosen once in the constructor with the same priority as PlayerStateMove.Update, but
		/// without dash effects or run attack boxes.
		/// </summary>
		private readonly System.Action		m_OnPlayEffectAction;
		
		// コンストラクタ
		public MoveEffectPlayer(Player player)
		{
			CardModel.Param.ExtendData extendData = player.GetExtendData();
			// Card data is taken when the state enters, so a later weapon change does not alter
			// the chosen effect.
			CardModel.Param.DefaultData defaultData = player.unit.Card.GetDefaultData(player.CurrentWeaponSubType);
			
			if (extendData != null && 0.0f < extendData.runSEInterval) {
				m_EffectInterval = extendData.runSEInterval;
				if (0 < extendData.runEffect && !string.IsNullOrEmpty(extendData.runSE)) {
					m_OnPlayEffectAction = () => {
						PlayerStateMove.PlayExtendEffect(player, extendData.runEffect, extendData.runEffectGround, extendData.runSE, extendData.runEffectNode, m_IsRightFoot);
					};
				}else if (player.IsFlying()) {
					m_OnPlayEffectAction = () => {
						PlayerStateMove.PlayFlyEffect(player);
					};
				} else {
					m_OnPlayEffectAction = () => {
						PlayerStateMove.PlayFootEffect(player, m_IsRightFoot);
					};
				}
			}else if (defaultData != null) {
				m_EffectInterval = defaultData.runEffectInterval;
				m_OnPlayEffectAction = () => {
					PlayerStateMove.PlayRunDefaultEffect(defaultData, player, m_IsRightFoot, true);
				};
			}else if (player.IsFlying()) {
				m_EffectInterval = PlayerStateMove.FLYING_SE_INTERVAL;
				m_OnPlayEffectAction = () => {
					PlayerStateMove.PlayFlyEffect(player);
				};
			}else {
				m_EffectInterval = PlayerStateMove.RUNNING_SE_INTERVAL;
				m_OnPlayEffectAction = () => {
					PlayerStateMove.PlayFootEffect(player, m_IsRightFoot);
				};
			}
		}
		
		// タイマー更新と、エフェクトなどの出力
		public void Update(float time)
		{
			// エフェクトの出力判定
			m_RunTimer += time;
			if( m_RunTimer < m_EffectInterval )
			{
				return;
			}
			// Subtracts instead of resetting, so leftover time carries over. For example, a 0.3 s
			// timer with a 0.25 s interval keeps 0.05.
			m_RunTimer -= m_EffectInterval;
			// Flipped before invoking; the closures read m_IsRightFoot at call time, so the new
			// foot is used.
			m_IsRightFoot = !m_IsRightFoot;
			
			Util.SafeInvoke(m_OnPlayEffectAction);
		}
	}

	// ==============================================
	// 速さを送信する
	// ==============================================
	private class VelocityPacketEmitter
	{
		private float								m_Frequency;
		private float								m_Timer;
		private Player								m_Player;
		private Coop_Model_PlayerMoveOutsideSync	m_SyncModel	= new Coop_Model_PlayerMoveOutsideSync();

		public bool			Enabled;

		public VelocityPacketEmitter(float frequency, Player player)
		{
			m_Frequency = frequency;
			// Starting at the full frequency means the first packet goes out after one interval,
			// not immediately.
			m_Timer = m_Frequency;
			m_Player = player;
			// The stage object id is resolved once, when the emitter is built.
			m_SyncModel.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(m_Player);
		}

		public void Update(float deltaTime)
		{
			if( !Enabled ) return;

			if (m_Player == null) {
				return;
			}

			m_Timer -= deltaTime;
			if (m_Timer > 0) {
				return;
			}
			
			m_Timer = m_Frequency;

			m_SyncModel.velocity	= m_Player.MoveSpeed;
			m_SyncModel.position	= m_Player.myTransform.position;
			// Only the yaw is sent, with the run speed and position.
			m_SyncModel.direction	= m_Player.myTransform.rotation.eulerAngles.y;

			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(m_SyncModel, m_SyncModel.GetType());
		}
	}
}
