/*
 * Base behaviour for a single area menu button. It holds the menu and row view states, toggles its
 * GameObject with a change notification, enables or disables its UIButton, and manages an optional
 * finger marker and new-icon animation.
 */
using System;
using UnityEngine;

public class UI_AreaMenuButton : MonoBehaviour
{
	/// <summary>
	/// Width and height of a button; UI_AreaMenu sizes its hide offset from Size.x.
	/// </summary>
	public static Vector2 Size = new Vector2(124.0f, 124.0f);
	
	public int ColumnIndex
	{
		get { return m_ColumnIndex; }
		set { m_ColumnIndex = value; }
	}

	private Action<UI_AreaMenuButton, bool> m_OnChangeActive;
	protected UI_AreaMenu.ViewState m_MenuViewState;
	protected UI_AreaMenuRow.ViewState m_RowViewState;
	protected int m_ColumnIndex;
	private UI_Finger m_Finger;
	public UIButton button;
	[SerializeField]
	public UI_NewIcon newIcon;

	public void OnEnable()
	{
		// Re-enabling the button replays the new icon animation if the icon is shown.
		if(newIcon != null && newIcon.gameObject.activeSelf == true)
		{
			newIcon.PlayAnimation();
		}
	}

	public void Setup(Action<UI_AreaMenuButton, bool> onChangeActive)
	{
		m_OnChangeActive = onChangeActive;
	}

	public virtual void ChangeCloseViewCount(int count) { }

	public void SetActive(bool isActive)
	{
		// The callback fires only on an actual change; OnChangeActive is public so callers can
		// force a notification.
		if (this.gameObject.activeSelf != isActive)
		{
			this.gameObject.SetActive(isActive);
			OnChangeActive(isActive);
		}
	}

	public void OnChangeActive(bool isActive)
	{
		if (m_OnChangeActive != null)
		{
			m_OnChangeActive(this, isActive);
		}
	}

	public void SetButtonEnable(bool isEnable)
	{
		button.enabled = isEnable;
	}

	public virtual void SetMenuViewState(UI_AreaMenu.ViewState viewState)
	{
		m_MenuViewState = viewState;
	}

	public virtual void SetRowViewState(UI_AreaMenuRow.ViewState viewState)
	{
		m_RowViewState = viewState;
	}

    private void OnDestroy()
    {
        Util.SafeDestroy(m_Finger);
        m_OnChangeActive = null;
    }

	public void ShowFinger()
	{
		// The finger is created once, parented under this button, and destroyed in OnDestroy.
		if (m_Finger == null)
		{
			m_Finger = UI_Finger.Create();
			m_Finger.transform.SetParentAndReset(this.transform);
		}
	}
	
	/// <summary>
	/// 新着表記の描画
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public void SetEnableNewIcon(bool enable)
	{
		if(newIcon == null)
		{
			return;
		}

		if(enable == true)
		{
			newIcon.gameObject.SetActive(true);
			newIcon.PlayAnimation();
		}
		else
		{
			newIcon.gameObject.SetActive(false);
		}
	}
}
