/*
 * Barrier buff that counts hits and then counters. Each damage other than a just guard takes one
 * from hitCount. When the count reaches zero, a Player owner that isn't caught cancels its charge
 * input, returns to idle and plays the skill from num0, after which the status ends.
 */
using UnityEngine;

public class CharacterStatusRevengeBarrier : CharacterStatus
{
	protected int hitCount = 0;
	protected int revengeSkillId = 0;

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		int effectId = 1493;

		if (0 < hit.num0)
		{
			revengeSkillId = hit.num0;
		}
		if (0 < hit.num2)
		{
			effectId = hit.num2;
		}

		// The count is always one, so the first qualifying hit triggers the counter.
		int maxCount = 1;
		if (0 < maxCount)
		{
			hitCount = maxCount;
		}

		base.Setup(owner, hit, effectId);
		statusId = (int)Refer.Status.RevengeBarrier;
	}

	public override int OnDamage(DamageData damage)
	{
		// 残り回数がない場合は何もしない
		if(0 >= hitCount)
        {
            return 0;
        }

		if(damage.IsJustGurd)
		{
			return 0;
		}

		hitCount--;

		// 回数カウント中は何もしない
		if (0 < hitCount)
		{
			return 0;
		}

		// 反撃処理
		if (owner.StateContext != null)
		{
			// caught状態かどうか
			if (owner.IsPredation() == false)
			{
                Player player = owner as Player;
				// This needs a positive skill id that the player can play now; otherwise the
				// barrier still ends, without a counter.
				if (player != null && revengeSkillId > 0 && player.IsEnablePlaySkill(revengeSkillId))
				{
					RequestClosePunicon(player);
					player.IsActionSkillGainCountUp = false;
					player.PlaySkill(revengeSkillId, CharacterStateAction.SKILL_TYPE.NONE, true, true);
				}
            }
		}

		End();
		return 0;
	}

	protected void RequestClosePunicon(Player player)
	{
		if (player == null)
		{
			return;
		}

		// Only a UserController has charge and input to clear; with any other controller the
		// player is left as is.
		UserController userController = player.controller as UserController;
		if (userController == null)
		{
			return;
		}

		userController.ResetCharge(false);
		userController.InvalidatePunicon();

		owner.Idle(false);
	}

	protected override void UpdateTimer()
	{
		// Base timer handling runs only while timer is positive.
		if(0 >= timer)
		{
			return;
		}

		base.UpdateTimer();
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
