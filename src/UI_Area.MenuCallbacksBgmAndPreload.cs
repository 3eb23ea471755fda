/*
 * Handles the area screen's menu and event-button callbacks, event-location selection, location
 * BGM switching, party-model loading on a location and asset preloading, as one part of the
 * partial UI_Area controller. Selection handlers write the chosen location, quest and quest list
 * into GlobalDataManager and m_LocationInfo, then hand off to ChangePlace, ChangeScene or a
 * network request. The BGM helpers share one rule, GetCurrentLocationBgmName, and pair PushBgm
 * with PopBgm so a location track can be backed out again. The preload methods build path lists
 * from the current area or event and pass them to ResourceManager.LoadAsyncRequest, calling
 * onComplete from its callback.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// UI_Area
/// </summary>
public partial class UI_Area : UIController
{
	/// <summary> ロケーションのキャラクターに移動モーションを再生 </summary>
	private void LocationPlayerPlayMoveMotion()
	{
		// Does nothing when the location has no character; RiderLance units walk at speed 1, every
		// other weapon type runs at 0.8.
		if (m_LocationInfo.m_Character != null)
		{
			if (m_LocationInfo.m_Character.unit.Card.WeaponType == Refer.WeaponType.RiderLance)
			{
				m_LocationInfo.m_Character.PlayMotionWalk();
				m_LocationInfo.m_Character.SetupMotionSpeedInOutGame(1f);
			}
			else
			{
				m_LocationInfo.m_Character.PlayMotionRun();
				m_LocationInfo.m_Character.SetupMotionSpeedInOutGame(0.8f);
			}
		}
	}

	/// <summary> ロケーションにパーティキャラクターを配置 </summary>
	private void PopPartyCharacterOnLocation(Transform charaTrans)
	{
		// Fills up to four slots named point_01 to point_04 ("{0:d2}" pads 1 to "01") from the
		// current deck's hand units, in hand order.
		DeckModel.Param deck = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck;
		List<UnitModel.Param> units = deck.HandUnits;
		if (m_LocationInfo.partyPlayers == null)
		{
			// partyPlayers is created lazily and is indexed by slot i below, so it must hold at
			// least four entries.
			m_LocationInfo.CreatePartyPlayerInstance();
		}
		for (int i = 0; i < 4; i++)
		{
			Transform point = charaTrans.FindChild(string.Format("point_{0:d2}", i + 1));
			if (point == null) continue;
			// Each point is switched on first and then off again when no unit fills it; with two
			// hand units, point_03 and point_04 end up hidden.
			point.gameObject.SetActive(true);
			if (Util.Size(units) <= i)
			{
				point.gameObject.SetActive(false);
			}
			else
			{
				Transform provisionalPlayer = point.FindChild(string.Format("ply_{0:d2}", i + 1));
				if (provisionalPlayer == null) continue;
				string path = units[i].Card.GetModelPath(CardModel.Param.JobStyleScene.Inn);
				LocationInfo.PartyPlayer partyPlayer = m_LocationInfo.partyPlayers[i];
				// A slot whose recorded path already matches the unit's Inn model is skipped, so a
				// model is not reloaded on every call; ReplaceAnimationCharacter records the path
				// when it finishes.
				if (partyPlayer.path == path) continue;
				StartCoroutine(ReplaceAnimationCharacter(partyPlayer, path, point, provisionalPlayer));
			}
		}
	}

	/// <summary> 仮キャラクターを読み込んだモデルに差し替え </summary>
	private IEnumerator ReplaceAnimationCharacter(LocationInfo.PartyPlayer partyPlayer, string path, Transform pos, Transform provisionalPlayer)
	{
		// When the slot already holds a model, its "item" transform is moved under the point
		// before partyPlayer.Reset, and the same transform is reattached to the new model further
		// down.
		Transform itemTrans = null;
		if (partyPlayer.model != null)
		{
			itemTrans = Util.SearchTransform(partyPlayer.model.transform, "item");
			TransformExtension.SetParentAndReset(itemTrans, pos);
			partyPlayer.Reset();
		}
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, null, true, false, true, false));
		// `this == null` uses Unity's destroyed-object comparison: if the controller or the
		// placeholder was destroyed while loading, the coroutine stops without instantiating
		// anything.
		if (this == null || provisionalPlayer == null)
		{
			yield break;
		}
		UnityEngine.Object modelObj = Singleton<ResourceManager>.I.Load(path);
		GameObject model = (GameObject)Instantiate(modelObj);
		model.transform.SetParent(pos);
		model.transform.localPosition = Vector3.zero;
		model.transform.localScale = Vector3.one;
		model.transform.localRotation = Quaternion.identity;
		Transform option = Util.SearchTransform(model.transform, "OptionNode");
		if (option != null)
		{
			option.gameObject.SetActive(true);
		}
		UI_AreaModel.ChangeCharacterModelShader(model.transform, "Custom/Outlined/Silhouetted Toon(Z-Test)");
		// The new model takes its animation clip and culling type from the placeholder, so it
		// plays the same motion the placeholder was set up with.
		AnimationClip animClip = provisionalPlayer.animation.clip;
		model.animation.AddClip(animClip, animClip.name);
		model.animation.cullingType = provisionalPlayer.animation.cullingType;
		Motion.Play(model.animation, animClip.name);
		if (itemTrans == null)
		{
			// On a first load there is no previous item, so one is searched for under the point,
			// e.g. inside the placeholder.
			itemTrans = Util.SearchTransform(pos, "item");
		}
		if (itemTrans != null)
		{
			Transform rightHandTrans = Util.SearchTransform(model.transform, "WepPos_R");
			if (rightHandTrans != null)
			{
				itemTrans.gameObject.SetActive(true);
				// The item is only shown and attached when the model has a WepPos_R node;
				// otherwise it stays where it was.
				itemTrans.SetParent(rightHandTrans);
			}
		}
		Util.SetLayerInChildren(model.transform, "Location");
		// Recording model and path here is what lets PopPartyCharacterOnLocation skip this slot
		// next time; the placeholder is then hidden.
		partyPlayer.Set(model, path);
		provisionalPlayer.gameObject.SetActive(false);
	}

	/// <summary> 四つ星クエストの生成をリクエスト </summary>
	private void RequestFouStarQuest()
	{
		DeckModel.Param fourStarDeck = Singleton<GlobalDataManager>.I.FourStarDeck;
		// No request is sent when there is no four-star deck or it has no units.
		if (fourStarDeck == null || fourStarDeck.units.Count <= 0)
		{
			return;
		}
		Singleton<NetworkManager>.I.m_IsOnlineMode = false;
		QuestGenerateModel.RequestSendForm form = new QuestGenerateModel.RequestSendForm();
		form.qt = QuestGenerateModel.CreateQuestToken();
		form.qid = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;
		form.did = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
		// The player's current deck number is both sent as did and copied into m_DeckInfo.
		m_DeckInfo.m_CurrentDeckNo = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
		UnitModel.Param unit = fourStarDeck.units[0];
		// The helper is the first NPC of the current quest whose card UcId matches the first unit
		// of the four-star deck; its user, card and weapon ids fill the fid, fcid and fwid fields.
		IEnumerable<HelperInfo> helpers = Singleton<GlobalDataManager>.I.m_CurrentQuest.Npc.Where(p => p.card.UcId == unit.Card.UcId);
		HelperInfo helper = helpers.FirstOrDefault();
		form.fid = helper.userInfo.id;
		form.fcid = helper.Unit.Card.cId;
		form.fwid = helper.Unit.Weapon.wId;
		// In event mode the difficulty comes from the current quest; otherwise it is the last
		// difficulty stored in the common save data.
		form.hard = m_IsEventMode ? Singleton<GlobalDataManager>.I.m_CurrentQuest.hard : Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue;
		RequestQuestGenerate(form);
	}

	/// <summary> メニューからのコールバック </summary>
	private void OnCallbackMenu(UI_AreaMenu.CallbackType type)
	{
		// While the town walk mode is active every menu callback is ignored.
		if (TownAreaWalkMode)
		{
			return;
		}
		switch (type)
		{
		case UI_AreaMenu.CallbackType.Event:
			if (Singleton<TimeManager>.IsValid())
			{
				// The event-list timing measurement starts only when a TimeManager instance
				// exists.
				Singleton<TimeManager>.I.StartMeasurement(TimeMeasurementLogModel.TypeId.EventList);
			}
			RequestEventQuestList(() => { TryResumeEventQuestList(); });
			break;
		case UI_AreaMenu.CallbackType.Mission:
			Singleton<OutGameManager>.I.Menu.OpenTownMission(null);
			break;
		case UI_AreaMenu.CallbackType.Offer:
			// Three outcomes: a locked-feature dialog with help when explore is not open, the Town
			// scene while the explore tutorial is pending and enabled for town, or the Explore
			// scene.
			if (!Singleton<GlobalDataManager>.I.isExploreOpen)
			{
				string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.LOCK_HELP_OFFER_MSG).Replace("<br>", Environment.NewLine);
				string title = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.LOCK_HELP_OFFER_TITLE);
				Singleton<UIManager>.I.CommonUI.OpenDialogWithHelp(Dialog.Type.OK, message, title, GlobalDataManager.NotificationUrl_ExploreHelp, null, true);
			}
			else if (Singleton<GlobalDataManager>.I.exploreTutorial && Singleton<GlobalDataManager>.I.EnableExploreTutorialTown)
			{
				Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Town, true);
			}
			else
			{
				Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Explore, true);
			}
			break;
		case UI_AreaMenu.CallbackType.World:
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.RuneDriver, true);
			break;
		case UI_AreaMenu.CallbackType.NormalArea:
			if (unitEditListOpened)
			{
				// If the unit edit list was opened, the leader unit is popped again and the flag
				// cleared before the area is reset from the post and the Area scene is loaded.
				StartCoroutine(PopLeaderUnitArea(true));
				unitEditListOpened = false;
			}
			Singleton<GlobalDataManager>.I.SetCurrentAreaFromPost();
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area, true);
			break;
		case UI_AreaMenu.CallbackType.Coop:
			ChangePlace(Place.SearchNum, null, false);
			break;
		case UI_AreaMenu.CallbackType.UIOff:
			StartFullScreenMode();
			break;
		case UI_AreaMenu.CallbackType.MonsterBook:
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.MonsterBook, true);
			break;
		}
	}

	/// <summary> イベントエリアボタンからのコールバック </summary>
	private void OnCallbackEventAreaButton(AdditionalEventButtonInfo info)
	{
		if (info == null)
		{
			return;
		}
		// info.value carries an integer whose meaning depends on EventType: bingo id, location id,
		// model position id, SNS tab type or location group id.
		switch (info.EventType)
		{
		case AdditionalEventButtonType.OpenNewLocation:
			OpenNewLocation();
			break;
		case AdditionalEventButtonType.WalkMode:
			SetupAreaWalkPlayer();
			break;
		case AdditionalEventButtonType.ViewMode:
			CleanupAreaWalkPlayer(false);
			ChangePlace(Place.Map, null, false);
			break;
		case AdditionalEventButtonType.BingoMission:
			{
				int bingoId = 0;
				// An unparsable bingo id is ignored and no mission opens.
				if (int.TryParse(info.value, out bingoId))
				{
					OpenBingoMission(bingoId);
				}
			}
			break;
		case AdditionalEventButtonType.OpenLocation:
		case AdditionalEventButtonType.SpaceAdventureFuel:
			{
				// Here int.Parse throws on a non-numeric value. OpenLocation and
				// SpaceAdventureFuel share this path; Find yields null when no location in the
				// current area has the id, and that null goes to OnLocation.
				int locationId = int.Parse(info.value);
				LocationModel.Param location = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.locations.Find(o => o.locationId == locationId);
				OnLocation(location);
			}
			break;
		case AdditionalEventButtonType.SelectModelPosition:
			{
				int positionId = int.Parse(info.value);
				QuestListModel.ModelPosition modelPosition = currentArea.questList.FindModelPosition(positionId);
				SelectModelPosition(modelPosition);
			}
			break;
		case AdditionalEventButtonType.OpenShareHouseSns:
			{
				int snsType;
				// An unparsable value opens the Mission tab.
				if (int.TryParse(info.value, out snsType))
				{
					OpenShareHouseSns((UI_ShareHouseSnsFooterButton.Type)snsType);
				}
				else
				{
					OpenShareHouseSns(UI_ShareHouseSnsFooterButton.Type.Mission);
				}
			}
			break;
		case AdditionalEventButtonType.FullScreenMode:
			StartFullScreenMode();
			break;
		case AdditionalEventButtonType.HideEventButton:
			StartHideEventButtonMode();
			break;
		case AdditionalEventButtonType.OpenLocationGroup:
			{
				int groupId = int.Parse(info.value);
				OpenLocationGroup(currentArea.questList.GetLocationGroupInfoFromGroupId(groupId));
			}
			break;
		}
	}

	/// <summary> バナーからイベントロケーションを選択 </summary>
	private void OnSelectEventLocationWithBunner(int locationId)
	{
		// Returns silently if the data manager, the current event or its event list is absent, or
		// no event has the id.
		if (!Singleton<GlobalDataManager>.IsValid())
		{
			return;
		}
		if (Singleton<GlobalDataManager>.I.m_CurrentEvent == null)
		{
			return;
		}
		if (Singleton<GlobalDataManager>.I.m_CurrentEvent.events == null)
		{
			return;
		}
		LocationEventModel.Param target = null;
		// Linear scan that takes the first event location with a matching id.
		for (int i = 0; i < Singleton<GlobalDataManager>.I.m_CurrentEvent.events.Count; i++)
		{
			LocationEventModel.Param eventLocation = Singleton<GlobalDataManager>.I.m_CurrentEvent.events[i];
			if (eventLocation.locationId == locationId)
			{
				target = eventLocation;
				break;
			}
		}
		if (target == null)
		{
			return;
		}
		OnSelectEventLocation(target);
	}

	/// <summary> イベントロケーションを選択 </summary>
	private void OnSelectEventLocation(LocationEventModel.Param location)
	{
		// lastEventListLocationId is cleared on every selection; only the final branch may set it
		// again.
		Singleton<GlobalDataManager>.I.m_CommonSaveData.lastEventListLocationId = 0;
		// The branches are checked in priority order: locked, update recommended, area change,
		// dungeon, nested event list, plain quest list.
		if (location.IsLockedEvent)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, location.lockDescription, null, false);
		}
		else if (location.recommendUpdate)
		{
			string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_REQUEST_VERSION_UP);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, sel =>
			{
				if (sel == Dialog.Result.Yes)
				{
					Native.launchMyselfMarket();
				}
			}, false);
		}
		else if (location.IsAreaChange)
		{
			// An area-change location with an area id of zero or less does nothing.
			if (location.GetAreaId > 0)
			{
				Singleton<OutGameManager>.I.userActionLog.eventList.detail.areaId = location.GetAreaId;
				UpdateDispNewStatusForEventQuest(location.locationId, true);
				Singleton<GlobalDataManager>.I.m_ChangeAreaId = location.GetAreaId;
				Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area, true);
			}
		}
		else if (location.IsDungeon || location.IsChallengeDungeon)
		{
			// When not already inside a location event list, a saved lastLocationId that points to
			// the current event-list location is cleared before leaving for the dungeon.
			if (!m_IsLocationEventList && Singleton<GlobalDataManager>.I.m_CurrentLocation.eventListId > 0 && Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId == Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId)
			{
				Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId = 0;
			}
			Singleton<GlobalDataManager>.I.m_CurrentLocation = location;
			AreaModel.Param.Difficulty difficulty = Singleton<GlobalDataManager>.I.m_CommonSaveData.GetLastSelectEventDifficulty(location.locationId);
			List<QuestModel.Param> quests = Singleton<GlobalDataManager>.I.m_CurrentEvent.GetQuestList(difficulty);
			// The first quest at this location in the saved difficulty's list becomes the current
			// quest and the helper info is reset; if none matches, m_CurrentQuest keeps its old
			// value.
			foreach (QuestModel.Param quest in quests)
			{
				if (quest.locationId == location.locationId)
				{
					Singleton<GlobalDataManager>.I.m_CurrentQuest = quest;
					Singleton<GlobalDataManager>.I.ResetHelperInfo();
					break;
				}
			}
			Singleton<OutGameManager>.I.ChangeDungeonScene();
		}
		else if (location.eventListId > 0)
		{
			// A location with its own event list is remembered as lastLocationId and its nested
			// quest list is requested, resuming the event list afterwards.
			Singleton<GlobalDataManager>.I.m_CurrentLocation = location;
			Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
			RequestLocationEventQuestList(location.eventListId, TryResumeEventQuestList);
		}
		else
		{
			if (Singleton<TimeManager>.IsValid())
			{
				Singleton<TimeManager>.I.StartMeasurement(TimeMeasurementLogModel.TypeId.EventQuest);
			}
			// This must run before m_CurrentLocation is overwritten below: it stores the parent
			// event-list location so the list can be returned to.
			if (m_IsLocationEventList && Singleton<GlobalDataManager>.I.m_CurrentLocation.eventListId > 0)
			{
				Singleton<GlobalDataManager>.I.m_CommonSaveData.lastEventListLocationId = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
			}
			Singleton<GlobalDataManager>.I.m_CurrentLocation = location;
			AreaModel.Param.Difficulty difficulty = Singleton<GlobalDataManager>.I.m_CommonSaveData.GetLastSelectEventDifficulty(location.locationId);
			// Grouped locations show only the quests of the last-selected group; others show the
			// whole list for the saved difficulty.
			if (location.HasGroupInfo)
			{
				m_LocationInfo.m_Quests = Singleton<GlobalDataManager>.I.m_CurrentEvent.GetGroupedQuestList(difficulty, location.GetGroupQuestIds(Singleton<GlobalDataManager>.I.m_CommonSaveData.GetLastSelectEventGroupId(location.locationId)));
			}
			else
			{
				m_LocationInfo.m_Quests = Singleton<GlobalDataManager>.I.m_CurrentEvent.GetQuestList(difficulty);
			}
			m_LocationInfo.m_ExclusiveQuest = Singleton<GlobalDataManager>.I.m_CurrentEvent.exclusiveQuests;
			UpdateDispNewStatusForEventQuest(location.locationId, false);
			ChangePlace(Place.Location, null, false);
		}
	}

	/// <summary> 現在のロケーションのBGM名を取得 </summary>
	private string GetCurrentLocationBgmName()
	{
		// Returns an empty string without a current location; otherwise the location's bgm,
		// replaced by the last-selected group's locationBgm when the matching event location has
		// groups and that name is not empty.
		if (Singleton<GlobalDataManager>.I.m_CurrentLocation == null)
		{
			return string.Empty;
		}
		string bgmName = Singleton<GlobalDataManager>.I.m_CurrentLocation.bgm;
		List<LocationEventModel.Param> events = Singleton<GlobalDataManager>.I.m_CurrentEvent != null ? Singleton<GlobalDataManager>.I.m_CurrentEvent.events : null;
		LocationEventModel.Param eventLocation = events != null ? events.Find(e => e.locationId == Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId) : null;
		if (eventLocation != null && eventLocation.HasGroupInfo)
		{
			int groupId = Singleton<GlobalDataManager>.I.m_CommonSaveData.GetLastSelectEventGroupId(eventLocation.locationId);
			LocationEventModel.GroupInfo groupInfo = eventLocation.GetGroupInfo(eventLocation.GetGroupIndex(groupId));
			if (!string.IsNullOrEmpty(groupInfo.locationBgm))
			{
				bgmName = groupInfo.locationBgm;
			}
		}
		return bgmName;
	}

	/// <summary> クエストリストのBGMを元に戻す </summary>
	private void CheckRevertQuestListBGM()
	{
		// Pops only when the playing track is the location's track, i.e. after CheckQuestListBGM
		// pushed and played it.
		string bgmName = GetCurrentLocationBgmName();
		if (string.IsNullOrEmpty(bgmName))
		{
			return;
		}
		if (Singleton<SoundManager>.I.m_LastBgm == bgmName)
		{
			Singleton<SoundManager>.I.PopBgm(true);
		}
	}

	/// <summary> クエストリストのBGMを再生 </summary>
	private void CheckQuestListBGM()
	{
		string bgmName = GetCurrentLocationBgmName();
		if (string.IsNullOrEmpty(bgmName))
		{
			return;
		}
		// Pushes the playing track and starts the location track only if it differs. With the area
		// track playing and the location track "B", B is played; a later CheckRevertQuestListBGM
		// sees "B" and pops back to the area track.
		if (Singleton<SoundManager>.I.m_LastBgm != bgmName)
		{
			Singleton<SoundManager>.I.PushBgm();
			Singleton<SoundManager>.I.Play(bgmName, true, null, false);
		}
	}

	/// <summary> ロケーションBGMを切り替える画面かどうか </summary>
	private bool IsValidLocationChangeBGM(Place place)
	{
		// True only for the Coop, Deck, Friend, FourStar and Location places.
		return place == Place.Coop || place == Place.Deck || place == Place.Friend || place == Place.FourStar || place == Place.Location;
	}

	/// <summary> イベントの難易度変更 </summary>
	private void OnChangeEventDifficulty(int locationId, AreaModel.Param.Difficulty difficulty)
	{
		// The difficulty is saved for the given locationId but read back for the current location,
		// so the rebuilt list follows the current location's saved difficulty. The ungrouped event
		// quest list is always used here.
		Singleton<GlobalDataManager>.I.m_CommonSaveData.UpdateEventDifficulty(locationId, difficulty);
		AreaModel.Param.Difficulty lastDifficulty = Singleton<GlobalDataManager>.I.m_CommonSaveData.GetLastSelectEventDifficulty(Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId);
		m_LocationInfo.m_Quests = Singleton<GlobalDataManager>.I.m_CurrentEvent.GetQuestList(lastDifficulty);
		m_LocationInfo.m_ExclusiveQuest = Singleton<GlobalDataManager>.I.m_CurrentEvent.exclusiveQuests;
		ChangePlace(Place.Location, null, true);
	}

	/// <summary> ロケーションのタブ切り替え </summary>
	private void OnChangeTabLocation(int locationId)
	{
		// Only locations belonging to a LOCATION_TAB group react; the chosen tab is saved per
		// group id before switching.
		QuestListModel.LocationGroupInfo groupInfo = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.FindLocationGroupByLocationId(locationId, QuestListModel.LocationGroupInfo.AssetUsage.LOCATION_TAB);
		if (groupInfo != null)
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.SetLastTabLocationId(groupInfo.groupId, locationId);
			ChangePlaceLocationToLocation(locationId);
			CreateLocationBlackBg(locationId);
		}
	}

	/// <summary> ロケーションの黒背景を作成 </summary>
	private void CreateLocationBlackBg(int locationId)
	{
		// The overlay is only added when a new location group is open and the newly opened
		// location is not the one being shown.
		if (!IsOpenNewLocationGroup(locationId))
		{
			return;
		}
		LocationModel.Param newLocation = SearchNewLocationModel();
		if (newLocation == null)
		{
			return;
		}
		if (newLocation.locationId == locationId)
		{
			return;
		}
		DestroyLocationBg();
		// DestroyLocationBg has just nulled the field, so a fresh overlay is created every time
		// the checks pass: a dummy texture tinted black at alpha 0.5, placed under the blur render
		// texture's parent.
		if (m_locationBG == null)
		{
			m_locationBG = (GameObject)Instantiate(Resources.Load("UI/Prefabs/Area/LocationBG"));
			m_locationBG.transform.parent = m_MapInfo.m_BlurRT.gameObject.transform.parent;
			m_locationBG.transform.localScale = Vector3.one;
			m_locationBG.transform.position = Vector3.zero;
			UITexture texture = m_locationBG.GetComponent<UITexture>();
			texture.mainTexture = (Texture)Resources.Load("Common/Textures/dummy");
			texture.color = new Color(0f, 0f, 0f, 0.5f);
		}
	}

	/// <summary> ロケーションの背景を削除 </summary>
	private void DestroyLocationBg()
	{
		if (m_locationBG != null)
		{
			Destroy(m_locationBG);
			m_locationBG = null;
		}
	}

	/// <summary> ロケーションから別のロケーションへ切り替え </summary>
	private void ChangePlaceLocationToLocation(int locationId)
	{
		// FirstOrDefault leaves m_CurrentLocation null when the area has no location with this id;
		// the quest list is every area quest at that location.
		Singleton<GlobalDataManager>.I.m_CurrentLocation = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.locations.FirstOrDefault(o => o.locationId == locationId);
		m_LocationInfo.m_Quests = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.quests.FindAll(o => o.locationId == locationId);
		ChangePlace(Place.Location, null, true);
	}

	/// <summary> イベントロケーションのグループ切り替え </summary>
	private void ChangeEventLocationGroup(LocationEventModel.Param location, int groupInfoIndex)
	{
		LocationEventModel.GroupInfo groupInfo = location.GetGroupInfo(groupInfoIndex);
		// Difficulty is read for the current location, while the quest ids come from the passed
		// location's group at groupInfoIndex.
		AreaModel.Param.Difficulty difficulty = Singleton<GlobalDataManager>.I.m_CommonSaveData.GetLastSelectEventDifficulty(Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId);
		m_LocationInfo.m_Quests = Singleton<GlobalDataManager>.I.m_CurrentEvent.GetGroupedQuestList(difficulty, location.GetGroupQuestIds(groupInfo.id));
		if (m_LocationInfo.m_Quests != null)
		{
			// The group is saved as last selected only when a quest list came back.
			Singleton<GlobalDataManager>.I.m_CommonSaveData.UpdateLastSelectEventGroup(location.locationId, groupInfo.id);
		}
		string bgmName = GetCurrentLocationBgmName();
		// Whether the track changes is decided before ChangePlace, so it compares the new group's
		// bgm with the track playing before the switch.
		bool isChangeBgm = !string.IsNullOrEmpty(bgmName) && Singleton<SoundManager>.I.m_LastBgm != bgmName;
		ChangePlace(Place.Location, null, true);
		if (isChangeBgm)
		{
			Singleton<SoundManager>.I.PopBgm(false);
		}
	}

	/// <summary> クエストリストの更新演出 </summary>
	private void PostRefreshQuestList(Action onComplete)
	{
		StartCoroutine(_PostRefreshQuestList(onComplete));
	}

	private IEnumerator _PostRefreshQuestList(Action onComplete)
	{
		// With no quest list items the callback runs at once.
		if (m_LocationInfo.m_QuestListItems == null || m_LocationInfo.m_QuestListItems.Count <= 0)
		{
			if (onComplete != null)
			{
				onComplete();
			}
			yield break;
		}
		List<Vector3> prevPositionList = new List<Vector3>();
		for (int i = 0; i < m_LocationInfo.m_QuestListItems.Count; i++)
		{
			Transform trs = m_LocationInfo.m_QuestListItems[i].transform;
			prevPositionList.Add(trs.localPosition);
			// Every item is first pushed 1500 units to the right in local space and then tweened
			// back to its saved position.
			trs.localPosition += new Vector3(1500f, 0f, 0f);
		}
		float time = 0.2f;
		float perDelay = 0.1f;
		int count = 0;
		for (int i = 0; i < m_LocationInfo.m_QuestListItems.Count; i++)
		{
			Transform trs = m_LocationInfo.m_QuestListItems[i].transform;
			Vector3 endPos = prevPositionList[i];
			// count ends as the smaller of the item count and QuestListItemTweenCount, and each
			// finished tween decrements it. With 5 items and a limit of 3, count is 3; item i
			// finishes at 0.1*i + 0.2 s, so the wait ends at 0.4 s after item 2, while items 3 and
			// 4 are still moving.
			if (m_LocationInfo.QuestListItemTweenCount > count)
			{
				count++;
			}
			iTween.MoveTo(trs.gameObject, iTween.Hash(
				"position", endPos,
				"islocal", true,
				"time", time,
				"delay", perDelay * i,
				"oncompletetarget", gameObject,
				"oncomplete", new Action(() => { count--; })));
		}
		while (count > 0)
		{
			yield return null;
		}
		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary> エリア拡張UIの事前読み込み </summary>
	private void PreloadExtendUI(Action onComplete)
	{
		// The area path list is copied twice, once into pathList and again by ToList, before being
		// handed to the loader; onComplete runs from the loader's callback.
		List<string> pathList = new List<string>();
		List<string> areaPathList = GetPreloadAreaExtendUIPath();
		if (areaPathList.Count > 0)
		{
			pathList.AddRange(areaPathList);
		}
		Singleton<ResourceManager>.I.LoadAsyncRequest(pathList.ToList(), gameObject, asset =>
		{
			if (onComplete != null)
			{
				onComplete();
			}
		}, true, false, true);
	}

	/// <summary> エリア拡張UIの読み込みパスを取得 </summary>
	private List<string> GetPreloadAreaExtendUIPath()
	{
		List<string> pathList = new List<string>();
		// An empty list is returned when the data manager, the current area or its quest list is
		// missing.
		if (!Singleton<GlobalDataManager>.IsValid())
		{
			return pathList;
		}
		if (Singleton<GlobalDataManager>.I.m_CurrentArea == null)
		{
			return pathList;
		}
		if (Singleton<GlobalDataManager>.I.m_CurrentArea.questList == null)
		{
			return pathList;
		}
		QuestListModel.Param questList = Singleton<GlobalDataManager>.I.m_CurrentArea.questList;
		if (questList.HasLocationGroup)
		{
			pathList.AddRange(questList.GetLocationGroupAssetPathList());
		}
		if (questList.locationSituations != null)
		{
			for (int i = 0, max = questList.locationSituations.Count; i < max; i++)
			{
				LocationSituation situation = questList.locationSituations[i];
				LocationModel.Param location = questList.FindLocationById(situation.locationId);
				// Each situation's prefab is loaded from Resources only to reach its
				// ILocationSituationView, which appends its own paths to pathList by ref.
				ILocationSituationView view = GameObjectExtension.GetInterface<ILocationSituationView>(Resources.Load(situation.GetPrefabPath()) as GameObject);
				view.CollectPreloadPath(location, situation, ref pathList);
			}
		}
		return pathList;
	}

	/// <summary> イベント拡張UIの事前読み込み </summary>
	private void PreloadEventExtendUI(Action onComplete)
	{
		// Same flow as PreloadExtendUI, using the event location paths.
		List<string> pathList = new List<string>();
		List<string> eventPathList = GetPreloadEventLocationExtendUIPath();
		if (eventPathList.Count > 0)
		{
			pathList.AddRange(eventPathList);
		}
		Singleton<ResourceManager>.I.LoadAsyncRequest(pathList.ToList(), gameObject, asset =>
		{
			if (onComplete != null)
			{
				onComplete();
			}
		}, true, false, true);
	}

	/// <summary> イベントロケーション拡張UIの読み込みパスを取得 </summary>
	private List<string> GetPreloadEventLocationExtendUIPath()
	{
		List<string> pathList = new List<string>();
		if (!Singleton<GlobalDataManager>.IsValid())
		{
			return pathList;
		}
		if (Singleton<GlobalDataManager>.I.m_CurrentEvent == null)
		{
			return pathList;
		}
		if (Singleton<GlobalDataManager>.I.m_CurrentEvent.events == null)
		{
			return pathList;
		}
		List<LocationEventModel.Param> events = Singleton<GlobalDataManager>.I.m_CurrentEvent.events;
		// Hard-tab asset paths are deduplicated through the HashSet: three events with two sharing
		// one hard path add two entries. Group asset paths added afterwards are not deduplicated.
		HashSet<string> hardPathSet = new HashSet<string>();
		string[] hardPaths = events.Where(o => !string.IsNullOrEmpty(o.hardTabAssetName)).Select(o => o.HardAssetPath).ToArray();
		for (int i = 0; i < hardPaths.Length; i++)
		{
			hardPathSet.Add(hardPaths[i]);
		}
		if (hardPathSet.Count > 0)
		{
			pathList.AddRange(hardPathSet);
		}
		for (int i = 0; i < events.Count; i++)
		{
			LocationEventModel.Param eventLocation = events[i];
			if (eventLocation.HasGroupInfo)
			{
				pathList.Add(eventLocation.GetEventGroupAssetPath);
			}
		}
		// The jet travel icon path is appended last, only when the event names a stamp asset.
		string jetTravelStampAsset = Singleton<GlobalDataManager>.I.m_CurrentEvent.jetTravelStampAsset;
		if (!string.IsNullOrEmpty(jetTravelStampAsset))
		{
			pathList.Add(AssetModel.JetTravel.GetButtonCampaignIconPath(jetTravelStampAsset));
		}
		return pathList;
	}

	/// <summary> 新しいロケーションを開く </summary>
	private void OpenNewLocation()
	{
		AreaExtendData.BasicParam.OpenNewLocationParam openNewLocationParam = m_MapInfo.GetOpenNewLocationParam;
		// Nothing happens when the map's open-new-location setting is disabled or no new location
		// is found.
		if (!openNewLocationParam.enable)
		{
			return;
		}
		LocationModel.Param location = SearchNewLocationModel();
		if (location != null)
		{
			AreaTownTypeCamera townCamera = m_MapInfo.m_3DCamera.GetComponent<AreaTownTypeCamera>();
			UI_AreaObject npcObj = GetLocationNpcObj(location.locationId);
			if (townCamera != null && npcObj != null)
			{
				HidePlaceMapUI(Place.None);
				// FrontalCollider is set for the duration of the camera zoom toward the location's
				// NPC and cleared in the zoom callback before the location opens; without a town
				// camera or NPC object the location opens directly.
				Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
				townCamera.ZoomLocationNpc(npcObj, () =>
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					OnLocation(location);
				});
			}
			else
			{
				OnLocation(location);
			}
		}
	}
}
