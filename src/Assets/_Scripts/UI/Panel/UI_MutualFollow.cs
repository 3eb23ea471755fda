/*
 * Shows a panel with follow counts, a title image, detail text and share buttons, all filled from
 * one server request. Open hides the menu and raises the front collider, then RequestFollowLink
 * fills the labels and fields and lays out the buttons. After that the title texture loads, the
 * panel resizes, and the menu is shown with the collider released. A failed request offers a retry
 * with the same completion callback, or a move to the fatal scene. The share buttons all post
 * m_snsMessage formatted with m_linkUrl, and Close hides the menu and runs the caller's callback
 * without destroying anything.
 */
using UnityEngine;

public class UI_MutualFollow : UIController
{
    [SerializeField]
    private GameObject m_MenuBase;

    [SerializeField]
    private GameObject m_DetailButton;

    [SerializeField]
    private UILabel m_FollowNumLabel;   // フォロー数

    [SerializeField]
    private UILabel m_FirstMeetingNumLabel; // 初回お引き合わせ数

    [SerializeField]
    private UITexture m_TitleTexture;

    [SerializeField]
    private UISprite m_BgSprite;

    [SerializeField]
    private UILabel m_DetailLabel;

    [SerializeField]
    private UIButton m_lineButton;

    [SerializeField]
    private UIButton m_twitterButton;

    [SerializeField]
    private UIButton m_urlCopyButton;

    /// <summary>
    /// 終了時のコールバック
    /// </summary>
    System.Action m_OnClose;

    /// <summary>
    /// Created once per panel and reused by every button press.
    /// </summary>
    SNS.SNSPostClipboard m_SnsClip = new SNS.SNSPostClipboard();
    SNS.SNSPostLine m_SnsLine = new SNS.SNSPostLine();
    SNS.SNSPostTwitter m_SnsTwitter = new SNS.SNSPostTwitter();

    /// <summary>
    /// リンクURL
    /// </summary>
    string m_linkUrl;

    /// <summary>
    /// お知らせのURL
    /// </summary>
    string m_newsUrl;

    /// <summary>
    /// タイトルの画像
    /// </summary>
    string m_texturePath;

    /// <summary>
    /// 詳細文
    /// </summary>
    string m_detailInfo;

    /// <summary>
    /// SNS投稿文
    /// </summary>
    string m_snsMessage;

    /// <summary>
    /// True only when the server's openTwitter is exactly 1; it picks the three-button or
    /// two-button layout.
    /// </summary>
    bool m_isValidTwitterButton;

    void Awake()
    {

    }


    /// <summary>
    /// 開く
    /// </summary>
    public void Open(System.Action onClose)
    {
        m_OnClose = onClose;

        // 表示する前にコリジョンを切る
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        // The menu stays hidden until both the request and the texture load have finished.
        m_MenuBase.SetActive(false);

        RequestFollowLink(
            () =>
            {
                Singleton<ResourceManager>.I.LoadAsyncRequest(m_texturePath, this, (asset) =>
                    {
                        m_TitleTexture.mainTexture = asset.asset as Texture2D;
                        m_DetailLabel.text = m_detailInfo;
                        // The background grows by the extra height the detail text needs; a
                        // 400-high background with an offset of 60 becomes 460.
                        int height = m_BgSprite.height;
                        height += m_DetailLabel.CalculateOffsetToFit(m_detailInfo);
                        m_BgSprite.height = height;
                        // 遷移ないなら非表示
                        m_DetailButton.SetActive(!string.IsNullOrEmpty(m_newsUrl));
                        m_MenuBase.SetActive(true);
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    }, true, false, true);
            }
        );
    }


    /// <summary>
    /// 閉じる
    /// </summary>
    public void Close()
    {
        // ここではまだ破棄しない
        m_MenuBase.SetActive(false);

        if (m_OnClose != null)
        {
            m_OnClose();
        }
    }

    /// <summary>
    /// フォロー用URLをリクエスト
    /// </summary>
    private void RequestFollowLink(System.Action onComplete)
    {
        // The callback runs on both success and error, and the error path may re-enter this
        // method.
        Singleton<NetworkManager>.I.Request<FollowLinkModel>(FollowLinkModel.URL,
            (ret) =>
            {
                App.Network.Error error = ret.Error;
                if (error == App.Network.Error.None)
                {
                    m_FollowNumLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MUTUALFOLLOW_FOLLOW_COUNT), ret.result.followCnt, ret.result.followMaxCnt);
                    // Remaining first-meeting count is max minus current; for example max 10 with
                    // current 3 shows 7.
                    m_FirstMeetingNumLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MUTUALFOLLOW_FIRSTMEETING_COUNT), ret.result.campaignInfo.max - ret.result.campaignInfo.current);
                    m_linkUrl = ret.result.link;

