/*
 * Controls a monster that can spawn one follower. Start finds the follower's stage entry (same
 * group, no appear setting, cluster id one higher than this monster's) and resets the AI
 * parameters PopCount and IsValidPop. Each Update counts living enemies matching that entry and
 * sets IsValidPop only while none exist and no spawn has been made. PopEnemy performs the spawn:
 * on the room owner or in single play it builds one enemy from the entry, places it behind this
 * monster, turns it around, and broadcasts its position in multiplayer. Step and the look-away
 * flag steer movement during actions.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 不良隊ジャックの手足の爆弾
/// </summary>
public class Monster_0046 : LowMonster
{
    /// <summary>
    /// The cached runtime controller. A null value makes Update retry the lookup and reset the
    /// monster.
    /// </summary>
    AIRuntimeController aiRuntimeController = null;
    AISystem.BoolParameter isValidPopParameter = null;
    AISystem.IntParameter popCountParameter = null;
    /// <summary>
    /// The stage entry used as the spawn template. It stays null when the stage has no matching
    /// entry, which disables UpdatePopMonster.
    /// </summary>
    InGameManager.Enemy popMonsterData = null;
    /// <summary>
    /// Set once PopEnemy reaches the spawn step. After that, IsValidPop stays false even if the
    /// follower dies.
    /// </summary>
    bool isPoped = false;
    bool isLookAtInverse = false;

    public Monster_0046() : base()
    {
    }

    protected override void Awake()
    {
        base.Awake();
    }
    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        if (Singleton<InGameManager>.I.stages.ContainsKey(Singleton<InGameManager>.I.currentStageId))
        {
            var stage = Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId];
            if (stage != null)
            {
                // Find returns the first match or null. For example, a monster in cluster 3 looks
                // for an entry in cluster 4 of the same group.
                popMonsterData = stage.enemies.Find(o => o.data.group == stageEnemyData.data.group && o.data.appear == (int)Refer.StageEnemyAppear.None && o.data.clusterId == stageEnemyData.data.clusterId + 1);
            }
        }

        EnemyAIController enemyAi = controller as EnemyAIController;
        if (null != enemyAi)
        {
            aiRuntimeController = enemyAi.aiRuntimeController;

            if (null != aiRuntimeController)
            {
                popCountParameter = (AISystem.IntParameter)aiRuntimeController.controller.GetParameter("PopCount");
                if (null != popCountParameter)
                {
                    popCountParameter.Value = 0;
                }

                isValidPopParameter = (AISystem.BoolParameter)aiRuntimeController.controller.GetParameter("IsValidPop");
                if (null != isValidPopParameter)
                {
                    isValidPopParameter.Value = false;
                }
            }
        }
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

        // ここで工程をもう一度掛ける必要がある。
        // リフレッシュ後に機能してないため。
        if (null == aiRuntimeController)
        {
            EnemyAIController enemyAi = controller as EnemyAIController;
            if (null != enemyAi)
            {
                aiRuntimeController = enemyAi.aiRuntimeController;

                if (null != aiRuntimeController)
                {
                    popCountParameter = (AISystem.IntParameter)aiRuntimeController.controller.GetParameter("PopCount");
                    if (null != popCountParameter)
                    {
                        popCountParameter.Value = 0;
                    }

                    isValidPopParameter = (AISystem.BoolParameter)aiRuntimeController.controller.GetParameter("IsValidPop");
                    if (null != isValidPopParameter)
                    {
                        isValidPopParameter.Value = false;
                    }

                    // Besides fetching the parameters, this path releases caught characters, shows
                    // the renderer, enables hits and returns to idle, resetting the monster once a
                    // controller appears.
                    ReleaseAllCatchCharacter(false);
                    SetShowRender(true);
                    SetHitMode(true);
                    Idle(false);
                }
            }
        }

        // Facing is updated before the spawn parameters each frame.
        UpdateLookAtInverse();
        UpdatePopMonster();
    }

    // アクションが終了したときに呼ばれる.
    public override void OnActionEnd(ActionSkillTable.Data skill)
    {
        base.OnActionEnd(skill);

        isLookAtInverse = false;
    }

    protected void UpdatePopMonster()
    {
        if (null == popMonsterData || null == isValidPopParameter)
        {
            return;
        }

        List<Character> foundCharacters = new List<Character>();

        // Matches live enemies on the template's group, appear value and cluster id, so only
        // copies of the follower are counted.
        foundCharacters = Singleton<CharacterManager>.I.GetEnemies(false).FindAll(o => o.stageEnemyData.data.group == popMonsterData.data.group && o.stageEnemyData.data.appear == popMonsterData.data.appear && o.stageEnemyData.data.clusterId == popMonsterData.data.clusterId);

        // PopCount reports how many matching enemies exist, e.g. 0 before the spawn and 1 after.
        popCountParameter.Value = foundCharacters.Count;

        // With a count of 0 and no spawn yet this is true. After PopEnemy sets isPoped it is false
        // for good.
        isValidPopParameter.Value = foundCharacters.Count == 0 && !isPoped;
    }

    void PopEnemy()
    {
        // One enemy is built per call.
        int SPAWN_NUM = 1;

        var isMultiPlay = CoopManager.IsSynchronize;
        var isRoomOwner = isMultiPlay && Singleton<CoopManager>.I.IsRoomOwner();
        // In multiplayer only the room owner spawns. When not synchronized, the spawn always
        // proceeds.
        if (isMultiPlay && !(isRoomOwner))
        {
            // ゲスト権限の人はスポーンさせない！
            return;
        }

        var parent = baseData as InGameManager.Enemy;
        if (parent == null)
        {
            return;
        }

        var enemyData = parent.data;
        if (enemyData == null)
        {
            return;
        }

        // スポーンさせるポイントの取得
        EnemySpawnPoint spawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint(enemyData.spawnId);
        if (null == spawnPoint)
        {
            return;
        }

        // Keyed by spawn id because SpawnEnemies takes a key/list pair. With one template it holds
        // one entry.
        var selectedEnemies = new Dictionary<int, List<InGameManager.Enemy>>();

        if (!selectedEnemies.ContainsKey(popMonsterData.data.spawnId))
        {
            selectedEnemies.Add(popMonsterData.data.spawnId, new List<InGameManager.Enemy>());
        }

        for (int i = 0; i < SPAWN_NUM; i++)
        {
            var selectedEnemy = new InGameManager.Enemy(popMonsterData.param, popMonsterData.data);
            selectedEnemy.isItemDroped = true;         // ここでドロップ指定をしておかないと、敵生成時のドロップをさせない！

            selectedEnemies[selectedEnemy.data.spawnId].Add(selectedEnemy);
        }

        // Set before spawning, so a null result from SpawnEnemies still counts as spawned.
        isPoped = true;

        foreach (var pair in selectedEnemies)
        {
            // Returns the ids of the spawned objects. A null result skips that group.
            int[] sipawnedEnemies = Singleton<StageManager>.I.SpawnEnemies(pair, false, false);
            if (sipawnedEnemies == null)
            {
                continue;
            }

            foreach (var spacenedTuple in sipawnedEnemies.Select((v, i) => new { v, i }))
            {
                // チェック用の変数に取得（共に取得）
                Character spacedEnemy = Singleton<StageManager>.I.GetStageObject(spacenedTuple.v) as Character;

                if (null == spacedEnemy)
                {
                    continue;
                }

                // 自身の後方に配置する。
                if (null == characterController)
                {
                    continue;
                }

                // Default target: one unit behind this monster along its forward axis.
                Vector3 dest_pos = myTransform.position + myTransform.forward * -1f;
                // 判定レイヤの指定.
                if (null != spacedEnemy.characterController)
                {
                    int radiusRayCastlayerMask = 0;
                    // Each NameToLayer index is shifted into its bit, so the mask covers all six
                    // stage-related layers.
                    radiusRayCastlayerMask |= 1 << LayerMask.NameToLayer("Stage");
                    radiusRayCastlayerMask |= 1 << LayerMask.NameToLayer("StageAction");
                    radiusRayCastlayerMask |= 1 << LayerMask.NameToLayer("StageObject");
                    radiusRayCastlayerMask |= 1 << LayerMask.NameToLayer("BreakableStageObject");
                    radiusRayCastlayerMask |= 1 << LayerMask.NameToLayer("StageCharaHit");
                    radiusRayCastlayerMask |= 1 << LayerMask.NameToLayer("HitStageOnly");

                    // The ray runs from this monster toward where the spawned enemy currently
                    // stands. If stage geometry lies in between, the target is pulled back from
                    // the hit point toward this monster by 2.5 times the enemy's radius; a radius
                    // of 0.4 gives 1.0 unit.
                    Vector3 hit_dir = (spacedEnemy.myTransform.position - myTransform.position);

                    Ray ray = new Ray(myTransform.position, hit_dir);
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit, hit_dir.magnitude, radiusRayCastlayerMask))
                    {
                        Vector3 hit_pos = hit.point + (hit_dir * -1).normalized * (spacedEnemy.characterController.radius * 2.5f);
                        // A hit point below ground level is raised to y = 0.
                        if (0 > hit_pos.y)
                        {
                            hit_pos.y = 0;
                        }

                        dest_pos = hit_pos;
                    }
                }

                // 足場判定
                int checkFootLayerMask = 0;
                checkFootLayerMask |= 1 << LayerMask.NameToLayer("Stage");
                checkFootLayerMask |= 1 << LayerMask.NameToLayer("StageCharaHit");  // ジャンル混在の時に、足場判定漏れを防ぐ.
                // The point is kept only if a ray straight down hits Stage or StageCharaHit and
                // unbounded rays in all four world horizontal directions also hit. Otherwise the
                // enemy is placed at this monster's own position.
                if (!Physics.Raycast(new Ray(dest_pos, Vector3.down), float.PositiveInfinity, checkFootLayerMask))
                {
                    // 下の足場なしになるときは元の位置に戻す
                    dest_pos = myTransform.position;
                }
                else if (!Physics.Raycast(new Ray(dest_pos, Vector3.forward), float.PositiveInfinity, checkFootLayerMask)
                 || !Physics.Raycast(new Ray(dest_pos, Vector3.back), float.PositiveInfinity, checkFootLayerMask)
                 || !Physics.Raycast(new Ray(dest_pos, Vector3.right), float.PositiveInfinity, checkFootLayerMask)
                 || !Physics.Raycast(new Ray(dest_pos, Vector3.left), float.PositiveInfinity, checkFootLayerMask))
                {
                    // 四方問題ない足場じゃなかったら、とりあえず元の位置に戻す
                    dest_pos = myTransform.position;
                }

                spacedEnemy.myTransform.position = dest_pos;
                // Rotated 180 degrees about Y so the spawned enemy faces opposite to this monster.
                spacedEnemy.myTransform.rotation = myTransform.rotation * Quaternion.Euler(0, 180, 0);

                Quaternion target_rotate = spacedEnemy.TargetRotate;
                target_rotate.SetLookRotation(spacedEnemy.myTransform.position + spacedEnemy.myTransform.forward);
                if (null != TargetObject)
                {
                    // Seeds the spawned enemy's hate with this monster's current target so it
                    // engages the same character.
                    spacedEnemy.AddHate(TargetObject, 0, 1.0f);
                }

                // 今更だが、実際には移動させてないことに気付いたので、別個で位置変更リクエストを飛ばします・・
                if (isMultiPlay)
                {
                    // 座標設定をリクエスト
                    Coop_Model_Position update_model = new Coop_Model_Position();
                    // Sends the enemy's new position and Y angle, addressed by its stage object
                    // id, so other players see the placement.
                    update_model.position = spacedEnemy.myTransform.position;
                    update_model.direction = spacedEnemy.myTransform.rotation.eulerAngles.y;

                    // リクエストのジャンルに合わせて送信先のマスタIDを選んで渡してください
                    update_model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(spacedEnemy);

                    // 「敵マスタ」系のジャンルを送信するので、ブロードキャストも利用可能です
                    Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Position>(update_model);
                }
            }
        }
    }

    void Step(object[] args)
    {
        // args[0] is a yaw in degrees and args[1] a speed. Both apply only when the current state
        // is an action state; otherwise the call does nothing.
        float direction = (float)args[0];
        float step_speed = (float)args[1];

        CharacterStateAction state = this.StateContext.CurrentState as CharacterStateAction;
        if (state == null)
        {
            return;
        }

        state.moveRotation = Quaternion.Euler(0f, direction, 0f);
        state.moveSpeed = step_speed;
    }

    void SetLookAtInverse(bool enable)
    {
        isLookAtInverse = enable;
    }

    /// <summary>
    /// While enabled, turns the monster to face directly away from its target. OnActionEnd clears
    /// the flag when the action finishes.
    /// </summary>
    void UpdateLookAtInverse()
    {
        if (!isLookAtInverse)
        {
            return;
        }

        if (null != targetObject)
        {
            Vector3 target_position = targetObject.transform.position;
            Vector3 position = myTransform.position;
            // Flattens the height difference so the rotation stays horizontal.
            target_position.y = position.y;

            // Own position minus the target position points away from the target.
            Vector3 vec = position - target_position;
            TargetRotate = Util.LookRotation(vec);
        }
    }
}
