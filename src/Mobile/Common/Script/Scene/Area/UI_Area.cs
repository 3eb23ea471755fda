/*
 * Runs the overlay flows of the area screen. It plays cut scenes for talk requests and opens the
 * unit edit list, with its soul tree, weapon and accessory editors. It also builds the deck list
 * items, loads a coop location background, syncs the chosen deck number with the server, and
 * spawns area NPC models whose taps are routed through SelectModelPosition by their type string.
 * While the unit edit list or an equipment editor is open, onChangeScene is swapped so that a
 * scene change first closes them and parks its completion in m_ForceAction, which the list's close
 * callback runs. Both server requests offer a retry dialog on unexpected errors: Yes recurses and
 * No goes to the Fatal scene.
 */
using App;
using App.Network;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// エリア
/// </summary>
public partial class UI_Area : UIController
{
	/// <summary>
	/// カットシーン
	/// </summary>
	void OpenCutScene(UI_Talk.OpenCutSceneRequest request)
	{
		// A None BGM stops whatever is playing; any other value is handed to Play, so the BGM
		// changes even when the request carries no talk.
		if (request.bgmIndex == SoundManager.BGM.None)
		{
			Singleton<SoundManager>.I.StopBGM();
		}
		else
		{
			Singleton<SoundManager>.I.Play(request.bgmIndex, true);
		}

		string pathCutScene = request.pathCutScene;
		UI_Talk talk = request.talk;
		// Without a talk there is nothing to resume afterwards, so no cut scene is loaded and no
		// onComplete handler is set.
		if (talk == null)
		{
			return;
		}
		// The talk UI and both UI cameras stay hidden for the whole cut scene; the onComplete
		// handler below turns them back on.
		talk.gameObject.SetActive(false);
		Singleton<UIManager>.I.UICamera.gameObject.SetActive(false);
		Singleton<UIManager>.I.SystemGUICamera.gameObject.SetActive(false);
		// isSpitSE picks between PlaySE and PlaySplitSE for the same sound name; StopSELoop in
		// onComplete ends it either way.
		if (request.isSpitSE == false)
		{
			Singleton<SoundManager>.I.PlaySE(request.seName, true, 0);
		}
		else
		{
			Singleton<SoundManager>.I.PlaySplitSE(request.seName, true, 0);
		}

		UnityEngine.Object cutSceneObj = Singleton<ResourceManager>.I.Load(pathCutScene);
		GameObject cutSceneInstance = UnityEngine.Object.Instantiate(cutSceneObj) as GameObject;
		Singleton<CutSceneManager>.I.Play(cutSceneInstance);
		// The position is set after Play, moving the instance 2000 units down from its spawned
		// spot.
		cutSceneInstance.transform.localPosition = Vector3.down * 2000f;

		if (!string.IsNullOrEmpty(request.actionFile))
		{
			Singleton<CutSceneManager>.I.SetActionObjectTable(request.actionFile);
		}
		// The sleep timeout is off during playback and is turned back on with a value of 30 when
		// the cut scene completes.
		Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(false, 0f);
		// This assignment replaces any earlier handler on the shared CutSceneManager. On
		// completion it restores the cameras and re-attaches the player's area animation if the
		// map has a character. It then unloads the cut scene resource registered under this owner,
		// shows the talk again and advances it with Next.
		Singleton<CutSceneManager>.I.onComplete = delegate()
		{
			Singleton<SoundManager>.I.StopSELoop();
			Singleton<UIManager>.I.UICamera.gameObject.SetActive(true);
			Singleton<UIManager>.I.SystemGUICamera.gameObject.SetActive(true);
			if (m_MapInfo.m_Character != null)
			{
				Singleton<CharacterManager>.I.AttachPlayerAnimationArea(m_MapInfo.m_Character);
				m_MapInfo.m_Character.PlayCurrentMotion();
			}

			Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(true, 30f);
			Singleton<ResourceManager>.I.Unload(pathCutScene, this);

			talk.gameObject.SetActive(true);
			talk.Next();
		};
	}
	// ユニット編集リストを開く
	public void OpenUnitEditList(bool disableSoulAndWeapon, bool _isDeckChange, System.Action onCloseUnitEditList)
	{
		unitEditListOpened = true;
		townAreaPlayerUpdate = true;

		// CreateUnitEditList assigns m_UnitEditList, m_AreaBGCamera and m_UnitMenu, so it must run
		// before any line below touches the list.
		CreateUnitEditList();//リスト作る
		ScreenOut();

		// The soul tree and costume callbacks are wired only when soul and weapon editing is
		// allowed, while the weapon and accessory callbacks are always wired. The same flag is
		// also passed to Open.
		if (disableSoulAndWeapon == false)
		{
			Action<UnitModel.Param, System.Action> openSoulTree = delegate (UnitModel.Param unit, System.Action onclose)
			{
				System.Action func = delegate ()
				{
					onclose();
				};
				ShowEnhanceTree(unit, func);
			};
			m_UnitEditList.m_OpenSoulTree = openSoulTree;
			// After a costume change, the location player is rebuilt with a forced update so the
			// new costume shows.
			m_UnitEditList.m_OnCompleteChangeCostume = () =>
			{
				bool isLocationPlayerForceUpdate = true;
				CreateLocationPlayer(isLocationPlayerForceUpdate);
			};
		}

		m_UnitEditList.m_OpenWeaponEdit = OpenWeaponEdit;
		m_UnitEditList.m_OpenAccessoryEdit = OpenAccessoryEdit;

		m_UnitEditList.gameObject.SetActive(true);
		// The close callback restores the area screen, calls the caller's callback and destroys
		// the list objects. It then runs any scene change that was deferred into m_ForceAction and
		// clears onChangeScene. onCloseUnitEditList is called without a null check, so callers
		// pass a real action.
		m_UnitEditList.Open(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units, disableSoulAndWeapon, delegate (UnitModel.Param based, UnitModel.Param[] units)
		{
			ScreenIn();
			onCloseUnitEditList();
			DestroyUnitEditList();

			if (m_ForceAction != null)
			{
				m_ForceAction();
				m_ForceAction = null;
			}
			onChangeScene = null;
		}, false);

		m_UnitEditList.SetCanDeckChange(_isDeckChange);

		// While the list is open, a scene change is not run at once. Its completion is stored and
		// the list is closed, and the close callback above runs it.
		onChangeScene = (System.Action oncomplete) =>
		{
			m_ForceAction = oncomplete;
			m_UnitEditList.Close(false);
		};
	}

