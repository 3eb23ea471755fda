/*
 * Runs the menu layer. It covers the top status panel and buttons, the footer menu, the "other"
 * common menu, and many popup windows that are made from Resources prefabs and parented under this
 * transform. Most popups work the same way: destroy the instance held in their field, instantiate
 * a new one, and call Open with a close callback. That callback destroys the object, nulls the
 * field, refreshes the unread badges and then calls the caller's completion callback. Skill and
 * menu detail windows are different: Init methods rebuild them, and they are only hidden with
 * SetActive when closed. Button presses reach OnButton, which checks IsValidButton and then picks
 * an action from the pressed GameObject's name. Awake builds the unit detail window, applies the
 * platform button setup and closes everything, so the menu starts hidden.
 */
using App;
using App.Network;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// メニュー画面の管理クラス
/// </summary>
public class UI_Menu : UIController
{
    //==============================
    // Inspectorで生成するUI
    //==============================

    /// <summary>メニュー</summary>
    [SerializeField]
    private UI_TopMenu m_TopMenu;

    /// <summary>ステータス</summary>
    [SerializeField]
    private GameObject m_TopMenuStatus;

    /// <summary>ブースト</summary>
    [SerializeField]
    private GameObject m_TopMenuBoost;

    /// <summary>アイテムボタン</summary>
    [SerializeField]
    private UIButton m_TopMenuItemButton;

    /// <summary>メニューボタン</summary>
    [SerializeField]
    private UIButton m_TopMenuMenuButton;

    /// <summary>その他メニュー</summary>
    [SerializeField]
    private GameObject m_CommonMenu;

    /// <summary>シリアルボタン</summary>
    [SerializeField]
    private UIButton m_CommonMenuButtonSerial;

    /// <summary>フレンドボタン</summary>
    [SerializeField]
    private UIButton m_CommonMenuButtonFriend;

    /// <summary>プレゼントボタン</summary>
    [SerializeField]
    private UIButton m_CommonMenuButtonPresent;

    /// <summary>プロフィールボタン</summary>
    [SerializeField]
    private UIButton m_CommonMenuButtonProfile;

    /// <summary>オプションボタン</summary>
    [SerializeField]
    private UIButton m_CommonMenuButtonOption;

    /// <summary>相互フォローボタン</summary>
    [SerializeField]
    private UIButton m_CommonMenuButtonMutualFollow;

    /// <summary>シリアル入力</summary>
    [SerializeField]
    private UI_InputSerial m_SerialInput;

    /// <summary>ご意見入力</summary>
    [SerializeField]
    private UI_Opinion m_OpinionInput;

    /// <summary>フレンド未読バッジ</summary>
    [SerializeField]
    private UIBadge m_BadgeFriend;

    /// <summary>プレゼント未読バッジ</summary>
    [SerializeField]
    private UIBadge m_BadgePresent;

    //==============================
    // 生成したUI
    //==============================

    private GameObject m_OpenUI;
    /// <summary>
    /// These windows are made on demand from prefabs and parented under this menu. A null field
    /// means the window is not alive. HasAnyUI and CloseAll both rely on each close path nulling
    /// its own field.
    /// </summary>
    private UI_UserStatus m_UserStatus;
    private UI_Option m_Option;
    private UI_ItemList m_ItemList;
    private UI_Present m_Present;
    private UI_TownMission m_TownMission;
    private UI_TownMissionQuestCondition m_TownMissionQuestCondition;
    private UI_ExBoard m_ExBoard;
    private UI_UnitDetail m_UnitDetail;
    private UI_WeaponSkillDetail m_WeaponSkillDetail;
    private UI_ActionSkillDetail m_ActionSkillDetail;
    private UI_WeaponCustomSkillDetail m_WeaponCustomSkillDetail;
    private UI_MutualFollow m_MutualFollow;
    private ChangeModelMenu m_WeaponAppearanceChangeMenu;
    private ChangeModelMenu m_WeaponElementChangeMenu;
    private UI_RuneDriveSkillDetailWindow m_RuneDriveSkillDetailWindow;
    private UI_ExBoardSkillDetail m_ExBoardSkillDetail;
    private UI_ChangeCostumeMenu m_ChangeCostumeMenu;
    private UI_MonsterInfoList m_MonsterInfoList;
    /// <summary>
    /// The OnCloseMenu property reads and writes this field. OnButtonPresent calls it last in its
    /// close callback, after the present window is destroyed and the badges are refreshed.
    /// </summary>
    private System.Action m_OnClosePresent;
    /// <summary>
    /// OpenItemList calls this after the item list is destroyed and the badges are refreshed,
    /// passing on the list's itemBought and jewelPurchased values unchanged.
    /// </summary>
    private UI_ItemList.OnClose m_OnCloseItem;
    /// <summary>
    /// A single tutorial finger. CreateFinger reuses it and only moves it to a new parent.
    /// DestroyFinger destroys it and nulls the field so the next CreateFinger makes a new one.
    /// </summary>
    private UI_Finger m_MenuFinger;

    /// <summary>エリア会話既読報酬</summary>
    [SerializeField]
    private UI_AreaTalkReadReward m_AreaTalkReadReward;

    /// <summary>ルーレット</summary>
    [SerializeField]
    private UI_Roulette m_Roulette;

    /// <summary>「その他」のボタン配置</summary>
    [SerializeField]
    private Vector3[] commonButtonPos;

    /// <summary>フッターメニュー</summary>
    [SerializeField]
    private UI_FooterMenu m_footerMenu;

    /// <summary>Achievementsボタン</summary>
    [SerializeField]
    private UIButton m_ButtonAchievement;

    /// <summary>Achievementsアイコン(iOS)</summary>
    [SerializeField]
    private UISprite m_SpriteIconAchievement_ios;

    /// <summary>Achievementsアイコン(Google)</summary>
    [SerializeField]
    private UISprite m_SpriteIconAchievement_ggl;

    /// <summary>
    /// Records only the last ScreenInBottomMenu or ScreenOutBottomMenu call. It is set before the
    /// footer's own animation starts, so it shows the requested state, not how far the animation
    /// has run.
    /// </summary>
    private bool m_isInScreenBottomMenu;
    /// <summary>
    /// Storage cover window. Only the callback given to Setup in OpenTownStorage destroys and nulls
    /// it. Neither CloseAll nor HasAnyUI looks at this field.
    /// </summary>
    private UI_TownStorageCover m_TownStorage;
    /// <summary>
    /// Root object of the current trade shop popup. Both OpenTradeShop overloads replace it through
    /// InitTradeShopUI, and their close callbacks destroy it.
    /// </summary>
    private GameObject tradeShopObj;
    private UI_TradeShop tradeShop;
    /// <summary>
    /// Trade event list window opened by OpenTradeShopAll. Its close callback destroys it and nulls
    /// this field.
    /// </summary>
    private UI_TradeShopEventList UI_TradeShopAll;
    /// <summary>
    /// Achievement list from the server. RequestAchievementStatusList returns it without a request
    /// while it is set. The Achievement button clears it after unlocking achievements that were not
    /// yet uploaded.
    /// </summary>
    private AchievementListModel.Param m_AchievementListCache;

    //==============================
    // プロパティ
    //==============================

    /// <summary>アイテム覧</summary>
    public UI_ItemList HasItemList
    {
        get { return m_ItemList; }
    }

    /// <summary>
    /// Both accessors use m_OnClosePresent, so this callback runs when the present window closes.
    /// </summary>
    public System.Action OnCloseMenu
    {
        get { return m_OnClosePresent; }
        set { m_OnClosePresent = value; }
    }

    /// <summary>
    /// Runs after the item list closes, with the flags the list reported.
    /// </summary>
    public UI_ItemList.OnClose OnCloseItem
    {
        get { return m_OnCloseItem; }
        set { m_OnCloseItem = value; }
    }

    /// <summary>
    /// Relies on Unity's bool conversion of Object, so a destroyed object counts as false. It
    /// checks only these ten fields. Detail windows, the trade shop, storage, roulette and the
    /// monster list's siblings are not checked.
    /// </summary>
    public bool HasAnyUI()
    {
        return m_OpenUI
            || m_UserStatus
            || m_Option
            || m_ItemList
            || m_Present
            || m_TownMission
            || m_TownMissionQuestCondition
            || m_ExBoard
            || m_MutualFollow
            || m_MonsterInfoList;
    }

    public UI_AreaTalkReadReward AreaTalkReadReward
    {
        get { return m_AreaTalkReadReward; }
    }

    /// <summary>
    /// The setter lets other code assign a roulette instance. CloseAll destroys whatever is
    /// assigned and nulls it, so this reads null afterward until it is set again.
    /// </summary>
    public UI_Roulette Roulette { get { return m_Roulette; } set { m_Roulette = value; } }
    

    /// <summary>フッター指チュートリアルへの参照を取得する</summary>
    public UI_Finger FooterTutorialFinger { get { return m_footerMenu.TutorialFinger; } }

    /// <summary>ユニット詳細が開いているか否か</summary>
    public bool IsUnitDetailOpen
    {
        // Uses activeInHierarchy, so it returns false when an inactive parent hides the window,
        // even if the window's own active flag is set.
        get { return m_UnitDetail != null ? m_UnitDetail.gameObject.activeInHierarchy : false; }
    }

    /// <summary>ウェポンスキル詳細が開いているか否か</summary>
    public bool IsWeaponDetailOpen
    {
        // Same rule as IsUnitDetailOpen. It is false when the window was never created, has been
        // destroyed, or sits under an inactive parent.
        get { return m_WeaponSkillDetail != null ? m_WeaponSkillDetail.gameObject.activeInHierarchy : false; }
    }

    //==============================
    // Unityイベント
    //==============================

    /// <summary>説明：初期化</summary>
    void Awake()
    {
        // The unit detail window is built once here. Unlike the other detail windows, it is not
        // rebuilt when it opens, so OpenUnitDetail depends on this instance or a later
        // InitUnitDetail.
        InitUnitDetail();
        // Applies the achievement button setup before anything is shown. OpenTopMenu applies it
        // again each time it opens.
        SetupPlatform();
        // Closes the top menu, footer, common menu and serial input, and destroys any on-demand
        // popups, so the menu starts with nothing visible.
        CloseAll();
    }

    /// <summary>Unityコールバック：アプリケーションがポーズ状態になったときに呼び出されます。</summary>
    /// <param name="pauseStatus"><c>true</c> ポーズ中、ポーズから復帰したとき<c>false</c></param>
	private void OnApplicationPause(bool pauseStatus)
    {
        // Runs on both pause and resume, since pauseStatus is not checked. The footer's
        // notification icons are rebuilt each time the app changes state.
        RefreshBottomMenuNotificationIcons();
    }

