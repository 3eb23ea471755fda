/*
 * Drives an item list screen with four tabs (runes, consumables, town items and advanced-job
 * items) that all read one shared item list. Open stores the list, closes the sale and use
 * windows, shows the requested tab and binds the sale, use and m_CatoraItemUse windows so that
 * their changes flow back through RefreshView to every tab already built. Each tab is built from a
 * Resources prefab the first time it is shown and recorded in a list. After that, ClearTabs only
 * hides it and the Open*Tab methods show it again. Close removes the co-op packet handler that
 * Open added and reports the consumption tab's purchase flags to m_OnClose.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_ItemList : MonoBehaviour {
	[SerializeField]
	private UI_ItemSale			m_ItemSale;
	[SerializeField]
	private UI_ItemUse				m_ItemUse;
	[SerializeField]
	private GameObject				m_PlaceRuneList;
	[SerializeField]
	private Transform             m_PlaceAdvancedJobItemPanel;
	[SerializeField]
	private HeaderButton			m_RuneButton;
	[SerializeField]
	private HeaderButton			m_ConsumptionButton;
	[SerializeField]
	private HeaderButton			m_TownItemButton;
	[SerializeField]
	private UI_CatoraItemUse		m_CatoraItemUse;
	[SerializeField]
	private HeaderButton			m_AdvancedJobItemButton = null;
	[SerializeField]
	private UIButton				m_AdvancedJobItemHelpButton = null;

	/// <summary>
	/// Called by Close with the consumption tab's bought and purchased flags.
	/// </summary>
	public OnClose m_OnClose;

	private UI_RuneTab				m_RuneTab;
	private UI_ConsumptionItemTab	m_ConsumptionItemTab;
	private UI_TownItemTab			m_townItemTab;
	private UI_OtherItemTab		m_OtherItemTab;
	private AdvancedJobItemPanel	m_AdvancedJobItemPanel;
	private UI_ItemMoveToTown		m_uiTownItemDetailWindow;

	/// <summary>
	/// Holds the list last given to Open or RefreshView, or the player's stock list once an
	/// already-built tab is shown again. It is handed to each tab's Open and RefreshItems.
	/// </summary>
	private List<ItemModel.Param>	m_Items = new List<ItemModel.Param>();

	/// <summary>
	/// Root object of every tab built so far, kept so ClearTabs can hide them all before another
	/// tab is shown.
	/// </summary>
	private List<GameObject>		m_allTabButtonObjectList = new List<GameObject>();

	[Serializable]
	public class HeaderButton  {
		[SerializeField]
		private UISprite m_spriteButton = null;
		[SerializeField]
		private UISprite m_SpriteButtonText = null;

		/// <summary>
		/// Light gray, 212 out of 255 on each colour channel, used for the header of the tab being
		/// shown.
		/// </summary>
		private readonly Color DISABLED_COLOR = new Color( 212/255.0f, 212/255.0f, 212/255.0f, 255/255.0f );

		/// <summary>
		/// True only when both sprites are assigned. The optional advanced-job header is checked
		/// with this before SetButtonColor is called on it.
		/// </summary>
		public bool IsValid()
		{
			if( m_spriteButton == null )
			{
				return false;
			}

			if( m_SpriteButtonText == null )
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Each Open*Tab method calls this on every header, graying the selected one and resetting
		/// the others to white, so only one header looks selected at a time.
		/// </summary>
		public void SetButtonColor( bool _isSelected )
		{
			// DISABLED_COLORにするならtrue
			Color sprite_color = ( _isSelected == true ) ? DISABLED_COLOR : Color.white;

			m_spriteButton.color = sprite_color;
			m_SpriteButtonText.color = sprite_color;
		}
	}

	/// <summary>
	/// Both flags come from the consumption tab and are false if that tab was never built.
	/// </summary>
	public delegate void OnClose( bool itemBought, bool jewelPurchased );

	/// <summary>
	/// Chooses which tab Open shows first. Rune is the default.
	/// </summary>
	public enum TabPage
	{
		rune,
		consumption,
		townItem,
		advancedJobItem,
	}

	/// <summary>
	/// パネルを開く処理
	/// </summary>
	/// <param name="items">Items.</param>
	public void Open( List<ItemModel.Param> items, TabPage tabPage = TabPage.rune ) {

		m_Items = items;
		// Windows left open from an earlier visit are closed before the new list is shown.
		CloseSellWindow();
		CloseUseWindow();

		// For advancedJobItem, no tab is shown if any of the guards in OpenAdvancedJobItem fail.
		switch( tabPage )
		{
		case TabPage.rune:
			OpenRuneTab();
			break;

		case TabPage.consumption:
			OpenConsumptionItemTab();
			break;
		case TabPage.townItem:
			OpenTownItemTab();
			break;
		case TabPage.advancedJobItem:
			OpenAdvancedJobItem();
			break;
		}

		// After any completed sale or item use, the new list is pushed through RefreshView to
		// every built tab.
		m_ItemSale.OnCompleteSale			= OnCallBackRefreshView;
		m_ItemUse.OnRefresh					= OnCallBackRefreshView;
		m_CatoraItemUse.OnRefresh			= OnCallBackRefreshView;

		// The handler is attached only when a CoopManager exists. Close detaches it under the same
		// check.
		if( Singleton<CoopManager>.IsValid() )
		{
			Singleton<CoopManager>.I.OnReciveInvokeMatchPacket += OnReciveInvokePacket;
		}
	}


	/// <summary>
	/// コールバックScript間の連携するときに使用する、
	/// アイテム情報に変更があった場合の表示を更新する処理
	/// </summary>
	private void OnCallBackRefreshView(List<ItemModel.Param> items)
	{
		// Adapts the one-argument callback. No advanced-job data is passed, so the panel's count
		// is left unchanged.
		RefreshView( items );
	}

	/// <summary>
	/// 表示を更新します
	/// </summary>
	public void RefreshView( List<ItemModel.Param> items, AdvancedJobItemModel.Param advancedJobItem = null ) {
		m_Items = items;
		// Only tabs that have already been built are refreshed. Tabs that are still null are
		// skipped.
		if( m_RuneTab != null ) {
			m_RuneTab.RefreshItems( m_Items );
		}
		if( m_ConsumptionItemTab != null ) {
			m_ConsumptionItemTab.RefreshItems( m_Items );
		}
		if( m_townItemTab != null ) {
			m_townItemTab.RefreshItems( m_Items );
		}

		// The panel count is updated only when non-empty advanced-job data is passed in. Callers
		// that pass just the item list leave the count as it was.
		if( m_AdvancedJobItemPanel != null &&
			advancedJobItem != null &&
			advancedJobItem.IsEmpty == false )
		{
			m_AdvancedJobItemPanel.SetCount( advancedJobItem.GetData( AdvancedJobItemModel.ID.Normal ).num );
		}
	}

	/// <summary>
	/// 消す
	/// </summary>
	public void Close() {
		if( Singleton<CoopManager>.IsValid() )
		{
			Singleton<CoopManager>.I.OnReciveInvokeMatchPacket -= OnReciveInvokePacket;
		}

		if ( m_OnClose != null ) {
			// Evaluates to false when the consumption tab was never opened in this session.
			bool t_ItemBought = m_ConsumptionItemTab != null && m_ConsumptionItemTab.itemBought;
			bool t_JewerPurcharsed = m_ConsumptionItemTab != null && m_ConsumptionItemTab.jewerPurchased;
			m_OnClose( t_ItemBought, t_JewerPurcharsed );
		}
	}

	/// <summary>
	/// Destroys every tab root and clears the references, so the next Open*Tab call rebuilds that
	/// tab from its prefab.
	/// </summary>
	private void DestroyAllTabs() {

		for( int i=0, count=m_allTabButtonObjectList.Count ; i<count ; ++i ) {
			if( m_allTabButtonObjectList[i] != null ) {
				GameObject.Destroy( m_allTabButtonObjectList[i] );
				m_allTabButtonObjectList[i] = null;
			}
		}

		m_RuneTab = null;
		m_ConsumptionItemTab = null;
		m_townItemTab = null;
		m_AdvancedJobItemPanel = null;
		m_allTabButtonObjectList.Clear();
	}

	/// <summary>
	/// 各タブの表示をクリアする
	/// </summary>
	private void ClearTabs() {
		// Tabs are deactivated rather than destroyed, so the next visit reuses the same object.
		for( int i=0, count=m_allTabButtonObjectList.Count ; i<count ; ++i ) {
			if( m_allTabButtonObjectList[i] != null ) {
				m_allTabButtonObjectList[i].SetActive( false );
			}
		}

		// The help button is hidden here. Only OpenAdvancedJobItem shows it again.
		if( m_AdvancedJobItemHelpButton != null )
		{
			m_AdvancedJobItemHelpButton.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// 魔石一覧を開く
	/// </summary>
	private void OpenRuneTab() {

		ClearTabs();

		// The first visit builds the tab. Later visits skip building and refresh from the player's
		// stock instead.
		if( m_RuneTab == null ) {

			GameObject runeTabObj = Instantiate( Resources.Load( "UI/Prefabs/UI_RuneTab" ) ) as GameObject;
			// The tab is parented first, then its scale and position are reset, so it sits at the
			// anchor's origin at unit scale.
			runeTabObj.transform.parent = m_PlaceRuneList.transform;
			runeTabObj.transform.localScale = Vector3.one;
			runeTabObj.transform.localPosition = Vector3.zero;

			m_RuneTab = runeTabObj.GetComponent<UI_RuneTab>();

			m_allTabButtonObjectList.Add( runeTabObj );
		}
		else {
			// Replaces m_Items with the player's stockItems from GlobalDataManager. A tab shown
			// again therefore displays the global stock, not the list given to Open.
			RefreshView( Singleton<GlobalDataManager>.I.m_Player.stockItems );
		}

		// Open runs on every visit, and the tap handler is rebound each time. Rune taps go to
		// OpenSellWindow.
		m_RuneTab.Open( m_Items );
		m_RuneTab.OnPushItem	= OpenSellWindow;

		m_RuneTab.gameObject.SetActive( true );
		m_RuneButton.SetButtonColor( true );
		m_ConsumptionButton.SetButtonColor( false );
		m_TownItemButton.SetButtonColor( false );
		// The advanced-job header is optional, so it is recoloured only when both of its sprites
		// are assigned.
		if( m_AdvancedJobItemButton != null && m_AdvancedJobItemButton.IsValid() )
		{
			m_AdvancedJobItemButton.SetButtonColor( false );
		}
	}

	/// <summary>
	/// 消費アイテム一覧を開く
	/// </summary>
	private void OpenConsumptionItemTab() {

		ClearTabs();

		if( m_ConsumptionItemTab == null ) {

			GameObject itemTabObj = Instantiate( Resources.Load( "UI/Prefabs/UI_ConsumptionItemTab" ) ) as GameObject;
			itemTabObj.transform.parent = m_PlaceRuneList.transform;
			itemTabObj.transform.localScale = Vector3.one;
			itemTabObj.transform.localPosition = Vector3.zero;

			m_ConsumptionItemTab = itemTabObj.GetComponent<UI_ConsumptionItemTab>();

			m_allTabButtonObjectList.Add( itemTabObj );
		}
		else {
			RefreshView( Singleton<GlobalDataManager>.I.m_Player.stockItems );
		}

		m_ConsumptionItemTab.Open( m_Items );
		// Taps in the consumption tab open the use window.
		m_ConsumptionItemTab.OnPushItem	= OpenUseWindow;

		m_ConsumptionItemTab.gameObject.SetActive( true );
		m_RuneButton.SetButtonColor( false );
		m_ConsumptionButton.SetButtonColor( true );
		m_TownItemButton.SetButtonColor( false );
		if( m_AdvancedJobItemButton != null && m_AdvancedJobItemButton.IsValid() )
		{
			m_AdvancedJobItemButton.SetButtonColor( false );
		}

	}
	/// <summary>
	/// マキシ用のアイテムページを開く
	/// </summary>
	private void OpenTownItemTab() {

		ClearTabs();

		if( m_townItemTab == null ) {
			GameObject itemTabObj = Instantiate( Resources.Load( "UI/Prefabs/UI_TownItemTab" ) ) as GameObject;
			itemTabObj.transform.parent = m_PlaceRuneList.transform;
			itemTabObj.transform.localScale = Vector3.one;
			itemTabObj.transform.localPosition = Vector3.zero;
			m_townItemTab = itemTabObj.GetComponent<UI_TownItemTab>();
			m_allTabButtonObjectList.Add( itemTabObj );
		} else {
			RefreshView( Singleton<GlobalDataManager>.I.m_Player.stockItems );
		}

		m_townItemTab.Open( m_Items );
		// Taps in the town item tab open the move-to-town detail window.
		m_townItemTab.OnPushItem = OpenTownItemDetail;

		m_townItemTab.gameObject.SetActive( true );
		m_RuneButton.SetButtonColor( false );
		m_ConsumptionButton.SetButtonColor( false );
		m_TownItemButton.SetButtonColor( true );
		if( m_AdvancedJobItemButton != null && m_AdvancedJobItemButton.IsValid() )
		{
			m_AdvancedJobItemButton.SetButtonColor( false );
		}
	}

	/// <summary>
	/// 上級職の加入キラ玉タブを表示します
	/// </summary>
	private void OpenAdvancedJobItem()
	{
		// All three guards return before ClearTabs is called. If any of them fails, the current
		// tab stays visible and nothing changes.
		if( m_AdvancedJobItemButton == null || m_AdvancedJobItemButton.IsValid() == false )
		{
			return;
		}

		if( Singleton<GlobalDataManager>.IsValid() == false )
		{
			return;
		}

		if( Singleton<GlobalDataManager>.I.m_Player.advancedJobItemInfo.IsEmpty == true  )
		{
			return;
		}

		ClearTabs();

		if( m_AdvancedJobItemPanel == null )
		{
			GameObject obj = Instantiate( Resources.Load( "UI/Prefabs/AdvancedJobItem/AdvancedJobItemPanel" ) ) as GameObject;
			// This panel goes under its own anchor, not the shared tab anchor.
			obj.transform.parent		  = m_PlaceAdvancedJobItemPanel;
			obj.transform.localScale	  = Vector3.one;
			obj.transform.localPosition   = Vector3.zero;
			m_AdvancedJobItemPanel        = obj.GetComponent<AdvancedJobItemPanel>();

			m_allTabButtonObjectList.Add( obj );

			// The initial count comes from the player's Normal entry, and the panel is placed on
			// the layer named "SystemGUI".
			m_AdvancedJobItemPanel.Initialize( Singleton<GlobalDataManager>.I.m_Player.advancedJobItemInfo.GetData( AdvancedJobItemModel.ID.Normal ).num,
											   LayerMask.NameToLayer( "SystemGUI" ), 0 );
		}
		else
		{
			// Refreshes the item tabs and also updates the panel count from the player's current
			// advanced-job data.
			RefreshView( Singleton<GlobalDataManager>.I.m_Player.stockItems, Singleton<GlobalDataManager>.I.m_Player.advancedJobItemInfo );
		}

		m_AdvancedJobItemPanel.gameObject.SetActive( true );
		m_AdvancedJobItemHelpButton.gameObject.SetActive( true );
		m_RuneButton.SetButtonColor( false );
		m_ConsumptionButton.SetButtonColor( false );
		m_TownItemButton.SetButtonColor( false );
		m_AdvancedJobItemButton.SetButtonColor( true );
	}

	/// <summary>
	/// 売却ウィンドウを開く
	/// </summary>
	/// <param name="item">Item.</param>
	private void OpenSellWindow( ItemModel.Param item ) {
		// Items with either of these two cId values open m_CatoraItemUse. Every other rune opens
		// the sale window.
		if( item.cId == 100000 || item.cId == 101000 ){
			m_CatoraItemUse.Open( item );
		}else{
			m_ItemSale.Open( item );
		}

	}

	/// <summary>
	/// 売却ウィンドウを閉じる
	/// </summary>
	private void CloseSellWindow() {
		// Both windows are closed because a rune tap may have opened either one.
		m_ItemSale.Close();
		m_CatoraItemUse.Close();
	}

	/// <summary>
	/// 使用ウィンドウを開く
	/// </summary>
	/// <param name="item">Item.</param>
	private void OpenUseWindow( ItemModel.Param item ) {
		m_ItemUse.Open( item );
	}

	private void OpenTownItemDetail( ItemModel.Param item ) {

		// The detail window is created on the first tap and reused afterwards. It is parented next
		// to m_ItemUse.
		if( m_uiTownItemDetailWindow != null ) {
			m_uiTownItemDetailWindow.Open( item );
		}
		else {
			var win = Instantiate( Resources.Load( "UI/Prefabs/UI_ItemMoveToTown" ) ) as GameObject;
			win.transform.parent = m_ItemUse.transform.parent;
			win.transform.localScale = Vector3.one;
			win.transform.localPosition = Vector3.zero;
			m_uiTownItemDetailWindow = win.GetComponent<UI_ItemMoveToTown>();
			m_uiTownItemDetailWindow.Open( item );
		}
	}

	/// <summary>
	/// 使用ウィンドウを閉じる
	/// </summary>
	private void CloseUseWindow() {
		m_ItemUse.Close();
	}

	/// <summary>
	/// 売却ウィンドウの表示を更新
	/// </summary>
	private void RefreshSellWindow() {

	}


	/************************************************************
	// 汎用ボタン取得関数
	************************************************************/

	private void OnButton( GameObject buttonObj ) {
		// Dispatches on the clicked object's name, so these strings must match the button object
		// names. Names not listed are ignored.
		switch( buttonObj.name ) {

		case "Button Back":
			Close();
			break;

		case "Button Rune":
			OpenRuneTab();
			break;

		case "Button Consumption":
			OpenConsumptionItemTab();
			break;

		case "Button TownItem":
			OpenTownItemTab();
			break;

		case "Button AdvancedJob":
			OpenAdvancedJobItem();
			break;
		}
	}

	/// <summary>
	/// 上級職の加入キラ玉ヘルプボタンのコールバック
	/// </summary>
	private void OnButtonAdvancedJobItemHelp( GameObject buttonObj )
	{
		// Opens the advanced-job help page URL through NotificationManager, passing null as its
		// second argument.
		var webpath = GlobalDataManager.NotificationUrl_ChangeSphereHelp;

		Singleton<NotificationManager>.I.Open( webpath, null );
	}

	/// <summary>
	/// When a co-op match packet arrives while the list is open, the list closes, which also fires
	/// m_OnClose. The method always returns true.
	/// </summary>
	private bool OnReciveInvokePacket()
	{
		Close();

		return true;
	}

}
