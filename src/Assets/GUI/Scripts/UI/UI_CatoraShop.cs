/*
 * Shop window that requests the item list on Start and raises the common frontal collider until
 * the response arrives. A successful response replaces m_ShopItemList. An error shows an OK dialog
 * whose result destroys this window, leaving the list as it was.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// キャトラショップUI
/// </summary>
public class UI_CatoraShop : MonoBehaviour {

	/// <summary>
	/// ショップのアイテムリスト
	/// </summary>
	private List<CatoraShopItemModel.Param.Info> m_ShopItemList = new List<CatoraShopItemModel.Param.Info>();

	void Start()
	{
		RequestShopItemList();
	}

	/// <summary>
	/// ショップアイテム一覧を要求
	/// </summary>
	private void RequestShopItemList()
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<CatoraShopItemModel>(CatoraShopItemModel.URL, ret =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error == App.Network.Error.None)
			{
				m_ShopItemList = ret.result.catoraShopList;
				return;
			}
			// The dialog callback ignores which result was chosen and always closes.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, delegate(Dialog.Result s)
			{
				Close();
			});
		});
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close()
	{
		Destroy(gameObject);
	}
}
