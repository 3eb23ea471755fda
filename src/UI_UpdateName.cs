/*
 * Lets the player change their name. Open shows the screen, prefills the current name and stores a
 * completion callback; Close runs that callback once and hides the screen. Pressing OK trims the
 * input, then CheckInputName enforces 1–10 characters and asks for confirmation. After a Yes,
 * RequestUpdateName sends the escaped name, refreshes the global player data from the response and
 * calls Close. Any other button closes without sending anything.
 */
using System;
using UnityEngine;
using App.Network;

/// <summary>
/// ユーザー名更新画面.
/// </summary>
public class UI_UpdateName : MonoBehaviour
{
    [SerializeField]
    private UIInput m_InputName;    // 入力フィールド.
    /// <summary>
    /// Cleared in Close, so closing twice does not call it twice.
    /// </summary>
    private Action m_callback;      // 更新終了時のコールバック

    /// <summary>
    /// Open.
    /// </summary>
    public void Open(Action onComplete)
    {
        gameObject.SetActive(true);
        // Prefills the field from the stored player name, not from any earlier input.
        m_InputName.value = Singleton<GlobalDataManager>.I.m_Player.info.name;
        m_callback = onComplete;
    }

    /// <summary>
    /// Close.
    /// </summary>
    public void Close()
    {
        // An unset callback is simply skipped before hiding.
        if (null != m_callback)
        {
            m_callback();
        }
        m_callback = null;
        gameObject.SetActive(false);
    }

    void CheckInputName(string input, Action onSuccess)
    {
		// The length is checked after trimming. An empty name or one of 11 characters only shows
		// the warning, and onSuccess never runs.
		if (0 >= input.Length || 10 < input.Length)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NAME_WARNING_OVER), null, false);
		} else
		{
			// The trimmed name is inserted into the confirmation message unescaped. onSuccess runs
			// only on Yes.
			string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NAME_CONFIRM), input);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, delegate (Dialog.Result sel)
			{
				if (sel == Dialog.Result.Yes)
				{
					onSuccess();
				}
			}, false);
		}
	}

	/// <summary>
	/// ユーザー名を更新.
	/// </summary>
	void RequestUpdateName(string input, Action onComplete)
    {
		UserUpdateNameSendParam param = new UserUpdateNameSendParam();

		// Special characters are removed first, then the rest is JSON-escaped. Only the sent copy
		// is changed.
		param.name = JsonEscape.escape(JsonEscape.removeSpecialChars(input));

        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		Singleton<NetworkManager>.I.Request<UserUpdateNameSendParam, UserUpdateNameModel>(
			UserUpdateNameModel.URL,
			param,
			delegate (UserUpdateNameModel ret)
			{
                // Input is released as soon as a response arrives, before any dialog opens.
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                switch (ret.Error)
                {
                    case Error.None:
						// The response replaces the user info, stock cards, weapons, accessories,
						// items, advanced job item data and decks. RefreshDecks runs after
						// SetDecks.
						Singleton<GlobalDataManager>.I.m_Player.info = ret.result.userInfo;
						Singleton<GlobalDataManager>.I.m_Player.SetStockCards(ret.result.cards);
						Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
						Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
						Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
						Singleton<GlobalDataManager>.I.m_Player.SetAdvancedJobItem(ret.result.advancedJobItemInfo);
						Singleton<GlobalDataManager>.I.m_Player.SetDecks(ret.result.decks);
						Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

						// The top menu is refreshed only when the out-game manager exists.
						if (Singleton<OutGameManager>.IsValid())
						{
							Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
						}
                        onComplete();
                        break;

					// Both errors show an OK dialog and skip onComplete, so the screen stays open
					// for another try.
					case Error.ERR_WCAT_INVALID_WORD:
					case Error.ERR_USER_CHANGE_NAME:
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.OK,
							ret.Error,
                            null
						);
						break;

                    default:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel)
						{
							if (sel == Dialog.Result.Yes)
							{
								// Retrying reuses the same trimmed name and callback, and the new
								// request blocks input again.
								RequestUpdateName(input, onComplete);
							}
							else
							{
								// Declining the retry leaves this screen and moves to the fatal
								// out-game scene.
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						});
                        break;
                }
            },
            string.Empty
        );
    }

    /// <summary>
    /// ボタン押下時.
    /// </summary>
    void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            default:
                Close();
                break;

            case "Button OK":
                // The trimmed value is used for both the check and the request.
                string input = m_InputName.value.Trim();
                CheckInputName(input, delegate ()
                {
                    RequestUpdateName(input, delegate ()
                    {
                        Close();

                    });
                });
                break;
        }
    }
}
