/*
 * Receives notifications from native code. The Google Play sign-in result is raised as an event,
 * and nothing happens when no handler is attached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 端末（ネイティブ側）からの通知の受け口
/// </summary>
public class NativeReceiver : Singleton<NativeReceiver>
{
	/// <summary>Google Play Gamesのサインイン結果（接続できたか）</summary>
	public event Action<bool> GooglePlaySignInEvent;

	/// <summary>実績の同期結果（解除済みの実績ID）</summary>
	public Action<List<string>> m_OnAchievementSyncUnlock;

	/// <summary>サインイン結果を受け取る</summary>
	public void OnGooglePlaySignIn(bool connect)
	{
		if (GooglePlaySignInEvent != null)
		{
			GooglePlaySignInEvent(connect);
		}
	}
}
