/*
 * A dialog for choosing the monster book's sort type, sort order and filters. The caller fills the
 * state with the Set methods, then Setup shows the dialog and places the cursors and checks.
 * Button handlers change the state and redraw. OK hides the dialog and hands the three values to
 * the close handler, while Back only hides it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MonsterBookExtension;

/// <summary>
/// モンスター図鑑の並び替え・絞り込みダイアログ
/// </summary>
public class UI_MonsterBookSortList : MonoBehaviour {

	// 0:ソート 1:昇順降順 2:絞り込み
	[SerializeField] UIGrid[] m_Grids;
	[SerializeField] Transform m_CursorSort;
	[SerializeField] Transform m_CursorOrder;

	private ConfigModel.Param.SortTypeMonsterBook m_SortType;
	private ConfigModel.Param.SortOrder m_SortOrder;
	/// <summary>
	/// SetFilterTypes replaces this with a copy, so toggling filters here leaves the caller's list
	/// untouched.
	/// </summary>
	private List<ConfigModel.Param.FilterTypeMonsterBook> m_FilterTypes = new List<ConfigModel.Param.FilterTypeMonsterBook>();
	private Action<ConfigModel.Param.SortTypeMonsterBook, ConfigModel.Param.SortOrder, List<ConfigModel.Param.FilterTypeMonsterBook>> m_CloseHandler;

	// ============================================
	// public

	public void Setup() {
		gameObject.SetActive(true);

		UpdateMenu();
	}

	public void Close() {
		gameObject.SetActive(false);
	}

	public void SetSortType(ConfigModel.Param.SortTypeMonsterBook sortType) {
		m_SortType = sortType;
	}

	public void SetSortOrder(ConfigModel.Param.SortOrder sortOrder) {
		m_SortOrder = sortOrder;
	}

	public void SetFilterTypes(List<ConfigModel.Param.FilterTypeMonsterBook> filterTypes) {
		m_FilterTypes = new List<ConfigModel.Param.FilterTypeMonsterBook>(filterTypes);
	}

	public void SetCloseHandler(Action<ConfigModel.Param.SortTypeMonsterBook, ConfigModel.Param.SortOrder, List<ConfigModel.Param.FilterTypeMonsterBook>> changeClose) {
		m_CloseHandler = changeClose;
	}

	// ============================================
	// Default

	private void Awake() {
		// The dialog starts hidden until Setup shows it.
		Close();
	}

	// ============================================
	// UI

	private void UpdateMenu() {
		// ソート
		Transform sortTrans = m_Grids[0].transform.Find(((int)m_SortType).ToString("D2"));
		// The cursor moves to the grid child named by the sort value in two digits, so value 3
		// finds "03". If no child matches, the cursor stays where it was.
		if (sortTrans) {
			m_CursorSort.transform.position = sortTrans.position;
		}
		// Order buttons are named from one, so order value 0 looks for "01". OnButtonOrder
		// subtracts the one back.
		Transform orderTrans = m_Grids[1].transform.Find(((int)(m_SortOrder + 1)).ToString("D2"));
		if (orderTrans) {
			m_CursorOrder.transform.position = orderTrans.position;
		}
		// 絞り込み (ボタン名 = 値, 子の "Check" が選択中の印)
		foreach (Transform button in m_Grids[2].transform) {
			Transform check = button.Find("Check");
			if (check) {
				// A button's name, read through Atoi, is its filter value. Its Check child shows
				// whether that value is in the list.
				var filterType = (ConfigModel.Param.FilterTypeMonsterBook)button.name.Atoi();
				check.gameObject.SetActive(m_FilterTypes.Contains(filterType));
			}
		}
	}

	private void OnButtonSort(GameObject gameObject) {
		var sortType = (ConfigModel.Param.SortTypeMonsterBook)gameObject.name.Atoi();
		if (sortType.IsDefined()) {
			m_SortType = sortType;
			UpdateMenu();
		}
	}

	private void OnButtonOrder(GameObject gameObject) {
		var sortOrder = (ConfigModel.Param.SortOrder)(gameObject.name.Atoi() - 1);
		if (sortOrder.IsDefined()) {
			m_SortOrder = sortOrder;
			UpdateMenu();
		}
	}

	private void OnButtonFilter(GameObject gameObject) {
		var filterType = (ConfigModel.Param.FilterTypeMonsterBook)gameObject.name.Atoi();
		if (filterType.IsDefined()) {
			// Remove fails when the filter is absent, so each press toggles it on or off.
			if (!m_FilterTypes.Remove(filterType)) {
				m_FilterTypes.Add(filterType);
			}
			UpdateMenu();
		}
	}

	private void OnButtonOk(GameObject gameObject) {
		Close();
		Util.SafeInvoke(m_CloseHandler, m_SortType, m_SortOrder, m_FilterTypes);
	}

	private void OnButtonBack(GameObject gameObject) {
		Close();
	}
}
