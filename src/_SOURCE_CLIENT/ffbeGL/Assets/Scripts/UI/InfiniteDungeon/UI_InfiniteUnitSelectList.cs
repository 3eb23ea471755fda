/*
 * Extends the base unit selection list so a party can be edited against the dungeon state held in
 * m_CurrentData: decks addressed by absolute number minus deckNoStart, per-unit stamina, and
 * restriction rules. SetCurrentInfiniteData must run before the page opens, because SetDeckNo,
 * PreSetupOpen and most checks read that state. SetupRestrict then builds stock overlays kept
 * index-aligned with m_StockUnitListItems. Selection is refused for units already placed, in
 * exploration, out of stamina or restricted, and the summed card cost gates the OK button. Closing
 * sends a deck update after a favorite-card update, and unit-menu edits refresh their unit through
 * OnUpdateUpdateUnitStatus before the menu reappears.
 */
using UnityEngine;
using System.Collections;
using App;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 無限ダンジョン用パーティ編成一覧
/// </summary>

public class UI_InfiniteUnitSelectList : UI_UnitSelectList
{
    /// <summary>
    /// Shows the 1-based position of the current deck within m_CurrentData.decks, written by
    /// SetDeckNo as realDeckNo + 1.
    /// </summary>
    [SerializeField] protected UILabel						m_LabelParty;
	/// <summary>
	/// Sum of Card.cost over occupied slots, rewritten by UpdateSelectItems and tinted red when it
	/// exceeds the player's maxCost.
	/// </summary>
	[SerializeField] protected UILabel						m_LabelTotalCost;
	[SerializeField] protected UILabel						m_LabelMaxCost;
	/// <summary>
	/// Awake replaces whatever is serialized here with a fresh instance of the UI_UnitMenu prefab,
	/// left inactive until ActivateUnitMane shows it.
	/// </summary>
	[SerializeField] protected UI_UnitMenu					m_UnitMenu;
    /// <summary>
    /// Active only while CurrentRestrict() returns a restriction whose mainType is non-zero;
    /// PreSetupOpen copies its text here.
    /// </summary>
    [SerializeField] private UILabel m_RestrictInfoLabel;
	[SerializeField] protected Camera m_CharacterCamera;
    /// <summary>
    /// Filled only by SetupRestrict, in stock item order; UpdateRestrict and
    /// UpdateStockStaminaGuage read it with the stock item's index, so it needs at least as many
    /// entries as m_StockUnitListItems.
    /// </summary>
    protected List<UI_InfiniteRestrictItem>					m_StockUnitRestrictList = new List<UI_InfiniteRestrictItem>();			// productionリストのUI制限リスト ※ソートの可能性があるのでリストのindexで管理する
    /// <summary>
    /// One overlay per party slot, appended in slot order by Awake; UpdateSelectItems reads it with
    /// the slot index.
    /// </summary>
    protected List<UI_InfiniteRestrictItem>					m_DeckRestrictList = new List<UI_InfiniteRestrictItem>();
    private bool m_CleanFlag;
    /// <summary>
    /// Absolute deck number of the last successful deck update; PreSetupOpen seeds it with the deck
    /// open at that point, and Close compares it with m_OpenDeckNo to decide whether the server
    /// must get the original deck again.
    /// </summary>
    protected int m_UpdateDeckNo;
    /// <summary>
    /// Receives a callback that must be invoked with the outcome; RequestDeckUpdate calls it only
    /// when assigned, while the unit-menu callbacks in OnClickItem call it directly and so need it
    /// set.
    /// </summary>
    public System.Action<System.Action<bool>> OnUpdateUpdateUnitStatus;
	private UI_InfiniteItemUse m_UseItem;

    /// <summary>
    /// Absolute deck numbers such as currentDeckNo map to decks by subtracting deckNoStart.
    /// </summary>
    protected InfiniteTopModel.Param m_CurrentData;

    /// <summary>
    /// Converts nothing itself: the caller passes the already relative index. Returns null without
    /// data or when the index is past the end; e.g. deckNoStart 10 and currentDeckNo 12 give index
    /// 2, which is null when only two decks exist.
    /// </summary>
    protected virtual DeckModel.Param GetDeckModel(int _deckNo)
    {
        if (m_CurrentData == null || m_CurrentData.decks.Count <= _deckNo)
        {
            return null;
        }

        return m_CurrentData.decks[_deckNo];
    }

