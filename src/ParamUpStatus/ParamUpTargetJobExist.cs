/*
 * Decodes check info into job numbers of two decimal digits each, least significant first.
 */
using System;
using System.Collections.Generic;

public class ParamUpTargetJobExist : PassiveSkillParameterUpBase
{
	public List<int> targetJobs;

	protected override void SetParameterUpCheckInfo(int checkInfo)
	{
		this.targetJobs = new List<int>(Enum.GetNames(typeof(Refer.WeaponType)).Length);
		int num = checkInfo;
		// Stops at the first 00 pair or after 12 entries; for example, 302 gives 2 then 3.
		for (int i = 0; i < 12; i++)
		{
			int item = num % 100;
			num /= 100;
			if (item == 0)
			{
				break;
			}
			this.targetJobs.Add(item);
		}
	}
}
