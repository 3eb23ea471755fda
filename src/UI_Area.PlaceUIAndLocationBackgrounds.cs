/*
 * Part of the area screen controller that builds and tears down the pieces of the map,
 * event-select and location views. It switches which place roots are active, adds or removes
 * optional overlays (event board quest board and ticket window, passive item button, share-house
 * points, progress and situation views), and slides location buttons with iTween. Location
 * backgrounds are loaded asynchronously. SetCurrentLocationAsset or SetLocationEventBgImage
 * gathers asset paths, partly through GetCurrentLocationOtherAssetPaths, and hands the loaded
 * results to FinishCurrentLocationSetting, which looks assets up by those same paths. Most methods
 * read the current location from the GlobalDataManager singleton and share the m_LocationInfo,
 * m_MapInfo and m_CurrentPlace state.
 */
#define EVENTCAM
#define BUTTON_SEPARATE
#define USE_LOCO4_A
#define USE_LOCO5_A
#define EVENT_SMASHATTACK_2018
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

/// <summary>
///  UIコントローラーの継承クラス
///  エリア画面に関する制御
/// </summary>
public partial class UI_Area : UIController
{
	//<< イベントボードクエスト
	#region
	/// <summary>
	/// イベントボードクエストのロケーション設定をする.
	/// </summary>
	private void SetupEventBoardQuestObjects()
	{
		// Both lookups stay null when the detail button is missing, and each later use is guarded,
		// so the sprite and crown changes are then skipped.
		UISprite boardDetailLocationButtonObject = null;
		Transform boardDetailLocationButtonCrown = null;
		if( m_LocationInfo.m_BtnDetail != null ) {
			boardDetailLocationButtonObject =
					m_LocationInfo.m_BtnDetail.GetComponent<UISprite>();
			boardDetailLocationButtonCrown =
				m_LocationInfo.m_BtnDetail.transform.FindChild( "Sprite (icn_view_crown)" );
		}

		// Board quests get the shifted window, the crown sprite and the created objects. Any other
		// location restores the saved defaults and destroys those objects, so calling this again
		// after a location change reverts the layout.
		if( Singleton<GlobalDataManager>.I.m_CurrentLocation.IsBoardQuest ) {
			// イベントボードクエスト
			m_LocationInfo.m_WindowImageBG.transform.localPosition = new Vector3( 0.0f, 30.0f, 0.0f );
			
			if( boardDetailLocationButtonObject != null ) {
				boardDetailLocationButtonObject.spriteName = "btn_crown";
			}
			if( boardDetailLocationButtonCrown != null ) {
				boardDetailLocationButtonCrown.gameObject.SetActive( false );
			}

			// Creation happens only while the field is null, so repeated calls reuse the existing
			// button instead of stacking copies.
			if( m_LocationInfo.m_BtnUpdate == null ) {
				// ボードクエスト更新ボタンを生成.
				string boardName = eventBoardListModel.boardName;
				// The prefab name ends with the board name, so each board type loads its own
				// button variant from Resources.
				m_LocationInfo.m_BtnUpdate =
						( GameObject )Instantiate(
								Resources.Load(
									"UI/Prefabs/Area/EventBoardQuest/" +
									"UI_EventBoardQuestListUpdateButton" + boardName
								)
						);
				// Parenting it beside the detail button places it in the same panel; the local
				// position below is relative to that parent.
				m_LocationInfo.m_BtnUpdate.transform.parent =
						m_LocationInfo.m_BtnDetail.transform.parent;
				m_LocationInfo.m_BtnUpdate.transform.localPosition = new Vector3( 0.0f, -260.0f, 0.0f );
				m_LocationInfo.m_BtnUpdate.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
				// Click messages from the button's child are routed to this controller's
				// GameObject.
				m_LocationInfo.m_BtnUpdate.GetComponentInChildren<UIButtonMessage>().target = this.gameObject;
				// The created position (y -260) is recorded so other code can restore or offset
				// the button from it.
				m_LocationInfo.m_BtnUpdatePos = m_LocationInfo.m_BtnUpdate.transform.localPosition;
			}
			// Like the update button, the board is created only once and is kept until a non-board
			// location destroys it.
			if( eventBoardQuestBoardObject == null ) {
				// ボードクエスト掲示板を生成.
				string boardName = eventBoardListModel.boardName;
				eventBoardQuestBoardObject =
						( GameObject )Instantiate(
								Resources.Load(
									"UI/Prefabs/Area/EventBoardQuest/" +
									"UI_EventBoardQuestBoard" + boardName
								)
						);
				eventBoardQuestBoardObject.transform.parent = m_PlaceLocation.transform;
				eventBoardQuestBoardObject.transform.localPosition = new Vector3( 0.0f, -160.0f, 0.0f );
				eventBoardQuestBoardObject.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
				UI_EventBoardQuestBoard eventBoardQuestBoard =
						eventBoardQuestBoardObject.GetComponent<UI_EventBoardQuestBoard>();
				if( eventBoardQuestBoard != null ) {
					// The user's board rank is cast straight to the board's Level enum, so the
					// rank value must match an enum member.
					eventBoardQuestBoard.SetLevel(
							( UI_EventBoardQuestBoard.Level )eventBoardListModel.userEventBoardRank
					);
				}
			}
		}
		else {
			// 通常クエスト
			m_LocationInfo.m_WindowImageBG.transform.localPosition = locationWindowImageBGPosition;
			
			if( boardDetailLocationButtonObject != null ) {
				boardDetailLocationButtonObject.spriteName = locationBtnDetailSpriteName;
			}
			if( boardDetailLocationButtonCrown != null ) {
				boardDetailLocationButtonCrown.gameObject.SetActive( true );
			}

			// 更新、掲示板のオブジェクトを破棄.
			if( m_LocationInfo.m_BtnUpdate != null ) {
				Destroy( m_LocationInfo.m_BtnUpdate );
				// The field is cleared after Destroy so the null check above creates a new button
				// the next time a board quest is shown.
				m_LocationInfo.m_BtnUpdate = null;
			}
			if( eventBoardQuestBoardObject != null ) {
				Destroy( eventBoardQuestBoardObject );
				eventBoardQuestBoardObject = null;
			}
		}

		// The ticket window follows its own flag and is independent of IsBoardQuest, so it can
		// appear for non-board locations too.
		if( Singleton<GlobalDataManager>.I.m_CurrentLocation.IsUseEventBoardTicket ) {
			// イベント掲示板QPチケットUI
			if( eventBoardQuestTicketWindowObject == null ) {
				eventBoardQuestTicketWindowObject =
						( GameObject )Instantiate(
								Resources.Load(
									"UI/Prefabs/Area/EventBoardQuest/" +
									"UI_EventBoardQuestTicketWindow"
								)
						);
				eventBoardQuestTicketWindowObject.transform.parent = m_PlaceLocation.transform;
				eventBoardQuestTicketWindowObject.transform.localPosition = new Vector3( -220.0f, 400.0f, 0.0f );
				eventBoardQuestTicketWindowObject.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
				UI_EventBoardQuestTicketWindow eventBoardQuestTicketWindow =
						eventBoardQuestTicketWindowObject.GetComponent<UI_EventBoardQuestTicketWindow>();
				if( eventBoardQuestTicketWindow != null ) {
					// The ticket count is assigned only when the window is created; it is not
					// refreshed while the window exists.
					eventBoardQuestTicketWindow.Value =
						Singleton<GlobalDataManager>.I.m_CurrentLocation.userEventBoardTicket;
				}
			}
		}
		else {
			// UI非表示.
			if( eventBoardQuestTicketWindowObject != null ) {
				Destroy( eventBoardQuestTicketWindowObject );
				eventBoardQuestTicketWindowObject = null;
			}
		}
	}
	#endregion
	//>> イベントボードクエスト