	protected override void Awake()
	{
		base.Awake();
		// Pairs each slot with its index so slot 0 can get the larger item prefab and a different
		// overlay offset.
		var list = m_SlotUnits.Select((v, i) => new { v, i });
		foreach (var a in list)
		{
			var path = "UI/Prefabs/UI_UnitListItemMM";
			if (a.i != 0)
			{
				path = "UI/Prefabs/UI_UnitListItemM";
			}
			var	go = Instantiate(Resources.Load(path)) as GameObject;
			go.transform.parent        = m_SlotUnits[a.i].transform;
			go.transform.localScale    = Vector3.one;
			// Vector3.back moves the item one unit toward the camera in local z so it renders over
			// the slot background.
			go.transform.localPosition = Vector3.back;
			var item = go.GetComponent<UI_UnitListItem>();
			m_SelectUnitListItems[a.i] = item;

			{
				var restrictItem = (GameObject)(Instantiate(Resources.Load("UI/Prefabs/InfiniteDungeon/UI_InfiniteRestrictItem")));
				restrictItem.transform.parent = go.transform;
				// Slot 0 uses the larger prefab, so its overlay sits further left (-105 against
				// -75) at the same height of 88.
				restrictItem.transform.localPosition = new Vector3(a.i != 0 ? -75f : -105f, 88f, 0f);
				var restrictItemUI = restrictItem.GetComponent<UI_InfiniteRestrictItem>();
				m_DeckRestrictList.Add(restrictItemUI);
			}
		}

		// The stock items now hold whichever units the hook exposes, so overlays and stamina
		// gauges are re-evaluated for them.
		m_OnOpenPage = () =>
		{
			UpdateRestrict();
            UpdateStockStaminaGuage();
		};

		{
			var	go = Instantiate(Resources.Load("UI/Prefabs/UI_UnitMenu")) as GameObject;
			go.transform.parent        = transform;
			go.transform.localScale    = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			m_UnitMenu                 = go.GetComponent<UI_UnitMenu>();
			// Both the menu and the sort list are pushed to z -5 so they draw in front of the list
			// items.
			m_UnitMenu.transform.localPosition = new Vector3(0.0f, 0.0f, -5.0f);
			m_UnitMenu.gameObject.SetActive(false);
			m_UnitSortList.transform.localPosition = new Vector3(0.0f, 0.0f, -5.0f);

			// Awake runs once per instance, so the camera size is scaled by the UI height ratio
			// once.
			m_CharacterCamera.orthographicSize /= Singleton<UIManager>.I.DefaultPerActiveHeightRatio;
        }
	}
	public void LateUpdate()
	{
		// Unloads unused assets at most once per raising of the flag, then clears it.
		if (m_CleanFlag)
		{
			m_CleanFlag = false;
			Resources.UnloadUnusedAssets();
		}
	}
	/// <summary>
	/// OutGameManagerのUnitリストの現在のデータにDeckにあるユニットの情報を反映させる
	/// 累積するデータは更新する
	/// </summary>
	protected virtual void RefreshUnitData()
	{
        // Needs m_CurrentData and the current deck to exist; deckModel is dereferenced without a
        // check.
        DeckModel.Param deckModel = GetDeckModel( m_CurrentData.currentDeckNo - m_CurrentData.deckNoStart );
		List<UnitModel.Param> units = deckModel.units;
		// Swaps each stock item's unit for the deck's object with the same ucId, so later reads
		// see the deck's current values; items with no match keep their unit.
		for (int unitIndex = 0; unitIndex < m_StockUnitListItems.Count; unitIndex++)
		{
			for (int index = 0; index < units.Count; index++)
			{
				if (m_StockUnitListItems[unitIndex].m_Unit != null	&&
					m_StockUnitListItems[unitIndex].m_Unit.ucId == units[index].ucId)
				{
					m_StockUnitListItems[unitIndex].m_Unit = units[index];
					break;
				}
			}
		}
		// Same replacement for the selected slots; empty slots stay null.
		for (int unitIndex = 0; unitIndex < m_SelectUnits.Length; unitIndex++)
		{
			for (int index = 0; index < units.Count; index++)
			{
				if (m_SelectUnits[unitIndex] != null						   &&
					m_SelectUnits[unitIndex].ucId == units[index].ucId)
				{
					m_SelectUnits[unitIndex] = units[index];
					break;
				}
			}
		}
        var player = Singleton<GlobalDataManager>.I.m_Player;

        // Finally pushes the refreshed deck into the global player data.
        PlayerModel.RefreshDeck(player, deckModel);
	}
	/// <summary>
	/// カレント部分制限情報の設定
	/// </summary>
	public void SetCurrentInfiniteData( InfiniteTopModel.Param currentData)
	{
        // currentData must be non-null, since the next line reads currentDeckNo from it.
        m_CurrentData = currentData;
        SetDeckNo(m_CurrentData.currentDeckNo);
	}
	/// <summary>
	/// 制限情報のセットアップ
	/// </summary>
	public void SetupRestrict()
	{
		// 所有カードの制限
		for (int index = 0; index < m_StockUnitListItems.Count; index++)
		{
			var item = m_StockUnitListItems[index];
			// Relies on each stock item having a "Root" child and a "Root/Sprite elm" sprite; the
			// overlay attaches to them.
			var folderComponent = item.transform.FindChild("Root");
			var elementSprite = item.transform.FindChild("Root/Sprite elm").GetComponent<UISprite>();

			var restrictItem	= (GameObject)(Instantiate(Resources.Load("UI/Prefabs/InfiniteDungeon/UI_InfiniteRestrictItem")));
			var restrictItemUI	= restrictItem.GetComponent<UI_InfiniteRestrictItem>();
			restrictItemUI.Setup(folderComponent, elementSprite);
			restrictItemUI.UpdateUnitData(item.m_Unit);
			// Entries are appended, never cleared, so the index alignment holds only when this
			// runs once over the full stock list.
			m_StockUnitRestrictList.Add(restrictItemUI);
		}
	}

