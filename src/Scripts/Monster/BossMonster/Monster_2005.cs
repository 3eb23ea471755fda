/*
 * Runs an arm monster that never moves on its own and controls the spawning of extra enemies. Its
 * parent boss gives it a cap and a list of spawnable types, either as placed stage enemies through
 * AddSpawnEnemyData or as params through AddSpawnEnemyParam. Each Update counts living enemies
 * that match those types and sets the AI's IsValidSpawn flag while the count is under the cap.
 * PopEnemy creates one random type at the transform from FindTransformPopEnemy, facing like this
 * monster's stage spawn point.
 */
using System.Collections.Generic;

public class Monster_2005 : BossMonster
{
    /// <summary>
    /// Stays 0 until SetPopEnemyMaxCount is called, and while it is 0 IsValidSpawn is never true.
    /// </summary>
    private int popEnemyMaxCount;
    private AISystem.BoolParameter isValidSpwnParameter;

    /// <summary>
    /// Spawnable types; enemyDatas takes precedence over enemyParams in both counting and spawning.
    /// </summary>
    private System.Collections.Generic.List<QuestGenerateModel.Stage.EnemyParam> enemyParams = new System.Collections.Generic.List<QuestGenerateModel.Stage.EnemyParam>();
    private System.Collections.Generic.List<InGameManager.Enemy> enemyDatas = new System.Collections.Generic.List<InGameManager.Enemy>();
    /// <summary>
    /// Rebuilt every Update from the living enemies that match a spawnable type.
    /// </summary>
    private System.Collections.Generic.List<Character> popEnemies = new System.Collections.Generic.List<Character>();

