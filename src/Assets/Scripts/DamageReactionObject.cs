/*
 * A breakable object that sets each positive hit's damage value to 1 and plays its Damage trigger
 * before the base calculation. Elemental damage is always zero, and breaking plays no effect or
 * sound and drops no HP item.
 */
using UnityEngine;

/// <summary>
/// ダメージリアクションオブジェクト
/// </summary>
public class DamageReactionObject : BreakableObjectBase
{
	protected override int CalculateDamage(DamageData damage)
	{
		if (damage.DamageValue > 0)
		{
			damage.DamageValue = 1;
			animator.SetTrigger("Damage");
		}
		return base.CalculateDamage(damage);
	}

	protected override int CalculateElementDamage(DamageData damage)
	{
		return 0;
	}

	/// <summary>
	/// 破壊演出を再生
	/// </summary>
	public override void PlayBreakEffect()
	{
	}

	public override void PlayBreakSE()
	{
	}

	protected override void DropHpItem()
	{
	}
}
