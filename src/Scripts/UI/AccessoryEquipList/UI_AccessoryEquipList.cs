/*
 * Runs the accessory equip screen for one unit. The user fills one or more accessory slots from
 * the player's stock, and the screen shows the unit's base stats, the accessory bonuses and the
 * skills as the selection changes. Setup or Resume copies the unit's current accessories into a
 * working list padded to the slot count. Item clicks then edit the slot chosen by
 * SwitchAccessoryIndex, and each edit refreshes the info panel, greyed-out items, cursors and
 * decide button. The working list is compared with the unit's real equipment to decide whether
 * leaving needs a confirmation. Decide, Cancel, weapon switching and scene changes each run their
 * own dialogs, and Close plays an ease-out, restores the camera, destroys the model and passes the
 * working list to the close callback.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// UI_AccessoryList.prefab 参照
/// </summary>
public class UI_AccessoryEquipList : UI_AccessoryListBase
{
    /// <summary>
    /// Number of nested rarity sprites looked up in Awake; UpdateUnitInfo shows only as many of
    /// them as the card's rarity.
    /// </summary>
    private const int MAX_RARITIES_NUM_CHARA = 5;
    /// <summary>
    /// Shared marker for an empty slot. OnClickItem compares against it by reference, so it must be
    /// this exact instance rather than any new Param.
    /// </summary>
    private static readonly AccessoryModel.Param INVALID_ACCESSORY = new AccessoryModel.Param();
    /// <summary> ベースになるアクセサリーリスト </summary>
    private List<AccessoryModel.Param> m_selectedAccessories = new List<AccessoryModel.Param>();
    /// <summary>
    /// The unit being edited, set in Setup. Resume, IsAccessoriesModified and the discard paths
    /// rebuild the working list from this unit's equipped accessories.
    /// </summary>
    private UnitModel.Param m_EquipUnit;
    /// <summary>
    /// One entry per slot, sized to the slot count in Setup and Resume, holding the list item last
    /// clicked into that slot. CreateEquipUnitNameList reads it to find other units that would lose
    /// an accessory.
    /// </summary>
    private UI_AccessoryListItem[] m_LastSelectedItems;
    private Player m_Player;
    private Transform m_ModelRoot;
    private UILabel m_UnitNameLabel;
    private UILabel m_UnitLvLabel;
    /// <summary>
    /// Filled in Awake from nested children named "Sprite Rarity 1" to "Sprite Rarity 5".
    /// </summary>
    private UISprite[] m_UnitRaritiesSprite = new UISprite[MAX_RARITIES_NUM_CHARA];
    private UISprite m_UnitElmSprite;
    [SerializeField]
    private UI_WeaponIconAdjuster m_WeaponIconAdjuster = new UI_WeaponIconAdjuster();
    [SerializeField]
    private UISprite m_UnitPresentSprite;

    /// <summary>
    /// The enum member names are spliced into child paths in Awake, so renaming a member breaks the
    /// label lookup.
    /// </summary>
    private enum eUnitParam {
        Hp,     //!<HP
        Sp,     //!<SP
        Atk,    //!<ATK
        Def,    //!<DEF
        Hit,    //!<HIT

        MAX
    }

    //UnitParam
    [SerializeField]
    private UISprite m_SpriteAttribute;

    [SerializeField]
    private UIButton[] m_buttonAccessoryIndex;

    [SerializeField]
    private UIButton[] m_buttonAccessoryInfo;

    [SerializeField]
    private UnityEngine.GameObject[] m_selectedCursors;

    [SerializeField]
    private Transform m_selectedButtonCursor;

    [SerializeField]
    private UnityEngine.GameObject m_spriteAccessory2Lock;

    [SerializeField]
    private UILabel m_labelAccessory2Lock;
    /// <summary>
    /// Indexed by eUnitParam. Holds the unit's stats without accessories, while
    /// m_AccessoryParamLabels holds the accessory bonuses for the same stats.
    /// </summary>
    private UILabel[] m_UnitParamLabels = new UILabel[(int)eUnitParam.MAX];
    //アクセサリー情報
    [SerializeField]
    AccessorySkillDrawer[] m_skillDrawers;
    [SerializeField]
    private UILabel[] m_AccessoryParamLabels = new UILabel[(int)eUnitParam.MAX];

    [SerializeField]
    Transform m_autoSkillCursor;

    [SerializeField]
    UISprite m_spriteAutoSkillCursorNo;

    [SerializeField]
    Transform[] m_autoSkillCursorRoots;

    [SerializeField]
    Color m_colorOnDisplayName;

    [SerializeField]
    Color m_colorOnInvalidCombination;

    public Camera m_CameraPlayer;

    /// <summary>
    /// Instantiates the prefab from Resources, parents it and resets its scale and local position
    /// so it sits at the parent's origin. It stores the camera that CleanUp later restores.
    /// </summary>
    public static UI_AccessoryEquipList Create(Transform parent, Camera cameraPlayer)
    {
        GameObject gameObject = Instantiate(Resources.Load("UI/Prefabs/UI_AccessoriesEquipList")) as GameObject;
        gameObject.transform.parent = parent;
        gameObject.transform.localScale = Vector3.one;
        gameObject.transform.localPosition = Vector3.zero;

        UI_AccessoryEquipList ret = gameObject.GetComponent<UI_AccessoryEquipList>();
        ret.m_CameraPlayer = cameraPlayer;
        return ret;
    }
    /// <summary>
    /// 装備中のユーザーユニットID
    /// </summary>
    public ulong UcId { get { return m_EquipUnit == null ? 0 : m_EquipUnit.UcId; } }

    /// <summary>
    /// Model assigned by SetModelParent; CleanUp destroys it.
    /// </summary>
    public Player Player
    {
        get { return m_Player; }
    }

    /// <summary>
    /// Looked up in Awake; it may be missing, which UpdateUnitEquipIcons checks before use.
    /// </summary>
    private Transform m_EquipIconParent;

    /// <summary>
    /// Reads or writes the working-list entry for the slot being edited.
    /// InitializeEquippedAccessory keeps the list at the slot count, so m_currentSelectIndex must
    /// stay below that count.
    /// </summary>
    private AccessoryModel.Param CurrentAccessory
    {
        get { return m_selectedAccessories[m_currentSelectIndex]; }
        set { m_selectedAccessories[m_currentSelectIndex] = value; }
    }

    /// <summary>
    /// Slot currently being edited: 0 for the first, 1 for the second. It is changed only through
    /// SwitchAccessoryIndex.
    /// </summary>
    private int m_currentSelectIndex;
    /// <summary>
    /// Copied from the card's accessoryMaxNum in Setup and Resume; it bounds the slot loops and the
    /// button enabling.
    /// </summary>
    private int m_maxEquipNum;

    //INN_2-57でアイテムにキャラの装備してるアクセサリー
    //アクセサリー備付けかつ複数付け
    private bool IsMultiAccessoriesSupported
    {
        // True when the prefab has slot buttons assigned. Otherwise the screen works as a
        // single-slot editor that tracks only m_TempAccessory.
        get
        {
            return m_buttonAccessoryIndex != null && m_buttonAccessoryIndex.Length > 0;
        }
    }

    /// <summary>
    /// Returns true unconditionally for this screen.
    /// </summary>
    protected override bool UseWaerableFilterOption
    {
        get
        {
            return true;
        }
    }


    /// <summary>
    /// Caches labels and sprites by hierarchy path, so these paths must match the prefab exactly.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        //プレーヤー情報
        Transform trans = gameObject.transform;
        m_UnitNameLabel = trans.FindChild("Anchor UnitName/Sprite Status/Sprite (base_name)/Label Name").GetComponent<UILabel>();
        m_UnitLvLabel = trans.FindChild("Anchor UnitName/Sprite Status/Label LV/Label LV Value").GetComponent<UILabel>();
        string basePath = "Anchor UnitName/Sprite Status/";
        // Each rarity sprite is a child of the previous one, so the path grows: the first is
        // ".../Sprite Status/Sprite Rarity 1", and the second is ".../Sprite Rarity 1/Sprite
        // Rarity 2".
        for (int i = 0; i < m_UnitRaritiesSprite.Length; i++)
        {
            string name = "Sprite Rarity " + (i + 1);
            m_UnitRaritiesSprite[i] = trans.FindChild(basePath + name).GetComponent<UISprite>();
            basePath += name + "/";
        }

        m_UnitElmSprite = trans.FindChild("Anchor UnitName/Sprite Status/Sprite (elm)").GetComponent<UISprite>();

        m_ModelRoot = trans.FindChild("Anchor Model/ModelRoot");

        //ユニットパラメータ
        for (int i = 0; i < (int)eUnitParam.MAX; i++)
        {
            // The enum name picks the row. For Hp this gives ".../Status Hp/Sprite
            // (pl_commonbg)/Label Hp Chara Value" for the unit value and ".../Label Hp Value" for
            // the bonus.
            var eUnitParam = ((eUnitParam)i).ToString();

            basePath = "Anchor UnitParam/Sprite Status BG/Scaler/Status " + eUnitParam + "/Sprite (pl_commonbg)/";
            m_UnitParamLabels[i] = trans.FindChild(basePath + "Label " + eUnitParam + " Chara Value").GetComponent<UILabel>();
            m_AccessoryParamLabels[i] = trans.FindChild(basePath + "Label " + eUnitParam + " Value").GetComponent<UILabel>();
        }

        m_EquipIconParent = base.transform.FindChild("Anchor UnitName/Sprite Status/Sprite Equip");
    }

    /// <summary>
    /// Refreshes one selection cursor per slot, whether or not that slot is the one being edited.
    /// </summary>
    protected override void UpdateSelectIcons()
    {
        for (int arrow = 0, iArrowsNum = m_selectedCursors.Length; arrow < iArrowsNum; arrow++)
        {
            UpdateSelectedCursor(arrow);
        }
    }

    /// <summary>
    /// Shows the slot's cursor over the list item holding the same accessory, matched by uaId. The
    /// cursor is hidden when the slot index lies outside the working list or the accessory is not
    /// among the items currently built.
    /// </summary>
    private void UpdateSelectedCursor(int index)
    {
        if (!Util.Within(m_selectedAccessories, index))
        {
            m_selectedCursors[index].SetActive(false);
            return;
        }

        AccessoryModel.Param accessory = m_selectedAccessories[index];
        for (int i = 0; i < m_AccessoryItemList.Count; i++)
        {
            if (m_AccessoryItemList[i].m_Accessory.uaId != accessory.uaId)
            {
                continue;
            }

            // 選択中のアクセサリーアイテムと同じなので、カーソルを表示して終了
            m_selectedCursors[index].transform.localPosition = m_AccessoryItemList[i].transform.localPosition;
            // Only the first matching item gets the cursor.
            m_selectedCursors[index].SetActive(true);
            return;
        }

        // 表示されていないので、OFFにする
        m_selectedCursors[index].SetActive(false);
        return;
    }

    // 備付け系画面で必要
    protected override void OnSetupAccessoryList()
    {
        // リスト用ボタン押す
        SetButtonItemCallback(OnClickItem, OnClickItem);

        // カーソル
        UpdateArrowCursor();

        //アクセサリーの装備条件を満たすユニットの装備リストを再設定
        UpdateAccessoriesWhetherCanEquip();
    }

    /// <summary>
    /// アイテムを押したときのイベント
    /// </summary>
    /// <param name="item"></param>
    private void OnClickItem(UI_AccessoryListItem item)
    {
        // 探索チェック
        if (item.m_EquipedUnit != null && item.m_EquipedUnit.Card.IsInExplore)
        {
            // An accessory held by a unit that is out exploring cannot be taken. The user gets an
            // OK dialog and the selection stays unchanged.
            string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_DISABLE_WEAPON_EXPLORE_CARD);
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null, false);
            return;
        }

        //他の欄に装備してないかチェック
        for (int i = 0, iEquipNum = m_selectedAccessories.Count; i < iEquipNum; i++)
        {
            // The slot being edited is skipped, so clicking its own accessory can still reach the
            // toggle below.
            if (m_currentSelectIndex == i)
            {
                continue;
            }

            // An accessory already placed in another slot cannot be picked again for this one; the
            // click is ignored.
            if (m_selectedAccessories[i].uaId == item.m_Accessory.uaId)
            {
                //選択しようとしてるアクセサリーが他に装備されているので
                //選択不可となる
                return;
            }
        }

        //まずtempに入れます
        if (m_TempAccessory == null)
        {
            // With no temp yet, the clicked accessory is taken directly.
            m_TempAccessory = item.m_Accessory;
        }
        //前回選択したのと違う場合
        else if (m_TempAccessory.uaId != item.m_Accessory.uaId)
        {
            // A different item replaces the temp and is remembered for this slot, so its current
            // owner can be named in the overwrite dialog.
            m_TempAccessory = item.m_Accessory;

            m_LastSelectedItems[m_currentSelectIndex] = item;
        }
        else
        {
            // Clicking the same item again clears the slot: the temp becomes the empty marker and
            // no item is remembered.
            m_LastSelectedItems[m_currentSelectIndex] = null;
            m_TempAccessory = INVALID_ACCESSORY;
        }

        // Reference check against the shared empty marker, set by the toggle branch above.
        if (m_TempAccessory == INVALID_ACCESSORY)
        {
            // The current slot becomes empty.
            CurrentAccessory = INVALID_ACCESSORY;
        }
        else if (m_selectedAccessories.Exists(a => a.uaId == m_TempAccessory.uaId))
        {
            //選択中のアクセサリーは交換するようにする
            int index = m_selectedAccessories.FindIndex(a => a.uaId == m_TempAccessory.uaId);
            // When the accessory already sits at some index of the working list, that entry and
            // the current slot swap contents, and that index's cursor is refreshed.
            AccessoryModel.Param temp = m_selectedAccessories[index];
            m_selectedAccessories[index] = CurrentAccessory;
            CurrentAccessory = temp;
            UpdateSelectedCursor(index);
        }
        else
        {
            // Otherwise the accessory simply goes into the current slot.
            CurrentAccessory = m_TempAccessory;
        }

        // パラメータの反映
        UpdateAccessoryInfo();

        // 装備できないアクセサリーをグレーアウト
        UpdateAccessoriesWhetherCanEquip();

        // The order matters here: the info panel, greying and cursor all read the working list
        // updated above before the decide button is enabled by IsValidCombination.
        UpdateSelectedCursor(m_currentSelectIndex);

        //決定ボタンを有効にする
        SetButtonOKEnableWithTextNoChange(IsValidCombination());

        UpdateButtonFavorite();
    }

    /// <summary>
    /// Clears and refills the list with exactly accessoryMaxNum entries, padding with the empty
    /// marker. With two slots and one equipped accessory A, the list becomes [A, empty]. All slot
    /// indexing relies on this length.
    /// </summary>
    private void InitializeEquippedAccessory(UnitModel.Param param, List<AccessoryModel.Param> accessoryList)
    {
        accessoryList.Clear();
        // If the card allows zero slots, the list stays empty.
        for (int i = 0; i < param.Card.accessoryMaxNum; i++)
        {
            AccessoryModel.Param temp = param.Accessories.Count <= i ? INVALID_ACCESSORY : param.Accessories[i];
            accessoryList.Add(temp);
        }
    }

    // 備付け系画面で必要
    public void Setup(UnitModel.Param editUnit, int index)
    {
        //プレーヤー情報
        m_UnitElmSprite.spriteName = editUnit.Card.GetWeaponIconSpriteName();
        // The element sprite is given its name first, then the adjuster sizes it for this card.
        m_WeaponIconAdjuster.Apply(editUnit.Card, m_UnitElmSprite);

        // Must be set before the calls below, which all read m_EquipUnit.
        m_EquipUnit = editUnit;

        //アクセサリーの情報
        //Accessories 編成外のときはここに代入する
        InitializeEquippedAccessory(editUnit, m_selectedAccessories);
        // m_maxEquipNum and m_LastSelectedItems have to exist before SwitchAccessoryIndex runs,
        // because it enables buttons by slot count.
        m_maxEquipNum = editUnit.Card.accessoryMaxNum;

        m_LastSelectedItems = new UI_AccessoryListItem[m_maxEquipNum];

        //複数
        if (IsMultiAccessoriesSupported)
        {
            // With only one slot the second slot is shown as locked. The lock message depends on
            // the card's excludeFlag.
            SetupAccessory2Lock(m_maxEquipNum == 1, editUnit.Card.excludeFlag != 0);

            SwitchAccessoryIndex(index);
        }
        //単一
        else
        {
            // In single-slot mode the temp is just the accessory in slot 0, because
            // m_currentSelectIndex is not changed here.
            m_TempAccessory = CurrentAccessory;
        }

        //アイテムを保持するリスト
        List<AccessoryModel.Param> itemList = new List<AccessoryModel.Param>();
        // Builds a fresh list from the player's stock, so the base list works on its own copy of
        // the references.
        foreach (AccessoryModel.Param accessory in Singleton<GlobalDataManager>.I.m_Player.stockAccessories)
        {
            itemList.Add(accessory);
        }

        //選択してるアクセサリがどのページに配置されているかを計算
        int index2 = 0;
        // The sort is run here only to find which page shows the selected accessory.
        List<AccessoryModel.Param> sortedList = sortExecute(itemList);
        // index2 counts the sorted entries before the selected one, and dividing by 12 gives a
        // zero-based page. Positions 0 to 11 give page 0, and 12 to 23 give page 1. If the
        // accessory is not found, index2 ends at the list count. When the temp has no positive
        // aId, the list opens on page 0.
        if (m_TempAccessory.aId > 0)
        {
            //選択してるアクセサリがどこにあるか
            foreach (AccessoryModel.Param accessory in sortedList)
            {
                if (accessory.uaId == m_TempAccessory.uaId)
                {
                    break;
                }

                ++index2;
            }

            //ページ計算
            //上で取ったINDEXは1ベースです。
            m_CurrentListPageNum = index2 / 12;
        }
        else
        {
            m_CurrentListPageNum = 0;
        }

        // The base Setup builds the list items for the page chosen above. The layout updates below
        // depend on those items existing.
        Setup(itemList, m_EquipUnit);

        //レイアウト
        UpdateUnitInfo();

        UpdatePresentIcon();

        UpdateAccessoryInfo();

        UpdateSelectIcons();

        UpdateUnitEquipIcons();

        // elementType selects the attribute icon; zero or less hides it.
        SetupAttributeIcon(editUnit.Card.elementType);
    }

    //二つ目枠関係
    private void SetupAccessory2Lock(bool isLock, bool isExclude)
    {
        // The lock sprite and label are shown or hidden together.
        m_spriteAccessory2Lock.gameObject.SetActive(isLock);
        m_labelAccessory2Lock.gameObject.SetActive(isLock);
        if (isLock)
        {
            // The lock text depends on excludeFlag: nonzero shows the exclusion message, zero
            // shows the skill requirement message.
            Message.Common_msg msgID = isExclude ? Message.Common_msg.EXCLUDE_ACCESSORY2 : Message.Common_msg.NEED_SKILL_ACESSORY2;
            m_labelAccessory2Lock.text = Singleton<MessageManager>.I.GetMessage(msgID);
        }

        // Only the second slot button's disabled tint changes; SwitchAccessoryIndex already
        // disables it when the slot count is 1.
        m_buttonAccessoryIndex[1].disabledColor = isLock ? Color.gray : Color.white;
    }

    /// <summary>
    /// Rebuilds the whole screen state from the unit's actual equipment when the screen comes back,
    /// discarding any unsaved edits and the pending favorite flag.
    /// </summary>
    public override void Resume()
    {
        base.Resume();

        m_HasUpdateFavorite = false;

        //スキルドローワーを初期化
        for (int i = 0, iSkillDrawersNum = Util.Size(m_skillDrawers); i < iSkillDrawersNum; i++)
        {
            // Every skill drawer is cleared first, so a drawer for a slot the unit no longer has
            // shows nothing stale.
            m_skillDrawers[i].SetAccessory(INVALID_ACCESSORY);
        }

        //アクセサリの情報取得
        InitializeEquippedAccessory(m_EquipUnit, m_selectedAccessories);
        // The same order as Setup: the working list and slot count come first, then the per-slot
        // arrays, then the slot switch.
        m_maxEquipNum = m_EquipUnit.Card.accessoryMaxNum;

        m_LastSelectedItems = new UI_AccessoryListItem[m_maxEquipNum];

        //複数
        if (IsMultiAccessoriesSupported)
        {
            SetupAccessory2Lock(m_maxEquipNum == 1, m_EquipUnit.Card.excludeFlag != 0);

            SwitchAccessoryIndex(m_currentSelectIndex);
        }
        //単一
        else
        {
            m_TempAccessory = CurrentAccessory;
        }

        //決定ボタンを有効にする
        SetButtonOKEnableWithTextNoChange(IsValidCombination());

        // Collects every unit from all decks whose uaId is not "0", meaning units with a
        // first-slot accessory; GetEquipedUnit below uses this to find owners.
        m_UnitList.Clear();
        Singleton<GlobalDataManager>.I.m_Player.decks.ForEach(deck =>
        {
            IEnumerable<UnitModel.Param> validUnits = deck.units.Where(u => u.uaId != "0");
            m_UnitList.AddRange(validUnits);
        });
        // Passive skills are rebuilt with false before the stat labels read the unit's skilled
        // values.
        m_EquipUnit.SetupPassiveSkill(false);

        UpdateUnitInfo();
        UpdateAccessoryInfo();

        //アクセサリーの装備状態を反映
        for (int i = 0; i < m_AccessoryItemList.Count; i++)
        {
            AccessoryModel.Param accessory = m_AccessoryItemList[i].m_Accessory;
            UnitModel.Param equipedUnit = GetEquipedUnit(accessory);
            m_AccessoryItemList[i].SetEquiped(equipedUnit != null, equipedUnit);
            m_AccessoryItemList[i].SetFavorite(accessory.favorite);
        }

        UpdateSelectIcons();

        UpdateButtonFavorite();

        // 装備アイコン
        UpdateUnitEquipIcons();
    }

    /// <summary>
    /// Fills the name, level, rarity stars and the five stats without accessories.
    /// </summary>
    private void UpdateUnitInfo()
    {
        m_UnitNameLabel.text = m_EquipUnit.Name;
        m_UnitLvLabel.text = m_EquipUnit.Level.ToString();

        for (int i = 0; i < m_UnitRaritiesSprite.Count(); i++)
        {
            // Stars are shown up to the rarity count. Rarity 3 shows sprites 0 to 2 and hides 3
            // and 4.
            if (i < m_EquipUnit.Card.rarity)
            {
                m_UnitRaritiesSprite[i].gameObject.SetActive(true);
                m_UnitRaritiesSprite[i].spriteName = m_EquipUnit.Card.GetRaritySpriteName();
            }
            else
            {
                m_UnitRaritiesSprite[i].gameObject.SetActive(false);
            }
        }

        m_UnitParamLabels[(int)eUnitParam.Hp].text = m_EquipUnit.SkilledHPWithoutAcs.ToString();
        m_UnitParamLabels[(int)eUnitParam.Sp].text = m_EquipUnit.SkilledSPWithoutAcs.ToString();
        m_UnitParamLabels[(int)eUnitParam.Atk].text = m_EquipUnit.SkilledAtkWithoutAcs.ToString();
        m_UnitParamLabels[(int)eUnitParam.Def].text = m_EquipUnit.SkilledDefWithoutAcs.ToString();
        m_UnitParamLabels[(int)eUnitParam.Hit].text = m_EquipUnit.SkilledHitWithoutAcs.ToString();
    }

    /// <summary>
    /// Updates the name line, the stat bonuses and the skill panels from the working list.
    /// </summary>
    private void UpdateAccessoryInfo()
    {
        //複数可の場合は、各装備している情報で判断する
        if (!IsValidCombination())
        {
            // When two selected accessories overlap in category, the name line shows a warning in
            // the invalid colour instead of the accessory name.
            m_AccessoryNameLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCESSORY_CANNOT_EQUIP_SAME_CATEGORY);
            m_AccessoryNameLabel.color = m_colorOnInvalidCombination;
        }
        else
        {
            // A null temp shows an empty name.
            m_AccessoryNameLabel.text = m_TempAccessory == null ? string.Empty : m_TempAccessory.name;
            m_AccessoryNameLabel.color = m_colorOnDisplayName;
        }

        // The bonuses are computed from all slots of the working list together, at the card's
        // advanced job level.
        CardModel.Param accParam = m_EquipUnit.GetAccessoriesAddParameter(m_selectedAccessories, m_EquipUnit.Card.advancedJobInfo.level);
        // Non-negative values get a leading plus: hp 0 shows "+0", hp 12 shows "+12", hp -5 shows
        // "-5".
        m_AccessoryParamLabels[(int)eUnitParam.Hp].text = (int)accParam.hp < 0 ? accParam.hp.ToString() : "+" + accParam.hp.ToString();
        m_AccessoryParamLabels[(int)eUnitParam.Sp].text = (int)accParam.sp < 0 ? accParam.sp.ToString() : "+" + accParam.sp.ToString();
        m_AccessoryParamLabels[(int)eUnitParam.Atk].text = (int)accParam.atk < 0 ? accParam.atk.ToString() : "+" + accParam.atk.ToString();
        m_AccessoryParamLabels[(int)eUnitParam.Def].text = (int)accParam.def < 0 ? accParam.def.ToString() : "+" + accParam.def.ToString();
        m_AccessoryParamLabels[(int)eUnitParam.Hit].text = (int)accParam.hit < 0 ? accParam.hit.ToString() : "+" + accParam.hit.ToString();

        //複数可の場合は、各装備している情報で判断する
        if (IsMultiAccessoriesSupported)
        {
            // Validity is checked once for all slots before the loop.
            bool invalidCombination = !IsValidCombination();
            for (int i = 0; i < m_maxEquipNum; i++)
            {
                // One drawer per slot, so m_skillDrawers needs at least m_maxEquipNum entries.
                m_skillDrawers[i].SetAccessory(m_selectedAccessories[i]);

                // Only the slot being edited is forced red, even though the overlap involves at
                // least one other slot.
                if (invalidCombination && i == m_currentSelectIndex)
                {
                    // 不正な組み合わせなので、カテゴリ重複カラーを無条件で適用する
                    m_skillDrawers[i].ForceSetLabelColor(Color.red);
                }
            }
        }
        //単体の場合は素直に一つのアクセサリの情報のみ更新
        else
        {
            // In single-slot mode only the temp accessory's passive skill is shown, for this
            // card's cId.
            UpdatePassiveSkillInfo(m_TempAccessory, m_EquipUnit.Card.cId);
        }
    }

    /// <summary>
    /// プレイヤーのモデルを親を設定
    /// </summary>
    /// <param name="player"></param>
    /// <param name="pos"></param>
    public void SetModelParent(Player player, Vector3 pos)
    {
        // A null player is stored as is and parents nothing; CleanUp checks for null before
        // destroying.
        m_Player = player;
        if (m_Player != null)
        {
            m_Player.gameObject.transform.parent = m_ModelRoot.transform;
            m_Player.gameObject.transform.localPosition = pos;
        }
    }

    /// <summary>
    /// アクセサリーのデータが更新されていると true 
    /// 戻り値 : true = 潔ユニットの装備中のアクセサリーに更新がある
    /// </summary>
    /// <returns></returns>
    private bool IsAccessoriesModified()
    {
        // A null temp counts as unchanged, so no confirmation is shown.
        if (m_TempAccessory == null)
        {
            return false;
        }

        // The comparison list is built fresh from the unit, with the same padding as the working
        // list.
        List<AccessoryModel.Param> equippingAccessories = new List<AccessoryModel.Param>();
        InitializeEquippedAccessory(m_EquipUnit, equippingAccessories);

        // True when the working list differs from the unit's equipment according to
        // AccessoryModel.IsSame.
        return !AccessoryModel.IsSame(m_selectedAccessories, equippingAccessories);
    }

    /// <summary>
    /// Checks every pair of selected accessories once with IsPositiveCategoryOverlapped; any
    /// overlap makes the combination invalid. With zero or one entry, the result is true.
    /// </summary>
    private bool IsValidCombination()
    {
        // Util.Size is used for the count, and the inner loop starts after leftIndex so each pair
        // is tested once.
        for (int leftIndex = 0, sizeOfSelectedAccessories = Util.Size(m_selectedAccessories); leftIndex < sizeOfSelectedAccessories; ++leftIndex)
        {
            AccessoryModel.Param leftAccessory = m_selectedAccessories[leftIndex];

            for (int rightIndex = leftIndex + 1; rightIndex < sizeOfSelectedAccessories; ++rightIndex)
            {
                if (leftAccessory.IsPositiveCategoryOverlapped(m_selectedAccessories[rightIndex]))
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// 他ユニットに装備しているアクセサリの装備なしを促す個別メッセージの作成
    /// INN 2-57で使用
    /// </summary>
    /// <returns></returns>
    private List<string> CreateEquipUnitNameList()
    {
        //重複回避のためにListを使う
        List<UnitModel.Param> equipedUnits = new List<UnitModel.Param>(m_maxEquipNum);
        // Walks the items clicked this session, not the working list, so accessories already owned
        // before opening add no names.
        for (int i = 0; i < m_maxEquipNum; i++)
        {
            //今回選んだアクセサリ
            UnitModel.Param equipedUnit = (m_LastSelectedItems[i] == null) ? null : m_LastSelectedItems[i].m_EquipedUnit;
            // Slots with no remembered item are skipped.
            if (equipedUnit == null)
            {
                continue;
            }
            //編成外はスキップ
            if (equipedUnit.ucId == "0")
            {
                // A ucId of "0" is skipped.
                continue;
            }

            //対象ユニットと同一の場合はスキップ
            if (equipedUnit.ucId == m_EquipUnit.ucId)
            {
                // The unit being edited is skipped, since moving its own accessory between slots
                // takes nothing from another unit.
                continue;
            }

            //すでに同じユニットが装着してるのは無視
            if (!equipedUnits.Contains(equipedUnit))
            {
                // Each unit is listed once even when it gives up accessories from two slots.
                equipedUnits.Add(equipedUnit);
            }
        }

        // The result is one name per affected unit, in slot order.
        List<string> unitNameList = new List<string>(m_maxEquipNum);
        for (int i = 0; i < equipedUnits.Count; i++)
        {
            //装備しているアクセサリを外すユニットのリストを追加
            unitNameList.Add(equipedUnits[i].Name);
        }

        //リストを返す
        return unitNameList;
    }

    // 確認ダイアログの表示
    private void ProcessEquipedAccessory(System.Action onComplete)
    {
        //変更がない場合はそのまま終了
        if (!IsAccessoriesModified())
        {
            // Without changes, the callback runs at once and no dialog opens.
            Util.SafeInvoke(onComplete);
            return;
        }

        // With changes, onComplete runs only after any overwrite confirmation.
        ProcessCheckEquipAccessoryOverwrite(onComplete);
    }

    //確認ダイアログの表示
    //onCancelは任意です
    //決定押したらonExecuteは実行される
    //キャンセル押したらonCancelが実行される
    private void ProcessCheckEquipAccessoryOverwrite(System.Action onExecute, System.Action onCancel = null)
    {
        //INN 2-57でアイテムにキャラの装備してるアクセサリー
        //アクセサリーが他のやつに装着している場合
        List<string> unitNameList = CreateEquipUnitNameList();
        // When no other unit loses an accessory, onExecute runs immediately with no dialog.
        if (Util.Empty(unitNameList))
        {
            Util.SafeInvoke(onExecute);
            return;
        }

        StringBuilder retMessage = new StringBuilder();

        // Names are joined with line breaks and no trailing break. For two units the text is "A",
        // a new line, then "B".
        for (int i = 0; i < unitNameList.Count; i++)
        {
            if (i > 0)
            {
                retMessage.AppendLine();
            }
            retMessage.Append(unitNameList[i]);
        }

        // The joined names fill the placeholder of the swap confirmation message.
        string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCESSORY_EQUIP_CONFIRM_SWAP), retMessage.ToString());

        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, (Dialog.Result sel) =>
        {
            // 他キャラから外されるのでキャンセル
            if (sel == Dialog.Result.No)
            {
                // Only No runs onCancel; onCancel may be null.
                Util.SafeInvoke(onCancel);
                return;
            }

            // Every result other than No proceeds with onExecute.
            Util.SafeInvoke(onExecute);
        });
    }

    /// <summary>
    /// 画面を閉じる前に行いたい唯一の設定…視点を戻却すること！
    /// </summary>
    public void CleanUp()
    {
        // The camera's projection and obliqueness are reset only when a camera was given to
        // Create.
        if (m_CameraPlayer != null)
        {
            m_CameraPlayer.ResetProjectionMatrix();
            FieldCamera.SetObliqueness(m_CameraPlayer, 0f, 0f);
        }

        if (m_Player != null)
        {
            // Destroys the model handed over by SetModelParent.
            Destroy(m_Player.gameObject);
        }

        //リスト破棄
        ClearList();
    }

    /// <summary>
    /// ボタンリスナー
    /// </summary>
    /// <param name="buttonObj"></param>
    public override void OnButton(GameObject buttonObj)
    {
        // Clicks are ignored while a common dialog is open, so a second action cannot start behind
        // a pending confirmation.
        if (Singleton<UIManager>.IsValid() && Singleton<UIManager>.I.CommonUI.IsOpenDialog())
        {
            return;
        }

        // Clicks are also ignored during page movement.
        if (m_IsMovingPage)
        {
            return;
        }

        base.OnButton(buttonObj);

        // The check is repeated because the base handler may itself start a page move for this
        // button.
        if (m_IsMovingPage)
        {
            return;
        }

        string buttonName = buttonObj.name;
        switch (buttonName)
        {
            case "Button Decide":
                DecideEvent();
                break;

            case "Button Cancel":
                CancelEvent(false);
                break;

            case "Button Favorite":
                SetFavorite(true);
                break;

            case "Button UnFavorite":
                SetFavorite(false);
                break;

            case "Button Weapon":
                SwitchWeaponEvent();
                break;

            // The slot buttons and their backgrounds both select a slot; choosing the slot already
            // being edited does nothing.
            case "ButtonAccessory1":
            case "SpriteBGAccessory1":
                if (m_currentSelectIndex != 0)
                {
                    SwitchAccessoryIndex(0);
                }
                break;

            case "ButtonAccessory2":
            case "SpriteBGAccessory2":
                if (m_currentSelectIndex != 1)
                {
                    SwitchAccessoryIndex(1);
                }
                break;
        }
    }

    /// <summary>
    /// Sort settings for this screen come from the shared save data's equipment entry.
    /// </summary>
    protected override GlobalDataManager.CommonSaveData.AccessorySort getSortInfo()
    {
        return Singleton<GlobalDataManager>.I.m_CommonSaveData.accessorySorts.equipment;
    }

    /// <summary>
    /// Makes the given slot the one being edited and refreshes everything tied to it. Index must be
    /// below the working-list count, since the temp is read from that slot.
    /// </summary>
    void SwitchAccessoryIndex(int index)
    {
        //自分のボタンに関してはfalseせず何をやっても反応なしにして、他のボタンは有効にする
        for (int arrow = 0, iArrowsNum = m_buttonAccessoryIndex.Length; arrow < iArrowsNum; arrow++)
        {
            // A button is enabled only for other slots within the slot count. With two slots and
            // index 0, button 0 is disabled and button 1 is enabled; with one slot, both are
            // disabled.
            bool newState = (arrow != index) && (arrow < m_maxEquipNum); //現在押したボタン以外trueにする
            m_buttonAccessoryIndex[arrow].isEnabled = newState;
            m_buttonAccessoryInfo[arrow].isEnabled = newState;
        }

        m_currentSelectIndex = index;
        // The temp must be set before UpdateList, which uses it to choose the page.
        m_TempAccessory = m_selectedAccessories[m_currentSelectIndex];

        // The list is rebuilt first so the cursors and greying below apply to the new page's
        // items.
        UpdateList();

        UpdateSelectIcons();

        UpdateAccessoriesWhetherCanEquip();

        UpdateAccessoryInfo();

        UpdateButtonFavorite();

        // The cursors are reparented without keeping world position, so they take the target's
        // local layout.
        m_selectedButtonCursor.SetParent(m_buttonAccessoryIndex[m_currentSelectIndex].transform, false);

        m_autoSkillCursor.SetParent(m_autoSkillCursorRoots[m_currentSelectIndex], false);
        // Slot 0 shows sprite "accessory_1", and slot 1 shows "accessory_2".
        m_spriteAutoSkillCursorNo.spriteName = string.Format("accessory_{0}", m_currentSelectIndex + 1);

    }

    /// <summary>
    /// Rebuilds the stock list on the page holding the temp accessory, with the same paging
    /// arithmetic as Setup, but passes no unit to the base Setup.
    /// </summary>
    void UpdateList()
    {
        //アイテムを保持するリスト
        List<AccessoryModel.Param> itemList = new List<AccessoryModel.Param>();
        foreach (AccessoryModel.Param accessory in Singleton<GlobalDataManager>.I.m_Player.stockAccessories)
        {
            itemList.Add(accessory);
        }
        //選択してるアクセサリがどのページに配置されているかを計算
        int index2 = 0;
        List<AccessoryModel.Param> sortedList = sortExecute(itemList);
        if (m_TempAccessory.aId > 0)
        {
            //選択してるアクセサリがどこにあるか
            foreach (AccessoryModel.Param accessory in sortedList)
            {
                if (accessory.uaId == m_TempAccessory.uaId)
                {
                    break;
                }
                ++index2;
            }
            //ページ計算
            //上で取ったINDEXは1ベースです。
            m_CurrentListPageNum = index2 / 12;
        }
        else
        {
            // A temp with no positive aId opens page 0.
            m_CurrentListPageNum = 0;
        }

        Setup(itemList, null);
    }

    /// <summary>
    /// Raises the frontal collider while closing so other input is blocked. The m_IsClosing guard
    /// keeps a second Close from starting another ease-out.
    /// </summary>
    public override void Close()
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;

        // The base close runs on every call; only the ease-out is guarded.
        base.Close();

        if (m_IsClosing)
        {
            return;
        }

        m_IsClosing = true;

        StartCoroutine(CloseEaseOutRoutine(OnFinishCloseEaseOutRoutine));
    }

    /// <summary>
    /// Runs after the ease-out. It hides the cursors, stops coroutines, restores the collider and
    /// calls the close callback with the working list, after sending favorite changes if any were
    /// made.
    /// </summary>
    private void OnFinishCloseEaseOutRoutine()
    {
        for (int i = 0, cursorNum = m_selectedCursors.Length; i < cursorNum; i++)
        {
            m_selectedCursors[i].SetActive(false);
        }

        // 二重押しで起こるコルーチン上での指定なしNull参照対策
        StopAllCoroutines();

        // The callback captures the field and is built before CleanUp; the list is read when it
        // runs.
        System.Action act = () => Util.SafeInvoke(m_OnClose, m_selectedAccessories);

        // CleanUp must follow StopAllCoroutines so no running routine touches the destroyed model
        // or cleared list.
        CleanUp();

        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
        Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;

        // Pending favorite changes are sent first, and the close callback runs when that request
        // completes.
        if (m_HasUpdateFavorite)
        {
            RequestAccessoryUpdateFavorite(act);
        }
        else
        {
            act();
        }
    }

    /// <summary>
    /// Decide saves through the close callback once any overwrite confirmation is accepted; with no
    /// changes it just closes.
    /// </summary>
    private void DecideEvent()
    {
        ProcessEquipedAccessory(Close);
    }

    public void CancelEvent(bool forceClose = false)
    {
        // 内部データチェックを挟みたくない場合
        if (forceClose || !IsAccessoriesModified()) // 変更がない
        {
            // 変更がなくても初期化
            InitializeEquippedAccessory(m_EquipUnit, m_selectedAccessories);

            //戻る
            Close();
            // Forced or unchanged, the working list is reset to the unit's equipment before
            // closing, so the callback gets the original accessories.
            return;
        }

        // With a valid combination, the user is asked whether to keep the changes; otherwise only
        // a discard prompt is offered.
        if (IsValidCombination())
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_ACCESSORY_CHANGE_CONFIRM), (Dialog.Result sel) =>
            {
                // Any answer other than Yes discards the changes and closes.
                if (sel != Dialog.Result.Yes)
                {
                    // 装備内容の破棄
                    InitializeEquippedAccessory(m_EquipUnit, m_selectedAccessories);

                    // Closing after the reset passes the original accessories to the close
                    // callback.
                    Close();
                    return;
                }

                // 外されるユニットがあったら更新前にダイアログで確認させる
                ProcessCheckEquipAccessoryOverwrite(Close); // NO選択時にユニットの装備を元に戻すので処理なし
            });
        }
        else
        {
            // Invalid combinations cannot be saved: Yes discards and closes, and No leaves the
            // screen open for more editing.
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCESSORY_CONFIRM_DISCARD), (Dialog.Result sel) =>
            {
                // 装備内容の破棄し、終了
                if (sel == Dialog.Result.Yes)
                {
                    // 装備内容の破棄
                    InitializeEquippedAccessory(m_EquipUnit, m_selectedAccessories);
                    Close();
                    return;
                }
            });
        }
    }

    /// <summary>
    /// シーン遷移時にイベントをハンドリングするインターフェース
    /// 変更した備付けアイテムがある場合のダイアログの積極的編集操作
    /// </summary>
    /// <param name="onChange"></param>
    public void OnChangeScene(System.Action onChange)
    {
        //変更がない場合はシーン変更
        if (!IsAccessoriesModified())
        {
            // With no changes, the close callback is replaced so closing just continues the scene
            // change.
            m_OnClose = (a) =>
            {
                Util.SafeInvoke(onChange);
            };
            Close();
            return;
        }

        // Same dialog flow as CancelEvent, but every path that closes also continues the scene
        // change.
        if (IsValidCombination())
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_ACCESSORY_CHANGE_CONFIRM), (Dialog.Result sel) =>
            {
                if (sel != Dialog.Result.Yes)
                {
                    // 装備内容の破棄
                    InitializeEquippedAccessory(m_EquipUnit, m_selectedAccessories);
                    // Declining keeps the unit's original accessories and still moves to the next
                    // scene.
                    m_OnClose = (a) =>
                    {
                        Util.SafeInvoke(onChange);
                    };
                    Close();
                }
                else
                {
                    // 外されるユニットがあったら更新前にダイアログで確認させる
                    ProcessCheckEquipAccessoryOverwrite(
                        // 本来のキャラクター交代画面に遷移する
                        () =>
                        {
                            // After the overwrite check, the helper is given onChange for both
                            // completion and failure, so the scene change goes ahead either way.
                            SetupDelegatesForChangeScene(onChange, onChange);
                            Close();
                        },
                        // 備付け画面から離れたらフロント裏のコライダーを正しい値に修復
                        () =>
                        {
                            // If the user refuses to take accessories from other units, the screen
                            // stays and the frontal collider is turned back off.
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        }
                    );
                }
            });
        }
        else
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCESSORY_CONFIRM_DISCARD), (Dialog.Result sel) =>
            {
                if (sel == Dialog.Result.Yes)
                {
                    // 装備内容の破棄
                    InitializeEquippedAccessory(m_EquipUnit, m_selectedAccessories);
                    // Yes on the discard prompt resets and leaves; No keeps the screen and only
                    // restores the collider.
                    m_OnClose = (a) =>
                    {
                        Util.SafeInvoke(onChange);
                    };
                    Close();
                    return;
                }

                // 備付け画面から離れたらフロント裏のコライダーを正しい値に修復
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            });
        }
    }

    /// <summary>
    /// シーン遷移時のハンドリング
    /// 変更した備付けアイテムがある場合のフローをハンドリングするデリゲートをセットアップするユーティリティー
    /// </summary>
    private void SetupDelegatesForChangeScene(System.Action onComplete, System.Action onFailed)
    {
        // Bundles this screen, the edited unit and both outcome callbacks for AccessoryEditHelper.
        AccessoryEditHelper.Argument argument = new AccessoryEditHelper.Argument
        {
            ui = this,
            editUnit = m_EquipUnit,
            onComplete = onComplete,
            onFailed = onFailed
        };

        AccessoryEditHelper.SetOnClose(argument);
    }

    /// <summary>
    /// Pending favorite changes are sent before the weapon switch flow, which runs when the request
    /// completes.
    /// </summary>
    private void SwitchWeaponEvent()
    {
        if (m_HasUpdateFavorite)
        {
            RequestAccessoryUpdateFavorite(ProcessSwitchWeaponEvent);
        }
        else
        {
            ProcessSwitchWeaponEvent();
        }
    }

    // お気に入り変更を反映してから使いたいので分離した
    private void ProcessSwitchWeaponEvent()
    {
        // With nothing changed, control goes straight to the weapon switch callback.
        if (!IsAccessoriesModified()) //変更がなければ普通に画面遷移
        {
            Util.SafeInvoke(m_OnSwitchWeapon);
        }
        else if (IsValidCombination())
        {
            // Yes saves through m_OnUpdateAccessory after any overwrite confirmation; No reverts
            // and switches.
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_ACCESSORY_CHANGE_CONFIRM), (Dialog.Result sel) =>
            {
                //変更を保存する場合
                if (sel == Dialog.Result.Yes)
                {
                    ProcessCheckEquipAccessoryOverwrite(delegate ()
                    {
                        // m_OnUpdateAccessory is called directly, so it must be assigned before
                        // this path runs.
                        m_OnUpdateAccessory(m_selectedAccessories);
                    });
                }
                else //変更を保存しない場合
                {
                    //セットしてたアクセサリを保存前に戻す
                    InitializeEquippedAccessory(m_EquipUnit, m_selectedAccessories);
                    // After the reset, slot 0 becomes the temp and the cursors are redrawn before
                    // leaving.
                    m_TempAccessory = m_selectedAccessories[0];
                    UpdateSelectIcons();

                    //画面遷移
                    m_OnSwitchWeapon();
                }
            });
        }
        else
        {
            // With an invalid combination only discarding is offered; No leaves the screen
            // unchanged.
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCESSORY_CONFIRM_DISCARD), (Dialog.Result sel) =>
            {
                if (sel == Dialog.Result.Yes)
                {
                    //セットしてたアクセサリを保存前に戻す
                    InitializeEquippedAccessory(m_EquipUnit, m_selectedAccessories);
                    m_TempAccessory = m_selectedAccessories[0];
                    UpdateSelectIcons();

                    //画面遷移
                    Util.SafeInvoke(m_OnSwitchWeapon);
                }
            });
        }
    }

    /// <summary>
    /// Sets the weapon and two accessory indicator sprites from the unit's current equipment, not
    /// the working list. Each child sprite is optional.
    /// </summary>
    public void UpdateUnitEquipIcons()
    {
        if (m_EquipIconParent == null)
        {
            return;
        }

        string spritePath = string.Empty;

        Transform weaponIcon = m_EquipIconParent.FindChild("Sprite Equip Weapon");
        if (weaponIcon != null)
        {
            // A missing weapon or a UwId of zero or less shows "pl_equip_wep"; otherwise
            // "icn_equip_wep".
            if (m_EquipUnit.Weapon == null || m_EquipUnit.Weapon.UwId <= 0)
            {
                spritePath = "pl_equip_wep";
            }
            else
            {
                spritePath = "icn_equip_wep";
            }

            weaponIcon.GetComponent<UISprite>().spriteName = spritePath;
        }

        Transform accessory1Icon = m_EquipIconParent.FindChild("Sprite Equip Accessory");
        if (accessory1Icon != null)
        {
            // A uaId of "0" shows the first slot as unequipped.
            UpdateEquipAccessorySprite(accessory1Icon, m_EquipUnit.uaId != "0");
        }

        Transform accessory2Icon = m_EquipIconParent.FindChild("Sprite Equip Accessory2");
        if (accessory2Icon != null)
        {
            // The second slot is judged by uaId2 in the same way.
            UpdateEquipAccessorySprite(accessory2Icon, m_EquipUnit.uaId2 != "0");
        }
    }

    /// <summary>
    /// An equipped slot shows "icn_equip_acs", and an empty one shows "pl_equip_acs".
    /// </summary>
    private void UpdateEquipAccessorySprite(Transform tr, bool isEquipped)
    {
        string spriteName = isEquipped ? "icn_equip_acs" : "pl_equip_acs";
        tr.GetComponent<UISprite>().spriteName = spriteName;
    }

    /// <summary>
    /// Shows the present marker only for present units, sized to match the element icon and picking
    /// its sprite by advanced-job state.
    /// </summary>
    private void UpdatePresentIcon()
    {
        bool isPresentUnit = false;
        bool isAdvanced = false;
        if (m_EquipUnit != null)
        {
            isPresentUnit = m_EquipUnit.isPresentUnit();
            isAdvanced = m_EquipUnit.Card.IsAdvancedJob;
        }

        // The sprite is optional in the prefab.
        if (m_UnitPresentSprite != null)
        {
            m_UnitPresentSprite.gameObject.SetActive(isPresentUnit);

            if (m_EquipUnit.Card != null)
            {
                isAdvanced = m_EquipUnit.Card.IsAdvancedJob;
                m_UnitPresentSprite.width = m_WeaponIconAdjuster.GetWidth(m_EquipUnit.Card, m_UnitElmSprite);
                m_UnitPresentSprite.height = m_WeaponIconAdjuster.GetHeight(m_EquipUnit.Card, m_UnitElmSprite);
            }

            // The sprite name is set even when the marker is hidden.
            m_UnitPresentSprite.spriteName = UI_UnitListItem.GetPresentIconSpriteName(isAdvanced);
        }
    }

    /// <summary>
    /// Values of zero or less hide the icon. Others become "att_" plus two digits: 3 gives
    /// "att_03", and 12 gives "att_12".
    /// </summary>
    private void SetupAttributeIcon(int attribute)
    {
        if (attribute <= 0)
        {
            if (m_SpriteAttribute != null)
            {
                m_SpriteAttribute.gameObject.SetActive(false);
            }
        }
        else if (m_SpriteAttribute != null)
        {
            m_SpriteAttribute.gameObject.SetActive(true);
            m_SpriteAttribute.spriteName = "att_" + attribute.ToString("D2");
        }
    }

    /// <summary>
    /// Greys out each list item that overlaps in category with an accessory in any slot other than
    /// the one being edited. The edited slot is ignored because its accessory is about to be
    /// replaced.
    /// </summary>
    private void UpdateAccessoriesWhetherCanEquip()
    {
        for (int i = 0; i < m_AccessoryItemList.Count; i++)
        {
            UI_AccessoryListItem item = m_AccessoryItemList[i];
            // The flag starts true and is ANDed per other slot, so one overlap disables the item.
            // With slot 0 being edited and slot 1 holding A, an item sharing a category with A is
            // greyed out.
            bool newFlag = true;
            for (int j = 0, iSelectedAccessoriesNum = m_selectedAccessories.Count; j < iSelectedAccessoriesNum; j++)
            {
                if (j == m_currentSelectIndex)
                {
                    continue;
                }

                newFlag &= !item.m_Accessory.IsPositiveCategoryOverlapped(m_selectedAccessories[j]);
            }

            item.SetItemEnabled(newFlag);
        }
    }

    // 基底処理だけだと「装備可能」表示が余りにも見辛いため、同時装備を弾く
    protected override bool FilterAccessoryIgnoreExt(AccessoryModel.Param w, bool allSkillFilterSelected)
    {
        // Applies only when the wearable-only filter is on; otherwise nothing is excluded here.
        if (m_showWearableOnly)
        {
            for (int j = 0, iSelectedAccessoriesNum = m_selectedAccessories.Count; j < iSelectedAccessoriesNum; j++)
            {
                // Skipping the edited slot keeps its replacements listed.
                if (j == m_currentSelectIndex)
                {
                    // 編集中のアクセサリースロットは同時装備不可の振るいを掛けない
                    continue;
                }

                // Returns true at the first other slot whose accessory overlaps in category with
                // w.
                if (w.IsPositiveCategoryOverlapped(m_selectedAccessories[j]))
                {
                    return true;
                }
            }
        }

        return false;
    }
}
