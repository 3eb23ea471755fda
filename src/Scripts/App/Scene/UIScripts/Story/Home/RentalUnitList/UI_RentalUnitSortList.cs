/*
 * Runs a sort-and-filter popup for the rental unit list. Open copies the caller's sort type, order
 * and filter list into working fields and into snapshot fields, then places the cursor sprites and
 * greys out the filter buttons for types already in the list. OnButton reads the clicked object's
 * name, parses enum names after fixed prefixes and updates the working state and visuals. OK
 * passes the working state to the callback unless every element filter is switched off. Back
 * passes the snapshots instead.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// レンタルユニット一覧ソート画面
/// TradingCard_AlbumListのソートUIを持っている
/// </summary>
public class UI_RentalUnitSortList : MonoBehaviour
{
	[SerializeField] UISprite m_SpriteCursorType;
	[SerializeField] UISprite m_SpriteCursorOrder;
	[SerializeField] UIButton m_ButtonOrderAsc;
	[SerializeField] UIButton m_ButtonOrderDesc;
	[SerializeField] GameObject m_ObjSortButtons;
	[SerializeField] GameObject filterElementButtons;
	[SerializeField] List<GameObject> buttonFilterElement = new List<GameObject>();
	/// <summary>
	/// The Old fields hold the values given to Open, so Back can return them unchanged.
	/// </summary>
	ConfigModel.Param.SortOrder 									m_SortOrder;
	ConfigModel.Param.SortOrder 									m_SortOrderOld;
	ConfigModel.Param.SortTypeTradingCardAlbum						m_SortType;
	ConfigModel.Param.SortTypeTradingCardAlbum						m_SortTypeOld;
	/// <summary>
	/// Holds the filter types switched off. Open replaces whatever the inspector assigned.
	/// </summary>
	[SerializeField] List<ConfigModel.Param.FilterTypeCharacter>	m_FilterTypes;
	List<ConfigModel.Param.FilterTypeCharacter>						m_FilterTypesOld;
	private Action<ConfigModel.Param.SortTypeTradingCardAlbum, ConfigModel.Param.SortOrder,
		List<ConfigModel.Param.FilterTypeCharacter>> m_OnClose;

	public void Open(ConfigModel.Param.SortTypeTradingCardAlbum defaultSortType, ConfigModel.Param.SortOrder defaultSortOrder, List<ConfigModel.Param.FilterTypeCharacter> defaultFilterTypes, Action<ConfigModel.Param.SortTypeTradingCardAlbum, ConfigModel.Param.SortOrder, List<ConfigModel.Param.FilterTypeCharacter>> onClose)
	{
		m_SortTypeOld = m_SortType = defaultSortType;
		m_SortOrderOld = m_SortOrder = defaultSortOrder;
		// These are two separate copies, so toggling filters changes neither the caller's list nor
		// the Back snapshot.
		m_FilterTypes = new List<ConfigModel.Param.FilterTypeCharacter>(defaultFilterTypes);
		m_FilterTypesOld = new List<ConfigModel.Param.FilterTypeCharacter>(defaultFilterTypes);
		m_OnClose = onClose;

		var buttonMessages = new List<UIButtonMessage>(gameObject.GetComponentsInChildren<UIButtonMessage>(true));
		foreach (var buttonMessage in buttonMessages)
		{
			if (buttonMessage.name == "Button Sort " + m_SortType)
			{
				// The sort buttons sit under m_ObjSortButtons, so the container's offset is added
				// to the button's local position.
				m_SpriteCursorType.transform.localPosition = m_ObjSortButtons.transform.localPosition + buttonMessage.transform.localPosition;
			}

			if (buttonMessage.name.Contains("Button Filter "))
			{
				var filterName = buttonMessage.name.Replace("Button Filter ", string.Empty);
				var filter = (ConfigModel.Param.FilterTypeCharacter)Enum.Parse(typeof(ConfigModel.Param.FilterTypeCharacter), filterName);
				// A type in the list is off, so the flag is inverted: listed types turn grey.
				SetFilterButton(buttonMessage.gameObject, !m_FilterTypes.Contains(filter));
			}
		}

		switch (m_SortOrder)
		{
		// An unexpected order value places the cursor on Asc, but m_SortOrder keeps that value.
		default:
		case ConfigModel.Param.SortOrder.Asc:
			m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderAsc.transform.localPosition;
			break;
		case ConfigModel.Param.SortOrder.Desc:
			m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderDesc.transform.localPosition;
			break;
		}
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	public void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button OK":
			// When every element filter is off, only a warning dialog opens. The callback is not
			// invoked and the screen stays as it is.
			if (IsAllFilteringElement())
			{
				//全部フィルタリング状態　警告出す
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SORT_FILTER_SELECTED_ALL_EVENT),
					(Dialog.Result ret) => {}, false);
			}
			else
			{
				if (m_OnClose != null)
				{
					//全部フィルタリング状態ではない
					OnClose();
				}
			}
			break;
		case "Button Back":
			// Back discards all changes and reports the values captured in Open.
			Util.SafeInvoke(m_OnClose, m_SortTypeOld, m_SortOrderOld, m_FilterTypesOld);
			break;
		case "Button Order Asc":
			m_SortOrder = ConfigModel.Param.SortOrder.Asc;
			m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderAsc.transform.localPosition;
			break;
		case "Button Order Desc":
			m_SortOrder = ConfigModel.Param.SortOrder.Desc;
			m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderDesc.transform.localPosition;
			break;
		case "All On":
			SetAllSubWindowButtons(true);
			break;
		case "All Off":
			SetAllSubWindowButtons(false);
			break;
		}

		// These name checks run after the switch, for any button whose name contains the prefix.
		// Enum.Parse throws if the rest of the name is not an enum member.
		if (buttonObj.name.Contains("Button Sort "))
		{
			var sortTypeName = buttonObj.name.Replace("Button Sort ", string.Empty);
			m_SortType = (ConfigModel.Param.SortTypeTradingCardAlbum)Enum.Parse(typeof(ConfigModel.Param.SortTypeTradingCardAlbum), sortTypeName);
			m_SpriteCursorType.transform.localPosition = m_ObjSortButtons.transform.localPosition + buttonObj.transform.localPosition;
		}

		if (buttonObj.name.Contains("Button Filter "))
		{
			var filterName = buttonObj.name.Replace("Button Filter ", string.Empty);
			var filter = (ConfigModel.Param.FilterTypeCharacter)Enum.Parse(typeof(ConfigModel.Param.FilterTypeCharacter), filterName);
			// Toggles one type: removing it turns the button white again, and adding it greys the
			// button out.
			if (m_FilterTypes.Contains(filter))
			{
				m_FilterTypes.Remove(filter);
				SetFilterButton(buttonObj, true);
			}
			else
			{
				m_FilterTypes.Add(filter);
				SetFilterButton(buttonObj, false);
			}
		}
	}

	void OnClose()
	{
		Util.SafeInvoke(m_OnClose, m_SortType, m_SortOrder, m_FilterTypes);
	}

	private void SetFilterButton(GameObject buttonObj, bool flag)
	{
		// A flag of true shows the button as on, in white. A flag of false greys it out and shows
		// its "Label OFF" child.
		var color = flag ? Color.white : Color.gray;
		var spriteBtn = buttonObj.GetComponent<UISprite>();
		spriteBtn.color = color;

		foreach (Transform child in buttonObj.transform)
		{
			var spriteIcon = child.GetComponent<UISprite>();

			if (spriteIcon != null)
			{
				spriteIcon.color = color;
			}

			if (child.name == "Label OFF")
			{
				child.gameObject.SetActive(!flag);
			}
		}
	}

	private int CountElementFilter()
	{
		return m_FilterTypes.Where(w => ConfigModel.Param.IsElementFilter_Of_FilterTypeCharacter(w)).Count();
	}

	private void SetAllSubWindowButtons(bool isSetOn)
	{
		var elementFilters = new List<int>();//要素属性リスト
		var filterTypeCharacterCountMax = 41;
		var filterTypeCharacterCount = 5;
		// Range(41, 5) yields 41, 42, 43, 44 and 45, which are cast to filter types below.
		elementFilters.AddRange(Enumerable.Range(filterTypeCharacterCountMax, filterTypeCharacterCount));//要素属性は全部で5
		//属性ボタンを視覚的に変える
		for (int i = 0, ie = buttonFilterElement.Count; i < ie; i++)
		{
			SetFilterButton(buttonFilterElement[i], isSetOn);
		}
		//属性フィルタリスト情報を変える
		for (int i = 0, ie = elementFilters.Count; i < ie; i++)
		{
			var stateNum = elementFilters[i];
			var state = (ConfigModel.Param.FilterTypeCharacter)stateNum;
			// All On removes each of these types from the list, and All Off adds each type that is
			// missing. The Contains checks keep the list free of duplicates.
			if (isSetOn && m_FilterTypes.Contains(state))
			{
				m_FilterTypes.Remove(state);
			}
			else if (!isSetOn && !m_FilterTypes.Contains(state))
			{
				m_FilterTypes.Add(state);
			}
		}
	}

	private bool IsAllFilteringElement()
	{
		//属性フィルタリングが5なら全部フィルタリング
		if (CountElementFilter() == buttonFilterElement.Count)
		{
			return true;
		}
		return false;
	}
}
