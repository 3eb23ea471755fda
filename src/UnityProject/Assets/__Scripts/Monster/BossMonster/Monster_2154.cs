/*
 * A chasing boss that plays idle in place of walk and run motions and skips any action animation
 * named like its first listed motion.
 */
using UnityEngine;


public class Monster_2154 : BossMonster
{
	private string[] execActionObjectName =
	{
		"ResetHp"
		, "SetBGMVolumeRate"
	};
	
	public override void SetupBehaviour()
	{
		base.SetupBehaviour();
		CreateBehaviour( MonsterBehaviour.BehaviourType.Chase );
	}
	
	public override void PlayMotionWalk()
	{
		PlayMotionIdle();
	}

	public override void PlayMotionRun()
	{
		PlayMotionIdle();
	}
	
	private void ResetHp()
	{
		// Adds a full MaxHp worth of HP, then refreshes the HP slider and shows the bar.
		AddHp( MaxHp, false, false );
		SetHpSlider();
		ShowHpBar( 3.0f );
	}

	public override void ActionPlayAnime(string anime_name, float now_timer)
	{
		if ( anime_name != GetMotionNameWithMotionList( 0 ) ) {
			base.ActionPlayAnime( anime_name, now_timer );
		}
	}
	
	public override string[] ForceExecActionObjectName()
	{
		return execActionObjectName;
	}
}
