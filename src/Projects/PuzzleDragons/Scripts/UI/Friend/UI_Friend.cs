/*
 * Runs the friend screen. It has a top page with follow and follower counts and a message badge,
 * plus follow, follower, search, message-list and message-history pages. disableAllPages hides
 * every page root before one of them is shown. Open loads the top summary through
 * RequestFriendTop, which also decides whether sorting is offered, and shows the top page only
 * after that. Each list page is built by CreateFriendList and RequestFriendList: they pick an
 * "ajax/friend/" endpoint by display type, destroy the previous list, and instantiate a prefab
 * whose callbacks lead back here for paging, detail dialogs and follow changes. Follow, unfollow,
 * delete-follow and favorite requests update the shared FriendInfo and the locally held counts.
 * Most unhandled network errors open a Yes/No dialog that either repeats the call or switches to
 * the fatal scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;



/// <summary>
/// フレンド画面.
/// </summary>
public class UI_Friend : UIController
{
	// 表示用に取得したデータ
	private FriendTopModel.Param m_FriendTopParam = null;

    #region UI References

    /// <summary>
    /// One of the six page roots that disableAllPages turns off together. Each screen state is one
    /// active root plus whatever dialog is open on top of it.
    /// </summary>
    [SerializeField]
    private GameObject m_TopPage = null;
    [SerializeField]
    private GameObject m_FollowPage = null;
    [SerializeField]
    private GameObject m_FollowerPage = null;
    [SerializeField]
    private GameObject m_SearchPage = null;
    [SerializeField]
    private GameObject m_MessagePage = null;
    [SerializeField]
    private GameObject m_MessageDetailPage = null;

    /// <summary>
    /// フォローボタン.
    /// </summary>
    [SerializeField]
    private UIButton m_TopFollowButton = null;

    /// <summary>
    /// フォロワーボタン.
    /// </summary>
    [SerializeField]
    private UIButton m_TopFollowerButton = null;

    /// <summary>
    /// 探すボタン.
    /// </summary>
    [SerializeField]
    private UIButton m_TopSearchButton = null;

    /// <summary>
    /// メッセージ送信ボタン.
    /// </summary>
    [SerializeField]
    private UIButton m_TopMessageButton = null;
    
    #region Top page UI referencess
    
    // フォロー用の数値
    [SerializeField]
    private UILabel m_LabelFollowNum = null;     // フォロー数
    
    /// <summary>
    /// Filled by RefreshFriendTopInfo from m_FriendTopParam. It shows "-" while that data has not
    /// arrived yet.
    /// </summary>
    [SerializeField]
    private UILabel m_LabelFollowMax = null;     // フォロー上限数
    
    // フォロワー用の数値
    [SerializeField]
    private UILabel m_LabelFollowerNum = null;   // フォロワー数
    
    [SerializeField]
    private UILabel m_LabelFollowerMax = null;   // フォロワー上限数
    
    /// <summary>
    /// Shows the player's global unread count only once the player's name has been set; otherwise
    /// RefreshFriendTopInfo sets it to 0.
    /// </summary>
    [SerializeField]
    private UIController.UIBadge m_BadgeMessage = null;

    #endregion Top page UI references

    
    #region FollowerPage UI references
    
    #endregion FollowerPage UI references



    #region SearchPage UI referenecs

    /// <summary>
    /// Anchors under which CreateFriendList parents the newly instantiated list prefab, one for the
    /// follow list and one for the follower list.
    /// </summary>
    [SerializeField]
    private UnityEngine.GameObject m_FollowPlaceFriendList = null;
    
    [SerializeField]
    private UnityEngine.GameObject m_FollowerPlaceFriendList = null;

    /// <summary>
    /// 探す[名前]の文字入力Label
    /// </summary>
    [SerializeField]
    private UILabel m_SearchInput = null;

    /// <summary>
    /// 探すフレンドリスト配置場所.
    /// </summary>
    [SerializeField]
    private UnityEngine.GameObject m_SearchPlaceFriendList = null;

    /// <summary>
    /// 探すダイアログのパネル.
    /// </summary>
    [SerializeField]
    private UIPanel m_SearchPanel = null;

    /// <summary>
    /// 探すダイアログ.
    /// </summary>
    [SerializeField]
    private UnityEngine.GameObject m_SearchDialog = null;

    #endregion SearchPage UI references


    #region MessagePage UI references

    /// <summary>
    /// メッセージ送信ダイアログ配置場所.
    /// </summary>
    [SerializeField]
    private GameObject m_MessagePlaceFriendList = null;
    
    /// <summary>
    /// Set by SetupMessegeFriendSortButtonLabel so that it names the current m_messageSort mode.
    /// </summary>
    [SerializeField]
    private UILabel m_messageFriendSortButtonLabel = null;

    /// <summary>
    /// メッセージ送信ダイアログ内の文字入力（注：UIInput）.
    /// </summary>
    [SerializeField]
    private UIInput m_MessageDetailInput = null;

    /// <summary>
    /// メッセージ送信ダイアログ内の文字入力Label（対象がグループ内の全員のときに使用）.
    /// </summary>
    [SerializeField]
    private UILabel m_MessageDetailInputLabel = null;

    /// <summary>
    /// メッセージ送信ダイアログ内の決定ボタン.
    /// </summary>
    [SerializeField]
    private UIButton m_MessageDetailSendButton = null;

    #endregion MessagePage UI references


    #region MessageDetailPage UI references

    /// <summary>
    /// メッセージ送信ダイアログ配置場所.
    /// </summary>
    [SerializeField]
    private GameObject m_MessageDetailPlaceMessageList = null;

    /// <summary>
    /// 通常のフレンドリスト.
    /// </summary>
    [SerializeField]
    private GameObject m_FriendListPrefab = null;

    /// <summary>
    /// 短縮版のフレンドリスト.
    /// </summary>
    [SerializeField]
    private GameObject m_FriendListSearchPrefab = null;

    /// <summary>
    /// メッセージリスト.
    /// </summary>
    [SerializeField]
    private GameObject m_FriendMessageListPrefab = null;

    /// <summary>
    /// フレンド詳細ダイアログ.
    /// </summary>
    [SerializeField]
    private GameObject m_FriendDetailPrefab = null;

    #endregion MessageDetailPage UI references
    #endregion UI Reference




    /// <summary>
    /// The single live list instance. CreateFriendList replaces it on every successful load and
    /// destroys the old one. ExeSendMessageAll reads its recipients from it, and the detail dialog
    /// and the message history refresh it after changes.
    /// </summary>
    private UI_FriendList m_FriendList = null;
    /// <summary>
    /// FriendListのページ.
    /// </summary>
    private int m_FriendListPage = 0;
    /// <summary>
    /// GameObject of the current message-history list. ExeSendMessage takes the recipient's
    /// FriendInfo from its UI_FriendMessageList component, so this must be built before a message
    /// can be sent.
    /// </summary>
    private GameObject m_FriendMessageList = null;
    /// <summary>
    /// FriendMessageListのページ.
    /// </summary>
    private int m_FriendMessageListPage = 0;

    /// <summary>
    /// [= m_Page]
    /// </summary>
    private int m_Page = 0;
    /// <summary>
    /// [= m_PageNumMax]
    /// </summary>
    private int m_PageNumMax = 0;
    private enum Place
    {
        FOLLOWING = 0,
        FOLLOWER,
        SEARCH,
        MESSAGE,
        INVITATION,
    }

    /// <summary>
    /// フォロワーページ開いてる？.
    /// </summary>
    private bool m_IsFollowerPage = false;

    /// <summary>
    /// Copied from the friend-top response. When false, RequestFriendList sends no sort flags, and
    /// the sort button stays hidden.
    /// </summary>
    public bool IsSortEneble{ get; private set; }	//ソートが出来る？出来ない？

    /// <summary>
    /// メッセージフレンドのソート種類.
    /// </summary>
    public enum MessageSort
    {
        /// <summary>
        /// The order of these values drives the cycle in OnButton_MessageFriendSort.
        /// </summary>
        NoRead,   // 未読優先
        Favorite, // お気に入り優先
        /// <summary>
        /// Not a real mode: it is the count of modes and serves as the modulus when cycling.
        /// </summary>
        Max,
    }

    /// <summary>
    /// Shown only when IsSortEneble is true; RequestFriendTop toggles its GameObject.
    /// </summary>
    [SerializeField]
    private UIButton m_messageFriendSortButton = null;
    /// <summary>
    /// Starts at NoRead and is only changed by OnButton_MessageFriendSort. RequestFriendList reads
    /// it for MESSAGE requests when sorting is enabled.
    /// </summary>
    private MessageSort m_messageSort = MessageSort.NoRead;


    // Use this for initialization
    void Start ()
    {
	    
	}

	/// <summary>
	/// UI オープン時に処理の終了を呼ぶと同時に不要なメニューを非表示にします。
	/// </summary>
	/// <param name="onComplete">オープン処理終了コールバック.</param>
	public override void Open(System.Action<bool> onComplete)
	{
		
		// Menus and BGM are set up and onComplete(true) is reported before any friend data loads,
		// so the screen counts as open while RequestFriendTop is still in flight.
		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		Singleton<SoundManager>.I.Play(SoundManager.BGM.Menu, true);
		// オープン処理終了コールバック
		onComplete(true);
		
		// Disable pages
		this.disableAllPages();

		// フレンド情報取得リクエスト
		this.RequestFriendTop (() => {
			// The top page appears only after the friend-top request succeeds. Until then every
			// page root stays hidden.
			this.OpenTopPage();
		});

	}

	/// <summary>
	/// Close UI.
	/// </summary>
	public override void Close()
	{
		// Enable/Disable
		gameObject.SetActive(false);
	}

    /// <summary>
    /// Topページの表示.
    /// </summary>
    public void OpenTopPage()
    {
        // Hides all other pages first. Error handlers elsewhere call this method to fall back to
        // the top page.
        this.disableAllPages();

        this.m_TopPage.SetActive(true);

        // 表示更新するために
        this.RefreshFriendTopInfo();
    }

    /// <summary>
    /// フレンドページの表示更新.
    /// </summary>
    private void RefreshFriendTopInfo()
    {
        // 表示更新するために
        if (this.m_FriendTopParam != null)
        {
            // フォローの表示更新
            this.m_LabelFollowNum.text = this.m_FriendTopParam.followNum.ToString();
            // followMaxNum and followerMaxNum are shown as the server sends them; nothing here
            // compares them with the current counts.
            this.m_LabelFollowMax.text = this.m_FriendTopParam.followMaxNum.ToString();

            // フォロワーの表示更新
            this.m_LabelFollowerNum.text = this.m_FriendTopParam.followerNum.ToString();
            this.m_LabelFollowerMax.text = this.m_FriendTopParam.followerMaxNum.ToString();
        }
        else
        {
            // フォローの表示更新
            this.m_LabelFollowNum.text = "-";
            // The "-" placeholders cover the time before RequestFriendTop has stored a response.
            this.m_LabelFollowMax.text = "-";

            // フォロワーの表示更新
            this.m_LabelFollowerNum.text = "-";
            this.m_LabelFollowerMax.text = "-";
        }

        // メッセージバッチ
		if( Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName ){
			// The unread count comes from the global player status, which CreateFriendMessageList
			// lowers after each history view, so calling this again reflects messages just read.
			this.m_BadgeMessage.SetNum(Singleton<GlobalDataManager>.I.m_Player.status.noReadNum);
		}else{
			// 名前が未入力の場合はフレンド機能自体が開放されていないため、０固定
			this.m_BadgeMessage.SetNum(0);
		}
    }

    /// <summary>
    /// フォローページの表示.
    /// </summary>
    public void OpenFollowPage()
    {
        // The fading variants do nothing while OutGameManager reports a scene change. The
        // WithoutFade variants skip this guard.
        if (Singleton<OutGameManager>.I.IsChangingScene())
        {
            return;
        }

        // Records which list is open so that the delete-follow handler in OpenFriendDetailDialog
        // reloads the same list.
        this.m_IsFollowerPage = false;

        // フレンドリスト作成
        this.CreateFriendList(UI_FriendList.DispType.FOLLOW, 0, true);
    }

    /// <summary>
    /// フォローページの表示（フェードなし）.
    /// </summary>
    public void OpenFollowPageWithoutFade()
    {
        // Passing false makes CreateFriendList raise FrontalCollider instead of fading the screen.
        this.m_IsFollowerPage = false;

        // フレンドリスト作成
        this.CreateFriendList(UI_FriendList.DispType.FOLLOW, 0, false);
    }

    /// <summary>
    /// フォロワーページの表示.
    /// </summary>
    public void OpenFollowerPage()
    {
        if (Singleton<OutGameManager>.I.IsChangingScene())
        {
            return;
        }

        // Marks the follower list as current before its request starts, even though the page
        // itself appears only when the response arrives.
        this.m_IsFollowerPage = true;

        // フレンドリスト作成
        this.CreateFriendList(UI_FriendList.DispType.FOLLOWER, 0, true);
    }

    /// <summary>
    /// フォロワーページの表示（フェードなし）.
    /// </summary>
    public void OpenFollowerPageWithoutFade()
    {
        // Same as OpenFollowerPage, but without the scene-change guard and without the fade.
        this.m_IsFollowerPage = true;

        // フレンドリスト作成
        this.CreateFriendList(UI_FriendList.DispType.FOLLOWER, 0, false);
    }

    /// <summary>
    /// 探す[検索]リストページの表示.
    /// </summary>
    public void OpenSearchPage()
    {
        // Only shows the search page; no request is made here. A result list is built later by
        // SearchByLevel or SearchByName, and any list left over from another page is destroyed.
        this.disableAllPages();

        // 「探す」ページの場合は、検索フォームを使わないので、ぶっちゃけ表示するだけ.
        this.m_SearchPage.SetActive(true);

        // 前回表示していたフレンドリストがあったら、忘れる
        if (this.m_FriendList != null)
        {
            // 前リスト削除.
            Destroy(this.m_FriendList.gameObject);
        }
    }
    /// <summary>
    /// 探す[名前]ダイアログを開く.
    /// </summary>
    public void OpenSearchDialog()
    {
        // 「ダイアログ表示中」か　OR　「中間背景の生成中」だったら表示しなくていいや.
        if (this.m_SearchPanel.gameObject.activeInHierarchy == false &&
            Singleton<OutGameManager>.I.IsChangingScene() == false)
        {
            // 表示オブジェクトをアクティブ化.
            this.m_SearchPanel.gameObject.SetActive(true);

            // アニメーションで表示.
            this.m_SearchDialog.transform.localScale = Vector3.zero;
            // The scale is reset to zero first, so each opening grows from nothing to full size
            // over 0.5 seconds in local space.
            iTween.ScaleTo(
                this.m_SearchDialog.gameObject,
                iTween.Hash(
                    "scale",   Vector3.one,
                    "time",    0.5f,
                    "islocal", true));
        }
    }

    /// <summary>
    /// 探す[名前]ダイアログを閉じる.
    /// </summary>
    public void CloseSearchDialog()
    {
        // 表示中だったら表示しなくていいや.
        if (this.m_SearchPanel.gameObject.activeInHierarchy == true)
        {
            // 表示状態だったら縮小してから.
            this.m_SearchDialog.transform.localScale = Vector3.one;
            // The panel is deactivated only in oncomplete, after the 0.5-second shrink.
            // activeInHierarchy therefore stays true until then, and OpenSearchDialog does nothing
            // during the animation.
            iTween.ScaleTo(
                this.m_SearchDialog.gameObject,
                iTween.Hash(
                    "scale",      Vector3.zero,
                    "time",       0.5f,
                    "islocal",    true,
                    "oncomplete", new Action(() =>
                                                {
                                                    // 非表示オブジェクトに.
                                                    this.m_SearchPanel.gameObject.SetActive(false);
                                                })));
        }
    }

    /// <summary>
    /// 探すリストページの「近い順に探す」を実行.
    /// </summary>
    public void SearchByLevel()
    {
        // The level search always starts at page 0. RequestFriendList adds the player's level to
        // the request, and later pages come through OnRequestNextFriendListPage.
        int page = 0;

        // フレンドリスト作成.
        this.CreateFriendList(UI_FriendList.DispType.SEARCH_BY_LEVEL, page, false);
    }

    /// <summary>
    /// 探すリストページの「名前を指定して探す」を実行.
    /// </summary>
    public void SearchByName()
    {
        // 入力チェック.
        if (this.m_SearchInput.text.Trim().Length == 0)
        {
            // 入力された文字がないときはエラーダイアログ表示.
            Singleton<UIManager>.I.CommonUI.OpenDialog(
                    Dialog.Type.OK,
                    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_WARN_INPUT_NAME),
                    new Action<Dialog.Result>(sel =>
                    {
                        // 文字入力クリア.
                        this.m_SearchInput.text = string.Empty;
                    }));
        }
        else if (this.m_SearchInput.text.Length > 40)
        {
            // 入力された文字が長すぎる時はエラーダイアログ表示.
            Singleton<UIManager>.I.CommonUI.OpenDialog(
                    Dialog.Type.OK,
                    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_WARN_TOO_LONG_NAME),
                    new Action<Dialog.Result>(sel =>
                    {
                        // 文字入力クリア.
                        this.m_SearchInput.text = string.Empty;
                    }));
        }
        else
        {
            // フレンドリスト作成.
            this.CreateFriendList(UI_FriendList.DispType.SEARCH_BY_NAME, 0, false);
        }
    }
    
    
    /// <summary>
    /// メッセージ送信ページの表示.
    /// </summary>
    public void OpenMessagePage()
    {
        // If a scene change is under way, the call does nothing at all, with no dialog.
        if (!Singleton<OutGameManager>.I.IsChangingScene())
        {
            // Shows a privacy caution. Only a Yes answer builds the message friend list, with a
            // fade; No just closes the dialog.
            System.Action callback = () =>
            {
                // ダイアログを開く
                Singleton<UIManager>.I.CommonUI.OpenDialog(
                    Dialog.Type.YesNo,
                    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_FRIEND_MESSAGE_PRIVACY_CAUTION),
                    new Action<Dialog.Result>(sel =>
                        {
                            // Dialog.Result values other than Yes leave the current page as it is.
                            if (sel == Dialog.Result.Yes)
                            {
                                // フレンドリスト作成
                                this.CreateFriendList(UI_FriendList.DispType.MESSAGE, 0, true);
                            }
                        }));
            };
            // The caution and the list are reached only for a user with a registered birthday.
            if (UI_InputBirthday.hasUserRegisterBirthDay()) {
                callback ();
            } else {
                // After registration, OpenMessagePage runs again from the start, so the
                // scene-change guard and the birthday check are evaluated once more before the
                // caution dialog.
                this.CheckBirthday (() => {
                    this.OpenMessagePage();
                });
            }
        }
    }
    
    /// <summary>
    /// Instantiates the birthday-input prefab from Resources and reports through oncomplete only
    /// when the user registers. oncomplete may be null, in which case registration just closes the
    /// prefab.
    /// </summary>
    private void CheckBirthday (System.Action oncomplete=null){
        // 誕生日登録プレファブ化
        UnityEngine.GameObject obj = UnityEngine.Object.Instantiate (UnityEngine.Resources.Load ("UI/Prefabs/UI_InputBirthday")) as UnityEngine.GameObject;
        
        // The prefab is parented to the system GUI camera, not to this screen, and reset to unit
        // scale at the origin. Because of that, it is not hidden by disableAllPages.
        obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
        obj.transform.localScale = UnityEngine.Vector3.one;
        obj.transform.localPosition = UnityEngine.Vector3.zero;
        UI_InputBirthday inputBirthday = obj.GetComponent<UI_InputBirthday> ();
        inputBirthday.Setup ();
        // Both outcomes destroy the prefab. Declining shows a warning dialog and does not call
        // oncomplete, so the message page is not opened.
        inputBirthday.m_OnClose = delegate(bool bRegister) {
            if (bRegister) {
                UnityEngine.Object.Destroy(inputBirthday.gameObject);
                if( null != oncomplete){
                    oncomplete();
                    
                }
            } else {
                UnityEngine.Object.Destroy(inputBirthday.gameObject);
                Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage (Message.Common_msg.SYS_WARN_BIRTHDAY_TO_SEND_MSG));
            }
        };
    }
    /// <summary>
    /// メッセージ送信ページの表示（フェードなし）.
    /// <remarks>フレンド詳細のタブ切り替え時専用。通常は使わないように。</remarks>
    /// </summary>
    public void OpenMessagePageWithoutFade()
    {
        // ページIDから対象となるページを表示.
        this.disableAllPages();
        // Only switches the visible root. No request is made, so the message page shows whatever
        // its anchor currently holds.
        this.m_MessagePage.SetActive(true);
    }

    /// <summary>
    /// 全員に送る.
    /// </summary>
    public void ExeSendMessageAll()
    {
        // 入力チェック.
        if (this.m_MessageDetailInputLabel.text.Trim().Length == 0)
        {
            // 入力された文字がないときはエラーダイアログ表示.
            Singleton<UIManager>.I.CommonUI.OpenDialog(
                    Dialog.Type.OK,
                    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_WARN_INPUT_MESSAGE),
                    new Action<Dialog.Result>(sel =>
                    {
                        // 文字入力クリア.
                        this.m_MessageDetailInputLabel.text = string.Empty;
                    }));
        }
        else if (this.m_MessageDetailInputLabel.text.Length > 40)
        {
            // 入力された文字が長すぎる時はエラーダイアログ表示.
            Singleton<UIManager>.I.CommonUI.OpenDialog(
                    Dialog.Type.OK,
                    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_WARN_TOO_LONG_MESSAGE),
                    new Action<Dialog.Result>(sel =>
                    {
                        // 文字入力クリア.
                        this.m_MessageDetailInputLabel.text = string.Empty;
                    }));
        }
        else
        {
            // 送信パラメータ初期化.
            MessagePost send = new MessagePost();

            // 送信相手のIDリスト作成
            List<int> targetFriendUserIdList = new List<int>();
            // Recipients are all items currently held by m_FriendList, so only the pages loaded so
            // far are included. For example, a list with 3 loaded items yields 3 ids.
            foreach (UI_FriendListItem fl in this.m_FriendList.m_ItemList)
            {
                targetFriendUserIdList.Add(fl.m_FriendInfo.userInfo.id);
            }
            // Unlike ExeSendMessage, the label text is assigned below without trimming or
            // escaping.
            send.friendUserIdList = targetFriendUserIdList;

            // メッセージ設定
            send.message = this.m_MessageDetailInputLabel.text;

            // Raised before the request; the response callback lowers it first, whatever the
            // outcome.
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

            // メッセージ送信リクエスト
            NetworkManager networkMgr = Singleton<NetworkManager>.I;
            // Shares the endpoint with ExeSendMessage; the server receives every id in
            // friendUserIdList along with one message.
            networkMgr.Request<MessagePost, FriendModel>(
                "ajax/friend/sendmessage", send,
                ret =>
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                        // Only the None case clears the input. Every error case keeps the text so
                        // that it can be sent again.
                        switch (ret.Error)
                        {
                            case App.Network.Error.None:
                                this.m_MessageDetailInputLabel.text = string.Empty;
                                break;

                            // 該当データのDB処理エラー系は、Topに戻る.
                            case App.Network.Error.ERR_FRIEND_MESSAGE_DETAIL_LIST_DB_ERROR:
                                // This database error abandons the current page; once the dialog
                                // is closed, the screen returns to the top page.
                                Singleton<UIManager>.I.CommonUI.OpenDialog(
                                        Dialog.Type.OK,
                                        ret.Error,
                                        new Action<Dialog.Result>(sel =>
                                        {
                                            // フレンドトップに戻す.
                                            this.OpenTopPage();
                                        }));
                                break;

                            // NGワードエラー.
                            case App.Network.Error.ERR_WCAT_INVALID_WORD:
                                // For the invalid-word error the dialog has no callback, so the
                                // user stays on the page with the text intact.
                                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
                                break;

                            // その他はリロードか強制終了.
                            default:
                                Singleton<UIManager>.I.CommonUI.OpenDialog(
                                        Dialog.Type.YesNo,
                                        ret.Error,
                                        new Action<Dialog.Result>(sel =>
                                        {
                                            if (sel == Dialog.Result.Yes)
                                            {
                                                // Retrying re-runs the whole method, including
                                                // validation, against the label text as it is at
                                                // that moment.
                                                this.ExeSendMessageAll();
                                            }
                                            else
                                            {
                                                // 強制終了.
                                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                            }
                                        }));
                                break;
                        }
                    }, string.Empty);
        }
    }
    
    /// <summary>
    /// メッセージをソート.
    /// </summary>
    public void OnButton_MessageFriendSort()
    {
        // ソート種類を変更する
        this.m_messageSort = (MessageSort)(((int)this.m_messageSort + 1) % (int)MessageSort.Max);
        
        // m_messageSort has just advanced modulo Max: NoRead (0) becomes (0+1)%2 = 1, Favorite,
        // and Favorite (1) becomes 2%2 = 0, NoRead. The label is updated before the reload, so it
        // already names the mode the new request uses.
        this.SetupMessegeFriendSortButtonLabel();

        // フレンドリスト作成.
        this.CreateFriendList(UI_FriendList.DispType.MESSAGE, 0, false);
    }
    
    private void SetupMessegeFriendSortButtonLabel()
    {
        // BLANK is the fallback message id for any value that has no case below, Max included.
        Message.Common_msg msgId = Message.Common_msg.BLANK;
        switch (this.m_messageSort)
        {
            case MessageSort.NoRead:   msgId = Message.Common_msg.FRIEND_MESSAGE_SORT_NOREAD; break;
            case MessageSort.Favorite: msgId = Message.Common_msg.CMN_FAVORITE; break;
            default: break;
        }

        // The text is resolved through MessageManager, so the label follows the message table
        // rather than a fixed string.
        this.m_messageFriendSortButtonLabel.text = Singleton<MessageManager>.I.GetMessage(msgId);
    }
    
    /// <summary>
    /// メッセージコール.
    /// </summary>
    private void OpenMessageDetailPage(FriendInfo friendInfo, int page, bool bWithFade)
    {
		// A friend who is not permitted gets a dialog built from prohibitMessage, with each "@@"
		// turned into a line break, and no history request is made. In the permitted case, the
		// history is built from page 0 whatever page is passed in.
		if( !friendInfo.IsPermitted ){	
			string strMsg = friendInfo.prohibitMessage.Replace("@@", "\n");
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, strMsg);
			return;
		}

        // 文字入力の初期化.
        this.m_MessageDetailInputLabel.text = string.Empty;

        // 対象UIDをチェック.(NPCに送信できないので...)
        if (friendInfo.userInfo.id <= 0)
        {
            // 送信ボタンの非表示.
            this.m_MessageDetailInput.gameObject.SetActive(false);
            // A user id of 0 or below hides both the input and the send button, so ExeSendMessage
            // cannot be triggered for that entry. The history is still loaded.
            this.m_MessageDetailSendButton.gameObject.SetActive(false);
        }
        else
        {
            // 送信ボタンの表示.
            this.m_MessageDetailInput.gameObject.SetActive(true);
            // Both controls are re-enabled for a normal user, because a previous NPC entry may
            // have hidden them.
            this.m_MessageDetailSendButton.gameObject.SetActive(true);
        }

        // フレンドメッセージリスト作成.
        this.CreateFriendMessageList(friendInfo, 0, bWithFade);
    }

    /// <summary>
    /// フレンドの詳細ダイアログ呼出.
    /// </summary>
    /// <param name="friendInfo">該当フレンドのデータ</param>
    private void OpenFriendDetailDialog(FriendInfo friendInfo)
    {
        // インスタンス作成.
        GameObject friendDetailObj = (GameObject)Instantiate(this.m_FriendDetailPrefab);
        // Parented to this screen and reset to zero position and unit scale. The dialog stays
        // until its close handler destroys it.
        friendDetailObj.transform.parent = this.transform;
        friendDetailObj.transform.localPosition = Vector3.zero;
        friendDetailObj.transform.localScale = Vector3.one;
        UI_FriendDetail friendDetail = friendDetailObj.GetComponent<UI_FriendDetail>();

        // The second argument is passed as null; every interaction is instead wired through the
        // m_OnButton delegates assigned below.
        friendDetail.Open(friendInfo, null);

        // Closing waits for the dialog's own Close completion before destroying the instance.
        friendDetail.m_OnButtonClose = delegate(UI_FriendDetail _friendDetail)
            {
                friendDetail.Close(() =>
                    {
                        Destroy(friendDetailObj);
                    });
            };

        // Once ExecFollow succeeds, the dialog, every list item and the top-page follow count are
        // refreshed. On error paths onComplete is not called, so nothing changes.
        friendDetail.m_OnButtonFollow = delegate(UI_FriendDetail _friendDetail)
            {
                // フォロー・フォロー解除処理
                this.ExecFollow(friendInfo, _ =>
                    {
                        // Dialog表示更新
                        friendDetail.UpdateView();

                        // リスト更新
                        if (this.m_FriendList != null)
                        {
                            this.m_FriendList.UpdateAllItems();
                        }

                        this.OnFollowSuccess();
                    });
            };

        // Mirrors the follow handler; OnUnfollowSuccess lowers the follow count by one.
        friendDetail.m_OnButtonUnFollow = delegate(UI_FriendDetail _friendDetail)
            {
                this.ExecUnfollow(friendInfo, _ =>
                    {
                        // Dialog表示更新
                        friendDetail.UpdateView();

                        // リスト更新
                        if (this.m_FriendList != null)
                        {
                            this.m_FriendList.UpdateAllItems();
                        }

                        this.OnUnfollowSuccess();
                    });
            };

        // フォローを外される.
        friendDetail.m_OnButtonDeleteFollow = delegate(UI_FriendDetail _friendDetail)
            {
                // On success the dialog is closed and the current list is requested again with a
                // fade. The UpdateAllItems call below still runs on the old list, because the new
                // one replaces it only when the response arrives.
                this.ExecDeleteFollow(friendInfo, _=>
                    {
                        // Dialog表示更新
                        friendDetail.UpdateView();

                        // ダイアログ閉じる
                        friendDetail.Close(() =>
                            {
                                Destroy(friendDetailObj);
                            });

                        // 必ずリストを再描画させるため
                        if (this.m_IsFollowerPage)
                        {
                            // m_IsFollowerPage decides which list is reloaded. Both reload calls
                            // are skipped silently during a scene change.
                            this.OpenFollowerPage();
                        }
                        else
                        {
                            this.OpenFollowPage();
                        }

                        if (this.m_FriendList != null)
                        {
                            this.m_FriendList.UpdateAllItems();
                        }

                        // Lowers the follower count, not the follow count, even though
                        // ExecDeleteFollow also clears friendInfo.following.
                        this.OnDeleteFollowSuccess();
                    });
            };
        // お気に入り登録
        friendDetail.m_OnButtonFavorite = delegate(UI_FriendDetail detail)
            {
                // ExecFavorite with true registers the favorite, and only this friend's item in
                // the list is redrawn.
                this.ExecFavorite(friendInfo, true, info =>
                    {
                        // Dialog表示更新
                        friendDetail.UpdateView();
                        
                        // リスト更新
                        if (this.m_FriendList != null)
                        {
                            // UpdateItem receives the same FriendInfo object that ExecFavorite
                            // changed, so the item reads the new IsFavorite value.
                            this.m_FriendList.UpdateItem(friendInfo);
                        }
                    });
            };
        // お気に入り解除
        friendDetail.m_OnButtonUnFavorite = delegate(UI_FriendDetail detail)
            {
                this.ExecFavorite(friendInfo, false, info =>
                    {
                        // Dialog表示更新
                        friendDetail.UpdateView();
                        
                        // リスト更新
                        if (this.m_FriendList != null)
                        {
                            this.m_FriendList.UpdateItem(friendInfo);
                        }
                    });
            };
    }

  
    ////////// data model //////////

    /// <summary>
    /// フレンドページのソート、検索、ページ送りで使用するpost用データクラス.
    /// </summary>
    public class ListPost
    {
		/// <summary>
		/// Only the fields that matter for each endpoint are set by RequestFriendList. Unset ints
		/// go out as 0 and the name as null, and the sort flags are 1 when active.
		/// </summary>
		public int page;
		public int level;
        public string name;
	    public int sortFavorite;
	    public int sortNoRead;
    }

    /// <summary>
    /// メッセージ送信で使用するpost用データクラス.
    /// </summary>
    public class MessagePost
    {
        /// <summary>
        /// Created as an empty list so that ExeSendMessage can Add to it directly;
        /// ExeSendMessageAll replaces it with a list of its own.
        /// </summary>
        public List<int> friendUserIdList = new List<int>();
        public string    message;
    }

    /// <summary>
    /// メッセージ履歴取得で使用するpost用データクラス.
    /// </summary>
    public class MessageDetailPost
    {
        /// <summary>
        /// Identifies whose history to fetch and which page; filled by RequestMessageList.
        /// </summary>
        public int friendUserId;
        public int page;
    }

    /// <summary>
    /// Only the local copy is changed, which saves a new friend-top request. When no top data has
    /// been loaded, nothing happens.
    /// </summary>
    private void OnFollowSuccess()
    {
        if (this.m_FriendTopParam != null)
        {
            this.m_FriendTopParam.followNum++;
            this.RefreshFriendTopInfo();
        }
    }

    /// <summary>
    /// Decrements without a lower bound, unlike OnDeleteFollowSuccess.
    /// </summary>
    private void OnUnfollowSuccess()
    {
        if (this.m_FriendTopParam != null)
        {
            this.m_FriendTopParam.followNum--;
            this.RefreshFriendTopInfo();
        }
    }

    private void OnDeleteFollowSuccess()
    {
        if (this.m_FriendTopParam != null)
        {
            // The follower count is kept at 0 or above. For example, followerNum 0 stays 0, while
            // 3 becomes 2.
            if (this.m_FriendTopParam.followerNum > 0)
            {
                this.m_FriendTopParam.followerNum--;
            }
            this.RefreshFriendTopInfo();
        }
    }


    /// <summary>
    /// メッセージ送信.
    /// </summary>
    public void ExeSendMessage()
    {
        // Trimmed before both checks, so a message of only spaces counts as empty, and surrounding
        // spaces do not count toward the 40-character limit.
        string messageText = this.m_MessageDetailInputLabel.text.Trim();

        // 未入力の場合.
        if (messageText.Length == 0)
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(
                    Dialog.Type.OK,
                    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_WARN_INPUT_MESSAGE),
                    new Action<Dialog.Result>(sel =>
                    {
                        // 文字入力をクリア.
                        this.m_MessageDetailInputLabel.text = string.Empty;
                    }));
            return;
        }
        // 文字数オーバーの場合.
        else if (messageText.Length > 40)
        {
            // Compares the trimmed length: 40 characters pass, 41 open the too-long dialog, and
            // the method returns without sending.
            Singleton<UIManager>.I.CommonUI.OpenDialog(
                    Dialog.Type.OK,
                    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_WARN_TOO_LONG_MESSAGE),
                    new Action<Dialog.Result>(sel =>
                    {
                        // 文字入力をクリア.
                        this.m_MessageDetailInputLabel.text = string.Empty;
                    }));
            return;
        }

        MessagePost send = new MessagePost ();
        // The recipient is the friend whose history is currently shown, read from the live message
        // list. That list must therefore exist.
        FriendInfo friendInfo = this.m_FriendMessageList.GetComponent<UI_FriendMessageList>().m_FriendInfo;
        send.friendUserIdList.Add(friendInfo.userInfo.id);
        // Special characters are removed first and the remainder is escaped afterwards, so the
        // server gets JSON-escaped text.
        send.message = JsonEscape.escape( JsonEscape.removeSpecialChars (messageText) );

        // Lowered first in the response callback, before the outcome is examined.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        NetworkManager networkMgr = Singleton<NetworkManager>.I;
        networkMgr.Request<MessagePost, FriendModel> ("ajax/friend/sendmessage", send,
            ret =>
            {
                // ダイアログ閉じる
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                switch (ret.Error)
                {
                    case App.Network.Error.None:
                        // Clears the UIInput value rather than the label, then rebuilds the
                        // history without a fade, so the sent message appears and the friend's
                        // unread count is reset.
                        this.m_MessageDetailInput.value = string.Empty;
                        // メッセージ履歴の表示上書き.
                        this.OpenMessageDetailPage(friendInfo, m_FriendMessageList.GetComponent<UI_FriendMessageList>().m_Page, false);
                        break;
                    // 該当データのDB処理エラー系は、Topに戻る.
                    case App.Network.Error.ERR_FRIEND_MESSAGE_DETAIL_LIST_DB_ERROR:
                        // As in ExeSendMessageAll, this database error sends the user back to the
                        // top page once the dialog is closed.
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                                Dialog.Type.OK,
                                ret.Error,
                                new Action<Dialog.Result>(sel =>
                                    {
                                        // フレンドトップに戻す.
                                        this.OpenTopPage();
                                    }));
                        break;
		            // NGワードエラー.
		            case App.Network.Error.ERR_WCAT_INVALID_WORD:
					    // The invalid-word dialog only informs; the typed text stays, so it can be
					    // edited and sent again.
					    Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error, null );
		            	break;
                    default:
                        // Yes calls ExeSendMessage again, which re-reads and re-validates whatever
                        // text the input holds at that moment; No switches to the fatal scene.
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                                Dialog.Type.YesNo,
                                ret.Error,
                                new Action<Dialog.Result>(sel =>
                                    {
                                        if (sel == Dialog.Result.Yes)
                                        {
                                            // 再送信.
                                            this.ExeSendMessage();
                                        }
                                        else
                                        {
                                            // 強制終了
                                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                        }
                                    }));
                        break;
                }
            }, string.Empty);
    }

    /// <summary>
    /// フレンドリスト作る.
    /// </summary>
    /// <param name="dispType">リスト作成作る場所.</param>
    /// <param name="page">ページ番号.</param>
    private void CreateFriendList(UI_FriendList.DispType dispType, int page, bool bWithFade)
    {
        // Fading and FrontalCollider are alternatives. Whichever one is started here is undone at
        // the end of the response callback.
        if (bWithFade)
        {
            Singleton<TransitionManager>.I.FadeOut(0f, 0.3f);
        }
        else
        {
            // フレンドリストのページ移動時に操作を抑止.
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        }

        // フレンドリスト情報取得リクエスト
        this.RequestFriendList(dispType, page, ret =>
        {
        	// If a scene change began while the request was pending, all pages are hidden and the
        	// response is ignored.
        	if (Singleton<OutGameManager>.I.IsChangingScene())
            {
                this.disableAllPages();
                return;
            }

            App.Network.Error err = ret.Error;
            switch (err)
            {
                case App.Network.Error.None:
                    // 前リスト削除.
                    if (this.m_FriendList != null)
                    {
                        // The previous list, whatever page it belonged to, is destroyed only after
                        // the new data has arrived, so a failed request leaves it in place.
                        Destroy(this.m_FriendList.gameObject);
                    }

                    // ページ初期化.
                    this.disableAllPages();

                    // Default local offset for the full-size list prefab; the search types
                    // override it with -16.
                    Vector3 vPos = Vector3.up * 15f;

                    // ダイアログ内背景のフレンドリスト配置場所, フレンドリスト表示プレファブ決定
                    GameObject placeObj = this.m_FollowPage;
                    // These defaults hold for any display type without a case below: the normal
                    // prefab placed under the follow page root.
                    GameObject prefabObj = this.m_FriendListPrefab;
                    switch (dispType)
                    {
                        case UI_FriendList.DispType.FOLLOW:
                            placeObj = this.m_FollowPlaceFriendList;
                            this.m_FollowPage.SetActive(true);
                            break;
                        case UI_FriendList.DispType.FOLLOWER:
                            placeObj = this.m_FollowerPlaceFriendList;
                            this.m_FollowerPage.SetActive(true);
                            break;
                        case UI_FriendList.DispType.SEARCH_BY_LEVEL:
                            placeObj = this.m_SearchPlaceFriendList;
                            prefabObj = this.m_FriendListSearchPrefab;
                            // Search results use the shorter search prefab, moved down so that it
                            // sits below the search controls.
                            vPos = Vector3.up * -16f;
                            this.m_SearchPage.SetActive(true);
                            break;
                        // A name search also closes the search dialog, because it only succeeds
                        // after the dialog was used for input.
                        case UI_FriendList.DispType.SEARCH_BY_NAME:
                            placeObj = this.m_SearchPlaceFriendList;
                            prefabObj = this.m_FriendListSearchPrefab;
                            vPos = Vector3.up * -16f;
                            this.m_SearchPage.SetActive(true);

                            // ダイアログ閉じる.
                            this.CloseSearchDialog();
                            break;
                        case UI_FriendList.DispType.MESSAGE:
                            placeObj = this.m_MessagePlaceFriendList;
                            this.m_MessagePage.SetActive(true);
                            break;
                    }

                    // インスタンス作成.
                    GameObject obj = (GameObject)Instantiate(prefabObj);
                    // Parenting comes before the local position and scale are set, so vPos and
                    // unit scale are relative to the chosen anchor.
                    obj.transform.parent = placeObj.transform;
                    obj.transform.localPosition = vPos;
                    obj.transform.localScale = Vector3.one;
                    // From here on this instance is what ExeSendMessageAll, ChangeInfoType and the
                    // detail dialog operate on.
                    this.m_FriendList = obj.GetComponent<UI_FriendList>();

                    // The list builds its items from the first response itself; later pages are
                    // appended through m_RequestNextPageItems.
                    this.m_FriendList.CreateFriendList(ret, dispType);

                    // These delegates let list items open history and detail views, request more
                    // pages, and report follow changes that update the top-page counts.
                    this.m_FriendList.m_OpenMessageDetailPage = this.OpenMessageDetailPage;
                    this.m_FriendList.m_OpenFriendDetailDialog = this.OpenFriendDetailDialog;
                    this.m_FriendList.m_RequestNextPageItems = this.OnRequestNextFriendListPage;
                    this.m_FriendList.m_FollowSuccess   = this.OnFollowSuccess;
                    this.m_FriendList.m_UnfollowSuccess = this.OnUnfollowSuccess;
                    this.m_FriendList.m_DeleteFollowSuccess = this.OnDeleteFollowSuccess;
                    
                    switch (dispType)
                    {
                        // Only the message list shows the sort button, so only that list gets its
                        // label refreshed.
                        case UI_FriendList.DispType.MESSAGE: this.SetupMessegeFriendSortButtonLabel(); break;
                        default: break;
                    }
                    
                    break;
                // Any error while building a list ends in the fatal scene once the dialog is
                // confirmed; this path offers no retry.
                default:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(
                            Dialog.Type.OK, ret.Error,
                            new Action<Dialog.Result>(sel =>
                                {
                                    // 強制終了
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                }));
                    break;
            }

            // Runs after both the success and the error branch, undoing the fade or the collider
            // that was started at the beginning.
            if (bWithFade)
            {
                Singleton<TransitionManager>.I.FadeIn(0f, 0.3f);
            }
            else
            {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            }
        });
    }

    /// <summary>
    /// Loads one more page into an existing list. dispType comes from that list rather than from
    /// this screen, so the request matches the list even if the screen state has changed.
    /// </summary>
    private void OnRequestNextFriendListPage(UI_FriendList friendList, int page)
    {
        // リクエストにつかうdispTypeを保存しておく
        UI_FriendList.DispType dispType = friendList.m_DispType;

        // フレンドリスト情報取得リクエスト
        this.RequestFriendList(dispType, page, ret =>
        {
            App.Network.Error err = ret.Error;
            switch (err)
            {
                case App.Network.Error.None:
                    // フレンドリスト追加、更新
                    friendList.AddListItems(ret, page);
                    break;
                // Unlike most calls, a failed page fetch goes straight to the fatal scene without
                // a dialog.
                default:
                    // 強制終了
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    break;
            }
        });
    }

    /// <summary>
    /// Pages through the history list that was passed in. On failure, Yes repeats the same page
    /// request and No ends in the fatal scene.
    /// </summary>
    private void OnRequestNextFriendMessageListPage(UI_FriendMessageList messageList, int page)
    {
        // リクエストにつかうフレンド情報を保存しておく
        FriendInfo friendInfo = messageList.m_FriendInfo;

        // メッセージ履歴リスト情報取得リクエスト
        this.RequestMessageList(friendInfo, page, ret =>
        {
            App.Network.Error err = ret.Error;
            switch (err)
            {
                case App.Network.Error.None:
                    // メッセージリスト追加、更新
                    messageList.AddListItems(ret, page);
                    break;
                default:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(
                            Dialog.Type.YesNo,
                            ret.Error,
                            new Action<Dialog.Result>(sel =>
                            {
                                if (sel == Dialog.Result.Yes)
                                {
				                    // 再送信.
                                    this.OnRequestNextFriendMessageListPage(messageList, page);
                                }
                                else
                                {
                                    // 強制終了.
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                }
                            }));
                    break;
            }
        });
    }

    /// <summary>
    /// メッセージリストの作成.
    /// </summary>
    private void CreateFriendMessageList(FriendInfo friendInfo, int page, bool bWithFade)
    {
        // Mirrors CreateFriendList: either fade or FrontalCollider, both undone only on success.
        // The error branch ends in the fatal scene.
        if (bWithFade)
        {
            Singleton<TransitionManager>.I.FadeOut(0f, 0.3f);
        }
        else
        {
            // フレンドリストのページ移動時に操作を抑止.
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        }

        // メッセージ履歴リスト情報取得リクエスト.
        this.RequestMessageList(friendInfo, page, ret =>
        {
            // The previous history is destroyed only after the new response arrives, which keeps
            // m_FriendMessageList valid for ExeSendMessage while the request is pending.
            App.Network.Error err = ret.Error;
            switch (err)
            {
                case App.Network.Error.None:
                    // 前リスト削除.
                    if (this.m_FriendMessageList != null)
                    {
                        Destroy(this.m_FriendMessageList);
                    }

                    // メッセージリスト作成
                    this.m_FriendMessageList = (GameObject)Instantiate(this.m_FriendMessageListPrefab);
                    // Placed at the origin of the message-detail anchor with unit scale.
                    this.m_FriendMessageList.transform.parent = this.m_MessageDetailPlaceMessageList.transform;
                    this.m_FriendMessageList.transform.localPosition = Vector3.zero;
                    this.m_FriendMessageList.transform.localScale = Vector3.one;

                    // ページ初期化.
                    this.disableAllPages();
                    // The detail page becomes the only visible root; disableAllPages also clears
                    // the collider.
                    this.m_MessageDetailPage.SetActive(true);

                    // フレンドメッセージリストの生成.
                    UI_FriendMessageList messageList = this.m_FriendMessageList.GetComponent<UI_FriendMessageList>();
                    // The first response is passed in together with the friend; later pages come
                    // through OnRequestNextFriendMessageListPage.
                    messageList.CreateItemList(ret, friendInfo, page);
                    messageList.m_RequestNextPageItems = this.OnRequestNextFriendMessageListPage;

                    // Restored here, inside the success branch, before the unread bookkeeping that
                    // follows.
                    if (bWithFade)
                    {
                        Singleton<TransitionManager>.I.FadeIn(0f, 0.3f);
                    }
                    else
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    }

                    // 未読数の更新
                    PlayerModel.Param player = Singleton<GlobalDataManager>.I.m_Player;
                    // This friend's unread messages are subtracted from the player total, which
                    // cannot drop below 0. For example, total 5 with friend 2 gives 3, and total 5
                    // with friend 7 gives 0. The friend's own count is then zeroed.
                    player.status.noReadNum = Mathf.Max(player.status.noReadNum - friendInfo.noReadNum, 0);
                    friendInfo.noReadNum = 0;
                    // The top menu is refreshed only when OutGameManager exists. After that, every
                    // item of m_FriendList is redrawn so that the friend's unread mark disappears.
                    if (Singleton<OutGameManager>.IsValid())
                    {
                        Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
                    }

                    // リスト表示更新
                    this.m_FriendList.UpdateAllItems();

                    break;

                // History errors open an OK dialog that leads to the fatal scene; no retry is
                // offered.
                default:
                    // 強制終了
                    Singleton<UIManager>.I.CommonUI.OpenDialog(
                            Dialog.Type.OK,
                            ret.Error,
                            new Action<Dialog.Result>(sel =>
                                {
                                    // 強制終了
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                }));
                    break;
            }

        });
    }


    /// <summary>
    /// フレンドリスト情報をサーバーにリクエストします。
    /// </summary>
    /// <param name="dispType">表示する情報の種類</param>
    /// <param name="page">表示するページ番号</param>
    /// <param name="onComplete">API通信結果通知コールバック</param>
    private void RequestFriendList(UI_FriendList.DispType dispType, int page, Action<FriendModel> onComplete)
    {
        // リクエストデータ作成
        ListPost send = new ListPost ();
        // page is passed through as given; SearchByLevel and the Open methods use 0, and paging
        // uses the list's requested page.
        send.page = page;

        // エンドポイント決定
        string endpoint = "ajax/friend/";
        // The endpoint is "ajax/friend/" plus a suffix per display type, for example
        // "ajax/friend/followlist". A type without a case keeps the bare prefix.
        switch (dispType)
        {
            case UI_FriendList.DispType.FOLLOW:
                endpoint += "followlist";
                // The follow list can only be sorted by favorites, and the flag is sent only when
                // the friend-top data enabled sorting.
                if (IsSortEneble==true)
                {
                     send.sortFavorite = 1;
                }
                break;
            case UI_FriendList.DispType.FOLLOWER:
                endpoint += "followerlist";
                break;
            case UI_FriendList.DispType.SEARCH_BY_LEVEL:
                // A level search sends the player's current level from global data.
                send.level = Singleton<GlobalDataManager>.I.m_Player.status.level;
                endpoint += "searchbylevel";
                break;
            case UI_FriendList.DispType.SEARCH_BY_NAME:
                // SearchByName has already rejected blank input and input over 40 characters; the
                // text goes out untrimmed.
                send.name = this.m_SearchInput.text;
                endpoint += "searchbyname";
                break;
            case UI_FriendList.DispType.MESSAGE:
                endpoint += "messagelist";
			    // Exactly one message-sort flag is set, chosen by m_messageSort, and none when
			    // sorting is disabled.
			    if (IsSortEneble == true)
			    {
					switch (this.m_messageSort)
					{
					case MessageSort.NoRead:   send.sortNoRead   = 1; break;
					case MessageSort.Favorite: send.sortFavorite = 1; break;
					default: break;
					}
				}
                break;
        }
        // フレンドリスト情報取得リクエスト.
        NetworkManager networkMgr = Singleton<NetworkManager>.I;
        // onComplete gets the FriendModel response whatever the error; callers switch on
        // ret.Error.
        networkMgr.Request<ListPost, FriendModel> (endpoint, send, onComplete, string.Empty);
    }

    /// <summary>
    /// メッセージリストの情報をサーバーにリクエストします。
    /// </summary>
    /// <param name="friendInfo">対象のフレンド情報</param>
    /// <param name="page">表示するページ番号</param>
    /// <param name="onComplete">API通信結果通知コールバック</param>
    private void RequestMessageList(FriendInfo friendInfo, int page, Action<MessageModel> onComplete)
    {
        // リクエストデータ作成
        MessageDetailPost send = new MessageDetailPost ();
        // The friend's user id is sent as given, without the user-id check done in
        // OpenMessageDetailPage.
        send.friendUserId = friendInfo.userInfo.id;
        send.page = page;

        // メッセージ履歴リスト情報取得リクエスト
        NetworkManager networkMgr = Singleton<NetworkManager>.I;
        // The response type is MessageModel, unlike the list endpoints, which return FriendModel.
        networkMgr.Request<MessageDetailPost, MessageModel> ("ajax/friend/messagedetaillist", send, onComplete, string.Empty);
    }

    /// <summary>
    /// メッセージ履歴.
    /// </summary>
    private void NextMessageDetailPage()
    {
        // Requires a built message list. The next page is clamped to the last index
        // m_PageNumMax-1: with m_Page 2 and m_PageNumMax 3, page 3 becomes 2.
        UI_FriendMessageList mlist = this.m_FriendMessageList.GetComponent<UI_FriendMessageList>();
        int nextPage = mlist.m_Page + 1;
        if (nextPage > mlist.m_PageNumMax -1)
        {
            nextPage = mlist.m_PageNumMax -1;
        }
        this.CreateFriendMessageList(mlist.m_FriendInfo, nextPage, false);
    }

    private void PrevMessageDetailPage()
    {
        UI_FriendMessageList mlist = this.m_FriendMessageList.GetComponent<UI_FriendMessageList>();
        // The previous page is clamped at 0: from page 0 the same page is loaded again.
        int prevPage = mlist.m_Page - 1;
        if (prevPage < 0)
        {
            prevPage = 0;
        }
        this.CreateFriendMessageList(mlist.m_FriendInfo, prevPage, false);
    }

    /// <summary>
    /// 画面上の全ページを非表示処理.
    /// </summary>
    private void disableAllPages()
    {
        // すべてのページの表示を非表示にする.
        this.m_TopPage           .SetActive(false);
        // Hiding every root first means each caller only has to enable the page it wants.
        this.m_FollowPage        .SetActive(false);
        this.m_FollowerPage      .SetActive(false);
        this.m_SearchPage        .SetActive(false);
        this.m_MessagePage       .SetActive(false);
        // FrontalCollider is cleared after the pages, so any call that reaches this method also
        // releases a collider raised earlier by a pending operation.
        this.m_MessageDetailPage .SetActive(false);

        // 操作停止判定を外す.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
    }

    /// <summary>
    /// フレンドリストの情報を切り替え
    /// </summary>
    public void ChangeInfoType()
    {
        // Nothing happens before the first list has been created.
        if (this.m_FriendList == null)
        {
            return;
        }

        this.m_FriendList.ChangeInfoType();
    }

    public void OnButton(GameObject buttonObj)
    {
        // Buttons are told apart by GameObject name; "Button Top Back" is the only name handled,
        // and any other name is ignored.
        switch (buttonObj.name)
        {
            // Leaves the friend screen for the area scene.
            case "Button Top Back":
                SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
                break;
        }
    }

    /// <summary>
    /// フォローする.
    /// </summary>
    /// <param name="friendInfo">フレンド情報.</param>
    /// <param name="onComplete">正常終了時に呼ぶ処理.</param>
    public void ExecFollow(FriendInfo friendInfo, Action<FriendInfo> onComplete)
    {
        // 操作を止める
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        // 送信パラメータ作成
        FriendFollowSendParam sendParam = new FriendFollowSendParam ();
        // Only the target's user id is sent.
        sendParam.friendUserId = friendInfo.userInfo.id;

        // フォローリクエスト
        Singleton<NetworkManager>.I.Request<FriendFollowSendParam, FriendFollowModel>(
            FriendFollowModel.URL, sendParam,
            ret =>
            {
                switch (ret.Error)
                {
                    // On success the shared FriendInfo is marked as followed before onComplete
                    // runs, so callers' UpdateView and UpdateAllItems see the new state.
                    case App.Network.Error.None:
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        friendInfo.following = true;
                        onComplete(friendInfo);
                        break;

                    // 該当データのDB処理エラー系は、上限数超えフォロー制のエラー。エラー表示するだけ.
                    case App.Network.Error.ERR_FRIEND_FOLLOW_MAX:
                    // Both limit errors only show a dialog and release the collider; onComplete is
                    // not called and following stays unchanged.
                    case App.Network.Error.ERR_FRIEND_FOLLOWER_MAX:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                                Dialog.Type.OK,
                                ret.Error,
                                new Action<Dialog.Result>(res =>
                                    {
                                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    }));
                        break;

                    // Yes repeats the follow with the same arguments, raising the collider again;
                    // No switches to the fatal scene.
                    default:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                                Dialog.Type.YesNo,
                                ret.Error,
                                new Action<Dialog.Result>(sel =>
                                    {
                                        if (sel == Dialog.Result.Yes)
                                        {
                                            this.ExecFollow(friendInfo, onComplete);
                                        }
                                        else
                                        {
                                            // 強制終了
                                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                        }
                                    }));
                        break;
                }
            }, string.Empty);
    }

    /// <summary>
    /// フォロー解除.
    /// </summary>
    /// <param name="friendInfo">Friend information.</param>
    /// <param name="onComplete">正常終了時に呼ぶ処理.</param>
    public void ExecUnfollow(FriendInfo friendInfo, Action<FriendInfo> onComplete)
    {
        // 操作を止める
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        // 送信パラメータ作成
        FriendUnfollowSendParam sendParam = new FriendUnfollowSendParam ();
        // Same payload shape as the follow request, sent to FriendUnfollowModel.URL.
        sendParam.friendUserId = friendInfo.userInfo.id;

        // フォロー解除リクエスト
        Singleton<NetworkManager>.I.Request<FriendUnfollowSendParam, FriendUnfollowModel>(
            FriendUnfollowModel.URL, sendParam,
            ret =>
            {
                switch (ret.Error)
                {
                    case App.Network.Error.None:
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        // following is cleared only after the server has confirmed.
                        friendInfo.following = false;
                        onComplete(friendInfo);
                        break;

                    // 該当データのDB処理エラー系は、エラー表示するだけ.
                    case App.Network.Error.ERR_FRIEND_UNFOLLOW_SET_DB_ERROR:
                        // The database error is only reported; the collider is released when the
                        // dialog closes.
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                                Dialog.Type.OK,
                                ret.Error,
                                new Action<Dialog.Result>(res =>
                                    {
                                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    }));
                        break;

                    default:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                                Dialog.Type.YesNo,
                                ret.Error,
                                new Action<Dialog.Result>(sel =>
                                    {
                                        if (sel == Dialog.Result.Yes)
                                        {
                                            this.ExecUnfollow(friendInfo, onComplete);
                                        }
                                        else
                                        {
                                            // 強制終了
                                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                        }
                                    }));
                        break;
                }
            }, string.Empty);
    }

    /// <summary>
    /// フォロー解除.
    /// </summary>
    /// <param name="friendInfo">Friend information.</param>
    /// <param name="onComplete">正常終了時に呼ぶ処理.</param>
    public void ExecDeleteFollow(FriendInfo friendInfo, Action<FriendInfo> onComplete)
    {
        // 操作を止める
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        // 送信パラメータ作成
        FriendDeleteFollowSendParam sendParam = new FriendDeleteFollowSendParam ();
        // Sent to FriendDeleteFollowModel.URL. The caller treats success as losing a follower and
        // lowers the follower count.
        sendParam.friendUserId = friendInfo.userInfo.id;

        // フォロー解除リクエスト
        Singleton<NetworkManager>.I.Request<FriendDeleteFollowSendParam, FriendDeleteFollowModel>(
            FriendDeleteFollowModel.URL, sendParam,
            ret =>
            {
                switch (ret.Error)
                {
                    case App.Network.Error.None:
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        // Like an unfollow, success clears friendInfo.following on the shared
                        // object.
                        friendInfo.following = false;
                        onComplete(friendInfo);
                        break;

                    // 該当データのDB処理エラー系は、エラー表示するだけ.
                    case App.Network.Error.ERR_FRIEND_UNFOLLOW_SET_DB_ERROR:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                                Dialog.Type.OK,
                                ret.Error,
                                new Action<Dialog.Result>(res =>
                                    {
                                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    }));
                        break;

                    default:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                                Dialog.Type.YesNo,
                                ret.Error,
                                new Action<Dialog.Result>(sel =>
                                    {
                                        if (sel == Dialog.Result.Yes)
                                        {
                                            this.ExecDeleteFollow(friendInfo, onComplete);
                                        }
                                        else
                                        {
                                            // 強制終了
                                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                        }
                                    }));
                        break;
                }
            }, string.Empty);
    }

    /// <summary>
    /// お気に入り.
    /// </summary>
    /// <param name="friendInfo">フレンド情報.</param>
    /// <param name="onComplete">正常終了時に呼ぶ処理.</param>
    public void ExecFavorite(FriendInfo friendInfo, bool isFavorite, Action<FriendInfo> onComplete)
    {
        // 操作を止める
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        // 送信パラメータ作成
        FriendFavoriteSendParam sendParam = new FriendFavoriteSendParam ();
        // One user id goes into toUserIds.
        sendParam.toUserIds.Add(friendInfo.userInfo.id);
        // cancel is 0 when registering and 1 when removing, so ExecFavorite(info, false, ...)
        // sends cancel = 1.
        sendParam.cancel = isFavorite ? 0 : 1;

        // お気に入りリクエスト
        Singleton<NetworkManager>.I.Request<FriendFavoriteSendParam, FriendFavoriteModel>(
            FriendFavoriteModel.URL, sendParam,
            ret =>
            {
                switch (ret.Error)
                {
                    case App.Network.Error.None:
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        // IsFavorite is set to the requested state only after success.
                        friendInfo.IsFavorite = isFavorite;
                        onComplete(friendInfo);
                        break;

                    // お気に入りの上限超えた.
                    case App.Network.Error.ERR_FRIEND_FAVORITE_LIMIT:
                        // At the favorite limit a dialog opens and IsFavorite stays as it was.
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                                Dialog.Type.OK,
                                ret.Error,
                                new Action<Dialog.Result>(result =>
                                    {
                                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    }));
                        break;

                    default:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                                Dialog.Type.YesNo,
                                ret.Error,
                                new Action<Dialog.Result>(result =>
                                    {
                                        if (result == Dialog.Result.Yes)
                                        {
                                            // お気に入り登録を再実行
                                            this.ExecFavorite(friendInfo, isFavorite, onComplete);
                                        }
                                        else
                                        {
                                            // 強制終了
                                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                        }
                                    }));
                        break;
                }
            }, string.Empty);
    }


    public void RequestFriendTop(Action onComplete)
    {
	  	// Raised for the whole request. It is lowered on success; after a failure it stays up
	  	// until the retry or the fatal scene change.
	  	Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        FriendTopSendParam sendParam = new FriendTopSendParam ();

        // フレンドトップ情報取得リクエスト
        Singleton<NetworkManager>.I.Request<FriendTopSendParam, FriendTopModel>(
            FriendTopModel.URL, sendParam,
            ret =>
            {
                switch (ret.Error)
                {
                    case App.Network.Error.None:
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        // From here on RefreshFriendTopInfo shows real counts, and the follow
                        // callbacks adjust this same object locally.
                        this.m_FriendTopParam = ret.result;
                        
                        // Stores the favorite-feature flag in global data for use outside this
                        // screen.
                        Singleton<GlobalDataManager>.I.IsFavoriteFriendOpen = ret.result.IsFavoriteOpen;
                        
                        // The sort flag and the sort button's visibility are both updated from
                        // this response, on every successful load.
                        this.IsSortEneble = ret.result.IsSortEneble;                       		//FriendTopのほうから判定
                        this.m_messageFriendSortButton.gameObject.SetActive(IsSortEneble);	//ソート出来るならばソートボタンを表示する
                        
                        // Called only on success, so Open shows the top page only with real data.
                        onComplete();
                        break;

                    default:
                        // Yes repeats the request with the same onComplete; No switches to the
                        // fatal scene.
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                                Dialog.Type.YesNo,
                                ret.Error,
                                new Action<Dialog.Result>(sel =>
                                    {
                                        if (sel == Dialog.Result.Yes)
                                        {
                                            this.RequestFriendTop(onComplete);
                                        }
                                        else
                                        {
                                            // 強制終了
                                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                        }
                                    }));
                        break;
                }
            }, string.Empty);
    }
}
