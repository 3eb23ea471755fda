/*
 * Buff that gives the owner a race group id, read through GroupId, for its duration. num2 picks a
 * ground effect, and the owner's buff-time rule adjusts the duration.
 */
using UnityEngine;

//種族キラー
public class CharacterStatusRaceKillerAdd : CharacterStatus
{
	private int groupId = 0;		//種族グループID

	public int GroupId
	{
		get { return groupId; }
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		// Clears any existing effect so a repeat setup shows the new one.
		DestoryEffect();

		int effectId = 0;
		if (0 < hit.num2)
		{
			effectId = hit.num2;
		}

		base.Setup(owner, hit, effectId);
		statusId     = (int)Refer.Status.RaceKillerAdd;

		// A non-positive num0 keeps the group id from an earlier setup.
		if (0 < hit.num0)
		{
			groupId = hit.num0;
		}
	}

	protected override void PlayEffect(int id)
	{
		PlayEffectGround(id);
	}

	public override bool IsBad()
	{
		return false;
	}

	protected override float GetEffectTime()
	{
		float time = base.GetEffectTime();
		return owner.GetBuffTime(time);
	}
}
