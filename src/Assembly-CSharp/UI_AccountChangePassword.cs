/*
 * Collects the current, new and confirmation passwords, checks them locally and sends a
 * change-password request for the account type given to Open. OnButton starts the request or
 * closes the view. The response handler shows the server's field errors in an OK dialog, offers a
 * retry or a move to the fatal scene for other errors, and on success closes after a confirmation
 * dialog. Close runs the completion callback whether or not the change went through.
 */
using UnityEngine;

public class UI_AccountChangePassword : MonoBehaviour
{
	[SerializeField] private UIInput inputOldPassword;

	[SerializeField] private UIInput inputNewPassword;

	[SerializeField] private UIInput inputConfirmPassword;

	private UI_AccountRegister.AccountType accountType;

	/// <summary>
	/// Run by every Close, so the caller is told about success and cancellation alike.
	/// </summary>
	private System.Action callbackComplete;

	public void Open(UI_AccountRegister.AccountType type, System.Action onComplete)
	{
		// Clears all three fields so no text from an earlier use remains.
		inputOldPassword.value = string.Empty;
		inputNewPassword.value = string.Empty;
		inputConfirmPassword.value = string.Empty;
		accountType = type;
		callbackComplete = onComplete;
		base.gameObject.SetActive(true);
	}

	public void Close()
	{
		base.gameObject.SetActive(false);
		if (callbackComplete != null)
		{
			callbackComplete();
		}
	}

	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "ButtonChenge":
			RequestChangePassword(inputOldPassword.value, inputNewPassword.value, inputConfirmPassword.value);
			break;
		case "ButtonClose":
			Close();
			break;
		}
	}

	private void RequestChangePassword(string oldPassword, string newPassword, string confirmPassword)
	{
		// Both the current and the new password must be at least 6 characters: "abcde" (5) is
		// rejected and "abcdef" passes.
		if (string.IsNullOrEmpty(oldPassword) || oldPassword.Length < 6 || string.IsNullOrEmpty(newPassword) || newPassword.Length < 6)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REGISTER_ERR_PASSWORD_SHORTAGE), null, false);
			return;
		}
		// The confirmation must match the new password exactly; string.Equals compares ordinally.
		if (string.IsNullOrEmpty(confirmPassword) || !confirmPassword.Equals(newPassword))
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REGISTER_ERR_PASSWORD_MISMATCH), null, false);
			return;
		}
		RegisterChangePasswordModel.RequestChangePassword requestChangePassword = null;
		// Wcat accounts get the Wcat request; every other account type falls back to the Google
		// request.
		if (accountType == UI_AccountRegister.AccountType.Wcat)
		{
			requestChangePassword = new RegisterChangePasswordModel.RequestWcatChangePassword();
		}
		else
		{
			requestChangePassword = new RegisterChangePasswordModel.RequestGoogleChangePassword();
		}
		requestChangePassword.currentPassword = oldPassword;
		requestChangePassword.newPassword = newPassword;
		requestChangePassword.newPasswordConfirm = confirmPassword;
		// Raised before sending and lowered first in the response handler, whatever the outcome.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request(requestChangePassword.GetUrl(), requestChangePassword, delegate(RegisterChangePasswordModel ret)
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			switch (ret.Error)
			{
			default:
				// Unlisted errors ask Yes/No: Yes resends the same three values captured by this
				// call, and No moves to the fatal out-game scene.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel)
				{
					if (sel == Dialog.Result.Yes)
					{
						RequestChangePassword(oldPassword, newPassword, confirmPassword);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				break;
			case App.Network.Error.ERR_WCAT_CHANGE_PASSWORD_NON_NEW_PASSWORD:
			case App.Network.Error.ERR_WCAT_CHANGE_PASSWORD_NON_NEW_PASSWORD_CONFIRM:
			case App.Network.Error.ERR_WCAT_CHANGE_PASSWORD_TOO_SHORT:
			case App.Network.Error.ERR_WCAT_CHANGE_PASSWORD_DIFFERENT_NEW_PASSWORD_CONFIRM:
			case App.Network.Error.ERR_WCAT_CHANGE_PASSWORD_EQUAL_CURRENT_PASSWORD:
			case App.Network.Error.ERR_WCAT_CHANGE_PASSWORD_DIFFERENT_PASSWORD:
			case App.Network.Error.ERR_WCAT_CHANGE_PASSWORD_NON_CURRENT_PASSWORD:
				// Input errors reported by the server only show their message, and the view stays
				// open for correction.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				break;
			case App.Network.Error.NONE:
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REGISTER_COMPLETE_PASSWORD), delegate
				{
					Close();
				}, false);
				break;
			}
		}, string.Empty);
	}
}
