/*
 * Builds the quest list shown at a location and runs everything that happens after a talk is
 * opened from that list. OnClickTalkItem hides the location, opens the talk, and on its end always
 * sends a read log; for new items it also sends SendTalkReadModel, whose callback passes three
 * reload flags on. The local PostTalkEnd then marks read flags on the quests and starts the
 * _PostTalkEnd coroutine. That coroutine waits in turn for a quest-list reload, a difficulty or
 * warp release check and a share-house status reload, then calls OnPostTalkEnd to refresh the list
 * or change scene. State is shared through GlobalDataManager.I and m_LocationInfo.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// 「UI_Area」クラス
/// エリア シーン関連(クエスト取得･表示 等)
/// </summary>
public partial class UI_Area : UIController {

	#region Location

    /// <summary>
    /// トークを見たことをデータ送信
    /// </summary>
    private void SendTalkReadModel(UI_QuestListTalkItem item, string talkName, Action<bool, bool, bool> onComplete)
    {
        // baType is AfterBtlTalk only when talkName equals the quest's after-talk event name; any
        // other name, including an empty one, is sent as BeforeBtlTalk.
        TalkReadModel.RequestSendForm requestForm = new TalkReadModel.RequestSendForm();
        requestForm.qid = item.m_Quest.questId;
        requestForm.baType = (item.m_Quest.afterTalkEventName == talkName) ? TalkReadModel.BaTypes.AfterBtlTalk : TalkReadModel.BaTypes.BeforeBtlTalk;
        // In event mode the difficulty sent is the quest's own hard value; otherwise it is the
        // last saved quest difficulty.
        requestForm.hard = (m_IsEventMode) ? item.m_Quest.hard : GlobalDataManager.I.m_CommonSaveData.lastQuestDifficultyValue;
		// Input is blocked while the request is in flight; the callback clears the block first, so
		// every response branch below runs unblocked.
		UIManager.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<TalkReadModel.RequestSendForm, TalkReadModel>(TalkReadModel.addres, requestForm, (talkRead) => {
			UIManager.I.CommonUI.FrontalCollider = false;

			if (talkRead.Error == App.Network.Error.OK) 
            {
                // Quest ids unlocked by this read are appended without removing duplicates.
                openQuestIds.AddRange(talkRead.result.nextQuestIds);
                // The flag is an int, and only the value 1 copies the access token and both expiry
                // dates into player status and saves the token.
                if (talkRead.result.missionStatus.hasTownMissionClear == 1)
                { //クリア状態なので、クリアフラグになるものを受け取る
                    GlobalDataManager.I.m_Player.status.townMissionAccessToken = talkRead.result.missionStatus.townMissionAccessToken;
                    GlobalDataManager.I.m_Player.status.townMissionClearExpire.date = talkRead.result.missionStatus.townMissionClearExpire.date;
                    GlobalDataManager.I.m_Player.status.townMissionNewExpire.date = talkRead.result.missionStatus.townMissionNewExpire.date;

                    GlobalDataManager.I.SaveTownMissionAccessToken(); //きちんと保存はしておくべき
                }


                // With a reward, onComplete waits until the reward view's close callback while the
                // map collider blocks taps; without one it runs at once.
                if (talkRead.result.ExistsReward())
                {
					m_MapInfo.m_FrontalCollider.gameObject.SetActive(true);
                    OutGameManager.I.Menu.AreaTalkReadReward.SetupReward(talkRead.result, () =>
                    {
						m_MapInfo.m_FrontalCollider.gameObject.SetActive(false);
                        onComplete(talkRead.result.IsNeedEventQuestReload, talkRead.result.IsNeedAreaReload, talkRead.result.IsEventStatusReload);
                    });
                }
                else
                {
                    onComplete(talkRead.result.IsNeedEventQuestReload, talkRead.result.IsNeedAreaReload, talkRead.result.IsEventStatusReload);
                }

                // This runs right after the reward view is set up, so with a reward it comes
                // before onComplete and without one it comes after.
                if (talkRead.result.specialBehaviorData != null)
                {
                    talkRead.result.specialBehaviorData.UpdateUserStockInfos ();
                }
            }
            else if (talkRead.Error == App.Network.Error.ERR_QUEST_READED)
            { // 多重押しでぶつかったとき
                // The server reports the talk as already read, e.g. after a double tap, so the
                // flow completes with all reloads off and the caller still finishes the talk.
                onComplete(false, false, false);
            }
            else
            {
                // For any other error, Yes repeats the whole request with the same arguments, as
                // often as the user chooses; No moves to the Fatal scene and onComplete is never
                // called.
                UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, talkRead.Error, (sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        SendTalkReadModel(item, talkName, onComplete);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
		}, String.Empty);
	}

	/// <summary>
	/// トークを見たことを送信（新規）
	/// </summary>
	void SendTalkReadLogModel(UI_QuestListTalkItem item, string talkName , bool hasSkipped) {
		// Quest id, baType and hard are derived exactly as in SendTalkReadModel; skipFlg is 1 when
		// the talk was skipped and 0 otherwise.
		TalkReadLogModel.RequestLogSendForm requestForm = new TalkReadLogModel.RequestLogSendForm();
		requestForm.qid = item.m_Quest.questId;
		requestForm.baType = (item.m_Quest.afterTalkEventName == talkName) ? TalkReadLogModel.BaTypes.AfterBtlTalk : TalkReadLogModel.BaTypes.BeforeBtlTalk;
		requestForm.hard = (m_IsEventMode) ? item.m_Quest.hard : GlobalDataManager.I.m_CommonSaveData.lastQuestDifficultyValue;
		requestForm.skipFlg = hasSkipped ? 1 : 0;
		// The response is ignored, so nothing waits on this log request.
		Singleton<NetworkManager>.I.Request<TalkReadLogModel.RequestLogSendForm, TalkReadLogModel>(TalkReadLogModel.addres, requestForm, (talkReadLog) => { }, String.Empty);
    }

	/// <summary>
	/// This is the area-level read log: it sends only the area id and a skip state, and its
	/// response is ignored.
	/// </summary>
	void SendAreaTalkReadLogModel(int areaId, bool hasSkipped) {
		AreaTalkReadLogModel.SendParam requestForm = new AreaTalkReadLogModel.SendParam();
		requestForm.areaId = areaId;
		requestForm.skipFlg = hasSkipped ? AreaTalkReadLogModel.BaSkipStates.Skipped : AreaTalkReadLogModel.BaSkipStates.Normal;
		Singleton<NetworkManager>.I.Request<AreaTalkReadLogModel.SendParam, AreaTalkReadLogModel>(AreaTalkReadLogModel.URL, requestForm, (talkReadLog) => { }, String.Empty);
    }

	/// <summary>
	/// 排他クエストの一覧を表示する
	/// </summary>
	void UpdateExclusiveQuestList() 
    {
		//　リストの消去
		foreach (var item in m_LocationInfo.m_QuestListItems) 
		{
			// Every old item is destroyed before rebuilding; the list is then cleared and the
			// scroll reset to zero so the new list starts from the top.
			Destroy (item.gameObject);
		}
		m_LocationInfo.m_QuestListItems.Clear ();
		Util.ClearPanelScroll (m_LocationInfo.m_QuestList, Vector3.zero);
        // questInfos stays null when no exclusive entry matches the current location, and then no
        // item is built.
        List<QuestEventListModel.ExclusiveQuest> questInfos = null;
        // 来てるロケーション情報からクエストを取得
        foreach (var item in m_LocationInfo.m_ExclusiveQuest)
        {
        	if (item.locationId == GlobalDataManager.I.m_CurrentLocation.locationId)
			{
				// The first entry for the current location also becomes the current exclusive
				// quest.
				GlobalDataManager.I.m_CurrentExclusiveQuest = item;
				questInfos = item.questInfo;
				break;
			}
        }

		// クエスト一覧の表示
		if (questInfos != null) 
		{
			// The paddock auto-open check runs once per session because of the flag set below, and
			// at most once per location because of the PlayerPrefs key; the flag is set even when
			// no paddock entry exists.
			if (!GlobalDataManager.I.m_IsAllReadyFirstPaddock) 
			{
				string hasSeePaddockKey = "has_see_paddock_" + GlobalDataManager.I.m_CurrentLocation.locationId;
				if (!PlayerPrefs.HasKey (hasSeePaddockKey)) 
				{
					for (int i = 0; i < questInfos.Count; i++) 
					{
						QuestEventListModel.ExclusiveQuest questInfo = questInfos [i];
						if (questInfo.type == (int)QuestEventListModel.ExclusiveType.PADDOCK) 
						{
							// 自動起動は初回のみでいいので、キーを保存して起動する
							PlayerPrefs.SetInt (hasSeePaddockKey, 1);
							PlayerPrefs.Save ();
							OutGameManager.I.ChangeScene (OutGameManager.Scene.Paddock);
						}
					}
				}
				GlobalDataManager.I.m_IsAllReadyFirstPaddock = true;
			}

			// Items are stacked downward from y = 142, and after each one yOffsetVec moves down by
			// ListItemSpace plus that item's height.
			int height = 160;
			// 左揃えのY座標
			Vector3 yOffsetVec = Vector3.up * 142;

			for (int i = 0; i < questInfos.Count; i++) 
			{
				var exclusiveQuestInfo = questInfos[i];
				if (exclusiveQuestInfo.quest != null) 
				{
					// 通常クエスト
					QuestModel.Param quest = questInfos[i].quest;

					// Quests with a non-empty before-talk name get a talk item wired to
					// OnClickTalkItem instead of a normal quest item.
					if (!String.IsNullOrEmpty(quest.beforeTalkEventName)) 
					{
						// 事前会話があるクエストの事前会話表示
						string beforeTalk = quest.talkEventName;
						GameObject questListTalk = (GameObject)Instantiate (Resources.Load ("UI/Prefabs/UI_QuestListTalkItem"));
						questListTalk.transform.parent = m_LocationInfo.m_QuestList.transform;
						questListTalk.transform.localPosition = yOffsetVec;
						questListTalk.transform.localScale = Vector3.one;
						var questListTalkItem = questListTalk.GetComponent<UI_QuestListTalkItem>();
						questListTalkItem.Open (quest, beforeTalk, UI_QuestListItem.ItemType.BeforeTalk, OnClickTalkItem);

						m_LocationInfo.m_QuestListItems.Add (questListTalkItem);
						// Math.Max clamps to zero, so a talk item no taller than
						// ListItemTalkHeight uses the fixed 160 step; if it is 40 taller, it moves
						// down 40 and the step becomes ListItemSpace + 200.
						int diffrentHeight = Math.Max(0,questListTalkItem.GetHeight () - UI_Area.ListItemTalkHeight);
						if ( diffrentHeight > 0)
						{
							questListTalk.transform.AddLocalPositionY(-diffrentHeight);
						}
						height = UI_Area.ListItemSpace + (int)(160 + diffrentHeight);
						yOffsetVec += Vector3.down * height;
					} 
					else 
					{
						// 事前会話が無いクエストの場合
						GameObject questListObject = (GameObject)Instantiate (Resources.Load ("UI/Prefabs/UI_QuestListItem"));
						questListObject.transform.parent = m_LocationInfo.m_QuestList.transform;
						questListObject.transform.localPosition = yOffsetVec;
						questListObject.transform.localScale = Vector3.one;
						UI_QuestListItem questList = questListObject.GetComponent<UI_QuestListItem>();
						
						// Tapping a normal quest makes it the current quest and moves to the
						// FourStar or Friend step, depending on IsFourStar.
						questList.Open (quest, String.Empty, (item) => {
							// クエスト開始
							GlobalDataManager.I.m_CurrentQuest = item.m_Quest;
							m_CurrentQuestCode = item.m_QuestCode;
							if (GlobalDataManager.I.IsFourStar()) {
								ChangePlace (Place.FourStar);
							} else {
								ChangePlace (Place.Friend);
							}
						});
						// Every normal quest built here is shown unlocked.
						questList.SetLockedQuest (false);
						m_LocationInfo.m_QuestListItems.Add (questList);
						height = ListItemSpace + questList.GetHeight ();
						yOffsetVec += Vector3.down * height;
					}
				} 
				else 
				{
					//　排他クエストのＵＩを読み込む
					GameObject exclusiveQuestObject = (GameObject)Instantiate (Resources.Load ("UI/Prefabs/UI_QuestListExclusiveItem"));
					exclusiveQuestObject.transform.parent = m_LocationInfo.m_QuestList.transform;
					exclusiveQuestObject.transform.localPosition = yOffsetVec;
					exclusiveQuestObject.transform.localScale = Vector3.one;
					var exclusiveQuestItem = exclusiveQuestObject.GetComponent<UI_QuestListExclusiveItem>();

					//　タイプ別のタッチイベント作成　※ハードコーティング
					System.Action<UI_QuestListExclusiveItem> action = null;

					// Entries without a quest are exclusive items whose tap action depends on
					// type; a type not listed here leaves the action null when it is passed to
					// Open.
					switch ((QuestEventListModel.ExclusiveType)exclusiveQuestInfo.type) 
					{
					case QuestEventListModel.ExclusiveType.VOTE:
						action = (item) => {
							// While the location status is COUNT_TOTAL, the vote scene is not
							// opened: a message is shown and the overlay state is turned off
							// instead.
							if ( GlobalDataManager.I.m_CurrentLocation.status == (int)LocationModel.Param.Status.COUNT_TOTAL ) {
								UIManager.I.CommonUI.OpenDialog( Dialog.Type.OK , MessageManager.I.GetMessage( Message.Common_msg.VOTE_AREA_COLLECTING_TOTAL ) );
								SetOverAll(false);
							}else{
								OutGameManager.I.ChangeScene (OutGameManager.Scene.Vote);
							}
						};
						break;
					// This mirrors the VOTE case but opens the match-up vote scene.
					case QuestEventListModel.ExclusiveType.VoteTournament:
						action = (item) => {
							if ( GlobalDataManager.I.m_CurrentLocation.status == (int)LocationModel.Param.Status.COUNT_TOTAL ) {
								UIManager.I.CommonUI.OpenDialog( Dialog.Type.OK , MessageManager.I.GetMessage( Message.Common_msg.VOTE_AREA_COLLECTING_TOTAL ) );
								SetOverAll(false);
							}else{
								OutGameManager.I.ChangeScene (OutGameManager.Scene.VoteMatchUp);
							}
						};

						break;
					case QuestEventListModel.ExclusiveType.PADDOCK:
						action = (item) => OutGameManager.I.ChangeScene(OutGameManager.Scene.Paddock);
						break;
					}

					exclusiveQuestItem.Open (exclusiveQuestInfo, action);
					m_LocationInfo.m_QuestListItems.Add (exclusiveQuestItem);
					height = ListItemSpace + exclusiveQuestItem.GetHeight ();
					yOffsetVec += Vector3.down * height;
				}
			}
		}
    }

    /// <summary>
    /// エリアフィールドの禁止チェック
    /// </summary>
    bool CheckNeedEventMoney(QuestModel.Param quest)
    {
        // Returns true when the quest may start. Board locations compare the board ticket count
        // with needEventMoney and show the board's own error text on a shortfall.
        if (GlobalDataManager.I.m_CurrentLocation.IsBoardQuest)
        {
            //ボードイベント場所か？
            if( GlobalDataManager.I.m_CurrentLocation.userEventBoardTicket < quest.needEventMoney )
            {
                //ボード用文字表記
                String msg = eventBoardListModel.eventBoardText.needMoneyError;

                UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, msg);
                return false;
            }
        }
        else
        {
            // Outside board locations, SKIP always passes and ERROR always fails. CHECK fails when
            // share-house status is missing or its eventMoney is lower; e.g. needEventMoney 10
            // with eventMoney 9 fails. Any other status passes.
            if (quest.needEventMoneyStatus == (int)QuestModel.Param.NeedEventMoneyStatus.SKIP)
            {
                return true;
            }

            ShareHouseStatusModel.Param shareHouseParam = GlobalDataManager.I.ShareHouseStatus;
            if (quest.needEventMoneyStatus == (int)QuestModel.Param.NeedEventMoneyStatus.ERROR
                || (quest.needEventMoneyStatus == (int)QuestModel.Param.NeedEventMoneyStatus.CHECK && (shareHouseParam == null || shareHouseParam.eventMoney < quest.needEventMoney)))
            {
                String msg = quest.needMoneyError;
                // An empty quest-specific error text falls back to the common share-house message.
                if (String.IsNullOrEmpty(msg))
                {
                    msg = MessageManager.I.GetMessage(Message.Common_msg.SHAREHOUSE_NO_EVENT_MONEY_MESSAGE);
                }
                UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, msg);
                return false;
            }
        }


        return true;
    }

	/// <summary>
	/// トークを開く
	/// </summary>
	public void OnClickTalkItem(UI_QuestListTalkItem item, string talkName) 
	{
        // 事前会話表示済み情報の更新
        var eventInfo = GlobalDataManager.I.m_CurrentEvent.events.Find(e => e.locationId == item.m_Quest.locationId);
        // When the quest's own location is not an event location, the event tied to the current
        // area is used instead.
        if (eventInfo == null)
        {
            // イベントロケーションのクエストでない場合はイベントエリアのクエストなのでエリアに紐づくイベントロケーションがあるかを探す
            eventInfo = GlobalDataManager.I.m_CurrentEvent.events.Find(e => e.areaId == GlobalDataManager.I.m_CurrentArea.areaId);
        }
        // イベント情報がある場合は自分に紐づくイベントロケーションの事前会話表示済み情報を更新する
        if (eventInfo != null)
        {
            // The matched event location is recorded as having its pre-talk shown; with no match
            // nothing is recorded.
            GlobalDataManager.I.m_CommonSaveData.InsertEventLocationIdRecord(eventInfo.locationId);
        }

        // The overlay state and hidden location prefab set here are undone later: the prefab is
        // shown again in PostTalkEnd, and SetOverAll(false) runs in OnPostTalkEnd.
        SetOverAll (true);
		if (m_LocationInfo.LocationPrefabObject != null) {
			m_LocationInfo.LocationPrefabObject.SetActive (false);
		}

		// The talk's end callback receives whether the user skipped it.
		UIManager.I.CommonUI.OpenTalk (talkName, this.gameObject, (hasSkiped) => 
		{
			// PostTalkEnd only runs after the server reply for new items, or at once with all
			// three reload flags false for items already read.
			Action<bool, bool, bool> PostTalkEnd = (isNeedReloadQuestList, isNeedReloadArea, isEventStatusReload) => 
			{
				GlobalDataManager.I.m_CommonSaveData.read.SetLocationTalk (talkName);

				// クエストのトークを見たかどうかのフラグを更新
				Action<QuestModel.Param> updateRead = questTalk => {
					// The before or after read flag is set on the clicked quest, based on the item
					// type. The exclusive-quest update below runs for every element visited,
					// always with the clicked quest's id.
					if( questTalk.questId == item.m_Quest.questId ) {
						// 事後
						if( item.m_ItemType == UI_QuestListItem.ItemType.AfterTalk) {
							questTalk.afterRead = 1;
						}
						// 事前
						if(item.m_ItemType == UI_QuestListItem.ItemType.BeforeTalk) {
							questTalk.beforeRead = 1;
						}
					}

					if (GlobalDataManager.I.m_CurrentEvent != null && GlobalDataManager.I.m_CurrentEvent.exclusiveQuests != null && item != null)
					{
						if (item.m_ItemType == UI_QuestListItem.ItemType.AfterTalk)
						{
							GlobalDataManager.I.m_CurrentEvent.UpdateExclusiveTalkReadAfterTalk (item.m_Quest.questId);
						}
						else if (item.m_ItemType == UI_QuestListItem.ItemType.BeforeTalk)
						{
							GlobalDataManager.I.m_CurrentEvent.UpdateExclusiveTalkReadBeforTalk (item.m_Quest.questId);
						}
					}
				};

				// Both the location's quest list and the area's quest list are updated, so each
				// copy of the quest carries the new read flag.
				m_LocationInfo.m_Quests.ForEach (questTalk => {
					updateRead (questTalk);
				});

				GlobalDataManager.I.m_CurrentArea.questList.quests.ForEach (questTalk => {
					updateRead (questTalk);
				});

				if (m_LocationInfo.LocationPrefabObject != null) {
					m_LocationInfo.LocationPrefabObject.SetActive (true);
				}
				LocationPlayerPlayMoveMotion ();

				// The rest of the chain runs in a coroutine because it has to wait for several
				// network callbacks in turn.
				StartCoroutine(_PostTalkEnd(item, talkName, isNeedReloadQuestList, isNeedReloadArea, isEventStatusReload));
			};

			// 掲示板イベント出現時のトーク用ログ送信
			SendTalkReadLogModel (item, talkName, hasSkiped);

			// Only new items call the talk-read API and can trigger reloads.
			if (item.IsNew) 
			{
				//  通信処理追加
				SendTalkReadModel (item, talkName, (isNeedReloadQuestList, isNeedReloadArea, isEventStatusReload) => 
				{
                    PostTalkEnd.Invoke(isNeedReloadQuestList, isNeedReloadArea, isEventStatusReload);
				});
			}
			else 
			{
                PostTalkEnd.Invoke(false, false, false);
			}
		});
	}

	/// <summary>
	/// 消したいQuestItemの出現開始処理
	/// </summary>
	/// <param name="item"></param>
	IEnumerator _PostTalkEnd(UI_QuestListTalkItem item, string talkName, bool isNeedReloadQuestList, bool isNeedReloadArea, bool isEventStatusReload) 
	{
		// The location id and difficulty are captured once here and used for every later step,
		// even after the data is reloaded.
		int locationId = GlobalDataManager.I.m_CurrentLocation.locationId;
		AreaModel.Param.Difficulty diffficulty = GlobalDataManager.I.m_CommonSaveData.GetLastSelectEventDifficulty(locationId);

		// 強制トーク情報
		QuestEventListModel.RouteTalkData routeData = null;

		// クエストリストの初回取得時に難易度を取得しなかったら、この処理自体がいらなくなる
		if (isNeedReloadQuestList) {
			// Each stage sets its isFinished in a callback, and the coroutine yields one frame per
			// loop until then, so the stages run strictly in order; a callback that never fires
			// leaves the coroutine waiting.
			bool isFinished = false;
			RequestEventQuestList (
				() => { 
					// 強制トークが発生した場合を取得
					routeData = UI_LocationTalk.GetLocationTalkData (locationId);
					if (routeData != null) {
						// 強制トークがある場合は、画面更新までは触らせない、ナビゲーションを外す
						UIManager.I.CommonUI.FrontalCollider = true;
					}
					isFinished = true; 
				});
			while (!isFinished) {
				yield return null;
			}

			// クエスト情報の取得
			m_LocationInfo.m_Quests = GlobalDataManager.I.m_CurrentEvent.GetQuestList (diffficulty);
			m_LocationInfo.m_ExclusiveQuest = GlobalDataManager.I.m_CurrentEvent.exclusiveQuests;
		}

        // 難易度設定開放チェック
        bool isDifficultyReload = false;
        AreaModel.Param.Difficulty difficulty = AreaModel.Param.Difficulty.Normal;
        bool isWarpReload = false;
        int warpId = 0;
        // The release check runs only when a quest-list or area reload was requested.
        if (isNeedReloadQuestList || isNeedReloadArea)
        {
			bool isFinished = false;
            OnReleaseEventQuestDifficulty(item.m_Quest.locationId, (ret, nextView) =>
            {
				isFinished = true;
                // A Difficulty result records the new difficulty, a Warp result records the warp
                // id, and None leaves both reloads off.
                if (ret == AreaModel.Param.NextType.Difficulty)
                {
                    isDifficultyReload = true;
                    difficulty = (AreaModel.Param.Difficulty)nextView;
                }
                if (ret == AreaModel.Param.NextType.Warp)
                {
                    isWarpReload = true;
                    warpId = nextView;
                }
            });

			while (!isFinished) {
				yield return null;
			}
        }

        // トークリード後のリロード処理
        if (isEventStatusReload)
        {
			bool isFinished = false;
			ReloadEventStatusAfterTalkRead (() => { isFinished = true; });
			while (!isFinished) {
				yield return null;
			}
        }

        // リストのリセットなどは先にやっておく
        if (isWarpReload)
        {
            // The warp id is saved before OnPostTalkEnd, so a scene change or list refresh there
            // already sees it.
            GlobalDataManager.I.m_CommonSaveData.lastWarpId = warpId;
        }

		OnPostTalkEnd(item, talkName, isNeedReloadArea);

        // The difficulty switch is applied after the list refresh and goes to the bundled widget
        // when HasEventDifficultBundle is set, or to the location's own widget otherwise.
        if (isDifficultyReload)
        {
            if (HasEventDifficultBundle)
            {
                m_BundleEventDifficult.ChangeDifficulty (UI_AreaEventDifficult.ConvertDifficulty (difficulty));
            }
            else
            {
                m_LocationInfo.m_EventDifficult.ChangeDifficulty (UI_AreaEventDifficult.ConvertDifficulty (difficulty));
            }
            
        }

		// グループ情報取得
		LocationEventModel.Param location = null;
		// The event location matching the captured id is looked up to see whether its quests are
		// split into groups.
		for( int i = 0; i < GlobalDataManager.I.m_CurrentEvent.events.Count; i++ ) {
			LocationEventModel.Param _location = GlobalDataManager.I.m_CurrentEvent.events[i];
			if( _location.locationId == locationId ){
				location = _location;
				break;
			}
		}
		if( location != null && location.HasGroupInfo ) {
			// Grouped locations show only the quests of the last selected group, and the group
			// tabs are rebuilt.
			m_LocationInfo.m_Quests = GlobalDataManager.I.m_CurrentEvent.GetGroupedQuestList (
				diffficulty,
				location.GetGroupQuestIds( GlobalDataManager.I.m_CommonSaveData.GetLastSelectEventGroupId( location.locationId ) ) );
			
			SetupEventLocationGroupTab( location );
		}

		// 強制トークを最後に移動
		if (isNeedReloadQuestList) {
			// The forced talk is opened last, so it appears over the refreshed screen.
			if (routeData != null) {
				OpenLocationTalk (routeData);
			}
		}

		// This notifies listeners that the whole post-talk chain has finished.
		OnPostTalkEndComplete.SafeInvoke();


		yield break;
	}

    /// <summary>
    /// イベント情報と共有フィールドの再取得
    /// </summary>
    private void ReloadEventStatusAfterTalkRead(Action onComplete)
    {
        // The share-house status is fetched and stored before completing, so later event-money
        // checks use fresh values.
        ShareHouseStatusModel.RequestStatus((data) =>
        {
            GlobalDataManager.I.SetSharehouseStatus(data);
            onComplete.SafeInvoke();
        });
    }

    /// <summary>
    /// 指定ロケーションIDのイベント難易度の解放判定を送る
    /// </summary>
    /// <param name="locationId"></param>
    private void OnReleaseEventQuestDifficulty(int locationId, Action<AreaModel.Param.NextType, int> onComplete)
    {
        // The location is looked up among event locations, and the current location is used when
        // the ids match.
        LocationModel.Param location = GlobalDataManager.I.m_CurrentEvent.events.Find(l => l.locationId == locationId);

		if( location == null && GlobalDataManager.I.m_CurrentLocation.locationId == locationId ) {
			location = GlobalDataManager.I.m_CurrentLocation;
		}

        // モードオープンメッセージがあるロケーションじゃない場合は何もしない
        if (location == null || !location.IsNeedModeOpenMsg)
        {
            // With no location, or no mode-open message to show, the step reports None with 0 at
            // once and sends no request.
            onComplete.SafeInvoke(AreaModel.Param.NextType.None, 0);
            return;
        }

        // パラメータ作る
        QuestOpenLocationModel.SendParam param = new QuestOpenLocationModel.SendParam();
        param.lid = locationId;
        // The warp id and difficulty are sent only when the last quest was not an event quest;
        // otherwise they keep their default values.
        if (!GlobalDataManager.I.m_CommonSaveData.isLastQuestEvent)
        {
            param.warpId = GlobalDataManager.I.m_CommonSaveData.lastWarpId;
            param.hard = GlobalDataManager.I.m_CommonSaveData.lastQuestDifficultyValue;
        }

        Singleton<NetworkManager>.I.Request<QuestOpenLocationModel.SendParam, QuestOpenLocationModel>(QuestOpenLocationModel.URL, param, res =>
        {
            if (res.Error == App.Network.Error.OK)
            {
                // Without a message, viewOpen with a warp id above 0 takes priority over viewMode
                // >= 0; e.g. viewWarpId 3 with viewMode 1 reports Warp 3, and anything else
                // reports None.
                if (String.IsNullOrEmpty(res.result.modeOpenMsg))
                {
                    if (res.result.viewOpen)
                    {
                        if (res.result.viewWarpId > 0)
                        {
                            // ワープ一覧の開放
                            onComplete.SafeInvoke(AreaModel.Param.NextType.Warp, res.result.viewWarpId);
                            return;
                        }
                        else if (res.result.viewMode >= 0)
                        {
                            // 難易度の開放
                            onComplete.SafeInvoke(AreaModel.Param.NextType.Difficulty, res.result.viewMode);
                            return;
                        }
                    }

                    onComplete.SafeInvoke(AreaModel.Param.NextType.None, 0);
                    return;
                }
                else
                {
                    // With a message, the dialog is shown first; on close, hasModeOpenMsgFlg is
                    // cleared so it is not shown again, then Warp is reported if viewWarpId > 0,
                    // otherwise Difficulty with viewMode as received.
                    UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, res.result.modeOpenMsg, (ret) =>
                    {
                        location.hasModeOpenMsgFlg = 0;

                        // ワープ一覧、難易度ともに初期化なので、モードオープンでの統一処理のところまで行くので、マジックナンバーではあるが0で処理分丸める
                        if (res.result.viewWarpId > 0)
                        {
                            onComplete.SafeInvoke(AreaModel.Param.NextType.Warp, res.result.viewWarpId);
                        }
                        else
                        {
                            onComplete.SafeInvoke(AreaModel.Param.NextType.Difficulty, res.result.viewMode);
                        }
                        
                    }, false);
                }
            }
            else
            {
                // A network error reports None without showing any dialog.
                onComplete.SafeInvoke(AreaModel.Param.NextType.None, 0);
            }
        }, String.Empty);
    }

	/// <summary>
	/// ListItemを上に移動する処理
	/// </summary>
	/// <param name="item"></param>
	void OnPostTalkEnd(UI_QuestListTalkItem item, string talkName, bool isReloadArea) 
	{
		// Area情報が再リクエストされない場合は、ここまでの処理クリアすれば問題ない
		if (!isReloadArea) 
		{
			// The list and event state are refreshed only when no area reload follows, because an
			// area reload changes the scene anyway.
			UpdateQuestList ();
			AreaLocationEventUpdate ();
		}
		SetOverAll (false);

		// An area reload goes straight back to the Area scene; otherwise, when the event area info
		// needs reloading, the reload flag is set first and the scene is changed.
		if (isReloadArea) 
		{
			OutGameManager.I.ChangeScene (OutGameManager.Scene.Area);
            return;
		}
		else if (IsNeedReloadEventAreaInfo())
		{
			GlobalDataManager.I.m_NeedReloadAreaList = true;
			OutGameManager.I.ChangeScene (OutGameManager.Scene.Area);
			return;
		}

		// 場所クリア時にマップへ戻る場合。フィールドの場所クリア時はそのままFieldを表示
		if ((IsLocationCompleted(GlobalDataManager.I.m_CurrentLocation.locationId) && !m_IsEventMode) || DoesNeedBackToMap()) 
		{
            // On location clear outside event mode, or when DoesNeedBackToMap is true: a new item
            // whose talk opens the next difficulty moves to the RuneDriver scene with areaId + 1
            // as the next area; other new items go to the map; items already read stay.
            if (item.IsNew && IsBackWorldByOpenDifficultModeAfterTalk(talkName))
            {
                GlobalDataManager.I.nextNormalAreaId = GlobalDataManager.I.m_CurrentArea.areaId + 1;
                OutGameManager.I.ChangeScene(OutGameManager.Scene.RuneDriver);
			}
			else if (item.IsNew)
			{
				// 完全に場所クリアした初回ならマップに戻る
				ChangePlace (Place.Map);
			}
		} 
		else 
		{
			// トークしてチュートリアルに反応するものが無いか
			TutorialLocationTalkEvent ();

			// 場所フィンガー
			TutorialLocationFinger ();
		}
	}

    /// <summary>
    /// NモードからHモードの開放が行われる条件であるか。マトリクスの18-13LBで開放
    /// </summary>
    /// <param name="talk"></param>
    /// <returns></returns>
    private bool IsBackWorldByOpenDifficultModeAfterTalk(string talk)
    {
        // エリア会話なし
        if (GlobalDataManager.I.m_CurrentArea.questList.areaClear != null
            && !GlobalDataManager.I.m_CurrentArea.IsEvent
            && String.IsNullOrEmpty(GlobalDataManager.I.m_CurrentArea.questList.areaClear.areaTalkEventName))
        {
            // エリア最後のクエストである

            // 最後のクエストが開く場所だったらtrue

            List<QuestModel.Param> quests = GlobalDataManager.I.m_CurrentArea.questList.quests;
            // Returns true only for a non-event area that has clear data with no area talk, when
            // talk equals the after-talk of the first quest flagged AreaEndFlag.
            if (quests != null && quests.Count > 0)
            {
                var last = quests.Find(q => q.AreaEndFlag);
                if (last != null)
                {
                    // 事後会話が現在見ているもの
                    return last.afterTalkEventName == talk;
                }
            }
        }

        return false;
    }

	/// <summary>
	/// 強制クエスト表示対応
	/// チャレンジ達成で特定クエストの表示フラグを立てる
	/// </summary>
	/// <param name="challengeId"></param>
	public void QuestUnlockByChallengeId( string challengeId ) {
		// Matching quests are gathered from the area list and the event's normal, hard and nm
		// lists, and every LOCKED one is set to NORMAL; repeating this has no further effect, so a
		// quest found twice changes only once.
		List<QuestModel.Param> questList = new List<QuestModel.Param>();
		questList.AddRange( GlobalDataManager.I.m_CurrentArea.questList.quests.FindAll( q => q.questChallengeId == challengeId ) );
		questList.AddRange( GlobalDataManager.I.m_CurrentEvent.quests.FindAll( q => q.questChallengeId == challengeId ) );
		questList.AddRange( GlobalDataManager.I.m_CurrentEvent.hardQuests.FindAll( q => q.questChallengeId == challengeId ) );
		questList.AddRange( GlobalDataManager.I.m_CurrentEvent.nmQuests.FindAll( q => q.questChallengeId == challengeId ) );
		foreach( var q in questList ) {
            // 本来０にきてはいけないのだが、データの不正でこっちにはいることがあるので、０を渡す
            if (q.eventCode == (int)QuestModel.Param.EventCode.LOCKED)
            {
                q.eventCode = (int)QuestModel.Param.EventCode.NORMAL;
            }
            
		}
		// The list is refreshed so the unlocked quests appear at once.
		UpdateQuestList();
	}

	/// <summary>
	/// ロケーションリンク画像の設定
	/// </summary>
	/// <param name="linkUrl"></param>
	void SetLinkCommonBGNews (string linkUrl) {
		// A non-empty link is prefixed with APP_HOST and passed through ReplaceUrl, while an empty
		// one clears the link; both assignments are skipped when the background has no
		// UI_CommonBG.
		UI_CommonBG commonBg = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG> ();
		if (!String.IsNullOrEmpty (linkUrl)) {
			var news = NotificationManager.I.ReplaceUrl (NetworkManager.APP_HOST + linkUrl);
			if( commonBg != null ){
				commonBg.LinkUrl = news;
			}
		} else {
			if ( commonBg != null ){
				commonBg.LinkUrl = String.Empty;
			}
		}
	}

	/// <summary>
	/// ロケーションリンク画像取得
	/// </summary>
	/// <param name="locationParam"></param>
	/// <param name="_parent"></param>
	void SetNewsButtonImage(LocationModel.Param locationParam, Transform _parent) {
		UI_CommonBG commonBg = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG> ();
		// The news button is set only when a link exists; an empty icon name passes an empty path.
		if (commonBg.LinkUrl != String.Empty) {
			string path = String.Empty;
			if (locationParam.newsUrlIcon != String.Empty) {
				path = LocationModel.Param.GetNewsIconImagePath (locationParam.newsUrlIcon);
			}
			commonBg.SetNewsButtonImage (path);

			// デザイナーから座標は送られてこないので、画像で調整、項目自体がないサーバからは0.0で送られてくるので、デフォルト座標を指定する ※ロケーションクリアやマップは含まない
			if (locationParam.newsUrlIconPosition != null) {
				// The server position is used when it is present; otherwise the default link
				// button position is used.
				commonBg.UpdateLinkButtonPosition (new Vector3 (locationParam.newsUrlIconPosition.posX, locationParam.newsUrlIconPosition.posY, 0.0f), _parent);
			}
			else {
				commonBg.UpdateLinkButtonPosition (LINK_BUTTON_DEFAULT_POSITION, _parent);
			}
		}
	}

	/// <summary>
	/// イベント画像でリンクが張られているものを開く
	/// </summary>
	void OpenLinkLocationImage() {

		// Nothing opens when there is no event selection or its news URL is empty.
		if (m_EventSelectInfo == null) {
			return;
		}

		if( String.IsNullOrEmpty(m_EventSelectInfo.NewsUrl) ) {
			return;
		}
		NotificationManager.I.Open( m_EventSelectInfo.NewsUrl, null );
	}

	/// <summary>
	/// 排他クエスト用のnew表示を行うか判定
	/// </summary>
	void UpdateDispNewStatusForEventQuest(int locationId, bool isAreaChange = false) {

        // A change of area turns the New marker on the quest button on; any other call turns it
        // off.
        if (isAreaChange)
        {
            // エリアが切り替わった場合は前の表示分を消さないと表示されたままになる
            GlobalDataManager.I.IsEnableDispNewOnQuestButton = true;
        }
        else
        {
            // 例えばハード追加(どのタイミングで呼ばれるのか知らない)でここが呼ばれると間違った表示になる
            GlobalDataManager.I.IsEnableDispNewOnQuestButton = false;
        }

        // 認識済み状態にしておかないとくり返し表示されてしまう
        GlobalDataManager.I.ConfirmNewEventQuest(locationId);

        // The location's new event quests are marked as confirmed, and the footer's QUEST New
        // badge is then cleared.
        OutGameManager.I.Menu.InactiveBottomButtonNew(UI_FooterMenu.FooterMainCategory.QUEST);
	}


    #endregion
}
