/*
 * Lets the player choose a sort type, a sort order, a set of building filter types and two level
 * toggles for the building shop list. Open copies the given defaults, reads the toggles from the
 * global config, marks each child filter button and places the two cursors. OnButton, OnSortButton
 * and OnOrderButton take the pressed GameObject and switch on its name to edit that copied state.
 * OK hands sort type, order, filter list and toggle values to the onClose callback, while Back
 * only hides the panel.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_ShopBuildingListFilter : MonoBehaviour {
	private const string PREFAB_PATH = "UI/Prefabs/Town/UI_ShopBuildingListFilter";

	[SerializeField] private GameObject m_SortButtonsParentObject;
	[SerializeField] private GameObject m_OrderAsc;
	[SerializeField] private GameObject m_OrderDesc;
	[SerializeField] private UISprite m_SortCursor;
	[SerializeField] private UISprite m_OrderCursor;
	[SerializeField] private UI_Toggle m_ToggleShowMaxLevelOnly;
	[SerializeField] private UI_Toggle m_ToggleShowWithoutMaxLevel;

	private List<ConfigModel.Param.FilterTypeBuilding> m_FilterTypes = null;
	private List<UI_ShopBuildingFilterButton> m_FilterButtons = null;
	private System.Action<ConfigModel.Param.SortTypeBuilding, ConfigModel.Param.SortOrder, List<ConfigModel.Param.FilterTypeBuilding>, bool[] > m_OnClose = null;
	[SerializeField] private ConfigModel.Param.SortOrder m_SortOrder;
	[SerializeField] private ConfigModel.Param.SortTypeBuilding m_SortType;

	[SerializeField] private UIGridCustom m_grid;
	[SerializeField] private UIButton m_BtnStockSort;
	private bool m_isHideStockSortButton = false;

	/// <summary>
	/// Loads the panel prefab from Resources at PREFAB_PATH; creating an instance is left to the
	/// caller.
	/// </summary>
	public static UnityEngine.Object LoadPrefab() {
		return Resources.Load( PREFAB_PATH );
	}

	/// <summary>
	/// Open reads this value, so it has to be set before Open to hide the stock sort button.
	/// </summary>
	public bool IsHideStockSortButton
	{
		get
		{
			return m_isHideStockSortButton;
		}
		set
		{
			m_isHideStockSortButton = value;
		}
	}

	public void Open( ConfigModel.Param.SortTypeBuilding defaultSortType, ConfigModel.Param.SortOrder defaultSortOrder, List<ConfigModel.Param.FilterTypeBuilding> defaultFilterTypes, System.Action<ConfigModel.Param.SortTypeBuilding, ConfigModel.Param.SortOrder, List<ConfigModel.Param.FilterTypeBuilding>, bool[] > onClose) {
		m_SortType = defaultSortType;
		m_SortOrder = defaultSortOrder;
		// The list is copied, so toggling buttons leaves the caller's list untouched until OK
		// passes this copy back.
		m_FilterTypes = new List<ConfigModel.Param.FilterTypeBuilding>( defaultFilterTypes );
		m_OnClose = onClose;

		if( m_ToggleShowMaxLevelOnly != null ) {
			m_ToggleShowMaxLevelOnly.IsValid = Singleton<GlobalDataManager>.I.m_Config.isShowMaxLevelOnly;
		}
		if( m_ToggleShowWithoutMaxLevel != null ) {
			m_ToggleShowWithoutMaxLevel.IsValid = Singleton<GlobalDataManager>.I.m_Config.isShowWithoutMaxLevel;
		}

		m_FilterButtons = new List<UI_ShopBuildingFilterButton>( GetComponentsInChildren<UI_ShopBuildingFilterButton>() );

		// A type in the list gives its button the grey pressed look with "Label OFF" shown; other
		// buttons stay white.
		foreach( var button in m_FilterButtons ) {
			bool isActive = m_FilterTypes.Contains( button.FilterType );
			button.SetActive( ! isActive );
		}

		// デフォルトを設定しておく
		if( m_OrderAsc != null && m_OrderDesc != null ) {
			// A sort order other than Asc or Desc leaves the order cursor where it is.
			switch( m_SortOrder ) {
			case ConfigModel.Param.SortOrder.Asc:
				m_OrderCursor.transform.position = m_OrderAsc.transform.position;
				break;
			case ConfigModel.Param.SortOrder.Desc:
				m_OrderCursor.transform.position = m_OrderDesc.transform.position;
				break;
			}
		}
		System.Action sortCursorSetter = () => {
			if (m_SortButtonsParentObject != null) {
				foreach (var button in m_SortButtonsParentObject.GetComponentsInChildren<UIButtonMessage>()) {
					// Buttons are matched by "Button Sort " plus the enum name;
					// SortTypeBuilding.Level matches "Button Sort Level".
					if (button.name == "Button Sort " + m_SortType) {
						m_SortCursor.transform.position = button.transform.position;
					}
				}
			}
		};

		// With the stock button hidden the grid is laid out again, and the cursor is placed from
		// the reposition callback, once button positions are final.
		if (m_isHideStockSortButton) {
			m_BtnStockSort.gameObject.SetActive(false);
			m_grid.onRepositionCompleted = sortCursorSetter;
			m_grid.Reposition();
		} else {
			sortCursorSetter();
		}
	}

	public void Close() {
		this.gameObject.SetActive( false );
	}

	public void OnButton(GameObject buttonObj) {
		var name = buttonObj.name;
		switch( name ) {
		// If every button's type is in the list, a notice appears and onClose is not called; OK
		// never calls Close, so the panel stays open either way.
		case "Button OK":
			// すべて選択されているかどうか
			if( IsFilterSelectedAll() ) {
				// すべて選択されている場合は、何もしない
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_SHOP_FILTER_SELECTED_ALL ), (ret) => {});
			} else if( m_OnClose != null ) {
				var configs = GetConfigs();
				m_OnClose( m_SortType, m_SortOrder, m_FilterTypes, configs );
			}

			break;
		case "Button Back":
			Close();
			break;
		case "Button Reset Filter":
			// Clearing the list and whitening every button returns all filters to the unselected
			// state.
			m_FilterTypes.Clear();
			foreach( var button in m_FilterButtons ) {
				button.SetActive( true );
			}
			break;
		default:
			var filterButton = buttonObj.GetComponent<UI_ShopBuildingFilterButton>();
			if( filterButton != null ) {
				// Each press toggles the type: present types are removed and the button turns
				// white, absent ones are added and the button turns grey.
				if( m_FilterTypes.Contains( filterButton.FilterType ) ) {
					m_FilterTypes.Remove( filterButton.FilterType );
					filterButton.SetActive( true );
				} else {
					m_FilterTypes.Add( filterButton.FilterType );
					filterButton.SetActive( false );
				}
			}
			break;
		}
	}

	private bool[] GetConfigs() {
		// Index 0 carries the max-level-only toggle and index 1 the without-max-level toggle; a
		// missing toggle reports false.
		bool[] configs = new bool[ 3 ];

		int indexOfShowMaxLevelOnly = 0;
		int indexOfShowWithoutMaxLevel = 1;

		configs[ indexOfShowMaxLevelOnly ] = false;
		if( m_ToggleShowMaxLevelOnly != null ) {
			configs[ indexOfShowMaxLevelOnly ] = m_ToggleShowMaxLevelOnly.IsValid;
		}
		configs[ indexOfShowWithoutMaxLevel ] = false;
		if( m_ToggleShowWithoutMaxLevel != null ) {
			configs[ indexOfShowWithoutMaxLevel ] = m_ToggleShowWithoutMaxLevel.IsValid;
		}

		return configs;
	}

	public void OnSortButton(GameObject buttonObj) {
		// The cursor moves to any pressed button; a name matching no case leaves m_SortType
		// unchanged.
		m_SortCursor.transform.position = buttonObj.transform.position;
		var name = buttonObj.name;
		switch( name ) {
		case "Button Sort SortId":
			m_SortType = ConfigModel.Param.SortTypeBuilding.SortId;
			break;
		case "Button Sort Acquisition":
			m_SortType = ConfigModel.Param.SortTypeBuilding.Acquisition;
			break;
		case "Button Sort Level":
			m_SortType = ConfigModel.Param.SortTypeBuilding.Level;
			break;
		case "Button Sort Stock":
			m_SortType = ConfigModel.Param.SortTypeBuilding.Stock;
			break;
		}
	}

	public void OnOrderButton(GameObject buttonObj) {
		m_OrderCursor.transform.position = buttonObj.transform.position;
		var name = buttonObj.name;
		switch( name ) {
		case "Button Order Asc":
			m_SortOrder = ConfigModel.Param.SortOrder.Asc;
			break;
		case "Button Order Desc":
			m_SortOrder = ConfigModel.Param.SortOrder.Desc;
			break;
		}
	}

	// すべて選択しているかどうかを判定し、returnで返す
	private bool IsFilterSelectedAll() {
		// With no buttons found it answers false, so an empty panel never shows the all-selected
		// notice.
		if( m_FilterButtons.Count == 0 ) {
			return false;
		}

		// Compares counts only; with four buttons, four entries in the list count as all selected.
		return m_FilterTypes.Count() == m_FilterButtons.Count;
	}
}
