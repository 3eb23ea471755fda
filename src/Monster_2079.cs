/*
 * Boss that never moves: rotation, walk and run speeds are zero, pushing and knockback movement
 * are off, and these motion methods play nothing. Awake adds CreateTelepoCollision after base
 * setup, and Start runs CharacterUtility.CheckShader on every toon renderer.
 */
using UnityEngine;

public class Monster_2079 : BossMonster
{
	protected override void Awake()
	{
		base.Awake();
		CreateTelepoCollision();
	}

	protected override void Start ()
	{
		base.Start();

		RotateSpeed = 0.0f;

		foreach (Renderer r in toonRenderers)
		{
			CharacterUtility.CheckShader(r);
		}
	}
	
	public override bool IsEnablePush()
	{
		return false;
	}

	protected override bool IsKnockBackMove()
	{
		return false;
	}

	public override float GetWalkSpeed()
	{
		return 0.0f;
	}

	public override float GetRunSpeed()
	{
		return 0.0f;
	}

	public override void PlayMotionIdle()
	{
	}
	
	public override void PlayMotionIdleCharge()
	{
	}
	
	public override void PlayMotionIdleStun()
	{
	}

	public override void PlayMotionWalk()
	{
	}

	public override void PlayMotionRun()
	{
	}
	
	public override void PlayMotionDamage()
	{
	}

	public override void PlayMotionGuard()
	{
	}
	
	public override void PlayMotionDie()
	{
	}
}
