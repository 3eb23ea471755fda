/*
 * Gives this monster its own down-start, down-loop and down-end animations. Each override stores
 * the clip name in currentAnimationName and cross-fades to it.
 */
using UnityEngine;

/// <summary>
/// 雪原：雪に埋まる
/// </summary>
public class Monster_0057 : LowMonster
{
	/// <summary>
	/// Clip names for the three down phases, in start, loop and end order.
	/// </summary>
	const string ANIM_NAME_DOWN_START = "anm_10057005_s";
	const string ANIM_NAME_DOWN_LOOP = "anm_10057005_l";
	const string ANIM_NAME_DOWN_END = "anm_10057005_e";

	#region PlayMotion

	public override void PlayMotionDownStart()
	{
		currentAnimationName = ANIM_NAME_DOWN_START;
		Motion.CrossFade( animation, currentAnimationName );
	}

	public override void PlayMotionDown()
	{
		currentAnimationName = ANIM_NAME_DOWN_LOOP;
		Motion.CrossFade( animation, currentAnimationName );
	}

	public override void PlayMotionDownEnd()
	{
		currentAnimationName = ANIM_NAME_DOWN_END;
		Motion.CrossFade( animation, currentAnimationName );
	}
	#endregion
}
