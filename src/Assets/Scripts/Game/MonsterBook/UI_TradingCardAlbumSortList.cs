/*
 * Lets the player pick a sort type and order for the trading card album. The caller sets the
 * current values and a close handler, Setup shows the panel and moves two cursors onto the
 * matching buttons, and taps change only the local copies. OK hides the panel and hands both
 * values to the handler, while Back hides it and reports nothing.
 */
using UnityEngine;
using System;
using MonsterBookExtension;


public class UI_TradingCardAlbumSortList : MonoBehaviour {

	[SerializeField] UIGrid[] m_Grids;
	[SerializeField] Transform m_CursorSort;
	[SerializeField] Transform m_CursorOrder;

	private ConfigModel.Param.SortTypeTradingCardAlbum m_SortType;
	private ConfigModel.Param.SortOrder m_SortOrder;
	private Action<ConfigModel.Param.SortTypeTradingCardAlbum, ConfigModel.Param.SortOrder> m_CloseHandler;

	// ============================================
	// public

	public void Setup() {
		gameObject.SetActive(true);

		UpdateMenu();
	}

	public void Close() {
		gameObject.SetActive(false);
	}

	public void SetSortType(ConfigModel.Param.SortTypeTradingCardAlbum sortType) {
		m_SortType = sortType;
	}

	public void SetSortOrder(ConfigModel.Param.SortOrder sortOrder) {
		m_SortOrder = sortOrder;
	}

	public void SetCloseHandler(Action<ConfigModel.Param.SortTypeTradingCardAlbum, ConfigModel.Param.SortOrder> changeClose) {
		m_CloseHandler = changeClose;
	}

	// ============================================
	// Default

	private void Awake() {
		Close();
	}

	// ============================================
	// UI

	private void UpdateMenu() {
		// ソート
		Transform sortTrans = m_Grids[0].transform.Find(((int)m_SortType).ToString("D2"));
		if (sortTrans) {
			m_CursorSort.transform.position = sortTrans.position;
		}
		// Order buttons are numbered from one, so order 0 is "01", and OnButtonOrder subtracts the
		// same one.
		Transform orderTrans = m_Grids[1].transform.Find(((int)(m_SortOrder + 1)).ToString("D2"));
		if (orderTrans) {
			m_CursorOrder.transform.position = orderTrans.position;
		}
	}

	private void OnButtonSort(GameObject gameObject) {
		// The button name is parsed as the sort value, and values not defined in the enum are
		// ignored.
		var sortType = (ConfigModel.Param.SortTypeTradingCardAlbum)gameObject.name.Atoi();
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

	private void OnButtonOk(GameObject gameObject) {
		Close();
		m_CloseHandler.SafeInvoke(m_SortType, m_SortOrder);
	}

	private void OnButtonBack(GameObject gameObject) {
		Close();
	}
}