	protected override void SetDeckNo(int deckNo)
	{
        if( m_CurrentData==null)
        {
            return;
        }

        // deckNo is absolute; e.g. deckNoStart 5 and deckNo 6 give realDeckNo 1 and the label "2".
        // Out-of-range numbers leave the slots unchanged.
        int realDeckNo = deckNo - m_CurrentData.deckNoStart;
        if( realDeckNo >= m_CurrentData.decks.Count)
        {
            return;
        }

		// All slots are cleared first so units from the previously shown deck cannot remain.
		foreach (var list in m_SelectUnits.Select((v, i) => new { v, i }))
		{
			m_SelectUnits[list.i] = null;
		}
		{
            DeckModel.Param deck = GetDeckModel(realDeckNo);
			foreach (var unit in deck.units)
			{
				// order is the slot index; units with order -1 belong to the deck but are not
				// placed in any slot.
				if (unit.order != -1)
				{
					m_SelectUnits[unit.order] = unit;
				}
			}
			m_LabelParty.text 	  = ( realDeckNo + 1 ).ToString();
		}
	}

	protected override void UpdateSelectItems()
	{
		base.UpdateSelectItems();

        // 無料ステージならスタミナを消費させない
        if (m_SelectUnits != null)
        {
            // Stamina is recomputed from the dungeon data so the gauges below and stamina-free
            // stages show the dungeon's values.
            foreach (var unit in m_SelectUnits)
            {
                if (unit != null)
                {
                    unit.SetStaminaFromDungeonData( m_CurrentData );
                }
            }
        }

        // False when no dungeon data is set, which leaves the overlay mode untouched below.
        bool isStaminaFree = m_CurrentData != null && m_CurrentData.IsStaminaFree();
		foreach (var list in m_SlotUnits.Select((v, i) => new { v, i }))
		{
			// Empty slots hide their gauge; filled slots show it with the unit's current stamina.
			if (m_SelectUnits[list.i] == null)
			{
				m_DeckRestrictList[list.i].SetGuageActive(false);
			} 
			else 
			{
				UnitModel.Param param = m_SelectUnits[list.i];
				m_DeckRestrictList[list.i].SetGuageActive(true);
                m_DeckRestrictList[list.i].SetStamina(param.Stamina);
			}
            // フリーステージならガードラベル消さない
            if (isStaminaFree)
            {
                // 残量が0のユニットは☓になる
                m_DeckRestrictList[list.i].SwitchMode(UI_InfiniteRestrictItem.Mode.NONE, isStaminaFree);
            }
		}

		{
			// Example: costs 30, 25 and 20 give 75; with maxCost 70 the total turns red and OK is
			// disabled, while a total equal to maxCost is still allowed.
			int totalCost = 0;
			int maxCost   = Singleton<GlobalDataManager>.I.m_Player.status.maxCost;
			foreach( var unit in m_SelectUnits )
			{
				if( unit != null )
				{
					totalCost += unit.Card.cost;
				}
			}
			m_LabelTotalCost.text = totalCost.ToString();
			m_LabelMaxCost.text   = maxCost.ToString();
			bool isOver = (totalCost > maxCost);
			m_LabelTotalCost.color = (isOver == true) ? Color.red : Color.white;
			var button = m_ButtonOK;
			// Keeps the button disabled if base.UpdateSelectItems already disabled it; otherwise
			// enables it exactly when the cost is not over.
			bool setButtonEnabled = (m_ButtonOK.isEnabled == false) ? false : (!isOver == true) ? true : false;
			button.collider.enabled = setButtonEnabled;
			button.isEnabled		= setButtonEnabled;
		}
	}

	protected override Error IsSelectableItem(UI_UnitListItem item)
	{
		// The checks run in this order, so a unit failing several reports only the first matching
		// error.
		if (IsSelectedUnitItem(item))
		{
			return Error.AlreadySelected;
		}

		if( item.m_Unit.Card.IsInExplore )
		{
			return Error.IsInExplore;
		}

        if( IsStaminaEmpty(item) )
        {
            return Error.StaminaEmpty;
        }

        // A true result from RestrictFilterUnit for this unit is reported as Error.IsImmportant.
        if( RestrictFilterUnit( item.m_Unit, null ) )
        {
            return Error.IsImmportant;
        }

		return Error.None;
	}

