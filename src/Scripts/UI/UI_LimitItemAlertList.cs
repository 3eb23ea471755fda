/*
 * One group row in the limit-item alert: it shows the category name, holds the icons and grows its
 * background for each extra row. SetItemList picks a destination from the group's type. SendPage
 * jumps there (the Inn scene with isInnWeapon set, an item list tab or a ticket gacha) and then
 * closes the parent alert.
 */
using UnityEngine;

public class UI_LimitItemAlertList : MonoBehaviour
{
	[SerializeField] private UILabel m_itemCategoryLabel;
	[SerializeField] private GameObject m_itemIconList;
	[SerializeField] private GameObject m_bg;

	private LinkId	m_linkId;
	private GameObject	m_parentObj;
	private DailyBonusModel.LimitItemGroup	m_limitItemGroup = null;

	private const int bgMarginY = 125;

	private enum LinkId
	{
		itemListConsumption,	//消費アイテム
		itemListRune,			//ルーン
		itemListTown,			//タウンアイテム画面
		weapon,					//ギアスロット
		gacha,					//ガチャ
	}

	public void SetItemList( GameObject parent, DailyBonusModel.LimitItemGroup limitItemGroup )
	{
		m_limitItemGroup = limitItemGroup;
		m_parentObj = parent;
		m_itemCategoryLabel.text = limitItemGroup.cName;

		// Type 8 chooses by category and type 6 goes to weapons. Any other type leaves m_linkId
		// unchanged, which for a fresh row is itemListConsumption, the first enum value.
		switch( limitItemGroup.type ){
			case 8:
				m_linkId = GetCategoryLinkType( limitItemGroup );
				break;
			case 6:
				m_linkId = LinkId.weapon;
				break;
		}
	}

	private LinkId GetCategoryLinkType( DailyBonusModel.LimitItemGroup _limitItem )
	{
		// A nonzero gachaType takes priority over cGroup. A cGroup of 1, or any unlisted value,
		// falls back to the rune list.
		if( _limitItem.gachaType != 0 ){
			return LinkId.gacha;
		}
		LinkId linkId = LinkId.itemListRune;
		switch( _limitItem.cGroup ){
			case 1:
				linkId = LinkId.itemListRune;
				break;
			case 2:
				linkId = LinkId.itemListConsumption;
				break;
			case 3:
				linkId = LinkId.itemListTown;
				break;
			default:
				linkId = LinkId.itemListRune;
				break;
		}

		return linkId;
	}
	
	private void SendPage()
	{
		switch(m_linkId){
			case LinkId.weapon:
				GlobalDataManager.I.isInnWeapon = true;
				SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
				break;

			case LinkId.itemListConsumption:
				OpenItemList( UI_ItemList.TabPage.consumption );
				break;

			case LinkId.itemListRune:
				OpenItemList( UI_ItemList.TabPage.rune );
				break;
				
			case LinkId.itemListTown:
				OpenItemList( UI_ItemList.TabPage.townItem );
				break;
				
			case LinkId.gacha:
				this.GotoTicketGacha();
				break;
		}

		// After navigating, the parent alert is closed so that its onClosed callback runs.
		UI_LimitItemAlert limitItemAlert = m_parentObj.GetComponent<UI_LimitItemAlert>();

		if( limitItemAlert == null ) return;

		limitItemAlert.OnCloseButton();
	}		

	private void OpenItemList( UI_ItemList.TabPage _page = UI_ItemList.TabPage.rune )
	{
		// Does nothing when OutGameManager or its menu is not available.
		if( OutGameManager.I == null || OutGameManager.I.Menu == null ){
			return;
		}
		OutGameManager.I.Menu.OpenItemList( _page );
	}

	private void GotoTicketGacha()
	{
		var gachaType	= (GachaRevivalGachaModel.GachaType)m_limitItemGroup.gachaType;
		int gachaId		= m_limitItemGroup.gachaId;

		SceneUtil.GotoTicketGacha( gachaType, gachaId );
	}

	public void AddNameObjChild( GameObject iconObj )
	{
		// worldPositionStays false keeps the icon prefab's local layout inside the list.
		iconObj.transform.SetParent( m_itemIconList.transform, false );
	}

	public void ExtendBg()
	{
		// Uses the same 125-unit step as IconMarginY in UI_LimitItemAlert, so each extra icon row
		// gets matching background height.
		m_bg.GetComponent<UIWidget>().height += bgMarginY;
	}
}
