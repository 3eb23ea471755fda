/*
 * Drives a town menu that lists characters eligible for evolution, twenty per page, and launches
 * their awakening or memory event. Open stores the card list, builds the current page through
 * Setup and animates the frame and items in. Page changes and sort or filter changes rebuild the
 * page from the stored list in the same way. Sorting and filtering run only after the sort list
 * has been created, and they take unit stats from the player's first deck. Picking an item
 * requests evolution costs when needed, hides the menu and runs the event on a walking or dummy
 * town character. Afterwards the stored close callback either reopens or closes the menu.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class TownEvolMenu : MonoBehaviour
{
    /// <summary>
    /// Items shown per page; passed to the pager, which decides the index range that Setup
    /// instantiates.
    /// </summary>
    private const int PerPageCount = 20;

    [SerializeField]
    private UnityEngine.Object m_ItemPrefab;
    [SerializeField]
    private UIGridCustom m_CharaListGrid;
    [SerializeField]
    private GameObject m_Frame;
    [SerializeField]
    private UI_Pager m_Pager;
    [SerializeField]
    private GameObject m_Background;
    [SerializeField]
    private UILabel m_LabelFilter;
    [SerializeField]
    private Transform m_FilterRoot;
    [SerializeField]
    private UILabel m_ErrorLabel;
    [SerializeField]
    private UIPanel m_ScrollView;

    /// <summary>
    /// Called by Close with whether the menu should be reopened, then cleared so a second Close
    /// cannot call it again.
    /// </summary>
    private	Action<bool>                              m_OnClosed;
    /// <summary>
    /// Dummy town character, created only when the chosen card has no walking character. It is
    /// owned here and destroyed before each new event, after the event ends and on destroy.
    /// </summary>
    private	GameObject                                m_DummyTownChara;
    private UI_UnitSortList                           m_SortList;
    /// <summary>
    /// Unsorted source list. Every rebuild sorts and filters from it again, so successive sort
    /// changes never stack on each other.
    /// </summary>
    private List<CardModel.Param>                     m_cardList = new List<CardModel.Param>();
    /// <summary>
    /// Kept only to pass back into Open when the menu reopens after a non-awakening event.
    /// </summary>
    private List<TownCharacterEvolveList.EvolveCardModel> m_EvolveListData = new List<TownCharacterEvolveList.EvolveCardModel>();
    private List<TownEvolMenuItem>                    m_ItemList = new List<TownEvolMenuItem>();
    private ConfigModel.Param.SortTypeCharacter SortType { get; set; }
    private ConfigModel.Param.SortOrder SortOrder { get; set; }
    private Coroutine m_ChangePage;
    private Coroutine m_CharaListInAnimation;
    /// <summary>
    /// Filter values selected in the sort list; FilterCard treats them as exclusions.
    /// </summary>
    private List<ConfigModel.Param.FilterTypeCharacter> FilterTypes = new List<ConfigModel.Param.FilterTypeCharacter>();

    /// <summary>
    /// Can be called again on a live menu: it reactivates the object, destroys existing items and
    /// refreshes every child panel, including inactive ones, before rebuilding. The grid stays
    /// hidden until the frame has scaled from zero to full height over 0.2 seconds. Then either the
    /// staggered slide-in runs or, when isNeedAnimation is false, the grid is shown at once and
    /// icons load directly.
    /// </summary>
    public void Open(List<CardModel.Param> cardList,
        List<TownCharacterEvolveList.EvolveCardModel> evolveListData,
        Action<bool> onClosed,
        bool isNeedAnimation = true)
    {
        m_OnClosed = onClosed;

        gameObject.SetActive(true);
        ClearList();

        foreach (var panel in gameObject.GetComponentsInChildren<UIPanel>(true)) {
            panel.Refresh();
        }

        m_cardList = cardList;
        m_EvolveListData = evolveListData;
        m_CharaListGrid.enabled = false;
        m_CharaListGrid.gameObject.SetActive(false);

        Setup(cardList);
            
        // Stopping the named tween first keeps a repeated Open from racing a frame tween still in
        // flight.
        iTween.StopByName(m_Frame, "open");
        m_Frame.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
        iTween.ScaleTo(m_Frame, iTween.Hash(
            "name", "open",
            "y", 1.0f,
            "islocal", true,
            "time", 0.2f,
            "easetype", iTween.EaseType.linear,
            "oncompletetarget", this.gameObject,
            "oncomplete", new Action(() => {
                if (isNeedAnimation) {
                    this.StartCharaListInAnimation();
                }
                else {
                    m_CharaListGrid.gameObject.SetActive(true);
                    m_CharaListGrid.Reposition();

                    for (var i = 0; i < m_ItemList.Count; i++) {
                        m_ItemList[i].LoadCharacterIcon();
                    }
                }
            })
        ));
    }

    /// <summary>
    /// Clears the panel's scroll offset and snaps the scroll view back inside its bounds, so each
    /// rebuilt page starts from a reset position.
    /// </summary>
    private void ResetScrollView()
    {
        Util.ClearPanelScroll(m_ScrollView, Vector3.zero);
        var scrollView = m_ScrollView.GetComponent<UIScrollView>();
        scrollView.RestrictWithinBounds(true);
        scrollView.ResetPosition();
    }

    /// <summary>
    /// Creates the sort list prefab lazily on first use, under the filter root on the SystemGUI
    /// layer, and reuses it afterwards. Its existence also switches Setup into sorting and
    /// filtering. The callback hides the list and rebuilds only when sort type, order, filters or
    /// the favorite-only flag changed. It resets the pager to page 1 first, so the rebuild does not
    /// start on a page beyond a shorter list.
    /// </summary>
    private void OpenSortList()
    {
        if (m_SortList == null)
        {
            var sortListObject = Instantiate(Resources.Load("UI/Prefabs/UI_UnitSortList")) as GameObject;
            sortListObject.transform.parent = m_FilterRoot;
            sortListObject.transform.localScale = Vector3.one;
            sortListObject.transform.localPosition = Vector3.zero;
            Util.SetLayerInChildren(sortListObject.transform, "SystemGUI");
            m_SortList = sortListObject.GetComponent<UI_UnitSortList>();
            m_SortList.gameObject.SetActive(false);
        }

        m_SortList.gameObject.SetActive(true);
        m_SortList.Open(SortType, SortOrder, FilterTypes, (type, order, filters, showFavoriteOnly) =>
        {
            m_SortList.gameObject.SetActive(false);

            // SequenceEqual compares filters in order, so the same set chosen in a different order
            // still counts as a change.
            if (SortType != type || SortOrder != order || !FilterTypes.SequenceEqual(filters) || Singleton<GlobalDataManager>.I.m_Config.showFavoriteCharaOnly != showFavoriteOnly)
            {
                SortType = type;
                SortOrder = order;
                FilterTypes = filters;
                Singleton<GlobalDataManager>.I.m_Config.showFavoriteCharaOnly = showFavoriteOnly;
                m_LabelFilter.text = UI_UnitSelectList.SortTypeToMessage(SortType);
                m_Pager.SetPage(1, false);
                OnChangeFilter();
            }
        });
    }

    /// <summary>
    /// Maps each card attribute onto the filter enum with fixed offsets and fails the card when any
    /// mapped value is among the selected filters, so the selection acts as an exclusion list. For
    /// example, weapon type 12 maps to 1002, tribe 1 to 21, and rarity 3 to 13, or to 18 once
    /// evolveStep reaches FriendEvol. Event type 1 maps to 28 and element 2 to 42. With the
    /// favorite-only flag set, a card must also be a favorite to pass.
    /// </summary>
    private bool FilterCard(CardModel.Param param)
    {
        bool filter = FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter) param.WeaponType) && param.WeaponType < (Refer.WeaponType) 11 ||
            FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter) (param.WeaponType - 11 + 1001)) && param.WeaponType >= (Refer.WeaponType) 11 ||
            FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter) (param.tribeType1 + 21 - 1)) ||
            FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter) (param.rarity + 11 - 1 + (param.evolveStep >= (int)CardModel.EvolveStep.FriendEvol ? 5 : 0))) ||
            FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter) (param.eventType + 28 - 1)) ||
            FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter) (param.elementType + 40));

        bool isHit = !filter;

        if (Singleton<GlobalDataManager>.I.m_Config.showFavoriteCharaOnly)
        {
            isHit &= param.favorite;
        }

        return isHit;
    }

    /// <summary>
    /// Returns the input untouched when global data, the player or any deck is missing. Otherwise
    /// it works on the first deck's units whose UcId is in the list, so cards absent from that deck
    /// are dropped. It returns their cards in the new order.
    /// </summary>
    private List<CardModel.Param> SortAndFilter(List<CardModel.Param> cardList)
    {
        if (!Singleton<GlobalDataManager>.IsValid())
        {
            return cardList;
        }
        if (Singleton<GlobalDataManager>.I.m_Player == null)
        {
            return cardList;
        }
        if (Singleton<GlobalDataManager>.I.m_Player.decks == null || Singleton<GlobalDataManager>.I.m_Player.decks.Count <= 0)
        {
            return cardList;
        }

        var ucidList = cardList.Select(o => o.UcId).ToArray();
        var list = Singleton<GlobalDataManager>.I.m_Player.decks[0].units.Where(o => ucidList.Contains(o.Card.UcId)).ToArray();

        // Picks the integer key for the chosen sort type; Date, Favorite and unknown types all
        // fall back to UcId.
        Func<ConfigModel.Param.SortTypeCharacter, Func<UnitModel.Param, int>> getSortFunc = (s) =>
        {
            switch (s)
            {
                case ConfigModel.Param.SortTypeCharacter.Date:
                    {
                        return (u) => (int)u.UcId;
                    }
                case ConfigModel.Param.SortTypeCharacter.Level:
                    {
                        return (u) => u.Level;
                    }
                case ConfigModel.Param.SortTypeCharacter.HP:
                    {
                        return (u) => u.SkilledHP;
                    }
                case ConfigModel.Param.SortTypeCharacter.SP:
                    {
                        return (u) => u.SkilledSP;
                    }
                case ConfigModel.Param.SortTypeCharacter.ATK:
                    {
                        return (u) => u.SkilledAtk;
                    }
                case ConfigModel.Param.SortTypeCharacter.DEF:
                    {
                        return (u) => u.SkilledDef;
                    }
                case ConfigModel.Param.SortTypeCharacter.HIT:
                    {
                        return (u) => u.SkilledHit;
                    }
                case ConfigModel.Param.SortTypeCharacter.Cost:
                    {
                        return (u) => u.Card.cost;
                    }
                case ConfigModel.Param.SortTypeCharacter.Total:
                    {
                        return (u) => u.SkilledTotalParam;
                    }
                case ConfigModel.Param.SortTypeCharacter.Rare:
                    {
                        return (u) => u.Card.rar;
                    }
                case ConfigModel.Param.SortTypeCharacter.Exceed:
                    {
                        return (u) => (int)u.Card.exceedCnt;
                    }
                case ConfigModel.Param.SortTypeCharacter.Love:
                    {
                        return (u) => (int)u.Card.love;
                    }
                case ConfigModel.Param.SortTypeCharacter.Style:
                    {
                        return (u) => (int)u.Card.WeaponType;
                    }
                case ConfigModel.Param.SortTypeCharacter.Tribe:
                    {
                        return (u) => (int)u.Card.tribeType1;
                    }
                case ConfigModel.Param.SortTypeCharacter.Favorite:
                    {
                        return (u) => (int)u.UcId;
                    }
                case ConfigModel.Param.SortTypeCharacter.Event:
                    {
                        return (u) => u.Card.eventType;
                    }
                case ConfigModel.Param.SortTypeCharacter.Element:
                    {
                        return u => u.Card.elementType;
                    }
                default:
                    {
                        return u => (int)u.UcId;
                    }
            }
        };

        // Under Favorite sorting, non-favorites get key 1 and favorites key 0, so favorites come
        // first in both directions. For every other sort type the key is 0 for all units and has
        // no effect.
        Func<ConfigModel.Param.SortTypeCharacter, Func<UnitModel.Param, int>> getFavoriteSortFunc = (s) =>
        {
            var forse = 0;
            if (s == ConfigModel.Param.SortTypeCharacter.Favorite)
            {
                forse = 1;
            }
            return (u) => !u.Card.favorite ? forse : 0;
        };

        Func<ConfigModel.Param.SortTypeCharacter, Func<UnitModel.Param, int>> getSortForeceFunc = (s) =>
        {
            return (u) => 1;
        };

        var sortFunc = getSortFunc(SortType);
        var sortFavoriteFunc = getFavoriteSortFunc(SortType);
        var sortForseFunc = getSortForeceFunc(SortType);

        // Only the secondary key follows SortOrder; the favorite grouping always sorts ascending.
        IOrderedEnumerable<UnitModel.Param> orderedList = null;
        if (SortOrder == ConfigModel.Param.SortOrder.Asc)
        {
            orderedList = list.Where(u => FilterCard(u.Card)).OrderBy(u => sortFavoriteFunc(u)).ThenBy(u => sortFunc(u));
        }
        else
        {
            orderedList = list.Where(u => FilterCard(u.Card)).OrderBy(u => sortFavoriteFunc(u)).ThenByDescending(u => sortFunc(u));
        }

        // Ordering by a constant key keeps the order built above, since LINQ OrderBy is a stable
        // sort.
        IOrderedEnumerable<UnitModel.Param> forceOrderedList = orderedList.ToList().Where(u => FilterCard(u.Card)).OrderBy(u => sortForseFunc(u)).ThenBy(u => sortForseFunc(u));
        return forceOrderedList.Select(o => o.Card).ToList();
    }

    /// <summary>
    /// Destroys the items and the menu object itself. Through the callback the caller learns
    /// whether to reopen, which is true only after a successful awakening.
    /// </summary>
    private void Close(bool isReOpen)
    {
        ClearList();

        if (m_OnClosed != null)
        {
            m_OnClosed(isReOpen);
            m_OnClosed = null;
        }

        if (this.gameObject != null)
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Rebuilds the current page from scratch. With no cards, the error label shows the
    /// no-character message with &lt;BR&gt; turned into newlines, and the pager is still set up
    /// with a count of zero. The pager keeps its current page and calls OnChangePage when the page
    /// changes. Each card in the pager's start-to-max range gets a new item, parented to the grid
    /// without keeping its world position and wired to the event and detail handlers. Icons load
    /// later, once the grid is shown.
    /// </summary>
    private void Setup(List<CardModel.Param> cardList)
    {
        ClearList();

        if (m_SortList != null)
        {
            cardList = SortAndFilter(cardList);
        }

        var cardCount = cardList.Count;
        if (cardCount <= 0)
        {
            m_ErrorLabel.gameObject.SetActive(true);
            m_ErrorLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_EVOL_NO_CHARACTER).Replace("<BR>", System.Environment.NewLine);
        }
        else
        {
            m_ErrorLabel.gameObject.SetActive(false);
        }
        m_Pager.Setup(cardCount, PerPageCount, m_Pager.CurrentPage, OnChangePage);
        for (int i = m_Pager.StartIndex; i < m_Pager.CurrentPageMax; ++i)
        {
            var card = cardList[i];

            var itemObject = Instantiate(m_ItemPrefab) as GameObject;
            var item = itemObject.GetComponent<TownEvolMenuItem>();
            item.transform.SetParent(m_CharaListGrid.transform, false);
            item.Setup(card, this.OnStartAwakeOrMemory, this.OnOpenCharacterDetail);
            m_ItemList.Add(item);
        }

        ResetScrollView();
    }

    /// <summary>
    /// Runs across several frames and holds the town UI regulation for the whole run. It records
    /// each item's laid-out x after the grid is shown and repositioned, pushes every item 960 units
    /// to the right, then starts a tween back to the recorded x.
    /// </summary>
    private IEnumerator CharaListInAnimation()
    {
        Singleton<TownManager>.I.InRegulateUI();

        m_CharaListGrid.gameObject.SetActive(false);
        yield return null;

        ResetScrollView();

        m_CharaListGrid.gameObject.SetActive(true);
        m_CharaListGrid.Reposition();
        yield return null;

        // prevLocalX is indexed in step with m_ItemList, so the list must not change until the
        // tweens below are started.
        var prevLocalX = new List<float>();
        for (int i = 0; i < m_ItemList.Count; i++) {
            var t = m_ItemList[i].transform;
            prevLocalX.Add(t.localPosition.x);
            t.localPosition += Vector3.right * 960f;
        }
        yield return null;

        for (int i = 0; i < m_ItemList.Count; i++) {
            m_ItemList[i].LoadCharacterIcon();
            MoveToInItem(m_ItemList[i], prevLocalX[i], i);
        }

        Singleton<TownManager>.I.OutRegulateUI();
        m_CharaListInAnimation = null;
    }

    /// <summary>
    /// Each item starts 0.1 seconds after the previous one: item 0 moves from 0.2 to 0.4 seconds
    /// and item 5 from 0.7 to 0.9 seconds. The name itemMove lets ClearList stop these tweens
    /// before destroying the items. Panels under the item are refreshed when it lands.
    /// </summary>
    private void MoveToInItem(TownEvolMenuItem item, float targetX, int i)
    {
        iTween.MoveTo(item.gameObject, iTween.Hash(
            "name", "itemMove",
            "x", targetX,
            "islocal", true,
            "time", 0.2f,
            "delay", 0.2f + 0.1f * (float) i,
            "easetype", iTween.EaseType.linear,
            "oncomplete", new Action(() => {
                foreach (var panel in item.gameObject.gameObject.GetComponentsInChildren<UIPanel>()) {
                    panel.Refresh();
                }
            })
        ));
    }

    /// <summary>
    /// The page argument is not read here; Setup takes the page from the pager itself.
    /// </summary>
    private void OnChangePage(int page)
    {
        Setup(m_cardList);
        StartCharaListInAnimation();
    }

    /// <summary>
    /// Keeps only one slide-in running: a running one is stopped before a new one starts.
    /// </summary>
    private void StartCharaListInAnimation()
    {
        if (m_CharaListInAnimation != null)
        {
            StopCoroutine(m_CharaListInAnimation);
            m_CharaListInAnimation = null;
        }

        m_CharaListInAnimation = StartCoroutine(CharaListInAnimation());
    }

    private void OnChangeFilter()
    {
        Setup(m_cardList);
        StartCharaListInAnimation();
    }

    private void OnClickFilter(GameObject button)
    {
        OpenSortList();
    }

    /// <summary>
    /// Stops each item's slide tween and icon load before destroying its object, then empties the
    /// list. Setup, Close and OnDestroy can therefore all call it, even repeatedly.
    /// </summary>
    private void ClearList()
    {
        if (m_ItemList == null)
        {
            return;
        }

        for (var i = 0; i < m_ItemList.Count; i++)
        {
            iTween.StopByName(m_ItemList[i].gameObject, "itemMove");
            m_ItemList[i].StopLoadIcon();
            Destroy(m_ItemList[i].gameObject);
        }
        m_ItemList.Clear();
    }

    private void OnClickSecondHelp(GameObject button)
    {
        var url = GlobalDataManager.NotificationUrl_SecondEvolvHelp;
        Singleton<NotificationManager>.I.Open(url, null);
    }

    private void OnClickFirstHelp(GameObject button)
    {
        var url = GlobalDataManager.NotificationUrl_FirstEvolvHelp;
        Singleton<NotificationManager>.I.Open(url, null);
    }

    public void OnClickClose(GameObject obj)
    {
        Close(false);
    }

    /// <summary>
    /// Awake mode skips the cost request only when GetNextEvolveStep reports no further step. Every
    /// memory request, and every awakening with a next step, fetches costs first. A failed cost
    /// request leaves the menu as it is.
    /// </summary>
    private void OnStartAwakeOrMemory(TownEvolMenuItem.Mode mode, CardModel.Param param)
    {
        var nextEvolveStep = CardModel.GetNextEvolveStep(param, true);
        var isNeedCostCheck = nextEvolveStep != CardModel.EvolveStep.None;

        if (mode == TownEvolMenuItem.Mode.Awake && !isNeedCostCheck)
        {
            StartAwakeOrMemory_Impl(mode, null, param);
        }
        else
        {
            Singleton<TownManager>.I.RequestEvolveCost(param, (success, costs) =>
            {
                if (success)
                {
                    StartAwakeOrMemory_Impl(mode, costs, param);
                }
            });
        }
    }

    /// <summary>
    /// Uses the card's walking character or creates a dummy one, and makes sure a dummy walk-card
    /// entry exists for the card. Fetched evolve data is copied onto the real walk-card entry when
    /// one is found, and onto the dummy entry with every item marked can. The menu hides itself
    /// while the event runs, and GiftMenu.IsRequestEvolMenu stays set until the callback clears it.
    /// </summary>
    private void StartAwakeOrMemory_Impl(TownEvolMenuItem.Mode mode, TownCharacterEvolveCost.EvolveCost evolveCost, CardModel.Param param)
    {
        DestroyDummyChara();

        var character = Singleton<TownManager>.I.WalkCharas.Find(o => o.Card.ucId == param.ucId);
        if (character == null)
        {
            character = Singleton<TownManager>.I.CreateDummyCharacter("TownEvolDummy", param);
            m_DummyTownChara = character.gameObject;
        }

        var dummyWalkCardInfo = Singleton<TownManager>.I.DummyWalkCardInfoList.Find(o => o.ucId == param.ucId);
        if (dummyWalkCardInfo == null)
        {
            dummyWalkCardInfo = new TownModel.WalkCardInfo();
            dummyWalkCardInfo.ucId = param.ucId;
            Singleton<TownManager>.I.DummyWalkCardInfoList.Add(dummyWalkCardInfo);
        }

        if (evolveCost != null)
        {
            if (Singleton<TownManager>.IsValid()
                && Singleton<TownManager>.I.Data != null
                && Singleton<TownManager>.I.Data.walkCardArr != null)
            {
                var walkCardInfo = Singleton<TownManager>.I.Data.walkCardArr.Find(o => o.UcId == character.Card.UcId);
                if (walkCardInfo != null)
                {
                    walkCardInfo.evolveDataList = evolveCost.evolveDataList;
                }
            }

            dummyWalkCardInfo.evolveDataList = evolveCost.evolveDataList;

            for (int i = 0; i < dummyWalkCardInfo.evolveDataList.Count; ++i)
            {
                var data = dummyWalkCardInfo.evolveDataList[i];
                data.can = true;
            }
        }

        gameObject.SetActive(false);

        Singleton<TownManager>.I.GiftMenu.IsRequestEvolMenu = true;
        TalkOrEvolve(character, (success, isAwake) =>
        {
            if (Singleton<TownManager>.IsValid()
                && Singleton<TownManager>.I.GiftMenu != null)
            {
                Singleton<TownManager>.I.GiftMenu.IsRequestEvolMenu = false;
            }
            if (this.gameObject == null)
            {
                return;
            }

            DestroyDummyChara();
            // A successful awakening closes with reopen requested. Any other success clears the
            // dummy walk-card entries and rebuilds the menu without animation from a fresh evolve
            // card list, reusing the same close callback. A failure closes without reopening.
            if (success)
            {
                if (isAwake)
                {
                    Close(true);
                }
                else
                {
                    m_Frame.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
                    m_CharaListGrid.gameObject.SetActive(false);
                    Singleton<TownManager>.I.DummyWalkCardInfoList.Clear();
                    Open(Singleton<TownManager>.I.GetEvolveCardList(), m_EvolveListData, m_OnClosed, false);
                }
            }
            else
            {
                Close(false);
            }
        });
    }

    /// <summary>
    /// A memory event takes priority over evolving. If a spoiler confirmation is needed and
    /// declined, the callback reports success without awakening, which rebuilds the menu.
    /// </summary>
    private void TalkOrEvolve(TownCharacter target, Action<bool, bool> onCompleted)
    {
        if (target.ShouldOpenMemoryEvent())
        {
            if (target.ShouldConfirmSpoiler())
            {
                target.ConfirmSpoiler(sel =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        target.TalkEvent(true, onCompleted);
                    }
                    else
                    {
                        onCompleted(true, false);
                    }
                });
            }
            else
            {
                target.TalkEvent(true, onCompleted);
            }
        }
        else if (target.ShouldEvolve())
        {
            Singleton<TownManager>.I.AwakeEvent(target, onCompleted);
        }
    }

	/// <summary>
	/// Opens unit details for the matching unit in the first deck. It returns quietly when the
	/// global data, player, deck or unit is missing.
	/// </summary>
	private void OnOpenCharacterDetail(CardModel.Param param)
    {
        if (!Singleton<GlobalDataManager>.IsValid())
        {
            return;
        }

        if (Singleton<GlobalDataManager>.I.m_Player == null)
        {
            return;
        }

        if (Singleton<GlobalDataManager>.I.m_Player.decks == null ||Singleton<GlobalDataManager>.I.m_Player.decks.Count <= 0)
        {
            return;
        }

        var unitModel = Singleton<GlobalDataManager>.I.m_Player.decks[0].units.Find(o => o.ucId == param.ucId);
        if(unitModel == null)
        {
            return;
        }

        Singleton<OutGameManager>.I.Menu.OpenUnitDetail(unitModel, null, 0);
    }

	private void DestroyDummyChara()
    {
        if (m_DummyTownChara != null)
        {
            Destroy(m_DummyTownChara);
            m_DummyTownChara = null;
        }
	}

	/// <summary>
	/// Releases the items, the dummy character and the sort list instance, and stops both coroutine
	/// handles.
	/// </summary>
	void OnDestroy()
    {
        ClearList();
        DestroyDummyChara();

        if (m_SortList != null)
        {
            Destroy(m_SortList.gameObject);
            m_SortList = null;
        }

        if (m_CharaListInAnimation != null)
        {
            StopCoroutine(m_CharaListInAnimation);
            m_CharaListInAnimation = null;
        }

        if (m_ChangePage != null)
        {
            StopCoroutine(m_ChangePage);
            m_ChangePage = null;
        }
    }

	/// <summary>
	/// Hiding the menu during an event lands here. Clearing the handle stops a later
	/// StartCharaListInAnimation from stopping a coroutine that is no longer running.
	/// </summary>
	void OnDisable()
    {
        if (m_CharaListInAnimation != null)
        {
            StopCoroutine(m_CharaListInAnimation);
            m_CharaListInAnimation = null;
        }

        if (m_ChangePage != null)
        {
            StopCoroutine(m_ChangePage);
            m_ChangePage = null;
        }
	}
}
