/*
 * Writes and sends a scout message to the author of a board message. Setup fills the title, the
 * description and the default message text. Open records the target player and guild and scales
 * the background in. OK sends the edited text, and Back or any other button destroys the object
 * without sending.
 */
using UnityEngine;
using System;

/// <summary>
/// スカウト指示書.
/// </summary>
public class UI_Scout : MonoBehaviour 
{
	[SerializeField] private UILabel m_Label	= null;
	[SerializeField] private UILabel m_Description = null;
	[SerializeField] private UIInput m_InputMessage = null;
	[SerializeField] private UISprite m_SpriteBg = null;

	private int m_PlayerId;
	private int m_GuildId;

	public Action<bool> m_OnClose;

	public void Setup()
	{
		m_Label.text = MessageManager.I.GetMessage(Message.Common_msg.CHAT_SCOUT_LABEL);
		m_Description.text = MessageManager.I.GetMessage(Message.Common_msg.CHAT_SCOUT_TEXT);
		m_InputMessage.value = MessageManager.I.GetMessage(Message.Common_msg.CHAT_SCOUT_MESSAGE);
	}

	public void Open(BoardMessageModel.Param board, Action onComplete = null)
	{
		m_PlayerId = board.userInfo.id;
		m_GuildId = board.userStatus.guildId;

		// Grows from zero to the current scale over 0.3 seconds, then runs onComplete if one was
		// given.
		iTween.ScaleFrom(m_SpriteBg.gameObject, iTween.Hash(
			"scale", Vector3.zero, "isLocal", true,
			"time", 0.3f, "delay", 0f, 
			"oncomplete", new Action(()=>{
			if(onComplete != null){onComplete();}
		})));
	}

	// スカウト指示書送信
	private void SendScoutMessage()
	{
		BoardScoutSendParam param = new BoardScoutSendParam();

		// Newlines become spaces, then the text goes through JsonEscape's special-character
		// removal and then its escaping before it is sent.
		string escapeMessage = m_InputMessage.value;
		escapeMessage = escapeMessage.Replace("\n", " ");
		escapeMessage = JsonEscape.removeSpecialChars(escapeMessage);
		escapeMessage = JsonEscape.escape(escapeMessage);
		param.message = escapeMessage;
		param.targetUser = m_PlayerId;
		param.guildId = m_GuildId;
						
		// Set for the duration of the request and cleared on success or when the user gives up.
		UIManager.I.CommonUI.FrontalCollider = true;
		NetworkManager.I.Request<BoardScoutSendParam, BoardScoutMessageModel>(BoardScoutMessageModel.URL, param, delegate(BoardScoutMessageModel ret)
		{
			var error = ret.Error;
			if(error == App.Network.Error.None)
			{
				 UIManager.I.CommonUI.FrontalCollider = false;
				// m_OnClose is called with true once and then dropped.
				if(null != m_OnClose) m_OnClose(true);
				m_OnClose = null;
			}else{
				// On error, Yes resends whatever the input now holds, and No moves to the Fatal
				// out-game scene.
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel)
				{
					if(sel == Dialog.Result.Yes)
					{
						SendScoutMessage();
					}
					else
					{
						UIManager.I.CommonUI.FrontalCollider = false;
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
		},string.Empty);
	}
	
	void OnButton(GameObject buttonObj)
	{
		switch(buttonObj.name)
		{
			case "Button OK": // 送信実行
				// スカウト指示書送信
				SendScoutMessage();
				// The object is destroyed right after the request is issued, without waiting for
				// its callback.
				Destroy(gameObject);
				break;
			case "Button Back":	// ダイアログ閉じる
			default:
				// 送信せずに投稿ウインドウを閉じる
				Destroy(gameObject);
				break;
		}
	}
}
