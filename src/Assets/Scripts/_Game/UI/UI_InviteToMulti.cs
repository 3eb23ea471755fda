/*
 * Shows the multiplayer room invite menu. Open stores a close callback and reads the link, notice,
 * message and Twitter flag from the room's lobby info. It then lays out the SNS buttons and
 * stretches the background to fit the notice. The Line and Twitter buttons post the formatted
 * message and clear CoopManager.IsEnableButtonTap; only Close sets it back. The copy button uses
 * the clipboard and ignores that flag.
 */
using UnityEngine;
using SNS;
using System;

/// <summary>
/// マルチ用の招待画面
/// </summary>
public class UI_InviteToMulti : UIController
{

	//------------------------------------------------------------
	// SerializeField
	//------------------------------------------------------------
	[SerializeField]
	UnityEngine.GameObject		m_MenuBase;				// メニュー配置用ルートオブジェクト
	[SerializeField]
	UISprite					m_BgSprite;				// 背景となるスプライト
	[SerializeField]
	UILabel						m_DetailLabel;			// ルームにいるときの詳細表示
	[SerializeField]
	UIButton					m_lineButton;			// Line用ボタン
	[SerializeField]
	UIButton					m_twitterButton;		// Twitter用ボタン
	[SerializeField]
	UIButton					m_urlCopyButton;		// URLコピー用ボタン

	//------------------------------------------------------------
	// PrivateData
	//------------------------------------------------------------
	System.Action				m_OnClose;				// Close時に呼ばれるコールバック

	SNSPostClipboard			m_SnsClip = new SNSPostClipboard();
	SNSPostLine					m_SnsLine = new SNSPostLine();
	SNSPostTwitter				m_SnsTwitter = new SNSPostTwitter();

	string						m_linkUrl;				// URL
	string						m_detailInfo;			// Roomで通知する詳細
	string						m_snsMessage;			// SNSで通信できる時に表示される文字列
	bool						m_isValidTwitterButton;	// Twitterのボタンを表示するかどうか

/// <summary>
/// MonoBehaviourのインタフェース
/// </summary>
	void Awake()
	{
	}

	/// <summary>
	/// 招待機能を開く
	/// </summary>
	public void Open( System.Action onClose )
	{
		// Closeボタン
		m_OnClose = onClose;

			// 情報初期化
		m_MenuBase.SetActive( false );
			

			// coopに保存されている情報で表示内容を置き換える
		m_linkUrl			= Singleton<CoopManager>.I.RoomInfo.userLobby.inviteLink;
		// The lobby's "<BR>" markers become real newlines for the label and the SNS text.
		m_detailInfo		= Singleton<CoopManager>.I.RoomInfo.userLobby.notice.Replace("<BR>", "\n");
		m_snsMessage		= Singleton<CoopManager>.I.RoomInfo.userLobby.message.Replace("<BR>", "\n");
		// Only the value 1 shows the Twitter button; any other value hides it.
		m_isValidTwitterButton = Singleton<CoopManager>.I.RoomInfo.userLobby.openTwitter == 1;

		// twitterボタンを表示するか
		SetupSnsButton();

		m_DetailLabel.text = m_detailInfo;
		int height = m_BgSprite.height;
		// CalculateOffsetToFit gives the extra height the notice needs, which is added to the
		// sprite's current height.
		height += m_DetailLabel.CalculateOffsetToFit( m_detailInfo );
		m_BgSprite.height = height;


		// The menu stays hidden while text and layout change, and is shown only once they are
		// done.
		m_MenuBase.SetActive( true );
	}

	/// <summary>
	/// 招待機能を閉じる
	/// </summary>
	public void Close()
	{
		m_MenuBase.SetActive( false );
		// Re-enables the taps that a Line or Twitter post turned off.
		Singleton<CoopManager>.I.IsEnableButtonTap = true;


		// m_OnClose is not cleared, so each Close calls it again.
		if( m_OnClose != null)
		{
			m_OnClose();
		}
		return;
	}

