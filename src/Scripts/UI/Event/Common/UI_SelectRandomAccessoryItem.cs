/*
 * Shows one accessory: its name, its image and up to three auto-skill rows. Open picks the stone
 * name and image for a drop that has not been received, or the real ones otherwise, loads the
 * image asynchronously and fills each skill slot through UpdateAutoSkillInfo.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/** ランダムスキルドロップ機能用アクセサリアイテム.
 * 現在の装備用と、ガチャ結果用の２種
 **/
public class UI_SelectRandomAccessoryItem : MonoBehaviour
{
	///<summary>背景画像</summary>
	[SerializeField]
	private GameObject spriteBG = null;

	/** アクセサリ名.*/
	[SerializeField]
	private UILabel accessoryName;
	/** アクセサリ画像.*/
	[SerializeField]
	private UITexture accessoryTexture;
	/** オートスキル名テキスト.*/
	[SerializeField]
	private List<UILabel> autoSkillTexts = new List<UILabel>();
	/** オートスキルアイコン.*/
	[SerializeField]
	private List<UISprite> autoSkillIcons = new List<UISprite>();
	

	/// <summary>
	/// A true stone selects nameBeforeReceiving and the stone image, and a true hideBG hides the
	/// background sprite. The texture is set when loading finishes, and a null asset leaves it
	/// unchanged.
	/// </summary>
	public void Open(AccessoryModel.Param accessory, bool stone, bool hideBG)
	{
		this.accessoryName.text = accessory.name;
		if (stone)
		{
			this.accessoryName.text = accessory.nameBeforeReceiving;
		}
		string path = accessory.GetImagePath();
		if (stone)
		{
			path = accessory.GetStoneImagePath();
		}

		Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (asset) => 
            {
                if (asset != null)
                {
                    this.accessoryTexture.mainTexture = asset.asset as Texture2D;
                }
			}, true);

        // Fills slots 0 to 2, so both lists need at least three entries.
        this.UpdateAutoSkillInfo(0, (WeaponModel.SkillType)accessory.sType1, accessory.sName1, accessory.sMainGroup1, accessory.sDType1, accessory.sAdvancedJobLevel1);
        this.UpdateAutoSkillInfo(1, (WeaponModel.SkillType)accessory.sType2, accessory.sName2, accessory.sMainGroup2, accessory.sDType2, accessory.sAdvancedJobLevel2);
        this.UpdateAutoSkillInfo(2, (WeaponModel.SkillType)accessory.sType3, accessory.sName3, accessory.sMainGroup3, accessory.sDType3, accessory.sAdvancedJobLevel3);

		if(hideBG)
		{
			this.spriteBG.SetActive(false);
		}
	}

	private void UpdateAutoSkillInfo(int index, WeaponModel.SkillType skillType, string skillName, int mainGroup, int displayType, int advancedJobLevel)
    {
		// The slot is blanked and its icon hidden unless it holds a passive skill with a valid
		// main group.
		if(skillType != WeaponModel.SkillType.PassiveSkill || PassiveSkillModel.PassiveSkillGroup.IsValid(mainGroup) == false)
		{
            this.autoSkillTexts[index].text = string.Empty;
			this.autoSkillIcons[index].gameObject.SetActive(false);
            return;
		}

        this.autoSkillTexts[index].text = skillName;
        var originalColor = this.autoSkillTexts[index].color;
        // Demerit groups are colored from advancedJobLevel. Other groups are recolored from
        // displayType only when advancedJobLevel is above 0; otherwise the label keeps its current
        // color.
        if (PassiveSkillModel.PassiveSkillGroup.IsDemerit(mainGroup))
        {
            this.autoSkillTexts[index].color = UI_WeaponSkillDetail.Skill.GetAutoSkillDemeritGroupColor(advancedJobLevel, originalColor);
        }
        else if (advancedJobLevel > 0)
        {
            this.autoSkillTexts[index].color = UI_WeaponSkillDetail.Skill.GetAutoSkillNameColor(displayType, originalColor);
        }

        this.autoSkillIcons[index].gameObject.SetActive(true);
        this.autoSkillIcons[index].SetSprite(PassiveSkillModel.PassiveSkillGroup.GetIconPath(mainGroup));
	}
}
