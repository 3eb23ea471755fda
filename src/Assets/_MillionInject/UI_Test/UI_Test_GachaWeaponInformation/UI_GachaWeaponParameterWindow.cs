/*
 * Fills the stat labels, the skill name list and two effect rows from one weapon record. Skill
 * labels get names up to the weapon's skill count, or a no-skill message in the first label, and
 * are then spaced evenly down a 210-unit block. Each effect row shows an icon and value when the
 * weapon has that effect, otherwise it hides the icon and shows a none message.
 */
using Message;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_GachaWeaponParameterWindow : MonoBehaviour
{
	[SerializeField]
	private UILabel atk;

	[SerializeField]
	private UILabel def;

	[SerializeField]
	private UILabel hit;

	[SerializeField]
	private UILabel agi;

	[SerializeField]
	private UILabel skill1;

	[SerializeField]
	private List<UILabel> m_LabelsWeaponSkill;

	[SerializeField]
	private UISprite effect1Sprite;

	[SerializeField]
	private UILabel effect1;

	[SerializeField]
	private UISprite effect2Sprite;

	[SerializeField]
	private UILabel effect2;

	public void Setup(GachaWeaponInfoModel.Param.Info.WeaponAd weapon)
	{
		if (this.atk != null)
		{
			this.atk.text = weapon.maxAtk.ToString();
		}
		if (this.def != null)
		{
			this.def.text = weapon.maxDef.ToString();
		}
		if (this.hit != null)
		{
			this.hit.text = weapon.maxHit.ToString();
		}

		// Skipped when no skill labels are assigned, because the layout below reads the first
		// label's height.
		if (this.m_LabelsWeaponSkill != null && 0 < this.m_LabelsWeaponSkill.Count)
		{
			int weaponSkillCount = weapon.SkillCount;
			if (weaponSkillCount == 0)
			{
				this.m_LabelsWeaponSkill.ForEach(delegate(UILabel x)
				{
					x.text = string.Empty;
				});
				this.m_LabelsWeaponSkill[0].text = Singleton<MessageManager>.I.GetMessage(Common_msg.HUD_NOSKILL);
			}
			else
			{
				foreach (var entry in this.m_LabelsWeaponSkill.Select((label, index) => new { v = label, i = index }))
				{
					int i = entry.i;
					UILabel v = entry.v;
					if (i < weaponSkillCount)
					{
						switch (i)
						{
						case 0:
							v.text = weapon.wsName1;
							break;
						case 1:
							v.text = weapon.wsName2;
							break;
						case 2:
							v.text = weapon.wsName3;
							break;
						case 3:
							v.text = weapon.wsName4;
							break;
						}
					}
					else
					{
						v.text = string.Empty;
					}
				}
			}
			int representsHeight = 210;
			int eachLabelHeight = this.m_LabelsWeaponSkill[0].height;
			// Only labels with text are counted, so empty slots take no room in the spacing but
			// are still positioned.
			int countNotEmpty = this.m_LabelsWeaponSkill.Count((UILabel label) => !string.IsNullOrEmpty(label.text));
			// Splits the leftover space into equal gaps above, between and below the filled
			// labels, truncated by integer division: height 30 with 3 filled gives (210 - 90) / 4
			// = 30.
			int margin = (representsHeight - eachLabelHeight * countNotEmpty) / (countNotEmpty + 1);
			int num = margin;
			// Each label sits one margin below the previous label's bottom; in that example they
			// land 30, 90 and 150 down, and empty labels continue the pattern.
			foreach (UILabel current in this.m_LabelsWeaponSkill)
			{
				current.transform.localPosition = Vector3.down * (float)num;
				num += eachLabelHeight + margin;
			}
		}

		if (WeaponModel.Param.HasElementDamage(weapon.elem))
		{
			effect1Sprite.gameObject.SetActive(true);
			effect1Sprite.spriteName = WeaponModel.Param.GetSpriteElementName(weapon.elem);
			effect1.text = weapon.elemAtk.ToString();
		}
		else
		{
			effect1Sprite.gameObject.SetActive(false);
			effect1.text = Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_ATTRIBUTE_EFFECT_NONE);
		}

		if (WeaponModel.Param.HasBadStatus(weapon.stat))
		{
			effect2Sprite.gameObject.SetActive(true);
			effect2Sprite.spriteName = WeaponModel.Param.GetSpriteBadStatusName(weapon.stat);
			effect2.text = WeaponModel.Param.GetBadStatusLvText(weapon.statLv);
		}
		else
		{
			effect2Sprite.gameObject.SetActive(false);
			effect2.text = Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_ADDEFFECT_NONE);
		}
	}
}