                    // お知らせURL
                    m_newsUrl = ret.result.linkUrl;
                    // 詳細文
                    m_detailInfo = ret.result.GetDetailText();
                    // 画像パス
                    m_texturePath = ret.result.GetImagePath();
                    // sns投稿文取得
                    m_snsMessage = ret.result.GetMessage();
                    // Twitterボタン
                    this.m_isValidTwitterButton = (1 == ret.result.openTwitter);
                    // Buttons are arranged before onComplete, so they are already in place when
                    // the menu becomes visible.
                    SetupSnsButton();
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                }
                else
                {
                    //再試行と閉じるが選択可能
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                    {
                        // Yes retries with the same onComplete, so a later success still loads the
                        // texture and shows the menu. Any other choice changes to the fatal scene.
                        if (sel == Dialog.Result.Yes)
                        {
                            //再試行
                            RequestFollowLink(onComplete);
                        }
                        else
                        {
                            // アプリを再起動
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    }
                    );
                }
            }
            , string.Empty
            );
    }

    /// <summary>
    /// SNSボタンセットアップ
    /// </summary>
    private void SetupSnsButton()
    {
        // Only x is changed, and y and z are kept. Three buttons sit at -190, 0 and 190 (LINE,
        // Twitter, copy); two buttons sit at -128 and 128 with the Twitter button hidden.
        if (this.m_isValidTwitterButton)
        {
            // Twitterように3つ
            m_twitterButton.gameObject.SetActive(true);
            m_lineButton.gameObject.SetActive(true);
            m_urlCopyButton.gameObject.SetActive(true);

            var pos = m_twitterButton.transform.localPosition;
            pos.x = 0.0f;
            m_twitterButton.transform.localPosition = pos;
            pos = m_lineButton.transform.localPosition;
            pos.x = -190.0f;
            m_lineButton.transform.localPosition = pos;
            pos = m_urlCopyButton.transform.localPosition;
            pos.x = 190.0f;
            m_urlCopyButton.transform.localPosition = pos;
        }
        else
        {
            // 2つ
            m_twitterButton.gameObject.SetActive(false);
            m_lineButton.gameObject.SetActive(true);
            m_urlCopyButton.gameObject.SetActive(true);

            var pos = m_lineButton.transform.localPosition;
            pos.x = -128.0f;
            m_lineButton.transform.localPosition = pos;
            pos = m_urlCopyButton.transform.localPosition;
            pos.x = 128.0f;
            m_urlCopyButton.transform.localPosition = pos;
        }
    }

    /// <summary>
    /// SNS投稿文
    /// </summary>
    private string GetMessage() { return string.Format(m_snsMessage, m_linkUrl); }

    /// <summary>
    /// The post text is m_snsMessage with the link URL as format argument {0}. A failed post and an
    /// unavailable LINE both show the same not-open-app dialog.
    /// </summary>
    void OnButtonLine(GameObject buttonObj)
    {
        if (m_SnsLine.IsEnabled())
            m_SnsLine.Post(GetMessage(), null, (retMsg) => Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_OPEN_APP), null, false));
        else
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_OPEN_APP), null, false);
    }

    /// <summary>
    /// Same flow as the LINE button, using the Twitter poster.
    /// </summary>
    void OnButtonTwitter(GameObject buttonObj)
    {
        if (m_SnsTwitter.IsEnabled())
            m_SnsTwitter.Post(GetMessage(), null, (retMsg) => Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_OPEN_APP), null, false));
        else
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_OPEN_APP), null, false);
    }
    /// <summary>
    /// A successful copy shows the copy-complete dialog. A failed copy, or a clipboard that is not
    /// enabled, shows the not-copied dialog.
    /// </summary>
    void OnButtonCopy(GameObject buttonObj)
    {
        if (m_SnsClip.IsEnabled())
            m_SnsClip.Post(GetMessage()
                , () => Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_COMPLETE_COPY), null, false)
                , (retMsg) => Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_COPY), null, false));
        else
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_COPY), null, false);
    }

    void OnButtonBack(GameObject buttonObj)
    {
        Close();
    }

    /// <summary>
    /// Opens the news URL only when one was received, so the button does nothing before the request
    /// succeeds.
    /// </summary>
    void OnButtonInfo(GameObject buttonObj)
    {
        if (!string.IsNullOrEmpty(m_newsUrl))
        {
            Singleton<NotificationManager>.I.Open(m_newsUrl, null);
        }
    }
}