	private void MoveMissionButtonPosition()
	{
		// Without a mission button there is nothing to move.
		if( m_LocationInfo.m_BtnMission == null ){
			return;
		}
		
		var item = Singleton<GlobalDataManager>.I.m_CurrentLocation.passiveItemInfo;
		var pos = m_LocationInfo.m_BtnMission.transform.localPosition;
		
		// When the location has a passive item the mission button sits at y 210, otherwise at y
		// 170; x and z are kept as they were.
		if( !item.IsEmpty() ){
			m_LocationInfo.m_BtnMission.transform.localPosition = new Vector3(
				pos.x , 210 , pos.z
			);
		} else {
			m_LocationInfo.m_BtnMission.transform.localPosition = new Vector3(
				pos.x , 170 , pos.z
			);
		}
	}
	
	/// <summary>
	/// Rebuilds the passive item button from scratch: any previous button is destroyed first, and
	/// nothing is created when the location has no passive item.
	/// </summary>
	private void SetupPassiveItemUI()
	{
		// Destroying first keeps repeated setup calls from leaving several buttons under the event
		// UI root.
		if( passiveSkillSelectButtonObject != null ){
			Destroy( passiveSkillSelectButtonObject );
			passiveSkillSelectButtonObject = null;
		}
			
		if( Singleton<GlobalDataManager>.I.m_CurrentLocation.passiveItemInfo.IsEmpty() ){
			return;
		}
		
		var _param = Singleton<GlobalDataManager>.I.m_CurrentLocation.passiveItemInfo;
		
		// The button is placed at local (443, -12) under the location's event UI root.
		var button = UI_PassiveItemListLocationButton.Create(
			_param ,
			m_LocationInfo.m_EventUIRoot ,
			new Vector2( 443 , -12 )
		);
		
		// The click handler captures _param and button, so the list dialog always edits the same
		// passive item info this button was built from.
		button.SetClickEvent( () => {
			UI_PassiveItemList.Show( _param , ( list ) => {
				// The list returned by the dialog replaces the stored item list, which also makes
				// the new selection visible to GetPassiveItemUIPath and later setups.
				Singleton<GlobalDataManager>.I.m_CurrentLocation.passiveItemInfo.itemList = list;
				LocationModel.PassiveItemModel selected_item = null;
				
				// Only the first selected item is taken. If none is selected, selected_item stays
				// null and the button is updated with null.
				foreach( var it in list ){
					if( it.IsSelected() ){
						selected_item = it;
						break;
					}
				}
				
				button.UpdateView( selected_item );
			});
		});
		
		if( button != null ){
			// The GameObject is kept so the next SetupPassiveItemUI call can destroy it.
			passiveSkillSelectButtonObject = button.gameObject;
		} else {
			return;
		}
	}
	
