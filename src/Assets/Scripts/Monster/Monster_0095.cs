/*
 * Defines a skeleton monster that plays its walk motion when asked to run. Step stores the state
 * returned by its step action, and the catch check uses the argument 1.
 */
using UnityEngine;
using AISystem;

public class Monster_0095 : LowMonsterSkeleton 
{
	private readonly string STEP_ACTION_PATH = "act_10095010";

	#region skill
	private void Step()
	{
        stepState = PlayActionPath(STEP_ACTION_PATH, Character.ActingActionMode.Normal, false);
	}
	#endregion

	#region override
	public override void PlayMotionRun()
	{
		base.PlayMotionWalk();
	}

	public override bool IsCatchTarget()
	{
		return IsCatchTarget(1);
	}
	#endregion
}
