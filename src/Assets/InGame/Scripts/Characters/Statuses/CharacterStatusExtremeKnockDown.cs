/*
 * Puts a player into an extreme knockdown driven by the hit's numbers. The status ends as soon as
 * the owner leaves that state, not when its timer runs out.
 */
using UnityEngine;

public class CharacterStatusExtremeKnockDown : CharacterStatus
{
	private StageObject attacker;

	public void Setup(Character owner, AttackTable.HitData hit, StageObject attacker)
	{
		// Stored first because the overridden Setup passes this.attacker on to the player.
		this.attacker = attacker;
		this.Setup(owner, hit);
	}

	#region method
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit);
		this.statusId = (int)Refer.Status.ExtremeKnockDown;
		Player player = owner as Player;
		if (player != null)
		{
			float knockBackDistance = hit.Num0;
			float knockDownTime = hit.Num1;
			int knockDownEffectId = hit.num2;
			player.ExtremeKnockDown(this.attacker, knockBackDistance, knockDownTime, knockDownEffectId);
		}
	}

	protected override void UpdateTimer()
	{
		// Time-up fires on the first frame the state is missing or is any other state.
		if (this.owner.StateContext.CurrentState == null || this.owner.StateContext.CurrentState.GetID() != (int)Character.StateID.ExtremeKnockDown)
		{
			this.OnTimeupStatus();
		}
	}

	public override bool IsBad()
	{
		return false;
	}

	public override bool IsCancel()
	{
		return false;
	}
	#endregion method
}
