/*
 * Fills a deck panel for summon battle. Awake creates a hidden unit menu as a child. Open sets the
 * leader skill labels and reuses or creates one unit icon and one rarity badge for each hand unit,
 * then destroys the icons left over from a larger earlier deck. It hides the leader's badge and
 * shows or hides the helper icon. Clicking an icon does nothing after a return from a dungeon.
 * Otherwise it opens unit detail for a rental card, or wires this item's public callbacks into the
 * menu and shows the menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_SummonBattleDeckListItem : UI_DeckListItem {

	/// <summary>
	/// Created once in Awake and shared by every icon's click handler.
	/// </summary>
	private UI_UnitMenu m_UnitMenu;
	private UnitStatusEditController m_UnitEdit;

	/// <summary>
	/// These callbacks are copied into the unit menu at click time, so values set after Open still
	/// apply.
	/// </summary>
	public System.Action<UI_UnitMenu> OnOpenWeaponEdit;
	public System.Action<UI_UnitMenu, int> OnOpenAccessoryEdit;
	public System.Action<UI_UnitMenu> OnOpenTree;
	public System.Action<UI_UnitMenu> OnCloseUnitMenu;
	public System.Action OnClickExBoardChange;
	public System.Action OnClickCostumeChange;
	public System.Action OnComplteClassChange;
	public System.Action<UnitModel.Param> OnLoadEquipmentSet;

	protected DeckModel.Param m_deckModel = null;

	/// <summary>
	/// Runs parallel to m_HandUnitListItems: index i of each list is the same slot, and both are
	/// grown and trimmed together.
	/// </summary>
	protected List<UI_TradingCardRarity> m_CardRarities = new List<UI_TradingCardRarity>();

	public UI_UnitMenu UnitMenu
	{
		get{ return m_UnitMenu; }
		set{ m_UnitMenu = value; }
	}

	protected virtual void Awake()
	{
		GameObject UnitMenuObj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitMenu")) as GameObject;
		UnitMenuObj.transform.parent = transform;
		UnitMenuObj.transform.localScale = Vector3.one;
		// This sets the world position, not the local one.
		UnitMenuObj.transform.position = new Vector3(0,263,0);
		m_UnitMenu = UnitMenuObj.GetComponent<UI_UnitMenu>();
		m_UnitMenu.gameObject.SetActive(false);
	}

	/// <summary>
	/// ユニット情報を開く
	/// </summary>
	/// <param name="deck">Deck.</param>
	public void Open( DeckModel.Param deck, InfiniteTopModel.Param param, HelperInfo helperInfo )
	{
		// A null deck changes nothing, so the previous contents stay on screen.
		if( deck == null ) return;		

		m_deckModel   = deck;

		// One handler is shared by the hand icons and the helper icon.
		System.Action<UI_UnitListItem> onItemClick = item => {

			if ( Singleton<GlobalDataManager>.I.m_IsBackFromDungeon )
			{
				return;
			}

			if(item.m_Unit.IsRentalCard)
			{
				Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, null);
				return;
			}
			m_UnitMenu.m_OnClickWeaponChange = OnOpenWeaponEdit;
			m_UnitMenu.m_OnClickAccessoryChange = OnOpenAccessoryEdit;
			m_UnitMenu.m_OnClickShowEnhanceTree = OnOpenTree;
			m_UnitMenu.m_OnClickExBoardChange = OnClickExBoardChange;
			m_UnitMenu.m_OnClickCostumeChange = OnClickCostumeChange;
			m_UnitMenu.m_OnCompleteAdvanceJob = OnComplteClassChange;
			m_UnitMenu.m_OnLoadEquipmentSet = OnLoadEquipmentSet;
			m_UnitMenu.m_OnClose = OnCloseUnitMenu;
			Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu();
			m_UnitMenu.Open( item.m_Unit, true, true, false, false );
			// Set after Open; choosing a unit refreshes the player's current deck.
			m_UnitMenu.m_OnClickUnit = () => {
				PlayerModel.RefreshDeck( Singleton<GlobalDataManager>.I.m_Player, Singleton<GlobalDataManager>.I.m_Player.CurrentDeck );
			};
			m_UnitMenu.gameObject.SetActive( true );
		};

		// リーダーユニットのスキル情報
		UnitModel.Param unit = deck.HandLeaderUnit;
		if( unit != null ) {
			m_LeaderSkillName.text 		   = unit.Card.LeaderSkillName;
			m_LeaderSkillDescription.text  = unit.Card.LeaderSkillDescription;
		} 
		else 
		{
			m_LeaderSkillName.text		   = string.Empty;
			m_LeaderSkillDescription.text  = string.Empty;
		}


		for( int i = 0; i < deck.HandUnits.Count; i ++ ) 
		{
			UnitModel.Param uModel = deck.HandUnits[i];

			UI_UnitListItem item = null;
			UI_TradingCardRarity cardRarity = null;
			// A new slot is created only if a parent exists for it; hand units beyond the parent
			// count get no icon.
			if( i >= m_HandUnitListItems.Count ) 
			{
				if( i < m_HandUnitListItemParents.Count ) 
				{
					GameObject itemObj = Instantiate( Resources.Load("UI/Prefabs/UI_UnitListItem") ) as GameObject;
					itemObj.transform.parent 	    = m_HandUnitListItemParents[i].transform;
					itemObj.transform.localScale 	= Vector3.one;
					itemObj.transform.localPosition = Vector3.zero;

					item = itemObj.GetComponent<UI_UnitListItem>();
					item.SetRareDiable();
					m_HandUnitListItems.Add( item );

					// カードのレアリティ作成
					var resObj = (GameObject)Instantiate( Resources.Load("UI/Prefabs/SummonBattle/UI_TradingCardRarity") );
					cardRarity = resObj.GetComponent<UI_TradingCardRarity>();
					cardRarity.SetParent( itemObj.transform );
					m_CardRarities.Add(cardRarity);
				}
			} 
			else 
			{
				// Reuses the icon and badge from an earlier Open.
				item = m_HandUnitListItems[i];
				cardRarity = m_CardRarities[i];
			}

			if( item != null ) 
			{
				item.Open( uModel, UI_UnitListItem.ParamShowType.None, false, false, false, false, false, false, null );
				item.m_OnClick = onItemClick;
			}

			if(cardRarity != null) 
			{
				cardRarity.Setup(uModel.Card.tradingRarity);
			}
		} // for

		// Shrinks to the new deck: with 5 old icons and 3 units, indices 3 and 4 are destroyed and
		// both lists lose 2 entries. The badges go with their icons because they are children of
		// them.
		if( m_HandUnitListItems.Count > deck.HandUnits.Count ) 
		{
			int startIdx = deck.HandUnits.Count;
			int endIdx = m_HandUnitListItems.Count;
			for( int i = startIdx; i < endIdx; i ++ ) {
				Destroy( m_HandUnitListItems[i].gameObject );
			}
			m_HandUnitListItems.RemoveRange( startIdx, endIdx - startIdx );
			m_CardRarities.RemoveRange( startIdx, endIdx - startIdx );
		}
		m_CardRarities[0].gameObject.TrySetActive(false); // リーダーユニットの情報はいらない為

		// ヘルパーユニット
		if( helperInfo != null ) 
		{
			if( m_ObjIconNoHelper != null ) { m_ObjIconNoHelper.SetActive( false ); }
			// The helper icon is built once, then reused; with no helper it is hidden and the
			// no-helper marker is shown.
			if( m_FriendUnitListItems == null ) 
			{
				GameObject itemObj = Instantiate( Resources.Load("UI/Prefabs/UI_UnitListItem") ) as GameObject;
				itemObj.transform.parent 	    = m_FriendUnitListItemParents.transform;
				itemObj.transform.localScale 	= Vector3.one;
				itemObj.transform.localPosition = Vector3.zero;
				m_FriendUnitListItems = itemObj.GetComponent<UI_UnitListItem>();
			} else {
				m_FriendUnitListItems.gameObject.SetActive( true );
			}
			m_FriendUnitListItems.Open( helperInfo.Unit, UI_UnitListItem.ParamShowType.None, false, false, false, false, false, false, null );
			m_FriendUnitListItems.m_OnClick = onItemClick;
		} 
		else 
		{
			if( m_ObjIconNoHelper != null ) { m_ObjIconNoHelper.SetActive( true ); }
			if( m_FriendUnitListItems != null ) { m_FriendUnitListItems.gameObject.SetActive( false ); }
		}
	}
}
