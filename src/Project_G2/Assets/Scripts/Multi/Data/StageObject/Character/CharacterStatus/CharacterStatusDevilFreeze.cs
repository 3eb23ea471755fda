/*
 * Freezes a character for a time, and optionally until it has taken a set number of hits. Each
 * public Setup picks a duration and hit count from the attack or weapon data and passes them to
 * the private Setup. That Setup scales the time by the bad-status rate, starts effect 3601 and
 * puts the owner into Idle. Damage evaluations count down the hits and Update destroys the status
 * once the count is used up.
 */
using UnityEngine;

public class CharacterStatusDevilFreeze : CharacterStatus
{
	private const float effectTimeDefaultEnemy = 8;
	private const float effectTimeDefaultPlayer = 10;

	private float effectTime;
	/// <summary>
	/// Set once a positive hit count is given; it is not cleared by a later Setup.
	/// </summary>
	private bool isDamageCount;
	/// <summary>
	/// Starts at -1, so when no count is given, a status that never had one keeps no hit limit.
	/// </summary>
	private int damageCount = -1;
	private bool isFirstAttack;
	/// <summary>
	/// Sets the bad-status rate from the attacker first, because the private Setup multiplies the
	/// time by it.
	/// </summary>
	public void Setup(Character owner, AttackTable.HitData hit, StageObject attacker)
	{
		SetBadStatusTimeUpRate(owner, attacker);
		Setup(owner, hit);
	}

	public override void Setup( Character owner, AttackTable.HitData hit )
	{
		float setTime = CharacterStatusDevilFreeze.effectTimeDefaultPlayer;
		int setDamageCount = damageCount;
		// A non-zero stat reads time from statVal2 and count from statVal1; otherwise num0 and
		// num1 are used.
		if (hit.stat != 0)
		{
			if (0 < hit.statVal2)
			{
				setTime = hit.statVal2;
			}
			else
			{
				// The fallback reuses the effectTime stored by an earlier setup if it is at least
				// 1 second, else 8 seconds for stage enemies and 10 for others.
				setTime = this.GetDefaultTime();
			}
            
			if (0 < hit.statVal1)
			{
				setDamageCount = hit.statVal1;
			}
		}
		else
		{
			if (0 < hit.num0)
			{
			    setTime = hit.num0;
			}
			else
			{
				setTime = this.GetEffectTime();
			}
			
			if(0 < hit.num1)
			{
				setDamageCount = hit.num1;
			}
		}
		
		// hit is stored before the private Setup, which passes it on to the base Setup.
		this.hit = hit;
		this.Setup(owner, setTime,setDamageCount);
	}

	/// <summary>
	/// Weapon-driven variant: statVal2 gives seconds and statVal1 gives the hit count, each used
	/// only when positive.
	/// </summary>
	public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1, int weaponParamStatVal2, StageObject attacker)
	{
		float setTime = CharacterStatusDevilFreeze.effectTimeDefaultPlayer;
		int setDamageCount = damageCount;
		if (0 < weaponParamStatVal2)
		{
			setTime = weaponParamStatVal2;
		}
		else
		{
			setTime = this.GetEffectTime();
		}

		if (0 < weaponParamStatVal1)
		{
			setDamageCount = weaponParamStatVal1;
		}
			
		SetBadStatusTimeUpRate(owner, attacker);
		this.hit = hit;
		this.Setup(owner, setTime, setDamageCount);
	}

	private void Setup(Character owner, float time, int count)
	{
		// With 10 seconds and a bad-status rate of 0.2 the freeze lasts 12 seconds.
		this.effectTime = time * (1 + badStatusTimeUpRate);
		this.damageCount = count;
		if (0 < this.damageCount)
		{
			this.isDamageCount = true;
		}

		// Reset so the next damage evaluation only arms the counter.
		isFirstAttack = false;	
		base.Setup(owner, hit, 3601);
		this.statusId = (int)Refer.Status.DevilFreeze;
		this.owner.Idle();
	}

	protected override float GetEffectTime()
	{
		return this.GetDefaultTime();
	}

	protected override float GetDefaultTime()
	{
		if (null != this.owner.stageEnemyData)
		{
			return (effectTime < 1f ) ? CharacterStatusDevilFreeze.effectTimeDefaultEnemy : effectTime;
		}
		else
		{
			return (effectTime < 1f ) ? CharacterStatusDevilFreeze.effectTimeDefaultPlayer : effectTime;
		}
	}

	protected override void PlayEffect( int id )
	{
		//進行地面エフェクト
		PlayEffectGround( id );
	}

	protected override void Update()
	{
		base.Update();

		// Destroys the status once a counted freeze has no hits left.
		if (isDamageCount && damageCount <= 0)
		{
			Destroy(this);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// If the owner's current state reports ID 0 after the status ends, Idle is called on it
		// again.
		IState nextState = owner.StateContext.CurrentState;
		if (nextState != null && nextState.GetID() == 0)
		{
			owner.Idle();
		}
	}

	/// <summary>
	/// The first call after Setup only sets isFirstAttack. Later calls spawn the damage effect and
	/// use up one hit, so a count of 3 ends on the fourth evaluated hit.
	/// </summary>
	public override void OnEvaluateDamagedata()
	{
		if (isFirstAttack)
		{
			//氷炎エフェクトをダメージを受けた回数分表示する。
			Singleton<EffectManager>.I.Create(EffectManager.Effect.StatusDevilFreezeDamage, this.owner.statusTransform);
			
			if (isDamageCount)
			{
				if (0 < damageCount)
				{
					damageCount--;
				}
			}
		}
		else
		{
			isFirstAttack = true;
		}
	}
}
