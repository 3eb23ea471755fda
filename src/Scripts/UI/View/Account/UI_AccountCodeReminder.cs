/*
 * Runs a four-page account recovery flow: request a reset code (by typed mail address plus secret
 * question, or by a Google account found on the device), enter the code, set a new password, then
 * show a completion page. The fields mailType, mailAddress, googleAccount and resetCode carry the
 * user's choices from one page to the next, and later requests reuse them. Each step checks its
 * inputs locally and shows an OK dialog on the first problem. Otherwise it blocks the screen with
 * FrontalCollider and calls ResetPassModel with success, failed and fatal callbacks. Open must run
 * first to fill the popup lists, and Close empties them again.
 */
using System; // NOTE: required for System.Action
using System.Collections.Generic; // NOTE: required for List<,>
using System.Linq; // NOTE: required for LinQ

using UnityEngine;


public class UI_AccountCodeReminder : MonoBehaviour
{
	/// <summary>
	/// Only one of the four pages is active at a time; each Open* method sets all four explicitly.
	/// </summary>
	[SerializeField] private GameObject pageRequest = null;
	[SerializeField] private GameObject pageResetCode = null;
	[SerializeField] private GameObject pagePassword = null;
	[SerializeField] private GameObject pageComplete = null;
	/// <summary>
	/// Paired input groups for the two account types; OnValueChangeAccountType shows one and hides
	/// the other.
	/// </summary>
	[SerializeField] private GameObject accountTypeWcat = null;
	[SerializeField] private GameObject accountTypeGoogle = null;
	[SerializeField] private UIPopupList popupListAccountType = null;
	[SerializeField] private UIInput inputMail = null;
	[SerializeField] private UIPopupList popupListSecretQuestion = null;
	[SerializeField] private UIInput inputSecretAnswer = null;
	[SerializeField] private UIPopupList popupListMail = null;
	[SerializeField] private UILabel labelAccountType = null;
	[SerializeField] private UILabel labelMail = null;
	[SerializeField] private UIInput inputResetCode = null;
	[SerializeField] private UIInput inputPassword = null;
	[SerializeField] private UIInput inputConfirm = null;

	/// <summary>
	/// Holds the displayed text of the chosen account type, not an index; IsAccountTypeMail
	/// recovers its position by looking it up in the popup list.
	/// </summary>
	private string mailType = string.Empty;
	/// <summary>
	/// Either the typed address or the chosen Google account name, depending on account type; the
	/// later code-check and password requests reuse it.
	/// </summary>
	private string mailAddress = string.Empty;
	/// <summary>
	/// Stored when the code is checked so SendPassword can send the same code with the new
	/// password.
	/// </summary>
	private string resetCode = string.Empty;
	/// <summary>
	/// Name of the device Google account matching mailAddress, or empty when none matches; it
	/// identifies the account in the Google code-check and password requests.
	/// </summary>
	private string googleAccount = string.Empty;

	private System.Action callbackComplete = null;

	/// <summary>
	/// Fills the lists and resets the request page before the object is activated, so the first
	/// visible frame already shows the request page.
	/// </summary>
	public void Open(Action onComplete)
	{
		mailType = string.Empty;
		mailAddress = string.Empty;
		googleAccount = string.Empty;

		callbackComplete = onComplete;

		OpenSendMail();

		gameObject.SetActive(true);
	}

	public void Close()
	{
		// Deactivates before invoking the callback, so the callback sees this view already hidden.
		gameObject.SetActive(false);
		if (callbackComplete != null)
		{
			callbackComplete();
		}

		// OpenSendMail appends items with Add, so clearing here keeps the lists from growing with
		// duplicates on the next Open.
		popupListAccountType.items.Clear();
		popupListSecretQuestion.items.Clear();
		popupListMail.items.Clear();
	}

	/// <summary>
	/// Item order matters: the mail account type is added first (index 0), and both the
	/// secret-question and mail lists start with a placeholder at index 0. IsAccountTypeMail,
	/// VerifyMailAddress and SendMailWcat depend on these positions.
	/// </summary>
	private void OpenSendMail()
	{
		//=====================================
		// 계정 종류 : 아이디
		//=====================================
		string mailTypeItem = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_REGISTER_SELECT_MAIL);
		popupListAccountType.items.Add(mailTypeItem);

