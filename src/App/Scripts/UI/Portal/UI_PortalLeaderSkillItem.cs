/*
 * Writes a unit's leader skill name and description into labels, and hides or shows the background
 * by moving it instead of deactivating it.
 */
using UnityEngine;



public class UI_PortalLeaderSkillItem : MonoBehaviour
{
    #region SerializeField
	[SerializeField] private UISprite m_SpriteBG;
	[SerializeField] private UILabel m_LabelSkillName;
	[SerializeField] private UILabel m_LabelSkillDesc;
	#endregion

	#region Public
	public void Setup(UnitModel.Param unit)
	{
		if(unit == null)
		{
			return;
		}

		if(m_LabelSkillName != null)
		{
			m_LabelSkillName.text = unit.Card.LeaderSkillName;
		}

		if(m_LabelSkillDesc != null)
		{
			m_LabelSkillDesc.text = unit.Card.LeaderSkillDescription;
		}
	}

	public void SetShow(bool isShow)
	{
		if(m_SpriteBG == null)
		{
			return;
		}

		// WidgetがOFFにならない仕様にしているので、
		// 非表示の時は座標を画面外にする
		if(isShow == true)
		{
			m_SpriteBG.transform.localPosition = Vector3.zero; 
		}
		else
		{
			// Hidden means 2000 units left of the parent origin; showing puts the background back
			// at the origin.
			m_SpriteBG.transform.localPosition = new Vector3(-2000f, 0f, 0f); ;
		}
	}
	
	#endregion
}
