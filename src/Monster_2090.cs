/*
 * Parts monster that ignores skill damage from the start under AI type 1, and hides its parts and
 * catch objects when it dies.
 */
using UnityEngine;
using AISystem;

public class Monster_2090 : PartsMonster
{
    private enum AIType
    {
        InvalidSkillDamage = 1,
    }

    protected override void Start()
    {
        base.Start();

        if (MonsterAi == (int)AIType.InvalidSkillDamage)
        {
            SetInvalidSkillDamage(true);
        }
    }

    public override void Death()
    {
        base.Death();
        SetActivePartsGameObject(false);
        SetActiveCatchGameObject(false);
    }
}
