/*
 * Passive condition that applies only to players whose card weapon type and advanced-job state
 * match a listed target. Targets come from addInfo1 as "|"-separated positive integers. The
 * inherited check-info decoding is replaced by an empty override.
 */
using System;
using System.Collections.Generic;

public class ParamUpWeaponTypeCondition : ParamUpStatusRateCondition
{
	private class Job
	{
		public Refer.WeaponType weaponType;

		public bool isAdvancedJob;

		private Job()
		{
		}

		/// <summary>
		/// The last two digits are the weapon type and anything above marks an advanced job; for
		/// example, 105 gives type 5 advanced, and 5 gives type 5 not advanced.
		/// </summary>
		public Job(int param)
		{
			this.weaponType = (Refer.WeaponType)(param % 100);
			this.isAdvancedJob = (0 < param / 100);
		}
	}

	private List<ParamUpWeaponTypeCondition.Job> targetJobs = new List<ParamUpWeaponTypeCondition.Job>();

	protected override void SetParameterUpCheckInfo(int checkInfo)
	{
	}

	protected override void ParseAddInfo1(string addInfo1)
	{
		if (string.IsNullOrEmpty(addInfo1))
		{
			return;
		}
		string[] array = addInfo1.Split(new char[]
		{
			'|'
		});
		// Non-numeric and nonpositive entries are skipped; the list grows across calls and is
		// never cleared here.
		for (int i = 0; i < array.Length; i++)
		{
			string s = array[i];
			int num = 0;
			if (int.TryParse(s, out num))
			{
				if (0 < num)
				{
					this.targetJobs.Add(new ParamUpWeaponTypeCondition.Job(num));
				}
			}
		}
	}

	public bool IsEffective(Player player)
	{
		if (player == null)
		{
			return false;
		}
		if (player.unit == null)
		{
			return false;
		}
		if (player.unit.Card == null)
		{
			return false;
		}
		// Both the weapon type and the advanced flag must match the same entry; a missing player,
		// unit or card gives false.
		ParamUpWeaponTypeCondition.Job job = this.targetJobs.Find((ParamUpWeaponTypeCondition.Job v) => v.weaponType == player.unit.Card.WeaponType && v.isAdvancedJob == player.IsAdvancedJob());
		return job != null;
	}
}
