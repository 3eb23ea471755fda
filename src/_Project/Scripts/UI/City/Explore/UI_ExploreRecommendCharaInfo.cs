/*
 * Shows a unit's equipment state and level in one explore recommendation entry. Open sets a
 * placeholder or a filled icon for the weapon slot and each accessory slot, then writes the level.
 */
using UnityEngine;

public class UI_ExploreRecommendCharaInfo : MonoBehaviour
{
	[SerializeField]
	private UISprite m_SpriteEquip;

	[SerializeField]
	private UISprite m_SpriteAccecory;

	[SerializeField]
	private UISprite m_spriteAccessory2;

	[SerializeField]
	private UILabel m_LabelLv;

	public void Open(UnitModel.Param unit)
	{
		string spriteName = string.Empty;
		if (unit.Weapon == null || unit.Weapon.UwId <= 0UL)
		{
			spriteName = "pl_equip_wep";
		}
		else
		{
			spriteName = "icn_equip_wep";
		}
		this.m_SpriteEquip.spriteName = spriteName;
		spriteName = string.Empty;
		// Accessory ids are strings, and only the exact value "0" picks the empty-slot
		// placeholder.
		if (unit.uaId == "0")
		{
			spriteName = "pl_equip_acs";
		}
		else
		{
			spriteName = "icn_equip_acs";
		}
		this.m_SpriteAccecory.spriteName = spriteName;
		// The second accessory sprite is optional, so when it is unassigned that slot is skipped.
		if (this.m_spriteAccessory2 != null)
		{
			if (unit.uaId2 == "0")
			{
				spriteName = "pl_equip_acs";
			}
			else
			{
				spriteName = "icn_equip_acs";
			}
			this.m_spriteAccessory2.spriteName = spriteName;
		}
		this.m_LabelLv.text = unit.Level.ToString();
	}
}
