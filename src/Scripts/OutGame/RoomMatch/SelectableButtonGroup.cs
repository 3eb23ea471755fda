/*
 * Keeps the number of selected buttons in its list between the minimum and maximum set by Setup.
 * It listens to each button's click, which has already toggled that button, and reverts the toggle
 * when the count leaves the range. Otherwise it forwards the button to its own listeners.
 */
using System;
using System.Linq;
using UnityEngine;

namespace CoopPortal
{
	public class SelectableButtonGroup : MonoBehaviour
	{
		[SerializeField]
		private SelectableButton[] m_ButtonList;

		private int m_MaxCount;

		private int m_MinCount;

		private string m_MaxErrorMsg = string.Empty;

		private string m_MinErrorMsg = string.Empty;

		public Action<SelectableButton> m_OnSelectItem;

		public SelectableButton[] ButtonList
		{
			get
			{
				return m_ButtonList;
			}
		}

		private void Awake()
		{
			// Listeners are attached in Awake, so a list passed later through SetButtonList gets
			// none here.
			for (int i = 0; i < this.m_ButtonList.Length; i++)
			{
				this.m_ButtonList[i].AddListener(new Action<SelectableButton>(OnClick));
			}
		}

		public void AddListener(Action<SelectableButton> onClick)
		{
			this.m_OnSelectItem = (Action<SelectableButton>)Delegate.Combine(this.m_OnSelectItem, onClick);
		}

		public void RemoveListener(Action<SelectableButton> onClick)
		{
			this.m_OnSelectItem = (Action<SelectableButton>)Delegate.Remove(this.m_OnSelectItem, onClick);
		}

		public void SetButtonList(SelectableButton[] buttonList)
		{
			this.m_ButtonList = buttonList;
		}

		public void Setup(int minCount, int maxCount, string minErrorMsg, string maxErrorMsg)
		{
			this.m_MaxCount = maxCount;
			this.m_MaxErrorMsg = maxErrorMsg;
			this.m_MinCount = minCount;
			this.m_MinErrorMsg = minErrorMsg;
		}

		public SelectableButton GetCurrentSelect()
		{
			// First throws when no button is selected.
			return this.m_ButtonList.Where(b => b.IsSelect).First();
		}

		private void OnClick(SelectableButton button)
		{
			var num = this.m_ButtonList.Where(b => b.IsSelect).Count();
			// Example: with a maximum of 2, selecting a third button gives num 3, so that button
			// is deselected, after an OK dialog if a message is set.
			if (num > this.m_MaxCount && button.IsSelect)
			{
				if (string.IsNullOrEmpty(this.m_MaxErrorMsg))
				{
					button.SetSelect(false);
					return;
				}

				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, this.m_MaxErrorMsg, delegate (Dialog.Result sel)
				{
					button.SetSelect(false);
				}, false);
			}
			else if (num < this.m_MinCount && !button.IsSelect)
			{
				// With a minimum of 1, deselecting the only selected button gives num 0, so it is
				// selected again.
				if (string.IsNullOrEmpty(this.m_MinErrorMsg))
				{
					button.SetSelect(true);
					return;
				}

				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, this.m_MinErrorMsg, delegate (Dialog.Result sel)
				{
					button.SetSelect(true);
				}, false);
			}
			else
			{
				Util.SafeInvoke(this.m_OnSelectItem, button);
			}
		}
	}
}
