/*
 * An action-skill buff that stores a spr bonus and an action skill rate. It is marked active when
 * an action skill starts. When the skill finishes or the owner takes damage, it ends itself unless
 * RealStatausId is 0xD2, then runs an optional callback.
 */
using System;

public class CharacterStatusMentalConcentration : CharacterStatus
{
	private int sprUp;

	private float actionSkillUp;

	private Action actionSkillFinishCallback;

	public bool isActivate { get; set; }

	public void SetActionSkillFinishCallback(Action callback)
	{
		this.actionSkillFinishCallback = callback;
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		this.DestoryEffect();
		// Passes 0xCD3 instead of statVal1 when hit.effect is 0x4E.
		base.Setup(owner, hit, (hit.effect != 0x4E) ? hit.statVal1 : 0xCD3);
		this.statusId = 78;
		// The hit's effect id is kept apart from the fixed statusId 78 so the finish logic can
		// tell variants apart.
		this.RealStatausId = hit.effect;
		this.isActivate = false;
		this.sprUp = hit.num0;
		// num2 is a percentage: 25 gives 0.25.
		this.actionSkillUp = (float)hit.num2 * 0.01f;
		this.actionSkillFinishCallback = null;
	}

	protected override void PlayEffect(int id)
	{
		this.PlayEffectGround(id);
	}

	public override void OnActionSkillRestart()
	{
		this.isActivate = false;
	}

	public override void OnActionSkillStart()
	{
		this.isActivate = true;
	}

	/// <summary>
	/// Clears the flag and returns false when the base rejects the finish; otherwise an active
	/// status ends (not for RealStatausId 0xD2), and the callback runs either way.
	/// </summary>
	public override bool OnActionSkillFinish(ActionSkillTable.Data skill)
	{
		if (!base.OnActionSkillFinish(skill))
		{
			this.isActivate = false;
			return false;
		}
		if (this.isActivate)
		{
			this.isActivate = false;
			if (this.RealStatausId != 0xD2)
			{
				this.End();
			}
		}
		if (this.actionSkillFinishCallback != null)
		{
			this.actionSkillFinishCallback();
		}
		return true;
	}

	public override int OnDamage(DamageData damageData)
	{
		// Forcing isActivate makes damage act like a skill finish, ending the status and running
		// the callback before base damage handling.
		this.isActivate = true;
		this.OnActionSkillFinish(null);
		return base.OnDamage(damageData);
	}

	public int GetSprUp()
	{
		return this.sprUp;
	}

	public float GetActionSkillUpRate()
	{
		// Adds the owner's BuffBoostRate: 0.25 plus 0.1 gives 0.35.
		return this.actionSkillUp + this.owner.BuffBoostRate;
	}

	public override bool IsBad()
	{
		return false;
	}

	protected override float GetEffectTime()
	{
		float effectTime = base.GetEffectTime();
		// The base duration is passed through the owner's GetBuffTime.
		return this.owner.GetBuffTime(effectTime);
	}
}
