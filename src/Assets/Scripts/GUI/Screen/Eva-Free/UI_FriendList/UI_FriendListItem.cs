/*
 * Drives one row of a friend or helper list. Setup picks a display mode, falling back to NOBODY
 * when there is no friend data, then runs SetupInfoType, SetupInfo, SetupFaceIcon and UpdateView
 * in that order. UpdateView needs the unit icon that SetupFaceIcon creates, so that order matters.
 * The chosen info page (profile, stats or skills) is stored in the shared common save data, so a
 * page chosen with ChangePage on one row carries over to rows set up later. LateUpdate loads the
 * emblem texture once the row is near the screen, and OnDestroy frees it together with any atlas
 * copy made for coop rows.
 */
using UnityEngine;
using System;

public class UI_FriendListItem : MonoBehaviour, IFriendListItem
{
    /// <summary>
    /// Display mode of the row. It decides which labels are filled, which badges and buttons show,
    /// and whether the parameter and skill pages can be reached.
    /// </summary>
    public enum DispType
    {
        FOLLOW = 0,
        FOLLOWER,
        SEARCH,
        MESSAGE,
        SELECT,
        SELECT_NPC,
        SELECT_FOURSTAR,
        PORTAL,
        NOBODY,
        NOBODY_NOTHING,
        COOP,
        DISABLE_COOP,
        SELECT_NON_PLAYABLE_HELPER,
    }

    /// <summary>
    /// Which info page is shown. ChangePage cycles through these in declaration order. COUNT has no
    /// page of its own.
    /// </summary>
    public enum InfoType
    {
        DEFAULT = 0,
        INGAMEPARAM,
        INGAMESKILL1,
        INGAMESKILL2,

        COUNT,
    }
    
    [SerializeField] private UILabel    m_LabelName;                // 名前
    [SerializeField] private UILabel    m_LabelRank;                // ランク数
    [SerializeField] private UILabel    m_LabelRankTitle;           // ランクタイトル
    [SerializeField] private UILabel    m_LabelComment;             // コメント欄
    [SerializeField] private UISprite   m_SpriteFooter;             // 下部
    [SerializeField] private UISprite   m_SpriteBG;                 // フレーム
    [SerializeField] private UILabel    m_LabelDateTitle;           // ログイン日時タイトル
    [SerializeField] private UILabel    m_LabelDate;                // ログイン日時
    [SerializeField] private UILabel    m_LabelBP;                  // BP
    [SerializeField] private UISprite   m_SpriteFollowing;          // つながり中
    [SerializeField] private UISprite   m_SpriteFollower;           // つながれ中
    [SerializeField] private UISprite   m_SpriteMutually;           // 相互フォロー
    [SerializeField] public  UIButton   m_Button;             		// つながる
    [SerializeField] private GameObject m_UnitIconParent;           // ユニットアイコンの親
                     private UI_UnitListItem m_UnitListItem;        // ユニットアイコン
    [SerializeField] private UILabel    m_LabelLevel;               // ユニットのレベル

    [SerializeField] private GameObject m_LabelDateObject;          // ログイン日時オブジェクト
    [SerializeField] private GameObject m_LabelBPObject;            // BPオブジェクト

    [SerializeField] private GameObject m_PageName;                 // 自己紹介名前エリアページ
    [SerializeField] private GameObject m_PageComment;              // 自己紹介総合ページ
    [SerializeField] private GameObject m_PageParam1;               // パラメータ1ページ
    [SerializeField] private UILabel    m_LabelLV;                  // LV
    [SerializeField] private UILabel    m_LabelHP;                  // HP
    [SerializeField] private UILabel    m_LabelSP;                  // SP
    [SerializeField] private UILabel    m_LabelAtk;                 // ATK
    [SerializeField] private UILabel    m_LabelDef;                 // DEF
    [SerializeField] private UILabel    m_LabelHit;                 // HIT
    [SerializeField] private GameObject m_PageSkill1;               // スキル1ページ
    [SerializeField] private UILabel    m_LabelLS1;                 // LS1
    [SerializeField] private UILabel    m_LabelAS1;                 // AS1
    [SerializeField] private UILabel    m_LabelAS2;                 // AS2
    [SerializeField] private GameObject m_PageSkill2;               // スキル2ページ
    [SerializeField] private UILabel    m_LabelAuto1;               // AUTO1
    [SerializeField] private UILabel    m_LabelAuto2;               // AUTO2
    [SerializeField] private UILabel    m_LabelAuto3;               // AUTO3

