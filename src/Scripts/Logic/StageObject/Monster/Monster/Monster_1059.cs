/*
 * Runs a mid-size monster that can hold a player. The held player escapes through taps, hits on
 * the monster or losing all HP, and the owner's copy of the held player takes slip damage at a
 * timed interval. The host or offline game also tracks anger: the first hit opens a timed window,
 * and if damage dealt within that window reaches a percentage of max HP, the "StartAngry" trigger
 * fires. Start reads stage settings, and Update retries fetching AI parameters until the AI
 * controller exists. The Chase AI mode skips the slip and catch-release setup and plays run
 * motions in place of idle and walk.
 */
using UnityEngine;

using System;


public class Monster_1059 : MiddleMonster
{
	#region Enum
	/// <summary>
	/// Compared against MonsterAi: values other than Chase (9) get the slip damage preload and the
	/// catch-release reset, while Chase swaps idle, walk and stun-idle for running.
	/// </summary>
	enum AIType
	{
		Normal = 0,
		Chase = 9,
	}
	#endregion


	#region Define
	/// <summary>スリップダメージ間隔の既定値_秒</summary>
	private const float SLIP_DAMAGE_INTERVAL_TIME = 1.0f;
	/// <summary>怒り状態までのカウントダウン時間の既定値_秒</summary>
	private const float ANGRY_COUNT_DOWN_TIME = 20.0f;
	/// <summary>怒り状態へ移行する被ダメージ割合の既定値_HP値比</summary>
	private const float ANGRY_HP_MAX_RATE = 20.0f;
	#endregion


	#region Field
	/// <summary>
	/// Set false in Start, then true when enough taps, enough hits or a held player at zero HP
	/// releases the hold; SetParameterBool also broadcasts it for bosses.
	/// </summary>
	private const string ParameterKey_IsCatchRelease = "ParameterKey_IsCatchRelease";

	/// <summary>スリップダメージ攻撃の攻撃インデックス</summary>
	private const int ATTACK_INDEX_SLIP_DAMAGE = 5;
	/// <summary>キャッチ解放行動の攻撃インデックス</summary>
	private const int ATTACK_INDEX_CATCH_RELEASE = 9;
	/// <summary>スリップダメージ攻撃の順序定義番号</summary>
	private const int SLIP_DAMAGE_ATTACK_ORDER_NO = 1;


	/// <summary>キャッチ解放に必要なタップ回数</summary>
	private int catchReleaseTap = 0;
	/// <summary>キャッチ中の前タップ回数</summary>
	private int tapCount = 0;
	/// <summary>キャッチ解放のダメージ数</summary>
	private int catchReleaseDamageCount = 0;
	/// <summary>スリップダメージ計測タイマー</summary>
	private float slipDamageTimer = 0f;
	/// <summary>スリップダメージ間隔時間</summary>
	private float slipDamageIntervalTime = SLIP_DAMAGE_INTERVAL_TIME;
	/// <summary>スリップダメージ攻撃パラメータ</summary>
	private AttackTable.Data slipDamageAttackData = null;


	/// <summary>怒り状態までのタイムカウント</summary>
	private float angryCountDownTimer = 0f;
	/// <summary>怒り状態になるダメージ累積量</summary>
	private int angryAccumulateDamage = 0;
	/// <summary>怒り状態までのカウントダウン時間_秒</summary>
	private float angryCountDownTime = 20.0f;
	/// <summary>怒り状態へ移行する被ダメージ割合_HP値比</summary>
	private float angryHpMaxRate = 20.0f;


	/// <summary>タップされたエフェクトエミッター位置</summary>
	private Transform tapTransform = null;

	/// <summary>
	/// Stays null until FetchAIParam succeeds; while it is null, Update calls FetchAIParam again
	/// every frame.
	/// </summary>
	private AIRuntimeController aiRuntimeController = null;
	private AISystem.BoolParameter aiParamHasBadStatus = null;
	private AISystem.FloatParameter aiParamSlipDamageIntervalTime = null;
	#endregion


	#region Script
	/// <summary>
	/// The same array instance is handed out by ForceExecActionObjectName; "RemoveStatus" and
	/// "ResetHp" share names with private methods of this class.
	/// </summary>
	private readonly string[] execActionObjectName = new string[] { "Angry", "RemoveStatus", "ResetHp", "SetBGMVolumeRate", };


