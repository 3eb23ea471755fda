/*
 * Builds the area screen and its quest list. Open_Impl fetches the area's quests from the server,
 * retrying through a dialog, then loads the map's assets, sets up the map, buttons, NPCs and
 * camera, and reports the outcome through onComplete. UpdateQuestList rebuilds the current
 * location's rows from m_LocationInfo.m_Quests, using AddQuestListTalkItem for talk rows. Both row
 * kinds go into m_QuestListItems, so one destroy pass clears them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// エリア（ピースが使うが、どのピースにも無かったメンバー）
/// </summary>
public partial class UI_Area : UIController
{
	/// <summary>
	/// マップ上のロケーションのオブジェクトを探す
	/// </summary>
	GameObject FindLocationObject(int locationId)
	{
		// Null entries and entries without LocationParam are skipped; the first match in list
		// order wins, and no match gives null.
		UI_AreaLocation location = m_AreaLocations.Find(o => o != null && o.LocationParam != null && o.LocationParam.locationId == locationId);
		return location != null ? location.gameObject : null;
	}

	/// <summary>
	/// ロケーションのクエスト一覧（m_LocationInfo.m_Quests のうち今のロケーションのもの）を作り直す
	/// </summary>
	void UpdateQuestList()
	{
		// 限定クエスト（投票・トーナメント）を持つイベントロケーションは、その一覧（UpdateExclusiveQuestList）
		if (m_IsEventMode && m_LocationInfo.m_ExclusiveQuest != null
			&& m_LocationInfo.m_ExclusiveQuest.Exists(e => e.locationId == Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId))
		{
			// Returns before the existing rows below are destroyed or the scroll is reset.
			UpdateExclusiveQuestList();
			return;
		}
		foreach (var item in m_LocationInfo.m_QuestListItems)
		{
			Destroy(item.gameObject);
		}
		m_LocationInfo.m_QuestListItems.Clear();
		// Rows are destroyed and the scroll reset before the null check, so a null quest list
		// leaves an empty panel rather than stale rows.
		Util.ClearPanelScroll(m_LocationInfo.m_QuestList, Vector3.zero);

		if (m_LocationInfo.m_Quests == null)
		{
			return;
		}

		// 左揃えのY座標
		Vector3 yOffsetVec = Vector3.up * 142;
		// yOffsetVec starts 142 units up and moves down by each row's height; an unread after-talk
		// row is placed and stepped past first, so it sits just above its quest's own row.
		for (int i = 0; i < m_LocationInfo.m_Quests.Count; i++)
		{
			QuestModel.Param quest = m_LocationInfo.m_Quests[i];
			if (quest.locationId != Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId)
			{
				continue;	// エリアのクエストのうち、今のロケーションのものだけ
			}
			if (quest.IsCleared && !String.IsNullOrEmpty(quest.afterTalkEventName) && quest.afterRead == 0)
			{
				// クリア後、まだ読んでいない事後会話の行（クエストの行の上: 一覧は次に進むものから。チュートリアルの指は一覧の先頭）
				yOffsetVec += Vector3.down * AddQuestListTalkItem(quest, UI_QuestListItem.ItemType.AfterTalk, yOffsetVec);
			}
			int height;
			// A quest that is not ready gets only a before-talk row in its slot; its playable row
			// is not created until a later rebuild sees IsReady.
			if (!quest.IsReady)
			{
				// 事前会話を読むまでは事前会話の行（読むとクエストの行に替わる: OnPostTalkEnd の UpdateQuestList）
				height = AddQuestListTalkItem(quest, UI_QuestListItem.ItemType.BeforeTalk, yOffsetVec);
			}
			else
			{
				GameObject questListObject = (GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_QuestListItem"));
				questListObject.transform.parent = m_LocationInfo.m_QuestList.transform;
				questListObject.transform.localPosition = yOffsetVec;
				questListObject.transform.localScale = Vector3.one;
				UI_QuestListItem questList = questListObject.GetComponent<UI_QuestListItem>();
				// The callback runs on selection: it stores the chosen quest and quest code, then
				// goes to the four-star place when GlobalDataManager reports four-star, otherwise
				// to friend selection.
				questList.Open(quest, String.Empty, (item) => {
					// クエスト開始
					GlobalDataManager.I.m_CurrentQuest = item.m_Quest;
					m_CurrentQuestCode = item.m_QuestCode;
					if (GlobalDataManager.I.IsFourStar()) {
						ChangePlace(Place.FourStar);
					} else {
						ChangePlace(Place.Friend);
					}
				});
				questList.SetLockedQuest(false);
				m_LocationInfo.m_QuestListItems.Add(questList);
				height = ListItemSpace + questList.GetHeight();
			}
			yOffsetVec += Vector3.down * height;
		}
	}

	/// <summary>
	/// クエストの会話（事前・事後）の行を置き、次の行までの高さを返す
	/// </summary>
	int AddQuestListTalkItem(QuestModel.Param quest, UI_QuestListItem.ItemType type, Vector3 position)
	{
		GameObject questListTalk = (GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_QuestListTalkItem"));
		questListTalk.transform.parent = m_LocationInfo.m_QuestList.transform;
		questListTalk.transform.localPosition = position;
		questListTalk.transform.localScale = Vector3.one;
		var questListTalkItem = questListTalk.GetComponent<UI_QuestListTalkItem>();
		questListTalkItem.Open(quest, quest.talkEventName, type, OnClickTalkItem);
		m_LocationInfo.m_QuestListItems.Add(questListTalkItem);

		// When the talk row is taller than ListItemTalkHeight, the row is pushed down by the
		// excess; e.g. a row 30 taller moves down 30 and the next row starts ListItemSpace + 190
		// lower. Rows that are not taller give 0, so the step stays ListItemSpace + 160.
		int diffrentHeight = Math.Max(0, questListTalkItem.GetHeight() - ListItemTalkHeight);
		if (diffrentHeight > 0)
		{
			questListTalk.transform.AddLocalPositionY(-diffrentHeight);
		}
		return ListItemSpace + 160 + diffrentHeight;
	}

	/// <summary>
	/// 歩きモードでロケーション（m_CurrentLocation）に入る。isEvent ならイベント選択へ
	/// </summary>
	public void ChangePlaceWalkModeLocation(bool isEvent)
	{
		if (isEvent)
		{
			ChangePlace(Place.EventSelect);
			return;
		}
		// Event mode is cleared and the quest list taken from the current area before ChangePlace,
		// so the location view sees this area's quests; the event path returns without touching
		// either.
		m_IsEventMode = false;
		m_LocationInfo.m_Quests = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.quests;
		ChangePlace(Place.Location, null, false);
	}

	/// <summary>
	/// Open の本体：クエスト一覧取得→アセット読み込み→マップ構築→表示
	/// </summary>
	IEnumerator Open_Impl(System.Action<bool> onComplete)
	{
		// エリア切替（ロケーション・シリーズイベントなどが入れたエリアID）: 今のワールドのそのエリアへ
		int changeAreaId = Singleton<GlobalDataManager>.I.m_ChangeAreaId;
		// An area id above 0 switches to that area of the current world; if the world or the id is
		// not found, a bare Param holding only areaId is used. Resetting the id to -1 keeps later
		// opens from switching again.
		if (changeAreaId > 0)
		{
			WorldModel.Param world = Singleton<GlobalDataManager>.I.m_CurrentWorld;
			AreaModel.Param changed = (world != null) ? world.areas.Find(a => a.areaId == changeAreaId) : null;
			Singleton<GlobalDataManager>.I.m_CurrentArea = changed ?? new AreaModel.Param { areaId = changeAreaId };
			Singleton<GlobalDataManager>.I.m_ChangeAreaId = -1;
		}
		AreaModel.Param area = Singleton<GlobalDataManager>.I.m_CurrentArea;
		int areaId = area.areaId;

		// クエスト一覧の取得（失敗時は再試行か Fatal）
		QuestListModel ret = null;
		// Each pass rebuilds the request and asks the server; success breaks out, while any
		// failure, including a null response shown as Error.None, opens a yes/no dialog and waits
		// frame by frame. Yes tries again; No moves to the Fatal scene and reports false.
		while (ret == null)
		{
			QuestListSendParam sendParam = new QuestListSendParam();
			sendParam.wid = Singleton<GlobalDataManager>.I.m_CurrentWorld.worldId;
			sendParam.aid = areaId;
			int difficulty = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue;
			if (area.AreaStatus != AreaModel.Param.Status.Cleared)
			{
				// Saved difficulty is sent only for cleared areas; every other area requests
				// difficulty 0.
				difficulty = 0;
			}
			sendParam.hard = difficulty;
			QuestListModel res = null;
			yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<QuestListSendParam, QuestListModel>(QuestListModel.URL, sendParam, (QuestListModel r) => { res = r; }));
			if (res != null && res.Error == App.Network.Error.SUCCESS)
			{
				ret = res;
				break;
			}
			bool? retry = null;
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, res != null ? res.Error : App.Network.Error.None, (Dialog.Result sel) => { retry = (sel == Dialog.Result.Yes); });
			while (retry == null)
			{
				yield return null;
			}
			if (retry == false)
			{
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				Util.SafeInvoke(onComplete, false);
				yield break;
			}
		}
		area.questList = ret.result;
		Singleton<GlobalDataManager>.I.m_Player.badgeStatus = ret.result.badgeStatus;
		Singleton<OutGameManager>.I.OnHelperInfoUpdated(ret.result.friends);

		// ログインボーナス（マップに着いたときの ShowDailyBobus が見る。チュートリアル中・端末の時計で同じ時間なら聞かずに無し）:
		// ロケーションが並ぶ前に聞いておく
		yield return StartCoroutine(RequestDailyBonus((DailyBonusModel.Param bonus) => { m_DailyBonus = bonus; }));

		// ローディング中のアニメーション
		SetupLoadingAnimation();

		// マップ・アイコン・バナー等のアセットをまとめて読み込む
		string seaDepthPath = null, mapPath = null, horizonPath = null, bannerPath = null;
		DateTime bannerEndDate = DateTime.MinValue;
		List<string> assetPathList = GetQuestListAssetPaths(ret, areaId, area, ref seaDepthPath, ref mapPath, ref horizonPath, ref bannerPath, ref bannerEndDate);
		assetPathList.Add(GetPreLoadAssetPathsExtendDataParam());
		foreach (QuestListModel.ModelPosition mp in ret.result.modelPositions)
		{
			if (!string.IsNullOrEmpty(mp.modelName)) assetPathList.Add(mp.modelName);	// エリアに立つモデル（UI_AreaModel.CreateModel は読み込み済みから取る）
		}
		if (ret.result.eventListEntryBtn != null)
		{
			assetPathList.AddRange(ret.result.eventListEntryBtn.GetAssetPaths());	// シリーズイベントの入口ボタン
		}
		// Each wait below polls its flag once per frame until the loader's callback clears it, so
		// later steps run only after m_Resources is set and the extend UI is preloaded.
		bool isLoading = true;
		Singleton<ResourceManager>.I.LoadAsyncRequest(assetPathList, this, (AssetsModel assets) =>
		{
			m_Resources = assets;
			isLoading = false;
		});
		while (isLoading)
		{
			yield return null;
		}

		// エリア拡張UIの事前読み込み
		isLoading = true;
		PreloadExtendUI(() => { isLoading = false; });
		while (isLoading)
		{
			yield return null;
		}

		// 拡張データ・ロゴ・カメラ
		ExtendDataParamLoad();
		m_MapInfo.SetupAreaFrontLogo();
		m_MapInfo.SetupCameraControl();

		// バナー・ハンデ・イベントボタン
		CreateBanner(ref bannerPath, ref bannerEndDate);
		if (ret.result.eventListEntryBtn != null)
		{
			CreateSeriesEventListEntryButton(ret.result.eventListEntryBtn);	// マップに着いたら出す（OpenSeriesEventMenuEntryButton）
		}
		SetupHandicapMapButton();
		yield return StartCoroutine(SetupEventUIButtonIfNeed());
		ChceckFirstAppearEffect();

		// マップ上のロケーションボタン
		AreaLocationEventUpdate();

		// エリアに立つNPC
		PopAreaNpcCharacters(ret.result.modelPositions);

		// 招待コードでのマルチ参加
		bool isJoined = false;
		yield return StartCoroutine(InviteToMultiForAreaOpen((joined) => { isJoined = joined; }));

		// A successful invite join goes straight to the co-op place and skips the menus, map entry
		// animation and camera move.
		if (isJoined)
		{
			ChangePlace(Place.Coop);
		}
		else
		{
			// 画面制御（ロケーションのスポーン演出は閉じて、終了時に開き直す：PrepareLocationSpawn / OnAreaLocationSpawnEnd）
			Singleton<OutGameManager>.I.Menu.OpenTopMenu();
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
			SetupMapInAnimationFirst();
			ChangePlace(Place.Map);
			// The camera move runs only when m_CurrentLocationNo indexes m_AreaLocations, and
			// onComplete(true) is held until that move finishes.
			if (m_CurrentLocationNo >= 0 && m_CurrentLocationNo < m_AreaLocations.Count)
			{
				isLoading = true;
				MoveCameraToCurrentLocation(() => { isLoading = false; });
				while (isLoading)
				{
					yield return null;
				}
			}
		}

		Util.SafeInvoke(onComplete, true);
	}
}
