/*
 * Defines a stationary magic stone that cannot be attracted, turned, pushed or knocked back, and
 * has zero walk and run speed. Its walk, run, stun, damage and guard motion requests all play idle
 * instead. Damage from an action skill plays the guard sound and effect, and reaches base Damage
 * marked as guarded, with its normal and element values zeroed.
 */
using UnityEngine;

// 魔法石
public class Monster_0093 : LowMonster 
{
	public override bool IsAttractEnabled
	{
		get { return false; }
	}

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

	public override void PlayMotionGuard()
	{
		PlayMotionIdle();
	}

	protected override void Awake()
	{
		base.Awake();
		CreateTelepoCollision();
	}

	protected override void Start ()
	{
		base.Start();

		this.RotateSpeed = 0.0f;
	}

	#region Status()
	public override bool IsEnablePush(){
		return false;
	}
	protected override bool IsKnockBackMove(){
		return false;
	}
	public override float GetWalkSpeed()
	{
		return 0;
	}
	public override float GetRunSpeed()
	{
		return 0;
	}
	public override void ShowExplamationMark()
	{
	}
	#endregion

	public override int Damage(DamageData damage)
	{
		// Non-action skills pass to base Damage unchanged.
		if (InGameUtility.IsActionSkill(damage.SkillId))
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.guard, false, 0.0f);
			this.PlayEffect(Monster.Effect.MagicStoneGuard, string.Empty, Vector3.zero);
			damage.IsGuard = true;
			damage.DamageValue = 0;
            damage.ElementDamageValue = 0;
        }

		return base.Damage(damage);
	}
}
