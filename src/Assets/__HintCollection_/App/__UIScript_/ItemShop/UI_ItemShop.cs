/*
 * Shows a crystal shop list and buys one unit of an entry at a time. Each list entry is built from
 * a prefab whose button calls OnSelectItem, which asks for confirmation and then calls
 * RequestItemBuy. A successful response replaces the player's stock, crystal and presentNum,
 * passes the new items to m_OnRequestBuyComplete, and sets m_Purchased once the result dialog
 * closes. Close reports both purchase flags through m_OnClose, or destroys the object when no
 * handler is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using App;
using Network = App.Network;

/// <summary>
/// アイテム（宝石）ショップUI
/// </summary>
public class UI_ItemShop : MonoBehaviour
{
	/// <summary>
	/// Close passes whether an item was bought and whether crystal was bought through the purchase
	/// screen.
	/// </summary>
	public delegate void OnClose(bool itemBought, bool jewelPurchased);


	[SerializeField]
	private UIPanel m_PanelItemList;
	[SerializeField]
	private UILabel m_LabelNotFound;


	public System.Action<List<ItemModel.Param>> m_OnRequestBuyComplete = null;

	public OnClose m_OnClose = null;


	/// <summary>
	/// アイテムの取得があったらtrue
	/// </summary>
	bool m_Purchased = false;


	/// <summary>
	/// 宝石の購入があったらtrue
	/// </summary>
	bool m_JewelPurchased = false;


	/// <summary>
	/// ショップのアイテムリスト
	/// </summary>
	private List<ItemShopListModel.Param> m_ShopItemList = new List<ItemShopListModel.Param>();

	/// <summary>
	/// ショップのリストアイテムを表すゲームオブジェクトのリスト
	/// </summary>
	private List<GameObject> m_ShopListItems = new List<GameObject>();


	/// <summary>
	/// アイテムリスト作成【通常】
	/// </summary>
	private void CreateNormalItemList(ItemShopListModel.Param item, out int height, out GameObject itemObj)
	{
		// Loads the prefab from Resources on each call, routes its button to OnSelectItem and
		// returns a fixed height of 160 to the caller.
		itemObj = Instantiate(Resources.Load("UI/Prefabs/UI_ItemShopListItem")) as GameObject;

		var listItem = itemObj.GetComponent<UI_ItemShopListItem>();
		listItem.Open(item);
		listItem.m_OnButton = OnSelectItem;

		height = 160;
	}

	/// <summary>
	/// アイテムリスト作成【個別】
	/// </summary>
	private void CreateExtraItemList(ItemShopListModel.Param item, out int height, out GameObject itemObj)
	{
		// Unlike the normal entry, the height comes from the entry component itself.
		itemObj = Instantiate(Resources.Load("UI/Prefabs/UI_ItemShopExtraListItem")) as GameObject;

		var listItem = itemObj.GetComponent<UI_ItemShopExtraListItem>();
		listItem.Open(item);
		listItem.m_OnButton = OnSelectItem;

		height = listItem.height;
	}

	/// <summary>
	/// ショップアイテム一覧を要求
	/// </summary>
	private void RequestShopItemList(System.Action onComplete)
	{
		Singleton<NetworkManager>.I.Request<ItemShopListModel>(
			ItemShopListModel.URL,
			ret =>
			{
				switch (ret.Error)
				{
					case Network.Error.None:
						// The list is replaced and onComplete runs only on success; any error
						// offers a recursive retry or the fatal scene.
						m_ShopItemList = ret.result;
						onComplete();
						break;
					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
							{
								if (sel == Dialog.Result.Yes)
								{
									RequestShopItemList(onComplete);
								}
								else
								{
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
							});
						break;
				}
			});
	}

	/// <summary>
	/// アイテム購入要求
	/// </summary>
	private void RequestItemBuy(ItemShopListModel.Param info)
	{
		// Set for the length of the request and cleared as the first step of the callback,
		// whatever the result.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		ItemShopBuyModel.RequestItemBuy reqParam = new ItemShopBuyModel.RequestItemBuy();
		reqParam.sId = info.sId;
		// Always buys one unit and sends the client's current crystal balance.
		reqParam.num = 1;
		reqParam.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;

		Singleton<NetworkManager>.I.Request<ItemShopBuyModel.RequestItemBuy, ItemShopBuyModel>(
			ItemShopBuyModel.RequestItemBuy.URL,
			reqParam,
			(ret) =>
			{
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

				switch (ret.Error)
				{
					case Network.Error.None:
						Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
						Singleton<GlobalDataManager>.I.m_Player.SetAdvancedJobItem(ret.result.advancedJobItem);
						Singleton<GlobalDataManager>.I.m_Player.status.crystal = ret.result.crystal;
						Singleton<GlobalDataManager>.I.m_Player.status.presentNum = ret.result.presentNum;
						if (Singleton<OutGameManager>.IsValid())
						{
							Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
						}
						if (m_OnRequestBuyComplete != null)
						{
							m_OnRequestBuyComplete(ret.result.items);
						}

						Singleton<SoundManager>.I.Play( SoundManager.JINGLE.Challenge );

						//
						// ダイアログで表示するメッセージ決定
						//
						//サーバーのメッセージがあればそれを表示する
						string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ITEM_BUY);
						// A non-empty server message replaces the default purchase text.
						if( !string.IsNullOrEmpty( ret.result.message ) )
						{
							message = ret.result.message;
						}

						//
						//購入ダイアログ表示
						//
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, s =>
							{
								// The flag is set only when the dialog is dismissed, not when the
								// response arrives.
								m_Purchased = true;
							});
						break;
					// On a crystal shortage, Yes opens the purchase screen under the system GUI
					// camera; its close handler destroys it and ORs in the result, so one crystal
					// purchase keeps the flag true.
					case Network.Error.ERR_CRYSTAL_NOT_ENOUGH:
					case Network.Error.ERR_USER_CRYSTAL_EMPTY:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY), (result) =>
							{
								if (result == Dialog.Result.Yes)
								{
									var objUIPurchase = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
									objUIPurchase.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
									objUIPurchase.transform.localScale = Vector3.one;
									objUIPurchase.transform.localPosition = Vector3.zero;
									var purchase = objUIPurchase.GetComponent<UI_Purchase>();
									purchase.m_OnClose = (bPurchased) =>
									{
										Destroy(purchase.gameObject);
										m_JewelPurchased |= bPurchased;
									};
								}
							});
						break;
					// The flag is cleared before Close, so this path reports no item bought.
					case Network.Error.ERR_ITEM_OUTSIDE_THE_SPECIFIED_PERIOD:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, s =>
							{
								m_Purchased = false;
								Close();
							});
						break;
					// Yes retries with the same entry; No switches to the fatal scene and destroys
					// this object.
					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
							(s) =>
							{
								if (s == Dialog.Result.Yes)
								{
									RequestItemBuy(info);
								}
								else
								{
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
									Destroy(this.gameObject);
								}
							});
						break;
				}
			});
	}


	/// <summary>
	/// リストからアイテム選択
	/// </summary>
	private void OnSelectItem(ItemShopListModel.Param item)
	{
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ITEM_BUY_CONFIRM), item.iName, item.crystal), sel =>
			{
				if (sel == Dialog.Result.Yes)
				{
					RequestItemBuy(item);
				}
			});
	}


	/// <summary>
	/// 開く
	/// </summary>
	public void Open()
	{
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close()
	{
		//まだ画面に出ていれば閉じる
		if (m_OnClose != null)
		{
			// The handler is called once and then dropped, so a second Close destroys the object
			// instead.
			m_OnClose(m_Purchased, m_JewelPurchased);
			m_OnClose = null;
		}
		else
		{
			Destroy(this.gameObject);
		}
	}


	/// <summary>
	/// ボタン
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		//NOTE:
		//ボタンの名前で判別しているため、変更する際は注意
		switch (buttonObj.name)
		{
			// Matched by GameObject name; every other name is ignored.
			case "Button Close":	//閉じる
				Close();
				break;
			default:
				break;
		}
	}

}