    /// <summary>
    /// スタミナが足りない判定
    /// 制限無しは判定ならない
    /// 固定ステージなので初期値は後から求める事
    /// </summary>
    protected bool IsStaminaEmpty( UI_UnitListItem item )
    {
        // A null item counts as not empty, so callers treat it as selectable for stamina.
        if( null == item )
        {
            return false;
        }

        return IsStaminaEmpty( item.m_Unit );
    }

    public bool IsStaminaEmpty( UnitModel.Param param )
    {
        // True only when dungeon data exists, the stage is not stamina free, and the unit's ucId
        // is in the dungeon's limit list.
        return m_CurrentData != null &&
               m_CurrentData.IsStaminaFree() == false &&
               m_CurrentData.IsContinasLimitUnit( param.ucId );
    }

    /// <summary>
    /// 「特効画面」表示優先ユニット判定
    /// </summary>
    private bool IsBestCondition(UI_UnitListItem item)
    {
        UnitModel.Param param = item.m_Unit;
        CardModel.Param card = null;
        // Looks the unit's card up in the player's stock cards by ucId; a unit without a stock
        // card is never marked.
        foreach(var stockCard in Singleton<GlobalDataManager>.I.m_Player.stockCards)
        {
            if(param.ucId == stockCard.ucId)
            {
                card = stockCard;
                break;
            }
        }
        if(card == null)
        {
            return false;
        }
        return m_CurrentData.IsChallengeCard(card);
    }

	/// <summary>
	/// Deckから変更があったか
	/// </summary>
	private bool IsDeckChanged()
	{
		bool isChangeDecks = false;
		// Compares slot by slot against the deck's HandUnits. Example: hand [A, B] with selection
		// [A, null, null] is changed because slot 1 emptied; selection [A, B, null] is unchanged
		// since slot 2 lies past the hand.
		if( 0 < m_SelectUnits.Length )
		{
			int inDeckNo = (m_CurrentData.currentDeckNo - m_CurrentData.deckNoStart);
			var beforeUnits = GetDeckModel(inDeckNo).HandUnits;
			foreach( var unitData in m_SelectUnits.Select( (v,i)=>{ return new { v = v, i = i }; } ) )
			{
				var unit = unitData.v;
				var index = unitData.i;
				if( unit == null )
				{
					// An empty slot past the end of the hand matches it.
					if( index >= beforeUnits.Count )
					{
						continue;
					}
					isChangeDecks = true;
					break;
				}

				// A unit in a slot beyond the hand's length, or with a different ucId, means the
				// deck changed.
				if( index >= beforeUnits.Count )
				{
					isChangeDecks = true;
					break;
				}
				if( unit.ucId != beforeUnits[ index ].ucId )
				{
					isChangeDecks = true;
					break;
				}
			}
		}
		return isChangeDecks;
	}

	private bool IsDeckValid( System.Action onDiscard )
	{
		// Cost is checked before emptiness, so an over-cost deck shows only the cost dialog. Both
		// paths return false at once; the choice arrives later in the dialog callback.
		if( IsValidCost() == false )
		{
			// Input blocking and the overlay stay on while the dialog is open and are undone in
			// its callback.
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			EnableOverAll(true);
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo,
														Singleton<MessageManager>.I.GetMessage( Message.Common_msg.INN_DECK_COSTOVER_BACK ),
														(sel)=>
														{
															Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            								EnableOverAll(false);
                            								// Yes discards the edit through onDiscard; No on the
                            								// cost dialog restores the hidden objects with
                            								// ShowObjects.
                            								if (sel == Dialog.Result.Yes)
															{
																onDiscard();
															} 
															else 
															{
																ShowObjects();
                                							}
														},
														false );
			return false;
		}