	#region 動的なUIパーツの制御
	#region プレイヤーのフレンド画面の有効無効設定
	/// <summary>
	/// HOME画面のフレンド関連のボタンの制御.
	/// </summary>
	/// <param name="enable">False: ボタンを無効にする / True: ボタンを有効にする</param>
	void ChangeUIEnable(bool enable)
	{
		// Top and bottom menus are opened or closed as a pair, and the map buttons follow the same
		// flag.
		if (enable)
		{
			Singleton<OutGameManager>.I.Menu.OpenTopMenu();
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		}
		else
		{
			Singleton<OutGameManager>.I.Menu.CloseTopMenu();
			Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		}
		m_MapInfo.m_Buttons.gameObject.SetActive(enable);
	}
	#endregion

	/// <summary>
	/// クエストロケーション遷移時のUpdate
	/// </summary>
	/// <param name="place">移動した先の場所</param>
	private void UpdateQuestLocationBtn(Place place)
	{
		// Everything below runs only for maps configured to move location buttons sideways;
		// otherwise the method does nothing.
		if (m_MapInfo.IsHideQuestOnLocationBtnX)
		{
			bool isClose = false;
			float targetPosition = 0f;
			// The area menu's view state decides whether the menu is closed and which edge the
			// buttons slide to.
			UI_AreaMenu.ViewState viewState = m_MapInfo.m_AreaMenu.GetViewState;
			// イベントアイコンタップ時×ボタン非表示
			if (place == Place.Location && m_CurrentPlace == Place.Map)
			{
				// Going from the map into a location slides the buttons to the end position and
				// closes the menu, whether it was showing or hidden. With any other view state,
				// isClose stays false and the buttons slide to x 0.
				if (viewState == UI_AreaMenu.ViewState.Show || viewState == UI_AreaMenu.ViewState.ShowMove)
				{
					// 表示⇒×非表示
					isClose = true;
					targetPosition = m_MapInfo.HideQuestOnLocationBtnXEnd;
				}
				else if (viewState == UI_AreaMenu.ViewState.Hide || viewState == UI_AreaMenu.ViewState.HideMove)
				{
					// Hide⇒×非表示
					isClose = true;
					targetPosition = m_MapInfo.HideQuestOnLocationBtnXEnd;
				}
			}
			// ×ボタン、またはクエストボタン教示時×非表示
			else if (m_CurrentPlace == Place.Map && place == Place.Map)
			{
				// Staying on the map only closes the menu when it is showing; a hidden menu keeps
				// the buttons at the start position, and any other state leaves everything
				// unchanged.
				if (viewState == UI_AreaMenu.ViewState.Show || viewState == UI_AreaMenu.ViewState.ShowMove)
				{
					// 表示⇒Hide時○か×
					isClose = true;
					targetPosition = m_MapInfo.HideQuestOnLocationBtnXEnd;
				}
				else if (viewState == UI_AreaMenu.ViewState.Hide || viewState == UI_AreaMenu.ViewState.HideMove)
				{
					// Hideのままだった場合移動なし
					targetPosition = m_MapInfo.HideQuestOnLocationBtnXStart;
				}
				else
				{
					return;
				}
			}
			// ×ボタン表示時×表示
			else if(place == Place.Map)
			{
				// Arriving at the map from another place always slides the buttons back to the
				// start position without closing the menu.
				if (viewState == UI_AreaMenu.ViewState.Show || viewState == UI_AreaMenu.ViewState.ShowMove)
				{
					targetPosition = m_MapInfo.HideQuestOnLocationBtnXStart;
				}
				else if (viewState == UI_AreaMenu.ViewState.Hide || viewState == UI_AreaMenu.ViewState.HideMove)
				{
					// 表示⇒×表示
					targetPosition = m_MapInfo.HideQuestOnLocationBtnXStart;
				}
				else
				{
					return;
				}
			}
			else
			{
				return;
			}
			if (isClose)
			{
				// The first Hide uses a 0.5 second duration; a second, shorter Hide follows in the
				// tween's completion callback.
				m_MapInfo.m_AreaMenu.Hide(0.5f);
			}

			foreach (UI_AreaLocation loc in m_AreaLocations)
			{
				// Each button ignores taps while it is moving and is re-enabled in its own
				// completion callback.
				loc.SetButtonReactionEnable(false);
				// iTween.Init prepares the object for the MoveTo that follows.
				iTween.Init(loc.gameObject);
				// A per-iteration copy gives each completion callback its own location rather than
				// a variable shared across iterations.
				UI_AreaLocation temp = loc;
				iTween.MoveTo(loc.gameObject, iTween.Hash(
					"position", new Vector3(targetPosition, 0f, 0f),
					"islocal", true,
					"time", m_MapInfo.HideQuestOnLocationBtnXTime,
					"easetype", iTween.EaseType.linear,
					"oncomplete", (Action)(() =>
					{
						if (temp != null)
						{
							temp.SetButtonReactionEnable(true);
						}
						// isClose is one captured variable shared by every location's callback, so
						// only the first tween to finish calls Hide(0.1f) and resets it; the
						// others skip the block.
						if (isClose)
						{
							// MenuのアニメーションのEaseOutQuintと時間を合わせると、
							// 時々ロケーションボタンがマップの方に移動してしまうため少し早くしておく
							m_MapInfo.m_AreaMenu.Hide(0.1f);
							isClose = false;
						}
					})
				));
			}
		}
	}