		//=====================================
		// 계정 종류 : 구글이메일
		//=====================================
		string googleTypeItem = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_REGISTER_SELECT_GOOGLE);
		popupListAccountType.items.Add(googleTypeItem);

		popupListAccountType.value = mailTypeItem;
		mailType = popupListAccountType.value;

		string questionPromptItem = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_REGISTER_SQ_Q_INPUT);
		popupListSecretQuestion.items.Add(questionPromptItem);
		popupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_1));
		popupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_2));
		popupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_3));
		popupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_4));
		popupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_5));
		popupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_6));
		popupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_7));
		popupListSecretQuestion.value = questionPromptItem;

		//=====================================
		// 계정 목록
		//=====================================
		NetworkNative.GoogleAccountInfo googleAccounts = NetworkNative.getGoogleAccounts();
		// Accounts with an empty name are dropped, so the mail list holds only usable names after
		// its placeholder.
		var googleAccountNames = googleAccounts.googleAccounts.Where((a) => !string.IsNullOrEmpty(a.name)).Select((a) => a.name);

		string pleaseSelectItem = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_UI_ACCOUNT_REGISTER_PLEASE_SELECT);
		popupListMail.items.Add(pleaseSelectItem);
		popupListMail.items.AddRange(googleAccountNames.ToList());
		popupListMail.value = pleaseSelectItem;

		inputMail.value = string.Empty;
		inputSecretAnswer.value = string.Empty;

		pageRequest.SetActive(true);
		pageResetCode.SetActive(false);
		pagePassword.SetActive(false);
		pageComplete.SetActive(false);
		accountTypeWcat.SetActive(true);
		accountTypeGoogle.SetActive(false);
	}

	/// <summary>
	/// Reacts to a change in the account-type popup. The Count guard skips the call that can come
	/// while the list is empty, for example after Close has cleared it.
	/// </summary>
	public void OnValueChangeAccountType()
	{
		if (popupListAccountType.items.Count > 0)
		{
			mailType = popupListAccountType.value;

			if (IsAccountTypeMail())
			{
				accountTypeWcat.SetActive(true);
				accountTypeGoogle.SetActive(false);
			}
			else
			{
				accountTypeWcat.SetActive(false);
				accountTypeGoogle.SetActive(true);

				// A count of 1 means only the placeholder is present, so no Google account was
				// found on the device.
				if (popupListMail.items.Count <= 1)
				{
					string textDialog = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_WCAT_ACCOUNT_CODE_REMINDER_NOT_FOUND_GOOGLE_ADDRESS);
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, textDialog);
				}
			}
		}
	}

	/// <summary>
	/// True only when mailType is the first list item, the mail type. A value not in the list gives
	/// IndexOf -1 and is treated as Google.
	/// </summary>
	private bool IsAccountTypeMail()
	{
		bool ret = false;

		int index = popupListAccountType.items.IndexOf(mailType);
		if (index == 0)
		{
			ret = true;
		}

		return ret;
	}

	/// <summary>
	/// Index 0 is the placeholder and -1 means not in the list, so only a real account entry
	/// passes.
	/// </summary>
	private bool VerifyMailAddress(string address)
	{
		bool ret = false;

		int index = popupListMail.items.IndexOf(address);
		if (index > 0)
		{
			ret = true;
		}

		return ret;
	}

	public void OnSendMailWcatButton()
	{
		SendMailWcat();
	}

	/// <summary>
	/// Validates in order: account type, address, question, answer. Only the first failure is
	/// reported.
	/// </summary>
	private void SendMailWcat()
	{
		mailAddress = inputMail.value;
		string secretQ = popupListSecretQuestion.value;
		string secretA = inputSecretAnswer.value;
		// This position is sent as the question number: the placeholder is 0, and choosing the
		// third question gives 3.
		int secretQIndex = popupListSecretQuestion.items.IndexOf(secretQ);

		string msg = null;

		if (string.IsNullOrEmpty(mailType))
		{
			msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_REMINDER_SELECTACCOUNT);
		}
		else if (string.IsNullOrEmpty(mailAddress))
		{
			msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_LOGIN_MAIL_INPUT);
		}
		else if (string.IsNullOrEmpty(secretQ) || secretQIndex <= 0)
		{
			msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_WCAT_CHANGE_SECRET_QUESTION_NOT_SELECTED);
		}
		else if (string.IsNullOrEmpty(secretA))
		{
			msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_WCAT_CHANGE_SECRET_QUESTION_NOT_INPUTED_SECRET_ANSWER);
		}

		if (string.IsNullOrEmpty(msg))
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			ResetPassModel.SendResetCodeForWcat(mailAddress, secretQIndex, secretA
				, SendResetCodeSuccess
				, SendResetCodeFailed
				, (response) => { SendResetCodeFatal(response, SendMailWcat); });
		}
		else
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg);
		}
	}

	public void OnSendMailGoogleButton()
	{
		SendMailGoogle();
	}

	/// <summary>
	/// Looks up the device accounts again at send time, so the account's key is taken from a fresh
	/// lookup. When no account matches, name and token stay empty and the VerifyMailAddress check
	/// decides.
	/// </summary>
	private void SendMailGoogle()
	{
		mailAddress = popupListMail.value;
		NetworkNative.GoogleAccount account = NetworkNative.getGoogleAccounts().googleAccounts.Find(i => i.name == mailAddress);
		googleAccount = (account == null) ? string.Empty : account.name;
		string accessToken = (account == null) ? string.Empty : account.key;

		string msg = null;

		if (string.IsNullOrEmpty(mailType))
		{
			msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_REMINDER_SELECTACCOUNT);
		}
		else if (string.IsNullOrEmpty(mailAddress) || !VerifyMailAddress(mailAddress))
		{
			msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_WCAT_ACCOUNT_CODE_REMINDER_MAIL_SELECT);
		}

		if (string.IsNullOrEmpty(msg))
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			ResetPassModel.SendResetCodeForGoogle(mailAddress, googleAccount, accessToken
				, SendResetCodeSuccess
				, SendResetCodeFailed
				, (response) => { SendResetCodeFatal(response, SendMailGoogle); });
		}
		else
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg);
		}
	}

	/// <summary>
	/// The screen stays blocked until the dialog is dismissed; only then does the reset-code page
	/// open.
	/// </summary>
	private void SendResetCodeSuccess(ResetPassModel response)
	{
		string textDialog = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_CODE_REMINDER_SEND_MAIL_SUCCESS);
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, textDialog, (Dialog.Result sel) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			OpenResetCode();
		});
	}

	/// <summary>
	/// Unblocks the screen after the dialog but stays on the current page so the user can correct
	/// the input.
	/// </summary>
	private void SendResetCodeFailed(ResetPassModel response)
	{
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, response.Error, (Dialog.Result sel) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		});
	}

	/// <summary>
	/// Yes runs onRetry with the screen still blocked. No, or a null onRetry, unblocks and leaves
	/// for the Fatal scene.
	/// </summary>
	private void SendResetCodeFatal(ResetPassModel response, System.Action onRetry)
	{
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, response.Error, (Dialog.Result sel) =>
		{
			if (sel == Dialog.Result.Yes && onRetry != null)
				onRetry();
			else
			{
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			}
		});
	}

	/// <summary>
	/// Moves to the reset-code page without sending a request, for a user who already has a code.
	/// It sets mailAddress and, for Google, googleAccount the same way the send methods do, because
	/// the later requests read them.
	/// </summary>
	public void OnSkipMailButton()
	{
		string msg = null;

		if (string.IsNullOrEmpty(mailType))
		{
			msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_REMINDER_SELECTACCOUNT);
		}
		else
		{
			if (IsAccountTypeMail())
			{
				mailAddress = inputMail.value;
				if (string.IsNullOrEmpty(mailAddress))
				{
					msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_LOGIN_MAIL_INPUT);
				}
			}
			else
			{
				mailAddress = popupListMail.value;
				NetworkNative.GoogleAccount account = NetworkNative.getGoogleAccounts().googleAccounts.Find(i => i.name == mailAddress);
				googleAccount = (account == null) ? string.Empty : account.name;
				if (string.IsNullOrEmpty(mailAddress) || !VerifyMailAddress(mailAddress))
				{
					msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_WCAT_ACCOUNT_CODE_REMINDER_MAIL_SELECT);
				}
			}
		}

		if (string.IsNullOrEmpty(msg))
		{
			OpenResetCode();
		}
		else
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg);
		}
	}

	private void OpenResetCode()
	{
		labelAccountType.text = mailType;
		labelMail.text = mailAddress;
		inputResetCode.value = string.Empty;

		pageRequest.SetActive(false);
		pageResetCode.SetActive(true);
		pagePassword.SetActive(false);
		pageComplete.SetActive(false);
	}

	public void OnPasteButton()
	{
		string clip = UniPasteBoard.GetClipBoardString();
		// Accepts the clipboard only when the input's validation leaves it unchanged; any text
		// validation would alter is rejected entirely and the field is cleared.
		if (clip == inputResetCode.Validate(clip))
		{
			inputResetCode.value = clip;
		}
		else
		{
			inputResetCode.value = string.Empty;
		}
	}

	public void OnResetCodeButton()
	{
		SendResetCode();
	}

	/// <summary>
	/// Chooses the mail or Google request from the account type picked earlier. The Google request
	/// identifies the account by googleAccount, the mail request by mailAddress.
	/// </summary>
	private void SendResetCode()
	{
		resetCode = inputResetCode.value;

		string msg = null;

		if (string.IsNullOrEmpty(resetCode))
		{
			msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_WCAT_ACCOUNT_CODE_REMINDER_CODE_EMPTY);
		}

		if (string.IsNullOrEmpty(msg))
		{
			if (IsAccountTypeMail())
			{
				Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
				ResetPassModel.CheckResetCodeForWcat(mailAddress, resetCode
					, CheckResetCodeSuccess
					, CheckResetCodeFailed
					, CheckResetCodeFatal);
			}
			else
			{
				Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
				ResetPassModel.CheckResetCodeForGoogle(googleAccount, resetCode
					, CheckResetCodeSuccess
					, CheckResetCodeFailed
					, CheckResetCodeFatal);
			}
		}
		else
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg);
		}
	}

	private void CheckResetCodeSuccess(ResetPassModel response)
	{
		string textDialog = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_CODE_REMINDER_VERIFY_SUCCESS);
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, textDialog, (Dialog.Result sel) => 
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			OpenPassword();
		});
	}

	private void CheckResetCodeFailed(ResetPassModel response)
	{
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, response.Error, (Dialog.Result sel) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		});
	}

	private void CheckResetCodeFatal(ResetPassModel response)
	{
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, response.Error, (Dialog.Result sel) =>
		{
			if (sel == Dialog.Result.Yes)
			{
				// Retries with the screen still blocked, and SendResetCode reads the code field
				// again.
				SendResetCode();
			}
			else
			{
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			}
		});
	}

	private void OpenPassword()
	{
		inputPassword.value = string.Empty;
		inputConfirm.value = string.Empty;

		pageRequest.SetActive(false);
		pageResetCode.SetActive(false);
		pagePassword.SetActive(true);
		pageComplete.SetActive(false);
	}

	public void OnPasswordButton()
	{
		SendPassword();
	}

	/// <summary>
	/// The mismatch check runs after the empty check and overwrites its message. When both fields
	/// are empty they are equal, so the empty message stays. When only one is empty they differ, so
	/// the mismatch message is shown.
	/// </summary>
	private void SendPassword()
	{
		string password = inputPassword.value;
		string confirm = inputConfirm.value;

		string msg = null;

		if (string.IsNullOrEmpty(password) || string.IsNullOrEmpty(confirm))
		{
			msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_WCAT_ACCOUNT_CODE_REMINDER_PASSWORD_EMPTY);
		}

		if (password != confirm)
		{
			msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_WCAT_ACCOUNT_CODE_REMINDER_PASSWORD_NOT_EQUAL);
		}

		if (string.IsNullOrEmpty(msg))
		{
			if (IsAccountTypeMail())
			{
				Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
				// Sends resetCode as stored by SendResetCode, not the current field value.
				ResetPassModel.SetPasswordForWcat(mailAddress, resetCode, password
					, SetPasswordSuccess
					, SetPasswordFailed
					, SetPasswordFatal);
			}
			else
			{
				Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
				ResetPassModel.SetPasswordForGoogle(googleAccount, resetCode, password
					, SetPasswordSuccess
					, SetPasswordFailed
					, SetPasswordFatal);
			}
		}
		else
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg);
		}
	}

	/// <summary>
	/// Unlike the other success handlers, this one shows no dialog and switches to the completion
	/// page at once.
	/// </summary>
	private void SetPasswordSuccess(ResetPassModel response)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		OpenComplete();
	}

	private void SetPasswordFailed(ResetPassModel response)
	{
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, response.Error, (Dialog.Result sel) => 
		{ 
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		});
	}

	private void SetPasswordFatal(ResetPassModel response)
	{
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, response.Error, (Dialog.Result sel) =>
		{ 
			if (sel == Dialog.Result.Yes)
			{
				SendPassword();
			}
			else
			{ 
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			}
		});
	}

	private void OpenComplete()
	{
		pageRequest.SetActive(false);
		pageResetCode.SetActive(false);
		pagePassword.SetActive(false);
		pageComplete.SetActive(true);

		// Resets the tween before playing so the completion animation starts from its beginning
		// each time the page is shown.
		UITweener tweener = pageComplete.GetComponent<UITweener>();
		tweener.enabled = true;
		tweener.ResetToBeginning();
		tweener.PlayForward();
	}
}
