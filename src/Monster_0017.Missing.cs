/*
 * Adds two AI helpers. One makes an EnemyAIController pick a new target and does nothing under
 * other controllers. The other flees from the current target's position with distance 8, and only
 * runs when a target exists.
 */
using UnityEngine;

public partial class Monster_0017
{
	/// <summary> 逃げるときにターゲットから取る距離 </summary>
	private const float ESCAPE_DISTANCE = 8.0f;

	/// <summary>
	/// ターゲットを選び直す
	/// </summary>
	private void ReFindTarget()
	{
		var ec = controller as EnemyAIController;
		if (ec != null)
		{
			ec.ForceChoiceTarget();
		}
	}

	/// <summary>
	/// ターゲットの位置から距離を取るように走って逃げる
	/// </summary>
	private void EscapeFromCertainPosEx()
	{
		if (TargetObject == null)
		{
			return;
		}
		EscapeFromCertainPos(TargetObject.myTransform.position, ESCAPE_DISTANCE, true);
	}
}
