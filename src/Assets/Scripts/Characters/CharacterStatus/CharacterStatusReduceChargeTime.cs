/*
 * Comparable buff whose rate is Num0 in hundredths, with an optional effect id from num2.
 */
using UnityEngine;

//チャージ短縮
public class CharacterStatusReduceChargeTime : ComparableStatus
{
	 public override void Setup(Character owner, AttackTable.HitData hit)
	{
		int effectId = 0;
		if (0 < hit.num2)
		{
			effectId = hit.num2;
		}

		base.Setup(owner, hit, effectId);
		statusId = (int)Refer.Status.ReduceChargeTime;
	}

	public override float GetRate()
	{
		// Num0 30 gives 0.3.
		return hit.Num0 * 0.01f;
	}

	public override bool IsBad()
	{
		return false;
	}
}
