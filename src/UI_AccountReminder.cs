/*
 * Collects account-recovery details from a form and hands them to the device's mail app as a
 * prefilled mailto link. Open fills both dropdowns from the message table, clears the cached field
 * values and stores the completion callback. The OK button runs SendMail, which checks the fields
 * in order and closes the window through Close only when every check passes; the back button
 * closes it directly. Close fires the stored callback and empties both dropdown item lists, so
 * each Open must be paired with a Close.
 */
using UnityEngine;
using System;
using Message;

public class UI_AccountReminder : MonoBehaviour {

	[SerializeField]
	UIPopupList mPopupListAccountType;
	[SerializeField]
	UIInput mInputMail;
	[SerializeField]
	UIPopupList mPopupListSecretQuestion;
	[SerializeField]
	UIInput mInputSecretAnswer;
	[SerializeField]
	UIInput mInputCharacterName;
	[SerializeField]
	UIInput mInputTownRank;
	
	// 必ず必要になる情報
	private string mMailAddress = string.Empty;
	private string mNickName = string.Empty;
	private string mTownRank = string.Empty;
	
	// 入力任意
	private string mMailType = string.Empty;
	private string mSecretAnswer = string.Empty;
	
	/// <summary>
	/// Set by Open and fired by Close, including when the user backs out without sending anything.
	/// </summary>
	private System.Action callbackComplete = null;
	
	/// <summary>
	/// セットアップ
	/// </summary>
	public void Open( System.Action onComplete )
	{
		// ドロップダウンメニュー作成
		mPopupListAccountType.items.Add( Singleton<MessageManager>.I.GetMessage( Common_msg.ACCOUNT_REGISTER_SELECT_MAIL ) );
		mPopupListAccountType.items.Add( Singleton<MessageManager>.I.GetMessage( Common_msg.ACCOUNT_REGISTER_SELECT_GOOGLE ) );
		
		mPopupListSecretQuestion.items.Add( Singleton<MessageManager>.I.GetMessage( Common_msg.SECRET_Q_1 ) );
		mPopupListSecretQuestion.items.Add( Singleton<MessageManager>.I.GetMessage( Common_msg.SECRET_Q_2 ) );
		mPopupListSecretQuestion.items.Add( Singleton<MessageManager>.I.GetMessage( Common_msg.SECRET_Q_3 ) );
		mPopupListSecretQuestion.items.Add( Singleton<MessageManager>.I.GetMessage( Common_msg.SECRET_Q_4 ) );
		mPopupListSecretQuestion.items.Add( Singleton<MessageManager>.I.GetMessage( Common_msg.SECRET_Q_5 ) );
		mPopupListSecretQuestion.items.Add( Singleton<MessageManager>.I.GetMessage( Common_msg.SECRET_Q_6 ) );
		mPopupListSecretQuestion.items.Add( Singleton<MessageManager>.I.GetMessage( Common_msg.SECRET_Q_7 ) );
		
		// Only the answer input is reset here; the mail, name and rank inputs keep whatever was
		// typed during an earlier opening.
		mInputSecretAnswer.value = string.Empty;
		
		// パラメータ初期化
		this.mMailAddress = string.Empty;
		this.mNickName = string.Empty;
		this.mTownRank = string.Empty;
		this.mMailType = string.Empty;
		this.mSecretAnswer = string.Empty;
		
		this.callbackComplete = onComplete;
		
		this.gameObject.SetActive( true );
	}
	
	/// <summary>
	/// 破棄.
	/// </summary>
	public void Close()
	{
		this.gameObject.SetActive(false);
		if( callbackComplete != null )
		{
			callbackComplete();
		}
		// Open appends to these lists on every call, so clearing them here keeps a reopened window
		// from showing each entry twice.
		mPopupListAccountType.items.Clear();
		mPopupListSecretQuestion.items.Clear();
	}

