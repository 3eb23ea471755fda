/*
 * Floor effect that, at each interval, removes a percentage of a character's max HP as absolute
 * damage that ignores damage cuts, but never takes HP below 1. Quest atk sets the percentage (25
 * if not positive) and def sets the interval in seconds (2 if not positive). Characters that are
 * damage-immune, in the middle of a skill or dead are skipped.
 */
using UnityEngine;

public class HPDownLimit1 : AffectingFloor
{
	private const int DEFAULT_DOWN_RATIO = 25;

	private int DownRatio = 25;

	private const float DEFAULT_DOWN_INTERVAL_SEC = 2f;

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		m_IntervalTime = 2f;
		if (data.generateData != null)
		{
			if (data.generateData.atk > 0)
			{
				DownRatio = data.generateData.atk;
			}
			if (data.generateData.def > 0)
			{
				m_IntervalTime = data.generateData.def;
			}
			else
			{
				m_IntervalTime = 2f;
			}
		}
	}

	protected override void Affect(AffectingObject.TargetParam tParam)
	{
		if (tParam != null)
		{
			ProcMinusHP(tParam.chara, DownRatio);
		}
	}

	private void ProcMinusHP(Character chara, int ratio)
	{
		// A character at Hp 1 or lower takes no damage.
		if (chara.Hp > 1)
		{
			// The floored percentage of max HP is capped so that 1 HP remains. MaxHp 1000 at 25%
			// gives 250, but with Hp 100 the cap lowers it to 99.
			int damageValue = Mathf.FloorToInt((float)chara.MaxHp * ((float)ratio / 100f));
			if (chara.Hp - damageValue < 1)
			{
				damageValue = chara.Hp - 1;
			}
			DamageData damageData = new DamageData();
			damageData.DamageValue = damageValue;
			damageData.IsIgnoreDamageCut = true;
			damageData.IsAbsoluteDamage = true;
			damageData.HitSE = SoundManager.SE.damage;
			chara.Damage(damageData);
		}
	}

	protected override bool IsAffectTarget(AffectingObject.TargetParam tParam)
	{
		if (tParam == null)
		{
			return false;
		}
		Character character = tParam.chara;
		if (character.IsNoDamage || character.IsSkillPlaying || character.IsDead())
		{
			return false;
		}
		return true;
	}
}
