/*
 * Star row on the limit-break button. Clicking it toggles the menu's limit-break detail, stars can
 * be switched to a rainbow effect one at a time, and star icons beyond an active count are locked.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_UnitEnhanceTreeMenuLimitBreakButton : MonoBehaviour
{
	public UISprite bg;
	public UI_UnitEnhanceTreeMenu menu;

	public List<UITexture> stars = new List<UITexture>();

	[SerializeField]
	LimitBreakStarIcon[] m_limitBreakStarIcons;

	void OnClickLimitBreak()
	{
		menu.ToggleDispLimitBreakDetail();
	}

	public void SetupRainbow(int id)
	{
		// Ids past the end of the star list are ignored.
		if (id >= stars.Count)
		{
			return;
		}

		RainbowStarIcon starIcon = stars[id].GetComponent<RainbowStarIcon>();
		// The component is added only once, so repeated calls don't restart the effect.
		if (starIcon == null)
		{
			stars[id].gameObject.SetActive(true);
			starIcon = stars[id].gameObject.AddComponent<RainbowStarIcon>();
			starIcon.StartRainbow();
		}
	}

	public void SetupLock(int activeCount)
	{
		if (Util.Empty(m_limitBreakStarIcons))
		{
			return;
		}

		for (int i = 0, size = m_limitBreakStarIcons.Length; i < size; ++i)
		{
			// Locks every icon at index activeCount or above, e.g. activeCount 2 with five icons
			// locks indices 2 to 4.
			m_limitBreakStarIcons[i].SetLock(activeCount <= i);
		}
	}
}
