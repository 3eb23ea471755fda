/*
 * Builds one page of the weapon list. It filters and sorts the given weapons, works out the last
 * page and the current page, then creates that page's items in a grid and wires each to attach its
 * weapon on click. The sorted list, page numbers and created items stay in fields, which
 * UpdateSelectIcons and OnUpdatePageInfo read at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 武器一覧（ピースが使うが、どのピースにも無かったメンバー）
/// </summary>
public partial class UI_WeaponEditList : MonoBehaviour
{
	/// <summary>
	/// 武器一覧を作る。絞込み・ソートした武器のうち現在のページ分（3x3）のアイテムを生成する。
	/// showEquipedPage なら装備中武器のあるページを開く
	/// </summary>
	protected void SetupWeapoList(List<WeaponModel.Param> weapons, WeaponModel.Param equipedWeapon, List<UnitModel.Param> equipments, UnitModel.Param unit, bool showEquipedPage)
	{
		ClearList();
		m_SpriteCursor.gameObject.SetActive(false);

		// 絞込み・ソート
		Func<WeaponModel.Param, int> sortFunc = SortTypeToSortFunc(SortType);
		IEnumerable<WeaponModel.Param> filtered = weapons.Where(w => FilterWeapon(w));
		m_WeaponParamList = (SortOrder == ConfigModel.Param.SortOrder.Asc ? filtered.OrderBy(sortFunc) : filtered.OrderByDescending(sortFunc)).ToList();
		// m_IsFiltered is true when the filter dropped at least one weapon, while
		// m_TotalWeaponCount keeps the unfiltered count.
		m_IsFiltered = m_WeaponParamList.Count < weapons.Count;
		if (m_FilterActiveButtonObject != null)
		{
			m_FilterActiveButtonObject.SetActive(false);
		}
		m_LabelNoItem.gameObject.SetActive(m_WeaponParamList.Count == 0);

		// ページ
		m_TotalWeaponCount = weapons.Count;
		// m_MaxListPageNum is the last zero-based page index. With a page size of 9, 19 weapons
		// give 2, and 18 weapons give 2 reduced to 1 because they divide evenly; an empty list
		// stays at 0.
		m_MaxListPageNum = m_WeaponParamList.Count / LIST_VISIBLE_MAX;
		if (m_WeaponParamList.Count % LIST_VISIBLE_MAX == 0 && m_WeaponParamList.Count > 0)
		{
			m_MaxListPageNum--;
		}
		// The equipped weapon's page replaces the current page only when that weapon survived the
		// filter. Otherwise the previous m_CurrentListPageNum is kept, and either way it is
		// clamped into range.
		if (showEquipedPage && equipedWeapon != null)
		{
			int index = m_WeaponParamList.FindIndex(w => w.uwId == equipedWeapon.uwId);
			if (index >= 0)
			{
				m_CurrentListPageNum = index / LIST_VISIBLE_MAX;
			}
		}
		m_CurrentListPageNum = Mathf.Clamp(m_CurrentListPageNum, 0, m_MaxListPageNum);

		// 現在のページのアイテム生成
		int indexStart = m_CurrentListPageNum * LIST_VISIBLE_MAX;
		int indexEnd = Math.Min(indexStart + LIST_VISIBLE_MAX, m_WeaponParamList.Count);
		UI_WeaponEditListItem.InfoType infoType = GetItemInfoType();
		for (int i = indexStart; i < indexEnd; i++)
		{
			WeaponModel.Param weapon = m_WeaponParamList[i];
			UI_WeaponEditListItem item = UI_WeaponEditListItem.Create(m_WeaponList.transform);
			int cell = i - indexStart;
			// Cells fill row by row: the column steps 226 units right from -226 and the row steps
			// 116 units down from 100. With ROW_MAX of 3, cell 4 sits at (0, -16).
			item.transform.localPosition = new Vector3(-226 + 226 * (cell % ROW_MAX), 100 - 116 * (cell / ROW_MAX), 0);

			item.Open(weapon, true);
			item.PutLabel(infoType);
			UnitModel.Param equipedUnit = GetEquipedUnit(weapon, equipments);
			item.SetEquiped(equipedUnit != null, equipedUnit);
			item.LoadWeaponObject(this);
			// A click stores the chosen item and its weapon in fields, then attaches that weapon.
			item.m_OnClick = (selected) =>
			{
				m_WeaponListItemLast = selected;
				m_TempWeapon = selected.m_Weapon;
				OnAttachWeapon(selected.m_Weapon, true);
			};
			m_WeaponListItems.Add(item);
		}

		UpdateSelectIcons();
		OnUpdatePageInfo();
	}
}
