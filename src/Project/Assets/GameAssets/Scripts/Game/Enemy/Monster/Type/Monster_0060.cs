/*
 * Running uses motion 1 instead of the usual run motion, and Step plays the stepActionPath action.
 * CatchOnce falls back to the CatchMiss skill when the catch parameter for key holds no one.
 * SkillNoType values are enemy skill slot indices.
 */
using UnityEngine;

/// <summary>
/// チビトレス 捕食攻撃移動アクション差分対応
/// </summary>
public class Monster_0060 : LowMonsterSkeleton
{
	protected string stepActionPath = "act_10060010";

	enum SkillNoType
	{
		CatchDash = 0,//つかみ攻撃中の移動
		Catch = 1,//つかみ攻撃(パクッと)
		CatchMiss = 2,//つかみ失敗
		Throw = 3,//投げ
	}

	private void Step()
	{
		stepState = PlayActionPath( stepActionPath, ActingActionMode.Normal, false, null, true );
	}

	/// <summary>
	/// 走りアニメーション専用モーション
	/// </summary>
	public override void PlayMotionRun()
	{
		currentAnimationName = GetMotionName( 1 );
		Motion.CrossFade( animation, currentAnimationName );
	}

	private void CatchOnce( int key )
	{
		CatchParam param = CatchParamOnse( key );
		if( param == null || param.Count <= 0 ) {
			Skill( GetEnemySkillId( (int)( SkillNoType.CatchMiss ) ) );
			return;
		}
	}
}
