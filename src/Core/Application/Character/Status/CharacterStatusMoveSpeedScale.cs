/*
 * Scales a character's movement speed by hit.num1 / 1000 for hit.num0 milliseconds, or 0.4 seconds
 * when num0 is not positive, and shows effect num2. The attack id lets callers recognise repeat
 * hits. The status ends when the owner dies.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterStatusMoveSpeedScale : CharacterStatus
{
	protected float speedScale;

	protected float effectTime = 0.4f;

	protected int m_AtkId = -1;

	public void Setup(Character owner, AttackTable.HitData hit, StageObject attacker)
	{
		if (hit.num1 == 0)
		{
			End();
		}
		if (0 < hit.num0)
		{
			// Milliseconds to seconds: 1500 becomes 1.5.
			effectTime = (float)hit.num0 / 1000f;
		}
		base.Setup(owner, hit, hit.num2);
		statusId = (int)Refer.Status.MoveSpeedScale;
		speedScale = CalcSppedScale(owner, hit);
		if (0 < hit.attackId)
		{
			m_AtkId = hit.attackId;
		}
	}

	public bool EqualHit(AttackTable.HitData tar)
	{
		// Never matches when this status had no positive attack id.
		return tar != null && 0 < m_AtkId && m_AtkId == tar.attackId;
	}

	/// <summary>
	/// When both scales are negative, the more negative one wins; otherwise the larger one wins.
	/// For example, current -0.5 against -0.3 gives true, and current 1.2 against 0.8 gives true.
	/// </summary>
	public bool IsHightPriority(AttackTable.HitData tar)
	{
		float hitSpeedScale = CalcSppedScale(owner, tar);
		if (speedScale < 0f && hitSpeedScale < 0f)
		{
			return speedScale <= hitSpeedScale;
		}
		return speedScale >= hitSpeedScale;
	}

	protected override float GetDefaultTime()
	{
		return effectTime;
	}

	protected override float GetEffectTime()
	{
		return effectTime;
	}

	protected virtual bool IsValid()
	{
		if (owner.IsDead())
		{
			return false;
		}
		return true;
	}

	protected override void Update()
	{
		if (!IsValid())
		{
			End();
		}
		else
		{
			base.Update();
		}
	}

	public override float GetRate()
	{
		return speedScale;
	}

	public void ResetBuffTimer()
	{
		ResetTimer();
	}

	public static void GetEffectIds(QuestGenerateModel.Attack.HitInfo hitInfo, List<int> ids)
	{
		if (0 < hitInfo.num2)
		{
			ids.Add(hitInfo.num2);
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

	private static float CalcSppedScale(Character chara, AttackTable.HitData hit)
	{
		if (hit == null)
		{
			return 1f;
		}
		// A null hit yields a neutral 1. For example, num1 500 yields 0.5.
		return (float)hit.num1 / 1000f;
	}
}
