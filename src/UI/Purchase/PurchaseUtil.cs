/*
 * Purchase helpers that query the native layer through Native but finish each flow without buying
 * anything. Reprocessing clears its flag and reports false, deferred purchases are only logged,
 * and pending promo items are dropped, optionally with a message dialog.
 */
using System;
using UnityEngine;

/// <summary>
/// 購入の共通処理（中断した購入の再処理・保留中の購入・プロモーションアイテム）
/// この版にはストアが無いので、購入は常に「未購入」で終わり、何も付与しない
/// </summary>
public static class PurchaseUtil
{
	/// <summary>
	/// 中断した購入を再処理する（onComplete: 購入できたか）
	/// ストアに残っている購入が無いので、再処理中を解いて未購入で返る
	/// </summary>
	public static void ReprocessingPurchase(Action<bool> onComplete)
	{
		Native.SetReprocceingPurchasing(false);
		Util.SafeInvoke(onComplete, false);
	}

	/// <summary>
	/// 保留中（遅延決済）の購入があれば削除する（onComplete: 削除したか）
	/// </summary>
	public static void DeleteDefferedPurchaseIfNeed(Action<bool> onComplete)
	{
		// isDeleted is never set true here, so onComplete gets false whether or not a deferred
		// purchase exists.
		bool isDeleted = false;
		if (Native.IsExistDeffered())
		{
			// 保留中の購入はストアでしか消せない
			Debug.LogWarning("PurchaseUtil.DeleteDefferedPurchaseIfNeed: no store to delete the deferred purchase");
		}
		Util.SafeInvoke(onComplete, isDeleted);
	}

	/// <summary>
	/// 受け取り待ちのプロモーションアイテムを取り消す（messageがあれば表示する）
	/// </summary>
	public static void RemovePromoItem(string message = "")
	{
		// The product id is only logged, and an empty id skips the log. The dialog needs both a
		// non-empty message and a valid UIManager, so the default empty message shows nothing.
		string productId = Native.checkPromoItem();
		if (!string.IsNullOrEmpty(productId))
		{
			Debug.Log("PurchaseUtil.RemovePromoItem: " + productId);
		}
		if (!string.IsNullOrEmpty(message) && Singleton<UIManager>.IsValid())
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null);
		}
	}

	/// <summary>
	/// 受け取り待ちのプロモーションアイテムの購入を再開する
	/// ストアが無いので購入はされず、受け取り待ちを取り消して終わる
	/// </summary>
	public static void RestartPromoItem(Action onComplete)
	{
		RemovePromoItem(string.Empty);
		Util.SafeInvoke(onComplete);
	}

	/// <summary>
	/// 起動中にストアからプロモーションアイテムが届いた（ShopReceiver経由）
	/// </summary>
	public static void OnPromoItemReceived(string productId)
	{
		if (string.IsNullOrEmpty(productId))
		{
			return;
		}
		// 購入できるストアが無いので受け取らずに取り消す
		RemovePromoItem(string.Empty);
	}

	/// <summary>
	/// 通信エラーをストア（ネイティブ側）に渡すメッセージにする
	/// </summary>
	public static string GetNativeErrorMessage(App.Network.Error error)
	{
		Message.Common_msg msg;
		// The error is mapped to a message by name: its name is parsed as a Common_msg value. Any
		// error with no entry of the same name falls back to ERR_UNKNOWN.
		if (!Enum.TryParse(error.ToString(), out msg))
		{
			msg = Message.Common_msg.ERR_UNKNOWN;
		}
		return Singleton<MessageManager>.I.GetMessage(msg);
	}
}
