/*
 * Draws a guild flag from three indices: accessory and design choose sprites by name, and the
 * color index tints the design sprite.
 */
using App.Network;
using Message;
using UnityEngine;

public class UI_GuildFlag : MonoBehaviour
{
	#region Fields
	#endregion


	[SerializeField]
	private UISprite m_AccessoryImage;
	[SerializeField]
	private UISprite m_DesignImage;

	#region Operation
	#endregion

	#region Methods
	private void Open()
	{
		SetData(1, 1, 1);
	}

	public void SetData(int flagAccessory, int flagDesign, int flagColor)
	{
		// For example, accessory 3 gives the sprite name "flag_accessory_3".
		m_AccessoryImage.spriteName = "flag_accessory_" + flagAccessory;
		m_DesignImage.spriteName = "flag_design_" + flagDesign;
		m_DesignImage.color = GuildInfoHelper.GetFlagColor(flagColor);
	}
	#endregion //Methods

	#region Events
	#endregion //Events
}
