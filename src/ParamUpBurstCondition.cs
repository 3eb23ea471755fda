/*
 * True only while the given player's gauge attack action exists and is playing; a null player
 * gives false.
 */
using UnityEngine;

public class ParamUpBurstCondition : ParamUpStatusRateCondition
{
	public bool IsEffective(Player player)
	{
		bool result;
		if (player == null)
		{
			result = false;
		}
		else
		{
			result = (player.GaugeAttackAction != null && player.GaugeAttackAction.IsPlaying);
		}
		return result;
	}
}
