/*
 * A beneficial status that plays the effect in hit.num2 and registers under the BerserkGaugeUpBuff
 * id; IsBad returns false, so it is not counted as a debuff.
 */
using UnityEngine;

public class CharacterStatusBerserkGaugeUp : ComparableStatus
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, hit.num2);
		statusId = (int)Refer.Status.BerserkGaugeUpBuff;
	}

	public override bool IsBad() { return false; }
}
