/*
 * Shows a weapon's name, rarity stars and type icon, then animates them in over half a second: the
 * label grows from zero height and the icon shrinks from five times its size. Close collapses only
 * the label.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_GachaWeaponNameWindow : MonoBehaviour
{
	[SerializeField]
	private UILabel labelName;

	[SerializeField]
	private List<UISprite> stars = new List<UISprite>();

	[SerializeField]
	private UISprite weapon;

	public void Setup(GachaWeaponInfoModel.Param.Info.WeaponAd weapon)
	{
		this.labelName.text = weapon.name;
		foreach (var star in this.stars.Select((sprite, index) => new { v = sprite, i = index }))
		{
			// Star i is visible only while i < rar, so rar 3 shows stars 0 to 2, and every star
			// takes the sprite for that rarity, here icn_raritystar_03.
			star.v.gameObject.SetActive(star.i < weapon.rar);
			star.v.spriteName = string.Format("icn_raritystar_{0:D2}", weapon.rar);
		}
		// The type is the ID divided by 10000 as integers, so ID 30512 gives type 3.
		Refer.WeaponType weaponType = (Refer.WeaponType)(weapon.wId / 10000);
		this.weapon.spriteName = WeaponModel.Param.GetSpriteElmName(weaponType);
		this.labelName.transform.localScale = new Vector3(1f, 0f, 1f);
		iTween.ScaleTo(this.labelName.gameObject, iTween.Hash(new object[]
		{
			"scale",
			Vector3.one,
			"time",
			0.5f
		}));
		this.weapon.transform.localScale = Vector3.one * 5f;
		iTween.ScaleTo(this.weapon.gameObject, iTween.Hash(new object[]
		{
			"scale",
			Vector3.one,
			"time",
			0.5f
		}));
	}

	public void Close()
	{
		iTween.ScaleTo(this.labelName.gameObject, iTween.Hash(new object[]
		{
			"scale",
			new Vector3(1f, 0f, 1f),
			"time",
			0.5f
		}));
	}
}
