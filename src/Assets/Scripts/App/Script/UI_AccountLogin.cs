/*
 * Drives an account login panel that shows one of several child screens at a time: a menu, an
 * email and password form, a Google form, or a reminder panel. Button clicks reach OnButton, which
 * picks the action by the clicked object's name and builds a send parameter. The request methods
 * check the input, then post it through NetworkManager. On success they copy the reply into
 * GlobalDataManager, save the account, and show a dialog whose OK closes the panel with true
 * through the callback stored by Open. Failures show either an OK dialog or a Yes/No retry dialog.
 */
using UnityEngine;
using System;
using App;
using App.Network;

public class UI_AccountLogin : MonoBehaviour
{
	/// <summary>
	/// Root objects of the sub-screens. ChangeState activates exactly one of them per state, and
	/// the Android Google root is made inactive for every state.
	/// </summary>
	[SerializeField]
	GameObject m_PlaceMenu;
	[SerializeField]
	GameObject m_PlaceWcat;
	[SerializeField]
	GameObject m_PlaceGoogle_Android;
	[SerializeField]
	GameObject m_PlaceGoogle_iOS;
	[SerializeField]
	GameObject m_PlaceReminder;

	[SerializeField]
	UIInput m_InputWcatEmail;
	[SerializeField]
	UIInput m_InputWcatPassword;

	/// <summary>
	/// Holds the selected Android account name. OnButton matches it against the device's Google
	/// accounts to get the account key.
	/// </summary>
	[SerializeField]
	UIPopupList m_PopupListGoogle_AndroidEmail;
	[SerializeField]
	UIInput m_InputGoogle_AndroidPassword;

	[SerializeField]
	UIInput m_InputGoogle_iOSEmail;
	[SerializeField]
	UIInput m_InputGoogle_iOSPassword;

	/// <summary>
	/// Set by Open and invoked at most once by Close, which clears it after the call.
	/// </summary>
	System.Action<bool> m_OnClose;

	/// <summary>画面状態</summary>
	public enum State
	{
		Menu,
		Wcat,
		Google,
		Remind,
	}

	void Awake()
	{
		// Awake runs before any caller can reach Open, so the panel always starts on the menu
		// screen.
		ChangeState(State.Menu);
	}

	void Start()
	{

	}

	/// <summary>
	/// Only stores the callback; the screen state is left as Awake set it.
	/// </summary>
	public void Open(System.Action<bool> onClose)
	{
		// コールバック登録
		m_OnClose = onClose;
	}

	/// <summary>
	/// The back button calls this with the default false, and a completed login passes true.
	/// </summary>
	public void Close(bool isSuccess = false)
	{
		// コールバックが登録されていれば実行
		if (m_OnClose != null)
		{
			m_OnClose(isSuccess);
			// Clearing the field after the call keeps a second Close from firing the callback
			// again before the object is gone.
			m_OnClose = null;
		}

		//自動で消えない
		UnityEngine.Object.Destroy(this.gameObject);
	}
	
	/// <summary>画面状態.<summary>
	void ChangeState(State state)
	{
		// For example, State.Google activates only m_PlaceGoogle_iOS, and State.Remind turns every
		// root off here before the block below turns the reminder on.
		m_PlaceMenu.SetActive(state == State.Menu);
		m_PlaceWcat.SetActive(state == State.Wcat);
		m_PlaceGoogle_Android.SetActive(false);
		m_PlaceGoogle_iOS.SetActive(state == State.Google);
		m_PlaceReminder.SetActive(false);

		if (state == State.Remind)
		{
			m_PlaceReminder.SetActive(state == State.Remind);

			// UI_AccountReminder is tried first and UI_AccountCodeReminder only if that is absent.
			// Either one gets a callback that returns to the menu. If neither is present, the
			// panel shows with no way back wired.
			UI_AccountReminder accountReminder = m_PlaceReminder.GetComponent<UI_AccountReminder>();
			if (accountReminder != null)
			{
				accountReminder.Open(() => ChangeState(State.Menu));
			}
			else
			{
				UI_AccountCodeReminder accountCodeReminder = m_PlaceReminder.GetComponent<UI_AccountCodeReminder>();
				if (accountCodeReminder != null)
				{
					accountCodeReminder.Open(() => ChangeState(State.Menu));
				}
			}
		}
	}

