/*
 * Runs the weapon-for-weapons trade. The prize list is fetched from the server, a chosen prize
 * leads to a list of the player's own weapons that can be given as material, and a chosen set of
 * materials leads to a confirm panel. Each step reuses the same edit list in a different mode, and
 * cancelling a step goes back one step, either rebuilding the material list or refetching the
 * prizes. Confirming hands the stored prize and costs to RequestWeaponTrade. A three-page tutorial
 * followed by the help notice is shown the first time the prize list opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UI_Inn
{
	public partial class State_WeaponTrade : State_Base
	{
		private static string READ_FLG_TRADE_FIRST = "weapon_trade_first";
		/// <summary>
		/// Only one tutorial talk is held at a time; creating a new one destroys the previous one.
		/// </summary>
		private UI_SimpleTalk m_SimpleTalk;
		private WeaponModel.Param m_SelectedPrize = null;
		/// <summary>
		/// Created lazily, cleared each time the material list opens and filled from the list's
		/// selection on close.
		/// </summary>
		private List<WeaponModel.Param> m_SelectedCosts = null;
		private List<WeaponModel.Param> m_WeaponTradePrizeList = null;
		private List<WeaponModel.Param> m_WeaponTradeCandidates = null;
		private UI_WeaponTradeDetail m_WeaponDetail = null;

		public override void Open()
		{
			Singleton<OutGameManager>.I.Menu.CloseTopMenu();
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

			owner.m_PlaceInn.SetActive(false);
			owner.m_PlaceWeapon.SetActive(true);
			owner.m_PlaceWeaponTrade.SetActive(true);

			owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Evolution_In);

			ProcSelectPrize();

			// Scene changes wait for the trade list's update when it is visible, and otherwise
			// complete at once.
			Singleton<OutGameManager>.I.m_OnChangeScene = delegate (System.Action oncomplete)
			{
				if (owner.m_WeaponTradeList.isActiveAndEnabled)
				{
					owner.m_WeaponTradeList.menuButtonWeaponUpdate(oncomplete);
				}
				else
				{
					oncomplete.Invoke();
				}
			};
		}

		void ProcSelectPrize()
		{
			InitTradePrizeList();
			GeneratePrizeList();
		}

		/// <summary>
		/// Order matters: candidates are cleared, refilled from stock, and only then handed to the
		/// list.
		/// </summary>
		void ProcSelectMaterials()
		{
			InitTradeMaterialCandidate();
			GenerateMaterialCandidate();
			OpenWeaponTradeMaterialList();
		}

		/// <summary>
		/// 武器交換説明のお知らせ表示
		/// </summary>
		void OpenDescription()
		{
			string notificationUrl = GlobalDataManager.NotificationUrl_WeaponTradeHelp;
			Singleton<NotificationManager>.I.Open(notificationUrl);
		}

		private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
		{
			DestroySimpleTalk();

			// The prefab is instantiated fresh on each call, and its local scale is reset to one
			// after parenting.
			GameObject simpleTalkObj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
			simpleTalkObj.transform.parent = parent.transform;
			simpleTalkObj.transform.localScale = Vector3.one;
			this.m_SimpleTalk = simpleTalkObj.GetComponent<UI_SimpleTalk>();
			return this.m_SimpleTalk;
		}

		private void DestroySimpleTalk()
		{
			if (this.m_SimpleTalk != null)
			{
				UnityEngine.Object.Destroy(this.m_SimpleTalk.gameObject);
				this.m_SimpleTalk = null;
			}
		}

		/// <summary>
		/// 未読時、チュートリアル表示します
		/// </summary>
		void OpenTutorial()
		{
			// まだ読んでいたら帰る
			if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(READ_FLG_TRADE_FIRST))
			{
				return;
			}

			UI_SimpleTalk simpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);

			UI_SimpleTalk.OpenInfo open = new UI_SimpleTalk.OpenInfo();
			open.m_ColorBG = new Color(0f, 0f, 0f, 0.7f);

			UI_SimpleTalk.PageInfo info0 = new UI_SimpleTalk.PageInfo();
			info0.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_TRADE_TUT_01);
			info0.SetCharacter(CardModel.Param.NPCIndex.Baron);
			open.m_PageInfos.Add(info0);

			UI_SimpleTalk.PageInfo info1 = new UI_SimpleTalk.PageInfo();
			info1.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_TRADE_TUT_02);
			info1.SetCharacter(CardModel.Param.NPCIndex.Baron);
			open.m_PageInfos.Add(info1);

			UI_SimpleTalk.PageInfo info2 = new UI_SimpleTalk.PageInfo();
			info2.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_TRADE_TUT_03);
			info2.SetCharacter(CardModel.Param.NPCIndex.Baron);
			open.m_PageInfos.Add(info2);

			// On finish the read flag is saved, the talk is destroyed through the field, and the
			// help notice opens.
			simpleTalk.Open(open, delegate ()
			{
				Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(READ_FLG_TRADE_FIRST);
				DestroySimpleTalk();
				OpenDescription();
			});
		}

		void OpenWeaponTradePrizeList()
		{
			// Returns when InitTradePrizeList has not yet created the prize list.
			if (m_WeaponTradePrizeList == null)
			{
				return;
			}

			UI_WeaponEditList ListView = owner.m_WeaponTradeList;
			if (ListView == null)
			{
				return;
			}

			m_SelectedPrize = null;

			ListView.mMode = UI_WeaponEditList.MODE.TRADE_PRIZE;
			ListView.gameObject.SetActive(true);
			ListView.UpdateMoney(0);

			ListView.Open(m_WeaponTradePrizeList, Vector3.zero, null, null, false);
			ListView.m_OnClickDescription = delegate ()
			{
				this.OpenDescription();
			};
			// No pick returns to WeaponTop; a pick is stored, the prize list is closed and
			// material selection starts.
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

					CloseWeaponTradeList();

					ProcSelectMaterials();
				}
			};

			// Reached only from a successful prize fetch, so the tutorial appears over the prize
			// list once the server has answered.
			OpenTutorial();
		}

		void OpenWeaponTradeMaterialList()
		{
			if (m_WeaponTradeCandidates == null)
			{
				return;
			}

			UI_WeaponEditList ListView = owner.m_WeaponTradeList;
			if (ListView == null)
			{
				return;
			}

			if (m_SelectedCosts == null)
			{
				m_SelectedCosts = new List<WeaponModel.Param>();
			}
			m_SelectedCosts.Clear();

			// Collects the units from every deck whose uwId isn't "0"; these are passed to the
			// list alongside the candidates.
			List<UnitModel.Param> equipments = new List<UnitModel.Param>();
			Singleton<GlobalDataManager>.I.m_Player.decks.ForEach(delegate (DeckModel.Param deck)
			{
				IEnumerable<UnitModel.Param> units =
					from u
					in deck.units
					where u.uwId != "0"
					select u;

				equipments.AddRange(units);
			});

			ListView.mMode = UI_WeaponEditList.MODE.TRADE_MATERIAL;
			ListView.gameObject.SetActive(true);
			ListView.UpdateMoney(0);
			ListView.Open(m_WeaponTradeCandidates, Vector3.zero, equipments, null, false);
			ListView.m_OnClickDescription = delegate ()
			{
				this.OpenDescription();
			};
			// Forwards the unequipped weapon and its unit to owner.SetDefaultWeaponInnCharacter.
			ListView.m_OnWeaponUnEquip = delegate (WeaponModel.Param weapon, UnitModel.Param unit)
			{
				owner.SetDefaultWeaponInnCharacter(weapon, unit);
			};
			ListView.m_OnClose = delegate (WeaponModel.Param weapon)
			{
				// An empty or null selection goes back to prize selection, which refetches from
				// the server; otherwise the picks are copied into m_SelectedCosts before the
				// detail opens.
				List<WeaponModel.Param> select = ListView.m_SelectWeapons;
				if (select == null || select.Count == 0)
				{
					ProcSelectPrize();
				}
				else
				{
					m_SelectedCosts.AddRange(select);

					OpenDetail();
				}
			};
		}

		void CloseWeaponTradeList()
		{
			owner.m_WeaponTradeList.ClearList();
			owner.m_WeaponTradeList.gameObject.SetActive(false);
		}

		void InitTradePrizeList()
		{
			// Created on first use and cleared afterwards, so the same list instance is reused.
			if (m_WeaponTradePrizeList == null)
			{
				m_WeaponTradePrizeList = new List<WeaponModel.Param>();
			}
			else
			{
				m_WeaponTradePrizeList.Clear();
			}
		}

		void GeneratePrizeList()
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

			Singleton<NetworkManager>.I.Request<WeaponTradeListModel>(
				WeaponTradeListModel.URL,
				delegate (WeaponTradeListModel ret)
				{
					// On error the collider stays raised behind the Yes/No dialog; Yes refetches,
					// and No lowers it and leaves for the Fatal scene.
					if (ret.Error != App.Network.Error.None)
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
							delegate (Dialog.Result sel)
							{
								if (sel == Dialog.Result.Yes)
								{
									GeneratePrizeList();
								}
								else
								{
									Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
							}
						);
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

						// Prizes are numbered from 1 in server order, so the second gets UwId 2;
						// Contains skips an entry already listed.
						UInt64 uw_id = 1;
						foreach (WeaponModel.Param weapon in ret.result.tradeList)
						{
							weapon.UwId = uw_id++;
							if (weapon != null && !m_WeaponTradePrizeList.Contains(weapon))
							{
								m_WeaponTradePrizeList.Add(weapon);
							}
						}

						// The server's materialCnt is written to TRADE_SELECT_MAX before the list
						// opens.
						owner.m_WeaponTradeList.TRADE_SELECT_MAX = ret.result.materialCnt;

						OpenWeaponTradePrizeList();
					}
				},
				string.Empty
			);
		}

		void InitTradeMaterialCandidate()
		{
			if (m_WeaponTradeCandidates == null)
			{
				m_WeaponTradeCandidates = new List<WeaponModel.Param>();
			}
			m_WeaponTradeCandidates.Clear();
		}

		void GenerateMaterialCandidate()
		{
			List<WeaponModel.Param> allWeapons = Singleton<GlobalDataManager>.I.m_Player.stockWeapons;
			// Keeps stock weapons with rar above 3, trade type IsTarget and not IsPresent, so a
			// rar 3 weapon is left out even when it is a target.
			IEnumerable<WeaponModel.Param> Candidates =
				from w
				in allWeapons
				where w.rar > 3
					 && w.mTradeType == WeaponModel.Param.TradeType.IsTarget
					 && !w.IsPresent
				select w;

			m_WeaponTradeCandidates.AddRange(Candidates);
		}

		void OpenDetail()
		{
			if (m_SelectedPrize == null)
			{
				owner.m_StateContext.ChangeState(UI_Inn.State.WeaponTop);
			}
			if (m_SelectedCosts == null)
			{
				owner.m_StateContext.ChangeState(UI_Inn.State.WeaponTop);
			}

			Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

			if (m_WeaponDetail != null)
			{
				UnityEngine.Object.Destroy(m_WeaponDetail.gameObject);
				m_WeaponDetail = null;
			}
			m_WeaponDetail = UI_WeaponTradeDetail.Create(UI_WeaponTradeDetail.Mode.TRADE, owner.m_WeaponTradeList.transform);
			// Any press destroys the panel first; confirm executes the trade, while cancel reopens
			// the bottom menu and rebuilds the material list, which clears the chosen costs.
			m_WeaponDetail.m_OnButton = delegate (UI_WeaponTradeDetail d, bool bDecide)
			{
				if (m_WeaponDetail != null)
				{
					UnityEngine.Object.Destroy(m_WeaponDetail.gameObject);
					m_WeaponDetail = null;
				}

				if (bDecide)
				{
					ExecWeaponTrade();
				}
				else
				{
					Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

					ProcSelectMaterials();
				}
			};
			m_WeaponDetail.Open(m_SelectedPrize, m_SelectedCosts);
		}

		void ExecWeaponTrade()
		{
			// Both the prize and the costs must be set before the request is made.
			if (m_SelectedPrize == null)
			{
				return;
			}
			if (m_SelectedCosts == null)
			{
				return;
			}

			RequestWeaponTrade();
		}
	}
}
