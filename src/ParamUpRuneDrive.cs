/*
 * Tracks an on/off passive effect. SetEffective records the state and, when switching on, removes
 * from the player each status flagged in the block list. Check info is ignored.
 */
using UnityEngine;

public class ParamUpRuneDrive : PassiveSkillParameterUpBase
{
	private bool m_IsEffective;

	protected override void SetParameterUpCheckInfo(int checkInfo)
	{
	}

	public void SetEffective(bool isEnable, Player p)
	{
		if (isEnable)
		{
			this.StatusRecovery(p);
		}
		this.m_IsEffective = isEnable;
	}

	public bool IsEffective()
	{
		return this.m_IsEffective;
	}

	private void StatusRecovery(Player p)
	{
		if (p == null)
		{
			return;
		}
		// Each index is cast to Refer.Status; the first and last entries of the list are skipped.
		for (int i = 1; i < Util.Size(this.BlockStatusList) - 1; i++)
		{
			if (this.BlockStatusList[i])
			{
				p.RemoveStatus((Refer.Status)i);
			}
		}
	}
}
