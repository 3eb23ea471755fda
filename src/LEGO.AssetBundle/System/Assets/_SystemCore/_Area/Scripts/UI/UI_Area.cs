/*
 * Switches the area screen between its places: location, helper list, deck, coop room, room-number
 * search and four-star selection. Each OnStartTo method calls SetOverAll(true), turns the place
 * roots on or off and builds that place's content. The OnCompleteTo methods run after a
 * transition: they destroy leftovers, start tutorials, call SetOverAll(false) and ForceRefresh.
 * State is shared through Singleton<GlobalDataManager> (current location, quest, event, helper
 * selection and save data) and through UI_Area fields. Button callbacks built here move on by
 * calling ChangePlace.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UI_Area : UIController
{
	/// <summary>
	/// Picks the difficulty toggle for the current event location. It uses the built-in
	/// m_LocationInfo.m_EventDifficult, or a prefab loaded from HardAssetPath when hardTabAssetName
	/// is set. It registers OnChangeEventDifficulty on that toggle, then shows it with lock flags
	/// only if the event has a hard or nightmare mode.
	/// </summary>
	private void SetEventDifficultButton()
	{
		var locationId = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
		// First() throws if no event in m_CurrentEvent has the current locationId, so the current
		// event must contain this location.
		var data = Singleton<GlobalDataManager>.I.m_CurrentEvent.events.Where(o => o.locationId == locationId).First();

		var differeceToggle = m_LocationInfo.m_EventDifficult;
		// Cleared first so a prefab toggle from an earlier location is not reused when this event
		// has no hard tab asset.
		m_BundleEventDifficult = null;
		if (!string.IsNullOrEmpty(data.hardTabAssetName))
		{
			// Loads and instantiates synchronously; SetParent with false keeps the prefab's local
			// layout under m_EventUIRoot.
			var go = (GameObject)Instantiate(Singleton<ResourceManager>.I.Load(data.HardAssetPath));
			go.transform.SetParent(m_LocationInfo.m_EventUIRoot, false);
			m_BundleEventDifficult = go.GetComponent<UI_AreaEventDifficult>();
			
			// 隠された特殊ツマミのトグルを外部リソースで上書きしたときに、
			// 普段使っている方をアクティブにならないようにしている
			differeceToggle = m_BundleEventDifficult;
			m_LocationInfo.m_EventDifficult.gameObject.SetActive(false);
		}
		// The listener is attached even when the toggle is hidden below.
		differeceToggle.AddListenr(locationId, OnChangeEventDifficulty);

		var eventModel = Singleton<GlobalDataManager>.I.m_CurrentEvent.events.Find((LocationEventModel.Param e) => { return e.locationId == locationId; });
		if (eventModel != null && (eventModel.HasHardMode || eventModel.HasNightmareMode))
		{
			differeceToggle.gameObject.SetActive(true);
			m_LocationInfo.m_LocationName.SetActive(false);

			var locks = new List<bool>();
			// Index 0 is the normal difficulty and is never locked; hard and nightmare follow only
			// if present. An event with only nightmare gives [false, IsLockNightmare], two
			// entries.
			locks.Add(false);
			if (eventModel.HasHardMode) { locks.Add(eventModel.IsLockHard); }
			if (eventModel.HasNightmareMode) { locks.Add(eventModel.IsLockNightmare); }

			var lastDifficulty = Singleton<GlobalDataManager>.I.m_CommonSaveData.GetLastSelectEventDifficulty(locationId);
			// The per-location saved difficulty becomes the toggle's initial selection.
			var diff = UI_AreaEventDifficult.ConvertDifficulty(lastDifficulty);
			differeceToggle.Setup(diff, locks.ToArray());
			SetShowLocationName(false);
		}
		else
		{
			// With no hard or nightmare mode, the location name returns to the m_showLocationName
			// setting.
			differeceToggle.gameObject.SetActive(false);
			m_LocationInfo.m_LocationName.SetActive(m_showLocationName);
		}
	}

	/// <summary>
	/// Destroys any existing web view button, then asynchronously loads the current location's
	/// webviewButton prefab. On completion it instantiates the prefab under _parent and passes it
	/// the url and shouldDisplayNew flag.
	/// </summary>
	private void CreateLocationWebViewButton(Transform _parent)
	{
		if (m_webviewButton != null)
		{
			Destroy(m_webviewButton);
			m_webviewButton = null;
		}

		if ((Singleton<GlobalDataManager>.I.m_CurrentLocation.webviewButton != null) && (!string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CurrentLocation.webviewButton.prefab)))
		{
			List<string> _assetPaths = new List<string>();
			_assetPaths.Add(Singleton<GlobalDataManager>.I.m_CurrentLocation.webviewButton.prefab);

			Singleton<ResourceManager>.I.LoadAsyncRequest(_assetPaths, this,
				(asset) =>
				{
					// results is keyed by the asset path that was requested.
					m_webviewButton = Instantiate(asset.results[Singleton<GlobalDataManager>.I.m_CurrentLocation.webviewButton.prefab].asset) as GameObject;
					m_webviewButton.transform.SetParent(_parent, false);
					CreateAdditionalWebViewButton(m_webviewButton, Singleton<GlobalDataManager>.I.m_CurrentLocation.webviewButton.url, Singleton<GlobalDataManager>.I.m_CurrentLocation.webviewButton.shouldDisplayNew);
				}, true
			);
		}
	}

	/// <summary>
	/// Sets up the location place. If isRefreshQuestList is false, the background texture and
	/// shader are cleared so the previous location's image is not shown before the new one is set.
	/// preloadedEventBg is used only for event locations with their own background image.
	/// </summary>
	private void OnStartToLocation(bool isRefreshQuestList, Texture preloadedEventBg)
	{
		SetOverAll(true);

		m_CommonBG.SetActive(true);

		m_PlaceEventSelect.SetActive(false);
		m_PlaceLocation.SetActive(true);
		m_PlaceFriend.SetActive(false);
		m_PlaceFourStar.SetActive(false);
		m_PlaceSearchNum.SetActive(false);

		m_LocationInfo.m_WindowImageBG.transform.localPosition = this.locationWindowImageBGPosition;
		m_LocationInfo.m_WindowImageBG.SetActive(true);

		// Records this location as the last visited one in the common save data.
		Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;

		m_LocationInfo.SetLocationName(Singleton<GlobalDataManager>.I.m_CurrentLocation.name);
		m_LocationInfo.SetLocationNameDesignDefault();

		m_DeckInfo.m_LocationNameLabel.text = Singleton<GlobalDataManager>.I.m_CurrentLocation.name;

		CleanUpLocationPrefab();
		if (isRefreshQuestList == false)
		{
			m_LocationInfo.m_TextureImage.mainTexture = null;
			m_LocationInfo.m_TextureImage.shader = null;
		}

		// クエストストーリー
		for (int i = 0; i < m_LocationInfo.m_EventUIRoot.childCount; i++)
		{
			// Destroy is deferred until the end of the frame, so childCount stays stable while
			// looping. The loop runs before SetEventDifficultButton below, so it removes the old
			// difficulty prefab and not the new one.
			var go = m_LocationInfo.m_EventUIRoot.GetChild(i).gameObject;
			Destroy(go);
		}

		// The mission button is moved under the location place and then becomes the parent of the
		// web view button.
		m_LocationInfo.m_BtnMission.transform.SetParent(m_PlaceLocation.transform);
		CreateLocationWebViewButton(m_LocationInfo.m_BtnMission.transform);

		// クエストストーリー
		if (m_IsEventMode)
		{
			var locationId = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
			// Same precondition as in SetEventDifficultButton: an event entry must exist for this
			// location. Here it is only read for HasGroupInfo.
			var data = Singleton<GlobalDataManager>.I.m_CurrentEvent.events.Where(o => o.locationId == locationId).First();

			this.SetEventDifficultButton(); // BUNDLE用修正
			this.SetupPassiveItemUI();
			ChangeMissionButtonEnable(true);

			if (data.HasGroupInfo)
			{
				this.SetupEventLocationGroupTab(data);
			}

			// 独自背景の場合
			if (Singleton<GlobalDataManager>.I.m_CurrentLocation.IsEventBgImage())
			{
				// みんなど独自背景の場合
				SetLocationEventBgImage(preloadedEventBg);
			}
			else
			{
				// 背景アセットパスをセット
				this.SetCurrentLocationAsset();
			}

			// cooption 有りならボタンを表示する
			if (Singleton<GlobalDataManager>.I.m_CurrentLocation.IsHasCoopFlag())
			{
				m_LocationInfo.m_BtnMultibattle.SetActive(true);
			}
			else
			{
				m_LocationInfo.m_BtnMultibattle.SetActive(false);
			}

		}
		else
		{
			// Outside event mode both toggles are hidden, so no difficulty UI stays from a
			// previously opened event location.
			m_LocationInfo.m_EventDifficult.gameObject.SetActive(false);
			if (this.HasEventDifficultBundle)
			{
				m_BundleEventDifficult.gameObject.SetActive(false);
			}

			if (Singleton<GlobalDataManager>.I.m_CurrentLocation.IsBoardQuest)
			{
				m_LocationInfo.m_LocationName.SetActive(false);
			}
			else
			{
				m_LocationInfo.m_LocationName.SetActive(m_showLocationName);
			}

			ChangeMissionButtonEnable(false);
			SetCurrentLocationAsset();
			m_LocationInfo.m_BtnMultibattle.SetActive(false);
		}

		// このロケーションで現在選ばれている難易度を取得しておく
		var nowsetLocationId = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
		// Normal locations use the global LastQuestDifficulty; event locations use the difficulty
		// saved for this location.
		var nowsetLocationDifficulty = (!m_IsEventMode) ? Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty : Singleton<GlobalDataManager>.I.m_CommonSaveData.GetLastSelectEventDifficulty(nowsetLocationId);
		if (Singleton<GlobalDataManager>.I.m_CurrentLocation.ExistsScoreAttackProgress && Singleton<GlobalDataManager>.I.m_CurrentLocation.scoreAttackProgressUI.IsDisplayAsNewsLink() && // スコアアタック型進捗表示で、箱をお知らせリンクにしていて、
			Singleton<GlobalDataManager>.I.m_CurrentLocation.scoreAttackProgressUI.IsDisplayMode((int)UI_AreaEventDifficult.ConvertDifficulty(nowsetLocationDifficulty))) // そのスコアアタック型進捗が有効な難易度だったらお知らせURLをお知らせURLにしない
		{
			// In this branch SetNewsButtonImage is not called either, so the common background
			// gets neither a link nor a news image.
			SetLinkCommonBGNews(string.Empty);
		}
		else
		{
			SetLinkCommonBGNews(Singleton<GlobalDataManager>.I.m_CurrentLocation.newsUrl);
			SetNewsButtonImage(Singleton<GlobalDataManager>.I.m_CurrentLocation, m_PlaceLocation.transform);
		}
		UpdateQuestList();

		// Resets the quest view mode to 0 on each entry to the location.
		m_LocationInfo.m_ShowParamIndex = ChangeQuestViewMode(0);
	}

	/// <summary>
	/// Hides the event list at once, then asks OnReleaseEventQuestDifficulty whether this location
	/// released something. After the event-select coroutine ends, it refreshes, starts tutorials
	/// and ends the transition lock. It then applies the result: Difficulty switches the toggle to
	/// the difficulty in view, and Warp stores view as the warp id and reloads the Area scene. Last
	/// come the level-up display, a one-time help notification and the location talk.
	/// </summary>
	private void OnCompleteToLocation()
	{
		if (m_AreaEventUIList != null)
		{
			m_AreaEventUIList.HideImmediate();
		}

		OnReleaseEventQuestDifficulty(Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId, (AreaModel.Param.NextType ret, int view) =>
		{
			Util.InvokeAfterCoroutine(this, StartCoroutine(OnCompleteToEventSelectCoroutine()), () =>
			{
				ForceRefresh();

				TutorialLocationTalkEvent();
				TutorialLocationFinger();

				SetOverAll(false);

				// Skipped when no TimeManager instance is available.
				if (Singleton<TimeManager>.IsValid())
				{
					Singleton<TimeManager>.I.StopMeasurement(TimeMeasurementLogModel.TypeId.EventQuest);
				}

				if (ret == AreaModel.Param.NextType.Difficulty)
				{
					// For Difficulty, view holds a Difficulty value; for Warp the same integer is
					// a warp id.
					var difficulty = (AreaModel.Param.Difficulty)view;
					if (this.HasEventDifficultBundle)
					{
						// The prefab toggle, when present, is the one that was shown, so the
						// change goes there instead of to the built-in toggle.
						this.m_BundleEventDifficult.ChangeDifficulty(UI_AreaEventDifficult.ConvertDifficulty(difficulty));
					}
					else
					{
						m_LocationInfo.m_EventDifficult.ChangeDifficulty(UI_AreaEventDifficult.ConvertDifficulty(difficulty));
					}
				}
				else if (ret == AreaModel.Param.NextType.Warp)
				{
					Singleton<GlobalDataManager>.I.m_CommonSaveData.lastWarpId = view;
					SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
				}

				ShowShiratamaLevelUp(delegate
				{
					if (!string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CurrentLocation.helpUrl))
					{
						var url = GlobalDataManager.GetNotificationUrl(Singleton<GlobalDataManager>.I.m_CurrentLocation.helpUrl);
						// The help page opens only once per URL, and it is marked read only when
						// the Open callback fires.
						if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.IsReadedUrl(url))
						{
							Singleton<NotificationManager>.I.Open(url, delegate (string msg)
							{
								Singleton<GlobalDataManager>.I.m_CommonSaveData.AddReadedUrl(url);
							});
						}
					}
				});

				int locationId = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
				var talkData = UI_LocationTalk.GetLocationTalkData(locationId);
				if (talkData != null) OpenLocationTalk(talkData);
			});
		});
	}

	/// <summary>
	/// Hides the other places, sets the list title (with an atlas only when the quest has a helper
	/// list title image) and removes the previous list items and finger. It then builds a monster
	/// helper list asynchronously or a character helper list right away.
	/// </summary>
	private void OnStartToFriend()
	{
		SetOverAll(true);

		m_PlaceLocation.SetActive(false);
		m_PlaceFriend.SetActive(true);
		m_PlaceDeck.SetActive(false);
		m_PlaceCoop.SetActive(false);
		m_PlaceSearchNum.SetActive(false);

		string path = Singleton<GlobalDataManager>.I.m_CurrentQuest.GetImageAtlasPath();

		if (string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CurrentQuest.GetImgHelperListTitle()) == false)
		{
			GameObject titleRaw = Singleton<ResourceManager>.I.Load(path) as GameObject;
			UIAtlas atlas = titleRaw.GetComponent<UIAtlas>();
			m_FriendInfo.SetupTitle(Singleton<GlobalDataManager>.I.m_CurrentQuest.npcListTitle, atlas);
		}
		else
		{
			m_FriendInfo.SetupTitle(Singleton<GlobalDataManager>.I.m_CurrentQuest.npcListTitle, null);
		}

		for (int i = 0; i < m_FriendInfo.m_FriendListItems.Count; i++)
		{
			IFriendListItem item = m_FriendInfo.m_FriendListItems[i];
			Destroy(item.GetGameObject());
		}

		m_FriendInfo.m_FriendListItems.Clear();
		Util.ClearPanelScroll(m_FriendInfo.m_FriendList, Vector3.zero);

		// 上から降ってくる指をデストロイ
		if (m_FingerObjFriend != null)
		{
			Destroy(m_FingerObjFriend);
			m_FingerObjFriend = null;
		}

		// モンスターの表示
		if (Singleton<GlobalDataManager>.I.m_CurrentQuest.IsMonsterHelperQuest && !string.IsNullOrEmpty(path))
		{
			Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (ret) =>
			{
				// Unity's overloaded == makes this false once the component is destroyed, so a
				// load finishing after the screen is gone builds nothing.
				if (this != null && ret.asset != null)
				{
					UIAtlas atlas = (ret.asset as GameObject).GetComponent<UIAtlas>();
					SetupMonsterNpcList(atlas);
				}
			}, true);
		}
		else
		{
			this.SetupCharacterNpcList();
		}
	}

	/// <summary>
	/// Creates one item per support monster, stacked downward 160 units apart from y = 255; the
	/// third monster (cnt 2) sits at y = -65. Tapping an item resets helper selection, stores that
	/// monster as the helper and moves to Deck.
	/// </summary>
	void SetupMonsterNpcList(UIAtlas atlas)
	{
		List<HelperMonsterInfo> helpers = Singleton<GlobalDataManager>.I.m_CurrentQuest.supportMonsters;

		for (var cnt = 0; cnt < helpers.Count; cnt++)
		{
			var item = UI_HelperMonsterListItem.Create(m_FriendInfo.m_FriendList.transform);
			item.transform.localPosition = (Vector3.up * 255.0f) + (Vector3.down * 160.0f * cnt);

			var setupData = new HelperMonsterItemSetupInfo(helpers[cnt], atlas);
			item.Setup(setupData, () =>
			{
				Singleton<GlobalDataManager>.I.ResetHelperInfo();
				Singleton<GlobalDataManager>.I.m_HelperMonsterInfo = item.HelperMonsterInfo;
				ChangePlace(UI_Area.Place.Deck);
			});;
			m_FriendInfo.m_FriendListItems.Add(item);
		}
	}

	/// <summary>
	/// Builds the character helper list from the quest's NPCs if there are any, or else from the
	/// player's helper candidates. It reorders the "nobody" entry, optionally prepends a coop
	/// entry, then creates items whose buttons store the chosen helper and move to Deck or a coop
	/// room.
	/// </summary>
	void SetupCharacterNpcList()
	{
		var npcs = Singleton<GlobalDataManager>.I.m_CurrentQuest.Npc;
		// helpers is the same list object as npcs or m_HelperInfos, so the reordering below also
		// changes that source list.
		List<HelperInfo> helpers = npcs.Count > 0 ? npcs : m_FriendInfo.m_HelperInfos;

		#region ゲストフォロー方向変更

		// Only the first entry with nobodyState 1 is moved, to the front for Up and otherwise to
		// the end; the break stops the loop right after the move so indexes are not disturbed.
		if (Singleton<GlobalDataManager>.I.m_Config.noHelperLocation == ConfigModel.Param.NoHelperLocation.Up)
		{
			//やることリスト上の表示位置EVENTMODEL.Up
			for (int i = 0; i < helpers.Count; i++)
			{
				HelperInfo helper = helpers[i];
				if (helper.nobodyState == 1 /* NO_BODY */ )
				{
					helpers.Remove(helper);
					helpers.Insert(0, helper);
					break;
				}
			}
		}
		else
		{
			//やることリスト下の表示位置EVENTMODEL.Default / Down
			for (int i = 0; i < helpers.Count; i++)
			{
				HelperInfo helper = helpers[i];
				if (helper.nobodyState == 1 /* NO_BODY */ )
				{
					helpers.Remove(helper);
					helpers.Add(helper);
					break;
				}
			}
		}

		#endregion

		//協力プレイでは先頭に無制限参加表示
		if (Singleton<GlobalDataManager>.I.m_CurrentQuest.IsShowCoop)
		{
			// A new list is built here, so the placeholder coop entry is not inserted into the
			// source list. Its coopType is taken from the quest's multiFlag.
			var ff = new List<HelperInfo>();
			var noMax = new HelperInfo();
			//coopType = 1 で、一番上に無制限参加表示
			noMax.coopType = Singleton<GlobalDataManager>.I.m_CurrentQuest.multiFlag;
			ff.Add(noMax);
			ff.AddRange(helpers);
			helpers = ff;
		}

		var existsFriendParamOrSkillAtLeastOnce = false;

		// Counts entries skipped so far; it is passed to CreateFriendListItem alongside cnt.
		var noBodyDiffNum = 0;
		if (helpers.Count > 0)
		{
			for (var cnt = 0; cnt < helpers.Count; cnt++)
			{
				UI_FriendListItem friendListItem = null;
				var friendInfo = helpers[cnt];
				FriendListItemSetupInfo setupData;

				// もし、ノーボディ^必須で、必須ないなら、スキップ
				//  必須ないなら、通常のノーボデイを消している
				if (friendInfo.IsNobody && !Singleton<GlobalDataManager>.I.m_CurrentQuest.IsEnableNoHelper && !Singleton<GlobalDataManager>.I.IsSpecialDeckBattle())
				{
					// A nobody entry is skipped unless the quest allows no helper or this is a
					// special deck battle.
					++noBodyDiffNum;
					continue;
				}
				else if (friendInfo.IsCoop)
				{
					// coopType 2 shows a disabled coop row whose tap only opens a denial dialog;
					// any other coop row resets helper info and creates a coop room.
					CreateFriendListItem(cnt, noBodyDiffNum, out friendListItem);
					var type = UI_FriendListItem.DispType.COOP;
					if (friendInfo.coopType == 2 /* 上限まで参加済で協力不可 */ )
					{
						type = UI_FriendListItem.DispType.DISABLE_COOP;
					}

					setupData = new FriendListItemSetupInfo(null, type);
					friendListItem.Setup(setupData);

					if (friendInfo.coopType == 2 /* 上限まで参加済で募集不可 */ )
					{
						friendListItem.m_OnButton = delegate (UI_FriendListItem Item)
						{
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CAMP_COOP_DENY_BODY));
						};
					}
					else
					{
						friendListItem.m_OnButton = delegate (UI_FriendListItem item)
						{
							Singleton<GlobalDataManager>.I.ResetHelperInfo();
							Singleton<GlobalDataManager>.I.m_HelperInfo = item.m_FriendInfo as HelperInfo;
							CreateCoopRoom(false);
						};
					}
				}
				else if (!friendInfo.IsNobody && !Singleton<GlobalDataManager>.I.IsSpecialDeckBattle())
				{
					if (Singleton<GlobalDataManager>.I.m_CurrentQuest.IsNothingPartner)
					{
						// With IsNothingPartner every real helper is skipped, leaving only nobody
						// or coop rows.
						++noBodyDiffNum;
						continue;
					}

					CreateFriendListItem(cnt, noBodyDiffNum, out friendListItem);

					// Units are flagged as NPCs exactly when the list came from the quest's NPCs.
					friendInfo.Unit.isNpc = npcs.Count > 0;

					var type = UI_FriendListItem.DispType.SELECT;
					if (npcs.Count > 0)
					{
						if (Singleton<GlobalDataManager>.I.m_CurrentQuest.IsEnableToVoteFourStarProject())
						{
							type = UI_FriendListItem.DispType.SELECT_FOURSTAR;
						}
						else
						{
							// NPCのみのリスト表示の時、フレンド貸出のしてないならNPC用の表記
							if (friendInfo.isHelper == false)
							{
								type = UI_FriendListItem.DispType.SELECT_NON_PLAYABLE_HELPER;
							}
							else
							{
								type = UI_FriendListItem.DispType.SELECT_NPC;
							}
						}
					}

					setupData = new FriendListItemSetupInfo(friendInfo, type);
					friendListItem.Setup(setupData);

					// ヘルパー選択処理
					friendListItem.m_OnButton = delegate (UI_FriendListItem item)
					{
						if (Singleton<GlobalDataManager>.I.m_CurrentQuest.IsPluralHelper)
						{
							if (npcs.Count > 0)
							{
								// クエストの設定内容がNPC複数人クエストの場合
								Singleton<GlobalDataManager>.I.ResetHelperInfo();
								Singleton<GlobalDataManager>.I.m_HelperInfo = item.m_FriendInfo as HelperInfo;
								Singleton<GlobalDataManager>.I.m_HelperInfos = npcs;
								// m_HelperInfos now refers to the npcs list itself, and the chosen
								// NPC is swapped to index 0. Picking the third NPC swaps indexes 2
								// and 0.
								int index = Singleton<GlobalDataManager>.I.m_HelperInfos.IndexOf(Singleton<GlobalDataManager>.I.m_HelperInfo);
								if (index != 0)
								{
									Singleton<GlobalDataManager>.I.m_HelperInfos.Swap(index, 0);
								}
							}
							else
							{
								// クエストの設定内容がフレンド複数人クエストの場合
								Singleton<GlobalDataManager>.I.ResetHelperInfo();
								Singleton<GlobalDataManager>.I.m_HelperInfo = item.m_FriendInfo as HelperInfo;
								// For friend helpers the plural list holds only the chosen helper.
								Singleton<GlobalDataManager>.I.m_HelperInfos.Clear();
								Singleton<GlobalDataManager>.I.m_HelperInfos.Add(Singleton<GlobalDataManager>.I.m_HelperInfo);
							}

							// friendListItem is declared inside the loop body, so each closure
							// captures its own item.
							ChangePlace(UI_Area.Place.Deck, friendListItem);
						}
						else
						{
							// 汎用化後には分岐在不要になるので、応急的な対応になりますのでご承知ください。。
							var eventCode = Singleton<GlobalDataManager>.I.m_CurrentQuest.eventCode;

							// スーロン会戦
							if (eventCode == 1)
							{
								// The voice plays only after its async load completes, and
								// selection does not wait for it.
								SoundManager.VoiceType voiceType = SoundManager.VoiceType.EventVoice;
								StartCoroutine(Singleton<SoundManager>.I.LoadAsyncVoice(friendInfo.card.cardId, voiceType, (a) =>
								{
									Singleton<SoundManager>.I.PlayVoice(friendInfo.card.cardId, voiceType);
								}));
							}

							// ヘルパーの情報消しとき
							Singleton<GlobalDataManager>.I.ResetHelperInfo();

							Singleton<GlobalDataManager>.I.m_HelperInfo = item.m_FriendInfo as HelperInfo;
							ChangePlace(UI_Area.Place.Deck, friendListItem);
						}
					};
				}
				else if (Singleton<GlobalDataManager>.I.m_CurrentQuest.IsEnableNoHelper || Singleton<GlobalDataManager>.I.IsSpecialDeckBattle())
				{
					CreateFriendListItem(cnt, noBodyDiffNum, out friendListItem);

					// This branch also catches a real helper during a special deck battle, because
					// the earlier branch excludes those; such a helper is shown as a nobody row.
					var type = Singleton<GlobalDataManager>.I.m_CurrentQuest.IsNothingPartner ? UI_FriendListItem.DispType.NOBODY_NOTHING : UI_FriendListItem.DispType.NOBODY;
					setupData = new FriendListItemSetupInfo(null, type);
					friendListItem.Setup(setupData);

					friendListItem.m_OnButton = delegate (UI_FriendListItem item)
					{
						// ヘルパーの情報消しとき
						Singleton<GlobalDataManager>.I.ResetHelperInfo();

						ChangePlace(UI_Area.Place.Deck, friendListItem);
					};
				}

				// Every branch that does not continue has created friendListItem by here, and a
				// tap on the background acts like the button.
				friendListItem.m_OnButtonBG = friendListItem.m_OnButton;

				// アイコンタップ時の処理を割り当て
				if (friendListItem.Icon != null)
				{
					friendListItem.Icon.m_OnClick = delegate (UI_UnitListItem icon)
					{
						friendListItem.OnShowDetail(icon);
					};
				}

				m_FriendInfo.m_FriendListItems.Add(friendListItem);
				existsFriendParamOrSkillAtLeastOnce = existsFriendParamOrSkillAtLeastOnce || friendListItem.DisplayableParamAndSkill();
			}
		}

		// The switch for helper details appears only if at least one row can display parameters or
		// skills.
		m_FriendInfo.m_ChangeFriendInfoButton.SetActive(existsFriendParamOrSkillAtLeastOnce);
	}

	/// <summary>
	/// The quest list items are destroyed only after the transition has finished, because the
	/// location screen stays visible during the slide.
	/// </summary>
	private void OnCompleteToFriend()
	{
		foreach (UI_QuestListItem item in m_LocationInfo.m_QuestListItems)
		{
			Destroy(item.gameObject);
		}
		m_LocationInfo.m_QuestListItems.Clear();

		TutorialFriendTalkEvent();
		TutorialFriendFinger();

		SetOverAll(false);
		ForceRefresh();
	}

	/// <summary>
	/// Shows the deck place and fills it with quest info, background, 3D model, solution button,
	/// passive items and deck items.
	/// </summary>
	private void OnStartToDeck()
	{
		SetOverAll(true);

		m_PlaceFriend.SetActive(false);
		m_PlaceDeck.SetActive(true);
		m_PlaceSearchNum.SetActive(false);

		m_DeckInfo.ShowQuestInfo();
		m_DeckInfo.SetQuestInfo(m_CurrentQuestCode);

		m_DeckInfo.SetupDeckBG();

		// 3Dモデルを表示する。
		m_DeckInfo.SetupMonster3DModel();

		// 攻略系メッセージを表示する。
		m_DeckInfo.SetupSolutionButton();

		// パッシブアイテムの情報を表示する
		m_DeckInfo.ShowPassiveItemUI();

		// 協力プレイボタンを生成する
		if (m_isCreateDeckCoopButton)
		{
			// The coop buttons are created once and then the flag is reset, so later deck entries
			// reuse them until the flag is set again.
			m_DeckInfo.CreateEventTowerCoopButtons();
			m_isCreateDeckCoopButton = false;
		}

		if (Singleton<GlobalDataManager>.I.m_CurrentLocation.IsEventTower)
		{
			// Event tower locations move the window background back to its stored location
			// position.
			m_LocationInfo.m_WindowImageBG.transform.localPosition = this.locationWindowImageBGPosition;
		}

		UpdateDeckItems();
		OpenWeaponEnhanceDeck();
	}

	private void OnCompleteToDeck()
	{
		foreach (UI_QuestListItem item in m_LocationInfo.m_QuestListItems)
		{
			Destroy(item.gameObject);
		}
		m_LocationInfo.m_QuestListItems.Clear();

		TutorialDeckTalkEvent();
		TutorialDeckFinger();

		SetOverAll(false);
		ForceRefresh();
	}

	/// <summary>
	/// Shows only the coop place. The return target is fixed when the room is entered: Deck when
	/// coming from the deck, otherwise Location.
	/// </summary>
	private void OnStartToCoop()
	{
		SetOverAll(true);

		m_PlaceEventSelect.SetActive(false);
		m_PlaceFriend.SetActive(false);
		m_PlaceSearchNum.SetActive(false);
		m_PlaceCoop.SetActive(true);
		m_PlaceFourStar.SetActive(false);
		m_PlaceDeck.SetActive(false);
		m_PlaceLocation.SetActive(false);

		m_CoopInfo.ShowQuestInfo();
		m_CoopInfo.SetQuestInfo(this.m_CurrentQuestCode);

		var nextPlace = (this.m_CurrentPlace == Place.Deck ? Place.Deck : Place.Location);
		m_CoopInfo.OnLeaveRoom = () =>
		{
			if (unitEditListOpened)
			{
				// If the unit edit list was opened from the room, it is closed before leaving.
				StartCoroutine(PopLeaderUnitArea());
				unitEditListOpened = false;
			}
			ChangePlace(nextPlace);
		};
	}

	private void OnCompleteToCoop()
	{
		foreach (UI_QuestListItem item in m_LocationInfo.m_QuestListItems)
		{
			Destroy(item.gameObject);
		}
		m_LocationInfo.m_QuestListItems.Clear();

		SetOverAll(false);
		ForceRefresh();

		m_CoopInfo.Open();
	}

	/// <summary>
	/// Only hides the location, event-select and common background; the search UI itself is opened
	/// by OnStartToSearchNumSlideIn.
	/// </summary>
	private void OnStartToSearchNum()
	{
		SetOverAll(true);

		m_PlaceLocation.SetActive(false);
		m_PlaceEventSelect.SetActive(false);
		m_CommonBG.SetActive(false);
	}
	private void OnStartToSearchNumSlideIn()
	{
		if (null != m_MapInfo.m_EventBanner)
		{
			m_MapInfo.m_EventBanner.SetEnable(false);
		}
		if (m_MapInfo.m_SeriesEventButton)
		{
			m_MapInfo.m_SeriesEventButton.gameObject.SetActive(false);
		}

		m_PlaceSearchNum.SetActive(true);

		Singleton<CoopManager>.I.Clear();
		// The coop manager is cleared and set to Single2p before the search opens, so no state
		// from an earlier room remains.
		Singleton<CoopManager>.I.gameType = CoopManager.GameType.Single2p;

		var message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CAMP_COOP_APPLY);
		var coopCode = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CAMP_COOP_QUESTCODE);

		m_SearchNumInfo.m_SearchNum.Owner = null;
		var nextPlace = Place.Map;
		var location_id = -1;
		var location_difficulty = 0;
		var quest_id = -1;
		// From Map the defaults stay at -1, 0, -1. From Location or Deck the back action returns
		// to that place, and only event tower locations pass a location and difficulty; a quest id
		// is passed only from Deck.
		if (m_CurrentPlace == Place.Location || m_CurrentPlace == Place.Deck)
		{
			nextPlace = this.m_CurrentPlace;

			if (Singleton<GlobalDataManager>.I.m_CurrentLocation.IsEventTower)
			{
				location_id = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
				location_difficulty = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue;

				if (Singleton<GlobalDataManager>.I.m_CurrentQuest != null)
				{
					if (m_CurrentPlace == Place.Deck)
						quest_id = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;

					if (m_IsEventMode)
						m_CoopInfo.questDifficultyValue = Singleton<GlobalDataManager>.I.m_CurrentQuest.hard;
				}
			}
		}
		m_SearchNumInfo.m_SearchNum.SetLocation(location_id, location_difficulty);
		m_SearchNumInfo.m_SearchNum.Open(5, quest_id, message, () =>
		{
			// On join, the room's location and quest become current globally and the screen moves
			// to Coop; on back, it returns to nextPlace.
			m_SearchNumInfo.OnJoin();

			m_CurrentQuestCode = coopCode;
			SetCoopLocation(Singleton<CoopManager>.I.RoomInfo.locationInfo);
			Singleton<GlobalDataManager>.I.m_CurrentQuest = Singleton<CoopManager>.I.RoomInfo.questInfo;
			Singleton<GlobalDataManager>.I.SetQuestSpTipsGroups();
		   
			Singleton<GlobalDataManager>.I.m_CurrentLocation = Singleton<CoopManager>.I.RoomInfo.locationInfo;

			ChangePlace(Place.Coop);

		}, () =>
		{
			m_SearchNumInfo.OnBack();

			ChangePlace(nextPlace);
		});
	}
	private void OnCompleteToSearchNum()
	{
		SetOverAll(false);
		ForceRefresh();

		// 不具合取り対応
		// 戻った時や進んだ時にIDリスト表示を途切れさせないために
		// 上下移動させる処理を、連番号リスト(IDリスト)工程が終了するまで遅延させていた。
		// さらに、IDリスト画面は背後の更新の影響を削りたいということで
		// 連番号リスト(IDリスト)工程に入った時にも更新を入れません
		m_PlaceLocation.SetActive(false);
	}

	/// <summary>
	/// Replaces any previous selection list with a new one. The long prefab is used when the quest
	/// has more than 5 NPCs and the icon type is not WEAPON_TYPE; 6 non-weapon NPCs give the long
	/// list, while 6 weapon NPCs or 5 NPCs give the short one.
	/// </summary>
	private void OnStartToFourStar()
	{
		SetOverAll(true);

		if (m_FourStarSelectList != null)
		{
			Destroy(m_FourStarSelectList.gameObject);
			m_FourStarSelectList = null;
		}
		string assetName = (Singleton<GlobalDataManager>.I.m_CurrentQuest.Npc.Count > 5 &&
			Singleton<GlobalDataManager>.I.m_CurrentQuest.QuestTrialNpcIconType != QuestModel.Param.TrialNpcIconType.WEAPON_TYPE) ? "UI/Prefabs/UI_FourStarSelectList" : "UI/Prefabs/UI_FourStarShortSelectList";
		GameObject go = Instantiate(Resources.Load(assetName)) as GameObject;

		// Assigning parent keeps the world transform, so scale and world position are then set
		// explicitly.
		go.transform.parent = m_PlaceFourStar.transform;
		go.transform.localScale = Vector3.one;
		go.transform.position = Vector3.zero;

		m_FourStarSelectList = go.GetComponent<UI_FourStarSelectList>();

		if (Singleton<GlobalDataManager>.I.m_CurrentQuest.QuestTrialNpcIconType == QuestModel.Param.TrialNpcIconType.WEAPON_TYPE)
		{
			// WEAPON_TYPE lists show 3 units per line and use the quest's own error message for
			// units that cannot be used.
			m_FourStarSelectList.SetUnitNumParLine(3);
			m_FourStarSelectList.CannotUseErrorMessage = Singleton<GlobalDataManager>.I.m_CurrentQuest.questTrialNpcSelectErrorMessage;
		}
	}
}
