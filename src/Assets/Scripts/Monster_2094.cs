/*
 * Counts hits on a boss while the AI graph's extra mode is on, and fires "ReleaseExMode" once the
 * count reaches a limit read from the graph. Update counts down the extra-mode and wince timers
 * held in graph parameters while their flags are set. In a synchronised room, the room owner
 * broadcasts the hit count, the timers truncated to whole numbers, and the action mode. Other
 * clients keep the last received values in the m_Receive fields. When the runtime controller has
 * not been found, Update calls the initialiser with the disconnect flag, which writes those
 * received values into the graph and fires "OnDisconnectHost".
 */
using UnityEngine;
using AISystem;

/// <summary>
/// Monster_2094 クジャタ.
/// </summary>
public class Monster_2094 : BossMonster
{
	/// <summary>
	/// ダメージを受けた回数カウント変数名.
	/// </summary>
	const string DAMAGE = "damage";
	
	/// <summary>
	/// エクストラモードタイマー変数名.
	/// </summary>
	const string EXMODE = "exmode";
	
	/// <summary>
	/// 怯みモードタイマー変数名.
	/// </summary>
	const string WINCEMODE = "winceMode";
	
	/// <summary>
	/// モード管理用 key.
	/// </summary>
	const string MODE_KEY = "ActionMode";
	

	#region Private Member

	// エクストラモードに移行するまで[被弾]するまでのしきい値.
	private int m_LimitCount;

	// ダメージ（被弾数）受けた回数
	private int m_ReceiveDamageCount;

	// エックストラモード状態用タイマー
	private int m_ReceiveExModeTimer;

	// 怯み状態用タイマー.
	private int m_ReceiveWinceTimer;

	// 行動モード
	private int m_ReceiveActionMode;

	#endregion

	#region AIController Parameter Private Member

	// NodeGraphのエディット画面で作成したAIコントローラの制御を取得する.
	private AIRuntimeController aiRuntimeContoller;

	// 被弾されたカウント(加算する).
	IntParameter intValidDamageCountParam;

	/// <summary>
	/// エックストラモードに移行するまえしきい値.
	/// </summary>
	IntParameter intLimitDamageCountParam;

	/// <summary>
	/// エックストラモードを遷移する際の扉が閉じられるまで、かつ、攻撃力がアップしているモードかどうかを判別するフラグ.
	/// </summary>
	BoolParameter isValidExModeParam;
	/// <summary>
	/// Wince-mode flag from the graph; while it is true, Update counts down the wince timer.
	/// </summary>
	BoolParameter isValidWinceModeParam;

	/// <summary>
	/// エクストラモードタイマー.
	/// </summary>
	FloatParameter floatExModeTimer;

	/// <summary>
	/// 怯みモードタイマー.
	/// </summary>
	FloatParameter floatWinceTimer;

	/// <summary>
	///  いま行動しているスキルのアクションモード.
	/// </summary>
	IntParameter intValidActionModeParam;

	#endregion

	#region Method

	/// <summary>
	/// 無効なAIパラメーターかどうか.
	/// </summary>
	/// <returns></returns>
	private bool IsInValidAIParameter()
	{
		// True when any of the six parameters used by damage counting and the timers is missing;
		// the action mode parameter is not part of this check.
		var validParam = intValidDamageCountParam == null ||
			intLimitDamageCountParam == null ||
			isValidExModeParam == null ||
				isValidWinceModeParam == null ||
				floatExModeTimer == null ||
				floatWinceTimer == null ;

		return validParam;
	}

	/// <summary>
	/// 加速モーションリスト取得.
	/// POINT. この敵のモーションに対応しているインデックスを返す.
	/// </summary>
	/// <returns>The speed up motion name list.</returns>
	public override string[] GetSpeedUpMotionNameList()
	{
		// The fixed indices 12, 13, 15 and 16 are passed straight to the motion list alongside the
		// named entries.
		return new string[] {
			GetMotionNameWithMotionList((int)eMotionListName.TriggerAIWalkStun),
			GetMotionNameWithMotionList((int)eMotionListName.TriggerTargetLost),
			GetMotionNameWithMotionList((int)eMotionListName.TriggerTargetFound)
			,GetMotionNameWithMotionList((int)eMotionListName.TriggerCombat)
			,GetMotionNameWithMotionList(12)
			,GetMotionNameWithMotionList(13)
			,GetMotionNameWithMotionList(15)
			,GetMotionNameWithMotionList(16)
		};
	}