	/// <summary>
	/// Place defaults to None, and with None UpdateQuestLocationBtn reaches its final return, so
	/// only the hiding steps below run.
	/// </summary>
	private void HidePlaceMapUI(Place place = Place.None)
	{
		// Buttons are slid before the menu is hidden, so UpdateQuestLocationBtn still reads the
		// menu's view state from before this Hide.
		UpdateQuestLocationBtn(place);

		m_MapInfo.m_AreaMenu.Hide(0.5f);
		m_MapInfo.m_AreaBalloon.gameObject.SetActive(false);
		if (m_MapInfo.m_LinkToWebList != null)
		{
			m_MapInfo.m_LinkToWebList.Hide();
		}
		if (m_AreaEventUIList != null)
		{
			m_AreaEventUIList.HideButton();
		}
		if (m_eventStatus != null)
		{
			m_eventStatus.Show(false);
		}
		if (difficultButton != null)
		{
			// Each mode button cancels its pending out-game change before being deactivated. Every
			// optional control is null-checked because not every area creates it.
			difficultButton.CancelChangeOutGame();
			difficultButton.gameObject.SetActive(false);
		}
		if (difficultBundleButton != null )
		{
			difficultBundleButton.CancelChangeOutGame();
			difficultBundleButton.gameObject.SetActive(false);
		}
		if( areaChangeButton != null ) {
			areaChangeButton.CancelChangeOutGame();
			areaChangeButton.gameObject.SetActive( false );
		}
		if( warpChangeButton != null ) {
			warpChangeButton.CancelChangeOutGame();
			warpChangeButton.gameObject.SetActive( false );
		}
		if(handicapMapButtonUIInst != null)
		{
			handicapMapButtonUIInst.SetActive(false);
		}
	}
	
	/// <summary>
	/// Waits for the random drop reward display to report completion before the coroutine ends.
	/// </summary>
	private IEnumerator OnCompleteToEventSelectCoroutine()
	{
		bool isDone = false;
		// The callback only raises isDone, and the loop below polls it once per frame.
		var onComplete = new System.Action( () => { isDone = true; });
		
		// ランダムドロップ
		isDone = false;
		ShowRandomDropRewards( onComplete );
		while( !isDone ){
			yield return null;
		}
	}
	
	/// <summary>
	/// Mapを表示する状態になったら、
	/// </summary>
	void OnStartToMap()
	{
		// Activates the map root and deactivates the other place roots, the common background and
		// the frontal collider.
		SetOverAll(true);
		m_CommonBG.SetActive(false);
		m_PlaceMap.SetActive(true);
		this.m_PlaceEventSelect.SetActive(false);
		this.m_PlaceLocation.SetActive(false);
		m_PlaceFriend.SetActive(false);
		m_PlaceDeck.SetActive(false);
		this.m_PlaceCoop.SetActive(false);
		m_PlaceSearchNum.SetActive(false);
		m_MapInfo.m_FrontalCollider.gameObject.SetActive(false);
		this.m_PlaceFourStar.SetActive(false);
		SetTownAreaCameraLookPosition();

		// 飛ばない場合にフラグを戻しておく
		if (m_CurrentPlace != Place.Map)
		{
			Singleton<GlobalDataManager>.I.IsDuringLocationWarpEffect = false;
		}
		if (Singleton<GlobalDataManager>.I.IsDuringLocationWarpEffect)
		{
			// 戻り演出開始
			StartLocationReturnEffect();
		}
	}
	
	/// <summary>
	/// イベントリストを描画する状態になったら、
	/// </summary>
	void OnStartToEventSelect()
	{
		// Shows the event-select root with the common background and hides the other place roots.
		SetOverAll(true);
		// ロケーションのPrefabは消しておく
		CleanUpLocationPrefab();
		ChangeEventButtonEnable(false);
		m_CommonBG.SetActive(true);
		m_PlaceEventSelect.SetActive(true);
		m_PlaceLocation.SetActive(false);
		m_PlaceFriend.SetActive(false);
		m_PlaceDeck.SetActive(false);
		this.m_PlaceCoop.SetActive(false);
		m_PlaceSearchNum.SetActive(false);
		this.m_PlaceFourStar.SetActive(false);
		// Both list panels are reset to their start before new tabs and entries are added, so a
		// previous scroll offset does not carry over.
		Util.ClearPanelScroll(m_EventSelectInfo.m_EventLocationList);
		Util.ClearPanelScroll(m_EventSelectInfo.m_EventLocationListShort);
		SetupEventLocationTabs(Singleton<GlobalDataManager>.I.m_CurrentEvent.categoryDataList);
		SetupEventLocationList();
		SetupRuneMemoryButton();
		// The location-event-list layout reuses the location window position; the plain event list
		// uses its own position and shows the rotation button.
		m_LocationInfo.m_WindowImageBG.transform.localPosition =
				m_IsLocationEventList
					? locationWindowImageBGPosition
					: m_EventSelectInfo.LocationWindowImageBGPos;
		m_EventSelectInfo.m_BtnRotation.gameObject.SetActive(!m_IsLocationEventList);
		if (m_IsLocationEventList)
		{
			// In the location-event-list layout the common background and the event banner can
			// each be hidden by map settings.
			if (m_MapInfo.IsHideLocationEventListBg)
			{
				m_CommonBG.gameObject.SetActive(false);
			}
			m_EventSelectInfo.m_AdvertiseList.gameObject.SetActive(!m_MapInfo.IsHideEventBanner);
		}
	}
	
