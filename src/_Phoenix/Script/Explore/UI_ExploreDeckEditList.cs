/*
 * Runs the screen for editing an explore deck on top of the shared unit-select list. Awake builds
 * the 15 stock cells, the sort list, the unit menu and the slot items. The saved explore deck's
 * hand units are loaded into m_SelectUnits, and after every selection, swap, recommendation or
 * sort change the slot widgets, the onpu sprites and the OK button are redrawn from that array.
 * When explore weapon editing is open, clicking a stock unit opens a menu whose callbacks hide
 * this screen and launch weapon, accessory or enhance-tree editing; server equipment updates
 * replace the global decks and set m_IsEquipChanged. Closing waits for a favorite update, tears
 * the items down, and passes m_SelectUnits to m_OnClose only when the deck was decided and
 * changed, or equipment changed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Explore variant of UI_UnitSelectList that overrides the selection rules, slot drawing, swap
/// handling, close reporting and where sort settings are stored.
/// </summary>
public class UI_ExploreDeckEditList : UI_UnitSelectList
{
    /// <summary>
    /// Awake assigns a freshly instantiated menu to this field, so any value set in the inspector
    /// is replaced.
    /// </summary>
    [SerializeField] protected UI_UnitMenu m_UnitMenu;

    /// <summary>
    /// One record per explore deck; lookups match deckNo against the saved exploreDeckNo. Only
    /// SetUserExploreInfo assigns it, so it must be called before any deck lookup.
    /// </summary>
    private List<UserExploreModel.Param> m_UserExploreList;
    [SerializeField] private GameObject recommendButtonObj;
    [SerializeField] private GameObject m_UnitArrowRootObj; // 探索キャラ編成時の配置矢印

    /// <summary>
    /// SetExplorePoint shows the first N sprites of this list, where N is the onpu count for the
    /// current selection.
    /// </summary>
    [SerializeField] private List<UISprite> m_OnpuList;

    /// <summary>
    /// Enabled only while the weapon or accessory edit UI exists: it is off after Awake and
    /// switched off again when the edit UIs are destroyed.
    /// </summary>
    [SerializeField] private Camera m_WeaponEditPlayerCamera;

    /// <summary>
    /// Awake rescales this camera once by the UI height ratio.
    /// </summary>
    [SerializeField] protected Camera m_CharacterCamera;

    /// <summary>
    /// Root objects of the weapon and accessory edit UIs made in OpenEquipmentEdit; destroyed when
    /// editing closes or in Clear.
    /// </summary>
    private GameObject weaponEditObject;
    private GameObject accessoryEquipObject;
    /// <summary>
    /// At most one tree is kept alive; ShowEnhanceTree destroys the previous one before creating
    /// another.
    /// </summary>
    private UI_UnitEnhanceTree m_UnitEnhanceTree;

    /// <summary>
    /// Set by server equipment updates, menu updates and enhance-tree closes. It makes Close report
    /// the selection even without a decide, and makes cancel act as decide. Close resets it after
    /// m_OnClose runs.
    /// </summary>
    private bool m_IsEquipChanged = false;

    protected override void Awake()
    {
        // ユニット付きの穴 (5x3=15)
        for (int i = 0; i < 15; ++i)
        {
            // Each pass creates one stock cell under the stock parent and records its list item in
            // order, so index i in m_StockUnitListItems is grid cell i.
            GameObject go = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
            go.transform.parent = m_StockUnitParent.transform;

            // Column is i % 5 and row is (i / 5) % 3, centered by subtracting 2 and 1. For
            // example, i = 0 gives x = -270 and y = 140 (top left), i = 7 gives x = 0 and y = 0
            // (center), and i = 14 gives x = 270 and y = -140. The z of -1 places the cells in
            // front of the parent.
            float tmpx = ((i % 5) - 2) * 135f;
            float tmpy = (((i / 5) % 3) - 1) * -140f;
            go.transform.localPosition = new Vector3(tmpx, tmpy, -1f);
            go.transform.localScale = Vector3.one;

            UI_UnitListItem item = go.GetComponent<UI_UnitListItem>();
            m_StockUnitListItems.Add(item);
        }

        // ソートリスト
        GameObject sortObject = Instantiate(Resources.Load("UI/Prefabs/UI_UnitSortList")) as GameObject;
        // The sort list is parented to this screen and kept hidden until the "Button Rotation"
        // event opens it.
        sortObject.transform.parent = transform;
        sortObject.transform.localScale = Vector3.one;
        sortObject.transform.localPosition = Vector3.zero;
        m_UnitSortList = sortObject.GetComponent<UI_UnitSortList>();
        m_UnitSortList.gameObject.SetActive(false);

        //表示名表記を変更
        m_LabelSort.text = SortTypeToMessage(SortType);

        UIPanel uiPanel = sortObject.GetComponent<UIPanel>();
        // Sets the sort list's panel depth to 20 so it draws above panels with a lower depth.
        uiPanel.depth = 20;

        // ユニットメニュー
        GameObject menuObject = Instantiate(Resources.Load("UI/Prefabs/UI_UnitMenu")) as GameObject;
        menuObject.transform.parent = transform;
        menuObject.transform.localScale = Vector3.one;
        menuObject.transform.localPosition = Vector3.zero;
        m_UnitMenu = menuObject.GetComponent<UI_UnitMenu>();
        // Hidden here. OnClickItem wires its callbacks, and ActivateUnitMane shows it.
        m_UnitMenu.gameObject.SetActive(false);

        // リーダー (3x1=3)
        foreach (var element in m_SlotUnits.Select((v, i) => new { v, i }))
        {
            string path = element.i == 0 ? "UI/Prefabs/UI_UnitListItemMM" : "UI/Prefabs/UI_UnitListItemM";
            GameObject go = Instantiate(Resources.Load(path)) as GameObject;
            go.transform.parent = m_SlotUnits[element.i].transform;
            go.transform.localScale = Vector3.one;
            // Vector3.back is (0, 0, -1), so the item sits just in front of its slot.
            go.transform.localPosition = Vector3.back;

            UI_UnitListItem item = go.GetComponent<UI_UnitListItem>();
            m_SelectUnitListItems[element.i] = item;
        }

        // Divides the orthographic size by the UI height ratio. For example, a size of 1 with a
        // ratio of 0.8 becomes 1.25. This runs only once, in Awake, so the scaling is not applied
        // twice.
        m_CharacterCamera.orthographicSize = m_CharacterCamera.orthographicSize / UIManager.I.DefaultPerActiveHeightRatio;

        // Kept off until OpenEquipmentEdit turns it on.
        m_WeaponEditPlayerCamera.enabled = false;
    }

    protected override void UpdateStockItems(bool bChange, float delay = 0, bool isShowMainDeckIcn = false)
    {
        // Always passes true for the main-deck icon flag, whatever the caller gave.
        base.UpdateStockItems(bChange, delay, true);
    }

    /// <summary>
    /// Empties every slot, then copies the hand units of the record whose deckNo matches, keeping
    /// their order by index. A matching record must exist, because Find returns null otherwise. The
    /// hand units must also fit within m_SelectUnits.
    /// </summary>
    private void SetExploreDeckNo(int deckNo)
    {
        // 編成設定をクリア
        foreach (var element in m_SelectUnits.Select((v, i) => new { v, i }))
        {
            m_SelectUnits[element.i] = null;
        }

        // 探索デッキセット
        var handUnits = m_UserExploreList.Find(v => v.deckNo == deckNo).deck.HandUnits;
        foreach (var element in handUnits.Select((v, i) => new { v, i }))
        {
            m_SelectUnits[element.i] = element.v;
        }

    }

    protected override void SetDeckNo(int deckNo)
    {
        // The deckNo argument is ignored; the saved explore deck number is always used.
        SetExploreDeckNo(GlobalDataManager.I.m_CommonSaveData.exploreDeckNo);
    }

    /// <summary>
    /// For each slot, hides an empty slot and its item and shows the empty placeholder. A filled
    /// slot is shown, its item is opened with the ALL display type, and the drag and press handlers
    /// are attached. The handlers are assigned with =, so repeated refreshes replace them rather
    /// than stacking them.
    /// </summary>
    protected override void UpdateSelectItems()
    {
        foreach (var element in m_SlotUnits.Select((v, i) => new { v, i }))
        {
            if (m_SelectUnits[element.i] == null)
            {
                m_SlotUnits[element.i].gameObject.SetActive(false);

                // m_SelectEmptyItems may have fewer entries than there are slots, so only indexes
                // it covers are touched.
                if (element.i < m_SelectEmptyItems.Count)
                {
                    m_SelectEmptyItems[element.i].gameObject.SetActive(true);
                }

                UI_UnitListItem item = m_SelectUnitListItems[element.i];
                if (null != item)
                {
                    item.gameObject.SetActive(false);
                }

                continue;
            }

            m_SlotUnits[element.i].gameObject.SetActive(true);

            if (element.i < m_SelectEmptyItems.Count)
            {
                m_SelectEmptyItems[element.i].gameObject.SetActive(false);
            }
            
            UI_UnitListItem unitItem = m_SelectUnitListItems[element.i];
            unitItem.gameObject.SetActive(true);
            unitItem.Open(m_SelectUnits[element.i], SelectItemShowType, false, false, false, false, false, false);
            unitItem.m_OnRelease = OnRelease;
            unitItem.m_OnDragOut = OnDragOut;
            unitItem.m_OnPress = OnPress;
            // Every filled slot shows the in-main-deck icon state of its unit.
            unitItem.ShowInMainDeckIcn(true);
        }

        // ボタン状態更新
        m_ButtonOK.isEnabled = m_ButtonOK.collider.enabled = m_ButtonOK.isEnabled;

        //オンプ更新
        SetExplorePoint();
    }
    
    /// <summary>
    /// 現在の編成したユニットの探索ポイントを元に探索評価を更新
    /// </summary>
    private void SetExplorePoint()
    {
        ExploreModel.Param exploreParam = GlobalDataManager.I.m_Player.currentExplore;

        List<UnitModel.Param> unitParams = new List<UnitModel.Param>();

        // Empty slots are skipped so only placed units count toward the explore point sum.
        foreach (var mUnit in m_SelectUnits)
        {
            if (mUnit != null)
            {
                unitParams.Add(mUnit);
            }
        }

        var exPoint = UI_Explore.GetExplorePointSum(unitParams, exploreParam);
        // Shows the first num sprites and hides the rest. For example, num = 2 with five sprites
        // shows indexes 0 and 1 and hides 2 to 4. A num of 0 or less hides all of them.
        int num = UI_ExploreComment.GetOnpuNum(exPoint);
        foreach (var element in m_OnpuList.Select((v, i) => new { v, i }))
        {
            if (element.i < num)
            {
                element.v.gameObject.SetActive(true);
            }
            else
            {
                element.v.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The checks run in a fixed order, so when several apply the reported error is AlreadySelected
    /// first, then IsInExplore, then ExoloreInvalidChara (excludeFlag equal to 1).
    /// </summary>
    protected override Error IsSelectableItem(UI_UnitListItem item)
    {
        if (IsSelectedUnitItem(item))
        {
            return Error.AlreadySelected;
        }

        if (item.m_Unit.Card.IsInExplore)
        {
            return Error.IsInExplore;
        }

        if (1 == item.m_Unit.Card.excludeFlag)
        {
            return Error.ExoloreInvalidChara;
        }

        return Error.None;
    }

    /// <summary>
    /// Same rules as IsSelectableItem but without the already-selected check, because the swaps in
    /// OnTouchUp are between items already in slots.
    /// </summary>
    private Error IsExchangeEnableItem(UI_UnitListItem item)
    {
        if (item.m_Unit.Card.IsInExplore)
        {
            return Error.IsInExplore;
        }

        if (1== item.m_Unit.Card.excludeFlag)
        {
            return Error.ExoloreInvalidChara;
        }

        return Error.None;
    }

    /// <summary>
    /// Returns true when a hand unit of the saved explore deck has the same Card.UcId as checkUnit.
    /// Returns false when no record matches the saved deck number.
    /// </summary>
    private bool IsSelfDeckUnit(UnitModel.Param checkUnit)
    {
        UserExploreModel.Param exploreModel = m_UserExploreList.Find(v => v.deckNo == GlobalDataManager.I.m_CommonSaveData.exploreDeckNo);
        if (exploreModel == null)
        {
            return false;
        }

        var units = exploreModel.deck.HandUnits;
        foreach (var unit in units)
        {
            if (unit.Card.UcId == checkUnit.Card.UcId)
            {
                return true;
            }
        }

        return false;
    }

    public override void Close(bool isDecide)
    {
        // All teardown runs inside the favorite-update callback, so nothing is closed until that
        // request completes.
        OutGameManager.I.RequestCardUpdateFavorite(() =>
        {
            if (m_UnitMenu != null)
            {
                m_UnitMenu.gameObject.SetActive(false);
            }

            // Unloads and hides every stock cell, so the next open must refill them.
            for (int i = 0; i < m_StockUnitListItems.Count; ++i)
            {
                m_StockUnitListItems[i].Unload();
                m_StockUnitListItems[i].gameObject.SetActive(false);
            }

            CloseSortListForce();
            Clear();

            bool isChange = IsDeckChanged();
            // && binds before ||, so this is (isDecide && isChange) || m_IsEquipChanged. For
            // example, a cancel after an equipment change gives true and the selection is sent. A
            // decide with no deck change and no equipment change gives false, and null is passed.
            bool result = isDecide && isChange || m_IsEquipChanged;
            if (m_OnClose != null)
            {
                m_OnClose(m_BaseUnit, result == false ? null : m_SelectUnits);
            }

            // Cleared after reporting so the next session starts with no pending equipment change.
            m_IsEquipChanged = false;
        });
    }

    /// <summary>
    /// Builds the stock from the units of every player deck. Units are deduplicated by Card.cId,
    /// and the first occurrence wins. Units whose Card.UcId matches a hand unit of any deck are
    /// then flagged IsInDeckMember.
    /// </summary>
    private void RefreshStockUnits()
    {
        List<UnitModel.Param> stockUnits = new List<UnitModel.Param>();

        List<int> myDeckUnits = new List<int>();
        foreach (var deck in GlobalDataManager.I.m_Player.decks)
        {
            foreach (var unit in deck.units)
            {
                if (!myDeckUnits.Contains(unit.Card.cId))
                {
                    stockUnits.Add(unit);
                    myDeckUnits.Add(unit.Card.cId);
                }
            }
        }

        // Every flag is cleared first so a unit that has left all hand lists loses a true value
        // from an earlier refresh.
        stockUnits.ForEach((u) => u.Card.IsInDeckMember = false);
        foreach (var deck in GlobalDataManager.I.m_Player.decks)
        {
            foreach (var u in deck.HandUnits)
            {
                // Scans the whole stock for each hand unit; every stock entry with that UcId gets
                // flagged, not just the first.
                var a = stockUnits.Where((unit) => unit.Card.UcId == u.UcId);
                if (a != null)
                {
                    a.ToList().ForEach((i) => i.Card.IsInDeckMember = true);
                }
            }
        }

        // Refills the existing list in place, so any holder of the m_StockUnits reference sees the
        // new contents.
        m_StockUnits.Clear();
        m_StockUnits.AddRange(stockUnits);
    }

    /// <summary>
    /// Collects the model path of each selected unit's weapon appearance. Double swords add a
    /// second path with the flag set to true. The paths are loaded asynchronously, and on success
    /// the weapon is set up on each character found for that slot index.
    /// </summary>
    private void ReloadWeapon()
    {
        List<string> args = new List<string>();

        for (int i = 0; i < m_SelectUnits.Length; ++i)
        {
            if (m_SelectUnits[i] == null) continue;

            args.Add(WeaponModel.GetModelPath(m_SelectUnits[i].Weapon.appearanceId, false));
            if (m_SelectUnits[i].Weapon.WeaponType == Refer.WeaponType.DoubleSword)
            {
                args.Add(WeaponModel.GetModelPath(m_SelectUnits[i].Weapon.appearanceId, true));
            }
        }

        // Releases the same paths for this owner before requesting them again.
        ResourceManager.I.Unload(args, this);
        StartCoroutine(ResourceManager.I.LoadAsync(args, this, (assets) =>
        {
            if (assets.Error != App.Network.Error.None)
            {
                // Yes runs the whole reload again; No moves out-game to the Fatal scene. The
                // return below skips the weapon setup with failed assets.
                UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, (sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        ReloadWeapon();
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
                return;
            }

            for (int i = 0; i < m_SelectUnits.Length; ++i)
            {
                if (m_SelectUnits[i] == null) continue;

                CharacterInfo character = GetCharacterInfoByPlacementIndex(i);
                // Slots without a placed character or model are skipped instead of failing.
                if (character == null || character.m_Character == null)
                {
                    continue;
                }
                character.m_Character.SetupWeapon(m_SelectUnits[i].Weapon);
            }
        }, true, false, true));
    }

    //探索矢印切り替え
    private void ActivateArrow(bool isActive)
    {
        // When false, both page arrows are hidden. When true, the left arrow shows only past page
        // 0, and the right arrow shows only when more units exist than fit through the current
        // page at 15 per page.
        if (!isActive)
        {
            this.m_ButtonArrowL.gameObject.SetActive(false);
            this.m_ButtonArrowR.gameObject.SetActive(false);
            return;
        }
        if (m_Page > 0)
            this.m_ButtonArrowL.gameObject.SetActive(true);
        else
            this.m_ButtonArrowL.gameObject.SetActive(false);

        // For example, 31 displayable units on page 1 gives 31 > 30, so the right arrow shows. On
        // page 2 it gives 31 > 45, which is false, so it hides.
        if (this.CountDisplayUnits() > (m_Page + 1)*15)
            this.m_ButtonArrowR.gameObject.SetActive(true);
        else
            this.m_ButtonArrowR.gameObject.SetActive(false);
    }

    protected override void OnClickItem(UI_UnitListItem item)
    {
        // When explore weapon editing is off, clicking uses the base list behavior. Otherwise it
        // opens the unit menu configured below.
        if (!GlobalDataManager.I.IsExploreWeaponEditOpen)
        {
            base.OnClickItem(item);
            return;
        }
        else
        {
            this.ActivateArrow(false);

            // Common return path after weapon, accessory, enhance-tree or menu updates: it
            // refreshes the stock cells and arrows and hides the menu. The bool it receives is not
            // read.
            System.Action<bool> resume = result =>
            {
                UpdateStockItems(false);
                ActivateArrow(true);
                m_UnitMenu.gameObject.SetActive(false);
            };
            System.Action<UI_UnitMenu> onCloseMenu = (menu) =>
            {
                ActivateArrow(true);
                UpdateStockItems(false);
                menu.gameObject.SetActive(false);
            };
            // Each editing action hides the menu first. HideObjects runs before the equipment
            // editor opens, and the default config opens on the weapon UI.
            System.Action<UI_UnitMenu> onClickWeapon = (menu) =>
            {
                menu.gameObject.SetActive(false);
                HideObjects();
                OpenEquipmentEdit(menu.m_Unit, new ShowEquipmentEditConfig(), resume);
            };
            System.Action<UI_UnitMenu, int> onClickAccessory = (menu, index) =>
            {
                menu.gameObject.SetActive(false);
                HideObjects();
                OpenEquipmentEdit(menu.m_Unit, new ShowEquipmentEditConfig()
                {
                    equipmentType = ShowEquipmentEditConfig.EquipmentType.ACCESSORY,
                    accessoryIndex = index
                }, resume);
            };
            System.Action<UI_UnitMenu> onShowEnhancementTree = (menu) =>
            {
                menu.gameObject.SetActive(false);
                ShowEnhanceTree(menu.m_Unit, resume);
            };
            // Used for ex board changes, costume changes and equipment-set loads. It marks
            // equipment as changed, copies the menu's unit back onto the clicked item, then
            // resumes.
            System.Action onClickUpdate = () =>
            {
                m_IsEquipChanged = true;
                item.m_Unit = m_UnitMenu.m_Unit;
                resume(true);
            };

            // These callbacks are reassigned on every click, so each one captures the item that
            // was just clicked.
            m_UnitMenu.m_OnClickWeaponChange = onClickWeapon;
            m_UnitMenu.m_OnClickShowEnhanceTree = onShowEnhancementTree;
            m_UnitMenu.m_OnClickAccessoryChange = onClickAccessory;
            m_UnitMenu.m_OnClickExBoardChange = onClickUpdate;
            m_UnitMenu.m_OnClickCostumeChange = onClickUpdate;
            m_UnitMenu.m_OnClose = onCloseMenu;
            m_UnitMenu.Open(item.m_Unit, m_DisableSoulAndWeapon, true);
            // Assigned after Open and wrapped in Util.SafeInvoke.
            m_UnitMenu.m_OnLoadEquipmentSet = (u) => Util.SafeInvoke(onClickUpdate);

            // The menu becomes active only after the end of the current frame, through
            // ActivateUnitMane, not during this call.
            StartCoroutine(ActivateUnitMane());
        }
    }

    /// <summary>
    /// Hides this screen and creates a weapon edit UI and an accessory edit UI that share the
    /// player camera; only one of them is active at a time. The switch callbacks flip between the
    /// two. Each close path destroys both and returns through ScreenIn and resume. A scene-change
    /// hook sends a pending weapon change before the scene changes.
    /// </summary>
    private void OpenEquipmentEdit(UnitModel.Param unitModelParam, ShowEquipmentEditConfig config, System.Action<bool> resume)
    {
        var editUnit = unitModelParam;
        ScreenOut();

        //Weapon
        var weaponEditList = UI_WeaponEditList.Create(UIManager.I.UICamera.transform, m_WeaponEditPlayerCamera);
        weaponEditObject = weaponEditList.gameObject;
        m_WeaponEditPlayerCamera.enabled = true;

        // The candidates are stock weapons of the edited unit's current weapon type. If a default
        // weapon of that type exists, it is inserted at index 0.
        var weapons = GlobalDataManager.I.m_Player.stockWeapons
            .Where(w => w.WeaponType == editUnit.Weapon.WeaponType);

        var can_equip_weapons = weapons.ToList();

        var defaultWeapon = GlobalDataManager.I.m_Environment.defaultWeapons.weapons
                .Where(w => w.WeaponType == editUnit.Weapon.WeaponType).FirstOrDefault();

        if (defaultWeapon != null)
        {
            can_equip_weapons.Insert(0, defaultWeapon);
        }

        // Gathers units from every deck whose uwId is not "0". Units in several decks appear once
        // per deck.
        var equipments = new List<UnitModel.Param>();
        GlobalDataManager.I.m_Player.decks.ForEach(deck =>
        {
            var assinedUnits = deck.units.Where((u) => u.uwId != "0");
            equipments.AddRange(assinedUnits);
        });

        var accessoryEditList = UI_AccessoryEquipList.Create(UIManager.I.UICamera.transform, m_WeaponEditPlayerCamera);
        accessoryEditList.Setup(editUnit, config.accessoryIndex);
        accessoryEquipObject = accessoryEditList.gameObject;
        // The accessory UI starts hidden. The last argument to Open below is true only when the
        // config asks for the accessory screen.
        accessoryEquipObject.SetActive(false);

        weaponEditList.Open(can_equip_weapons, new Vector3(-0.1f, 0, 9f), equipments, editUnit, config.equipmentType == ShowEquipmentEditConfig.EquipmentType.ACCESSORY ? true : false);
        // Destroys both edit UIs and turns off the camera. An update is needed only when a weapon
        // came back and its uwId differs, its appearance changed, or equipment already changed.
        // For example, closing on the current weapon with nothing else changed skips the server
        // and resumes at once.
        weaponEditList.m_OnClose = weapon =>
        {
            // The scene-change hook is cleared because the edit UIs it refers to are gone.
            OutGameManager.I.m_OnChangeScene = null;
            Object.Destroy(weaponEditObject);
            weaponEditObject = null;
            Object.Destroy(accessoryEquipObject);
            accessoryEquipObject = null;
            m_WeaponEditPlayerCamera.enabled = false;

            bool isUpdate = false;
            if (weapon != null)
            {
                isUpdate = editUnit.Weapon.uwId != weapon.uwId || weaponEditList.m_IsWeaponAppearanceChanged || m_IsEquipChanged;
            }
            // Reset right after it is read so a later close does not see a stale appearance
            // change.
            weaponEditList.m_IsWeaponAppearanceChanged = false;

            if (isUpdate)
            {
                OutGameManager.I.RequestCardUpdateFavorite(() =>
                {
                    // request weapon update 
                    UIManager.I.CommonUI.FrontalCollider = true;
                    var sendData = new DeckUpdateEquipmentSendParam();
                    sendData.ueid = editUnit.ueId;
                    sendData.uwid = weapon.uwId;
                    // The new weapon is assigned to editUnit only after the server accepts it. The
                    // screen is then shown again and resume runs.
                    this.RequestWeaponUpdate(sendData, () =>
                    {
                        editUnit.Weapon = weapon;
                        UIManager.I.CommonUI.FrontalCollider = false;
                        ScreenIn();
                        resume(isUpdate);
                    });
                });
            }
            else
            {
                resume(isUpdate);
                ScreenIn();
            }

            // Runs right away, before any pending server request finishes.
            weaponEditList.ClearList();
            Util.GCCollect();
        };

        // Shows the accessory UI with the model placed under the weapon UI's Player at the shared
        // offset, then hides the weapon UI.
        weaponEditList.m_OnSwitchAccessory = () =>
        {
            accessoryEquipObject.SetActive(true);
            accessoryEditList.SetModelParent(weaponEditList.Player, new Vector3(-0.1f, 0f, 9f));
            accessoryEditList.Resume();
            weaponEditObject.SetActive(false);
        };

        // A changed weapon is sent to the server before switching to accessories; an unchanged or
        // null weapon switches at once.
        weaponEditList.m_OnUpdateWeapon = (weapon) =>
        {
            var isUpdateWeapon = weapon != null && weapon.uwId != editUnit.Weapon.uwId;
            if (isUpdateWeapon)
            {
                OutGameManager.I.RequestCardUpdateFavorite(() =>
                {
                    var sendData = new DeckUpdateEquipmentSendParam();
                    sendData.ueid = editUnit.ueId;
                    sendData.uwid = weapon.uwId;
                    this.RequestWeaponUpdate(sendData, () =>
                    {
                        editUnit.Weapon = weapon;
                        UIManager.I.CommonUI.FrontalCollider = false;
                        weaponEditList.m_OnSwitchAccessory();
                    });
                });
            }
            else
            {
                weaponEditList.m_OnSwitchAccessory();
            }
        };
        //Accessory
        var setting = new AccessoryEditHelper.Argument()
        {
            ui = accessoryEditList,
            editUnit = editUnit,
            atFirst = () =>
            {
                OutGameManager.I.m_OnChangeScene = null;
                Object.Destroy(weaponEditObject);
                weaponEditObject = null;
                Object.Destroy(accessoryEquipObject);
                accessoryEquipObject = null;
                m_WeaponEditPlayerCamera.enabled = false;
            },
            onComplete = () =>
            {
                // Requires the edited unit to be present in decks[0], because the FirstOrDefault
                // result is used directly.
                editUnit.SetUaIds(GlobalDataManager.I.m_Player.decks[0].units.FirstOrDefault(u => u.ucId == editUnit.ucId).CreateUaidArray());
                editUnit.RefreshAccessoriesCache(GlobalDataManager.I.m_Player.stockAccessories);

                ScreenIn();
                resume(true);
            },
            onKeep = () =>
            {
                ScreenIn();
                resume(true);
            },
        };
        AccessoryEditHelper.SetOnClose(setting);

        // Reverses m_OnSwitchAccessory. It calls SetUnit with editUnit, which an accessory
        // onComplete may have just updated, before showing the weapon UI again.
        accessoryEditList.m_OnSwitchWeapon = () =>
        {
            weaponEditObject.SetActive(true);
            weaponEditList.SetUnit(editUnit);
            weaponEditList.SetModelParent(accessoryEditList.Player, new Vector3(-0.1f, 0f, 9f));
            weaponEditList.Resume();
            accessoryEquipObject.SetActive(false);
        };

        // Arguments for an accessory update that should stay in editing. After completing or
        // keeping, control switches back to the weapon UI instead of closing.
        setting = new AccessoryEditHelper.Argument
        {
            ui = accessoryEditList,
            editUnit = editUnit,
            onComplete = () =>
            {
                editUnit.SetUaIds(GlobalDataManager.I.m_Player.decks[0].units.FirstOrDefault(u => u.ucId == editUnit.ucId).CreateUaidArray());
                editUnit.RefreshAccessoriesCache(GlobalDataManager.I.m_Player.stockAccessories);

                Util.SafeInvoke(accessoryEditList.m_OnSwitchWeapon);
            },
            onKeep = accessoryEditList.m_OnSwitchWeapon
        };
        AccessoryEditHelper.SetOnUpdate(setting);

        // On a scene change while editing, an active weapon UI gets a replacement m_OnClose that
        // only sends a changed weapon and then calls oncomplete. Its cancel is then triggered, so
        // the normal teardown and resume do not run on this path. Otherwise the accessory UI
        // handles the change.
        OutGameManager.I.m_OnChangeScene = oncomplete =>
        {
            if (weaponEditList.gameObject.activeSelf)
            {
                weaponEditList.m_OnClose = weapon =>
                {
                    var isUpdateWeapon = weapon != null && weapon.uwId != editUnit.Weapon.uwId;
                    if (isUpdateWeapon)
                    {
                        OutGameManager.I.RequestCardUpdateFavorite(() =>
                        {
                            var sendData = new DeckUpdateEquipmentSendParam();
                            sendData.ueid = editUnit.ueId;
                            sendData.uwid = weapon.uwId;
                            this.RequestWeaponUpdate(sendData, () =>
                            {
                                oncomplete();
                            });
                        });
                    }
                    else
                    {
                        oncomplete();
                    }
                };
                weaponEditList.OnCancelEvent(false);
            }
            else {
                accessoryEditList.OnChangeScene(oncomplete);
            }
        };
    }

    /// <summary>
    /// Blocks input while the request is in flight. On error, Yes retries with the same parameters
    /// and No unblocks and moves to the Fatal scene. On success the player's decks are replaced
    /// from the response and refreshed, equipment is marked as changed, and onComplete runs.
    /// </summary>
    private void RequestWeaponUpdate(DeckUpdateEquipmentSendParam sendParam, System.Action onComplete)
    {
        UIManager.I.CommonUI.FrontalCollider = true;
        NetworkManager.I.Request<DeckUpdateEquipmentSendParam, DeckUpdateEquipmentModel>(DeckUpdateEquipmentModel.URL, sendParam, result =>
        {
            var error = result.Error;
            if (error != App.Network.Error.None)
            {
                UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error,s =>
                {
                    if (s == Dialog.Result.Yes)
                    {
                        RequestWeaponUpdate(sendParam,onComplete);
                    }
                    else
                    {
                        UIManager.I.CommonUI.FrontalCollider = false;
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
                return;
            }

            UIManager.I.CommonUI.FrontalCollider = false;
            
            // Decks are replaced before RefreshDecks so the refresh works on the server's data.
            GlobalDataManager.I.m_Player.SetDecks(result.result.decks);
            GlobalDataManager.I.m_Player.RefreshDecks();

            m_IsEquipChanged = true;

            if (onComplete != null)
            {
                onComplete();
            }
        }, string.Empty);
    }

    /// <summary>
    /// Deactivates the whole screen. In Unity this also stops coroutines running on this object.
    /// </summary>
    private void ScreenOut()
    {
        this.gameObject.SetActive(false);
    }

    private void ScreenIn()
    {
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Waits until the end of the frame, then activates the unit menu.
    /// </summary>
    private IEnumerator ActivateUnitMane()
    {
        yield return new WaitForEndOfFrame();
        this.m_UnitMenu.gameObject.SetActive(true);
    }

    private void ShowEnhanceTree(UnitModel.Param unit, System.Action<bool> onClose = null)
    {
        StartCoroutine(ShowEnhanceTree_Impl(unit, onClose));
    }

    /// <summary>
    /// Loads the unit's soul-board assets, then creates its player at this screen's origin on the
    /// "Player" layer. The close action destroys that player and calls onClose(true), so a non-null
    /// onClose is required here.
    /// </summary>
    private IEnumerator ShowEnhanceTree_Impl(UnitModel.Param unit, System.Action<bool> onClose = null)
    {
        yield return StartCoroutine(CharacterManager.I.LoadUnitForSoulBoard(unit));

        var chara = CharacterManager.I.PopSoulBoardPlayer(unit, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer("Player"));
        chara.gameObject.transform.parent = this.transform;
        chara.gameObject.transform.localScale = Vector3.one;
        chara.gameObject.transform.localPosition = Vector3.zero;
        chara.gameObject.transform.localRotation = Quaternion.identity;

        System.Action close = () =>
        {
            Object.Destroy(chara.gameObject);
            onClose(true);
        };
        this.ShowEnhanceTree(chara, unit, close);
    }

    /// <summary>
    /// Replaces any existing tree, hides this screen and the bottom menu, and opens the tree for
    /// the given character and unit. Its close restores the bottom menu and this screen.
    /// </summary>
    private void ShowEnhanceTree(Player chara, UnitModel.Param unit, System.Action onClose = null)
    {
        if (m_UnitEnhanceTree != null)
        {
            Object.Destroy(m_UnitEnhanceTree.gameObject);
            m_UnitEnhanceTree = null;
        }

        ScreenOut();

        // Created under this screen's parent, so ScreenOut does not hide it.
        m_UnitEnhanceTree = UI_UnitEnhanceTree.Create(this.transform.parent);
        OutGameManager.I.Menu.CloseBottomMenu();


        m_UnitEnhanceTree.m_OnClose = () =>
        {
            // Closing the tree always counts as an equipment change, whether or not anything was
            // edited.
            m_IsEquipChanged = true;

            // ボトムメニュー
            OutGameManager.I.Menu.OpenBottomMenu();
            ScreenIn();
            Object.Destroy(m_UnitEnhanceTree.gameObject);

            if (onClose != null)
            {
                onClose();
            }
        };

        // パネルを開く
        m_UnitEnhanceTree.Open(chara, unit);
    }

    /// <summary>
    /// Rejects items that fail the selectable check. Otherwise it puts the unit in the slot and
    /// re-sorts the slots, then redraws the stock and slot items. After the characters update, it
    /// loads and plays the unit's appear voice and notifies m_OnSetSelectUnit.
    /// </summary>
    protected override Error SetSelectUnit(int index, UI_UnitListItem item)
    {
        Error ret = IsSelectableItem(item);
        if (ret != Error.None)
            return ret;
        if (IsSelectedUnitItem(item))
        {
            return Error.AlreadySelected;
        }

        m_SelectUnits[index] = item.m_Unit;
        // Sorting happens before the redraw so the slots show the sorted order.
        SortSelectUnit();

        UpdateStockItems(false);
        UpdateSelectItems();
        this.UpdateCharacter(() => StartCoroutine(SoundManager.I.LoadAsyncVoice(item.m_Unit.Card.cardId, SoundManager.VoiceType.Appear, (a) => SoundManager.I.PlayVoice(item.m_Unit.Card.cardId, SoundManager.VoiceType.Appear))));
        SoundManager.I.Play(SoundManager.SE.set);

        if (m_OnSetSelectUnit != null)
        {
            m_OnSetSelectUnit(item);
        }

        return Error.None;
    }

    protected override Error ExchangeSelectUnit(UI_UnitListItem src, UI_UnitListItem dst)
    {
        // Both items must pass. If both fail, the src item's error is the one returned.
        Error ret = IsExchangeEnableItem(src);
        if (ret != Error.None)
            return ret;
        ret = IsExchangeEnableItem(dst);
        if (ret != Error.None)
            return ret;

        return base.ExchangeSelectUnit(src, dst);
    }

    public override void OnButtonEvent(string message)
    {
        switch (message)
        {
            case "Button Decide":
                OnDecideEvent();
                break;
            case "Button Cancel":
                OnCancelEvent();
                break;
            case "Button Rotation":   // ソート
                m_UnitSortList.gameObject.SetActive(true);
                // If the dialog returns the same type, order, filters and favorite-only setting,
                // nothing is redrawn. Otherwise the new values are stored through the properties
                // below, which write to saved data.
                m_UnitSortList.Open(SortType, SortOrder, FilterTypes, (type, order, filters,showFavoriteOnly) =>
                {
                    m_UnitSortList.gameObject.SetActive(false);

                    if (SortType == type && SortOrder == order && FilterTypes.SequenceEqual(filters) && GlobalDataManager.I.m_Config.showFavoriteCharaOnly == showFavoriteOnly)
                    {
                        return;
                    }
                    SortType = type;
                    SortOrder = order;
                    FilterTypes = filters;
                    GlobalDataManager.I.m_Config.showFavoriteCharaOnly = showFavoriteOnly;

                    // Clamps the page to the last page that still exists. For example, page 3 with
                    // 40 units gives (40 - 1) / 15 = 2, so page 2. With 0 units, -1 / 15 truncates
                    // to 0.
                    m_Page = Mathf.Min(m_Page, (CountDisplayUnits() - 1) / 15);
                    UpdateStockItems(true);
                    UpdateSelectItems();
                    UpdateCharacter(null);

                    //表示名表記を変更
                    m_LabelSort.text = SortTypeToMessage(SortType);
                });
                break;
            case "Button Recommend":    // おすすめ
                this.SetRecommend();
                break;
            case "Button Arrow L":	// ページ送り（前）ボタン
                Open(m_Page - 1);
                break;
            case "Button Arrow R":  // ページ送り（次）ボタン
                Open(m_Page + 1);
                break;
        }
    }

    /// <summary>
    /// Returns true when any filled slot holds a unit that RefreshStockUnits flagged as a member of
    /// a deck's hand.
    /// </summary>
    private bool IsMainMemberSelectUnits()
    {
        foreach (var element in m_SelectUnits.Select((v, i) => new { v, i }))
        {
            if (element.v != null && element.v.Card.IsInDeckMember)
            {
                return true;
            }
        }

        return false;
    }

    public void OnDecideEvent()
    {
        // Decide always closes as decided; Close then reports the selection only if the deck or
        // equipment changed.
        Close(true);
    }

    public void OnCancelEvent()
    {
        bool isChangeDeck = IsDeckChanged();
        // An equipment change takes priority and closes as decided. A deck change alone asks for
        // confirmation. With neither, the screen closes without reporting.
        if (m_IsEquipChanged)
        {
            OnDecideEvent();
        }
        else if (isChangeDeck)
        {
            UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, MessageManager.I.GetMessage(Message.Common_msg.INN_DECK_CHANGE_CONFIRM), (sel) =>
            {
                if (sel == Dialog.Result.Yes)
                {
                    OnDecideEvent();
                }
                else
                {
                    Close(false);
                }
            }, false);
        }
        else
        {
            Close(false);
        }
    }

    /// <summary>
    /// デッキが変更されたかの比較をする
    /// 同じ場合False
    /// 違う場合True
    /// </summary>
    private bool IsDeckChanged()
    {
        bool bChange = false;
        if (m_SelectUnits.Length > 0)
        {
            // A record for the saved deck number must exist, because the result is used without a
            // null check.
            List<UnitModel.Param> defUnits = GetCurrentUserExplore().deck.HandUnits;
            foreach (var element in m_SelectUnits.Select((v, i) => new { v, i }))
            {
                if (element.v == null)
                {
                    if (element.i >= defUnits.Count)
                        continue;
                    bChange = true;
                    break;
                }
                else
                {
                    if (element.i >= defUnits.Count)
                    {
                        bChange = true;
                        break;
                    }

                    if (element.v.ucId != defUnits[element.i].ucId)
                    {
                        bChange = true;
                        break;
                    }
                }
            }
        }

        return bChange;
    }

    /// <summary>
    /// Empties every slot, then fills them in the order of the recommendation list. The loop stops
    /// once the index passes 3, so at most indexes 0 to 3 are filled and the rest stay empty.
    /// </summary>
    private void SetRecommend()
    {
        var recCharas = GetRecommendSortedCharas();

        // 編成設定をクリア
        for (int i = 0; i < m_SelectUnits.Length; ++i)
        {
            m_SelectUnits[i] = null;
        }

        foreach (var element in recCharas.Select((v, i) => new { v, i }))
        {
            if (element.i > 3)
            {
                break;
            }
            m_SelectUnits[element.i] = element.v;
        }

        UpdateStockItems(false);
        UpdateSelectItems();
        UpdateCharacter(null);
    }

    private List<UnitModel.Param> GetRecommendSortedCharas()
    {
        // Recommendations come from the current stock list and the player's current explore.
        return UI_Explore.GetRecommendSortedCharas(m_StockUnits, GlobalDataManager.I.m_Player.currentExplore);
    }

    //ドラッグ終了処理（スワップなど）
    protected override void OnTouchUp(Vector2 pos)
    {
        m_SwipEndPos = pos;
        if (null == m_StartDraggingObject)
        {
            return;
        }

        // Casts through everything along the touch ray, limited to layers the UI camera both
        // renders and receives events on. The range is the camera's rangeDistance when positive,
        // otherwise the depth between the far and near clip planes.
        Ray ray = UIManager.I.UICamera.camera.ScreenPointToRay(m_SwipEndPos);
        int layerMask = UIManager.I.UICamera.camera.cullingMask & UIManager.I.UICamera.eventReceiverMask;
        float distance = UIManager.I.UICamera.rangeDistance > 0f ?
            UIManager.I.UICamera.rangeDistance : UIManager.I.UICamera.camera.farClipPlane - UIManager.I.UICamera.camera.nearClipPlane;

        RaycastHit[] raycastHit = Physics.RaycastAll(ray, distance, layerMask);
        foreach (var hit in raycastHit)
        {
            // A drag that starts and ends on the stock window is treated as a page swipe, not a
            // drop.
            if (m_StartDraggingObject.name.Contains("StockUnitWindow") &&
                hit.collider.gameObject.name.Contains("StockUnitWindow"))
            {
                //ドロップすれば
                Vector2 move = m_SwipStartPos - m_SwipEndPos;

                // move is start minus end. A swipe pages only when move.y is at most 100 and the
                // horizontal distance is over 20. For example, a start of (300, 200) and an end of
                // (400, 210) gives move (-100, -10), which opens the previous page.
                if (100 >= move.y &&
                    20 < Mathf.Abs(move.x))
                {
                    if (0 > move.x)
                    {
                        Open(m_Page - 1);
                    }
                    else
                    {
                        Open(m_Page + 1);
                    }
                    break;
                }
            }
            else if (m_StartDraggingObject.transform.parent.name.Contains("UI_UnitListItem") ||
                m_StartDraggingObject.name.Contains("Empty") ||
                m_StartDraggingObject.name.Contains("SlotsBGL") ||
                m_StartDraggingObject.name.Contains("SlotsBGR"))
            {
                // Swaps happen only between two slot items (parent names containing
                // "UI_UnitListItemM"). Both the dragged object and the hit collider must be the
                // items' TriggerCharacter objects.
                if (hit.collider.gameObject.transform.parent.name.Contains("UI_UnitListItem") ||
                    hit.collider.gameObject.name.Contains("Empty") ||
                    hit.collider.gameObject.name.Contains("SlotsBGL") ||
                    hit.collider.gameObject.name.Contains("SlotsBGR"))
                {
                    if (m_StartDraggingObject.transform.parent.name.Contains("UI_UnitListItemM") &&
                        hit.collider.gameObject.transform.parent.name.Contains("UI_UnitListItemM"))
                    {
                        var pickItem = m_StartDraggingObject.transform.parent.GetComponent<UI_UnitListItem>();
                        if (pickItem.TriggerCharacter != null && pickItem.TriggerCharacter.gameObject == m_StartDraggingObject)
                        {
                            var dropItem = hit.collider.transform.parent.GetComponent<UI_UnitListItem>();
                            if (dropItem.TriggerCharacter != null && dropItem.TriggerCharacter == hit.collider)
                            {
                                Error error = ExchangeSelectUnit(pickItem, dropItem);
                                // The swap result goes to ShowErrorDialog, which shows nothing for
                                // Error.None. Only the first matching hit is handled.
                                ShowErrorDialog(error);
                                break;
                            }
                        }
                    }
                }
            }
        }
        // Clears the drag state on every touch-up, whether or not anything matched.
        m_StartDraggingObject = null;

        if (m_UnitListItemDummy != null)
        {
            // Parks the drag dummy at (1024, 1024) instead of hiding it.
            m_UnitListItemDummy.transform.localPosition = new Vector3(1024, 1024, 0);
        }
    }

    /// <summary>
    /// Reads and writes the common save data directly, so a sort change made here is kept there.
    /// </summary>
    protected override ConfigModel.Param.SortTypeCharacter SortType
    {
        get { return GlobalDataManager.I.m_CommonSaveData.sort_v2.unitEditType; }
        set { GlobalDataManager.I.m_CommonSaveData.sort_v2.unitEditType = value; }
    }

    protected override ConfigModel.Param.SortOrder SortOrder
    {
        get { return GlobalDataManager.I.m_CommonSaveData.sort_v2.unitEditOrder; }
        set { GlobalDataManager.I.m_CommonSaveData.sort_v2.unitEditOrder = value; }
    }

    protected override List<ConfigModel.Param.FilterTypeCharacter> FilterTypes
    {
        get { return GlobalDataManager.I.m_CommonSaveData.filter.unitEditFilterTypes; }
        set { GlobalDataManager.I.m_CommonSaveData.filter.unitEditFilterTypes = value; }
    }

    /// <summary>
    /// Slot items always open with every parameter shown.
    /// </summary>
    protected override UI_UnitListItem.ParamShowType SelectItemShowType
    {
        get { return UI_UnitListItem.ParamShowType.ALL; }
    }

    /// <summary>
    /// ユーザー探索情報をセット
    /// </summary>
    public void SetUserExploreInfo(List<UserExploreModel.Param> list)
    {
        // Stores the caller's list reference itself, so later changes the caller makes to that
        // list are seen here.
        m_UserExploreList = list;
    }

    private UserExploreModel.Param GetCurrentUserExplore()
    {
        // Returns null when no record's deckNo equals the saved explore deck number.
        return m_UserExploreList.Find(v => v.deckNo == GlobalDataManager.I.m_CommonSaveData.exploreDeckNo);
    }

    /// <summary>
    /// Checks only the slot array length against m_SlotItems: it must be from 1 to that count. The
    /// slot contents are not examined.
    /// </summary>
    protected override bool IsValidSelectUnits()
    {
        if (m_SelectUnits.Length == 0 || m_SelectUnits.Length > m_SlotItems.Count)
        {
            return false;
        }
        return true;
    }

    protected override bool ShowErrorDialog(Error error)
    {
        // Returns false only for Error.None, meaning no dialog was shown. AlreadyBased reuses the
        // already-selected message, and any error not listed gets the generic message.
        switch (error)
        {
            case Error.None:
                return false;
            case Error.AlreadyBased:      // 選択済みメッセージを使いまわす
            case Error.AlreadySelected:
                UIManager.I.CommonUI.OpenLineDialog(MessageManager.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_SELECTED_CHARACTER));
                return true;
            case Error.SettingHandUnit:
                UIManager.I.CommonUI.OpenLineDialog(MessageManager.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_ASSIGNED_CHARACTER));
                return true;
            case Error.NumLimitOver:
                UIManager.I.CommonUI.OpenLineDialog(MessageManager.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_SELECT_LIMIT));
                return true;
            case Error.IsInDeckMember:
                UIManager.I.CommonUI.OpenLineDialog(MessageManager.I.GetMessage(Message.Common_msg.EXPLORE_IN_MAIN_DECK));
                return true;
            case Error.IsInExplore:
                UIManager.I.CommonUI.OpenLineDialog(MessageManager.I.GetMessage(Message.Common_msg.EXPLORE_IN_EXPLORE_DECK));
                return true;
            case Error.ExoloreInvalidChara:
                UIManager.I.CommonUI.OpenLineDialog(MessageManager.I.GetMessage(Message.Common_msg.EXPLORE_INVALID_CHARA));
                return true;
            default:
                UIManager.I.CommonUI.OpenLineDialog(MessageManager.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_ENABLE_CHARACTER));
                return true;
        }
    }

    /// <summary>
    /// Runs the base clear, then destroys any tree or edit UI still alive. The fields keep their
    /// references, but Unity's == treats destroyed objects as null, so the checks above stay
    /// correct on later calls.
    /// </summary>
    public override void Clear()
    {
        base.Clear();

        if (m_UnitEnhanceTree != null)
        {
            Destroy(m_UnitEnhanceTree.gameObject);
        }
        if (weaponEditObject != null)
        {
            Destroy(weaponEditObject);
        }
        if (accessoryEquipObject != null)
        {
            Destroy(accessoryEquipObject);
        }
    }
}