    //==============================
    // 処理
    //==============================
    #region UIの作成

    /// <summary>
    /// ウェポンスキル詳細ウィンドウ初期化
    /// </summary>
    public void InitWeaponSkillDetail(bool isShowAddSkill)
    {
        // Destroying before creating means each call gives a new window with no leftover state.
        // The prefab chosen can change between calls because CreateWeaponSkillDetail looks at
        // isShowAddSkill and the global combine flag.
        DestroyWeaponSkillDetail();
        CreateWeaponSkillDetail(isShowAddSkill);
        // The field stays null if the instantiated object was not a GameObject. The Open methods
        // check for that before using it.
        if (m_WeaponSkillDetail != null)
        {
            // Created hidden. The matching Open method activates it just before calling its Open.
            m_WeaponSkillDetail.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// ウェポンカスタムスキル詳細ウィンドウ初期化
    /// </summary>
    public void InitWeaponCustomSkillDetail()
    {
        DestroyWeaponCustomSkillDetail();
        CreateWeaponCustomSkillDetail();
        if (m_WeaponCustomSkillDetail != null)
        {
            m_WeaponCustomSkillDetail.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// ウエポンアピアランス変更メニュー初期化
    /// </summary>
    public void InitWeaponAppearanceChangeMenu()
    {
        DestroyWeaponAppearanceChangeMenu();
        CreateWeaponAppearanceChangeMenu();
        if (m_WeaponAppearanceChangeMenu != null)
        {
            m_WeaponAppearanceChangeMenu.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// ウエポンエレメント変更メニュー初期化
    /// </summary>
    private void InitWeaponElementChangeMenu()
    {
        // This Init method is private. In this class, only OpenWeaponElementChangeMenu calls it.
        DestroyWeaponElementChangeMenu();
        CreateWeaponElementChangeMenu();
        if (m_WeaponElementChangeMenu != null)
        {
            m_WeaponElementChangeMenu.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// アクションスキル詳細ウィンドウ初期化
    /// </summary>
    public void InitActionSkillDetail()
    {
        DestroyActionSkillDetail();
        CreateActionSkillDetail();
        if (m_ActionSkillDetail != null)
        {
            m_ActionSkillDetail.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// ユニット詳細ウィンドウ初期化
    /// </summary>
    public void InitUnitDetail()
    {
        // Awake also runs this. Calling it again replaces the persistent unit detail window with a
        // new hidden one.
        DestroyUnitDetail();
        CreateUnitDetail();
        if(m_UnitDetail != null)
        {
            m_UnitDetail.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// カードスキル詳細ウィンドウ初期化
    /// </summary>
    public void InitRuneDriveSkillDetailWindow()
    {
        // Same destroy-create-hide order as the other Init methods. If creation fails, the field
        // is null and OpenRuneDriveSkillDetailWindow returns early.
        DestroyRuneDriveSkillDetailWindow();
        CreateRuneDriveSkillDetailWindow();
        if (m_RuneDriveSkillDetailWindow != null)
        {
            m_RuneDriveSkillDetailWindow.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// エクスボード詳細ウィンドウ初期化
    /// </summary>
    public void InitExBoardSkillDetail()
    {
        DestroyExBoardSkillDetail();
        CreateExBoardSkillDetail();
        if (m_ExBoardSkillDetail != null)
        {
            m_ExBoardSkillDetail.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// ユニット詳細UI作成
    /// </summary>
    private void CreateUnitDetail()
    {
        var assetPath = "UI/Prefabs/UI_UnitDetail_v3";

        // Resources.Load returns the asset at the path under a Resources folder. The as-cast
        // yields null if the instantiated object is not a GameObject.
        var obj = Instantiate(Resources.Load(assetPath)) as GameObject;
        // Assigning transform.parent keeps the world position, rotation and scale. The local scale
        // is reset next so the window takes its parent's scale.
        obj.transform.parent = this.transform;
        obj.transform.localScale = Vector3.one;
        // This sets the world position, not the local one, to Vector3.back, which is (0, 0, -1).
        // The other detail windows are set to the world origin instead.
        obj.transform.position = Vector3.back;

        m_UnitDetail = obj.GetComponent<UI_UnitDetail>();
    }

    /// <summary>
    /// ユニット詳細UI破棄
    /// </summary>
    private void DestroyUnitDetail()
    {
        if (m_UnitDetail != null)
        {
            Destroy(m_UnitDetail.gameObject);
            m_UnitDetail = null;
        }
    }

    /// <summary>
    /// ウェポンスキル詳細UI作成
    /// </summary>
    private void CreateWeaponSkillDetail(bool isShowAddSkill)
    {
        var assetPath = "UI/Prefabs/UI_WeaponSkillDetail";
        // The combine prefab is used only when weapon combining is open globally and the caller
        // did not pass false. For example, with combining open and isShowAddSkill false, the plain
        // UI_WeaponSkillDetail prefab is loaded.
        if (Singleton<GlobalDataManager>.I.isWeaponCombineOpen && isShowAddSkill != false)
        {
            // 武具の合成が解放されていればCombine用UI
            assetPath = "UI/Prefabs/UI_WeaponSkillDetail_CombineOpen";
        }

        var obj = Instantiate(Resources.Load(assetPath)) as GameObject;
        // A null result leaves m_WeaponSkillDetail as it was. InitWeaponSkillDetail has already
        // nulled it, so the field stays null.
        if (obj != null)
        {
            obj.transform.parent = this.transform;
            obj.transform.localScale = Vector3.one;
            // World position is set to the origin after parenting. Local scale is reset because
            // parenting through transform.parent keeps the world scale.
            obj.transform.position = Vector3.zero;

            m_WeaponSkillDetail = obj.GetComponent<UI_WeaponSkillDetail>();
        }
    }

    /// <summary>
    /// ウェポンスキル詳細UI破棄
    /// </summary>
    private void DestroyWeaponSkillDetail()
    {
        if (m_WeaponSkillDetail != null)
        {
            Destroy(m_WeaponSkillDetail.gameObject);
            m_WeaponSkillDetail = null;
        }
    }

    /// <summary>
    /// ウェポンカスタムスキル詳細UI作成
    /// </summary>
    private void CreateWeaponCustomSkillDetail()
    {
        var assetPath = "UI/Prefabs/UI_WeaponCustomSkillDetail";

        var obj = Instantiate(Resources.Load(assetPath)) as GameObject;
        if (obj != null)
        {
            obj.transform.parent = this.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.position = Vector3.zero;

            m_WeaponCustomSkillDetail = obj.GetComponent<UI_WeaponCustomSkillDetail>();
        }
    }

    /// <summary>
    /// ウエポンアピアランス変更メニューUI作成
    /// </summary>
    private void CreateWeaponAppearanceChangeMenu()
    {
        var assetPath = "UI/Prefabs/UI_WeaponAppearanceChangeMenu";

        var obj = Instantiate(Resources.Load(assetPath)) as GameObject;
        if (obj != null)
        {
            obj.transform.parent = this.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.position = Vector3.zero;

            // The appearance menu and the element menu both use the ChangeModelMenu component. The
            // mode depends on whether Open or OpenElementChangeMenu is called on it.
            m_WeaponAppearanceChangeMenu = obj.GetComponent<ChangeModelMenu>();
        }
    }

    /// <summary>
    /// ウエポンエレメント変更メニューUI作成
    /// </summary>
    private void CreateWeaponElementChangeMenu()
    {
        var assetPath = "UI/Prefabs/UI_WeaponElementChangeMenu";

        var obj = Instantiate(Resources.Load(assetPath)) as GameObject;
        if (obj != null)
        {
            obj.transform.parent = this.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.position = Vector3.zero;

            // Held separately from the appearance menu, so both can exist at once. Each has its
            // own Init, Open and Close methods.
            m_WeaponElementChangeMenu = obj.GetComponent<ChangeModelMenu>();
        }
    }

    /// <summary>
    /// ウェポンカスタムスキル詳細UI破棄
    /// </summary>
    private void DestroyWeaponCustomSkillDetail()
    {
        if (m_WeaponCustomSkillDetail != null)
        {
            Destroy(m_WeaponCustomSkillDetail.gameObject);
            m_WeaponCustomSkillDetail = null;
        }
    }

    /// <summary>
    /// ウエポンアピアランス変更メニューUI破棄
    /// </summary>
    private void DestroyWeaponAppearanceChangeMenu()
    {
        if (m_WeaponAppearanceChangeMenu != null)
        {
            Destroy(m_WeaponAppearanceChangeMenu.gameObject);
            m_WeaponAppearanceChangeMenu = null;
        }
    }

    /// <summary>
    /// ウエポンエレメント変更メニューUI破棄
    /// </summary>
    private void DestroyWeaponElementChangeMenu()
    {
        if (m_WeaponElementChangeMenu != null)
        {
            Destroy(m_WeaponElementChangeMenu.gameObject);
            m_WeaponElementChangeMenu = null;
        }
    }

    /// <summary>
    /// アクションスキル詳細UI作成
    /// </summary>
    private void CreateActionSkillDetail()
    {
        var assetPath = "UI/Prefabs/UI_ActionSkillDetail";

        var obj = Instantiate(Resources.Load(assetPath)) as GameObject;
        if (obj != null)
        {
            obj.transform.parent = this.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.position = Vector3.zero;

            m_ActionSkillDetail = obj.GetComponent<UI_ActionSkillDetail>();
        }
    }

    /// <summary>
    /// アクションスキル詳細UI破棄
    /// </summary>
    private void DestroyActionSkillDetail()
    {
        if (m_ActionSkillDetail != null)
        {
            Destroy(m_ActionSkillDetail.gameObject);
            m_ActionSkillDetail = null;
        }
    }

    /// <summary>
    /// カードスキル詳細UI作成
    /// </summary>
    private void CreateRuneDriveSkillDetailWindow()
    {
        var assetPath = "UI/Prefabs/UI_RuneDriveSkillDetailWindow";

        var obj = Instantiate(Resources.Load(assetPath)) as GameObject;
        if (obj != null)
        {
            obj.transform.parent = this.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.position = Vector3.zero;

            m_RuneDriveSkillDetailWindow = obj.GetComponent<UI_RuneDriveSkillDetailWindow>();
        }
    }

    private void DestroyRuneDriveSkillDetailWindow()
    {
        // Returning early when nothing exists lets InitRuneDriveSkillDetailWindow call this
        // without checking first.
        if (m_RuneDriveSkillDetailWindow == null)
        {
            return;
        }

        Destroy(m_RuneDriveSkillDetailWindow.gameObject);
        m_RuneDriveSkillDetailWindow = null;
    }

    /// <summary>
    /// エクスボード詳細UI作成
    /// </summary>
    private void CreateExBoardSkillDetail()
    {
        string assetPath = "UI/Prefabs/UI_ExBoardSkillDetail";

        var obj = Instantiate(Resources.Load(assetPath)) as GameObject;
        if (obj != null)
        {
            obj.transform.parent = this.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.position = Vector3.zero;

            m_ExBoardSkillDetail = obj.GetComponent<UI_ExBoardSkillDetail>();
        }
    }

    /// <summary>
    /// エクスボード詳細UI破棄
    /// </summary>
    private void DestroyExBoardSkillDetail()
    {
        if (m_ExBoardSkillDetail != null)
        {
            Destroy(m_ExBoardSkillDetail.gameObject);
            m_ExBoardSkillDetail = null;
        }
    }

    /// <summary>
    /// 衣装変更UI作成
    /// </summary> 
    private void CreateChangeCostumeMenu(Transform transform)
    {
        // The previous costume menu is destroyed first, so at most one exists. Unlike the detail
        // windows, it is parented to a transform the caller supplies.
        DestroyChangeCostumeMenu();

        string assetPath = "UI/Prefabs/UI_ChangeCostumeMenu";

        var obj = Instantiate(Resources.Load(assetPath)) as GameObject;
        if (obj != null)
        {
            // Here transform is the method parameter, which hides the component's own transform
            // property, so the menu goes under the caller's object.
            obj.transform.parent = transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.position = Vector3.zero;

            m_ChangeCostumeMenu = obj.GetComponent<UI_ChangeCostumeMenu>();

        }
    }

    /// <summary>
    /// 衣装変更UI破棄
    /// </summary>
    private void DestroyChangeCostumeMenu()
    {
        if (m_ChangeCostumeMenu != null)
        {
            Destroy(m_ChangeCostumeMenu.gameObject);
            m_ChangeCostumeMenu = null;
        }
    }

    /// <summary>
    /// モンスター情報UI作成
    /// </summary>
    private void CreateMonsterInfoList(Transform transform)
    {
        // Any previous monster info list is destroyed before a new one is made. All three
        // OpenMonsterInfoList variants share this single field.
        DestroyMonsterInfoList();

        string assetPath = "UI/Prefabs/UI_MonsterInfoList";

        var obj = Instantiate(Resources.Load(assetPath)) as GameObject;
        if (obj != null)
        {
            // The parent is the caller's transform parameter, not this menu. Because of that, the
            // list can live outside the menu hierarchy, and CloseAll still destroys it through the
            // field.
            obj.transform.parent = transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.position = Vector3.zero;

            m_MonsterInfoList = obj.GetComponent<UI_MonsterInfoList>();
        }
    }

    /// <summary>
    /// モンスター情報UI破棄
    /// </summary>
    private void DestroyMonsterInfoList()
    {
        if (m_MonsterInfoList != null)
        {
            Destroy(m_MonsterInfoList.gameObject);
            m_MonsterInfoList = null;
        }
    }

    /// <summary> [お知らせ]に表示している未閲覧マークを非表示にする </summary>
    public void InactiveBottomButtonNew(UI_FooterMenu.FooterMainCategory kind)
    {
        // Passed straight to the footer menu, which holds the bottom buttons and their new marks.
        m_footerMenu.InactiveBottomButtonNew(kind);
    }

    #endregion

    #region UI開閉

    /// <summary>
    /// プラットフォーム毎の処理をセットアップ
    /// </summary>
    private void SetupPlatform()
    {
        // 直販モードからの購入バージョンの場合、Achievementsボタンを表示しない
        if (Native.GetPurchaseType() == 1) {
            // Returns before touching the two icon sprites, so they keep whatever active state
            // they had. When the purchase type is not 1, the button itself is not reactivated
            // here.
            this.m_ButtonAchievement.gameObject.SetActive(false);
            return;
        }
        else
        {
            // Null checks let either sprite be left unassigned in the Inspector. In this branch
            // the Google icon is always shown and the iOS icon hidden.
            if (this.m_SpriteIconAchievement_ggl != null)
            {
                this.m_SpriteIconAchievement_ggl.gameObject.SetActive(true);
            }
            if (this.m_SpriteIconAchievement_ios != null)
            {
                this.m_SpriteIconAchievement_ios.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>「その他」の中身を開く</summary>
    private void OpenCommonMenu()
    {
        m_CommonMenu.SetActive(true);
        // The serial button's visibility follows the player's codeDispFlag each time the common
        // menu opens.
        m_CommonMenuButtonSerial.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Player.info.codeDispFlag);
        // The five-slot layout needs both a set name and a friend-link argument from app start.
        // Otherwise the four-slot layout is used and the mutual follow button is hidden.
        if(Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName &&
            Singleton<GlobalDataManager>.I.m_AppArgKeys.ContainsKey(GlobalDataManager.APPARGKEY_FRIENDLINK))
        {
            // If the Inspector array is too short, buttons are not moved at all and mutual follow
            // keeps its earlier active state. For example, with four entries in the friend-link
            // case, nothing is repositioned.
            if (5 <= commonButtonPos.Length)
            {
                m_CommonMenuButtonMutualFollow.gameObject.SetActive(true);
                m_CommonMenuButtonMutualFollow.transform.localPosition = commonButtonPos[0];
                m_CommonMenuButtonFriend.transform.localPosition = commonButtonPos[1];
                m_CommonMenuButtonProfile.transform.localPosition = commonButtonPos[2];
                m_CommonMenuButtonOption.transform.localPosition = commonButtonPos[3];
                m_CommonMenuButtonSerial.transform.localPosition = commonButtonPos[4];
            }
        }
        else
        {
            // With four or more entries, slots 0 to 3 go to friend, profile, option and serial.
            // Entries past the needed count are ignored.
            if (4 <= commonButtonPos.Length)
            {
                m_CommonMenuButtonMutualFollow.gameObject.SetActive(false);
                m_CommonMenuButtonFriend.transform.localPosition = commonButtonPos[0];
                m_CommonMenuButtonProfile.transform.localPosition = commonButtonPos[1];
                m_CommonMenuButtonOption.transform.localPosition = commonButtonPos[2];
                m_CommonMenuButtonSerial.transform.localPosition = commonButtonPos[3];
            }
        }
    }

    /// <summary>
    /// 表示されているUI全てを閉じる
    /// </summary>
    public void CloseAll()
    {
        // Scene-referenced menus are hidden, not destroyed. Each on-demand popup is destroyed and
        // its field nulled, so HasAnyUI returns false afterward. Weapon, action, rune drive and
        // ExBoard skill windows, the costume menu, the monster list, storage and the trade shop
        // are left as they are.
        CloseTopMenu();
        CloseBottomMenu();
        m_CommonMenu.SetActive(false);
        m_SerialInput.Close();

        if (m_UserStatus != null)
        {
            Destroy(m_UserStatus.gameObject);
            m_UserStatus = null;
        }
        if (m_Option != null)
        {
            Destroy(m_Option.gameObject);
            m_Option = null;
        }
        if (m_ItemList != null)
        {
            Destroy(m_ItemList.gameObject);
            m_ItemList = null;
        }
        if (m_Present != null)
        {
            Destroy(m_Present.gameObject);
            m_Present = null;
        }
        if (m_TownMission != null)
        {
            Destroy(m_TownMission.gameObject);
            m_TownMission = null;
        }
        if (m_TownMissionQuestCondition != null)
        {
            Destroy(m_TownMissionQuestCondition.gameObject);
            m_TownMissionQuestCondition = null;
        }
        if (m_OpenUI != null)
        {
            // m_OpenUI is already a GameObject, so .gameObject returns the same object.
            Destroy(m_OpenUI.gameObject);
            m_OpenUI = null;
        }
        if (m_ExBoard != null)
        {
            Destroy(m_ExBoard.gameObject);
            m_ExBoard = null;
        }

        // The unit detail window is only hidden because Awake builds it once and OpenUnitDetail
        // reuses it. Destroying it would leave OpenUnitDetail without a window until
        // InitUnitDetail runs.
        if (m_UnitDetail != null)
        {
            m_UnitDetail.gameObject.SetActive(false);
        }
        if (null != m_MutualFollow)
        {
            Destroy(m_MutualFollow.gameObject);
            m_MutualFollow = null;
        }

        // The roulette is destroyed even though it may be an Inspector reference. After this, the
        // Roulette property returns null until something assigns a new instance.
        if(null != m_Roulette)
        {
            Destroy(m_Roulette.gameObject);
            m_Roulette = null;
        }
    }
    #endregion

    /// <summary>ロック中は押せない旨のダイアログ</summary>
    private void OpenLockedMessage()
    {
        // Shared by every button that needs a set name. The text comes from the message table, not
        // from a literal.
        string msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MENU_WARN_LOCKED);
        // The result callback does nothing, so the dialog only informs. The final false is passed
        // on to OpenDialog unchanged.
        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, (ret) => { return; }, false);
    }

    /// <summary>
    /// メニュー
    /// </summary>
    public void OpenTopMenu()
    {
        // Platform visibility is applied again on every open before the menu's contents refresh,
        // so changes made since Awake appear.
        SetupPlatform();
        m_TopMenu.Refresh();
        m_TopMenu.gameObject.SetActive(true);
    }

    /// <summary>
    /// メニュー
    /// </summary>
    public void CloseTopMenu()
    {
        m_TopMenu.gameObject.SetActive(false);
    }

    /// <summary>
    /// アクティブかどうか取得
    /// </summary>
    public bool IsActiveTopMenu() { return m_TopMenu.gameObject.activeSelf; }

    /// <summary>
    /// アクティブかどうか取得
    /// </summary>
    public bool IsActiveBottomMenu() { return m_footerMenu.gameObject.activeSelf; }

    /// <summary>メニュー画面内にあるか否か</summary>
    public bool isInScreenTopMenu { get; private set; }

    /// <summary>メニュー画面内にあるか否か</summary>
    public bool IsInScreenBottomMenu { get { return m_isInScreenBottomMenu; } }

    /// <summary>
    /// メニューに指作成
    /// </summary>
    public void CreateMenuFinger()
    {
        // Puts the tutorial finger on the top menu button. An existing finger is moved there, not
        // duplicated.
        CreateFinger(m_TopMenuMenuButton.gameObject.transform);
    }

    /// <summary>
    /// 指作成
    /// </summary>
    private void CreateFinger(Transform parent)
    {
        // Only the first call creates the finger. Later calls just reparent it through
        // SetParentAndReset.
        if (m_MenuFinger == null)
        {
            m_MenuFinger = UI_Finger.Create();
        }
        m_MenuFinger.transform.SetParentAndReset(parent);
    }

    /// <summary>
    /// 指破棄
    /// </summary>
    private void DestroyFinger()
    {
        if (m_MenuFinger != null)
        {
            Destroy(m_MenuFinger.gameObject);
            m_MenuFinger = null;
        }
    }

    /// <summary>
    /// メニュー画面内にアイテムとメニュー
    /// </summary>
    public void ScreenInTopMenu(float time = 1f)
    {
        // The flag changes at once, before the tween ends, so isInScreenTopMenu shows the
        // requested state.
        isInScreenTopMenu = true;

        // Stops any running tween named ScreenAnimation on each element. Without this, an earlier
        // ScreenOut could keep pulling an element the other way.
        iTween.StopByName(m_TopMenuStatus.gameObject, "ScreenAnimation");
        iTween.StopByName(m_TopMenuItemButton.gameObject, "ScreenAnimation");
        iTween.StopByName(m_TopMenuMenuButton.gameObject, "ScreenAnimation");

        // A time of exactly 0 places the elements directly with no tween. Any other value,
        // including very small ones, runs a tween.
        if (time == 0f)
        {
            m_TopMenuStatus.transform.localPosition = Vector3.zero;
            m_TopMenuItemButton.transform.localPosition = Vector3.zero;
            m_TopMenuMenuButton.transform.localPosition = Vector3.zero;
        }
        else
        {
            // The elements start from the off-screen positions so the tween always covers the full
            // distance: status 260 up, item button 400 left, menu button 400 right. This holds
            // even if a previous animation stopped halfway.
            m_TopMenuStatus.transform.localPosition = new Vector3(0f, 260f);
            m_TopMenuItemButton.transform.localPosition = new Vector3(-400f, 0f);
            m_TopMenuMenuButton.transform.localPosition = new Vector3(400f, 0f);

            // Each tween moves only one local axis back to 0 over time seconds with easeOutQuad,
            // named ScreenAnimation so the next call can stop it.
            iTween.MoveTo(m_TopMenuStatus.gameObject, iTween.Hash("name", "ScreenAnimation", "y", 0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad));
            iTween.MoveTo(m_TopMenuItemButton.gameObject, iTween.Hash("name", "ScreenAnimation", "x", 0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad));
            iTween.MoveTo(m_TopMenuMenuButton.gameObject, iTween.Hash("name", "ScreenAnimation", "x", 0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad));
        }
    }

    /// <summary>
    /// メニュー画面外にアイテムとメニュー
    /// </summary>
    public void ScreenOutTopMenu(float time = 1f)
    {
        // Same as ScreenInTopMenu in reverse. It snaps to the off-screen positions when time is 0,
        // and otherwise starts at zero and tweens out.
        isInScreenTopMenu = false;

        iTween.StopByName(m_TopMenuStatus.gameObject, "ScreenAnimation");
        iTween.StopByName(m_TopMenuItemButton.gameObject, "ScreenAnimation");
        iTween.StopByName(m_TopMenuMenuButton.gameObject, "ScreenAnimation");

        if (time == 0f)
        {
            m_TopMenuStatus.transform.localPosition = new Vector3(0f, 260f);
            m_TopMenuItemButton.transform.localPosition = new Vector3(-400f, 0f);
            m_TopMenuMenuButton.transform.localPosition = new Vector3(400f, 0f);
        }
        else
        {
            m_TopMenuStatus.transform.localPosition = Vector3.zero;
            m_TopMenuItemButton.transform.localPosition = Vector3.zero;
            m_TopMenuMenuButton.transform.localPosition = Vector3.zero;

            // The targets (y 260, x -400 and x 400) match the snap positions in the time-0 branch,
            // so both paths end in the same place.
            iTween.MoveTo(m_TopMenuStatus.gameObject, iTween.Hash("name", "ScreenAnimation", "y", 260f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad));
            iTween.MoveTo(m_TopMenuItemButton.gameObject, iTween.Hash("name", "ScreenAnimation", "x", -400f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad));
            iTween.MoveTo(m_TopMenuMenuButton.gameObject, iTween.Hash("name", "ScreenAnimation", "x", 400f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad));
        }
    }

    /// <summary>
    /// メニュー画面内にメニュー
    /// </summary>
    public void ScreenInItemAndMenu(float time = 1f)
    {
        // Moves only the item and menu buttons. The status panel and isInScreenTopMenu are not
        // changed.
        iTween.StopByName(m_TopMenuItemButton.gameObject, "ScreenAnimation");
        iTween.StopByName(m_TopMenuMenuButton.gameObject, "ScreenAnimation");

        if (time == 0f)
        {
            m_TopMenuItemButton.transform.localPosition = Vector3.zero;
            m_TopMenuMenuButton.transform.localPosition = Vector3.zero;
        }
        else
        {
            m_TopMenuItemButton.transform.localPosition = new Vector3(-400f, 0f);
            m_TopMenuMenuButton.transform.localPosition = new Vector3(400f, 0f);

            iTween.MoveTo(m_TopMenuItemButton.gameObject, iTween.Hash("name", "ScreenAnimation", "x", 0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad));
            iTween.MoveTo(m_TopMenuMenuButton.gameObject, iTween.Hash("name", "ScreenAnimation", "x", 0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad));
        }
    }

    /// <summary>
    /// メニュー画面外にメニュー
    /// </summary>
    public void ScreenOutItemAndMenu(float time = 1f)
    {
        // Mirrors ScreenInItemAndMenu. The buttons go back to x -400 and x 400, and the status
        // panel stays where it is.
        iTween.StopByName(m_TopMenuItemButton.gameObject, "ScreenAnimation");
        iTween.StopByName(m_TopMenuMenuButton.gameObject, "ScreenAnimation");

        if (time == 0f)
        {
            m_TopMenuItemButton.transform.localPosition = new Vector3(-400f, 0f);
            m_TopMenuMenuButton.transform.localPosition = new Vector3(400f, 0f);
        }
        else
        {
            m_TopMenuItemButton.transform.localPosition = Vector3.zero;
            m_TopMenuMenuButton.transform.localPosition = Vector3.zero;

            iTween.MoveTo(m_TopMenuItemButton.gameObject, iTween.Hash("name", "ScreenAnimation", "x", -400f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad));
            iTween.MoveTo(m_TopMenuMenuButton.gameObject, iTween.Hash("name", "ScreenAnimation", "x", 400f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad));
        }
    }

    /// <summary>
    /// メニュー画面外にステータスのみ
    /// </summary>
    public void ScreenOutTopStatus(float time = 1f)
    {
        // Moves only the status panel up to y 260. isInScreenTopMenu is not changed.
        iTween.StopByName(m_TopMenuStatus.gameObject, "ScreenAnimation");

        if (time == 0f)
        {
            m_TopMenuStatus.transform.localPosition = new Vector3(0f, 260f);
        }
        else
        {
            m_TopMenuStatus.transform.localPosition = Vector3.zero;
            iTween.MoveTo(m_TopMenuStatus.gameObject, iTween.Hash("name", "ScreenAnimation", "y", 260f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad));
        }
    }

    /// <summary>
    /// メニューの表示を更新する
    /// </summary>
    public void RefreshTopMenu()
    {
        m_TopMenu.Refresh();
    }

    /// <summary>
    /// メニュー
    /// </summary>
    public void OpenBottomMenu()
    {
        // The footer object is activated before its Open runs. CloseBottomMenu does the reverse:
        // Close first, then deactivate.
        m_footerMenu.gameObject.SetActive(true);
        m_footerMenu.Open();
    }

    public void RefreshBottomMenuNotificationIcons()
    {
        m_footerMenu.SetupNotificationIcons();
    }

    /// <summary>
    /// Calls the footer's Open and rebuilds its icons without changing its active state. If the
    /// footer is inactive it stays inactive.
    /// </summary>
    public void RefreshBottomMenu()
    {
        m_footerMenu.Open();
        m_footerMenu.SetupNotificationIcons();
    }

    /// <summary>
    /// メニュー
    /// </summary>
    public void CloseBottomMenu()
    {
        m_footerMenu.Close();
        m_footerMenu.gameObject.SetActive(false);
    }

    /// <summary>
    /// メニュー画面内にボトムメニュー
    /// </summary>
    public void ScreenInBottomMenu(float time = 1f)
    {
        // The flag records the request. The footer's ScreenIn does the movement over time seconds.
        m_isInScreenBottomMenu = true;
        m_footerMenu.ScreenIn(time);
    }

    /// <summary>
    /// メニュー画面外にボトムメニュー
    /// </summary>
    public void ScreenOutBottomMenu(float time = 1f)
    {
        m_isInScreenBottomMenu = false;
        m_footerMenu.ScreenOut(time);
    }

    #region 立ち絵表示
    /// <summary>
    /// フレンド出撃メッセージ開く
    /// </summary>
    public void OpenBrigadeInfo(PlayerModel.Param player)
    {

    }
    #endregion

    /// <summary>
    /// ユニット詳細ウィンドウ開く
    /// </summary>
    public void OpenUnitDetail(UnitModel.Param unit, Action onComplete = null, int layer = 0)
    {
        // Uses the persistent window from Awake or the last InitUnitDetail. It is activated here
        // and hidden again in the close callback.
        m_UnitDetail.gameObject.SetActive(true);
        m_UnitDetail.Open(unit, Dialog.Type.OK, (ret, isDispDialog) =>
        {
            m_UnitDetail.gameObject.SetActive(false);
            
            if (onComplete != null)
                onComplete();

            // Badges are refreshed after the caller's callback, so counts changed by that callback
            // appear on the badges.
            RefreshBadge();
        });
    }

    /// <summary>
    /// ウェポンスキル詳細ウィンドウ開く
    /// </summary>
    public void OpenWeaponSkillDetail(WeaponModel.Param weapon, UnitModel.Param unit, bool forceNoDetail = false, Action onComplete = null, bool isShowAccessory = false, bool isShowAddSkill = true)
    {
        // The window is rebuilt on every open, so the prefab variant follows the current combine
        // state and isShowAddSkill. Old window state does not carry over.
        InitWeaponSkillDetail(isShowAddSkill);
        if (m_WeaponSkillDetail != null)
        {
            m_WeaponSkillDetail.gameObject.SetActive(true);
            // The close callback hides the window before telling the caller. The instance stays
            // alive until the next Init destroys it.
            m_WeaponSkillDetail.Open(weapon, unit, forceNoDetail, () => {
                CloseWeaponSkillDetail();
                if (onComplete != null)
                    onComplete();
            }, isShowAccessory);
        }
    }

    /// <summary>
    /// ウェポンスキル詳細ウィンドウ閉じる
    /// </summary>
    public void CloseWeaponSkillDetail()
    {
        if (m_WeaponSkillDetail != null)
        {
            m_WeaponSkillDetail.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// ウェポンカスタムスキル詳細ウィンドウ開く
    /// </summary>
    public void OpenWeaponCustomSkillDetail(WeaponModel.Param weapon, UnitModel.Param unit, bool forceNoDetail = false, Action onComplete = null)
    {
        // Rebuilt on every open, like the weapon skill window. On close it is hidden, and the
        // caller is notified afterward.
        InitWeaponCustomSkillDetail();
        if (m_WeaponCustomSkillDetail != null)
        {
            m_WeaponCustomSkillDetail.gameObject.SetActive(true);
            m_WeaponCustomSkillDetail.Open(weapon, unit, forceNoDetail, () => {
                CloseWeaponCustomSkillDetail();
                if (onComplete != null)
                    onComplete();
            });

        }
    }

    /// <summary>
    /// ウエポンアピアランス変更メニュー開く
    /// </summary>
    public void OpenWeaponAppearanceChangeMenu(WeaponModel.Param weapon, Action<WeaponModel.Param> onComplete = null)
    {
        InitWeaponAppearanceChangeMenu();
        if (m_WeaponAppearanceChangeMenu != null)
        {
            m_WeaponAppearanceChangeMenu.gameObject.SetActive(true);
            // Only a true result closes the menu and reports back. On false the menu stays open
            // and onComplete is not called. The same weapon object the caller passed in is
            // returned.
            m_WeaponAppearanceChangeMenu.Open(weapon, (complete) => {
                if (complete)
                {
                    CloseWeaponAppearanceChangeMenu();
                    if (onComplete != null)
                    {
                        onComplete(weapon);
                    }
                }
            });
        }
    }

    /// <summary>
    /// ウエポンエレメント変更メニュー開く
    /// </summary>
    public void OpenWeaponElementChangeMenu(WeaponModel.Param weapon, Action<WeaponModel.Param> onComplete)
    {
        InitWeaponElementChangeMenu();
        if (m_WeaponElementChangeMenu != null)
        {
            m_WeaponElementChangeMenu.gameObject.SetActive(true);
            // On success, the caller gets the newWeapon produced by the menu, not the weapon
            // passed in. A false result leaves the menu open.
            m_WeaponElementChangeMenu.OpenElementChangeMenu(weapon, (complete, newWeapon) => {
                if (complete)
                {
                    CloseWeaponElementChangeMenu();
                    if (onComplete != null)
                    {
                        onComplete(newWeapon);
                    }
                }
            });
        }
    }


    /// <summary>
    /// ウェポンカスタムスキル詳細ウィンドウ閉じる
    /// </summary>
    public void CloseWeaponCustomSkillDetail()
    {
        if (m_WeaponCustomSkillDetail != null)
        {
            m_WeaponCustomSkillDetail.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// ウエポンアピアランス変更メニュー閉じる
    /// </summary>
    public void CloseWeaponAppearanceChangeMenu()
    {
        if (m_WeaponAppearanceChangeMenu != null)
        {
            m_WeaponAppearanceChangeMenu.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// ウエポンエレメント変更メニュー閉じる
    /// </summary>
    public void CloseWeaponElementChangeMenu()
    {
        if (m_WeaponElementChangeMenu != null)
        {
            m_WeaponElementChangeMenu.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// アクションスキル詳細ウィンドウ開く
    /// </summary>
    public void OpenActionSkillDetail(UI_ActionSkillDetail.Skill skill, bool forceNoDetail = false, Action onComplete = null, string title = null)
    {
        // The title is passed to the window unchanged, so null leaves the title to the window
        // itself. The close callback hides the window, then calls onComplete.
        InitActionSkillDetail();
        if (m_ActionSkillDetail != null)
        {
            m_ActionSkillDetail.gameObject.SetActive(true);
            m_ActionSkillDetail.Open(skill, () => {
                CloseActionSkillDetail();
                if (onComplete != null)
                    onComplete();
            }, title);
        }
    }

    /// <summary>
    /// アクションスキル詳細ウィンドウ閉じる
    /// </summary>
    public void CloseActionSkillDetail()
    {
        if (m_ActionSkillDetail != null)
        {
            m_ActionSkillDetail.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// カードスキル詳細ウィンドウ開く
    /// </summary>
    public void OpenRuneDriveSkillDetailWindow(UI_RuneDriveSkillDetail detail, CardModel.Param card)
    {
        // If creation failed, the method returns without showing anything. The window offers no
        // completion callback to the caller.
        InitRuneDriveSkillDetailWindow();
        if (m_RuneDriveSkillDetailWindow == null)
        {
            return;
        }

        m_RuneDriveSkillDetailWindow.gameObject.SetActive(true);
        m_RuneDriveSkillDetailWindow.Open(
            detail,
            card,
            () =>
            {
                // Closing only hides the window. The next open rebuilds it through
                // InitRuneDriveSkillDetailWindow.
                CloseRuneDriveSkillDetailWindow();
            });
    }

    /// <summary>
    /// カードスキル詳細ウィンドウ閉じる
    /// </summary>
    public void CloseRuneDriveSkillDetailWindow()
    {
        if (m_RuneDriveSkillDetailWindow == null)
        {
            return;
        }

        m_RuneDriveSkillDetailWindow.gameObject.SetActive(false);
    }

    /// <summary>
    /// エクスボード詳細ウィンドウ開く
    /// </summary>
    public void OpenExBoardSkillDetail(UnitExBoardModel exboard, UnitModel.Param unit, Action onComplete = null)
    {
        // Rebuilt each time. On close it hides the window, then runs onComplete.
        InitExBoardSkillDetail();
        if (m_ExBoardSkillDetail != null)
        {
            m_ExBoardSkillDetail.gameObject.SetActive(true);
            m_ExBoardSkillDetail.Open(exboard, unit, () => {
                CloseExBoardSkillDetail();
                if (onComplete != null)
                    onComplete();
            });
        }
    }

    /// <summary>
    /// エクスボード詳細ウィンドウ閉じる
    /// </summary>
    public void CloseExBoardSkillDetail()
    {
        if (m_ExBoardSkillDetail != null)
        {
            m_ExBoardSkillDetail.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// ユニット詳細を閉じる
    /// </summary>
    public void CloseUnitDetail()
    {
        // Does nothing if the window was never built.
        if (m_UnitDetail == null)
        {
            return;
        }

        // Closes through the window's own back-button handling instead of deactivating it. That
        // route reaches the close callback from OpenUnitDetail, which hides it, calls onComplete
        // and refreshes the badges.
        if (m_UnitDetail.gameObject.activeInHierarchy)
        {
            m_UnitDetail.OnBackButton();
        }
    }

    /// <summary>
    /// カード詳細ウィンドウ開く
    /// </summary>
    public void OpenCardDetail(CardModel.Param card, Action onComplete = null)
    {

    }

    /// <summary>
    /// ユーザーステータス開く
    /// </summary>
    public void OpenUserStatus(CardModel.Param leader, UserInfoModel.Param userInfo, UserStatusModel.Param userStatus)
    {
        // Any tutorial finger is removed before the status window opens.
        DestroyFinger();

        // The old status window is destroyed, and its field is overwritten right below with the
        // new instance.
        if (m_UserStatus != null)
        {
            Destroy(m_UserStatus.gameObject);
        }

        var obj = Instantiate(Resources.Load("UI/Prefabs/UI_UserStatus")) as GameObject;
        obj.transform.parent = this.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;

        m_UserStatus = obj.GetComponent<UI_UserStatus>();
        // The close callback destroys the window, nulls the field and refreshes the badges.
        // OnButtonUserStatus also refreshes the badges right after opening.
        m_UserStatus.Open(leader, userInfo, userStatus, () =>
        {
            Destroy(m_UserStatus.gameObject);
            m_UserStatus = null;

            RefreshBadge();
        });
    }

    /// <summary>
    /// アイテム開く
    /// </summary>
    public void OpenItemList(UI_ItemList.TabPage tabPage = UI_ItemList.TabPage.rune)
    {
        // Opening again replaces the list. The old object is destroyed and the field is reassigned
        // below.
        if (m_ItemList != null)
        {
            Destroy(m_ItemList.gameObject);
        }

        string assetPath = "UI/Prefabs/UI_ItemList_v2";

        var obj = Instantiate(Resources.Load(assetPath)) as GameObject;
        obj.transform.parent = this.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;

        m_ItemList = obj.GetComponent<UI_ItemList>();
        // The list gets the player's stock items from global data and opens on the given tab,
        // which is rune by default.
        m_ItemList.Open(Singleton<GlobalDataManager>.I.m_Player.stockItems, tabPage);

        // The close handler is assigned as a field after Open returns. It destroys the list, then
        // refreshes the badges, then forwards both flags to m_OnCloseItem.
        m_ItemList.m_OnClose = (itemBought, jewelPurchased) => {
            Destroy(m_ItemList.gameObject);
            m_ItemList = null;

            RefreshBadge();

            if (m_OnCloseItem != null)
            {
                m_OnCloseItem(itemBought, jewelPurchased);
            }
        };
    }

    /// <summary>
    /// ご意見板を開く
    /// </summary>
    public void OpenOpinionPage()
    {
        m_OpinionInput.Open();
    }

    /// <summary>
    /// 特定UIを開く
    /// </summary>
    public T OpenUI<T>(UnityEngine.Object prefab) where T : UnityEngine.MonoBehaviour
    {
        // There is only one slot for generic UI, so opening another destroys the previous one,
        // whatever its type.
        if (m_OpenUI != null)
        {
            Destroy(m_OpenUI);
        }

        var obj = Instantiate(prefab) as GameObject;
        // SetParent keeps the world transform by default, so local position and scale are reset
        // after it.
        obj.transform.SetParent(this.transform);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;

        m_OpenUI = obj;
        // Returns null if the prefab has no T component. The instantiated object is still parented
        // and held in m_OpenUI.
        return obj.GetComponent<T>();
    }
    public T OpenUI<T>(string resourceFilePath) where T : UnityEngine.MonoBehaviour
    {
        return OpenUI<T>(Resources.Load(resourceFilePath));
    }
    public T OpenUI<T>() where T : UnityEngine.MonoBehaviour
    {
        // The prefab path is UI/Prefabs/ plus the type's class name. For example,
        // OpenUI<UI_Option>() loads UI/Prefabs/UI_Option.
        return OpenUI<T>("UI/Prefabs/" + typeof(T).Name);
    }
    public void CloseUI()
    {
        // Destroys the generic UI. Once Unity has destroyed it, the field compares equal to null.
        if (m_OpenUI != null)
        {
            Destroy(m_OpenUI);
        }
    }

    /// <summary>
    /// タウンミッション開く
    /// </summary>
    public void OpenTownMission(Action onComplete)
    {
        if (m_TownMission != null)
        {
            Destroy(m_TownMission.gameObject);
        }

        GameObject obj = null;

        obj = Instantiate(Resources.Load("UI/Prefabs/UI_TownMission")) as GameObject;

        obj.transform.parent = this.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;

        m_TownMission = obj.GetComponent<UI_TownMission>();
        // The window's result value is dropped, since onComplete takes no arguments. The badges
        // are refreshed before the caller is notified.
        m_TownMission.Open((result) =>
        {
            Destroy(m_TownMission.gameObject);
            m_TownMission = null;

            RefreshBadge();

            if (onComplete != null)
            {
                onComplete();
            }
        });
    }

    /// <summary>
    /// タウンミッションクエスト条件開く
    /// </summary>
    public void OpenTownMissionQuestCondition(int questChallengeId, Action<bool> onComplete)
    {
        if (m_TownMissionQuestCondition != null)
        {
            Destroy(m_TownMissionQuestCondition.gameObject);
        }

        GameObject obj = null;

        obj = Instantiate(Resources.Load("UI/Prefabs/UI_TownMissionQuestCondition")) as GameObject;

        obj.transform.parent = this.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;

        m_TownMissionQuestCondition = obj.GetComponent<UI_TownMissionQuestCondition>();
        // Unlike OpenTownMission, the window's bool result is passed on to the caller after
        // cleanup.
        m_TownMissionQuestCondition.Open(questChallengeId, (result) =>
        {
            Destroy(m_TownMissionQuestCondition.gameObject);
            m_TownMissionQuestCondition = null;

            RefreshBadge();

            if (onComplete != null)
            {
                onComplete(result);
            }
        });
    }

    /// <summary>
    /// 共有倉庫
    /// </summary>
    public void OpenTownStorage(Action<bool> onComplete)
    {
        if (m_TownStorage != null)
        {
            Destroy(m_TownStorage.gameObject);
        }

        GameObject obj = null;

        string assetPath = "UI/Prefabs/UI_TownStorageCover";
        {
            obj = Instantiate(Resources.Load(assetPath)) as GameObject;
        }

        obj.transform.parent = this.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;

        m_TownStorage = obj.GetComponent<UI_TownStorageCover>();
        // Uses Setup instead of Open. Closing destroys the cover and passes on its bool, but the
        // badges are not refreshed.
        m_TownStorage.Setup((ret) =>
        {
            Destroy(m_TownStorage.gameObject);
            m_TownStorage = null;

            if (onComplete != null)
            {
                onComplete(ret);
            }
        });
    }

    /// <summary>
    /// エクスボード開く
    /// </summary>
    public void OpenExBoard(UnitModel.Param unit, int selectedSlot, int fixedSlot, Action<UI_ExBoard.CloseType, int, ExBoardModel.Param, ExBoardTreeListModel.Board> onComplete)
    {
        if (m_ExBoard != null)
        {
            Destroy(m_ExBoard.gameObject);
        }

        GameObject obj = null;
        {
            // The prefab is UI_ExBoardList, but the component read from it is UI_ExBoard.
            obj = Instantiate(Resources.Load("UI/Prefabs/UI_ExBoardList")) as GameObject;
        }

        obj.transform.parent = this.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;

        m_ExBoard = obj.GetComponent<UI_ExBoard>();
        // After the window is destroyed, its four close values (close type, slot, board data and
        // tree board) are passed on unchanged.
        m_ExBoard.Open(unit, selectedSlot, fixedSlot, (closeType, slot, e, board) =>
        {
            Destroy(m_ExBoard.gameObject);
            m_ExBoard = null;

            if (onComplete != null)
            {
                onComplete(closeType, slot, e, board);
            }
        });
    }

    /// <summary>
    /// エクスボード開放
    /// </summary>
    public void ReleaseExBoard(UnitModel.Param unit, int slot, Action onComplete)
    {
        // First fetches the unit's ExBoard tree from the server using the unit's ucId. The result
        // goes to ReleaseExBoardImpl, which builds the confirm flow.
        ExBoardTreeListSendParam param = new ExBoardTreeListSendParam();
        param.ucId = unit.ucId;

        // Blocks input during the request. On an error, the block stays while the retry dialog is
        // up: Yes repeats this whole method with the same arguments, and No switches to the fatal
        // scene.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<ExBoardTreeListSendParam, ExBoardTreeListModel>(ExBoardTreeListModel.URL, param,
            (ret) =>
            {
                //apiエラーチェック
                if (ret.Error != Error.None)
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (s) =>
                    {
                        if (s == Dialog.Result.Yes)
                        {
                            //もう一度呼ぶ
                            ReleaseExBoard(unit, slot, onComplete);
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    return;
                }

                // The input block is cleared only after a successful response, just before the
                // release panel opens.
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                //開放実行型を呼ぶ
                ReleaseExBoardImpl(ret.result, unit, slot, onComplete);
            },
            string.Empty
        );
    }

    /// <summary>
    /// エクスボード開放処理実際
    /// </summary>
    private void ReleaseExBoardImpl(ExBoardTreeListModel.Param exboard, UnitModel.Param unit, int slot, Action onComplete)
    {
        //開放詳細UI呼び出し
        var unitEnhanceDetail = UI_Util.CreateUI<UI_UnitEnhanceDetail>(this.transform, "SoulBoard/UI_UnitEnhanceDetail");
        // Puts the panel and all its children on the SystemGUI layer.
        unitEnhanceDetail.transform.SetLayerInChildren("SystemGUI");

        int totalCostCrystal;
        string totalEffectNames;

        // Looks up, from the fetched tree, the item that opens the requested slot. That item goes
        // to the panel setup and to the release request.
        var slotItem = exboard.getSlotOpenItem(slot);

        // Fills the panel and returns two out values: the total crystal cost and the joined effect
        // names. Both are captured by the confirm messages below.
        unitEnhanceDetail.SetupReleseExBoard( unit, null, slotItem, out totalCostCrystal, out totalEffectNames);

        unitEnhanceDetail.BgCollider.gameObject.SetActive(true);
        // Raises the background by half its own height.
        unitEnhanceDetail.Bg.transform.SetLocalPositionY(unitEnhanceDetail.Bg.height / 2f);

        // Cancelling plays the cancel sound and destroys the panel. onComplete is not called on
        // this path.
        unitEnhanceDetail.m_Close = () =>
        {
            Singleton<SoundManager>.I.Play(SoundManager.SE.cancel, false);
            Destroy(unitEnhanceDetail.gameObject);
            unitEnhanceDetail = null;
        };

        unitEnhanceDetail.m_OnClick = (type, d) =>
        {
            // Only the Normal and Crystal results continue. Any other result type returns without
            // a dialog.
            if (!type.In(UI_UnitEnhanceDetail.ResultType.Normal, UI_UnitEnhanceDetail.ResultType.Crystal))
                return;

            string message = string.Empty;
            // The crystal message uses the effect names, the cost and the player's current
            // crystals. For example, a cost of 50 with 120 owned fills the format with the names,
            // 50 and 120.
            if (type == UI_UnitEnhanceDetail.ResultType.Crystal)
            {
                message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_OPEN_JEWEL_USE_QUESTION), totalEffectNames, totalCostCrystal, Singleton<GlobalDataManager>.I.m_Player.status.crystal);
            }
            else
            {
                message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_OPEN_QUESTION), totalEffectNames);
            }

            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, (sel) =>
            {
                // No keeps the panel open so the player can choose again.
                if (sel == Dialog.Result.No)
                    return;

                // The panel is destroyed before the request is sent, so it cannot be pressed
                // twice.
                Destroy(unitEnhanceDetail.gameObject);
                unitEnhanceDetail = null;

                // The callback's result is not checked here. Once it returns, an effect asset is
                // loaded asynchronously, the level-up jingle plays, and then onComplete runs.
                UI_UnitEnhanceTreeMenu.RequestReleaseExBoard(unit, slotItem, (ret) =>
                        {
                            // 喝采のエフェクトとSE
                            Singleton<ResourceManager>.I.LoadAsyncRequest(AssetModel.Effect.GetAssetPath(16745), this, (asset) =>
                            {
                                Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Levelup, false);

                                Util.SafeInvoke(onComplete);
                            }, true, false, true);
                        }
                    );

            }, false);
        };
    }

    /// <summary>
    /// 衣装変更UI開く
    /// </summary>
    public void OpenCostumeMenu(UnitModel.Param unit, Transform transform, Action<UnitModel.Param> onComplete, bool bgFlag = true)
    {
        // Creates the costume menu under the caller's transform. If creation fails, nothing opens
        // and onComplete is never called.
        CreateChangeCostumeMenu(transform);

        if (m_ChangeCostumeMenu != null)
        {
            m_ChangeCostumeMenu.Open(unit, (u) =>
            {
                // An inn character update is forced only when a unit comes back. A null result
                // means no change and clears the flag.
                Singleton<GlobalDataManager>.I.IsInnCharaForceUpdate = u == null ? false : true;
                    
                if (onComplete != null)
                {
                    onComplete(u);
                }
                // The menu is destroyed after the caller's callback, so the callback still sees it
                // alive.
                DestroyChangeCostumeMenu();

            },bgFlag);
        }
    }

    #region モンスター情報

    /// <summary>
    /// モンスター情報ウィンドウを開く
    /// </summary>
    public void OpenMonsterInfoList(Transform transform, Action onComplete = null, UI_MonsterInfoList.PageType pageType = UI_MonsterInfoList.PageType.Monster)
    {
        // 作成
        CreateMonsterInfoList(transform);

        // 開く
        if (m_MonsterInfoList != null)
        {
            // Open is called before the object is activated, and it is activated right after.
            // Closing calls onComplete and then destroys the list.
            m_MonsterInfoList.Open(() => 
            {
                if (onComplete != null)
                    onComplete();

                // 破棄
                DestroyMonsterInfoList();
            }, pageType);
            m_MonsterInfoList.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// モンスター情報ウィンドウを開く
    /// </summary>
    public void OpenMonsterInfoList(QuestModel.Param questData, Transform transform, Action onComplete = null, UI_MonsterInfoList.PageType pageType = UI_MonsterInfoList.PageType.Monster)
    {
        // 作成
        CreateMonsterInfoList(transform);

        // 開く
        if (m_MonsterInfoList != null)
        {
            // Same as the overload above, but the quest data goes to the list.
            m_MonsterInfoList.Open(questData, () =>
            {
                if (onComplete != null)
                    onComplete();

                // 破棄
                DestroyMonsterInfoList();
            }, pageType);
            m_MonsterInfoList.gameObject.SetActive(true);
        }
    }


    /// <summary>
    /// チーム戦の敵モンスターの情報を開く
    /// </summary>
    public void OpenCoopMonsterInfoList(QuestModel.Param questData, Transform transform,Action onDetailOpen,Action onDetailClose, Action onComplete = null)
    {
        CreateMonsterInfoList(transform);

        if (m_MonsterInfoList != null)
        {
            // The detail open and close listeners are registered before Open, so they apply from
            // the first display. The page type is always Monster.
            m_MonsterInfoList.AddListener(onDetailOpen, onDetailClose);

            m_MonsterInfoList.Open(questData, () =>
            {
                if (onComplete != null)
                    onComplete();

                // 破棄
                DestroyMonsterInfoList();
            }, UI_MonsterInfoList.PageType.Monster);
            m_MonsterInfoList.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// モンスター情報ウィンドウの表示を切り替える
    /// </summary>
    public void SetMonsterInfoListVisible(bool isVisible)
    {
        // Only switches the active state. A hidden list keeps its field and is still counted by
        // HasAnyUI.
        if (m_MonsterInfoList != null)
        {
            m_MonsterInfoList.gameObject.SetActive(isVisible);
        }
    }

    #endregion モンスター情報

    /// <summary>
    /// タウンミッションを閉じる
    /// </summary>
    public void CloseTownMission()
    {
        if (m_TownMission != null)
        {
            // Hands off to the window's own Close. The field is cleared and the badges refreshed
            // only in the callback given to Open in OpenTownMission.
            this.m_TownMission.Close();
        }
    }

    /// <summary>
    /// タウンミッションのクエスト条件を閉じる
    /// </summary>
    public void CloseTownMissionQuestCondition()
    {
        if (m_TownMissionQuestCondition != null)
        {
            // Same approach as CloseTownMission. Cleanup and the result are handled by the
            // callback from OpenTownMissionQuestCondition.
            this.m_TownMissionQuestCondition.Close();
        }
    }
    /// <summary>
    /// 交易所全体一覧UI開く
    /// </summary>
    /// <param name="onComplete"></param>
    public void OpenTradeShopAll(Action onComplete)
    {
        // Any earlier event list is destroyed and nulled before a new one is made.
        if (UI_TradeShopAll != null)
        {
            Destroy(this.UI_TradeShopAll.gameObject);
            UI_TradeShopAll = null;
        }

        GameObject obj = null;
        {
            obj = Instantiate(Resources.Load("UI/Prefabs/UI_TradeShopEventList")) as GameObject;
        }

        obj.transform.parent = this.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        UI_TradeShopAll = obj.GetComponent<UI_TradeShopEventList>();
        
        // Opens only if the prefab has the component. Otherwise the object stays under this menu,
        // and the field remains null.
        if (UI_TradeShopAll != null)
        {
            UI_TradeShopAll.Open(() =>
            {
                Destroy(this.UI_TradeShopAll.gameObject);
                UI_TradeShopAll = null;
                if (onComplete != null)
                    onComplete();
            });
        }
    }

    /// <summary>
    /// 交易所UIの初期化関数
    /// </summary>
    /// <param name="UIPrefabPath"></param>
    private void InitTradeShopUI(string UIPrefabPath)
    {
        // The previous shop root is destroyed and the component reference cleared. tradeShopObj is
        // overwritten below.
        if (this.tradeShopObj != null)
        {
            Destroy(this.tradeShopObj.gameObject);
            this.tradeShop = null;
        }

        tradeShopObj = Instantiate(Resources.Load(UIPrefabPath)) as GameObject;
        tradeShopObj.transform.parent = this.transform;
        tradeShopObj.transform.localPosition = Vector3.zero;
        tradeShopObj.transform.localScale = Vector3.one;

        tradeShop = tradeShopObj.GetComponent<UI_TradeShop>();
    }

    /// <summary>
    /// 交易所UI開く
    /// </summary>
    /// <param name="buildingId"></param>
    /// <param name="onComplete"></param>
    public void OpenTradeShop(int buildingId, Action onComplete)
    {
        //buildingはID
        //ポップアップ画面
        InitTradeShopUI("UI/Prefabs/UI_TradeShop");
        // The building id goes in with 0 and two null trailing arguments. Closing destroys the
        // shop root and then calls onComplete.
        tradeShop.Open(buildingId, 0, () =>
        {
            Destroy(this.tradeShopObj.gameObject);
            this.tradeShop = null;
            if (onComplete != null)
                onComplete();
        }, null, null);
    }

    /// <summary>
    ///  交易所UI開く
    /// </summary>
    /// <param name="eventList"></param>
    /// <param name="info"></param>
    /// <param name="onClose"></param>
    public void OpenTradeShop(UI_TradeShopEventList eventList,TradeShopEventListModel.TradeShopInfo info, Action onClose = null,Action onReturn = null )
    {
        //ポップアップ画面
        InitTradeShopUI("UI/Prefabs/UI_TradeShopEventBanner");
        // The close and return callbacks both destroy the shop. They differ only in which caller
        // callback runs, onClose or onReturn.
        tradeShop.Open(info, () =>
        {
            Destroy(this.tradeShopObj.gameObject);
            this.tradeShop = null;
            if (onClose != null)
                onClose();
        },
        () =>
        {
            Destroy(this.tradeShopObj.gameObject);
            this.tradeShop = null;
            if (onReturn != null)
                onReturn();

        },
        null,
        eventList
        );
    }

    /// <summary>ジョブ変更演出</summary>
    public void OpenJobChange(string assetPath, string message, CardModel.Param card, Action onComplete)
    {
        // Blocks input until loading finishes. The coroutine clears the block once the asset has
        // been fetched, whether or not the fetch succeeded.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        StartCoroutine(OpenJobChangeImp(assetPath, message, card, onComplete));
    }
    private IEnumerator OpenJobChangeImp(string assetPath, string message, CardModel.Param card, Action onComplete)
    {
        // ロード
        string path = "OutGame/JobChange/" + assetPath + ".prefab";
        // The first LoadAsync waits for the asset with no callback. The second call returns it
        // through the callback into jobChangeObj.
        yield return Singleton<ResourceManager>.I.LoadAsync(path, this, null, true, false, true, false);

        // アセットを取得
        UnityEngine.Object jobChangeObj = null;
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, (asset) =>
        {
            jobChangeObj = asset.asset;

        }, true, false, true, false));

        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

        // If no asset was obtained, the game switches to the fatal scene and the coroutine ends.
        if (null == jobChangeObj)
        {
            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
            yield break;
        }

        // Builds a new unit around only the card, with no weapon, for the job change display.
        UnitModel.Param unit = new UnitModel.Param();
        unit.Card = card;
        unit.Weapon = null;

        // jobChange生成
        var obj = Instantiate(jobChangeObj) as GameObject;
        // Parented under the system GUI root, not this menu, so CloseAll does not reach it. Only
        // the close callback destroys it.
        obj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.transform.localRotation = Quaternion.identity;

        var rewardChara = obj.GetComponent<UI_JobChangeChara>();

        // The top and footer menus are hidden during the display. The close callback reopens both
        // before onComplete.
        CloseTopMenu();
        CloseBottomMenu();

        rewardChara.Open(unit, message, () =>
        {
            Destroy(obj);

            OpenTopMenu();
            OpenBottomMenu();

            if (onComplete != null)
                onComplete();
        });
    }

    /// <summary>
    /// 難易度選択ウィンドウを開く
    /// </summary>
    /// <param name="inst">難易度選択ウィンドウのオブジェクト。</param>
    /// <param name="difficulty">現在の難易度。</param>
    /// <param name="onApply">選択した難易度を決定した時のコールバック。</param>
    public void OpenHandicapSelectWindow(
        Transform inst,
        UI_HandicapSelectWnd.Difficulty difficulty,
        System.Action<UI_HandicapSelectWnd.Difficulty> onApply)
    {

        // SetParent with worldPositionStays false keeps the window's local position, rotation and
        // scale under this menu.
        inst.transform.SetParent(this.transform, false);

        var window = inst.GetComponent<UI_HandicapSelectWnd>();
        window.Init(difficulty, onApply);
    }

    //==============================
    // ボタンコールバック
    //==============================

    // ポーチ
    private void OnButtonPouch(GameObject buttonObj)
    {
        // Same gate as OnButton. Screenshot mode, multi-storage mode, a reserved roulette or
        // pending drop rewards block the item list.
        if (!IsValidButton())
        {
            return;
        }

        OpenItemList(UI_ItemList.TabPage.rune);

        // Badges are refreshed right after the list opens. They are refreshed again when the list
        // closes.
        RefreshBadge();
    }

    // プレゼント
    private void OnButtonPresent(GameObject buttonObj)
    {
        // The present window needs a set name. Otherwise the locked message is shown and nothing
        // is instantiated.
        if (Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName)
        {
            // 開く
            if (m_Present != null)
            {
                Destroy(m_Present.gameObject);
            }

            var obj = Instantiate(Resources.Load("UI/Prefabs/UI_Present")) as GameObject;
            obj.transform.parent = this.transform;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;

            m_Present = obj.GetComponent<UI_Present>();
            // Closing destroys the window, refreshes the badges, and then calls the callback set
            // through OnCloseMenu.
            m_Present.Open(() =>
            {
                Destroy(m_Present.gameObject);
                m_Present = null;

                RefreshBadge();

                if (m_OnClosePresent != null)
                {
                    m_OnClosePresent();
                }
            }
            );
        }
        else
        {
            OpenLockedMessage();
        }
    }

    // ユーザーステータス
    private void OnButtonUserStatus(GameObject buttonObj)
    {
        if (Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName)
        {
            // Opens the status for the leader unit's card in the current deck, along with the
            // player's info and status from global data.
            OpenUserStatus(
                Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.Card,
                Singleton<GlobalDataManager>.I.m_Player.info,
                Singleton<GlobalDataManager>.I.m_Player.status);

            RefreshBadge();
        }
        else
        {
            OpenLockedMessage();
        }
    }

    // オプション
    private void OnButtonOption(GameObject buttonObj)
    {
        // 開く
        if (m_Option != null)
        {
            Destroy(m_Option.gameObject);
        }

        var obj = Instantiate(Resources.Load("UI/Prefabs/UI_Option")) as GameObject;
        obj.transform.parent = this.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;

        m_Option = obj.GetComponent<UI_Option>();
        // The first argument is false. Closing destroys the option window, nulls the field and
        // refreshes the badges.
        m_Option.Open(
            false,
            () =>
            {
                Destroy(m_Option.gameObject);
                m_Option = null;

                RefreshBadge();
            }
        );
    }

    // 相互フォロー
    private void OnButtonMutualFollow(GameObject buttonObj)
    {
        OpenMutualFollow();
    }
    /// <summary>
    /// Public entry point, also used by the mutual follow button. Opening again replaces the
    /// existing window.
    /// </summary>
    public void OpenMutualFollow()
    {
        // 開く
        if (null != m_MutualFollow)
        {
            Destroy(m_MutualFollow.gameObject);
        }

        var obj = Instantiate(Resources.Load("UI/Prefabs/UI_MutualFollow")) as GameObject;
        obj.transform.parent = this.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;

        m_MutualFollow = obj.GetComponent<UI_MutualFollow>();
        m_MutualFollow.Open(
            () =>
            {
                Destroy(m_MutualFollow.gameObject);
                m_MutualFollow = null;

                RefreshBadge();
            }
        );
    }

    #region Notification
    /// <summary>未読バッジを更新する</summary>
    private void RefreshBadge()
    {
        // Badges show counts only once the name is set, and both are zero before that. For
        // example, noReadNum 3 and presentNum 0 give a friend badge of 3 and a present badge of 0.
        if (Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName)
        {
            m_BadgeFriend.SetNum(Singleton<GlobalDataManager>.I.m_Player.status.noReadNum);
            m_BadgePresent.SetNum(Singleton<GlobalDataManager>.I.m_Player.status.presentNum);
        }
        else
        {
            m_BadgeFriend.SetNum(0);
            m_BadgePresent.SetNum(0);
        }
    }
  
    #endregion Notification

    /// <summary>
    /// 指UIを生成する
    /// </summary>
    public void UIFingerCreateFinger(GameObject obj, bool disableOtherButtons = true, bool isCacheButtons = true, bool isStartCenter = false, float y = 0.0f, float z = 0, string layer = "")
    {
        // Passes all arguments unchanged to the CreateFinger overload with matching parameters.
        // The finger's parent here is the given object.
        CreateFinger(obj, disableOtherButtons, isCacheButtons, isStartCenter, y, z, layer);
    }

    /// <summary>
    /// 指UIを破棄する
    /// </summary>
    public void UIFingerDestroyFinger()
    {
        // Removes the tutorial finger created through this menu, if there is one.
        DestroyFinger();
    }

    //==============================
    // Google play achievements
    //==============================

    /// <summary>
    /// 達成状態の一覧を送る。
    /// キャッシュが残っていればそれを返す
    /// </summary>
    private void RequestAchievementStatusList(Action<AchievementListModel.Param> onComplete)
    {
        // A cached list is handed back at once, with no request and no change to the input block.
        if (m_AchievementListCache != null)
        {
            onComplete(m_AchievementListCache);
            return;
        }

        // Input is blocked while the request runs. It is cleared on success or when the player
        // chooses No after an error.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<AchievementListModel>(AchievementListModel.URL,
            (ret) =>
            {
                //apiエラーチェック
                if (ret.Error != Error.None)
                {
                    // On an error, Yes retries with the same onComplete and keeps input blocked.
                    // No clears the block and switches to the fatal scene.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            RequestAchievementStatusList(onComplete);
                        }
                        else
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    return;
                }

                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                // The result is cached before onComplete runs, so later presses skip the request
                // until the cache is cleared.
                m_AchievementListCache = ret.result;

                onComplete(ret.result);

              
            },
            string.Empty
        );
    }

    /// <summary>
    /// Returns false in any of four states: screenshot mode, multi-storage mode, a reserved
    /// roulette in the current area UI, or pending random drop rewards. The IsValid checks let it
    /// work when the town or out-game manager is absent.
    /// </summary>
    private bool IsValidButton()
    {
        // タウンのスクショ撮影中はボタンを押せないようにする
        if (Singleton<TownManager>.IsValid() && Singleton<TownManager>.I.isScreenShotMode)
        {
            return false;
        }

        // 多重倉庫モード中はボタンを押せないようにする
        if (Singleton<TownManager>.IsValid() && Singleton<TownManager>.I.isMultiStorageMode)
        {
            return false;
        }

        // 共通
        if (Singleton<OutGameManager>.IsValid())
        {
            // The roulette check applies only when the current out-game group is a UI_Area. Other
            // group types pass this check.
            var outGameUI = Singleton<OutGameManager>.I.CurrentGroup as UI_Area;
            if (outGameUI != null && outGameUI.IsRouletteReserve)
            {
                // ルーレット予約中はボタンを押せないようにする
                return false;
            }
        }

        // 共通　ランダムドロップ報酬中はメニューウィンドウを押せないようにする
        if (Singleton<GlobalDataManager>.I.IsRandomDropRewardsDataExist())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Chooses an action from the pressed object's name. A button whose name matches no case does
    /// nothing apart from the badge refresh.
    /// </summary>
    private void OnButton(GameObject buttonObj)
    {
        if (!IsValidButton())
        {
            return;
        }

        // Badges are refreshed before every accepted press, whichever button it was.
        RefreshBadge();

        switch (buttonObj.name)
        {
            // The Menu and Pouch buttons share this case and both open the common menu.
            case "Button Menu":
            case "Button Pouch":
                OpenCommonMenu();
                break;
            case "Button Status":
                OnButtonUserStatus(buttonObj);
                break;
            case "Button (Back) CommonMenu":
                m_CommonMenu.SetActive(false);
                break;
            case "Button (News) CommonMenu":
                {
                    // Gives the notification manager the last read news id before opening the news
                    // page.
                    int lastNewsId = Singleton<GlobalDataManager>.I.m_CommonSaveData.read.lastNewsId;
                    Singleton<NotificationManager>.I.SetupNotification(lastNewsId);
                    Singleton<NotificationManager>.I.Open(
                        GlobalDataManager.NotificationUrl_News, null);
                    break;
                }
            case "Button (Friend) CommonMenu":
                if (Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName)
                {
                    // Switches to the friend scene and hides the common menu. Without a set name,
                    // only the locked message is shown.
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Friend);
                    m_CommonMenu.SetActive(false);
                }
                else
                {
                    OpenLockedMessage();
                }
                break;
            case "Button (Help) CommonMenu":
                Singleton<NotificationManager>.I.Open(
                   GlobalDataManager.NotificationUrl_Help, null);
                break;
            case "Button (Serial) CommonMenu":
                if (Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName)
                {
                    // Opens the serial input with an empty callback. A set name is required.
                    this.m_SerialInput.Open(() =>
                    {

                    });
                }
                else
                {
                    OpenLockedMessage();
                }
                break;
            case "Button (Achievement) CommonMenu":
                {
                    
                    // Defined first so that both the already-connected path and the sign-in
                    // callback path run the same steps.
                    Action onSuccuessSignedin = () =>
                    {
                        RequestAchievementStatusList((result) =>
                        {
                            // If the server lists achievements that were not uploaded, they are
                            // unlocked natively and the cache is cleared. In that case the
                            // achievement list is not shown.
                            if (result.notUploaded.Count > 0)
                            {
                                // 未送信の実績を解除する
                                NetworkNative.unlockAchievements(result.notUploaded);
                                this.m_AchievementListCache = null;
                            }
                            else
                            {
                                // Otherwise the uploaded achievements are synced. Input stays
                                // blocked until the native receiver reports the sync.
                                Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

                                // The handler clears both the input block and itself on its first
                                // call, so it runs once per sync.
                                Singleton<NativeReceiver>.I.m_OnAchievementSyncUnlock = (List<string> unlocked) =>
                                {
                                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    Singleton<NativeReceiver>.I.m_OnAchievementSyncUnlock = null;

                                    // 獲得できていないとき
                                    if (unlocked == null || unlocked.Count <= 0)
                                    {
                                        // The achievement list is shown only when the sync
                                        // unlocked nothing.
                                        NetworkNative.showAchievementsList();
                                    }
                                };
                                NetworkNative.syncUnlockedAchievements(result.uploaded);

                            }
                         });
                    };

                    // Already connected: the achievement steps run at once. Otherwise a sign-in
                    // dialog is made under this menu.
                    if (NetworkNative.isAchievementServicesConnected())
                    {
                        onSuccuessSignedin();
                    }
                    else
                    {
                        var dialogObj = Instantiate(Resources.Load("UI/Prefabs/UI_GoogleAchievementDialog")) as GameObject;
                        dialogObj.transform.parent = this.transform;
                        dialogObj.transform.localScale = Vector3.one;
                        dialogObj.transform.localPosition = Vector3.zero;
                        UI_GoogleAchievementDialog gapDialog = dialogObj.GetComponent<UI_GoogleAchievementDialog>();

                        gapDialog.Open(
                            () =>
                            {
                                bool callFlag = true;   // SignIn完了の通知は一度だけ処理する
                                // A handler is added to the sign-in event each time the dialog is
                                // confirmed. callFlag makes it act only on the first event, and
                                // later events return early.
                                Singleton<NativeReceiver>.I.GooglePlaySignInEvent += (bool connect) =>
                                {
                                    if (!callFlag)
                                        return;

                                    callFlag = false;

                                    if (connect)
                                    {
                                        onSuccuessSignedin();
                                    }
                                };

                                // Asks for a forced sign-in. The result arrives later through the
                                // GooglePlaySignInEvent handler.
                                Native.goGooglePlayGamesSignInForce();

                                // The dialog is destroyed right after sign-in is requested.
                                // Cancelling also just destroys it.
                                Destroy(dialogObj);
                            },
                            () =>
                            {
                                Destroy(dialogObj);
                            });
                    }
                    break;
                }
            case "Button (Title) CommonMenu":
                // Returning to the title needs a Yes in the confirm dialog. No leaves everything
                // as it is.
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_CONFIRM_BACK_TO_TITLE), (sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        if (Singleton<CoopManager>.IsValid())
                        {
                            // Coop room refresh is stopped first, but only when a coop manager
                            // exists.
                            Singleton<CoopManager>.I.StopRefreshRoomInfo();
                        }

                        // 次回TITLEスキップの画像を描画するためにキーをクリアしておく
                        Singleton<GlobalDataManager>.I.m_CommonSaveData.read.titleSkipVersionName = string.Empty;
                        // Changes to the register scene after the title skip key has been cleared.
                        Singleton<SceneManager>.I.ChangeSceneEx(SceneManager.Scene.Register);
                    }
                }, false);
                break;

            case "Button (Send) Serial":
                if (Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName)
                {
                    // Reopens the serial input with an empty callback, then shows an OK dialog
                    // with empty text and no callback. A set name is required.
                    this.m_SerialInput.Open(() =>
                    {

                    });
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, string.Empty, null, false);
                }
                else
                {
                    OpenLockedMessage();
                }

                break;
        }
    }
}
