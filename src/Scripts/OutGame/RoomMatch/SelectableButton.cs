/*
 * Wraps a UIButton whose selected state is the active flag of a mark widget: a click toggles the
 * mark, then calls every listener added through AddListener.
 */
using System;
using UnityEngine;

namespace CoopPortal
{
	[RequireComponent(typeof(UIButton))]
	public class SelectableButton : MonoBehaviour
	{
		[SerializeField]
		private UIWidget m_SelectMark;

		protected UIButton m_Button;

		private Action<SelectableButton> m_OnClick;

		public bool IsSelect
		{
			get
			{
				return m_SelectMark.gameObject.activeSelf;
			}
		}

		public bool IsEnabled
		{
			get
			{
				return this.m_Button.isEnabled;
			}
			set
			{
				this.m_Button.isEnabled = value;
			}
		}

		protected virtual void Awake()
		{
			this.m_Button = base.GetComponent<UIButton>();

			// Every button starts unselected, so m_SelectMark has to be assigned by this point.
			SetSelect(false);
		}

		public void AddListener(Action<SelectableButton> onClick)
		{
			this.m_OnClick = (Action<SelectableButton>)Delegate.Combine(this.m_OnClick, onClick);
		}

		public void RemoveListener(Action<SelectableButton> onClick)
		{
			this.m_OnClick = (Action<SelectableButton>)Delegate.Remove(this.m_OnClick, onClick);
		}

		public virtual void OnClick()
		{
			if (this.m_SelectMark != null)
			{
				// The toggle happens before the listeners run, so they see the new state.
				SetSelect(!this.IsSelect);
			}
			Util.SafeInvoke(this.m_OnClick, this);
		}

		public virtual void SetSelect(bool isSelect)
		{
			this.m_SelectMark.gameObject.SetActive(isSelect);
		}
	}
}
