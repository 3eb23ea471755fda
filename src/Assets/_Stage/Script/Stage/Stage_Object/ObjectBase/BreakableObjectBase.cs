/*
 * Base for one-hit breakable objects. Hits are filtered and turned into damage, or into immediate
 * death for vanish attacks. Death plays the subclass break effect and enters a crush state. That
 * state disables targeting and, optionally, the collider and pathfinding obstacle, then plays
 * break animations and the subclass sound. An optional scale-down tween sets isBreaked on
 * completion, which ends the state. Breaking also drops 3 to 5 HP items.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 破壊可能なオブジェクトのクラスをこちらへ
/// </summary>
public abstract partial class BreakableObjectBase : PlacementObject
{
	public bool isBreaked;
	public Animator animator;
	public DynamicGridObstacle dgo;

	public abstract void PlayBreakEffect();
	public abstract void PlayBreakSE();
	public bool isColliderBreak = true;
	public bool isPlayScaleDestroyEffect = true;

	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void Start()
	{
		base.Start();
		animator = GetComponent<Animator>();
		dgo = gameObject.GetComponent<DynamicGridObstacle>();
	}

	protected override int GetDefaultHP()
	{
		return 1;
	}
	
	protected override void Update()
	{
		base.Update();
	}

	protected override void HitReaction(Collider collider)
	{
		var attackCollision = collider.gameObject.GetComponent<AttackCollision>();
		
		HitReaction_Impl(attackCollision);
	}
	
	protected override void HitReaction (AttackCollision ac)
	{
		HitReaction_Impl(ac);
	}

	private void HitReaction_Impl(AttackCollision ac)
	{
		if(ac.Attacker == this)
		{
			//自分の攻撃は当たらない
			return;
		}
		// 自他判定
		if(!IsValidAttackRelationship(ac)) return;
		// The legacy animation plays before the death check, so hits on a dead object still
		// animate.
		if(anime != null) anime.Play();
		// 死んでたら無視
		if(IsDead()) return;
		// 消滅系攻撃は普通に倒れる
		if(IsVanishCollision(ac))
		{
			Death();
		}
		else
		{
			DamageData damageData = CreateDamageData(gameObject, ac, false);
			
			// ダメージ無視オブジェクト
			if (damageData.IsIgnoreDamage && Hp == 1)
			{
				damageData.DamageValue = 1;
			}
			
			if
				(
					Singleton<InGameManager>.IsValid() &&
					Singleton<InGameManager>.I.QuestTypeEventController != null
					)
			{
				// The quest event controller hears of the damage before it is applied.
				Singleton<InGameManager>.I.QuestTypeEventController.OnObjectDamaged(this, damageData);
			}
			
			Damage(damageData);
			OnDamageReaction(damageData);
		}
	}
	
	public override void Death ()
	{
		PlayBreakEffect();
		int dead_type = -1;
		// The dead type is 111 with full rendering and -1 without.
		if(Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll)
			dead_type = 111;
		Death(dead_type, new BreakableObjectStateCrush(this));
	}

	protected override void SetupItems()
	{
		SetupItems(0, 0);
		DropHpItem();
	}

	protected virtual void DropHpItem()
	{
		if(Singleton<CharacterManager>.I.myChara == null)
			return;
		
		// Each item is worth 1% of the local character's max HP, at least 1. MaxHp 2500 gives 25,
		// MaxHp 50 gives 1. Random.Range(3, 6) yields 3, 4 or 5 items.
		int hp = Singleton<CharacterManager>.I.myChara.MaxHp/100;
		if(hp <= 0) hp = 1;
		items.AddRange(CreateHpDropItems(hp, UnityEngine.Random.Range(3, 6)));
	}

	/// <summary>
	/// Called by name as the tween's oncomplete callback; it sets the flag that IsEnd reads.
	/// </summary>
	private void OnCompleteScale()
	{
		isBreaked = true;
	}

	public override Vector3 GetWeakPointPosition (StageObject attacker)
	{
		// ちょっと上に設定しましょう
		return base.GetWeakPointPosition(attacker) + (Vector3.up * 0.5f);
	}

	public class BreakableObjectStateCrush : PlacementObjectStateCrush
	{
		public BreakableObjectStateCrush(PlacementObject p) : base(p)	{ }

		public override void OnEnter(IState prev_state)
		{
			base.OnEnter (prev_state);
		}

		public override void Start()
		{
			base.Start();

			owner.IsTargetable = false;

			BreakableObjectBase bob = owner as BreakableObjectBase;
			if(bob == null) return;
			if (bob.isColliderBreak)
			{
				if(bob.dgo != null)
				{
					// Bounds are read while the collider is still enabled, since a disabled
					// collider reports empty bounds; the graphs are updated afterward.
					bob.dgo.UpdateBounds();
				}
				bob.collider.enabled = false;
			}
			if(bob.animation != null)
			{
				bob.animation.Play("BREAK");
				bob.animation.PlayQueued("BREAK_IDLE");
			}

			if(bob.animator != null)
			{
				bob.animator.SetBool("isDead", true);
				bob.animator.SetTrigger("onDead");
			}
			bob.PlayBreakSE();

			if (bob.isColliderBreak)
			{
				if(bob.dgo != null)
				{
					bob.dgo.DoUpdateGraphs();
				}
			}
			
			if(bob.isPlayScaleDestroyEffect)
			{
				// The object waits 1 s, then shrinks to zero over 0.5 s; only when the tween
				// completes does isBreaked become true.
				iTween.ScaleTo(bob.gameObject, iTween.Hash ("scale", Vector3.zero, "delay", 1.0f, "time", 0.5f, "islocal", true, "oncomplete", "OnCompleteScale", "easetype", iTween.EaseType.easeInBack));
				isIgnoreScaleDestroyEffect = true;
			}

		}

		public override bool IsEnd()
		{
			return ((BreakableObjectBase)owner).isBreaked;
		}
	}
}
