/*
 * Runs the three-step password reset (request a reset code, check it, set the new password), each
 * step in a Wcat variant keyed by email and a Google variant keyed by account. Each public method
 * fills only the fields its endpoint needs in a new SendParam and passes it to Send, which posts
 * through NetworkManager and routes the reply to one of three callbacks. Nothing is stored between
 * steps, so the caller must carry the email or account and the reset code from one call to the
 * next.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// パスワード再設定
public class ResetPassModel : BaseModel
{
	/// <summary>
	/// Paths are relative; NetworkManager.Post resolves them against APP_HOST.
	/// </summary>
	public static string URL_SEND_CODE_WCAT = "ajax/user/resetpass/sendcode";
	public static string URL_SEND_CODE_GOOGLE = "ajax/user/resetpass/sendcode-google";
	public static string URL_CHECK_CODE_WCAT = "ajax/user/resetpass/checkcode";
	public static string URL_CHECK_CODE_GOOGLE = "ajax/user/resetpass/checkcode-google";
	public static string URL_SET_PASS_WCAT = "ajax/user/resetpass/setpass";
	public static string URL_SET_PASS_GOOGLE = "ajax/user/resetpass/setpass-google";

	/// <summary>
	/// One body type serves all six endpoints; fields a call leaves unset are still serialized as
	/// null or 0, because the JSON options in NetworkManager include fields and do not skip default
	/// values.
	/// </summary>
	public class SendParam
	{
		public string email;
		/// <summary>
		/// Only SendResetCodeForWcat sets this; every other call sends 0.
		/// </summary>
		public int secretQuestionType;
		public string secretQuestionAnswer;
		public string account;
		public string accountKey;
		public string resetCode;
		public string password;
	}

	public static void SendResetCodeForWcat(string email, int secretQuestionType, string secretQuestionAnswer, Action<ResetPassModel> onSuccess, Action<ResetPassModel> onFailed, Action<ResetPassModel> onFatal)
	{
		var p = new SendParam { email = email, secretQuestionType = secretQuestionType, secretQuestionAnswer = secretQuestionAnswer };
		Send(URL_SEND_CODE_WCAT, p, onSuccess, onFailed, onFatal);
	}

	public static void SendResetCodeForGoogle(string email, string account, string accountKey, Action<ResetPassModel> onSuccess, Action<ResetPassModel> onFailed, Action<ResetPassModel> onFatal)
	{
		var p = new SendParam { email = email, account = account, accountKey = accountKey };
		Send(URL_SEND_CODE_GOOGLE, p, onSuccess, onFailed, onFatal);
	}

	public static void CheckResetCodeForWcat(string email, string resetCode, Action<ResetPassModel> onSuccess, Action<ResetPassModel> onFailed, Action<ResetPassModel> onFatal)
	{
		Send(URL_CHECK_CODE_WCAT, new SendParam { email = email, resetCode = resetCode }, onSuccess, onFailed, onFatal);
	}

	public static void CheckResetCodeForGoogle(string account, string resetCode, Action<ResetPassModel> onSuccess, Action<ResetPassModel> onFailed, Action<ResetPassModel> onFatal)
	{
		Send(URL_CHECK_CODE_GOOGLE, new SendParam { account = account, resetCode = resetCode }, onSuccess, onFailed, onFatal);
	}

	public static void SetPasswordForWcat(string email, string resetCode, string password, Action<ResetPassModel> onSuccess, Action<ResetPassModel> onFailed, Action<ResetPassModel> onFatal)
	{
		Send(URL_SET_PASS_WCAT, new SendParam { email = email, resetCode = resetCode, password = password }, onSuccess, onFailed, onFatal);
	}

	public static void SetPasswordForGoogle(string account, string resetCode, string password, Action<ResetPassModel> onSuccess, Action<ResetPassModel> onFailed, Action<ResetPassModel> onFatal)
	{
		Send(URL_SET_PASS_GOOGLE, new SendParam { account = account, resetCode = resetCode, password = password }, onSuccess, onFailed, onFatal);
	}

	// サーバーのエラーは onFailed、通信側のエラー（再試行できるもの）は onFatal
	private static void Send(string url, SendParam param, Action<ResetPassModel> onSuccess, Action<ResetPassModel> onFailed, Action<ResetPassModel> onFatal)
	{
		// NetworkManager has already applied a successful model before this callback runs; a null
		// callback for the chosen branch means the reply is dropped without notice.
		Singleton<NetworkManager>.I.Request<SendParam, ResetPassModel>(url, param, (ret) =>
		{
			if (ret.Error == App.Network.Error.None)
			{
				if (onSuccess != null) onSuccess(ret);
			}
			else if ((int)ret.Error >= (int)App.Network.Error.Unknown)
			{
				// The split depends on the numeric order of Error: every value at or after Unknown
				// counts as fatal, so reordering or adding enum members changes which callback
				// runs.
				if (onFatal != null) onFatal(ret);
			}
			else if (onFailed != null)
			{
				onFailed(ret);
			}
		});
	}
}
