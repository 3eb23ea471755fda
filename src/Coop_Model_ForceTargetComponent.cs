/*
 * Packet listing the ids of enemies that became forced targets. The list starts empty.
 */
using System.Collections.Generic;

/// <summary>
/// 強制ターゲットの対象になった敵のIDの同期
/// </summary>
public class Coop_Model_ForceTargetComponent : Coop_Model_Base
{
	public List<int> targetEnemyIds = new List<int>();

	public Coop_Model_ForceTargetComponent()
	{
		packet_type = PACKET_TYPE.FORCE_TARGET_COMPONENT;
	}
}