    [SerializeField] private GameObject m_ObjIconNohelper;          // 画像：「世界で一人の友人を探そう」
    [SerializeField] private GameObject m_ObjIconCoop;              // 画像：「陣営フレンド」
    [SerializeField] private UISprite m_SprIconCoop;                // 画像色：陣営フレンド
    [SerializeField] private UISprite[] m_SpIconCoopFrames;         // 画像色：陣営フレンドの枠
    [SerializeField] private UISprite m_SpriteIconDenyCoop;         // 陣営フレンド拒否中アイコン
    [SerializeField] private UIController.UIBadge m_BadgeNoRead;    // 未読メッセージ数
    [SerializeField] private UITexture m_TextureEmblem;			 // 史上最強決定戦のエンブレム
    [SerializeField] private GameObject m_SpriteVote;               // 史上最強決定戦の投票

    /// <summary>
    /// Null for placeholder rows (NOBODY, NOBODY_NOTHING, COOP, DISABLE_COOP). Every method that
    /// reads its fields first rules those modes out.
    /// </summary>
    [NonSerialized]
    public FriendInfo m_FriendInfo = null;
    [NonSerialized]
    public UnitModel.Param m_Unit = null;
    public DispType m_DispType;
    public InfoType m_InfoType;
    /// <summary>
    /// Called from OnButton when the object named "Button" is clicked.
    /// </summary>
    public Action<UI_FriendListItem> m_OnButton = null;
    /// <summary>
    /// Called from OnButton when "Root" or "Sprite Name Frame" is clicked.
    /// </summary>
    public Action<UI_FriendListItem> m_OnButtonBG = null;

    /// <summary>
    /// Atlas copy made only for coop rows in SetupInfo. OnDestroy destroys it.
    /// </summary>
    private UIAtlas atlas = null;
	/// <summary>
	/// True only for SELECT rows whose friend has an emblem asset and whose prefab has the emblem
	/// texture. LateUpdate does nothing while this is false.
	/// </summary>
	private	bool	m_IsSetEmblem = false;
	/// <summary>
	/// Set before the async load starts, so LateUpdate requests the emblem at most once until
	/// UnloadEmblem clears it.
	/// </summary>
	private	bool	m_IsLoadEmblem = false;
	/// <summary>
	/// Non-empty only after LateUpdate has issued a load. UnloadEmblem uses it both as the key to
	/// release and as the "something is loaded" test.
	/// </summary>
	private	string	m_EmblemPath = string.Empty;

	// 未読フラグがONかどうか
	public bool IsActiveBadgeNoRead { get { return m_BadgeNoRead.IsActive; } }
	// 未読メッセージの数
	public int BadgeNoReadNum { get { return m_BadgeNoRead.Num; } }

    public Action<int, int, bool> m_OpenMessageDetailPage = null;

    // UnitListItemのGetter
    public UI_UnitListItem Icon { get { return m_UnitListItem; } }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    // Setup
    public void Setup(IFriendListItemSetupInfo _info, Action _onButton = null)
    {
        FriendListItemSetupInfo info = _info as FriendListItemSetupInfo;

        m_FriendInfo = info.FriendInfo;
        m_DispType   = info.DispType;
        // A missing friend turns any other mode into NOBODY. For example, FOLLOW with null
        // FriendInfo becomes NOBODY. NOBODY_NOTHING, COOP and DISABLE_COOP never need friend data,
        // so they keep their mode.
        if (m_FriendInfo == null && (m_DispType != DispType.NOBODY_NOTHING && m_DispType != DispType.COOP && m_DispType != DispType.DISABLE_COOP))
        {
            m_DispType = DispType.NOBODY;
        }

		// The mode check comes first. A SELECT row with null FriendInfo was already turned into
		// NOBODY above, so emblem is only read when FriendInfo is set.
		m_IsSetEmblem = (m_DispType == DispType.SELECT && m_FriendInfo.emblem != null && m_FriendInfo.emblem.HasEmblemAsset && m_TextureEmblem != null);

        SetupInfoType();
        SetupInfo();
        SetupFaceIcon();
        UpdateView();
    }

