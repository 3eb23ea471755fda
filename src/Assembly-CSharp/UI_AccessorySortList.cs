/*
 * Lets the player pick a sort key, a sort order, type filters, passive-skill filters and a
 * wearable-only flag for an accessory list, then hands the choices back through a callback. Open
 * copies the caller's defaults into fields and paints each button from them. OnButton then routes
 * each click by the clicked object's name, editing those fields and moving the cursors. Skill
 * filters work on two levels: group buttons under m_SkillButtonsRoot open a pooled sub-menu of
 * that group's subgroups, whose rows edit m_SelectedSkillFilterIds, and closing the menu repaints
 * that group's button. Pressing OK packs the fields into a ParamOnSortListCloseAccessory for the
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_AccessorySortList : MonoBehaviour
{
	/// <summary>
	/// Display state of one skill-group button, computed by GetSkillFilterMode from how many of the
	/// group's subgroups are selected: ON for some, OFF for none, ALL for every one.
	/// </summary>
	public enum SkillFilterMode
	{
		ON = 0,
		OFF = 1,
		ALL = 2
	}

	[SerializeField] private UISprite m_SpriteCursorType;

	[SerializeField] private UISprite m_SpriteCursorOrder;

	[SerializeField] private UIButton m_ButtonOrderAsc;

	[SerializeField] private UIButton m_ButtonOrderDesc;

	[SerializeField] private Transform m_FilterButtonsRoot;

	[SerializeField] private Transform m_SortButtonsRoot;

	[SerializeField] private Transform m_SkillButtonsRoot;

	[SerializeField] private GameObject m_ButtonSortFavorite;

	[SerializeField] private GameObject m_SkillMenu;

	[SerializeField] private UILabel m_SkillMenu_GroupTitle;

	[SerializeField] private UISprite m_SkillMenu_GroupIcon;

	[SerializeField] private GameObject m_SkillMenu_ItemPrefab;

	[SerializeField] private UIPanel m_SkillMenu_ListItemRoot;

	/// <summary>
	/// Group id the open skill menu shows; CloseSkillMenu uses it to find which group button to
	/// repaint.
	/// </summary>
	private int m_SkillMenu_GroupId;

	[SerializeField] private UI_Toggle m_Toggle_WearableOnly;

	[SerializeField] private GameObject m_CheckBoxesRoot;

	[SerializeField] private Transform m_PositionSkillButtonsRoot_EditList;

	[SerializeField] private Transform m_PositionSkillButtonsRoot_EquipList;

	private ConfigModel.Param.SortTypeAccessory m_SortType;

	private ConfigModel.Param.SortOrderAccessory m_SortOrder;

	/// <summary>
	/// Filter types currently listed; a listed type has the "Label OFF" on its button shown.
	/// </summary>
	private List<ConfigModel.Param.FilterTypeAccessory> m_FilterTypes;

	private List<UI_AccessoryPassiveSkillListItem> m_SkillListItems = new List<UI_AccessoryPassiveSkillListItem>();

	/// <summary>
	/// Selected subgroup ids across all skill groups; OnSelectSkill keeps the list free of
	/// duplicates.
	/// </summary>
	private List<int> m_SelectedSkillFilterIds;

	private Action<UI_AccessoryListBase.ParamOnSortListCloseAccessory> m_OnClose;

	/// <summary>
	/// Wearable-only choice, flipped by the toggle button and returned on OK.
	/// </summary>
	private bool wearableOnlyFlag;

	public void SetUp(List<AccessoryModel.Param> accessories)
	{
	}

	public void Open(ConfigModel.Param.SortTypeAccessory defaultSortType, ConfigModel.Param.SortOrderAccessory defaultSortOrder, List<ConfigModel.Param.FilterTypeAccessory> defaultFilterTypes, List<int> defaultPassiveSkillFilterIds, bool showWearableOnly, Action<UI_AccessoryListBase.ParamOnSortListCloseAccessory> onClose)
	{
		m_SortType = defaultSortType;
		m_SortOrder = defaultSortOrder;
		// Copies, so edits made in this view leave the caller's default lists untouched.
		m_FilterTypes = new List<ConfigModel.Param.FilterTypeAccessory>(defaultFilterTypes);
		m_SelectedSkillFilterIds = new List<int>(defaultPassiveSkillFilterIds);
		m_OnClose = onClose;
		Transform[] sortButtons = GetChildButtons(m_SortButtonsRoot);
		foreach (Transform sortButton in sortButtons)
		{
			// Only the child named "Button Sort " plus the current sort type's enum name gets the
			// cursor; with no match the cursor stays where it was.
			if (sortButton.name == "Button Sort " + m_SortType)
			{
				// Adding the root's local offset to the button's own gives the button's position
				// in the root's parent space, which is where the cursor is placed.
				m_SpriteCursorType.transform.localPosition = m_SortButtonsRoot.localPosition + sortButton.localPosition;
			}
		}
		Transform[] filterButtons = GetChildButtons(m_FilterButtonsRoot);
		foreach (Transform filterButton in filterButtons)
		{
			// Every child of the filter root must be named "Button Filter " plus a
			// FilterTypeAccessory member name; for "Button Filter X" the remainder X is parsed,
			// and Enum.Parse throws on an unknown name.
			string filterTypeName = filterButton.name.Replace("Button Filter ", string.Empty);
			ConfigModel.Param.FilterTypeAccessory filterTypeAccessory = (ConfigModel.Param.FilterTypeAccessory)Enum.Parse(typeof(ConfigModel.Param.FilterTypeAccessory), filterTypeName);
			// A type present in m_FilterTypes gets isOn false, which shows its "Label OFF".
			SetFilterButton(filterButton.gameObject, !m_FilterTypes.Contains(filterTypeAccessory));
			filterButton.gameObject.SetActive(true);
		}
		SetAllSkillFilterButtons();
		switch (m_SortOrder)
		{
		case ConfigModel.Param.SortOrderAccessory.Asc:
		// Any order value other than Desc places the cursor on the ascending button.
		default:
			m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderAsc.transform.localPosition;
			break;
		case ConfigModel.Param.SortOrderAccessory.Desc:
			m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderDesc.transform.localPosition;
			break;
		}
		wearableOnlyFlag = showWearableOnly;
		m_Toggle_WearableOnly.SetValid(wearableOnlyFlag);
	}

	/// <summary>
	/// Moves the skill button block under one of two anchors and zeroes its local position so it
	/// sits exactly on that anchor; the check boxes show only with the equip-list anchor.
	/// </summary>
	public void SetShowWearableOnlyOption(bool enable)
	{
		if (enable)
		{
			m_SkillButtonsRoot.parent = m_PositionSkillButtonsRoot_EquipList;
			m_SkillButtonsRoot.localPosition = Vector3.zero;
			m_CheckBoxesRoot.SetActive(true);
		}
		else
		{
			m_SkillButtonsRoot.parent = m_PositionSkillButtonsRoot_EditList;
			m_SkillButtonsRoot.localPosition = Vector3.zero;
			m_CheckBoxesRoot.SetActive(false);
		}
	}

	public void Close()
	{
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Dispatches on the clicked object's name: exact names are handled by the switch and return,
	/// and any other name falls through to the prefix checks for skill-group, sort and filter
	/// buttons.
	/// </summary>
	public void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button OK":
			// When exactly three of the listed filter types are rarity filters, a message dialog
			// is shown instead and the callback is not run.
			if (CountRarityFilter() == 3)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SORT_FILTER_SELECTED_ALL_RARITY), null, false);
			}
			else if (m_OnClose != null)
			{
				// The lists are handed over as the field references, so the callback receives the
				// selections edited in this view.
				UI_AccessoryListBase.ParamOnSortListCloseAccessory paramOnSortListCloseAccessory = new UI_AccessoryListBase.ParamOnSortListCloseAccessory();
				paramOnSortListCloseAccessory.type = m_SortType;
				paramOnSortListCloseAccessory.order = m_SortOrder;
				paramOnSortListCloseAccessory.filters = m_FilterTypes;
				paramOnSortListCloseAccessory.skillFilters = m_SelectedSkillFilterIds;
				paramOnSortListCloseAccessory.showWearableOnly = wearableOnlyFlag;
				// OK does not deactivate the view itself; closing is left to the callback.
				m_OnClose(paramOnSortListCloseAccessory);
			}
			return;
		case "Button Back":
			Close();
			return;
		case "Button Back SkillMenu":
			CloseSkillMenu();
			return;
		case "Button Order Asc":
			m_SortOrder = ConfigModel.Param.SortOrderAccessory.Asc;
			m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderAsc.transform.localPosition;
			return;
		case "Button Order Desc":
			m_SortOrder = ConfigModel.Param.SortOrderAccessory.Desc;
			m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderDesc.transform.localPosition;
			return;
		case "Button SkillFilters AllOn":
			SetAllSkillFilters(true);
			return;
		case "Button SkillFilters AllOff":
			SetAllSkillFilters(false);
			return;
		case "Button Skill AllOn":
			SetAllSkillListItems(true);
			return;
		case "Button Skill AllOff":
			SetAllSkillListItems(false);
			return;
		case "Toggle WearableOnly":
			wearableOnlyFlag = !wearableOnlyFlag;
			m_Toggle_WearableOnly.SetValid(wearableOnlyFlag);
			return;
		}
		// "Button Skill AllOn" and "Button Skill AllOff" share this prefix but are caught by the
		// switch first; any other name reaching here must end in an integer group id or int.Parse
		// throws.
		if (buttonObj.name.Contains("Button Skill "))
		{
			int groupId = int.Parse(buttonObj.name.Replace("Button Skill ", string.Empty));
			OpenSkillMenu(groupId);
		}
		if (buttonObj.name.Contains("Button Sort "))
		{
			string sortTypeName = buttonObj.name.Replace("Button Sort ", string.Empty);
			m_SortType = (ConfigModel.Param.SortTypeAccessory)Enum.Parse(typeof(ConfigModel.Param.SortTypeAccessory), sortTypeName);
			m_SpriteCursorType.transform.localPosition = m_SortButtonsRoot.localPosition + buttonObj.transform.localPosition;
		}
		if (!buttonObj.name.Contains("Button Filter "))
		{
			return;
		}
		string filterTypeName = buttonObj.name.Replace("Button Filter ", string.Empty);
		ConfigModel.Param.FilterTypeAccessory filterTypeAccessory = (ConfigModel.Param.FilterTypeAccessory)Enum.Parse(typeof(ConfigModel.Param.FilterTypeAccessory), filterTypeName);
		// Each click toggles membership: removing a type hides its "Label OFF", and adding it
		// shows the label.
		if (m_FilterTypes.Contains(filterTypeAccessory))
		{
			m_FilterTypes.Remove(filterTypeAccessory);
			SetFilterButton(buttonObj, true);
		}
		else
		{
			m_FilterTypes.Add(filterTypeAccessory);
			SetFilterButton(buttonObj, false);
		}
	}

	/// <summary>
	/// Shows the "Label OFF" child only when isOn is false; other children are left alone.
	/// </summary>
	private void SetFilterButton(GameObject buttonObj, bool isOn)
	{
		foreach (Transform item in buttonObj.transform)
		{
			if (item.name == "Label OFF")
			{
				item.gameObject.SetActive(!isOn);
			}
		}
	}

	private void SetSkillFilterButton(Transform buttonObj, SkillFilterMode mode)
	{
		// Only ON uses the "btn_normal3" sprite and only OFF shows "Label OFF", so ALL shows the
		// plain sprite with no label.
		buttonObj.GetComponent<UISprite>().SetSprite((mode != SkillFilterMode.ON) ? "btn_normal" : "btn_normal3", false);
		foreach (Transform item in buttonObj.transform)
		{
			if (item.name == "Label OFF")
			{
				item.gameObject.SetActive(mode == SkillFilterMode.OFF);
			}
		}
	}

	/// <summary>
	/// Fills the skill sub-menu for one group from the passive skill master and shows it; an
	/// unknown group id returns early, leaving the menu and m_SkillMenu_GroupId unchanged.
	/// </summary>
	private void OpenSkillMenu(int groupId)
	{
		PassiveSkillModel.PassiveSkillGroup groupData = Singleton<GlobalDataManager>.I.m_PassiveSkillGroupMaster.GetGroupData(groupId);
		if (groupData == null)
		{
			return;
		}
		m_SkillMenu_GroupIcon.SetSprite(groupData.GetIconPath(), false);
		m_SkillMenu_GroupTitle.text = groupData.name;
		Util.ClearPanelScroll(m_SkillMenu_ListItemRoot, Vector3.zero);
		if (m_SkillListItems != null)
		{
			// Hides every pooled row first, so rows left over from a larger group stay hidden.
			for (int i = 0; i < m_SkillListItems.Count; i++)
			{
				m_SkillListItems[i].gameObject.SetActive(false);
			}
		}
		PassiveSkillModel.PassiveSkillSubGroup[] subGroupArr = Singleton<GlobalDataManager>.I.m_PassiveSkillGroupMaster.GetSubGroupArr(groupId);
		for (int j = 0; j < subGroupArr.Length; j++)
		{
			PassiveSkillModel.PassiveSkillSubGroup passiveSkillSubGroup = subGroupArr[j];
			UI_AccessoryPassiveSkillListItem listItem;
			// Rows are pooled by index: row j is reused when it exists, otherwise a new one is
			// instantiated, wired to OnSelectSkill once and added, so the active rows form a
			// prefix of the pool.
			if (m_SkillListItems != null && m_SkillListItems.Count > j)
			{
				listItem = m_SkillListItems[j];
				listItem.gameObject.SetActive(true);
			}
			else
			{
				GameObject itemObject = (GameObject)UnityEngine.Object.Instantiate(m_SkillMenu_ItemPrefab);
				itemObject.transform.SetParent(m_SkillMenu_ListItemRoot.transform);
				itemObject.transform.rotation = Quaternion.identity;
				// Rotation and scale are reset after SetParent, which keeps world values by
				// default.
				itemObject.transform.localScale = Vector3.one;
				listItem = itemObject.GetComponent<UI_AccessoryPassiveSkillListItem>();
				listItem.Init(OnSelectSkill);
				m_SkillListItems.Add(listItem);
			}
			// Rows step down 80 units from y=206: row 0 sits at 206, row 1 at 126 and row 2 at 46.
			listItem.transform.localPosition = new Vector3(0f, 206f - 80f * (float)j, 0f);
			// Each row starts checked when its subgroup id is already selected.
			bool selected = m_SelectedSkillFilterIds.Contains(passiveSkillSubGroup.subGroupId);
			listItem.Setup(passiveSkillSubGroup.name, passiveSkillSubGroup.subGroupId, selected);
		}
		m_SkillMenu_GroupId = groupId;
		m_SkillMenu.SetActive(true);
	}

	/// <summary>
	/// Callback from a sub-menu row; adding an id already present or removing one that is absent
	/// changes nothing.
	/// </summary>
	public void OnSelectSkill(bool selected, int selectedId)
	{
		if (selected)
		{
			if (!m_SelectedSkillFilterIds.Contains(selectedId))
			{
				m_SelectedSkillFilterIds.Add(selectedId);
			}
		}
		else if (m_SelectedSkillFilterIds.Contains(selectedId))
		{
			m_SelectedSkillFilterIds.Remove(selectedId);
		}
	}

	/// <summary>
	/// Counts how many listed filter types the config classifies as rarity filters.
	/// </summary>
	private int CountRarityFilter()
	{
		return m_FilterTypes.Where((ConfigModel.Param.FilterTypeAccessory w) => ConfigModel.Param.IsRarityFilter_Of_FilterTypeAccessory(w)).Count();
	}

	/// <summary>
	/// Only the button of the group that was open is repainted, because the sub-menu rows belong to
	/// that group alone; if no child has that name, nothing is repainted, and the menu is hidden in
	/// either case.
	/// </summary>
	private void CloseSkillMenu()
	{
		Transform[] childButtons = GetChildButtons(m_SkillButtonsRoot);
		string buttonName = "Button Skill " + m_SkillMenu_GroupId;
		int index = 0;
		while (index < childButtons.Length)
		{
			Transform skillButton = childButtons[index];
			if (!(skillButton.name == buttonName))
			{
				index++;
				continue;
			}
			SetSkillFilterButton(skillButton, GetSkillFilterMode(m_SkillMenu_GroupId));
			break;
		}
		m_SkillMenu.SetActive(false);
	}

	/// <summary>
	/// Repaints every group button from the current selection; each child of m_SkillButtonsRoot
	/// must be named "Button Skill " plus an integer group id.
	/// </summary>
	private void SetAllSkillFilterButtons()
	{
		foreach (Transform item in GetChildButtons(m_SkillButtonsRoot))
		{
			int groupId = int.Parse(item.name.Replace("Button Skill ", string.Empty));
			SetSkillFilterButton(item, GetSkillFilterMode(groupId));
		}
	}

	/// <summary>
	/// Counts how many of the group's subgroup ids are selected. With 3 subgroups, 0 selected gives
	/// OFF, 1 or 2 give ON, and 3 give ALL; a group with no subgroups matches 0 == 0 and yields
	/// ALL.
	/// </summary>
	private SkillFilterMode GetSkillFilterMode(int groupId)
	{
		SkillFilterMode result = SkillFilterMode.OFF;
		PassiveSkillModel.PassiveSkillSubGroup[] subGroupArr = Singleton<GlobalDataManager>.I.m_PassiveSkillGroupMaster.GetSubGroupArr(groupId);
		int selectedCount = 0;
		for (int i = 0; i < subGroupArr.Length; i++)
		{
			int item = subGroupArr[i].subGroupId;
			if (m_SelectedSkillFilterIds.Contains(item))
			{
				selectedCount++;
			}
		}
		if (selectedCount == subGroupArr.Length)
		{
			result = SkillFilterMode.ALL;
		}
		else if (selectedCount > 0)
		{
			result = SkillFilterMode.ON;
		}
		return result;
	}

	/// <summary>
	/// Selecting all replaces the field with the list the master returns of every subgroup id, and
	/// deselecting clears the field's list. Buttons are then set straight to ALL or OFF without
	/// recounting.
	/// </summary>
	private void SetAllSkillFilters(bool selected)
	{
		if (selected)
		{
			m_SelectedSkillFilterIds = Singleton<GlobalDataManager>.I.m_PassiveSkillGroupMaster.GetAllSubGroupIds();
		}
		else
		{
			m_SelectedSkillFilterIds.Clear();
		}
		foreach (Transform item in GetChildButtons(m_SkillButtonsRoot))
		{
			SkillFilterMode mode = ((!selected) ? SkillFilterMode.OFF : SkillFilterMode.ALL);
			SetSkillFilterButton(item, mode);
		}
	}

	/// <summary>
	/// Applies the choice to the visible sub-menu rows through each row's OnSelect. It stops at the
	/// first inactive row because active rows form a prefix of the pool; when the menu itself is
	/// hidden, the first row is not active in the hierarchy and nothing changes.
	/// </summary>
	private void SetAllSkillListItems(bool selected)
	{
		for (int i = 0; i < m_SkillListItems.Count; i++)
		{
			UI_AccessoryPassiveSkillListItem listItem = m_SkillListItems[i];
			if (!listItem.gameObject.activeInHierarchy)
			{
				break;
			}
			listItem.OnSelect(selected);
		}
	}

	/// <summary>
	/// Snapshots the parent's direct children in sibling order.
	/// </summary>
	private Transform[] GetChildButtons(Transform parent)
	{
		Transform[] childButtons = new Transform[parent.childCount];
		for (int i = 0; i < parent.childCount; i++)
		{
			childButtons[i] = parent.GetChild(i);
		}
		return childButtons;
	}
}
