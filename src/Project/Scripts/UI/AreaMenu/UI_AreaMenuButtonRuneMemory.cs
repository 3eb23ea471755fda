/*
 * Takes the new icon from hasNewRuneMemory. While that flag is true, every update replays the
 * animation, unlike the base.
 */
using UnityEngine;

public class UI_AreaMenuButtonRuneMemory : UI_AreaMenuButtonEvent
{
	public override void UpdateNewIcon()
	{
		bool isActive = false;
		if (Singleton<GlobalDataManager>.IsValid())
		{
			isActive = Singleton<GlobalDataManager>.I.hasNewRuneMemory;
		}

		if (isActive)
		{
			UI_NewIcon.NewAnimation(m_NewObject, m_NewAnimation);
			m_NewObject.SetActive(isActive);
		}
		else
		{
			m_NewObject.SetActive(false);
		}
	}
}
