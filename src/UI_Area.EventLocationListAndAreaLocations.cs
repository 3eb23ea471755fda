/*
 * Builds and refreshes the area screen's interactive parts: the event location list with its
 * category tabs and named groups, the map location icons, and the warp effects around entering and
 * leaving a location. Event list items are created once into m_EventLocationListItems and grouped
 * into m_EventLocationGroupInfoList. SetupEventLocationList then filters both into
 * m_EventLocationListShowItems for the current category, sorts them and starts resource loading.
 * Selecting a category tab changes m_CurrentLocationCategory and runs that filtering again. Map
 * icons come from one of several prefabs, and a tap opens the event quest list, plays an enter
 * effect, or calls OnLocation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/**
 * 街画面
 */
public partial class UI_Area : UIController {
	/// <summary>
	/// Runs once the place change has finished: it hides the overlay, re-enables the area menu and
	/// removes any login event UI. If a login event is waiting in another scene, it changes scene
	/// and skips everything below, including the pinch handler subscription.
	/// </summary>
	private void OnCompleteChangePlacePreprocess() {
		SetOverAll(false);
		m_MapInfo.m_AreaMenu.SetButtonEnable(true);
		DestroyLoginEventUI();
		if (Singleton<GlobalDataManager>.I.IsNeedLoginEventInOtherScene) {
			ChangeSceneForLoginEvent(Singleton<GlobalDataManager>.I.LoginEventInOtherSceneData.sceneType);
		} else {
			// At most one switch button is handled, checked in this order: multi-area event, the
			// switch-button flag, multi-warp event, then the difficulty button.
			// isShowAreaChangeButton records whether that button ended up visible.
			bool isShowAreaChangeButton = false;
			if (Singleton<GlobalDataManager>.I.m_CurrentArea.IsMultiAreaEvent) {
				if (areaChangeButton != null) {
					var firstArea = Singleton<GlobalDataManager>.I.m_CurrentArea.GetFirstArea();
					areaChangeButton.gameObject.SetActive(firstArea.hasAreaCleard);
					isShowAreaChangeButton = firstArea.hasAreaCleard;
				}
			} else if (Singleton<GlobalDataManager>.I.IsSwitchBtnFlag) {
				if (difficultBundleButton != null) {
					difficultBundleButton.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_CurrentArea.hasAreaCleard);
					isShowAreaChangeButton = difficultBundleButton.IsShowUI();
				}
			} else if (Singleton<GlobalDataManager>.I.m_CurrentArea.IsMultiWarpAreaEvent) {
				if (warpChangeButton != null) {
					warpChangeButton.gameObject.SetActive(true);
					isShowAreaChangeButton = true;
				}
			} else if (difficultButton != null) {
				// The difficulty button needs a cleared area and at least two modes; for example,
				// a cleared area with modeDataArray.Count equal to 1 keeps it hidden.
				bool isShowDifficutltItem = Singleton<GlobalDataManager>.I.m_CurrentArea.hasAreaCleard && Singleton<GlobalDataManager>.I.m_CurrentArea.modeDataArray.Count > 1;
				difficultButton.gameObject.SetActive(isShowDifficutltItem);
				isShowAreaChangeButton = isShowDifficutltItem;
			}

			if (handicapMapButtonUIInst != null) {
				// When no switch button is visible, the handicap button is placed
				// HandicapMapButtonMoveUpOffset above its base position; otherwise its position is
				// left as it is.
				if (!isShowAreaChangeButton) {
					handicapMapButtonUIInst.transform.localPosition = handicapMapButtonUIBasePos + Vector3.up * HandicapMapButtonMoveUpOffset;
				}
				handicapMapButtonUIInst.SetActive(true);
			}
			if (m_MapInfo != null && m_MapInfo.m_Reception != null) {
				m_MapInfo.m_Reception.OnCompleteOpenArea(m_CurrentPlace);
			}
			TutorialMapTalkEvent();
			TutorialMapFinger();
			if (m_MapInfo.m_EventBanner != null) {
				m_MapInfo.m_EventBanner.SetEnable(true);
			}
			// OnPinch is subscribed only on this branch, after the area has fully opened.
			Gesture.onPinchE += OnPinch;
		}
	}
	
	/// <summary>
	/// Casts the stored int to the login event scene type. Only RuneDriver leads to a scene change;
	/// any other value does nothing.
	/// </summary>
	void ChangeSceneForLoginEvent(int sceneType)
	{
		DailyBonusModel.LoginEvent.SceneType eventSceneType = (DailyBonusModel.LoginEvent.SceneType)sceneType;

		switch(eventSceneType)
		{
		case DailyBonusModel.LoginEvent.SceneType.RuneDriver:
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.RuneDriver, true);
			break;
		}
	}

	/// <summary>
	/// Any previous badge is destroyed first, so repeated calls do not stack badges. A new badge is
	/// created only when the event names a stamp asset.
	/// </summary>
	private void SetupRuneMemoryButton() {
		if (m_RuneMemoryBadge != null) {
			Destroy(m_RuneMemoryBadge.gameObject);
			m_RuneMemoryBadge = null;
		}

		string assetName = Singleton<GlobalDataManager>.I.m_CurrentEvent.jetTravelStampAsset;
		if (string.IsNullOrEmpty(assetName) == false) {
			m_RuneMemoryBadge = (GameObject)Instantiate(Singleton<ResourceManager>.I.Load(AssetModel.JetTravel.GetButtonCampaignIconPath(assetName)));
			// After parenting, the local position and scale are reset so the badge sits centred on
			// the button at unit scale.
			m_RuneMemoryBadge.transform.parent = m_EventSelectInfo.m_runeMemoryButton.transform;
			m_RuneMemoryBadge.transform.localPosition = Vector3.zero;
			m_RuneMemoryBadge.transform.localScale = Vector3.one;
		}
		// The rune memory button is hidden while the location event list is showing.
		m_EventSelectInfo.m_runeMemoryButton.gameObject.SetActive(!m_IsLocationEventList);
	}

	/// <summary>
	/// Items are created only when the item list is empty, which means on the first call after a
	/// clear. Later calls, such as those from a tab change, only filter the existing items again.
	/// The banner list is set up only in location event list mode, and only when the banner is not
	/// hidden.
	/// </summary>
	private void SetupEventLocationList() {
		if (m_EventSelectInfo.m_EventLocationListItems.Count <= 0) {
			List<LocationEventModel.Param> upCategoryLocationList =
				Singleton<GlobalDataManager>.I.m_CurrentEvent.GetLocationListCategorized(m_CurrentLocationCategory);

			if (Singleton<GlobalDataManager>.I.m_CurrentEvent.events.Count > 0) {
				CreateEventLocationList(Singleton<GlobalDataManager>.I.m_CurrentEvent.events);
			}
			m_EventSelectInfo.m_AdvertiseList.Init();
			if (m_IsLocationEventList && !m_MapInfo.IsHideLocationEventBanner) {
				bool isEnableLink = Singleton<GlobalDataManager>.I.m_CurrentEvent.IsEventBannerLinkButtonEnable();
				UI_AreaBannerList.Data[] dataArray = UI_AreaBannerList.GenerateBunnerDataList(Singleton<GlobalDataManager>.I.m_CurrentEvent);
				m_EventSelectInfo.m_AdvertiseList.Setup(dataArray, OnSelectEventLocationWithBunner, isEnableLink);
			}
		}

		// Every entry shown before is hidden before the shown list is rebuilt from scratch.
		for (var i = 0; i < m_EventSelectInfo.m_EventLocationListShowItems.Count; i++) {
			m_EventSelectInfo.m_EventLocationListShowItems[i].gameObject.SetActive(false);
		}

		m_EventSelectInfo.m_EventLocationListShowItems.Clear();

		// A category below 1 means all categories, so every ungrouped item is shown; otherwise
		// only ungrouped items of the matching category are shown. Items with a GroupName never
		// appear here; they appear through their group row.
		if (m_CurrentLocationCategory < 1) {
			for (var i = 0; i < m_EventSelectInfo.m_EventLocationListItems.Count; i++) {
				UI_EventLocationListItem eventLocationListItem = m_EventSelectInfo.m_EventLocationListItems[i];
				if (string.IsNullOrEmpty(eventLocationListItem.GroupName)) {
					m_EventSelectInfo.m_EventLocationListShowItems.Add(eventLocationListItem);
					eventLocationListItem.gameObject.SetActive(true);
				}
			}
		} else {
			for (var i = 0; i < m_EventSelectInfo.m_EventLocationListItems.Count; i++) {
				UI_EventLocationListItem eventLocationListItem = m_EventSelectInfo.m_EventLocationListItems[i];
				if (eventLocationListItem.EventLocation.category == m_CurrentLocationCategory &&
				    string.IsNullOrEmpty(eventLocationListItem.GroupName)) {
					m_EventSelectInfo.m_EventLocationListShowItems.Add(eventLocationListItem);
					eventLocationListItem.gameObject.SetActive(true);
				}
			}
		}

		// Group rows are appended after the standalone items. In category mode a group is shown
		// only when its category, taken from its first item, matches.
		List<EventLocationGroupInfo> eventLocationGroupInfoList = m_EventSelectInfo.m_EventLocationGroupInfoList;
		if (m_CurrentLocationCategory < 1) {
			for (var i = 0; i < eventLocationGroupInfoList.Count; i++) {
				EventLocationGroupInfo info = eventLocationGroupInfoList[i];
				info.group.Open(m_EventSelectInfo, info.items, info.name, false);
				m_EventSelectInfo.m_EventLocationListShowItems.Add(info.group);
				info.group.gameObject.SetActive(true);
			}
		} else {
			for (var i = 0; i < eventLocationGroupInfoList.Count; i++) {
				EventLocationGroupInfo info = eventLocationGroupInfoList[i];
				if (info.category == m_CurrentLocationCategory) {
					info.group.Open(m_EventSelectInfo, info.items, info.name, false);
					m_EventSelectInfo.m_EventLocationListShowItems.Add(info.group);
					info.group.gameObject.SetActive(true);
				}
			}
		}

		// Each shown entry receives the total number of shown entries; for example, 3 standalone
		// items plus 2 groups give each of them 5.
		int size = m_EventSelectInfo.m_EventLocationListShowItems.Count;
		for (var i = 0; i < size; i++) {
			UI_EventLocationListItem eventLocationListItemT = m_EventSelectInfo.m_EventLocationListShowItems[i];
			eventLocationListItemT.UpdateQuestStatus(size);
		}

		// The not-found label shows only when the filter leaves nothing. The sort type is reset to
		// 0 on each refresh before sorting, so resources below load in sorted order.
		m_EventSelectInfo.m_LabelNotFound.SetActive(m_EventSelectInfo.m_EventLocationListShowItems.Count <= 0);
		SwitchEventsSortType(0);
		SortEvents();

		for (int showCount = m_EventSelectInfo.m_EventLocationListShowItems.Count, j = 0; j < showCount; j++) {
			UI_EventLocationListItem showItem = m_EventSelectInfo.m_EventLocationListShowItems[j];
			showItem.BeginLoadResoureces();
		}

		// The scroll view returns to its start because its contents have just changed.
		m_EventSelectInfo.m_scrollView.ResetPosition();
	}

	/// <summary>
	/// Destroys the group row objects and empties each group record, then clears the list. The item
	/// objects themselves are destroyed by ClearEventLocationList, not here.
	/// </summary>
	private void ClearEventLocationGroup() {
		List<EventLocationGroupInfo> eventLocationGroupInfoList = m_EventSelectInfo.m_EventLocationGroupInfoList;
		for (var i = 0; i < eventLocationGroupInfoList.Count; i++) {
			EventLocationGroupInfo eventLocationGroupInfo = eventLocationGroupInfoList[i];
			if (eventLocationGroupInfo.group != null) {
				Destroy(eventLocationGroupInfo.group.gameObject);
			}

			eventLocationGroupInfo.items.Clear();
			eventLocationGroupInfo.name = string.Empty;
		}
		eventLocationGroupInfoList.Clear();
	}

	/// <summary>
	/// Groups items by the name that GetGroupName returns; an item for which it returns false stays
	/// standalone. A hidden group row is created for the first item with a new name, and its
	/// category comes from that item. For example, items A, B and C with groups "X", none and "X"
	/// produce one group X holding A and C, while B stays standalone.
	/// </summary>
	private void CreateEventLocationGroup(List<UI_EventLocationListItem> eventLocationItems, Transform parent) {
		if (!Singleton<GlobalDataManager>.I.m_CurrentEvent.HasGroupingData()) {
			return;
		}

		List<EventLocationGroupInfo> eventLocationGroupInfoList = m_EventSelectInfo.m_EventLocationGroupInfoList;
		for (var i = 0; i < eventLocationItems.Count; i++) {
			var groupName = string.Empty;
			var subGroupName = string.Empty;
			UI_EventLocationListItem eventLocationListItem = eventLocationItems[i];
			if (!Singleton<GlobalDataManager>.I.m_CurrentEvent.GetGroupName(eventLocationListItem.EventLocation.locationId, out groupName,
				    out subGroupName)) {
				continue;
			}

			EventLocationGroupInfo eventLocationGroupInfo = eventLocationGroupInfoList.Find(it => it.name == groupName);
			if (eventLocationGroupInfo == null) {
				eventLocationGroupInfo = new EventLocationGroupInfo();
				eventLocationGroupInfo.name = groupName;
				eventLocationGroupInfoList.Add(eventLocationGroupInfo);
				GameObject gameObject = UI_EventLocationListGroup.CreateGroupPrefab(parent);
				eventLocationGroupInfo.group = gameObject.GetComponent<UI_EventLocationListGroup>();
				eventLocationGroupInfo.category = eventLocationListItem.EventLocation.category;
				gameObject.SetActive(false);
			}

			// Setting GroupName here is what keeps the item out of the standalone rows in
			// SetupEventLocationList.
			eventLocationListItem.GroupName = groupName;
			eventLocationListItem.SubGroupName = subGroupName;
			eventLocationGroupInfo.items.Add(eventLocationListItem);
		}
	}

	/// <summary>
	/// Items go into the short list in location event list mode when the list background is not
	/// hidden, and into the full list otherwise. Only the container that is chosen is made active.
	/// </summary>
	private void CreateEventLocationList(List<LocationEventModel.Param> eventList) {
		Transform transform = m_IsLocationEventList && !m_MapInfo.IsHideLocationEventListBg ? m_EventSelectInfo.m_EventLocationListShort.transform : m_EventSelectInfo.m_EventLocationList.transform;
		if (m_IsLocationEventList && !m_MapInfo.IsHideLocationEventListBg) {
			m_EventSelectInfo.m_EventLocationList.gameObject.SetActive(false);
			m_EventSelectInfo.m_EventLocationListShort.gameObject.SetActive(true);
		} else {
			m_EventSelectInfo.m_EventLocationList.gameObject.SetActive(true);
			m_EventSelectInfo.m_EventLocationListShort.gameObject.SetActive(false);
		}

		int count = eventList.Count;
		for (var i = 0; i < count; i++) {
			LocationEventModel.Param eventLocation = eventList[i];
			GameObject gameObject = UI_EventLocationListItem.CreatePrefab(transform);
			UI_EventLocationListItem component = gameObject.GetComponent<UI_EventLocationListItem>();
			// RecommendOrder records the event's index in the source event list.
			component.RecommendOrder = i;
			component.Open(eventLocation, OnSelectEventLocation);
			// Items start hidden; SetupEventLocationList decides which of them to show.
			component.gameObject.SetActive(false);
			m_EventSelectInfo.m_EventLocationListItems.Add(component);
		}

		CreateEventLocationGroup(m_EventSelectInfo.m_EventLocationListItems, transform);
	}

	/// <summary>
	/// Groups are cleared first because they hold references to the items destroyed next. Both
	/// lists are emptied so that the next SetupEventLocationList creates everything again.
	/// </summary>
	private void ClearEventLocationList() {
		ClearEventLocationGroup();
		foreach (UI_EventLocationListItem current in m_EventSelectInfo.m_EventLocationListItems) {
			Destroy(current.gameObject);
		}

		m_EventSelectInfo.m_EventLocationListItems.Clear();
		m_EventSelectInfo.m_EventLocationListShowItems.Clear();
	}

	/// <summary>
	/// In location event list mode the tabs are hidden and the category is forced to 0, meaning all
	/// categories. Otherwise a category stored in GlobalDataManager is used once and then reset to
	/// 0.
	/// </summary>
	private void SetupEventLocationTabs(List<LocationCategoryData> categoryDataList) {
		if (m_IsLocationEventList) {
			m_CurrentLocationCategory = 0;
			m_EventSelectInfo.m_m_LocationCategoryTabRoot.SetActive(false);
			return;
		}

		m_EventSelectInfo.m_m_LocationCategoryTabRoot.SetActive(true);
		if (Singleton<GlobalDataManager>.I.LocationListCategory > 0) {
			m_CurrentLocationCategory = Singleton<GlobalDataManager>.I.LocationListCategory;
			Singleton<GlobalDataManager>.I.LocationListCategory = 0;
		}

		// A category outside the tab range falls back to 1; for example, with 4 tabs a stored 4
		// becomes 1. A value of 0 is left unchanged.
		if (m_CurrentLocationCategory >= m_EventSelectInfo.m_LocationCategoryTabs.Length) {
			m_CurrentLocationCategory = 1;
		}

		bool isValid;
		var i = 0;
		LocationCategoryData data = null;
		// For each tab, counts the events of that tab's category whose status is new, and passes
		// the count to the tab's Setup.
		var rateSomeLocationEvents = new int[m_EventSelectInfo.m_LocationCategoryTabs.Length];
		for (i = 0; i < m_EventSelectInfo.m_LocationCategoryTabs.Length; i++) {
			rateSomeLocationEvents[i] = 0;
			int category = m_EventSelectInfo.m_LocationCategoryTabs[i].Category;
			for (var j = 0; j < Singleton<GlobalDataManager>.I.m_CurrentEvent.events.Count; j++) {
				LocationEventModel.Param param = Singleton<GlobalDataManager>.I.m_CurrentEvent.events[j];
				if (param.category == category && param.IsStatusNew()) {
					rateSomeLocationEvents[i]++;
				}
			}
		}

		for (i = 0; i < m_EventSelectInfo.m_LocationCategoryTabs.Length; i++) {
			LocationCategoryTab tab = m_EventSelectInfo.m_LocationCategoryTabs[i];
			// The data given to a tab is the last entry in categoryDataList whose category matches
			// the tab's category.
			for (var j = 0; j < categoryDataList.Count; j++) {
				if (categoryDataList[j].category == tab.Category) {
					data = categoryDataList[j];
				}
			}

			isValid = tab.Category == m_CurrentLocationCategory;
			tab.Setup(data, rateSomeLocationEvents[i], isValid, OnSelectCategoryTab);
		}
	}

	/// <summary>
	/// Selecting the current tab again does nothing. Otherwise the list is filtered again and only
	/// the chosen tab is marked valid.
	/// </summary>
	void OnSelectCategoryTab(int category) {
		if (m_CurrentLocationCategory != category) {
			m_CurrentLocationCategory = category;
			SetupEventLocationList();
			for (var i = 0; i < m_EventSelectInfo.m_LocationCategoryTabs.Length; i++) {
				LocationCategoryTab tab = m_EventSelectInfo.m_LocationCategoryTabs[i];
				tab.SetValid(tab.Category == category);
			}
		}
	}

	/// <summary>
	/// The group selector is shown when the location always opens with groups or when at least two
	/// groups are open. If more groups are open than the saved count, the selector is highlighted
	/// and the count is saved, so the highlight appears only until the new count is stored.
	/// </summary>
	private void SetupEventLocationGroupTab(LocationEventModel.Param location) {
		List<QuestModel.Param> allDifficultyQuestList =
			Singleton<GlobalDataManager>.I.m_CurrentEvent.GetAllDifficultyQuestList(location.locationId);
		int num = location.CountOpenEventLocationGroup(allDifficultyQuestList);
		int lastSelectEventGroupId =
			Singleton<GlobalDataManager>.I.m_CommonSaveData.GetLastSelectEventGroupId(location.locationId);
		if (location.isBeginningOpenGroup || num >= 2) {
			var isHighlight = false;
			int eventGroupCount =
				Singleton<GlobalDataManager>.I.m_CommonSaveData.GetEventGroupCount(location.locationId);
			if (num > eventGroupCount) {
				isHighlight = true;
				Singleton<GlobalDataManager>.I.m_CommonSaveData.UpdateEventGroupCount(location.locationId,
					lastSelectEventGroupId, num);
			}

			// The new selector is created before the old one is destroyed and replaced. The
			// location name is hidden while the selector is shown.
			GameObject gameObject = (GameObject)Instantiate(
				Singleton<ResourceManager>.I.Load(location.GetEventGroupAssetPath));
			gameObject.transform.SetParent(m_LocationInfo.m_EventUIRoot, false);
			if (m_UIAreaEventGroup != null) {
				Destroy(m_UIAreaEventGroup.gameObject);
				m_UIAreaEventGroup = null;
			}

			m_UIAreaEventGroup = gameObject.GetComponent<UI_AreaEventGroup>();
			m_UIAreaEventGroup.Open(num, location.GetGroupIndex(lastSelectEventGroupId), isHighlight,
				delegate(int selectedGroupInfoIndex) {
					ChangeEventLocationGroup(location, selectedGroupInfoIndex);
				});
			SetShowLocationName(false);
		}
	}

	/// <summary>
	/// Loads the prefab from Resources on every call and places the items in a column 160 units
	/// apart, starting at y 255. skipCount moves the rows up; for example, idx 3 with skipCount 1
	/// gives y = 255 - 320 = -65.
	/// </summary>
	private void CreateFriendListItem(int idx, int skipCount, out UI_FriendListItem ui_friendListItem) {
		GameObject original2 = Resources.Load("UI/Prefabs/UI_FriendListItemQuest") as GameObject;
		GameObject gameObject = Instantiate(original2) as GameObject;
		gameObject.transform.parent = m_FriendInfo.m_FriendList.transform;
		gameObject.transform.localScale = Vector3.one;
		gameObject.transform.localPosition = Vector3.up * 255f + Vector3.down * 160f * (idx - skipCount);
		ui_friendListItem = gameObject.GetComponent<UI_FriendListItem>();
	}

	private void SetOverAll(bool bEnable) {
		m_OverAll.SetActive(bEnable);
	}

	/// <summary>
	/// Chooses the prefab: the event icon; in 2D view, the reception settings asset or the default
	/// button; for a valid dialog location, its asset or the default; otherwise the default. Every
	/// path then parents the object under the 3D root, sets position and scale, and appends
	/// locationNo to its name.
	/// </summary>
	private UI_AreaLocation CreateAreaLocation(Vector2 pos, int locationNo, LocationModel.Param location,
		QuestModel.Param.Status status, bool isCompletedAndSubMissionComplete, bool isSecret, Texture2D tex,
		float iconScale = 1f, bool isEventIcon = false) {
		GameObject gameObject = null;
		var offset = Vector2.zero;
		if (isEventIcon) {
			gameObject = (GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_AreaLocationEvent"));
			m_ChapterTitleInfo.m_EventIcon = gameObject;
		} else if (m_MapInfo != null && m_MapInfo.IsLocationView2d) {
			AreaExtendData.BasicParam.Reception.LocationSettings locationSettings;
			if (m_MapInfo.ReceptionOption != null && m_MapInfo.ReceptionOption.locationSettings != null) {
				locationSettings = Array.Find(m_MapInfo.ReceptionOption.locationSettings,
					(AreaExtendData.BasicParam.Reception.LocationSettings setting) => setting.name == location.iconName);
				if (locationSettings != null && !string.IsNullOrEmpty(locationSettings.assetPath)) {
					gameObject = (GameObject)Instantiate(
						Singleton<ResourceManager>.I.Load(AreaModel.GetAreaLocationAssetPath(locationSettings.assetPath)));
				}
			}

			if (gameObject == null) {
				gameObject = (GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_AreaLocationButton"));
			}

			if (m_MapInfo.ReceptionOption != null) {
				// The scale is multiplied by the reception scale. When the web link list has more
				// than one entry, the icon is also shifted by the left margin and scaled again.
				iconScale *= m_MapInfo.ReceptionOption.scale;
				if (m_MapInfo.m_LinkToWebList != null && m_MapInfo.m_LinkToWebList.count > 1) {
					offset.x = m_MapInfo.ReceptionOption.marginLeftHasLinkWebBtn;
					iconScale *= m_MapInfo.ReceptionOption.scaleHasLinkWebBtn;
				}
			}

			// Position, offset and scale are all multiplied by the height ratio; for example,
			// ratio 0.8 turns scale 1.5 into 1.2 and position (100,50) into (80,40).
			float defaultPerActiveHeightRatio = Singleton<UIManager>.I.DefaultPerActiveHeightRatio;
			pos *= defaultPerActiveHeightRatio;
			offset *= defaultPerActiveHeightRatio;
			iconScale *= defaultPerActiveHeightRatio;

			AreaExtendData.BasicParam.Reception.LocationSettings[] settingsArray =
				m_MapInfo.ReceptionOption.locationSettings;
			if (settingsArray != null) {
				var anchor = gameObject.AddComponent<UIAnchor>();

				// The anchor side and the offset of the "Texture" child come from the first
				// settings entry whose name matches the texture's name.
				foreach (AreaExtendData.BasicParam.Reception.LocationSettings info in settingsArray) {
					if (info.name != tex.name) {
						continue;
					}

					anchor.side = (UIAnchor.Side)info.side;
					Transform child = gameObject.transform.FindChild("Texture");
					child.localPosition = new Vector3(info.offsetX, info.offsetY, 0f);
					break;
				}
			}
		} else if (location.IsLocationDialog() && location.locationDialogParam != null &&
		           location.locationDialogParam.IsValid()) {
			if (string.IsNullOrEmpty(location.locationDialogParam.baseInfo.AssetName)) {
				gameObject = (GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_AreaLocation"));
			} else {
				gameObject = (GameObject)Instantiate(
					Singleton<ResourceManager>.I.Load(location.locationDialogParam.baseInfo.AssetName));
			}
		} else {
			gameObject = (GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_AreaLocation"));
		}

		gameObject.transform.parent = m_MapInfo.m_3DRoot.transform;
		gameObject.transform.localPosition = pos + offset;
		gameObject.transform.localScale = Vector3.one * iconScale;
		gameObject.name += locationNo;
		var component = gameObject.GetComponent<UI_AreaLocation>();
		// The texture is passed only for non-event icons. On a tap, an event location logs its
		// referer and requests the event quest list; a location with a pre-effect plays the enter
		// effect before OnLocation; any other location calls OnLocation directly.
		component.Open(location, status, isCompletedAndSubMissionComplete, isSecret, (!isEventIcon) ? tex : null,
			m_MapInfo.m_3DCamera, iconScale, delegate(UI_AreaLocation loc) {
				if (loc.IsEventLocation) {
					Singleton<OutGameManager>.I.userActionLog.eventList.SetReferer(EventListActionLogModel.eRefererType.Normal, Singleton<GlobalDataManager>.I.m_CurrentArea.areaId);
					RequestEventQuestList(TryResumeEventQuestList);
				} else if (loc.LocationParam.HasEffectBeforeOnLocation) {
					StartLocationEnterEffect(loc.transform.localPosition, loc.LocationParam,
						delegate(LocationModel.Param l) { OnLocation(l); });
				} else {
					OnLocation(loc.LocationParam);
				}
			}, m_MapInfo);
		// Tutorial state decides whether the button is enabled. An untouchable icon with no
		// message to show loses its touch reaction.
		component.SetButtonEnable(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableQuestGenerate());
		if (component.IsNotTouchable() && !component.HasNotTouchableMsg()) {
			component.SetButtonReactionEnable(false);
		}

		return component;
	}

	/// <summary>
	/// Only the WarpEffect type plays; any other type returns without calling onComplete. The warp
	/// flag is set, the UI is disabled and the overlay shown, and the camera moves to the location
	/// before the effect starts.
	/// </summary>
	private void StartLocationEnterEffect(Vector3 locationPos, LocationModel.Param location,
		Action<LocationModel.Param> onComplete) {
		var locationEffectType = (LocationModel.Param.LocationEffectType)location.locationEffectType;
		if (locationEffectType != LocationModel.Param.LocationEffectType.WarpEffect) {
			return;
		}

		Singleton<GlobalDataManager>.I.IsDuringLocationWarpEffect = true;
		ChangeUIEnable(false);
		SetOverAll(true);
		StartCoroutine(MoveCameraToPosition(locationPos, delegate {
			warpPostEffect = WarpPostEffect.Create();
			// The area cameras turn off partway through the effect, and onComplete receives the
			// location when the effect ends.
			warpPostEffect.Play(m_MapInfo.m_3DCameraRenderTexture,
				delegate { ChangeAreaCameraEnable(false); },
				delegate { onComplete(location); });
		}));
	}

	/// <summary>
	/// The menus are hidden at once and the reverse effect plays. When it ends, it clears the warp
	/// flag, destroys the effect object, re-enables the cameras and menus, and then calls
	/// onComplete if one was given.
	/// </summary>
	private void StartLocationReturnEffect(Action onComplete = null) {
		if (Singleton<OutGameManager>.IsValid()) {
			Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(0f);
			Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu(0f);
		}

		warpPostEffect = WarpPostEffect.Create();
		warpPostEffect.PlayReverse(m_MapInfo.m_3DCameraRenderTexture,
			delegate { ChangeAreaCameraEnable(false); },
			delegate {
				Singleton<GlobalDataManager>.I.IsDuringLocationWarpEffect = false;
				UnityEngine.Object.Destroy(warpPostEffect.gameObject);
				warpPostEffect = null;
				ChangeAreaCameraEnable(true);
				if (Singleton<OutGameManager>.IsValid()) {
					Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(0f);
					Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(0f);
				}

				if (onComplete != null) {
					onComplete();
				}
			});
	}

	/// <summary>
	/// Switches the area cameras and the system GUI camera together; the out-game camera is
	/// switched only when CameraManager exists.
	/// </summary>
	private void ChangeAreaCameraEnable(bool enable) {
		if (Singleton<CameraManager>.IsValid()) {
			Singleton<CameraManager>.I.ChangeOutGameCameraEnable(enable);
		}

		m_MapInfo.m_3DCamera.enabled = enable;
		m_MapInfo.m_3DCameraRenderTexture.enabled = enable;
		m_MapInfo.m_3DCameraPlayer.enabled = enable;
		m_MapInfo.m_2DCamera.enabled = enable;
		Singleton<UIManager>.I.SystemGUICamera.camera.enabled = enable;
	}

	/// <summary>
	/// The asset comes from Resources or from ResourceManager depending on IsExternalAsset.
	/// Selecting a location looks it up by id in the current area's quest list, opens it and closes
	/// the dialog; closing only closes the dialog.
	/// </summary>
	private void OpenLocationGroup(QuestListModel.LocationGroupInfo locationGroup) {
		string assetPath = locationGroup.GetAssetPath();
		UnityEngine.Object asset = ((!locationGroup.IsExternalAsset) ? Resources.Load(assetPath) : Singleton<ResourceManager>.I.Load(assetPath));
		UI_LocationSelectDialog locationSelectDialog = Singleton<OutGameManager>.I.Menu.OpenUI<UI_LocationSelectDialog>(asset);
		UI_Area area = this;
		QuestListModel.LocationGroupInfo groupInfo = locationGroup;
		Action<int> onSelect = delegate(int locationId)
		{
			OnLocation(currentArea.questList.FindLocationById(locationId));
			Singleton<OutGameManager>.I.Menu.CloseUI();
		};
		Action onClose = delegate
		{
			Singleton<OutGameManager>.I.Menu.CloseUI();
		};
		locationSelectDialog.Setup(area, groupInfo, onSelect, onClose);
	}
}
