/*
 * Shows a panel for upgrading the player's account, either by registering an email-based account
 * or by linking a Google account, or for managing an account that is already registered. Awake
 * picks the first panel from the player's info. Button presses arrive by GameObject name in
 * OnButton, which switches panels through ChangeState or builds a request parameter. The two
 * Request methods check the input, lock the screen with FrontalCollider, send the request and
 * handle the server reply. A reset flow asks for confirmation twice, calls RequestAreaReset, and
 * on success clears local progress and reloads the register scene.
 */
using UnityEngine;
using App;
using System;
using Message;

/// <summary>
/// Destroys its own GameObject in Close, so each instance serves one visit to the screen.
/// </summary>
public class UI_AccountRegister : MonoBehaviour
{
	/// <summary>
	/// Which account kind the current panel works on; ChangeState sets it and the password and
	/// question sub-panels use it.
	/// </summary>
	public enum AccountType
	{
		None,
		Wcat,
		Google,
	}

	/// <summary>
	/// Menu, Wcat and Google are the registration panels, AccountWcat and AccountGoogle manage an
	/// existing account, and Password and Question open the sub-panels; Reset is not handled by
	/// ChangeState.
	/// </summary>
	public enum State
	{
		Menu,
		Wcat,	//!<WCat登録
		Google,	//!<Google連携
		AccountWcat,
		AccountGoogle,
		Password,
		Question,
		Reset,
	}

	/// <summary>
	/// Each Place object is one panel, and ChangeState keeps at most one of them active.
	/// </summary>
	[SerializeField]
	UnityEngine.GameObject m_PlaceMenu_Android = null;
	[SerializeField]
	UnityEngine.GameObject m_PlaceMenu_iOS = null;
	//!< wcat登録
	[SerializeField]
	UnityEngine.GameObject m_PlaceWcat = null;
	[SerializeField]
	UnityEngine.GameObject m_PlaceGoogle = null;
	//!< wcatアカウント変更
	[SerializeField]
	UnityEngine.GameObject m_PlaceWcatAccountWcat = null;
	[SerializeField]
	UnityEngine.GameObject m_PlaceWcatAccountGoogle = null;
	[SerializeField]
	UI_AccountChangePassword m_PlaceChangePassword = null;
	[SerializeField]
	UI_AccountChangeQuestion m_PlaceChangeQuestion = null;

	/// <summary>
	/// NGUI input widgets whose values OnButton copies into the request parameters.
	/// </summary>
	[SerializeField]
	UIInput m_InputWcatEmail = null;
	[SerializeField]
	UIInput m_InputWcatPassword = null;
	[SerializeField]
	UIInput m_InputWcatPasswordConfirm = null;
	[SerializeField]
	UIPopupList m_PopupListWcatSecretQuestion = null;
	[SerializeField]
	UIInput m_InputWcatSecretAnswer = null;
	[SerializeField]
	UIPopupList m_PopupListGoogleEmail = null;
	[SerializeField]
	UIInput m_InputGooglePassword = null;
	[SerializeField]
	UIInput m_InputGooglePasswordConfirm = null;
	[SerializeField]
	UILabel m_LabelAddressWcat = null;
	[SerializeField]
	UILabel m_LabelAddressGoogle = null;
    [SerializeField]
    UnityEngine.GameObject m_ButtonResetGoogle = null;
    [SerializeField]
    UnityEngine.GameObject m_ButtonResetWcat = null;

    /// <summary>
    /// Survives panel changes so the Password and Question callbacks know which account view to
    /// return to.
    /// </summary>
    AccountType	accountType = AccountType.None;

	/// <summary>
	/// Called at most once, by Close, which then clears it.
	/// </summary>
	System.Action	m_OnClose = null;

	/**
	 * 
	 */
	void Awake()
	{
		// Players who are already advanced go straight to the managing view of their account kind;
		// others start at the menu.
		if(Singleton<GlobalDataManager>.I.m_Player.info.IsAdvanced)
		{
			if(Singleton<GlobalDataManager>.I.m_Player.info.isAdvancedUser)
			{
				this.ChangeState(State.AccountWcat);
			}
			else
			{
				this.ChangeState(State.AccountGoogle);
			}
		}
		else
		{
			this.ChangeState(State.Menu);
		}
	}

