/*
 * Damage buff with two rates, Num0 and statVal1, both in hundredths. Its effect id is num2, or
 * num2 + 1 once a Player owner has any LastRevengeRaces entry.
 */
using UnityEngine;

public class CharacterStatusRevengeDamageUp : CharacterStatus
{
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        int effectId = 0;
        if (0 < hit.num2)
        {
            Player player = owner as Player;
            if (player != null && player.LastRevengeRaces.Count > 0)
            {
                effectId = hit.num2 + 1;
            }
            else
            {
                effectId = hit.num2;
            }
        }

        base.Setup(owner, hit, effectId);
        statusId = (int)Refer.Status.RevengeDamageUp;
    }

    protected override void Update()
    {
        // Swaps the plain effect for the num2 + 1 variant as soon as revenge races appear; this
        // method swaps only in that direction.
        if (effect != null && esn == hit.num2)
        {
            Player player = owner as Player;
            if (player != null && player.LastRevengeRaces.Count > 0)
            {
                DestoryEffect();
                esn = hit.num2 + 1;
                PlayEffect(esn);
            }
        }
        base.Update();
    }

    public float GetNormalRate()
    {
        // Num0 25 gives 0.25; GetElementRate reads statVal1 the same way.
        return hit.Num0 * 0.01f;
    }

	public float GetElementRate()
	{
		return hit.statVal1 * 0.01f;
	}

	public override bool IsBad()
	{
		return false;
	}

	protected override float GetEffectTime()
	{
		float time = base.GetEffectTime();
		// The owner's buff-time rule adjusts the base duration.
		return owner.GetBuffTime(time);
	}

}
