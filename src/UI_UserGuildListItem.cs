// ------------------------------------------------------------------------------------------
//  <summary>
//  ギルドメンバーのリストアイテム
//  </summary>
// ------------------------------------------------------------------------------------------

using System;
using UnityEngine;
using App.Network;

/// <summary>
/// A row for one guild member. It shows name, level, guild ranking and points, role, elite points,
/// comment and last login, plus a unit icon. From the row the player can open the unit detail, or a
/// profile with follow and unfollow.
/// </summary>
public class UI_UserGuildListItem : MonoBehaviour
{
    /// <summary>
    /// Chooses which of the two info backgrounds SwitchDisplayedInfo shows.
    /// </summary>
    public enum DisplayType
    {
        GUILD,
        PROFILE,
    }

    /// <summary>
    /// Null until SetUserGuildInfo creates the icon, and null again after OnDestroy.
    /// </summary>
    private UI_UnitListItem Icon
    {
        get { return m_UnitListItem; }
    }

    //------------------------------------
    // フィールド変数.
    //------------------------------------
    [SerializeField]
    private GameObject m_UnitIconParent;    // ユニットアイコン生成親.
    [SerializeField]
    private GameObject m_ObjIconNoUser;
    [SerializeField]
    private UISprite m_ButtonBg;
    [SerializeField]
    private UISprite m_HeaderImage;
    [SerializeField]
    private UILabel m_NameLabel;
    [SerializeField]
    private UISprite m_MasterImage;
    [SerializeField]
    private UILabel m_RankingLabel;
    [SerializeField]
    private UILabel m_RankLabel;
    [SerializeField]
    private GameObject m_GuildInfoBg;   //  ギルド情報を表示している時のBG
    [SerializeField]
    private GameObject m_ProfileInfoBg; //  プロフィール情報を場試している時のBG
    [SerializeField]
    private GameObject m_BpBg;

    //  ギルド情報
    [SerializeField]
    private UILabel m_BpLabel;
    [SerializeField]
    private UILabel m_RoleLabel;

    //  プロフィール情報
    [SerializeField]
    private GameObject m_EliteBg;
    [SerializeField]
    private UILabel m_EliteLabel;
    [SerializeField]
    private UILabel m_CommentLabel;
    [SerializeField]
    private UILabel m_DateLabel;

    private UI_UnitListItem m_UnitListItem;     // ユニットリストアイテム.    
    /// <summary>
    /// Follow and unfollow also update guildInfo.following on this entry.
    /// </summary>
    public UserGuildInfoModel.Param m_userGuildInfo;    //  ギルドメンバー情報
    /// <summary>
    /// Called by OnButton only for rows that are not the local player's.
    /// </summary>
    public System.Action<UI_UserGuildListItem> m_OnButton;     // ボタンコールバック.



    //------------------------------------
    // メソッド.
    //------------------------------------
    #region MonoBehaviour

    void OnDestroy()
    {
        // Drops the references held by this row when it is destroyed.
        m_UnitListItem = null;
        m_OnButton = null;
    }

    #endregion

    /// <summary>
    /// 開く.
    /// </summary>
    public void Open(UserGuildInfoModel.Param userGuildInfo, bool isShowPoint)
    {
        // Stored before SetUserGuildInfo runs, because that method reads elitePoint through this
        // field.
        m_userGuildInfo = userGuildInfo;
        SetUserGuildInfo(m_userGuildInfo, isShowPoint);
    }

