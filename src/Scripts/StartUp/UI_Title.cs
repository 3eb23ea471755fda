/*
 * Title screen controller. Open hides the buttons and labels, closes the menus, tries a Game
 * Center sign-in unless the purchase type is Amazon, and then calls OpenProc. A registered player
 * who has cleared the first quest and whose saved skip version matches the native version goes
 * straight to the agreement check, the promo-item restart and GotoArea. Every other player sees
 * the title animation and then the buttons, and OnClick drives the same chain. The promo-item path
 * checks tutorial, birthday, deferred purchases and parental password before asking the server
 * whether purchase is allowed. Update runs a frame-based timeout for the sign-in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using App;

public class UI_Title : UIController {
	private const string pathTitleBack = "OutGame/Titleback/Titleback";

	[SerializeField]
	private UITexture m_SpriteButtonStart;
	[SerializeField]
	private UIButton m_ButtonAdvanced;
	[SerializeField]
	private UIButton m_ButtonCacheClear;
	[SerializeField]
	private UILabel m_LabelVersion;
	[SerializeField]
	private UILabel m_LabelBuild;
	[SerializeField]
	private UILabel m_LabelServer;

	/// <summary>
	/// Set by OpenProc and after a successful account login; OnClick uses it to choose between
	/// GotoArea and going straight to the StartupDownload scene.
	/// </summary>
	private bool m_IsAlreadyRegister	= false;
	/// <summary>
	/// Latches after the first start-button press, so repeated taps in OnClick's default branch do
	/// nothing; nothing in this class resets it.
	/// </summary>
	private bool m_IsAlreadyButtonDown	= false;

	private UI_TitleBack m_TitleBack;
	private UI_BAN m_BAN;
	private UI_AgreementPlay m_uiAgreementPlay;
	/// <summary>
	/// Fade-in time of the start sprite, followed by the leg time and lower alpha of the endless
	/// ping-pong that runs after the fade (see showTestButton).
	/// </summary>
	public float m_TestButtonInTime = 1;
	public float m_TestButtonPingPongTime = 0.5f;
	public float m_TestButtonPingPongAlpha = 0.5f;
	/// <summary>
	/// Seconds left before m_onTimeOut fires; Update counts it down by frame time, and 0 means no
	/// timer is running.
	/// </summary>
	private float m_Timeout = 0f;
	private Action m_onTimeOut = null;
	private readonly object lockObj = new System.Object();
	private UIManager ui { get { return Singleton<UIManager>.I; } }
	

	/// <summary>
	/// The title background and agreement UI are instantiated without a parent, so they are
	/// destroyed explicitly here together with the BAN object.
	/// </summary>
	void OnDestroy()
	{
		if (this.m_TitleBack != null) {
			GameObject.Destroy(this.m_TitleBack.gameObject);
			this.m_TitleBack = null;
		}
		if (this.m_BAN != null) {
			GameObject.Destroy(this.m_BAN.gameObject);
			this.m_BAN = null;
		}
		if (this.m_uiAgreementPlay != null) {
			GameObject.Destroy(this.m_uiAgreementPlay.gameObject);
			this.m_uiAgreementPlay = null;
		}
	}

	public override void		Open( Action<bool> onComplete )
	{
		this.m_SpriteButtonStart.gameObject.SetActive(false);
		this.m_ButtonCacheClear.gameObject.SetActive(false);
		this.m_ButtonAdvanced.gameObject.SetActive(false);
		this.m_LabelVersion.gameObject.SetActive(false);
		this.m_LabelBuild.gameObject.SetActive(false);
		this.m_LabelServer.gameObject.SetActive(false);

		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

		Singleton<GlobalDataManager>.I.IsNeedRefleshAreaChache = true;

		//ゲームセンターへのログインを試みる
		if (Native.GetPurchaseType() != (int)Native.Purchase.Amazon) {
			RequestLocalSigninToGameCenterWrap((bool success, RegistAuthGameCenterModelSendParam sendParam) =>
			{
				if (success) {
				}
			});
		}

		// Only a registered player who has cleared the first quest gets true, which lets OpenProc
		// skip the title animation; unregistered players get the recommended graphics settings
		// first.
		if (Singleton<GlobalDataManager>.I.m_AlreadyRegistered) {
			if (Singleton<GlobalDataManager>.I.m_Tutorial.IsQuest1stCleared() == false){
				OpenProc(false, onComplete);
			} else {
				OpenProc(true, onComplete);
			}
		} else {
			Singleton<GraphicsManager>.I.RecommendSetting();
			OpenProc(false, onComplete);
		}
	}

	/// <summary>
	/// Races the Game Center sign-in against a 30-second timeout. If the sign-in answers first, it
	/// cancels the timer and passes the result on. If the timer fires first, m_onTimeOut becomes
	/// null, so the late answer is dropped. An OK dialog is shown instead, after which the sign-in
	/// is retried if the player is logged in, or reported as failed with null params.
	/// </summary>
	public void RequestLocalSigninToGameCenterWrap(Action<bool, RegistAuthGameCenterModelSendParam> onComplete)
	{
		StartCheckTimeOut(30f, () => {
			if (onComplete != null) {
				Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.OK,
					Singleton<MessageManager>.I.GetMessage (Message.Common_msg.PRESS_OK_STARTUP),
					(Dialog.Result r) => {
					if (GameCenterHelper.IsGameCenterLogin () == true) {
						// ここで地味に時間かかって、ずっとスプラッシュ
						// はじめからやり直してくだされ画面が出ない
						GameCenterHelper.RequestLocalSigninToGameCenter ((bool success, RegistAuthGameCenterModelSendParam sendParam) => {
							onComplete.Invoke(success, sendParam);
						});
					} else {
						onComplete.Invoke(false, null);
					}
				},
					false);
			}
		});
		GameCenterHelper.RequestLocalSigninToGameCenter((bool success, RegistAuthGameCenterModelSendParam sendParam) =>
		{
			if (!IsAlreadyTimeout() ) {
				CancelCheckTimeOut();
				onComplete.Invoke(success, sendParam);
			}
		});
	}

	/// <summary>
	/// Counts down only while m_Timeout is positive, and fires the stored callback once when the
	/// value drops below zero, then clears it so IsAlreadyTimeout turns true. Example:
	/// StartCheckTimeOut(30f) at 60 fps fires after about 1800 frames.
	/// </summary>
	void Update() {
		if (m_Timeout > 0f) {
			m_Timeout -= Time.deltaTime;
			if (m_Timeout < 0f) {
				lock (lockObj) {
					if (m_onTimeOut != null) {
						m_onTimeOut();
						m_onTimeOut = null;
					}
				}
			}
		}
	}

	void StartCheckTimeOut(float second, Action callback){
		m_Timeout = second;
		m_onTimeOut = callback;
	}

	/// <summary>
	/// Clearing the callback stops the pending timeout and also makes IsAlreadyTimeout return true;
	/// m_Timeout keeps counting down but finds nothing to call.
	/// </summary>
	void CancelCheckTimeOut(){
		lock (lockObj) {
			m_onTimeOut = null;
		}
	}

	/// <summary>
	/// Also true before any timer was started, since the callback starts out null.
	/// </summary>
	bool IsAlreadyTimeout (){
		return m_onTimeOut == null;
	}

	/// <summary>
	/// On error, a Yes/No dialog either retries the whole request recursively or, on No, changes to
	/// the Fatal scene without calling onComplete. On success, the default weapons are stored and
	/// the decks are rebuilt before onComplete.
	/// </summary>
	private void RequestDefaultWeapon(Action onComplete)
	{
		Singleton<NetworkManager>.I.Request<DefaultWeaponModel>(DefaultWeaponModel.URL, delegate(DefaultWeaponModel ret )
		{
			App.Network.Error err = ret.Error;
			if (err != App.Network.Error.None){
				Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
					if (sel == Dialog.Result.Yes) {
						this.RequestDefaultWeapon(onComplete);
					} else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons = ret.result;
			Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
			onComplete();
		});
	}

	/// <summary>
	/// The fast path needs a registered player with the first quest cleared and a saved
	/// titleSkipVersionName equal to the current native version. The slow path records that version
	/// so the next launch of the same version can skip the title. Both paths call onComplete(true)
	/// right away, before the animation or GotoArea finishes.
	/// </summary>
	private void OpenProc(bool isAlreadyRegister, Action<bool> onComplete)
	{
		m_IsAlreadyRegister = isAlreadyRegister;

		if ( m_IsAlreadyRegister && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.titleSkipVersionName == NetworkNative.getNativeVersionName()  ){
			// The fast path plays the map BGM instead of the title BGM and never builds the title
			// background.
			Singleton<SoundManager>.I.Play(Singleton<OutGameManager>.I.getSoundMngIdxMapBGM(), true, null, false);
			this.ShowAgreementPlayIfNeed(delegate {
				// プロモアイテム処理をリスタートさせる
				RestartPromoItemIfNeed( delegate {
					GotoArea(isSkipUpdate: false, isShowNews: false);
				});
			});
		} else {
			Singleton<GlobalDataManager>.I.m_CommonSaveData.read.titleSkipVersionName = NetworkNative.getNativeVersionName();
			if (Singleton<TimeManager>.IsValid ()) {
				Singleton<TimeManager>.I.ResetMeasurement(TimeMeasurementLogModel.TypeId.Register);
			}
			// An empty titleBgm falls back to the default title track.
			if (String.IsNullOrEmpty (Singleton<GlobalDataManager>.I.titleBgm)) {
				Singleton<SoundManager> .I.Play (SoundManager.BGM.Title, true, null, false);
			} else {
				Singleton<SoundManager>.I.PlayWithoutCheck( Singleton<GlobalDataManager>.I.titleBgm, true, null );
			}
			Splash.FadeIn();

			GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load(pathTitleBack));

			m_TitleBack = obj.GetComponent<UI_TitleBack>();
			// UI_TitleBack calls this once, on the first frame its animations are no longer
			// playing.
			m_TitleBack.m_OnAnimationEnd = new System.Action( () => {
				// アニメーションが終了したら操作できるように
				ui.CommonUI.FrontalCollider = false;

				// UI表示
				System.Action showButton = () => {
					this.m_SpriteButtonStart.gameObject.SetActive(true);
					this.m_ButtonCacheClear.gameObject.SetActive(true);
					// Shown only when isAlreadyRegister is false and the user is not flagged as a
					// reset user.
					this.m_ButtonAdvanced.gameObject.SetActive(!isAlreadyRegister && !Singleton<GlobalDataManager>.I.m_IsResetUser);
					this.m_LabelVersion.text = string.Format("Version {0}", NetworkNative.getNativeVersionName());
					this.m_LabelVersion.gameObject.SetActive(true);
				};

				// テストボタンをふわっと表示
				System.Action showTestButton = () => {
					System.Action<float> onupdate = (float v) => {
						this.m_SpriteButtonStart.alpha = v;
					};

					System.Action pingpong = () => {
						// Loops alpha between 1 and m_TestButtonPingPongAlpha for as long as the
						// tween runs, each leg taking m_TestButtonPingPongTime seconds; with the
						// defaults it goes 1 → 0.5 → 1 every second.
						iTween.ValueTo(base.gameObject, iTween.Hash("from", 1, "to", this.m_TestButtonPingPongAlpha, "time", this.m_TestButtonPingPongTime, "looptype", iTween.LoopType.pingPong, "onupdate", onupdate));
					};
					iTween.ValueTo(base.gameObject, iTween.Hash("from",0, "to", 1, "time", this.m_TestButtonInTime, "onupdate", onupdate, "oncomplete", pingpong));
					// Sets alpha to 0 immediately rather than waiting for the tween's first
					// update.
					onupdate(0);
				};

				showButton();
				showTestButton();

			});
		}

		if (onComplete != null) {
			onComplete(true);
		}
	}


	/// <summary>
	/// デフォルト武器を取得して次のシーンへ
	/// </summary>
	private void GotoArea(bool isSkipUpdate = false, bool isShowNews = true)
	{
		// Input stays blocked, with the collider sprite hidden, until the default-weapon request
		// succeeds.
		ui.CommonUI.FrontalCollider = true;
		ui.CommonUI.FrontalColliderSpriteVisible = false;

		System.Action onComplete = new System.Action (() => {
			ui.CommonUI.FrontalCollider = false;
			ui.CommonUI.FrontalColliderSpriteVisible = true;

			System.Action goNext = new System.Action (() => {
                // After the weapons arrive, the unit and inn UI are refreshed, the login-bonus
                // clock is reset, event and coop quests are flagged for reload, and the scene
                // changes to StartupDownload.
                Singleton<OutGameManager>.I.Menu.InitUnitDetail();
                Singleton<OutGameManager>.I.RefreshInnWeaponUI();
                Singleton<OutGameManager>.I.RefreshInnAccessoryUI();

                // ログインボーナス更新チェック
                Singleton<GlobalDataManager>.I.m_CommonSaveData.ResetLoginBonusClock();
                Singleton<GlobalDataManager>.I.IsEventQuestReload = true;
				Singleton<GlobalDataManager>.I.IsCoopQuestReload = true;

                // スタートアップシーンに移行する
                Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.StartupDownload, true);


			});

				goNext ();
		});
			


        System.Action startAssetCheck = new System.Action (()=>{
			RequestDefaultWeapon(onComplete);
		} );
		startAssetCheck ();
	}

	public void OnClick( GameObject buttonObj )
	{
        // Routing depends on the clicked GameObject's name, so renaming the button objects changes
        // which branch runs; any other name counts as the start button.
        switch (buttonObj.name)
        {
            case "Button (btn_advanced)":// 引継ぎボタン.
                // The chained assignment sets the temporary network token, the account token and
                // the user hash all to empty before the login UI opens.
                Singleton<NetworkManager>.I.m_TokenTemp = Singleton<GlobalDataManager>.I.m_Account.token = Singleton<GlobalDataManager>.I.m_Account.userHash = string.Empty;
                var uiObj = (GameObject)GameObject.Instantiate (Resources.Load("UI/Prefabs/UI_AccountLogin"));
                // Parented under the title so that it goes away with it.
                uiObj.transform.parent = this.transform;
                uiObj.transform.localScale = Vector3.one;
                uiObj.transform.position = Vector3.zero;

	    	    var accountLogin = uiObj.GetComponent<UI_AccountLogin>();
				    // On failure nothing happens and the title stays as it is. On success the
				    // player is treated as registered, the advanced button is hidden, and the
				    // chain continues as for a registered start press, but with isSkipUpdate true.
				    accountLogin.Open( delegate( bool isSuccess ){
					    if ( isSuccess ){
						    ShowAgreementPlayIfNeed( ()=>{
							    this.m_IsAlreadyRegister = true;
							    this.m_ButtonAdvanced.gameObject.SetActive(false);

							    // プロモアイテム処理をリスタートさせる
							    RestartPromoItemIfNeed( delegate {
								    NetworkNative.createRegistrationId();
								    GotoArea(isSkipUpdate: true, isShowNews: true);
							    });
						    });
					    }
				    } );
                break;
            case "Button Cache Clear":// キャッシュクリアボタン.
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CACHE_CLEAR_QUESTION), delegate (Dialog.Result sel) {
                    if (sel != Dialog.Result.Yes)
                        return;
                    // The cache is cleared only after the user chooses Yes.
                    Singleton<GlobalDataManager>.I.ClearCache(false);
                    return;
                });
                break;
            default:// その他
                if (this.m_IsAlreadyButtonDown)
                    return;
                this.m_IsAlreadyButtonDown = true;
                // Registered players go through agreement, promo restart and GotoArea; other
                // players skip the agreement and the default-weapon fetch and move to
                // StartupDownload after the promo restart.
                if (this.m_IsAlreadyRegister)
                {
                    ShowAgreementPlayIfNeed(()=>{
                        // プロモアイテム処理をリスタートさせる
                        RestartPromoItemIfNeed( delegate {
                            NetworkNative.createRegistrationId();
                            GotoArea(isSkipUpdate: false, isShowNews: true);
                        });
                    });
                    break;
                }

                // プロモアイテム処理をリスタートさせる
                RestartPromoItemIfNeed( delegate {
                    Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.StartupDownload, true);
                });
                break;
        }
    }

	/// <summary>
	/// プロモアイテム処理をリスタートさせる
	/// </summary>
	private void RestartPromoItemIfNeed( Action onComplete )
	{
		// A non-empty product id means a promo item is pending.
		string productId = Native.checkPromoItem();
		if (!String.IsNullOrEmpty(productId)) {
			StartCoroutine(RestartPromoItemRoutine(productId, () => CompleteRestartPromoItem(onComplete)));
		} else {
			CompleteRestartPromoItem(onComplete);
		}
	}

	/// <summary>
	/// The promo receive handler is installed only here, after any pending item has been resolved,
	/// and then the caller continues.
	/// </summary>
	private void CompleteRestartPromoItem( Action onComplete )
	{
		Singleton<ShopReceiver>.I.OnPromoItemReceived = PurchaseUtil.OnPromoItemReceived;
		onComplete();
	}

	/// <summary>
	/// Every early exit in this routine removes the pending promo item and still calls onComplete,
	/// either after a dialog or after reprocessing, so the title chain continues.
	/// </summary>
	private IEnumerator RestartPromoItemRoutine( string productId, Action onComplete )
	{
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsNotCompleted()) {
			OpenPromoItemCancelDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PROMO_ITEM_ERR_BEFORE_TUTORIAL), String.Empty, onComplete);
			yield break;
		}
		if (!UI_InputBirthday.hasUserRegisterBirthDay()) {
			yield return StartCoroutine(UI_InputBirthday.CheckBirthdayCoroutine());
		}
		// Checked again because the birthday flow above may end without the user entering one.
		if (!UI_InputBirthday.hasUserRegisterBirthDay()) {
			OpenPromoItemCancelDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_WARN_BIRTHDAY_TO_BUY), String.Empty, onComplete);
			yield break;
		}
		{
			// Waits frame by frame for the deferred-purchase cleanup callback; the block keeps
			// this isFinished apart from the one below.
			bool isFinished = false;
			PurchaseUtil.DeleteDefferedPurchaseIfNeed((bool isDeleted) => { isFinished = true; });
			while (!isFinished) { yield return null; }
		}
		// When purchasing is blocked, an existing deferred purchase cancels the promo item with a
		// message; otherwise the pending purchase is reprocessed and the promo item is dropped
		// without a message.
		if (!Native.CheckCanPurchase()) {
			if (Native.IsExistDeffered()) {
				OpenPromoItemCancelDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PURCHASE_REPROCESSING_ASK_TO_BUY_MESSAGE), String.Empty, onComplete);
			} else {
				PurchaseUtil.ReprocessingPurchase((bool isPurchased) => {
					PurchaseUtil.RemovePromoItem(String.Empty);
					onComplete();
				});
			}
			yield break;
		}
		UserCanPurchaseSendParam sendParam = new UserCanPurchaseSendParam();
		sendParam.productId = productId;
		if (Singleton<GlobalDataManager>.I.m_Player.info.IsParentPassSet) {
			bool isFinished = false;
			// Only the password is used from the prompt's result; a null password is sent as
			// empty, and the server reply decides whether it is valid.
			UI_ParentalLock.InputParentalPassword((bool success, string password) => { isFinished = true; sendParam.safetyLockPassword = password ?? String.Empty; });
			while (!isFinished) { yield return null; }
		}
		RestartPromoItemRequest(sendParam, onComplete);
	}

	private void OpenPromoItemCancelDialog( string dialogMessage, string cancelMessage, Action onComplete )
	{
		ui.CommonUI.OpenDialog(Dialog.Type.OK, dialogMessage, (Dialog.Result s) => {
			PurchaseUtil.RemovePromoItem(cancelMessage); 
			onComplete();
		});
	}

	/// <summary>
	/// Known purchase-limit errors drop the promo item with a matching message and continue. An
	/// unknown error offers a retry with the same params, or removes the item and goes to the Fatal
	/// scene without calling onComplete. The collider blocks input only while the request is in
	/// flight.
	/// </summary>
	private void RestartPromoItemRequest( UserCanPurchaseSendParam sendParam, Action onComplete )
	{
		ui.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<UserCanPurchaseSendParam, UserCanPurchaseModel>(UserCanPurchaseModel.URL, sendParam, delegate(UserCanPurchaseModel ret) {
			ui.CommonUI.FrontalCollider = false;
			App.Network.Error err = ret.Error;
			switch (err) {
			case App.Network.Error.None:
				// On success, onComplete is passed to PurchaseUtil to finish the restarted
				// purchase.
				PurchaseUtil.RestartPromoItem(onComplete);
				break;
			case App.Network.Error.ERR_GOLD_SAFETY_LOCK_PASSWORD_IS_NOT_VALID:
				// For a wrong parental password the message comes from the native error text
				// instead of the message table.
				PurchaseUtil.RemovePromoItem(PurchaseUtil.GetNativeErrorMessage(ret.Error));
				onComplete();
				break;
			case App.Network.Error.ERR_GOLD_CHARGE_IS_NOT_ENABLED:
				PurchaseUtil.RemovePromoItem(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PROMO_ITEM_ERR_GOLD_CHARGE_IS_NOT_ENABLED));
				onComplete();
				break;
			case App.Network.Error.ERR_GOLD_OVER_LIMIT_OF_CHARGE:
				PurchaseUtil.RemovePromoItem(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PROMO_ITEM_ERR_GOLD_OVER_LIMIT_OF_CHARGE));
				onComplete();
				break;
			case App.Network.Error.ERR_GOLD_OUTSIDE_THE_SPECIFIED_PERIOD:
				PurchaseUtil.RemovePromoItem(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PROMO_ITEM_ERR_GOLD_OUTSIDE_THE_SPECIFIED_PERIOD));
				onComplete();
				break;
			case App.Network.Error.ERR_GOLD_OUT_OF_PURCHASE_LIMIT:
				PurchaseUtil.RemovePromoItem(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PROMO_ITEM_ERR_GOLD_OUT_OF_PURCHASE_LIMIT));
				onComplete();
				break;
			case App.Network.Error.ERR_GOLD_OVER_LIMITTER_OVERUSE:
				PurchaseUtil.RemovePromoItem(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PROMO_ITEM_ERR_GOLD_OVER_LIMITTER_OVERUSE));
				onComplete();
				break;
			default:
				ui.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error , (Dialog.Result s) => {
					if (s == Dialog.Result.Yes) {
						RestartPromoItemRequest(sendParam, onComplete);
					} else {
						PurchaseUtil.RemovePromoItem(String.Empty);
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				break;
			}
		});
	}

	/// <summary>
	/// 必要ならプレイ同意画面を表示する
	/// </summary>
	private void ShowAgreementPlayIfNeed( Action onComplete )
	{
		// Shown only when IsModiedName is true and GlobalDataManager asks for the dialog;
		// UI_AgreementPlay then owns onComplete.
		if (Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName && Singleton<GlobalDataManager>.I.IsShowAgreementPlayDialog()) {
			StartCoroutine(WaitConnectingOrOpenDialog(() => {
				GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_AgreementPlay"));
				m_uiAgreementPlay = obj.GetComponent<UI_AgreementPlay>();
				m_uiAgreementPlay.Open(onComplete);
			}));
		} else {
			onComplete();
		}
	}

	/// <summary>
	/// Yields each frame until no request is in flight and no common dialog is open, so the
	/// agreement UI does not open on top of them; if UIManager is not valid, the dialog wait is
	/// skipped.
	/// </summary>
	private IEnumerator WaitConnectingOrOpenDialog(Action onComplete)
	{
		while (Singleton<NetworkManager>.I.IsConnecting()) {
			yield return null;
		}
		while (Singleton<UIManager>.IsValid() && Singleton<UIManager>.I.CommonUI.IsOpenDialog()) {
			yield return null;
		}
		onComplete();
	}

	private void SigninToGameCenterIfNeeded()
	{
	}

	private void OnButton( GameObject buttonObj )
	{
		switch( buttonObj.name ) {
		// The back button quits through the native layer; other names are ignored.
		case "Button Back":
			Native.applicationQuit();
			break;
		default:
			break;
		}
	}
}
