/*
 * Passive parameter-up gated by an HP ratio. Check info decodes into a pinch flag and a
 * percentage, and addInfo1 can mark the skill as a charisma skill. numsList entries 2 to 5 are
 * paired in order with the parameter types. SetupAlwaysValidHpConditionSkill pushes the counter
 * action and HP overflow settings onto the owner.
 */
using System;
using System.Collections.Generic;

public class ParamUpStatusRateCondition : PassiveSkillParameterUpBase
{
	public bool isPinch;

	public float conditionRate;

	public bool IsCharismaSkill;

	protected override void SetParameterUpCheckInfo(int checkInfo)
	{
		// For example, 301 gives pinch with 0.3, and 500 gives non-pinch with 0.5.
		this.isPinch = (checkInfo % 10 == 1);
		this.conditionRate = (float)(checkInfo / 10) * 0.01f;
	}

	protected override void ParseAddInfo1(string addInfo1)
	{
		if (string.IsNullOrEmpty(addInfo1))
		{
			return;
		}
		// Entries look like "key:value" separated by "|". For example, "charisma:1" sets the flag;
		// nothing here resets it to false.
		string[] entries = addInfo1.Split(new char[]
		{
			'|'
		});
		for (int i = 0; i < entries.Length; i++)
		{
			string entry = entries[i];
			string[] keyValue = entry.Split(new char[]
			{
				':'
			});
			if (keyValue[0] == "charisma")
			{
				int charismaValue = 0;
				if (int.TryParse(keyValue[1], out charismaValue) && 0 < charismaValue)
				{
					this.IsCharismaSkill = true;
				}
			}
		}
	}

	protected override void SetParameterUpData(List<int> numsList)
	{
		int numIndex = 2;
		// The first type gets numsList[2] and the second numsList[3], for at most four types.
		for (int i = 0; i < this.m_SetParameterTypeList.Count; i++)
		{
			int paramType = this.m_SetParameterTypeList[i];
			this.m_ParameterUpData.SetParam(paramType, numsList[numIndex]);
			numIndex++;
			if (numIndex > 5)
			{
				break;
			}
		}
	}

	public void SetupAlwaysValidHpConditionSkill(Player owner)
	{
		// Only a positive action id overwrites the owner's rolling action.
		if (this.CounterTimeUp != null && 0 < this.CounterTimeUp.actionId)
		{
			owner.rollingActionId = this.CounterTimeUp.actionId;
		}
		if (this.HpOverflow != null)
		{
			owner.OverFlowHp.RegisterOverFlowHPInfo(PlayerOverflowHPController.Type.Passive_HPOverFlow, this.HpOverflow.maxOverflowHp);
		}
	}

	public List<int> GetParameterTypeList()
	{
		return this.m_SetParameterTypeList;
	}
}
