/*
 * Raises attack in proportion to the share of HP already lost, scaling linearly to Num0 percent at
 * zero HP. A missing owner or a MaxHp of 0 or less gives no bonus.
 */
using UnityEngine;

/// <summary>
/// 減っているHPに応じて攻撃力アップ. hit.Num0: HPが0の時のアップ率
/// </summary>
public class CharacterStatusAtkUpDependOnConsumeHp : CharacterStatus
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, (0 < hit.num2) ? hit.num2 : 0);
		statusId = (int)Refer.Status.AtkUpDependOnHp;
	}

	public override float GetRate()
	{
		if (owner == null || owner.MaxHp <= 0)
		{
			return 0f;
		}
		// Example: HP 300 of 1000 gives a consumed share of 0.7; with Num0 50 the rate is 0.5 *
		// 0.7 = 0.35. Clamp01 keeps overhealed HP from making the rate negative.
		float consumeRate = 1f - Mathf.Clamp01((float)owner.Hp / owner.MaxHp);
		return hit.Num0 * 0.01f * consumeRate;
	}

	public override bool IsBad()
	{
		return false;
	}

	protected override float GetEffectTime()
	{
		return owner.GetBuffTime(base.GetEffectTime());
	}
}
