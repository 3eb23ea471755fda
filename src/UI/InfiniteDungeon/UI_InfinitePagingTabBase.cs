/*
 * Base class for paged lists. ChangePage sets the state of four navigation buttons, builds the
 * page through the overridable CreateItems, then stores the page and writes a one-based
 * "page/total" label. OnButton maps the navigation button names to target pages.
 */
using UnityEngine;

public class UI_InfinitePagingTabBase : MonoBehaviour
{
	[SerializeField]
	protected UIButton m_ButtonPlus;

	[SerializeField]
	protected UIButton m_ButtonMinus;

	[SerializeField]
	protected UIButton m_ButtonMax;

	[SerializeField]
	protected UIButton m_ButtonMin;

	[SerializeField]
	protected UILabel m_PageLabel;

	/// <summary>
	/// Starts at -1, so the first ChangePage(0) isn't skipped as unchanged.
	/// </summary>
	protected int m_CurrentPage = -1;

	protected int m_PageNum;

	protected void ChangePage(int page)
	{
		// Asking for the page already shown does nothing, and CreateItems isn't called again.
		if (m_CurrentPage == page)
		{
			return;
		}
		Collider collider = m_ButtonPlus.@collider;
		// The chained assignment enables the next and last buttons together, only when a later
		// page exists. Example: with m_PageNum 3 and page 2 both are disabled and gray, while
		// previous and first stay enabled.
		bool flag = (m_ButtonMax.@collider.enabled = page < m_PageNum - 1);
		collider.enabled = flag;
		Collider collider2 = m_ButtonMinus.@collider;
		flag = (m_ButtonMin.@collider.enabled = page > 0);
		collider2.enabled = flag;
		UIButton buttonPlus = m_ButtonPlus;
		Color defaultColor = ((page < m_PageNum - 1) ? Color.white : Color.gray);
		m_ButtonMax.defaultColor = defaultColor;
		buttonPlus.defaultColor = defaultColor;
		UIButton buttonMinus = m_ButtonMinus;
		defaultColor = ((page > 0) ? Color.white : Color.gray);
		m_ButtonMin.defaultColor = defaultColor;
		buttonMinus.defaultColor = defaultColor;
		// A forced, instant color update applies the new default tint right away.
		m_ButtonPlus.UpdateColor(instant: true, force: true);
		m_ButtonMinus.UpdateColor(instant: true, force: true);
		m_ButtonMax.UpdateColor(instant: true, force: true);
		m_ButtonMin.UpdateColor(instant: true, force: true);
		// This runs before m_CurrentPage is updated, so during the call m_CurrentPage still holds
		// the previous page.
		CreateItems(page);
		m_CurrentPage = page;
		m_PageLabel.text = (m_CurrentPage + 1) + "/" + m_PageNum;
	}

	protected virtual void CreateItems(int page)
	{
	}

	protected void OnButton(GameObject buttonObj)
	{
		string text = buttonObj.name;
		if (text == null)
		{
			return;
		}
		switch (text)
		{
		case "Button Page +":
			ChangePage(m_CurrentPage + 1);
			break;
		case "Button Page -":
			ChangePage(m_CurrentPage - 1);
			break;
		case "Button Page First":
			ChangePage(0);
			break;
		case "Button Page Last":
			ChangePage(m_PageNum - 1);
			break;
		}
	}
}
