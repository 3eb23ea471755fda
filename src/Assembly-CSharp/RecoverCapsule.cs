/*
 * Runs a healing capsule as a three-state machine stored in RecoverCapsuleData.stateId: Idle until
 * a qualifying player touches it, PlayerIn while that player is held, then Close. PlayerIn holds
 * the player in CharacterStateInCapsule, counts 3.0 seconds, fades its effect over 0.75 seconds
 * more, and then moves to Close. That transition calls FinishRecover, which heals HP at once,
 * heals SP 0.2 seconds later and optionally applies an attack. Coop packets can start PlayerIn
 * remotely, and Start restores Idle or Close from the saved data.
 */
using UnityEngine;
using System.Collections;

public class RecoverCapsule : PlacementObject {
	//------------------------------------------------------------
	// define
	//------------------------------------------------------------
	/** 状態 */
	public enum StateID {
		Idle = 0,  // 待機
		PlayerIn,  // プレイヤーが入っている
		Close      // 閉じている
	}
	
	//------------------------------------------------------------
	// property
	//------------------------------------------------------------
	/** 回避攻撃の対象にしない */
	public override bool IsEnabledAvoidAttack {
		get {
			return false;
		}
	}

	/** 状態 */
	private StateID CurrentStateId {
		get {
			InGameManager.RecoverCapsuleData recoverCapsuleData = baseData as InGameManager.RecoverCapsuleData;
			if (recoverCapsuleData == null) {
				// Without capsule data the capsule reads as Close, so it never accepts players,
				// and the setter ignores writes.
				return StateID.Close;
			}
			
			return (StateID)recoverCapsuleData.stateId;
		}
		set {
			InGameManager.RecoverCapsuleData recoverCapsuleData = baseData as InGameManager.RecoverCapsuleData;
			if (recoverCapsuleData == null) {
				return;
			}
			
			recoverCapsuleData.stateId = (int)value;
		}
	}

	/** HP回復量. テストデータから引くので、初期値は999 */
	private static readonly int RECOVER_DEFAULT_VAL = 999;

	/// <summary>
	/// Taken from generateData.atk when it is positive: atk 0 or missing data yields 999, while atk
	/// 500 yields 500.
	/// </summary>
	private int HpRecoverVal {
		get {
			InGameManager.RecoverCapsuleData recoverCapsuleData = baseData as InGameManager.RecoverCapsuleData;
			if (recoverCapsuleData == null || recoverCapsuleData.generateData == null) {
				return RECOVER_DEFAULT_VAL;
			}

			if (recoverCapsuleData.generateData.atk <= 0) {
				return RECOVER_DEFAULT_VAL;
			}

			return recoverCapsuleData.generateData.atk;
		}
	}
	/** SP回復量 */
	private int SPRecoverVal {
		get {
			InGameManager.RecoverCapsuleData recoverCapsuleData = baseData as InGameManager.RecoverCapsuleData;
			if (recoverCapsuleData == null || recoverCapsuleData.generateData == null) {
				return RECOVER_DEFAULT_VAL;
			}
			
			if (recoverCapsuleData.generateData.def <= 0) {
				return RECOVER_DEFAULT_VAL;
			}
			
			return recoverCapsuleData.generateData.def;
		}
	}

	/**
	 * 回復終了時にプレイヤーへ与える攻撃データ
	 */
	private AttackTable.Data AttackData {
		get {
			InGameManager.RecoverCapsuleData recoverCapsuleData = baseData as InGameManager.RecoverCapsuleData;
			if (recoverCapsuleData == null || recoverCapsuleData.generateData == null) {
				return null;
			}
			
			int attackId = recoverCapsuleData.generateData.atkId;
			// Returns null for an atkId that is not in AttackTable, which makes FinishRecover skip
			// the attack.
			if (!AttackTable.Datas.ContainsKey(attackId)) {
				return null;
			}
			
			return AttackTable.Datas[attackId];
		}
	}


	//------------------------------------------------------------
	// functions
	//------------------------------------------------------------
	/**
	 * 初期化
	 */
	protected override void Awake() {
		base.Awake();
		
		// シャドウのコリジョン生成を無効
		DoesKillShadowClone = false;
		
		StateContext = new RecoverCapsuleStateContext();
	}
	
