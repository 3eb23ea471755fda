using UnityEngine;

public class CharacterStatusNogateAttackBarrier : CharacterStatus
{
	private const int Damage = 1;

	private float m_thresholdHpRate;

	private int m_maxThresholdHp;

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		int num = 0;
		if (0 < hit.num2)
		{
			num = hit.num2;
		}
		m_thresholdHpRate = (float)hit.Num0 * 0.001f;
		m_maxThresholdHp = hit.statVal1;
		base.Setup(owner, hit, num);
		statusId = 98;
	}

	public bool OnDamage(int damage)
	{
		int num = Util.Ftoi((float)owner.Hp * m_thresholdHpRate);
		num = Mathf.Min(num, m_maxThresholdHp);
		return damage <= num;
	}

	public int GetDamage()
	{
		return 1;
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
