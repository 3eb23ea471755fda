/*
 * Barrier statuses whose OnDamage returns a DamageState code telling the caller how to treat the
 * hit. The abstract base cancels every hit, counts as good and uses the owner's buff time.
 * DamageBarrier absorbs Num0 hits and ends on the last one. DamageBarrierHeal heals the owner by a
 * share of each absorbed hit before counting it.
 */
using UnityEngine;

public abstract class CharacterStatusDamageBarrierBase
	: CharacterStatus
	, ICharacterStatusDamageBarrier {
	public virtual bool IsSuperArmor { get { return true; } }

	public enum DamageState : int {
		Damage = 0,
		CancelDamage = 1,
		CancelDamageAndGurd = 2,
		DamageOnePoint = 3,
		DamageCut = 4,
		FixDamage = 5,
		CancelDamageAndGurdSilent = 6,
	}

	public Refer.Status EffectID {
		get { return (Refer.Status)( this.statusId ); }
		protected set { statusId = (int)value; }
	}

	public override int OnDamage( DamageData damage ) {
		return (int)DamageState.CancelDamage;
	}

	protected override void UpdateTimer() {
		// base.UpdateTimer is skipped once the timer is at or below zero.
		if( 0f >= timer ) {
			return;
		}
		base.UpdateTimer();
	}

	public override bool IsBad() {
		return false;
	}

	protected override float GetEffectTime() {
		float time = base.GetEffectTime();
		return owner.GetBuffTime( time );
	}

	public virtual void OnKnockBack() {
	}
	
	public virtual float SkillDamageRate() {
		return 1f;
	}
	public virtual float SkillElementDamageRate() {
		return 1f;
	}
	public virtual float NormalDamageRate() {
		return 1f;
	}
	public virtual float NormalElementDamageRate() {
		return 1f;
	}
}

public class CharacterStatusDamageBarrier : CharacterStatusDamageBarrierBase {
	private int hitCount = 0;// デフォルトはノーヒット

	public override void Setup( Character owner, AttackTable.HitData hit ) {
		if( !CanSetup( hit ) ) {
			return;
		}
		// The default effect is 1493 unless num2 is positive.
		int effectId = 1493;
		if( 0 < hit.num2 ) {
			effectId = hit.num2;
		}

		base.Setup( owner, hit, effectId );

		statusId = (int)Refer.Status.DamageBarrier;
		hitCount = (int)( hit.Num0 );
	}

	public virtual bool CanSetup( AttackTable.HitData hit ) {
		int hitNum = (int)( hit.Num0 );
		// A barrier can be reapplied only if its remaining count does not exceed the new Num0.
		// With 2 hits left and a new Num0 of 1 it is rejected; a fresh barrier with 0 left accepts
		// any value.
		return ( hitCount <= hitNum );
	}

	public override int OnDamage( DamageData damage ) {
		if( 0 < hitCount ) {
			--hitCount;
		}
		// With Num0 = 3, the first two hits return CancelDamageAndGurd and the third ends the
		// barrier and returns CancelDamage. With Num0 = 0, the first hit ends it.
		if( 0 >= hitCount ) {
			End();
			return (int)DamageState.CancelDamage;
		}
		return (int)DamageState.CancelDamageAndGurd;
	}

	protected override void UpdateTimer() {
		if( 0f >= timer ) {
			return;
		}
		base.UpdateTimer();
	}

	public override bool IsBad() {
		return false;
	}
}

public class CharacterStatusDamageBarrierHeal : CharacterStatusDamageBarrier {
	int healFacter = 0;
	readonly int healFacterDenom = 1000;					// 100%は1000で表現
	int barrierHealEffectId = 0;
	bool isSpHeal = true;

	public override void Setup( Character owner, AttackTable.HitData hit ) {
		base.Setup( owner, hit );

		statusId = (int)Refer.Status.BHL;
		healFacter = hit.value;
		if( 0 < hit.statVal1 ) {
			barrierHealEffectId = hit.statVal1;
		}
		// Only statVal2 == 1 heals HP; any other value heals SP.
		isSpHeal = 1 != hit.statVal2;					// 1の場合のみ別ゲージ
	}
	public override bool CanSetup( AttackTable.HitData hit ) {
		// The heal barrier accepts every reapplication.
		return true;
	}

	public override int OnDamage( DamageData damage ) {

		// The heal runs before the hit count drops, so the hit that ends the barrier still heals.
		OnDamageHeal( damage );
		return base.OnDamage( damage );
	}

	protected void OnDamageHeal( DamageData damage ) {
		int minHeal = 1;
		int targetHeal = 0;
		if( null == damage || 1 > damage.DamageValue ) {
			targetHeal = minHeal;
		} else {
			// healFacter is in thousandths. A 250 damage hit with a factor of 200 heals 50; 3
			// damage with a factor of 100 gives 0.3, which Mathf.Max raises to 1.
			float healDeno = (float)damage.DamageValue * healFacter / healFacterDenom;
			targetHeal = Mathf.Max( Util.Ftoi( healDeno ), minHeal );
		}

		// Null or sub-1 damage still yields a 1 point heal request; only a null owner skips it.
		if( null == owner ) {
			return;
		}
		if( isSpHeal ) {
			SpHealData spHealData = new SpHealData( targetHeal,true, Refer.AttackTarget.Myself, owner, false );
			owner.SpHeal( spHealData, false, true, false );
		} else {
			HealData healData = new HealData(targetHeal, true, StatusAdder, Refer.AttackTarget.Myself, false, false, true );
			owner.Heal(healData);
		}

		if(EffectManager.IsValid() && 0 < barrierHealEffectId ) {
			EffectManager.I.Create( barrierHealEffectId, transform );
		}
	}
}