		if( IsEmptySelectUnits() == true )
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			EnableOverAll(true);
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo,
														Singleton<MessageManager>.I.GetMessage( Message.Common_msg.INN_DECK_EMPTY_BACK ),
														(sel)=>
														{
															Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            								EnableOverAll(false);
                            								// On the empty-party dialog No only closes the
                            								// dialog and leaves the editor as it is.
                            								if (sel == Dialog.Result.Yes)
															{
																onDiscard();
															}
														},
														false );
			return false;
		}
		return true;
	}

	protected override bool IsValidCost()
	{
		// Same sum as UpdateSelectItems; a total equal to maxCost passes.
		int totalCost = 0;
		int maxCost   = Singleton<GlobalDataManager>.I.m_Player.status.maxCost;
		foreach( var unit in m_SelectUnits )
		{
			if (unit != null)
			{
				totalCost += unit.Card.cost;
			}
		}
		return (totalCost <= maxCost);
	}
	public override void OnCancelEvent(bool forceClosed = false)
	{
		// An invalid deck shows a dialog whose Yes closes without saving.
		if( IsDeckValid( ()=>{ Close(false); } ) == false )
		{
			return;
		}
		bool isChangeDecks = IsDeckChanged();

		// When the deck changed, Yes saves via Close(true) and No discards via Close(false);
		// otherwise the screen closes without a request.
		if (isChangeDecks == true)
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
													   Singleton<MessageManager>.I.GetMessage( Message.Common_msg.INN_DECK_CHANGE_CONFIRM ),
														(sel) =>
														{
															Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            								Close(sel == Dialog.Result.Yes);
                        								},
														false );
		}
		else
		{
			Close(false);
        }
	}
	public override void PreSetupOpen()
	{
		base.PreSetupOpen();

        // Needs m_CurrentData; both the opening deck and the last-updated deck start at the
        // current deck number.
        m_OpenDeckNo = m_UpdateDeckNo = m_CurrentData.currentDeckNo;

		// Overlays and stamina are refreshed before UpdateSelectItems, which reads stamina for the
		// party slots.
		UpdateRestrict();
        UpdateStockStaminaGuage();
		UpdateSelectItems();
        UpdateCharacter(null);
		for (int index = 0; index < m_StockUnitListItems.Count; index++)
		{
			if( m_StockUnitListItems[index] != null )
			{
				m_StockUnitListItems[index].SetRareDiable();
			}
		}

		QuestRestrict restrict = CurrentRestrict();
		// The info label is hidden when there is no restriction or its mainType is 0.
		if( restrict == null || restrict.mainType == 0 )
		{
			m_RestrictInfoLabel.gameObject.SetActive( false );
		}
		else
		{
			m_RestrictInfoLabel.gameObject.SetActive( true );
			m_RestrictInfoLabel.text = restrict.text;
		}
	}
	public override void Close(bool isDecide)
	{
		if (m_UnitMenu != null)
		{
			m_UnitMenu.gameObject.SetActive(false);
		}
        if (isDecide)
        {
            // base.Close runs only after the deck update succeeds; a failed update leads to the
            // Fatal scene instead.
            UpdateDeck(m_SelectUnits, () => base.Close(isDecide));
        }
        else
        {
            // Discarding restores the deck number that was current when the screen opened.
            m_CurrentData.currentDeckNo = m_OpenDeckNo;
            // 初回時のサーバからデータを引いてくるのと差し替わったので再度引く
            if (0 <= m_UpdateDeckNo && m_UpdateDeckNo != m_OpenDeckNo)
            {
                // Example: opened on deck 3, an update made while on deck 4 set m_UpdateDeckNo to
                // 4, so deck 3's hand units are sent again under dn 3 before closing.
                UpdateDeck(this.GetDeckModel(m_CurrentData.currentDeckNo - m_CurrentData.deckNoStart).HandUnits.ToArray(), () => base.Close(isDecide));
            }
            else
            {
                base.Close(isDecide);
            }
        }
    }
	protected override Error ExchangeSelectUnit(UI_UnitListItem src, UI_UnitListItem dst)
	{
        bool isDeckSelect1st = false;
        bool isDeckSelect2nd = false;
        // Flags whether each side of the exchange is a party slot; an item from neither list skips
        // the checks.
        for( int index=0; index<m_SelectUnitListItems.Length; index++ )
        {
            if( m_SelectUnitListItems[ index ] == src )
            {
                isDeckSelect1st = true;
            }
            if( m_SelectUnitListItems[ index ] == dst )
            {
                isDeckSelect2nd = true;
            }
        }
        // Only the stock-side unit is stamina checked, because that is the one entering the party.
        if( isDeckSelect1st && isDeckSelect2nd )
        {
            // デッキ間の操作は無視
        }
        else if( isDeckSelect1st )
        {
            // デッキからストックに戻すときのスタミナ確認
            if( IsStaminaEmpty(dst) )
            {
                return Error.StaminaEmpty;
            }
        }
        else if( isDeckSelect2nd )
        {
            // ストックからデッキに入れるときのスタミナ確認
            if( IsStaminaEmpty(src) )
            {
                return Error.StaminaEmpty;
            }
        }
        return base.ExchangeSelectUnit( src, dst );
	}
	public override void OnButtonEvent(string message)
	{
		switch( message )
		{
			case "Button Cancel":
				OnCancelEvent();
				break;
			case "Button Rotation":
				m_UnitSortList.gameObject.SetActive(true);
				m_UnitSortList.Open( 
					SortType, SortOrder, 
					FilterTypes, 
					(sortType, sortOrder, filterType, showFavoriteOnly ) =>
						{
							// The sort list is hidden on every return, but the view is rebuilt
							// only when sort type, order, filters or the favorite-only flag
							// changed.
							m_UnitSortList.gameObject.SetActive( false );
							if( SortType != sortType || SortOrder != sortOrder || FilterTypes.SequenceEqual( filterType ) == false ||
								Singleton<GlobalDataManager>.I.m_Config.showFavoriteCharaOnly != showFavoriteOnly )
							{
								SortType = sortType;
								SortOrder = sortOrder;
								FilterTypes = filterType;
								Singleton<GlobalDataManager>.I.m_Config.showFavoriteCharaOnly = showFavoriteOnly;
                                int activeItemCount = CountDisplayUnits();
                                // Pages hold 15 items; e.g. 31 visible units give (31 - 1) / 15 =
                                // 2, so the page is clamped to 2, and 0 units give -1 / 15 = 0
                                // under C# truncation.
                                m_Page = Mathf.Min(m_Page, (activeItemCount - 1) / 15);
                                UpdateStockItems(true, 0f, false);
								UpdateSelectItems();
                                UpdateCharacter(null);
                                m_LabelSort.text = SortTypeToMessage(SortType);
                                UpdateRestrict();
                                UpdateStockStaminaGuage();
                            }
						}
				);
				break;
			default:
				base.OnButtonEvent(message);
				break;
		}
	}

    protected override void OnClickItem( UI_UnitListItem item )
	{
        // Rental units only open the detail view and get no edit menu.
        if (item.m_Unit.IsRentalCard)
        {
            Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit);
            return;
        }

        // Reactivates the menu at the end of the frame after an editor or update returns.
        System.Action resume = () =>
        {
            StartCoroutine(ActivateUnitMane());
        };

        var resultChanged = new System.Action<UI_UnitMenu>(menu => {
                        UpdateStockItems(false, 0f, false);
                        menu.gameObject.SetActive(false);
                    });
        // Weapon, accessory and soul-tree edits hide the menu and this screen, then hand resume to
        // the editor so the menu comes back afterwards.
        var weaponChange = new System.Action<UI_UnitMenu>(menu => {
                            if (null != m_OpenWeaponEdit)
                            {
                                menu.gameObject.SetActive(false);
                                HideObjects();
                                m_OpenWeaponEdit(menu.m_Unit, resume);
                            }
                        });

        var accessoryChange = new System.Action<UI_UnitMenu, int>((menu, index) => {
                                    if (null != m_OpenWeaponEdit)
                                    {
                                        menu.gameObject.SetActive(false);
                                        HideObjects();
                                        m_OpenAccessoryEdit(menu.m_Unit, resume, index);
                                    }
                                });
        var soulTree = new System.Action<UI_UnitMenu>(menu => {
                            if (null != m_OpenSoulTree)
                            {
                                menu.gameObject.SetActive(false);
                                HideObjects();
                                m_OpenSoulTree(menu.m_Unit, resume);
                            }
                        });

        // After the status update, the menu's unit is rebound to the deck's object with the same
        // ucId so it shows the refreshed values.
        var exboardChange = new System.Action(()=>{
                                        // 先行して行う変更
                                        var onUpdated = new System.Action<bool>(ret => {
                                            var units = GetDeckModel( m_CurrentData.currentDeckNo - m_CurrentData.deckNoStart ).units;
                                            foreach( var deckUnit in units )
                                            {
                                                if( m_UnitMenu.m_Unit.ucId == deckUnit.ucId )
                                                {
                                                    m_UnitMenu.m_Unit = deckUnit;
                                                    break;
                                                }
                                            }
                                            resume();
                                        });
                                        OnUpdateUpdateUnitStatus( onUpdated );
                                    });
        var costumeChange = new System.Action(()=>{
                                        // 先行して行うパーティ編成の変更
                                        var onUpdated = new System.Action<bool>(ret => {
                                            var units = GetDeckModel( m_CurrentData.currentDeckNo - m_CurrentData.deckNoStart ).units;
                                            foreach( var deckUnit in units )
                                            {
                                                if( m_UnitMenu.m_Unit.ucId == deckUnit.ucId )
                                                {
                                                    m_UnitMenu.m_Unit = deckUnit;
                                                    break;
                                                }
                                            }
                                            resume();
                                        });
                                        OnUpdateUpdateUnitStatus( onUpdated );
                                    });

        // Same rebinding as above, but RefreshView runs instead of resume, so the menu is not
        // reactivated here.
        var enhance = new System.Action(()=>{
                                        // 強化完了時処理
                                        var onUpdated = new System.Action<bool>( ret => {
                                            var units = GetDeckModel( m_CurrentData.currentDeckNo - m_CurrentData.deckNoStart ).units;
                                            foreach( var deckUnit in units )
                                            {
                                                if( m_UnitMenu.m_Unit.ucId == deckUnit.ucId )
                                                {
                                                    m_UnitMenu.m_Unit = deckUnit;
                                                    break;
                                                }
                                            }
                                            RefreshView();
                                        });
                                        OnUpdateUpdateUnitStatus( onUpdated );
                                    });
        // The loaded unit replaces the menu's unit only when their ucId matches.
        var onLoadEset = new System.Action<UnitModel.Param>( u => {
                                        // 先行して行うパーティ編成の変更
                                        var onUpdated = new System.Action<bool>(ret => {
                                            if( m_UnitMenu.m_Unit.ucId == u.ucId )
                                            {
                                                m_UnitMenu.m_Unit = u;
                                            }
                                            resume();
                                        });
                                        OnUpdateUpdateUnitStatus( onUpdated );
                                    });

        // ここからキャラクターメニューの操作
        
        // OutGameのデータを参照して情報を最新に合わせる
        for (int i = 0; i < Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.Count; i++)
        {
            if (item.m_Unit.ucId == Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units[i].ucId)
            {
                item.m_Unit = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units[i];
                break;
            }
        }
        m_UnitMenu.m_OnClickWeaponChange = weaponChange;
        m_UnitMenu.m_OnClickAccessoryChange = accessoryChange;
        m_UnitMenu.m_OnClickShowEnhanceTree = soulTree;
        m_UnitMenu.m_OnClickExBoardChange   = exboardChange;
        m_UnitMenu.m_OnClickCostumeChange   = costumeChange;
        m_UnitMenu.m_OnLoadEquipmentSet     = onLoadEset;
        m_UnitMenu.m_OnClose                = resultChanged;

        m_UnitMenu.Open( item.m_Unit, m_DisableSoulAndWeapon );
        m_UnitMenu.m_OnCompleteAdvanceJob = enhance;
        
        // The menu is opened inactive and only shown at the end of the frame.
        StartCoroutine(ActivateUnitMane());
    }

    private void UpdateDeck(UnitModel.Param[] units, System.Action onComplete)
    {
        // フレンドカード更新込み
        System.Action deckUpdate = () => {
            // Runs only after the favorite-card update finishes; a false result sends the game to
            // the Fatal scene.
            this.RequestDeckUpdate(units, ret => {
                if (ret)
                {
                    // 同デッキNoでの挑戦で二重リクエストを防ぐ
                    m_UpdateDeckNo = m_CurrentData.currentDeckNo;
                    onComplete();
                }
                else
                {
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                }
            });
        };

        // フレンド変更判定込み
        Singleton<OutGameManager>.I.RequestCardUpdateFavorite(() =>
        {
            deckUpdate();
        });
    }

    protected virtual void RequestDeckUpdate(UnitModel.Param[] units, System.Action<bool> onComplete)
    {
        // Input stays blocked until the response arrives; dn is the absolute current deck number.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        var param = new DeckUpdateDeckSendParam();
        param.dn = m_CurrentData.currentDeckNo;
        param.SetUeids( units );
        Singleton<NetworkManager>.I.Request<DeckUpdateDeckSendParam, DeckUpdateDeck>(DeckUpdateDeck.URL, param,
        delegate (DeckUpdateDeck ret)
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            switch (ret.Error)
            {
                case App.Network.Error.None:
                    // On success onComplete is forwarded to OnUpdateUpdateUnitStatus, which
                    // reports the final result.
                    if( null != OnUpdateUpdateUnitStatus )
                    {
                        OnUpdateUpdateUnitStatus( onComplete );
                    }
                    break;
                case App.Network.Error.ERR_DECK_NO_SET_EQUIPMENT:
                    // The equipment error ends with onComplete(false), which UpdateDeck turns into
                    // the Fatal scene.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(
                        Dialog.Type.OK
                        , ret.Error
                        , ( s ) =>
                        {
                            if ( null != onComplete )
                            {
                                onComplete( false );
                            }
                        });
                    break;
                default:
                    // Other errors offer a retry: Yes resends the same units recursively, No moves
                    // to the Fatal scene.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(
                        Dialog.Type.YesNo
                        , ret.Error
                        , (s) =>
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

    protected override bool CanChangeDeck(int deckNo)
    {
        // Checks the incremented number, which must be inside decks and needs at least two decks.
        // Example with 3 decks: 1 becomes 2 and passes; 2 becomes 3 and fails.
        deckNo += 1;

        if (0 > deckNo)
        {
            return false;
        }
        if (null == m_CurrentData)
        {
            return false;
        }
        if (m_CurrentData.decks.Count <= deckNo)
        {
            return false;
        }
        if (m_CurrentData.decks.Count <= 1)
        {
            return false;
        }
        return true;
    }

    private IEnumerator ActivateUnitMane()
    {
        // Waits for the end of the frame before showing the menu.
        yield return new WaitForEndOfFrame();
        m_UnitMenu.gameObject.SetActive(true);
    }

    private void OpenUseItemConfirmDialog(UnitModel.Param unit)
    {
		// Creates a new item-use view under this screen on each call; m_UseItem refers to the most
		// recent one.
		var	go          = (GameObject)(Instantiate(Resources.Load("UI/Prefabs/InfiniteDungeon/UI_InfiniteItemUse")));
		go.transform.parent      = this.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale    = Vector3.one;
		m_UseItem = go.GetComponent<UI_InfiniteItemUse>();

		m_UseItem.Open( unit, OnUseItem, m_CurrentData );
    }

    public void OnUseItem( UnitModel.Param unit )
    {
        // The notification is formatted with the unit's name; the data changes only after the
        // dialog is dismissed.
        string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DUNGEON_ITEM_USE_NOTIFICATION), unit.Name);
        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message,
            (r) =>
            {
                // Removes the unit from the stamina-limited set, then refreshes overlays, gauges,
                // party slots and stock items so they stop showing the limit.
                m_CurrentData.RemoveStaminaLess(unit.ucId);
                UpdateRestrict();
                UpdateStockStaminaGuage();
                UpdateSelectItems();
                UpdateStockItems(false, 0f, false);
            });
    }

    protected virtual void UpdateRestrict()
    {
        bool isStaminaFree = m_CurrentData != null && m_CurrentData.IsStaminaFree();
		// Skips items without a unit or without an overlay at the same index.
		for (int index = 0; index < m_StockUnitListItems.Count; index++)
		{
            if (m_StockUnitListItems[index] == null)
            {
                continue;
            }
			if( m_StockUnitListItems[index].m_Unit == null )
			{
				continue;
			}
			if( m_StockUnitRestrictList[index] == null )
			{
				continue;
			}
			m_StockUnitRestrictList[index].UpdateUnitData(m_StockUnitListItems[index].m_Unit);

            // Mode priority is exploration, then empty stamina, then challenge card, then none;
            // only the first matching mode is shown.
            if (m_StockUnitListItems[index].m_Unit != null && m_StockUnitListItems[index].m_Unit.Card.IsInExplore)
            {
                m_StockUnitRestrictList[index].SwitchMode(
                    UI_InfiniteRestrictItem.Mode.GUILD_OFFER,
                    isStaminaFree);
            }
            else if (IsStaminaEmpty(m_StockUnitListItems[index]))
            {
                m_StockUnitRestrictList[index].SwitchMode(
                    UI_InfiniteRestrictItem.Mode.STAMINA_LIMIT,
                    isStaminaFree);
            }
            else if(IsBestCondition(m_StockUnitListItems[index]))
            {
                m_StockUnitRestrictList[index].SwitchMode(
                    UI_InfiniteRestrictItem.Mode.BEST_CONDITION,
                    isStaminaFree);
            }
            else
            {
                m_StockUnitRestrictList[index].SwitchMode(
                    UI_InfiniteRestrictItem.Mode.NONE,
                    isStaminaFree);
            }
		}
    }
    private void UpdateStockStaminaGuage()
    {
        if (m_CurrentData == null)
        {
            return;
        }
        if (null != m_StockUnitListItems)
        {
	    	for (int index = 0; index < m_StockUnitListItems.Count; index++)
	    	{
                if (m_StockUnitListItems[index] == null)
                {
                    continue;
                }
		    	if( m_StockUnitListItems[index].m_Unit == null )
		    	{
		    		continue;
		    	}
		    	if( m_StockUnitRestrictList[index] == null )
		    	{
		    		continue;
		    	}
                // Recomputes each stock unit's stamina from the dungeon data and copies it into
                // the overlay gauge.
                m_StockUnitListItems[index].m_Unit.SetStaminaFromDungeonData(m_CurrentData);
                m_StockUnitRestrictList[index].SetStamina(m_StockUnitListItems[index].m_Unit.Stamina);
            }
        }
    }

    //	ソート種別
    protected override ConfigModel.Param.SortTypeCharacter SortType
    {
        // Sort and filter settings live in the global common save data rather than on this
        // instance, so they outlive this screen.
        get { return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditType; }
        set { Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditType = value; }
    }
    //	ソートの順番
    protected override ConfigModel.Param.SortOrder SortOrder
    {
        get { return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditOrder; }
        set { Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditOrder = value; }
    }
    //	強制的にユニットをフィルタリングする種別たち
    protected override List<ConfigModel.Param.FilterTypeCharacter> FilterTypes
    {
        get { return Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.unitEditFilterTypes; }
        set { Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.unitEditFilterTypes = value; }
    }

    /// <summary>
    /// 選択していないアイテムの情報表示
    /// </summary>
    protected override UI_UnitListItem.ParamShowType SelectItemShowType
    {
        // Always shows every parameter on list items.
        get { return UI_UnitListItem.ParamShowType.ALL; }
    }

    protected override int ForceSortByScene( UnitModel.Param param )
    {
        // スタミナが無い場合
        if( 0 == param.Stamina )
        {
            return 1;
        }

        // 部分制限に対応したデッキに含まれているか
        var restrict = m_CurrentData.info.restrict;
        if( restrict != null && restrict.IsUnitRestricted( param, GetDeckModel( m_CurrentData.currentDeckNo - m_CurrentData.deckNoStart ) ) )
        {
            return 1;
        }
        return 0;
    }
}
