// @file MultiLockOnWithSkill.cs
// @brief 同時ロックオンスキルの亜種 for Story
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 同時ロックオンスキルの亜種 for Story
/// 基本的にはMultiLockOnと同じだが、以下の点で異なる
/// 　・ストーリー専用
/// </summary>
public class MultiLockOnWithSkill : MultiLockOn
{
	/// <summary>
	/// Effect id slots extend the base range by one per AddSkillEffectType member. With the single
	/// SkillBurst member this is MultiLockOnEffectMax + 1.
	/// </summary>
	public static readonly int MultiLockOnWithSkillEffectMax = MultiLockOn.MultiLockOnEffectMax + Enum.GetValues(typeof(AddSkillEffectType)).Length;

	/// <summary>
	/// PreprocessForInvokeSkill fills this snapshot of captured targets.
	/// ApplyFixedTargetForSpecialAction then copies it into m_FixedTargets, so
	/// PreprocessForInvokeSkill must run first.
	/// </summary>
	private List<StageObject> m_SpecialActionTargetList;

	public override int GetID()
	{
		return (int)Refer.SpecialActionType.MultiSkillTargetting;
	}

	// ユーザーデータのセットアップ
	public override void Setup(Player player)
	{
		base.Setup(player);

		m_SpecialActionTargetList = new List<StageObject>();
		// Resolves burstSE from the player's extend data; it stays empty when no matching special
		// attack type is found.
		SetSeName(player);
	}

	private string burstSE = string.Empty;


	public override void ExecuteAttack(
			string hitId,
			float attackDelay,
			float effectDelay,
			int hitCount,
			float hitInterval,
			int effectType,
			string seName = ""
	)
	{
		// Burst hits replace whatever sound name the caller passed with the one resolved at setup.
		if (effectType == (int)AddSkillEffectType.SkillBurst)
		{
			seName = burstSE;
		}

		base.ExecuteAttack(hitId,
			attackDelay,
			effectDelay,
			hitCount,
			hitInterval,
			effectType,
			seName);
	}

	protected override EffectController CreateEffect(Transform tr, int effectType)
	{
		EffectController effect = base.CreateEffect(tr, effectType);
		if (effect == null)
		{
			return null;
		}
		if (effectType == (int)AddSkillEffectType.SkillBurst)
		{
			// Burst effects follow their parent's scale and are left unmanaged; other effect types
			// keep the base settings.
			effect.isDependScale = true;
			effect.isManaged = false;
		}
		return effect;
	}

	protected override void AddStatusUpRate(AttackCollision ac)
	{
		base.AddStatusUpRate(ac);
	}

	public override void PreprocessForInvokeSkill()
	{
		m_SpecialActionTargetList.Clear();

		if (m_CapturedTargetDataList == null || m_CapturedTargetDataList.Count == 0)
		{
			return;
		}

		for (int i = 0; i < m_CapturedTargetDataList.Count; ++i)
		{
			m_SpecialActionTargetList.Add(m_CapturedTargetDataList[i].target);
		}
	}

	public override void ApplyFixedTargetForSpecialAction()
	{
		m_FixedTargets = m_SpecialActionTargetList.ToArray();
	}

	protected override int GetEffectIdLength()
	{
		return MultiLockOnWithSkillEffectMax;
	}

	public void SetSeName(Player player)
	{
		var ed = player.GetExtendData();
		if (ed == null)
		{
			return;
		}

		if (ed.skill == null)
		{
			return;
		}

		if (ed.skill.specialAttackType == null)
		{
			return;
		}

		// Each matching entry overwrites burstSE, so the last matching index wins. attack.num is
		// read at the same index as specialAttackType.
		for (int no = 0; no < ed.skill.specialAttackType.Count; no++)
		{
			int specialActionType = ed.skill.specialAttackType[no];

			if (specialActionType != GetID())
			{
				continue;
			}

			burstSE = GetSeIDfromActionData(ed.attack.num[no]);
		}
	}

	public static string GetSeIDfromActionData(int id)
	{
		if (id <= 0)
		{
			return string.Empty;
		}
		// Zero-pads the id to nine digits, e.g. 42 gives se_sp_000000042.
		return string.Format("se_sp_{0:D9}", id);
	}
	
	public static List<string> GetSeNameList(int targetId)
	{
		// Ids of zero or below give null rather than an empty list, and SpecialAction.GetAllSeName
		// null-checks the result.
		if (0 < targetId)
		{
			string se = GetSeIDfromActionData(targetId);
			if(!string.IsNullOrEmpty(se))
			{
				List<string> result = new List<string>();
				result.Add(se);
				return result;
			}
		}
		return null;
	}

	public enum AddSkillEffectType
	{
		SkillBurst = 5,
	}
}