	#region Property
	/// <summary>タップエフェクトの親transformを取得 (必要に応じて検索)</summary>
	private Transform TapTransform {
		get {
			// A failed search leaves the field null, so the search is repeated on the next access.
			if( this.tapTransform == null ) {
				tapTransform = this.SearchTransform("Player_pos", false);
			}
			return tapTransform;
		}
	}
	#endregion


	#region Inherit
	/// <summary>スピードアップ・モーション名リスト</summary>
	/// <returns>スピードアップ・モーション名リスト</returns>
	public override string[] GetSpeedUpMotionNameList()
	{
		// Motion list entry 15 is left out of the speed-up set.
		return new string[] { 
			this.GetMotionNameWithMotionList(07),
			this.GetMotionNameWithMotionList(08),
			this.GetMotionNameWithMotionList(09),
			this.GetMotionNameWithMotionList(10),
			this.GetMotionNameWithMotionList(11),
			this.GetMotionNameWithMotionList(12),
			this.GetMotionNameWithMotionList(13),
			this.GetMotionNameWithMotionList(14),
			this.GetMotionNameWithMotionList(16),//ジャンプ
		};
	}

	/// <summary>初期化</summary>
	protected override void Start()
	{
		base.Start();
		//	敵のAIによって、必要情報を参照する
		if (this.MonsterAi != (int)AIType.Chase)
		{
			//	スリップダメージ攻撃パラメータを先読みして保存
			int skillId = this.GetEnemySkillId(ATTACK_INDEX_SLIP_DAMAGE);
			// Only the first attack id of the skill is used; if the skill is not valid,
			// slipDamageAttackData stays null.
			if ( IsValidSkill( skillId ) ) {
				int attackId = ActionSkillTable.Datas[skillId].attackIds[0];
				slipDamageAttackData = AttackTable.Datas[attackId];
			}
		}
		// Stage data val1 and val2 override the anger defaults only when the spawn trigger does
		// not use them itself; for example, val1 = 30 gives a 30-second anger window and val2 = 15
		// needs 15% of max HP.
		if (!StageManager.IsUseVal1SpawnTrigger((Refer.SpawnTrigger)this.stageEnemyData.data.appear))
		{
			this.angryCountDownTime = this.stageEnemyData.data.val1;
		}
		if (!StageManager.IsUseVal2SpawnTrigger((Refer.SpawnTrigger)this.stageEnemyData.data.appear))
		{
			this.angryHpMaxRate = this.stageEnemyData.data.val2;
		}
		//	キャッチ解放を未登録にする
		this.SetParameterBool(Monster_1059.ParameterKey_IsCatchRelease, false);

		FetchAIParam();
	}
	/// <summary>振る舞いの生成と登録</summary>
	public override void SetupBehaviour()
	{
		base.SetupBehaviour();

		//	攻撃速度の振る舞いを生成
		base.behaviourAtkSpeed = this.CreateBehaviour(MonsterBehaviour.BehaviourType.AtkSpeed) as MonsterBehaviourAtkSpeed;
		// Normal adds nothing beyond the attack speed behaviour, and other AI values match no
		// case.
		switch (this.MonsterAi)
		{
			case (int)AIType.Normal:
			{
				break;
			}
			case (int)AIType.Chase:
			{
				//	追跡の振る舞いを生成
				CreateBehaviour(MonsterBehaviour.BehaviourType.Chase);
				break;
			}
		}
	}
	/// <summary>
	/// Returns early at each missing link; either parameter can end up null if the AI graph lacks
	/// that name, so users check before touching them.
	/// </summary>
	private void FetchAIParam() {
		EnemyAIController controller = this.controller as EnemyAIController;
		if ( controller == null )
			return;
		aiRuntimeController = controller.aiRuntimeController;
		if ( aiRuntimeController == null )
			return;
		aiParamHasBadStatus = aiRuntimeController.controller.GetParameter( "hasBadStatus" ) as AISystem.BoolParameter;
		aiParamSlipDamageIntervalTime = aiRuntimeController.controller.GetParameter( "SlipDamageInterval" ) as AISystem.FloatParameter;
	}

