/*
 * Shows the co-op online button in the state for the current online mode: None and Follower leave
 * it enabled, with Follower using the green sprite, and Random disables it. Pressing the button
 * opens online play for the room's lobby user and then switches the mode to Random, so it can be
 * pressed once until SetupOnline sets another mode.
 */
using UnityEngine;

/// <summary>
/// 連絡通路画面のオンラインボタン制御部
/// </summary>
public class UI_EventTowerOnlineButton : MonoBehaviour
{
	[SerializeField] private UIButton m_CoopOnlineButton;
	[SerializeField] private UISprite m_CoopOnlineSprite;

	/// <summary>
	/// コープオンライン時に表示するスプライト名
	/// </summary>
	private static readonly string OnlineOpenSpriteName = "btn_online_open";

	/// <summary>
	/// フォロワー公開時に表示するスプライト名
	/// </summary>
	private static readonly string OnlineOpenSpriteNameWhenFollowerPublish = "btn_online_open_green";

	/// <summary>
	/// 受け取ったオンラインモードの状態
	/// </summary>
	private CoopPortal.OnlineMode m_onlineMode;

	/// <summary>
	/// 指定したオンラインモードに従いUIを復元する
	/// </summary>
	/// <param name="_mode"></param>
	public void SetupOnline(CoopPortal.OnlineMode _mode)
	{
		m_onlineMode = _mode;
		SetupButton();
	}

	private void OnButtonOnline()
	{
		//ラウンジにいるプレイヤーが存在するはずので、存在する値を雑に参照しておく。
		Singleton<CoopManager>.I.OpenOnline(Singleton<CoopManager>.I.RoomInfo.userLobby.id, 1, false);
		m_onlineMode = CoopPortal.OnlineMode.Random;
		SetupButton();
	}

	private void SetupButton()
	{
		// Modes other than these three leave the sprite and button as they were.
		switch (m_onlineMode) {
			case CoopPortal.OnlineMode.None:
				m_CoopOnlineSprite.spriteName = OnlineOpenSpriteName;
				m_CoopOnlineButton.isEnabled = true;
				break;
			case CoopPortal.OnlineMode.Follower:
				m_CoopOnlineSprite.spriteName = OnlineOpenSpriteNameWhenFollowerPublish;
				m_CoopOnlineButton.isEnabled = true;
				break;
			case CoopPortal.OnlineMode.Random:
				m_CoopOnlineSprite.spriteName = OnlineOpenSpriteName;
				m_CoopOnlineButton.isEnabled = false;
				break;
		}
	}
}
