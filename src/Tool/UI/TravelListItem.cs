/*
 * Builds and drives one row of a friend or helper list. CreateItem stores the FriendInfo, restores
 * the last chosen detail page from the common save data, fills every label, and then calls
 * UpdateView to set the follow-relationship sprites and the visible page. It ends by instantiating
 * a unit icon prefab under m_UnitIconParent. ChangeInfoType moves to the next page and writes its
 * name back to the save data, so the next CreateItem call starts on the same page.
 * DisposeItemParts destroys the icon, and taps on the row background are passed to m_OnButtonBG.
 */
using UnityEngine;
using System;

public class TravelListItem : MonoBehaviour
{    
    /// <summary>
    /// Selects which detail page the row shows; ChangeInfoType cycles DEFAULT, INGAMEPARAM,
    /// INGAMESKILL1, INGAMESKILL2 and back. COUNT names no page: if the saved label parses to it,
    /// UpdateViewInfoType falls into its default branch and shows the DEFAULT layout, and the next
    /// ChangeInfoType resets it to DEFAULT.
    /// </summary>
    public  enum InfoType
    {
        DEFAULT = 0,        // 名前・コメント・ログイン日時
        INGAMEPARAM,        // ゲーム内のパラメータ
        INGAMESKILL1,       //パッシブ・ＬＳスキル・ＡＳスキル
        INGAMESKILL2,       //オートスキル
        
        COUNT,
    };
    
    [SerializeField] private UILabel            m_LabelName = null;
    [SerializeField] private UILabel            m_LabelRank = null;
    [SerializeField] private UILabel            m_LabelComment = null;
    [SerializeField] private UISprite           m_SpriteFooter = null;

    // フッター
    [SerializeField] private UILabel            m_LabelDateTitle = null;
    [SerializeField] private UILabel            m_LabelDate = null;
    [SerializeField] private UILabel            m_LabelBP = null;
    [SerializeField] private UISprite           m_SpriteFollowing = null;
    [SerializeField] private UISprite           m_SpriteFollower = null;
    [SerializeField] private UISprite           m_SpriteMutually = null;
    
    [SerializeField] private GameObject         m_UnitIconParent;
    [SerializeField] private UILabel            m_LabelLevel = null;
    [SerializeField] private GameObject         m_LabelDateObject = null;
    [SerializeField] private GameObject         m_LabelBPObject = null;

    // ユニット詳細情報
    [SerializeField] private GameObject         m_PageName = null;
    
    [SerializeField] private GameObject         m_PageComment = null;
    
    [SerializeField] private GameObject         m_PageParam1 = null;
    [SerializeField] private UILabel            m_LabelLV = null;
    [SerializeField] private UILabel            m_LabelHP = null;
    [SerializeField] private UILabel            m_LabelSP = null;
    [SerializeField] private UILabel            m_LabelAtk = null;
    [SerializeField] private UILabel            m_LabelDef = null;
    [SerializeField] private UILabel            m_LabelHit = null;
    
    [SerializeField] private GameObject         m_PageSkill1 = null;
    [SerializeField] private UILabel            m_LabelLS1 = null;
    [SerializeField] private UILabel            m_LabelAS1 = null;
    [SerializeField] private UILabel            m_LabelAS2 = null;
    
    [SerializeField] private GameObject         m_PageSkill2 = null;
    [SerializeField] private UILabel            m_LabelAuto1 = null;
    [SerializeField] private UILabel            m_LabelAuto2 = null;
    [SerializeField] private UILabel            m_LabelAuto3 = null;
    
    [SerializeField] private UIController.UIBadge m_BadgeNoRead = null;

    /// <summary>
    /// Set by CreateItem; UpdateView reads its following and follower flags, so UpdateView must not
    /// run before CreateItem has assigned it.
    /// </summary>
    public FriendInfo m_FriendInfo = null;
    public UnitModel.Param m_Unit = null;
    public InfoType m_InfoType = InfoType.DEFAULT;