	void SetParameterBool( string key, bool flag ) {
		SetParameter<bool>( key, flag );
		// The local value is always set; the packet goes out only when co-op sync is on and the
		// stage data marks this enemy as a boss.
		if( CoopManager.IsSynchronize && stageEnemyData != null )
		{
			if( stageEnemyData.data.IsBoss() )
			{
				Coop_Model_MonsterParameterBool packetData = new Coop_Model_MonsterParameterBool();
				packetData.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
				packetData.Key = key;
				packetData.BoolValue = flag;
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_MonsterParameterBool>( packetData, true, null );
			}
		}
	}

	/// <summary>引きずりキャッチが成立した時</summary>
	/// <param name="target">キャッチされた対象</param>
	public override void OnStartCatchTarget(Character target)
	{
		base.OnStartCatchTarget(target);
		//	キャッチ成立時に、引きずり: 「成立後の必要タップ回数」 を取得しておく
		catchReleaseTap = GetMonsterBarrierLife();
		tapCount = 0;
		//	キャッチ成立時に、引きずり: 「キャッチ解放の被ダメージ数」 を取得しておく
		catchReleaseDamageCount = GetMonsterBarrierLife();

		//	キャッチ成立時に、引きずり: 「スリップダメージ間隔」を取得しておく
		slipDamageIntervalTime = ( aiParamSlipDamageIntervalTime != null ) ? aiParamSlipDamageIntervalTime.Value : SLIP_DAMAGE_INTERVAL_TIME;
		// Starting the timer at a full interval delays the first slip damage by one interval
		// instead of hitting immediately.
		slipDamageTimer = slipDamageIntervalTime;
		{//	キャッチ状態中の、タップを有効にする
			var predation = target.StateContext.CurrentState as CharacterStatePredation;
			if ( predation != null )
				predation.IsVallidTap = true;
		}
		//	キャッチ対象を、ヘイトマップから削除
		this.RemoveFromHateMap(target);
	}
	/// <summary>行動実行終了解除時の処理</summary>
	/// <param name="skill">使用していたスキル</param>
	protected override void OnActionEndRelease(ActionSkillTable.Data skill)
	{
		//	敵のAIによって、モーション終了時にリセットする情報を切り替える
		if (this.MonsterAi != (int)AIType.Chase)
		{
			// Catch values reset only when the finished skill is the catch-release skill, and
			// base.OnActionEndRelease runs only in that case too.
			if (skill != null)
			{
				int skillId = this.GetEnemySkillId(ATTACK_INDEX_CATCH_RELEASE);
				if (skillId == skill.skillId)
				{
					//	キャッチ解放行動の終了時に、キャッチ関連の値をリセット
					this.catchReleaseDamageCount = 0;
					this.slipDamageTimer = 0f;
					base.OnActionEndRelease(skill);
				}
			}
		}
	}
	/// <summary>ヘイトマップに登録可能か</summary>
	/// <param name="chara">登録対象</param>
	/// <returns>ヘイトマップに追加可能か</returns>
	protected override bool IsEnableAddHateMap(StageObject chara)
	{
		if (chara != null)
		{
			if (chara.StateContext.CurrentState.GetID() == CharacterState.StateKind.Predation)
			{
				//	捕食対象をヘイトマップに登録しない
				return false;
			}
		}
		return base.IsEnableAddHateMap(chara);
	}
	protected override void Update()
	{
		base.Update();

		// Catch is processed before the anger countdown within the same frame.
		UpdateCatch();
		UpdateAngry();

		//	AIパラメータが未取得なら取得する
		if (aiRuntimeController == null) {// 先にStartが呼ばれるため、Startでは取得失敗
			FetchAIParam();
		}
	}
	/// <summary>ダメージ時のリアクション処理</summary>
	/// <param name="damage">ダメージ情報</param>
	protected override void OnDamageReaction(DamageData damage)
	{
		base.OnDamageReaction(damage);
		if (IsDead())
			return;
		// Only counts down while positive; reaching zero releases the hold and zeroes
		// slipDamageTimer, which stops UpdateCatch from dealing further slip damage.
		if (this.catchReleaseDamageCount > 0)
		{
			--this.catchReleaseDamageCount;
			if (this.catchReleaseDamageCount <= 0)
			{
				this.SetParameterBool(Monster_1059.ParameterKey_IsCatchRelease, true);
				this.slipDamageTimer = 0;
			}
		}
		// Anger is tracked only by the room owner, or locally when not synchronized.
		if (!CoopManager.IsSynchronize || Singleton<CoopManager>.I.IsRoomOwner())
		{
			// A timer of exactly 0 means no window is open, so this hit opens one and clears the
			// damage total.
			if (this.angryCountDownTimer == 0.0f)
			{
				//	怒り状態までのカウントダウンを開始
				this.angryCountDownTimer = this.angryCountDownTime;
				this.angryAccumulateDamage = 0;
			}
			if (this.angryCountDownTimer > 0.0f)
			{
				this.angryAccumulateDamage += damage.DamageValue;
				this.angryAccumulateDamage += damage.ElementDamageValue;
				// Both physical and element damage count; with MaxHp 10000 and rate 20, the
				// trigger fires once the window total reaches 2000, and the timer reset means the
				// next hit opens a fresh window.
				if (this.angryAccumulateDamage >= (this.MaxHp * this.angryHpMaxRate / 100f))
				{
					this.OnMessageTrriger("StartAngry");
					this.angryCountDownTimer = 0f;
				}
			}
		}
	}


