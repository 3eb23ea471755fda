/*
 * Runs a boss that survives its first lethal hit at 1 HP and triggers "OnModeChange". After
 * OnFinishInstantDeath it enters an angry state flagged by isModeChange. In that state, hits from
 * behind are fully guarded, LimitedHeal works and PlayEffectOnAngry plays. It also spawns enemies
 * in a ring around itself by moving a helper transform that Start creates and OnDestroy destroys.
 */
using System;
using UnityEngine;

public class Monster_2148 : BossMonster
{
	private Transform catchBulletSpawnTrans;

	/// <summary>
	/// Half-width in degrees of the rear guard cone. A value of 0 turns the guard off.
	/// </summary>
	private float diffenceAngle = 30f;

	private bool isModeChange;

	private readonly string[] ForceExecActionObjectNames = new string[9]
	{
		"\u30e2\u30f3\u30b9\u30bf\u30fc\u53ec\u559a",
		"\u30e2\u30f3\u30b9\u30bf\u30fc\u53ec\u559a Param\u8a2d\u5b9a",
		"\u30e2\u30f3\u30b9\u30bf\u30fc\u53ec\u559a Node\u8a2d\u5b9a",
		"\u8868\u793a",
		"LimitedHeal",
		"RandomAreaSpawn",
		"\u30ad\u30e3\u30e9\u5f53\u308a\u5224\u5b9a",
		"SetNodeActive",
		"OnFinishInstantDeath"
	};

	public void OnHeal(float healRate)
	{
		// The heal is MaxHp times the rate, truncated: 8000 HP at 0.25 heals 2000. Only the
		// logic-owning instance applies it.
		int healValue = (int)((float)MaxHp * healRate);
		HealData healData = new HealData(healValue);
		if (!CoopManager.IsSynchronize || IsOriginal || IsStandalone)
		{
			Heal(healData);
		}
	}

	private void PlayEffectOnAngry(int effectId)
	{
		if (isModeChange)
		{
			PlayEffect(effectId);
		}
	}

	private void SetDiffenceAngle(float angle)
	{
		diffenceAngle = angle;
	}

	/// <summary>
	/// Guards when the attacker is within diffenceAngle of straight behind. With 30, an attacker 20
	/// degrees off the rear is guarded and one 40 degrees off is not.
	/// </summary>
	private bool IsBackAttackDefence(StageObject attacker)
	{
		if (attacker == null)
		{
			return false;
		}
		if (diffenceAngle == 0f)
		{
			return false;
		}
		Vector3 toAttacker = (attacker.myTransform.position - myTransform.position).normalized;
		Vector3 backward = myTransform.forward * -1f;
		if (Vector3.Dot(toAttacker, backward) <= 0f)
		{
			return false;
		}
		float hitAngle = Vector3.Angle(backward, toAttacker);
		if (hitAngle > diffenceAngle)
		{
			return false;
		}
		return true;
	}

	public override string[] ForceExecActionObjectName()
	{
		return ForceExecActionObjectNames;
	}

	protected override void Start()
	{
		base.Start();
		GameObject spawnLocation = new GameObject("CatchBulletSpawnLocation");
		catchBulletSpawnTrans = spawnLocation.transform;
		SetAvoidInstantDeathTargetHp(1);
		isModeChange = false;
	}

	public override void SetupBehaviour()
	{
		// Avoid-instant-death is created before the base setup runs.
		behaviourAvoidInstantDeath = (CreateBehaviour(MonsterBehaviour.BehaviourType.AvoidInstantDeath) as MonsterBehaviourAvoidInstantDeath);
		base.SetupBehaviour();
	}

	public override void OnAvoidInstantDeath()
	{
		OnMessageTrriger("OnModeChange");
	}

	/// <summary>
	/// Removes avoid-instant-death so later lethal damage counts, heals by the rate, and switches
	/// on the angry state.
	/// </summary>
	private void OnFinishInstantDeath(float healRate)
	{
		if (behaviourAvoidInstantDeath != null)
		{
			RemoveBehaviour(MonsterBehaviour.BehaviourType.AvoidInstantDeath);
			behaviourAvoidInstantDeath = null;
		}
		OnHeal(healRate);
		isModeChange = true;
	}

	public override int Damage(DamageData damage)
	{
		if (isModeChange && IsBackAttackDefence(damage.Attacker))
		{
			// The hit still reaches the base, but with zero damage and the guard flag set.
			damage.IsGuard = true;
			damage.DamageValue = 0;
			damage.ElementDamageValue = 0;
		}
		return base.Damage(damage);
	}

	protected override void SetupShadow()
	{
		if (shadows.Count == 0)
		{
			string[] names = new string[1]
			{
				"Root"
			};
			SearchShadows(names, myTransform, ref shadows);
		}
		base.SetupShadow(2f);
	}

	protected override void OnDestroy()
	{
		if ((bool)catchBulletSpawnTrans)
		{
			UnityEngine.Object.Destroy(catchBulletSpawnTrans.gameObject);
		}
		base.OnDestroy();
	}

	private void RandomAreaSpawn(object[] args)
	{
		// Each argument must be boxed with the exact type read here, so args[5] must be an int
		// even though it becomes a float.
		float minRadius = (float)args[0];
		float maxRadius = (float)args[1];
		int spawnCount = (int)args[2];
		int key = (int)args[3];
		int clusterId = (int)args[4];
		float angleSpace = (int)args[5];
		SpawnEnemiesInRingArea(minRadius, maxRadius, spawnCount, key, clusterId, angleSpace);
	}

	private void SpawnEnemiesInRingArea(float minRadius, float maxRadius, int spawnCount, int key, int clusterId, float angleSpace)
	{
		if (spawnCount != 0)
		{
			SetupPopEnemyParam(key, clusterId);
			// 360 / spawnCount is integer division. Each angle falls at least one step after the
			// previous one and leaves room for the rest. Example: 4 spawns with space 60 give a
			// step of 60 and a first angle in 30 to 150; if that angle is 100, the next lies in
			// 160 to 210.
			float angleStep = Mathf.Min(360 / spawnCount, angleSpace);
			float halfStep = angleStep / 2f;
			float usedAngle = 0f;
			int remainingCount = spawnCount;
			for (int i = 0; i < spawnCount; i++)
			{
				remainingCount--;
				float minAngle = usedAngle + halfStep;
				float maxAngle = 360f - (halfStep + angleStep * (float)remainingCount);
				float spawnAngle = UnityEngine.Random.Range(minAngle, maxAngle);
				usedAngle = spawnAngle + halfStep;
				Vector3 euler = Vector3.up * spawnAngle;
				Vector3 spawnDirection = Quaternion.Euler(euler) * Vector3.forward;
				float spawnDistance = UnityEngine.Random.Range(minRadius, maxRadius);
				Vector3 spawnOffset = spawnDirection * spawnDistance;
				// The one helper transform is moved for each spawn before being passed to
				// PopEnemyAtPosition.
				catchBulletSpawnTrans.position = myTransform.position + spawnOffset;
				PopEnemyAtPosition(key, catchBulletSpawnTrans);
			}
		}
	}

	private void Attracted(bool isValid)
	{
		if (isValid)
		{
			StartForceMoveWithPlayer(-5f, 0f, null);
		}
		else
		{
			StopForceMoveWithPlayer();
		}
	}

	/// <summary>
	/// Heals only once the angry state is on.
	/// </summary>
	private void LimitedHeal(float healRate)
	{
		if (isModeChange)
		{
			OnHeal(healRate);
		}
	}
}
