/*
 * Runs a trade shop screen: each Open overload stores callbacks through Open_Impl and then calls
 * SetupTradeShopList, which clears the old rows and asks the server for the shop list. The reply
 * fills in the icons for the items the player holds and one row for each product. Picking a
 * product goes through OnSelectItem, then ShowConfirm, then RequestItemTrade. On success the
 * player data is replaced, a coroutine waits for the caller's effects, and TradeComplete shows a
 * result screen and reloads the list with the stored building, area and group ids. While a request
 * is pending, FrontalCollider is set to block input, and each response clears it.
 */
using App;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class UI_TradeShop : MonoBehaviour
{
#pragma warning disable 169
	/// <summary>
	/// Parent of the product rows; ResetView destroys all of its children before each reload.
	/// </summary>
	[SerializeField] GameObject m_PanelItemList = null;
	[SerializeField] UIScrollView m_scrollView = null;

	/// <summary>
	/// Shown, with the trade-ended message, only when the server returns no products.
	/// </summary>
	[SerializeField] UILabel m_LabelNotFound = null;
	[SerializeField] UILabel m_RemainingTime = null;
	[SerializeField] GameObject m_RemainingTimeObj = null;
	[SerializeField] GameObject m_RequirementMyItemPosition = null;
	[SerializeField] UIWidget m_requirementMyItemBG = null;
	/// <summary>
	/// Height captured in Open_Impl; SetExchangeData resets to it before adding rows, so repeated
	/// reloads do not keep growing the background.
	/// </summary>
	int m_defaultRequirementMyItemBGHeight = 0;
	[SerializeField] UIScrollView m_requirementMyItemScrollView = null;
#pragma warning restore 169

	/// <summary>
	/// Latest list result, replaced on each successful list request; OnSelectItem passes it to the
	/// multiple-trade UI.
	/// </summary>
	public TradeShopListModel.Param m_TradeShop = null;
	/// <summary>
	/// Defaults to returning 0. Open may replace it, and SetExchangeData replaces it for
	/// event-status requirements. Its current value is read for every product row and for the
	/// multiple-trade UI.
	/// </summary>
	public System.Func<int> m_GetEventMoney = () => { return 0; };

	public System.Action m_OnClose = null;
	/// <summary>TradeShopEventListからの遷移時を想定</summary>
	public System.Action m_OnReturn = null;
	/// <summary>
	/// Receives a continuation; TradeCompleteCoroutine does not go on until that continuation is
	/// invoked.
	/// </summary>
	public System.Action<System.Action> m_OnTradeComplete = null;
	/// <summary>開催イベント情報更新用コールバック</summary>
	public System.Action<LocationModel.EventStatusParam> m_UpdateEventMoney = null;
	/// <summary>NPCユーザー情報更新用コールバック</summary>
	public System.Action<HelperInfo> m_UpdateLockNpc = null;

	/// <summary>
	/// These three ids are stored by SetupTradeShopList and reused by RequestItemTrade and by every
	/// reload after a trade.
	/// </summary>
	int m_buildingId = 0;
	int m_areaId = 0;
	int m_groupId = 0;		///< ギルド交換所のGroupId、複数ギルド用

	/// <summary>
	/// Captured in Open_Impl; ResetView restores it and SetExchangeData offsets the grid from it.
	/// </summary>
	Vector3 m_defaultRequirementMyItemPosition;

	[SerializeField] UITexture m_EventBanner = null;
	[SerializeField] UILabel m_TitleLabel = null;

	Object requirementMyItemPrefeb;
	/// <summary>
	/// Loaded on first use and cached; used for requirements with no area and no event status.
	/// </summary>
	Object RequirementMyItemPrefeb
	{
		get
		{
			if(requirementMyItemPrefeb == null)
			{
				requirementMyItemPrefeb = Resources.Load("UI/Prefabs/UI_TradeShopRequirementMyItem");
			}

			return requirementMyItemPrefeb;
		}
	}

	Object eventRequirementMyItemPrefeb;
	/// <summary>
	/// Same lazy cache for the v2 prefab, used for area or event-status requirements.
	/// </summary>
	Object EventRequirementMyItemPrefeb
	{
		get
		{
			if(eventRequirementMyItemPrefeb == null)
			{
				eventRequirementMyItemPrefeb = Resources.Load("UI/Prefabs/UI_TradeShopRequirementMyItem_v2");
			}

			return eventRequirementMyItemPrefeb;
		}
	}

	/// <summary>
	/// Holds at most one multiple-trade window; CloseMultipleTradeUI destroys it and clears the
	/// field.
	/// </summary>
	UI_ItemTrade multipleTradeUI = null;

	/// <summary>
	/// Receives the rental card and weapon lists from a successful trade, after m_OnTradeComplete
	/// has finished.
	/// </summary>
	private System.Action<List<CardModel.Param>, List<WeaponModel.Param>> m_OnTradeCompleteInDungeon = null;

	/// <summary>
	/// Set only by the event-list overload; hidden and shown together with this panel during the
	/// completion screens.
	/// </summary>
	UI_TradeShopEventList tradeShopEventList;

	/// <summary>
	/// Building/area entry; the group id stays 0, and a null getEventMoney keeps the current
	/// delegate.
	/// </summary>
	public void Open(int buildingId, int areaId, System.Action onClose, System.Action<System.Action> onTradeComplete = null, Func<int> getEventMoney = null)
	{
		Open_Impl(onClose, onTradeComplete);

		if (getEventMoney != null)
		{
			m_GetEventMoney = getEventMoney;
		}

		this.SetupTradeShopList(buildingId, areaId);
	}

// UI_TradShop_EventListから遷移する場合
	public void Open(TradeShopEventListModel.TradeShopInfo info, System.Action onClose, System.Action onReturn, System.Action<System.Action> onTradeComplete = null, UI_TradeShopEventList eventList = null)
	{
		// info.groupId is passed in the buildingId slot, so it is stored as m_buildingId with
		// m_groupId 0, and the request code maps it to the right field.
		tradeShopEventList = eventList;

		Open_Impl(onClose, onTradeComplete);
		m_OnReturn = onReturn;

		// The banner is changed and shown only when the texture loads; otherwise it keeps its
		// prefab state.
		if (m_EventBanner != null)
		{
			// イベントタイトルイメージに直接貼り付ける
			Texture2D tex = ResourceManager.I.Load(info.GetImgPath()) as Texture2D;
			if (tex != null)
			{
				m_EventBanner.mainTexture = tex;
				m_EventBanner.gameObject.SetActive(true);
			}
		}

		this.SetupTradeShopList(info.groupId, 0);
	}

// ダンジョンから遷移するときのOpenメソッド追加
	public void Open(int groupId, System.Action onClose, System.Action<System.Action> onTradeComplete = null, System.Action<LocationModel.EventStatusParam> onUpdateEventMoney = null, System.Action<HelperInfo> onUpdateLockNpc = null, System.Action<List<CardModel.Param>, List<WeaponModel.Param>> onTradeCompleteInDungeon = null)
	{
		// Dungeon entry: only a group id is known, so building and area are 0. Each optional
		// callback replaces the stored one only when it is non-null.
		this.m_OnTradeCompleteInDungeon = onTradeCompleteInDungeon;

		this.Open_Impl(onClose, onTradeComplete);

		if (onUpdateEventMoney != null)
		{
			this.m_UpdateEventMoney = onUpdateEventMoney;
		}

		if (onUpdateLockNpc != null)
		{
			this.m_UpdateLockNpc = onUpdateLockNpc;
		}

		this.SetupTradeShopList(0, 0, groupId);
	}

	/// <summary>
	/// Must run before SetupTradeShopList, because ResetView and SetExchangeData rely on the
	/// default position and height captured here. The title stays hidden until UpdateTitle runs
	/// after the list arrives.
	/// </summary>
	private void Open_Impl(System.Action onClose, System.Action<System.Action> onTradeComplete = null)
	{
		this.m_OnClose = onClose;
		this.m_OnTradeComplete = onTradeComplete;

		this.gameObject.SetActive(true);

		this.m_defaultRequirementMyItemPosition = this.m_RequirementMyItemPosition.transform.localPosition;
		this.m_defaultRequirementMyItemBGHeight = this.m_requirementMyItemBG.height;

		this.FindTitleLabel();
		ToggleShowTitleLabel(false);
	}

	/// <summary>
	/// Also the reload entry after trades and retries; input stays blocked until UpdateView or the
	/// error dialog clears FrontalCollider.
	/// </summary>
	public void SetupTradeShopList(int buildingId, int areaId, int groupId = 0)
	{
		UIManager.I.CommonUI.FrontalCollider = true;

		this.m_buildingId = buildingId;
		this.m_areaId = areaId;
		this.m_groupId = groupId;

		this.ResetView();

		this.RequestTradeShopList(buildingId, areaId, groupId);
	}

	/// <summary>
	/// Unity defers Destroy to the end of the frame, so destroying children while iterating the
	/// transform does not skip any of them.
	/// </summary>
	private void ResetView()
	{
		if(m_RequirementMyItemPosition != null)
		{
			foreach(Transform child in m_RequirementMyItemPosition.transform)
			{
				if(child != null) Destroy(child.gameObject);
			}

			m_RequirementMyItemPosition.transform.localPosition = this.m_defaultRequirementMyItemPosition;
		}

		if(m_PanelItemList != null)
		{
			foreach(Transform child in m_PanelItemList.transform)
			{
				if(child != null) Destroy(child.gameObject);
			}
		}
	}

	/// <summary>
	/// Maps the ids to request fields. With isOpenShopTradeListAll, the Town scene sends buildingId
	/// as groupId and other scenes send groupId; bId is left unset. Otherwise both bId and groupId
	/// are sent. Example: the dungeon overload (0, 0, 7) outside town sends groupId 7.
	/// </summary>
	private void RequestTradeShopList(int buildingId, int areaId, int groupId = 0)
	{
		TradeListSendParam param = new TradeListSendParam();

		if(TownManager.IsValid() && TownManager.I.Data.isOpenShopTradeListAll)
		{
			param.groupId = buildingId;

			if(!OutGameManager.Scene.Town.Equals(Singleton<OutGameManager>.I.GetCurrentScene()))
			{
				param.groupId = groupId;
			}
		}
		else
		{
			param.bId = buildingId;
			param.groupId = groupId;
		}

		param.areaId = areaId;

		// On error the collider is released so the dialog can be used; Yes retries with the same
		// ids, No goes to the Fatal scene.
		NetworkManager.I.Request<TradeListSendParam, TradeShopListModel>(TradeShopListModel.URL, param, delegate (TradeShopListModel ret)
		{
			if(ret.Error != App.Network.Error.None)
			{
				UIManager.I.CommonUI.FrontalCollider = false;

				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel) {
					if(sel == Dialog.Result.Yes)
					{
						this.SetupTradeShopList(buildingId, areaId, groupId);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
			else
			{
				m_TradeShop = ret.result;
				this.UpdateView();
			}
		}, string.Empty);
	}

	/// <summary>
	/// A null result or an empty product list both take the not-found path. Both paths close any
	/// open multiple-trade window and release the input block.
	/// </summary>
	private void UpdateView()
	{
		if (m_TradeShop!=null && 1 <= m_TradeShop.tradeShopItem.Count)
		{
			SetExchangeData();

			//残り時間を設定
			m_RemainingTime.text = m_TradeShop.timeInfo;

			// タイトル更新
			UpdateTitle();

			SetProductList();
		}
		else
		{
			m_LabelNotFound.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_TRADE_END);

			m_RequirementMyItemPosition.gameObject.SetActive(false);
			m_RemainingTimeObj.SetActive(false);
			m_LabelNotFound.gameObject.SetActive(true);
		}

		this.CloseMultipleTradeUI();

		UIManager.I.CommonUI.FrontalCollider = false;
	}

	/// <summary>
	/// Creates one icon for each requirementMyItem and overwrites its num with the amount the
	/// player holds. It then lays out the grid and sizes the background to the number of rows.
	/// </summary>
	private void SetExchangeData()
	{
		//必要な素材Prefabを取得
		if (1 <= m_TradeShop.requirementMyItem.Count)
		{
			for (int i = 0; i < m_TradeShop.requirementMyItem.Count; i++)
			{
				TradeShopListModel.TradeItemInfo requirementItem = m_TradeShop.requirementMyItem[i];

				// Only entries with no area and no event status use the plain prefab.
				Object prefeb = requirementItem.areaId <= 0 && !requirementItem.isEventStatus ? RequirementMyItemPrefeb : EventRequirementMyItemPrefeb;
				GameObject obj = Instantiate(prefeb) as GameObject;

				obj.transform.parent = m_RequirementMyItemPosition.transform;
				obj.transform.localScale = Vector3.one;
				obj.transform.localPosition = Vector3.zero;

				UI_TradeShopListIconItem tradeShopListIconItem = obj.GetComponent<UI_TradeShopListIconItem>();

				if (obj != null)
				{
					int haveCount = 0;

				// ダンジョン内の交換所を開いていて、イベント通貨並の処理で輝石を表示する
					if (requirementItem.areaId > 0 && m_GetEventMoney != null)
					{
						haveCount = m_GetEventMoney.Invoke();
					}
					else if(requirementItem.isEventStatus)
					{
						// ギルド複数対応、EventRequirementの場合は普通の要求数を書き換えた対応に
						m_GetEventMoney = () => requirementItem.num;
						haveCount = m_GetEventMoney.Invoke();
					}
					else
					{
						// イベント中&ギルド交換所共通の通貨処理
						TradeShopListModel.TradeItemInfo.IconType type = requirementItem.iconType;

						switch(type)
						{
							case TradeShopListModel.TradeItemInfo.IconType.Item:
							{
								// A stock item the player does not have counts as 0.
								ItemModel.Param item = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(o => o.iId == requirementItem.iId);

								if(item != null)
								{
									haveCount = item.num;
								}
								break;
							}

							case TradeShopListModel.TradeItemInfo.IconType.Soul:
							{
								haveCount = Singleton<GlobalDataManager>.I.m_Player.status.soul;
								break;
							}

							case TradeShopListModel.TradeItemInfo.IconType.Gold:
							{
								haveCount = Singleton<GlobalDataManager>.I.m_Player.status.gold;
								break;
							}
						}
					}

					// From here on this list entry holds the amount the player has, not the
					// server's original value.
					requirementItem.num = haveCount;

					// The flag is true only when there is exactly one requirement.
					tradeShopListIconItem.AddString = requirementItem.GetExtString(m_TradeShop.requirementMyItem.Count == 1 && i == 0);
					tradeShopListIconItem.IconInit(requirementItem);
				}
			}

			UIGrid textureGrid = m_RequirementMyItemPosition.GetComponent<UIGrid>();

			if(textureGrid != null)
			{
				// エリア指定のない交換所では1行に6つ、エリア指定のある交換所では1行に1つ表示する。
				textureGrid.maxPerLine = m_areaId <= 0 ? 6 : 1;

				// Centers the first row by shifting it left half a cell for each extra column.
				// Example: cellWidth 100 with 4 items and 6 per line gives num 3 and a 150 shift;
				// 10 items caps at 5 columns, giving 250.
				float spacing = textureGrid.cellWidth * 0.5f;
				int num = Mathf.Max(Mathf.Min(m_TradeShop.requirementMyItem.Count, textureGrid.maxPerLine) - 1, 0);
				Vector3 prepos = this.m_defaultRequirementMyItemPosition;

				prepos.x = prepos.x - (spacing * num);

				textureGrid.transform.localPosition = prepos;

				textureGrid.Reposition();

				// 素材の表示分だけBGを拡大する
				this.m_requirementMyItemBG.height = this.m_defaultRequirementMyItemBGHeight;

				UIDragScrollView dragScrollView = this.m_requirementMyItemBG.GetComponent<UIDragScrollView>();
				// Extra rows are (count-1)/maxPerLine. Example: 7 items at 6 per line gives 1
				// extra row; 19 items gives 3, which exceeds 2, so the background stops at 2.5
				// extra cells and scrolling is turned on.
				int addHeightCellNum = (m_TradeShop.requirementMyItem.Count - 1) / textureGrid.maxPerLine;

				if(0 < addHeightCellNum)
				{
					if(addHeightCellNum <= 2)
					{
						// 追加の行数分だけ拡大する
						this.m_requirementMyItemBG.height += (int)textureGrid.cellHeight * addHeightCellNum;

						// スクロール処理を無効化
						dragScrollView.enabled = false;
						this.m_requirementMyItemScrollView.enabled = false;
					}
					else
					{
						// 最大で2行半分まで拡大する
						this.m_requirementMyItemBG.height += (int)textureGrid.cellHeight * 2 + (int)(textureGrid.cellHeight * 0.5f);

						// 表示しきれない場合はスクロール処理が可能なように対応する。
						dragScrollView.enabled = true;
						this.m_requirementMyItemScrollView.enabled = true;

						this.m_requirementMyItemScrollView.ResetPosition();
					}
				}
				else
				{
					// スクロール処理を無効化
					dragScrollView.enabled = false;
					this.m_requirementMyItemScrollView.enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Instantiates one row for each product, using the v2 prefab when requirement plus
	/// eventRequirement count is more than one. Each prefab is loaded at most once per call, and
	/// rows are stacked downward.
	/// </summary>
	private void SetProductList()
	{
		m_LabelNotFound.gameObject.SetActive(false);

		Object prefeb = null;
		Object eventPrefeb = null;

		List<UI_TradeShopListItem> itemList = new List<UI_TradeShopListItem>();

		for(int i = 0 ; i < m_TradeShop.tradeShopItem.Count ; ++i)
		{
			TradeShopListItemModel.Param productInfo = m_TradeShop.tradeShopItem[i];

			Object prefebTemp = null;

			if(1 < productInfo.requirement.Count + productInfo.eventRequirement.Count)
			{
				if(eventPrefeb == null)
				{
					eventPrefeb = Resources.Load("UI/Prefabs/UI_TradeShopListItem_v2");
				}

				prefebTemp = eventPrefeb;
			}
			else
			{
				if(prefeb == null)
				{
					prefeb = Resources.Load("UI/Prefabs/UI_TradeShopListItem");
				}

				prefebTemp = prefeb;
			}

			GameObject prefab = Instantiate(prefebTemp) as GameObject;
			prefab.transform.parent = m_PanelItemList.transform;
			prefab.transform.localScale = Vector3.one;
			
			UI_TradeShopListItem tradeShopListItem = prefab.GetComponent<UI_TradeShopListItem>();
			// m_GetEventMoney is evaluated again for each row, after SetExchangeData may have
			// replaced it.
			tradeShopListItem.Open(productInfo, m_GetEventMoney());
			tradeShopListItem.m_OnButton = OnSelectItem;

			itemList.Add(tradeShopListItem);
		}

		Vector3 basePos = Vector3.zero;

		for(int i = 0 ; i < itemList.Count ; ++i)
		{
			UI_TradeShopListItem vtradeShopListItem = itemList[i];
			vtradeShopListItem.CashedTransform.localPosition = basePos;
			// Each row sits 10 units below the last; heights 120 and 80 give y positions 0, -130
			// and -220.
			basePos.y -= vtradeShopListItem.Height + 10f;
		}

		m_scrollView.ResetPosition();
	}

	/// <summary>
	/// Uses the same id-to-field mapping as the list request, with the stored ids. Each requirement
	/// is reported as a "type:id:" string, and for Item entries the held stock count is appended (0
	/// when missing).
	/// </summary>
	private void RequestItemTrade(TradeShopListItemModel.Param info, int bulkCount)
	{
		UIManager.I.CommonUI.FrontalCollider = true;

		TradeCompleteSendParam param = new TradeCompleteSendParam();
		param.id	= info.id;

		// ギルド交換所の複数ギルド対応
		if(TownManager.IsValid() && TownManager.I.Data.isOpenShopTradeListAll)
		{
			param.groupId = m_buildingId;

			if(!OutGameManager.Scene.Town.Equals(Singleton<OutGameManager>.I.GetCurrentScene()))
			{
				param.groupId = m_groupId;
			}
		}
		else
		{
			param.bId = m_buildingId;
			param.groupId = m_groupId;
		}

		param.areaId = m_areaId;

		List<string> nowItems = new List<string>();

		foreach(TradeShopListModel.TradeItemInfo tii in info.requirement)
		{
			string strItem = string.Empty;

			strItem += tii.type.ToString() + ":";
			strItem += tii.id.ToString() + ":";

			if(tii.iconType == TradeShopListModel.TradeItemInfo.IconType.Item)
			{
				ItemModel.Param item = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(o => o.iId == tii.iId);

				if(item != null)
				{
					strItem += item.num;
				}
				else
				{
					strItem += 0;
				}
			}

			nowItems.Add(strItem);
		}

		param.nowItems = nowItems;
		param.bulkCount = bulkCount;

		// 交換リクエスト
		NetworkManager.I.Request<TradeCompleteSendParam, TradeCompleteModel>(TradeCompleteModel.URL, param, delegate (TradeCompleteModel ret)
		{
			// Cleared for every response, so each dialog below can take input.
			UIManager.I.CommonUI.FrontalCollider = false;

			switch(ret.Error)
			{
				case App.Network.Error.None:
				{
					// The player's status, stock and advanced job items are replaced with the
					// server's values before the top menu refreshes and the callbacks run.
					Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;

					Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
					Singleton<GlobalDataManager>.I.m_Player.SetAdvancedJobItem(ret.result.advancedJobItem);

					Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

					// イベント残量更新処理
					if (this.m_UpdateEventMoney != null && ret.result.eventStatus != null)
					{
						this.m_UpdateEventMoney(ret.result.eventStatus);
					}

					// NPCユーザーを開放
					if(0 < ret.result.npcUsers.Count && this.m_UpdateLockNpc != null)
					{
						// Only the first returned NPC user is passed on.
						this.m_UpdateLockNpc(ret.result.npcUsers[0]);
					}

					// 交換完了後の処理をコルーチン化
					StartCoroutine(this.TradeCompleteCoroutine(ret.result));

					break;
				}

				// アイテム不足、期限切れのエラー
				case App.Network.Error.ERR_TRADE_ITEM_NOT_ENOUGH:
				// Not-enough and time-over errors both end in the Fatal scene and destroy this
				// panel after OK.
				case App.Network.Error.ERR_TRADE_ITEM_LIMIT_BREAK_TIME_OVER:
				{
					UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error,  delegate (Dialog.Result s) {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						Destroy(this.gameObject);
					});
					break;
				}

				// This error only informs the player; the shop stays open with its current list.
				case App.Network.Error.ERR_EXCEED_ADVANCED_JOB_ITEM_TRADE:
				{
					UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_EXCEED_ADVANCED_JOB_ITEM_TRADE), null, false);
					break;
				}

				default:
				{
					// Yes resends the same product and bulk count; No leaves for the Fatal scene.
					UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result s) {
						if (s == Dialog.Result.Yes)
						{
							this.RequestItemTrade(info, bulkCount);
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							Destroy(this.gameObject);
						}
					});
					break;
				}
			}
		}, string.Empty);
	}

	/// <summary>
	/// 交換完了後の各種演出の終了を待ってから完了処理を行う
	/// </summary>
	/// <returns>The complete coroutine.</returns>
	/// <param name="result">Result.</param>
	private IEnumerator TradeCompleteCoroutine(TradeCompleteModel.Param result)
	{
		// A single flag is reused for each wait. If a callback never fires, the coroutine never
		// reaches TradeComplete.
		bool isEnd = false;

		if (m_OnTradeComplete != null)
		{
			m_OnTradeComplete( () =>{ isEnd = true; } );

			while(isEnd == false)
			{
				yield return null;
			}
		}

		// Runs after the caller's completion step, so the dungeon gets the rental lists only once
		// that step has finished.
		Util.SafeInvoke(this.m_OnTradeCompleteInDungeon, result.rentalCardList, result.rentalWeaponList);

		QuestCompleteModel.ResultAdvancedJobItem advancedJobItemResult = result.advancedJobItemRewards;

		if (advancedJobItemResult != null && !advancedJobItemResult.IsEmpty)
		{
			UI_ResultAdvancedJobItemDialog.PlayParam param = UI_ResultAdvancedJobItemDialog.PlayParam.Convert(advancedJobItemResult);

			isEnd = false;

			UI_ResultAdvancedJobItemDialog.Play(param, () => { isEnd = true; } );

			while (isEnd == false)
			{
				yield return null;
			}
		}

		this.TradeComplete(result);
	}

	/// <summary>
	/// Plays the sound and picks the message, falling back to the default text when the server
	/// sends none. It then opens the special treasure screen, or the job-change screen, or an OK
	/// dialog; each of these reloads the list at its end.
	/// </summary>
	void TradeComplete(TradeCompleteModel.Param result)
	{
		// 交換完了時に音を交換終了時に鳴らす
		SoundManager.I.PlaySE(SoundManager.SE.get2.ToString());

		string completeMsg = result.completeMsg;

		if (string.IsNullOrEmpty(completeMsg)) completeMsg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ITEM_TRADE_EXECUTED);

		/// スペシャルトレージャー、転職アイテムトレード共にレスポンス入っていた場合
		/// 知りたい情報はすべて拾われている状態
		if (result.spTreasures.Count > 0)
		{
			// Started on UIManager because OpenSpTreasure deactivates this object, and a coroutine
			// on an inactive object would stop. The raw server message is passed, so the default
			// text is not used on that screen.
			UIManager.I.StartCoroutine(OpenSpTreasure(result.spTreasures, result.completeMsg, result.additionalMsg));
		}
		else if (0 < result.npcUsers.Count && !string.IsNullOrEmpty(result.completeAsset))
		{
			// Job change needs both an NPC user and an asset. The panels are hidden during the
			// scene and shown again, then reloaded, when it closes.
			this.gameObject.SetActive(false);
			if (tradeShopEventList != null) tradeShopEventList.gameObject.SetActive(false);

			Singleton<OutGameManager>.I.Menu.OpenJobChange(result.completeAsset, completeMsg, result.npcUsers[0].card, () =>
			{
				this.gameObject.SetActive(true);
				if (tradeShopEventList != null) tradeShopEventList.gameObject.SetActive(true);

				SetupTradeShopList(m_buildingId, m_areaId, m_groupId);
			});
		}
		else
		{
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, completeMsg, delegate (Dialog.Result s) {
				SetupTradeShopList(m_buildingId, m_areaId, m_groupId);
			}, false);
		}
	}

	private IEnumerator OpenSpTreasure(
        List<SpecialTreasurePresentInfo> spTreasures,
        string completeMsg,
        string additionalMsg)
	{
		// Hides this panel, the event list and the menus while the special box screen runs; all of
		// them are restored before the reload at the end.
		this.gameObject.SetActive(false);
		if (tradeShopEventList != null) tradeShopEventList.gameObject.SetActive(false);

		UI_Menu uiMenu = Singleton<OutGameManager>.I.Menu;
		if(uiMenu != null)
		{
			uiMenu.CloseTopMenu();
			uiMenu.CloseBottomMenu();
		}

		// タイプによってUI種類が違うので分岐
		UI_ResultGetSpBox uiSpBox = null;
		// The UI type is chosen from the first treasure's present type only.
		if(spTreasures[0].present.PresentType == PresentModel.Param.TypeIndex.TradingCard)
		{
			GameObject uiObj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultGetTradingCardSpBox")) as GameObject;
			uiObj.transform.parent = UIManager.I.SystemGUIParent.transform;
			uiObj.transform.localPosition = Vector3.zero;
			uiObj.transform.localScale = Vector3.one;
			uiSpBox = uiObj.GetComponent<UI_ResultGetSpBox>();
			uiSpBox.Init(UI_ResultGetSpBox.SP_BOX_TYPE.TRADING_CARD);
		}
		else
		{
			GameObject uiObj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultGetSpBox")) as GameObject;
			uiObj.transform.parent = UIManager.I.SystemGUIParent.transform;
			uiObj.transform.localPosition = Vector3.zero;
			uiObj.transform.localScale = Vector3.one;
			uiSpBox = uiObj.GetComponent<UI_ResultGetSpBox>();
			uiSpBox.Init(UI_ResultGetSpBox.SP_BOX_TYPE.NORMAL);
		}

		List<string> requestPathList = new List<string>();
		foreach(SpecialTreasurePresentInfo reward in spTreasures)
		{
			string spBoxPath = UI_ResultGetSpBox.GetSpBoxPath(reward.spDropId);
			// Paths are de-duplicated so each box asset is requested once; later lookups go by
			// path.
			if(requestPathList.Contains(spBoxPath) == false) requestPathList.Add(spBoxPath);
		}

		// アセット読み込み
		AssetsModel loadedModels = null;
		ResourceManager.I.LoadAsyncRequest(
			requestPathList, this, 
			(AssetsModel model)=>{ loadedModels = model; },
			true, false, true);
		// Polls once per frame until the async load callback provides the model.
		while (loadedModels == null)
		{
			yield return null;
		}

		// リストにアセットを追加
		for(int i = 0; i < spTreasures.Count; i++)
		{
			SpecialTreasurePresentInfo treasure = spTreasures[i];
			string spBoxPath = UI_ResultGetSpBox.GetSpBoxPath(treasure.spDropId);
			// Each treasure's box asset is found by the same path that was requested above.
			Object boxAsset = loadedModels.results[spBoxPath].asset;
			uiSpBox.AddListItemData(boxAsset, treasure);
		}

		if ( !string.IsNullOrEmpty(completeMsg) )
		{
			uiSpBox.SetMessage(completeMsg);
		}

		// Waits for the box screen to close before the optional extra dialog.
		bool isWait = true;
		uiSpBox.Open(()=>{isWait = false;});
		while (isWait)
		{
			yield return null;
		}

		// 追加のダイアログ
		if ( !string.IsNullOrEmpty(additionalMsg) )
		{
			isWait = true;
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, additionalMsg, delegate (Dialog.Result s) {isWait = false;}, false );
			while (isWait)
			{
				yield return null;
			}
		}

		this.gameObject.SetActive(true);
		if (tradeShopEventList != null) tradeShopEventList.gameObject.SetActive(true);

		if(uiMenu != null)
		{
			uiMenu.OpenTopMenu();
			uiMenu.OpenBottomMenu();
		}

		// アセット破棄
		ResourceManager.I.Unload(requestPathList, this);

		// リロード
		this.SetupTradeShopList(this.m_buildingId, this.m_areaId, this.m_groupId);
	}

	/// <summary>
	/// A single trade goes straight to confirmation when the bulk limit or the remaining count is
	/// 1. Otherwise any earlier multiple-trade window is destroyed and a new one opens, and the
	/// count chosen there is passed to ShowConfirm.
	/// </summary>
	private void OnSelectItem(UI_TradeShopListItem item)
	{
		int count; // 対応する数

		if (item.m_Info.maxBulkCount == 1 ||  item.m_Info.restCount == 1)
		{
			// 一つしか交換できない商品の場合
			count = 1;
			this.ShowConfirm(item, count);
		}
		else
		{
			// 複数出来る場合
			this.CloseMultipleTradeUI();

			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_ItemTrade")) as GameObject;

			obj.transform.parent = this.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;

			this.multipleTradeUI = obj.GetComponent<UI_ItemTrade>();
			this.multipleTradeUI.Open(this.m_TradeShop, item.m_Info, this.m_GetEventMoney(), (bulkCount) =>
			{
				this.ShowConfirm(item, bulkCount);
			} );
		}
	}

	private void ShowConfirm(UI_TradeShopListItem item, int bulkCount)
	{
		string confirmMessage = string.Empty;

		if (bulkCount > 1)
		{
			confirmMessage = String.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ITEM_TRADE_MULTIPLE_CONFIRM), item.m_Info.itemTitle, bulkCount);
		}
		else
		{
			confirmMessage = String.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ITEM_TRADE_CONFIRM), item.m_Info.itemTitle);
		}

		// A non-empty confirm message from the row replaces both default messages.
		if (!string.Empty.Equals(item.GetConfirmMessage()))
		{
			confirmMessage = item.GetConfirmMessage();
		}

		UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, confirmMessage, delegate (Dialog.Result s) {
			if (s == Dialog.Result.Yes)
			{
				RequestItemTrade(item.m_Info, bulkCount);
			}
			else
			{
				return;
			}
		}, false);
	}

	/// <summary>
	/// m_OnClose runs first; in ShowTradeShop it destroys this panel.
	/// </summary>
	public void Close()
	{
		if (m_OnClose != null) m_OnClose();

		this.CloseMultipleTradeUI();
	}

	private void CloseMultipleTradeUI()
	{
		if (this.multipleTradeUI == null) return;

		Destroy(this.multipleTradeUI.gameObject);
		this.multipleTradeUI = null;
	}

	private void Return()
	{
		if (m_OnReturn != null) m_OnReturn();
	}

	public void OnButton(GameObject buttonObj)
	{
		// Dispatches on the clicked object's name; other names do nothing.
		switch (buttonObj.name)
		{
		case "Button Close":
			this.Close();
			break;
		case "Button Return":
			this.Return();
			break;
		}
	}

	private void ToggleShowTitleLabel(bool isShow)
	{
		if (m_TitleLabel != null) m_TitleLabel.gameObject.SetActive(isShow);
	}

	/// <summary>
	/// The previous title text is kept when the server title is empty, but the label is shown in
	/// both cases.
	/// </summary>
	private void UpdateTitle()
	{
		if (m_TradeShop != null && !string.Empty.Equals(m_TradeShop.title))
		{
			m_TitleLabel.text = m_TradeShop.title;
		}

		this.ToggleShowTitleLabel(true);
	}

	/// <summary>
	/// Replaces the serialized title label with the first child ReplaceMessage named "Label Title";
	/// if none is found the serialized one stays.
	/// </summary>
	private void FindTitleLabel()
	{
		foreach (var t in transform.GetComponentsInChildren<ReplaceMessage>())
		{
			if ("Label Title".Equals(t.gameObject.name))
			{
				m_TitleLabel = t.GetComponent<UILabel>();
				break;
			}
		}
	}

	/// <summary>
	/// Builds an entry button from a prefab named by param.enterButton under the Area folder.
	/// Returns null on null arguments or when instantiation yields nothing.
	/// </summary>
	public static UI_EventActionButton CreateTradeShopButton(LocationModel.EventTradeShop param, UnityEngine.Transform parentRoot, Action onClickEvent)
	{
		if (param == null || parentRoot == null) return null;

		GameObject prefab = Instantiate(Resources.Load("UI/Prefabs/Area/" + param.enterButton)) as GameObject;

		if (prefab == null) return null;

		UI_EventActionButton actionbtn = prefab.GetComponent<UI_EventActionButton>();

		actionbtn.transform.parent = parentRoot.transform;

		actionbtn.SetPosition(param.Pos);
		actionbtn.transform.localScale = new Vector3(1, 1, 1);

		if (onClickEvent != null) actionbtn.SetClickEvent(onClickEvent);

		return actionbtn;
	}

	public static void ShowTradeShop(LocationModel.EventTradeShop param, Action<LocationModel.EventStatusParam> onUpdatedEventStatusEvent, Action<HelperInfo> onUpdateLockNpc, System.Action<System.Collections.Generic.List<CardModel.Param>, System.Collections.Generic.List<WeaponModel.Param>> onTradeCompleteInDungeon = null)
	{
		// Opens through the menu and uses the dungeon overload with param.groupId.
		UI_TradeShop tradeShop = Singleton<OutGameManager>.I.Menu.OpenUI<UI_TradeShop>("UI/Prefabs/UI_TradeShop");

		if(tradeShop != null)
		{
			// Closing destroys the panel. The completion step calls its continuation at once, and
			// the other two lambdas forward to the caller's handlers only when those are non-null.
			tradeShop.Open(param.groupId, () =>
			{
				if (tradeShop != null)
				{
					Destroy(tradeShop.gameObject);
					tradeShop = null;
				}
				
			},

			(onComplete) =>
			{
				// イベントで入手した輝石を消費した場合を想定して、タウン情報に輝石情報を
				// 返却することになる。そのinData情報更新を交換所のタウン交換所での処理
				// 終了まで遅らせるための対応。
				Util.SafeInvoke(onComplete);
			},

			(updatedEventStatus) =>
			{
				if (onUpdatedEventStatusEvent != null)
				{
					onUpdatedEventStatusEvent(updatedEventStatus);
				}
			}, 
			
			(unlockNpcUser) =>
			{
				if (onUpdateLockNpc != null)
				{
					onUpdateLockNpc(unlockNpcUser);
				}
			},
			onTradeCompleteInDungeon
			);
		}
	}
}
