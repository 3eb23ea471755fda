/*
 * Skeleton monster that stores its step action state using a path field subclasses can replace,
 * and plays motion 1 when running.
 */
using UnityEngine;

public class Monster_0006 : LowMonsterSkeleton {
	protected string stepActionPath = "act_10006010";
	public Monster_0006()
	{
	}

	/// <summary>
	/// ステップ開始
	/// </summary>
	private void Step()
	{
		// アクションを開始する.
		stepState = PlayActionPath(stepActionPath, Character.ActingActionMode.Normal, false, null, true);
	}

	public override void PlayMotionRun()
	{
		currentAnimationName = GetMotionName(1);
		Motion.CrossFade(animation, currentAnimationName);
	}
}
