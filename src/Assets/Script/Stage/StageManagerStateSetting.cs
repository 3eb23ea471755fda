/*
 * Loads the current stage and moves to the stage-in state only after both the stage build and the
 * monster pre-creation have finished. Start checks the stage id and starts both requests. Their
 * callbacks each set a flag, and Update polls both flags every frame. In co-op, the local player's
 * completion is reported over the network. Update then waits for the co-op completion status to
 * become valid, or, once the UI-time timeout has passed, stops matching and continues alone.
 */
using UnityEngine;

/// <summary>
/// StageManager 設定ステート.
/// </summary>
public class StageManagerStateSetting : StageManagerStateBase
{
	/// <summary>
	/// Seconds of UI time that co-op waits for the other players' setting status before falling
	/// back to single play.
	/// </summary>
	private const float COOP_SETTING_TIME_OUT = 90.0f;

	/// <summary>
	/// Accumulates TimeManager UI delta on every Update; it is compared with the timeout only after
	/// both completion flags are set.
	/// </summary>
	private float elapsedTimer = 0.0f;
	private bool IsCompeletePreCache = false;
	private bool IsCompleteSetting = false;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="sm">ステートマシン.</param>
	public StageManagerStateSetting(StageManager sm) : base(sm) { }

	/// <summary>
	/// ID 取得.
	/// </summary>
	/// <returns>ID.</returns>
	public override int GetID()
	{
		return (int)StageManager.StateID.Setting;
	}

	/// <summary>
	/// ステート開始.
	/// </summary>
	public override void Start()
	{
		if(Singleton<InGameManager>.IsValid()){
			// ステージ遷移中はVirtualStickが動作すると危険なのでnextState.Start()で無効化します
			Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);
		}
		if(Singleton<StageManager>.IsValid()){
			Singleton<StageManager>.I.StopWarp();
		}

		// キャラクター キャッシュリストをクリアする
		Singleton<CharacterManager>.I.cacheCharacters = new System.Collections.Generic.List<Character>();

		// 時間キープと倒した数　のクリアの処理
		owner.ClearKeepTime();

		// ゲーム進行状態からステージを切り替えます.
		int stage_id = Singleton<InGameManager>.I.currentStageId;

		// An unknown stage id means no stage can be built, so the game goes to the fatal out-game
		// scene and starts no request.
		if(!Singleton<InGameManager>.I.stages.ContainsKey( stage_id ))
		{
			SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			return;
		}

		owner.CreateAsyncStageRequest(Singleton<InGameManager>.I.stages[ stage_id ], OnCompleteSetting);
		// The stage request and monster pre-creation run independently and either may finish
		// first, which is why Update waits on both flags.
		owner.PreCreateAllMonsters(() => {
			IsCompeletePreCache = true;
		});
	}

	/// <summary>
	/// 更新.
	/// </summary>
	public override IState Update()
	{
		IState next_state = base.Update();

		if(IsCompeletePreCache && IsCompleteSetting){
			bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
			if(isCoop){
				if(Singleton<CoopManager>.I.IsValidPlayersSettingCompleteStatus()){
					// ステージ IN ステートへ移行する
					owner.StateContext.SetState(new StageManagerStateStageIn(owner), true);
				}else if(COOP_SETTING_TIME_OUT <= elapsedTimer){
					// 通信エラーの可能性があるので、マッチング解除してシングルプレイへ移行
					Singleton<CoopManager>.I.StopMatch(() => {
						// ループバックでRoomLeaveを送信
						Coop_Model_RoomLeave leavePacket = Singleton<CoopManager>.I.CreateLoopBackRoomLeavePacket(Singleton<CoopManager>.I.GetLocalAccessId());
						// The loopback leave packet goes to the handler for the current phase; if
						// the manager is neither in the lobby nor in game, no packet is processed,
						// but the transition still happens.
						if(Singleton<CoopManager>.I.IsInLobby()){
							Singleton<CoopManager>.I.ProcessRoomRoomLeavePacket(leavePacket);
						}else if(Singleton<CoopManager>.I.IsInGame()){
							Singleton<CoopManager>.I.ProcessInGameRoomLeavePacket(leavePacket);
						}

						// ステージ IN ステートへ移行する
						owner.StateContext.SetState(new StageManagerStateStageIn(owner), true);
					});
				}
			}else{
				// ステージ IN ステートへ移行する
				owner.StateContext.SetState(new StageManagerStateStageIn(owner), true);
			}
		}

		// The timer advances after the checks, so the timeout compares against time accumulated in
		// earlier frames.
		elapsedTimer += Singleton<TimeManager>.I.DeltaTimeUI;

		return next_state;
	}

	/// <summary>
	/// Completion callback for CreateAsyncStageRequest.
	/// </summary>
	private void OnCompleteSetting()
	{
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if(isCoop){
			// 自プレイヤーのセッティング完了をネットワーク越しに通知
			Singleton<CoopManager>.I.SetSettingCompleteStatus();
		}

		IsCompleteSetting = true;
	}
}
