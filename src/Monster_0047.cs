/*
 * Skeleton variant whose step plays one fixed action and whose run reuses the walk motion.
 */
using UnityEngine;

/// <summary>
/// 不良隊スケルトン(大鎌)
// 0023-行動パターン
/// </summary>
public class Monster_0047 : LowMonsterSkeleton
{
	public Monster_0047() : base()
	{
	}
	
    private void Step()
    {
        stepState = PlayActionPath( "act_10047010" );
    }

	// motion.走.
	public override void PlayMotionRun()
	{
		// 走りは歩きと同じモーション
		base.PlayMotionWalk();
	}
}
