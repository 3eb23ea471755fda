/*
 * Lists the unit's leader skill, two action skills and three passive skills, refreshed every frame
 * with a no-skill message for empty names. It also previews what a tree item changes. The leader
 * name comes from cardDetail and the rest from the unit's card. Previews change only colour,
 * visibility, the add-value label and position, none of which the per-frame refresh touches.
 */
using UnityEngine;

public class UI_UnitEnhanceTreeMenuSkillWindow : UI_UnitEnhanceTreeMenuWindowBase
{
	private enum ParameterType
	{
		LeaderSkill,
		ActionSkill1,
		ActionSkill2,
		PassiveSkill1,
		PassiveSkill2,
		PassiveSkill3,
		Max
	}

	private void Update()
	{
		string noSkill = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL);
		// Null or empty names fall back to the no-skill message.
		parameters[(int)ParameterType.LeaderSkill].currentValue.text = !string.IsNullOrEmpty(cardDetail.lsName)
			? cardDetail.lsName
			: noSkill;
		parameters[(int)ParameterType.ActionSkill1].currentValue.text = !string.IsNullOrEmpty(unit.Card.asName1)
			? unit.Card.asName1
			: noSkill;
		parameters[(int)ParameterType.ActionSkill2].currentValue.text = !string.IsNullOrEmpty(unit.Card.asName2)
			? unit.Card.asName2
			: noSkill;
		parameters[(int)ParameterType.PassiveSkill1].currentValue.text = !string.IsNullOrEmpty(unit.Card.ps1Name)
			? unit.Card.ps1Name
			: noSkill;
		parameters[(int)ParameterType.PassiveSkill2].currentValue.text = !string.IsNullOrEmpty(unit.Card.ps2Name)
			? unit.Card.ps2Name
			: noSkill;
		parameters[(int)ParameterType.PassiveSkill3].currentValue.text = !string.IsNullOrEmpty(unit.Card.ps3Name)
			? unit.Card.ps3Name
			: noSkill;
	}

	/// <summary>
	/// Items without a skill show nothing; learned skills (learnStatus 2) only tint the affected
	/// row.
	/// </summary>
	public override void PreviewOn(UI_UnitEnhanceTreeItem item)
	{
		if (item.m_Skill == null)
		{
			return;
		}
		switch (item.m_Skill.type)
		{
				// パッシブスキルの場合
			case 4:
			{
				ParameterType[] passiveSkillIndex =
				{
					ParameterType.PassiveSkill1, ParameterType.PassiveSkill2, ParameterType.PassiveSkill3
				};
				// effectType 1 to 3 picks passive rows 1 to 3, e.g. effectType 2 targets
				// PassiveSkill2.
				var param = parameters[(int)passiveSkillIndex[item.m_Skill.effectType - 1]];
				if (item.m_Skill.learnStatus == 2)
				{
					param.currentValue.color = colorReachMax;
					return;
				}
				param.addValue.gameObject.SetActive(true);
				param.addValue.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_RIGHT_ARROW) + item.m_Skill.effectTypeName;
				param.addValue.MakePixelPerfect();
				param.currentValue.transform.localPosition =
					new UnityEngine.Vector3(-param.addValue.width, 0, 0);
			}
				break;
				// アクションスキルの場合
			case 5:
			{
				// Action skill items always target the second action skill row.
				var param = parameters[(int)ParameterType.ActionSkill2];
				if (item.m_Skill.learnStatus == 2)
				{
					param.currentValue.color = colorReachMax;
					return;
				}
				param.addValue.gameObject.SetActive(true);
				param.addValue.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_RIGHT_ARROW) + item.m_Skill.effectTypeName;
				param.addValue.MakePixelPerfect();
				param.currentValue.transform.localPosition =
					new UnityEngine.Vector3(-param.addValue.width, 0, 0);
			}
				break;
				// リーダースキルの場合
			case 6:
			{
				var param = parameters[(int)ParameterType.LeaderSkill];
				if (item.m_Skill.learnStatus == 2)
				{
					param.currentValue.color = colorReachMax;
					return;
				}
				// A leader skill preview hides the current name and shows the new one alone.
				param.currentValue.gameObject.SetActive(false);
				param.addValue.gameObject.SetActive(true);
				param.addValue.text = item.m_Skill.effectTypeName;
			}
				break;
		}
	}
}
