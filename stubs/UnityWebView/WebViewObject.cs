// A stand-in for unity-webview's WebViewObject (not its code): the native web view of a phone,
// shown over the game at the given margins. Here there is no device web view, so no page loads
// and no script runs: it holds the callback, the address, the margins and whether it is shown,
// and runs m_OnDestroy when it goes away.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	/// <summary>Run when the web view is destroyed.</summary>
	public Action m_OnDestroy;

	Action<string> m_callback;
	string m_userAgent, m_jsFileUrl, m_header;
	string m_url;
	bool m_visible;
	int m_left, m_top, m_right, m_bottom;

	/// <summary>Sets up the view: cb receives the messages that the page sends to the game.</summary>
	public void Init(Action<string> cb, string ua, string jsFileUrl, string header)
	{
		m_callback = cb;
		m_userAgent = ua;
		m_jsFileUrl = jsFileUrl;
		m_header = header;
	}

	public void LoadURL(string url) { m_url = url; }

	/// <summary>Runs script in the page; with no page here there is nothing to run it in.</summary>
	public void EvaluateJS(string js) { }

	public void SetVisibility(bool visible) { m_visible = visible; }

	public void SetMargins(int left, int top, int right, int bottom)
	{
		m_left = left;
		m_top = top;
		m_right = right;
		m_bottom = bottom;
	}

	void OnDestroy()
	{
		if (m_OnDestroy != null) m_OnDestroy();
	}
}
