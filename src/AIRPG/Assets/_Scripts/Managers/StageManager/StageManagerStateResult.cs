/*
 * Shows the quest result. Start switches to the result BGM and sends the quest-complete or
 * dungeon-complete request; on success the returned player data is copied into GlobalDataManager
 * and either the explore result or the regular result UI is opened. The UI callbacks record the
 * retry and rematch choices and start a fade-out, after which OnCompleteFadeOut retries the
 * mission or clears the state, and OnExit frees the result UI and effect cache, saves and picks
 * the next scene. The step field only mirrors the fade progress; request timing is measured and
 * reported through CreateSendStringList.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// StageManagerの状態：リザルト
/// </summary>
public class StageManagerStateResult : StageManagerStateBase, ITimeMeasurementLog
{
	/// <summary>
	/// ステップ
	/// </summary>
	private enum Step
	{
		Send,	// 報酬送信
		FadeIn,	// フェードイン
		Main,	// リザルト表示
		FadeOut,// フェードアウト
	}

	private Step step;

	// リザルトの種類によって終了処理でシーン遷移を変える
	private bool isExploreResult;	   // 探索からのリザルトか
	private bool isInfiniteResult;	   // 無限牢獄のリザルトか
	private bool isBidGameResult;	   // 木箱レースからのリザルトか
	private bool isRetry;			   // リトライするか
	private bool isRematch;			   // 協力プレイのリザルトで連戦するか
	private bool isShareHouseResult;   // シェアハウス連続戦闘演出でリトライするか
	private bool isInfiniteAreaReturn; // 無限牢獄から別クエストに遷移するか

	// リザルトを削除する時に参照
	private GameObject resultGameObject;

	public StageManagerStateResult(StageManager sm)
		:base(sm)
	{

	}

	#region ITimeMeasurementLog

	/// <summary>
	/// Builds the timing report as CSV lines: one quest line, one party line, then one line per
	/// stage; returns an empty list when no InGameManager exists.
	/// </summary>
	List<string> ITimeMeasurementLog.CreateSendStringList(int loadCount, int downloadCount)
	{
		System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();
		if (Singleton<InGameManager>.IsValid() == false)
		{
			return result;
		}

		List<string> values = new List<string>();

		// クエスト情報
		int totalFrames = 0;
		float totalTime = 0.0f;
		foreach(var pair in Singleton<InGameManager>.I.stages)
		{
			FpsLog fpsLog = pair.Value.fpsLog;
			totalFrames += fpsLog.TotalFrames;
			totalTime += fpsLog.TotalTime;
		}

		float totalFps = Application.targetFrameRate;
		if (0.0f < totalTime)
		{
			// Overall fps is total frames over total time across stages: 300 frames in 5 s plus
			// 600 in 10 s gives 900 / 15 = 60; with no recorded time it falls back to
			// Application.targetFrameRate.
			totalFps = totalFrames / totalTime;
		}

		values.Add(Singleton<GlobalDataManager>.I.m_CurrentQuest.questId.ToString());
		values.Add(((int)Singleton<InGameManager>.I.GetDifficulty()).ToString());
		values.Add(FpsLog.GetFpsString(totalFps));
		values.Add(FpsLog.GetMillisecString(totalTime));

		result.Add(string.Join(",", values.ToArray()));
		values.Clear();

		// パーティ情報
		List<UnitModel.Param> param = Singleton<InGameManager>.I.GetPlayerUnits();
		for (int i = 0; i < param.Count; ++i)
		{
			// Invalid unit slots are skipped, so the party line lists only card ids of valid units
			// and may be empty.
			if (param[i].IsValid() == false)
			{
				continue;
			}

			values.Add(param[i].Card.cardId.ToString());
		}
		
		result.Add(string.Join(",", values.ToArray()));
		
		// ステージ情報
		foreach (var pair in Singleton<InGameManager>.I.stages)
		{
			// values is cleared at the top of each stage so each line holds only that stage's nine
			// fields.
			values.Clear();
			FpsLog fpsLog = pair.Value.fpsLog;

			values.Add(pair.Key.ToString());
			values.Add(FpsLog.GetFpsString(fpsLog.GetAverageFps()));
			values.Add(FpsLog.GetMillisecString(fpsLog.TotalTime));
			values.Add(FpsLog.GetFpsString(fpsLog.Get1FrameFpsWorst()));
			values.Add(FpsLog.GetMillisecString(fpsLog.TotalUnder30FpsTime));
			values.Add(FpsLog.GetMillisecString(fpsLog.TotalUnder15FpsTime));
			values.Add(FpsLog.GetFpsString(fpsLog.Get1SecFpsWorst()));
			values.Add(FpsLog.GetMillisecString(fpsLog.GetUnder30FpsDurationWorst()));
			values.Add(FpsLog.GetMillisecString(fpsLog.GetUnder15FpsDurationWorst()));

			result.Add(string.Join(",", values.ToArray()));
		}

		return result;
	}

	#endregion // ITimeMeasurementLog

	/// <summary>
	/// ステートID取得
	/// </summary>
	/// <returns></returns>
	public override int GetID()
	{
		return (int)StageManager.StateID.Result;
	}

	/// <summary>
	/// ステート開始
	/// </summary>
	public override void Start()
	{
		// Any jingle still playing is stopped before the result BGM is chosen.
		Singleton<SoundManager>.I.StopJingle();

		// リザルトのBGMをかける
		string stageBGM = Singleton<StageManager>.I.GetBgmId(Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId].map);
		string resultBGM = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.ResultBGM;
		// When the result BGM equals the stage BGM nothing is replayed and the current track
		// continues; otherwise the quest's result BGM plays, or the title BGM when none is set.
		bool isSameBGM = (stageBGM == resultBGM);
		if (!isSameBGM)
		{
			//　クエストにリザルトBGMが設定されている場合
			if (!string.IsNullOrEmpty(resultBGM))
			{
				Singleton<SoundManager>.I.Play(resultBGM, true, null, false);
			}
			else
			{
				// リザルトがなければ通常のBGMを流しておく
				Singleton<SoundManager>.I.Play(SoundManager.BGM.Title, true, null, false);
			}
		}

		// The callback runs only after a successful response, because RequestQuestComplete calls
		// it only when there is no error.
		RequestQuestComplete((QuestCompleteModel ret) =>
        {
        // Infinite quests are checked first, so an infinite result never takes the explore path
        // even when explore rewards are present.
        if (Singleton<InGameManager>.I.IsInfinite)
        {
        	isInfiniteResult = true;
        	isInfiniteAreaReturn = ret.result.IsBackToEventList();
        }
        else if (ret.result.retRewards.exploreRewards != null)
        {
            isExploreResult = true;
            OpenExploreResult(ret.result);
            // The explore path returns before the regular result UI is created; its own callbacks
            // drive the fade steps.
            return;
        }

        if (Singleton<GlobalDataManager>.I.m_CurrentLocation != null)
        {
        	// 木箱レース
        	isBidGameResult = Singleton<GlobalDataManager>.I.m_CurrentLocation.IsBidGame;
        }

		resultGameObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Result")) as GameObject;
		resultGameObject.transform.parent = Singleton<UIManager>.I.UIParent.transform;
		// Reparenting keeps the world scale in Unity, so the local scale is reset to one
		// afterwards.
		resultGameObject.transform.localScale = Vector3.one;
		
		UI_Result result = resultGameObject.GetComponent<UI_Result>();
		result.Setup(ret.result, () =>
                {
                	// Open's callback runs when the player leaves the result; it records the
                	// choice and starts a color-out whose completion calls OnCompleteFadeOut.
                	result.Open((bool bRetry, bool bRematch) =>
                	{
						isRetry = bRetry;
						isRematch = bRematch;
						if (result.IsShareHousePlayEvent())
						{
							// シェアハウス連続戦闘演出の"もう一度"
							isShareHouseResult = true;
						}
						// On retry, each of the three sub-missions that is not cleared locally but
						// has a non-negative clear id in the rewards is marked ClearedComplete, so
						// the retried quest starts with that progress.
						if (isRetry)
						{
							// 勇者の系譜で獲得前でも報酬が入ることがある
							// 現在は未獲得で帰って来たのにリトライした場合、獲得状態を更新しておく
							if (!Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[0].IsCleared
								&& 0 <= ret.result.retRewards.subMissionRewards.clearIds.idx1.id)
							{
								Singleton<GlobalDataManager>.I.m_CurrentQuest.sm1Status = (int)QuestModel.Param.Status.ClearedComplete;
							}
							if (!Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[1].IsCleared
								&& 0 <= ret.result.retRewards.subMissionRewards.clearIds.idx2.id)
							{
								Singleton<GlobalDataManager>.I.m_CurrentQuest.sm2Status = (int)QuestModel.Param.Status.ClearedComplete;
							}
							if (!Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[2].IsCleared
								&& 0 <= ret.result.retRewards.subMissionRewards.clearIds.idx3.id)
							{
								Singleton<GlobalDataManager>.I.m_CurrentQuest.sm3Status = (int)QuestModel.Param.Status.ClearedComplete;
							}
						}
                		step = Step.FadeOut;

						TransitionManager.TransitionInfo t_info = new TransitionManager.TransitionInfo();
						t_info.isShowHint = true;
						t_info.onComplete = OnCompleteFadeOut;
						Singleton<TransitionManager>.I.ColorOut(t_info);
                	});
					// Step becomes FadeIn before the fade starts and Main when it completes;
					// Update does nothing with either value.
					step = Step.FadeIn;

					Singleton<TransitionManager>.I.FadeIn(0.0f, 1.0f, null, () =>
					{ 
						step = Step.Main; 
					});
					
				}); //result.Setup
			});

	}
	
	/// <summary>
	/// クエスト完了リクエストを行う
	/// </summary>
	/// <param name="onComplete"></param>
	private void RequestQuestComplete(System.Action<QuestCompleteModel> onComplete)
	{
		// Measurement starts before the request and stops in the response handler, for errors as
		// well as successes.
		StartMeasurement();

		System.Action<QuestCompleteModel> act = (QuestCompleteModel ret) =>
		{
			StopMeasurement();

			if (ret.Error != App.Network.Error.None)
			{
				// On a network error Yes reruns Start, which resends the request and repeats the
				// BGM choice; No asks for confirmation, where Yes leaves for the fatal scene and
				// No also reruns Start.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
			    {
			        if (sel == Dialog.Result.Yes)
			        {
			            Start();
			        }
			        else
			        {
			            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONTINUE_CONFIRMATION), (Dialog.Result s) =>
			            {
			                if (s == Dialog.Result.Yes)
			                {
			                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			                }
			                else
			                {
			                    Start();
			                }
			            }, false);
			        }
			    });
			}
			else
			{
	            // Explore flags are updated only outside infinite quests.
	            if (Singleton<InGameManager>.I.IsInfinite == false)
	            {
	                Singleton<GlobalDataManager>.I.isExploreOpen = ret.result.isExploreOpen;
	                Singleton<GlobalDataManager>.I.exploreTutorial = ret.result.exploreTutorial;
				}

				// The response replaces the player's status, items, cards, equipment, fragments
				// and decks before onComplete runs, so the result UI works on the updated data.
				Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus.after;
				Singleton<GlobalDataManager>.I.m_Player.addParameter = ret.result.addParameter;
				
				Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
				Singleton<GlobalDataManager>.I.m_Player.SetAdvancedJobItem(ret.result.advancedJobItemInfo);
				Singleton<GlobalDataManager>.I.m_Player.SetStockCards(ret.result.cards);
				Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
				Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
				Singleton<GlobalDataManager>.I.m_Player.stockFragments = ret.result.fragments;

				Singleton<GlobalDataManager>.I.m_Player.SetDecks(ret.result.decks);

				Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
				
				// Nightmare messages are cleared first and refilled only from a non-null list, so
				// a null list leaves them empty.
				Singleton<GlobalDataManager>.I.m_nightmareModeOpenMsg.Clear();

				if (ret.result.nightmareModeOpenMsg != null)
				{
					foreach (string nightmareMsg in ret.result.nightmareModeOpenMsg)
					{
						Singleton<GlobalDataManager>.I.m_nightmareModeOpenMsg.Add(nightmareMsg);
					} // nightmareModeOpenMsg
				}

				// モンスターブック
				Singleton<GlobalDataManager>.I.monsterBookData = ret.result.monsterBook;

				if (ret.result.isWeaponCombineOpen)
				{
					// This flag is only ever set to true here; a false response leaves the earlier
					// value in place.
					Singleton<GlobalDataManager>.I.isWeaponCombineOpen = ret.result.isWeaponCombineOpen;
				}

				//--------------------------------------------------
				// クリア時の特殊動作
				//--------------------------------------------------
				if (ret.result.specialBehaviorData != null)
				{
					if (ret.result.specialBehaviorData.afterAction != null)
					{
						var afterAction = ret.result.specialBehaviorData.afterAction;
						// Only AutoWarp is handled; other action types are ignored.
						switch ((QuestCompleteModel.SpecialBehaviorData.AfterActionType)afterAction.actionType)
						{
						case QuestCompleteModel.SpecialBehaviorData.AfterActionType.AutoWarp:
							Singleton<GlobalDataManager>.I.hasWarpLocationId = afterAction.actionVal;
							break;
						}
					}
				}

				// Achievements are unlocked after onComplete has returned.
				onComplete(ret);

				// achievements
				NetworkNative.unlockAchievements(ret.result.achievements);
			}
		};
		
		// Normal quests send the generated quest's qt and the co-op game type, or -1 in solo play;
		// infinite dungeons send a dungeon param with the quest id, the last saved difficulty and
		// gt -1, both to the same URL.
		if (Singleton<InGameManager>.I.IsInfinite == false)
		{
			QuestCompleteSendParam param = new QuestCompleteSendParam(Singleton<InGameManager>.I.result);
			param.qt = Singleton<InGameManager>.I.generate.qt;
			if (Singleton<CoopManager>.I.IsCoop)
			{
				// 協力プレイの場合
				param.gt = (int)Singleton<CoopManager>.I.gameType;
			}
			else
			{
				param.gt = -1;
			}
			Singleton<NetworkManager>.I.Request(QuestCompleteModel.URL, param, act);
		}
		else
		{
			DungeonCompleteSendParam param = new DungeonCompleteSendParam(Singleton<InGameManager>.I.result);
			param.qid = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;
			param.hard = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastDungeonDifficultyValue;
			param.qt = Singleton<InGameManager>.I.generate.qt;
			param.gt = -1;
			Singleton<NetworkManager>.I.Request(QuestCompleteModel.URL, param, act);
		}
	}

	/// <summary>
	/// ステート更新
	/// </summary>
	/// <returns></returns>
	public override IState Update()
	{
		// Every step is a no-op; progress is driven by callbacks and the step only records where
		// the flow is.
		switch(step)
		{
		case Step.Send:		// do nothings
			break;

		case Step.FadeIn:	// do nothings
			break;

		case Step.Main:		// do nothings
			break;

		case Step.FadeOut:	// do nothings
			break;
		}

		return this;
	}

	/// <summary>
	/// フェードアウト完了
	/// </summary>
	public void OnCompleteFadeOut()
	{
        Singleton<StageManager>.I.StopBGM(0.0f);
        if (isRetry)
		{
			// リトライ
			if (Singleton<CoopManager>.I.IsCoop)
			{
				// 協力プレイの場合
				Singleton<GlobalDataManager>.I.CoopRetryQuestId = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;
				Singleton<CoopManager>.I.StopMatch(null);
				Singleton<GlobalDataManager>.I.ClearCoopRematchInviteCode();
				SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
			}
			else if (isShareHouseResult)
			{
				// シェアハウス連続バトル演出の"もう一度"の場合は
				// シェアハウスステータス情報を更新してから飛ぶ
				ShareHouseStatusModel.RequestStatus((ShareHouseStatusModel.Param data) =>
				{
					isShareHouseResult = false;
					if (data != null)
					{
						Singleton<GlobalDataManager>.I.SetSharehouseStatus(data);
					}
					Singleton<StageManager>.I.RetryMission(true);
				});
			}
			else
			{
				Singleton<StageManager>.I.RetryMission(true);
			}
		}
		else
		{
            // リトライでない場合
			// 次のステートがRetryでないならば現在の状態を解除する
			if (Singleton<CoopManager>.I.IsCoop)
			{
				// 協力プレイの場合
				Singleton<CoopManager>.I.StopMatch(null);
				owner.StateContext.SetState(null, true);
				if (isRematch == false)
				{
					Singleton<GlobalDataManager>.I.ClearCoopRematchInviteCode();
				}
				Singleton<TransitionManager>.I.FadeIn(0.0f, 1.0f, null, null);
			}
			else
			{
				owner.StateContext.SetState(null, true);
				Singleton<TransitionManager>.I.FadeIn(0.0f, 1.0f, null, null);
			}
		}
	}

	/// <summary>
	/// ステート終了
	/// </summary>
	/// <param name="next">次の状態</param>
	public override void OnExit(IState next)
	{
		// Every exit frees the result UI, the effect cache and its resources and saves before
		// deciding whether to change scene.
		GC.Collect();
		
		// リザルト削除
		if (null != resultGameObject)
		{
			UnityEngine.Object.Destroy(resultGameObject);
			resultGameObject = null;
		}

		if (Singleton<EffectManager>.IsValid())
		{
			Singleton<EffectManager>.I.ClearEffectCache();
			if (Singleton<ResourceManager>.IsValid())
			{
				Singleton<ResourceManager>.I.Unload( Singleton<EffectManager>.I );
			}
		}

		SaveData.Save();

		// A retry stops here, so this method changes no scene for it.
		if (isRetry)
		{
			return;
		}
		// Scene order: explore result first, then infinite (area when the response asked to go
		// back to the event list, otherwise the dungeon scene with the back-from-dungeon flag
		// set), then co-op (after leaving the room, area for Single2p and portal otherwise), then
		// the bid game, and the area by default.
		if (isExploreResult)
        {
            SceneManager.ChangeOutGame(OutGameManager.Scene.Explore);
        }
		else if (isInfiniteResult)
		{
			if (isInfiniteAreaReturn)
			{
				// 無限牢獄以外のクエストに遷移する
				SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
			}
			else
			{
				Singleton<GlobalDataManager>.I.m_IsBackFromDungeon = true;
				SceneManager.ChangeDungeonScene();
			}
		}
		else if (Singleton<CoopManager>.I.IsCoop)
		{
			//　協力プレイの場合は、そのまま待機画面の遷移をする
			
			//　待機画面への遷移
			Singleton<CoopManager>.I.LeaveRoom(()=>
			{
				if(Singleton<CoopManager>.I.gameType == CoopManager.GameType.Single2p )
				{
					SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
				}
				else
				{
					SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
				}
			});
		}
		else if (isBidGameResult)
		{
			//　木箱レースのリザルトからだったら
			SceneManager.ChangeOutGame(OutGameManager.Scene.BidGame);
		}
        else
        {
            // 通常はエリアに戻る
            SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
        }
	}

    /// <summary>
    /// 探索リザルト
    /// </summary>
    /// <param name="result"></param>
    private void OpenExploreResult(QuestCompleteModel.Param result)
    {
        // Builds the explore result UI under the UI parent at local origin and unit scale; onOpen
        // opens it and fades in, and onFadeOut starts the same color-out as the regular result,
        // ending in OnCompleteFadeOut.
        GameObject resultGameObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Explore/UI_ExploreResult")) as GameObject;
        resultGameObject.transform.parent = Singleton<UIManager>.I.UIParent.transform;
        resultGameObject.transform.localPosition = Vector3.zero;
        resultGameObject.transform.localScale = Vector3.one;

        UI_ExploreResult exploreResult = resultGameObject.GetComponent<UI_ExploreResult>();

		System.Action onOpen = () =>
        {
            exploreResult.Open();

			step = Step.FadeIn;
			Singleton<TransitionManager>.I.FadeIn(0.0f, 1.0f, null, () =>
			{ 
				step = Step.Main; 
			});
        };

		System.Action onFadeOut = () =>
        {			
			step = Step.FadeOut;

			TransitionManager.TransitionInfo t_info = new TransitionManager.TransitionInfo();
			t_info.isShowHint = true;
			t_info.onComplete = OnCompleteFadeOut;
			Singleton<TransitionManager>.I.ColorOut(t_info);
        };

        exploreResult.Setup(result.retRewards.exploreRewards, result.userCards, result.retRewards, onOpen, onFadeOut, result.retRewards.drops.getAccessories);
    }

	private void StartMeasurement()
	{
		// Co-op takes precedence over infinite, then a plain quest; StopMeasurement uses the same
		// order, so start and stop pick the same type as long as the flags have not changed
		// between them.
		if (Singleton<CoopManager>.I.IsCoop)
		{
			Singleton<TimeManager>.I.StartMeasurement(TimeMeasurementLogModel.TypeId.Coop2Result);
		}
		else if (Singleton<InGameManager>.I.IsInfinite)
		{
			Singleton<TimeManager>.I.StartMeasurement(TimeMeasurementLogModel.TypeId.DungeonResult);
		}
		else
		{
			Singleton<TimeManager>.I.StartMeasurement(TimeMeasurementLogModel.TypeId.QuestResult);
		}
	}

	private void StopMeasurement()
	{
		if (Singleton<CoopManager>.I.IsCoop)
		{
			Singleton<TimeManager>.I.StopMeasurement(TimeMeasurementLogModel.TypeId.Coop2Result, this);
		}
		else if (Singleton<InGameManager>.I.IsInfinite)
		{
			Singleton<TimeManager>.I.StopMeasurement(TimeMeasurementLogModel.TypeId.DungeonResult, this);
		}
		else
		{
			Singleton<TimeManager>.I.StopMeasurement(TimeMeasurementLogModel.TypeId.QuestResult, this);
		}
	}
}
