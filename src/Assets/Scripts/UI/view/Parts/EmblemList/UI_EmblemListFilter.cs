/*
 * Edits emblem sort type, sort order and which rarities are hidden, on working copies taken from
 * common save data when Open runs. Buttons are recognized by a name prefix plus an enum member
 * name, so a child named Filter X, Sort X or Order X must match a member exactly. Button OK writes
 * the copies back to save data and invokes the callback. Button Close only hides the dialog, so
 * edits are dropped.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class UI_EmblemListFilter : MonoBehaviour
{
	[SerializeField]
	private GameObject m_ObjectFilter;
	[SerializeField]
	private GameObject m_ObjectSort;
	[SerializeField]
	private GameObject m_ObjectOrder;
	[SerializeField]
	private UISprite m_SpriteSortCursor;
	[SerializeField]
	private UISprite m_SpriteOrderCursor;

	private readonly string FILTER_BUTTON_HEAD = "Filter ";
	private readonly string SORT_BUTTON_HEAD = "Sort ";
	private readonly string ORDER_BUTTON_HEAD = "Order ";

	/// <summary>
	/// Working list of hidden filter types; copied in Open so edits stay local until OK.
	/// </summary>
	private List<ConfigModel.Param.FilterTypeEmblem> m_FilterTypes;
	private ConfigModel.Param.SortOrder m_SortOrder;
	private ConfigModel.Param.SortTypeEmblem m_SortType;
	private Action<ConfigModel.Param.SortTypeEmblem, ConfigModel.Param.SortOrder, List<ConfigModel.Param.FilterTypeEmblem>> m_OnClose;
	/// <summary>
	/// Number of filter buttons found, used to refuse hiding every type.
	/// </summary>
	private int m_filterNum;

	public void Open(Action<ConfigModel.Param.SortTypeEmblem, ConfigModel.Param.SortOrder, List<ConfigModel.Param.FilterTypeEmblem>> onClose)
	{
		m_OnClose = onClose;

		GlobalDataManager.CommonSaveData commonSaveData = Singleton<GlobalDataManager>.I.m_CommonSaveData;
		m_FilterTypes = new List<ConfigModel.Param.FilterTypeEmblem>(commonSaveData.filter.emblemFilterTypes);
		m_SortOrder = commonSaveData.sort_v2.emblemOrder;
		m_SortType = commonSaveData.sort_v2.emblemType;
		UpdateFilterButton();
		UpdateSortButton();
		UpdateOrderButton();
	}

	private void UpdateFilterButton()
	{
		UIButtonMessage[] buttons = m_ObjectFilter.GetComponentsInChildren<UIButtonMessage>();
		m_filterNum = buttons.Length;
		for (int i = 0; i < m_filterNum; i++)
		{
			UIButtonMessage b = buttons[i];
			string name = b.name.Replace(FILTER_BUTTON_HEAD, string.Empty);
			bool isOff = false;
			var color = Color.white;
			var type = (ConfigModel.Param.FilterTypeEmblem)Enum.Parse(typeof(ConfigModel.Param.FilterTypeEmblem), name);
			// A listed type is hidden and is shown gray with its OFF label.
			if (m_FilterTypes.Contains(type))
			{
				isOff = true;
				color = Color.gray;
			}

			b.transform.Find("Label OFF").gameObject.TrySetActive(isOff);
			b.GetComponent<UISprite>().color = color;
		}
	}

	private void UpdateSortButton()
	{
		// The cursor jumps to the child named after the saved enum value, e.g. Sort Rarity.
		GameObject button = this.m_ObjectSort.transform.Find(SORT_BUTTON_HEAD + m_SortType).gameObject;
		if (button != null)
			m_SpriteSortCursor.transform.position = button.transform.position;
	}

	private void UpdateOrderButton()
	{
		GameObject button = this.m_ObjectOrder.transform.Find(ORDER_BUTTON_HEAD + m_SortOrder).gameObject;
		if (button != null)
			m_SpriteOrderCursor.transform.position = button.transform.position;
	}

	private void Close()
	{
		this.gameObject.SetActive(false);
	}

	private void OnButton(GameObject obj)
	{
		switch (obj.name)
		{
			case "Button OK":
				{
					Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.emblemType = m_SortType;
					Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.emblemOrder = m_SortOrder;
					// Hands over the working list itself; the next Open copies it again, so later
					// edits don't reach save data before OK.
					Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.emblemFilterTypes = m_FilterTypes;
					Util.SafeInvoke(m_OnClose, m_SortType, m_SortOrder, m_FilterTypes);
				}
				return;
			case "Button Close":
				{
					Close();
				}
				return;
		}

		// Prefixes are checked in this order, so a name is handled by the first prefix it
		// contains.
		if (obj.name.Contains(FILTER_BUTTON_HEAD))
		{
			string name = obj.name.Replace(FILTER_BUTTON_HEAD, string.Empty);
			var type = (ConfigModel.Param.FilterTypeEmblem)Enum.Parse(typeof(ConfigModel.Param.FilterTypeEmblem), name);
			if (m_FilterTypes.Contains(type))
			{
				m_FilterTypes.Remove(type);
			}
			else if (m_FilterTypes.Count + 1 == m_filterNum)
			{
				// Adding would hide every type: with 5 buttons and 4 hidden, a fifth is refused
				// with a message and nothing changes.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EMBLEM_FILTER_SELECTED_ALL), ret =>
				{
				}, false);
				return;
			}
			else
			{
				m_FilterTypes.Add(type);
			}

			UpdateFilterButton();
		}
		else if (obj.name.Contains(SORT_BUTTON_HEAD))
		{
			string name = obj.name.Replace(SORT_BUTTON_HEAD, string.Empty);
			// Sort and order changes only move the cursor; nothing is saved or re-sorted until OK.
			m_SortType = (ConfigModel.Param.SortTypeEmblem)Enum.Parse(typeof(ConfigModel.Param.SortTypeEmblem), name);
			m_SpriteSortCursor.transform.position = obj.transform.position;
		}
		else if (obj.name.Contains(ORDER_BUTTON_HEAD))
		{
			string name = obj.name.Replace(ORDER_BUTTON_HEAD, string.Empty);
			m_SortOrder = (ConfigModel.Param.SortOrder)Enum.Parse(typeof(ConfigModel.Param.SortOrder), name);
			m_SpriteOrderCursor.transform.position = obj.transform.position;
		}
	}
}
