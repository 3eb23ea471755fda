/*
 * Drives a shadow-clone stand whose attacks depend on the owner's charge state and on the
 * configured StandAttackType. Each Update first recomputes doAttack and the animation type index
 * from the owner's controller, state and target, then runs the base update. PlayAttack and
 * UpdateAutoAttack both check that flag before attacking. IsValidAutoAttack decides whether auto
 * attacks may run at all and reports charge attacks to the user controller. SetStandAttackType
 * should be called before use, because RemoveStand derives the status it removes from the same
 * type.
 */
using UnityEngine;

public class AttackInChargeStand : ShadowCloneAutoStand
{
	private bool doAttack;

	protected AttackInChargeStand.StandAttackType standAttackType;

	private enum AttackType
	{
		Attack,
		Charge
	}

	public enum StandAttackType
	{
		ChargeOnly,
		ChargeAndAttack,
		ChargeAndAuto
	}

	public void SetStandAttackType(AttackInChargeStand.StandAttackType type)
	{
		this.standAttackType = type;
	}

	/// <summary>
	/// Maps the configured attack type to the owner status that represents this stand; an unlisted
	/// value yields Refer.Status.None, so RemoveStand then removes that value.
	/// </summary>
	private Refer.Status GetStatusId()
	{
		switch (this.standAttackType)
		{
		case AttackInChargeStand.StandAttackType.ChargeOnly:
			return Refer.Status.AttackInChargeStand;
		case AttackInChargeStand.StandAttackType.ChargeAndAttack:
			return Refer.Status.AttackInAtkChargeStand;
		case AttackInChargeStand.StandAttackType.ChargeAndAuto:
			return Refer.Status.ChargeAndAutoAttackAlma;
		default:
			return Refer.Status.None;
		}
	}

	protected override void RemoveStand()
	{
		this.owner.RemoveStatus(this.GetStatusId());
	}

	protected override void Update()
	{
		// Runs before base.Update so the base update sees this frame's doAttack and animation
		// index rather than last frame's.
		this.SetAnimationTypeIndex();
		base.Update();
	}

	private void SetAnimationTypeIndex()
	{
		// Cleared on every call so a stale true from an earlier frame never triggers an attack.
		// Index 1 is chosen while the user controller reports a charge. Index 0 marks a
		// normal-attack action for ChargeAndAttack, or a reachable non-placement target for
		// ChargeAndAuto.
		this.doAttack = false;
		if (this.IsChargeAtUserController())
		{
			this.doAttack = true;
			this.SetAnimationTypeIndex(1);
		}
		else if (this.standAttackType == AttackInChargeStand.StandAttackType.ChargeAndAttack)
		{
			if ((Character.StateID)this.owner.StateContext.CurrentState.GetID() == Character.StateID.Action)
			{
				PlayerStateAction playerStateAction = this.owner.StateContext.CurrentState as PlayerStateAction;
				if (playerStateAction != null && InGameUtility.IsNormalAttack(playerStateAction.SkillId))
				{
					this.doAttack = true;
					this.SetAnimationTypeIndex(0);
				}
			}
		}
		else if (this.standAttackType == AttackInChargeStand.StandAttackType.ChargeAndAuto && this.owner.TargetObject != null && !(this.owner.TargetObject is PlacementObject))
		{
			int currentSkillId = this.owner.GetCurrentSkillId();
			if (!InGameUtility.IsActionSkill(currentSkillId) && this.CheckTargetDist())
			{
				this.doAttack = true;
				this.SetAnimationTypeIndex(0);
			}
		}
	}

	private bool CheckTargetDist()
	{
		if (this.owner == null || this.owner.TargetObject == null)
		{
			return false;
		}
		float sqrDist = Util.SqrMagnitudeIgnoreHeight(this.owner.myTransform.position, this.owner.TargetObject.myTransform.position);
		// targetSqrDist is squared before the comparison, so it works as a plain distance limit:
		// with 5, sqrDist must be below 25. Zero or negative means no limit at all.
		return this.targetSqrDist <= 0f || sqrDist < this.targetSqrDist * this.targetSqrDist;
	}

	public override void PlayAttack(CharacterStateAction.SKILL_TYPE skillType = CharacterStateAction.SKILL_TYPE.NONE)
	{
		// Recomputed here so calls made outside Update follow the same rules as the per-frame
		// check.
		this.SetAnimationTypeIndex();
		if (!this.doAttack)
		{
			return;
		}
		base.PlayAttack(skillType);
	}

	protected override void UpdateAutoAttack()
	{
		// Outside stage state 3 no attack runs, and the controller's punicon is invalidated
		// instead.
		if (Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.StateContext.CurrentState.GetID() != 3)
		{
			if (this.userController != null)
			{
				this.userController.InvalidatePunicon();
			}
			return;
		}
		if (!this.attackFlag && this.doAttack)
		{
			this.PlayAttack(CharacterStateAction.SKILL_TYPE.NONE);
		}
		else if (!this.attackFlag)
		{
			this.ResetStandRotation();
		}
	}

	protected override bool IsValidAutoAttack()
	{
		bool isValid = true;
		if (this.isCannonWarp)
		{
			isValid = false;
		}
		Player player = this.owner as Player;
		if (player != null && player.IsReturning)
		{
			isValid = false;
		}
		PlayerStateAction playerStateAction = this.owner.StateContext.CurrentState as PlayerStateAction;
		if (playerStateAction != null && InGameUtility.IsActionSkill(playerStateAction.SkillId))
		{
			isValid = false;
		}
		bool isAttackInCharge = false;
		if (isValid)
		{
			// ChargeAndAuto without the charge animation (index 1) only needs an existing,
			// non-placement, in-range target. Every other case requires IsCharge, and only that
			// path sets isAttackInCharge.
			if (this.standAttackType == AttackInChargeStand.StandAttackType.ChargeAndAuto && this.animationTypeIndex != 1)
			{
				isValid = (this.owner.TargetObject != null && !(this.owner.TargetObject as PlacementObject) && this.CheckTargetDist());
			}
			else
			{
				isValid = this.IsCharge();
				isAttackInCharge = isValid;
			}
		}
		if (this.userController != null)
		{
			this.userController.IsAttackInChargeFromStatus = isAttackInCharge;
		}
		// Resets the stand's facing when it can't attack and has no target to aim at.
		if (!isValid && this.owner != null && this.owner.TargetObject == null)
		{
			this.ResetStandRotation();
		}
		return isValid;
	}

	private void ResetStandRotation()
	{
		if (this.standEffectController != null)
		{
			this.standEffectController.myTransform.localRotation = Quaternion.identity;
		}
	}

	/// <summary>
	/// True when the user controller is charging. For ChargeAndAttack only, it is also true when
	/// the owning Player is in the Action state running a normal-attack skill.
	/// </summary>
	public bool IsCharge()
	{
		if (this.IsChargeAtUserController())
		{
			return true;
		}
		Player player = this.owner as Player;
		bool result = false;
		if (player != null && this.standAttackType == AttackInChargeStand.StandAttackType.ChargeAndAttack && (Character.StateID)player.StateContext.CurrentState.GetID() == Character.StateID.Action)
		{
			PlayerStateAction playerStateAction = this.owner.StateContext.CurrentState as PlayerStateAction;
			if (playerStateAction != null && InGameUtility.IsNormalAttack(playerStateAction.SkillId))
			{
				result = true;
			}
		}
		return result;
	}
}
