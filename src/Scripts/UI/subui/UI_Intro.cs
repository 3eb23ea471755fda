/*
 * Registers this device as a user as soon as the intro opens, stores the returned account and
 * player data globally, then fetches the default weapons and moves to the Area scene. Open calls
 * RequestRegister, which turns on the frontal collider to block input for the whole sequence. The
 * collider is cleared only when the weapon request returns, or when the user declines to retry a
 * failed registration and the Fatal scene is entered. Choosing retry re-sends the whole
 * registration by calling RequestRegister again.
 */
using UnityEngine;

/// <summary>
/// イントロ：夢クエストを終えた端末をユーザー登録し、エリアへ
/// </summary>
public class UI_Intro : UIController {

	#region Setup && Open
	public override void Open(System.Action<bool> onComplete){
		base.Open (onComplete);
		this.RequestRegister ();
	}
	#endregion

	#region Private
	private void RequestRegister()
	{
		UIManager.I.CommonUI.FrontalCollider = true;
		UserRegisterSendParam sendParam = new UserRegisterSendParam ();
		sendParam.d = NetworkNative.getUniqueDeviceId ();
		NetworkManager.I.Request<UserRegisterSendParam, UserRegisterModel> (UserRegisterModel.URL, sendParam, (ret) => {
			// Any error opens a Yes/No dialog. Yes restarts registration with the collider still
			// on, and No clears it and goes to Fatal. The return keeps the success path from
			// running on a failed result.
			if (ret.Error != App.Network.Error.None){
				UIManager.I.CommonUI.OpenDialog (Dialog.Type.YesNo, ret.Error, (sel) => {
					if (sel == Dialog.Result.Yes){
						this.RequestRegister ();
					}
					else{
						UIManager.I.CommonUI.FrontalCollider = false;
						OutGameManager.I.ChangeScene(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}

			GlobalDataManager.I.m_tipsToken = ret.result.ustkn;
			GlobalDataManager.I.m_tipsGroups = ret.result.adventureHint;
			// The account token comes from NetworkManager's temporary token rather than the
			// response, and that value is what gets saved and set as the cookie.
			GlobalDataManager.I.m_Account.token = NetworkManager.I.m_TokenTemp;
			GlobalDataManager.I.m_Account.userHash = ret.result.uh;
			GlobalDataManager.I.m_Account.userIdHash = ret.result.userIdHash;
			// セーブ
			SaveData.SetData<GlobalDataManager.Account>(SaveData.Key.Account, GlobalDataManager.I.m_Account);
			// Account data is written to storage before the cookie and the registered flag are
			// set.
			SaveData.Save();
			Cookie.setCookieToken( GlobalDataManager.I.m_Account.token );
			GlobalDataManager.I.m_AlreadyRegistered = true;

			// ユーザー情報
			GlobalDataManager.I.m_Player.info = ret.result.userInfo;
			GlobalDataManager.I.m_Player.status = ret.result.userStatus;
			GlobalDataManager.I.m_Player.addParameter = ret.result.addParameter;
			GlobalDataManager.I.m_Player.SetStockCards(ret.result.cards);
			GlobalDataManager.I.m_Player.stockWeapons = ret.result.weapons;
			GlobalDataManager.I.m_Player.stockAccessories = ret.result.accessories;
			GlobalDataManager.I.m_Player.stockItems = ret.result.items;
			GlobalDataManager.I.m_Player.SetAdvancedJobItem(ret.result.advancedJobItemInfo);
			GlobalDataManager.I.m_Player.stockFragments = ret.result.fragments;
			GlobalDataManager.I.m_Player.SetDecks(ret.result.decks);
			GlobalDataManager.I.m_Player.RefreshDecks();

			GlobalDataManager.I.isEnableFollowMatch = ret.result.IsEnableFollowMatch;
			GlobalDataManager.I.IsDownloadMovieFromServer = (ret.result.isTutorialStream == 1);
			GlobalDataManager.I.IsDownloadMovieFromServer2 = (ret.result.isTutorialStreamNew == 1);
			// Clear runs first so no keys from an earlier fill remain. Each entry is split on
			// colons; entries with no colon are skipped, and only the first two parts are kept, so
			// "a:b:c" stores a with b.
			GlobalDataManager.I.m_AppArgKeys.Clear();
			if (ret.result.lKeys != null){
				foreach (string t in ret.result.lKeys){
					string[] keyValue = t.Split(':');
					if (keyValue.Length < 2) { continue; }
					GlobalDataManager.I.m_AppArgKeys.Add(keyValue[0], keyValue[1]);
				}
			}
			GlobalDataManager.I.m_FooterData = ret.result.footerData;
			GlobalDataManager.I.SetItemShopBannerData(ret.result.itemShopBannerData);
			GlobalDataManager.I.UpdateTermsOfService(ret.result.tos);

			// デフォルト武器を取得してエリアへ (UI_Title.GotoArea と同じく)
			NetworkManager.I.Request<DefaultWeaponModel>(DefaultWeaponModel.URL, (weaponRet) => {
				// defaultWeapons is assigned from weaponRet.result before the collider is released
				// and the Area scene is entered.
				GlobalDataManager.I.m_Environment.defaultWeapons = weaponRet.result;
				UIManager.I.CommonUI.FrontalCollider = false;
				OutGameManager.I.ChangeScene(OutGameManager.Scene.Area);
			});
		}, string.Empty);
	}
	#endregion
}
