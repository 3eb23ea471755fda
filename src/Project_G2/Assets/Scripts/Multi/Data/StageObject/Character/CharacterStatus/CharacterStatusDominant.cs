/*
 * Marks one enemy as dominated for a time and records it in InGameManager.DominatedEnemy, clearing
 * that entry on destroy only if it still points at this owner. IsValid tells whether another
 * character is within the horizontal range set in statVal1.
 */
using UnityEngine;

public class CharacterStatusDominant : CharacterStatus
{
	public const int EffectId = 13708;
	/// <summary>
	/// Stored squared so IsValid can compare without a square root.
	/// </summary>
	private float sqrDistanceRange = 0;

	/// <summary>
	/// The status id is set before the base Setup. The timer is scaled after it, by 1 plus the
	/// attacker-based bad-status rate.
	/// </summary>
	public void Setup(Character owner, AttackTable.HitData hit, StageObject attacker)
	{
		SetBadStatusTimeUpRate(owner, attacker);
		this.statusId = (int)Refer.Status.Dominate;
        base.Setup(owner, hit, EffectId);

        timer *= ( 1 + badStatusTimeUpRate);
		if (null != effect)
		{
			// The effect is kept alive instead of removing itself, so it lasts as long as the
			// status.
			effect.IsAutoDestroy = false;
		}
		
		// statVal1 5 gives 25; a character 4 units away horizontally gives 16 and is in range.
		sqrDistanceRange = hit.statVal1*hit.statVal1;

		// Only one dominated enemy is held, so a new setup replaces any earlier one.
		Singleton<InGameManager>.I.DominatedEnemy = owner;
	}
    
    protected override float GetEffectTime()
    {
        return this.GetEffectTime(false);
    }

	public bool IsValid(Character character)
	{
		// Height is ignored, so only the horizontal gap counts; the range check is inclusive.
		float distance = Util.SqrMagnitudeIgnoreHeight(owner.transform.position, character.transform.position);
		if (distance <= sqrDistanceRange)
		{
			return true;
		}

		return false;
	}

	protected override void PlayEffect(int id)
	{
		//進行地面エフェクト
		PlayEffectGround(id);
	}

	protected override void OnDestroy()
	{
		if (Singleton<InGameManager>.IsValid())
		{
			// Cleared only when it still names this owner, so a newer domination of another enemy
			// stays in place.
			if (Singleton<InGameManager>.I.DominatedEnemy == owner)
			{
				Singleton<InGameManager>.I.DominatedEnemy = null;
			}
		}

		base.OnDestroy();
	}
}
