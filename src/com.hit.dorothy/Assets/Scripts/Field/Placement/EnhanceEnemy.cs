/*
 * Breakable statue that, every 5 seconds of 3D time, hits each living Monster with a sure-hit
 * attack from the AttackTable entry named by generateData.atkId. It also shows a looping round
 * effect picked by its object name. The effect is removed on Death and again on destroy. An
 * unknown atkId leaves attackData null, and then no hits are made.
 */
using UnityEngine;

public class EnhanceEnemy : BreakableObjectBase
{
	private int atkId = -1;
	private float interval = 5f;
	private float checkTime = 0f;
	private AttackTable.Data attackData = null;

	private const float collisionLifeTime = 1f;

	private EffectController roundEffect = null;

	public override void PlayBreakEffect()
	{
	}

	public override void PlayBreakSE()
	{
		Singleton<SoundManager>.I.Play( SoundManager.SE.statue, false, 0f );
	}

	protected override void Start()
	{
		base.Start();
		CreateRoundEffect();
	}

	private void CreateRoundEffect()
	{
		EffectManager effMgr = Singleton<EffectManager>.I;
		var name = this.name;
		if ( name == "obj_00170014" )
		{
			roundEffect = effMgr.Create( EffectManager.Effect.EnemyEnhanceAtk, myTransform );
		}
		else if ( name ==  "obj_00170016" )
		{
			roundEffect = effMgr.Create( EffectManager.Effect.EnemyEnhanceDef, myTransform );
		}
		if ( roundEffect != null )
		{
			roundEffect.Parent = myTransform;
		}
	}

	public override void SetupQuestData( InGameManager.PlacementObject data )
	{
		base.SetupQuestData(data);

		InGameManager.PlacementObject placementData = baseData as InGameManager.PlacementObject;
		if ( placementData.generateData == null )
		{
			return;
		}
		atkId = placementData.generateData.atkId;

		if ( ! AttackTable.Datas.ContainsKey(atkId) )
		{
			return;
		}
		attackData = AttackTable.Datas[atkId];
	}

	protected override void Update()
	{
		base.Update();
		checkTime += Singleton<TimeManager>.I.DeltaTime3D;

		if ( checkTime < interval )
		{
			return;
		}
		// The counter resets to 0 rather than subtracting the interval, so overshoot is dropped:
		// with 0.4 second frames it fires on the 13th frame at 5.2 and starts again from 0.
		checkTime = 0f;

		var list = Singleton<CharacterManager>.I.GetEnemies(false);
		foreach ( var enemy in list )
		{
			Monster monster = enemy as Monster;
			if ( monster == null )
			{
				continue;
			}
			if (monster.IsDead())
			{
				continue;
			}

			CreateAttackCollision(monster);
		}
	}

	private void CreateAttackCollision(Monster monster)
	{
		if ( attackData == null )
		{
			return;
		}
		// The collision is built on the monster's own object and applied straight away through
		// BeHurt, with this statue's object as the hit source.
		AttackCollision col = AttackCollision.CreateAttackBoxCollision(monster, monster.gameObject, attackData, 0, Vector3.zero, Vector3.zero, string.Empty, 1f);
		col.attack.IsSurehit = true;

		monster.BeHurt( this.gameObject, col);
	}

	public override void Death()
	{
		base.Death();

		if ( roundEffect != null )
		{
			Singleton<EffectManager>.I.Destroy( roundEffect, true );
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if ( roundEffect != null )
		{
			Singleton<EffectManager>.I.Destroy( roundEffect, true );
		}
	}
}
