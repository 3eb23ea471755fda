/*
 * Shows one guild's details and a paged member list that builds its rows on demand, and handles
 * the join, edit, perks, elite-info and back actions. Open stores the show data, sets the buttons
 * by view mode, fills the header through SetGuildInfo, builds the first pages through
 * InitUserGuildList and starts WatchScrollPosition. That coroutine compares the scroll offset with
 * m_TopItemPos and m_BottomItemPos and calls the page Load/Unload methods, which share m_TopPage,
 * m_BottomPage and the member-indexed row lists. Rows slide in through PlayItemTween and snap to
 * their slot in MoveToCenter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class UI_GuildShowInfo : MonoBehaviour
{

    /// <summary>
    /// ギルド情報の表示モード.
    /// </summary>
    public enum ViewMode
    {
        // 表示モード.
        View,

        // 参加モード.
        Join,

        // 編集モード.
        Edit,
    }

	[SerializeField]
	private GameObject m_GuildRankingObj;

	[SerializeField]
	private UILabel m_GuildRankingLabel;

	[SerializeField]
	private GameObject m_GuildFlagImageObj;

	[SerializeField]
	private UILabel m_GuildLevelLabel;

    [SerializeField]
    private UIButton m_GuildJoinButton;

    [SerializeField]
    private UIButton m_GuildEditButton;

    [SerializeField]
    private UIButton m_GuildPerksButton;

    [SerializeField]
    private UILabel m_GuildNameLabel;

    [SerializeField]
    private UILabel m_GuildMemberLabel;

    [SerializeField]
    private UILabel m_GuildDescriptionLabel;

    [SerializeField]
    private UILabel m_GuildPointLabel;

    [SerializeField]
    private UILabel m_GuildAcceptTypeLabel;

    [SerializeField]
    private UILabel m_GuildCountryLabel;

    [SerializeField]
    private GameObject m_GuildMemberListBg;

    [SerializeField]
    private UIPanel m_GuildMemberListPanel;

    [SerializeField]
    private UIButton m_GuildBackButton;


    #region Property

    /// <summary>
    /// Callbacks set by the owner. m_OnClose is handed on to the request-join, elite-info and edit
    /// popups, and is called with true after a successful join. m_OnBack runs from the back button.
    /// m_OnUserListItem receives the data of a tapped member row.
    /// </summary>
    public  Action<bool>    		m_OnClose;
	public  Action					m_OnBack;
    public  Action<UserGuildInfoModel.Param> m_OnUserListItem; 

    /// <summary>
    /// Page shown first. InitUserGuildList builds this page and sets both m_TopPage and
    /// m_BottomPage to it. For example, 1 with four rows per page starts at member index 4.
    /// </summary>
    public  int                     m_StartingPageIndex;

    #endregion


    #region Member

    // 一画面に表示するアイテムの数.
    private int                                     m_MaxNumPageItems = 4;
    // 最大でロードしているページの数.
    private int                                     m_MaxLoadedPages = 3;

    /// <summary>
    /// Guild UI root passed to Open; it is hidden while the skill tree is shown and restored when
    /// the tree closes.
    /// </summary>
    private GameObject                              m_GuildObj;
    private UI_GuildFlag                            m_GuildFlag;
    private UI_GuildSkillTree                       m_GuildSkillTree;
    private GuildShowModel.Param                    m_GuildShowParam;
    private GuildInfoModel.Param                    m_GuildBaseInfo;
    // ギルド合戦ステータス.
    private int                                     m_EventStatus;
    // ギルドメンバー数.
    private int                                     m_GuildMemberNum;
    // 現在表示しているページ(リストの上から).
    private int                                     m_TopPage;
    // 現在表示しているページ(リストの下から).
    private int                                     m_BottomPage;
    /// <summary>
    /// Number of pages of m_MaxNumPageItems rows, rounded up in Open.
    /// </summary>
    private int                                     m_TotalPages;
    /// <summary>
    /// Member data from the show param, indexed the same way as the two lists below.
    /// </summary>
    private List<UserGuildInfoModel.Param>          m_UserGuildInfoList = new List<UserGuildInfoModel.Param>();
    /// <summary>
    /// One slot per member, null until that row is first instantiated. Rows scrolled out are only
    /// deactivated, so a non-null slot may be inactive.
    /// </summary>
    private List<UI_UserGuildListItem>              m_UserGuildListItems = new List<UI_UserGuildListItem>();
    /// <summary>
    /// Resting local position of each row, written when the row is created and read by MoveToCenter
    /// when its slide-in ends. Slots hold Vector3.one fillers until then.
    /// </summary>
    private List<Vector3>                           m_UserGuildItemCenter = new List<Vector3>();
    /// <summary>
    /// Row i sits at m_ItemPosOffset + m_ItemPosMargin * i, so y = 170 - 140 * i: row 0 is at 170
    /// and row 5 is at -530.
    /// </summary>
    private Vector3                                 m_ItemPosOffset = Vector3.up * 170f;
    private Vector3                                 m_ItemPosMargin = Vector3.down * 140f;
    /// <summary>
    /// Local positions of the topmost and bottommost loaded rows, which WatchScrollPosition
    /// compares with the scroll offset to decide when to load another page.
    /// </summary>
    private Vector3                                 m_TopItemPos;
    private Vector3                                 m_BottomItemPos;
    private ViewMode                                m_ViewMode;
    private UserGuildInfoModel.UserGuildRole        m_GuildRole;
    private UI_SimpleTalk                           m_SimpleTalk;
    /// <summary>
    /// Mirrors canBack from Open; OnBackButton does nothing while it is false.
    /// </summary>
    private bool                                    m_CanBack;
    /// <summary>
    /// Which info every row shows, toggled by OnClickChangeInfoButton.
    /// </summary>
    private UI_UserGuildListItem.DisplayType        m_CurrentDisplayType;

	#endregion

	#region Public Method

	/// <summary>
	/// 表示.
	/// </summary>
	/// <param name="viewMode">表示モード (表示, 入会, 編集).</param>
	/// <param name="guildObj">ギルドUIプレハブ.</param>
	/// <param name="guildShowParam">ギルドの表示情報.</param>
	/// <param name="canBack">戻るボタンを表示するかどうか.</param>
	/// <param name="guildRole">ギルド内の役職.</param>
	public void Open(ViewMode viewMode, GameObject guildObj, GuildShowModel.Param guildShowParam, bool canBack, UserGuildInfoModel.UserGuildRole guildRole)
    {
        // The role is stored before delegating because the other overload reads m_GuildRole in its
        // Edit case.
        m_GuildRole = guildRole;
        Open(viewMode, guildObj, guildShowParam, canBack);
    }

    /// <summary>
    /// Calling this overload directly keeps whatever m_GuildRole an earlier call stored, or the
    /// enum's default value if none was stored.
    /// </summary>
    public void Open( ViewMode viewMode, GameObject guildObj, GuildShowModel.Param guildShowParam, bool canBack)
    {
        // ギルドマークの生成.
        if (m_GuildFlag == null)
        {
            // The flag is instantiated only on the first call and reused afterward, scaled 1.6x
            // inside its anchor object.
            GameObject instantiateFlag = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_GuildFlag")) as GameObject;
            instantiateFlag.transform.parent = m_GuildFlagImageObj.transform;
            instantiateFlag.transform.localScale = new Vector3 (1.6f, 1.6f, 1f);
            instantiateFlag.transform.localPosition = Vector3.zero;
            m_GuildFlag = instantiateFlag.GetComponent<UI_GuildFlag>();
        }

        m_GuildShowParam = guildShowParam;
        m_GuildObj = guildObj;
        m_ViewMode = viewMode;

        //毎回表示・非表示するとGCが呼ばれるので、ここで初期化
        m_GuildJoinButton.gameObject.SetActive(false);
        m_GuildEditButton.gameObject.SetActive(false);
        // Perks stays disabled in every mode except Edit.
        m_GuildPerksButton.isEnabled = false;

        // ギルドの編集ボタン
        switch (m_ViewMode) {
            // Only Join mode shows the join button and only Edit mode shows the edit button; View
            // leaves both hidden.
            case ViewMode.View:
                break;
            case ViewMode.Join:
                m_GuildJoinButton.gameObject.SetActive(true);
                break;
            case ViewMode.Edit:
                if (m_GuildRole == UserGuildInfoModel.UserGuildRole.Master
                 || m_GuildRole == UserGuildInfoModel.UserGuildRole.SubMaster) {
                     m_GuildEditButton.gameObject.SetActive(true);
                } else {
                    m_GuildEditButton.gameObject.SetActive(true);
                }
                // ギルドパークは全員が編集可能
                m_GuildPerksButton.isEnabled = true;
                break;
        }

        m_CanBack = canBack;
        if( m_CanBack )
        {
            m_GuildBackButton.gameObject.SetActive(true);
        }
        else
        {
            m_GuildBackButton.gameObject.SetActive(false);
        }

        // ギルド基本情報
        m_GuildBaseInfo       = m_GuildShowParam.baseInfo;
        // The member list is the same List instance the show param holds, not a copy. Its size
        // drives paging, e.g. 10 members at 4 per page gives ceil(2.5) = 3 pages.
        m_UserGuildInfoList   = m_GuildShowParam.userGuildList;
        // ギルド合戦ステータス
        m_EventStatus         = m_GuildShowParam.eventStatus;


        // ギルドメンバーの数
        m_GuildMemberNum = m_GuildShowParam.userGuildList.Count;
        // 最大ページ数
        m_TotalPages = Mathf.CeilToInt((float)m_GuildMemberNum / (float)m_MaxNumPageItems);

        // ギルド情報の表示.
        SetGuildInfo(m_GuildBaseInfo);
        // ギルドメンバー情報の表示.
        InitUserGuildList(m_UserGuildInfoList);

        // Started by name after the list is built; it keeps polling until this GameObject is
        // deactivated or destroyed.
        StartCoroutine ("WatchScrollPosition");
	}

    /// <summary>
    /// ギルド情報を表示.
    /// </summary>
    private void SetGuildInfo(GuildInfoModel.Param guildBaseInfo)
    {
        // Ranking is shown only while the guild event status is Open; the point label is filled
        // either way. The "#,0" format adds group separators and drops decimals, e.g. 1234567
        // becomes 1,234,567 under an English culture.
        if( m_EventStatus == (int)GuildInfoHelper.GuildEventStatus.Open)
        {
            m_GuildRankingObj.SetActive(true);
            m_GuildRankingLabel.text = guildBaseInfo.currentRanking.ToString("#,0");
            m_GuildPointLabel.text = guildBaseInfo.currentRankingPoint.ToString("#,0");
        }
        else
        {
            m_GuildRankingObj.SetActive(false);
            m_GuildPointLabel.text = guildBaseInfo.currentRankingPoint.ToString("#,0");
        }

        m_GuildFlag.SetData(guildBaseInfo.flagAccessory, guildBaseInfo.flagDesign, guildBaseInfo.flagColor);
        m_GuildLevelLabel.text = guildBaseInfo.level.ToString();
        m_GuildNameLabel.text = guildBaseInfo.name;
        // The displayed member count comes from the base info, while paging uses the size of
        // userGuildList.
        m_GuildMemberLabel.text = GuildInfoHelper.GetMemberCount(guildBaseInfo.memberCount, guildBaseInfo.maxMemberCount);
        m_GuildDescriptionLabel.text = guildBaseInfo.description;
        m_GuildAcceptTypeLabel.text = GuildInfoHelper.GetAcceptTypeString((GuildInfoModel.GuildAcceptType)guildBaseInfo.acceptType);
        m_GuildCountryLabel.text = guildBaseInfo.countryInfo.name;
    }    


    /// <summary>
    /// ギルド員リストの表示.
    /// </summary>
    /// <param name="userGuildInfoList">User guild info list.</param>
    private void InitUserGuildList(List<UserGuildInfoModel.Param> userGuildInfoList)
    {
        // Earlier rows are destroyed and the panel scroll is reset before rebuilding, so reopening
        // starts from an empty list.
        DestroyUserGuildListItem();

        Util.ClearPanelScroll(m_GuildMemberListPanel, Vector3.zero);

        // Computed once and passed to every row built here; the Load methods derive the same flag
        // from m_EventStatus.
        bool isTournamentStatus = m_GuildShowParam.eventStatus == (int)GuildInfoHelper.GuildEventStatus.Open ? true : false;

        // Pads both lists to one slot per member so rows can be addressed by member index before
        // they exist.
        m_UserGuildListItems.AddRange(Enumerable.Repeat<UI_UserGuildListItem>(null, m_GuildMemberNum));
        m_UserGuildItemCenter.AddRange(Enumerable.Repeat<Vector3>(Vector3.one, m_GuildMemberNum));

        m_TopPage = m_StartingPageIndex;
        m_BottomPage = m_StartingPageIndex;

        int startIndex = (m_TopPage * m_MaxNumPageItems);
        // The end index is clamped to the list size. For example, page 2 of 10 members covers
        // indices 8 to 10 rather than 8 to 12.
        int endIndex = ((m_TopPage * m_MaxNumPageItems) + m_MaxNumPageItems) <= m_UserGuildInfoList.Count ? ((m_TopPage * m_MaxNumPageItems) + m_MaxNumPageItems) : m_UserGuildInfoList.Count;
        // pageIndex counts up from 1, so the rows slide in one after another from the top, 0.05 s
        // apart.
        int pageIndex = 1;

        for( int index = startIndex; index < endIndex; index++ )
        {
            // Only empty slots are filled, so an existing row is never built twice.
            if( m_UserGuildListItems[index] == null )
            {
                GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_UserGuildListItem")) as GameObject;
                obj.transform.parent = m_GuildMemberListPanel.transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = m_ItemPosOffset + (m_ItemPosMargin * index);
                m_UserGuildItemCenter[index] = obj.transform.localPosition;
                var item = obj.GetComponent<UI_UserGuildListItem>();
                item.Open(m_UserGuildInfoList[index], isTournamentStatus);
                item.m_OnButton = OnSelectUserGuildListItem;
                m_UserGuildListItems[index] = item;
                PlayItemTween(item, pageIndex, index);
                pageIndex++;
            }
        }

        // Loads m_MaxLoadedPages - 1 further pages below. With the default of 3, pages start,
        // start+1 and start+2 are built, and m_BottomPage ends two past m_TopPage.
        for( int i = 1; i < m_MaxLoadedPages; i++ )
        {
            LoadNextBottomPage();
        }
    }    

    /// <summary>
    /// パネル内スクロールのチェック
    /// </summary>
    private IEnumerator WatchScrollPosition()
    {
        // Loops forever; the five WaitForEndOfFrame yields space each check five frames apart.
        while (true)
        {
            // フレーム待機 (5フレームに一度判定する).
            yield return new WaitForEndOfFrame ();
            yield return new WaitForEndOfFrame ();
            yield return new WaitForEndOfFrame ();
            yield return new WaitForEndOfFrame ();
            yield return new WaitForEndOfFrame ();

            // スクロールの状態によって、次のページをロードするか判断.
            float panelHeight = m_GuildMemberListPanel.GetViewSize().y;
            // The panel's y offset is negated so it can be compared directly with row positions.
            float scrollY = -m_GuildMemberListPanel.transform.localPosition.y;

            // When the scroll offset comes within 256 units of the top loaded row and pages exist
            // above, one page is loaded above and the bottom page is hidden. This keeps the window
            // at a fixed number of pages.
            if( scrollY > m_TopItemPos.y - 256f && m_TopPage > 0 )
            {
                LoadNextTopPage();
                UnloadBottomPage();
            }

            // Mirror case for the bottom edge, bounded by the last page index m_TotalPages - 1.
            if( scrollY < m_BottomItemPos.y + 256f && m_BottomPage < m_TotalPages - 1)
            {
                LoadNextBottomPage();
                UnloadTopPage();
            }

        } // while
    } 

    /// <summary>
    /// Moves the window up one page. It decrements m_TopPage, creates that page's missing rows or
    /// reactivates rows hidden earlier, and records the first row's position as m_TopItemPos.
    /// </summary>
    private void LoadNextTopPage()
    {
        m_TopPage--;

        // ギルド合戦中かどうか.
        bool showUnpossessedMember = m_EventStatus == (int)GuildInfoHelper.GuildEventStatus.Open;

        int startIndex = (m_TopPage * m_MaxNumPageItems);
        int endIndex = ((m_TopPage * m_MaxNumPageItems) + m_MaxNumPageItems) <= m_UserGuildInfoList.Count ? ((m_TopPage * m_MaxNumPageItems) + m_MaxNumPageItems) : m_UserGuildInfoList.Count;
        // pageIndex counts down from m_MaxNumPageItems, so the lowest row of the new page, next to
        // the rows already shown, gets the shortest delay. With 4 rows the delays are 0.2, 0.15,
        // 0.1 and 0.05 s from top to bottom.
        int pageIndex = m_MaxNumPageItems;

        for( int index = startIndex; index < endIndex; index++ )
        {
            if( m_UserGuildListItems[index] == null )
            {
                GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_UserGuildListItem")) as GameObject;
                obj.transform.parent = m_GuildMemberListPanel.transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = m_ItemPosOffset + (m_ItemPosMargin * index);
                m_UserGuildItemCenter[index] = obj.transform.localPosition;
                var item = obj.GetComponent<UI_UserGuildListItem>();
                item.Open(m_UserGuildInfoList[index], showUnpossessedMember);
                item.m_OnButton = OnSelectUserGuildListItem;
                m_UserGuildListItems[index] = item;
                PlayItemTween(item, pageIndex, index);
                pageIndex--;
            }
            else if( !m_UserGuildListItems[index].gameObject.activeInHierarchy )
            {
                m_UserGuildListItems[index].gameObject.SetActive(true);
                PlayItemTween(m_UserGuildListItems[index], pageIndex, index);
                pageIndex--;
            }
        }

        // Only a built row can supply m_TopItemPos.
        if( m_UserGuildListItems[startIndex] != null )
        {
            m_TopItemPos = m_UserGuildListItems[startIndex].gameObject.transform.localPosition;
        }
    }

    /// <summary>
    /// Same as LoadNextTopPage but one page further down. pageIndex counts up, so rows enter from
    /// the top, and m_BottomItemPos becomes the page's last row.
    /// </summary>
    private void LoadNextBottomPage()
    {
        m_BottomPage++;

        // ギルド合戦中かどうか.
        bool showUnpossessedMember = m_EventStatus == (int)GuildInfoHelper.GuildEventStatus.Open;

        int startIndex = (m_BottomPage * m_MaxNumPageItems);
        int endIndex = ((m_BottomPage * m_MaxNumPageItems) + m_MaxNumPageItems) <= m_UserGuildInfoList.Count ? ((m_BottomPage * m_MaxNumPageItems) + m_MaxNumPageItems) : m_UserGuildInfoList.Count;
        int pageIndex = 1;

        for( int index = startIndex; index < endIndex; index++ )
        {
            if( m_UserGuildListItems[index] == null )
            {
                GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_UserGuildListItem")) as GameObject;
                obj.transform.parent = m_GuildMemberListPanel.transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = m_ItemPosOffset + (m_ItemPosMargin * index);
                m_UserGuildItemCenter[index] = obj.transform.localPosition;
                var item = obj.GetComponent<UI_UserGuildListItem>();
                item.Open(m_UserGuildInfoList[index], showUnpossessedMember);
                item.m_OnButton = OnSelectUserGuildListItem;
                m_UserGuildListItems[index] = item;
                PlayItemTween(item, pageIndex, index);
                pageIndex++;
            }
            else if( !m_UserGuildListItems[index].gameObject.activeInHierarchy )
            {
                m_UserGuildListItems[index].gameObject.SetActive(true);
                PlayItemTween(m_UserGuildListItems[index], pageIndex, index);
                pageIndex++;
            }
        }

        if( m_UserGuildListItems[(endIndex - 1)] != null )
        {
            m_BottomItemPos = m_UserGuildListItems[(endIndex - 1)].gameObject.transform.localPosition;
        }
    }

    /// <summary>
    /// Hides the rows of the current top page without destroying them, moves m_TopItemPos to the
    /// first row of the next page, then advances m_TopPage.
    /// </summary>
    private void UnloadTopPage()
    {
        int startIndex = m_TopPage * m_MaxNumPageItems;
        int endIndex = (m_TopPage * m_MaxNumPageItems) + m_MaxNumPageItems;

        if( m_UserGuildListItems[endIndex] != null )
        {
            m_TopItemPos = m_UserGuildListItems[endIndex].gameObject.transform.localPosition;
        }

        for( int index = startIndex; index < endIndex; index++ )
        {
            if( m_UserGuildListItems[index] != null )
            {
                m_UserGuildListItems[index].gameObject.SetActive(false);
            }
        }

        m_TopPage++;
    }

    /// <summary>
    /// Hides the rows of the current bottom page and steps m_BottomPage back by one.
    /// m_BottomItemPos is taken from the page's first row before the rows are hidden.
    /// </summary>
    private void UnloadBottomPage()
    {
        int startIndex = m_BottomPage * m_MaxNumPageItems;

        // Both indices are clamped to the last member index. For example, with 10 members on page
        // 2 the end index 12 becomes 9.
        if( startIndex >= m_GuildMemberNum )
        {
            startIndex = m_GuildMemberNum - 1;
        }

        int endIndex = (m_BottomPage * m_MaxNumPageItems) + m_MaxNumPageItems;

        if( endIndex >= m_GuildMemberNum )
        {
            endIndex = m_GuildMemberNum - 1;
        }

        if( m_UserGuildListItems[startIndex] != null )
        {
            m_BottomItemPos = m_UserGuildListItems[startIndex].gameObject.transform.localPosition;
        }

        for( int index = startIndex; index < endIndex; index++ )
        {
            if( m_UserGuildListItems[index] != null )
            {
                m_UserGuildListItems[index].gameObject.SetActive(false);
            }
        }

        m_BottomPage--;
    }


    /// <summary>
    /// ギルド入会処理.
    /// </summary>
    public void RequestJoinGuild(int guildId, Action onComplete)
    {
        var sendData = new GuildJoinSendParam ();
        sendData.guildId = guildId;

        string msg = string.Empty;

        // 入会Web呼出し
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        // FrontalCollider is turned on before the request, and each error branch turns it off
        // again. The success path leaves it on for onComplete to handle, as ShowJoinGuildLogo does
        // after its dialog.
        Singleton<NetworkManager>.I.Request<GuildJoinSendParam, GuildJoinModel> (GuildJoinModel.URL, sendData, delegate(GuildJoinModel ret) {

            // Each listed error opens an OK dialog with the message named in its case and ends the
            // flow without calling onComplete.
            switch ( ret.Error )
            {
            // 加入不可能なギルドに加入しようとした場合
            case App.Network.Error.ERR_NEW_GAME_LIMIT_OVER:
                msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_GUILD_NOT_EXIST );
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, null, false);
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                break;

            // 既にギルドに入会している場合
            case App.Network.Error.ERR_NEW_GAME_PREMISE_AREA_NOT_CLEAR:
                msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_GUILD_ALREADY_JOINED );
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, null, false);
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                break;

            // ギルド最低ランクに満たない
            case App.Network.Error.ERR_GUILD_RANK_NOT_ENOUGH:
                msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_GUILD_RANK_NOT_ENOUGH );
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, null, false);
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                break;

            // ギルド最大人数オーバー
            case App.Network.Error.ERR_GUILD_MEMBER_MAX_OVER:
                msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_GUILD_MEMBER_MAX_OVER );
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, null, false);
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                break;

            // エラーなし.
            case App.Network.Error.Success:
                // On success, the player's guild bonuses and guild id are written to
                // GlobalDataManager before helper infos are refreshed. onComplete runs once that
                // refresh calls back, whatever error it reports.
                Singleton<GlobalDataManager>.I.m_Player.guildAddParam = ret.result.guildAddParam;
                Singleton<GlobalDataManager>.I.m_Player.guildAddQuestBonus = ret.result.guildAddQuestBonus;
                Singleton<GlobalDataManager>.I.m_Player.status.guildId = ret.result.guildInfo.id;
                Singleton<OutGameManager>.I.RequestUpdateHelperInfos(delegate(App.Network.Error err) {
                    onComplete();
                });
                break;
            // エラーが存在する場合.
            default:
                // Any other error opens a Yes/No dialog. Yes retries the whole request with the
                // same guild id and callback; No switches to the Fatal out-game scene.
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel) {

                if( sel == Dialog.Result.Yes )
                {
                    RequestJoinGuild(guildId, onComplete);
                }
                else
                {
                    SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
                }
                });
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                break;
            }
        }, string.Empty);
    }

    #endregion

    #region アイテム選択時の挙動

    /// <summary>
    /// Hooked into every row's m_OnButton; it does nothing when no listener is set.
    /// </summary>
    private void OnSelectUserGuildListItem ( UI_UserGuildListItem item )
    {
        if( m_OnUserListItem != null )
            m_OnUserListItem(item.m_userGuildInfo);
    }

    #endregion

    #region ボタンイベント

    /// <summary>
    /// ギルドパーク設定ボタン.
    /// </summary>
    /// <param name="buttonObj">Button object.</param>
    private void OnClickGuildPerksButton(GameObject buttonObj)
    {
        //ギルドスキルツリー表示
        SceneManager.ChangeOutGame(OutGameManager.Scene.GuildSkillTree);
        // The scene change is issued first, then the skill tree is built on top of it.
        ShowGuildSkillTree();
    }

    /// <summary>
    /// Replaces any earlier skill tree and hides the guild UI while the tree is open. The tree's
    /// close callback restores the guild UI, both menus and the soulboard flag, then moves to the
    /// Area scene.
    /// </summary>
    private void ShowGuildSkillTree()
    {
        if( m_GuildSkillTree != null )
        {
            Destroy(m_GuildSkillTree.gameObject);
            m_GuildSkillTree = null;
        }

        // Remembers whether the guild UI was active, so the close callback restores that state
        // rather than always showing it.
        bool isActiveGuildObj = m_GuildObj.activeSelf;
        m_GuildObj.SetActive(false);

        GameObject spObj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/GuildSkillTree/UI_GuildSkillTree")) as GameObject;
        spObj.transform.parent = Singleton<UIManager>.I.UICamera.transform;
        spObj.transform.localScale = Vector3.zero;
        spObj.transform.localPosition = new Vector3(0f, -3000f, 0f);
        m_GuildSkillTree = spObj.GetComponent<UI_GuildSkillTree>();
        // Also registered with OutGameManager, so that manager refers to the same tree.
        Singleton<OutGameManager>.I.m_GuildSkillTree = m_GuildSkillTree;
        Singleton<OutGameManager>.I.Menu.CloseTopMenu();
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();                    

        Singleton<GlobalDataManager>.I.m_isShowGuildSoulboard = true;

        m_GuildSkillTree.m_OnClose = () =>
        {
            m_GuildObj.SetActive(isActiveGuildObj);
            Singleton<OutGameManager>.I.Menu.OpenTopMenu();
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu ();

            Singleton<GlobalDataManager>.I.m_isShowGuildSoulboard = false;

            // The tree is destroyed immediately on close. m_GuildSkillTree keeps the reference,
            // but Unity's overloaded null check treats a destroyed object as null, so the later
            // checks in ShowGuildSkillTree and OnDestroy skip it.
            DestroyImmediate(m_GuildSkillTree.gameObject);
            Util.GCCollect();
            SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
        };
        m_GuildSkillTree.Open(m_GuildBaseInfo);
    }

			/// <summary>
			/// ギルド入会の確認ダイアログを表示.
			/// </summary>
			/// <param name="buttonObj">Button object.</param>
		private void OnClickJoinButton(GameObject buttonObj)
		{
			// 入会可能モード以外は無視.
			if(m_ViewMode != ViewMode.Join)
			{
				return;
			}

			// 承認無しギルド
			if(m_GuildBaseInfo.acceptType == (int)GuildInfoModel.GuildAcceptType.Public)
			{
                // Public guilds are joined directly and show the joined logo on success. Approve
                // guilds open a request popup instead. Any other accept type does nothing.
                RequestJoinGuild(m_GuildBaseInfo.id, ShowJoinGuildLogo);
			}
			// 承認ギルド
			else if(m_GuildBaseInfo.acceptType == (int)GuildInfoModel.GuildAcceptType.Approve)
			{
				// 入会申請ダイアログ表示.
				GameObject instantiateObj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_GuildRequestJoin")) as GameObject;
				instantiateObj.transform.parent = gameObject.transform;
				instantiateObj.transform.localScale = Vector3.one;
				instantiateObj.transform.localPosition = Vector3.zero;
				UI_GuildRequestJoin requestPopUpObj = instantiateObj.GetComponent<UI_GuildRequestJoin>();
				// The popup receives this screen's m_OnClose, so closing it reports through the
				// same callback.
				requestPopUpObj.m_OnClose = m_OnClose;
    
				// メッセージ生成.
				string msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_REQUEST_JOIN_MESSAGE);
				
                requestPopUpObj.Setup(m_GuildBaseInfo.id, msg);
			}
		}        

        /// <summary>
        /// Shows the joined logo on the overlay camera and plays the jingle at once. When the logo
        /// finishes, a completion dialog opens; its OK calls m_OnClose(true) and releases the
        /// FrontalCollider left on by RequestJoinGuild.
        /// </summary>
        private void ShowJoinGuildLogo ()
        {
            // 「入会したぜ！」
            GameObject instantiateObj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Logo/Prefabs/logo_guildjoined"));
            Logo		logo		= instantiateObj.GetComponent<Logo>();
            logo.transform.parent		= Singleton<UIManager>.I.OverlaySystemGUICamera.transform;
            logo.transform.localPosition	= Vector3.zero;
            logo.transform.localRotation	= Quaternion.identity;
            LogoTrigger logoTrigger = instantiateObj.GetComponent<LogoTrigger>();
            logoTrigger.onComplete		= delegate()
            {
                // 入会が完了しました
                string message =  Singleton<MessageManager>.I.GetMessage( Message.Common_msg.GUILD_JOIN_GUILD_COMPLETE );
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, delegate (Dialog.Result sel) {
                    m_OnClose(true);
                    Singleton<UIManager>.I.CommonUI.FrontalCollider=false;
                }, false );
            };
            Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Areaclear, false);
        }
        #endregion

        /// <summary>
        /// エリートメンバー説明文ボタン
        /// </summary>
        /// <param name="buttonObj">Button object.</param>
        private void OnClickEliteButton(GameObject buttonObj)
        {
            // エリートメンバー説明ダイアログ表示.
            GameObject instantiateObj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_EliteInfo")) as GameObject;
            // Built as a child of this screen and handed m_OnClose, like the other popups.
            instantiateObj.transform.parent = gameObject.transform;
            instantiateObj.transform.localScale = Vector3.one;
            instantiateObj.transform.localPosition = Vector3.zero;
            UI_EliteInfo infoObj = instantiateObj.GetComponent<UI_EliteInfo>();
            infoObj.m_OnClose = m_OnClose;
            infoObj.Open();
        }

		/// <summary>
		/// ギルド編集ボタンイベント.
		/// </summary>
		/// <param name="buttonObj">Button object.</param>
		private void OnClickGuildEditButton(GameObject buttonObj)
		{
			// 編集モード以外は処理しない.
			if(m_ViewMode != ViewMode.Edit)
			{
				return;
			}

			// ギルド編集ハブ表示.
			GameObject instantiateObj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_EditGuild")) as GameObject;
			instantiateObj.transform.parent = gameObject.transform;
			instantiateObj.transform.localScale = Vector3.one;
			instantiateObj.transform.localPosition = Vector3.zero;
            UI_EditGuild editObj = instantiateObj.GetComponent<UI_EditGuild>();
			editObj.m_OnClose = m_OnClose;
            // The edit hub gets the member list held here and the role stored by Open, with the
            // int event status cast back to its enum.
            editObj.Open(m_GuildBaseInfo, m_UserGuildInfoList, (GuildInfoHelper.GuildEventStatus)m_GuildShowParam.eventStatus, m_GuildRole);
		}


        /// <summary>
        /// Toggles between GUILD and PROFILE and applies the choice to every row built so far,
        /// including hidden ones, since those stay in m_UserGuildListItems.
        /// </summary>
        private void OnClickChangeInfoButton(GameObject buttonObj)
        {
            if( m_CurrentDisplayType == UI_UserGuildListItem.DisplayType.GUILD )
            {
                m_CurrentDisplayType = UI_UserGuildListItem.DisplayType.PROFILE;
            }
            else
            {
                m_CurrentDisplayType = UI_UserGuildListItem.DisplayType.GUILD;
            }

            foreach( var item in m_UserGuildListItems )
            {
                if( item != null )
                {
                    item.SwitchDisplayedInfo(m_CurrentDisplayType);
                }
            }

        }


        /// <summary>
        /// Checks m_CanBack in addition to Open hiding the button. m_OnBack is invoked directly, so
        /// the owner must set it whenever canBack is true.
        /// </summary>
        private void OnBackButton(GameObject buttonObj)
        {
            if( !m_CanBack )
            {
                return;
            }

            m_OnBack();
        }

        #region Particle

        /// <summary>
        /// Slides a row in from 800 units to its right over 0.5 s, delayed 0.05 s per delayIndex;
        /// delayIndex 3 waits 0.15 s. iTween's MoveFrom animates from startPos to the row's current
        /// position, then calls MoveToCenter on this object.
        /// </summary>
        private void PlayItemTween( UI_UserGuildListItem item, int delayIndex, int itemIndex )
        {
            Hashtable hash = new Hashtable();
   
            float tweenTime = 0.5f;
            float delayTime = 0.05f * delayIndex;

            Vector3 startPos = item.transform.localPosition + (Vector3.right * 800f);

            // The table carries the row and its member index to MoveToCenter.
            hash.Add("item", item);
            hash.Add("index",  itemIndex);

            iTween.MoveFrom (item.gameObject, iTween.Hash (
                "position", startPos,
                "time", tweenTime,
                "delay", delayTime,
                "islocal", true,
                "onComplete", "MoveToCenter",
                "onCompleteParams", hash,
                "onCompleteTarget", gameObject
            ));

        }

        /// <summary>
        /// Snaps the row to the position stored for its index, so it ends exactly on its slot after
        /// the tween.
        /// </summary>
        private void MoveToCenter( Hashtable hash )
        {
             UI_UserGuildListItem item = (UI_UserGuildListItem)hash["item"];
             item.transform.localPosition = m_UserGuildItemCenter[(int)hash["index"]];
        }

        #endregion


    #region SimpleTalk
    /// <summary>
    /// メッセージウィンドウ作成
    /// </summary>
    /// <returns>The simple talk.</returns>
    /// <param name="parent">Parent(anchor).</param>
    private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
    {
        // Any existing window is destroyed first, so m_SimpleTalk holds at most one.
        DestroySimpleTalk();
        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
        obj.transform.parent = parent.transform;
        obj.transform.localScale = Vector3.one;

        m_SimpleTalk = obj.GetComponent<UI_SimpleTalk>();
        return m_SimpleTalk;
    }

    /// <summary>
    /// メッセージウィンドウ削除
    /// </summary>
    private void DestroySimpleTalk()
    {
        if( m_SimpleTalk != null )
        {
            Destroy(m_SimpleTalk.gameObject);
            m_SimpleTalk = null;
        }
    }

    /// <summary>
    /// Unhooks and immediately destroys every built row, empties the list, then forces a full
    /// garbage collection.
    /// </summary>
    public void DestroyUserGuildListItem()
    {
        m_UserGuildListItems.ForEach(x =>
            {
                if (x != null)
                {
                    x.m_OnButton = null;
                    DestroyImmediate(x.gameObject);
                }
            });
        m_UserGuildListItems.Clear();
        System.GC.Collect();
    }

    #endregion

    public void Close()
    {

    }

    /// <summary>
    /// Tears down the rows and the skill tree, then drops the delegate and object references so
    /// this component no longer holds them.
    /// </summary>
    void OnDestroy()
    {
        DestroyUserGuildListItem();
        if (m_GuildSkillTree != null)
        {
            DestroyImmediate(m_GuildSkillTree.gameObject);
            m_GuildSkillTree = null;
        }

         m_OnClose = null;
         m_OnBack = null;
         m_OnUserListItem = null;

         m_GuildObj = null;
         m_GuildFlag = null;
         m_GuildSkillTree = null;
    }
}
