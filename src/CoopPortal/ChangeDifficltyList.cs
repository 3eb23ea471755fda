/*
 * Builds a vertical list of difficulty buttons under m_ListRoot, one for each entry in the
 * location's DifficultList, and passes the chosen difficulty to the callback given to Open. Open
 * stores the callback and rebuilds the list, and Close destroys the items and drops the callback.
 * A tap first plays the list's close animation and calls the callback only when that animation
 * completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CoopPortal
{
	public class ChangeDifficltyList : MonoBehaviour
	{
		public delegate void OnSelectDifficulty(int difficulty);

		private const string DifficultListItemAssetPath = "UI/Prefabs/UI_PortalDifficultListItem";
		[SerializeField]
		private Transform m_ListRoot;
		[SerializeField]
		private float m_ItemBaseHeight;

		private List<UI_PortalDifficultListItem> m_ItemList = new List<UI_PortalDifficultListItem>();

		private OnSelectDifficulty m_OnSelect;

		public void Open(LocationModel location, OnSelectDifficulty onSelect)
		{
			m_OnSelect = onSelect;
			CreateListItem(location);
		}

		public void Close()
		{
			ClearList();
			m_OnSelect = null;
		}


		/// <summary>
		/// Items are stacked downward from m_ItemBaseHeight in steps of 140 local units. With a
		/// base of 0, three entries sit at y = 0, -140 and -280.
		/// </summary>
		private void CreateListItem(LocationModel location)
		{
			var itemHeight = m_ItemBaseHeight;

			// Clearing first means that a repeated Open leaves no items from the previous list.
			ClearList();
			Vector3 scale = new Vector3(0.9f, 0.9f, 0.9f);
			foreach (var diff in location.DifficultList)
			{
				var obj = Instantiate(Resources.Load(DifficultListItemAssetPath)) as GameObject;
				obj.transform.parent = this.m_ListRoot.transform;
				obj.transform.localPosition = Vector3.up * itemHeight;
				obj.transform.localScale = scale;

				UI_PortalDifficultListItem item = obj.GetComponent<UI_PortalDifficultListItem>();
				item.Setup(diff.Difficulty, global::QuestModel.Param.Status.Normal, diff.IncludeLockQuestCount, diff.ClearQuestCount);
				item.m_OnButton = OnSelectDifficultItem;

				m_ItemList.Add(item);
				itemHeight -= 140;
			}
			// Resets the panel's scroll to zero once every item has been placed.
			Util.ClearPanelScroll(m_ListRoot.GetComponent<UIPanel>(), Vector3.zero);
		}

		private void ClearList()
		{
			for (var i = 0; i < m_ItemList.Count; ++i)
			{
				// DestroyImmediate removes each object at once rather than at the end of the
				// frame.
				DestroyImmediate(m_ItemList[i].gameObject);
			}
			m_ItemList.Clear();
		}

		private void OnSelectDifficultItem(UI_PortalDifficultListItem listItem)
		{
			// With no callback set (before Open or after Close), a tap does nothing, not even the
			// animation.
			if (m_OnSelect != null)
			{
				// The difficulty is read from the tapped item when the animation finishes.
				PlayCloseAnimation(() => m_OnSelect(listItem.Difficulty));
			}
		}

		private void PlayCloseAnimation(Action onComplete)
		{
			List<GameObject> objectList = m_ItemList.Select(i => i.gameObject).ToList();
			UI_Util.ListAnimtion(objectList, 900, 0.2f, 0f, 0.15f, onComplete);
		}
	}
}
