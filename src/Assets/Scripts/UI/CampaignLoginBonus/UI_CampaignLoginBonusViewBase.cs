/*
 * Base for campaign login bonus views. A view forwards what happens in it, through RaiseEvent, to
 * the one IViewEventListener set with Bind.
 */
using UnityEngine;

/// <summary>
/// キャンペーンログインボーナスのビューの基底.
/// ビューで起きたことはイベントとしてリスナー(コントローラー)へ通知する.
/// </summary>
public class UI_CampaignLoginBonusViewBase : MonoBehaviour
{
	/// <summary>ビューのイベントを受け取る側.</summary>
	public interface IViewEventListener
	{
		void Raise(IViewEventArgs arg);
	}

	/// <summary>ビューのイベント引数.</summary>
	public interface IViewEventArgs
	{
	}

	/// <summary>イベントの通知先.</summary>
	private IViewEventListener m_Listener;

	/// <summary>
	/// イベントの通知先を設定します.
	/// </summary>
	public void Bind(IViewEventListener listener)
	{
		m_Listener = listener;
	}

	/// <summary>
	/// イベントを通知します.
	/// </summary>
	protected void RaiseEvent(IViewEventArgs arg)
	{
		// With no listener bound, events are dropped silently.
		if (m_Listener != null)
		{
			m_Listener.Raise(arg);
		}
	}
}
