/*
 * Shows a feedback form and posts its text to the server. The send button runs validation and
 * JSON-escapes the input before RequestOpinionPost sends the request, while a front collider
 * blocks UI input until the reply arrives. On success a confirmation dialog closes the form and
 * the input is cleared; an empty-message error is only reported, and any other error offers a
 * retry or a move to the fatal scene.
 */
using UnityEngine;

public class UI_Opinion : MonoBehaviour
{
	// 入力欄.
	[SerializeField]
	private UIInput m_MessageInput = null;

	/// 開く.
	public void Open()
	{
		gameObject.SetActive( true );
	}

	/// 閉じる.
	public void Close()
	{
		gameObject.SetActive( false );
	}

	/// Button.
	private void OnButton( GameObject buttonObj )
	{
		string name = buttonObj.name;
		switch( name )
		{
			case "ButtonClose":
				Close();
				break;
			case "ButtonSend":
			{
				// Triggers the submit step of the attached validation component before the input
				// value is read.
				m_MessageInput.GetComponent<UIInputWcatValidation>().OnSubmit();
				string message = m_MessageInput.value;
				// The text is escaped here before it goes into the request, and any retry reuses
				// this already escaped string.
				message = JsonEscape.escape( message );
				RequestOpinionPost( message );
				break;
			}
			default:
				break;
		}
	}
	
	/// 意見送信の呼び出し.
	/// @param	message	メッセージ.
	private void RequestOpinionPost( string message )
	{
		var request = new OpinionPostModel.Request();
		request.msg = message;
		// この時点でUIを止めて触れなくしておく.
		UIManager.I.CommonUI.FrontalCollider = true;
		NetworkManager.I.Request<OpinionPostModel.Request, OpinionPostModel>( OpinionPostModel.Request.URL, request, ( ret ) =>
		{
			// エラー防止にUIを再度触れるようにする.
			UIManager.I.CommonUI.FrontalCollider = false;
			switch( ret.Error )
			{
				case App.Network.Error.None:
					UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, MessageManager.I.GetMessage(global::Message.Common_msg.SYS_OPINION_COMPLETE),(Dialog.Result sel) =>
					                           {
						Close();
					},
					                           false); 
					// 成功時はメッセージをリセットする.
					m_MessageInput.value = string.Empty;
					break;
				case App.Network.Error.ERR_OPINION_EMPTY_MSG:	// 正直申請側でバリデーションチェックして、ここに来てるってことはバグだと思われる為、基本エラーを表示するだけに留める.
					UIManager.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error, null );
					break;
				default:
					// Yes resends the same message by calling this method again; any other choice
					// moves to the fatal scene.
					UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
			        {
						if( sel == Dialog.Result.Yes )
						{
							RequestOpinionPost( message );
						}
						else
						{
							SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
						}
					} );
					break;
			}
		}, string.Empty );
	}
}
