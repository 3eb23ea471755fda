/*
 * Variant of the HP-rate condition whose values arrive as three-digit fields packed into single
 * integers. SetParameterUpData splits numsList[2] into firstParameter and numsList[3] into
 * addParameter, one field per parameter type. It keeps numsList[4] as a limit and passes each
 * type's addParameter value to m_ParameterUpData.
 */
using System.Collections.Generic;

public class ParamUpStatusHpConditionAndUseSkill : ParamUpStatusRateCondition
{
	private const int paramLength = 3;

	private int limitAddtiveNum;

	private int conditionAndUseSkillLength = 3;

	public int[] firstParameter = new int[3];

	public int[] addParameter = new int[3];

	protected override void SetParameterUpData(List<int> numsList)
	{
		this.conditionAndUseSkillLength = this.m_SetParameterTypeList.Count;
		this.firstParameter = new int[this.conditionAndUseSkillLength];
		this.addParameter = new int[this.conditionAndUseSkillLength];
		// Width is three digits per type. For example, two types give "{0:D6}", so 5010 becomes
		// "005010" and splits into 5 and 10.
		string format = "{0:D" + this.conditionAndUseSkillLength * 3 + "}";
		string firstParameterText = string.Format(format, numsList[2]);
		string addParameterText = string.Format(format, numsList[3]);
		this.limitAddtiveNum = numsList[4];
		for (int i = 0; i < this.conditionAndUseSkillLength; i++)
		{
			this.firstParameter[i] = int.Parse(firstParameterText.Substring(i * 3, 3));
			this.addParameter[i] = int.Parse(addParameterText.Substring(i * 3, 3));
		}
		int numIndex = 2;
		for (int j = 0; j < this.m_SetParameterTypeList.Count; j++)
		{
			int paramType = this.m_SetParameterTypeList[j];
			this.m_ParameterUpData.SetParam(paramType, this.addParameter[numIndex - 2]);
			numIndex++;
			// Stops after four parameter types.
			if (numIndex > 5)
			{
				break;
			}
		}
	}

	public List<int> GetParameterTypeList()
	{
		return this.m_SetParameterTypeList;
	}
}
