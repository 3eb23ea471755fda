// A stand-in for the iOS Game Center bridge: this build runs on no device with Game Center, so no player is signed in.
using System;

/// <summary>
/// Game Center（iOS）とのブリッジ
/// </summary>
public static class GameCenterHelper
{
	/// <summary>Game Center にサインインしているか（Game Center の無い端末では常にしていない）</summary>
	public static bool IsGameCenterLogin()
	{
		return false;
	}

	/// <summary>
	/// Game Center のローカルプレイヤーでサインインし、サーバへ送る認証情報を返す
	/// Game Center の無い端末ではサインインできないので失敗を返す
	/// </summary>
	public static void RequestLocalSigninToGameCenter(Action<bool, RegistAuthGameCenterModelSendParam> onComplete)
	{
		if (onComplete != null)
		{
			onComplete(false, null);
		}
	}
}
