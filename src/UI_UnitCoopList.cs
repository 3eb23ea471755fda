/*
 * A unit picker for co-op play that holds a single chosen unit in slot 0, shown only when it
 * passes the quest restriction and the saved filters. Open clears every slot, seeds slot 0, opens
 * the base list on the current deck's units and passes only slot 0 (or null) back to the caller.
 * Cost is checked against the player's max cost using that one unit. Deck switching is turned off
 * by empty overrides. Closing is held back while a unit detail view opened from here is still
 * showing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_UnitCoopList : UI_UnitSelectList
{
    private bool m_IsOpenUnitDetail;
    [SerializeField] protected UILabel m_LabelTotalCost;
    [SerializeField] protected UILabel m_LabelMaxCost;

    protected override void Awake()
    {
        base.Awake();
        // Puts one UI_UnitListItemMP instance under each slot and stores its UI_UnitListItem at
        // the same index, so m_SelectUnitListItems lines up with m_SlotUnits.
        foreach (var e in m_SlotUnits.Select((v, i) => new { v, i })) {
            var path = "UI/Prefabs/UI_UnitListItemMP";

            var rc = Instantiate(Resources.Load(path)) as GameObject;
            rc.transform.parent = m_SlotUnits[e.i].transform;
            rc.transform.localScale = Vector3.one;
            // Vector3.back is (0, 0, -1), which places the item one unit toward the camera inside
            // its slot.
            rc.transform.localPosition = Vector3.back;

            var listItem = rc.GetComponent<UI_UnitListItem>();

            m_SelectUnitListItems[e.i] = listItem;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void Open(UnitModel.Param unit, System.Action<UnitModel.Param> onClose)
    {
        // Every slot is reset before slot 0 is seeded, so no earlier pick carries over into this
        // session.
        foreach (var e in m_SelectUnits.Select((v, i) => new { v, i })) {
            m_SelectUnits[e.i] = null;
        }
        m_SelectUnits[0] = unit;

        Open(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units,
            (based, selectUnits) => {
                // A null selectUnits array reaches the caller as null; otherwise only slot 0 is
                // forwarded.
                if (onClose != null) {
                    if (selectUnits == null) {
                        onClose(null);
                    } else {
                        onClose(selectUnits[0]);
                    }
                }
            });
    }

    /// <summary>
    /// Returns true only when none of the five codes built from the card is in FilterTypes, no
    /// quest restriction applies, and the favorite-only setting is off or the card is a favorite.
    /// </summary>
    protected override bool FilterUnit(UnitModel.Param u)
    {
        var isFilterException = false;
        var currentQuest = Singleton<GlobalDataManager>.I.m_CurrentQuest;
        if (currentQuest.restrict != null && currentQuest.restrict.MainType > 0) {
            switch (currentQuest.restrict.MainType) {
            // WEAPON_UNIQUE_ONLY sets the exception for every unit, whatever the card is.
            case QuestRestrict.RestrictMainType.WEAPON_UNIQUE_ONLY:
                isFilterException = true;
                break;
            }
            // IsUnitRestricted is given a new, empty DeckModel.Param, so the check runs without
            // any deck content.
            var deckParam = new DeckModel.Param();
            if (!isFilterException && currentQuest.restrict.IsUnitRestricted(u, deckParam)) {
                isFilterException = true;
            }
        }

        return !(
            FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter)u.Card.WeaponType) ||
            FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter)(u.Card.tribeType1 + 21 - 1)) ||
            FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter)(u.Card.rarity + 11 - 1 + ((u.Card.evolveStep < 2) ? 0 : 1) * 5)) ||
            FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter)(u.Card.eventType + 28 - 1)) ||
            FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter)(u.Card.elementType + 40)) ||
            isFilterException) &&
            (Singleton<GlobalDataManager>.I.m_Config.showFavoriteCharaOnly ? u.Card.favorite : true);
    }

    protected override void UpdateSelectItems()
    {
        base.UpdateSelectItems();
        var maxCost = Singleton<GlobalDataManager>.I.m_Player.status.maxCost;
        // Only slot 0 counts toward cost. For example, a unit cost of 12 against a maxCost of 10
        // turns the total label red.
        var currentCost = m_SelectUnits[0] == null ? 0 : m_SelectUnits[0].Cost;
        m_LabelTotalCost.text = currentCost.ToString();
        m_LabelMaxCost.text = maxCost.ToString();
        var isEnableCost = currentCost <= maxCost;
        m_LabelTotalCost.color = isEnableCost ? Color.white : Color.red;
    }

    protected override float GetPlayerScale()
    {
        return 2f;
    }

    public override Vector3 GetDeckCharaPos(int index)
    {
        return new Vector3(-1.0f, -0.5f, -18f);
    }

    protected override bool IsValidSelectUnits()
    {
        // Both checks must pass: the cost has to be within the limit and at least one slot has to
        // be filled.
        return IsValidCost() && !IsEmptySelectUnits();
    }

    /// <summary>
    /// Left empty, so deck-number changes from the base list have no effect in the co-op picker.
    /// </summary>
    protected override void SetDeckNo(int deckNo)
    {
    }

    protected override void ChangeDeck(int deckNo)
    {
    }

    /// <summary>
    /// Unlike the deck editor, this only rejects units that are away on exploration; it does not
    /// check for units already selected.
    /// </summary>
    protected override Error IsSelectableItem(UI_UnitListItem item)
    {
        if (item.m_Unit.Card.IsInExplore) {
            return Error.IsInExplore;
        }
        return Error.None;
    }

    protected override ConfigModel.Param.SortTypeCharacter SortType
    {
        get
        {
            // Reads and writes the same saved sort and filter fields that UI_UnitEditList uses, so
            // both lists share one setting.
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

    protected override void ShowDetailUnit(UI_UnitListItem item)
    {
        // The flag is set before the detail view opens. Its close callback clears the flag and
        // refreshes the stock list, and CanClose reads the flag.
        m_IsOpenUnitDetail = true;
        Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, () => {
            m_IsOpenUnitDetail = false;
            UpdateStockItems(false, 0.0f, false);
            }, 0);
    }

    protected override bool CanClose()
    {
        return !m_IsOpenUnitDetail;
    }
}
