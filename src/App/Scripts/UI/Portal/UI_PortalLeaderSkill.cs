/*
 * Fills only the first leader skill item from the given unit and toggles visibility on every item;
 * a null or empty list makes both calls do nothing.
 */
using UnityEngine;
using System.Collections.Generic;



public class UI_PortalLeaderSkill : MonoBehaviour
{
    #region SerializeField
    [SerializeField] private List<UI_PortalLeaderSkillItem> m_LeaderSkills = null;
	#endregion

	#region Public
	public void Open(UnitModel.Param leader)
	{
		if(m_LeaderSkills == null)
		{
			return;
		}

		if(m_LeaderSkills.Count > 0)
		{
			UI_PortalLeaderSkillItem skillItem = m_LeaderSkills[0];
			skillItem.gameObject.SetActive(true);
			skillItem.Setup(leader);
		}
	}
	
	public void SetShow(bool isShow)
	{
		if(m_LeaderSkills == null)
		{
			return;
		}

		m_LeaderSkills.ForEach((x) =>
		{
			x.SetShow(isShow);
		});
	}
	#endregion
}