	/// <summary>オンラインレジストに対する認証</summary>
	void RequestRegistAuthWcat(RegistAuthWcatSendParam sendParam)
	{
		// The checks run in order: empty email, email containing a space, then empty password.
		// Each failing check shows an OK dialog and returns before the collider is raised or any
		// request is sent. For example, "a b@x" fails the second check with the invalid-mail
		// message.
		if (string.IsNullOrEmpty(sendParam.email))
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_LOGIN_FAIL_USERNAME));
			return;
		}

		if (sendParam.email.Contains(" "))
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REGISTER_ERR_MAIL_INVALID));
			return;
		}

		if (string.IsNullOrEmpty(sendParam.password))
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_LOGIN_FAIL_PASSWORD));
			return;
		}

		// Blocks screen input while the request is pending. Each dialog path lowers it again on
		// dismissal, except retry, whose repeated call raises it anew.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<RegistAuthWcatSendParam, RegistAuthWcatModel>(
			RegistAuthWcatModel.URL, 
			sendParam,
			ret => {
				switch (ret.Error)
				{
					case Error.None:
					{
						// The stored token comes from NetworkManager.m_TokenTemp rather than from
						// the reply, and the cookie below is set from this same value.
						Singleton<GlobalDataManager>.I.m_tipsToken = ret.result.ustkn;
						Singleton<GlobalDataManager>.I.m_tipsGroups = ret.result.adventureHint;
						Singleton<GlobalDataManager>.I.m_Account.token = Singleton<NetworkManager>.I.m_TokenTemp;
						Singleton<GlobalDataManager>.I.m_Account.userHash = ret.result.uh;
						Singleton<GlobalDataManager>.I.m_Account.userIdHash = ret.result.userIdHash;
						// セーブ
						SaveData.SetData<GlobalDataManager.Account>(SaveData.Key.Account, Singleton<GlobalDataManager>.I.m_Account);
						// SetData stages the account under SaveData.Key.Account, and Save persists
						// it. This happens before the player fields below are filled.
						SaveData.Save();
						Cookie.setCookieToken( Singleton<GlobalDataManager>.I.m_Account.token );

						// プレイヤー情報読み込み
						Singleton<GlobalDataManager>.I.m_Player.info = ret.result.userInfo;
						// プレイヤーステータス情報設定
						Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
						// ユーザー固有の追加パラメータの情報を取る.
						Singleton<GlobalDataManager>.I.m_Player.addParameter = ret.result.addParameter;
						// 所持カードリスト設定
						Singleton<GlobalDataManager>.I.m_Player.SetStockCards(ret.result.cards);
						// 所持武器拡張情報リスト設定
						Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
						// 所持アクセサリ拡張情報リスト設定
						Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
						// 所持アイテムリスト設定
						Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
						// クエスト情報リスト設定
						Singleton<GlobalDataManager>.I.m_Player.SetAdvancedJobItem(ret.result.advancedJobItemInfo);
						// 所持欠片リスト設定
						Singleton<GlobalDataManager>.I.m_Player.stockFragments = ret.result.fragments;
						// クエストデッキリスト設定
						Singleton<GlobalDataManager>.I.m_Player.SetDecks( ret.result.decks );
						//リセットユーザーかどうか
						Singleton<GlobalDataManager>.I.m_IsResetUser = ret.result.IsResetUser;
						// 探索クエスト開放対象かどうか
						Singleton<GlobalDataManager>.I.isExploreOpen = ret.result.isExploreOpen;
						// 探索チュートリアルクリア状態
						Singleton<GlobalDataManager>.I.exploreTutorial = ret.result.exploreTutorial;
						// フォローキャンペーンを実施するか
						Singleton<GlobalDataManager>.I.isEnableFollowMatch = ret.result.IsEnableFollowMatch;
						// 前編チュートリアルの追加設定(チュートリアルムービーのサーバーからのダウンロード)
						Singleton<GlobalDataManager>.I.IsDownloadMovieFromServer = (ret.result.isTutorialStream == 1);
						Singleton<GlobalDataManager>.I.IsDownloadMovieFromServer2 = (ret.result.isTutorialStreamNew == 1);
						// 武器錬成開放対象かどうか
						Singleton<GlobalDataManager>.I.isWeaponCombineOpen = ret.result.isWeaponCombineOpen;
						// 毎日開催クエストにNewマークを付けるかどうか
						if (Singleton<GlobalDataManager>.I.isDailyMissionNew <= 0) { Singleton<GlobalDataManager>.I.isDailyMissionNew = ret.result.isDailyMissionNew; }

						// サーバーUI表示用の独自キーを持つ値
						Singleton<GlobalDataManager>.I.m_AppArgKeys.Clear();
						// The map is cleared first so keys from an earlier login do not linger.
						// Each entry is split on ':'. For example, "a:b" adds key a with value b,
						// "a:b:c" keeps only a and b, and "abc" yields one part and is skipped.
						if (ret.result.lKeys != null)
						{
							foreach (var t in ret.result.lKeys)
							{
								string[] keyValue = t.Split(':');
								if (keyValue.Length < 2) { continue; }
								Singleton<GlobalDataManager>.I.m_AppArgKeys.Add(keyValue[0], keyValue[1]);
							}
						}
						//ユーザーのバナー情報
						Singleton<GlobalDataManager>.I.m_FooterData = ret.result.footerData;
						/* アイテムショップのバナーの内容の設定 */
						Singleton<GlobalDataManager>.I.SetItemShopBannerData(ret.result.itemShopBannerData);
						//ダミーユーザー
						Singleton<GlobalDataManager>.I.dammyOpen = true;
						Singleton<GlobalDataManager>.I.dummyOpen = ret.result.dummyOpen;
						//メンテナンスクリア　追加条件
						Singleton<GlobalDataManager>.I.isMA = ret.result.userInfo.isMA;
						//HCアクション用情報
						Singleton<GlobalDataManager>.I.monsterMultiInfo = ret.result.monsterMultiInfo;
						//利用規約バージョンのセット
						Singleton<GlobalDataManager>.I.UpdateTermsOfService(ret.result.tos);

						SavePlayerCommonSave();

						// Dismissing the success dialog lowers the collider and closes the panel
						// with true, so the caller learns of the login only after the user
						// acknowledges it.
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.OK,
							Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_LOGIN_SUCCESS),
							sel =>
							{
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
								Close(true);
							});

						break;
					}
					// These errors show the server's message with OK only and lower the collider.
					// The panel stays open so the user can correct the input and press OK again.
					case Error.ERR_WCAT_ACCOUNT_NOT_INPUT_EMAIL:
					case Error.ERR_WCAT_ACCOUNT_NOT_INPUT_PASSWORD:
					case Error.ERR_WCAT_ACCOUNT_LOGIN_DIFFERENT_EMAIL_OR_PASSWORD:
					case Error.ERR_REGISTER_INCLUDE_MULTIBYTE_CHARACTER:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, sel =>
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						});
						break;
					// Any other error offers a retry. Yes resends the same sendParam by calling
					// this method again, and No lowers the collider and switches to the Fatal
					// out-game scene.
					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
						{
							if (sel == Dialog.Result.Yes)
							{
								RequestRegistAuthWcat(sendParam);
							}
							else
							{
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						});
						break;
				}
			},
			string.Empty);
	}

	/// <summary>グーグルレジストに対する認証</summary>
	void RequestRegistAuthGoogle(RegistAuthGoolgeSendParam sendParam)
	{
		// An account of "---" is rejected exactly like an empty one, with the username message.
		// There is no space check here, unlike the email path.
		if (string.IsNullOrEmpty(sendParam.account) || sendParam.account == "---")
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_LOGIN_FAIL_USERNAME));
			return;
		}

		if (string.IsNullOrEmpty(sendParam.password))
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_LOGIN_FAIL_PASSWORD));
			return;
		}

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		// The request goes to the Google URL, but the reply is read as RegistAuthWcatModel, so the
		// success branch below reads the same result fields as the email path.
		Singleton<NetworkManager>.I.Request<RegistAuthGoolgeSendParam, RegistAuthWcatModel>(
			RegistAuthGoolgeModel.URL,
			sendParam,
			ret =>
			{
				switch (ret.Error)
				{
					case Error.None:
						{
							// This mirrors the email success path, without the tips token and
							// group fields and without setting the cookie token.
							Singleton<GlobalDataManager>.I.m_Account.token = Singleton<NetworkManager>.I.m_TokenTemp;
							Singleton<GlobalDataManager>.I.m_Account.userHash = ret.result.uh;
							Singleton<GlobalDataManager>.I.m_Account.userIdHash = ret.result.userIdHash;
							// セーブ
							SaveData.SetData<GlobalDataManager.Account>(SaveData.Key.Account, Singleton<GlobalDataManager>.I.m_Account);
							SaveData.Save();

							// プレイヤー情報読み込み
							Singleton<GlobalDataManager>.I.m_Player.info = ret.result.userInfo;
							// プレイヤーステータス情報設定
							Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
							// ユーザー固有の追加パラメータの情報を取る.
							Singleton<GlobalDataManager>.I.m_Player.addParameter = ret.result.addParameter;
							// 所持カードリスト設定
							Singleton<GlobalDataManager>.I.m_Player.SetStockCards(ret.result.cards);
							// 所持武器拡張情報リスト設定
							Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
							// 所持アクセサリ拡張情報リスト設定
							Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
							// 所持アイテムリスト設定
							Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
							// クエスト情報リスト設定
							Singleton<GlobalDataManager>.I.m_Player.SetAdvancedJobItem(ret.result.advancedJobItemInfo);
							// 所持欠片リスト設定
							Singleton<GlobalDataManager>.I.m_Player.stockFragments = ret.result.fragments;
							// クエストデッキリスト設定
							Singleton<GlobalDataManager>.I.m_Player.SetDecks(ret.result.decks);
							//リセットユーザーかどうか
							Singleton<GlobalDataManager>.I.m_IsResetUser = ret.result.IsResetUser;
							// 探索クエスト開放対象かどうか
							Singleton<GlobalDataManager>.I.isExploreOpen = ret.result.isExploreOpen;
							// 探索チュートリアルクリア状態
							Singleton<GlobalDataManager>.I.exploreTutorial = ret.result.exploreTutorial;
							// フォローキャンペーンを実施するか
							Singleton<GlobalDataManager>.I.isEnableFollowMatch = ret.result.IsEnableFollowMatch;
							// 前編チュートリアルの追加設定(チュートリアルムービーのサーバーからのダウンロード)
							Singleton<GlobalDataManager>.I.IsDownloadMovieFromServer = (ret.result.isTutorialStream == 1);
							Singleton<GlobalDataManager>.I.IsDownloadMovieFromServer2 = (ret.result.isTutorialStreamNew == 1);
							// 武器錬成開放対象かどうか
							Singleton<GlobalDataManager>.I.isWeaponCombineOpen = ret.result.isWeaponCombineOpen;
							// 毎日開催クエストにNewマークを付けるかどうか
							if (Singleton<GlobalDataManager>.I.isDailyMissionNew <= 0) { Singleton<GlobalDataManager>.I.isDailyMissionNew = ret.result.isDailyMissionNew; }
							// サーバーUI表示用の独自キーを持つ値
							Singleton<GlobalDataManager>.I.m_AppArgKeys.Clear();
							// The same ':' split as the email path applies, and the map is cleared
							// before it is refilled.
							if (ret.result.lKeys != null)
							{
								foreach (var t in ret.result.lKeys)
								{
									string[] keyValue = t.Split(':');
									if (keyValue.Length < 2) { continue; }
									Singleton<GlobalDataManager>.I.m_AppArgKeys.Add(keyValue[0], keyValue[1]);
								}
							}
						//ユーザーのバナー情報
						Singleton<GlobalDataManager>.I.m_FooterData = ret.result.footerData;
						/* アイテムショップのバナーの内容の設定 */
						Singleton<GlobalDataManager>.I.SetItemShopBannerData(ret.result.itemShopBannerData);
						//ダミーユーザー
						Singleton<GlobalDataManager>.I.dammyOpen = true;
						Singleton<GlobalDataManager>.I.dummyOpen = ret.result.dummyOpen;
						//メンテナンスクリア　追加条件
						Singleton<GlobalDataManager>.I.isMA = ret.result.userInfo.isMA;
						//HCアクション用情報
						Singleton<GlobalDataManager>.I.monsterMultiInfo = ret.result.monsterMultiInfo;
						//利用規約バージョンのセット
						Singleton<GlobalDataManager>.I.UpdateTermsOfService(ret.result.tos);

						SavePlayerCommonSave();

							// As with the email path, closing with true waits until the success
							// dialog is dismissed.
							Singleton<UIManager>.I.CommonUI.OpenDialog(
								Dialog.Type.OK,
								Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_LOGIN_SUCCESS),
								sel =>
								{
									Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
									Close(true);
								});

							break;
						}
					// This is the email path's OK-only error list with three Google-specific
					// errors added. All of them leave the panel open for another attempt.
					case Error.ERR_REGISTER_GOOGLE_VALIDATION_FALSE:
					case Error.ERR_REGISTER_GOOGLE_STATUS_BANNED:
					case Error.ERR_REGISTER_GOOGLE_INVALID_PASSWORD:
					case Error.ERR_WCAT_ACCOUNT_NOT_INPUT_EMAIL:
					case Error.ERR_WCAT_ACCOUNT_NOT_INPUT_PASSWORD:
					case Error.ERR_WCAT_ACCOUNT_LOGIN_DIFFERENT_EMAIL_OR_PASSWORD:
					case Error.ERR_REGISTER_INCLUDE_MULTIBYTE_CHARACTER:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, sel =>
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						});
						break;
					default:
						// Yes resends the unchanged sendParam, including the account key taken
						// from the popup.
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
						{
							if (sel == Dialog.Result.Yes)
							{
								RequestRegistAuthGoogle(sendParam);
							}
							else
							{
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						});
						break;
				}
			}, 
			string.Empty);
	}

	void SavePlayerCommonSave()
	{
	}

	/// <summary>
	/// The action is chosen by the clicked GameObject's name, so renaming a button in the scene
	/// silently disconnects it. Unmatched names fall to the empty default and do nothing.
	/// </summary>
	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button Menu Back":
				{
					// Closes with isSuccess false, so the caller's callback receives false.
					Close();
				}
				break;
			case "Button Menu Wcat":
				{
					ChangeState(State.Wcat);
				}
				break;
			case "Button Menu Google":
				{
					ChangeState(State.Google);
				}
				break;
			case "Button Wcat Back":
				{
					ChangeState(State.Menu);
				}
				break;
			case "Button Menu Remind":
				{
					ChangeState(State.Remind);
				}
				break;
			case "Button Wcat OK":
				{
					// A fresh parameter is built on each press from the current input values and
					// the device id from NetworkNative.
					RegistAuthWcatSendParam sendParam = new RegistAuthWcatSendParam();
					sendParam.email = m_InputWcatEmail.value;
					sendParam.password = m_InputWcatPassword.value;
					sendParam.uniqueId = NetworkNative.getUniqueDeviceId();
					RequestRegistAuthWcat(sendParam);
				}
				break;
			case "Button Google Android Back":
				{
					ChangeState(State.Menu);
				}
				break;
			case "Button Google Android OK":
				{
					RegistAuthGoolgeSendParam sendParam = new RegistAuthGoolgeSendParam();
					// The popup's value is looked up among the device's Google accounts by name.
					// If nothing matches, account and key become empty, and
					// RequestRegistAuthGoogle then rejects the request with the username message.
					NetworkNative.GoogleAccount googleAccount = NetworkNative.getGoogleAccounts().googleAccounts.Find(i => i.name == m_PopupListGoogle_AndroidEmail.value);
					sendParam.account = googleAccount == null ? string.Empty : googleAccount.name;
					sendParam.accountKey = googleAccount == null ? string.Empty : googleAccount.key; 
					sendParam.password = m_InputGoogle_AndroidPassword.value;
					sendParam.uniqueId = NetworkNative.getUniqueDeviceId();
					RequestRegistAuthGoogle(sendParam);
				}
				break;
			case "Button Google iOS Back":
				{
					ChangeState(State.Menu);
				}
				break;
			case "Button Google iOS OK":
				{
					// The iOS form sends the typed email as the account and leaves accountKey
					// unset, unlike the Android path.
					RegistAuthGoolgeSendParam sendParam = new RegistAuthGoolgeSendParam();
					sendParam.account = m_InputGoogle_iOSEmail.value;
					sendParam.password = m_InputGoogle_iOSPassword.value;
					sendParam.uniqueId = NetworkNative.getUniqueDeviceId();
					RequestRegistAuthGoogle(sendParam);
				}
				break;
			default:
				{
				}
				break;
		}
	}
}
