/*
 * Provides a damage barrier whose threshold is Num0 thousandths of current HP, capped by statVal1.
 * OnDamage reports whether a hit falls at or below it, GetDamage supplies a fixed 1, and the
 * duration passes through the owner's buff time. For example, HP 5000 with Num0 200 gives 1000,
 * capped at 800; 800 passes and 801 does not.
 */
using UnityEngine;

public class CharacterStatusNogateAttackBarrier : CharacterStatus
{
	private const int Damage = 1;

	private float m_thresholdHpRate;

	private int m_maxThresholdHp;

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		int effectId = 0;
		if (0 < hit.num2)
		{
			effectId = hit.num2;
		}
		m_thresholdHpRate = (float)hit.Num0 * 0.001f;
		m_maxThresholdHp = hit.statVal1;
		base.Setup(owner, hit, effectId);
		statusId = (int)Refer.Status.NogateAttackBarrier;
	}

	public bool OnDamage(int damage)
	{
		int thresholdHp = Util.Ftoi((float)owner.Hp * m_thresholdHpRate);
		thresholdHp = Mathf.Min(thresholdHp, m_maxThresholdHp);
		return damage <= thresholdHp;
	}

	public int GetDamage()
	{
		return Damage;
	}

	public override bool IsBad()
	{
		return false;
	}

	protected override float GetEffectTime()
	{
		float effectTime = base.GetEffectTime();
		return owner.GetBuffTime(effectTime);
	}
}