    private void SetUserGuildInfo(UserGuildInfoModel.Param userGuildInfo, bool isShowPoint)
    {
        // The local player's row gets the green sprite. OnButton compares against that sprite name
        // to ignore clicks on the player's own row, so renaming it changes click handling.
        if (userGuildInfo.userInfo.id == Singleton<GlobalDataManager>.I.m_Player.info.id)
        {
            m_ButtonBg.spriteName = "pl_nquest_green";
            m_HeaderImage.spriteName = "pl_nquest4";
        }
        else
        {
            m_ButtonBg.spriteName = "pl_nquest1";
            m_HeaderImage.spriteName = "pl_nquest2";
        }

        // A ranking of 0 shows "-". Other values use thousands grouping, so 12345 shows as
        // "12,345".
        if (userGuildInfo.guildInfo.ranking == 0)
        {
            m_RankingLabel.text = "-";
        }
        else
        {
            m_RankingLabel.text = userGuildInfo.guildInfo.ranking.ToString("#,0");
        }
        m_NameLabel.text = userGuildInfo.userInfo.name;
        m_RankLabel.text = userGuildInfo.userStatus.level.ToString();
        m_userGuildInfo.userStatus.eliteRank = userGuildInfo.userStatus.eliteRank;
        // Role 1 shows the master image. The same role value is cast to UserGuildRole for the role
        // label.
        if (userGuildInfo.guildInfo.role == 1)
        {
            this.m_MasterImage.gameObject.SetActive(true);
        }
        else
        {
            this.m_MasterImage.gameObject.SetActive(false);
        }
        m_BpBg.SetActive(isShowPoint);
        m_EliteLabel.text = m_userGuildInfo.userStatus.elitePoint.ToString();
        // Ranking points use the same "#,0" grouping as the ranking.
        m_BpLabel.text = userGuildInfo.guildInfo.rankingPoint.ToString("#,0");
        m_RoleLabel.text = GuildInfoHelper.GetUserGuildRoleString((UserGuildInfoModel.UserGuildRole)userGuildInfo.guildInfo.role, false);
        m_CommentLabel.text = userGuildInfo.userInfo.comment;
        m_DateLabel.text = userGuildInfo.userInfo.lastLogin;

        // The no-user placeholder is always hidden, because a member entry is given.
        this.m_ObjIconNoUser.SetActive(false);

        //  アイコンを表示して、紐付ける
        // ユニットリストアイテム生成.
        GameObject obj_item = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
        obj_item.transform.parent = m_UnitIconParent.transform;
        obj_item.transform.localScale = Vector3.one;
        obj_item.transform.localPosition = Vector3.zero;
        m_UnitListItem = obj_item.GetComponent<UI_UnitListItem>();
        // The member's elite rank is passed to the icon alongside the unit.
        m_UnitListItem.Open(userGuildInfo.Unit, eliteRank: userGuildInfo.userStatus.eliteRank);
        // Tapping the icon opens the unit detail through OnShowDetail.
        m_UnitListItem.m_OnClick = OnShowDetail;

        // UnitListItemのレイヤー設定
        m_UnitListItem.gameObject.layer = LayerMask.NameToLayer("SystemGUI");

        //  最初はギルド情報の表示としておく
        SwitchDisplayedInfo(DisplayType.GUILD);
    }

    public void SwitchDisplayedInfo(DisplayType displayType)
    {
        // Both backgrounds are hidden first, so exactly one ends up active. Unknown values fall
        // back to guild.
        m_GuildInfoBg.SetActive(false);
        m_ProfileInfoBg.SetActive(false);

        switch (displayType)
        {
            case DisplayType.GUILD:
                m_GuildInfoBg.SetActive(true);
                break;
            case DisplayType.PROFILE:
                m_ProfileInfoBg.SetActive(true);
                break;
            default:
                m_GuildInfoBg.SetActive(true);
                break;
        }
    }

