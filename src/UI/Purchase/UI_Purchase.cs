/*
 * Runs the crystal purchase screen: it gates entry, loads the product list, checks a chosen
 * product with the server and hands the sale to native store code. Start turns away tutorial
 * players and players without a registered birthday, and it clears deferred purchases. It then
 * either resumes or refuses a pending native purchase before requesting the list. A selection
 * passes through an optional confirm dialog, a parental password when one is set and a server
 * purchase check before RequestPurchase starts the native flow. The result arrives later in
 * OnBuyItem through the subscription made in Awake, which credits crystals and closes with the
 * outcome.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Galtavex;

public partial class UI_Purchase : MonoBehaviour
{
    public const string currentUrl = "tw.telbetix.wcp/purchase";

    [SerializeField]
	private UISprite					m_SpriteNews;
	[SerializeField]
	private UILabel						m_LabelNewsTitle;
	[SerializeField]
	private UIPanel						m_PanelItemList;
	[SerializeField]
	private UILabel						m_LabelConfirm;
	[SerializeField]
	private UILabel						m_LabelScrollCollider;
	[SerializeField]
	private UISprite					m_SpriteBG;

	/// <summary>
	/// Receives m_Purchased when the screen closes; Close clears it after one call.
	/// </summary>
	public Action<bool>					m_OnClose;

	private List<UI_PurchaseListItemBase> itemList = new List<UI_PurchaseListItemBase>();
	private const float					HEADER_SIZE = 103;
	private const float					NEWS_WINDOW_SIZE = 120;

	private UserPurchaseItemListModel.Param m_UserPurchaseItemList;
	private bool						m_Purchased;
	/// <summary>
	/// Set by the period and purchase-limit errors during the check so that OnSelectItem reloads
	/// the list instead of closing; reset at the start of every selection.
	/// </summary>
	private bool						m_requestRefreshItems;

	/// <summary>
	/// Returns null rather than an empty string when the account has no hash, so the native
	/// purchase call gets null in that case.
	/// </summary>
	private string m_UserIdHash 
	{
		get 
		{
			if (Singleton<GlobalDataManager>.I.m_Account.userIdHash != null && Singleton<GlobalDataManager>.I.m_Account.userIdHash.Length > 0) {
				return Singleton<GlobalDataManager>.I.m_Account.userIdHash;
			}
			return null;
		}
	}

	private bool IsNativePurchace {
		get {
			return true;
		}
	}

	void Awake()
	{
		// Awake and OnDestroy are paired: the purchase callback is subscribed only while this
		// screen exists, and the promo handler cleared here is set back to PurchaseUtil's handler
		// on destroy.
		Singleton<ShopReceiver>.I.m_OnBuyItem += OnBuyItem;
		Singleton<ShopReceiver>.I.OnPromoItemReceived = null;
	}

	void OnDestroy()
	{
		Singleton<ShopReceiver>.I.m_OnBuyItem -= OnBuyItem;
		Singleton<ShopReceiver>.I.OnPromoItemReceived = PurchaseUtil.OnPromoItemReceived;
	}

	private IEnumerator Start()
	{
		m_LabelConfirm.gameObject.SetActive(false);
		Singleton<UIManager>.I.CommonUI.FrontalCollider	= false;

		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial()) {
			string mesWarningBirthday = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTORIAL_PURCHASE_TEXT);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, mesWarningBirthday, (Dialog.Result s) => { Close(); }, false);
			yield break;
		}

		if (!UI_InputBirthday.hasUserRegisterBirthDay()) {
			yield return StartCoroutine(UI_InputBirthday.CheckBirthdayCoroutine());
		}

		if (!UI_InputBirthday.hasUserRegisterBirthDay()) {
			string mesWarningBirthday = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_WARN_BIRTHDAY_TO_BUY);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, mesWarningBirthday, (Dialog.Result s) => { Close(); }, false);
			yield break;
		}

		// 遅延決済の削除.
		bool isFinished = false;
		// The callback only flips a flag; the loop polls it each frame so the purchase check below
		// runs only after deletion has finished.
		PurchaseUtil.DeleteDefferedPurchaseIfNeed((bool isDeleted)=> {
			isFinished = true;
		});
		while(!isFinished) yield return null;

		// 購入できない状態ならエラー表示.
		if (!Native.CheckCanPurchase()) {
			// With a deferred purchase the screen only shows a message and closes; otherwise the
			// interrupted purchase is reprocessed and its result is passed on through Close.
			if(Native.IsExistDeffered()) {
				// 遅延再試行.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PURCHASE_REPROCESSING_ASK_TO_BUY_MESSAGE), (Dialog.Result s) => { Close(); }, false);
				yield break;
			} else {
				// 継続処理.
				PurchaseUtil.ReprocessingPurchase((bool isPurchased) => {
					m_Purchased = isPurchased;
					Close();
				});
				yield break;
			}
		}
		// 購入商品を一覧から取得する.
		RefreshItems();
	}

	private void RefreshItems()
	{
		StartCoroutine(_RefreshItems());
	}

	/// <summary>
	/// データの取得.
	/// </summary>
	/// <param name="onComplete"></param>
	private void RequestUserPurchaseItemList(Action onComplete)
	{
		// On failure the player either retries, which repeats the whole request with the same
		// completion, or gives up, which leaves for the fatal scene.
		Singleton<NetworkManager>.I.Request<UserPurchaseItemListModel>(UserPurchaseItemListModel.URL, (UserPurchaseItemListModel ret) => {
			switch (ret.Error)
			{
				case App.Network.Error.OK:
				{
					m_UserPurchaseItemList = ret.result;
					onComplete();
					break;
				}
				default:
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) => {
						if (sel == Dialog.Result.Yes) {
							RequestUserPurchaseItemList(onComplete);
						} else {
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
			}
		});
	}
	/// <summary>
	/// ニュースのセットアップ.
	/// </summary>
	private void ShowNews()
	{
		m_SpriteNews.gameObject.SetActive(true);
		m_LabelNewsTitle.text = m_UserPurchaseItemList.newsBanner.title;

		Vector3 pos = m_SpriteNews.gameObject.transform.localPosition;
		// Places the news banner below the header: with a background height of 1000 this gives 500
		// - 103 - 60 = 337.
		pos.y = m_SpriteBG.height / 2 - HEADER_SIZE - 60;
		m_SpriteNews.gameObject.transform.localPosition = pos;

		Vector4 clipRange = m_PanelItemList.baseClipRegion;
		// Moving the clip center down 60 while shrinking its height by 120 keeps the bottom edge
		// fixed and lowers only the top. For example, a center of 0 with height 600 has its bottom
		// at -300, and so does the result, a center of -60 with height 480.
		clipRange.y = clipRange.y - 60;
		clipRange.w = clipRange.w - NEWS_WINDOW_SIZE;

		// The scroll collider is kept at the same height as the shrunk clip area, and both top
		// anchors move down 120 to match.
		m_LabelScrollCollider.height = (int)clipRange.w;
		m_PanelItemList.baseClipRegion = clipRange;
		m_PanelItemList.topAnchor.absolute -= 120;
		m_LabelScrollCollider.topAnchor.absolute -= 120;
	}
	/// <summary>
	/// 購入アイテムを選択した.
	/// </summary>
	/// <param name="item"></param>
	private void OnSelectItem(UserPurchaseItemListModel.Param.Info item)
	{
		m_requestRefreshItems = false;
		Action PurchaceProc = () => {
			var sendParam = new UserCanPurchaseSendParam();
			sendParam.productId = item.productId;
			// If the check allows the purchase, the native purchase starts. A refusal after a
			// period or limit error reloads the list, and any other refusal closes the screen.
			ValidateRequestPurchase(sendParam, (bool bEnable) => {
				if (bEnable) {
					RequestPurchase(item);
				} else if(m_requestRefreshItems) {
					m_requestRefreshItems = false;
					RefreshItems();
				} else {
					Close();
				}
			});
		};
		Action DoPurchaseProc = () => {
			PurchaceProc();
		};
		// The dialog callback continues the purchase whatever result it receives, so a confirm
		// text adds a step but does not offer a way out here.
		if (!string.IsNullOrEmpty(item.confirmText)) {
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, item.confirmText, (Dialog.Result s) => {
				DoPurchaseProc();
			}, true);
		} else {
			DoPurchaseProc();
		}
	}

	private void ValidateRequestPurchase(UserCanPurchaseSendParam sendParam, Action<bool> onComplete)
	{
		ValidateRequestPurchase_InputParentalPassword(sendParam, onComplete);
	}

	private void ValidateRequestPurchase_InputParentalPassword(UserCanPurchaseSendParam sendParam, Action<bool> onComplete)
	{
		// When a parental password is set, the lock prompt opens on common UI layer 5 and the
		// typed password is sent with the check; a failed prompt refuses the purchase without a
		// server call.
		if (Singleton<GlobalDataManager>.I.m_Player.info.IsParentPassSet) {
			GameObject obj = (GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_ParentalLock")) as GameObject);
			obj.transform.parent = Singleton<UIManager>.I.CommonUI.m_ObjectLayer[5].transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;

			UI_ParentalLock parentalLock = obj.GetComponent<UI_ParentalLock>();
			parentalLock.Open(UI_ParentalLock.Type.Auth);
			parentalLock.m_OnClose = (bool success, string password) => {
				if (success) {
					sendParam.safetyLockPassword = password;
					ValidateRequestPurchase_Request(sendParam, onComplete);
				} else {
					onComplete(false);
				}
			};
		} else {
			ValidateRequestPurchase_Request(sendParam, onComplete);
		}
	}

	private void ValidateRequestPurchase_Request(UserCanPurchaseSendParam sendParam, Action<bool> onComplete)
	{
		// The frontal collider blocks input for the duration of the request and is released as
		// soon as a response arrives.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<UserCanPurchaseSendParam, UserCanPurchaseModel>(UserCanPurchaseModel.URL, sendParam, (ret) => {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            switch (ret.Error) {
				case App.Network.Error.OK: {
					onComplete(true);
					break;
				}
				// These errors show their message and refuse the purchase.
				case App.Network.Error.ERR_GOLD_SAFETY_LOCK_PASSWORD_IS_NOT_VALID:
				case App.Network.Error.ERR_GOLD_CHARGE_IS_NOT_ENABLED:
				case App.Network.Error.ERR_GOLD_OVER_LIMIT_OF_CHARGE: {
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (Dialog.Result s) => {
						onComplete(false);
					});
					break;
				}
				case App.Network.Error.ERR_GOLD_OUTSIDE_THE_SPECIFIED_PERIOD:
				case App.Network.Error.ERR_GOLD_OUT_OF_PURCHASE_LIMIT: {
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (Dialog.Result s) => {
						m_requestRefreshItems = true;
						onComplete(false);
					});
					break;
				}
				// For the overuse warning the player decides: Yes lets the purchase go ahead
				// despite the error.
				case App.Network.Error.ERR_GOLD_OVER_LIMITTER_OVERUSE: {
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.OVERUSE_STOPPER_ACTION), (Dialog.Result s) => {
						onComplete(s == Dialog.Result.Yes);
					});
					break;
				}
				default: {
					// Any other error offers a retry of the same check or ends in the fatal scene.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,(sel) => {
						if (sel == Dialog.Result.Yes) {
							ValidateRequestPurchase_Request(sendParam,onComplete);
						} else {
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});

					break;
				}
			}
		});
	}

	/// <summary>
	/// 購入を依頼する.
	/// </summary>
	/// <param name="info"></param>
	void RequestPurchase(UserPurchaseItemListModel.Param.Info info)
	{
		// The collider stays up across the native purchase and is released only in OnBuyItem.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		// TOKEN だとPHPのコードでエラーがでてしまうので、修正しました.
		string token = Singleton<NetworkManager>.I.m_Token;
		// Only the text after the first '=' is kept, so a token "sid=abc" becomes "abc"; a token
		// without '=' is sent whole.
		int equalsIndex = token.IndexOf('=');
		if (equalsIndex >= 0) {
			token = token.Substring(equalsIndex+1);
		}
		NetworkNative.setSidToken(token);
		string host = NetworkManager.APP_HOST;
		// A single trailing slash is dropped from the host, so "host/" becomes "host".
		if (host.EndsWith ("/")) {
			host = host.Substring (0, host.Length-1);
		}
		NetworkNative.setHost(host);

		// The reprocessing mark is set before the native call and cleared in OnBuyItem, whatever
		// the result.
		Native.SetReprocceingPurchasing(true);
		Native.RequestPurchase(info.name, info.productId, currentUrl, m_UserIdHash);
	}
	
	public void OnBuyItem(string productId)
	{
		Native.SetReprocceingPurchasing(false);
		// An empty product id is treated as a purchase that did not complete.
		if (!string.IsNullOrEmpty(productId)) 
		{
			var itemList = m_UserPurchaseItemList.shopList;
			// Crystals are added locally from the list entry's crystalNum. A product id missing
			// from the list still closes as purchased, but adds nothing and tracks no event.
			var item = itemList.Find(i => i.productId == productId);
			if (item != null) {
				Singleton<GlobalDataManager>.I.m_Player.status.crystal += item.crystalNum;
				if (Singleton<OutGameManager>.IsValid()) {
					Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
				}
				// Records the sale in an analytics purchase event with the item's price, using the
				// product id as the order id.
				FoxEvent e =
					Galtavex.FoxEvent.makePurchase
					(
						 "_purchase",
						 9694,
						 item.price,
						 "TWD"
						);

				e.buid       = string.Empty;
				e.orderId    = item.productId;
				e.itemName   = "Coin";
				e.sku        = string.Empty;
				e.quantity   = 1;

				if (IsNativePurchace) {
					Fox.trackEvent(e);
				}
			}
			Singleton<UIManager>.I.CommonUI.FrontalCollider			= false;
			m_Purchased = true;
			Close();
		} else {
			Singleton<UIManager>.I.CommonUI.FrontalCollider			= false;
			m_Purchased = false;
			Close();
		}
	}

	public void Open()
	{
	}

	public void Close()
	{
		if (m_OnClose != null) {
			// The callback is cleared after one call, so a later Close destroys the screen instead
			// of reporting twice; while a callback is set, Close does not destroy this object.
			m_OnClose(m_Purchased);
			m_OnClose = null;
		} else {
			Destroy(gameObject);
		}
	}

	private void OnButton(GameObject buttonObj)
	{
		// Buttons are matched by GameObject name; the news button reads the banner url from the
		// loaded list, so it depends on the list having arrived.
		switch (buttonObj.name) {
		case "Button Close":
			{
				Close();
			}
			break;
		case "Button (News)":
			{
				Singleton<NotificationManager>.I.Open(GlobalDataManager.GetNotificationUrl(m_UserPurchaseItemList.newsBanner.url));
			}break;
		case "Terms1":
			{
				Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_Agreement_Crystal);
			}break;
		case "Terms2":
			{
				Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_Agreement_Syotori);
			}break;
		case "Terms3":
			{
				Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_Agreement_Kessai);
			}break;
		}
	}
}
