/*
 * Fills the character name window from a card ad: name, optional voice-actor line, rarity stars,
 * weapon icon and element icon. It then animates the weapon icon in. The information panel calls
 * Setup for each shown card and Close to hide the window.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_GachaCharaNameWindow : MonoBehaviour
{
	[SerializeField] private UILabel preName = null;
	[SerializeField] private UILabel labelName = null;
	[SerializeField] private UILabel labelCVName = null;
	[SerializeField] private UISprite weapon = null;
	[SerializeField] private UISprite bg = null;

	[SerializeField] private List<UISprite> stars = new List<UISprite>();

	[SerializeField] public float rightX;
	[SerializeField] public float leftX;

	[SerializeField]
	public UISprite attribute;

	public UIPanel panel = null;

	public void Setup(GachaMaster.CardAd card)
	{
		gameObject.SetActive(true);

		//名前設定
		preName.text = card.preName;
		labelName.text = card.name;

		if(labelCVName != null)
		{
			// Without a voice-actor name the line is blanked, so the previous card's text does not
			// remain.
			labelCVName.text = string.IsNullOrEmpty(card.cvName) ? string.Empty : "CV：" + card.cvName;
		}

		//レアリティ設定
		foreach (var each in stars.Select((v, i) => new { v, i }))
		{
			// Star i shows only when i is below the rarity, and every star uses the sprite for
			// that rarity; at rarity 3 the first three show with icn_raritystar_03.
			each.v.gameObject.SetActive(each.i < card.rar);
			each.v.spriteName = string.Format("icn_raritystar_{0:D2}", card.rar);
		}

		//武器アイコン設定
		switch (card.WeaponType())
		{
			// A weapon type not listed here keeps the sprite from the previous card.
			case Refer.WeaponType.Sword: weapon.spriteName = "elm_swd"; break;
			case Refer.WeaponType.Glove: weapon.spriteName = "elm_glv"; break;
			case Refer.WeaponType.Spear: weapon.spriteName = "elm_lnc"; break;
			case Refer.WeaponType.Axe: weapon.spriteName = "elm_axe"; break;
			case Refer.WeaponType.Bow: weapon.spriteName = "elm_bow"; break;
			case Refer.WeaponType.Rod: weapon.spriteName = "elm_rod"; break;
			case Refer.WeaponType.DoubleSword: weapon.spriteName = "elm_wswd"; break;
			case Refer.WeaponType.RiderLance: weapon.spriteName = "elm_ride"; break;
			case Refer.WeaponType.Orb: weapon.spriteName = "elm_change"; break;
			case Refer.WeaponType.Berserker: weapon.spriteName = "elm_lswd"; break;
			case Refer.WeaponType.RuneSaber: weapon.spriteName = "elm_rune"; break;
		}

		TweenColor to1 = weapon.gameObject.GetComponent<TweenColor>();
		if (to1 != null)
			GameObject.Destroy(to1);

		to1 = weapon.gameObject.AddComponent<TweenColor>();
		to1.from = new Color(1f, 1f, 1f, 0f);
		to1.to = Color.white;
		to1.duration = 0.3f;

		// The icon starts at four times its size and shrinks to normal over 0.3 seconds while its
		// colour tween fades it in over the same time.
		weapon.transform.localScale = Vector3.one * 4;
		iTween.ScaleTo(weapon.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeInQuad));

		//属性
		SetupAttributeIcon(card.elementType);
	}

	private void SetupAttributeIcon(int atr)
	{
		// Zero or negative means no element, so the icon is hidden; element 2 selects sprite
		// att_02.
		if (atr <= 0)
		{
			if (attribute != null)
			{
				attribute.gameObject.SetActive(false);
			}
		}
		else
		{
			if (attribute != null)
			{
				attribute.gameObject.SetActive(true);
				attribute.spriteName = "att_" + atr.ToString("D2");
			}
		}
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}
}