	/**
	 * Start
	 */
	protected override void Start() {
		base.Start();
		
		// Only a saved Idle restores as Idle; PlayerIn and Close both restore as Close.
		switch (CurrentStateId) {
		case StateID.Idle:
			StateContext.SetState(new CapsuleStateIdle(this));
			break;
		default:
			StateContext.SetState(new CapsuleStateClose(this));
			break;
		}
	}
	
	//------------------------------------------------------------
	// vs
	//------------------------------------------------------------
	protected override void OnTriggerEnter(Collider collider)
	{
		// 待機中以外無効
		if(CurrentStateId != StateID.Idle) {
			return;
		}
		
		// ステージ中以外回復しない
		if (Singleton<StageManager>.I.StateContext.CurrentState.GetID() != 3) {
			return;
		}

		// Only the Player layer is considered. Players without control, mirrors, puppets and
		// players changing weapons are turned away before they can enter the capsule.
		if(collider.gameObject.layer == LayerMask.NameToLayer("Player"))
		{
			Player player = collider.gameObject.GetComponent<Player>();
			if(player == null) {
				return;
			}
			
			// 無敵時間中など操作できない場合触れても回復しない
			if (player.controller.enabled == false) {
				return;
			}

			// ミラーは触れても回復しない
			if (player.IsMirror || player.IsPuppet) {
				return;
			}

			// 武器チェンジ中は回復しない
			if (player.IsChangingChanger() == true) {
				return;
			}

			OnPlayerEnterCapsule(player);
		}
	}
	
	/**
	 * プレイヤーがカプセルに入った処理
	 */
	private void OnPlayerEnterCapsule(Character player)
	{
		CapsuleStatePlayerIn state = new CapsuleStatePlayerIn(this, player);
		StateContext.SetState(state);
	}
	
	/**
	 * 回復終了処理
	 */
	private void FinishRecover(Character player)
	{
		player.Idle();
		// Puppets are only set idle; they get no damage protection, healing or attack.
		if (player.IsPuppet) {
			return;
		}

		Player playerComp = player as Player;
		if (playerComp != null) {
			playerComp.SetNoDamage(1.0f);
		}

		// The coroutine runs on the player, so the delayed SP heal still arrives after the capsule
		// has already moved to Close.
		player.StartCoroutine(Recover(player, HpRecoverVal, SPRecoverVal));

		if (AttackData == null) {
			return;
		}

		// 回復しながら当たり判定を付与
		AttackCollision ac = AttackCollision.CreateAttackBoxCollision(this, gameObject, AttackData);
		ac.attack.IsSurehit = true;
		player.BeHurt(gameObject, ac);
	}

	/**
	 * 時間差で回復
	 */
	private IEnumerator Recover(Character player, int hpRecoverVal, int spRecoverVal) {
		HealData healData = new HealData(hpRecoverVal, true, null, Refer.AttackTarget.Myself, false, false, true);
		SpHealData spHealData = new SpHealData(spRecoverVal, true, Refer.AttackTarget.Myself, player);
		player.Heal(healData);

		// SEを鳴らす
		Singleton<SoundManager>.I.Play(SoundManager.SE.recover, false);

		// カメラの画の揺れがおさまってから回復
		yield return new WaitForSeconds(0.2f);

		// With the default values, the player gets 999 HP at once and 999 SP after the 0.2 second
		// wait.
		player.SpHeal(spHealData, false);
	}

	//------------------------------------------------------------
	// coop
	//------------------------------------------------------------
	/**
	 * 通信イベント処理
	 */
	public override bool HandleCoopEvent(Coop_Model_Base model) {
		if (model.packet_type == PACKET_TYPE.RECOVER_CAPSULE) {
			Coop_Model_RecoverCapsule recoverModel = model as Coop_Model_RecoverCapsule;
			CapsuleStatePlayerIn state = recoverModel.ToState() as CapsuleStatePlayerIn;
			// When the capsule is already in use, the remote player is only put into the
			// in-capsule state, and the capsule's own state is left unchanged.
			if (CurrentStateId != StateID.Idle) {
				// 既に使用中ならキャラクターだけカプセル内状態にする
				Character player = state.Player;
				player.StateContext.SetState(new CharacterStateInCapsule(player, this), true);
			}
			else {
				StateContext.SetState(state, false);
			}
			return true;
		}

		return base.HandleCoopEvent(model);
	}

	/**
	 * 破棄
	 */
	protected override void OnDestroy() {
		base.OnDestroy();

		if (StateContext != null) {
			StateContext.OnDestroy();
		}
	}