	protected override void Start()
	{
		// Set before base.Start, so the target mode is already in place when base initialisation
		// runs.
		controller.targetMode = ControllerBase.TargetMode.NearEnemy;
		base.Start();

		// Called without the disconnect flag, so received values are not written into the graph
		// here.
		InitAIControllerParameter();
	}

	public override void SetupBehaviour()
	{
		behaviourAtkSpeed = CreateBehaviour(MonsterBehaviour.BehaviourType.AtkSpeed) as MonsterBehaviourAtkSpeed;
		behaviourMoveSpeed = CreateBehaviour(MonsterBehaviour.BehaviourType.MoveSpeed) as MonsterBehaviourMoveSpeed;
	}

	//——————————————————————————————————————————————————————————————————
	protected override void SetupShadow()
	{
		// Shadow bones are searched only once, while the list is still empty.
		if (shadows.Count == 0)
		{
			string[] shadowBoneName = {
				   "Spine"
				,	"Foot_R"
				,	"Foot_L"
			};
			SearchShadows( shadowBoneName, myTransform, ref shadows);
		}
		base.SetupShadow(0.9f, false, false);
	}
	
	/// <summary>
	/// AIコントローラー制御変数の初期化.
	/// </summary>
	private void InitAIControllerParameter(bool isDisconnectHost = false)		// 切断されている場合かどうか.
	{
		EnemyAIController eprefab = this.controller as EnemyAIController;
		if(eprefab != null)
		{
			this.aiRuntimeContoller = eprefab.aiRuntimeController;
		}

		// Without a runtime controller nothing is fetched, and Update keeps calling this method
		// each frame until one is found.
		if( this.aiRuntimeContoller == null ) return;

		// コントローラの中の被弾を表す変数が作られているかどうか
		intValidDamageCountParam = (IntParameter)aiRuntimeContoller.controller.GetParameter("addDamage");

		// エックストラモードに遷移する閾値は何回被弾したかの変数かどうか.
		intLimitDamageCountParam = (IntParameter)aiRuntimeContoller.controller.GetParameter("LimitDamageCount");

		// The limit is copied only here, so a later change to the graph's LimitDamageCount does
		// not reach OnDamageReaction.
		if(intLimitDamageCountParam != null)
		{
			// コントローラから無限ループ有りのAIを設定しているので代入は一回のみ.
			m_LimitCount = intLimitDamageCountParam.Value;
		}

		// エックストラモードになる変数かどうか.
		isValidExModeParam = (BoolParameter)aiRuntimeContoller.controller.GetParameter("IsExMode");
		
		// 怯みやモードのパラメータの取得.
		isValidWinceModeParam = (BoolParameter)aiRuntimeContoller.controller.GetParameter("IsWinceMode");

		// エクストラモードのタイマー変数.
		floatExModeTimer = (FloatParameter)aiRuntimeContoller.controller.GetParameter("ExModeTimer");

		// 怯みモードのタイマー変数.
		floatWinceTimer = (FloatParameter)aiRuntimeContoller.controller.GetParameter("WinceTimer");

		// 行動メードを制御するために追加.
		intValidActionModeParam = (IntParameter)aiRuntimeContoller.controller.GetParameter(MODE_KEY);

		// Restores the last values received from the room owner into the graph, then signals the
		// graph. Timers were sent as whole numbers, so a timer sent at 3.7 resumes from 3.
		if(isDisconnectHost)
		{
			intValidDamageCountParam.Value = m_ReceiveDamageCount;
			floatExModeTimer.Value = m_ReceiveExModeTimer;
			floatWinceTimer.Value = m_ReceiveWinceTimer;
			intValidActionModeParam.Value = m_ReceiveActionMode;

			OnMessageTrriger("OnDisconnectHost");
		}
	}

