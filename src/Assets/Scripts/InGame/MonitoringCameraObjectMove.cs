/*
 * Monitoring camera that can move and rotate through components added during setup, and that
 * spawns enemies at the nearest spawn point. SetupQuestData splits generateData.variable on '!'
 * and adds PlacementObjComp_Move or PlacementObjComp_Rotate for entries containing 'mov' or 'rot',
 * bound to named child roots. Start starts those components and StopMonitoring ends them. Spawning
 * happens only while the stage is playing and, in co-op, only on the room owner. Trigger callbacks
 * make the collider a trigger when the mover pushes into a character and make it solid again when
 * a character leaves.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MonitoringCameraObjectMove : MonitoringCameraObjectBase
{
	[SerializeField]
	private Transform m_MoveRotateRoot;
	[SerializeField]
	private Transform m_RotateRoot;

	private PlacementObjComp_Move m_MoveComponent;
	private PlacementObjComp_Rotate m_RotateComponent;

    private Collider myCollider;

    /// <summary>
    /// Child names looked up with SearchTransform; if a child is missing, its component is not
    /// added.
    /// </summary>
    private string GetMoveRotateRootName()
    {
        return "root_moverotate";
    }

    private string GetRotateRootName()
    {
        return "root_rotate";
    }

	protected override void Start()
	{
		base.Start();

		if(m_MoveComponent != null)
		{
			m_MoveComponent.StartMove();
		}

        if (m_RotateComponent != null)
		{
            m_RotateComponent.StartRotate();
		}

        // Cached here, so trigger handling stays inactive until Start has run.
        myCollider = collider;
    }

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		var po = baseData as InGameManager.PlacementObject;
		if (po == null)
		{
			return;
		}
		if (po.generateData == null)
		{
            return;
		}

		string comp = po.generateData.variable;
		if (string.IsNullOrEmpty(comp) == false)
		{
			// For example 'mov…!rot…' yields two entries, and each whole entry string is passed to
			// the component's Setup. An entry containing both substrings is treated as movement
			// only.
			var list = comp.Split('!');
			foreach (var c in list)
			{
				if (c.Contains("mov"))
				{
                    m_MoveRotateRoot = SearchTransform(GetMoveRotateRootName());
					if (m_MoveRotateRoot != null)
					{
						// Every 'mov' entry adds another component, and the field keeps the last
						// one.
						m_MoveComponent = gameObject.AddComponent<PlacementObjComp_Move>();
						m_MoveComponent.Setup(c, myTransform, m_MoveRotateRoot, animator);
					}
				}
                else if (c.Contains("rot"))
				{
					m_RotateRoot = SearchTransform(GetRotateRootName());
					if (m_RotateRoot != null)
					{
						m_RotateComponent = gameObject.AddComponent<PlacementObjComp_Rotate>();
						m_RotateComponent.Setup(c, m_RotateRoot);
					}
				}
			}
		}
	}

	protected override void SetAngleArea(float degree, float radius, float time, Color color)
	{
		base.SetAngleArea(degree, radius, time, color);

		if (m_RotateRoot != null)
		{
			// Parenting the area under the rotate root makes it turn with that root; rotateOwner
			// is set to the same transform.
			angleArea.transform.SetParent(m_RotateRoot);
            angleArea.rotateOwner = m_RotateRoot;
		}
	}

	protected override void StopMonitoring()
	{
		// Movement and rotation end after the base stop sequence has removed the area and spawned
		// enemies.
		base.StopMonitoring();

		if (m_MoveComponent != null)
		{
			m_MoveComponent.EndMove();
		}

		if (m_RotateComponent != null)
		{
			m_RotateComponent.EndRotate();
		}
	}

	protected override void SpawnEnemy()
    {
        // 出現条件が揃っていなければ抜ける
        if (!EnablePopMonster())
            return;

        // Unlike the base, this resets to max hp and spawns as one group only the enemies of the
        // nearest spawn point that have appear equal to 7.
        var spawnId = GetNearestSpawnPointId();
        if (spawnId == -1)
            return;

        var enemies = Singleton<StageManager>.I.CurrentStage.enemies.Where(p => p.data.spawnId == spawnId && p.data.appear == 7).ToArray();
        for (var i = 0; i < enemies.Length; i++)
        {
            var enemy = enemies[i];
            enemy.questData.hp = enemy.questData.maxHp;
        }
        var pair = new KeyValuePair<int, List<InGameManager.Enemy>>(spawnId, enemies.ToList());
        Singleton<StageManager>.I.SpawnEnemies(pair, false);
	}

	// こいつがtrueなら出現させる
	bool EnablePopMonster()
	{
		// Returns true in standalone play and for the co-op room owner; returns false when
		// StageManager is missing or is not in StageManagerStatePlaying.
		if (Singleton<StageManager>.IsValid() == false)
			return false;

		if (Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying == false)
			return false;

		var enableCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		var isRoomOwner = enableCoop && Singleton<CoopManager>.I.IsRoomOwner();

		// スタンドアロンか、協力してるなら親やで
		return enableCoop ? isRoomOwner : true;
	}

	// 一番近いPoppoint取って来んねんな
	int GetNearestSpawnPointId()
	{
		int retSpwanId = -1;
		// Checks every id from minSpawnId to maxSpawnId inclusive by squared distance, so min 4
		// and max 6 check ids 4, 5 and 6. Missing points are skipped, a tie keeps the lower id,
		// and -1 means none was found.
		var sps = new EnemySpawnPoint[(maxSpawnId - minSpawnId) + 1];
		for (var i = 0; i < sps.Length; i++)
			sps[i] = Singleton<StageManager>.I.GetEnemySpawnPoint(minSpawnId + i);

		float retDist = float.MaxValue;
		for (int i = 0; i < sps.Length; ++i)
		{
			var it = sps[i];
			if (it == null)
				continue;

			float dist = (it.myTransform.position - this.myTransform.position).sqrMagnitude;
			if (retDist > dist)
			{
				retDist = dist;
				retSpwanId = minSpawnId + i;
			}
		}

		return retSpwanId;
    }

    // OnTriggerに.
    protected override void OnTriggerEnter(Collider collider)
    {

    }

    protected virtual void OnTriggerStay(Collider col)
    {
        if (Singleton<StageManager>.I.IsPlaying() == false)
        {
            return;
        }

        // Only an object with a move component and a collider that is still solid checks for
        // pushing.
        if (m_MoveComponent == null || myCollider == null || myCollider.isTrigger)
        {
            return;
        }

        // 相手がキャラクターではない.
        var pushListener = col.gameObject.GetComponent<CharacterPushListener>();
        // The collider becomes a trigger only when the move component reports that it penetrates a
        // character that has a CharacterPushListener.
        if (pushListener == null)
        {
            return;
        }

        // 押し潰し判定.
        if (m_MoveComponent.IsPenetrateCollider(myCollider, col, pushListener) == true)
        {
            // 押し潰されたのでトリガーON.
            myCollider.isTrigger = true;
        }
    }
    /// <summary>
    /// Any character leaving makes the collider solid again, even if other characters are still
    /// inside.
    /// </summary>
    private void OnTriggerExit(Collider c)
    {
        var pushListener = c.gameObject.GetComponent<CharacterPushListener>();
        if (pushListener != null && myCollider != null)
        {
            myCollider.isTrigger = false;
        }
    }
}