	//------------------------------------------------------------
	// state
	//------------------------------------------------------------
	/**
	 * 待機
	 */
	public class CapsuleStateIdle : StateBase<RecoverCapsule> {
		// 待機中は常にエフェクトを表示
		private EffectController idleEffect = null;
		
		public CapsuleStateIdle(RecoverCapsule m) : base(m) {
		}
		
		public override int GetID() {
			return (int)RecoverCapsule.StateID.Idle;
		}
		
		public override void OnEnter(IState prev_state) {
			// Storing Idle is what lets OnTriggerEnter accept players and lets Start restore this
			// state.
			owner.CurrentStateId = StateID.Idle;
		}

		/// <summary>
		/// The idle effect is created in Start and destroyed in OnExit, so it exists only while
		/// this state is active.
		/// </summary>
		public override void Start() {
			idleEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.RecoverCapsuleIdle, owner.myTransform);
		}
		
		public override void OnExit(IState next_state) {
			Singleton<EffectManager>.I.Destroy(idleEffect);
		}
	}
	
	/**
	 * プレイヤーが触っている
	 */
	public class CapsuleStatePlayerIn : StateBase<RecoverCapsule> {
		/** 回復にかかる時間 */
		public const float RecoverTime = 3.0f;
		/** フェードアウトにかかる時間 */
		public const float FadeoutTime = 0.75f;
		// パーティクルが消えかけで出ていないときに再度Idleに戻ると変なエフェクトが表示されたため
		private float defaultEmissionRate = 0f;
		// 回復までにかかるタイマー
		private float recoverTimer;
		private EffectController recoverEffect = null;
		private Character player;
		private bool isEnding = false;

		public CapsuleStatePlayerIn(RecoverCapsule m, Character p) : base(m) {
			player = p;
		}

		public Character Player {
			get {
				return player;
			}
			
			private set {
				player = value;
			}
		}
		
		public override int GetID() {
			return (int)RecoverCapsule.StateID.PlayerIn;
		}
		
		public override void OnEnter(IState prev_state) {
			owner.CurrentStateId = StateID.PlayerIn;
			// Entering this state also moves the held player into CharacterStateInCapsule, tied to
			// this capsule.
			Player.StateContext.SetState(new CharacterStateInCapsule(Player, owner));
		}
		
		public override void Start() {
			recoverEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.RecoverCapsule, owner.myTransform);
			
			// SE再生
			Singleton<SoundManager>.I.Play(SoundManager.SE.recover_capsule, false);
		}
		
		public override IState Update() {
			recoverTimer += Singleton<TimeManager>.I.DeltaTime3D;
			
			// 既定時間後に次へ進む
			if (!isEnding && recoverTimer > RecoverTime) {
				FadeOutEffect(recoverEffect);
				isEnding = true;
			}
			if (recoverTimer > (RecoverTime + FadeoutTime)) {
				return new CapsuleStateClose(owner);
			}
			
			return this;
		}
		
		public override void OnExit(IState next_state) {
			Singleton<EffectManager>.I.Destroy(recoverEffect, false);
			// Healing happens only on the move to Close. Any other next state is treated as an
			// interruption, and the stored state goes back to Idle without recovery.
			if (next_state is CapsuleStateClose) {
				owner.FinishRecover(player);
			}
			else {
				owner.CurrentStateId = StateID.Idle;
			}
			
			if (Player != null) {
				Player.Idle();
			}
		}

		/** エフェクトがふわっと消えるようにする */
		private void FadeOutEffect(EffectController effect)
		{
			foreach (ParticleSystem p in effect.particles) {
				// Emission is stopped so no new particles appear, while the x and z scale shrink
				// to zero over FadeoutTime; the y scale is not animated.
				p.emissionRate = 0;
			}

			iTween.ScaleTo(effect.gameObject, 
			               iTween.Hash(
							"x",      0,
							"z",      0,
			                "easetype", iTween.EaseType.easeOutCubic, 
			                "time",     FadeoutTime));
		}
	}
	
	/**
	 * 閉じている
	 */
	public class CapsuleStateClose : StateBase<RecoverCapsule> {
		public CapsuleStateClose(RecoverCapsule m) : base(m) {
		}
		
		public override int GetID() {
			return (int)RecoverCapsule.StateID.Close;
		}
		
		public override void OnEnter(IState prev_state) {
			// Once Close is persisted, later contacts are ignored and a reload restores the
			// capsule as closed.
			owner.CurrentStateId = StateID.Close;
		}
	}
}