    /// <summary>
    /// Marks this monster as not the main body.
    /// </summary>
    public override bool IsMainBody
    {
        get
        {
            return false;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        isEnableCage = false;
    }
    protected override void Start()
    {
        base.Start();
        var csEnemyAIController = controller as EnemyAIController;
        if (null != csEnemyAIController && null != csEnemyAIController.aiRuntimeController)
        {
            // Spawning starts disabled until Update has counted the enemies.
            isValidSpwnParameter = csEnemyAIController.aiRuntimeController.controller.GetParameter("IsValidSpawn") as AISystem.BoolParameter;
            if(null != isValidSpwnParameter)
            {
                isValidSpwnParameter.Value = false;
            }
        }
    }
    
    public void AddSpawnEnemyParam(QuestGenerateModel.Stage.EnemyParam param)
    {
        enemyParams.Add(param);
    }

    public void AddSpawnEnemyData(InGameManager.Enemy data)
    {
        enemyDatas.Add(data);
    }

    public void SetPopEnemyMaxCount(int count)
    {
        popEnemyMaxCount = count;
    }

    protected override void Update()
    {
        base.Update();
        // Until the parameter is found, each frame with a ready AI controller retries the lookup,
        // resets the flag to false and idles the monster.
        if (null == isValidSpwnParameter)
        {
            var csEnemyAIController = controller as EnemyAIController;
            if (null != csEnemyAIController && null != csEnemyAIController.aiRuntimeController)
            {
                isValidSpwnParameter = csEnemyAIController.aiRuntimeController.controller.GetParameter("IsValidSpawn") as AISystem.BoolParameter;
                if(null != isValidSpwnParameter)
                {
                    isValidSpwnParameter.Value = false;
                }
                Idle();
            }
        }
        else
        {
            // Once the parameter exists, the count is redone every frame.
            popEnemies.Clear();
            var enemies = Singleton<CharacterManager>.I.GetEnemies(false);
            if (0 < enemyDatas.Count)
            {
                foreach (var enemy in enemies)
                {
                    // Placed types match on the group, val1 and appear fields of the stage data
                    // rather than by reference.
                    if (enemyDatas.FindIndex( o=> o.data.group == enemy.stageEnemyData.data.group &&
                                             o.data.val1 == enemy.stageEnemyData.data.val1 &&
                                             o.data.appear == enemy.stageEnemyData.data.appear) != -1)
                    {
                        popEnemies.Add(enemy);
                    }
                }
            }
            else if (0 < enemyParams.Count)
            {
                foreach (var enemy in enemies)
                {
                    // Param types match by reference to the enemy's stage param.
                    if (enemyParams.Contains(enemy.stageEnemyData.param))
                    {
                        popEnemies.Add(enemy);
                    }
                }
            }

            // With a cap of 10 and 10 matching enemies alive, this is false; after one of them
            // dies, it turns true again.
            isValidSpwnParameter.Value = popEnemyMaxCount > popEnemies.Count;
        }
    }

    /// <summary>
    /// Left empty, so the arm never moves itself.
    /// </summary>
    public override void UpdatePosition()
    {
        // NOT MOVE
    }

    protected override bool CanKnockBack()
    {
        return false;
    }

    /// <summary>
    /// Right-side spawn bone; Monster_2006 overrides it for the left side.
    /// </summary>
    virtual protected UnityEngine.Transform FindTransformPopEnemy()
    {
        return StageObject.FindTransformInChildren(myTransform, "Enemy_spawn_pos_R");
    }

    /// <summary>
    /// Spawns one enemy of a random type. Online, only the room owner spawns. Nothing happens
    /// without stage data, the spawn bone or the stage spawn point.
    /// </summary>
    private void PopEnemy()
    {
        bool isOnline = CoopManager.IsSynchronize;
        bool isOwner = isOnline && Singleton<CoopManager>.I.IsRoomOwner();

        // Þq[ÍeÌPOTðÌD~GðSÊéf[^ðñêÉÂ Æ¨
        // g^¶¬ÅRo·é½ßÉÍÝÜè D~G¶¬Ìe ÆXÌÒðw·½ßAXÌÒ¶¬görÜ
        if (isOnline && !isOwner)
        {   // NwAbvúÉD~G¶¬oéÌÅ³»ú·éçÈ¢
            return;
        }


        QuestGenerateModel.Stage.Enemy stageEnemyData = ((InGameManager.Enemy)baseData).data;
        if (stageEnemyData == null)
        {
            return;
        }

        UnityEngine.Transform trans = FindTransformPopEnemy();
        if (null == trans)
        {
            return;
        }
        EnemySpawnPoint spawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint(stageEnemyData.spawnId);
        if (null == spawnPoint)
        {
            return;
        }

        if (0 < enemyDatas.Count)
        {
            // Unity's integer Range excludes the upper bound, so with 2 types the index is 0 or 1.
            int index = UnityEngine.Random.Range(0, enemyDatas.Count);

            InGameManager.Enemy enemyData = new InGameManager.Enemy(enemyDatas[index].param, enemyDatas[index].data);
            enemyData.isItemDroped = true;

            // XpRo
            Dictionary<int, List<InGameManager.Enemy>> spawnEnemies = new Dictionary<int, List<InGameManager.Enemy>>();
            // The dictionary only ever holds this one spawn id, which lets the single enemy go
            // through the key-value form that SpawnEnemies takes.
            if (!spawnEnemies.ContainsKey(enemyData.data.spawnId))
            {
                spawnEnemies.Add(enemyData.data.spawnId, new List<InGameManager.Enemy>());
            }
            spawnEnemies[enemyData.data.spawnId].Add(enemyData);

            foreach (KeyValuePair<int, List<InGameManager.Enemy>> pair in spawnEnemies)
            {
                // A null result means nothing was spawned for that id, and it is skipped.
                int[] storageIds = Singleton<StageManager>.I.SpawnEnemies(pair, false);
                if (null == storageIds)
                {
                    continue;
                }

                // XpR~oÄ¯ÔðçX½µÈ¢æ¤É
                foreach (int storageId in storageIds)
                {
                    Monster beSpawned = Singleton<StageManager>.I.GetStageObject(storageId) as Monster;

                    if (null == beSpawned)
                    {
                        continue;
                    }

                    // Spawned enemies are moved to the arm's spawn bone and face like the stage
                    // spawn point.
                    beSpawned.myTransform.position = trans.position;
                    beSpawned.myTransform.rotation = spawnPoint.myTransform.rotation;

                    // N|ºóM
                    if (isOnline)
                    {
                        // Online, the owner broadcasts the new position and yaw with the enemy's
                        // stage object id.
                        var pparam = new Coop_Model_Position();
                        pparam.position = trans.position;
                        pparam.direction = spawnPoint.myTransform.rotation.eulerAngles.y;
                        pparam.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(beSpawned);

                        Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Position>(pparam);
                    }
                }
            }

        }
        else
        {
            // With no types of either kind, nothing is spawned.
            if (0 >= enemyParams.Count)
            {
                return;
            }

            var paramIndex = UnityEngine.Random.Range(0, enemyParams.Count);

            InGameManager.Enemy enemy = new InGameManager.Enemy(enemyParams[paramIndex], stageEnemyData);
            enemy.isItemDroped = true;
            // Clears the boss flag and gives the new enemy this arm's group.
            enemy.data.boss = 0; //ÊíGÌ¶»¢
            enemy.data.group = stageEnemyData.group;

            // Unlike the placed path, this creates the character directly at the spawn bone,
            // without parenting it.
            Character character = Singleton<CharacterManager>.I.PopEnemyMonsterCharacter(enemy, trans.position, spawnPoint.myTransform.rotation);

            if (null != character)
            {
                character.stageEnemyData = enemy;
                character.stageObjectType = StageObject.StageObjectType.Enemy;
                character.SetupSensorArea();
                character.SetupHpBar();
                character.GroupID = stageEnemyData.group;
                character.SetupItems(enemyParams[paramIndex], stageEnemyData);
            }
        }
    }

    public override bool IsShowNameBossAppear()
    {
        return false;
    }

}
