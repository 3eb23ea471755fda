/*
 * Boss that routes walk, run, idle-stun and damage motions to the idle motion, plays no death
 * effect or sound, shows no exclamation mark or boss-appear name, and dies through Vanish.
 */
using UnityEngine;

public class Monster_2093 : BossMonster {

	void Vanish ()
	{
		Death ();
	}

	// モーション再生.
	public override void PlayMotionWalk()
	{
		PlayMotionIdle();
	}

	public override void PlayMotionRun()
	{
		PlayMotionIdle();
	}

	public override void PlayMotionIdleStun()
	{
		PlayMotionIdle();
	}

	public override void PlayMotionDamage()
	{
		PlayMotionIdle();
	}

	protected override void DeadPlayEffect ()
	{
	}

	protected override void DeadPlaySE ()
	{
	}

	public override void ShowExplamationMark ()
	{
	}

	public override bool IsShowNameBossAppear()
	{
		return false;
	}
}
