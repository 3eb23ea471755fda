/*
 * A parental password prompt with three pages: register, authenticate and unregister. The static
 * InputParentalPassword builds the prefab under a common UI layer, opens the auth page and wraps
 * the caller's callback. Button presses are dispatched by object name; each builds a send
 * parameter from its input fields and then either sends a network request (set or reset) or closes
 * straight away (auth). Close runs m_OnClose at most once, clears it and destroys the object.
 * Database error codes show an OK dialog and keep the prompt open. Other errors offer a retry, and
 * declining moves to the fatal scene.
 */
using System;

using UnityEngine;

public class UI_ParentalLock : MonoBehaviour
{
	/// <summary>
	/// Selects which single page Open shows.
	/// </summary>
	public enum Type
	{
		Register   = 0,
		Auth       = 1,
		Unregister = 2,
	}

	//============================================================================
	// member
	//============================================================================

	[SerializeField] private GameObject m_PageRegister;
	[SerializeField] private GameObject m_PageAuth;
	[SerializeField] private GameObject m_PageUnregister;
	
	[SerializeField] private UIInput m_InputPasswordRegister;
	[SerializeField] private UIInput m_InputPasswordConfirmRegister;
	[SerializeField] private UIInput m_InputPasswordAuth;
	[SerializeField] private UIInput m_InputPasswordUnregister;

	/// <summary>
	/// Called by Close with the success flag and the password; cleared after the first call.
	/// </summary>
	public System.Action<bool, string> m_OnClose = null;
	
	//============================================================================
	// function static
	//============================================================================

	public static void InputParentalPassword(Action<bool, string> onComplete)
	{
		GameObject gameObject = Instantiate(Resources.Load("UI/Prefabs/UI_ParentalLock")) as GameObject;
		// Parented under layer slot 5, then scale and position are reset so the prompt sits at
		// that layer's origin at unit scale.
		gameObject.transform.parent        = Singleton<UIManager>.I.CommonUI.m_ObjectLayer[ 5 ].transform;
		gameObject.transform.localScale    = Vector3.one;
		gameObject.transform.localPosition = Vector3.zero;
		UI_ParentalLock parentalLock = gameObject.GetComponent<UI_ParentalLock>();
		
		parentalLock.Open(Type.Auth);
		
		// On failure the wrapper passes null as the password, so the string.Empty from the Back
		// button never reaches onComplete.
		parentalLock.m_OnClose = (bool success, string password) => {
			if (success)
			{
				onComplete(success, password);
			}else{
				onComplete(false, null);
			}
		};
		
	}
	
	//============================================================================
	// function
	//============================================================================
	
	public void Open(Type type)
	{
		// Each page is compared against the same type, so only the matching page is active.
		m_PageRegister.gameObject.SetActive( type == Type.Register );
		m_PageAuth.gameObject.SetActive( type == Type.Auth );
		m_PageUnregister.gameObject.SetActive( type == Type.Unregister );
	}
	
	public void Close(bool success, string password)
	{
		if(m_OnClose != null)
		{
			m_OnClose( success, password );
			// Clearing after the call means a second Close destroys the object again but does not
			// re-fire the callback.
			m_OnClose = null;
		}
		
		Destroy( gameObject );
	}
	
	private void RequestSetPassword(UserSetPasswordSendParam sendParam)
	{
		// 通信開始
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		// The front collider is set before the request. The success and database-error branches
		// turn it off; the retry branch leaves it on while the YesNo dialog is up.
		Singleton<NetworkManager>.I.Request<UserSetPasswordSendParam, UserSetPasswordModel>(UserSetPasswordModel.URL, sendParam, ret => {
			switch (ret.Error)
			{
				case App.Network.Error.None:
					// パスワード設定に成功
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					// Close runs only after the user dismisses the OK dialog, and it returns the
					// password that was sent.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.FAMILY_SECURITY_SETTING_ON ), c => {
						Close(true, sendParam.password);
					}, false);
					break;
				// Any of these three database codes shows the error and leaves the prompt open for
				// another attempt.
				case App.Network.Error.ERR_USER_SETPASSWORD_DB_ERROR:
				case App.Network.Error.ERR_USER_CHECKPASSWORD_DB_ERROR:
				case App.Network.Error.ERR_USER_RESETPARENTPASS_DB_ERROR:
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
					break;
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel => {
						if (sel == Dialog.Result.Yes)
						{
							// Yes resends the same parameter by calling this method again.
							RequestSetPassword(sendParam);
						}
						else
						{
							// 通信エラー
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
			}
		});
	}
	
	private void RequestCheckPassword(UserCheckPasswordSendParam sendParam)
	{
		// No request is made here: the entered text is handed to the close callback as a success.
		Close(true, sendParam.password);
	}
	
	private void RequestResetParentPass(UserResetParentPassSendParam sendParam)
	{
		// Follows the same result handling as RequestSetPassword, but shows the setting-off
		// message on success.
		Singleton<NetworkManager>.I.Request<UserResetParentPassSendParam, UserResetParentPassModel>(UserResetParentPassModel.URL, sendParam, ret => {
			switch (ret.Error)
			{
				case App.Network.Error.None:
					// パスワード設定解除に成功
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.FAMILY_SECURITY_SETTING_OFF ), c => {
						Close(true, sendParam.password);
					}, false);
					break;
				case App.Network.Error.ERR_USER_SETPASSWORD_DB_ERROR:
				case App.Network.Error.ERR_USER_CHECKPASSWORD_DB_ERROR:
				case App.Network.Error.ERR_USER_RESETPARENTPASS_DB_ERROR:
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
					break;
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel => {
						if (sel == Dialog.Result.Yes)
						{
							RequestResetParentPass(sendParam);
						}
						else
						{
							// 通信エラー
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
			}
		});
	}
	
	//============================================================================
	// event
	//============================================================================
	
	private void OnButton(GameObject buttonObj)
	{
		// Matches on the pressed object's name, so these strings must match the prefab's button
		// names; unknown names do nothing.
		switch( buttonObj.name )
		{
			case "Button Back":
				Close(false, string.Empty);
				break;
			case "Button OK Register":
				UserSetPasswordSendParam sendParamSetPassword = new UserSetPasswordSendParam();
				sendParamSetPassword.password = m_InputPasswordRegister.value;
				// Both the password and its confirmation are sent; they are not compared here.
				sendParamSetPassword.confirmPassword = m_InputPasswordConfirmRegister.value;
				RequestSetPassword(sendParamSetPassword);
				break;
			case "Button OK Auth":
				UserCheckPasswordSendParam sendParamCheckPassword = new UserCheckPasswordSendParam();
				sendParamCheckPassword.password = m_InputPasswordAuth.value;
				RequestCheckPassword(sendParamCheckPassword);
				break;
			case "Button OK Unregister":
				UserResetParentPassSendParam sendParamResetPassword = new UserResetParentPassSendParam();
				sendParamResetPassword.password = m_InputPasswordUnregister.value;
				RequestResetParentPass(sendParamResetPassword);
				break;
			default:
				break;
		}
	}
	
}