	/// <summary>
	/// UI_AccountReminderプレハブ上のボタン処理
	/// </summary>
	void OnButton( GameObject buttonObj )
	{
		switch( buttonObj.name )
		{
		case "Button Reminder Back":
			Close();
			break;

		case "Button Reminder OK":
			// Close runs only if SendMail reaches its end; a failed check returns without invoking
			// this lambda, so the form stays open for correction.
			SendMail(() => {
				Close();
			});
			break;
		}
	}

	/// <summary>
	/// メールをあらかじめ決められたフォーマットに置き換えて送付する
	/// </summary>
	public void SendMail( System.Action onComplete )
	{
		string strSendMailAddress = Singleton<MessageManager>.I.GetMessage( Common_msg.SYS_SUPPORT_LOGIN );
		// メール件名
		string strMailSubject = MyEscapeURL( Singleton<MessageManager>.I.GetMessage( Common_msg.ACCOUNT_REMINDER_MAIL_SUBJECT ) );
		// 機器の識別用
        string strDefaultUserAgent = NetworkNative.getDefaultUserAgent();
		// アプリのビルド番号
        string strVersionName = NetworkNative.getNativeVersionName();
		
		// The account type sent is the dropdown's displayed text, not an index, so the mail
		// carries the localized label.
		mMailType = mPopupListAccountType.value;
		
		// アカウントの種類
		if( String.IsNullOrEmpty( mMailType ) )
		{
			// Checks stop at the first empty field: each shows one OK dialog and returns, so later
			// fields are not read and onComplete is not called.
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Common_msg.ACCOUNT_REMINDER_SELECTACCOUNT ), null );
			return;
		}
		
		// メールアドレス
		mMailAddress = mInputMail.value;
		if( string.IsNullOrEmpty( mMailAddress ) )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Common_msg.ACCOUNT_LOGIN_MAIL_INPUT ), null );
			return;
		}

		// 乗っ取り対策の為の回答
		mSecretAnswer = mInputSecretAnswer.value;
		if( string.IsNullOrEmpty( mSecretAnswer ) )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Common_msg.ERR_WCAT_CHANGE_SECRET_QUESTION_NOT_INPUTED_SECRET_ANSWER ), null );
			return;
		}
		
		// キャラクター名
		mNickName = mInputCharacterName.value;
		if( string.IsNullOrEmpty( mNickName ) )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Common_msg.ACCOUNT_REMINDER_INPUTNAME ), null );
			return;
		}
		
		// 配下人数
		mTownRank = mInputTownRank.value;
		if( string.IsNullOrEmpty( mTownRank ) )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Common_msg.ACCOUNT_REMINDER_RANK ), null );
			return;
		}
	
		// 送信ボタンを押したらメール起動
		string sbMailContent = string.Format( Singleton<MessageManager>.I.GetMessage( Common_msg.ACCOUNT_REMINDER_MAIL_BODY ), mNickName, mTownRank, mMailType, mMailAddress, mSecretAnswer, strDefaultUserAgent, strVersionName );
		
		// The body template is filled positionally, with {0} name, {1} town rank, {2} account
		// type, {3} mail address, {4} secret answer, {5} user agent and {6} version name, and is
		// then escaped as a whole.
		string strMailBody = MyEscapeURL( sbMailContent );
		// Subject and body are escaped, but the recipient address from the message table is
		// inserted as it is.
		string strMailUrl = "mailto:" + strSendMailAddress + "?subject=" + strMailSubject + "&body=" + strMailBody;
		Native.OpenURL( strMailUrl );
		onComplete();
	}
	
	/// <summary>
	/// 渡されたURLを置き換えて返す
	/// 空白文字だけなぜか%20ではなく+に変換されるので、ここで手動で置換する
	/// </summary>
	private string MyEscapeURL( string url )
	{
		// Example: "a b" escapes to "a+b" and leaves here as "a%20b".
		return WWW.EscapeURL( url ).Replace( "+", "%20" );
	}
}