	/// <summary>キャッチパラメータ情報 優先順位1番目を取得</summary>
	/// <returns>キャッチパラメータ情報</returns>
	private CatchParam GetCatchParam()
	{
		// Only the first entry in catchParams is considered.
		if (this.catchParams.Count <= 0)
			return null;

		CatchParam catchParam = catchParams[0];
		//	プレイヤー不在対策
		if (catchParam == null || catchParam.Characters.Count == 0)
		{
			return null;
		}

		return catchParam;
	}
	/// <summary>捕食に関わる更新</summary>
	private void UpdateCatch()
	{
		// Zero means no hold is active, or the hold was already released by taps.
		if (this.catchReleaseTap <= 0)
			return;

		CatchParam catchParam = this.GetCatchParam();
		if (catchParam == null)
			return;

		foreach( Character chara in catchParam.Characters )
		{
			//	捕食対象のキャラクターを取得
			Player player = chara as Player;
			if( player == null )
				continue;

			//	自プレイヤーだけ、キャッチ開放の進捗管理
			if (player == Singleton<CharacterManager>.I.myChara )
			{
				CharacterStatePredation state = player.StateContext.CurrentState as CharacterStatePredation;
				if (state != null)
				{
					// TapCount is cumulative, so comparing it with the last value seen detects new
					// taps; several taps within one frame still spawn just one effect.
					if (state.TapCount > this.tapCount)
					{
						//	タップによるトリガー (引きずり: 捕食状態で、キャッチした側がタップしたら: 自身のAIパラメータを変更)
						this.tapCount = state.TapCount;
						if (this.TapTransform != null)
						{
							Singleton<EffectManager>.I.Create(EffectManager.Effect.StickinessTap, this.TapTransform);
						}

						if (state.TapCount >= this.catchReleaseTap)
						{
							//	キャッチ開放時のパラメータに変更
							this.SetParameterBool(Monster_1059.ParameterKey_IsCatchRelease, true);
							this.catchReleaseTap = 0;
							this.slipDamageTimer = 0f;
						}
					}
				}

			}

			//	ownerだけが、引きずり時の削りを実行
			if (player.IsOriginal || player.IsStandalone)
			{
				//	アトラクトダメージの時間計測
				if (this.slipDamageTimer > 0f)
				{
					// Adding the interval instead of resetting keeps the overshoot; for example,
					// interval 1.0, timer 0.02 and delta 0.05 give -0.03 + 1.0 = 0.97.
					this.slipDamageTimer -= Singleton<TimeManager>.I.DeltaTime3D;
					if (this.slipDamageTimer <= 0f)
					{
						//	スリップダメージ発生
						this.slipDamageTimer += this.slipDamageIntervalTime;
						// The attack is built from the preloaded slip attack data with order
						// number 1, zero offsets and a rate of 1.
						AttackCollision damageAttack = AttackCollision.CreateAttackBoxCollision( this, gameObject, slipDamageAttackData, SLIP_DAMAGE_ATTACK_ORDER_NO/*1*/, Vector3.zero, Vector3.zero, string.Empty, 1f );
						player.BeHurt(base.gameObject, damageAttack);
					}
				}
				//	捕食中のHP0で、引きずりが外れるように変更
				if (player.Hp <= 0f)
				{
					// Set again every frame while a held player at zero HP remains in the catch
					// list.
					this.SetParameterBool(Monster_1059.ParameterKey_IsCatchRelease, true);
				}
			}
		}
	}