	/// <summary>
	/// イベントリストを描画する状態になったら、
	/// </summary>
	void OnCompleteToEventSelect()
	{
		// Refreshes the view and releases the overall state that OnStartToEventSelect set.
		ForceRefresh();
		SetOverAll(false);

		// During the tutorial the rune memory button is hidden instead of being shown through its
		// menu state.
		if( !Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() ){
			m_EventSelectInfo.m_runeMemoryButton.SetMenuViewState( UI_AreaMenu.ViewState.Show );
		} else {
			m_EventSelectInfo.m_runeMemoryButton.gameObject.SetActive( false );
		}

		// Time measurement runs only when a TimeManager instance exists, which stops the timing of
		// the move from HOME to the event list.
		if (Singleton<TimeManager>.IsValid())
		{
			// HOME→イベントリスト
			Singleton<TimeManager>.I.StopMeasurement(TimeMeasurementLogModel.TypeId.EventList, null);
		}
		SetLocationEventListWindow();
	}
	
	/// <summary>
	/// Turns the event list into a location-like screen when the area's extended settings ask for
	/// it: it sets the background and then moves mission, status, trade shop and news controls
	/// under the event-select root.
	/// </summary>
	private void SetLocationEventListWindow()
	{
		if (!m_IsLocationEventList)
		{
			return;
		}
		AreaExtendData.BasicParam.LocationEventList extendLocList = m_MapInfo.LocationEventListParam;
		// A missing parameter set or a disabled location image stops the method before any of the
		// controls below are moved.
		if (extendLocList == null || !extendLocList.locationImageActive)
		{
			// 拡張ロケーション表示画像が表示しない場合は先へ進まない
			return;
		}

		// The common background is initialised and switched out of common mode before a location
		// or event image is placed on it.
		UI_CommonBG commonBgUI = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
		commonBgUI.Init();
		commonBgUI.SetCommonBGMode(false);
		// Locations with an event background load it through SetLocationEventBgImage with nothing
		// preloaded; the others go through the full location asset setup.
		if (Singleton<GlobalDataManager>.I.m_CurrentLocation.IsEventBgImage())
		{
			SetLocationEventBgImage(null);
		}
		else
		{
			SetCurrentLocationAsset();
		}

		if (extendLocList.townMissionButtonActive)
		{
			// The mission button is reparented from the location view to the event-select root and
			// then enabled.
			m_LocationInfo.m_BtnMission.transform.SetParent(m_PlaceEventSelect.transform);
			ChangeMissionButtonEnable(true);
		}
		if (extendLocList.eventStatusPointActive)
		{
			SetupEventMessage(m_PlaceEventSelect.transform);
		}
		if (extendLocList.tradeShopActive)
		{
			SetupTradeShopButton(m_PlaceEventSelect.transform);
		}
		if (extendLocList.webViewButtonActive)
		{
			SetLinkCommonBGNews(Singleton<GlobalDataManager>.I.m_CurrentLocation.newsUrl);
			SetNewsButtonImage(Singleton<GlobalDataManager>.I.m_CurrentLocation, m_PlaceEventSelect.transform);
		}
	}

	#region 背景画面に関する参照
	/// <summary>
	/// 現在選択しているロケーション(m_CurrentLocation)の背景以外のアセットをロードするパスのリストを返す
	/// </summary>
	/// <returns>The other asset paths.</returns>
    List<string> GetCurrentLocationOtherAssetPaths()
    {
        // The returned list is appended after the background path by both background loaders, and
        // FinishCurrentLocationSetting reads the loaded results by these same paths.
        List<string> paths = new List<string>();

        // クエストリストのアセット
        string bgImgPath = Singleton<GlobalDataManager>.I.m_CurrentLocation.GetQuestListBgImagePath();
        if(!string.IsNullOrEmpty(bgImgPath))
        {
            paths.Add(bgImgPath);
        }

        // 区切り線のアセット
        string separatorImgPath = Singleton<GlobalDataManager>.I.m_CurrentLocation.GetSeparatorImageAtlasPath();
        // Only the separator atlas and the talk image are checked for duplicates; the other paths
        // are added as they come.
        if(!string.IsNullOrEmpty(separatorImgPath) && !paths.Contains(separatorImgPath))
        {
            paths.Add(separatorImgPath);
        }

        string separatorPrefabPath = Singleton<GlobalDataManager>.I.m_CurrentLocation.GetSeparatorPrefabPath();
        if(!string.IsNullOrEmpty(separatorPrefabPath))
        {
            paths.Add(separatorPrefabPath);
        }

        // トーク時のロケーション画像
        string talkImgPath = Singleton<GlobalDataManager>.I.m_CurrentLocation.GetTalkItemImageAtlasPath();
        if(!string.IsNullOrEmpty(talkImgPath) && !paths.Contains(talkImgPath))
        {
            paths.Add(talkImgPath);
        }

        // タイトルロゴのデザイン(旧式アトラス)
        if(Singleton<GlobalDataManager>.I.m_CurrentLocation.IsExistDesignAtlas)
        {
            // The design atlas is added only when the location declares one, which matches the
            // same check in FinishCurrentLocationSetting.
            paths.Add(Singleton<GlobalDataManager>.I.m_CurrentLocation.GetLocationDesignAtlasPath());
        }

		// パッシブスキルItemのアセットパス
		paths.AddRange( Singleton<GlobalDataManager>.I.m_CurrentLocation.
						GetPassiveItemUIPath() );

        return paths;
    }

