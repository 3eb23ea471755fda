/*
 * A deck editor that keeps the chosen units in m_SelectUnits, shows their total SP and cost, and
 * saves them to the server. Saving first sends a favorite update, then a deck update request, and
 * on success the returned cards and decks replace the player's local data. Switching decks,
 * cancelling and closing each compare the selection with CurrentDeck.HandUnits, then use dialogs
 * to confirm, save or discard. During the tutorial the cost limit is ignored. A unit menu given
 * through SetUnitMenu opens for weapon, soul, accessory and costume editing, and Resume brings the
 * list back afterward.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UI_UnitEditList : UI_UnitSelectList
{
    /// <summary>
    /// -1 after Open. After each successful save it holds the player's deckNo, which Close compares
    /// with m_OpenDeckNo.
    /// </summary>
    protected int m_UpdateDeckNo;
    [SerializeField] protected UILabel m_LabelParty;
    [SerializeField] protected UILabel m_LabelTotalSP;
    [SerializeField] protected UILabel m_LabelTotalCost;
    [SerializeField] protected UILabel m_LabelMaxCost;
    [SerializeField] protected Camera m_CharacterCamera;
    [SerializeField] private GameObject m_ButtonCancel;
    [SerializeField] private GameObject m_ButtonCancelToInn;
    private UI_UnitMenu m_UnitMenu;
    /// <summary>
    /// Returned by CanChangeDeck for any deck number. SetCanDeckChange updates it.
    /// </summary>
    private bool m_isDeckChange = true;
    public System.Action m_OnCompleteChangeCostume;
    public System.Action<UnitModel.Param> m_OnCompleteLoadEquipmentSet;

    protected override void Awake()
    {
        base.Awake();

        foreach (var e in m_SlotUnits.Select((v, i) => new { v, i })) {
            // Slot 0 gets the UI_UnitListItemMM prefab and every other slot gets UI_UnitListItemM,
            // and each item component is stored at its slot index.
            var path = e.i == 0 ? "UI/Prefabs/UI_UnitListItemMM" : "UI/Prefabs/UI_UnitListItemM";

            var rc = Instantiate(Resources.Load(path)) as GameObject;
            rc.transform.parent = m_SlotUnits[e.i].transform;
            rc.transform.localScale = Vector3.one;
            rc.transform.localPosition = Vector3.back;

            var listItem = rc.GetComponent<UI_UnitListItem>();

            m_SelectUnitListItems[e.i] = listItem;
        }
        // Divides the camera size by the UI height ratio so the character view scales with the
        // active screen height.
        m_CharacterCamera.orthographicSize /= Singleton<UIManager>.I.DefaultPerActiveHeightRatio;
        // In the Inn scene only the cancel-to-Inn button is shown; in every other case, including
        // when OutGameManager is not valid, only the plain cancel button is shown.
        if (Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Inn) {
            m_ButtonCancel.SetActive(false);
            m_ButtonCancelToInn.SetActive(true);
        }
        else
        {
            m_ButtonCancel.SetActive(true);
            m_ButtonCancelToInn.SetActive(false);
        }
    }

    protected override void SetDeckNo(int deckNo)
    {
        base.SetDeckNo(deckNo);
        // Shows the player's deckNo plus one, so deck 0 appears as "1".
        m_LabelParty.text = (Singleton<GlobalDataManager>.I.m_Player.status.deckNo + 1).ToString();
    }

    protected override void ChangeDeck(int deckNo)
    {
        // If the selection is over cost or empty, a dialog opens and the switch happens only if
        // the player answers Yes there, which discards the edits.
        if (!IsDeckValid(() => base.ChangeDeck(deckNo))) {
            return;
        }

        var isChanged = IsDeckChanged();
        if (isChanged) {
            // Worked out before the dialog opens, so the tutorial notice follows the selection as
            // it was when the switch was requested.
            bool isDeckCostOverInTutorial = IsIgnoreDeckCost() && IsCostOver();
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
            EnableOverAll(true);
            Singleton<UIManager>.I.CommonUI.OpenSaveDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_DECK_SWITCH_CHANGE_CONFIRM),
                result => {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    EnableOverAll(false);
                    switch (result) {
                    // Save stores the current selection and then switches; DontSave switches
                    // without storing; Close stays on the current deck.
                    case UI_SaveDialog.Result.Save:
                        UpdateDeck(m_SelectUnits, delegate () {
                            if (isDeckCostOverInTutorial) {
                                Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
                                Singleton<UIManager>.I.CommonUI.OpenDialog(
                                    Dialog.Type.OK,
                                    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_DECK_IGNORE_COST_FOR_TUTORIAL),
                                    delegate (Dialog.Result sel) {
                                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                        base.ChangeDeck(deckNo);
                                    });
                            } else {
                                base.ChangeDeck(deckNo);
                            }
                        });
                        break;
                    case UI_SaveDialog.Result.DontSave:
                        base.ChangeDeck(deckNo);
                        break;
                    case UI_SaveDialog.Result.Close:
                        break;
                    }
                });
        } else {
            base.ChangeDeck(deckNo);
        }
    }

    protected override void UpdateSelectItems()
    {
        base.UpdateSelectItems();
        // Example: selected costs 4, 5 and 3 give a total of 12. Against a maxCost of 10 the label
        // turns red.
        var totalSP = 0;
        var totalCost = 0;
        var maxCost = Singleton<GlobalDataManager>.I.m_Player.status.maxCost;
        foreach (var u in m_SelectUnits) {
            if (u != null) {
                totalSP += u.Card.sp;
                totalCost += u.Card.cost;
            }
        }
        m_LabelTotalSP.text = totalSP.ToString();
        m_LabelTotalCost.text = totalCost.ToString();
        m_LabelMaxCost.text = maxCost.ToString();
        var isEnableCost = totalCost <= maxCost;
        m_LabelTotalCost.color = isEnableCost ? Color.white : Color.red;

        // The OK button stays enabled only if the base already left it enabled and the cost fits
        // or the tutorial is running. Both the collider and isEnabled follow this.
        var isEnable = m_ButtonOK.isEnabled && (isEnableCost || IsIgnoreDeckCost());
        m_ButtonOK.collider.enabled = isEnable;
        m_ButtonOK.isEnabled = isEnable;
    }

    private bool IsCostOver()
    {
        int totalCost = 0, maxCost = Singleton<GlobalDataManager>.I.m_Player.status.maxCost;
        foreach (var unit in m_SelectUnits) {
            if (unit != null) {
                totalCost += unit.Card.cost;
            }
        }
        // Uses a strict comparison, so a total equal to maxCost does not count as over.
        return maxCost < totalCost;
    }

    protected override bool IsValidCost()
    {
        // The tutorial makes any cost valid, which also lets IsDeckValid accept an over-cost deck.
        return base.IsValidCost() || IsIgnoreDeckCost();
    }

    protected override Error IsSelectableItem(UI_UnitListItem item)
    {
        // Checks run in this order: already selected, away on exploration, then the restriction
        // filter. The first match decides the error.
        if (IsSelectedUnitItem(item)) {
            return Error.AlreadySelected;
        }
        if (item.m_Unit.Card.IsInExplore) {
            return Error.IsInExplore;
        }
        if (RestrictFilterUnit(item.m_Unit)) {
            return Error.IsImmportant;
        }
        return Error.None;
    }
    /// <summary>
    /// Compares slots with CurrentDeck.HandUnits by index and ucId. Example: with 2 hand units,
    /// slots [A, B, null] count as unchanged, but [A, null, null] count as changed because slot 1
    /// is empty while index 1 &lt; 2.
    /// </summary>
    protected bool IsDeckChanged()
    {
        var ret = false;
        if (m_SelectUnits.Length > 0) {
            var units = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
            foreach (var unit in m_SelectUnits.Select((v, i) => new { v, i })) {
                if (unit.v == null) {
                    if (unit.i < units.Count) {
                        ret = true;
                        break;
                    }
                } else {
                    if (unit.i >= units.Count) {
                        ret = true;
                        break;
                    }
                    if (unit.v.ucId != units[unit.i].ucId) {
                        ret = true;
                        break;
                    }
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Returns false right after opening a dialog, so the caller stops. The discard action runs
    /// later, and only when the player answers Yes. The cost check runs before the empty check.
    /// </summary>
    private bool IsDeckValid(System.Action onDiscard)
    {
        if (!IsValidCost()) {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
            EnableOverAll(true);
            Singleton<UIManager>.I.CommonUI.OpenDialog(
                Dialog.Type.YesNo,
                Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_DECK_COSTOVER_BACK),
                delegate (Dialog.Result sel) {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    EnableOverAll(false);
                    if (sel == Dialog.Result.Yes) {
                        onDiscard();
                    }
                });
            return false;
        }

        if (IsEmptySelectUnits()) {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
            EnableOverAll(true);
            Singleton<UIManager>.I.CommonUI.OpenDialog(
                Dialog.Type.YesNo,
                Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_DECK_EMPTY_BACK),
                delegate (Dialog.Result sel) {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    EnableOverAll(false);
                    if (sel == Dialog.Result.Yes) {
                        onDiscard();
                    }
                });
            return false;
        }

        return true;
    }

    private bool IsIgnoreDeckCost()
    {
        return Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial();
    }

    public override void OnCancelEvent(bool forceClose = false)
    {
        // Choosing to discard an invalid deck closes without saving.
        if (!IsDeckValid(() => Close(false))) {
            return;
        }

        var isChanged = IsDeckChanged();
        // With forceClose, or when nothing has changed, the list closes without saving. Otherwise
        // a Yes answer closes and saves, and No closes and discards.
        if (isChanged && !forceClose) {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
            Singleton<UIManager>.I.CommonUI.OpenDialog(
                Dialog.Type.YesNo,
                Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_DECK_CHANGE_CONFIRM),
                delegate (Dialog.Result sel) {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    Close(sel == Dialog.Result.Yes);
                });
        } else {
            Close(false);
        }
    }

    public override void Open(
        List<UnitModel.Param> units, 
        bool disableSoulAndWeapon, 
        System.Action<UnitModel.Param, UnitModel.Param[]> onClose, 
        bool disableSoul = false)
    {
        base.Open(units, disableSoulAndWeapon, onClose);
        // Resets the saved-deck marker so Close only resends a deck that was saved during this
        // session.
        m_UpdateDeckNo = -1;
    }

    public void SetCanDeckChange(bool _isDeckChange)
    {
        bool isUpdate = m_isDeckChange != _isDeckChange;
        m_isDeckChange = _isDeckChange;
        // Arrow buttons are refreshed only when the flag actually changes.
        if (isUpdate) {
            UpdateUnitButtonArrow();
        }
    }

    public override void Close(bool isDecide)
    {
        if (m_UnitMenu != null) {
            m_UnitMenu.gameObject.SetActive(false);
        }
        if (isDecide) {
            // In the tutorial, an over-cost deck first shows an OK notice and is then saved. In
            // every other case the selection is saved directly. base.Close runs only after the
            // save succeeds.
            if (IsCostOver() && IsIgnoreDeckCost()) {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
                Singleton<UIManager>.I.CommonUI.OpenDialog(
                    Dialog.Type.OK,
                    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_DECK_IGNORE_COST_FOR_TUTORIAL),
                    delegate (Dialog.Result _) {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        UpdateDeck(m_SelectUnits, delegate () {
                            base.Close(true);
                        });
                    });
            } else {
                UpdateDeck(m_SelectUnits, delegate () {
                    base.Close(isDecide);
                });
            }
        } else {
            // When not saving, deckNo goes back to the deck the list opened with. If a different
            // deck was saved during the session (for example, opened on 0 and saved on 2),
            // CurrentDeck's hand units are sent again so the request carries the restored deck
            // number.
            Singleton<GlobalDataManager>.I.m_Player.status.deckNo = m_OpenDeckNo;
            if (0 <= m_UpdateDeckNo && m_UpdateDeckNo != m_OpenDeckNo) {
                UpdateDeck(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.ToArray(), delegate () {
                    base.Close(isDecide);
                });
            } else {
                base.Close(isDecide);
            }
        }
    }

    public override void OnButtonEvent(string message)
    {
        switch (message) {
        // Cancel goes through OnCancelEvent, so it gets the same validity check and change
        // confirmation.
        case "Button Cancel":
            OnCancelEvent();
            break;
        default:
            base.OnButtonEvent(message);
            break;
        }
    }

    protected override void OnClickItem(UI_UnitListItem item)
    {
        // The callbacks are set on the shared m_UnitMenu on every click. SetUnitMenu must have
        // been called before this.
        var closeEvent = new System.Action<UI_UnitMenu>(menu => {
            UpdateStockItems(false, 0.0f, false);
            menu.gameObject.SetActive(false);
        });
        // Weapon and soul editing run only when their opener is set. The menu and list are hidden
        // first, and Resume is passed as the return callback.
        var weaponChangeEvent = new System.Action<UI_UnitMenu>((menu) => {
            if (m_OpenWeaponEdit != null) {
                menu.gameObject.SetActive(false);
                HideObjects();
                m_OpenWeaponEdit(menu.m_Unit, Resume);
            }
        });
        var soulChangeEvent = new System.Action<UI_UnitMenu>((menu) => {
            if (m_OpenSoulTree != null) {
                menu.gameObject.SetActive(false);
                HideObjects();
                m_OpenSoulTree(menu.m_Unit, Resume);
            }
        });
        m_UnitMenu.m_OnClickWeaponChange = weaponChangeEvent;
        m_UnitMenu.m_OnClickAccessoryChange = OnClickAccessoryChange;
        m_UnitMenu.m_OnClickShowEnhanceTree = soulChangeEvent;
        m_UnitMenu.m_OnClickExBoardChange = Resume;
        m_UnitMenu.m_OnClickCostumeChange = OnCompleteCostumeChange;
        m_UnitMenu.m_OnClose = closeEvent;
        m_UnitMenu.Open(item.m_Unit, true, true, disableButton: m_DisableSoulAndWeapon);
        // Set after Open, so it is in place for this menu session once the menu opens.
        m_UnitMenu.m_OnCompleteAdvanceJob = RefreshView;
        m_UnitMenu.m_OnLoadEquipmentSet = u => {
            Singleton<GlobalDataManager>.I.IsInnCharaForceUpdate = true;
            RefreshItems();
            Util.SafeInvoke(m_OnCompleteLoadEquipmentSet, u);
        };
        // The menu is activated one frame-end later, not in this call.
        StartCoroutine(ActivateUnitMane());
    }

    private void OnClickAccessoryChange(UI_UnitMenu unitMenu, int index)
    {
        unitMenu.gameObject.SetActive(false);
        HideObjects();
        Util.SafeInvoke(m_OpenAccessoryEdit, unitMenu.m_Unit, Resume, index);
    }

    private void Resume()
    {
        // Does nothing while a scene change is in progress. Otherwise it shows the hidden objects
        // and refreshes the items.
        if (Singleton<OutGameManager>.I.IsChangingScene()) {
            return;
        }
        ShowObjects();
        RefreshItems();
    }

    private void OnCompleteCostumeChange()
    {
        Resume();
        if (m_OnCompleteChangeCostume != null) {
            m_OnCompleteChangeCostume();
        }
    }
    /// <summary>
    /// Sends the favorite update before the deck update. A failed deck update sends the game to the
    /// Fatal scene. On success, the current deckNo is recorded in m_UpdateDeckNo before onComplete
    /// runs.
    /// </summary>
    private void UpdateDeck(UnitModel.Param[] units, System.Action onComplete)
    {
        System.Action deckUpdate = delegate () {
            RequestDeckUpdate(units, delegate (bool ret) {
                if (ret) {
                    m_UpdateDeckNo = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
                    onComplete();
                } else {
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                }
            });
        };

        Singleton<OutGameManager>.I.RequestCardUpdateFavorite(() => { deckUpdate(); });
    }

    private void RequestDeckUpdate(UnitModel.Param[] units, System.Action<bool> onComplete)
    {
        // Input is blocked by the frontal collider until a response arrives. param.dn comes from
        // the current deckNo, so the deck that gets updated depends on deckNo at the moment of
        // sending.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        var param = new DeckUpdateDeckSendParam();
        param.dn = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
        param.SetUeids(units);
        Singleton<NetworkManager>.I.Request<DeckUpdateDeckSendParam, DeckUpdateDeck>(
            DeckUpdateDeck.URL, 
            param, 
            delegate (DeckUpdateDeck ret) {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            switch (ret.Error) {
            // On success, the server's cards and decks replace the player's local data and the
            // decks are rebuilt before onComplete(true).
            case App.Network.Error.None:
                Singleton<GlobalDataManager>.I.m_Player.SetStockCards(ret.result.cards);
                Singleton<GlobalDataManager>.I.m_Player.SetDecks(ret.result.decks);
                Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                if (onComplete != null) {
                    onComplete(true);
                }
                break;
            case App.Network.Error.ERR_DECK_NO_SET_EQUIPMENT:
                // After OK this reports false, which UpdateDeck turns into the Fatal scene.
                Singleton<UIManager>.I.CommonUI.OpenDialog(
                    Dialog.Type.OK,
                    ret.Error,
                    s => {
                        if (onComplete != null) {
                            onComplete(false);
                        }
                    });
                break;
            case App.Network.Error.ERR_DECK_NOT_UPDATE_BY_HOST_PLAYING:
                // A notice is shown but the call still reports true, so the caller goes on as if
                // the save succeeded, including recording m_UpdateDeckNo.
                Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_DECK_NOT_UPDATE_BY_HOST_PLAYING),
                    null);
                if (onComplete != null) {
                    onComplete(true);
                }
                break;
            default:
                // Any other error offers a retry. Yes sends the same units again through
                // recursion, and No goes to the Fatal scene.
                Singleton<UIManager>.I.CommonUI.OpenDialog(
                    Dialog.Type.YesNo,
                    ret.Error,
                    delegate (Dialog.Result s) {
                        if (s == Dialog.Result.Yes) {
                            RequestDeckUpdate(units, onComplete);
                        } else {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                break;
            }
        }, string.Empty);
    }

    private IEnumerator ActivateUnitMane()
    {
        // Waits until the end of the current frame before showing the unit menu.
        yield return new WaitForEndOfFrame();

        m_UnitMenu.gameObject.SetActive(true);
    }

    protected override ConfigModel.Param.SortTypeCharacter SortType
    {
        get
        {
            // Shares the saved sort and filter fields with UI_UnitCoopList.
            return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditType;
        }
        set
        {
            Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditType = value;
        }
    }

    protected override ConfigModel.Param.SortOrder SortOrder
    {
        get
        {
            return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditOrder;
        }
        set
        {
            Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditOrder = value;
        }
    }

    protected override List<ConfigModel.Param.FilterTypeCharacter> FilterTypes
    {
        get
        {
            return Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.unitEditFilterTypes;
        }
        set
        {
            Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.unitEditFilterTypes = value;
        }
    }

    protected override UI_UnitListItem.ParamShowType SelectItemShowType
    {
        get
        {
            return UI_UnitListItem.ParamShowType.ALL;
        }
    }

    public void SetUnitMenu(UI_UnitMenu unitMenu)
    {
        // Must be set before any item is clicked. Close skips hiding the menu while this is still
        // null.
        m_UnitMenu = unitMenu;
    }

    protected override bool CanChangeDeck(int deckNo)
    {
        return m_isDeckChange;
    }
}