	/// <summary>
	/// SNSボタンの貼り付け処理
	/// </summary>
	void SetupSnsButton()
	{
		if( m_isValidTwitterButton )
		{
			// アクティブ化
			m_twitterButton.gameObject.SetActive( true );
			m_lineButton.gameObject.SetActive( true );
			m_urlCopyButton.gameObject.SetActive( true );

			Vector3 lp;
			lp = m_twitterButton.transform.localPosition;
			// With three buttons, Twitter sits at x 0, Line at -190 and copy at +190; only x
			// changes, and y and z are kept.
			lp.x = 0f;
			m_twitterButton.transform.localPosition = lp;

			lp = m_lineButton.transform.localPosition;
			lp.x = -190f;
			m_lineButton.transform.localPosition = lp;

			lp = m_urlCopyButton.transform.localPosition;
			lp.x = 190f;
			m_urlCopyButton.transform.localPosition = lp;

		}
		else
		{
			// Twitterボタンは非表示に
			m_twitterButton.gameObject.SetActive( false );
			m_lineButton.gameObject.SetActive( true );
			m_urlCopyButton.gameObject.SetActive( true );

			Vector3 lp;
			lp = m_lineButton.transform.localPosition;
			// With two buttons, Line and copy are spaced evenly at -128 and +128.
			lp.x = -128f;
			m_lineButton.transform.localPosition = lp;

			lp = m_urlCopyButton.transform.localPosition;
			lp.x = 128f;
			m_urlCopyButton.transform.localPosition = lp;
		}
	}

/// <summary>
/// SNS用表示文字列の取得
/// </summary>
private string GetMessage()
{
	// The lobby message is a format string with the link as {0}. For example, "Join {0}" with link
	// L gives "Join L". Braces that are not placeholders make string.Format throw.
	string retStr = string.Format( m_snsMessage, m_linkUrl );
	return retStr;
}

/// <summary>
/// ボタンイベント
/// </summary>
	void OnButtonLine( GameObject buttonObj )
	{
		// ボタン操作が無効な場合は何もしない
		if( CheckSNSButtonEnable() == false )
		{
			return;
		}

		if ( m_SnsLine.IsEnabled() ) {

			// Cleared before posting and restored only by Close, so later Line or Twitter taps are
			// ignored until the menu closes.
			Singleton<CoopManager>.I.IsEnableButtonTap = false;
			// The third argument is the failure callback, which shows the same "cannot open app"
			// dialog as the unavailable case.
			m_SnsLine.Post( GetMessage(), null,
							( string retMsg ) => 
							{
								Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_OPEN_APP),  null, false );
							}
			);
		}
		else {
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_OPEN_APP),  null, false );
		}
	}
	/// <summary>
	/// Same flow as OnButtonLine, using the Twitter poster.
	/// </summary>
	void OnButtonTwitter( GameObject buttonObj )
	{
		// ボタン操作が無効な場合は何もしない
		if( CheckSNSButtonEnable() == false )
		{
			return;
		}

		if ( m_SnsTwitter.IsEnabled() ) {

			Singleton<CoopManager>.I.IsEnableButtonTap = false;
			m_SnsTwitter.Post( GetMessage(), null,
							( string retMsg ) => 
							{
								Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_OPEN_APP),  null, false );
							}
			);

		}
		else {
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_OPEN_APP),  null, false );
		}
	}

	void OnButtonCopy( GameObject buttonObj )
	{
		// Unlike Line and Twitter, copying is not gated by CheckSNSButtonEnable and does not
		// change the tap flag.
		if ( m_SnsClip.IsEnabled() ) {
			m_SnsClip.Post( GetMessage(),
						 ()											=> { Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_COMPLETE_COPY),  null, false );},
						 ( string retMsg )	=> { Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_COPY),  null, false );});
		}
		else {
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_COPY),  null, false );
		}

	}

	void OnButtonBack( GameObject buttonObj )
	{
		Close();
	}

/// <summary>
/// SNSボタンが操作可能かどうか
/// </summary>
	private bool CheckSNSButtonEnable()
	{
		// If CoopManager no longer exists, the SNS buttons refuse input.
		if( Singleton<CoopManager>.IsValid() == false )
		{
			return false;
		}

		return Singleton<CoopManager>.I.IsEnableButtonTap;
	}
}