    public void OnShowDetail(UI_UnitListItem item)
    {
        // Entries with a user id of 0 or less open nothing. A null entry does not stop the detail
        // from opening.
        if (this.m_userGuildInfo != null && this.m_userGuildInfo.userInfo.id <= 0)
        {
            return;
        }

        //  ギルドメニュー及びギルドを除くボード上の親パネルは消しておく
        UI_Guild guildMenu = Singleton<UIManager>.I.SystemGUICamera.GetComponentInChildren<UI_Guild>();
        UI_Board board = Singleton<UIManager>.I.SystemGUICamera.GetComponentInChildren<UI_Board>();
        if (board != null)
            board.gameObject.SetActive(false);
        if (guildMenu != null)
            guildMenu.gameObject.SetActive(false);

        Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, () =>
        {
            if (board != null)
                board.gameObject.SetActive(true);
            if (guildMenu != null)
                guildMenu.gameObject.SetActive(true);
        });
    }

    // ------------------------------------------------------------------------------------------
    /// <summary>
    /// フレンド申請のプロフィール画面用に整形してからプロフィール画面を表示
    /// </summary>
    /// <param name="user">フレンド申請ビューアイテム</param>
    // ------------------------------------------------------------------------------------------
    private void OnSelectUserGuildListItem(UI_UserGuildListItem user)
    {
        // Builds a new FriendInfo from the member entry, taking following from
        // guildInfo.following, so the profile screen can use it.
        FriendInfo friendInfo = new FriendInfo();
        friendInfo.card = user.m_userGuildInfo.card;
        friendInfo.equipment = user.m_userGuildInfo.equipment;
        friendInfo.following = user.m_userGuildInfo.guildInfo.following;
        friendInfo.userInfo = user.m_userGuildInfo.userInfo;
        friendInfo.userStatus = user.m_userGuildInfo.userStatus;
        friendInfo.weapon = user.m_userGuildInfo.weapon;

        ShowFriendProfile(friendInfo);
    }

    private void ShowFriendProfile(FriendInfo friendInfo)
    {
        // Friendのプロフィール画面を開く
        GameObject friendDetailObj = (GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_FriendDetail"));
        friendDetailObj.transform.parent = this.transform;
        friendDetailObj.transform.position = Vector3.zero;
        friendDetailObj.transform.localScale = Vector3.one;
        // FriendDetailのレイヤー設定
        friendDetailObj.gameObject.layer = LayerMask.NameToLayer("SystemGUI");

        UIPanel panel = friendDetailObj.GetComponent<UIPanel>();
        // Depth 20 sets where this panel draws among the other UIPanels.
        panel.depth = 20;

        UI_FriendDetail friendDetail = friendDetailObj.GetComponent<UI_FriendDetail>();
        friendDetail.Open(friendInfo);

        friendDetail.m_OnButtonClose = (_friendDetail) =>
        {
            // Closing runs the detail's own Close and destroys the instance once that finishes.
            friendDetail.Close(() => { Destroy(friendDetailObj); });
        };

        friendDetail.m_OnButtonFollow = (_friendDetail) =>
        {
            // After a successful follow, the profile redraws from the updated friendInfo.
            ExecFollow(friendInfo, (_) => { friendDetail.UpdateView(); });
        };

        friendDetail.m_OnButtonUnFollow = (_friendDetail) =>
        {
            // After a successful unfollow, the profile redraws the same way.
            ExecUnfollow(friendInfo, (_) => { friendDetail.UpdateView(); });
        };
    }

    public void ExecFollow(FriendInfo friendInfo, Action<FriendInfo> onComplete)
    {
        // Blocks input until the request resolves.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        FriendFollowSendParam param = new FriendFollowSendParam();
        param.friendUserId = friendInfo.userInfo.id;

        Singleton<NetworkManager>.I.Request<FriendFollowSendParam, FriendFollowModel>
            (FriendFollowModel.URL, param, delegate (FriendFollowModel ret)
            {
                switch (ret.Error)
                {
                    case Error.None:
                        // On success, input is released and following is set on both friendInfo
                        // and this row's entry before onComplete runs.
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        friendInfo.following = true;

                        this.m_userGuildInfo.guildInfo.following = true;

                        onComplete(friendInfo);
                        break;
                    // Follow-limit errors show an OK dialog, release input when it closes and skip
                    // onComplete.
                    case Error.ERR_FRIEND_FOLLOW_MAX:
                    case Error.ERR_FRIEND_FOLLOWER_MAX:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, res =>
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        });
                        break;
					default:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel)
                        {
                            // Yes retries with the same arguments while input stays blocked. No
                            // moves to the fatal out-game scene.
                            if (sel == Dialog.Result.Yes)
                                ExecFollow(friendInfo, onComplete);
                            else
                                // 通信エラー：取得失敗その他
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        });
                        break;
                }
            }, string.Empty);
    }

    public void ExecUnfollow(FriendInfo friendInfo, Action<FriendInfo> onComplete)
    {
        // Mirrors ExecFollow, except following is cleared and a different error code gets the
        // plain OK dialog.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        FriendUnfollowSendParam param = new FriendUnfollowSendParam();
        param.friendUserId = friendInfo.userInfo.id;

        Singleton<NetworkManager>.I.Request<FriendUnfollowSendParam, FriendUnfollowModel>
                (FriendUnfollowModel.URL, param, delegate (FriendUnfollowModel ret)
                {
                    switch (ret.Error)
                    {
                        case Error.None:
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            friendInfo.following = false;

                            this.m_userGuildInfo.guildInfo.following = false;

                            onComplete(friendInfo);
                            break;
                        // This error shows an OK dialog, releases input when it closes and skips
                        // onComplete.
                        case Error.ERR_FRIEND_UNFOLLOW_SET_DB_ERROR:
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, res => { Singleton<UIManager>.I.CommonUI.FrontalCollider = false; });
                            break;
                        default:
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel)
                            {
                                // Yes retries the unfollow while input stays blocked. No moves to
                                // the fatal out-game scene.
                                if (sel == Dialog.Result.Yes)
                                    ExecUnfollow(friendInfo, onComplete);
                                else
                                    // 通信エラー：取得失敗その他
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            });
                            break;
                    }
                }, string.Empty);
    }

    /// <summary>
    /// ボタン押下時.
    /// </summary>
    void OnButton(GameObject buttonObj)
    {
        // The switch has no effect, so every button name reaches the check below.
        switch (buttonObj.name)
        {
            case "ButtonBg":
                break;
        }
        // Runs only when a callback is set and the row is not the local player's. The profile
        // opens first, then m_OnButton is called.
        if (null != m_OnButton && m_ButtonBg.spriteName != "pl_nquest_green")
        {
            OnSelectUserGuildListItem(this);
            m_OnButton(this);
        }
    }
}
