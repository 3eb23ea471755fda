// ------------------------------------------------------------------------------------------
//  <summary>
//  ユーザメッセージ更新画面
//  </summary>
// ------------------------------------------------------------------------------------------

using System;
using UnityEngine;
using App.Network;

/// <summary>
/// Lets the player edit their comment text and send it to the server. The outcome reaches the
/// caller through m_OnClose.
/// </summary>
public class UI_UpdateComment : MonoBehaviour
{

    [SerializeField]
    private UIInput m_InputComment;

    /// <summary>
    /// Called with the server result on success, or with null on cancel. It is cleared after each
    /// call, so it fires at most once per assignment.
    /// </summary>
    public Action<UserUpadateCommentModel.Param> m_OnClose = null;

    /// <summary>
    /// UIセットアップ
    /// </summary>
    public void Setup(string defaultComment)
    {
        // Fills both the placeholder and the current value with the same starting comment.
        m_InputComment.defaultText = m_InputComment.value = defaultComment;
    }

    /// <summary>
    /// ユーザメッセージを更新
    /// </summary>
    void RequestUpdateComment()
    {
        UserUpadateCommentSendParam param = new UserUpadateCommentSendParam();

        string tempC = m_InputComment.value;
        // Newlines become spaces before special characters are removed and JSON escaping is
        // applied. For example, "a\nb" is sent as "a b".
        tempC = tempC.Replace("\n", " ");
        tempC = JsonEscape.removeSpecialChars(tempC);
        tempC = JsonEscape.escape(tempC);

        param.comment = tempC;

        // Blocks input while the request runs. Each branch below decides when it is released.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        Singleton<NetworkManager>.I.Request<UserUpadateCommentSendParam, UserUpadateCommentModel>
                (UserUpadateCommentModel.URL, param, delegate (UserUpadateCommentModel ret)
                    {
                        switch (ret.Error)
                        {
                            case Error.None:
                                // The player info is replaced with the server result before the
                                // confirmation dialog opens.
                                Singleton<GlobalDataManager>.I.m_Player.info = ret.result;
                                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
                                    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_UPDATE_COMMENT),
                                    delegate (Dialog.Result sel)
                                    {
										// Input is released only after the confirmation dialog
										// closes, and m_OnClose then receives the same result.
										Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                        if (null != m_OnClose)
                                        {
                                            m_OnClose(ret.result);
                                            m_OnClose = null;
                                        }
                                    }, false);
								break;

							// A rejected word shows the error and releases input, but leaves
							// m_OnClose uncalled, so the screen stays open for editing.
							case Error.ERR_WCAT_INVALID_WORD:
								Singleton<UIManager>.I.CommonUI.OpenDialog(
									Dialog.Type.OK,
									ret.Error,
									null
								);
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
								break;

							default:
								Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel) {
									// Yes re-reads the input field and sends again while input
									// stays blocked. No releases input and moves to the fatal
									// out-game scene.
									if (sel == Dialog.Result.Yes) RequestUpdateComment();
									else { Singleton<UIManager>.I.CommonUI.FrontalCollider = false; SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal); }
								});
								break;
						}
					}, string.Empty);
	}

	/// <summary>
	/// ボタン操作時
	/// </summary>
	/// <param name="buttonObj"></param>
	void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            // Any button other than "Button OK" cancels, passing null to m_OnClose.
            default:
                if (null != m_OnClose)
                {
                    m_OnClose(null);
                    m_OnClose = null;
                }
                break;

            case "Button OK":
                RequestUpdateComment();
                break;
        }
    }
}
