/*
 * Drives the inn's deck screen: a horizontally scrolling row with one item per player deck and
 * page icons, plus the unit edit, weapon edit, accessory edit and enhance tree screens opened from
 * it. The deck the user scrolls to is held in m_workData.deckno. It is sent to the server only by
 * RequestUpdateDeck, which the back button triggers. OpenUnitEdit temporarily switches the global
 * deck number so the edit list works on the browsed deck. Child screens report back through
 * delegates kept in fields, and each network request blocks input with the frontal collider until
 * it succeeds or the user gives up.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;
using App.Network;

public class UI_UnitComponents : MonoBehaviour
{
    [SerializeField]
    Transform m_anchor;

    [SerializeField]
    Camera m_charaCamera;

    [SerializeField]
    UIPanel m_deckItemPanel;

    [SerializeField]
    UIWrapContent m_deckItemWrapContent;

    [SerializeField]
    UICenterOnChild m_deckItemCenterOnChild;

    [SerializeField]
    List<UISprite> m_deckItemPageIcons;

    [SerializeField]
    UIButton m_editButton;

    [SerializeField]
    UIButton m_closeButton;

    [SerializeField]
    UIButton m_challengeButton;

    [SerializeField]
    UISpriteAnimation m_challengeButtonAnim;

    /// <summary>
    /// Local position of the character model shared by the weapon and accessory screens; the open
    /// and switch handlers all pass it.
    /// </summary>
    readonly Vector3 m_charaPosition = new Vector3(-0.1f, 0.0f, 9.0f);

    Transform m_uiRoot;

    UI_UnitMenu m_unitMenu;

    UI_UnitEditList m_unitEdit;

    UI_WeaponEditList m_weaponEdit;

    UI_AccessoryEquipList m_accessoryEdit;

    UI_UnitEnhanceTree m_enhanceTree;

    /// <summary>
    /// One item per deck, with indexes matching m_decks. Each object is named with the type name
    /// plus its index, and OnUpdateDeckItems parses that name back.
    /// </summary>
    List<UI_DeckListItem> m_deckItems;

    Player m_chara;

    UnitModel.Param m_unit;

    List<DeckModel.Param> m_decks;

    /// <summary>
    /// Deck number that was current when unit edit opened; CloseUnitEdit restores it when the
    /// browsed deck is over cost.
    /// </summary>
    int m_deckno;

    /// <summary>
    /// Single completion callback for the weapon, accessory and enhance tree flows; each open
    /// overwrites it, so only the latest flow's callback runs on close.
    /// </summary>
    Action m_onClose;

    OpenInfo m_openInfo;

    WorkData m_workData;

    /// <summary>
    /// Starts from the player's current deck number, hooks the centering callback, creates one deck
    /// item per deck, then lays them out centered on that deck.
    /// </summary>
    public void Open(OpenInfo openInfo)
    {
        m_openInfo = openInfo;
        m_workData = new WorkData();

        m_uiRoot = Singleton<UIManager>.I.UICamera.transform;

        m_workData.deckno = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
        m_decks = Singleton<GlobalDataManager>.I.m_Player.decks;

        m_deckItems = new List<UI_DeckListItem>(m_decks.Size());
        m_deckItemCenterOnChild.onStart = OnUpdateDeckItems;

        var prefab = typeof(UI_DeckListItemNonHelper).Name;
        for (int i = 0, iend = m_decks.Size(); i < iend; ++i)
        {
            var uiObject = UI_Util.CreateUI<UI_DeckListItemNonHelper>(m_deckItemPanel.transform);
            uiObject.name = prefab + i;
            m_deckItems.Add(uiObject);
        }

        UpdateDeckItems();
    }

    /// <summary>
    /// Each child reference is null-checked, so any subset of open screens can be torn down.
    /// </summary>
    public void Close()
    {
        if (m_unitMenu != null)
        {
            Destroy(m_unitMenu.gameObject);
        }
        if (m_unitEdit != null)
        {
            Destroy(m_unitEdit.gameObject);
        }
        if (m_enhanceTree != null)
        {
            Destroy(m_enhanceTree.gameObject);
        }
        if (m_weaponEdit != null)
        {
            Destroy(m_weaponEdit.gameObject);
        }
        if (m_accessoryEdit != null)
        {
            Destroy(m_accessoryEdit.gameObject);
        }
        m_unitMenu = null;
        m_unitEdit = null;
        m_enhanceTree = null;
        m_weaponEdit = null;
        m_accessoryEdit = null;
    }

    /// <summary>
    /// Returns a copy so callers cannot change the deck number held here; with only an int field
    /// the copy is fully independent.
    /// </summary>
    public WorkData GetWorkData()
    {
        return m_workData.ShallowCopy();
    }

    /// <summary>
    /// Places items one itemSize apart relative to the selected deck, so the selected one sits at x
    /// 0. Example: itemSize 300 and deckno 2 put item 0 at -600, item 2 at 0 and item 3 at 300.
    /// m_decks needs at least as many entries as m_deckItems.
    /// </summary>
    void UpdateDeckItems()
    {
        for (int i = 0, iend = m_deckItems.Size(); i < iend; ++i)
        {
            var deckListItem = m_deckItems[i];
            var deckListItemInfo = new DeckListItemInfo(m_decks[i], null, false, false, false, false);
            deckListItem.transform.localPosition = Vector3.right * m_deckItemWrapContent.itemSize * (i - m_workData.deckno);
            deckListItem.Open(deckListItemInfo);
        }
        m_deckItemWrapContent.SortBasedOnScrollMovement();
        m_deckItemCenterOnChild.CenterOnImmediate(m_deckItems[m_workData.deckno].transform, true);
        m_deckItemCenterOnChild.enabled = true;
    }

    /// <summary>
    /// Runs when centering lands on an item. The index comes from the object name: removing the
    /// type name from UI_DeckListItemNonHelper3 leaves 3. The matching page icon turns on and the
    /// rest turn off.
    /// </summary>
    void OnUpdateDeckItems(GameObject centeredObject)
    {
        var prefab = typeof(UI_DeckListItemNonHelper).Name;
        var deckno = centeredObject.name.Replace(prefab, string.Empty).Atoi();

        for (int i = 0, iend = m_deckItemPageIcons.Size(); i < iend; ++i)
        {
            var deckItemPageIcon = m_deckItemPageIcons[i];
            deckItemPageIcon.spriteName = i == deckno
                ? "quest_deck_on"
                : "quest_deck_off";
        }

        // Without a challenge predicate, the button keeps its current state when the deck changes.
        if (m_openInfo.predicates.challenge != null)
        {
            m_challengeButton.isEnabled = m_openInfo.predicates.challenge();
            m_challengeButtonAnim.gameObject.SetActive(m_challengeButton.isEnabled);
        }

        m_workData.deckno = deckno;
    }

    /// <summary>
    /// Saves the real deck number in m_deckno, then writes the browsed one into player status so
    /// that CurrentDeck.units returns the browsed deck's units.
    /// </summary>
    public void OpenUnitEdit()
    {
        m_deckno = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
        Singleton<GlobalDataManager>.I.m_Player.status.deckNo = m_workData.deckno;
        var globalDataUnits = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units;

        // The character camera, the deck anchor and centering are off while editing. The unit menu
        // is created hidden and handed to the edit list.
        m_charaCamera.enabled = false;
        m_anchor.gameObject.SetActive(false);
        m_deckItemCenterOnChild.enabled = false;

        m_unitMenu = UI_Util.CreateUI<UI_UnitMenu>(m_uiRoot);
        m_unitMenu.gameObject.SetActive(false);
        m_unitEdit = UI_Util.CreateUI<UI_UnitEditList>(m_uiRoot);
        m_unitEdit.Open(globalDataUnits, disableSoulAndWeapon: true, onClose: CloseUnitEdit);
        m_unitEdit.m_OpenWeaponEdit = OpenWeaponEdit;
        m_unitEdit.m_OpenAccessoryEdit = OpenAccessoryEdit;
        m_unitEdit.m_OpenSoulTree = OpenEnhanceTree;
        m_unitEdit.SetUnitMenu(m_unitMenu);

        m_openInfo.functions.closeHeader.SafeInvoke();
        m_openInfo.events.onStartEdit.SafeInvoke();
    }

    /// <summary>
    /// Keeps the browsed deck as current unless it differs from the saved one and is over cost, in
    /// which case the saved number comes back. After that, workData follows the status and the row
    /// is rebuilt before the edit screens are destroyed.
    /// </summary>
    void CloseUnitEdit(UnitModel.Param unit, UnitModel.Param[] units)
    {
        if (Singleton<GlobalDataManager>.I.m_Player.status.deckNo != m_deckno &&
            Singleton<GlobalDataManager>.I.m_Player.IsCurrentCostOver())
        {
            Singleton<GlobalDataManager>.I.m_Player.status.deckNo = m_deckno;
        }

        m_workData.deckno = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
        m_decks = Singleton<GlobalDataManager>.I.m_Player.decks;
        m_charaCamera.enabled = false;
        m_anchor.gameObject.SetActive(true);
        UpdateDeckItems();

        Destroy(m_unitMenu.gameObject);
        m_unitMenu = null;
        Destroy(m_unitEdit.gameObject);
        m_unitEdit = null;

        m_openInfo.functions.openHeader.SafeInvoke();
        m_openInfo.events.onStopEdit.SafeInvoke();
    }

    /// <summary>
    /// Builds both the weapon and the accessory screens up front so the switch handlers can move
    /// the shared model between them; the accessory screen starts hidden at slot 0.
    /// </summary>
    void OpenWeaponEdit(UnitModel.Param unit, Action onClose)
    {
        OpenWeaponEditImpl(false, unit, onClose);

        OpenAccessoryEditImpl(unit, onClose, 0);
        m_accessoryEdit.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each open sets m_unit, which the close, update and switch callbacks read later.
    /// </summary>
    void OpenWeaponEditImpl(bool fromAccessoryEdit, UnitModel.Param unit, Action onClose)
    {
        m_unit = unit;

        m_charaCamera.enabled = true;

        var params01 = UI_WeaponEditList.CreateUnitWeapons(Singleton<GlobalDataManager>.I.m_Player.stockWeapons, unit);
        var params02 = UI_WeaponEditList.CreateEquipmentUnits();
        m_weaponEdit = UI_WeaponEditList.Create(m_uiRoot, m_charaCamera);
        m_weaponEdit.m_OnClose = CloseWeaponEdit;
        m_weaponEdit.m_OnUpdateWeapon = OnUpdateWeaponEdit;
        m_weaponEdit.m_OnSwitchAccessory = OnSwitchAccessoryEdit;
        m_weaponEdit.Open(params01, m_charaPosition, params02, unit, fromAccessoryEdit);

        m_onClose = onClose;
    }

    /// <summary>
    /// Destroys both screens, so both must exist. A request is sent only when the chosen weapon's
    /// uwId differs from the unit's, and the local weapon is set only after the server accepts it;
    /// with the same uwId the screen just closes.
    /// </summary>
    void CloseWeaponEdit(WeaponModel.Param weapon)
    {
        m_charaCamera.enabled = false;
        Destroy(m_weaponEdit.gameObject);
        m_weaponEdit = null;
        Destroy(m_accessoryEdit.gameObject);
        m_accessoryEdit = null;

        if (weapon.uwId != m_unit.Weapon.uwId)
        {
            RequestWeaponUpdate(m_unit, weapon, () =>
            {
                m_unit.Weapon = weapon;
                m_onClose.SafeInvoke();
            });
        }
        else
        {
            m_onClose.SafeInvoke();
        }
    }

    /// <summary>
    /// Hands the model from the accessory screen to the weapon screen before hiding the accessory
    /// screen.
    /// </summary>
    void OnSwitchWeaponEdit()
    {
        m_weaponEdit.gameObject.SetActive(true);
        m_weaponEdit.SetModelParent(m_accessoryEdit.Player, m_charaPosition);
        m_weaponEdit.Resume();
        m_accessoryEdit.gameObject.SetActive(false);
        m_charaCamera.enabled = true;
    }

    /// <summary>
    /// Sends the new weapon at once; on success the local unit is updated and the view moves to the
    /// accessory screen.
    /// </summary>
    void OnUpdateWeaponEdit(WeaponModel.Param weapon)
    {
        RequestWeaponUpdate(m_unit, weapon, () =>
        {
            m_unit.Weapon = weapon;
            OnSwitchAccessoryEdit();
        });
    }

    void OpenAccessoryEdit(UnitModel.Param unit, Action onClose, int index)
    {
        OpenWeaponEditImpl(true, unit, onClose);
        OpenAccessoryEditImpl(unit, onClose, index);
        m_accessoryEdit.gameObject.SetActive(false);
    }

    /// <summary>
    /// The close argument carries CloseAccessoryEdit as atFirst and onClose for both keep and
    /// complete. The update argument sends completion to OnUpdateAccessoryEdit, and failure or keep
    /// back to the weapon screen.
    /// </summary>
    void OpenAccessoryEditImpl(UnitModel.Param unit, Action onClose, int index)
    {
        m_unit = unit;

        m_charaCamera.enabled = true;

        m_accessoryEdit = UI_AccessoryEquipList.Create(m_uiRoot, m_charaCamera);
        m_accessoryEdit.m_OnSwitchWeapon = OnSwitchWeaponEdit;
        m_accessoryEdit.Setup(unit, index);

        var argument01 = new AccessoryEditHelper.Argument();
        argument01.ui = m_accessoryEdit;
        argument01.editUnit = unit;
        argument01.atFirst = CloseAccessoryEdit;
        argument01.onKeep = onClose;
        argument01.onComplete = onClose;
        AccessoryEditHelper.SetOnClose(argument01);

        var argument02 = new AccessoryEditHelper.Argument();
        argument02.ui = m_accessoryEdit;
        argument02.editUnit = unit;
        argument02.onComplete = OnUpdateAccessoryEdit;
        argument02.onFailed = OnSwitchWeaponEdit;
        argument02.onKeep = OnSwitchWeaponEdit;
        AccessoryEditHelper.SetOnUpdate(argument02);

        m_onClose = onClose;
    }

    /// <summary>
    /// Tears down both screens like CloseWeaponEdit but sends no weapon request.
    /// </summary>
    void CloseAccessoryEdit()
    {
        m_charaCamera.enabled = false;
        Destroy(m_weaponEdit.gameObject);
        m_weaponEdit = null;
        Destroy(m_accessoryEdit.gameObject);
        m_accessoryEdit = null;
        m_onClose.SafeInvoke();
    }

    /// <summary>
    /// Moves the model from the weapon screen to the accessory screen and turns the character
    /// camera off.
    /// </summary>
    void OnSwitchAccessoryEdit()
    {
        m_accessoryEdit.gameObject.SetActive(true);
        m_accessoryEdit.SetModelParent(m_weaponEdit.Player, m_charaPosition);
        m_accessoryEdit.Resume();
        m_weaponEdit.gameObject.SetActive(false);
        m_charaCamera.enabled = false;
    }

    /// <summary>
    /// Reads the saved accessory ids back from deck 0 by matching ucId and copies them into the
    /// edited unit, then refreshes its cache from stock. If no unit matches, nothing is copied;
    /// either way the view returns to the weapon screen.
    /// </summary>
    void OnUpdateAccessoryEdit()
    {
        foreach (var unit in Singleton<GlobalDataManager>.I.m_Player.decks[0].units)
        {
            if (unit.ucId == m_unit.ucId)
            {
                m_unit.SetUaIds(unit.CreateUaidArray());
                m_unit.RefreshAccessoriesCache(Singleton<GlobalDataManager>.I.m_Player.stockAccessories);
                break;
            }
        }
        OnSwitchWeaponEdit();
    }

    void OpenEnhanceTree(UnitModel.Param unit, Action onClose)
    {
        Singleton<OutGameManager>.I.StartCoroutine(OpenEnhanceTreeImpl(unit, onClose));
    }

    /// <summary>
    /// Waits for the soul board model to load, then parents it under this object without keeping
    /// its world position, opens the tree and hides the footer.
    /// </summary>
    IEnumerator OpenEnhanceTreeImpl(UnitModel.Param unit, Action onClose)
    {
        yield return Singleton<OutGameManager>.I.StartCoroutine(Singleton<CharacterManager>.I.LoadUnitForSoulBoard(unit));
        m_chara = Singleton<CharacterManager>.I.PopSoulBoardPlayer(unit, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer("Player"));
        m_chara.transform.SetParent(transform, false);

        m_enhanceTree = UI_UnitEnhanceTree.Create(m_uiRoot);
        m_enhanceTree.m_OnClose = CloseEnhanceTree;
        m_enhanceTree.Open(m_chara, unit);

        m_openInfo.functions.closeFooter.SafeInvoke();

        m_onClose = onClose;
    }

    /// <summary>
    /// Destroys the model and the tree and shows the footer again before calling back.
    /// </summary>
    void CloseEnhanceTree()
    {
        Destroy(m_chara.gameObject);
        m_chara = null;
        Destroy(m_enhanceTree.gameObject);
        m_enhanceTree = null;

        m_openInfo.functions.openFooter.SafeInvoke();

        m_onClose.SafeInvoke();
    }

    /// <summary>
    /// The ueId is read from m_unit; both callers pass m_unit as unit.
    /// </summary>
    void RequestWeaponUpdate(UnitModel.Param unit, WeaponModel.Param weapon, Action onComplete)
    {
        var sendParam = new DeckUpdateEquipmentSendParam();
        sendParam.ueid = m_unit.ueId;
        sendParam.uwid = weapon.uwId;
        RequestWeaponUpdateImpl(sendParam, onComplete);
    }

    /// <summary>
    /// Blocks input while the request runs. On error the user is asked: Yes resends the same
    /// parameters with input still blocked, and any other answer unblocks input and moves to the
    /// fatal scene. On success, cards and decks are replaced from the response before onComplete.
    /// </summary>
    void RequestWeaponUpdateImpl(DeckUpdateEquipmentSendParam sendParam, Action onComplete)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<DeckUpdateEquipmentSendParam, DeckUpdateEquipmentModel>(
            DeckUpdateEquipmentModel.URL,
            sendParam,
            delegate (DeckUpdateEquipmentModel ret)
            {
                if (ret.Error != Error.None)
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, result =>
                    {
                        if (result == Dialog.Result.Yes)
                        {
                            RequestWeaponUpdateImpl(sendParam, onComplete);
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
                Singleton<GlobalDataManager>.I.m_Player.SetStockCards(ret.result.cards);
                Singleton<GlobalDataManager>.I.m_Player.SetDecks(ret.result.decks);
                Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                onComplete.SafeInvoke();
            }
        );
    }

    /// <summary>
    /// Commits the browsed deck, sending nothing when it already matches the player's deck number.
    /// On success the status switches to it. On cost over, the user is told, the browsed number
    /// falls back to the current deck and unit edit reopens. Other errors offer a retry or the
    /// fatal scene.
    /// </summary>
    void RequestUpdateDeck(Action onComplete)
    {
        if (Singleton<GlobalDataManager>.I.m_Player.status.deckNo == m_workData.deckno)
        {
            onComplete.SafeInvoke();
            return;
        }

        var sendParam = new DeckUpdateDeckSendParam();
        sendParam.dn = m_workData.deckno;
        sendParam.SetUeids(m_decks[m_workData.deckno].HandUnits.ToArray());

        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<DeckUpdateDeckSendParam, DeckUpdateDeck>(
            DeckUpdateDeck.URL,
            sendParam,
            delegate (DeckUpdateDeck ret)
            {
                switch (ret.Error)
                {
                    case Error.None:
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        Singleton<GlobalDataManager>.I.m_Player.SetStockCards(ret.result.cards);
                        Singleton<GlobalDataManager>.I.m_Player.SetDecks(ret.result.decks);
                        Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                        Singleton<GlobalDataManager>.I.m_Player.status.deckNo = m_workData.deckno;
                        onComplete.SafeInvoke();
                        break;
                    case Error.ERR_QUEST_COST_OVER:
                        var message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_COST_OVER);
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, result =>
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            m_workData.deckno = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
                            OpenUnitEdit();
                        }, false);
                        break;
                    default:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, result =>
                        {
                            if (result == Dialog.Result.Yes)
                            {
                                RequestUpdateDeck(onComplete);
                            }
                            else
                            {
                                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                        break;
                }
            }
        );
    }

    /// <summary>
    /// Matches on the GameObject name. Back commits the deck first and calls onClose only after
    /// that succeeds.
    /// </summary>
    void OnButton(GameObject button)
    {
        switch (button.name)
        {
            case "btn_back":
                RequestUpdateDeck(() =>
                {
                    m_openInfo.events.onClose.SafeInvoke();
                });
                break;
            case "btn_edit":
                OpenUnitEdit();
                break;
            case "btn_challenge":
                m_openInfo.events.onChallenge.SafeInvoke();
                break;
        }
    }

    /// <summary>
    /// <see cref="UI_UnitComponents"/>の引数を束ねたクラス。
    /// 引数を追加する場合は<see cref="UI_UnitComponents.Open"/>と同時に修正する必要がある。
    /// </summary>
    public class OpenInfo
    {
        public Events events = new Events();
        public Functions functions = new Functions();
        public Predicates predicates = new Predicates();

        public class Events
        {
            public Action onClose;
            public Action onChallenge;
            public Action onStartEdit;
            public Action onStopEdit;
        }

        /// <summary>
        /// These defaults are bound when an OpenInfo is constructed, so OutGameManager and its Menu
        /// must exist at that point; a caller can replace any of them.
        /// </summary>
        public class Functions
        {
            public Action openHeader = Singleton<OutGameManager>.I.Menu.OpenTopMenu;
            public Action closeHeader = Singleton<OutGameManager>.I.Menu.CloseTopMenu;
            public Action openFooter = Singleton<OutGameManager>.I.Menu.OpenBottomMenu;
            public Action closeFooter = Singleton<OutGameManager>.I.Menu.CloseBottomMenu;
        }

        public class Predicates
        {
            public Func<bool> challenge;
        }
    }

    public class WorkData
    {
        public int deckno;

        public WorkData ShallowCopy()
        {
            return (WorkData)MemberwiseClone();
        }
    }
}
