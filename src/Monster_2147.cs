/*
 * Runs a large shield monster with a fixed shield repair time and a rotation speed taken from its
 * shield data. RecoveryShield reopens the shield.
 */
using UnityEngine;

public class Monster_2147 : ShieldMonster
{
	protected override float GetShieldRepairTime => 10f;

	protected override float GetRotateAngleSpeed => shieldMonsterData.speed;

	protected override int GetShieldEffectId => 16540;

	protected override int GetShieldBreakEffectId => 16541;

	protected override float GetShieldBreakEffectLifeTime => 5f;

	protected override void Awake()
	{
		base.Awake();
		sizeType = SizeType.Large;
	}

	public void RecoveryShield()
	{
		ChangeShieldState(new OpenShieldState(this));
	}

	public override bool SetParentMonster(Monster parent, Transform parentTransform)
	{
		// A Monster_2141 parent receives this shield before the usual parent setup.
		if (parent is Monster_2141)
		{
			Monster_2141 parentMonster = parent as Monster_2141;
			parentMonster.SetShield(this);
		}
		return base.SetParentMonster(parent, parentTransform);
	}
}
