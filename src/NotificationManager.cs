/*
 * Shows a web page inside an in-game notice frame and carries out the requests the page sends
 * back. Open resets the back-navigation state and loads a frame prefab asynchronously. Its
 * callback calls Open_Impl, which parents and sizes the frame, adds a WebViewObject, appends query
 * parameters and sets safe-area margins. Messages from the page come in through OnWebViewEvent.
 * That method can change BGM or volume, change scenes or close the view. Close tears everything
 * down and restores sound. Analytics sends and the important-news button depend on
 * m_operationInfoSentParam, which only SetupNotification creates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ゲーム内通知管理
/// </summary>
public class NotificationManager : Singleton<NotificationManager> {
	/// <summary>
	/// Seconds. OnButton compares it with Time.time, and SuspendBrowseBack waits for it before the
	/// back button works again.
	/// </summary>
	private	const	float				REPEAT_BROWSE_BACK_INTERVAL = 1f;				// ブラウザ戻るボタンの押下連打毎の間隔
	private const	string				DEFAULT_FRAME_PATH = "OutGame/Notification/Normal/BG.prefab";
	
	private     WebViewObject		m_WebViewObject			  = null;
			    string				notificationFramePath	  = string.Empty;
	/// <summary>
	/// The fields are fractions of the safe-area size: xMin and yMin give the left and top margins,
	/// and width and height are used as the right and bottom margins (see Open_Impl).
	/// </summary>
	[SerializeField] private	Rect				m_Margine				  = new Rect( 0, 0, 0, 0 );
	[SerializeField] private	GameObject			m_UIObject				  = null;
	[SerializeField] private	GameObject			notificationBody		  = null;
	[SerializeField] private	UIButton			m_backButton			  = null;	// 通知上の戻るボタン
					 /// <summary>
					 /// Each hideBackBtn message raises this count while not in important mode, and
					 /// each accepted browse-back press lowers it.
					 /// </summary>
					 private	int					m_canBackCount			  = 0;			// 巡回ボタンによって何回まで戻ることができるか？
					 private	float				m_lastBackTime			  = 0f;			// 連打を防ぐために最後にブラウザが戻った時間
	[SerializeField] private	GameObject			m_importantButton		  = null;	// 速報を見るボタンオブジェクト
					 /// <summary>
					 /// Set to 1 when the important-news page is opened. While it is above zero,
					 /// hideBackBtn messages and back presses change this count instead of
					 /// m_canBackCount.
					 /// </summary>
					 private	int					m_canImportantBackCount   = 0;			// 重要なお知らせ閲覧可能か。

	[SerializeField] private	UILabel				importantTimeLabel		  = null;	// 最終更新時間

					 private	GameObject			notificationFrameObj	  = null;	// 通知枠背景

	
	public string NotificationFramePath { get { return notificationFramePath; } set { notificationFramePath = value; } }

	private string m_revertBgm = string.Empty;				// ブラウザを閉じたときに戻すBGM

	/// <summary>
	/// オープン単体イベント実行用
	/// </summary>
	System.Action<string>			m_OnClose				= null;

	/// <summary>
	/// Non-null only after SetupNotification. It gates every analytics send and the
	/// important-button toggle, and it is cleared once a close report succeeds.
	/// </summary>
	NotificationOperationModel.SendParam m_operationInfoSentParam = null;

    //======================================================================
    // 内部イベント

    static readonly string onCloseJS		= "onClose();";
    static readonly string  onSleepJS		= "onSleep();";
	static readonly string	onPageBackJS	= "history.back();";

    /// <summary>
    /// 開いているかどうか
    /// </summary>
    public bool IsOpen
    {
        get
        {
            // True from the moment Open_Impl adds the WebViewObject until Close destroys it and
            // sets the field to null.
            return (m_WebViewObject != null);
        }
    }
    
    /// <summary>
    /// URLを開く
    /// \param url 
    /// \param onClose 
    /// </summary>
    public void            Open( string url, System.Action< string > onClose = null )
    {
		// A callback left from an earlier Open is replaced here without being invoked.
		m_OnClose = onClose;
		m_backButton.gameObject.SetActive( false );
		m_canBackCount			= 0;
		m_canImportantBackCount	= 0;
		m_lastBackTime			= 0f;
		// The custom frame is used only when IsAssetBundleBg approves this URL; otherwise the
		// built-in default prefab is loaded.
		var framePath			= IsAssetBundleBg( url ) ? NotificationFramePath : DEFAULT_FRAME_PATH;
		Singleton< ResourceManager >.I.LoadAsyncRequest( framePath, this, (asset) =>
		{
			// If another open finished while this asset was loading, the result is dropped before
			// anything is instantiated.
			if( this.IsOpen == true ) return;

			GameObject frame = null; 
			// On a load error or a null asset, no frame or web view is created.
			if (App.Network.Error.None == asset.Error &&
			  null != asset.asset)
			{
				frame = Instantiate(asset.asset) as GameObject;
				Open_Impl( url, frame );
			}
		} , true, false, false);
	}
	
	private bool m_isOpenByDialog = false;					// ダイアログ経由で開いたかどうか
	/// <summary>
	/// Close resets m_isOpenByDialog to false, and plain Open never sets it. It decides whether
	/// Open_Impl closes itself when a common dialog is already showing.
	/// </summary>
	public void OpenByDialog( string _url, bool _isOpenByDialog, System.Action< string > _onClose ) {
		m_isOpenByDialog = _isOpenByDialog;
		Open( _url, _onClose );
	}
	
	/// <summary>
	/// アセットバンドルからの背景差し替えか？
	/// </summary>
	/// <returns></returns>
	private bool IsAssetBundleBg( string url ) {
		//! チュートリアル中はアセットバンドル差し替えは行わないようにする
		if( Singleton<GlobalDataManager>.IsValid() == false || Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() ) return false; 

		//! 現状はお知らせ背景のみ対応
		if( GlobalDataManager.NotificationUrl_News != url) return false;

		// なければ無し
		if( string.IsNullOrEmpty( NotificationFramePath ) ) {
			return false;
		}

		return true;
	}
	
	/// <summary>
	/// URLを開く
	/// \param url 
	/// </summary>
	private void            Open_Impl( string url , GameObject frame)
    {
		// Converts screen pixels to UI units. For example, activeHeight 1334 with Screen.height
		// 2668 gives 0.5, so 40 px of insets become 20 units.
		var uiScaleRate = (float)UIManager.GetInstance().UIRoot.activeHeight / (float)Screen.height;

		//サイズ調節
		notificationFrameObj = frame;
		if (notificationFrameObj != null) {
			notificationFrameObj.transform.SetParent (notificationBody.transform);
			notificationFrameObj.transform.localScale = UnityEngine.Vector3.one;

			UIStretch stretch = notificationFrameObj.GetComponent<UIStretch> ();
			if (stretch != null) {
				var insets = UIManager.GetInstance ().EdgeInsets;
				// The frame is padded by the top and bottom insets combined. It is then shifted by
				// their difference: top 88 and bottom 34 at rate 0.5 give padding 61 and a y
				// offset of -27.
				var height = (insets.bottom + insets.top) * uiScaleRate;
				stretch.borderPadding.y = height;
				var pos = notificationFrameObj.transform.localPosition;
				pos.y = pos.y + (insets.bottom - insets.top) * uiScaleRate;
				notificationFrameObj.transform.localPosition = pos;
			}
		}
		m_UIObject.SetActive( true );
        
        // Parameters are appended in the order userId, apv, purchasetype, all before the browser
        // is created.
        url				   = Util.AddGetParam(url, "userId", GlobalDataManager.GetInstance().m_Player.info.id.ToString());	// ユーザID付加
		url				   = Util.AddGetParam(url, "apv",    NetworkNative.getNativeVersionName() );	// ネイティブアプリバージョン
        url				   = Util.AddGetParam(url, "purchasetype", Native.GetPurchaseType().ToString() );	// 購入タイプ
        
        // ブラウザ生成
        try
        {
            // The component is added to this GameObject. Its non-null reference is what IsOpen
            // reports, and any exception in this block is swallowed by the empty catch.
            m_WebViewObject  = this.gameObject.AddComponent< WebViewObject >();

            // Every message string from the page is routed to OnWebViewEvent.
            m_WebViewObject.Init(
                  (msg) => { OnWebViewEvent(msg); }
                , string.Empty
                , string.Empty
                , string.Empty );

            // クッキー設定
            Cookie.SetDefaultCookies( m_WebViewObject );
			
            m_WebViewObject.LoadURL( url );
			m_WebViewObject.SetVisibility(true);
            var insets = UIManager.GetInstance().EdgeInsets;

            // 画面比の設定
            float height		= (float)Screen.height - insets.top - insets.bottom;
            float width			= (float)Screen.width  - insets.left - insets.right;
            // The margins are computed from the safe-area size plus the matching inset. With a
            // safe width of 1000, xMin 0.05 and a left inset of 44, left = 50 + 44 = 94 px.
            int     left		= (int)(width  * m_Margine.xMin + insets.left);
            int top			    = (int)(height * m_Margine.yMin + insets.top);
			int right			= (int)((float)width  * m_Margine.width + insets.right);
            int bottom			= (int)((float)height * m_Margine.height + insets.bottom);
			m_WebViewObject.SetMargins(left, top, right, bottom);
        }
        catch (System.Exception)
        {
        }

		// オンラインマルチ対戦開始時のイベント登録
		if( CoopManager.IsValid() ) {
			// Unsubscribed in Close, so a match start closes the browser only while it is open.
			CoopManager.I.OnInvokeMatch += this.OnInvokeMatch;
		}

		// ブラウザ開始時点のBGMの保存
		if( SoundManager.GetInstance().LastBgmRequest != null ) {
			// A pending BGM request takes priority over the current track, so the revert targets
			// the music that was about to play.
			m_revertBgm = SoundManager.GetInstance().LastBgmRequest.Value.bgmName;
		} else {
			m_revertBgm = SoundManager.GetInstance().m_CurrentBgm;
		}

		// 対戦ダイアログが開いていた場合閉じる
		if( UIManager.GetInstance().CommonUI.IsOpenDialog() == true ) {
			// When a common dialog is already open and this view was not opened from a dialog, the
			// view is closed immediately, and the close report is sent first.
			if( m_isOpenByDialog == false ) {
				CloseNotification();
				Close( string.Empty );
			}
		}
	}


	/// <summary>
	/// パラメータを加えたurl取得
	/// </summary>
	private string GetUrl( string _url ) {
		// Only purchasetype is added here. userId and apv, which Open_Impl adds, are not.
		string url = _url;
		url = Util.AddGetParam(_url, "purchasetype", Native.GetPurchaseType().ToString() );	// 購入タイプ
		return url;
	}


	/// <summary>
	/// 通知初期化 
	/// </summary>
	public void SetupNotification( int _newsId ) {
		// Calling this creates m_operationInfoSentParam, which enables the analytics sends in
		// OnButton, CloseNotification and the important-button toggle.
		m_importantButton.SetActive (true);

		//! 解析データの送信
		m_operationInfoSentParam = new NotificationOperationModel.SendParam(_newsId);

		// 最終更新日時の取得
		Singleton<NetworkManager>.I.Request<NotificationImportantNewsModel>("ajax/news/news-info", ( ret ) => 
		{
			if (ret.Error == App.Network.Error.None)
			{
				importantTimeLabel.text = ret.result.importantLastUpdate;
			}
		});

		// Reports NewsOpen. The response is ignored.
		m_operationInfoSentParam.UpdateAnalyzeData(NotificationOperationModel.AnalyzeType.NewsOpen);
		Singleton<NetworkManager>.I.Request<NotificationOperationModel.SendParam, NotificationOperationModel>( 
			"ajax/web-analyze/send", m_operationInfoSentParam,
			(  ret ) => {}, 
			string.Empty);
	}

	/// <summary>
	/// Web経由からのイベント受信
	/// </summary>
	/// <param name="msg"></param>
	private void OnWebViewEvent( string msg )
	{
		// Each message is a prefix followed by a payload. The else-if chain handles the first
		// prefix that matches, and soundVol is checked separately afterwards.
		if( string.IsNullOrEmpty(msg)) return;
		if( msg.StartsWith( "hideBackBtn:" ) )
		{
			// isShow is true only when the payload is exactly "1". Entering a page with "1" zeroes
			// both counts and hides the back button; each later "0" adds one step that can be
			// walked back and shows the button.
			bool isShow = (msg.Replace( "hideBackBtn:", string.Empty ) == "1" );
			// 巡回ボタンによって何回戻ったか
			if( m_canImportantBackCount > 0 ) {
				m_canImportantBackCount++;
			} else {
				m_canBackCount++;
			}

			// 表示ONは入場時のみ
			if( isShow ) {
				m_canBackCount			= 0;
				m_canImportantBackCount	= 0;
			}

			// 速報を見るボタンOFF（元のページに戻ることができないため）
			if( m_operationInfoSentParam != null ) {
				// The important button is toggled only after SetupNotification has run.
				m_importantButton.SetActive( ! isShow );
			}
			m_backButton.gameObject.SetActive( ! isShow );
		}
		else if( msg.StartsWith( "mailto:" ) ) {
			// メール
			Application.OpenURL( msg );
		}
		else if( msg.StartsWith( "browser:" ) ) {
			// IBrowser
			string url = msg.Replace( "browser:", string.Empty );
			Application.OpenURL( url );
		}
		else if( msg.StartsWith( "movie:" ) ) {
			// 動画
			string movie = msg.Replace( "movie:", string.Empty );
			// The movie is stored as the web view's m_OnDestroy callback before Close destroys it.
			// Unknown movie names just close the view.
			switch( movie ) {
			case  "tutorial":
				m_WebViewObject.m_OnDestroy = () =>	{
					Util.PlayFullScreenMovie( "tutorial_move.mp4" );
				};
				break;
			case  "skill":
				m_WebViewObject.m_OnDestroy = () =>	{
					Util.PlayFullScreenMovie( "tutorial_skill.mp4" );
				};
				break;
			}
			Close( msg );
		}
		else if( msg.StartsWith( "checkPurchase:" ) ) {
			// 課金。復元検査
			bool isRestore = (int.Parse( msg.Replace( "checkPurchase:", string.Empty ) ) == 1);
			Native.RestorePurchasedItem( isRestore );
		}
		else if( msg.StartsWith( "goto:" ) ) {
			// 画面遷移 
			Singleton<SoundManager>.I.Play(SoundManager.SE.decide, false, 0f);
			// Closing comes first, which calls onClose with the whole message and reverts BGM. The
			// switch and the prefix checks below are independent, so "dungeon:5" matches no case
			// and is handled further down.
			Close( msg );
			string destination = msg.Replace( "goto:", string.Empty );
			switch( destination ) {
			case  "title":
				GlobalDataManager.GetInstance().m_CommonSaveData.read.titleSkipVersionName = string.Empty; // タイトルに戻る場合はスキップ設定を戻す
				SceneManager.GetInstance().ChangeSceneEx( SceneManager.Scene.Register );
				break;
			case  "gacha":
				SceneManager.ChangeOutGame( OutGameManager.Scene.Gacha );
				break;
			case  "portal":
				SceneManager.ChangeOutGame( OutGameManager.Scene.Portal );
				break;
			case  "inn":
				SceneManager.ChangeOutGame( OutGameManager.Scene.Inn );
				break;
			case "weapon":
				GlobalDataManager.GetInstance().isInnWeapon = true;
				SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
				break;
			case "card_edit":
				GlobalDataManager.GetInstance().isInnOpenEdit = true;
				SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
				break;
			case  "town":
				SceneManager.ChangeOutGame( OutGameManager.Scene.Town );
				break;
			case "weapon_gacha":
				SceneUtil.GotoWeaponGacha();
				break;
			case	"event_quest":
				// These flags reopen the location on arrival, mark the last quest as an event
				// quest and turn off resuming that event.
				GlobalDataManager.GetInstance().m_IsReopenLocation								  = true; // ロケーションを開くリクエストを行う
				GlobalDataManager.GetInstance().m_CommonSaveData.isLastQuestEvent				  = true; // 最後のクエストはイベントクエスト中
				GlobalDataManager.GetInstance().m_CommonSaveData.enableLastEventResume			  = false;// 最後のイベントクエスト中断状態は未使用にしておく（トップで遷移したエリアは中断を行わないようにしておく)
				OutGameManager.GetInstance().userActionLog.eventList.SetReferer( EventListActionLogModel.eRefererType.WebView ); // 遷移先をログに送る
				SceneManager.ChangeOutGame( OutGameManager.Scene.Area );
				break;
				
			case "purchase_item":
				SceneUtil.GotoGachaAndOpenItem();
				break;

			case "purchase_jewel":
				SceneUtil.GotoGachaAndOpenPurchase();
				break;
			case "mutual_follow":
				if (OutGameManager.IsValid()) {
					OutGameManager.GetInstance ().Menu.OpenMutualFollow ();
				}
				break;
			case "explore":
				// 冒険のチュートリアルクリア済みか
				if (GlobalDataManager.GetInstance ().IsExploreTutorialClear ()) {
					// 冒険へ遷移
					SceneManager.ChangeOutGame (OutGameManager.Scene.Explore);
				} else {
					// 未クリアならメッセージ表示
					UIManager.GetInstance ().CommonUI.OpenDialog ( Dialog.Type.OK, MessageManager.GetInstance ().GetMessage ( Message.Common_msg.ERR_EXPLORE_NOT_OPEN ) );
				}
				break;
			case "townStorage":
				OutGameManager.GetInstance ().Menu.OpenTownStorage (
					( bool ret ) => {
					}
				);
				break;

			case "travel":
				OutGameManager.GetInstance().ChangeScene( OutGameManager.Scene.JetTravel, true );
				break;

			case "trading_card":
				{
					// The static fields are reset to false and -1 before being filled from the
					// current quest and location, so stale values are not carried over.
					UI_TradingCardAlbum.isFromTown = false;
					UI_TradingCardAlbum.eventLocationId = -1;
					UI_TradingCardAlbum.summonQuestId = -1;

					// サモン戻りか
					if( OutGameManager.GetInstance().GetCurrentScene() == OutGameManager.Scene.SummonBattle 
						&& GlobalDataManager.GetInstance().m_CurrentQuest != null ) {

						UI_TradingCardAlbum.summonQuestId = GlobalDataManager.GetInstance().m_CurrentQuest.questId;
					}

					// エリアクエスト等、エリアからの戻り
					if( GlobalDataManager.GetInstance().m_CurrentLocation != null ) {
						// ロケーションID
						UI_TradingCardAlbum.eventLocationId = GlobalDataManager.GetInstance().m_CurrentLocation.locationId;
					}

					OutGameManager.GetInstance().ChangeScene( OutGameManager.Scene.TradingCardAlbum, true );
				}
				break;
				
			}

			if( destination.StartsWith("dungeon:")) {
				// For example, "goto:dungeon:12" stores location 12. A non-numeric id makes
				// int.Parse throw.
				GlobalDataManager.GetInstance().m_NewsTransitionLocationId = int.Parse( destination.Replace( "dungeon:", string.Empty ) );
				SceneManager.ChangeOutGame(OutGameManager.Scene.InfinitePortal);
			}
			else if( destination.StartsWith("travel:")) {
				GlobalDataManager.GetInstance().m_RuneMemoryLocationId = int.Parse( destination.Replace( "travel:", string.Empty ) );
				SceneManager.ChangeOutGame(OutGameManager.Scene.JetTravel);
			}
			else if( destination.StartsWith("runeDriver:")) {
				// Expects "world,area". For example, "3,7" sets world 3 and area 7. An empty
				// payload, fewer than two parts or a non-integer part causes no scene change.
				string newsRuneDriver = destination.Replace( "runeDriver:", string.Empty );
				if(!string.IsNullOrEmpty(newsRuneDriver)) {
					string[] result = newsRuneDriver.Split(',');
					if( result.Length > 1 ) {
						int newsRuneWorldId = 0;
						int newsRuneAreaId = 0;
						if( int.TryParse(result[0], out newsRuneWorldId) && int.TryParse(result[1], out newsRuneAreaId)) {
							GlobalDataManager.GetInstance().m_CommonSaveData.lastWorldId = newsRuneWorldId;
							GlobalDataManager.GetInstance().nextNormalAreaId = newsRuneAreaId;
							GlobalDataManager.GetInstance().IsRuneDriverStartAreaInfoView = true;
							SceneManager.ChangeOutGame(OutGameManager.Scene.RuneDriver);
						}
					}
				}
			}
		}
		else if( msg.StartsWith( "close:" ) ) {
			// ブラウザを閉じる
			Close( msg );
		}
		else if( msg.StartsWith( "openOpinionBox:" ) ) {
			// 意見ボックス
			Close( msg );
			// The opinion page opens after the browser has closed.
			OutGameManager.GetInstance().Menu.OpenOpinionPage();
		}
		else if( msg.StartsWith( "copy:" ) ) {
			// クリップボードにコピー
			string text = msg.Replace( "copy:", string.Empty );
			Native.PostClipboard( text );
		}
		else if( msg.StartsWith( "changeBgm:" ) ) {
			// BGM切り替え
			string bgm = msg.Replace( "changeBgm:", string.Empty );
			ChangeBgm( bgm );
		}
		else if( msg.StartsWith( "revertBgm:" ) ) {
			// BGM元に戻す
			RevertBgm();
		}
		// For example, "soundVol:0.5" gives volume 0.5 and decay 0.3. "soundVol:abc,1" falls back
		// to volume 1 with decay 1.
		if( msg.StartsWith( "soundVol:" ) ) {
			// サウンド音量を指定する
			string[] values = (msg.Replace( "soundVol:", string.Empty )).Split(',');
			
			// デフォルト値の取得
			float volume = (float)1;
			// A failed TryParse leaves 0 in the out variable, so the default is assigned again.
			if( float.TryParse( values[0], out volume) == false ) {
				volume = (float)1;
			}
			
			// デフォルト値の取得
			float decay_time = 0.3f;
			if( values.Length < 2 || float.TryParse( values[1], out decay_time ) == false ) {
				decay_time = 0.3f;
			}
			
			// 指定の音量を指定の減衰時間で適応する
			SetSoundVolume( volume, decay_time );
		}
	}


	/// <summary>
	/// Set by ChangeBgm and cleared only in RevertBgm's playback callback.
	/// </summary>
	private bool m_isChangeNotificationBgm  = false;		// 通知でBGM変更を行っているか

	/// <summary>
	/// 通知解析情報の送信
	/// </summary>
	public void CloseNotification() {
		// The parameter is cleared only after a successful send. After a failure it stays set, and
		// later back and important analytics can still be sent.
		if( m_operationInfoSentParam != null ) {
			m_operationInfoSentParam.UpdateAnalyzeData( NotificationOperationModel.AnalyzeType.NewsClose );
			Singleton<NetworkManager>.I.Request<NotificationOperationModel.SendParam, NotificationOperationModel>( 
				"ajax/web-analyze/send", m_operationInfoSentParam,
				(  ret ) => {
					if( ret.Error == App.Network.Error.None ) {
						m_operationInfoSentParam = null;
					}
				}, 
				string.Empty);
		}
	}

	/// <summary>
	/// ブラウザを閉じる
	/// </summary>
	/// <param name="result">Result.</param>
	public void            Close(string result)
    {
        // When not open, nothing is done, including the onClose callback. CloseNotification is a
        // separate call that callers make before this one.
        if (! IsOpen)
        {
            return;
        }

		// オンラインマルチ対戦開始時のイベント登録解除
		if( CoopManager.IsValid() ) {
			CoopManager.I.OnInvokeMatch -= this.OnInvokeMatch;
		}
		
		if (m_WebViewObject != null)
        {
		// The page is told to close before the component is destroyed.
		m_WebViewObject.EvaluateJS(onCloseJS);
            Object.Destroy(m_WebViewObject);
            m_WebViewObject = null;
        }

		//ダイアログオープン状態解除
		m_isOpenByDialog = false;

		// Volume is restored to 1 only if a soundVol message changed it.
		if( isChangeSoundVol == true ) {
			// サウンド音量を元に戻す
			SetSoundVolume(1, 0f);
		}
		RevertBgm();

		try
        {
			// Exceptions from the callback are swallowed. Clearing it in finally means it runs at
			// most once for each Open.
			if( m_OnClose != null ) {
				m_OnClose( result ) ;
			}
        }
		catch (System.Exception)
        {
        }
        finally
        {
            m_OnClose = null;
        }

		StopCoroutine( SuspendBrowseBack() );
		// The back button is re-enabled and the important button hidden, so the next Open starts
		// from this state.
		m_backButton.isEnabled = true;
		m_importantButton.SetActive (false);

		// 通知枠背景を削除
		if( notificationFrameObj != null ) {
			// The frame from Open_Impl is destroyed with the view.
			Destroy( notificationFrameObj );
		}
		m_UIObject.SetActive( false );
    }

	/// <summary>
	/// クリーンアップ
	/// </summary>
	public void Cleanup()
	{
		//! シーン遷移時はコールバックを呼ばない
		m_OnClose = null;
	}
    
    /// <summary>
    /// Returns num copies of a percent-encoded CR LF, so 2 gives "%0D%0A%0D%0A". Zero or a negative
    /// number gives an empty string.
    /// </summary>
    private string			getMailParCode( int num ) {
		string parCode = string.Empty;
		for( int i = 0; i < num; i++ ) {
			parCode += "%0D%0A";
		}
		return parCode;
	}

	/// <summary>
	/// URL置換
	/// </summary>
	public string ReplaceUrl( string srcUrl )
	{
		// Null or empty input is returned unchanged.
		if (string.IsNullOrEmpty(srcUrl))
		{
			return srcUrl;
		}
		
		// ユーザー情報置き換え
		string url = srcUrl;
		url = url.Replace ("<uid/>", GlobalDataManager.GetInstance().m_Player.info.id.ToString() );
		// This runs after the uid replacement. Every "//" in the string becomes "/", including one
		// after a scheme such as "http:".
		url = url.Replace ( "//", "/" ); // スラッシュ２つはネガティブ対策を行う
		return url; 
	}

	/// <summary>
	/// ボタンイベント
	/// </summary>
	private void OnButton( GameObject buttonObj ) {
		// Buttons are told apart only by their exact GameObject names.
		switch( buttonObj.name ) {
			case "Button (btn_back) Notification":
			{
			    CloseNotification();
			    Close( string.Empty );
			}
			break;
			case "Button (btn_browse_back) Notification":             // ブラウザに戻るボタン
			{
				if ( m_WebViewObject != null ) {
					// A press counts only if at least one interval has passed since the last
					// accepted back. m_lastBackTime starts at 0, so the first press works once
					// Time.time is 1 or more.
					if ( m_lastBackTime <= Time.time - REPEAT_BROWSE_BACK_INTERVAL ) {
						
						// The important count is spent first. For example, with important 2 and
						// normal 1: back → 1, back → 0, and the next back lowers the normal count
						// to 0 and hides the button.
						if( m_canImportantBackCount > 0 ) {
							m_canImportantBackCount--;
						} else {
							m_canBackCount--;
						}
						if( m_canBackCount <= 0 && m_canImportantBackCount <= 0 ) {
							m_backButton.gameObject.SetActive( false ); // このページで取得回数が0になったらもどらなくなる
						}
						
						m_WebViewObject.EvaluateJS( onPageBackJS );
						StopCoroutine( SuspendBrowseBack() );
						// The coroutine disables the button and records the time of this press.
						StartCoroutine( SuspendBrowseBack() );
						// 解析
						if( m_operationInfoSentParam != null ) {
							m_operationInfoSentParam.UpdateAnalyzeData( NotificationOperationModel.AnalyzeType.NewsBack );
							Singleton<NetworkManager>.I.Request<NotificationOperationModel.SendParam, NotificationOperationModel>( 
								"ajax/web-analyze/send", m_operationInfoSentParam,
								(  ret ) => {}, 
								string.Empty);
						}
					}
				}
			}
			break;
			case "Button (btn_open_important) Notification":             // 速報を見るボタン
			{
				// Pressing again while already in the important-news chain is ignored.
				if( m_canImportantBackCount <= 0 ) {	// 重要なお知らせURLを開いている場合は無視する
					// 押下効果音
					Singleton<SoundManager>.I.Play( SoundManager.SE.decide, false, 0);
					// 解析
					if( m_operationInfoSentParam != null ) {
						m_operationInfoSentParam.UpdateAnalyzeData( NotificationOperationModel.AnalyzeType.NewsImportant );
						Singleton<NetworkManager>.I.Request<NotificationOperationModel.SendParam, NotificationOperationModel>( 
							"ajax/web-analyze/send", m_operationInfoSentParam,
							(  ret ) => {}, 
							string.Empty);
					}
					
					// With a count of 1, one back press leads back from the important page. The
					// button hides then unless m_canBackCount is still above zero.
					m_canImportantBackCount = 1;
					m_backButton.gameObject.SetActive( true );
					m_WebViewObject.LoadURL( GetUrl(GlobalDataManager.NotificationUrl_important_News) );
				}
			}
			break;
		}
	}

	/// <summary>
	/// アプリ一時停止時イベント
	/// </summary>
	void OnApplicationPause(bool paused) {
		// Runs on both pause and resume, since the flag is not checked.
		if( m_WebViewObject != null ) {
			m_WebViewObject.EvaluateJS( onSleepJS );
		}
	}

	bool isChangeSoundVol = false;

	#region サウンド調整
	/// <summary>
	/// サウンドボリューム設定
	/// </summary>
	private void SetSoundVolume( float vol = 1.0f, float fadeTime = 0.0f ) {
		// A value of exactly 1 only sets the rate and leaves isChangeSoundVol as it was. Any other
		// value clamps negatives to 0, sets the flag and installs a restore callback.
		float volume = vol;
		
		if( volume != 1.0f ) {
			if( volume < 0.0f ) { volume = 0.0f; }
			
			if( vol != 1.0f ) {
				isChangeSoundVol = true;
			} else {
				isChangeSoundVol = false;
			}

			// This replaces any m_OnDestroy that a movie message set earlier.
			m_WebViewObject.m_OnDestroy = () => {
				if( m_WebViewObject != null ) {
					m_WebViewObject.EvaluateJS( onCloseJS );
				}

				// サウンド音量を元に戻す
				if( isChangeSoundVol ) {
					SetSoundVolume( 1, 0f );
				}
			};

		}
		// Values above 1 are passed through without clamping.
		SoundManager.GetInstance().SetSoundVolumeRate( volume );
	}
	#endregion

	/// <summary>
	/// マルチ対戦時のイベント
	/// </summary>
	void OnInvokeMatch( ) {
		// 対戦時には操作中のブラウザを閉じる
		Close( string.Empty );
	}

	/// <summary>
	/// BGMと変更
	/// </summary>
	void ChangeBgm( string bgm ) {
		// Does nothing when closed or when the track is already playing. Enum.Parse throws on a
		// name that is not a SoundManager.BGM, and the enum's default value is ignored.
		if( this.IsOpen == false ) return;

		// 再生中のものならなにもしない
		if( SoundManager.GetInstance().m_CurrentBgm == bgm ) return;

		// BGM解析
		SoundManager.BGM check = (SoundManager.BGM)System.Enum.Parse(typeof(SoundManager.BGM), bgm);
		// 既定値の場合は何もしない
		if( check == default(SoundManager.BGM) ) return;

        // ※BGM変更時に元に戻すフラグが初期化されてしまう為、ここに追加しました
        // (強制的にfalseにしているので。)
        m_isChangeNotificationBgm = true;
        
		//再生して終了
		SoundManager.GetInstance().PlayWithoutCheck(bgm, true, null, false );
	}

	/// <summary>
	/// BGMを元に戻す
	/// </summary>
	void RevertBgm() {
		if( m_isChangeNotificationBgm == false ) return; // 通知でなにもしていない場合は処理しない

		// The track saved at open time is played again. The change flag clears only when playback
		// reports completion.
		SoundManager.GetInstance().PlayWithoutCheck(m_revertBgm, true, () => { 
			m_isChangeNotificationBgm = false;
		}, false );
	}

	/// <summary>
	/// 戻るボタンが押下可能になるまで等待たせる
	/// </summary>
	IEnumerator SuspendBrowseBack() {
		// Disabling the button and recording the time together enforce the interval that OnButton
		// checks.
		m_backButton.isEnabled = false;
		m_lastBackTime = Time.time;
		yield return new WaitForSeconds( REPEAT_BROWSE_BACK_INTERVAL );
		m_backButton.isEnabled = true;
	}
}
