/*
 * Holds the callbacks that native store code reaches through this singleton. OnBuyItem forwards
 * the product id to m_OnBuyItem, and Reset clears both callbacks only if the singleton exists.
 */
using System;
using UnityEngine;

/// <summary>
/// ストア（ネイティブ側）からの購入結果の受け口
/// </summary>
public class ShopReceiver : Singleton<ShopReceiver>
{
	/// <summary>購入結果（購入できた商品ID、できなかった場合は空）</summary>
	public Action<string> m_OnBuyItem;

	/// <summary>プロモーションアイテムを受け取った（商品ID）</summary>
	public Action<string> OnPromoItemReceived;

	/// <summary>受け口を初期化</summary>
	public static void Reset()
	{
		if (IsValid())
		{
			I.m_OnBuyItem = null;
			I.OnPromoItemReceived = null;
		}
	}

	/// <summary>購入結果を受け取る</summary>
	public void OnBuyItem(string productId)
	{
		Util.SafeInvoke(m_OnBuyItem, productId);
	}
}
