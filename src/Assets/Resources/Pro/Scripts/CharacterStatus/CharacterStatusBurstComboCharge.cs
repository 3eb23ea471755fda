/*
 * A buff whose rate is num0 percent, so 25 gives 0.25, and whose timer runs only when num1 is
 * positive. It ends when an action skill that started during the status finishes; isPlaying is set
 * by OnActionSkillStart and checked in OnActionSkillFinish. Puppet and mirror owners never end it
 * this way.
 */
using UnityEngine;

public class CharacterStatusBurstComboCharge : CharacterStatus
{
	public override bool IsBad() { return false; }

	bool isPlaying;

	private float action_skill_up;
	private bool isEnableTimeUp;

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		action_skill_up = hit.num0;
		isEnableTimeUp = hit.num1 > 0;
		esn= hit.num2;
		Setup(owner, hit, esn);	// 開始EffectのみSetup.
		statusId = (int)Refer.Status.BurstComboCharge;
	}

	protected override void UpdateTimer()
	{
		// Without a positive num1 the timer never counts down, so only an action skill finish can
		// end the status.
		if (!isEnableTimeUp) {
			return;
		}
		base.UpdateTimer();
	}

	public override float GetRate()
	{
		return action_skill_up * 0.01f;
	}

	public override void OnActionSkillRestart()
	{
		isPlaying = false;
	}

	public override void OnActionSkillStart ()
	{
		isPlaying = true;
	}

	public override bool OnActionSkillFinish(ActionSkillTable.Data skill)
	{
		if(owner.IsPuppet || owner.IsMirror) { return false; }
		if(!base.OnActionSkillFinish(skill))
		{
			isPlaying = false;
			return false;
		}
		// A finish with no matching start, or after OnActionSkillRestart, is ignored.
		if(!isPlaying) { return false; }
		End();
		return true;
	}
}
