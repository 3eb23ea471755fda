/*
 * Static bridge for network-related device data: version and user agent, a persistent device ID,
 * and achievements. Host and session token are only stored. Achievement IDs passed to
 * unlockAchievements are remembered in a static in-memory list for the life of the process, and
 * syncUnlockedAchievements reports back through NativeReceiver which uploaded entries are in that
 * list. Google accounts come back as an empty list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 通信まわりの端末（ネイティブ側）ブリッジ
/// この版には Google アカウントも実績サービスも無いので、アカウントは空、実績は端末内に記録するだけ
/// </summary>
public static class NetworkNative
{
	/// <summary>端末の Google アカウント</summary>
	public class GoogleAccount
	{
		public string name = string.Empty;
		public string key = string.Empty;
	}

	public class GoogleAccountInfo
	{
		public List<GoogleAccount> googleAccounts = new List<GoogleAccount>();
	}

	private const string UNIQUE_ID_KEY = "NetworkNative.uniqueDeviceId";

	private static string s_Host = string.Empty;
	private static string s_SidToken = string.Empty;
	private static readonly List<string> s_UnlockedAchievements = new List<string>();

	public static void setHost(string host) { s_Host = host ?? string.Empty; }
	public static void setSidToken(string token) { s_SidToken = token ?? string.Empty; }

	/// <summary>アプリのバージョン名</summary>
	public static string getNativeVersionName()
	{
		Version v = typeof(NetworkNative).Assembly.GetName().Version;
		return v != null ? v.ToString(3) : "0.0.0";
	}

	public static string getDefaultUserAgent()
	{
		// Combines the OS version, the Unity platform and the version name in a browser-style
		// string.
		return string.Format("Mozilla/5.0 ({0}) {1}/{2}", Environment.OSVersion, Application.platform, getNativeVersionName());
	}

	/// <summary>端末固有のID（初回に作って保存する）</summary>
	public static string getUniqueDeviceId()
	{
		// Made once as 32 hex digits without hyphens and saved in PlayerPrefs, so later calls and
		// later launches return the same ID until the prefs are cleared.
		string id = PlayerPrefs.GetString(UNIQUE_ID_KEY, string.Empty);
		if (string.IsNullOrEmpty(id)) {
			id = Guid.NewGuid().ToString("N");
			PlayerPrefs.SetString(UNIQUE_ID_KEY, id);
			PlayerPrefs.Save();
		}
		return id;
	}

	/// <summary>プッシュ通知の登録ID作成（通知サービスが無いので登録先は無い）</summary>
	public static void createRegistrationId()
	{
	}

	public static GoogleAccountInfo getGoogleAccounts()
	{
		return new GoogleAccountInfo();
	}

	#region 実績

	public static bool isAchievementServicesConnected()
	{
		return false;
	}

	public static void unlockAchievements(List<AchievementModel.Param> achievements)
	{
		if (achievements == null) return;
		foreach (AchievementModel.Param a in achievements) {
			// Skips null entries, empty IDs and IDs already recorded.
			if (a != null && !string.IsNullOrEmpty(a.id) && !s_UnlockedAchievements.Contains(a.id)) s_UnlockedAchievements.Add(a.id);
		}
	}

	/// <summary>送信済みの実績のうち、端末で解除済みのものを通知する</summary>
	public static void syncUnlockedAchievements(List<AchievementModel.Param> uploaded)
	{
		List<string> unlocked = new List<string>();
		// Keeps the order of uploaded and skips null entries; a null uploaded list gives an empty
		// result.
		if (uploaded != null) unlocked.AddRange(uploaded.FindAll(a => a != null && s_UnlockedAchievements.Contains(a.id)).ConvertAll(a => a.id));
		// The callback runs only when the receiver exists and the callback is set.
		if (Singleton<NativeReceiver>.IsValid() && Singleton<NativeReceiver>.I.m_OnAchievementSyncUnlock != null) {
			Singleton<NativeReceiver>.I.m_OnAchievementSyncUnlock(unlocked);
		}
	}

	/// <summary>実績一覧の表示（実績サービスが無いので開く画面は無い）</summary>
	public static void showAchievementsList()
	{
	}

	#endregion
}