    // 見た目を変更
    private void SetupFaceIcon()
    {
        // フレンド拒否アイコンを非表示
        if (m_SpriteIconDenyCoop != null) m_SpriteIconDenyCoop.gameObject.SetActive(false);

        // Three branches: coop rows show the coop image, rows with no friend show the no-helper
        // image, and every other row gets a unit icon.
        if (m_DispType == DispType.COOP || m_DispType == DispType.DISABLE_COOP)
        {
            // 陣営フレンドやフレンド拒否画面の場合
            if (m_ObjIconNohelper != null) m_ObjIconNohelper.SetActive(false);
            if (m_ObjIconCoop != null)
            {
                m_ObjIconCoop.SetActive(true);

                // Gray is applied only for DISABLE_COOP. COOP rows keep the prefab's colors, and
                // nothing here sets them back.
                if (m_DispType == DispType.DISABLE_COOP)
                {
                    // フレンド拒否中
                    m_SprIconCoop.color = Color.gray;
                    if (m_SpIconCoopFrames != null)
                    {
                        for (int i = 0; i < m_SpIconCoopFrames.Length; i++)
                        {
                            m_SpIconCoopFrames[i].color = Color.gray;
                        }
                    }
                    if (m_SpriteIconDenyCoop != null) m_SpriteIconDenyCoop.gameObject.SetActive(true);
                }
            }
        }
        else if (m_FriendInfo == null || m_DispType == DispType.NOBODY || m_DispType == DispType.NOBODY_NOTHING)
        {
            // 誰もいない場合
            if (m_ObjIconNohelper != null) m_ObjIconNohelper.SetActive(true);
            if (m_ObjIconCoop != null) m_ObjIconCoop.SetActive(false);
        }
        else
        {
            // 通常
            if (m_ObjIconNohelper != null) m_ObjIconNohelper.SetActive(false);
            if (m_ObjIconCoop != null) m_ObjIconCoop.SetActive(false);

            GameObject obj;
            // Each call instantiates a new icon, and only the newest one is held in
            // m_UnitListItem. A row that is set up again should call DisposeItemParts first.
            obj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
            obj.transform.parent = m_UnitIconParent.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            m_UnitListItem = obj.GetComponent<UI_UnitListItem>();
            // The second argument is false only for SELECT_NON_PLAYABLE_HELPER.
            m_UnitListItem.OpenAsHelper(m_FriendInfo, !(m_DispType == DispType.SELECT_NON_PLAYABLE_HELPER), false);
            // Tapping the icon goes to OnShowDetail. That method skips friends whose id is 0 or
            // below.
            m_UnitListItem.m_OnClick = OnShowDetail;                // タップで詳細表示
        }
    }

    // 表示モードセットアップ
    private void SetupInfoType()
    {
        // An empty saved label means DEFAULT. Otherwise the label is parsed as an enum name, so
        // "INGAMESKILL1" becomes InfoType.INGAMESKILL1.
        if (string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CommonSaveData.helperInfoTypelabel))
        {
            m_InfoType = InfoType.DEFAULT;
        }
        else
        {
            try
            {
                m_InfoType = (InfoType)Enum.Parse(typeof(InfoType), Singleton<GlobalDataManager>.I.m_CommonSaveData.helperInfoTypelabel);
            }
            catch (UnityEngine.UnityException)
            {
                // default value.
                m_InfoType = InfoType.DEFAULT;
            }
        }

