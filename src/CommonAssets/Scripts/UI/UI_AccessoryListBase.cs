/*
 * Builds the paged accessory list screen: it filters and sorts the player's accessories, lays out
 * one page of list items at a time, and moves between pages by swipe, arrow buttons or a page-jump
 * dialog. Derived screens call Setup with the accessory list, which rebuilds the equipped-unit
 * lookup, creates the sort and page-jump dialogs once, and calls SetupAccessoryList to rebuild the
 * current page. Sort, order and filter settings are read and written through the abstract
 * getSortInfo, so each derived screen keeps its own settings. A storage number switches the stock
 * lists, the capacity and the favourite dirty flag between the armory and the storage. Favourite
 * changes are made locally first and sent to the server only when menuButtonAccessoryUpdate finds
 * the flag for the current storage set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class UI_AccessoryListBase : MonoBehaviour
{
    /// <summary>
    /// Shows up to three passive skills of one accessory, each as a name label with an icon sprite;
    /// Awake builds it around the same label and sprite arrays the screen holds.
    /// </summary>
    [System.Serializable]
    public class AccessorySkillDrawer
    {
        public UILabel[] passiveSkillLabels;
        public UISprite[] passiveSkillSprites;

        /// <summary>
        /// Indexed by the skill's advancedJobLevel when its main group is a demerit group; both
        /// entries hold the same colour, so index 0 and 1 look alike.
        /// </summary>
        private static readonly Color[] dispAutoSkillDemeritGroupColors = new Color[]
        {
            new Color(231f / 255f, 34f / 255f, 1),
            new Color(231f / 255f, 34f / 255f, 1),
        };

        /// <summary>
        /// Fills the three skill slots from the accessory's numbered skill fields, or hides them
        /// all when there is no accessory.
        /// </summary>
        public void SetAccessory(AccessoryModel.Param acs)
        {
            if (acs == null)
            {
                // The loop is fixed at three, so both arrays must hold at least three entries.
                for (int i = 0; i < 3; i++)
                {
                    passiveSkillLabels[i].gameObject.SetActive(false);
                    passiveSkillSprites[i].gameObject.SetActive(false);
                }
                return;
            }

            // Each slot reads its own set of numbered fields, so slot 0 uses sType1, sName1,
            // sDType1, sMainGroup1 and sAdvancedJobLevel1.
            UpdatePassiveSkillInfoAt(0, (WeaponModel.SkillType)acs.sType1, acs.sName1, acs.sDType1, acs.sMainGroup1, acs.sAdvancedJobLevel1);
            UpdatePassiveSkillInfoAt(1, (WeaponModel.SkillType)acs.sType2, acs.sName2, acs.sDType2, acs.sMainGroup2, acs.sAdvancedJobLevel2);
            UpdatePassiveSkillInfoAt(2, (WeaponModel.SkillType)acs.sType3, acs.sName3, acs.sDType3, acs.sMainGroup3, acs.sAdvancedJobLevel3);
        }

        /// <summary>
        /// _ph_ ph画面で後付で装備変更される場合もあるのでラベルの色変更だけ、ちょっとロジック違いの関数を追加
        /// </summary>
        public void ForceSetLabelColor(Color color)
        {
            // Sets the colour on every label, hidden ones included; a later SetAccessory call sets
            // the colour of each slot it shows again.
            for (int i = 0; i < passiveSkillLabels.Length; i++)
            {
                passiveSkillLabels[i].color = color;
            }
        }

        /// <summary>
        /// Shows or hides a single slot; both the label and the icon of that slot follow the same
        /// decision.
        /// </summary>
        void UpdatePassiveSkillInfoAt(int index, WeaponModel.SkillType skillType, string skillName, int displayType, int skillMainGroup, int advancedJobLevel)
        {
            // A slot is shown only for a passive skill whose main group is valid; any other skill
            // type, or an invalid group, hides both parts and leaves the old text in place.
            if ((skillType != WeaponModel.SkillType.PassiveSkill) || !PassiveSkillModel.PassiveSkillGroup.IsValid(skillMainGroup))
            {
                passiveSkillLabels[index].gameObject.SetActive(false);
                passiveSkillSprites[index].gameObject.SetActive(false);
                return;
            }

            passiveSkillLabels[index].gameObject.SetActive(true);
            passiveSkillLabels[index].text = skillName;

            // アイコンとラベルの色
            if (PassiveSkillModel.PassiveSkillGroup.IsDemerit(skillMainGroup))
            {
                // Demerit skills take their colour from the fixed table, not from displayType.
                passiveSkillLabels[index].color = dispAutoSkillDemeritGroupColors[advancedJobLevel];
            }
            else
            {
                // White is passed along with displayType to GetAutoSkillNameColor, which returns
                // the colour used for non-demerit skill names.
                Color labelColor = UnityEngine.Color.white;
                passiveSkillLabels[index].color = UI_WeaponSkillDetail.Skill.GetAutoSkillNameColor(displayType, labelColor);
            }

            passiveSkillSprites[index].gameObject.SetActive(true);
            // The icon sprite is chosen by the main group alone, so skills in one group share an
            // icon.
            passiveSkillSprites[index].SetSprite(PassiveSkillModel.PassiveSkillGroup.GetIconPath(skillMainGroup));
        }
    }

    /// <summary>
    /// Twelve items per page; SetupAccessoryList places them in columns of LIST_COLUMN_MAX (3)
    /// items, which gives four columns per page.
    /// </summary>
    protected const int LIST_VISIBLE_MAX = 12;                  // リスト最大値(一度に表示する要素数)
    /// <summary>
    /// UpdateArrowCursor shows the left arrow once the current page index is at least this value.
    /// </summary>
    const int ONE_LISTPAGE_NUM = 1;                              // 一度ページ送りした時の増減値
    /// <summary>
    /// Compared with the horizontal distance between press and release in Input.mousePosition
    /// units; a shorter drag does not change the page.
    /// </summary>
    private const float LIST_CHANGE_SWIPE_DISTANCE = 100.0f;    // リストページ変更に必要なスワイプ量
    public const int RARITY_SELL_WARN = 3;                      // アオ黄以上の装備を売却しようとすると警告が出る
    protected const int PASSIVE_SKILL_MAX = 3;
    protected const int LIST_ROW_MAX = 4;                       // リスト行最大値
    protected const int LIST_COLUMN_MAX = 3;                    // リスト列最大値
    /// <summary>
    /// Layout example: slot 7 of a page is column 7 / 3 = 2 and row 7 % 3 = 1, giving X = -256 +
    /// 173 * 2 = 90 and Y = -116 * (1 - 1) = 0.
    /// </summary>
    public const float LIST_START_X = 256f;                     //リスト開始位置X座標
    public const float LIST_START_Y = 116f;                     //リスト開始位置Y座標
    public const float LIST_SPACE_X = 173f;                     //ボタンのX方向空間
    public const float LIST_SPACE_Y = 116f;                     //ボタンのY方向空間
    /// <summary>
    /// Created in Awake around m_PassiveSkillLabels and m_PassiveSkillSprites, so its writes land
    /// on those same widgets.
    /// </summary>
    UI_AccessoryListBase.AccessorySkillDrawer m_skillDrawer;                // 装備のスキルまわりの表示

    protected UILabel m_AccessoryNameLabel;                        // 装備名表示ラベル
    protected UILabel[] m_PassiveSkillLabels = new UILabel[PASSIVE_SKILL_MAX];       //スキルラベル
    protected UISprite[] m_PassiveSkillSprites = new UISprite[PASSIVE_SKILL_MAX];       //スキルスプライト
    protected UIButton m_FavoriteButton;                            // お気に入りボタン
    protected UIButton m_UnFavoriteButton;                          // お気に入り解除ボタン
    protected UILabel m_AccessoryNumLabel;                         // カード枚数表示ラベル
    protected UILabel m_PageNumLabel;                              // ページ数ラベル
    protected UILabel m_AccessoryMaxLabel;                          // カード最大所持枚数表示ラベル
    UIButton m_OKButton;                              // OKボタン
    UISprite m_OKSprite;
    UISprite m_OKTextSprite;
    UIButton m_StorageOKButton;                            // 倉庫OKボタン
    UISprite m_StorageOKSprite;
    UISprite m_ToStorageTextSprite;
    UISprite m_FromStorageTextSprite;
    protected UIPanel m_AccessoryList;                             // 装備カードリスト
    protected UILabel m_NoItemLabel;
    protected UIScrollBar m_ScrollBar;                             // カードスクロールバー
    protected GameObject m_SelectCursor;                            // 選択中カーソル
    protected GameObject m_PageCursorRight;                         // ページカーソル(右)
    protected GameObject m_PageCursorLeft;                          // ページカーソル(左)
    /// <summary>
    /// Set on mouse down in Update and compared with the release position to get the swipe
    /// distance; it is reset to zero once a page move has started.
    /// </summary>
    UnityEngine.Vector3 m_InputDownPos = UnityEngine.Vector3.zero;  // Inputマウス座標
    protected UILabel m_LabelSort;
    protected string m_AccessoryPath;                          // にあるアクセサリー

    /// <summary>
    /// Holds the whole filtered and sorted list from sortExecute, not only the visible page; page
    /// numbers and the count label are derived from it.
    /// </summary>
    protected List<AccessoryModel.Param> m_AccessoryParamList = new List<AccessoryModel.Param>();             // 所持している装備リスト
    /// <summary>
    /// Holds only the items built for the current page; ClearList destroys them before each
    /// rebuild.
    /// </summary>
    protected List<UI_AccessoryListItem> m_AccessoryItemList = new List<UI_AccessoryListItem>();          // 装備アイテムリスト

    /// <summary>
    /// Panels eased together on open and close; the one whose target is named "Anchor List" also
    /// slides during page changes.
    /// </summary>
    [SerializeField]
    protected List<UI_WeaponEditList.GameObjectEase> m_EaseObjectList = new List<UI_WeaponEditList.GameObjectEase>();

    /// <summary>
    /// Units across all decks whose uaId is not "0"; GetEquipedUnit searches it to mark equipped
    /// accessories.
    /// </summary>
    protected List<UnitModel.Param> m_UnitList;                                   // プレイヤーが所持する編成ユニット
    /// <summary>
    /// The accessory the favourite buttons, SetFavorite and UnEquipAccessory act on.
    /// </summary>
    protected AccessoryModel.Param m_TempAccessory;                           // 一時的な装備情報

    //EDITした時に戻る場所を処理する為に保存
    protected UnitModel.Param m_Owner;

    // Setup時に指定されたリストアイテムのオーナー
    private UnitModel.Param m_ListOwner;

    public System.Action<List<AccessoryModel.Param>> m_OnClose;                   // 装備リストを閉じたときのコールバック
    public System.Action<AccessoryModel.Param> m_OnClickWeapon;                   // 装備をタップした時のコールバック
    public System.Action m_OnClickDescription;                    // 説明文ボタンがクリックされたとき
    public System.Action<List<AccessoryModel.Param>> m_OnUpdateAccessory;         // 表示上の装備カードを更新した時のコールバック
    public System.Action m_OnSwitchWeapon;                        // スワイプで切り替わったときのコールバック
    public System.Action m_OnSwitchStorage;                       // Top/LeftArrowClickで切り替わるときのコールバック

    /// <summary>
    /// Cleared again by Resume.
    /// </summary>
    protected bool m_IsClosing = false;                     // 閉じるエフェクト中かどうか

    // スクロールリストのデータを保持している
    protected List<AccessoryModel.Param> m_Accessories;
    /// <summary>
    /// Handed to SetupAccessorySortList from Setup.
    /// </summary>
    protected List<UnitModel.Param> m_Equipments;
    
    /// <summary>
    /// Zero-based index of the last page, not a page count: 25 items give 2, meaning three pages.
    /// </summary>
    protected int m_MaxListPageNum = 0;                  // リストの最大ページ番号
    protected int m_CurrentListPageNum = 0;              // リストの現在のページ数
    /// <summary>
    /// Number of list slots including the extra filter button slot, used only to compute
    /// m_MaxListPageNum.
    /// </summary>
    private int m_TotalAccessoryCount = 0;
    /// <summary>
    /// Kept disabled from Awake on; pages are changed by rebuilding the list, and the scroll view
    /// is only pressed and moved during a page switch.
    /// </summary>
    private UIScrollView m_ScrollView;

    // Inputクラスの更新では処理中に他のオブジェクトへ影響してしまうためUpdate関数でフラグをたてる
    GameObject m_StartDraggingObject;                    // ドラッグ判定のために使用
    /// <summary>
    /// Set by PrevPage and NextPage for the whole animation; swipes and arrow buttons are ignored
    /// while it is true.
    /// </summary>
    protected bool m_IsMovingPage = false;                  //ページ移行中

    /// <summary>
    /// Taken from m_EaseObjectList in Awake; SwitchListPageRoutine slides it out and back in around
    /// each rebuild, and it stays null if no target is named "Anchor List".
    /// </summary>
    protected UI_WeaponEditList.GameObjectEase m_EasePageObject;                // ページ移行時に使用する対象のEaseObject

    /// <summary>
    /// Its buttons are reset whenever the storage number changes or Setup runs.
    /// </summary>
    protected UI_Inn.StorageButtons m_StorageButtons = new UI_Inn.StorageButtons();
    /// <summary>
    /// 0 selects the armory lists and 1 the storage lists; IsStorage treats any nonzero value as
    /// storage.
    /// </summary>
    int m_StorageNo = 0; // 装備のstorageNo(０－１)
    public int StorageNo => m_StorageNo;
    /// <summary>
    /// The storage the selected accessories would move to: 1 from the armory, 0 from storage.
    /// </summary>
    public int TargetStorageNo => (m_StorageNo == 0) ? 1 : 0;
    /// <summary>
    /// Flips between 0 and 1 and refreshes the storage buttons; the list itself is not rebuilt
    /// here.
    /// </summary>
    public void SwitchStorage()
    {
        m_StorageNo = (m_StorageNo == 0 ? 1 : 0);
        m_StorageButtons.ResetStorageButton(IsStorage());
    }
    public bool IsStorage() => 0 != m_StorageNo;

    /// <summary>
    /// Kept per storage so that a favourite change in one storage is not lost or sent by mistake
    /// after switching to the other.
    /// </summary>
    bool m_HasUpdateFavoriteArmory = false;
    bool m_HasUpdateFavoriteStorage = false;
    /// <summary>
    /// Reads and writes whichever of the two flags matches the current storage number.
    /// </summary>
    protected bool m_HasUpdateFavorite
    {
        get { return (IsStorage() ? m_HasUpdateFavoriteStorage : m_HasUpdateFavoriteArmory); }
        set
        {
            if (IsStorage())
                m_HasUpdateFavoriteStorage = value;
            else
                m_HasUpdateFavoriteArmory = value;
        }
    }
    /// <summary>
    /// Capacity shown in the max label: the warehouse limit in storage, otherwise the player's
    /// maxWeapon.
    /// </summary>
    protected int MaxWeapon => (IsStorage() ? Singleton<GlobalDataManager>.I.m_Player.status.GetMaxWeaponWarehouse() : Singleton<GlobalDataManager>.I.m_Player.status.maxWeapon);
    /// <summary>
    /// Reading or assigning this goes to the player's storage list or stock list depending on the
    /// current storage number.
    /// </summary>
    public List<AccessoryModel.Param> StockAccessories
    {
        get { return (IsStorage() ? Singleton<GlobalDataManager>.I.m_Player.storageAccessories : Singleton<GlobalDataManager>.I.m_Player.stockAccessories); }
        set
        {
            if (IsStorage())
                Singleton<GlobalDataManager>.I.m_Player.storageAccessories = value;
            else
                Singleton<GlobalDataManager>.I.m_Player.stockAccessories = value;
        }
    }

    /// <summary>
    /// Each derived screen returns its own saved sort record; all sort, order and filter properties
    /// below read and write through it.
    /// </summary>
    protected abstract GlobalDataManager.CommonSaveData.AccessorySort getSortInfo();
    protected ConfigModel.Param.SortTypeAccessory m_sortTypeAccessory
    {
        get { return getSortInfo().accessoryEditType; }
        set { getSortInfo().accessoryEditType = value; }
    }
    protected ConfigModel.Param.SortOrderAccessory m_sortOrderAccessory
    {
        get { return getSortInfo().accessoryEditOrder; }
        set { getSortInfo().accessoryEditOrder = value; }
    }
    protected List<ConfigModel.Param.FilterTypeAccessory> m_filterTypesAccessory
    {
        get { return getSortInfo().accessoryEditFilterTypes; }
        set { getSortInfo().accessoryEditFilterTypes = value; }
    }
    /// <summary>
    /// The selected passive skill sub group ids; an empty list makes FilterAccessory hide every
    /// accessory.
    /// </summary>
    protected List<int> m_SelectedPassiveSkillFilterIds
    {
        get
        {
            // A saved list whose first entry is int.MinValue is replaced by all sub group ids and
            // written back into the sort record, so every skill counts as selected.
            var sort = getSortInfo();
            // @update 901 当初指定した値が以前保存していたsort情報の中にないケースになったので対応。
            if (sort.accessoryPassiveSkillFilterIds.Count > 0 && sort.accessoryPassiveSkillFilterIds[0] == int.MinValue)
                sort.accessoryPassiveSkillFilterIds = Singleton<GlobalDataManager>.I.m_PassiveSkillGroupMaster.GetAllSubGroupIds();

            return sort.accessoryPassiveSkillFilterIds;
        }
        set { getSortInfo().accessoryPassiveSkillFilterIds = value; }
    }
    protected bool m_showWearableOnly
    {
        get { return getSortInfo().showWearableOnly; }
        set { getSortInfo().showWearableOnly = value; }
    }
    /// <summary>
    /// Off by default; a derived screen that overrides it to true enables the wearable-only option
    /// in the sort screen and lets that option colour the sort button.
    /// </summary>
    protected virtual bool UseWaerableFilterOption { get { return false; } }

    // ソート画面
    protected UI_AccessorySortList m_AccessorySortList;
    /// <summary>
    /// Assigned in SetupAccessorySortList and passed to the sort screen on every
    /// OnOpenSortListEvent.
    /// </summary>
    protected System.Action<ParamOnSortListCloseAccessory> m_OnSortListCloseAccessory;
    // ページジャンプ画面
    protected UI_PresentPageJump m_PageJumpDialog;
    /// <summary>
    /// Created on the first page that needs it and kept afterwards; it is moved, shown or hidden on
    /// each SetupAccessoryList.
    /// </summary>
    protected GameObject m_FilterActiveButtonObject;

    [HideInInspector]
    public UnityEngine.Color m_cYellow = new Color(1f, 1f, 0f, 1f);

    /// <summary>
    /// Settings chosen in the sort screen; the close callback compares every field with the current
    /// settings to decide whether to reset to the first page.
    /// </summary>
    public class ParamOnSortListCloseAccessory
    {
        public ConfigModel.Param.SortTypeAccessory type;
        public ConfigModel.Param.SortOrderAccessory order;
        public List<ConfigModel.Param.FilterTypeAccessory> filters;
        public List<int> skillFilters;
        public bool showWearableOnly;
    }

    #region Interface

    /// <summary>
    /// Finds every widget by fixed child paths, so renaming objects in the prefab breaks these
    /// lookups; at the end it builds m_skillDrawer around the skill arrays filled here.
    /// </summary>
    public virtual void Awake()
    {
        //装備名表示
        Transform parent = gameObject.transform;
        m_AccessoryNameLabel = parent.FindChild("Anchor AccessoryName/Sprite Name BG/Label Name").GetComponent<UILabel>();

        for (int i = 0; i < PASSIVE_SKILL_MAX; i++)
        {
            // Slots are named 1 to 3 in the hierarchy while the array index runs from 0 to 2.
            m_PassiveSkillLabels[i] = parent.FindChild("Anchor AccessoryName/AccessorySkillDetail/AutoSkillLabelRoot/AutoSkill " + (i + 1) + "/Label Auto Skill Name").GetComponent<UILabel>();
            m_PassiveSkillLabels[i].text = string.Empty;
            // The icon is looked up as a sibling under the label's parent slot and starts hidden
            // until a skill is shown.
            m_PassiveSkillSprites[i] = m_PassiveSkillLabels[i].transform.parent.FindChild("Sprite Auto Skill Icon").GetComponent<UISprite>();
            m_PassiveSkillSprites[i].gameObject.SetActive(false);
        }

        //お気に入りボタン
        m_FavoriteButton = parent.FindChild("Anchor AccessoryName/Button Favorite").GetComponent<UIButton>();
        //お気に入り解除ボタン
        m_UnFavoriteButton = parent.FindChild("Anchor AccessoryName/Button UnFavorite").GetComponent<UIButton>();
        //装備スロット数－所持数表示
        m_AccessoryNumLabel = parent.FindChild("Anchor Bottom/Sprite Footer BG 1/Sprite Frame Count/Label Count").GetComponent<UILabel>();
        // ページ数描画ラベル
        var labelPageNum = parent.FindChild("Anchor Bottom/Sprite Footer BG 1/Button PageNum/Label PageNum");
        // Two layouts are supported: a page-number button, which OnButton opens as the page-jump
        // dialog, or a plain frame label.
        if (null != labelPageNum)
        {
            m_PageNumLabel = labelPageNum.GetComponent<UILabel>();
        }
        else
        {
            m_PageNumLabel = parent.FindChild("Anchor Bottom/Sprite Footer BG 1/Sprite Frame PageNum/Label PageNum").GetComponent<UILabel>();
        }
        //装備スロット数最大値表示
        m_AccessoryMaxLabel = parent.FindChild("Anchor Bottom/Sprite Footer BG 1/Sprite (bg_portalroom_ring)/Label Max").GetComponent<UILabel>();

        //OKボタン
        m_OKButton = parent.FindChild("Anchor Bottom/Sprite Footer BG 1/Button Decide").GetComponent<UIButton>();
        m_OKSprite = parent.FindChild("Anchor Bottom/Sprite Footer BG 1/Button Decide").GetComponent<UISprite>();
        m_OKTextSprite = parent.FindChild("Anchor Bottom/Sprite Footer BG 1/Button Decide/Sprite (bg_basecolor01)").GetComponent<UISprite>();
        // The storage decide button is optional; when it is absent the storage fields stay null
        // and ChangeOKButtonToStorage and SetStorageButtonOKEnable do nothing.
        var storageOKButton = parent.FindChild("Anchor Bottom/Sprite Footer BG 1/Button Storage Decide");
        if (null != storageOKButton)
        {
            m_StorageOKButton = storageOKButton.GetComponent<UIButton>();
            m_StorageOKSprite = storageOKButton.GetComponent<UISprite>();
            storageOKButton = parent.FindChild("Anchor Bottom/Sprite Footer BG 1/Button Storage Decide/Sprite (Text_To_Storage)");
            m_ToStorageTextSprite = storageOKButton.GetComponent<UISprite>();
            storageOKButton = parent.FindChild("Anchor Bottom/Sprite Footer BG 1/Button Storage Decide/Sprite (Text_From_Storage)");
            m_FromStorageTextSprite = storageOKButton.GetComponent<UISprite>();
        }
        //スキルリストパネル
        m_AccessoryList = parent.FindChild("Anchor List/Sprite List BG/Panel AccessoryListItem").GetComponent<UIPanel>();
        //スクロールバー
        m_ScrollBar = parent.FindChild("Anchor Bottom/Sprite Footer BG 0/Scroll Bar").GetComponent<UIScrollBar>();
        //無しの場合表示文字
        m_NoItemLabel = parent.FindChild("Anchor List/Sprite List BG/Label No Item").GetComponent<UILabel>();
        //選択カード用カーソル
        Transform cursorTransform = parent.FindChild("Anchor List/Sprite List BG/Panel AccessoryListItem/Sprite Cursor");
        // The selection cursor is optional, so every later use checks it for null.
        m_SelectCursor = cursorTransform == null ? null : cursorTransform.gameObject;
        //ページ切り替えカーソル
        m_PageCursorRight = parent.FindChild("Anchor List/Sprite List BG/Panel/cursor_right").gameObject;
        m_PageCursorLeft = parent.FindChild("Anchor List/Sprite List BG/Panel/cursor_left").gameObject;
        // ソート表示変更ボタンのラベル
        m_LabelSort = parent.FindChild("Anchor Bottom/Button Rotation/Label Sort").GetComponent<UILabel>();

        //スクロールビューを切っておく
        m_ScrollView = m_AccessoryList.gameObject.GetComponent<UIScrollView>();
        // Disabled so that drags do not scroll the panel; Update turns horizontal drags into page
        // changes instead.
        m_ScrollView.enabled = false;


        //ページスライド移行する対象を見つける
        for (int i = 0; i < m_EaseObjectList.Count; ++i)
        {
            // Only the first match is kept.
            if (m_EaseObjectList[i].target.name == "Anchor List")
            {
                m_EasePageObject = m_EaseObjectList[i];
                break;
            }
        }

        var Anchor_UpperLeft = parent.FindChild("Anchor AccessoryName/Sprite Storage BG");
        // The storage buttons are initialised only when this optional background exists.
        if (null != Anchor_UpperLeft)
        {
            m_StorageButtons.InitStorageButton(Anchor_UpperLeft);
        }

        // スキル描画初期化
        m_skillDrawer = new AccessorySkillDrawer
        {
            passiveSkillLabels = m_PassiveSkillLabels,
            passiveSkillSprites = m_PassiveSkillSprites
        };
    }
    /// <summary>
    /// Swaps the normal OK button for the storage one, but only when both exist in this prefab.
    /// </summary>
    public void ChangeOKButtonToStorage()
    {
        if (null != m_OKButton && null != m_StorageOKButton)
        {
            m_OKButton.gameObject.SetActive(false);
            m_StorageOKButton.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Hook called after the list is rebuilt by a page change or by closing the sort screen; the
    /// base does nothing.
    /// </summary>
    protected virtual void UpdateSelectIcons()
    {
    }
    /// <summary>
    /// Hook called at the end of every SetupAccessoryList; the base does nothing.
    /// </summary>
    protected virtual void OnSetupAccessoryList()
    {
    }

    /// <summary>
    /// Releases resources registered under this object, but only while the ResourceManager
    /// singleton is still valid.
    /// </summary>
    public virtual void OnDestroy()
    {
        if (Singleton<ResourceManager>.IsValid())
        {
            Singleton<ResourceManager>.I.Unload(this);
        }
    }

    /// <summary>
    /// ソート/絞り込み画面を閉じる
    /// </summary>
    public void CloseSortListForce()
    {
        if (m_AccessorySortList != null)
        {
            m_AccessorySortList.Close();
        }
    }

    /// <summary>
    /// ページジャンプダイアログを閉じる
    /// </summary>
    public void ClosePageJumpDialogForce()
    {
        if (m_PageJumpDialog != null)
        {
            m_PageJumpDialog.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Press and release are handled in separate frames: the press records the position and the UI
    /// object hit, and the release decides whether that was a page swipe.
    /// </summary>
    void Update()
    {
        //ドラッグ関係の処理
        if (Input.GetMouseButtonDown(0))
        {
            //マウスダウン時は挙動確認のため現在座標の保存とヒットオブジェクトの取得をしておく
            m_InputDownPos = Input.mousePosition;

            // Ray で hit test を行ったオブジェクトを調査
            var ray = Singleton<UIManager>.I.UICamera.camera.ScreenPointToRay(m_InputDownPos);
            // ＵＩレイヤーでのみ判定
            var layermask = Singleton<UIManager>.I.UICamera.camera.cullingMask & (int)Singleton<UIManager>.I.UICamera.eventReceiverMask;
            // Uses the UI camera's range distance when it is positive, otherwise the depth between
            // its near and far clip planes.
            var raydistance = Singleton<UIManager>.I.UICamera.rangeDistance > 0f ? Singleton<UIManager>.I.UICamera.rangeDistance : Singleton<UIManager>.I.UICamera.camera.farClipPlane - Singleton<UIManager>.I.UICamera.camera.nearClipPlane;
            RaycastHit hit;
            // The layer mask combines the camera's culling mask with its event receiver mask, so
            // only UI event objects count as hits.
            if (Physics.Raycast(ray, out hit, raydistance, layermask))
            {
                m_StartDraggingObject = hit.collider.gameObject;
            }
            else
            {
                m_StartDraggingObject = null;
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // preload後は呼ばれないけどリスト絞込やページバー選択画面出てたら左右フリック禁止
            if (Singleton<UIManager>.I.CommonUI.IsOpenDialog())
            {
                // No page change while a common dialog, such as the sort screen, is open.
                return;
            }

            // ページジャンプダイアログ表示中は左右フリック禁止
            if (m_PageJumpDialog != null && m_PageJumpDialog.gameObject.activeSelf)
            {
                return;
            }


            // A swipe counts only when the press started on an object whose name contains
            // "Collider Cull" or "Collider Scroll".
            if (m_StartDraggingObject != null)
            {
                //ページ移動処理
                if (m_StartDraggingObject.name.Contains("Collider Cull") || m_StartDraggingObject.name.Contains("Collider Scroll"))
                {
                    // The distance is press X minus release X, so dragging left gives a positive
                    // value and moves to the next page; for example 400 to 250 gives 150, which is
                    // more than 100.
                    StartCoroutine(UpdateListPageRoutine(m_InputDownPos.x - Input.mousePosition.x));
                    m_InputDownPos = Vector3.zero;
                }
            }
        }
    }

    /// <summary>
    /// Closes the sort screen and hides the page-jump dialog; derived screens add their own closing
    /// steps.
    /// </summary>
    public virtual void Close()
    {
        if (m_AccessorySortList != null)
        {
            m_AccessorySortList.Close();
        }

        if (m_PageJumpDialog != null)
        {
            m_PageJumpDialog.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// リストの再開
    /// </summary>
    public virtual void Resume()
    {
        // Puts every eased panel back in place and clears the closing and page-move flags so input
        // is accepted again.
        foreach (var obj in m_EaseObjectList)
        {
            obj.ResetPosition();
        }

        m_IsClosing = false;
        m_IsMovingPage = false;

        UpdateArrowCursor();    //カーソルの表示非表示行う
    }

    /// <summary>
    /// Entry point for derived screens: refreshes the equipped-unit list, stores the list and owner
    /// that later page changes rebuild from, creates the dialogs once and builds the current page.
    /// </summary>
    protected void Setup(List<AccessoryModel.Param> accessoryList, UnitModel.Param owner = null)
    {
        // Refreshed first so that SetupAccessoryList marks items equipped according to the current
        // decks.
        m_UnitList = GetAccessoryEquipmentList();
        m_Accessories = accessoryList;
        m_ListOwner = owner;
        SetupAccessorySortList(accessoryList, m_TempAccessory, m_Equipments);
        SetupPageJumpDialog();
        // An empty source list shows the no-item text and hides both page arrows.
        if (accessoryList.Count == 0)
        {
            m_NoItemLabel.gameObject.SetActive(true);

            m_PageCursorRight.SetActive(false);
            m_PageCursorLeft.SetActive(false);
        }

        // The owner given here is kept in m_ListOwner, so page switches and sort changes pass the
        // same owner to each item.
        SetupAccessoryList(accessoryList, owner);

        UpdateAccessoryNumLabel();
        UpdatePageNumLabel();
        UpdateButtonFavorite();

        // Keeps the storage buttons in line with the current storage number after every setup.
        m_StorageButtons.ResetStorageButton(IsStorage());
    }

    public void OnUpdatePageInfo()
    {
    }

    /// <summary>
    /// Starts the ease-in of every panel, then polls once per frame until none is tweening before
    /// calling oncomplete.
    /// </summary>
    protected IEnumerator OpenEaseInRoutine(System.Action oncomplete)
    {
        foreach (var obj in m_EaseObjectList)
        {
            obj.EaseIn(() => { });
        }

        // Waits one frame first, so the tweens just started report Tweening before the first
        // check.
        yield return 0;

        bool end = false;
        // The loop yields once more after every panel has stopped, so oncomplete runs at least one
        // frame after the last tween ends.
        while (!end)
        {
            end = true;
            foreach (var obj in m_EaseObjectList)
            {
                if (obj.Tweening)
                    end = false;
            }
            yield return 0;
        }

        oncomplete();
    }

    /// <summary>
    /// Same sequence as OpenEaseInRoutine but easing out; callers use oncomplete to continue after
    /// the panels have left.
    /// </summary>
    protected IEnumerator CloseEaseOutRoutine(System.Action oncomplete)
    {
        foreach (var obj in m_EaseObjectList)
        {
            obj.EaseOut(() => { });
        }

        yield return 0;

        bool end = false;
        while (!end)
        {
            end = true;
            foreach (var obj in m_EaseObjectList)
            {
                if (obj.Tweening)
                    end = false;
            }
            yield return 0;
        }

        oncomplete();
    }

    #endregion

    void OnDisable()
    {
    }

    /// <summary>
    ///所持数表示の更新
    /// </summary>
    public void UpdateAccessoryNumLabel()
    {
        // The count shows the entries of m_AccessoryParamList, the list after sortExecute has
        // applied the filters.
        m_AccessoryMaxLabel.text = MaxWeapon.ToString();

        // 表示アイテム数を更新する(必ず全部取得したデータを使用して算出する)
        m_AccessoryNumLabel.text = m_AccessoryParamList.Count().ToString();
    }

    /// <summary>
    ///ページ数表示の更新
    /// </summary>
    public void UpdatePageNumLabel()
    {
        // An empty list shows 0/0; otherwise both numbers are one-based, so page index 1 of max
        // index 2 shows 2/3.
        if (m_AccessoryParamList.Count() <= 0)
        {
            m_PageNumLabel.text = 0 + "/" + 0;
        }
        else
        {
            m_PageNumLabel.text = (m_CurrentListPageNum + 1) + "/" + (m_MaxListPageNum + 1);
        }
    }

    /// <summary>
    /// リストページ切り替え矢印の追加とページ位置によって消す
    /// </summary>
    public void UpdateArrowCursor()
    {
        //一番目
        if (m_CurrentListPageNum < m_MaxListPageNum)
        {
            // The right arrow shows while a later page exists; each arrow is toggled only when its
            // state has to change.
            if (!m_PageCursorRight.gameObject.activeSelf)
            {
                m_PageCursorRight.gameObject.SetActive(true);
            }
        }
        else
        {
            if (m_PageCursorRight.gameObject.activeSelf)
            {
                m_PageCursorRight.gameObject.SetActive(false);
            }
        }
        //2番目
        if (m_CurrentListPageNum >= ONE_LISTPAGE_NUM)
        {
            // The left arrow shows from the second page on (index 1 or more).
            if (!m_PageCursorLeft.gameObject.activeSelf)
            {
                m_PageCursorLeft.gameObject.SetActive(true);
            }
        }
        else
        {
            if (m_PageCursorLeft.gameObject.activeSelf)
            {
                m_PageCursorLeft.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 装備リスト設定
    /// </summary>
    protected void SetupAccessoryList(List<AccessoryModel.Param> accessories, UnitModel.Param owner = null)
    {
        // Rebuilds the current page: clears the old items, filters and sorts the source list,
        // computes the page range, creates the items for the page and places the filter button
        // slot when needed.
        ClearList();

        if (m_SelectCursor != null)
            m_SelectCursor.gameObject.SetActive(false);

        // Replaces the previous list with a new filtered and sorted list; the source list passed
        // in is not reordered.
        m_AccessoryParamList = sortExecute(accessories);

        if (m_AccessoryParamList.Count == 0)
        {
            m_NoItemLabel.gameObject.SetActive(true);
        }
        else
        {
            m_NoItemLabel.gameObject.SetActive(false);
        }

        SetupSortButton();

        m_TotalAccessoryCount = m_AccessoryParamList.Count();

        // When the filter hides some accessories and at least one is still shown, an extra slot is
        // reserved for the button that opens the sort screen.
        if (accessories.Count() > m_AccessoryParamList.Count() && m_AccessoryParamList.Count() > 0)
        {
            m_TotalAccessoryCount += 1;
        }

        // Example: 24 slots give 24 / 12 = 2, reduced to 1 because the last page is full, so two
        // pages; 25 give 2, three pages; 0 give 0.
        m_MaxListPageNum = m_TotalAccessoryCount / LIST_VISIBLE_MAX;
        if ((m_TotalAccessoryCount % LIST_VISIBLE_MAX == 0) && m_TotalAccessoryCount > 0)
        {
            m_MaxListPageNum--;
        }

        //ページが最大数より大きいとき補正
        if (m_CurrentListPageNum < 0)
        {
            // Keeps the current page inside 0..m_MaxListPageNum after the list has shrunk, for
            // example after a filter change.
            m_CurrentListPageNum = 0;
        }
        else if (m_CurrentListPageNum > m_MaxListPageNum)
        {
            m_CurrentListPageNum = m_MaxListPageNum;
        }

        //リスト初めを設定
        int indexStartCnt = m_CurrentListPageNum * LIST_VISIBLE_MAX;

        //終わり設定
        int indexEndCnt = indexStartCnt + LIST_VISIBLE_MAX;

        // 所持装備リスト生成
        for (int i = 0; i < m_AccessoryParamList.Count; i++)
        {
            // Only indices inside [page * 12, page * 12 + 12) get an item; page 1 shows indices 12
            // to 23.
            if (i >= indexEndCnt || i < indexStartCnt)
                continue;

            AccessoryModel.Param accessory = m_AccessoryParamList[i];
            UnitModel.Param unit = GetEquipedUnit(accessory);

            //プレハブから生成
            GameObject item = Instantiate(Resources.Load("UI/Prefabs/UI_AccessoryListItem")) as GameObject;
            // Items are parented under the list panel so they move with the page slide.
            item.transform.parent = m_AccessoryList.transform;
            item.transform.localScale = Vector3.one;

            //アイテム位置調整
            float itemPosX = (-LIST_START_X + LIST_SPACE_X * ((i - indexStartCnt) / LIST_COLUMN_MAX));
            // Layout fills each column from top to bottom: slot 0 is at Y 116, slot 1 at 0, slot 2
            // at -116, then the next column starts 173 to the right.
            float itemPosY = -LIST_SPACE_Y * ((i - indexStartCnt) % LIST_COLUMN_MAX - 1);
            item.transform.localPosition = new Vector3(itemPosX, itemPosY, 0);

            UI_AccessoryListItem listItem = item.GetComponent<UI_AccessoryListItem>();
            // Each item gets its accessory and the list owner, then the unit found by
            // GetEquipedUnit, if any, as its equipped state.
            listItem.Setup(accessory, true, owner);
            listItem.SetEquiped((unit != null), unit);

            m_AccessoryItemList.Add(listItem);
        }
        //装備追加ボタン
        if (accessories.Count() > m_AccessoryParamList.Count() && m_AccessoryParamList.Count() > 0 && m_CurrentListPageNum == m_MaxListPageNum)
        {
            // The button takes the slot right after the last accessory, so it only appears on the
            // last page; for 12 shown accessories i is 12, which is the first slot of page index
            // 1.
            int i = m_AccessoryParamList.Count;
            // Created once and reused on later rebuilds.
            if (m_FilterActiveButtonObject == null)
            {
                //プレハブから生成
                m_FilterActiveButtonObject = Instantiate(Resources.Load("UI/Prefabs/UI_AccessoryEdit_FilterActiveButton")) as GameObject;
            }
            //アイテム位置調整
            float itemPosX = (-LIST_START_X + LIST_SPACE_X * ((i - indexStartCnt) / LIST_COLUMN_MAX));
            float itemPosY = -LIST_SPACE_Y * ((i - indexStartCnt) % LIST_COLUMN_MAX - 1);
            m_FilterActiveButtonObject.transform.parent = m_AccessoryList.transform;
            m_FilterActiveButtonObject.transform.localScale = Vector3.one;
            m_FilterActiveButtonObject.transform.localPosition = new Vector3(itemPosX, itemPosY, 0);
            m_FilterActiveButtonObject.SetActive(true);
            m_FilterActiveButtonObject.name = "UI_AccessoryEdit_FilterActiveButton";

            var btnMessage = m_FilterActiveButtonObject.GetComponent<UIButtonMessage>();
            if (btnMessage != null)
            {
                // Clicks are sent to this object, and OnButton recognises the button by the name
                // set just above.
                btnMessage.target = gameObject;
            }
        }
        else
        {
            if (m_FilterActiveButtonObject != null)
            {
                m_FilterActiveButtonObject.SetActive(false);
            }
        }

        // With the sale sort, each item shows its sell price instead of the default label.
        if (m_sortTypeAccessory == ConfigModel.Param.SortTypeAccessory.Sell)
        {
            UpdateAccessoryPriceLabels();
        }

        UpdateAccessoryNumLabel();
        UpdatePageNumLabel();

        // Called after the counts and labels are updated, so derived screens see the finished
        // page.
        OnSetupAccessoryList();
    }

    /// <summary>
    /// ソートとフィルターを実行
    /// </summary>
    /// <param name="accessories"></param>
    /// <returns></returns>
    protected List<AccessoryModel.Param> sortExecute(List<AccessoryModel.Param> accessories)
    {
        // Applies FilterAccessory to every entry and orders the rest by the key from
        // SortTypeToSortFunc, ascending or descending by the saved order.
        var accessory = accessories;
        var sortFunc = SortTypeToSortFunc(m_sortTypeAccessory);
        // Whether every skill sub group is selected is worked out once here instead of once per
        // accessory.
        bool allSkillFilterSelected = (m_SelectedPassiveSkillFilterIds.Count == Singleton<GlobalDataManager>.I.m_PassiveSkillGroupMaster.GetAllSubGroupCount());

        // OrderBy and OrderByDescending keep the original order for equal keys, so ties stay in
        // source order.
        var filteredCards = (m_sortOrderAccessory == ConfigModel.Param.SortOrderAccessory.Asc) ?
        accessories.Where(w => FilterAccessory(w, allSkillFilterSelected)).OrderBy(w => sortFunc(w))
        :
        accessories.Where(w => FilterAccessory(w, allSkillFilterSelected)).OrderByDescending(w => sortFunc(w));

        var sortedAccessories = new List<AccessoryModel.Param>();
        if (filteredCards != null)
        {
            foreach (var card in filteredCards)
                sortedAccessories.Add(card);
            accessory = sortedAccessories;
        }

        return accessory;
    }

    /// <summary>
    /// Assigns the callbacks only to the items that exist now; SetupAccessoryList creates new
    /// items, so this has to be called again after every rebuild.
    /// </summary>
    protected void SetButtonItemCallback(System.Action<UI_AccessoryListItem> onClickEnable, System.Action<UI_AccessoryListItem> onClickDisable)
    {
        //カードアイテムにボタン処理追加
        for (int i = 0; i < m_AccessoryItemList.Count; i++)
        {
            m_AccessoryItemList[i].m_OnClick = onClickEnable;
            m_AccessoryItemList[i].m_OnClickDisable = onClickDisable;
        }
    }

    /// <summary>
    ///スキルリストの下削除
    /// </summary>
    public void ClearList()
    {
        //加工リストを削除
        m_AccessoryParamList.Clear();
        // Destroys the item objects of the current page; the filter button object is kept and only
        // moved or hidden later.
        foreach (var item in m_AccessoryItemList)
        {
            Destroy(item.gameObject);
        }
        m_AccessoryItemList.Clear();
        Util.ClearPanelScroll(m_AccessoryList, Vector3.zero);

        // Also releases resources this screen registered, such as prefabs loaded for the old
        // items.
        Singleton<ResourceManager>.I.Unload(this);
    }

    /// <summary>
    ///スキル情報の更新
    /// </summary>
    protected void UpdatePassiveSkillInfo(AccessoryModel.Param accessory, int iCardID = 0)
    {
        // Passes the accessory to the skill drawer; a null accessory hides all three skill slots.
        m_skillDrawer.SetAccessory(accessory);
    }
    /// <summary>
    /// プレイヤーが装備中の装備一覧を取得します
    /// </summary>
    /// <returns></returns>
    protected List<UnitModel.Param> GetAccessoryEquipmentList()
    {
        // プレイヤーが装備中の一覧
        List<UnitModel.Param> equipmentsAccessory = new List<UnitModel.Param>();

        // 装備されているユニットを装備一覧にストックしていく。
        Singleton<GlobalDataManager>.I.m_Player.decks.ForEach(deck =>
        {
            // A uaId of "0" marks an empty slot; a unit present in several decks is added once for
            // each deck.
            var decks = deck.units.Where(u => u.uaId != "0");
            equipmentsAccessory.AddRange(decks);
        });

        return equipmentsAccessory;
    }
    /// <summary>
    /// OKボタンの有効無効を切り替える
    /// </summary>
    /// <param name="bEnable"></param>
    protected void SetButtonOKEnable(bool bEnable)
    {
        // Each step stops at the first missing widget, so later widgets keep their old state.
        if (m_OKSprite == null) return;

        m_OKSprite.spriteName = (bEnable == false) ? "btn_common2_disable" : "btn_common_yes";

        if (m_OKTextSprite == null) return;

        m_OKTextSprite.spriteName = (bEnable == false) ? "txt_ok_disable" : "txt_ok";

        if (m_OKButton == null) return;

        // The button and its collider are switched together, so a disabled button neither reacts
        // nor receives hits.
        m_OKButton.enabled = bEnable;
        m_OKButton.collider.enabled = bEnable;
    }
    /// <summary>
    /// OKボタンの有効無効を切り替える
    /// </summary>
    /// <param name="bEnable"></param>
    protected void SetStorageButtonOKEnable(bool bEnable)
    {
        // Like SetButtonOKEnable for the storage decide button, with separate text sprites for
        // moving to and from storage.
        if (m_StorageOKSprite == null) return;

        m_StorageOKSprite.spriteName = (bEnable == false) ? "btn_common2_disable" : "btn_common_yes";

        if (m_ToStorageTextSprite == null) return;

        m_ToStorageTextSprite.spriteName = (bEnable == false) ? "txt_vault_01_2" : "txt_vault_01";
        // Only the text matching the move direction is shown: to storage from the armory, from
        // storage when in storage.
        m_ToStorageTextSprite.gameObject.SetActive(!IsStorage());

        if (m_FromStorageTextSprite == null) return;

        m_FromStorageTextSprite.spriteName = (bEnable == false) ? "txt_vault_02_2" : "txt_vault_02";
        m_FromStorageTextSprite.gameObject.SetActive(IsStorage());

        if (m_StorageOKButton == null) return;

        m_StorageOKButton.enabled = bEnable;
        m_StorageOKButton.collider.enabled = bEnable;
    }

    /// <summary>
    /// OKボタンの有効無効を切り替える
    /// </summary>
    /// <param name="bEnable"></param>
    protected void SetButtonOKEnableWithTextNoChange(bool bEnable)
    {
        // Changes the background sprite and the button state but leaves the text sprite as it is.
        if (m_OKSprite == null) return;

        m_OKSprite.spriteName = (bEnable == false) ? "btn_common2_disable" : "btn_common_yes";

        if (m_OKButton == null) return;

        m_OKButton.enabled = bEnable;
        m_OKButton.collider.enabled = bEnable;
    }

    private void ProcessCheckRare(System.Action onComplete)
    {
    }

    /// <summary>
    /// アクセサリに紐づいたユニットを検索
    /// </summary>
    protected UnitModel.Param GetEquipedUnit(AccessoryModel.Param accessory)
    {
        // Returns the first unit whose uaid array contains the accessory's uaId, or null when
        // m_UnitList is not set or no unit matches.
        UnitModel.Param unit = null;

        if (m_UnitList != null)
        {
            string uaid = accessory.uaId;

            var unitIndex = m_UnitList.FindIndex(delegate (UnitModel.Param u)
            {
                // Array.Find returns null when no id matches, so the test is true only when the
                // uaId was found.
                return System.Array.Find(u.CreateUaidArray(), id => { return id == uaid; }) != null;
            });

            if (unitIndex >= 0)
            {
                unit = m_UnitList[unitIndex];
            }
        }

        return unit;
    }

    /// <summary>
    /// アクセサリのお気に入りのセット
    /// </summary>
    /// <param name="isFavorite"></param>
    /// <returns></returns>
    protected AccessoryModel.Param SetFavorite(bool isFavorite)
    {
        // Returns null without changes when there is no current accessory or its UaId is 0 or
        // less; otherwise it returns the same accessory after updating it.
        AccessoryModel.Param cache = null;

        if (m_TempAccessory == null) return cache;

        if (m_TempAccessory.UaId <= 0) return cache;

        cache = m_TempAccessory;

        // Marks the current storage as changed; the server is only told later through
        // menuButtonAccessoryUpdate.
        m_HasUpdateFavorite = true;

        m_TempAccessory.favorite = isFavorite;

        m_AccessoryItemList.ForEach(item =>
        {
            if (item.m_Accessory != null && item.m_Accessory.UaId == m_TempAccessory.UaId)
            {
                item.SetFavorite(isFavorite);
            }
        });

        // The player's stock entry for the same UaId is updated as well, so the flag survives a
        // rebuild from the stock list.
        AccessoryModel.Param stockAccessory = StockAccessories.Find(item => item.UaId == m_TempAccessory.UaId);

        if (stockAccessory != null)
        {
            stockAccessory.favorite = isFavorite;
        }

        UpdateButtonFavorite();

        return cache;
    }

    /// <summary>
    /// お気に入りボタンの更新
    /// </summary>
    protected void UpdateButtonFavorite()
    {
        // No accessory, or one with UaId 0 or less, hides both buttons; otherwise only the button
        // that changes the current state is shown.
        AccessoryModel.Param accessory = m_TempAccessory;

        if (accessory == null || accessory.UaId <= 0)
        {
            if (m_FavoriteButton != null)
            {
                m_FavoriteButton.gameObject.SetActive(false);
            }
            if (m_UnFavoriteButton != null)
            {
                m_UnFavoriteButton.gameObject.SetActive(false);
            }
            return;
        }
        if (m_FavoriteButton != null)
        {
            m_FavoriteButton.gameObject.SetActive(!accessory.favorite);
        }
        if (m_UnFavoriteButton != null)
        {
            m_UnFavoriteButton.gameObject.SetActive(accessory.favorite);
        }
    }

    /// <summary>
    /// Sends the favourite flags of the current storage's list and replaces that list with the
    /// server's result on success.
    /// </summary>
    protected void RequestAccessoryUpdateFavorite(System.Action onComplete = null)
    {
        AccessoryUpdateFavoriteSendParam param = new AccessoryUpdateFavoriteSendParam();

        // @add 901
        param.SetupParam(StorageNo, StockAccessories);

        // Blocks UI input while the request is in flight; each outcome that ends the request
        // clears it again.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        //装備一覧更新
        Singleton<NetworkManager>.I.Request<AccessoryUpdateFavoriteSendParam, AccessoryUpdateFavoriteModel>(AccessoryUpdateFavoriteModel.URL, param, (ret) =>
        {
            if (ret.Error == App.Network.Error.SUCCESS)
            {
                // Assigned through StockAccessories, so the result lands in the list of the
                // storage that is current when the response arrives.
                StockAccessories = ret.result.accessories;

                Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                if (onComplete != null) onComplete();
            }
            else
            {
                // On error the player chooses to retry with the same callback or to leave for the
                // fatal scene.
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (s) =>
                {
                    if (s == Dialog.Result.Yes)
                    {
                        //再通信
                        RequestAccessoryUpdateFavorite(onComplete);
                    }
                    else
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
        });
    }
    /// <summary>
    /// Sends favourite changes only when the current storage has some; otherwise it calls
    /// onComplete at once.
    /// </summary>
    public void menuButtonAccessoryUpdate(System.Action onComplete = null)
    {
        if (m_HasUpdateFavorite)
        {
            RequestAccessoryUpdateFavorite(onComplete);
        }
        else
        {
            if (onComplete != null) onComplete();
        }
    }

    //入力によるリストスクロールの処理。
    protected IEnumerator UpdateListPageRoutine(float distance)
    {
        //ページ移行中は処理しない
        if (m_IsMovingPage)
        {
            // Ignored while a page animation runs; otherwise swipes inside ±100 do nothing and
            // those beyond step one page within 0..m_MaxListPageNum.
            yield break;
        }

        //左
        if (distance < -LIST_CHANGE_SWIPE_DISTANCE)
        {
            if (m_CurrentListPageNum - 1 < 0)
            {
                yield break;
            }

            // The page index changes before the animation, because SwitchListPageRoutine rebuilds
            // the list from m_CurrentListPageNum.
            m_CurrentListPageNum--;

            yield return StartCoroutine(PrevPage());
        }
        //右
        else if (distance > LIST_CHANGE_SWIPE_DISTANCE)
        {
            if (m_CurrentListPageNum + 1 > m_MaxListPageNum)
            {
                yield break;
            }

            m_CurrentListPageNum++;
            yield return StartCoroutine(NextPage());
        }
        //フリックが入力に満たない場合は処理無し
        else
        {
            yield break;
        }
    }

    //左にページを移動させる
    private IEnumerator PrevPage()
    {
        // Negative target for the previous page; SwitchListPageRoutine eases out with the opposite
        // sign and back in with this one.
        float to = -(2000 + 200);

        Vector3 spos = new Vector3(0, 0, 0);

        // Held true for the whole switch, so arrows and swipes cannot start a second switch; the
        // page label is updated only after it ends.
        m_IsMovingPage = true;

        yield return StartCoroutine(SwitchListPageRoutine(spos, to));

        m_IsMovingPage = false;

        UpdatePageNumLabel();
    }

    //右にページを移動させる
    private IEnumerator NextPage()
    {
        // Positive target for the next page, the mirror of PrevPage.
        float to = (2000 + 200);

        Vector3 spos = Vector3.zero;

        m_IsMovingPage = true;

        yield return StartCoroutine(SwitchListPageRoutine(spos, to));

        m_IsMovingPage = false;

        UpdatePageNumLabel();
    }

    /// <summary>
    /// Hides the arrows, disables item colliders and slides the list out, then rebuilds it for the
    /// new page index and slides it back in.
    /// </summary>
    private IEnumerator SwitchListPageRoutine(Vector3 startPos, float toX)
    {
        //再生中 -- ページカーソルとアイテムを片付ける。ドラッグとかで連続操作を耐えさせる
        m_PageCursorRight.gameObject.SetActive(false);
        m_PageCursorLeft.gameObject.SetActive(false);

        foreach (var item in m_AccessoryItemList)
        {
            // Disabling the old items' colliders stops taps during the slide-out; the rebuilt
            // items are new objects with their own colliders.
            BoxCollider coll = item.GetComponentInChildren<BoxCollider>();
            if (coll != null)
            {
                coll.enabled = false;
            }
        }

        if (m_SelectCursor != null)
            m_SelectCursor.gameObject.SetActive(false);

        //リスト位置を戻す
        m_ScrollView.enabled = false;
        // Removes any running spring movement so it cannot move the panel during the switch.
        SpringPanel springpanel = m_AccessoryList.gameObject.GetComponent<SpringPanel>();
        if (springpanel != null)
        {
            Destroy(springpanel);
        }
        // 囲い部分をEASE OUTさせる
        m_EasePageObject.EaseOut(() => { }, new Vector3(-toX, 0f, 0f));

        // The ease counts as finished once no iTween component is left on the target.
        while (m_EasePageObject.target.GetComponent<iTween>() != null)
        {
            yield return 0;
        }

        //リスト入れ替え
        SetupAccessoryList(m_Accessories, m_ListOwner);
        // Refreshes derived selection icons on the new items before they slide in.
        UpdateSelectIcons();
        // Garbage collection runs in its own coroutine after the old items are destroyed, so this
        // routine does not wait for it.
        StartCoroutine(Util.GCCollectAsync());

        yield return new WaitForEndOfFrame();

        // Presses the scroll view and moves it by startPos, which both PrevPage and NextPage pass
        // as zero.
        m_ScrollView.Press(true);
        m_ScrollView.MoveRelative(startPos);	//開始位置移動

        // 囲い部分をEASE INさせる
        m_EasePageObject.EaseIn(() => { }, new Vector3(toX, 0f, 0f));

        while (m_EasePageObject.target.GetComponent<iTween>() != null)
        {
            yield return 0;
        }
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// ボタンイベントの取得
    /// </summary>
    /// <param name="buttonObj"></param>
    public virtual void OnButton(GameObject buttonObj)
    {
        // Singleton<UIManager>.IsValid を呼んでるのは、最初にpreloadする時に
        // common dialog が起動しているので、ここで ui manager にアクセスするとエラーが起きるから
        if (Singleton<UIManager>.IsValid() && Singleton<UIManager>.I.CommonUI.IsOpenDialog())
        {
            // Ignores buttons while a common dialog is open; the IsValid check covers the preload
            // case described above.
            return;
        }

        // Arrow buttons are matched by object name, so any button with the same name triggers the
        // same page change.
        if (buttonObj.name == m_PageCursorRight.gameObject.name)
        {
            if (m_IsMovingPage || m_CurrentListPageNum + 1 > m_MaxListPageNum)
            {
                return;
            }

            m_CurrentListPageNum++;
            StartCoroutine(NextPage());
            return;
        }

        if (buttonObj.name == m_PageCursorLeft.gameObject.name)
        {
            if (m_IsMovingPage || m_CurrentListPageNum - 1 < 0)
            {
                return;
            }

            m_CurrentListPageNum--;
            StartCoroutine(PrevPage());
            return;
        }

        // The sort button and the filter button slot both open the sort screen.
        switch (buttonObj.name)
        {
            case "Button Rotation":
                OnOpenSortListEvent();
                break;
            case "UI_AccessoryEdit_FilterActiveButton":
                OnOpenSortListEvent();
                break;
            case "Button PageNum":
                OnOpenPageJumpDialogEvent();
                break;
        }
    }

    public void OnOpenSortListEvent()
    {
        // Relies on Setup having created m_AccessorySortList; the current settings and the close
        // callback are passed in each time.
        m_AccessorySortList.gameObject.SetActive(true);
        m_AccessorySortList.SetShowWearableOnlyOption(UseWaerableFilterOption);
        m_AccessorySortList.Open(m_sortTypeAccessory, m_sortOrderAccessory, m_filterTypesAccessory, m_SelectedPassiveSkillFilterIds, m_showWearableOnly, m_OnSortListCloseAccessory);
    }

    public void OnOpenPageJumpDialogEvent()
    {
        // Does nothing without a dialog or when the filtered list is empty.
        if (m_PageJumpDialog == null)
        {
            return;
        }

        // 表示アイテム数
        if (m_AccessoryParamList.Count() <= 0)
        {
            return;
        }

        // Pages are shown one-based; index 0 of max index 2 opens as page 1 of 3.
        int currentPage = System.Math.Max(0, m_CurrentListPageNum) + 1;
        int maxPage = System.Math.Max(0, m_MaxListPageNum) + 1;

        m_PageJumpDialog.gameObject.SetActive(true);
        m_PageJumpDialog.Open(currentPage, maxPage, (isOK, selectPage) =>
        {
            m_PageJumpDialog.gameObject.SetActive(false);
            // The chosen page is clamped to 1..maxPage, so a choice of 5 with three pages becomes
            // 3.
            selectPage = Mathf.Clamp(selectPage, 1, maxPage);
            if (currentPage != selectPage)
            {
                if (isOK)
                {
                    // Moves only on OK to a different page; the animation direction is chosen by
                    // comparing the chosen page with the current one.
                    m_CurrentListPageNum = selectPage - 1;
                    if (selectPage > currentPage)
                    {
                        StartCoroutine(NextPage());
                    }
                    else
                    {
                        StartCoroutine(PrevPage());
                    }
                }
            }
        });
    }

    #region Sort 関連
    /// <summary>
    /// Creates the sort screen once, hidden under this object, and replaces the close callback on
    /// every call so that it rebuilds from this call's accessory list.
    /// </summary>
    protected void SetupAccessorySortList(List<AccessoryModel.Param> accessories, AccessoryModel.Param equipedAccessory, List<UnitModel.Param> equipments = null)
    {
        // ソート
        if (m_AccessorySortList == null)
        {
            var item = Instantiate(Resources.Load("UI/Prefabs/UI_AccessorySortList")) as GameObject;
            item.transform.parent = this.transform;
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;

            m_AccessorySortList = item.GetComponent<UI_AccessorySortList>();
            m_AccessorySortList.gameObject.SetActive(false);
            // The sort screen receives the accessory list only when it is created.
            m_AccessorySortList.SetUp(accessories);
        }
        SetupSortButton();

        // ソート画面を閉じた時、変化した場合、ページを最初に戻して再描画する
        m_OnSortListCloseAccessory = (ParamOnSortListCloseAccessory param) =>
        {
            m_AccessorySortList.gameObject.SetActive(false);
            // Any change in type, order, rarity filters, skill filters or the wearable flag resets
            // the list to page 0 and stores the new settings.
            if (m_sortTypeAccessory != param.type
            || m_sortOrderAccessory != param.order
            || !m_filterTypesAccessory.SequenceEqual(param.filters)
            || !m_SelectedPassiveSkillFilterIds.SequenceEqual(param.skillFilters)
            || m_showWearableOnly != param.showWearableOnly
            )
            {
                m_CurrentListPageNum = 0;
                m_sortTypeAccessory = param.type;
                m_sortOrderAccessory = param.order;
                m_filterTypesAccessory = param.filters;
                m_SelectedPassiveSkillFilterIds = param.skillFilters;
                m_showWearableOnly = param.showWearableOnly;
            }

            // The list is rebuilt even when nothing changed, keeping the current page in that
            // case.
            SetupAccessoryList(accessories, m_ListOwner);
            UpdateSelectIcons();
        };
    }
    void SetupSortButton()
    {
        // Shows the current sort type and switches the button's sprite when any filter narrows the
        // list.
        m_LabelSort.text = SortTypeToMessage(m_sortTypeAccessory);

        var sprite = m_LabelSort.transform.parent.GetComponent<UISprite>();
        if (sprite != null)
        {
            bool bColored = false;
            // Counts as filtered when any rarity is excluded, when fewer skill ids are selected
            // than exist, or when the wearable-only option is supported and on.
            if (m_filterTypesAccessory.Count > 0 // いずれかのレアリティでフィルタ
            || Singleton<GlobalDataManager>.I.m_PassiveSkillGroupMaster.GetAllSubGroupCount() > m_SelectedPassiveSkillFilterIds.Count // 全スキル以外が指定された時
            || ( UseWaerableFilterOption && m_showWearableOnly )
            )
            {
                bColored = true;
            }
            var spriteName = bColored ? "btn_normal3" : "btn_normal";
            sprite.SetSprite(spriteName);
        }
    }

    protected void SetupPageJumpDialog()
    {
        // ページジャンプ
        if (m_PageJumpDialog == null)
        {
            // Created once, hidden under this object, and shown by OnOpenPageJumpDialogEvent.
            var item = Instantiate(Resources.Load("UI/Prefabs/UI_PageJumpDialog")) as GameObject;
            item.transform.parent = this.transform;
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;

            m_PageJumpDialog = item.GetComponent<UI_PresentPageJump>();
            m_PageJumpDialog.gameObject.SetActive(false);
        }
    }
    #endregion

    public static string SortTypeToMessage(ConfigModel.Param.SortTypeAccessory type)
    {
        // Sort types without a case here get the BLANK message.
        Message.Common_msg ret_msg = Message.Common_msg.BLANK;
        switch (type)
        {
            case ConfigModel.Param.SortTypeAccessory.Date:
                ret_msg = Message.Common_msg.CMN_GET_DATE;
                break;
            case ConfigModel.Param.SortTypeAccessory.Rare:
                ret_msg = Message.Common_msg.CMN_RARE;
                break;
            case ConfigModel.Param.SortTypeAccessory.Sell:
                ret_msg = Message.Common_msg.CMN_SELL_GOLD;
                break;
            case ConfigModel.Param.SortTypeAccessory.NameId:
                ret_msg = Message.Common_msg.CMN_NAMEID;
                break;
            case ConfigModel.Param.SortTypeAccessory.Favorite:
                ret_msg = Message.Common_msg.CMN_FAVORITE;
                break;
        }
        return Singleton<MessageManager>.I.GetMessage(ret_msg);
    }
    protected System.Func<AccessoryModel.Param, int> SortTypeToSortFunc(ConfigModel.Param.SortTypeAccessory s)
    {
        switch (s)
        {
            // Each sort type maps to one integer key; the comment marks uaId as the order of
            // acquisition.
            case ConfigModel.Param.SortTypeAccessory.Date: return w => (int)w.UaId;                // uaidは入手順
            case ConfigModel.Param.SortTypeAccessory.Rare: return w => w.rar;
            case ConfigModel.Param.SortTypeAccessory.Sell: return w => w.sMoney;
            case ConfigModel.Param.SortTypeAccessory.NameId: return w => w.nameId;
            // Favourites get key 0 and the rest key 1, so an ascending sort lists favourites
            // first.
            case ConfigModel.Param.SortTypeAccessory.Favorite: return w => w.favorite == true ? 0 : 1;
        }
        // Unknown sort types fall back to the uaId order.
        return w => (int)w.UaId; // uaidは入手順
    }
    protected bool FilterAccessory(AccessoryModel.Param w, bool allSkillFilterSelected)
    {
        // Returns true when the accessory passes the derived filter, the skill filter and the
        // rarity filter.
        bool boIsShow = false;

        // A derived filter returning true hides the accessory before any other check.
        if (FilterAccessoryIgnoreExt(w, allSkillFilterSelected))
        {
            return false;
        }

        // No selected skill ids hides everything; all ids selected shows every accessory without
        // checking its skills.
        if (m_SelectedPassiveSkillFilterIds.Count == 0)
        {
            boIsShow = false;
        }
        else
        {
            if (allSkillFilterSelected)
            {
                boIsShow = true;
            }
            else
            {
                for (int i = 0; i < m_SelectedPassiveSkillFilterIds.Count; ++i)
                {
                    var skillFilter = m_SelectedPassiveSkillFilterIds[i];

                    // Each selected id is looked for in the three skill slots in turn; one match
                    // is enough to show the accessory.
                    if (w.sSubGroups1.Contains(skillFilter))
                    {
                        boIsShow = true;
                        break;
                    }
                    // When the second slot's list is null, the third slot is not checked for that
                    // id.
                    if (w.sSubGroups2 == null)
                        continue;

                    if (w.sSubGroups2.Contains(skillFilter))
                    {
                        boIsShow = true;
                        break;
                    }
                    if (w.sSubGroups3 == null)
                        continue;

                    if (w.sSubGroups3.Contains(skillFilter))
                    {
                        boIsShow = true;
                        break;
                    }
                }
            }
        }

        // The rarity filter lists rarities to hide: rarity r maps to Rarity1 + r - 1, so rarity 1
        // is Rarity1 and rarity 3 is two entries after it.
        boIsShow = boIsShow && !m_filterTypesAccessory.Contains((ConfigModel.Param.FilterTypeAccessory)(w.rarity + (int)ConfigModel.Param.FilterTypeAccessory.Rarity1 - 1));

        return boIsShow;
    }

    /// <summary> 各派生先によるフィルターのカスタマイズ </summary>
    protected virtual bool FilterAccessoryIgnoreExt(AccessoryModel.Param w, bool allSkillFilterSelected)
    {
        // Base version hides nothing; derived screens override it to hide extra accessories.
        return false;
    }

    /// <summary>
    /// 各アイテム下にある表示ラベルを売却価格に切り替える
    /// </summary>
    public void UpdateAccessoryPriceLabels()
    {
        // Switches the label of every item on the current page to its sell price.
        for (int i = 0; i < m_AccessoryItemList.Count; i++)
        {
            var accessoryItem = m_AccessoryItemList[i];
            accessoryItem.PutLabel(UI_AccessoryListItem.InfoType.Price);
        }
    }

    /// <summary>
    /// 各アイテム下にある表示ラベルを売却価格、経験値に切り替える
    /// </summary>
    public void UpdateAccessoryAddExpLabels()
    {
        for (int i = 0; i < m_AccessoryItemList.Count; i++)
        {
            var accessoryItem = m_AccessoryItemList[i];
            // Items show the price under the sale sort and the added experience otherwise.
            if (m_sortTypeAccessory == ConfigModel.Param.SortTypeAccessory.Sell)
            {
                accessoryItem.PutLabel(UI_AccessoryListItem.InfoType.Price);
            }
            else
            {
                accessoryItem.PutLabel(UI_AccessoryListItem.InfoType.AddExp);
            }
        }
    }

    protected void UnEquipAccessory(UnitModel.Param equipUnit, UI_AccessoryListItem listItem = null)
    {
        // 通信

        var sendParam = new DeckUpdateAttachmentSendParam();
        {
            // Builds the request from the unit's current uaid array, in which every slot holding
            // the current accessory is set to "0".
            sendParam.ueid = equipUnit.ueId;
            sendParam.uaids = equipUnit.CreateUaidArray();

            // 外しに向かっていくぞ
            for (int i = 0; i < sendParam.uaids.Length; ++i)
            {
                // Every matching slot is cleared, so an accessory present twice in one unit is
                // removed from both slots.
                if (sendParam.uaids[i] == m_TempAccessory.uaId)
                {
                    sendParam.uaids[i] = "0";
                }
            }
        }
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        Singleton<NetworkManager>.I.Request<DeckUpdateAttachmentSendParam, DeckUpdateAttachmentModel>(DeckUpdateAttachmentModel.URL, sendParam, ret =>
        {
            // These two errors only show an OK dialog and end the request without retry.
            if (ret.Error == App.Network.Error.ERR_DECK_NO_SET_CARD || ret.Error == App.Network.Error.ERR_DECK_NO_SET_WEAPON)
            {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
                return;
            }

            if (ret.Error != App.Network.Error.SUCCESS)
            {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                // Other errors offer a retry with the same unit and item, or the fatal scene.
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, s =>
                {
                    if (s == Dialog.Result.Yes)
                    {
                        //再通信
                        UnEquipAccessory(equipUnit, listItem);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
                return;
            }

            // 外した！
            Singleton<GlobalDataManager>.I.m_Player.SetStockCards(ret.result.cards);
            // On success the player's cards and decks are replaced and the equipped-unit list is
            // rebuilt from them.
            Singleton<GlobalDataManager>.I.m_Player.SetDecks(ret.result.decks);
            Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
            //ユニットのリスト更新
            m_UnitList = GetAccessoryEquipmentList();

            // Without a list item no item is updated here; only the player data and m_UnitList
            // change.
            if (listItem != null) // listItemがnullの場合は編成から来たので不要かと…
            {
                listItem.SetEquiped(false, null);

                for (int i = 0; i < m_AccessoryItemList.Count; i++)
                {
                    if (m_AccessoryItemList[i].m_EquipedUnit != null)
                    {
                        // Other items on the page showing the same unit get its new uaid array, so
                        // their equipped data matches the server's.
                        if (m_AccessoryItemList[i].m_EquipedUnit.ueId == sendParam.ueid)
                            m_AccessoryItemList[i].m_EquipedUnit.SetUaIds(sendParam.uaids);
                    }
                }
            }

            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
        });
    }
}
