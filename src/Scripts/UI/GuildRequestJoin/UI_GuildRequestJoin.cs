/*
 * Sends a join request for one guild with a message the user writes. Setup must run first to set
 * the target guild id and prefill the input. The OK button then cleans the text and posts it
 * through NetworkManager. Success shows a finish dialog and reports true through m_OnClose once.
 * The back button, or any other button name, destroys the screen without calling it.
 */
using UnityEngine;
using System;

/// <summary>
/// ギルド参加申請画面UIクラス.
/// </summary>
public class UI_GuildRequestJoin : MonoBehaviour
{
	#region SerializeField
	[SerializeField] private UIInput m_InputComment				= null;		///< メッセージ入力.
	#endregion

	#region private
	private int m_GuildId = 0;												///< 申請するギルドID.
	#endregion

	#region public
	public Action<bool>	m_OnClose								= null;		///< 閉じる時のコールバック.
	#endregion

	#region Monobehaviour functions
	/// <summary>
	/// 削除時.
	/// </summary>
	void OnDestroy()
	{
		this.m_OnClose		= null;
	}
	#endregion

	#region Public functions
	/// <summary>
	/// メッセージ初期設定.
	/// </summary>
	/// <param name="defaultComment">既定の文字.</param>
	public void Setup( int guildId, string defaultComment )
	{
		this.m_GuildId				= guildId;
		// The default text and the current value both start as the given comment.
		this.m_InputComment.defaultText = this.m_InputComment.value = defaultComment;
	}
	#endregion

	#region Private functions
	/// <summary>
	/// ギルド申請の リクエスト.
	/// </summary>
	private void RequestGuildJoin()
	{
		GuildRequestJoinSendParam sendParam = new GuildRequestJoinSendParam();
		sendParam.guildId	= this.m_GuildId;

		// メッセージの置き換え.
		string messageText	= this.m_InputComment.value;
		// Newlines become spaces, then JsonEscape strips and escapes characters before the text
		// goes into the request.
		messageText			= messageText.Replace("\n", " ");
		messageText			= JsonEscape.removeSpecialChars(messageText);
		messageText			= JsonEscape.escape( messageText );
		sendParam.message	= messageText;

		// Stays raised while an error dialog is open; only choosing No, or closing the success
		// dialog, lowers it.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		Singleton<NetworkManager>.I.Request(
			GuildRequestJoinModel.URL,
			sendParam,
			( GuildRequestJoinModel response ) =>
			{
				var error = response.Error;
				
				if (error != App.Network.Error.None)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo
					                                           , response.Error
					                                           , (Dialog.Result sel) =>
					                                           {
						
						// Yes resends the whole request and reads the input field again.
						if (sel == Dialog.Result.Yes)
						{
							// リトライ.
							RequestGuildJoin();
						}
						else
						{
							// フェイタル.
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});

					return;
				}

				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK,
				                                           Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_REQUEST_JOIN_FINISH)
				                                           , ( Dialog.Result sel ) => 
				                                           {
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					// The callback fires once and is cleared, so a second close cannot report
					// again.
					if( this.m_OnClose != null )
					{
						m_OnClose( true );
						m_OnClose	= null;
					}
				},
				false);
			}
		);
	}
	#endregion
	
	#region コールバック関数.
	/// <summary>
	/// ボタンコールバック.
	/// </summary>
	/// <param name="buttonObj">ボタンオブジェクト.</param>
	private void OnButton( GameObject buttonObj )
	{
		switch ( buttonObj.name )
		{
		case "Button OK":
		{
			// 申請.
			this.RequestGuildJoin();
			break;
		}
		case "Button Back":
		// Back and any unrecognised button name both destroy the screen directly, without calling
		// m_OnClose.
		default:
			Destroy ( this.gameObject );
			break;
		}

	}
	#endregion
}
