/*
 * Runs a push switch that only registers characters while nobody is pushing it, and that can also
 * pop enemies. SetupQuestData reads an optional spawn-id range from the placement data. Validate
 * then spawns the matching stage enemies grouped by spawn id. OnLogicChange hides the HP bar and
 * drops a score item for whichever score modes are active.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class FlagSwitch : PushSwitch {
	private int m_MinSpawnId;
	private int m_MaxSpawnId;
	private bool m_PopEnemy;

	protected override void Start()
	{
		base.Start();
		// Replaces the reaction sound that base.Start may have set.
		reactionSE = SoundManager.SE.flagSwitch;
	}

	/// <summary>
	/// Left empty and without a base call, so the base invalidation step does not run for this
	/// switch.
	/// </summary>
	protected override void Invalidate()
	{
	}

	protected override void OnTriggerStay(Collider collider)
	{
		// New characters are picked up only while no one is pushing.
		if (pushingCount == 0)
		{
			AddCharaFromCollider(collider);
		}
	}
	protected override void Validate()
	{
		base.Validate();
		// m_PopEnemy is true only after SetupQuestData found a spawn range, so plain flag switches
		// skip spawning.
		if (m_PopEnemy)
		{
			SpawnEnemy();
		}
	}
	protected override void OnLogicChange()
	{
		if (hpBar != null)
		{
			hpBar.gameObject.SetActive(false);
		}

		if (Singleton<InGameManager>.I.IsTimeAttack)
		{
			float score = GetTimeAttackScoreValue();
			// A zero score means nothing is dropped.
			if (score != 0.0f)
			{
				DropTimeAttackScore(score, GetCenterPosition());
			}
		}
		if (Singleton<InGameManager>.I.IsTowerAttack ||
			Singleton<InGameManager>.I.IsTowerTimeAttack )
		{
			float score = GetTimeAttackScoreValue();
			if (score != 0.0f)
			{
				DropTowerAttackScore(score, GetCenterPosition());
			}
		}
		if (Singleton<InGameManager>.I.IsRacing)
		{
            float score = GetTimeAttackScoreValue();
            if (score != 0.0f)
            {
                // Racing also takes two extra -1f arguments that the other score drops do not
                // pass.
                DropRacingScore(score, GetCenterPosition(), -1f, -1f);
            }
        }
	}
	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		var placeData = this.baseData as InGameManager.PlacementObject;
		if(placeData == null) { return; }
		if(placeData.generateData == null) { return; }
		// Spawning is enabled only when di is exactly 1; atk and def then give an inclusive range,
		// so atk 3 and def 5 select spawn ids 3, 4 and 5.
		if(placeData.generateData.di != 1) { return; }
		m_MinSpawnId = placeData.generateData.atk;
		m_MaxSpawnId = placeData.generateData.def;
		m_PopEnemy = true;
	}

	void SpawnEnemy()
	{
		var group = new Dictionary<int, List<InGameManager.Enemy>>();
		// Only stage enemies inside the range whose appear value is 11 qualify; if the minimum is
		// above the maximum, nothing matches.
		var enemies = Singleton<StageManager>.I
			.CurrentStage.enemies
			.Where(p => m_MinSpawnId <= p.data.spawnId && p.data.spawnId <= m_MaxSpawnId && p.data.appear == 11)
			.ToArray();
		foreach (var enemy in enemies)
		{
			// HP is refilled to max before spawning, so a group that spawned before comes back at
			// full health.
			enemy.questData.hp = enemy.questData.maxHp;
			if (group.ContainsKey(enemy.data.spawnId) == false)
			{
				group.Add(enemy.data.spawnId, new List<InGameManager.Enemy>());
			}
			group[enemy.data.spawnId].Add(enemy);
		}
		foreach (var pair in group)
		{
			// Each spawn-id group is spawned as a separate call.
			Singleton<StageManager>.I.SpawnEnemies(pair, false, false);
		}
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (hpBar != null)
		{
			// The HP bar object is destroyed explicitly along with the switch.
			Object.Destroy(hpBar.gameObject);
		}
	}
}
