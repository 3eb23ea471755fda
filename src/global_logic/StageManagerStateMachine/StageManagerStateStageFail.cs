/*
 * Runs when the stage manager enters the stage-failed state and reports the failed quest. OnEnter
 * notifies the quest event controller and closes open dialogs. It then either calls Fail directly
 * in solo play or, when co-op is synchronised, hands Fail to LeaveRoom; a room-owning host first
 * broadcasts a FailQuest packet and leaves from its ack callback. After that it clears defence
 * targets, drop items and bullets. Fail stops the BGM and sends the retire request, which either
 * ends the quest locally in infinite mode or posts to the server with a list of enemy ids to
 * check.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// StageManager ステージ失敗
/// </summary>
public class StageManagerStateStageFail : StageManagerStateBase
{
	public StageManagerStateStageFail(StageManager sm) : base(sm)
	{

	}

	override public int GetID()
	{
		return (int)StageManager.StateID.Fail;
	}

	override public void OnEnter(IState prev)
	{
		if (Singleton<InGameManager>.IsValid())
		{
			if (Singleton<InGameManager>.I.QuestTypeEventController != null)
			{
				Singleton<InGameManager>.I.QuestTypeEventController.OnQuestFailed();
			}
		}

		// すでにゲームオーバーになっているはずなのでダイアログを閉じる
		Singleton<InGameManager>.I.ClearMessageDialog ();

		// 協力プレイ用ダイアログ削除
		if (Singleton<CoopManager>.IsValid ()) {
			if (Singleton<CoopManager>.I.IsCoop) {
				Singleton<CoopManager>.I.CloseCoopDialogs ();
			}
		}

		// This flag picks the path: when synchronised, Fail is passed to LeaveRoom as a callback
		// instead of being called here.
		bool isCoopSync = CoopManager.IsSynchronize;

		//協力プレイなら、ルーム退室をしておきます
		if (isCoopSync) {
			if (Singleton<ValnetixWebSocket>.I.IsConnected ()) {
				//クエスト結果同期をして、かつクエスト失敗しているときは
				if (Singleton<CoopManager>.I.IsQuestResultSync && Singleton<StageManager>.I.IsFailed) {
					//ホストがFailQuestを送信します
					if (Singleton<CoopManager>.I.IsRoomOwner ()) {
						//現在の進行度が分からず失敗クエストを送信していたのでコモンのままにします
						var model = new Coop_Model_FailQuest();
						model.dest_object_id = (int)Coop_Model_Base.ReciveType.Common;
						// The host does not leave right away; LeaveRoom(Fail) is only reached from
						// inside this ack callback.
						Singleton<CoopManager>.I.SendInGamePacketBroadcast<Coop_Model_FailQuest>(model, true, 
							(ackModel)=>{
								Singleton<CoopManager>.I.LeaveRoom(Fail);
								return true;
							});
					} 
					else {
						Singleton<CoopManager>.I.LeaveRoom(Fail);
					}
				} 
				else {
					Singleton<CoopManager>.I.LeaveRoom(Fail);
				}
		} else {
				// Even with the socket disconnected, the room is still left with Fail as the
				// callback, so failure handling is not skipped.
				Singleton<CoopManager>.I.LeaveRoom(Fail);
		}
		} else {
			// In solo play Fail runs here at once, before the cleanup below.
			Fail();
		}
	
		// ステージ出現敵は消す
		var sf = Singleton<StageManager>.I.CurrentStage;
		// Defence targets are killed only when failedTargetDeath is 1 and the stage event name
		// matches one of the two carrying-defence events, compared as enum name strings.
		if(sf.data.failedTargetDeath == 1)
		{
			if (sf.data.ev == Refer.QuestAISystemStageEvent.DefenceCarryingForTimeLate.ToString () ||
				sf.data.ev == Refer.QuestAISystemStageEvent.DefenceCarryingTargetToGoal.ToString ())
			{
				foreach (StageObject stageObj in owner.stageObjects)
				{
					PlacementObject po = stageObj as PlacementObject;
					if (po == null)
						continue;

					// 既に破壊されていたらやらない
					if (po.Hp <= 0)
						continue;

					// Only placement objects whose base data is an InGameManager.PlacementObject
					// are considered.
					if (!(po.baseData is InGameManager.PlacementObject))
						continue;

					// 防衛目標
					if (po.IsDefenceTarget)
						po.Death();
				}
			}
		}

		foreach (DropItem dropItem in owner.dropItems)
		{
			UnityEngine.Object.Destroy(dropItem.gameObject);
		}
		// The list is cleared after the loop, because removing entries inside the foreach would
		// break enumeration.
		owner.dropItems.Clear();

		// 全Characterの飛翔体を削除する
		foreach (Character chara in Singleton<CharacterManager>.I.GetCharas())
		{
			// chara==nullは起きない前提だが、まれに起きているのでチェックしておく
			if (null == chara)
			{
				continue;
			}

			chara.RemoveAllBullets (false);
		}
	}

	//ゲーム失敗
	void Fail()
	{

		//曲を止める
		Singleton<StageManager>.I.StopBGM(0.0f);

		RequestQuestRetire();

	 }

	/// <summary>
	/// Returns itself every frame, so this state never moves to another state on its own.
	/// </summary>
	override public IState Update()
	{
		return this;
	}

	override public void OnExit(IState next)
	{
	}

	/// <summary>
	/// クエストリタイアをリクエスト送信
	/// </summary>
	private void RequestQuestRetire()
	{
		// 気力分継続モードはサーバ通信なし
		if (Singleton<InGameManager>.I.IsInfinite)
		{
			// Infinite mode finishes the failure locally and sends no request.
			Singleton<InGameManager>.I.FailedQuest();
			return;
		}

		QuestRetireSendParam sendParam = new QuestRetireSendParam(Singleton<InGameManager>.I.result);
		sendParam.qt = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.qt;
		sendParam.gt = (int)Singleton<CoopManager>.I.gameType;
		sendParam.checkEnemyIds = GetCheckEnemyIds();

		Singleton<NetworkManager>.I.Request<QuestRetireSendParam, QuestRetireModel>(QuestRetireModel.URL, sendParam,
			(ret) => 
			{
				// On error, Yes calls RequestQuestRetire again, which rebuilds the parameters and
				// enemy list. No forces the out-game Fatal scene.
				if (ret.Error != App.Network.Error.NONE)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.YesNo,
						ret.Error,
						(sel) => {
							if (sel == Dialog.Result.Yes)
							{
								// YESなら、もう一度送信する
								RequestQuestRetire();
							}else
							{
								// NOなら、OutGame-Fatalに強制遷移する
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						}
					);
				}
				else
				{
					// Userステータス更新
					Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;

					// アイテムリスト更新
					if (ret.result.items != null)
					{
						// Status is always overwritten, but the item list is replaced only when
						// the server returns one.
						Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
					}

					// 後は通常のStageFailedと同じ
					Singleton<InGameManager>.I.FailedQuest();
				}
			},
			string.Empty);
	}

	/// <summary>
	/// クリアチェック敵IDリストを取得
	/// </summary>
	private List<int> GetCheckEnemyIds()
	{
		// Builds the id list from group -1 enemies and then from living stage enemies that are not
		// reinforcements, skipping excluded ones. For example, group ids [5,7] plus living stage
		// enemies 7 and 9 give [5,7,9].
		List<int> targetList = new List<int>();

		// ステージ増援・ボスは出現したものをキルカウントするため、（ミスで増減する可能性もあり）サーバ計算になる。　経過時間キルもサーバ計算
		int groupId = -1;
		List<Character> charas = Singleton<CharacterManager>.I.GetEnemiesFromGroup(groupId);
		if(charas != null)
		{
			foreach(var r in charas)
			{
				// 「除外あり」の場合は除外
				if (r.stageEnemyData.data.excludeType == (int)Refer.EnemyExcludeType.ExcludeEnable)
				{
					continue;
				}

				// This first loop does no duplicate check, so an id repeated within the group is
				// added twice.
				targetList.Add(r.stageEnemyData.data.id);
			}
		}
	
		// 敵占領
		InGameManager.Stage stage = Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId];
		// Reads the current stage's enemy list, indexed by currentStageId.
		foreach (var r in stage.enemies)
		{
			// 生きていなければ除外
			if (!r.IsAlive)
				continue;

			// 増援は、バトル勝利後に出現するためキルスレっていても除外
			if (r.data.appear == (int)Refer.StageEnemyAppear.AppearDesignateByBattle)
				continue;
			if (r.data.appear == (int)Refer.StageEnemyAppear.AppearDesignateByKill)
				continue;
			if (r.data.appear == (int)Refer.StageEnemyAppear.AppearDesignateByKillAndIncludeBattle)
				continue;

			// 「除外あり」の場合は除外
			if (r.data.excludeType == (int)Refer.EnemyExcludeType.ExcludeEnable)
			{
				continue;
			}

			// すでに追加済みは除外
			if (targetList.Contains(r.data.id))
				continue;
			
			// ターゲットリストに追加する
			targetList.Add(r.data.id);
		}

		return targetList;
	}
}
