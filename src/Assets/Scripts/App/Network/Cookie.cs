/*
 * Keeps the session token in a static field and also pushes it into NetworkManager when that
 * singleton exists. Reads prefer the manager's token when it is non-empty. SetDefaultCookies
 * writes the token into a web view's page as a cookie through JavaScript.
 */
using System;

/// <summary>
/// 通信のセッション（トークン）のクッキー
/// NetworkManagerが持つトークンを通信とWebViewの両方に渡す
/// </summary>
public static class Cookie
{
	private const string TOKEN_KEY = "token";

	private static string s_Token;	// NetworkManagerが居ないときに預かるトークン

	/// <summary>セッションのトークンを設定（以降の通信はこのトークンで行う）</summary>
	public static void setCookieToken(string token)
	{
		s_Token = token;
		if (Singleton<NetworkManager>.IsValid())
		{
			Singleton<NetworkManager>.I.m_Token = token;
		}
	}

	/// <summary>現在のトークン（サーバーから新しく発行されていればそちら）</summary>
	private static string GetToken()
	{
		if (Singleton<NetworkManager>.IsValid() && !string.IsNullOrEmpty(Singleton<NetworkManager>.I.m_Token))
		{
			return Singleton<NetworkManager>.I.m_Token;
		}
		return s_Token;
	}

	/// <summary>WebViewにセッションのクッキーを設定する</summary>
	public static void SetDefaultCookies(WebViewObject webView)
	{
		string token = GetToken();
		if (webView == null || string.IsNullOrEmpty(token))
		{
			return;
		}
		// EscapeDataString keeps characters such as semicolons or spaces in the token from
		// breaking the cookie string.
		webView.EvaluateJS("document.cookie='" + TOKEN_KEY + "=" + Uri.EscapeDataString(token) + "; path=/';");
	}
}