    /// <summary>
    /// Invoked with this row when the object named "Root" or "Sprite Name Frame" is tapped; a null
    /// callback makes those taps do nothing.
    /// </summary>
    public Action<TravelListItem> m_OnButtonBG;
    public Action<int, int, bool> m_OpenMessageDetailPage;
    UI_UnitListItem m_UnitListItem = null;
    /// <summary>
    /// Null until CreateItem instantiates the icon, and null again after DisposeItemParts.
    /// </summary>
    public UI_UnitListItem Icon
    {
        get
        {
            return m_UnitListItem;
        }
    }

    /// <summary>
    /// The order of steps matters: m_FriendInfo and m_InfoType must both be set before UpdateView
    /// runs, because it reads the follow flags and switches pages.
    /// </summary>
    public void CreateItem(FriendInfo friendInfo)
    {
        m_FriendInfo = friendInfo;

        // No saved label, for example on a first run, falls back to the name-and-comment page.
        if (String.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CommonSaveData.helperInfoTypelabel))
        {
            m_InfoType = InfoType.DEFAULT;
        }
        else
        {
            try
            {
                // Enum.Parse matches the member names that ChangeInfoType saves, such as
                // "INGAMEPARAM". A string that matches no name and is not a number throws
                // ArgumentException and falls back to DEFAULT.
                m_InfoType = (InfoType)(Enum.Parse(typeof(InfoType), Singleton<GlobalDataManager>.I.m_CommonSaveData.helperInfoTypelabel));
            } catch (ArgumentException)
            {
                // Enum.Parseの変換失敗した場合
                // リフレクションを使用している部分なので、変換ができなかった場合の例外処理を入れる.
                m_InfoType = InfoType.DEFAULT;
            }
        }

        //------------------------------------------
        // ヘッダー
        m_LabelName.text = friendInfo.userInfo.GetMaskedName();
        // The rank label shows the user's level, not the unit's level.
        m_LabelRank.text = friendInfo.userStatus.level.ToString( );
        
        // 詳細画面
        m_LabelComment.text = friendInfo.userInfo.comment;
        // フッター
        
