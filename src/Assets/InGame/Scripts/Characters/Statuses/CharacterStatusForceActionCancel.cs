/*
 * Interrupts the owner's current action once. Setup forces the owner to idle and, for user
 * controllers, clears the charge and the normal attack combo; later Setup calls on the same
 * component do nothing.
 */
using UnityEngine;

public class CharacterStatusForceActionCancel : CharacterStatus
{
	private bool isHit;

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		if (this.isHit)
		{
			return;
		}

		base.Setup(owner, hit, hit.num2);
		this.statusId = (int)Refer.Status.ForcedCancelAttack;

		this.owner.Idle();

		UserController userController = this.owner.controller as UserController;
		if (userController != null)
		{
			userController.ResetCharge();
			userController.NormalAttackIndex = 0;
		}

		this.isHit = true;
	}

	#region method
	public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1, int weaponParamStatVal2, StageObject attacker)
	{
		// The extra weapon and attacker arguments are not used.
		this.Setup(owner, hit);
	}

	public override bool IsBad()
	{
		return false;
	}
	#endregion method
}
