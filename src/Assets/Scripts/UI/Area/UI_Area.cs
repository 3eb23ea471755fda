/*
 * Handles the area screen's location and map views: the "new" badge on the quest footer button,
 * the widgets built for the current location, and the steps that run after returning to the map.
 * OnCompleteToMapSequence tears down location-only objects and starts a coroutine that runs a
 * fixed chain of popups and steps one at a time. Each step gets the same callback, which sets a
 * local flag, and the coroutine waits on that flag before moving to the next step. The Setup
 * methods each destroy the instance held in their field, then build a new one only when
 * GlobalDataManager's current location carries the matching data. Event board quests are fetched
 * from the server, can be retried after an error, and are merged into the location's quest list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using App;
using UnityEngine;

/// <summary>エリア画面</summary>
public partial class UI_Area : UIController {

	/// <summary>新クエスト表示するか</summary>
	private void UpdateDispNewStatus(Place place)
	{
		// The badge is disabled for six values (location, event select, friend, four star, deck
		// and default(Place)) and enabled for every other place, so an unlisted new Place value
		// turns the badge on.
		if (place == Place.Location || place == Place.EventSelect || place == Place.Friend || place == Place.FourStar || place == Place.Deck || place == default(Place))
		{
			Singleton<GlobalDataManager>.I.IsEnableDispNewOnQuestButton = false;
		}
		else
		{
			Singleton<GlobalDataManager>.I.IsEnableDispNewOnQuestButton = true;
		}
		// The flag is assigned before SetIsDispNewOnQuestButton runs, so that call sees the value
		// chosen above; the footer quest button is then told to drop its new mark.
		Singleton<GlobalDataManager>.I.SetIsDispNewOnQuestButton();
		Singleton<OutGameManager>.I.Menu.InactiveBottomButtonNew(UI_FooterMenu.FooterMainCategory.QUEST);
	}

	/// <summary>
	/// OnDestroy時のIsEnableDispNewOnQuestButtonを戻す
	/// </summary>
	private void SetupDispNewStatusOnDestroy()
	{
		// Each manager is checked separately with IsValid, so either half still runs when the
		// other singleton is gone. The flag is forced back to true whatever place was last shown,
		// undoing a false set by UpdateDispNewStatus.
		if (Singleton<GlobalDataManager>.IsValid())
		{
			Singleton<GlobalDataManager>.I.IsEnableDispNewOnQuestButton = true;
			Singleton<GlobalDataManager>.I.SetIsDispNewOnQuestButton();
		}
		if (Singleton<OutGameManager>.IsValid())
		{
			Singleton<OutGameManager>.I.Menu.InactiveBottomButtonNew(UI_FooterMenu.FooterMainCategory.QUEST);
		}
	}

	/// <summary>追加イベントボタンを破棄</summary>
	private void DestroyAdditionalEventButton()
	{
		// Entries that compare equal to null, such as buttons already destroyed by Unity, are
		// skipped, but the list is cleared in full either way.
		for (int i = 0; i < m_additionalEventButtons.Count; i++)
		{
			if (m_additionalEventButtons[i] != null)
			{
				UnityEngine.Object.Destroy(m_additionalEventButtons[i].gameObject);
			}
		}
		m_additionalEventButtons.Clear();
	}

	/// <summary>追加イベントボタンを設定する</summary>
	private void SetupAdditionalEventButton()
	{
		// Clearing first lets this be called repeatedly without stacking buttons; with no current
		// location the screen is left with zero event buttons.
		DestroyAdditionalEventButton();
		LocationModel.Param currentLocation = Singleton<GlobalDataManager>.I.m_CurrentLocation;
		if (currentLocation == null)
		{
			return;
		}
		for (int i = 0; i < currentLocation.eventButtonInfo.Count; i++)
		{
			AdditionalEventButtonInfo buttonInfo = currentLocation.eventButtonInfo[i];
			// One button is created per eventButtonInfo entry under m_PlaceLocation, and a tap
			// passes that same entry back to OnCallbackEventAreaButton.
			UI_AreaEventUIButton uI_AreaEventUIButton = UI_AreaEventUIButton.Create(m_PlaceLocation, buttonInfo, null, new Action<AdditionalEventButtonInfo>(OnCallbackEventAreaButton));
			uI_AreaEventUIButton.SetDepth(UI_AreaEventUIButton.LocationDepth, false);
			m_additionalEventButtons.Add(uI_AreaEventUIButton);
		}
	}

	/// <summary>マップ演出終了時の処理</summary>
	private void OnCompleteToMapSequence()
	{
		// Quest list items are destroyed and the list emptied so no references to destroyed
		// objects remain. After that the location prefab, event location list, deck model and deck
		// background are removed.
		ForceRefresh();
		foreach (UI_QuestListItem current in m_LocationInfo.m_QuestListItems)
		{
			UnityEngine.Object.Destroy(current.gameObject);
		}
		m_LocationInfo.m_QuestListItems.Clear();
		CleanUpLocationPrefab();
		ClearEventLocationList();
		m_DeckInfo.HideMonsterModel();
		m_DeckInfo.DestroyDeckBG();
		if (m_MapInfo.m_EventBanner != null)
		{
			m_MapInfo.m_EventBanner.SetEnable(false);
		}
		// Both coroutines start in the same frame; the GC one is not awaited before the map
		// sequence begins.
		StartCoroutine(Util.GCCollectAsync());
		StartCoroutine(OnCompleteToMapSequenceCoroutines());
	}

	/// <summary>街カメラの向きをセットする（初回のみ実行）</summary>
	private void SetTownAreaCameraLookPosition()
	{
		// The field is set true after the first run, so every later call returns here and the
		// camera direction is set at most once per instance.
		if (m_isFirstSetTownCamera)
		{
			return;
		}
		m_isFirstSetTownCamera = true;
		AreaTownTypeCamera component = m_MapInfo.m_3DCamera.GetComponent<AreaTownTypeCamera>();
		if (component != null)
		{
			Vector3 changeFirstSetTownCameraPos = Singleton<GlobalDataManager>.I.changeFirstSetTownCameraPos;
			// A nonzero stored position wins and is reset to zero so it applies only once.
			// Vector3.zero means "no request", so a stored target at exactly the origin falls
			// through to the new-location branch.
			if (changeFirstSetTownCameraPos != Vector3.zero)
			{
				component.SetLookPosition(changeFirstSetTownCameraPos);
				Singleton<GlobalDataManager>.I.changeFirstSetTownCameraPos = Vector3.zero;
			}
			else
			{
				// Otherwise the camera looks at the NPC object registered for the location
				// SearchNewLocationModel returns. If that search gives null or the id is not in
				// m_locationNpcs, the camera is left as it was.
				LocationModel.Param param = SearchNewLocationModel();
				if (param != null)
				{
					UI_AreaObject uI_AreaObject = null;
					if (m_locationNpcs.TryGetValue(param.locationId, out uI_AreaObject))
					{
						Transform cameraTransform = uI_AreaObject.GetCameraTransform();
						component.SetLookPosition(cameraTransform.position);
					}
				}
			}
		}
	}

	/// <summary>ランダムドロップの報酬を表示する</summary>
	private void ShowRandomDropRewards(System.Action onComplete)
	{
		// With no random drop data the callback runs synchronously; otherwise the coroutine runs
		// it after every accessory has been handled.
		if (!Singleton<GlobalDataManager>.I.IsRandomDropRewardsDataExist())
		{
			if (onComplete != null)
			{
				onComplete();
			}
		}
		else
		{
			StartCoroutine(ShowRandomDropRewardsCoroutines(onComplete));
		}
	}

	/// <summary>強化武器選択画面を表示する</summary>
	private void ShowSelectWeaponEnhanceDialog(System.Action onComplete)
	{
		// When there is no weapon enhance data, onComplete is invoked right away and no dialog is
		// built.
		if (!Singleton<GlobalDataManager>.I.IsWeaponEnhanceDataExist())
		{
			Util.SafeInvoke(onComplete);
			return;
		}
		ShowSelectWeaponEnhanceDialogCoroutines(onComplete);
	}

	/// <summary>QRコード読み取りダイアログを表示する</summary>
	private void ShowQRCodeReadDialog(System.Action onComplete)
	{
		// showDlg opens an OK dialog with the stored message and clears the message when it
		// closes, so the same text is not shown twice, then completes.
		Action showDlg = delegate
		{
			if (!string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.qrcodeReadMessage))
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<GlobalDataManager>.I.qrcodeReadMessage, delegate(Dialog.Result s)
				{
					Singleton<GlobalDataManager>.I.qrcodeReadMessage = string.Empty;
					if (onComplete != null)
					{
						onComplete();
					}
				}, false);
			}
			else
			{
				onComplete();
			}
		};
		// During the tutorial the whole step is skipped. Otherwise a reward request is made only
		// when no message is pending and the app arguments hold a non-empty value under the QR
		// key; RequestQRCodeReward is handed showDlg as its callback.
		if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial())
		{
			if (string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.qrcodeReadMessage) && Singleton<GlobalDataManager>.I.m_AppArgKeys.ContainsKey(GlobalDataManager.APPARGKEY_QRCORE) && !string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_AppArgKeys[GlobalDataManager.APPARGKEY_QRCORE]))
			{
				ReadQRCordModel readQRCordModel = new ReadQRCordModel();
				readQRCordModel.RequestQRCodeReward(showDlg);
			}
			else
			{
				showDlg();
			}
		}
		else
		{
			onComplete();
		}
	}

	/// <summary>ビンゴのミッション報酬を表示する</summary>
	private void ShowBingoMisstionRewards(System.Action onComplete) {
		// The bingo info is read and then cleared before playback, so it is consumed once.
		if (!Singleton<GlobalDataManager>.I.HasBingoInfo()) {
			Util.SafeInvoke(onComplete);
		} else {
			List<BingoInfoModel.SheetInfo> resultInfos = Singleton<GlobalDataManager>.I.GetBingoInfo();
			Singleton<GlobalDataManager>.I.ClearBingoInfo();
			CloseDailyBonusObstacle();
			SetOverAll(false);
			// The overall UI and daily bonus obstacle are hidden while the result plays. They are
			// restored only if this component still exists when the result ends, but onComplete is
			// invoked in both cases.
			UI_BingoUtil.PlayResult(resultInfos, Singleton<UIManager>.I.SystemGUIParent.transform, delegate(GameObject go) {
				Destroy(go);
				if (this != null) {
					SetOverAll(true);
					OpenDailyBonusObstacle();
				}
				Util.SafeInvoke(onComplete);
			});
		}
	}

	/// <summary>
	/// recovery is true only for the first accessory. Each selection window is awaited through
	/// yield return StartCoroutine before the next opens, so with three accessories the windows
	/// open in order with recovery true, false, false.
	/// </summary>
	private IEnumerator ShowRandomDropRewardsCoroutines(System.Action onComplete) {
		bool recovery = true;
		CloseDailyBonusObstacle();
		foreach (QuestCompleteModel.Param.RandomDropRewards.RandomDropAccessories accessory in Singleton<GlobalDataManager>.I.randomDropRewards.accessory) {
			yield return StartCoroutine(UI_SelectRandomAccessory.Open(accessory, this, Singleton<UIManager>.I.SystemGUIParent.transform, delegate (UserStatusModel.Param userStatus) {
			}, recovery, true));
			recovery = false;
		}
		// Clearing after the loop means ShowRandomDropRewards finds no data on its next call.
		Singleton<GlobalDataManager>.I.ClearRandomDropRewardsData();
		OpenDailyBonusObstacle();
		if (Singleton<OutGameManager>.IsValid()) {
			Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
		}
		if (onComplete != null) {
			onComplete();
		}
	}

	/// <summary>
	/// Despite its name this is not a coroutine; it returns right after starting the asynchronous
	/// load. It exits early, completing immediately, when the player's stockWeapons holds no weapon
	/// with the data's uwId.
	/// </summary>
	private void ShowSelectWeaponEnhanceDialogCoroutines(System.Action onComplete) {
		QuestCompleteModel.Param.WeaponEnhance weaponEnhanceData = Singleton<GlobalDataManager>.I.weaponEnhanceData;

		// 武器を所持して無かったら抜けます.
		if (!(Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Exists((findWeapon) => findWeapon.uwId == weaponEnhanceData.uwId))) {
			Util.SafeInvoke(onComplete);
			return;
		}

		CloseDailyBonusObstacle();
		var prefabPath = "UI/Prefabs/UI_SelectWeaponEnhanceDialog";
		var prefab = (GameObject)Resources.Load(prefabPath);
		var instance = (GameObject)UnityEngine.Object.Instantiate(prefab);
		UI_SelectWeaponEnhanceDialog m_weaponEnhanceDialog = instance.GetComponent<UI_SelectWeaponEnhanceDialog>();
		// The dialog is initialised and kept inactive while the asset paths it reports for this
		// data are loaded.
		m_weaponEnhanceDialog.Init(weaponEnhanceData);
		m_weaponEnhanceDialog.gameObject.SetActive(false);
		
		// 動的ロード
		List<string> loadFiles = m_weaponEnhanceDialog.GetAssetPathList(weaponEnhanceData);
		Singleton<ResourceManager>.I.LoadAsyncRequest(loadFiles, m_weaponEnhanceDialog, delegate(AssetsModel retAssets) {
			// Once assets arrive the dialog is reparented under the system GUI parent and its
			// local position and scale are reset before it is shown.
			m_weaponEnhanceDialog.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
			m_weaponEnhanceDialog.transform.localPosition = Vector3.zero;
			m_weaponEnhanceDialog.transform.localScale = Vector3.one;
			m_weaponEnhanceDialog.SetCameraActive(false);
			m_weaponEnhanceDialog.bg.SetActive(true);

			Vector3 weaponOriginalPos = m_weaponEnhanceDialog.m_weaponRotateObject.transform.position;
			// The rotate object is pushed 200 units back along its local z axis before the dialog
			// opens.
			m_weaponEnhanceDialog.m_weaponRotateObject.transform.localPosition -= new Vector3(0,0,200.0f);

			// On close the enhance data is nulled so it is consumed, the obstacle is restored,
			// onComplete runs, and the dialog object is destroyed.
			m_weaponEnhanceDialog.Open(retAssets, SYSTEM_GUI_LAYER_NAME, false, delegate {
				Singleton<GlobalDataManager>.I.weaponEnhanceData = null;
				OpenDailyBonusObstacle();
				Util.SafeInvoke(onComplete);
				GameObject.Destroy(m_weaponEnhanceDialog.gameObject);
				m_weaponEnhanceDialog = null;
			});
		}, true, false, true);
	}

	/// <summary>
	/// The order of the steps below is the order the player sees them. isDone is reset before each
	/// step, and the loop yields one frame at a time until that step calls onComplete. A step that
	/// never calls back stalls everything after it.
	/// </summary>
	private IEnumerator OnCompleteToMapSequenceCoroutines() {
		bool isDone = false;
		Action onComplete = delegate {
			isDone = true;
		};
		// The chain does not start until the location warp effect flag clears.
		while (Singleton<GlobalDataManager>.I.IsDuringLocationWarpEffect) {
			yield return null;
		}
		OccurChapterTitle(onComplete);
		while (!isDone) {
			yield return null;
		}
		isDone = false;
		ShowDailyBobus(onComplete);
		while (!isDone) {
			yield return null;
		}
		isDone = false;
		ShowLoginEvent(false, onComplete);
		while (!isDone) {
			yield return null;
		}
		isDone = false;
		ShowRandomDropRewards(onComplete);
		while (!isDone) {
			yield return null;
		}
		isDone = false;
		ShowSelectWeaponEnhanceDialog(onComplete);
		while (!isDone) {
			yield return null;
		}
		isDone = false;
		ShowQRCodeReadDialog(onComplete);
		while (!isDone) {
			yield return null;
		}
		isDone = false;
		ShowBingoMisstionRewards(onComplete);
		while (!isDone) {
			yield return null;
		}
		isDone = false;
		MutualFollow(onComplete);
		while (!isDone) {
			yield return null;
		}
		isDone = false;
		ShowRecommendGraphicsSetting(onComplete);
		while (!isDone) {
			yield return null;
		}
		isDone = false;
		ShowOpenNightmareMode(onComplete);
		while (!isDone) {
			yield return null;
		}
		isDone = false;
		ShowAreaTalkEvent(onComplete);
		while (!isDone) {
			yield return null;
		}
		isDone = false;
		ShowScreenEffectProcess(onComplete);
		while (!isDone) {
			yield return null;
		}
		isDone = false;
		MapInAnimationFirst(onComplete);
		while (!isDone) {
			yield return null;
		}
		isDone = false;
		OpenAreaEventUIButton(onComplete);
		while (!isDone) {
			yield return null;
		}
		isDone = false;
		ShowComicGuidanceDialog(onComplete);
		while (!isDone) {
			yield return null;
		}
		isDone = false;
		ShowNotification(onComplete);
		while (!isDone) {
			yield return null;
		}
		isDone = false;
		NotificationAreaHelp(onComplete);
		while (!isDone) {
			yield return null;
		}
		isDone = false;
		ShowRecommendUpdateVersion(onComplete);
		while (!isDone) {
			yield return null;
		}
		isDone = false;
		ShowRecommendAdvancedRegister(onComplete);
		while (!isDone) {
			yield return null;
		}
		isDone = false;
		AreaLocationSpawnStart(onComplete);
		while (!isDone) {
			yield return null;
		}
		isDone = false;
		ShowModelPositionEvent(onComplete);
		while (!isDone) {
			yield return null;
		}
		isDone = false;
		OpenSeriesEventMenuEntryButton(onComplete);
		while (!isDone) {
			yield return null;
		}
		isDone = false;
		ShowShiratamaStartUp(onComplete);
		while (!isDone) {
			yield return null;
		}
		isDone = false;
		ShowShiratamaLevelUp(onComplete);
		while (!isDone) {
			yield return null;
		}
		// A pending daily mission category (greater than 0) outside the tutorial is copied to
		// lastMissionCategory and reset to 0. The town mission window then opens, and
		// OnCompleteChangePlacePreprocess is deferred until it closes; otherwise that method is
		// called at once.
		if (Singleton<GlobalDataManager>.I.isDailyMissionNew > 0 && !Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial()) {
			Singleton<GlobalDataManager>.I.lastMissionCategory = Singleton<GlobalDataManager>.I.isDailyMissionNew;
			Singleton<GlobalDataManager>.I.isDailyMissionNew = 0;
			Singleton<OutGameManager>.I.Menu.OpenTownMission(delegate {
				OnCompleteChangePlacePreprocess();
			});
		} else {
			OnCompleteChangePlacePreprocess();
		}
		// This runs right after the branch above, without waiting for the mission window to close.
		m_MapInfo.m_FunctionContainer_TW.gameObject.SetActive(true);
	}

	/// <summary>
	/// update chooses between the reset-list URL and the get-list URL, and the request carries only
	/// the current location id. On an error, Yes retries with the same arguments, while any other
	/// answer moves to the Fatal scene and onComplete is never called.
	/// </summary>
	private void RequestEventBoardQuestList(bool update, System.Action onComplete) {
		int locationId = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
		EventBoardListSendParam sendParam = new EventBoardListSendParam();
		sendParam.lid = locationId;
		string url;
		if (update) {
			url = EventBoardListModel.RESET_LIST_URL;
		} else {
			url = EventBoardListModel.GET_LIST_URL;
		}
		Singleton<NetworkManager>.I.Request<EventBoardListSendParam, EventBoardListModel>(url, sendParam, delegate(EventBoardListModel ret) {
			App.Network.Error error = ret.Error;
			if (error != App.Network.Error.None) {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel) {
					if (sel == Dialog.Result.Yes) {
						RequestEventBoardQuestList(update, onComplete);
					}
					else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			} else {
				eventBoardListModel = ret.result;

				// 該当するロケーションのクエストを一旦すべて削除します
				m_LocationInfo.m_Quests.RemoveAll((q) => q.locationId == locationId);

				// クエスト情報を更新します
				m_LocationInfo.m_Quests.AddRange(ret.result.quests.Cast<QuestModel.Param>().ToList());
				// The player's gold is overwritten with the money value in the response, and the
				// top menu is refreshed so it shows the new amount.
				Singleton<GlobalDataManager>.I.m_Player.status.gold = ret.result.userStatus.money;
				Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
				onComplete();
			}
		}, string.Empty);
	}

	/// <summary>
	/// Only board quest locations make a request; other locations finish in the first frame. When
	/// args has at least one entry, args[0] is cast to bool and selects the reset URL.
	/// </summary>
	private IEnumerator RequestServerDataCoroutine(params object[] args) {
		if (Singleton<GlobalDataManager>.I.m_CurrentLocation.IsBoardQuest) {
			bool isDone = false;
			System.Action onComplete = delegate {
				isDone = true;
			};
			bool update = false;
			if (args != null && 0 < args.Length && (bool)args[0]) {
				update = true;
			}
			RequestEventBoardQuestList(update, onComplete);
			while (!isDone) {
				yield return null;
			}
		}
	}

	/// <summary>
	/// エントランスのUIを初期化する
	/// </summary>
	private void SetupEventTowerUI()
	{
		// The previous tower UI is destroyed first so repeated setup does not leave duplicates.
		if( m_eventTower != null ) {
			UnityEngine.GameObject.Destroy( m_eventTower.gameObject );
			m_eventTower = null;
		}

		// ロケーションUIを作成
		if( Singleton<GlobalDataManager>.I.m_CurrentLocation.IsEventTower ) {
			m_eventTower = UI_Util.CreateUI<UI_EventTower>( m_PlaceLocation.transform );
			m_eventTower.Setup( this );

			// ロケーションUIに、クエストボタンを配置
			for( int i = 0, count = m_LocationInfo.m_QuestListItems.Size() ; i < count ; ++i ) {
				m_eventTower.SetQuestListItem( i, m_LocationInfo.m_QuestListItems[i] );
			}
			// ロケーション名など部品を非表示にする
			SetShowLocationName( false );
			// The location image is moved to the tower's fixed position, and the common background
			// bar is marked dirty so it redraws.
			m_LocationInfo.m_WindowImageBG.transform.localPosition = UI_EventTower.LocationImagePos;
			UI_Util.SetDirty( m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>().m_SpriteBar.gameObject );
		}
	}

	/// <summary>
	/// ボードイベント報酬のガイドを表示する
	/// </summary>
	private void SetupEventMessage( Transform _parent ) {
		// The old ticket window is destroyed before checking eventStatus, so a location without
		// event status ends with no window.
		if( this.eventMessageObject != null ) {
			GameObject.Destroy( this.eventMessageObject );
		}

		var param = Singleton<GlobalDataManager>.I.m_CurrentLocation.eventStatus;
		if (param == null)
			return;

		// The created window's GameObject is kept so the trade shop callback can update its text
		// later.
		var instance = UI_EventBoardQuestTicketWindow.Create(param, _parent, null);
		this.eventMessageObject = instance.gameObject;
	}

	/// <summary>
	/// トレードショップ開始ボタンのUIを設定する
	/// </summary>
	private void SetupTradeShopButton( Transform _parent ) {
		if( this.tradeShopButtonObject != null ) {
			GameObject.Destroy( this.tradeShopButtonObject );
		}

		var param = Singleton<GlobalDataManager>.I.m_CurrentLocation.eventTradeShop;
		if( param == null ) {
			return;
		}

		// クリック時のメソッド定義
		System.Action onTapped = delegate () {
			UI_TradeShop.ShowTradeShop(param, delegate (LocationModel.EventStatusParam updatedEventStatus) {
				// ビンゴイベントの場合は残りシート枚数の表示も更新する
				Singleton<GlobalDataManager>.I.m_CurrentLocation.eventStatus = updatedEventStatus;
				if (eventMessageObject != null) {
					var ticketWindow = eventMessageObject.GetComponent<UI_EventBoardQuestTicketWindow>();
					ticketWindow.SetText(updatedEventStatus.statusValue);
				}
			}, delegate(HelperInfo unlockNpcUser) {
				// ビンゴイベント中の交換によりアンロックされたNPCの情報を保存(メモリ上のみ)
				int lid = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
				int userId = unlockNpcUser.userInfo.id;
				Singleton<GlobalDataManager>.I.m_CurrentEvent.UnlockNpc(lid, userId);
			}, null);
		};

		// ボタンを生成
		var instance = UI_TradeShop.CreateTradeShopButton(param, _parent, onTapped);
		// The button's GameObject is kept so the next setup can destroy it.
		this.tradeShopButtonObject = instance.gameObject;
	}

	/// <summary>
	/// ロケーションにスコアアタック情報があるならスコアアタックの進捗などのUIを表示する
	/// </summary>
	private void SetupEventRecordStatusUI() {
		// すでに生成済みなら一度破棄する
		if (m_scoreAttackProgress != null) {
			UnityEngine.Object.Destroy(m_scoreAttackProgress);
			m_scoreAttackProgress = null;
		}

		// ロケーションにスコアアタック情報がないなら終わる
		if( !Singleton<GlobalDataManager>.I.m_CurrentLocation.ExistsScoreAttackProgress ) {
			return;
		}

		// サーバー値に合わせて異なるPrefabを読み込み・生成する
		string path = string.Format( "UI/Prefabs/{0}", Singleton<GlobalDataManager>.I.m_CurrentLocation.scoreAttackProgressUI.baseAsset );
		m_scoreAttackProgress = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( path ) );
		m_scoreAttackProgress.transform.SetParent( m_PlaceLocation.transform, false );
		// Progress uses a fixed position. NewsUrl uses the server-given icon position when
		// present, else a default. Any other displayType leaves the prefab's own position and runs
		// no Setup.
		switch( Singleton<GlobalDataManager>.I.m_CurrentLocation.scoreAttackProgressUI.displayType ) {
			case ProductionConstant.ScoreAttackProgressUIDisplayType.Progress:
				m_scoreAttackProgress.transform.localPosition = SCORE_ATTACK_PROGRESS_POSITION;
				UI_ScoreAttackProgress scoreAttackProgress = m_scoreAttackProgress.GetComponent<UI_ScoreAttackProgress>();
				scoreAttackProgress.Setup( Singleton<GlobalDataManager>.I.m_CurrentLocation.scoreAttackProgressUI );
				break;
			case ProductionConstant.ScoreAttackProgressUIDisplayType.NewsUrl:
				if ( Singleton<GlobalDataManager>.I.m_CurrentLocation.newsUrlIconPosition != null ) {
					float posX = Singleton<GlobalDataManager>.I.m_CurrentLocation.newsUrlIconPosition.posX;
					float posY = Singleton<GlobalDataManager>.I.m_CurrentLocation.newsUrlIconPosition.posY;
					m_scoreAttackProgress.transform.localPosition = new Vector3( posX, posY, 0.0f );
				} else {
					m_scoreAttackProgress.transform.localPosition = SCORE_ATTACK_PROGRESS_NEWS_LINK_POSITION;
				}
				UI_ScoreAttackProgressNewsLink scoreAttackLink = m_scoreAttackProgress.GetComponent<UI_ScoreAttackProgressNewsLink>();
				scoreAttackLink.Setup( Singleton<GlobalDataManager>.I.m_CurrentLocation.scoreAttackProgressUI, Singleton<GlobalDataManager>.I.m_CurrentLocation.newsUrl );
				break;
		}

		// Visibility depends on the last chosen difficulty: the per-location event difficulty in
		// event mode, otherwise the global last quest difficulty, converted and cast to int for
		// IsDisplayMode.
		int lastLocationId = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
		AreaModel.Param.Difficulty lastQuestDifficulty = 
			this.m_IsEventMode ?
			Singleton<GlobalDataManager>.I.m_CommonSaveData.GetLastSelectEventDifficulty( lastLocationId ):
			Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty;
		bool isActive = Singleton<GlobalDataManager>.I.m_CurrentLocation.scoreAttackProgressUI.IsDisplayMode( (int)UI_AreaEventDifficult.ConvertDifficulty( lastQuestDifficulty ) );
		if ( m_scoreAttackProgress != null ) {
			m_scoreAttackProgress.TrySetActive( isActive );
		}
	}

	/// <summary>
	/// ハンデ表示UI生成
	/// </summary>
	private void SetupHandicapUI()
	{
		// すでに生成済みなら一度破棄する
		if (handicapLocationUIInst != null)
		{
			// The old location bar is destroyed first; event locations and areas without
			// questLevelChangeInfo end with no bar.
			UnityEngine.Object.Destroy(handicapLocationUIInst);
			handicapLocationUIInst = null;
		}
		// スコアアタック進捗と同じUI表示なので、スコアアタック進捗が出ない場合は表示なし
		if (Singleton<GlobalDataManager>.I.m_CurrentLocation is LocationEventModel.Param)
			return;
		// The quest level change info is read from the current area's quest list.
		QuestListModel.Param questListParam = Singleton<GlobalDataManager>.I.m_CurrentArea.questList;
		QuestLevelChangeInfo questLevelInfo = questListParam.questLevelChangeInfo;
		if (questLevelInfo == null)
			return;
		// ロケーション用の生成
		handicapLocationUIInst = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(UI_HandicapBar.HandicapBarPrefPath));
		handicapLocationUIInst.transform.SetParent(m_PlaceLocation.transform, false);
		UI_HandicapBar instUIBar = handicapLocationUIInst.GetComponent<UI_HandicapBar>();
		// Both the location bar and the map button route difficulty changes to
		// HandicapBarAllRefresh, so a change in either one updates both.
		instUIBar.Init((difficulty) => { HandicapBarAllRefresh(difficulty); });
		// マップUIでの生成は、ロケーション復元前に行うと不具合起こすようなので、そちら側で呼ぶようにした…
	}
	/// <summary>
	/// ハンデ表示UI(マップ画面右上)生成
	/// </summary>
	private void SetupHandicapMapButton()
	{
		// すでに生成済みなら一度破棄する
		if (handicapMapButtonUIInst != null)
		{
			UnityEngine.Object.Destroy(handicapMapButtonUIInst);
			handicapMapButtonUIInst = null;
		}
		QuestListModel.Param questListParam = Singleton<GlobalDataManager>.I.m_CurrentArea.questList;
		QuestLevelChangeInfo questLevelInfo = questListParam.questLevelChangeInfo;
		if (questLevelInfo == null)
			return;
		// マップ右上ボタン用の生成
		handicapMapButtonUIInst = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(UI_HandicapBar.HandicapMapButtonPath));
		handicapMapButtonUIInst.transform.SetParent(m_MapInfo.m_ButtonsTopLeftAnchor, false);
		// The local position is recorded after parenting to the top-left anchor, so it is relative
		// to that anchor.
		handicapMapButtonUIBasePos = handicapMapButtonUIInst.transform.localPosition;
		UI_HandicapBar instUIBar = handicapMapButtonUIInst.GetComponent<UI_HandicapBar>();
		instUIBar.Init((difficulty) => { HandicapBarAllRefresh(difficulty); });
	}
	/// <summary>
	/// ハンデ表示UIの難易度切替え時の全表示リフレッシュ
	/// </summary>
	private void HandicapBarAllRefresh(UI_HandicapSelectWnd.Difficulty difficulty)
	{
		// Each instance is checked separately because either bar may be absent, for example at an
		// event location where only the map button exists.
		if (handicapLocationUIInst != null)
		{
			handicapLocationUIInst.GetComponent<UI_HandicapBar>().ChangeShowData(difficulty);
		}
		if (handicapMapButtonUIInst != null)
		{
			handicapMapButtonUIInst.GetComponent<UI_HandicapBar>().ChangeShowData(difficulty);
		}
	}
}
