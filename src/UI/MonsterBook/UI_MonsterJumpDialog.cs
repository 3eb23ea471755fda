/*
 * Wraps a page-jump widget. The widget shows 1-based pages, and onClose receives a 0-based page
 * only when the user confirms a different page.
 */
using System;
using UnityEngine;
using MonsterBookExtension;

public class UI_MonsterBookJumpDialog : MonoBehaviour
{
	[SerializeField] private UI_PresentPageJump m_PresentPageJump = null;

	public void Setup(int page, int totalPage, Action<int> onClose)
	{
		m_PresentPageJump.gameObject.SetActive(true);

		m_PresentPageJump.Open(page + 1, totalPage.Natural(),
			(isOK, selectPage) =>
			{
				m_PresentPageJump.gameObject.SetActive(false);
				// The pre-decrement converts back to 0-based. If page 2 is shown as 3 and 3 is
				// chosen, no callback fires.
				if(page != --selectPage)
				{
					if(isOK)
					{
						Util.SafeInvoke(onClose, selectPage);
					}
				}
			}
		);
	}

	private void Awake()
	{
		m_PresentPageJump.gameObject.SetActive(false);
	}
}
