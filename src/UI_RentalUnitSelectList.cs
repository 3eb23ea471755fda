/*
 * Edits a three-card deck of rental trading cards for the dungeon entry held in m_CurrentData,
 * building on the base unit selection screen. SetCurrentDungeonData copies the stored hand into
 * the selection slots, Setup keeps only rental cards, and UpdateStockItems filters, sorts, pages
 * (15 per page) and animates the stock list while it refreshes each rarity icon. Sort order, sort
 * type and filters are read from and written to the common save data instead of the screen.
 * Deciding with exactly three cards first sends a favorite update, then a deck update request
 * whose result is stored back into m_CurrentData before the base close runs. Failed requests show
 * dialogs that retry, continue or switch to the fatal scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_RentalUnitSelectList : UI_UnitSelectList {
    [SerializeField]
    protected new Camera m_CharacterCamera = null;
    /// <summary>
    /// Set by SetCurrentDungeonData and needed before cancel, decide or SetDeckNo; its qid and mode
    /// go into the update request, and a successful response replaces its decks and cards.
    /// </summary>
    protected InfiniteTopModel.Param m_CurrentData;
    /// <summary>
    /// One icon per selection slot, matched to m_SlotUnits and m_SelectUnits by index.
    /// </summary>
    protected List<UI_TradingCardRarity> m_SelectRarityList = new List<UI_TradingCardRarity>();
    /// <summary>
    /// One icon per stock item, matched to m_StockUnitListItems by index; UpdateStockItems depends
    /// on this pairing.
    /// </summary>
    protected List<UI_TradingCardRarity> m_StockRarityList = new List<UI_TradingCardRarity>();

    /// <summary>
    /// On a successful deck update, the completion callback is passed to this action through
    /// Util.SafeInvoke rather than being called directly.
    /// </summary>
    public Action<Action<bool>> OnUpdateUpdateUnitStatus;
    protected UI_RentalUnitSortList m_RentalUnitSortList;

    /// <summary>
    /// World positions for the three deck characters, read by GetDeckCharaPos; valid indexes are 0
    /// to 2.
    /// </summary>
    private static Vector3[] PosDeckChara = new Vector3[] {
        new Vector3(3.3f, 3.7f, -18),
        new Vector3(-0.47f, 3.7f, -28),
        new Vector3(-4.18f, 3.7f, -38),
    };

    protected override void Awake() {
        base.Awake();

        // Leader labels are picked by slot index, so this table covers up to four slots; its
        // fourth entry repeats the first order label.
        var messages = new Message.Common_msg[] {
            Message.Common_msg.SUMMONBATTLE_ORDER_1,
            Message.Common_msg.SUMMONBATTLE_ORDER_2,
            Message.Common_msg.SUMMONBATTLE_ORDER_3,
            Message.Common_msg.SUMMONBATTLE_ORDER_1
        };
        // 選択アイテムを作る
        for (int i = 0, max = m_SlotUnits.Count; i < max; i++)
        {
            var go = Instantiate(Resources.Load("UI/Prefabs/SummonBattle/UI_UnitListItemMM")) as GameObject;
            go.transform.parent = m_SlotUnits[i].transform;
            go.transform.localScale = Vector3.one;
            // Local z of -1 places the item just in front of its slot.
            go.transform.localPosition = Vector3.back;

            var uuli = go.GetComponent<UI_UnitListItem>();
            m_SelectUnitListItems[i] = uuli;

            var leaderLabel = uuli.GetLeaderLabel();
            if (leaderLabel != null)
            {
                leaderLabel.text = Singleton<MessageManager>.I.GetMessage(messages[i]);
            }
        }

        // スロットにレアアイコンを作る
        m_SelectRarityList.Clear();
        // The count comes from m_anchorWeaponAttributes but the index goes into m_SlotUnits, so
        // both lists must be at least this long.
        for (int i = 0, maxi = m_anchorWeaponAttributes.Count; i < maxi; i++) {
            Transform parent = m_SlotUnits[i].transform;
            var go = (GameObject)Instantiate(Resources.Load("UI/Prefabs/SummonBattle/UI_TradingCardRarity"));
            var tcRare = go.GetComponent<UI_TradingCardRarity>();
            // Rarity 0 is the same value UpdateSelectItems uses for an empty slot.
            tcRare.Setup(0);
            tcRare.SetParent(parent);
            tcRare.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
            tcRare.transform.localPosition = new Vector3(-110, 260, 0);
            m_SelectRarityList.Add(tcRare);
        }

        // ストックリストにアイコンを作る
        m_StockRarityList.Clear();
        for(int i = 0, maxi = m_StockUnitListItems.Count; i < maxi; ++i) {
            GameObject parent = m_StockUnitListItems[i].m_Root;
            var go = (GameObject)Instantiate(Resources.Load("UI/Prefabs/SummonBattle/UI_TradingCardRarity"));
            var tcRare = go.GetComponent<UI_TradingCardRarity>();
            tcRare.Setup(0);
            tcRare.SetParent(parent.transform);
            m_StockRarityList.Add(tcRare);
        }
        
        // カメラ関係補正
        m_CharacterCamera.orthographicSize /= Singleton<UIManager>.I.DefaultPerActiveHeightRatio;
        
        // Create UnitSortList
        var rusl = Instantiate(Resources.Load("UI/Prefabs/SummonBattle/UI_RentalUnitSortList")) as GameObject;
        // This rental sort list takes the place of the base m_UnitSortList, which is destroyed
        // below and nulled so no reference to a destroyed object is kept.
        rusl.transform.parent = transform;
        rusl.transform.localScale = Vector3.one;
        rusl.transform.localPosition = Vector3.zero;
        m_RentalUnitSortList = rusl.GetComponent<UI_RentalUnitSortList>();
        // Stays hidden until the Rotation button opens it.
        m_RentalUnitSortList.gameObject.SetActive(false);
        m_LabelSort.text = SortTypeToMessage(TradingCardSortType);
        Destroy(m_UnitSortList.gameObject);
        m_UnitSortList = null;
        // Replaces the zero position set above with z of -5.
        m_RentalUnitSortList.transform.localPosition = new Vector3(0, 0, -5f);
    }

    /// <summary>
    /// Checks run in order and the first failure is returned: already in a slot, then in explore,
    /// then excluded by RestrictFilterUnit.
    /// </summary>
    protected override Error IsSelectableItem(UI_UnitListItem item)
    {
        if ( IsSelectedUnitItem(item) )
        {
            return Error.AlreadySelected;
        }

        if (item.m_Unit.Card.IsInExplore)
        {
            return Error.IsInExplore;
        }

        if (RestrictFilterUnit(item.m_Unit, null))
        {
            return Error.IsImmportant;
        }

        return Error.None;
    }
    /// <summary>
    /// Compares the selection slots with deck 0 of m_CurrentData, using the same offset as
    /// SetDeckNo; an empty slot array counts as unchanged.
    /// </summary>
    protected bool IsDeckChanged()
    {
        bool changed = false;
        if (m_SelectUnits.Length == 0)
        {
            return changed;
        }
        var selectedHandUnits = m_CurrentData.decks[0].HandUnits;
        // Drops the first hand unit so hand index i+1 lines up with slot i; for a hand [A,B,C,D],
        // slots 0..2 are compared with B, C and D.
        selectedHandUnits.RemoveAt(0);
        // Stops at the shorter of the two lists, so slots beyond the hand length are never
        // compared.
        for (int i = 0, imax = selectedHandUnits.Count; i < imax; i++)
        {
            if (i >= m_SelectUnits.Length)
            {
                break;
            }
            var u = m_SelectUnits[i];
            if (u == null)
            {
                // Inside the loop i is always below the hand count, so an empty slot where the
                // deck has a card reports a change.
                if (i < selectedHandUnits.Count)
                {
                    changed = true;
                    break;
                }
                continue;
            }
            if (i >= selectedHandUnits.Count)
            {
                changed = true;
                break;
            }
            // Units are matched by ucId, so a different card in the same position counts as a
            // change.
            if (u.ucId != selectedHandUnits[i].ucId)
            {
                changed = true;
                break;
            }
        }
        return changed;
    }
    public override void OnCancelEvent(bool forceClose = false)
    {
        var dirty = IsDeckChanged();
        // Asks for confirmation only when the deck changed, the close is not forced and all three
        // slots are filled; Yes saves and closes, No closes without saving.
        if (dirty && !forceClose && GetValidateSelectUnitCount() == 3)
        {
            // Blocks input behind the dialog; the callback clears the block before closing.
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
                Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_DECK_CHANGE_CONFIRM),
                sel =>
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    Close(sel == Dialog.Result.Yes);
                },
                false);
        }
        else
        {
            Close(false);
        }
    }
    protected override void CloseSortListForce() {
        if (m_RentalUnitSortList != null) {
            m_RentalUnitSortList.Close();
        }
    }
    public override void Close(bool isDecide)
    {
        // A deciding close saves first, and base.Close runs only from the success callback; a
        // failed save switches to the fatal scene instead.
        if (isDecide)
        {
            Action onComplete = () =>
            {
                base.Close(isDecide);
            };
            UpdateDeck(m_SelectUnits, onComplete);
        }
        else
        {
            base.Close(isDecide);
        }
    }

    public override void OnButtonEvent(string message)
    {
        switch (message)
        {
            case "Button Decide":
                // Deciding needs exactly three filled slots; any other count shows the edit error
                // dialog and the screen stays open.
                if (GetValidateSelectUnitCount() == 3)
                {
                    Close(true);
                }
                else
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
                        Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SUMMONBATTLE_CARDEDIT_ERROR),
                        null,
                        false);
                }
                break;

            case "Button Cancel":
                OnCancelEvent();
                break;
            case "Button Rotation":
                m_RentalUnitSortList.gameObject.SetActive(true);
                // Opens with the current sort type, order and filters; the callback hides the list
                // and reapplies only when at least one of them differs.
                m_RentalUnitSortList.Open(
                    TradingCardSortType
                    , SortOrder
                    , FilterTypes
                    , (type, order, filters) => {
                        m_RentalUnitSortList.gameObject.SetActive(false);
                        if (TradingCardSortType != type
                        || SortOrder != order
                        || !FilterTypes.SequenceEqual<ConfigModel.Param.FilterTypeCharacter>(filters)) {
                            TradingCardSortType = type;
                            SortOrder = order;
                            FilterTypes = filters;
                            var numUnits_ = CountDisplayUnits();
                            // Keeps the page in range; with 31 units the last page index is
                            // (31-1)/15 = 2, and with 0 units integer division gives (-1)/15 = 0,
                            // so the page resets to 0.
                            m_Page = Mathf.Min(m_Page, (numUnits_ - 1) / 15);
                            UpdateStockItems(true);
                            UpdateSelectItems();
                            // Passes null to UpdateCharacter after every re-sort.
                            UpdateCharacter(null);
                            m_LabelSort.text = SortTypeToMessage(TradingCardSortType);
                        }
                    }
                );
                break;
            default:
                base.OnButtonEvent(message);
                break;
        }
    }

    protected override void OnClickItem(UI_UnitListItem item)
    {
        Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit);
    }

    private void Resume()
    {
        // Does nothing while a scene change is in progress, so objects are not shown during the
        // transition.
        if (Singleton<OutGameManager>.I.IsChangingScene() == true)
        {
            return;
        }

        ShowObjects();
        RefreshItems();
    }

    /// <summary>
    /// The deck update runs only after the favorite update completes; onComplete runs only when the
    /// request reports true, and false switches to the fatal scene.
    /// </summary>
    private void UpdateDeck(UnitModel.Param[] units, Action onComplete)
    {
        Action deckUpdate = () =>
        {
            RequestDeckUpdate(units, ret =>
            {
                if (ret)
                {
                    onComplete();
                }
                else
                {
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                }
            });
        };

        Singleton<OutGameManager>.I.RequestCardUpdateFavorite(() =>
        {
            deckUpdate();
        });
    }

    private void RequestDeckUpdate(UnitModel.Param[] units, Action<bool> onComplete)
    {
        // Input is blocked from sending until the response arrives, and every response branch
        // clears the block first.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        var sendParam = new DungeonUpdateTradingDeckSendParam();
        sendParam.qid = m_CurrentData.qid;
        sendParam.hard = m_CurrentData.mode;
        sendParam.SetTradingCardUeids(units);
        Singleton<NetworkManager>.I.Request<DungeonUpdateTradingDeckSendParam, DungeonUpdateTradingDeck>(DungeonUpdateTradingDeck.URL, sendParam, (ret) =>
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            switch (ret.Error)
            {
                case App.Network.Error.None:
                    // The server's decks and cards replace the local ones, and the player's stock
                    // cards are refreshed, so later change checks compare against saved data.
                    m_CurrentData.decks = ret.result.decks;
                    m_CurrentData.cards = ret.result.cards;
                    Singleton<GlobalDataManager>.I.m_Player.SetStockCards(ret.result.cards);
                    Util.SafeInvoke(OnUpdateUpdateUnitStatus, onComplete);
                    break;

                // After OK the request reports false, which UpdateDeck turns into the fatal scene.
                case App.Network.Error.ERR_DECK_NO_SET_EQUIPMENT:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error,
                        (s) =>
                        {
                            Util.SafeInvoke(onComplete, false);
                        });
                    break;

                // Shows a notice and still reports true, so the screen closes although the server
                // did not update the deck.
                case App.Network.Error.ERR_DECK_NOT_UPDATE_BY_HOST_PLAYING:
                    Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_DECK_NOT_UPDATE_BY_HOST_PLAYING));
                    Util.SafeInvoke(onComplete, true);
                    break;

                default:
                    // Any other error asks whether to retry; Yes resends the same units by calling
                    // this method again, No goes to the fatal scene.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
                        (s) =>
                        {
                            if (s == Dialog.Result.Yes)
                            {
                                RequestDeckUpdate(units, onComplete);
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    break;
            }
        }, string.Empty);
    }

    /// <summary>
    /// Persisted in common save data, so the chosen sort type is shared with every screen that
    /// reads this field.
    /// </summary>
    protected ConfigModel.Param.SortTypeTradingCardAlbum TradingCardSortType {
        get {
            return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.tradingCardEditType;
        }
        set {
            Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.tradingCardEditType = value;
        }
    }
    protected override ConfigModel.Param.SortOrder SortOrder {
        get {
            return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.tradingCardEditOrder;
        }
        set {
            Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.tradingCardEditOrder = value;
        }
    }
    protected override List<ConfigModel.Param.FilterTypeCharacter> FilterTypes {
        get {
            return Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.tradingCardEditFilterTypes;
        }
        set {
            Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.tradingCardEditFilterTypes = value;
        }
    }

    /// <summary>
    /// Selection slots show every parameter of the unit.
    /// </summary>
    protected override UI_UnitListItem.ParamShowType SelectItemShowType
    {
        get
        {
            return UI_UnitListItem.ParamShowType.ALL;
        }
    }

    /// <summary>
    /// Rejects every deck number; this screen edits only deck 0.
    /// </summary>
    protected override bool CanChangeDeck(int deckNo)
    {
        return false;
    }
    /// <summary>
    /// Stores the dungeon data and then fills the slots from its deck 0, so it must be called after
    /// the slots exist.
    /// </summary>
    public void SetCurrentDungeonData(InfiniteTopModel.Param currentData)
    {
        m_CurrentData = currentData;
        SetDeckNo(0);
    }
    protected override bool IsValidSelectUnits()
    {
        return !IsEmptySelectUnits();
    }
    /// <summary>
    /// Ignores deckNo and reads deck 0, and runs only with more than two slots. Hand index i goes
    /// to slot i-1, so a four-unit hand fills slots 0 to 2, and slots without a matching hand unit
    /// keep their previous contents.
    /// </summary>
    protected override void SetDeckNo(int deckNo)
    {
        if (m_CurrentData != null && m_CurrentData.decks.Count > 0 && m_SelectUnits.Length > 2)
        {
            var handUnits = m_CurrentData.decks[0].HandUnits;
            for (int i = 1, imax = handUnits.Count; i < imax; i++)
            {
                m_SelectUnits[i - 1] = handUnits[i];
            }
        }
    }
    /// <summary>
    /// Only units with IsRentalCard set reach the base setup, so the stock list never offers normal
    /// units.
    /// </summary>
    public override void Setup(List<UnitModel.Param> units, bool disableSoulAndWeapon, Action<UnitModel.Param, UnitModel.Param[]> onClose)
    {
        base.Setup(GetValidateUnits(units), disableSoulAndWeapon, onClose);
    }
    public override Vector3 GetDeckCharaPos(int index)
    {
        return PosDeckChara[index];
    }
    /// <summary>
    /// After the base refresh, hides each item's own rarity and shows the trading card rarity,
    /// using 0 for an empty slot.
    /// </summary>
    protected override void UpdateSelectItems()
    {
        base.UpdateSelectItems();
        for (int i = 0, max = m_SelectUnitListItems.Length; i < max; i++)
        {
            var item = m_SelectUnitListItems[i];
            if (item == null)
            {
                continue;
            }
            item.SetRareDiable();
            // トレカレア表示
            var unit = m_SelectUnits[i];
            var tcRarity = m_SelectRarityList[i];
            var parent = m_SlotUnits[i].transform;
            int rareId = unit == null ? 0 : unit.Card.tradingRarity;
            tcRarity.Setup(rareId);
        }
    }
    protected override void UpdateStockItems(bool bChange, float delay = 0, bool isShowMainDeckIcn = false)
    {
        // CardPack and any unlisted type sort by rentalOrderNo, and Rarity sorts by tradingRarity.
        var sortFunc = new Func<ConfigModel.Param.SortTypeTradingCardAlbum, Func<UnitModel.Param, int>>((s) => {
            switch (s) {
            case ConfigModel.Param.SortTypeTradingCardAlbum.CardPack:
                return u => u.Card.rentalOrderNo;
            case ConfigModel.Param.SortTypeTradingCardAlbum.Rarity:
                return u => u.Card.tradingRarity;
            default:
                return u => u.Card.rentalOrderNo;
            }
        });
        var sortFavoriteFunc = new Func<ConfigModel.Param.SortTypeTradingCardAlbum, Func<UnitModel.Param, int>>((s) => {
            // The favorite key is the constant 1, so this first OrderBy keeps the filtered order
            // and only the ThenBy key decides.
            return u => 1;
        });
        var sortForseFunc = new Func<ConfigModel.Param.SortTypeTradingCardAlbum, Func<UnitModel.Param, int>>((s) => {
            return u => ForceSortByScene(u);
        });

        var field = sortFunc.Invoke(TradingCardSortType);
        var favoriteField = sortFavoriteFunc.Invoke(TradingCardSortType);
        var forseField = sortForseFunc.Invoke(TradingCardSortType);

        IOrderedEnumerable<UnitModel.Param> sorted;
        // The Desc setting pairs with ThenBy and any other setting with ThenByDescending.
        if (SortOrder == ConfigModel.Param.SortOrder.Desc)
        {
            sorted = m_StockUnits.Where(u => FilterUnit(u))
                .OrderBy(u => favoriteField(u))
                .ThenBy(u => field(u));
        }
        else
        {
            sorted = m_StockUnits.Where(u => FilterUnit(u))
                .OrderBy(u => favoriteField(u))
                .ThenByDescending(u => field(u));
        }

        // レア度が二重でソートがかかっているので適当に入れ直す
        sorted = sorted.ToList().Where(u => FilterUnit(u))
            .OrderBy(u => forseField(u))
            .ThenBy(u => forseField(u));

        // The re-sort above is a stable OrderBy on ForceSortByScene, so units with equal force
        // keys keep the earlier key order. The page slice then takes 15 units, so page 2 shows
        // sorted positions 31 to 45.
        var displayUnits = sorted
            .Skip(m_Page * 15).Take(15).ToList();

        // Stock items past the last unit on the page are hidden; visible ones are reopened with
        // the current selection and rebound to the press and drag handlers.
        foreach (var o in m_StockUnitListItems.Select((v, i) => new { v = v, i = i })) {
            if (o.i < displayUnits.Count) {
                var unit = displayUnits[o.i];
                o.v.gameObject.SetActive(true);
                o.v.Open(unit, StockItemShowType, true, m_SelectUnits);
                o.v.m_OnRelease = OnRelease;
                o.v.m_OnDragOut = OnDragOut;
                o.v.m_OnPress = OnPress;
                o.v.m_OnLongPress = OnLongPress;
                o.v.SetupWeaponAttributeIcon((int)unit.Weapon.WeaponAttribute, IsDiffWeaponAttributeTeam());
                // Items that IsSelectableItem rejects are shown disabled but stay visible.
                o.v.SetColorEnable(IsSelectableItem(o.v) == UI_UnitSelectList.Error.None);
                if (isShowMainDeckIcn)
                {
                    o.v.ShowInMainDeckIcn(true);
                }

                if (bChange)
                {
                    // Stops the item's earlier slide by its name so a new page start does not
                    // stack tweens.
                    iTween.StopByName(o.v.m_Root, "UnitItem");
                    // Staggers items by column in rows of five. Moving forward slides in from x
                    // 960 with delay index*0.1, and moving back slides in from -960 with
                    // (5-index)*0.1, so index 2 waits 0.2 s forward and 0.3 s back, plus 0.01 and
                    // the caller's delay.
                    var index = o.i % 5;
                    if (m_PrevPage <= m_Page)
                    {
                        o.v.m_Root.transform.localPosition = new Vector3(960f, 0);
                        iTween.MoveTo(o.v.m_Root, iTween.Hash(
                            "name", "UnitItem",
                            "x", 0f,
                            "islocal", true,
                            "time", 0.5f,
                            "delay", 0.01f + delay + (index * 0.1f)
                        ));
                    }
                    else
                    {
                        o.v.m_Root.transform.localPosition = new Vector3(-960f, 0);
                        iTween.MoveTo(o.v.m_Root, iTween.Hash(
                            "name", "UnitItem",
                            "x", 0f,
                            "islocal", true,
                            "time", 0.5f,
                            "delay", 0.01f + delay + ((5 - index) * 0.1f)
                        ));
                    }
                }
            } else {
                o.v.gameObject.SetActive(false);
            }
        }

        // Page total is (count-1)/15+1, so 31 filtered units show "1/3", and 0 units give
        // (-1)/15+1 = 1.
        m_LabelPage.text = string.Format("{0}/{1}", m_Page + 1, (CountDisplayUnits() - 1) / 15 + 1);
        // Counts all stock units, before filtering.
        m_LabelUnitNum.text = string.Format("{0}", m_StockUnits.Count);
        bool valid = IsValidSelectUnits();
        // The OK button is enabled when at least one slot is filled.
        m_ButtonOK.collider.enabled = valid;
        m_ButtonOK.isEnabled = valid;

        // The left arrow shows only after the first page and bounces 10 units in a linear
        // two-second loop.
        if (m_Page > 0)
        {
            m_ButtonArrowL.gameObject.SetActive(true);
            Vector3[] path = new Vector3[2];
            path[0] = new Vector3(10, 0, 0);
            path[1] = Vector3.zero;
            iTween.MoveTo(m_ButtonArrowL.gameObject, iTween.Hash(
                "path", path
                , "islocal", true
                , "time", 2f
                , "easetype", iTween.EaseType.linear
                , "looptype", iTween.LoopType.loop
            ));
        }
        else
        {
            m_ButtonArrowL.gameObject.SetActive(false);
        }

        // The right arrow shows while units remain past this page; with 31 units, page 1 checks 31
        // > 30 and shows it, and page 2 checks 31 > 45 and hides it.
        if (CountDisplayUnits() > (m_Page + 1) * 15)
        {
            m_ButtonArrowR.gameObject.SetActive(true);
            Vector3[] path = new Vector3[2];
            path[0] = new Vector3(-10, 0, 0);
            path[1] = Vector3.zero;
            iTween.MoveTo(m_ButtonArrowR.gameObject, iTween.Hash(
                "path", path
                , "islocal", true
                , "time", 2f
                , "easetype", iTween.EaseType.linear
                , "looptype", iTween.LoopType.loop
            ));
        }
        else
        {
            m_ButtonArrowR.gameObject.SetActive(false);
        }

        if (m_LabelNoUnits != null)
        {
            m_LabelNoUnits.gameObject.SetActive(CountDisplayUnits() == 0);
        }

        // Only active items get a trading rarity; hidden items keep the icon from their last
        // refresh.
        for (int i = 0, imax = m_StockUnitListItems.Count; i < imax; ++i)
        {
            var item = m_StockUnitListItems[i];
            if (!item.gameObject.activeSelf)
            {
                continue;
            }
            item.SetRareDiable();
            // トレカレア表示
            var tcRarity = m_StockRarityList[i];
            tcRarity.Setup(item.m_Unit.Card.tradingRarity);
        }
    }

    public static string SortTypeToMessage(ConfigModel.Param.SortTypeTradingCardAlbum type) {
        // Sort types other than CardPack and Rarity return the BLANK message.
        var id = Message.Common_msg.BLANK;
        switch (type) {
        case ConfigModel.Param.SortTypeTradingCardAlbum.CardPack:
            id = Message.Common_msg.TRADING_CARD_SORT_DEFAULT;
            break;
        case ConfigModel.Param.SortTypeTradingCardAlbum.Rarity:
            id = Message.Common_msg.TRADING_CARD_SORT_RARITY;
            break;
        }
        return Singleton<MessageManager>.I.GetMessage(id);
    }
  
    /// <summary>
    /// Counts filled slots and returns 0 when the slot array is null; decide and cancel both need a
    /// count of 3.
    /// </summary>
    protected int GetValidateSelectUnitCount()
    {
        if (m_SelectUnits == null)
        {
            return 0;
        }
        var count = 0;
        for (int i = 0, imax = m_SelectUnits.Length; i < imax; i++)
        {
            if (m_SelectUnits[i] != null) 
            {
                count++;
            }
        }
        return count;
    }
    protected override bool IsEmptySelectUnits()
    {
        return GetValidateSelectUnitCount() == 0;
    }
    /// <summary>
    /// Keeps the rental cards in their original order and returns a new list, leaving the input
    /// list unchanged.
    /// </summary>
    protected List<UnitModel.Param> GetValidateUnits(List<UnitModel.Param> units)
    {
        var validateUnits = new List<UnitModel.Param>();
        for (int i = 0, imax = units.Count; i < imax; i++)
        {
            var u = units[i];
            if (u.IsRentalCard)
            {
                validateUnits.Add(u);
            }
        }
        return validateUnits;
    }
}
