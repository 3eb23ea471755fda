/*
 * Makes a non-harmful invincibility status whose Setup passes a fixed effect id to the base and
 * sets its status id.
 */
using UnityEngine;

public class CharacterStatusInvincible : CharacterStatus
{
	public CharacterStatusInvincible()
	{
	}
	
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, 293);
		statusId = (int)Refer.Status.Invincible;
	}

	public override bool IsBad()
	{
		return false;
	}
}