	/// <summary>
	/// 現在Areaに表示しているロケーションを設定する
	/// </summary>
	void SetCurrentLocationAsset()
	{
		// タブが必要なロケーションの場合
		QuestListModel.LocationGroupInfo locationGroupInfo =
				Singleton<GlobalDataManager>.I.m_CurrentArea.questList.FindLocationGroupByLocationId(
				Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId,
				QuestListModel.LocationGroupInfo.AssetUsage.LOCATION_TAB
		);
		// A location that belongs to a tab group shows the render texture, gets a tab strip and
		// hides its plain location name.
		if( locationGroupInfo != null )
		{
			m_LocationInfo.m_TextureImage.mainTexture = m_LocationInfo.m_RenderTexture;
			m_LocationInfo.m_TextureImage.shader = m_LocationInfo.m_RenderShader;
			// タブが必要なロケーションの場合はTabを設定する
			string resourcePath = locationGroupInfo.GetAssetPath();
			// Tab prefabs come from the resource manager when marked external, otherwise from
			// Resources.
			var locaTabPrefab = locationGroupInfo.IsExternalAsset
					? Singleton<ResourceManager>.I.Load( resourcePath )
					: Resources.Load( resourcePath );
			GameObject locationTabObject = (GameObject)Instantiate(locaTabPrefab);
			locationTabObject.transform.SetParent(m_LocationInfo.m_EventUIRoot, false);
			UI_LocationTab locationTab = locationTabObject.GetComponent<UI_LocationTab>();
			// The tab calls OnChangeTabLocation when another location in the group is picked.
			locationTab.Setup(
					Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId,
					locationGroupInfo,
					this.OnChangeTabLocation
			);
			m_LocationInfo.m_LocationName.SetActive(false);
		}

		// The share-house rank point reads the event money from ShareHouseStatus.
		if( Singleton<GlobalDataManager>.I.m_CurrentLocation.HasShareHouseRank )
		{
			UnityEngine.Object prefab = Resources.Load( Singleton<GlobalDataManager>.I.m_CurrentLocation.SharehouseRank.GetAssetPath() );
			GameObject locationPointObject = ( GameObject ) Instantiate( prefab );
			locationPointObject.transform.SetParent( m_LocationInfo.m_EventUIRoot, false );
			UI_ShareHouseLocationEventPoint locationPoint = locationPointObject.GetComponent<UI_ShareHouseLocationEventPoint>();
			locationPoint.Setup( Singleton<GlobalDataManager>.I.m_CurrentLocation.SharehouseRank , Singleton<GlobalDataManager>.I.ShareHouseStatus.eventMoney );
		}

		if ( Singleton<GlobalDataManager>.I.ShareHouseStatus != null )
		{
			ShareHouseStatusModel.EventCharactorModel characterModel = Singleton<GlobalDataManager>.I.ShareHouseStatus.GetCharacterData( Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId );
			// A character point is added only when the status has character data with an asset
			// name for this location.
			if ( characterModel != null && !string.IsNullOrEmpty( characterModel.assetName ) )
			{
				var path = characterModel.GetAssetPath();
				UnityEngine.Object prefab = Resources.Load( path );
				GameObject locationPointObject = ( GameObject ) Instantiate( prefab );
				locationPointObject.transform.SetParent( m_LocationInfo.m_EventUIRoot, false );
				var locationPoint = locationPointObject.GetComponent<UI_ShareHouseLocationFriendPoint2>();
				locationPoint.Setup( characterModel.locationId );
				// Setup binds the point to the character's location, and OnUpdate then refreshes
				// its display.
				locationPoint.OnUpdate();
			}
		}

		// ロケーションイベントの達成状況表示UI
		LocationAdditionalInfo additionalInfo =
					Singleton<GlobalDataManager>.I.m_CurrentLocation.additionalInfo;
		if(additionalInfo != null)
		{
			// UIを追加する.
			var assetPath = additionalInfo.GetAssetPath();
			// An additional-info entry without an asset path adds nothing; with one, the progress
			// view also hides the location name.
			if (!string.IsNullOrEmpty(assetPath))
			{
				UnityEngine.Object prefab = Singleton<ResourceManager>.I.Load( assetPath );
				GameObject progressPointObject = ( GameObject ) Instantiate( prefab );
				progressPointObject.transform.SetParent( m_LocationInfo.m_EventUIRoot , false );
				var progressPoint =
						progressPointObject.GetComponent<UI_LocationProgressTabBase>();
				progressPoint.Setup(additionalInfo);
				m_LocationInfo.m_LocationName.SetActive(false);
			}
		}

		// ロケーション状況UIの表示
		LocationSituation locSituation = 
				this.currentArea.questList.FindLocationSituationById(
				Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId
		);
			
		if( locSituation != null )
		{
			var situationView =
					( GameObject )Instantiate(
							Resources.Load( locSituation.GetPrefabPath() )
					);
			situationView.transform.SetParent(m_LocationInfo.m_EventUIRoot, false);
			// The situation prefab is reached through its ILocationSituationView interface, so any
			// prefab implementing it can be used.
			var locSituationView = situationView.GetInterface<ILocationSituationView>();
			locSituationView.Open(
					Singleton<GlobalDataManager>.I.m_CurrentLocation,
					locSituation
			);
		}

		// ロケーションのBGを表示しないタイプ
		if (HideLocationBg)
		{
			m_LocationInfo.m_LocationName.SetActive(false);
			m_LocationInfo.m_TextureImage.mainTexture = m_LocationInfo.m_RenderTexture;
			m_LocationInfo.m_TextureImage.shader = m_LocationInfo.m_RenderShader;
			m_CommonBG.SetActive(false);
			UpdateQuestList();
			return;
		}

		// ロケーションのBGを表示するタイプ
		string bgImgPath = Singleton<GlobalDataManager>.I.m_CurrentLocation.GetPrefabAssetPath();
		// The background prefab path is first in the list and is used as a key in the results when
		// the load completes.
		List<string> loadPaths = new List<string>();
		loadPaths.Add( bgImgPath );
		loadPaths.AddRange( this.GetCurrentLocationOtherAssetPaths() );
		Singleton<ResourceManager>.I.LoadAsyncRequest(
				loadPaths,
				this,
				( AssetsModel asset ) =>
		{
			// A null m_LocationInfo means the screen was left during loading; the loaded
			// background is destroyed and nothing else is built.
			if( m_LocationInfo == null )
			{
				// 背景画像の読み込み中に別画面に行った場合アセットを返して終了
				Destroy( asset.results[bgImgPath].asset );
				return;
			}

			// 背景を描画
			m_LocationInfo.LocationPrefabObject =
					( GameObject )Instantiate((UnityEngine.Object)( asset.results[bgImgPath].asset as GameObject ));
			// The background prefab is parented to the OutGameManager rather than to this UI.
			m_LocationInfo.LocationPrefabObject.transform.parent = Singleton<OutGameManager>.I.transform;
			m_LocationInfo.LocationPrefabObject.transform.localPosition = Vector3.zero;
			m_LocationInfo.LocationPrefabObject.transform.localScale = Vector3.one;

			// Each named camera found in the prefab renders into a texture shown on the location
			// image. Because each call overwrites mainTexture, a 3DBGCamera, when present,
			// supplies the final image.
			SetLocationBGTexture( "BGCamera" );
			SetLocationBGTexture( "RandomPlayerCamera" );
			SetLocationBGTexture( "3DBGCamera" );

			m_LocationInfo.m_TextureImage.shader = m_LocationInfo.m_RenderShader;

			// The location player is created only after the background is in place.
			CreateLocationPlayer( false );

			// 背景の表示が終わったあとの処理
			Util.InvokeAfterCoroutine( this , null , () =>
			{
				// The finishing step runs through Util.InvokeAfterCoroutine and receives the same
				// loaded assets.
				FinishCurrentLocationSetting( asset );
			});
		},
		true,
		false,
		true );
	}

