/*
 * Holds a character in a sticky bad status that ends after ten single-finger short taps. Each tap
 * lowers a counter and spawns a tap effect, and Update ends the status once the counter reaches
 * zero. On an enemy owner a timer also runs, taken from the weapon or hit value, stretched by the
 * bad-status time-up rate and capped at seven seconds. The attacker-taking Setup overloads must
 * set isEnemy and enemyEffectTime before the base override reads them.
 */
using UnityEngine;

public class CharacterStatusStickiness : CharacterStatus
{
    private const int ENEMY_EFFECT_TIME_MAX = 7;

    private UserController controller;

    private int remainTouchCount;
    private bool isEnemy;
    private float enemyEffectTime = 3.0f;

    public CharacterStatusStickiness(){}

    /// <summary>
    /// Only a weapon value in the range above 0 and up to 7 replaces enemyEffectTime; any other
    /// value keeps the default of 3.
    /// </summary>
    public void Setup( Character owner, AttackTable.HitData hit, float weaponParamStatVal2, StageObject attacker)
    {
        SetBadStatusTimeUpRate(owner, attacker);

		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsEnemy(owner))
		{
            if (weaponParamStatVal2 > 0 && weaponParamStatVal2 <= ENEMY_EFFECT_TIME_MAX)
            {
                enemyEffectTime = weaponParamStatVal2;
            }
			
			isEnemy = true;
		}

		this.Setup(owner, hit);
 	}

	public void Setup(Character owner, AttackTable.HitData hit, StageObject attacker)
	{
        SetBadStatusTimeUpRate(owner, attacker);
	
		if (Singleton<InGameManager>.IsValid () && Singleton<InGameManager>.I.IsEnemy(owner)) {
			
			if (hit.statVal2 > 0) {
				enemyEffectTime = hit.statVal2;
			}
			
			isEnemy = true;
		}
		
		this.Setup (owner, hit);
    }

	public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 25);

        statusId = (int)Refer.Status.Stickiness;
        owner.SetStatusColor(this, Color.green);

        remainTouchCount = 10;
        owner.Idle();

        controller = owner.controller as UserController;
        if (controller != null)
        {
            controller.OnShortTapDelegate += OnShortTap;
            controller.ResetCharge();
            controller.NormalAttackIndex = 0;
        }

        if (isEnemy)
        {
            // Example: a base of 3 with a rate of 0.5 gives 4.5 seconds, while a base of 6 with
            // the same rate gives 9 and is cut to 7.
            float effTime = enemyEffectTime * (1.0f + badStatusTimeUpRate);
            timer = Mathf.Min( effTime, ENEMY_EFFECT_TIME_MAX);
        }
    }

    protected override void Update()
    {
        base.Update();

        if (remainTouchCount <= 0)
        {
            End();
        }
    }

    public override void OnCompleteCharaChangeApper()
    {
        base.OnCompleteCharaChangeApper();
        if (owner!=null)
        {
            // After a character change the controller is read again, so taps reach OnShortTap
            // through whichever UserController the owner has now.
            controller = owner.controller as UserController;
            if (controller != null)
            {
                controller.OnShortTapDelegate += OnShortTap;
            }
        }
    }

    protected override void OnDestroy()
    {
        if (controller != null)
        {
            controller.OnShortTapDelegate -= OnShortTap;
        }

        owner.RemoveStatusColor(this);
        base.OnDestroy();
    }

    private void OnShortTap(Vector2 pos)
    {
        // Taps made while more than one finger is down do not count.
        if (Input.touchCount > 1)
        {
            return;
        }

        --remainTouchCount;

        var trans = owner.statusTransform;
        Singleton<EffectManager>.I.Create(EffectManager.Effect.StickinessTap, trans);
    }
}
