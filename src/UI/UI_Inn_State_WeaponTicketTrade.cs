/*
 * Runs the item-for-weapon trade screen: it fetches the tradeable prizes from the server, shows
 * them in the shared edit list in ticket mode, and opens a detail panel for the chosen prize. When
 * the panel opens, it checks once whether the player's stock covers every required item;
 * confirming sends the trade and cancelling reloads the list. A successful trade replaces the
 * player's stock weapons and items, stores an animation action on the owner and switches to the
 * exec state, whose callback returns to this state. A first-visit tutorial and a help notice are
 * shown only while the saved read flag is unset.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class UI_Inn
{
	public class State_WeaponTicketTrade : State_Base
	{
		//英雄会の武器のみ交換条件「アイテム」のフラグ
		private const string READ_FLG_TRADE_FOR_ITEM_FIRST = "weapon_trade_for_item_first";
		/// <summary>
		/// Prize picked in the list; it is reset on every list open and read by the detail panel,
		/// the send step and the success handler.
		/// </summary>
		private WeaponModel.Param m_SelectedPrize = null;
		/// <summary>
		/// At most one detail panel is kept; any earlier one is destroyed before a new one is
		/// created.
		/// </summary>
		private UI_WeaponTradeDetail m_WeaponDetail = null;
		/// <summary>
		/// Reused between loads and cleared before each fetch, so a reload does not pile up
		/// entries.
		/// </summary>
		private System.Collections.Generic.List<WeaponModel.Param> m_WeaponTicketTradePrizeList = new List<WeaponModel.Param>();

		public override void Open()
		{
			Singleton<OutGameManager>.I.Menu.CloseTopMenu();
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

			owner.m_PlaceInn.SetActive(false);
			owner.m_PlaceWeapon.SetActive(true);
			owner.m_PlaceWeaponTrade.SetActive(true);

			owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Evolution_In);

			ProcSelectTicketPrize();

			// Scene changes wait for the trade list to run its update when it is visible, and
			// otherwise complete at once.
			Singleton<OutGameManager>.I.m_OnChangeScene = delegate (System.Action oncomplete)
			{
				if (owner.m_weaponTicketTradeList.isActiveAndEnabled)
				{
					owner.m_weaponTicketTradeList.menuButtonWeaponUpdate(oncomplete);
				}
				else
				{
					oncomplete.Invoke();
				}
			};

			// Called right after the prize request is issued, not after the list has opened.
			OpenTutorial();
		}

		/// <summary>
		/// 未読時、チュートリアル表示します
		/// </summary>
		void OpenTutorial()
		{
			// まだ読んでいたら帰る
			if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(READ_FLG_TRADE_FOR_ITEM_FIRST))
			{
				return;
			}

			// チュートリアル
			UI_SimpleTalk simpleTalk = Util.CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);

			UI_SimpleTalk.OpenInfo open = new UI_SimpleTalk.OpenInfo();
			open.m_ColorBG = new Color(0f, 0f, 0f, 0.7f);

			Message.Common_msg[] msgs = new Message.Common_msg[] {
				Message.Common_msg.WEAPON_TRADE_FOR_ITEM_TUT_01,
				Message.Common_msg.WEAPON_TRADE_FOR_ITEM_TUT_02
			};
			for (int i = 0, length = msgs.Length; i < length; ++i)
			{
				UI_SimpleTalk.PageInfo info = new UI_SimpleTalk.PageInfo();
				info.m_Body = Singleton<MessageManager>.I.GetMessage(msgs[i]);
				info.SetCharacter(CardModel.Param.NPCIndex.Baron);

				open.m_PageInfos.Add(info);
			}

			simpleTalk.Open(open, delegate ()
			{
				// The read flag is saved before the help notice opens and the talk object is
				// destroyed.
				Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(READ_FLG_TRADE_FOR_ITEM_FIRST);
				OpenDescription();
				Object.Destroy(simpleTalk.gameObject);
			});
		}

		/// <summary>
		/// 英雄会武器交換説明のお知らせ表示
		/// </summary>
		void OpenDescription()
		{
			string notificationUrl = GlobalDataManager.NotificationUrl_WeaponTicketTradeHelp;
			Singleton<NotificationManager>.I.Open(notificationUrl);
		}

		void CloseWeaponTicketTradeList()
		{
			owner.m_weaponTicketTradeList.ClearList();
			owner.m_weaponTicketTradeList.gameObject.SetActive(false);
		}

		public override void Close(UI_Inn.State nextState, System.Action onComplete)
		{
			CloseWeaponTicketTradeList();
			owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Evolution_Out);
			base.Close(nextState, onComplete);
		}

		void ProcSelectTicketPrize()
		{
			InitTicketTradePrizeList();
			GenerateTicketPrizeList();
		}

		void OpenWeaponTicketTradePrizeList()
		{
			UI_WeaponEditList ListView = owner.m_weaponTicketTradeList;
			if (ListView == null)
			{
				return;
			}

			m_SelectedPrize = null;

			// Mode and ticket count are set on the list before Open is called.
			ListView.mMode = UI_WeaponEditList.MODE.TRADE_TICKET;
			ListView.gameObject.SetActive(true);

			int weaponTicketNumber = Singleton<GlobalDataManager>.I.m_Player.GetWeaponTicketNum();
			ListView.UpdateTicket(weaponTicketNumber);
			ListView.SwitchMoneyOrTickets(false);

			ListView.Open(m_WeaponTicketTradePrizeList, Vector3.zero, null, null, false);
			ListView.m_OnClickDescription = OpenDescription;
			// Closing without a weapon returns to WeaponTop; picking one stores it and opens its
			// detail panel.
			ListView.m_OnClose = delegate (WeaponModel.Param weapon)
			{
				if (weapon == null)
				{
					m_SelectedPrize = null;
					owner.m_StateContext.ChangeState(UI_Inn.State.WeaponTop);
				}
				else
				{
					m_SelectedPrize = weapon;
					OpenTradeTicketDetail();
				}
			};
		}

		void InitTicketTradePrizeList()
		{
			m_WeaponTicketTradePrizeList.Clear();
		}

		void GenerateTicketPrizeList()
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

			Singleton<NetworkManager>.I.Request<WeaponTradeListForItemModel>(
				"ajax/deck/weapon-trade-list-for-item",
				delegate (WeaponTradeListForItemModel ret)
				{
					// Lowered before the error check, so the retry dialog shows without it; Yes
					// calls this method again, which raises it anew.
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

					if (ret.Error != App.Network.Error.None)
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
							delegate (Dialog.Result sel)
							{
								if (sel == Dialog.Result.Yes)
								{
									GenerateTicketPrizeList();
								}
								else
								{
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
							}
						);
					}
					else
					{
						// Entries are numbered from 1 in server order, so the third entry gets
						// UwId 3; Contains skips an entry already listed.
						ulong uw_id = 1;
						foreach (WeaponModel.Param weapon in ret.result.tradeList)
						{
							weapon.UwId = uw_id++;
							if (weapon != null && !m_WeaponTicketTradePrizeList.Contains(weapon))
							{
								m_WeaponTicketTradePrizeList.Add(weapon);
							}
						}
						OpenWeaponTicketTradePrizeList();
					}
				},
				string.Empty
			);
		}

		void OpenTradeTicketDetail()
		{
			if (m_SelectedPrize == null)
			{
				owner.m_StateContext.ChangeState(UI_Inn.State.WeaponTop);
			}

			Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

			if (m_WeaponDetail != null)
			{
				Object.Destroy(m_WeaponDetail.gameObject);
				m_WeaponDetail = null;
			}
			m_WeaponDetail = UI_WeaponTradeDetail.Create(UI_WeaponTradeDetail.Mode.TRADE_TICKET, owner.m_weaponTicketTradeList.transform);

			// default1枠目は交換可能判定を付ける
			bool canTrade = true;
			PlayerModel.Param p = Singleton<GlobalDataManager>.I.m_Player;
			// Scans the required items until one falls short. With A needed 3 and B needed 1,
			// holding A 5 and B 0 passes A, fails on B and stops. The result stays fixed while the
			// panel is open.
			for (int i = 0, length = Util.Size(m_SelectedPrize.requiredItems); i < length && canTrade != false; ++i)
			{
				WeaponModel.RequiredItem v = m_SelectedPrize.requiredItems[i];
				canTrade = p.GetStockItemNum(v.id) >= v.num;
			}

			m_WeaponDetail.m_OnButton = delegate (UI_WeaponTradeDetail d, bool bDecide)
			{
				// A confirm without enough items keeps the panel, hides its weapon root behind an
				// OK dialog and restores it when the dialog closes.
				if (bDecide && !canTrade)
				{
					m_WeaponDetail.SetWeaponRootActive(false);
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TRADE_WEAPON_TICKET_LACK),
						delegate (Dialog.Result ok)
						{
							m_WeaponDetail.SetWeaponRootActive(true);
						},
						false
					);
					return;
				}

				// Any other press destroys the panel; cancel reopens the bottom menu and refetches
				// the prize list.
				if (m_WeaponDetail != null)
				{
					Object.Destroy(m_WeaponDetail.gameObject);
					m_WeaponDetail = null;
				}

				if (bDecide)
				{
					ExecWeaponTicketTrade();
				}
				else
				{
					Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
					ProcSelectTicketPrize();
				}
			};
			m_WeaponDetail.Open(m_SelectedPrize);
		}

		void ExecWeaponTicketTrade()
		{
			if (m_SelectedPrize == null)
			{
				return;
			}

			// Sends the prize's wId together with its required items as the cost.
			ExeWeaponTradeListForItemModel.SendParam sendParam =
				ExeWeaponTradeListForItemModel.SendParam.Create(m_SelectedPrize.wId, m_SelectedPrize.requiredItems);
			RequestWeaponTicketTrade(sendParam);
		}
		void RequestWeaponTicketTrade(ExeWeaponTradeListForItemModel.SendParam sendParam)
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

			Singleton<NetworkManager>.I.Request<ExeWeaponTradeListForItemModel.SendParam, ExeWeaponTradeListForItemModel>(
				"ajax/deck/exe-weapon-trade-for-item",
				sendParam,
				delegate (ExeWeaponTradeListForItemModel ret)
				{
					// None and the two trade-refusal errors are handled here; any other error gets
					// the Yes/No retry with the same parameters.
					switch (ret.Error)
					{
						case App.Network.Error.None:
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							OnSucceedToRequestWeaponTicketTrade(ret.result);
							break;
						// For both refusal errors the collider stays raised until the refetched
						// prize list answers and lowers it.
						case App.Network.Error.ERR_DECK_NOT_TRADE_WEAPON:
							string errorMessage = Singleton<MessageManager>.I.GetMessage((Message.Common_msg.ERR_WEAPON_TRADE_COMMON));
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, errorMessage,
								delegate (Dialog.Result sel)
								{
									Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
									ProcSelectTicketPrize();
								},
								false
							);
							break;
						case App.Network.Error.ERR_DECK_NOT_TRADE_WEAPON_MAX:
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_DECK_NOT_TRADE_WEAPON_MAX),
								delegate (Dialog.Result _)
								{
									Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
									ProcSelectTicketPrize();
								},
								false
							);
							break;
						default:
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
								delegate (Dialog.Result sel)
								{
									if (sel == Dialog.Result.Yes)
									{
										RequestWeaponTicketTrade(sendParam);
									}
									else
									{
										Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
										SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
									}
								}
							);
							break;
					}
				},
				string.Empty
			);
		}

		void OnSucceedToRequestWeaponTicketTrade(ExeWeaponTradeListForItemModel.Param result)
		{
			// The server's lists replace the stock wholesale rather than being patched locally.
			Singleton<GlobalDataManager>.I.m_Player.stockWeapons = result.weapons;
			Singleton<GlobalDataManager>.I.m_Player.stockItems = result.items;

			ItemModel.Param itemModel = null;
			// Picks the first required item id that appears in the returned items; if none does,
			// the animation gets a null item. For requirements A then B with only B returned, B's
			// model is used.
			for (int i = 0, length = Util.Size(m_SelectedPrize.requiredItems); i < length; ++i)
			{
				int iId = m_SelectedPrize.requiredItems[i].id;
				ItemModel.Param selectItemModel = result.items.Find(s => s.iId == iId);
				if (selectItemModel == null)
				{
					continue;
				}
				itemModel = selectItemModel;
				break;
			}

			PlayAnimation(itemModel, result.tradeWeapon);
		}

		void PlayAnimation(ItemModel.Param item, WeaponModel.Param weapon)
		{
			// The action is only stored here; it plays the item trade with the given item and
			// weapon and, when finished, re-enters WeaponTicketTrade, which refetches the list.
			owner.m_WeaponCreateExecAction = delegate ()
			{
				owner.m_WeaponShop.PlayItemTrade(item, weapon,
					delegate ()
					{
						owner.m_StateContext.ChangeState(UI_Inn.State.WeaponTicketTrade);
					}
				);
			};

			// Set after the action, so the action is already on the owner when the exec state
			// opens.
			owner.m_StateContext.ChangeState(UI_Inn.State.WeaponTicketTradeExec);
		}
	}
}