	void SetLocationBGTexture(string cameraName)
	{
		// A missing camera child or Camera component is ignored, so prefabs may include any subset
		// of the three cameras.
		Transform cameraObj = m_LocationInfo.LocationPrefabObject.transform.FindChild(cameraName);
		if( cameraObj == null)
		{
			return;
		}
		Camera bgCamera = cameraObj.GetComponent<Camera>();
		if( bgCamera == null)
		{
			return;
		}
		RenderTexture renderTexture = null;
		if(cameraName == "3DBGCamera")
		{
			// Only the 3D background camera gets a new 845x512 texture with a 24-bit depth buffer;
			// the other cameras render into the shared render texture.
			renderTexture = new RenderTexture(845, 512, 24, RenderTextureFormat.ARGB32);
		}
		else
		{
			renderTexture = m_LocationInfo.m_RenderTexture;
		}
		// The viewport rect is read before assigning the target texture and written back
		// afterwards, so the camera keeps its configured rect.
		Rect rect = bgCamera.rect;
		bgCamera.targetTexture = renderTexture;
		bgCamera.rect = rect;
		m_LocationInfo.m_TextureImage.mainTexture = renderTexture;
	}

	void FinishCurrentLocationSetting(AssetsModel asset)
	{
		// Nothing is done unless the screen is still on Location or EventSelect when the load
		// finishes.
		if ( m_CurrentPlace == Place.Location || m_CurrentPlace == Place.EventSelect )
		{
			// ロケーションが表示されていなかったら何もしない
			string questListBgPath = Singleton<GlobalDataManager>.I.m_CurrentLocation
					.GetQuestListBgImagePath();
			// The quest list background goes onto a LocationBG object placed next to the blur
			// render target.
			if ( !string.IsNullOrEmpty( questListBgPath ) )
			{
				// Blurを表示する
				m_locationBG = (GameObject)Instantiate( Resources.Load( "UI/Prefabs/Area/LocationBG" ) );
				m_locationBG.transform.parent = m_MapInfo.m_BlurRT.gameObject.transform.parent;
				m_locationBG.transform.localScale = Vector3.one;
				m_locationBG.transform.position = Vector3.zero;

				UITexture blurTexture = m_locationBG.GetComponent<UITexture>();
				blurTexture.mainTexture = asset.results[questListBgPath].asset as Texture2D;
			}

			// ロケーション背景の区切り線が設定されている場合
			string separatorPrefabPath = Singleton<GlobalDataManager>.I.m_CurrentLocation
					.GetSeparatorPrefabPath();
			if ( !string.IsNullOrEmpty( separatorPrefabPath ) )
			{
				// 現在光っているロケーション画像を探す
				Transform locationWindowImage = m_LocationInfo.m_WindowImage.transform.FindChild( "Sprite (pl_nquest2)" );

				if(locationWindowImage != null)
				{
					// 見つかった場合は区切り線を追加する
					m_locationLine = (GameObject)Instantiate(asset.results[separatorPrefabPath].asset);
					m_locationLine.transform.parent = locationWindowImage;
					m_locationLine.transform.localScale = Vector3.one;
					// The separator's local position is set to Vector3.one, that is (1, 1, 1).
					m_locationLine.transform.localPosition = Vector3.one;
				}
			}

			// ロケーション画面のデザインを設定する.
			if (Singleton<GlobalDataManager>.I.m_CurrentLocation.IsExistDesignAtlas)
			{
				// The design atlas is read from the same results by GetLocationDesignAtlasPath, so
				// it must have been requested by GetCurrentLocationOtherAssetPaths.
				UIAtlas designAtlas =
						(asset.results[
							Singleton<GlobalDataManager>.I.m_CurrentLocation.GetLocationDesignAtlasPath()].asset as GameObject
						).GetComponent<UIAtlas>();

				// The title color and background are changed only when the location asks for it,
				// even if an atlas exists.
				if (Singleton<GlobalDataManager>.I.m_CurrentLocation.IsNeedChangeTitleBG)
				{
					// タイトル背景色, タイトル背景画像を設定する
					string hexColor =
							Singleton<GlobalDataManager>.I.m_CurrentLocation.questListTitleColor;
					string bgName = Singleton<GlobalDataManager>.I.m_CurrentLocation.questListTitleBG;
					m_LocationInfo.ChangeLocationNameDesign( designAtlas , hexColor , bgName );
				}
			}
		}
	}

