/*
 * Drives a sort-and-filter panel for a unit list. Open seeds working copies and untouched
 * snapshots of the sort type, sort order and filter list, then restyles the panel's buttons from
 * them. Button presses arrive by name through OnButton and the per-category open handlers, and
 * each press edits the working values. A sub-window shows one category of filter buttons at a
 * time. m_FilterTypes holds the filter types that are switched off, and any category with an entry
 * there swaps its opener button to a second variant. OK hands the working values to the callback
 * unless some category is entirely switched off, while Back hands over the snapshots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static ConfigModel;
using UnityEngine;

public class UI_UnitSortList : MonoBehaviour
{
	/// <summary>
	/// Filter sub-window categories; SetAllOpenFilterWindowButtons casts 0..4 to these values, so
	/// their order ties each value to its button group.
	/// </summary>
	private enum SubWindowMode
	{
		WEAPON,
		RARITY,
		TRIBE,
		EVENT,
		ELEMENT,
		MAX
	}

	[SerializeField]
	private UISprite m_SpriteCursorType;

	[SerializeField]
	private UISprite m_SpriteCursorOrder;

	[SerializeField]
	private UIButton m_ButtonOrderAsc;

	[SerializeField]
	private UIButton m_ButtonOrderDesc;

	[SerializeField]
	private GameObject m_ObjSortButtons;

	/// <summary>
	/// Filter sub-window that SetSubWindow shows and OnCloseFilterWindowButton hides.
	/// </summary>
	[SerializeField]
	private GameObject window2;

	/// <summary>
	/// Each category has a pair of opener buttons: the first is shown while no filter of that
	/// category is switched off, the second while at least one is (see SetOpenFilterWindowButton).
	/// </summary>
	[SerializeField]
	private GameObject button1OpenFilterWeaponWindow;

	[SerializeField]
	private GameObject button2OpenFilterWeaponWindow;

	[SerializeField]
	private GameObject button1OpenFilterRarityWindow;

	[SerializeField]
	private GameObject button2OpenFilterRarityWindow;

	[SerializeField]
	private GameObject button1OpenFilterTribeWindow;

	[SerializeField]
	private GameObject button2OpenFilterTribeWindow;

	[SerializeField]
	private GameObject button1OpenFilterEventWindow;

	[SerializeField]
	private GameObject button2OpenFilterEventWindow;

	[SerializeField]
	private GameObject button1OpenFilterElementWindow;

	[SerializeField]
	private GameObject button2OpenFilterElementWindow;

	[SerializeField]
	private GameObject filterWeaponButtons;

	/// <summary>
	/// The list counts are the totals the IsAllFiltering checks compare against, and All On/All Off
	/// restyle exactly the buttons in these lists.
	/// </summary>
	[SerializeField]
	private List<GameObject> buttonFilterWeapon = new List<GameObject>();

	[SerializeField]
	private GameObject filterRarityButtons;

	[SerializeField]
	private List<GameObject> buttonFilterRarity = new List<GameObject>();

	[SerializeField]
	private GameObject filterTribeButtons;

	[SerializeField]
	private List<GameObject> buttonFilterTribe = new List<GameObject>();

	[SerializeField]
	private GameObject filterEventButtons;

	[SerializeField]
	private List<GameObject> buttonFilterEvent = new List<GameObject>();

	[SerializeField]
	private GameObject filterElementButtons;

	[SerializeField]
	private List<GameObject> buttonFilterElement = new List<GameObject>();

	[SerializeField]
	private UI_Toggle m_ToggleShowFavoriteOnly;

	private Param.SortTypeCharacter m_SortType;

	private Param.SortOrder m_SortOrder;

	/// <summary>
	/// Snapshots taken in Open and handed back unchanged by the Back button.
	/// </summary>
	private Param.SortTypeCharacter m_SortTypeOld;

	private Param.SortOrder m_SortOrderOld;

	/// <summary>
	/// Filter types currently switched off: a type in this list draws its button gray with the
	/// Label OFF child shown.
	/// </summary>
	[SerializeField]
	private List<Param.FilterTypeCharacter> m_FilterTypes;

	private List<Param.FilterTypeCharacter> m_FilterTypesOld;

	private bool m_ShowFavoriteOnlyOld;

	/// <summary>
	/// Receives the sort type, order, filter list and favourite-only flag when OK or Back is
	/// pressed.
	/// </summary>
	private Action<Param.SortTypeCharacter, Param.SortOrder, List<Param.FilterTypeCharacter>, bool> m_OnClose;

	[SerializeField]
	private GameObject m_NewButton;

	/// <summary>
	/// Category last opened by SetSubWindow; it chooses which group All On/All Off and the close
	/// handler act on.
	/// </summary>
	[SerializeField]
	private SubWindowMode m_subWindowMode;

	public void Open(Param.SortTypeCharacter defaultSortType, Param.SortOrder defaultSortOrder, List<Param.FilterTypeCharacter> defaultFilterTypes, Action<Param.SortTypeCharacter, Param.SortOrder, List<Param.FilterTypeCharacter>, bool> onClose)
	{
		// Working and snapshot values start equal; only the working ones are changed by button
		// presses.
		m_SortType = (m_SortTypeOld = defaultSortType);
		m_SortOrder = (m_SortOrderOld = defaultSortOrder);
		// Two separate copies, so editing the working list alters neither the caller's list nor
		// the snapshot that Back returns.
		m_FilterTypes = new List<Param.FilterTypeCharacter>(defaultFilterTypes);
		m_FilterTypesOld = new List<Param.FilterTypeCharacter>(defaultFilterTypes);
		// The favourite-only snapshot comes from the stored config rather than from an argument.
		m_ShowFavoriteOnlyOld = Singleton<GlobalDataManager>.I.m_Config.showFavoriteCharaOnly;
		m_OnClose = onClose;
		// The extra button is shown only when dummyOpen is set.
		m_NewButton.gameObject.SetActive(Singleton<GlobalDataManager>.I.dummyOpen);
		// Passing true includes inactive children, so buttons inside hidden sub-window groups are
		// styled too.
		using (List<UIButtonMessage>.Enumerator enumerator = new List<UIButtonMessage>((IEnumerable<UIButtonMessage>)base.gameObject.GetComponentsInChildren<UIButtonMessage>(true)).GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UIButtonMessage button = enumerator.Current;
				// Matches by full name, e.g. "Button Sort X" when m_SortType prints as X; the
				// cursor goes to the container's offset plus the button's.
				if (button.name == "Button Sort " + m_SortType)
				{
					m_SpriteCursorType.transform.localPosition = m_ObjSortButtons.transform.localPosition + button.transform.localPosition;
				}
				// The text after the prefix must be a FilterTypeCharacter member name or
				// Enum.Parse throws; "Button Filter2 " names do not contain "Button Filter "
				// because the 2 breaks the match, so at most one of the two prefixes applies to a
				// button.
				if (button.name.Contains("Button Filter "))
				{
					string filterName = button.name.Replace("Button Filter ", string.Empty);
					Param.FilterTypeCharacter filterType = (Param.FilterTypeCharacter)(int)Enum.Parse(typeof(Param.FilterTypeCharacter), filterName);
					// Drawn on (white) unless the type is in the switched-off list.
					SetFilterButton(button.gameObject, !m_FilterTypes.Contains(filterType));
				}
				if (!button.name.Contains("Button Filter2 "))
				{
					continue;
				}
				string filter2Name = button.name.Replace("Button Filter2 ", string.Empty);
				Param.FilterTypeCharacter filter2Type = (Param.FilterTypeCharacter)(int)Enum.Parse(typeof(Param.FilterTypeCharacter), filter2Name);
				SetFilterButton(button.gameObject, !m_FilterTypes.Contains(filter2Type));
			}
		}
		// Any order other than Desc places the cursor on the Asc button.
		switch (m_SortOrder)
		{
		case Param.SortOrder.Desc:
			m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderDesc.transform.localPosition;
			break;
		case Param.SortOrder.Asc:
		default:
			m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderAsc.transform.localPosition;
			break;
		}
		// The toggle is optional; without it, the favourite-only flag reported on OK is false.
		if (m_ToggleShowFavoriteOnly != null)
		{
			m_ToggleShowFavoriteOnly.IsValid = m_ShowFavoriteOnlyOld;
		}
		// Syncs all five opener-button pairs with the seeded filter list.
		SetAllOpenFilterWindowButtons();
	}

	public void Close()
	{
		// Only deactivates the panel; OK and Back invoke the callback without deactivating
		// anything here.
		base.gameObject.SetActive(false);
	}

	public void OnOpenFilterWeaponWindowButton(GameObject buttonObj)
	{
		SetSubWindow(SubWindowMode.WEAPON);
	}

	public void OnOpenFilterRarityWindowButton(GameObject buttonObj)
	{
		SetSubWindow(SubWindowMode.RARITY);
	}

	public void OnOpenFilterTribeWindowButton(GameObject buttonObj)
	{
		SetSubWindow(SubWindowMode.TRIBE);
	}

	public void OnOpenFilterEventWindowButton(GameObject buttonObj)
	{
		SetSubWindow(SubWindowMode.EVENT);
	}

	public void OnOpenFilterElementWindowButton(GameObject buttonObj)
	{
		SetSubWindow(SubWindowMode.ELEMENT);
	}

	/// <summary>
	/// Checks every category, not only the open one; if any category has all its buttons switched
	/// off, a notice is shown and the sub-window stays open.
	/// </summary>
	public void OnCloseFilterWindowButton(GameObject buttonObj)
	{
		if (IsAllFilteringInWeaponType())
		{
			// The empty callback means dismissing the dialog has no further effect.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SORT_FILTER_SELECTED_ALL), (Action<Dialog.Result>)delegate
			{
			}, false);
		}
		else if (IsAllFilteringInRarity())
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SORT_FILTER_SELECTED_ALL_RARITY), (Action<Dialog.Result>)delegate
			{
			}, false);
		}
		else if (IsAllFilteringTribe())
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SORT_FILTER_SELECTED_ALL_TRIBE), (Action<Dialog.Result>)delegate
			{
			}, false);
		}
		else if (IsAllFilteringEvent())
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SORT_FILTER_SELECTED_ALL_EVENT), (Action<Dialog.Result>)delegate
			{
			}, false);
		}
		else if (IsAllFilteringElement())
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SORT_FILTER_SELECTED_ALL_ELEMENT), (Action<Dialog.Result>)delegate
			{
			}, false);
		}
		else
		{
			// Only the current category's opener pair is refreshed here.
			SetOpenFilterWindowButton(m_subWindowMode);
			window2.SetActive(false);
		}
	}

	public void OnButton(GameObject buttonObj)
	{
		// Exact names are handled first and return; any other name falls through to the prefix
		// checks below.
		switch (buttonObj.name)
		{
		case "Button OK":
			// Same blocking checks as closing the sub-window: OK is refused while any category has
			// every button switched off.
			if (IsAllFilteringInWeaponType())
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SORT_FILTER_SELECTED_ALL), (Action<Dialog.Result>)delegate
				{
				}, false);
			}
			else if (IsAllFilteringInRarity())
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SORT_FILTER_SELECTED_ALL_RARITY), (Action<Dialog.Result>)delegate
				{
				}, false);
			}
			else if (IsAllFilteringTribe())
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SORT_FILTER_SELECTED_ALL_TRIBE), (Action<Dialog.Result>)delegate
				{
				}, false);
			}
			else if (IsAllFilteringEvent())
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SORT_FILTER_SELECTED_ALL_EVENT), (Action<Dialog.Result>)delegate
				{
				}, false);
			}
			else if (IsAllFilteringElement())
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SORT_FILTER_SELECTED_ALL_ELEMENT), (Action<Dialog.Result>)delegate
				{
				}, false);
			}
			else if (m_OnClose != null)
			{
				OnClose();
			}
			return;
		case "Button Back":
			if (m_OnClose != null)
			{
				// Back returns the values captured in Open, discarding all edits.
				m_OnClose(m_SortTypeOld, m_SortOrderOld, m_FilterTypesOld, m_ShowFavoriteOnlyOld);
			}
			return;
		// Order buttons set the working order and move the order cursor onto the pressed button.
		case "Button Order Asc":
			m_SortOrder = Param.SortOrder.Asc;
			m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderAsc.transform.localPosition;
			return;
		case "Button Order Desc":
			m_SortOrder = Param.SortOrder.Desc;
			m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderDesc.transform.localPosition;
			return;
		case "Button Reset Filter":
			// Clearing the list switches every filter back on.
			m_FilterTypes.Clear();
			foreach (UIButtonMessage button in base.gameObject.GetComponentsInChildren<UIButtonMessage>(true))
			{
				// Only "Button Filter " buttons are redrawn here; "Button Filter2 " buttons keep
				// their current look.
				if (button.name.Contains("Button Filter "))
				{
					SetFilterButton(button.gameObject, flag: true);
				}
			}
			SetAllOpenFilterWindowButtons();
			return;
		case "All On":
			SetAllSubWindowButtons(isSetOn: true);
			return;
		case "All Off":
			SetAllSubWindowButtons(isSetOn: false);
			return;
		}
		// A sort button's suffix is parsed like a filter name, so it must be a SortTypeCharacter
		// member name.
		if (buttonObj.name.Contains("Button Sort "))
		{
			string sortName = buttonObj.name.Replace("Button Sort ", string.Empty);
			m_SortType = (Param.SortTypeCharacter)(int)Enum.Parse(typeof(Param.SortTypeCharacter), sortName);
			m_SpriteCursorType.transform.localPosition = m_ObjSortButtons.transform.localPosition + buttonObj.transform.localPosition;
		}
		if (!buttonObj.name.Contains("Button Filter "))
		{
			return;
		}
		string filterName = buttonObj.name.Replace("Button Filter ", string.Empty);
		Param.FilterTypeCharacter filterType = (Param.FilterTypeCharacter)(int)Enum.Parse(typeof(Param.FilterTypeCharacter), filterName);
		// Toggle: a listed type is removed and drawn on, and an unlisted one is added and drawn
		// off. Pressing "Button Filter X" twice adds X, then removes it, leaving the list as
		// before.
		if (m_FilterTypes.Contains(filterType))
		{
			m_FilterTypes.Remove(filterType);
			SetFilterButton(buttonObj, flag: true);
		}
		else
		{
			m_FilterTypes.Add(filterType);
			SetFilterButton(buttonObj, flag: false);
		}
		// Refreshes all opener pairs, since the toggled type may belong to any category.
		SetAllOpenFilterWindowButtons();
	}

	private void OnClose()
	{
		// Defaults to false when no toggle is assigned.
		bool showFavoriteOnly = false;
		if (m_ToggleShowFavoriteOnly != null)
		{
			showFavoriteOnly = m_ToggleShowFavoriteOnly.IsValid;
		}
		// Passes the live m_FilterTypes list, not a copy, so later edits on this panel show
		// through in what the callback received.
		m_OnClose(m_SortType, m_SortOrder, m_FilterTypes, showFavoriteOnly);
	}

	private void SetSubWindow(SubWindowMode mode)
	{
		// Stored so that All On/All Off and the close handler know which category is open.
		m_subWindowMode = mode;
		// Every group is hidden first, so afterwards exactly one is visible (none for MAX).
		filterWeaponButtons.SetActive(value: false);
		filterRarityButtons.SetActive(value: false);
		filterTribeButtons.SetActive(value: false);
		filterEventButtons.SetActive(value: false);
		filterElementButtons.SetActive(value: false);
		switch (mode)
		{
		case SubWindowMode.WEAPON:
			filterWeaponButtons.SetActive(value: true);
			break;
		case SubWindowMode.RARITY:
			filterRarityButtons.SetActive(value: true);
			break;
		case SubWindowMode.TRIBE:
			filterTribeButtons.SetActive(value: true);
			break;
		case SubWindowMode.EVENT:
			filterEventButtons.SetActive(value: true);
			break;
		case SubWindowMode.ELEMENT:
			filterElementButtons.SetActive(value: true);
			break;
		}
		window2.SetActive(value: true);
	}

	private void SetAllOpenFilterWindowButtons()
	{
		// Loops 0..4, i.e. WEAPON through ELEMENT; MAX (5) is excluded.
		for (int i = 0; i < 5; i++)
		{
			SetOpenFilterWindowButton((SubWindowMode)i);
		}
	}

	private void SetOpenFilterWindowButton(SubWindowMode mode)
	{
		switch (mode)
		{
		case SubWindowMode.WEAPON:
			// Any switched-off weapon filter swaps the pair to its second button.
			if (CountWeaponTypeFilter() > 0)
			{
				button1OpenFilterWeaponWindow.SetActive(value: false);
				button2OpenFilterWeaponWindow.SetActive(value: true);
			}
			else
			{
				button1OpenFilterWeaponWindow.SetActive(value: true);
				button2OpenFilterWeaponWindow.SetActive(value: false);
			}
			break;
		case SubWindowMode.RARITY:
			if (CountRarityFilter() > 0)
			{
				button1OpenFilterRarityWindow.SetActive(value: false);
				button2OpenFilterRarityWindow.SetActive(value: true);
			}
			else
			{
				button1OpenFilterRarityWindow.SetActive(value: true);
				button2OpenFilterRarityWindow.SetActive(value: false);
			}
			break;
		case SubWindowMode.TRIBE:
			if (CountTribeFilter() > 0)
			{
				button1OpenFilterTribeWindow.SetActive(value: false);
				button2OpenFilterTribeWindow.SetActive(value: true);
			}
			else
			{
				button1OpenFilterTribeWindow.SetActive(value: true);
				button2OpenFilterTribeWindow.SetActive(value: false);
			}
			break;
		case SubWindowMode.EVENT:
			if (CountEventFilter() > 0)
			{
				button1OpenFilterEventWindow.SetActive(value: false);
				button2OpenFilterEventWindow.SetActive(value: true);
			}
			else
			{
				button1OpenFilterEventWindow.SetActive(value: true);
				button2OpenFilterEventWindow.SetActive(value: false);
			}
			break;
		case SubWindowMode.ELEMENT:
			if (CountElementFilter() > 0)
			{
				button1OpenFilterElementWindow.SetActive(value: false);
				button2OpenFilterElementWindow.SetActive(value: true);
			}
			else
			{
				button1OpenFilterElementWindow.SetActive(value: true);
				button2OpenFilterElementWindow.SetActive(value: false);
			}
			break;
		}
	}

	private void SetFilterButton(GameObject buttonObj, bool flag)
	{
		// Buttons whose names contain Berserker are hidden and left unstyled unless dammyOpen is
		// set; RuneSaber buttons likewise depend on dummyOpen.
		if (!Singleton<GlobalDataManager>.I.dammyOpen && buttonObj.name.Contains(Param.FilterTypeWeapon.Berserker.ToString()))
		{
			buttonObj.gameObject.SetActive(value: false);
			return;
		}
		if (!Singleton<GlobalDataManager>.I.dummyOpen && buttonObj.name.Contains(Param.FilterTypeWeapon.RuneSaber.ToString()))
		{
			buttonObj.gameObject.SetActive(value: false);
			return;
		}
		// A flag of true means on: white, with Label OFF hidden. False means off: gray, with Label
		// OFF shown.
		Color color = (!flag) ? Color.gray : Color.white;
		UISprite sprite = buttonObj.GetComponent<UISprite>();
		sprite.color = color;
		// Iterating a Transform visits only its direct children, so deeper sprites keep their
		// color.
		foreach (Transform child in buttonObj.transform)
		{
			UISprite childSprite = child.GetComponent<UISprite>();
			if (childSprite != null)
			{
				childSprite.color = color;
			}
			if (child.name == "Label OFF")
			{
				child.gameObject.SetActive(!flag);
			}
		}
	}

	private int CountWeaponTypeFilter()
	{
		// Counts entries as stored, so a duplicate in the list passed to Open counts twice.
		return (from w in m_FilterTypes
			where Param.IsWeaponFilter_Of_FilterTypeCharacter(w)
			select w).Count();
	}

	private int CountRarityFilter()
	{
		return (from w in m_FilterTypes
			where Param.IsRarityFilter_Of_FilterTypeCharacter(w)
			select w).Count();
	}

	private int CountTribeFilter()
	{
		return (from w in m_FilterTypes
			where Param.IsTribeFilter_Of_FilterTypeCharacter(w)
			select w).Count();
	}

	private int CountEventFilter()
	{
		return (from w in m_FilterTypes
			where Param.IsEventFilter_Of_FilterTypeCharacter(w)
			select w).Count();
	}

	private int CountElementFilter()
	{
		return (from w in m_FilterTypes
			where Param.IsElementFilter_Of_FilterTypeCharacter(w)
			select w).Count();
	}

	private void SetAllSubWindowButtons(bool isSetOn)
	{
		// Ids are gathered per category and applied to m_FilterTypes after the switch.
		List<int> filterIds = new List<int>();
		switch (m_subWindowMode)
		{
		case SubWindowMode.WEAPON:
		{
			// Enumerable.Range(start, count) yields ids 1 through 10 here; RuneSaber's id is
			// appended only when dummyOpen is set.
			filterIds.AddRange(Enumerable.Range(1, 10));
			if (Singleton<GlobalDataManager>.I.dummyOpen)
			{
				filterIds.Add((int)Param.FilterTypeCharacter.RuneSaber);
			}
			// Every weapon button is restyled, though SetFilterButton may hide the Berserker or
			// RuneSaber ones instead.
			for (int l = 0; l < buttonFilterWeapon.Count; l++)
			{
				SetFilterButton(buttonFilterWeapon[l], isSetOn);
			}
			SetOpenFilterWindowButton(SubWindowMode.WEAPON);
			break;
		}
		case SubWindowMode.RARITY:
		{
			// Ids 11 through 20.
			filterIds.AddRange(Enumerable.Range(11, 10));
			for (int j = 0; j < buttonFilterRarity.Count; j++)
			{
				SetFilterButton(buttonFilterRarity[j], isSetOn);
			}
			SetOpenFilterWindowButton(SubWindowMode.RARITY);
			break;
		}
		case SubWindowMode.TRIBE:
		{
			// Ids 21 through 27.
			filterIds.AddRange(Enumerable.Range(21, 7));
			for (int n = 0; n < buttonFilterTribe.Count; n++)
			{
				SetFilterButton(buttonFilterTribe[n], isSetOn);
			}
			SetOpenFilterWindowButton(SubWindowMode.TRIBE);
			break;
		}
		case SubWindowMode.EVENT:
		{
			// Ids 28 through 32.
			filterIds.AddRange(Enumerable.Range(28, 5));
			for (int i = 0; i < buttonFilterEvent.Count; i++)
			{
				SetFilterButton(buttonFilterEvent[i], isSetOn);
			}
			SetOpenFilterWindowButton(SubWindowMode.EVENT);
			break;
		}
		case SubWindowMode.ELEMENT:
		{
			// Ids 40 through 45.
			filterIds.AddRange(Enumerable.Range(40, 6));
			for (int k = 0; k < buttonFilterElement.Count; k++)
			{
				SetFilterButton(buttonFilterElement[k], isSetOn);
			}
			SetOpenFilterWindowButton(SubWindowMode.ELEMENT);
			break;
		}
		}
		foreach (int filterId in filterIds)
		{
			Param.FilterTypeCharacter filterType = (Param.FilterTypeCharacter)filterId;
			// All On removes each id that is present and All Off adds each id that is missing, so
			// neither creates duplicates. For example, All Off with ids 11..20 and 12 already
			// listed adds the other nine.
			if (isSetOn && m_FilterTypes.Contains(filterType))
			{
				m_FilterTypes.Remove(filterType);
			}
			else if (!isSetOn && !m_FilterTypes.Contains(filterType))
			{
				m_FilterTypes.Add(filterType);
			}
		}
	}

	private bool IsAllFilteringInWeaponType()
	{
		// Without dummyOpen the target is one less than the button count, e.g. 11 weapon buttons
		// need 10 switched-off weapon filters to count as all.
		return (CountWeaponTypeFilter() == (Singleton<GlobalDataManager>.I.dummyOpen ? buttonFilterWeapon.Count : (buttonFilterWeapon.Count - 1))) ? true : false;
	}

	private bool IsAllFilteringInRarity()
	{
		// True when the number of switched-off rarity filters equals the number of rarity buttons;
		// the tribe, event and element checks below follow the same pattern.
		return (CountRarityFilter() == buttonFilterRarity.Count) ? true : false;
	}

	private bool IsAllFilteringTribe()
	{
		return (CountTribeFilter() == buttonFilterTribe.Count) ? true : false;
	}

	private bool IsAllFilteringEvent()
	{
		return (CountEventFilter() == buttonFilterEvent.Count) ? true : false;
	}

	private bool IsAllFilteringElement()
	{
		return (CountElementFilter() == buttonFilterElement.Count) ? true : false;
	}
}
