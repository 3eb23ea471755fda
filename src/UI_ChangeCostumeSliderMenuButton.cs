/*
 * Motion button with a fixed Type set in the inspector; Setup copies the label text and action id
 * from the matching PhotoStudioAction.
 */
using UnityEngine;

public class UI_ChangeCostumeSliderMenuButton : MonoBehaviour {

	public enum Type
	{
		WeaponIdle = 0,
		NoWeaponIdle,
		Motion1,
		Motion2,
		Motion3,
		Motion4,
		Motion5,
		Motion6,
		Motion7,
	}


	[SerializeField]
	Type m_Type;

	[SerializeField]
	UILabel m_Label;

	public Type MotionType{ get { return m_Type; } }
	public int ActionId { get; private set; }


	public void Setup(PhotoStudioAction info)
	{
		m_Label.text = info.buttonName;
		ActionId = info.actionId;
	}
}