	public override void UpdateAngry()
	{
		base.UpdateAngry();

		//	怒り状態までのカウントダウンを進める
		if (this.angryCountDownTimer > 0f)
		{
			// Clamping to exactly 0 puts the window back in its idle state, so the next hit
			// restarts it in OnDamageReaction.
			this.angryCountDownTimer -= Singleton<TimeManager>.I.DeltaTime3D;
			if (this.angryCountDownTimer <= 0f)
			{
				this.angryCountDownTimer = 0;
			}
		}
	}
	public override void Heal(HealData healData)
	{
		//	マルチ: Heal は、ホストのみ有効にする
		if (CoopManager.IsSynchronize && !Singleton<CoopManager>.I.IsRoomOwner()) {
			return;
		}
		base.Heal(healData);
	}
	/// <summary>ステータス変化時の処理</summary>
	/// <param name="status">ステータスデータ</param>
	protected override void EvaluateStatusData(StatusData status)
	{
		base.EvaluateStatusData(status);

		// Only sets the flag to true; this method never clears it.
		if( aiParamHasBadStatus != null ) {
			if( HaveBadStatus() ) {
				aiParamHasBadStatus.Value = true;
			}
		}
	}
	/// <summary>ステータスを解除</summary>
	/// <param name="status">ステータスの内、解除したいステータス</param>
	private void RemoveStatus(int status)
	{
		base.RemoveStatus((Refer.Status)status);
	}
	#endregion




	#region Event
	/// <summary>近くのオブジェクトの参照を開始した時</summary>
	public override void OnStartGetObjectNear()
	{
		//	毎フレームに、方向更新するように検出情報を破棄
		if (this.SensorArea != null)
		{
			// Clears the cached calculation frame so the sensor recalculates on every frame.
			this.SensorArea.ResetLastCalcFrameCount();
		}
	}




	/// <summary>待機モーションの再生要求</summary>
	public override void PlayMotionIdle()
	{
		//	敵のAIによって、移動を切り替えるタイミングを切り替える
		if (this.MonsterAi == (int)AIType.Chase)
		{
			//	デフォルトを走行モーションを指定
			this.PlayMotionRun();
		}
		else
		{
			base.PlayMotionIdle();
		}
	}
	/// <summary>歩行モーションの再生要求</summary>
	public override void PlayMotionWalk()
	{
		//	敵のAIによって、移動を切り替えるタイミングを切り替える
		if (this.MonsterAi == (int)AIType.Chase)
		{
			//	デフォルトを走行モーションを指定
			this.PlayMotionRun();
		}
		else
		{
			base.PlayMotionWalk();
		}
	}
	/// <summary>スタン中の待機モーションの再生要求</summary>
	public override void PlayMotionIdleStun()
	{
		//	敵のAIによって、モーションを切り替えるタイミングを切り替える
		if (this.MonsterAi == (int)AIType.Chase)
		{
			//	待機モーション指示 (追跡AIでは走行モーション)
			this.PlayMotionIdle();
		}
		else
		{
			//	スタン中の待機モーション指示
			base.PlayMotionIdleStun();
		}
	}
	#endregion

	private void ResetHp()
	{
		// Adds a full MaxHp worth of HP, refreshes the HP slider, then shows the HP bar with a
		// value of 3f.
		this.AddHp(this.MaxHp, false, false);
		this.SetHpSlider();
		this.ShowHpBar(3f);
	}
	public override string[] ForceExecActionObjectName()
	{
		return execActionObjectName;
	}
	#endregion
}
