/*
 * Drives every screen transition of the area UI: the target place picks a switch case, and inside
 * it the previous place, still held in m_CurrentPlace, picks which panels are shown or hidden and
 * which animation chain runs. Transitions are chains of callbacks (blur in/out, slide animations,
 * coroutines, async resource loads), so much of the work finishes after the method has returned.
 * m_CurrentPlace is overwritten with the target as soon as the switch has started those chains, so
 * deferred callbacks see the new place. Shared state includes the global current location and
 * quest, the friend list item, and the place GameObjects toggled with SetActive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UI_Area
{
	/// <summary>
	/// Switches from m_CurrentPlace to place. currentFriendListItem is stored for later use and
	/// isRefreshQuestList is passed on to OnStartToLocation. When the target is Location it also
	/// picks the refresh branch, for any previous place not tested before it.
	/// </summary>
	private void ChangePlace (UI_Area.Place place, UI_FriendListItem currentFriendListItem = null, bool isRefreshQuestList = false)
	{
		// When the target place does not pass the BGM check, CheckRevertQuestListBGM runs before
		// any UI changes.
		if (!IsValidLocationChangeBGM (place)) {
			CheckRevertQuestListBGM ();
		}

		// Stored on every call, so a call without the argument resets it to null.
		m_currentFriendListItem = currentFriendListItem;
		// These three helpers get the target place before any branching, so they act on the
		// destination whatever the origin is.
		HidePlaceMapUI (place);
		ChangeTopUIVisible (place);
		UpdateDispNewStatus (place);
		// Only the EventSelect-to-Location path assigns this, inside an async load callback. Every
		// other path passes null to OnStartToLocation.
		Texture preloadedEventBg = null;

		switch (place) {
		case UI_Area.Place.Map:
				// With ClearLastLocation set, the saved last location id is reset to 0 on every
				// return to the map.
				if (m_MapInfo.ClearLastLocation) {
					Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId = 0;
				}

				OnStartToMap ();
				// Each origin first puts away its own panel, then blurs the map back in and turns
				// the tutorial fingers back on before OnCompleteToMapSequence.
				if (m_CurrentPlace == UI_Area.Place.Location) {
					m_PlaceLocation.SetActive (false);
					m_CommonBG.SetActive (false);
					m_MapInfo.AnimateBlurIn (delegate() {
						m_AreaLocations.ForEach(delegate(UI_AreaLocation x) {
							x.SetTutorialFingerEnable(true);
						});
						OnCompleteToMapSequence ();
					});
				} else if (m_CurrentPlace == UI_Area.Place.EventSelect) {
					Singleton<OutGameManager>.I.RequestEventListDetailActionLog ();

					m_CommonBG.SetActive (true);
					// The common background is reinitialised in non-event mode (false) while the
					// event list slides out backward. The map blur starts only after that slide
					// ends.
					UI_CommonBG commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
					commonBG.Init ();
					commonBG.SetCommonBGMode (false);

					m_PlaceEventSelect.SetActive (true);
					m_EventSelectInfo.AnimateToBackward (delegate() {
						m_PlaceEventSelect.SetActive (false);
						m_CommonBG.SetActive (false);
						m_MapInfo.AnimateBlurIn (delegate() {
							m_AreaLocations.ForEach(delegate(UI_AreaLocation x) {
								x.SetTutorialFingerEnable(true);
							});
							OnCompleteToMapSequence ();
						});
					});

					// The scene change callback is dropped when leaving event select for the map.
					onChangeScene = null;
				} else if (m_CurrentPlace == UI_Area.Place.SearchNum) {
					m_PlaceSearchNum.SetActive (true);
					m_SearchNumInfo.AnimateToForward (delegate() {
						m_PlaceSearchNum.SetActive (false);
						m_MapInfo.AnimateBlurIn (delegate() {
							m_AreaLocations.ForEach(delegate(UI_AreaLocation x) {
								x.SetTutorialFingerEnable(true);
							});
							OnCompleteToMapSequence ();
						});
					});
				} else if (m_CurrentPlace == UI_Area.Place.Coop) {
					m_CoopInfo.Close ();
					m_PlaceCoop.SetActive (false);
					m_CommonBG.SetActive (false);
					m_MapInfo.AnimateBlurIn (delegate() {
						m_AreaLocations.ForEach(delegate(UI_AreaLocation x) {
							x.SetTutorialFingerEnable(true);
						});
						OnCompleteToMapSequence ();
					});
				} else {
					// Any other origin, such as Deck, Friend or FourStar, just blurs the map in
					// and finishes.
					m_MapInfo.AnimateBlurIn (OnCompleteToMapSequence);
				}
				break;
		case UI_Area.Place.EventSelect:
			if (m_CurrentPlace == UI_Area.Place.Map) {
				// Coming from the map, the event banner and tutorial fingers are turned off and
				// SetOverAll(true) is held until the event list has been set up.
				if (m_MapInfo.m_EventBanner != null) {
					m_MapInfo.m_EventBanner.SetEnable (false);
				}
				SetOverAll (true);

				m_PlaceEventSelect.SetActive (false);
				m_CommonBG.SetActive (false);
				m_AreaLocations.ForEach (delegate(UI_AreaLocation x) {
					x.SetTutorialFingerEnable(false);
				});
				// This predicate is handed to WaitForEnabled with the continuation, tying the
				// event list setup to the area menu reaching ViewState.Hide after the blur-out.
				Func<bool> isAreaMenuHidden = () => m_MapInfo.m_AreaMenu.GetViewState == UI_AreaMenu.ViewState.Hide;

				// FrontalCollider stays true from here until the continuation inside
				// WaitForEnabled sets it back to false.
				Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
				m_MapInfo.AnimateBlurOut (delegate() {
					StartCoroutine (WaitForEnabled(isAreaMenuHidden, delegate() {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						m_CommonBG.SetActive (true);
						UI_CommonBG commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
						commonBG.Init ();
						commonBG.SetCommonBGMode (true);
						OnStartToEventSelect ();
						// The slide-in callback is empty. OnCompleteToEventSelect and
						// SetOverAll(false) run right after the animation starts, not when it
						// ends.
						m_EventSelectInfo.AnimateFromBackWard (delegate() {
						});
						OnCompleteToEventSelect ();
						SetOverAll (false);
					}));
				});
			} else if (m_CurrentPlace == UI_Area.Place.Location) {
				OnStartToEventSelect ();

				// Going back from a location clears the selected weapon enhance group and closes
				// that location view before the event list comes in.
				m_selectWeaponEnhanceGroup = null;
				SetShowLocationName(true);
				CloseWeaponEnhanceLocation ();

				m_LocationInfo.m_LocationName.SetActive (m_showLocationName);
				// Setup of the common background and the forward slide are delayed by one frame
				// through WaitOneFrame.
				StartCoroutine(WaitOneFrame(() => {
					UI_CommonBG commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
					commonBG.Init ();
					commonBG.SetCommonBGMode (true);
					m_EventSelectInfo.AnimateFromForward (delegate() {
						m_EventSelectInfo.MovePositionToInsideImmediate ();
						OnCompleteToEventSelect ();
					});
				}));
			} else {
				OnStartToEventSelect ();
				OnCompleteToEventSelect ();
			}
			// Every case except Map removes the pinch handler. The Map case leaves the
			// subscription as it is.
			Gesture.onPinchE -= OnPinch;
			break;
		case UI_Area.Place.Location:
				// The map blur goes out when the location background is shown and comes in when it
				// is hidden.
				if (!HideLocationBg) {
					m_MapInfo.AnimateBlurOut (() => { });
				} else {
					m_MapInfo.AnimateBlurIn (() => { });
				}

				// The action log gets the current location id unless the location is being
				// re-entered from the friend screen.
				if (m_CurrentPlace != UI_Area.Place.Friend) {
					Singleton<OutGameManager>.I.userActionLog.eventList.detail.SetLocationId(Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId);
				}
				int locationId = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
				QuestEventListModel.RouteTalkData locationTalkData = UI_LocationTalk.GetLocationTalkData(locationId);
				// When the location has talk data, FrontalCollider is set to true. No path in this
				// method sets it back to false.
				if (locationTalkData != null) {
					Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
				}

				if (m_CurrentPlace == UI_Area.Place.Map) {
					SetOverAll (true);
					// Chain from the map: server data coroutine, then
					// EventTowerModel.RequestQuestList, then a wait of m_EaseTimeBlurOut seconds,
					// then a wait for the location texture, and only then the location panel is
					// shown and animated in.
					Action MapToLocation =  delegate() {
						Util.InvokeAfterCoroutine(this, StartCoroutine(RequestServerDataCoroutine()), () => {
							EventTowerModel.RequestQuestList(this, Singleton<GlobalDataManager>.I.m_CurrentLocation, () => {
								if (m_MapInfo.m_EventBanner != null) {
									m_MapInfo.m_EventBanner.SetEnable(false);
								}

								m_PlaceLocation.SetActive(false);
								m_CommonBG.SetActive(false);
								m_LocationInfo.m_WindowImage.SetActive(false);
								m_AreaLocations.ForEach(delegate(UI_AreaLocation x) {
									x.SetTutorialFingerEnable(false);
								});
								// A leftover tutorial finger for a location is destroyed and its
								// reference is cleared, so it is never destroyed twice.
								if(null != m_FingerObjLocation) {
									UnityEngine.GameObject.Destroy(m_FingerObjLocation);
									m_FingerObjLocation = null;
								}
								// The delay equals the map's blur-out ease time, so the location
								// is set up after the blur has finished.
								Util.InvokeAfterSeconds(this, m_MapInfo.m_EaseTimeBlurOut, () => {
									SetShowLocationName(true);
									DestroyAdditionalEventButton();
									SetupWeaponEnhanceLocation();

									OnStartToLocation (isRefreshQuestList, preloadedEventBg);
									// The panel is kept inactive while OnStartToLocation fills it.
									// It is turned on only once WaitLocationTextureLoad calls
									// back.
									m_PlaceLocation.SetActive (false);

									StartCoroutine (WaitLocationTextureLoad(() => {
										m_PlaceLocation.SetActive (true);
										m_LocationInfo.m_WindowImage.SetActive(true);
										SetupEventBoardQuestObjects ();
										SetupEventMessage (m_PlaceLocation.transform);
										SetupTradeShopButton (m_PlaceLocation.transform);
										SetupAdditionalEventButton ();
										SetupEventRecordStatusUI ();
										SetupHandicapUI();
										SetupEventTowerUI();
										MoveMissionButtonPosition();

										m_LocationInfo.m_LocationName.SetActive (m_showLocationName);

										UI_CommonBG commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
										commonBG.Init ();
										// Height 0 here, unlike the Friend, FourStar and Deck
										// returns, which set CommonBGHeight directly.
										commonBG.Height = 0;
										if (!HideLocationBg) {
											m_LocationInfo.AnimateLocationImageFadeIn(()=> { });
										}
										m_LocationInfo.AnimateFromBackWard (delegate() {
											OnCompleteToLocation ();
										}, true);
									}));
								});
							});
						});
					};

					// The assets to preload are the talk item atlas, if its path is non-empty,
					// plus every passive item UI path.
					List<string> pathList = new List<string>();
					string maze_path = Singleton<GlobalDataManager>.I.m_CurrentLocation.GetTalkItemImageAtlasPath();
					if (!string.IsNullOrEmpty(maze_path) && !pathList.Contains(maze_path)) {
						pathList.Add(maze_path);
					}
					pathList.AddRange(Singleton<GlobalDataManager>.I.m_CurrentLocation.GetPassiveItemUIPath());

					// With nothing to load, the chain starts at once. Otherwise it starts from the
					// ResourceManager completion callback.
					if (0 < pathList.Count) {
						Singleton<ResourceManager>.I.LoadAsyncRequest (pathList, this, (asset) => {
							MapToLocation.Invoke();
						}, true);
					} else {
						MapToLocation.Invoke ();
					}
				} else if (m_CurrentPlace == UI_Area.Place.EventSelect) {
					SetOverAll (true);
					List<string> pathList = new List<string> ();
					// Unlike the map path, the event background image is preloaded here too, when
					// the location uses one.
					if(Singleton<GlobalDataManager>.I.m_CurrentLocation.IsEventBgImage())
					{
						pathList.Add (Singleton<GlobalDataManager>.I.m_CurrentLocation.GetImageAssetPath());
					}
					string maze_path = Singleton<GlobalDataManager>.I.m_CurrentLocation.GetTalkItemImageAtlasPath();
					if (!string.IsNullOrEmpty(maze_path) && !pathList.Contains(maze_path)) {
						pathList.Add(maze_path);
					}
					pathList.AddRange(Singleton<GlobalDataManager>.I.m_CurrentLocation.GetPassiveItemUIPath());
					if (0 < pathList.Count) {
						// Loading on every event list item is stopped before this load is
						// requested.
						for (int i = 0, count = m_EventSelectInfo.m_EventLocationListItems.Count; i < count; i++) {
							m_EventSelectInfo.m_EventLocationListItems[i].StopLoading();
						}
						Singleton<ResourceManager>.I.LoadAsyncRequest (pathList, this, (asset) => {
							string image_path = Singleton<GlobalDataManager>.I.m_CurrentLocation.GetImageAssetPath();
							if (asset.results.ContainsKey(image_path)) {
								// The lambda captures preloadedEventBg, so the texture assigned
								// here is the one OnStartToLocation reads later in this branch.
								preloadedEventBg = asset.results[image_path].asset as Texture;
							}
							// Clearing the list is the completion signal: loadComplete below tests
							// pathList.Count == 0. Example: 3 paths requested means waiting until
							// this callback clears them; 0 paths means no request is made and the
							// wait passes at once.
							pathList.Clear();
						}, true);
					}

					m_PlaceLocation.SetActive(false);
					m_AreaLocations.ForEach(delegate(UI_AreaLocation x) {
						x.SetTutorialFingerEnable(false);
					});
					// The event list slides out forward first. The location is built after that
					// slide, the load signal and one extra frame.
					m_EventSelectInfo.AnimateToForward(delegate() {
						Func<bool> loadComplete = () => {return 0 == pathList.Count;};
						DestroyAdditionalEventButton();
						StartCoroutine(WaitForEnabled(loadComplete, () => {
							StartCoroutine(WaitOneFrame(() => {
								SetShowLocationName(true);
								SetupEventBoardQuestObjects();
								SetupEventMessage(m_PlaceLocation.transform);
								SetupTradeShopButton(m_PlaceLocation.transform);
								SetupEventRecordStatusUI();
								SetupWeaponEnhanceLocation();
								MoveMissionButtonPosition ();
								SetupHandicapUI();

								UI_CommonBG commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
								commonBG.Init ();
								commonBG.SetCommonBGMode (false);
								OnStartToLocation (isRefreshQuestList, preloadedEventBg);
								SetupEventTowerUI();
								m_LocationInfo.m_LocationName.SetActive (m_showLocationName);

								StartCoroutine (WaitLocationTextureLoad (() => {
									m_PlaceLocation.SetActive(true);
									// Only after the texture wait are the location panel, common
									// background and window image shown and the fade and backward
									// slide started.
									m_CommonBG.SetActive (true);
									m_LocationInfo.m_WindowImage.SetActive(true);
									m_LocationInfo.AnimateLocationImageFadeIn(()=> { });
									m_LocationInfo.AnimateFromBackWard (() => {
										OnCompleteToLocation();
									});

									SetupAdditionalEventButton ();
								}));
							}));
						}));
					});
				} else if (m_CurrentPlace == UI_Area.Place.Friend) {
					// Returning from Friend rebuilds the location with no slide. Running tweens
					// are stopped and the buttons are put back at their stored entered positions.
					OnStartToLocation(isRefreshQuestList, preloadedEventBg);
					SetupWeaponEnhanceLocation();
					m_PlaceFriend.SetActive (false);
					m_PlaceLocation.SetActive (true);
					// 一時的にtween止める
					iTween.Stop (m_LocationInfo.m_BtnBack);
					iTween.Stop (m_LocationInfo.m_BtnDetail);

					// enterモーション状態に設定
					m_LocationInfo.m_BtnBack.transform.localPosition = m_LocationInfo.m_BtnBackPos;
					m_LocationInfo.m_BtnDetail.transform.localPosition = m_LocationInfo.m_BtnDetailPos;
					if (null != m_LocationInfo.m_BtnUpdate) {
						iTween.Stop (m_LocationInfo.m_BtnUpdate);
						m_LocationInfo.m_BtnUpdate.transform.localPosition = m_LocationInfo.m_BtnUpdatePos;
					}

					// The location name and every quest list item get x = 0, their slid-in
					// position, so they appear already in place.
					Vector3 pos = m_LocationInfo.m_LocationName.transform.localPosition;
					pos.x = 0;
					m_LocationInfo.m_LocationName.transform.localPosition = pos;
					for (int i = 0; i < m_LocationInfo.m_QuestListItems.Count; ++i) {
						UI_QuestListItem quest_list_item = m_LocationInfo.m_QuestListItems[i];
						Vector3 qpos = quest_list_item.transform.localPosition;
						qpos.x = 0;
						quest_list_item.transform.localPosition = qpos;
					}
					// Both background heights are set from CommonBGHeight instead of calling Init.
					UI_CommonBG commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
					commonBG.Height = m_LocationInfo.CommonBGHeight;
					commonBG.HeightLocationImg = m_LocationInfo.CommonBGHeight;
					string path = Singleton<GlobalDataManager>.I.m_CurrentLocation.GetQuestListBgImagePath();
					// When the location has no quest list background image path, a black
					// background is created for it.
					if (string.IsNullOrEmpty(path)) {
						CreateLocationBlackBg(Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId);
					}

					OnCompleteToLocation();
				} else if (m_CurrentPlace == UI_Area.Place.FourStar) {
					OnStartToLocation(isRefreshQuestList, preloadedEventBg);
					m_PlaceFourStar.SetActive (false);
					m_PlaceLocation.SetActive (true);
					// 一時的にtween止める
					iTween.Stop (m_LocationInfo.m_BtnBack);
					iTween.Stop (m_LocationInfo.m_BtnDetail);

					// enterモーション状態に設定
					m_LocationInfo.m_BtnBack.transform.localPosition = m_LocationInfo.m_BtnBackPos;
					m_LocationInfo.m_BtnDetail.transform.localPosition = m_LocationInfo.m_BtnDetailPos;
					if (null != m_LocationInfo.m_BtnUpdate) {
						iTween.Stop (m_LocationInfo.m_BtnUpdate);
						m_LocationInfo.m_BtnUpdate.transform.localPosition = m_LocationInfo.m_BtnUpdatePos;
					}

					Vector3 pos = m_LocationInfo.m_LocationName.transform.localPosition;
					pos.x = 0;
					m_LocationInfo.m_LocationName.transform.localPosition = pos;
					for (int i = 0; i < m_LocationInfo.m_QuestListItems.Count; ++i) {
						UI_QuestListItem quest_list_item = m_LocationInfo.m_QuestListItems[i];
						Vector3 qpos = quest_list_item.transform.localPosition;
						qpos.x = 0;
						quest_list_item.transform.localPosition = qpos;
					}
					UI_CommonBG commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
					commonBG.Height = m_LocationInfo.CommonBGHeight;
					commonBG.HeightLocationImg = m_LocationInfo.CommonBGHeight;

					BoxCollider common_bg_collider = m_CommonBG.GetComponent<BoxCollider>();
					if (common_bg_collider != null) {
						common_bg_collider.enabled = true;
					}

					OnCompleteToLocation();
				} else if (isRefreshQuestList) {
					UI_CommonBG commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
					commonBG.Init ();
					OnStartToLocation(isRefreshQuestList, preloadedEventBg);

					// OnCompleteToLocation waits for PostRefreshQuestList to call back, after the
					// extra event button is set up.
					PostRefreshQuestList(() => {
						SetupAdditionalEventButton();
						OnCompleteToLocation();
					});

				} else if (m_CurrentPlace == UI_Area.Place.Deck) {
					OnStartToLocation(isRefreshQuestList, preloadedEventBg);
					SetShowLocationName(true);
					SetupEventTowerUI();
					SetupWeaponEnhanceLocation();
					m_LocationInfo.m_LocationName.SetActive(m_showLocationName);

					m_PlaceDeck.SetActive (false);
					m_PlaceLocation.SetActive (true);

					// Deck情報を破棄
					m_DeckInfo.HideMonsterModel ();
					m_DeckInfo.HideDeckBG ();

					// 一時的にtween止める
					iTween.Stop (m_LocationInfo.m_BtnBack);
					iTween.Stop (m_LocationInfo.m_BtnDetail);

					// enterモーション状態に設定
					m_LocationInfo.m_BtnBack.transform.localPosition = m_LocationInfo.m_BtnBackPos;
					m_LocationInfo.m_BtnDetail.transform.localPosition = m_LocationInfo.m_BtnDetailPos;
					if (null != m_LocationInfo.m_BtnUpdate) {
						iTween.Stop (m_LocationInfo.m_BtnUpdate);
						m_LocationInfo.m_BtnUpdate.transform.localPosition = m_LocationInfo.m_BtnUpdatePos;
					}

					Vector3 pos = m_LocationInfo.m_LocationName.transform.localPosition;
					pos.x = 0;
					m_LocationInfo.m_LocationName.transform.localPosition = pos;
					for (int i = 0; i < m_LocationInfo.m_QuestListItems.Count; ++i) {
						UI_QuestListItem quest_list_item = m_LocationInfo.m_QuestListItems[i];
						Vector3 qpos = quest_list_item.transform.localPosition;
						qpos.x = 0;
						quest_list_item.transform.localPosition = qpos;
					}
					UI_CommonBG commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
					commonBG.Height = m_LocationInfo.CommonBGHeight;
					commonBG.HeightLocationImg = m_LocationInfo.CommonBGHeight;
					string path = Singleton<GlobalDataManager>.I.m_CurrentLocation.GetQuestListBgImagePath();
					if (string.IsNullOrEmpty(path)) {
						CreateLocationBlackBg(Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId);
					}

					OnCompleteToLocation();
				} else {
					UI_CommonBG commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
					commonBG.Init ();
					OnStartToLocation(isRefreshQuestList, preloadedEventBg);
					if (m_CurrentPlace == UI_Area.Place.SearchNum) {
						SetupEventTowerUI();
					}

					m_LocationInfo.m_LocationName.SetActive (m_showLocationName);
					OnCompleteToLocation();
				}
				Gesture.onPinchE -= OnPinch;
				break;
		case UI_Area.Place.Friend:
			OnStartToFriend();
			m_MapInfo.AnimateBlurOut (() => { });
			// From Location, the location slides out forward. Only after that is the friend panel
			// turned on and slid in from the back.
			if (m_CurrentPlace == UI_Area.Place.Location) {
				m_PlaceLocation.SetActive (true);
				m_PlaceFriend.SetActive (false);
				CloseWeaponEnhanceLocation ();

				if(null != m_FingerObjFriend) {
					UnityEngine.GameObject.Destroy(m_FingerObjFriend);
					m_FingerObjFriend = null;
				}

				if (!HideLocationBg) {
					m_LocationInfo.AnimateLocationMoveOut(() => { });
				}
				m_LocationInfo.AnimateToForward (delegate() {
					m_PlaceFriend.SetActive (true);
					m_PlaceLocation.SetActive (false);
					m_FriendInfo.AnimateFromBackWard (delegate() {
						OnCompleteToFriend ();
					});
				});
			} else if (m_CurrentPlace == UI_Area.Place.Deck) {
				// The deck panel ends inactive and the friend panel active. Deck state is put away
				// and the friend screen is snapped to its entered layout.
				m_PlaceDeck.SetActive (true);
				m_PlaceFriend.SetActive (false);

				// Deck情報を破棄
				m_PlaceDeck.SetActive (false);
				m_PlaceFriend.SetActive (true);
				CloseWeaponEnhanceDeck ();

				m_DeckInfo.HideMonsterModel ();
				m_DeckInfo.HideDeckBG ();

				// tween止める
				iTween.Stop (m_FriendInfo.m_BtnBack);

				// enterモーション状態に設定
				m_FriendInfo.m_BtnBack.transform.localPosition = m_FriendInfo.m_BtnBackPos;

				// The friend screen's location name and every friend list item get x = 0, through
				// each item's GetGameObject.
				Vector3 pos = m_FriendInfo.m_LocationName.transform.localPosition;
				pos.x = 0;
				m_FriendInfo.m_LocationName.transform.localPosition = pos;
				for (int i = 0; i < m_FriendInfo.m_FriendListItems.Count; ++i) {
					IFriendListItem locableObject = m_FriendInfo.m_FriendListItems [i];
					Vector3 qpos = locableObject.GetGameObject ().transform.localPosition;
					qpos.x = 0;
					locableObject.GetGameObject ().transform.localPosition = qpos;
				}
				UI_CommonBG commonBG = m_FriendInfo.CommonBG.GetComponent<UI_CommonBG>();
				commonBG.Height = m_FriendInfo.CommonBGHeight;
				commonBG.HeightLocationImg = m_FriendInfo.CommonBGHeight;

				OnCompleteToFriend ();
			} else if (m_CurrentPlace == UI_Area.Place.Coop) {
				// From Coop, the coop info is closed and the friend screen is restored in place
				// without stopping tweens.
				m_CoopInfo.Close ();
				m_PlaceCoop.SetActive (false);
				m_PlaceFriend.SetActive (true);
				m_FriendInfo.m_BtnBack.transform.localPosition = m_FriendInfo.m_BtnBackPos;

				Vector3 pos = m_FriendInfo.m_LocationName.transform.localPosition;
				pos.x = 0;
				m_FriendInfo.m_LocationName.transform.localPosition = pos;
				for (int i = 0; i < m_FriendInfo.m_FriendListItems.Count; ++i) {
					IFriendListItem locableObject = m_FriendInfo.m_FriendListItems [i];
					Vector3 qpos = locableObject.GetGameObject ().transform.localPosition;
					qpos.x = 0;
					locableObject.GetGameObject ().transform.localPosition = qpos;
				}
				UI_CommonBG commonBG = m_FriendInfo.CommonBG.GetComponent<UI_CommonBG>();
				commonBG.Height = m_FriendInfo.CommonBGHeight;
				commonBG.HeightLocationImg = m_FriendInfo.CommonBGHeight;

				OnCompleteToFriend ();
			} else {
				OnCompleteToFriend ();
			}
			Gesture.onPinchE -= OnPinch;
			break;
		case UI_Area.Place.Deck:
				OnStartToDeck();

				// When the location background is hidden, the map is blurred in with the extra
				// true argument instead of blurred out.
				if (!HideLocationBg) {
					m_MapInfo.AnimateBlurOut (() => { });
				} else {
					m_MapInfo.AnimateBlurIn(() => { }, true);
				}

				if (m_CurrentPlace == UI_Area.Place.Friend) {
					m_PlaceFriend.SetActive (true);
					m_PlaceDeck.SetActive (false);

					if (!HideLocationBg) {
						m_FriendInfo.AnimateLocationImageMoveOut (() => { });
					}
					m_FriendInfo.AnimateToForward (delegate() {
						m_PlaceFriend.SetActive (false);
						m_PlaceDeck.SetActive (true);

						// Whether this is a special deck battle is read from GlobalDataManager and
						// passed to the deck slide-in, along with OnCompleteToDeck.
						bool isSpecialDeckBattle = Singleton<GlobalDataManager>.I.IsSpecialDeckBattle();
						m_DeckInfo.AnimateFromBackWard(OnCompleteToDeck, isSpecialDeckBattle);
					});
				} else if (m_CurrentPlace == UI_Area.Place.Location) {
					m_PlaceLocation.SetActive (true);
					m_PlaceDeck.SetActive (false);

					// When the deck info reports coop buttons, the common background is hidden.
					// Otherwise the location image is moved out if shown.
					if (m_DeckInfo.IsCreateCoopButtons ()) {
						m_CommonBG.SetActive (false);
					} else if (!HideLocationBg) {
						m_FriendInfo.AnimateLocationImageMoveOut (() => { });
					}
		
					m_LocationInfo.AnimateToForward (delegate() {
						m_PlaceDeck.SetActive (true);
						m_PlaceLocation.SetActive (false);
						bool isSpecialDeckBattle = Singleton<GlobalDataManager>.I.IsSpecialDeckBattle();
						m_DeckInfo.AnimateFromBackWard(OnCompleteToDeck, isSpecialDeckBattle);
					});
				} else if (m_CurrentPlace == UI_Area.Place.SearchNum) {
					m_PlaceSearchNum.SetActive (false);
					m_PlaceDeck.SetActive (true);
					bool isSpecialDeckBattle = Singleton<GlobalDataManager>.I.IsSpecialDeckBattle();
					m_DeckInfo.AnimateFromBackWard(OnCompleteToDeck, isSpecialDeckBattle);
				} else if (m_CurrentPlace == UI_Area.Place.Coop) {
					m_CoopInfo.Close ();
					m_PlaceCoop.SetActive (false);
					m_PlaceDeck.SetActive (true);
					bool isSpecialDeckBattle = Singleton<GlobalDataManager>.I.IsSpecialDeckBattle();
					m_DeckInfo.AnimateFromBackWard(OnCompleteToDeck, isSpecialDeckBattle);
				} else {
					// Any other origin completes the deck transition immediately.
					OnCompleteToDeck ();
				}
				Gesture.onPinchE -= OnPinch;
				break;
		case UI_Area.Place.Coop:
			// Coop difficulty source depends on the origin. From Friend it starts as the saved
			// last difficulty, and in event mode it is replaced by the current quest's hard value.
			// Any origin outside this list keeps the previous values.
			if (m_CurrentPlace == UI_Area.Place.Friend) {
				m_CoopInfo.isEventQuests = m_IsEventMode;
				m_CoopInfo.questDifficultyValue = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue;
				if (m_IsEventMode && Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_CurrentQuest != null) {
					m_CoopInfo.questDifficultyValue = Singleton<GlobalDataManager>.I.m_CurrentQuest.hard;
				}
			} else if (m_CurrentPlace == UI_Area.Place.SearchNum || m_CurrentPlace == UI_Area.Place.Location || m_CurrentPlace == UI_Area.Place.Deck) {
				// 直前でもマルチの室内ですでに選択済みのクエストで構築する
				m_CoopInfo.isEventQuests = Singleton<CoopManager>.I.RoomInfo.userLobby.isEvent;
				// Here both values come from the user lobby of the coop room info.
				m_CoopInfo.questDifficultyValue = Singleton<CoopManager>.I.RoomInfo.userLobby.hard;
			}
			OnStartToCoop();
			// Only the Friend origin animates. Every other origin calls OnCompleteToCoop right
			// after OnStartToCoop.
			if (m_CurrentPlace == UI_Area.Place.Friend) {
				m_PlaceFriend.SetActive (true);
				m_PlaceCoop.SetActive (false);

				if (!HideLocationBg) {
					m_FriendInfo.AnimateLocationImageMoveOut (() => {});
				}

				m_FriendInfo.AnimateToForward (delegate() {
					m_PlaceFriend.SetActive (false);
					m_PlaceCoop.SetActive (true);
					m_CoopInfo.AnimateFromBackWard (delegate(){
						OnCompleteToCoop();
					});
				});
			} else {
				OnCompleteToCoop ();
			}
			Gesture.onPinchE -= OnPinch;
			break;
		case UI_Area.Place.SearchNum:
				OnStartToSearchNum();
				// The search screen's slide-in starts only after the map blur-out finishes, and
				// the transition completes at the end of that slide.
				m_MapInfo.AnimateBlurOut(() => {
                    OnStartToSearchNumSlideIn();
                    m_SearchNumInfo.AnimateToBackWard(() => {
						OnCompleteToSearchNum();
					});
				});
				Gesture.onPinchE -= OnPinch;
				break;

		case UI_Area.Place.FourStar:
            OnStartToFourStar();
            // From Location, the friend tutorial finger is destroyed and the location slides out
            // forward before the four-star panel is turned on.
            if (m_CurrentPlace == UI_Area.Place.Location) {
                m_PlaceLocation.SetActive(true);
                m_PlaceFourStar.SetActive(false);

                if (null != m_FingerObjFriend) {
                    UnityEngine.GameObject.Destroy(m_FingerObjFriend);
                    m_FingerObjFriend = null;
                }

                // 4クリアの場合は降臨クエストのトライアル敵のアイコン配置によりBg非表示を行わない
                bool isQuestTrialNpcWeaponView = Singleton<GlobalDataManager>.I.m_CurrentQuest.Npc.Count <= 5 || Singleton<GlobalDataManager>.I.m_CurrentQuest.QuestTrialNpcIconType == QuestModel.Param.TrialNpcIconType.WEAPON_TYPE;
                // Example: a quest with 3 NPCs, or with WEAPON_TYPE icons, skips the background
                // move-out. One with 6 NPCs and another icon type moves it out, unless
                // HideLocationBg is set.
                if (!HideLocationBg && !isQuestTrialNpcWeaponView) {
                    m_LocationInfo.AnimateLocationMoveOut(() => { });
                }
                m_LocationInfo.AnimateToForward(() => {
                    m_PlaceFourStar.SetActive(true);
                    m_PlaceLocation.SetActive(false);
                    OnCompleteToFourStar();
                });
            } else {
                // Any other origin completes immediately with no panel changes.
                OnCompleteToFourStar();
            }
			Gesture.onPinchE -= OnPinch;
			break;
		}
		// 現在地のセット
		m_CurrentPlace = place;
	}

}
