/*
 * Runs gacha pulls whose cost (crystalNum) is paid from a counted stock item, and tears down the
 * weapon pull animation to show its result. A pull compares the cost with the held count. It asks
 * for confirmation when the cost is positive, then posts to the server. Success merges the
 * returned cards, weapons, items and present count into the global player data before an effect
 * page opens or the callback runs. The weapon result coroutine destroys all effect and model
 * objects, loads a result prefab chosen from weaponprismchk and the weapon-skill flag, and then
 * either pulls again or returns to the weapon top page. Unhandled server errors offer a retry that
 * resends the same request, or else move to the Fatal scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UI_Gacha : UIController
{
	/// <summary>
	/// Serializable settings naming which gacha to open and which purchase or list panels open
	/// automatically; subGachaType starts as Chara.
	/// </summary>
	[Serializable]
	public class Option
	{
		public MainGachaType mainGachaType;

		public int gachaId;

		public bool autoOpenPurchaseItem;

		public bool autoOpenPurchaseCrystal;

		public bool autoOpenTicketList;

		public bool autoOpenRevivalList;

		public GachaRevivalGachaModel.GachaType subGachaType = GachaRevivalGachaModel.GachaType.Chara;
	}

	[Serializable]
	public class CharacterInfo
	{
		public GameObject obj;

		public UILabel name;

		public UILabel hp;

		public UILabel sp;

		public UILabel atk;

		public UILabel def;

		public UILabel hit;

		public UILabel agi;

		public UILabel cost;
	}

	public enum State
	{
		None,
		CharacterGacha,
		WeaponGacha
	}

	public enum MainGachaType
	{
		Normal,
		Revival,
		Ticket
	}

	/// <summary>
	/// Blocks input with the frontal collider, then fades out over 0.3 s and waits that long, so
	/// the teardown below happens behind the fade.
	/// </summary>
	private IEnumerator OpenGachaWeaponResultPage_Imp()
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		m_PageActing.SetActive(false);
		float time = 0.3f;
		Singleton<TransitionManager>.I.FadeOut(0f, time);
		yield return new WaitForSeconds(time);
		// StopCoroutine with a string only halts a coroutine started by that name, so the effect
		// coroutine must have been started with the string overload to stop before its objects are
		// destroyed here.
		StopCoroutine("OpenGachaWeaponEffectPage_Impl");
		// Each reference is nulled after Destroy, because Destroy only takes effect at frame end
		// and later null checks must see the object as gone.
		if (m_ObjGachaEffectCut01 != null)
		{
			UnityEngine.Object.Destroy(m_ObjGachaEffectCut01);
			m_ObjGachaEffectCut01 = null;
		}
		if (m_ObjGachaEffectCut02 != null)
		{
			UnityEngine.Object.Destroy(m_ObjGachaEffectCut02);
			m_ObjGachaEffectCut02 = null;
		}
		if (m_ObjGachaEffectCut03 != null)
		{
			UnityEngine.Object.Destroy(m_ObjGachaEffectCut03);
			m_ObjGachaEffectCut03 = null;
		}
		if (m_ObjGachaEffectRarity != null)
		{
			UnityEngine.Object.Destroy(m_ObjGachaEffectRarity);
			m_ObjGachaEffectRarity = null;
		}
		if (m_ObjGachaWeaponEffect != null)
		{
			UnityEngine.Object.Destroy(m_ObjGachaWeaponEffect);
			m_ObjGachaWeaponEffect = null;
		}
		if (m_ObjGachaWeaponEffectRarity != null)
		{
			UnityEngine.Object.Destroy(m_ObjGachaWeaponEffectRarity);
			m_ObjGachaWeaponEffectRarity = null;
		}
		// The list is released as well as emptied, so on a second call this null check is what
		// skips it.
		if (m_ObjGachaWeaponEffectRarities != null)
		{
			foreach (GameObject effect in m_ObjGachaWeaponEffectRarities)
			{
				if (effect != null)
				{
					UnityEngine.Object.Destroy(effect);
				}
			}
			m_ObjGachaWeaponEffectRarities.Clear();
			m_ObjGachaWeaponEffectRarities = null;
		}
		// Player and main weapon entries are destroyed, but their lists are only cleared and stay
		// available for the next pull to refill.
		foreach (Player player in m_Players)
		{
			UnityEngine.Object.Destroy(player.gameObject);
		}
		m_Players.Clear();
		foreach (GameObject weapon in m_Weapons)
		{
			UnityEngine.Object.Destroy(weapon.gameObject);
		}
		m_Weapons.Clear();
		foreach (GameObject subWeapon in m_SubWeapons)
		{
			if (subWeapon != null)
			{
				UnityEngine.Object.Destroy(subWeapon);
			}
		}
		m_SubWeapons.Clear();
		m_ObjGachaWeaponBG.SetActive(true);
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		// Uses the _v2 layout when the player has weapon skills enabled. When weaponprismchk is
		// false both are overridden; for example, a pull whose isCrystalGacha was false uses
		// CatoraWeaponGachaResultPrefabPath.
		string prefabName = ((!Singleton<GlobalDataManager>.I.m_Player.IsEnableWeaponSkill) ? "UI/Prefabs/Gacha/UI_GachaWeaponResult" : "UI/Prefabs/Gacha/UI_GachaWeaponResult_v2");
		if (!weaponprismchk)
		{
			prefabName = CatoraWeaponGachaResultPrefabPath;
		}
		GameObject resultObject = UnityEngine.Object.Instantiate(Resources.Load(prefabName)) as GameObject;
		// Setting parent keeps the world placement, so the local position, scale and rotation are
		// reset afterwards to sit at this controller's origin.
		resultObject.transform.parent = base.transform;
		resultObject.transform.localPosition = Vector3.zero;
		resultObject.transform.localScale = Vector3.one;
		resultObject.transform.localRotation = Quaternion.identity;
		UI_GachaWeaponResult weaponResult = resultObject.GetComponent<UI_GachaWeaponResult>();
		weaponResult.Owner = this;
		// Fetches fresh weapon gacha info before destroying the result page, so the page stays
		// visible until the response arrives and the top page opens with current data.
		Action BackToTop = delegate
		{
			RequestWeaponGachaInfo(m_mainGachaType, selectGachaId, delegate
			{
				UnityEngine.Object.Destroy(resultObject);
				OpenGachaWeaponTopPage(m_mainGachaType, selectGachaId);
			});
		};
		// Only the first weapon is shown, and the second argument is true when presentCnt > 0. A
		// true answer pulls again with lastWeaponGachaInfo, and false returns to the top page.
		weaponResult.Open(m_GachaWeaponResult.weapons[0], m_GachaWeaponResult.presentCnt > 0, true, m_GachaWeaponResult.EnableRetry, delegate(bool ret)
		{
			if (ret)
			{
				// A success replaces this page with the effect page. A failure with shouldReload
				// returns to the top page and skips the crystal count refresh.
				RequestWeaponGacha(lastWeaponGachaInfo, delegate(bool b, bool shouldReload)
				{
					if (b)
					{
						UnityEngine.Object.Destroy(resultObject);
						OpenGachaWeaponEffectPage();
					}
					else if (shouldReload)
					{
						BackToTop();
						return;
					}
					weaponResult.RefreshCrystalNum(lastWeaponGachaInfo);
				});
			}
			else
			{
				BackToTop();
			}
		});
	}

	/// <summary>
	/// Re-requests weapon gacha info and replaces lastWeaponGachaInfo with the server's current
	/// master for the same id. It reports false when that id is no longer listed or the
	/// error-message dialog is closed.
	/// </summary>
	private void UpdateSelectedWeaponGachaMaster(Action<bool> onComplete)
	{
		int execGachaId = lastWeaponGachaInfo.id;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		RequestWeaponGachaInfoImpl(m_mainGachaType, selectGachaId, execGachaId, delegate(GachaWeaponInfoModel res)
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (res.Error != 0)
			{
				if (res.ExistsErrorMsg)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, res.ErrorMsg, delegate
					{
						onComplete(false);
					});
				}
				else
				{
					// An error without a message offers a retry, which recurses with the same
					// onComplete; declining goes to the Fatal scene and onComplete is never
					// called.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, res.Error, delegate(Dialog.Result sel)
					{
						if (sel == Dialog.Result.Yes)
						{
							UpdateSelectedWeaponGachaMaster(onComplete);
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
				}
			}
			else
			{
				GachaWeaponInfoModel.Param.Info info = res.result.FindGachaMaster(execGachaId);
				if (info == null)
				{
					onComplete(false);
				}
				else
				{
					lastWeaponGachaInfo = info;
					onComplete(true);
				}
			}
		});
	}

	/// <summary>
	/// Returns the num of the stock item with iId 10000010, or 0 when no such item is held.
	/// </summary>
	private int GetCharaPrismStone()
	{
		if (Singleton<GlobalDataManager>.I.m_Player.stockItems.Find((ItemModel.Param o) => o.iId == 10000010) == null)
		{
			return 0;
		}
		ItemModel.Param param = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find((ItemModel.Param o) => o.iId == 10000010);
		return param.num;
	}

	/// <summary>
	/// Returns the num of the stock item with iId 10000011, or 0 when no such item is held.
	/// </summary>
	private int GetWeaponPrismStone()
	{
		if (Singleton<GlobalDataManager>.I.m_Player.stockItems.Find((ItemModel.Param o) => o.iId == 10000011) == null)
		{
			return 0;
		}
		ItemModel.Param param = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find((ItemModel.Param o) => o.iId == 10000011);
		return param.num;
	}

	/// <summary>
	/// The cost is checked before anything is sent: crystalNum 5 with 3 held opens the shortage
	/// dialog and reports (false, false) without contacting the server. Every completion in this
	/// flow passes false as the second flag.
	/// </summary>
	private void RequestCharaCatoraGacha(GachaMaster gachaMaster, Action<bool, bool> onComplete = null)
	{
		if (gachaMaster.crystalNum > GetCharaPrismStone())
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_UI_CATORA_GACHA), delegate
			{
				if (onComplete != null)
				{
					onComplete(false, false);
				}
			});
			return;
		}
		// prismchk keeps isCrystalGacha of the pull being made.
		prismchk = gachaMaster.isCrystalGacha;
		GachaExeSendParam sendParam = GachaExeSendParam.Create(gachaMaster);
		sendParam.id = gachaMaster.id;
		sendParam.nowCrystal = GetCharaPrismStone();
		// Must be set before the request, because the success callback reads
		// CurrentGachaMaster.num to choose the effect page.
		CurrentGachaMaster = gachaMaster;
		// A cost of 0 or less sends immediately, with no confirmation.
		if (0 >= gachaMaster.crystalNum)
		{
			RequestExeCatoraGacha(sendParam, delegate(bool ret)
			{
				if (ret)
				{
					// num 1 opens the single-pull effect page; 11 or any other count opens the
					// multi-pull effect page.
					switch (CurrentGachaMaster.num)
					{
					case 1:
						OpenGachaEffectPage();
						break;
					case 11:
						OpenGachaMultiEffectPage();
						break;
					default:
						OpenGachaMultiEffectPage();
						break;
					}
					if (onComplete != null)
					{
						onComplete(true, false);
					}
				}
				else if (onComplete != null)
				{
					onComplete(false, false);
				}
			});
		}
		else
		{
			// The message gets the cost, gacha name and current held count as format arguments 0,
			// 1 and 2.
			string desc = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_UI_CATORA_GACHA_CONFIRM), gachaMaster.crystalNum, gachaMaster.name, GetCharaPrismStone());
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, desc, delegate(Dialog.Result sel)
			{
				if (sel == Dialog.Result.Yes)
				{
					RequestExeCatoraGacha(sendParam, delegate(bool ret)
					{
						if (ret)
						{
							switch (CurrentGachaMaster.num)
							{
							case 1:
								OpenGachaEffectPage();
								break;
							case 11:
								OpenGachaMultiEffectPage();
								break;
							default:
								OpenGachaMultiEffectPage();
								break;
							}
							if (onComplete != null)
							{
								onComplete(true, false);
							}
						}
						else if (onComplete != null)
						{
							onComplete(false, false);
						}
					});
				}
				else if (onComplete != null)
				{
					onComplete(false, false);
				}
			});
		}
	}

	/// <summary>
	/// Weapon counterpart of the character flow. It opens no effect page itself, and every
	/// completion it reports, through RequestExeCatoraGachaWeapon too, passes true as the second
	/// flag.
	/// </summary>
	private void RequestWeaponCatoraGacha(GachaWeaponInfoModel.Param.Info gachaInfo, Action<bool, bool> onComplete = null)
	{
		if (gachaInfo.crystalNum > GetWeaponPrismStone())
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_UI_CATORA_GACHA), delegate
			{
				if (onComplete != null)
				{
					onComplete(false, true);
				}
			});
			return;
		}
		// weaponprismchk later decides which result prefab OpenGachaWeaponResultPage_Imp loads.
		weaponprismchk = gachaInfo.isCrystalGacha;
		GachaWeaponExeSendParam sendParam = GachaWeaponExeSendParam.Create(gachaInfo);
		sendParam.gId = gachaInfo.id;
		sendParam.nowCrystal = GetWeaponPrismStone();
		// Set before the request, because the result page's pull-again path and
		// UpdateSelectedWeaponGachaMaster read lastWeaponGachaInfo.
		lastWeaponGachaInfo = gachaInfo;
		if (0 >= gachaInfo.crystalNum)
		{
			RequestExeCatoraGachaWeapon(sendParam, onComplete);
			return;
		}
		string desc = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_UI_CATORA_GACHA_CONFIRM), gachaInfo.crystalNum, gachaInfo.name, GetWeaponPrismStone());
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, desc, delegate(Dialog.Result sel)
		{
			if (sel == Dialog.Result.Yes)
			{
				RequestExeCatoraGachaWeapon(sendParam, onComplete);
			}
			else if (onComplete != null)
			{
				onComplete(false, true);
			}
		});
	}

	/// <summary>
	/// Sends the pull with input blocked. The collider is released on the shortage paths and before
	/// going to Fatal, but not on success.
	/// </summary>
	private void RequestExeCatoraGacha(GachaExeSendParam sendParam, Action<bool> onComplete)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request(GachaExeModel.URL_catora, sendParam, delegate(GachaExeModel ret)
		{
			switch (ret.Error)
			{
			case App.Network.Error.None:
			// ERR_CRYSTAL_USED_ERR is applied exactly like a success.
			case App.Network.Error.ERR_CRYSTAL_USED_ERR:
				m_GachaResult = ret.result;
				Singleton<GlobalDataManager>.I.m_Player.status.presentNum = m_GachaResult.presentNum;
				// Cards and weapons are appended, but stockItems is replaced with the server's
				// list. Every deck also gets the returned units before RefreshDecks.
				Singleton<GlobalDataManager>.I.m_Player.stockCards.AddRange(m_GachaResult.userCards);
				Singleton<GlobalDataManager>.I.m_Player.stockWeapons.AddRange(m_GachaResult.userWeapons);
				Singleton<GlobalDataManager>.I.m_Player.stockItems = m_GachaResult.userItemList;
				foreach (DeckModel.Param deck in Singleton<GlobalDataManager>.I.m_Player.decks)
				{
					deck.units.AddRange(m_GachaResult.units);
				}
				Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
				Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
				onComplete(true);
				break;
			case App.Network.Error.ERR_CRYSTAL_NOT_ENOUGH:
				// On a shortage, Yes opens the purchase panel under the system GUI camera; closing
				// it destroys the panel and reports false, so the pull is not resent.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_UI_CATORA_GACHA), delegate(Dialog.Result s)
				{
					if (s == Dialog.Result.Yes)
					{
						GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
						obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
						obj.transform.localScale = Vector3.one;
						obj.transform.localPosition = Vector3.zero;
						UI_Purchase purchase = obj.GetComponent<UI_Purchase>();
						purchase.m_OnClose = delegate
						{
							UnityEngine.Object.Destroy(purchase.gameObject);
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							onComplete(false);
						};
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						onComplete(false);
					}
				});
				break;
			default:
				// For any other error, Yes resends the same sendParam with the same callback, and
				// No leaves for the Fatal scene.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel)
				{
					if (sel == Dialog.Result.Yes)
					{
						RequestExeCatoraGacha(sendParam, onComplete);
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				break;
			}
		});
	}

	private void RequestExeCatoraGachaWeapon(GachaWeaponExeSendParam sendParam, Action<bool, bool> onComplete)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request(GachaWeaponExeModel.URL_catora, sendParam, delegate(GachaWeaponExeModel ret)
		{
			switch (ret.Error)
			{
			case App.Network.Error.None:
			case App.Network.Error.ERR_CRYSTAL_USED_ERR:
			{
				m_GachaWeaponResult = ret.result;
				Singleton<GlobalDataManager>.I.m_Player.status.presentNum = m_GachaWeaponResult.presentNum;
				Singleton<GlobalDataManager>.I.m_Player.stockItems = m_GachaWeaponResult.userItemList;
				// Only the first weapons.Count() - presentCnt entries go into stockWeapons: with
				// 11 weapons and presentCnt 3, count is 8 and indexes 0–7 are added.
				int count = m_GachaWeaponResult.weapons.Count() - m_GachaWeaponResult.presentCnt;
				foreach (var item in m_GachaWeaponResult.weapons.Select((WeaponModel.Param v, int i) => new { v = v, i = i }))
				{
					if (item.i < count)
					{
						Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Add(item.v);
					}
				}
				Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
				Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
				onComplete(true, true);
				break;
			}
			case App.Network.Error.ERR_CRYSTAL_NOT_ENOUGH:
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_UI_CATORA_GACHA), delegate(Dialog.Result s)
				{
					if (s == Dialog.Result.Yes)
					{
						GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
						obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
						obj.transform.localScale = Vector3.one;
						obj.transform.localPosition = Vector3.zero;
						UI_Purchase purchase = obj.GetComponent<UI_Purchase>();
						purchase.m_OnClose = delegate
						{
							UnityEngine.Object.Destroy(purchase.gameObject);
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							onComplete(false, true);
						};
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						onComplete(false, true);
					}
				});
				break;
			default:
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel)
				{
					if (sel == Dialog.Result.Yes)
					{
						RequestExeCatoraGachaWeapon(sendParam, onComplete);
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				break;
			}
		});
	}
}