	/// <summary>
	/// ロケーションイベントのロケーション背景の設定
	/// </summary>
	/// <param name="preloadedEventBg">Preloaded event bg.</param>
    void SetLocationEventBgImage(Texture preloadedEventBg)
    {
        List<string> paths = new List<string>();
        int locationId = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
        LocationEventModel.Param eventModel = null;

        // An event model is searched for only outside the location-event-list layout. First
        // expects at least one event with this location id and throws when none exists.
        if(Singleton<GlobalDataManager>.I.m_CurrentEvent != null && !m_IsLocationEventList)
        {
            eventModel = Singleton<GlobalDataManager>.I.m_CurrentEvent.events
                                                          .Where(o => o.locationId == locationId).First();
        }
        string bgImgPath = string.Empty;
        // A preloaded texture is shown right away and bgImgPath stays empty, so the background is
        // not loaded again.
        if(preloadedEventBg != null)
        {
            // 読み込み済みの背景を使う
            m_LocationInfo.LocationPrefabObject = null;
            m_LocationInfo.m_TextureImage.mainTexture = preloadedEventBg;
        }
        else
        {
            // ロケーション背景で指定されている画像を使う
            bgImgPath = Singleton<GlobalDataManager>.I.m_CurrentLocation.GetImageAssetPath();
        }
        
        // イベント背景画像のアセットパスを生成
        if(eventModel != null && eventModel.HasGroupInfo)
        {
            // グループの設定がある場合上書き
            int lastGroupId = Singleton<GlobalDataManager>.I.m_CommonSaveData.GetLastSelectEventGroupId(eventModel.locationId);
            LocationEventModel.GroupInfo groupInfo = eventModel.GetGroupInfo(eventModel.GetGroupIndex(lastGroupId));
            // A group image name overrides the path when it is set and differs; it is converted to
            // a full path with GetLocationImageAssetPath. This also applies when a preloaded
            // texture was given.
            if(!string.IsNullOrEmpty(groupInfo.bgImg) && bgImgPath != groupInfo.bgImg)
            {
                // 画像の上書き
                bgImgPath = LocationModel.Param.GetLocationImageAssetPath(groupInfo.bgImg);
            }
        }
        if(!string.IsNullOrEmpty(bgImgPath))
        {
            paths.Add(bgImgPath);
        }

        // The other assets are added in every case, so the finishing step can still find them when
        // no background is loaded.
        paths.AddRange(this.GetCurrentLocationOtherAssetPaths());
        // The load is skipped only when no path is collected at all, and
        // FinishCurrentLocationSetting then does not run.
        if(0 < paths.Count)
        {
            Singleton<ResourceManager>.I.LoadAsyncRequest(
                paths,
                this,
                (AssetsModel asset) =>
                {
                    // The loaded texture replaces the image only when a background path was
                    // requested and the location view still exists; the prefab reference is
                    // cleared because event backgrounds use a plain texture.
                    if(!string.IsNullOrEmpty(bgImgPath) &&
                       m_LocationInfo != null &&
                       m_LocationInfo.m_TextureImage != null)
                    {
                        // ロケーションPrefabはイベントの場合は使わない
                        m_LocationInfo.LocationPrefabObject = null;

                        // 背景画像をイベントUI上に展開する
                        m_LocationInfo.m_TextureImage.mainTexture = asset.results[bgImgPath].asset as Texture2D;
                    }
                    // 背景の表示が終わったあとの処理
                    Util.InvokeAfterCoroutine(this, null, () =>
					{
						// The finishing step runs even when no background image was loaded, so the
						// blur, separator and design are still applied.
						FinishCurrentLocationSetting(asset);
					});
				},
				true,
				false,
				true
			);
		}
	}
	#endregion
	#endregion

}
