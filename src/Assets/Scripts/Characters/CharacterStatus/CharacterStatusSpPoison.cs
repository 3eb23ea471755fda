/*
 * A poison variant whose periodic action takes SP instead of HP, using the poison's timing. The
 * weapon-ability Setup applies the attacker's bad-status time rate first, then passes val1 on as
 * the amount taken each tick.
 */
using UnityEngine;

/// <summary>
/// SP毒. 毒と同じ間隔で、HPの代わりにSPを減らす.
/// </summary>
public class CharacterStatusSpPoison : CharacterStatusPoison
{
	protected override int GetStatusId
	{
		get { return (int)Refer.Status.SpPoison; }
	}

	protected override Color GetStatusColor
	{
		get { return new Color(0.3f, 0.3f, 1f); }
	}

	/// <summary>武器の能力から（val1: 1回に減らすSP）</summary>
	public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1, StageObject attacker)
	{
		SetBadStatusTimeUpRate(owner, attacker);
		Setup(owner, hit, weaponParamStatVal1);
	}

	protected override void OnSlipAction()
	{
		// DamageValue becomes SP damage instead of HP damage.
		owner.SpDamage(new SpDamageData(DamageValue, true));
	}
}