        // Forces DEFAULT for modes that cannot show stats. For other modes it writes the result
        // back to the save data.
        ValidateInfoType();
    }

    // 情報をセットアップ
    private void SetupInfo()
    {
        // Placeholder path. It clears the player labels and fills the rank title and comment with
        // fixed messages, or the name and comment for NOBODY rows. It returns before any unit data
        // is read.
        if (m_FriendInfo == null || m_DispType == DispType.NOBODY || m_DispType == DispType.NOBODY_NOTHING || m_DispType == DispType.COOP || m_DispType == DispType.DISABLE_COOP)
        {
            m_LabelName.text = string.Empty;
            m_LabelLevel.text = string.Empty;
            m_LabelRank.text = string.Empty;
            m_LabelDateTitle.text = string.Empty;
            m_LabelDate.text = string.Empty;
            m_LabelRankTitle.text = string.Empty;

            if (m_DispType == DispType.COOP || m_DispType == DispType.DISABLE_COOP)
            {
                // 陣営フレンドの場合
                if (m_SpriteBG != null)
                {
                    // atlasを複製して色を変更
                    var shader = Shader.Find("Unlit/Transparent Colored Overlay");
                    // The copied atlas is kept in the field so OnDestroy can destroy its
                    // GameObject. The background color below is then applied to the sprite using
                    // that copy.
                    atlas = Util.CreateOtherShaderAtlas(m_SpriteBG.atlas, shader);
                    m_SpriteBG.atlas = atlas;
                    if (m_DispType == DispType.DISABLE_COOP)
                    {
                        m_SpriteBG.color = new Color(0.3f, 0.3f, 0.3f);
                    }
                    else
                    {
                        m_SpriteBG.color = new Color(0.635f, 0.435f, 0.525f);
                    }
                }

                // Only the deny state also forces the comment text to white. The enable state
                // leaves the comment color as it is.
                if (m_DispType == DispType.DISABLE_COOP)
                {
                    // フレンド受け拒否している場合
                    m_LabelRankTitle.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CAMP_COOP_DENY_HEAD);
                    m_LabelComment.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CAMP_COOP_DENY_BODY);
                    m_LabelComment.color = Color.white;
                }
                else
                {
                    m_LabelRankTitle.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CAMP_COOP_ENABLE_HEAD);
                    m_LabelComment.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CAMP_COOP_ENABLE_BODY);
                }
            }
            else
            {
                m_LabelName.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOHELPER);
                m_LabelComment.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DESC_NOHELPER);
            }

            return;
        }

        // From here on FriendInfo is non-null and the mode is a real player row. Its Unit and Card
        // are read without null checks.
        m_LabelName.text = m_FriendInfo.userInfo.GetMaskedName();
        m_LabelRank.text = m_FriendInfo.userStatus.level.ToString();
        m_LabelComment.text = m_FriendInfo.userInfo.comment;
        m_LabelDateTitle.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LAST_LOGIN);
        m_LabelDate.text = m_FriendInfo.userInfo.lastLogin;
        m_LabelLevel.text = string.Format("Lv{0}", m_FriendInfo.Unit.Level);
        if (m_LabelRankTitle != null) m_LabelRankTitle.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_RANK);

        // For non-playable helpers, the masked name moves into the rank title slot, and the rank
        // and name labels are cleared. This overrides what the lines above set.
        if (m_DispType == DispType.SELECT_NON_PLAYABLE_HELPER)
        {
            m_LabelRankTitle.text = m_FriendInfo.userInfo.GetMaskedName();
            m_LabelRank.text = string.Empty;
            m_LabelName.text = string.Empty;
        }

        var colorNomal = new Color(1f, 1f, 1f);
        var colorRed = new Color(0.5019608f, 1f, 1f);
        m_FriendInfo.Unit.SetupPassiveSkill(false);
        
        // Every stat label is null-checked, so a layout without the parameter page just skips
        // these.
        if (m_LabelLV != null) m_LabelLV.text = m_FriendInfo.Unit.Level.ToString();
        if (m_LabelAtk != null)
        {
            m_LabelAtk.text = m_FriendInfo.Unit.SkilledAtk.ToString();
            // A stat shows in the alternate color only when its skill bonus is above zero. For
            // example, SkillAddAtk 120 tints the label, while 0 leaves it white. The same rule
            // holds for DEF, HIT, HP and SP.
            m_LabelAtk.color = m_FriendInfo.Unit.SkillAddAtk > 0 ? colorRed : colorNomal;
        }
        if (m_LabelDef != null)
        {
            m_LabelDef.text = m_FriendInfo.Unit.SkilledDef.ToString();
            m_LabelDef.color = m_FriendInfo.Unit.SkillAddDef > 0 ? colorRed : colorNomal;
        }
        if (m_LabelHit != null)
        {
            m_LabelHit.text = m_FriendInfo.Unit.SkilledHit.ToString();
            m_LabelHit.color = m_FriendInfo.Unit.SkillAddHit > 0 ? colorRed : colorNomal;
        }
        if (m_LabelHP != null)
        {
            m_LabelHP.text = m_FriendInfo.Unit.SkilledHP.ToString();
            m_LabelHP.color = m_FriendInfo.Unit.SkillAddHP > 0 ? colorRed : colorNomal;
        }
        if (m_LabelSP != null)
        {
            m_LabelSP.text = m_FriendInfo.Unit.SkilledSP.ToString();
            m_LabelSP.color = m_FriendInfo.Unit.SkillAddSP > 0 ? colorRed : colorNomal;
        }

        // Fallback text for every skill slot whose name is null or empty.
        string mes = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL);
        if (m_LabelLS1 != null) m_LabelLS1.text = !string.IsNullOrEmpty(m_FriendInfo.Unit.Card.lsName) ? m_FriendInfo.Unit.Card.lsName : mes;
        if (m_LabelAS1 != null) m_LabelAS1.text = !string.IsNullOrEmpty(m_FriendInfo.Unit.Card.asName1) ? m_FriendInfo.Unit.Card.asName1 : mes;
        if (m_LabelAS2 != null) m_LabelAS2.text = !string.IsNullOrEmpty(m_FriendInfo.Unit.Card.asName2) ? m_FriendInfo.Unit.Card.asName2 : mes;

        if (m_LabelAuto1 != null)
        {
            // SetupTextScroll runs after the new text is assigned, and only when the label has a
            // UI_TextScroll. The same pattern repeats for Auto2 and Auto3.
            m_LabelAuto1.text = !string.IsNullOrEmpty(m_FriendInfo.Unit.Card.ps1Name) ? m_FriendInfo.Unit.Card.ps1Name : mes;
            var uiTextScroll = m_LabelAuto1.GetComponent<UI_TextScroll>();
            if (uiTextScroll != null) uiTextScroll.SetupTextScroll();
        }
        if (m_LabelAuto2 != null)
        {
            m_LabelAuto2.text = !string.IsNullOrEmpty(m_FriendInfo.Unit.Card.ps2Name) ? m_FriendInfo.Unit.Card.ps2Name : mes;
            var uiTextScroll = m_LabelAuto2.GetComponent<UI_TextScroll>();
            if (uiTextScroll != null) uiTextScroll.SetupTextScroll();
        }
        if (m_LabelAuto3 != null)
        {
            m_LabelAuto3.text = !string.IsNullOrEmpty(m_FriendInfo.Unit.Card.ps3Name) ? m_FriendInfo.Unit.Card.ps3Name : mes;
            var uiTextScroll = m_LabelAuto3.GetComponent<UI_TextScroll>();
            if (uiTextScroll != null) uiTextScroll.SetupTextScroll();
        }

        // メッセージの場合の使用可能、不可の色分け
        if (m_DispType == DispType.MESSAGE)
        {
            // During Setup this runs before SetupFaceIcon, so m_UnitListItem is still null and
            // only the background changes. Calls made after Setup tint the icon too.
            SetColorEnable(m_FriendInfo.IsPermitted);
        }
    }

    // メッセージのタブの使用可能、不可の色切り替え処理
    public void SetColorEnable(bool isEnable)
    {
        // A disabled row gets a 0.75 gray background, and an enabled row gets white.
        var colorDis = new Color(0.75f, 0.75f, 0.75f);
        if (m_SpriteBG != null) m_SpriteBG.color = (isEnable ? Color.white : colorDis);

        if (m_UnitListItem != null)
        {
            m_UnitListItem.SetColorEnable(isEnable);
        }
    }

    // BGタップ時に情報を切り替える
    public void ChangePage()
    {
        // Validating first means a mode that cannot show stats always cycles from DEFAULT. A saved
        // COUNT also drops to DEFAULT through the default branch.
        ValidateInfoType();

        switch (m_InfoType)
        {
            case InfoType.DEFAULT:    
                this.m_InfoType = InfoType.INGAMEPARAM;     
                break;
            case InfoType.INGAMEPARAM: 
                this.m_InfoType = InfoType.INGAMESKILL1;    
                break;
            case InfoType.INGAMESKILL1: 
                this.m_InfoType = InfoType.INGAMESKILL2;    
                break;
            case InfoType.INGAMESKILL2: 
                this.m_InfoType = InfoType.DEFAULT;         
                break;
            default:            
                this.m_InfoType = InfoType.DEFAULT;         
                break;
        }

        // This validates again. For MESSAGE, COOP and the other blocked modes, the INGAMEPARAM
        // just picked is reset to DEFAULT, so tapping keeps them on the profile page. For other
        // modes the new page is saved.
        UpdateViewInfoType();
    }

    /// <summary>
    /// Only writes to the save data when stats are displayable. Rows such as MESSAGE therefore
    /// never overwrite the page chosen elsewhere.
    /// </summary>
    private void ValidateInfoType()
    {
        // パラメータ、スキルを表示できない場合は「情報」表示
        bool canDispParamAndSkill = DisplayableParamAndSkill();
        if (!canDispParamAndSkill)
        {
            m_InfoType = InfoType.DEFAULT;
        }
        else
        {
            Singleton<GlobalDataManager>.I.m_CommonSaveData.helperInfoTypelabel = m_InfoType.ToString();
        }
    }

    /// <summary>パラメータ、スキル一覧が表示可能か</summary>
    public bool DisplayableParamAndSkill()
    {
        // FOLLOW, FOLLOWER, SEARCH and SELECT_NPC have no case of their own and fall to default,
        // so they also return true.
        switch (m_DispType)
        {
            case DispType.MESSAGE:                      // メッセージ 表示しない
            case DispType.NOBODY:                       // 助っ人なし 表示しない
            case DispType.NOBODY_NOTHING:               // 助っ人なし 表示しない
            case DispType.COOP:                         // 陣営フレンド 表示しない
            case DispType.DISABLE_COOP:                 // 陣営フレンド拒否中 表示しない
            case DispType.SELECT_NON_PLAYABLE_HELPER:   // 編成できないヘルパー選択一覧 表示しない
                return false;

            case DispType.SELECT:                       // 選択の場合
            case DispType.SELECT_FOURSTAR:
                return true;

            case DispType.PORTAL:
            default:
                return true;
        }
    }

    // 表示更新
    private void UpdateViewInfoType()
    {
        ValidateInfoType();

        // COUNT has no case. If a saved "COUNT" survives validation, the pages keep whatever state
        // they already had.
        switch (m_InfoType)
        {
            case InfoType.DEFAULT:      
                m_PageName.SetActive(true); 
                m_PageComment.SetActive(true);
                m_PageParam1.SetActive(false);
                m_PageSkill1.SetActive(false);
                m_PageSkill2.SetActive(false);
                break;
            case InfoType.INGAMEPARAM:
                m_PageName.SetActive(true); 
                m_PageComment.SetActive(false);
                m_PageParam1.SetActive(true);
                m_PageSkill1.SetActive(false);
                m_PageSkill2.SetActive(false);
                break;
            case InfoType.INGAMESKILL1:
                m_PageName.SetActive(true); 
                m_PageComment.SetActive(false);
                m_PageParam1.SetActive(false);
                m_PageSkill1.SetActive(true);
                m_PageSkill2.SetActive(false);
                break;
            case InfoType.INGAMESKILL2:
                m_PageName.SetActive(true); 
                m_PageComment.SetActive(false);
                m_PageParam1.SetActive(false);
                m_PageSkill1.SetActive(false);
                m_PageSkill2.SetActive(true);
                break;
        }
    }

    // 管理しているGameObjectを削除
    public void DisposeItemParts()
    {
        // Destroys the icon made by SetupFaceIcon and clears the reference, so UpdateView and
        // SetColorEnable skip it afterwards.
        if (m_UnitListItem != null)
        {
            Destroy(m_UnitListItem.gameObject);
            m_UnitListItem = null;
        }
    }

    // 詳細表示
    public void OnShowDetail(UI_UnitListItem item)
    {
        // ID=0 はゲームクリア時、該当助っ人が存在しなかった時のダミーのようです
        if (m_FriendInfo != null && m_FriendInfo.userInfo.id <= 0)
        {
            return;
        }

        // Uses the unit carried by the clicked icon, not the m_Unit field. A null FriendInfo
        // passes the id check above.
        Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, null, 0);
    }

    public void OnButton(GameObject buttonObj)
    {
        // Dispatches on the clicked object's name. Names not listed here are ignored.
        switch (buttonObj.name)
        {
            case "Button":
                if (m_OnButton != null) m_OnButton(this);
                // The button stays disabled after one press. Only the SEARCH branch of UpdateView
                // enables it again, and only when the friend is not already followed.
                m_Button.isEnabled = false;
                break;
            case "Root":
            case "Sprite Name Frame":
                if (m_OnButtonBG != null) m_OnButtonBG(this);
                break;
        }
    }

    // 状態に応じてビューを更新
    public void UpdateView()
    {
        // The vote marker shows only for SELECT_FOURSTAR rows.
        if (m_SpriteVote != null) m_SpriteVote.SetActive(m_DispType == DispType.SELECT_FOURSTAR);

        switch (m_DispType)
        {
            case DispType.FOLLOW:
            case DispType.FOLLOWER:
                m_Button.gameObject.SetActive(false);
                m_SpriteFooter.gameObject.SetActive(true);
                m_SpriteFollowing.gameObject.SetActive(false);
                m_SpriteFollower.gameObject.SetActive(false);
                // The relationship sprites follow two flags. Following only shows Following,
                // follower only shows Follower, both show Mutually, and neither shows none of
                // them.
                m_SpriteMutually.gameObject.SetActive(m_FriendInfo.following && m_FriendInfo.follower);
                m_LabelBPObject.SetActive(false);
                m_SpriteFollowing.gameObject.SetActive(m_FriendInfo.following && !m_FriendInfo.follower);
                m_SpriteFollower.gameObject.SetActive(!m_FriendInfo.following && m_FriendInfo.follower);
                m_SpriteMutually.gameObject.SetActive(m_FriendInfo.following && m_FriendInfo.follower);
                UpdateViewInfoType();
                break;

            case DispType.SEARCH:
                // The follow button shows only for users not yet followed. It is re-enabled
                // because OnButton disables it after a press.
                m_Button.gameObject.SetActive(!m_FriendInfo.following);
                if(!m_FriendInfo.following){
                    m_Button.isEnabled = true;
                }
                m_SpriteFooter.gameObject.SetActive(false);
                m_SpriteFollowing.gameObject.SetActive(false);
                m_SpriteFollower.gameObject.SetActive(false);
                m_SpriteMutually.gameObject.SetActive(false);
                m_LabelBPObject.gameObject.SetActive(false);
                UpdateViewInfoType();
                break;

            case DispType.MESSAGE:
                m_Button.gameObject.SetActive(false);
                m_SpriteFollowing.gameObject.SetActive(false);
                m_SpriteFollower.gameObject.SetActive(false);
                m_SpriteMutually.gameObject.SetActive(false);
                m_LabelBPObject.gameObject.SetActive(false);
                UpdateViewInfoType();
                if (m_BadgeNoRead != null)
                {
                    // セットアップ時に未読メッセージ数がわからないので、ここでセットアップする
                    m_BadgeNoRead.SetNum(m_FriendInfo.noReadNum);
                }

                // データがない場合は見せない (例：システムからのお知らせ みんないない等 ID は 0)
                if (m_FriendInfo.userInfo.id <= 0)
                {
                    m_LabelDate.gameObject.SetActive(false);
                    m_LabelDateTitle.gameObject.SetActive(false);
                }
                break;
            case DispType.SELECT_NPC:
            case DispType.SELECT_FOURSTAR:
            case DispType.SELECT_NON_PLAYABLE_HELPER:
                m_Button.gameObject.SetActive(false);
                m_SpriteFooter.gameObject.SetActive(false);
                m_SpriteFollowing.gameObject.SetActive(m_FriendInfo.following && !m_FriendInfo.follower);
                m_SpriteFollower.gameObject.SetActive(!m_FriendInfo.following && m_FriendInfo.follower);
                m_SpriteMutually.gameObject.SetActive(m_FriendInfo.following && m_FriendInfo.follower);
                UpdateViewInfoType();
                break;
            case DispType.SELECT:
                m_Button.gameObject.SetActive(false);
                m_SpriteFooter.gameObject.SetActive(true);
                m_SpriteFollowing.gameObject.SetActive(m_FriendInfo.following && !m_FriendInfo.follower);
                m_SpriteFollower.gameObject.SetActive(!m_FriendInfo.following && m_FriendInfo.follower);
                m_SpriteMutually.gameObject.SetActive(m_FriendInfo.following && m_FriendInfo.follower);
                UpdateViewInfoType();
                break;
            case DispType.PORTAL:
                m_Button.gameObject.SetActive(false);
                m_SpriteFollowing.gameObject.SetActive(false);
                m_SpriteFollower.gameObject.SetActive(false);
                m_SpriteMutually.gameObject.SetActive(false);
                UpdateViewInfoType();
                // Disables the BoxCollider on the child named Root, which is one of the names
                // OnButton treats as a background tap.
                BoxCollider collider = gameObject.transform.FindChild("Root").GetComponent<BoxCollider>();
                collider.enabled = false;
                break;
            case DispType.NOBODY:
            case DispType.NOBODY_NOTHING:
                m_Button.gameObject.SetActive(false);
                m_SpriteFollowing.gameObject.SetActive(false);
                m_SpriteFollower.gameObject.SetActive(false);
                m_SpriteMutually.gameObject.SetActive(false);
                UpdateViewInfoType();
                break;
            case DispType.COOP:
            case DispType.DISABLE_COOP:
                // 陣営フレンド
                m_Button.gameObject.SetActive(false);
                m_SpriteFollowing.gameObject.SetActive(false);
                m_SpriteFollower.gameObject.SetActive(false);
                m_SpriteMutually.gameObject.SetActive(false);
                UpdateViewInfoType();
                break;
        }

        // お気に入りの表示
        if (m_UnitListItem != null)
        {
            // The favorite mark needs the favorite feature to be open, one of the five listed
            // modes, and a friend that is both followed and marked favorite. Every other case
            // clears the mark.
            var isActiveFavorite = false;
            if (Singleton<GlobalDataManager>.I.IsFavoriteFriendOpen)
            {
                switch (m_DispType)
                {
                    case DispType.FOLLOW:
                    case DispType.FOLLOWER:
                    case DispType.SEARCH:
                    case DispType.MESSAGE:
                    case DispType.SELECT:
                        isActiveFavorite = m_FriendInfo.following && m_FriendInfo.IsFavorite;
                        break;
                }
            }
            m_UnitListItem.IsActiveFavoriteIcon = isActiveFavorite;
        }
    }

    void OnDestroy()
    {
        // Only coop rows created an atlas copy. For other rows the field stays null.
        if (atlas != null)
        {
            Destroy(atlas.gameObject);
        }
        
		UnloadEmblem();
    }

	void UnloadEmblem()
	{
		// Skips the release when nothing was requested or the ResourceManager singleton is no
		// longer valid. The load flag is reset in either case.
		if( !string.IsNullOrEmpty(m_EmblemPath) && Singleton<ResourceManager>.IsValid() == true )
		{
			m_TextureEmblem.mainTexture = null;
			m_TextureEmblem.gameObject.TrySetActive( false );
			// Releases the request registered with this component as owner in LateUpdate, then
			// clears the path so a second call does nothing.
			Singleton<ResourceManager>.I.Unload( m_EmblemPath, this );
			m_EmblemPath = string.Empty;
		}
		m_IsLoadEmblem = false;
	}

	void LateUpdate()
	{
		if( m_IsSetEmblem == false )
		{
			return;
		}
		
		// The emblem is loaded only while the profile page is shown.
		if( m_InfoType != InfoType.DEFAULT )
		{
			return;
		}

		// The row counts as near the screen when its screen y lies between -height and height. For
		// example, with height 1920, y 2000 skips the load for this frame and it is retried on
		// later frames.
		int	height = Singleton<UIManager>.I.ScreenHeight;
		Vector3	pos = Singleton<CameraManager>.I.root2D.ViewportToScreenPoint( this.transform.position );
		if( pos.y > height ||
			pos.y < -height )
		{
			return;
		}
		
		if( m_IsLoadEmblem == true )
		{
			return;
		}
		// The flag is set before the request, so later frames return at the check above even while
		// the load is still pending.
		m_IsLoadEmblem = true;

		m_EmblemPath = m_FriendInfo.emblem.SmallImagePath;
		Singleton<ResourceManager>.I.LoadAsyncRequest( m_EmblemPath, this, ( AssetModel asset ) =>
		{
			// Unity's equality reports a destroyed component as null, so a load that finishes
			// after the row is destroyed does nothing.
			if( this == null )
			{
				return;
			}

			// The texture is assigned and shown only when the asset really is a Texture2D.
			// Otherwise the emblem stays hidden.
			var tex = asset.asset as Texture2D;
			if( tex != null )
			{
				m_TextureEmblem.mainTexture = tex;
				m_TextureEmblem.gameObject.SetActive( true );
			}
		}, true, false, true );
	}
}
