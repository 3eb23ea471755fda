/*
 * Offer button with an unseen-count badge and a lock look. Locking greys the listed sprites and
 * the button colours and shows a lock icon. UpdateViewBadge decides visibility. "First view"
 * buttons, whose ColumnIndex is below the row's close-view count, show the wanted state whatever
 * the lock or row state. Other buttons keep their badge untouched while locked, and otherwise show
 * it only while the row is Open. IsBadgeActive keeps the last wanted state so view-state changes
 * can reapply it.
 */
using UnityEngine;

public class UI_AreaMenuButtonOffer : UI_AreaMenuButton
{
	[SerializeField]
	private GameObject m_BadgeObject;
	[SerializeField]
	private UILabel m_BadgeLabel;
	[SerializeField]
	private UISprite m_LockIcon;
	[SerializeField]
	private UISprite[] m_DisableSpriteList = new UISprite[0];
	[SerializeField]
	private UIButton m_Button;

	/// <summary>
	/// True when this button stays visible in the closed row; set by ChangeCloseViewCount.
	/// </summary>
	private bool m_IsFirstView;

	//================================================================================
	// プロパティ
	//================================================================================
	public bool IsBadgeActive { get; private set; }
	public bool IsLock { get; private set; }

	//================================================================================
	// publicメソッド
	//================================================================================
	public void SetLock(bool isLock)
	{
		// Unlocking restores white on the same sprites and button colours, so lock and unlock
		// mirror each other.
		Color color = Color.white;
		if (isLock)
		{
			color = Color.gray;
		}

		foreach (var sprite in m_DisableSpriteList)
		{
			sprite.color = color;
		}

		m_Button.defaultColor = color;
		m_Button.hover = color;

		m_LockIcon.gameObject.SetActive(isLock);

		IsLock = isLock;
	}

	/// <summary>
	/// 表示状態を変更する
	/// </summary>
	/// <param name="viewState"></param>
	public override void SetRowViewState(UI_AreaMenuRow.ViewState viewState)
	{
		base.SetRowViewState(viewState);
		UpdateViewBadge(IsBadgeActive);
	}

	public override void ChangeCloseViewCount(int count)
	{
		// Example: count 3 marks columns 0, 1 and 2 as first view and column 3 as not.
		if (count > ColumnIndex)
		{
			m_IsFirstView = true;
		}
		else
		{
			m_IsFirstView = false;
		}
		UpdateViewBadge(IsBadgeActive);
	}

	/// <summary>
	/// バッジを表示する
	/// </summary>
	/// <param name="count">未確認のアイテム数</param>
	public void UpdateBadge(int count)
	{
		// Zero or negative hides the badge; the label text is only written when the badge is
		// shown.
		if (count > 0)
		{
			UpdateViewBadge(true);
			m_BadgeLabel.text = count.ToString();
		}
		else
		{
			UpdateViewBadge(false);
		}
	}

	private void UpdateViewBadge(bool isActive)
	{
		// Without a badge object, IsBadgeActive is not recorded either.
		if (m_BadgeObject == null)
		{
			return;
		}

		IsBadgeActive = isActive;

		if (m_IsFirstView)
		{
			if (m_BadgeObject.activeSelf != IsBadgeActive)
			{
				m_BadgeObject.SetActive(IsBadgeActive);
			}
			return;
		}

		// IsBadgeActive is already updated here, so a later row-state change can still apply it.
		if (IsLock)
		{
			return;
		}

		switch (m_RowViewState)
		{
			case UI_AreaMenuRow.ViewState.Open:
				if (m_BadgeObject.activeSelf != IsBadgeActive)
				{
					m_BadgeObject.SetActive(IsBadgeActive);
				}
				break;

			default:
				if (m_BadgeObject.activeSelf)
				{
					m_BadgeObject.SetActive(false);
				}
				break;
		}
	}
}
