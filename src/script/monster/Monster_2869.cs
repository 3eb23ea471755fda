/*
 * Same part as its base class, but idle plays the INTERVAL motion; walk, run and stealth moves use
 * it too, since they call PlayMotionIdle.
 */
using UnityEngine;

//=============================================================================
//　エネミー定義（No.2869 / デルデイラオフセットコアLeft）
//=============================================================================
public class Monster_2869 : Monster_2868
{
	/// <summary>
	/// 待機モーション再生.
	/// </summary>
	public override void PlayMotionIdle()
	{
		this.currentAnimationName = GetMotionName( ActionMode.INTERVAL );
		Motion.CrossFade( this.animation, this.currentAnimationName );
	}
}
