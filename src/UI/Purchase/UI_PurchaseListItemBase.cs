/*
 * Base row for the purchase list: subclasses fill the row from a product in Open and report their
 * row height, which is 0 in this base.
 */
using System;
using UnityEngine;

/// <summary>
/// stlの購入アイテムリスト
/// 間の高さを主に決定するクラスになります。
/// </summary>
public class UI_PurchaseListItemBase : MonoBehaviour
{
	public Action<UserPurchaseItemListModel.Param.Info>		m_OnButton;
	public UserPurchaseItemListModel.Param.Info				m_Info;

	public virtual void Open(UserPurchaseItemListModel.Param.Info info)
	{
		// 内部でオーバーライドして使用して下さい.
	}
	
	public virtual int GetHeight()
	{
		// 内部でオーバーライドして使用して下さい.
		return 0;
	}

	public virtual bool IsLoading()
	{
		// 内部でオーバーライドして使用して下さい.
		return false;
	}

	/// <summary>
	/// Only a press on "Button BG" reports the row's product, and only when a handler is set.
	/// </summary>
	protected virtual void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name) 
		{
		case "Button BG":
			{
				if (m_OnButton != null) {
					m_OnButton(m_Info);
				}
			}break;
		}
	}
}