        m_LabelDateTitle.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LAST_LOGIN);
        
        m_LabelDate.text = friendInfo.userInfo.lastLogin;

        // For example, a unit at level 35 is shown as "Lv35". The header and footer labels are not
        // null-checked, while the detail labels below are, so a row prefab may leave out any
        // detail page label.
        m_LabelLevel.text = string.Format( "Lv{0}", m_FriendInfo.Unit.Level );
        if ( m_LabelLV != null )
        {
            m_LabelLV.text = friendInfo.Unit.Level.ToString();
        }
        if ( m_LabelAtk != null )
        {
            m_LabelAtk.text = friendInfo.Unit.Atk.ToString();
        }
        if ( m_LabelDef != null )
        {
            m_LabelDef.text = friendInfo.Unit.Def.ToString();
        }
        if ( m_LabelHit != null )
        {
            m_LabelHit.text = friendInfo.Unit.Hit.ToString();
        }
        if ( m_LabelHP != null )
        {
            m_LabelHP.text = friendInfo.Unit.HP.ToString();
        }
        if ( m_LabelSP != null )
        {
            m_LabelSP.text = friendInfo.Unit.SP.ToString();
        }
        
        // Shared fallback text for any skill whose name is null or empty.
        var strError = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.HUD_NOSKILL );
        if ( m_LabelLS1 != null )
        {
            m_LabelLS1.text = !string.IsNullOrEmpty(friendInfo.Unit.Card.lsName) ? friendInfo.Unit.Card.lsName : strError;
        }
        if ( m_LabelAS1 != null )
        {
            m_LabelAS1.text = !string.IsNullOrEmpty(friendInfo.Unit.Card.asName1) ? friendInfo.Unit.Card.asName1 : strError;
        }
        if ( m_LabelAS2 != null )
        {
            m_LabelAS2.text = !string.IsNullOrEmpty(friendInfo.Unit.Card.asName2) ? friendInfo.Unit.Card.asName2 : strError;
        }
        if ( m_LabelAuto1 != null )
        {
            m_LabelAuto1.text = !string.IsNullOrEmpty(friendInfo.Unit.Card.ps1Name) ? friendInfo.Unit.Card.ps1Name : strError;
            // UI_TextScroll is optional; SetupTextScroll runs only after the new text has been
            // assigned to the label.
            UI_TextScroll scroll = m_LabelAuto1.GetComponent<UI_TextScroll>();
            if( scroll != null )
            {
                scroll.SetupTextScroll();
            }
        }
        if ( m_LabelAuto2 != null )
        {
            m_LabelAuto2.text = !string.IsNullOrEmpty(friendInfo.Unit.Card.ps2Name) ? friendInfo.Unit.Card.ps2Name : strError;
            UI_TextScroll scroll = m_LabelAuto2.GetComponent<UI_TextScroll>();
            if( scroll != null )
            {
                scroll.SetupTextScroll();
            }
        }
        if ( m_LabelAuto3 != null )
        {
            m_LabelAuto3.text = !string.IsNullOrEmpty(friendInfo.Unit.Card.ps3Name) ? friendInfo.Unit.Card.ps3Name : strError;
            UI_TextScroll scroll = m_LabelAuto3.GetComponent<UI_TextScroll>();
            if( scroll != null )
            {
                scroll.SetupTextScroll();
            }
        }   

        // Runs before the icon is created, so the pages and follow sprites are set even though the
        // icon does not exist yet.
        UpdateView();

        // Each call creates a new icon. Call DisposeItemParts before a second CreateItem, or the
        // earlier icon stays under the parent with nothing referencing it.
        GameObject prefab	= Resources.Load("UI/Prefabs/UI_UnitListItem") as GameObject;
        GameObject obj		= GameObject.Instantiate(prefab) as GameObject;

        // Reparenting is followed by a reset of scale and position, so the icon sits at its
        // parent's origin at unit scale whatever values the prefab holds.
        obj.transform.parent			= m_UnitIconParent.transform;
        obj.transform.localScale		= Vector3.one;
        obj.transform.localPosition		= Vector3.zero;
              
        m_UnitListItem					= obj.GetComponent<UI_UnitListItem>();

        m_UnitListItem.Open( m_FriendInfo.Unit, UI_UnitListItem.ParamShowType.None, false, m_FriendInfo.IsSpoileCard, false, false, false, false );

        // Tapping the icon goes to OnShowDetail instead of the row's background callback.
        m_UnitListItem.m_OnClick	= OnShowDetail;

        // The favorite mark is only touched when the favorite feature is open, and it shows only
        // for a friend who is both a favorite and followed.
        if (Singleton<GlobalDataManager>.I.IsFavoriteFriendOpen)
            m_UnitListItem.IsActiveFavoriteIcon = (m_FriendInfo.IsFavorite && m_FriendInfo.following);
    }

    /// <summary>
    /// Moves to the next page; any value outside the four pages, such as COUNT, goes back to
    /// DEFAULT. It then saves the new name and refreshes the page visibility.
    /// </summary>
    public void ChangeInfoType()
    {
        switch (m_InfoType)
        {
            default:
                m_InfoType = InfoType.DEFAULT;
                break;
                
            case InfoType.DEFAULT:
                m_InfoType = InfoType.INGAMEPARAM;
                break;
                
            case InfoType.INGAMEPARAM:
                m_InfoType = InfoType.INGAMESKILL1;
                break;
                
            case InfoType.INGAMESKILL1:
                m_InfoType = InfoType.INGAMESKILL2;
                break;

            case InfoType.INGAMESKILL2:
                m_InfoType = InfoType.DEFAULT;
                break;
        }
        string info = m_InfoType.ToString();
        Singleton<GlobalDataManager>.I.m_CommonSaveData.helperInfoTypelabel = info;
        
        UpdateViewInfoType();
    }

    /// <summary>
    /// The name page stays on in every case, and exactly one of comment, parameters, skill page 1
    /// or skill page 2 is shown beside it.
    /// </summary>
    void UpdateViewInfoType()
    {
        switch (m_InfoType)
        {
            default:
            case InfoType.DEFAULT:
                m_PageName.SetActive (true);
                m_PageComment.SetActive (true);
                m_PageParam1.SetActive (false);
                m_PageSkill1.SetActive (false);
                m_PageSkill2.SetActive (false);
                break;
            
            case InfoType.INGAMEPARAM:
                m_PageName.SetActive (true);
                m_PageComment.SetActive (false);
                m_PageParam1.SetActive (true);
                m_PageSkill1.SetActive (false);
                m_PageSkill2.SetActive (false);
                break;
            
            case InfoType.INGAMESKILL1:
                m_PageName.SetActive (true);
                m_PageComment.SetActive (false);
                m_PageParam1.SetActive (false);
                m_PageSkill1.SetActive (true);
                m_PageSkill2.SetActive (false);
                break;
            
            case InfoType.INGAMESKILL2:
                m_PageName.SetActive (true);
                m_PageComment.SetActive (false);
                m_PageParam1.SetActive (false);
                m_PageSkill1.SetActive (false);
                m_PageSkill2.SetActive (true);
                break;
        }
    }

    /// <summary>
    /// Removes only the instantiated icon, not this row. It can be called more than once, because
    /// the field is cleared after the first call.
    /// </summary>
    public void DisposeItemParts()
    {
        if ( m_UnitListItem != null)
        {
            GameObject.Destroy(m_UnitListItem.gameObject);
            m_UnitListItem = null;
        }
    }

    public void OnShowDetail( UI_UnitListItem item )
    {
        // Taps are ignored when the friend's user id is zero or negative. When m_FriendInfo is
        // null the check is skipped and the detail still opens.
        if (m_FriendInfo != null && m_FriendInfo.userInfo.id <= 0)
        {
            return;
        }
        
        // Shows the unit carried by the tapped icon, which CreateItem opened with
        // m_FriendInfo.Unit.
        Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, null);
    }
    
    public void OnButton( GameObject buttonObj )
    {
        var buttonName = buttonObj.name;
        // Dispatch uses the GameObject name, so renaming these objects in the prefab silently
        // stops the callback.
        switch( buttonName )
        {
            case "Root":
                if( m_OnButtonBG != null )
                {
                    m_OnButtonBG( this );
                }
                break;

            case "Sprite Name Frame":
                if( m_OnButtonBG != null )
                {
                    m_OnButtonBG( this );
                }
                break;

            default:
                break;
        }
    }

    public void UpdateView()
    {
        // Footer on, BP label hidden. Each relationship sprite is first cleared and then set, so
        // at most one of the three is active.
        m_SpriteFooter.gameObject.SetActive( true );
        m_SpriteFollowing.gameObject.SetActive( false );
        m_SpriteFollower.gameObject.SetActive( false );
        m_SpriteMutually.gameObject.SetActive( m_FriendInfo.following && m_FriendInfo.follower );
        m_LabelBPObject.SetActive ( false );
        
        // Worked example: following=true and follower=false shows only Following, both true shows
        // only Mutually, and both false shows none.
        m_SpriteFollowing.gameObject.SetActive( m_FriendInfo.following && !m_FriendInfo.follower );
        m_SpriteFollower.gameObject.SetActive( !m_FriendInfo.following && m_FriendInfo.follower );
        m_SpriteMutually.gameObject.SetActive( m_FriendInfo.following && m_FriendInfo.follower );

        UpdateViewInfoType ();
    }
}