	/// <summary>
	/// Turns on the weapon edit camera and opens the editor with a default config. Closing goes
	/// through OnCloseEquipmentEdit, which turns the camera off again.
	/// </summary>
	void OpenWeaponEdit(UnitModel.Param unit, System.Action onClose)
	{
		m_WeaponEditPlayerCamera.enabled = true;
		ShowEquipmentEditConfig showEquipemntConfig = new ShowEquipmentEditConfig();
		ShowEquipmentEdit(unit, showEquipemntConfig, () => {
			OnCloseEquipmentEdit(onClose);
		});
	}

	/// <summary>
	/// The shared close path for the weapon and accessory editors. It re-installs onChangeScene so
	/// that a later scene change goes through the list's OnCancelEvent rather than Close.
	/// </summary>
	void OnCloseEquipmentEdit(System.Action onClose)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		m_WeaponEditPlayerCamera.enabled = false;
		Util.SafeInvoke(onClose);
		onChangeScene = (System.Action onComplete) => {
			m_ForceAction = onComplete;
			m_UnitEditList.OnCancelEvent();
		};
	}

	/// <summary>
	/// Same flow as OpenWeaponEdit, but the config selects the ACCESSORY type and the slot given by
	/// index.
	/// </summary>
	void OpenAccessoryEdit(UnitModel.Param unit, System.Action onClose, int index)
	{
		m_WeaponEditPlayerCamera.enabled = true;
		ShowEquipmentEdit(unit, config: new ShowEquipmentEditConfig()
		{
			equipmentType = ShowEquipmentEditConfig.EquipmentType.ACCESSORY,
			accessoryIndex = index,
		}, onClose: () => {
			OnCloseEquipmentEdit(onClose);
		});
	}

	// ユニット編集リストを生成
	void CreateUnitEditList()
	{
		// The list is parented under the UI camera and has its scale and position reset so it sits
		// at the camera's origin.
		GameObject uiObject = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_UnitEditList")) as GameObject;
		uiObject.transform.parent = Singleton<UIManager>.I.UICamera.transform;
		uiObject.transform.localScale = Vector3.one;
		uiObject.transform.localPosition = Vector3.zero;

		m_UnitEditList = uiObject.GetComponent<UI_UnitEditList>();

		// The background camera is not parented; only its local scale and position are reset.
		m_AreaBGCamera = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/AreaBGCamera")) as GameObject;
		m_AreaBGCamera.transform.localScale = Vector3.one;
		m_AreaBGCamera.transform.localPosition = Vector3.zero;

		// The unit menu starts hidden and is handed to the list, which owns when it is shown.
		m_UnitMenu = UI_Util.CreateUI<UI_UnitMenu>(Singleton<UIManager>.I.UICamera.transform);
		m_UnitMenu.gameObject.SetActive(false);

		m_UnitEditList.SetUnitMenu(m_UnitMenu);

		// The map's blurred render texture is assigned through sharedMaterial, so every renderer
		// using that material shows it too.
		var quad = m_AreaBGCamera.transform.FindChild("Quad").GetComponent<Renderer>();
		if (quad != null)
		{
			quad.sharedMaterial.mainTexture = m_MapInfo.m_BlurRtRes;
		}
	}

	/// <summary>
	/// Undoes CreateUnitEditList. Only m_UnitMenu is null-checked before it is destroyed.
	/// </summary>
	void DestroyUnitEditList()
	{
		UnityEngine.Object.Destroy(m_UnitEditList.gameObject);
		m_UnitEditList = null;
		UnityEngine.Object.Destroy(m_AreaBGCamera);
		m_AreaBGCamera = null;

		if (null != m_UnitMenu)
		{
			UnityEngine.Object.Destroy(m_UnitMenu.gameObject);
			m_UnitMenu = null;
		}
	}

	/// <summary>
	/// Hides the top menu before the area screen; ScreenIn restores them in the opposite order.
	/// </summary>
	void ScreenOut()
	{
		Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(0.0f);
		SetScreenActive(false);
	}

	void ScreenIn()
	{
		SetScreenActive(true);
		Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(0.0f);
	}

	/// <summary>
	/// Only the Deck and Coop places have their own root to toggle. Every place toggles the map,
	/// the common background and the environment effect.
	/// </summary>
	void SetScreenActive(bool isActive)
	{
		switch (m_CurrentPlace)
		{
			case Place.Deck:
				m_PlaceDeck.SetActive(isActive);
				break;
			case Place.Coop:
				m_PlaceCoop.SetActive(isActive);
				break;
			default:
				break;
		}

		m_PlaceMap.SetActive(isActive);
		// The common background comes back only when activating, when HideLocationBg is false, and
		// when the deck info is not building coop buttons.
		m_CommonBG.SetActive(isActive && !HideLocationBg && m_DeckInfo.IsCreateCoopButtons() == false);
		Singleton<UIManager>.I.UIEnvironmentScreenEffect.SetActive(isActive);
	}

	void UpdateDeckItems()
	{
		string CardListItemPath;
		// The prefab is chosen by priority: relay, then event tower, then helper monster, then
		// normal or non-playable. For example, a relay quest that is also a helper monster quest
		// uses the relay prefab with the quest info at y 5.
		bool isRelay = Singleton<GlobalDataManager>.I.m_CurrentQuest.IsRelay;
		// This is true only when helper info exists and isHelper is false; null helper info
		// selects the normal prefab.
		bool IsNonPlayable = Singleton<GlobalDataManager>.I.m_HelperInfo != null && Singleton<GlobalDataManager>.I.m_HelperInfo.isHelper == false;
		bool isEventTower = Singleton<GlobalDataManager>.I.m_CurrentQuest.GetQuestGameType == Refer.QuestGameType.EventTowerAttack;
        bool isHelperMonster = Singleton<GlobalDataManager>.I.m_CurrentQuest.IsMonsterHelperQuest;

		if (isRelay)
		{
			CardListItemPath = "UI/Prefabs/UI_DeckListItemRelay";
			m_DeckInfo.m_QuestInfo.gameObject.transform.localPosition = new Vector3(0f, 5f, 0f);
		}
		else if (isEventTower)
		{
			CardListItemPath = "UI/Prefabs/UI_EventTowerDeckListItem";
			m_DeckInfo.m_QuestInfo.gameObject.transform.localPosition = new Vector3(0f, 5f, 0f);
		}
        else if(isHelperMonster)
        {
            CardListItemPath = "UI/Prefabs/UI_DeckListItemHelperMonster";
			m_DeckInfo.m_QuestInfo.gameObject.transform.localPosition = new Vector3(0f, 30f, 0f);
		}
		else
		{
			CardListItemPath = (!IsNonPlayable) ? "UI/Prefabs/UI_DeckListItem" : "UI/Prefabs/UI_DeckListItemNonPlayable";
			m_DeckInfo.m_QuestInfo.gameObject.transform.localPosition = new Vector3(0f, 30f, 0f);
		}

		// Existing items are cleared only when the prefab path differs from the one used on the
		// previous call.
		bool dirtyFlag = CardListItemPath != m_lastDeckListItemPrefabPath;
		if (dirtyFlag)
		{
			m_DeckInfo.ClearItems();
		}
		m_lastDeckListItemPrefabPath = CardListItemPath;

		bool isHideWeaponIcon = false;
		bool isHideRarityStars = false;
		bool isHideCharaDetail = false;

		List<DeckModel.Param> decks;
		// 通常デッキの他に, 特別デッキクエストであれば特別デッキ情報を使う
		if (Singleton<GlobalDataManager>.I.IsSpecialDeckBattle())
		{
			// 温泉などの特別デッキ情報切り替え.
			decks = Singleton<GlobalDataManager>.I.EventSpecialDecks;
			// Special deck battles hide the weapon icon, rarity stars and character detail on
			// every item.
			isHideWeaponIcon = true;
			isHideRarityStars = true;
			isHideCharaDetail = true;
		}
		else
		{
			decks = Singleton<GlobalDataManager>.I.m_Player.decks;
		}
		
		bool isNothingFlag = false;
		if (m_currentFriendListItem != null)
		{
			// The friend list item's NOBODY_NOTHING display type is passed into each item info;
			// with no current friend item it stays false.
			isNothingFlag = m_currentFriendListItem.m_DispType == UI_FriendListItem.DispType.NOBODY_NOTHING;
		}

		GameObject itemPrefab = Resources.Load(CardListItemPath) as GameObject;
		// For helper monster quests with an empty atlas path, no items are created, but the deck
		// info is still opened below.
		if(isHelperMonster == true)
		{
			var atlasPath = Singleton<GlobalDataManager>.I.m_CurrentQuest.GetImageAtlasPath();
			if(!string.IsNullOrEmpty(atlasPath))
			{
				var obj = Singleton<ResourceManager>.I.Load(atlasPath) as GameObject;
				var atlas = obj.GetComponent<UIAtlas>();
				m_DeckInfo.CreateItems(decks, itemPrefab, (UI_DeckListItem item, DeckModel.Param deck) =>
				{
					var info = new DeckListHelperMonsterItemInfo(deck, Singleton<GlobalDataManager>.I.m_HelperMonsterInfo, atlas, isHideWeaponIcon, isHideRarityStars, isHideCharaDetail);
					item.Open(info);
				});
			}
		}
		else
		{
			m_DeckInfo.CreateItems(decks, itemPrefab, (UI_DeckListItem item, DeckModel.Param deck) =>
			{
				var info = new DeckListItemInfo(deck, Singleton<GlobalDataManager>.I.m_HelperInfo, isNothingFlag, isHideWeaponIcon, isHideRarityStars, isHideCharaDetail);
				item.Open(info);
			});
		}
		// With zero or one deck, index 0 is opened; otherwise the player's saved deck number is
		// used.
		m_DeckInfo.Open((decks.Count <= 1) ? 0 : Singleton<GlobalDataManager>.I.m_Player.status.deckNo);
	}

	public void SetCoopLocation(LocationModel.Param location)
	{
		// The previous location prefab is cleaned up before either load path starts.
		CleanUpLocationPrefab();

		// Event images hide the texture until the async load finishes. The callback checks
		// m_LocationInfo again because it is read only when the load completes.
		if (location.IsEventBgImage())
		{
			// テクスチャ.
			if (m_LocationInfo != null && m_LocationInfo.m_TextureImage != null)
			{
				m_LocationInfo.m_TextureImage.gameObject.SetActive(false);
			}
			string path = location.GetImageAssetPath();
			Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (AssetModel asset) =>
			{
				if (m_LocationInfo != null && m_LocationInfo.m_TextureImage != null)
				{
					m_LocationInfo.LocationPrefabObject = null;
					m_LocationInfo.m_TextureImage.gameObject.SetActive(true);
					m_LocationInfo.m_TextureImage.mainTexture = asset.asset as Texture2D;
				}
			}, true);
		}
		else
		{
			// プレハブ.
			string path = location.GetPrefabAssetPath();
			// For prefab locations, the callback instantiates the prefab under OutGameManager and
			// points its BGCamera at the location's render texture. The texture image then shows
			// that render texture with the location's render shader.
			Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (AssetModel asset) =>
			{
				if (m_LocationInfo != null)
				{
					m_LocationInfo.LocationPrefabObject = UnityEngine.Object.Instantiate(asset.asset as GameObject) as GameObject;
					m_LocationInfo.LocationPrefabObject.transform.parent = Singleton<OutGameManager>.I.transform;
					m_LocationInfo.LocationPrefabObject.transform.localPosition = Vector3.zero;
					m_LocationInfo.LocationPrefabObject.transform.localScale = Vector3.one;

					// カメラの初期処理.
					Camera bgCamera = m_LocationInfo.LocationPrefabObject.transform.FindChild("BGCamera").GetComponent<Camera>();
					if (bgCamera != null)
					{
						Rect rect = bgCamera.rect;
						// ロケ地プレハブが持っているカメラのターゲットに自分の持っているテクスチャを登録.
						bgCamera.targetTexture = m_LocationInfo.m_RenderTexture;
						// 登録すると、カメラのrectがリセットされてしまうので保持しておいた元のrectにして帳尻をあわせる.
						bgCamera.rect = rect;
					}

					// テクスチャに登録したカメラの出力先を登録する.
					m_LocationInfo.m_TextureImage.mainTexture = m_LocationInfo.m_RenderTexture;
					m_LocationInfo.m_TextureImage.shader = m_LocationInfo.m_RenderShader;
				}
			}, true);
		}
	}


	/// <summary>
	/// A request is needed only when the selected deck differs from the saved one and the battle
	/// does not use special decks.
	/// </summary>
	private bool IsEnableRequestDeckNo()
	{
		// リクエストの必要はない.
		if (Singleton<GlobalDataManager>.I.m_Player.status.deckNo == m_DeckInfo.m_CurrentDeckNo)
		{
			return false;
		}

		// 特別なデッキクエストはリクエストするべきではない
		if (Singleton<GlobalDataManager>.I.IsSpecialDeckBattle())
		{
			return false;
		}

		return true;
	}

	void RequestDeckNoUpdate(System.Action<bool> onComplete)
	{
		// When no request is needed, the collider is cleared and success is reported at once.
		if (IsEnableRequestDeckNo() == false)
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			onComplete(true);
			return;
		}

		DeckUpdateDeckSendParam param = new DeckUpdateDeckSendParam();
		int deckNo = m_DeckInfo.m_CurrentDeckNo;
		param.dn = deckNo;
		// The deck number indexes m_Player.decks directly, so m_CurrentDeckNo must be a valid
		// index into it.
		UnitModel.Param[] deckUnits = Singleton<GlobalDataManager>.I.m_Player.decks[deckNo].HandUnits.ToArray();
		param.SetUeids(deckUnits);
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<DeckUpdateDeckSendParam, DeckUpdateDeck>(DeckUpdateDeck.URL, param, delegate (DeckUpdateDeck ret)
		{
			switch (ret.Error)
			{
				// Both errors show the cost-over message and, after OK, move to the Inn scene.
				case Error.ERR_DECK_NOT_UPDATE:
				case Error.ERR_DECK_NO_SET_EQUIPMENT:
					{
						string text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_COST_OVER);
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, text, delegate (Dialog.Result sel)
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
						});
					}
					break;
				// On success, the stock cards and decks from the server replace the local ones.
				// The saved deck number is committed only after the server has accepted it.
				case Error.None:
					{
						List<CardModel.Param> cards = ret.result.cards;
						List<DeckModel.Param> decks = ret.result.decks;
						Singleton<GlobalDataManager>.I.m_Player.SetStockCards(cards);
						Singleton<GlobalDataManager>.I.m_Player.SetDecks(decks);
						Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
						Singleton<GlobalDataManager>.I.m_Player.status.deckNo = deckNo;
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						if (onComplete != null)
						{
							onComplete(true);
						}
					}
					break;
				// Cost over reverts the selection to the saved deck number, reopens the unit edit
				// list if the Deck place is showing, and reports false.
				case Error.ERR_QUEST_COST_OVER:
					{
						string text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_COST_OVER);
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, text, delegate (Dialog.Result sel)
						{
							m_DeckInfo.m_CurrentDeckNo = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
							if (m_CurrentPlace == Place.Deck)
							{
								OpenUnitEditList();
							}
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							Util.SafeInvoke(onComplete, false);
						});
					}
					break;
				default:
					// Any other error offers a retry: Yes repeats the whole request, including the
					// new collider setup, and No goes to the Fatal scene.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result s)
					{
						if (s == Dialog.Result.Yes)
						{
							RequestDeckNoUpdate(onComplete);
						}
						else
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
			}
		}, string.Empty);
	}

	private void PopAreaNpcCharacters(List<QuestListModel.ModelPosition> modelPositions)
	{
		// Each tap on a created model is routed to SelectModelPosition with its model position.
		foreach (var mp in modelPositions)
		{
			UI_AreaObject model = UI_AreaObject.CreateObject(mp, m_MapInfo, delegate (QuestListModel.ModelPosition mp2)
			{
				SelectModelPosition(mp2);
			});
			// Positions that produce no object are skipped, so they are never registered in any
			// table.
			if (model == null)
			{
				continue;
			}

			// Only the first model per modelId is kept in m_modelObjects; the lookup tables below
			// are keyed by the parsed value instead, and later entries overwrite earlier ones.
			if (!m_modelObjects.ContainsKey(mp.modelId))
			{
				m_modelObjects.Add(mp.modelId, model);
			}

			// アウトライン関連の処理を行う.
			var bg2d = model.gameObject.GetComponentInChildren<UI_AreaBG2D>();
			if (bg2d != null)
			{
				bg2d.Setup(m_MapInfo.m_3DCamera);
			}

			var specialLocationEffect = model.GetSpecialLocationEffectTransform();
			if (specialLocationEffect != null)
			{
				// value is parsed with int.Parse here and for the location types, so a non-numeric
				// value throws.
				var value = int.Parse(mp.value);
				this.m_spLocationModels[value] = model;
			}

			if (mp.type == "Location_NoBG")
			{
				var value = int.Parse(mp.value);
				this.m_hideLocationBgModels[value] = model;
			}

			// Models without a camera transform are never registered as location NPCs.
			var ca = model.GetCameraTransform();
			if (ca == null)
			{
				continue;
			}
			if (mp.type == "Location" || mp.type == "NoTouchLocation")
			{
				var value = int.Parse(mp.value);//Locationは分散させないとやばい
				this.LocationNpcs[value] = model;
			}
			else if (mp.type == "MultiLocation")
			{
				// A MultiLocation model is registered under every location id in its group.
				var value = int.Parse(mp.value);
				var ids = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.GetLocationIdsFromGroupId(value);
				foreach (var id in ids)
				{
					this.LocationNpcs[id] = model;
				}
			}
		}
	}

	/// <summary>
	/// bg2D
	/// - モデルポジションのセットアップ
	/// - グループ情報からどの場所に持っていくか決める
	/// - モデルの取得
	/// </summary>
	public void SelectModelPosition(QuestListModel.ModelPosition mp)
	{
		// Location and Location_NoBG open the location whose id equals the parsed value, and do
		// nothing if no such location exists.
		if (mp.type == "Location" || mp.type == "Location_NoBG")
		{
			var targetId = int.Parse(mp.value);
			var area = Singleton<GlobalDataManager>.I.m_CurrentArea;
			var loc = area.questList.locations.FirstOrDefault(l => l.locationId == targetId);

			if (loc != null)
			{
				this.OnLocation(loc);
			}
		}
		else if (mp.type == "ShareHouse_Status")
		{
			Singleton<OutGameManager>.I.Menu.OpenUI<UI_ShareHouseStatus>("UI/Prefabs/Area/ShareHouse/UI_ShareHouseStatus").Open(() => Singleton<OutGameManager>.I.Menu.CloseUI());
		}
		else if (mp.type == "ShareHouse_Trade")
		{
			var tradeShop = Singleton<OutGameManager>.I.Menu.OpenUI<UI_TradeShop>("UI/Prefabs/UI_TradeShop");
			if (tradeShop != null)
			{
				tradeShop.Open(
					buildingId: 0,
					areaId: Singleton<GlobalDataManager>.I.m_CurrentArea.areaId,
					onClose: () =>
					{
						GameObject.Destroy(tradeShop.gameObject);
					},
					onTradeComplete: (System.Action onComplete) =>
					{
						this.RequestShareHouseStatus(onComplete);
					},
					getEventMoney: () => { return Singleton<GlobalDataManager>.I.ShareHouseStatus.eventMoney; }
				);
			}
		}
		else if (mp.type == "MultiLocation")
		{
			// MultiLocation starts from the saved last tab, or the group's first location. It
			// falls back to the first location if the saved one is missing or disabled. If that
			// location has no new quests, the group's locations are scanned in order and the first
			// with new quests is chosen and saved. For example, in a group of 10, 11 and 12 with
			// 11 saved and only 12 new, 12 is opened.
			var groupId = 0;
			if (!int.TryParse(mp.value, out groupId))
			{
				return;
			}

			var area = Singleton<GlobalDataManager>.I.m_CurrentArea;
			var locIds = area.questList.GetLocationGroupInfoFromGroupId(groupId);
			if (locIds == null)
			{
				return;
			}

			// The group is assumed to have at least one location.
			var locationId = locIds.locations[0].locationId;
			var lastSelectLocationId = Singleton<GlobalDataManager>.I.m_CommonSaveData.GetLastTabLocationIdOrDefault(groupId, locationId);
			var lastLoc = locIds.locations.FirstOrDefault(loc => loc.locationId == lastSelectLocationId);
			if (lastLoc == null || lastLoc.disabled != 0)
			{
				lastSelectLocationId = locationId;
			}

			bool isNewLastSet = false;
			var lastQuests = area.questList.quests.Where(q => q.locationId == lastSelectLocationId).ToList();
			var lastNewQuests = lastQuests.Where(q => Singleton<GlobalDataManager>.I.m_CommonSaveData.IsCheckQuestNew(q, lastQuests)).ToArray();
			isNewLastSet = lastNewQuests.Length > 0;

			if (isNewLastSet == false)
			{// デフォルト新着ホームになければ次の画面から新着を探してくる
				var locationsIds = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.GetLocationIdsFromGroupId(locIds.groupId);
				for (var locCheackIndex = 0; locCheackIndex < locationsIds.Count; locCheackIndex++)
				{
					var quest = area.questList.quests.Where(q => q.locationId == locationsIds[locCheackIndex]).ToList();
					var newQuests = quest.Where(q => Singleton<GlobalDataManager>.I.m_CommonSaveData.IsCheckQuestNew(q, quest)).ToArray();
					isNewLastSet = newQuests.Length > 0;
					if (isNewLastSet == true)
					{
						lastSelectLocationId = locationsIds[locCheackIndex];
						Singleton<GlobalDataManager>.I.m_CommonSaveData.SetLastTabLocationId(locIds.groupId, lastSelectLocationId);
						break;
					}
				}
			}

			var loc = area.questList.locations.FirstOrDefault(l => l.locationId == lastSelectLocationId);
			if (loc != null)
			{
				this.OnLocation(loc);
			}
		}
		else if (mp.type == "ShareHouse_Build")
		{
			// At max building level, only a message is shown and the build UI is not opened.
			if (Singleton<GlobalDataManager>.I.ShareHouseStatus.building.level >= Singleton<GlobalDataManager>.I.ShareHouseStatus.building.maxLevel)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_MAXLEVEL_MSG), (Dialog.Result result) => { });
			}
			else
			{
				var build = Singleton<OutGameManager>.I.Menu.OpenUI<UI_ShareHouseBuild>("UI/Prefabs/Area/ShareHouse/UI_ShareHouseBuild");
				build.Open(id: mp.modelId);
			}
		}
		else if (mp.type == "ShareHouse_Sns" || mp.type == "ShareHouse_Sns2")
		{
			OpenShareHouseSns(UI_ShareHouseSnsFooterButton.Type.Mission);
		}
		else if (mp.type == "ShareHouse_Invite")
		{
			var invite = Singleton<OutGameManager>.I.Menu.OpenUI<UI_ShareHouse2Invite>("UI/Prefabs/Area/ShareHouse2/UI_ShareHouseInvite");
			invite.Open();
		}
		else if (mp.type == "Trade_Shop")
		{
			// The value is the trade shop group id; both shop callbacks do nothing.
			int groupId = int.Parse(mp.value);
			LocationModel.EventTradeShop eventShop = new LocationModel.EventTradeShop() { groupId = groupId };
			UI_TradeShop.ShowTradeShop(eventShop, (LocationModel.EventStatusParam param) => { }, (HelperInfo help) => { });
		}
	}

	/// <summary>
	/// Used as the trade shop's onTradeComplete: it refreshes the share house status for the
	/// current area and calls onComplete only on success.
	/// </summary>
	private void RequestShareHouseStatus(System.Action onComplete)
	{
		var param = new ShareHouseStatusModel.SendParam()
		{
			areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId
		};

		Singleton<NetworkManager>.I.Request<ShareHouseStatusModel.SendParam, ShareHouseStatusModel>(ShareHouseStatusModel.URL, param, delegate (ShareHouseStatusModel ret)
		{
			switch (ret.Error)
			{
				case Error.None:
					Singleton<GlobalDataManager>.I.SetSharehouseStatus(ret.result);
					if (onComplete != null)
					{
						onComplete();
					}
					break;
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result s)
					{
						if (s == Dialog.Result.Yes)
						{
							this.RequestShareHouseStatus(onComplete);
						}
						else
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
			}
		}, string.Empty);
	}
}