	/**
	 * 
	 */
	void Start()
	{
		// Adds seven entries, so a selected question maps to type 1 through 7 in OnButton.
		this.m_PopupListWcatSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Common_msg.SECRET_Q_1));
		this.m_PopupListWcatSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Common_msg.SECRET_Q_2));
		this.m_PopupListWcatSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Common_msg.SECRET_Q_3));
		this.m_PopupListWcatSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Common_msg.SECRET_Q_4));
		this.m_PopupListWcatSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Common_msg.SECRET_Q_5));
		this.m_PopupListWcatSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Common_msg.SECRET_Q_6));
		this.m_PopupListWcatSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Common_msg.SECRET_Q_7));
	}

	/**
	 * 開く
	 */
	public void Open(System.Action onClose)
	{
		// Clears accountType; the next ChangeState sets it again.
		this.accountType = AccountType.None;
		this.m_OnClose = onClose;
	}

	/**
	 * 閉じる
	 */
	public void Close()
	{
		// Invokes the callback before destroying the object and nulls it first so it cannot fire
		// twice.
		if (this.m_OnClose != null)
		{
			this.m_OnClose();
			this.m_OnClose = null;
		}

		UnityEngine.Object.Destroy(this.gameObject);
	}

	/**
	 * 状態変更
	 */
	void ChangeState(State state)
	{
		// The Android menu is always hidden and the iOS menu serves as the menu on every platform.
		// In the Password, Question and Reset states every panel here is hidden.
		this.m_PlaceMenu_Android.SetActive(false);
		this.m_PlaceMenu_iOS.SetActive(state == State.Menu);
		this.m_PlaceWcat.SetActive(state == State.Wcat);
		this.m_PlaceGoogle.SetActive(state == State.Google);

		this.m_PlaceWcatAccountWcat.SetActive(state == State.AccountWcat);
		this.m_PlaceWcatAccountGoogle.SetActive(state == State.AccountGoogle);

		switch(state)
		{
		case State.Menu:
			this.accountType = AccountType.None;
			break;

		case State.Wcat:
			this.accountType = AccountType.Wcat;
			break;

		case State.Google:
			this.accountType = AccountType.Google;
			break;

		case State.AccountWcat:
			this.accountType = AccountType.Wcat;
			this.m_LabelAddressWcat.text = Singleton<GlobalDataManager>.I.m_Player.info.advancedUserMail;
            // The reset button appears only while the area reset info reports it is open.
            this.m_ButtonResetWcat.SetActive(Singleton<GlobalDataManager>.I.m_AreaResetInfo.IsOpen);
            break;
		case State.AccountGoogle:
			this.accountType = AccountType.Google;
			this.m_LabelAddressGoogle.text = Singleton<GlobalDataManager>.I.m_Player.info.advancedUserMail;
            this.m_ButtonResetGoogle.SetActive(Singleton<GlobalDataManager>.I.m_AreaResetInfo.IsOpen);
            break;

		case State.Password:
			// Uses the accountType set by the previous state; when the sub-panel finishes, it
			// returns to the AccountWcat view if that type is Wcat and to AccountGoogle otherwise.
			this.m_PlaceChangePassword.Open(this.accountType, ()=> {
				if(this.accountType == AccountType.Wcat)
				{
					this.ChangeState(State.AccountWcat);
				}
				else
				{
					this.ChangeState(State.AccountGoogle);
				}
			});
			break;

		case State.Question:
			this.m_PlaceChangeQuestion.Open(()=> {
				if(this.accountType == AccountType.Wcat)
				{
					this.ChangeState(State.AccountWcat);
				}
				else
				{
					this.ChangeState(State.AccountGoogle);
				}
			});
			break;
		}
	}

	/**
	 * アカウント生成リクエスト
	 */
	void RequestRegistCreateWcatAccount(RegistCreateWcatAccountSendParam sendParam)
	{
		// Client-side checks run in order and stop at the first failure with an OK dialog, so no
		// request is sent and FrontalCollider stays unchanged.
		if(string.IsNullOrEmpty(sendParam.email))
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.REGISTER_ERR_MAIL_EMPTY), null, false);

			return;
		}
        //半角空白を含む
        if (sendParam.email.Contains(" "))
        {
            // A half-width space anywhere in the email rejects it.
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.REGISTER_ERR_MAIL_INVALID), null, false);

            return;
        }

        //PWが入力されたか
        if (string.IsNullOrEmpty(sendParam.password) || 6 > sendParam.password.Length || 8 < sendParam.password.Length)
		{
			// The password must be 6 to 8 characters inclusive: 5 or 9 characters both land here.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.REGISTER_ERR_PASSWORD_SHORTAGE), null, false);

			return;
		}
		// The confirmation must match the password exactly, with case counted.
		if(string.IsNullOrEmpty(sendParam.confirmPassword) || false == sendParam.confirmPassword.Equals(sendParam.password))
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.REGISTER_ERR_PASSWORD_MISMATCH), null, false);

			return;
		}
		// A type of 0 comes from OnButton when the popup value was not among the items (IndexOf
		// gives -1, plus 1).
		if(0 >= sendParam.secretQuestionType)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.REGISTER_ERR_QUESTION_TYPE_INVALID), null, false);

			return;
		}
		if(string.IsNullOrEmpty(sendParam.secretQuestionAnswer))
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.REGISTER_ERR_QUESTION_INVALID), null, false);

			return;
		}
		// Blocks input while the request is in flight; every reply branch either releases it or
		// keeps it through a retry.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		// The reply is handled in three ways: known validation errors, success, and everything
		// else.
		Singleton<NetworkManager>.I.Request<RegistCreateWcatAccountSendParam, RegistCreateWcatAccountModel>(RegistCreateWcatAccountModel.URL, sendParam, (ret)=> {
			switch(ret.Error)
			{
			// Input and account errors show the server's error in an OK dialog and unlock input,
			// leaving the user on the form to correct it.
			case App.Network.Error.ERR_REGISTER_EMPTY_EMAIL:
			case App.Network.Error.ERR_REGISTER_TOO_LONG_EMAIL:
			case App.Network.Error.ERR_REGISTER_EMPTY_PASSWORD:
			case App.Network.Error.ERR_REGISTER_EMPTY_PASSWORDCONFIRM:
			case App.Network.Error.ERR_REGISTER_TOO_SHORT_PASSWORD:
			case App.Network.Error.ERR_REGISTER_TOO_SHORT_PASSWORD_CONFIRM:
			case App.Network.Error.ERR_REGISTER_DIFFERENT_PASSWORD_CONFIRM_PASSWORD:
			case App.Network.Error.ERR_REGISTER_ADVANCED_PASSWORD_VULNERABLE_PASSWORD:
			case App.Network.Error.ERR_REGISTER_NOT_SELECTED_SECRET_QUESTION_TYPE:
			case App.Network.Error.ERR_REGISTER_NOT_INPUT_SECRET_QUESTION_ANSWER:
			case App.Network.Error.ERR_REGISTER_TOO_LONG_SECRET_QUESTION_ANSWER:
			case App.Network.Error.ERR_REGISTER_ALREADY_REGISTERED_EMAIL:
			case App.Network.Error.ERR_REGISTER_INCLUDE_MULTIBYTE_CHARACTER:
			case App.Network.Error.ERR_REGISTER_GOOGLE_VALIDATION_FALSE:
			case App.Network.Error.ERR_REGISTER_GOOGLE_STATUS_BANNED:
			case App.Network.Error.ERR_REGISTER_GOOGLE_INVALID_PASSWORD:
			case App.Network.Error.ERR_WCAT_ACCOUNT_NOT_INPUT_EMAIL:
			case App.Network.Error.ERR_WCAT_ACCOUNT_NOT_INPUT_PASSWORD:
			case App.Network.Error.ERR_WCAT_ACCOUNT_LOGIN_DIFFERENT_EMAIL_OR_PASSWORD:
			case App.Network.Error.ERR_WCAT_ACCOUNT_INPUT_ILLEGAL_EMAIL:
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (sel)=> {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					});
				}
				break;

			case App.Network.Error.None:
				{
					// Replaces the player's info with the server result, so the player counts as
					// registered from here on.
					Singleton<GlobalDataManager>.I.m_Player.info = ret.result;

					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.REGISTER_COMPLETE), (sel)=> {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

						this.Close();
					});
				}
				break;

			// Any other error offers a retry with the same parameters; the retry keeps input
			// locked, and declining unlocks it and moves to the fatal out-game scene.
			default:
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel)=> {
						if(sel == Dialog.Result.Yes)
						{
							this.RequestRegistCreateWcatAccount(sendParam);
						}
						else
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
				}
				break;
			}
		}, string.Empty);
	}

	/**
	 * アカウント生成リクエスト
	 */
	void RequestRegistCreateGoogleAccount(RegistCreateGoogleAccountSendParam sendParam)
    {
        // An empty account name fails at once; the "---" entry fails only when its account key is
        // also empty.
        if (string.IsNullOrEmpty(sendParam.account) || "---" == sendParam.account && string.IsNullOrEmpty(sendParam.accountKey))
        {
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.REGISTER_ERR_ACCOUNT_INVALID), null, false);

			return;
		}

		//PWが入力されたか
		if(string.IsNullOrEmpty(sendParam.password) || 6 > sendParam.password.Length || 8 < sendParam.password.Length)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.REGISTER_ERR_PASSWORD_SHORTAGE), null, false);

			return;
		}

		// From here the flow mirrors RequestRegistCreateWcatAccount: lock input, send, and split
		// the reply into validation errors, success and retry or fatal.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		Singleton<NetworkManager>.I.Request<RegistCreateGoogleAccountSendParam, RegistCreateWcatAccountModel>(RegistCreateGoogleAccountModel.URL, sendParam, (ret)=> {
			switch(ret.Error)
			{
			case App.Network.Error.ERR_REGISTER_EMPTY_EMAIL:
			case App.Network.Error.ERR_REGISTER_TOO_LONG_EMAIL:
			case App.Network.Error.ERR_REGISTER_EMPTY_PASSWORD:
			case App.Network.Error.ERR_REGISTER_EMPTY_PASSWORDCONFIRM:
			case App.Network.Error.ERR_REGISTER_TOO_SHORT_PASSWORD:
			case App.Network.Error.ERR_REGISTER_TOO_SHORT_PASSWORD_CONFIRM:
			case App.Network.Error.ERR_REGISTER_DIFFERENT_PASSWORD_CONFIRM_PASSWORD:
			case App.Network.Error.ERR_REGISTER_ADVANCED_PASSWORD_VULNERABLE_PASSWORD:
			case App.Network.Error.ERR_REGISTER_NOT_SELECTED_SECRET_QUESTION_TYPE:
			case App.Network.Error.ERR_REGISTER_NOT_INPUT_SECRET_QUESTION_ANSWER:
			case App.Network.Error.ERR_REGISTER_TOO_LONG_SECRET_QUESTION_ANSWER:
			case App.Network.Error.ERR_REGISTER_ALREADY_REGISTERED_EMAIL:
			case App.Network.Error.ERR_REGISTER_INCLUDE_MULTIBYTE_CHARACTER:
			case App.Network.Error.ERR_REGISTER_GOOGLE_VALIDATION_FALSE:
			case App.Network.Error.ERR_REGISTER_GOOGLE_STATUS_BANNED:
			case App.Network.Error.ERR_REGISTER_GOOGLE_INVALID_PASSWORD:
			case App.Network.Error.ERR_WCAT_ACCOUNT_NOT_INPUT_EMAIL:
			case App.Network.Error.ERR_WCAT_ACCOUNT_NOT_INPUT_PASSWORD:
			case App.Network.Error.ERR_WCAT_ACCOUNT_LOGIN_DIFFERENT_EMAIL_OR_PASSWORD:
			case App.Network.Error.ERR_WCAT_ACCOUNT_INPUT_ILLEGAL_EMAIL:
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (sel)=> {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					});
				}
				break;

			case App.Network.Error.None:
				{
					Singleton<GlobalDataManager>.I.m_Player.info = ret.result;

					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.REGISTER_COMPLETE), (sel)=> {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

						this.Close();
					});
				}
				break;

			default:
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel)=> {
						if(sel == Dialog.Result.Yes)
						{
							this.RequestRegistCreateGoogleAccount(sendParam);
						}
						else
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
				}
				break;
			}
		}, string.Empty);
	}

	/**
	 * ボタン
	 */
	void OnButton(UnityEngine.GameObject buttonObj)
	{
        // Routing depends on the button GameObject's name, so renaming a button in the scene
        // disconnects it; unknown names do nothing.
        switch (buttonObj.name)
		{
		case "Button Menu Back":	//各アカウント登録メニュー：戻る
			{
				this.Close();
			}
			break;

		case "Button Menu Wcat":	//WCatアカウント登録
			{
				this.ChangeState(State.Wcat);
			}
			break;

		case "Button Menu Google":	//Googleアカウント登録
			{
				this.ChangeState(State.Google);
			}
			break;

		case "Button Wcat Back":	//WCatアカウント登録：戻る
			{
				this.ChangeState(State.Menu);
			}
			break;

		case "Button Wcat OK":	//WCatアカウント登録：OK
			{
				// These quick checks run before RequestRegistCreateWcatAccount repeats the fuller
				// validation.
				if(0 >= this.m_InputWcatPassword.value.Length)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.ACCOUNT_PASSWORD_INPUT), null, false);
				}
				else if(this.m_InputWcatPassword.value != this.m_InputWcatPasswordConfirm.value)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.ACCOUNT_INVALID_PASSWORD), null, false);
				}
				else
				{
					RegistCreateWcatAccountSendParam sendParam = new RegistCreateWcatAccountSendParam();

					sendParam.email					= this.m_InputWcatEmail.value;
					sendParam.password				= this.m_InputWcatPassword.value;
					sendParam.confirmPassword		= this.m_InputWcatPasswordConfirm.value;
					// Converts the selected popup text to a 1-based question type; for example,
					// the third entry gives 3.
					sendParam.secretQuestionType	= this.m_PopupListWcatSecretQuestion.items.IndexOf(this.m_PopupListWcatSecretQuestion.value) + 1;
					sendParam.secretQuestionAnswer	= this.m_InputWcatSecretAnswer.value;

					this.RequestRegistCreateWcatAccount(sendParam);
				}
			}
			break;

		case "Button Google Back":	//Googleアカウント登録：戻る
			{
				this.ChangeState(State.Menu);
			}
			break;

		case "Button Google OK":	//Googleアカウント登録：OK
			{
				if(0 >= this.m_InputGooglePassword.value.Length)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.ACCOUNT_PASSWORD_INPUT), null, false);
				}
				else if(this.m_InputGooglePassword.value != this.m_InputGooglePasswordConfirm.value)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.ACCOUNT_INVALID_PASSWORD), null, false);
				}
				else
				{
					RegistCreateGoogleAccountSendParam	sendParam = new RegistCreateGoogleAccountSendParam();

					// Looks up the chosen name among the device's Google accounts; if none
					// matches, account and key are empty and the request method rejects them.
					var googleAccount = NetworkNative.getGoogleAccounts().googleAccounts.Find(i => i.name == this.m_PopupListGoogleEmail.value);
					sendParam.account = (googleAccount == null) ? string.Empty : googleAccount.name;
					sendParam.accountKey = (googleAccount == null) ? string.Empty : googleAccount.key;
					sendParam.password					= this.m_InputGooglePassword.value;

					this.RequestRegistCreateGoogleAccount(sendParam);
				}
			}
			break;

		case "Button Account Back":	//ログイン済みアカウント：戻る
			{
				// Advanced players have no menu to go back to, so Back closes the screen.
				if(Singleton<GlobalDataManager>.I.m_Player.info.IsAdvanced)
				{
					this.Close();
				}
				else
				{
					this.ChangeState(State.Menu);
				}
			}
			break;

		case "Button Account Password":	//ログイン済みアカウント：パスワード変更
			{
				this.ChangeState(State.Password);
			}
			break;

		case "Button Account Question":	//ログイン済みアカウント：質問変更
			{
				this.ChangeState(State.Question);
			}
			break;
		case "Button Account Reset":
			{
				
                // Limit stays 0 when reset info is not open; it is formatted into the description
                // text.
                int limit = 0;

                if (Singleton<GlobalDataManager>.I.m_AreaResetInfo.IsOpen)
                {
                    limit = Singleton<GlobalDataManager>.I.m_AreaResetInfo.info.limit;
                }
                string message = "";

                // An info id of 2 selects the nightmare wording for the description.
                bool isNightmare = Singleton<GlobalDataManager>.I.m_AreaResetInfo.Enable && (Singleton<GlobalDataManager>.I.m_AreaResetInfo.info.id == 2);

                
                if ( Singleton<GlobalDataManager>.I.m_AreaResetInfo.Enable || isNightmare )
                {

                    Message.Common_msg message_id = Common_msg.RESET_DESCRIPTION;
                    if (isNightmare) message_id = Common_msg.RESET_NIGHTMARE_DESCRIPTION;
                    

                    message = string.Format(Singleton<MessageManager>.I.GetMessage(message_id), limit);
		            // Reads the current dialog's font size before the new dialog opens so the
		            // callback can restore it.
		            int fontsize = Singleton<UIManager>.I.CommonUI.CurrentDialog.LabelBody.fontSize;
                    
		            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, (sel) =>
		            {
		                if (sel == Dialog.Result.Yes)
		                {
		                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Common_msg.RESET_CONFIRM), (sel2) =>
		                    {
		                        if (sel2 == Dialog.Result.Yes)
		                        {
		                            RequestAreaReset();
		                        }
		                    }, false);
		                }
                        // Restores the saved size after either answer, once the first dialog is
                        // dismissed.
                        Singleton<UIManager>.I.CommonUI.CurrentDialog.LabelBody.fontSize = fontsize;
		            }, false);

                    // Must follow OpenDialog so it resizes the dialog just opened, enlarging the
                    // body text of the description only.
                    Singleton<UIManager>.I.CommonUI.CurrentDialog.LabelBody.fontSize = 23;
                }
                else
                {
                    // Shown when reset info is not enabled; no request is made.
                    message = Singleton<MessageManager>.I.GetMessage(Common_msg.RESET_INVALID);
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null, false);
                }
			
			}
			break;

		}
	}

    /// <summary>
    /// Sends the reset request with no parameters, under the same input lock and retry or fatal
    /// handling as the registration requests.
    /// </summary>
    void RequestAreaReset()
    {
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		Singleton<NetworkManager>.I.Request<AreaResetModel>(AreaResetModel.URL, (ret)=> {
			switch(ret.Error)
			{
			case App.Network.Error.None:
				{
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.RESET_SUCCESS), (sel) =>
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

					    // スキップ禁止対策
					    Singleton<GlobalDataManager>.I.m_CommonSaveData.read.titleSkipVersionName = string.Empty;
					    // A fresh AreaModel.Param replaces the current area, and the lines below
					    // clear tutorial, spawn and talk records so progress starts over locally.
					    Singleton<GlobalDataManager>.I.m_CurrentArea = new AreaModel.Param();
					    Singleton<GlobalDataManager>.I.m_CommonSaveData.read.tutorial.Clear();
					    Singleton<GlobalDataManager>.I.m_CommonSaveData.read.areaSpawn.Clear();
					    Singleton<GlobalDataManager>.I.m_CommonSaveData.read.locationSpawn.Clear();
					    Singleton<GlobalDataManager>.I.m_CommonSaveData.read.locationSpawnHard.Clear();
					    Singleton<GlobalDataManager>.I.m_CommonSaveData.read.locationTalk.Clear();
					    // Resets to 0 and -1 along with the cleared records, so no earlier quest
					    // difficulty or location carries into the reset game.
					    Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue = 0;
					    Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId = -1;
					    // リセット後は遷移を行う
					    Singleton<SceneManager>.I.ChangeSceneEx(SceneManager.Scene.Register);

					}, false);
				}
				break;

			// Campaign and eligibility refusals only inform the user and unlock input; retrying
			// would not change the result.
			case App.Network.Error.ERR_NEW_GAME_NO_EXIST_CAMPAIGN:				//現在開催中のキャンペーンが存在しない場合。
			case App.Network.Error.ERR_NEW_GAME_PREMISE_AREA_NOT_CLEAR:		//→前提エリアがクリアされていない
			case App.Network.Error.ERR_NEW_GAME_LIMIT_OVER:				//→回数を超えた場合
			case App.Network.Error.ERR_NEW_GAME_REQUIRE_ADVANCED_USER:		//→本登録ユーザーでない場合
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (sel)=> {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					});
				}
				break;

			// Network or server failures offer a retry; declining moves to the fatal out-game
			// scene.
			default:
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel)=> {
						if(sel == Dialog.Result.Yes)
						{
							this.RequestAreaReset();
						}
						else
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
				}
				break;

			}
		}, string.Empty);
	}
}
