/*
 * Runs the user-name entry screen. Awake fills the input with a random default name, and the terms
 * checkbox starts unchecked. OnButton routes taps by object name. OK trims the name and checks its
 * length and the terms flag in CheckInputName. It then sends an escaped update request. On success
 * the player data is replaced and Close fires m_OnClose once. Server errors show a dialog. Unknown
 * errors also offer a retry, or a switch to the Fatal scene.
 */
using UnityEngine;

public class UI_InputUserName : MonoBehaviour
{
	[SerializeField]
	UIInput			m_InputName;

	[SerializeField]
	UISprite		m_CheckOffSprite;
	[SerializeField]
	UISprite		m_CheckOnSprite;

	[SerializeField]
	UIButton		m_Button;

	[SerializeField]
	UISprite		m_ButtonBaseSprite;
	[SerializeField]
	UISprite		m_ButtonLabelSprite;

	bool			m_isTerms;

	public System.Action m_OnClose;

	void Awake()
	{
		// Random.Range with int arguments excludes its maximum, so the +1 makes the last key
		// possible. Every integer between the two keys, inclusive, is cast to a message key.
		Message.Common_msg key = (Message.Common_msg)Random.Range( (int)Message.Common_msg.SYS_NAME_DEFAULT_0, (int)Message.Common_msg.SYS_NAME_DEFAULT_38 + 1 );
		m_InputName.value = Singleton<MessageManager>.I.GetMessage(key);

		// m_isTerms starts false, so the checkbox shows "off" and the OK button shows its disabled
		// sprites until the toggle is tapped.
		UpdateTerms();
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close()
	{
		// Clearing the callback after invoking it means it fires at most once per assignment;
		// later Close calls do nothing.
		if ( m_OnClose != null ) {
			m_OnClose.Invoke();
			m_OnClose = null;
		}
	}

	/// <summary>
	/// 名前が入力可能かどうかをチェックする
	/// </summary>
	void CheckInputName( string input, System.Action onSuccess )
	{
		// The check runs on trimmed input, so whitespace-only input counts as empty. For example,
		// a 6-character name passes, while an 11-character name shows the warning and onSuccess is
		// never called.
		if ( input.Length <= 0 || input.Length > 10 ) {
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NAME_WARNING_OVER), null, false );
			return;
		}
		// The OK button only looks disabled when terms are unchecked; it still raises events, so
		// agreement is enforced here.
		if ( m_isTerms == false ) {
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NAME_WARNING_TERMS), null, false );
			return;
		}

		onSuccess();
	}

	/// <summary>
	/// ユーザー名更新リクエストを行う
	/// </summary>
	void RequestUserUpdateName( UserUpdateNameSendParam sendParam, System.Action onComplete )
	{
		// Set true for the whole request and reset first thing in the response callback, before
		// any branch opens a dialog.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		// 通信
		Singleton<NetworkManager>.I.Request<UserUpdateNameSendParam, UserUpdateNameModel>( UserUpdateNameModel.URL, sendParam, ( UserUpdateNameModel ret ) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

			// 成功判定
			switch ( ret.Error ) {
				//
				// 成功
				//
			case App.Network.Error.None:
				// 利用規約のバージョンを更新する必要があれば更新する
				UpdateTosVersionModel.RequestIfNeed( () => {
					// --------------------------------------
					// 保持データの更新
					// --------------------------------------
					Singleton<GlobalDataManager>.I.m_Player.info = ret.result.userInfo;
					Singleton<GlobalDataManager>.I.m_Player.SetStockCards( ret.result.cards );
					Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
					Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
					Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
					Singleton<GlobalDataManager>.I.m_Player.SetAdvancedJobItem( ret.result.advancedJobItemInfo );

					// RefreshDecks runs after SetDecks, so it works on the decks just received
					// together with the stocks stored above.
					Singleton<GlobalDataManager>.I.m_Player.SetDecks( ret.result.decks );
					Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

					// OutGameManager may not exist in the current scene, in which case the menu
					// refresh is skipped.
					if ( Singleton<OutGameManager>.IsValid() ) {
						Singleton<OutGameManager>.I.Menu.RefreshTopMenu();	// 引退チケット更新
					}

					// 引退してきた場合はPush登録
					NetworkNative.createRegistrationId();

					// onComplete runs only once the terms-version step calls back, so the screen
					// closes only after player data is stored.
					onComplete();
				} );
				break;

				//
				// 不正ワードが含まれている
				//
			case App.Network.Error.ERR_WCAT_INVALID_WORD:
				//
				// 引退した
				//
			case App.Network.Error.ERR_USER_CHANGE_NAME:
				// Both known errors fall through to this OK dialog, which shows the error's
				// message. The screen stays open so another name can be entered.
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error, null );
				break;

				//
				// 未知のエラー
				//
			default:
				// Yes resends the same sendParam through a recursive call, and this repeats as
				// long as the user keeps choosing Yes. No leaves for the Fatal scene.
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, ( Dialog.Result sel ) =>
				{
					if ( sel == Dialog.Result.Yes ) {
						RequestUserUpdateName( sendParam, onComplete );
					}
					else {
						SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
					}
				} );
				break;
			}
		}, string.Empty );
	}

	/// <summary>
	/// 規約表示をアップデートする
	/// </summary>
	void UpdateTerms()
	{
		m_CheckOffSprite.gameObject.SetActive( m_isTerms == false );
		m_CheckOnSprite.gameObject.SetActive( m_isTerms == true );

		m_ButtonBaseSprite.spriteName = ( m_isTerms == false )? "btn_common2_disable": "btn_common_yes";
		m_ButtonLabelSprite.spriteName = ( m_isTerms == false )? "txt_ok_disable": "txt_ok";
	}

	/// <summary>
	/// ボタンイベント
	/// </summary>
	void OnButton( GameObject buttonObj )
	{
		string name = buttonObj.name;

		if ( null == name ) {
			return;
		}

		switch ( name ) {
			//
			// 決定を押した時
			//
			case "Button OK":
				{
					// 入力された名前
					string input = m_InputName.value.Trim();

					// The request body is built only inside the success callback, so failed
					// validation sends nothing.
					CheckInputName( input, () =>
					{
						// 送信パラメータをセット
						UserUpdateNameSendParam param = new UserUpdateNameSendParam();
						// Special characters are removed and then the string is JSON-escaped. The
						// length check above used the unescaped trimmed text.
						param.name	= JsonEscape.escape( JsonEscape.removeSpecialChars( input ));

						// リクエスト
						RequestUserUpdateName( param, () =>
						{
							Close();
						} );
					} );
				}
				break;

			//
			// 利用規約チェックボックスを押した時
			//
			case "Toggle Agreement":
				// Flips the flag, then redraws the checkbox and button sprites to match it.
				m_isTerms = ( m_isTerms == false );
				UpdateTerms();
				break;

			//
			// 利用規約を押した時
			//
			case "Label Agreement":
				// Opens the agreement page through the notification manager, without changing
				// m_isTerms.
				Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_Agreement_Play, null);
				break;
		}
	}
}
