/*
 * Defines a monster that cannot be attracted or pushed and shows no exclamation mark. Action-skill
 * hits play the guard sound and are marked as guarded, with their normal and element values zeroed
 * before base Damage. EvaluateHpRateDamage skips HP-rate damage for the same skills.
 */
using UnityEngine;

public class Monster_0096 : LowMonster 
{
	public override bool IsAttractEnabled
	{
		get { return false; }
	}

    protected override void Awake()
    {
        base.Awake();
        CreateTelepoCollision();
    }

    public override bool IsEnablePush(){
		return false;
	}
	public override void ShowExplamationMark()
	{
	}

   
    public override int Damage(DamageData damage)
    {
            if (InGameUtility.IsActionSkill(damage.SkillId))
            {
                Singleton<SoundManager>.I.Play(SoundManager.SE.guard, false, 0.0f);
                damage.IsGuard = true;
                damage.DamageValue = 0;
                damage.ElementDamageValue = 0;
            }

            return base.Damage(damage);
        }

  
    protected override void EvaluateHpRateDamage(DamageData damage)
    {
        // Returning before the base call means action skills deal no HP-rate damage, on top of the
        // zeroing done in Damage.
        if (InGameUtility.IsActionSkill(damage.SkillId))
        {
            return;
        }
        else
        {
            base.EvaluateHpRateDamage(damage);
        }
    }
}