	/// <summary>
	/// 更新処理.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		// コントローラで作成された変数が空ならば取得処理を入れる。
		if(null == aiRuntimeContoller)
		{
			InitAIControllerParameter(true);
		}
		else
		{
			// 怯み状態に変更検出
			if(isValidWinceModeParam.Value)
			{
				// Each timer counts down by the 3D delta time on every frame its flag is on.
				this.floatWinceTimer.Value -= Singleton<TimeManager>.I.DeltaTime3D;

				// ホストマイグレーション対応により、現在のホストのステータスを送信し続ける.
				if(CoopManager.IsSynchronize && Singleton<CoopManager>.I.IsRoomOwner())
				{
					// The owner sends this timer every frame in this mode, cast to int, so 2.9 is
					// sent as 2.
					this.SendAIParam(WINCEMODE, (int)(floatWinceTimer.Value));
				}
			}

			// エクストラモード状態に変更検出.
			if(isValidExModeParam.Value)
			{
				this.floatExModeTimer.Value -= Singleton<TimeManager>.I.DeltaTime3D;

				// ホストマイグレーション対応により、現在のホストのステータスを送信し続ける.
				if(CoopManager.IsSynchronize && Singleton<CoopManager>.I.IsRoomOwner())
				{
					this.SendAIParam(EXMODE, (int)(floatExModeTimer.Value));
				}
			}
		}
	}

	/// <summary>
	/// DamageData受信時呼ばれる関数.
	/// </summary>
	/// <param name="damage">ダメージ情報.</param>
	protected override void OnDamageReaction(DamageData damage)
	{
		base.OnDamageReaction(damage);

		// 無効なパラメーターならば何もしない.
		if (IsInValidAIParameter()) return;

		// Hits count only while extra mode is on. For example, with a limit of 5 the fifth hit
		// sends ReleaseExMode, and each later hit sends it again while the flag stays on.
		if (isValidExModeParam.Value)
		{
			intValidDamageCountParam.Value++;

			// ホストマイグレーション対応により、現在のホストのステータスを送信し続ける.
			if(CoopManager.IsSynchronize && Singleton<CoopManager>.I.IsRoomOwner())
			{
				// The owner sends the new count and the current extra-mode timer with each counted
				// hit.
				this.SendAIParam(DAMAGE, intValidDamageCountParam.Value);
				this.SendAIParam(EXMODE, (int)(floatExModeTimer.Value));
			}

			if (intValidDamageCountParam.Value >= m_LimitCount)
			{
				OnMessageTrriger("ReleaseExMode");
			}
		}
	}
	
	// 怒りの時にダメージが下がる予定になっているが、それを除去.
	private void RemoveDamageDownBuff()
	{
		// Ends the damage-barrier defence status if one is active, and does nothing otherwise.
		var status = GetStatus(Refer.Status.DefenceChangeDamageBarrier) as CharacterStatusDefenceChangeDamageBarrier;
		if (status != null)
		{
			status.End();
		}
	}

	// ローカルのみ実行する処理.
	private void ForceIdle()
	{
		Idle(false);
	}

	public override void OnActionStart(ActionSkillTable.Data skill)
	{
		base.OnActionStart(skill);

		// スキル開始した際に行動モードを送信する.
		if(intValidActionModeParam != null)
		{
			// At the start of each skill the owner sends the graph's current action mode; other
			// clients store it for the disconnect path.
			if(CoopManager.IsSynchronize && Singleton<CoopManager>.I.IsRoomOwner())
			{
				this.SendAIParam(MODE_KEY, intValidActionModeParam.Value);
			}
		}
	}

	/// <summary>
	/// AIパラメーターの送信.
	/// </summary>
	private void SendAIParam(string key, int value)
	{
		// Packs one named integer, addressed to this monster's stage object id, and broadcasts it
		// to the room.
		var sendModel = new Coop_Model_MonsterParameterInt();
		sendModel.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
		sendModel.Key = key;
		sendModel.IntegerValue = value;
		
		Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(sendModel);
	}

	/// <summary>
	/// Coopイベント
	/// </summary>
	/// <returns>The coop event.</returns>
	/// <param name="model">Model.</param>
	public override bool HandleCoopEvent (Coop_Model_Base model)
	{
		switch (model.packet_type) {
		case PACKET_TYPE.MONSTER_PARAMETER_INT:
			{
				var sendModel = model as Coop_Model_MonsterParameterInt;
				if(sendModel != null)
				{
					// Any key other than damage, extra mode or action mode is stored as the wince
					// timer.
					if(sendModel.Key == DAMAGE)
					{
						// ダメージが加算されている場合.
						this.m_ReceiveDamageCount = sendModel.IntegerValue;
					}
					else if(sendModel.Key == EXMODE)
					{
						// エクストラモードのタイマーを更新.
						this.m_ReceiveExModeTimer = sendModel.IntegerValue;
					}
					else if(sendModel.Key == MODE_KEY)
					{
						// 行動モードを受信.
						this.m_ReceiveActionMode = sendModel.IntegerValue;
					}
					else
					{
						// 怯みモードのタイマーを更新.
						this.m_ReceiveWinceTimer = sendModel.IntegerValue;
					}
				}

				// Parameter packets are reported as handled even when the cast fails, so they
				// never reach the base handler.
				return true;					
			}
		}
		
		// Other packet types go to the base handler.
		return base.HandleCoopEvent (model);
	}

	#endregion
}
