/*
 * Birthday entry dialog: CheckBirthdayCoroutine creates it under the system GUI camera and yields
 * every frame until it closes. The player picks a year and month, RequestUpdateBirthday checks
 * them locally and asks for confirmation, and SendBirthDay posts them, stores the returned player
 * info and closes through m_OnClose with true. Pressing Back, or declining a retry after an error,
 * closes it with false. The static helpers read the registration and community flags from the
 * current player info.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UI_InputBirthday : MonoBehaviour
{
	[SerializeField] private UIInput m_InputComment;
	/// <summary>
	/// Set by CheckBirthdayCoroutine to destroy the dialog and end its wait; it receives true only
	/// after a successful save.
	/// </summary>
	public Action<bool> m_OnClose;
	[SerializeField] private UIPopupList m_PopupYear;
	[SerializeField] private UIPopupList m_PopupMonth;

	private List<string> m_ListStringYear;
	private List<string> m_ListStringMonth;
	[SerializeField] private UILabel m_LabelYear;
	[SerializeField] private UILabel m_LabelMonth;

	private int m_nYear = 0;
	private int m_nMonth = 0;


	[SerializeField] private UI_NumSelector m_YearSelector;
	[SerializeField] private UI_NumSelector m_MonthSelector;
	
	public static bool hasUserRegisterBirthDay()
	{
		// 未登録時にはDBから省かれるため、birthdayの文字列が存在していれば登録済みとする
		return !string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_Player.info.birthday);	
	}

	public static bool IsUserEnableCommunity()
	{
		return Singleton<GlobalDataManager>.I.m_Player.info.communityFlag;
	}

	/// <summary>
	/// Returns only after the dialog's close callback has run, so a caller can yield on it to wait
	/// until the birthday step is finished.
	/// </summary>
	public static IEnumerator CheckBirthdayCoroutine()
	{
		bool isOpening = true;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

		GameObject birthDayObj = Instantiate( Resources.Load( "UI/Prefabs/UI_InputBirthday" ) ) as GameObject;
		birthDayObj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
		birthDayObj.transform.localScale = Vector3.one;
		birthDayObj.transform.localPosition = Vector3.zero;
		UI_InputBirthday purchase = birthDayObj.GetComponent<UI_InputBirthday>() as UI_InputBirthday;
		purchase.Setup();
		purchase.m_OnClose = ( ( bool b ) =>
		                      {
			Destroy( purchase.gameObject );
			isOpening = false;
		} );

		while( isOpening )
		{
			yield return new WaitForEndOfFrame();
		}
	}

	public void Setup()
	{
		// 年・月の選択の範囲（送信前の簡易バリデーションと同じ）
		m_YearSelector.SetRange( 1900, 2050 );
		m_MonthSelector.SetRange( 1, 12 );
	}

	void RequestUpdateBirthday()
	{
		UserRegisterBirthdaySendParam sendParam = new UserRegisterBirthdaySendParam();

		sendParam.year = m_LabelYear.text;
		sendParam.month = m_LabelMonth.text;
		// Only year and month are collected, so the day is always sent as 1.
		sendParam.day = 1.ToString();
		
		// 簡易バリデーションチェック
		// ここで引っかかれば、サーバーへ送信されることなく、ダイアログが開く
		int intVal = 0;
		// Year and month are read from the label texts; for example, "1985" with "13" fails the
		// month check, so only the warning dialog opens and nothing is sent.
		if( string.IsNullOrEmpty( sendParam.year ) == true ||
		   string.IsNullOrEmpty( sendParam.month ) == true ||
		   int.TryParse( sendParam.year, out intVal ) == false || intVal < 0 || intVal < 1900 || intVal > 2050 ||
		   int.TryParse( sendParam.month, out intVal ) == false || intVal < 1 || intVal > 12
		   )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.WARN_BIRTHDAY ), null, false );
		}
		else
		{
			// 確認ダイアログセットアップ
			string msg = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CONFIRM_BIRTHDAY ),
			                           sendParam.year, sendParam.month);
			
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, msg, (Dialog.Result sel) =>
			                                           {
				if( sel == Dialog.Result.Yes )
				{
					SendBirthDay( sendParam );
				}
			}, false );
		}
	}

	void SendBirthDay( UserRegisterBirthdaySendParam sendParam )
	{
		// Raised while the request is pending and lowered again once the player answers the result
		// dialog.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		Singleton<NetworkManager>.I.Request( UserBirthdayModel.URL, sendParam, delegate( UserBirthdayModel ret )
		                                     {
			App.Network.Error err = ret.Error;
			switch( err )
			{
			case App.Network.Error.NOT_ERROR:
				{
					// The player info returned by the server replaces the cached copy.
					Singleton<GlobalDataManager>.I.m_Player.info = ret.result;
					string msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.REGISTER_BIRTHDAY );
					
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, msg, delegate( Dialog.Result sel )
					                                           {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						if( m_OnClose != null )
						{
							m_OnClose( true );
							// Cleared after it fires so the close callback runs only once.
							m_OnClose = null;
						}
					}, false );
				}
				break;
				
			default:
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, delegate( Dialog.Result sel )
					                                           {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						if( sel == Dialog.Result.Yes )
						{
							// Yes resends the same parameters; any other answer closes the dialog
							// as not registered.
							SendBirthDay( sendParam );
						} else {
							m_OnClose( false );
						}
					} );
				}
				break;
			}
		}, string.Empty );
	}

	void OnButton( GameObject buttonObj )
	{
		string name = buttonObj.name;

		// Buttons are told apart by GameObject name, so renaming them in the prefab stops this
		// switch from matching.
		switch( name ) {
		case "Button OK":
			// サーバーに送信
			RequestUpdateBirthday();
			break;
		case "Button Back":
			if( m_OnClose != null )
			{
				m_OnClose( false );
				m_OnClose = null;
			}
			break;
		}
	}
}
