/*
 * Static bridge for device-side features: purchasing, local notifications and opening external
 * apps. Purchasing keeps only the host, token and a reprocessing flag; RequestPurchase logs,
 * clears the flag and reports to ShopReceiver with an empty string, and the other store queries
 * answer false or empty. Local notifications live only in a static dictionary keyed by type, and
 * nothing here delivers them. Links to mail and LINE go through Application.OpenURL with
 * URI-escaped text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 端末（ネイティブ側）とのブリッジ
/// この版にはストアが無いので、購入は常に「未購入」で返り、何も付与しない
/// </summary>
public static class Native
{
	/// <summary>購入の種類（配布先）</summary>
	public enum Purchase
	{
		Store = 0,		// 各OSのストア
		Direct = 1,		// 直販
		Amazon = 2,
	}

	/// <summary>登録されたローカル通知</summary>
	private class LocalNotification
	{
		public string title;
		public string body;
		public DateTime fireTime;
	}

	/// <summary>
	/// Keyed by type, so registering the same type again replaces the earlier entry.
	/// </summary>
	private static readonly Dictionary<int, LocalNotification> s_Notifications = new Dictionary<int, LocalNotification>();
	/// <summary>
	/// Set by SetReprocceingPurchasing, cleared by RequestPurchase, read by CheckCanPurchase.
	/// </summary>
	private static bool s_IsReprocessing;
	/// <summary>
	/// Read only for the RequestPurchase log line.
	/// </summary>
	private static string s_PurchaseHost;
	private static string s_PurchaseToken;

	#region 課金

	public static int GetPurchaseType()
	{
		// Always the store type, value 0.
		return (int)Purchase.Store;
	}

	/// <summary>課金の初期化（購入の確認先）</summary>
	public static void InitPurchase(string host, string token)
	{
		s_PurchaseHost = host;
		s_PurchaseToken = token;
	}

	/// <summary>購入の再処理中か</summary>
	public static void SetReprocceingPurchasing(bool isReprocessing)
	{
		s_IsReprocessing = isReprocessing;
	}

	/// <summary>購入できる状態か（再処理中は不可）</summary>
	public static bool CheckCanPurchase()
	{
		return !s_IsReprocessing;
	}

	/// <summary>保留中（遅延決済）の購入があるか（ストアが無いので無い）</summary>
	public static bool IsExistDeffered()
	{
		return false;
	}

	/// <summary>ストアでの価格表示（ストアに商品が無いので空）</summary>
	public static string GetProductPrice(string productId)
	{
		return string.Empty;
	}

	/// <summary>購入を要求する（ストアが無いので未購入として返る）</summary>
	public static void RequestPurchase(string name, string productId, string url, string userIdHash)
	{
		Debug.Log("Native.RequestPurchase: " + productId + " (" + s_PurchaseHost + ") : no store, not purchased");
		// Clearing the flag lets CheckCanPurchase answer true again after the attempt.
		s_IsReprocessing = false;
		if (Singleton<ShopReceiver>.IsValid())
		{
			// The result is reported only when a ShopReceiver exists.
			Singleton<ShopReceiver>.I.OnBuyItem(string.Empty);
		}
	}

	/// <summary>購入済みアイテムの復元（ストアが無いので復元するものは無い）</summary>
	public static void RestorePurchasedItem(bool isRestore)
	{
		Debug.Log("Native.RestorePurchasedItem: no store, nothing to restore");
	}

	/// <summary>ストアから受け取り待ちのプロモーションアイテム（無し）</summary>
	public static string checkPromoItem()
	{
		return string.Empty;
	}

	/// <summary>プロモーションアイテムの確認と付与（ストアが無いので付与しない）</summary>
	public static void checkAndGivePromotionItems(Action<bool, string> onComplete)
	{
		Util.SafeInvoke(onComplete, false, string.Empty);
	}

	#endregion

	#region 通知

	/// <summary>interval秒後のローカル通知を登録（同じtypeは置き換え）</summary>
	public static void RegisterLocalNotification(int type, string title, string body, int interval)
	{
		LocalNotification notification = new LocalNotification();
		notification.title = title;
		notification.body = body;
		// Fire time is local clock time plus interval seconds; a negative interval gives a time
		// already past.
		notification.fireTime = DateTime.Now.AddSeconds(interval);
		s_Notifications[type] = notification;
	}

	public static void CancelAllLocalNotification()
	{
		s_Notifications.Clear();
	}

	#endregion

	#region 外部アプリ

	public static void OpenURL(string url)
	{
		Application.OpenURL(url);
	}

	/// <summary>LINEで送る</summary>
	public static void PostLine(string message, Action onPosted)
	{
		// EscapeDataString turns spaces and symbols into %XX; onPosted runs right after the URL is
		// opened, not after anything is sent.
		Application.OpenURL("line://msg/text/" + Uri.EscapeDataString(message));
		Util.SafeInvoke(onPosted);
	}

	/// <summary>メールで招待する</summary>
	public static void LaunchMailerInvitation(string subject, string body, string message)
	{
		// Body and message are joined by a newline and escaped together as one body.
		Application.OpenURL("mailto:?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(body + "\n" + message));
	}

	/// <summary>クリップボードへコピー</summary>
	public static void PostClipboard(string message, Action onPosted = null)
	{
		GUIUtility.systemCopyBuffer = message;
		Util.SafeInvoke(onPosted);
	}

	/// <summary>アプリがインストールされているか（端末のアプリは無い）</summary>
	public static bool CheckInstallPackage(string packageName)
	{
		return false;
	}

	/// <summary>ストアのこのアプリのページを開く（この版にはストアが無い）</summary>
	public static void launchMyselfMarket()
	{
		Debug.Log("Native.launchMyselfMarket: no store");
	}

	/// <summary>インストール時のリファラがあればアプリ内ブラウザへ送る（この版ではリファラは無い）</summary>
	public static void CheckReferrerSendToAppBrowser()
	{
	}

	/// <summary>Google Play Gamesへサインイン（サービスが無いので未接続で返る）</summary>
	public static void goGooglePlayGamesSignInForce()
	{
		if (Singleton<NativeReceiver>.IsValid())
		{
			// Every call reports a failed sign-in, and only when a NativeReceiver exists.
			Singleton<NativeReceiver>.I.OnGooglePlaySignIn(false);
		}
	}

	/// <summary>アプリを終了する</summary>
	public static void applicationQuit()
	{
		// Ends the process at once with exit code 0, without going through Application.Quit.
		Environment.Exit(0);
	}

	#endregion
}
