/*
 * Drives a boss that warps, fires curved bullets, deals damage through a temporary angle area and
 * summons helper monsters at two marker bones. At Start it looks up the helper spawn data in the
 * current stage, reads a cap on live helpers, collects the marker transforms and binds to the AI
 * runtime controller. Update retries that binding until it succeeds. The IsValidPopMonster AI
 * parameter starts false, and CheckPopMonsterValid sets it from the live helper count. The
 * attack-area and shooting methods take object arrays whose element order is fixed by the casts in
 * each method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Monster_2052 : BossMonster
{
    /// <summary>
    /// Spawn template for summoned helpers. It stays null when no matching stage enemy is found,
    /// and then PopEnemy and CheckPopMonsterValid return at once.
    /// </summary>
    private InGameManager.Enemy popMonsterData;
    private AngleArea AttackAngleArea;
    private AIRuntimeController aiRuntimeController;
    private AISystem.BoolParameter isValidPopMonsterParameter;
    /// <summary>
    /// Marker transforms where helpers appear. PopEnemy spawns one helper per entry, so this count
    /// sets the wave size: at most two, one per tag searched in Start.
    /// </summary>
    private List<Transform> popMonsterTransform = new List<Transform>();
    /// <summary>
    /// Cap on live helpers used by CheckPopMonsterValid. Start replaces it with the stage data's
    /// val2 when that value is positive.
    /// </summary>
    private int popMonsterMaxNum = 4;

    protected override void Start()
    {
        base.Start();

        RotateSpeed = 0.7f;

        if (InGameManager.I.stages.ContainsKey(InGameManager.I.currentStageId))
        {
            InGameManager.Stage currentStage = InGameManager.I.stages[InGameManager.I.currentStageId];
            if (currentStage != null)
            {
                // Picks the first stage enemy in the same group with appear value 6 and the next
                // cluster id. For example, this boss at clusterId 2 picks the enemy at clusterId
                // 3.
                popMonsterData = currentStage.enemies.Find(o =>
                {
                    return
                        o.data.group == stageEnemyData.data.group &&
                        o.data.appear == 6 &&
                        o.data.clusterId == stageEnemyData.data.clusterId + 1;
                });
            }
        }

        if (0 < stageEnemyData.data.val2)
        {
            popMonsterMaxNum = stageEnemyData.data.val2;
        }

        string[] popTransformTags =
        {
            "Mirror_Pos_R",
            "Mirror_Pos_L",
        };

        // Missing tags are skipped, and a transform returned for both tags is stored only once, so
        // the list holds zero to two distinct markers.
        for (int k = 0; k < popTransformTags.Count(); k++)
        {
            Transform t = SearchTransform(popTransformTags[k]);
            if (t == null)
            {
                continue;
            }

            if (popMonsterTransform.Contains(t) == true)
            {
                continue;
            }

            popMonsterTransform.Add(t);
        }

        // Passing true skips the hit, render and idle reset that a late binding from Update
        // performs.
        SetAiRuntimeController(true);
    }

    /// <summary>
    /// Binds to the AI runtime controller once; later calls return at the first check, so the
    /// per-frame call from Update costs little after success. When the binding first succeeds from
    /// Update (isSetup false), it also restores hit detection and rendering, removes any attack
    /// area and goes idle.
    /// </summary>
    private void SetAiRuntimeController(bool isSetup)
    {
        if (aiRuntimeController != null)
        {
            return;
        }

        var ctrl = controller as EnemyAIController;
        if (ctrl == null)
        {
            return;
        }

        aiRuntimeController = ctrl.aiRuntimeController;
        if (aiRuntimeController == null)
        {
            return;
        }

        // Forced false until CheckPopMonsterValid updates it from the live helper count.
        isValidPopMonsterParameter = (AISystem.BoolParameter)aiRuntimeController.controller.GetParameter("IsValidPopMonster");
        if (null != isValidPopMonsterParameter)
        {
            isValidPopMonsterParameter.Value = false;
        }

        // Timers are added only when absent, so a repeated binding does not add a duplicate key.
        if (aiRuntimeController.timers.ContainsKey("BombTimeCount") == false)
        {
            aiRuntimeController.timers.Add("BombTimeCount", 0.0f);
        }
        if (aiRuntimeController.timers.ContainsKey("PopEnemyTimeCount") == false)
        {
            aiRuntimeController.timers.Add("PopEnemyTimeCount", 0.0f);
        }

        if (isSetup == false)
        {
            SetHitMode(true);
            SetShowRender(true);

            DeleteAttackArea();

            Idle(false);
        }
    }

    protected override void SetupShadow()
    {
        if (shadows.Count == 0)
        {
            string[] names =
            {
                "Root",
            };
            SearchShadows(names, myTransform, ref shadows);
        }

        // Shadow bones are searched only while the list is empty, so repeated setup adds no
        // duplicates. The value 1.75 is passed to the base setup.
        base.SetupShadow(1.75f);
    }

    protected override void Update()
    {
        base.Update();

        SetAiRuntimeController(false);
    }

    public override void OnActionEnd(ActionSkillTable.Data skill)
    {
        base.OnActionEnd(skill);

        // Clears the invulnerability set during warps, restores hit detection and removes any
        // attack area, so nothing from the finished action carries over.
        IsNoDamage = false;

        SetHitMode(true);

        DeleteAttackArea();
    }

    public override void Death(int skillId, StageObject attacker)
    {
        base.Death(skillId, attacker);

        // Keeps the body visible and hittable after the base death handling.
        SetShowRender(true);
        SetHitMode(true);
    }


    /// <summary>
    /// Walking and running both reuse the idle motion.
    /// </summary>
    public override void PlayMotionWalk()
    {
        PlayMotionIdle();
    }

    public override void PlayMotionRun()
    {
        PlayMotionIdle();
    }

    /// <summary>
    /// Queues a warp state that moves in a random horizontal direction. moveSpeed is derived from
    /// moveTime: 2 * 3 = 6.
    /// </summary>
    public void Warp()
    {
        var state = new MonsterStateWarp(this);
        state.startAnimationName = "anm_12052005_s";
        state.endAnimationName = "anm_12052005_e";
        state.moveTime = 2f;
        state.moveSpeed = state.moveTime * 3f;
        state.stepMove = true;
        // Rotating forward by a random yaw of 0 to 360 degrees gives a unit vector on the ground
        // plane.
        state.moveDirection = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.up) * Vector3.forward;
        state.moveDirection.y = 0;

        StateContext.SetState(state, true);
    }

    /// <summary>
    /// The boss is invulnerable from the start of the warp-out animation until
    /// OnWarpEndAnimationFinish clears it.
    /// </summary>
    public override void OnWarpStartAnimationBegin()
    {
        IsNoDamage = true;
    }

    public override void OnWarpStartAnimationFinish()
    {
        // Pins the height to 0.2 while warping.
        var pos = myTransform.localPosition;
        pos.y = 0.2f;

        myTransform.localPosition = pos;
    }

    /// <summary>
    /// Pins the height again, resets local rotation and faces the target before the warp-in
    /// animation plays.
    /// </summary>
    public override void OnWarpEndAnimationBegin()
    {
        var pos = myTransform.localPosition;
        pos.y = 0.2f;
        myTransform.localPosition = pos;
        myTransform.localRotation = Quaternion.identity;

        FoceLookupTarget();
    }

    public override void OnWarpEndAnimationFinish()
    {
        IsNoDamage = false;
    }

    /// <summary>
    /// Starts the base turning state and overrides its timer with the given value; Back does the
    /// same for the back-off state.
    /// </summary>
    public void Turning(float time)
    {
        var state = MoveTurning();
        state.timer = time;
    }

    public void Back(float time)
    {
        var state = MoveBack();
        state.timer = time;
    }

    public override CharacterStateMoveToTarget MoveToTarget()
    {
        return MoveToTarget(false, false);
    }

    /// <summary>
    /// Returns null when dead. If a move-to-target state is already running and path finding is
    /// requested, it returns that running state unchanged. Otherwise it sets a new state with dizzy
    /// enabled.
    /// </summary>
    public override CharacterStateMoveToTarget MoveToTarget(bool use_path_find, bool forcedRun)
    {
        if (IsDead() == true)
        {
            return null;
        }

        // 포지셔닝시에 길찾기는 막는다.
        if (StateContext.CurrentState.GetID() == CharacterState.ID.MoveToTarget)
        {
            if (use_path_find == true)
            {
                return (CharacterStateMoveToTarget)StateContext.CurrentState;
            }
        }

        var state = new CharacterStateMoveToTarget(this);
        state.IsUsePathFinding = use_path_find;
        state.IsForcedRun = forcedRun;
        state.IsDizzy = true;

        StateContext.SetState(state, true);

        return state;
    }

    /// <summary>
    /// Counts live enemies that match the helper template's group, appear and cluster id. It sets
    /// the AI flag true only while that count is below the cap: with the default cap of 4, three
    /// live helpers give true and four give false.
    /// </summary>
    protected void CheckPopMonsterValid()
    {
        if (popMonsterData == null || null == isValidPopMonsterParameter)
        {
            return;
        }

        List<Character> findList = new List<Character>();
        findList = CharacterManager.I.GetEnemies().FindAll(o =>
        {
            return
                o.stageEnemyData.data.group == popMonsterData.data.group &&
                o.stageEnemyData.data.appear == popMonsterData.data.appear &&
                o.stageEnemyData.data.clusterId == popMonsterData.data.clusterId;
        });

        isValidPopMonsterParameter.Value = findList.Count < popMonsterMaxNum;
    }

    /// <summary>
    /// Replaces any existing area, so at most one attack area exists. The args are radius, range
    /// and angle (floats) and then offset (Vector3), in that order.
    /// </summary>
    private void CreateAttackArea(object[] args)
    {
        DeleteAttackArea();

        var radius = (float)args[0];
        var range = (float)args[1];
        var angle = (float)args[2];
        var offset = (Vector3)args[3];
        AttackAngleArea = CreateAngleAreaWithOffset(radius, range, angle, Color.red, offset);
    }

    private void DeleteAttackArea()
    {
        if (AttackAngleArea == null)
        {
            return;
        }

        EraseAngleArea(AttackAngleArea, 0f);
        AttackAngleArea = null;
    }

    /// <summary>
    /// Needs both an area and a current attack. It attaches an AttackCollision to the area object
    /// using the hit data at index attackId, then hurts each character the area reports inside,
    /// filtered by owner.
    /// </summary>
    private void AttackAreaDamage(int attackId)
    {
        if (AttackAngleArea == null)
        {
            return;
        }

        if (currentAttack == null)
        {
            return;
        }

        var atkCollision = AttackAngleArea.gameObject.AddComponent<AttackCollision>();
        atkCollision.SetupAttacker(this);
        atkCollision.attack.IsFlying = true;
        atkCollision.SetCollisionData(1f, AttackValue, Hit);
        atkCollision.hit = currentAttack.hitDatas[attackId];

        var targets = AttackAngleArea.GetCharactersInside(AttackAngleArea.FilterOwner);
        for (int k = 0; k < targets.Count; k++)
        {
            var target = targets[k];
            target.BeHurt(target.gameObject, atkCollision);
        }
    }

    /// <summary>
    /// Shoots with the args type, skill id, speed, range, name and offset. For curved bullets it
    /// also picks a randomized landing point.
    /// </summary>
    public BulletController MajoShootBulletAtTarget(object[] args)
    {
        if (currentAttack == null)
        {
            return null;
        }

        var type = (int)args[0];
        var skillId = (int)args[1];
        var speed = (float)args[2];
        var range = (float)args[3];
        var name = (string)args[4];
        var offset = (Vector3)args[5];

        var ctrl = Shoot(type, skillId, speed, range, name, offset, false);

        var curveCtrl = ctrl as CurveBulletController;
        if (curveCtrl != null)
        {
            // Without a target the end point starts as the forward vector scaled by 4. With a
            // target it is the target's weak point, set to the boss's own height.
            var endPosition = myTransform.forward * 4f;
            if (TargetObject != null)
            {
                endPosition = TargetObject.GetWeakPointTransform().position;
                endPosition.y = myTransform.position.y;
            }
            // Adds a random spread of up to 1 unit on x and z.
            endPosition += new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f));

            // Shifts the point along the target-to-boss line by a random amount from -0.5 up to
            // the distance capped at 5.5. A target 3 units away gives -0.5 to 3, and one 10 units
            // away gives -0.5 to 5.5; positive values move the point toward the boss.
            var direction = myTransform.position - GetTargetPosition();
            var distance = direction.magnitude;
            direction.Normalize();
            endPosition += direction * UnityEngine.Random.Range(-0.5f, Mathf.Min(distance, 5.5f));

            curveCtrl.SetupEndPosition(endPosition, iTween.EaseType.easeInSine, 1f);
        }

        return ctrl;
    }

    /// <summary>
    /// Spawns one helper per marker. In co-op only the room owner spawns, and it then broadcasts
    /// each helper's position.
    /// </summary>
    private void PopEnemy()
    {
        if (popMonsterData == null)
        {
            return;
        }

        bool IsCoop = CoopManager.IsSynchronize;

        bool IsCoopHost = IsCoop && CoopManager.I.IsRoomOwner();

        if (IsCoop == true && IsCoopHost == false)
        {
            return;
        }

        List<InGameManager.Enemy> spawnedEnemyList = new List<InGameManager.Enemy>();
        for (int i = 0; i < popMonsterTransform.Count; i++)
        {
            // Each helper is a copy of the template with isItemDroped set.
            var o = new InGameManager.Enemy(popMonsterData);
            o.isItemDroped = true;

            spawnedEnemyList.Add(o);
        }

        var data = new KeyValuePair<int, List<InGameManager.Enemy>>(popMonsterData.data.spawnId, spawnedEnemyList);
        var results = StageManager.I.SpawnEnemies(data, false);

        if (results == null)
        {
            return;
        }

        // Pairs each spawned id with its index, so result i is placed at marker i.
        var v_i_pairs = results.Select((v, i) => new { v = v, i = i });
        foreach (var item in v_i_pairs)
        {
            var character = StageManager.I.GetStageObject(item.v) as Character;
            if (character == null || character.characterController == null)
            {
                continue;
            }

            var position = popMonsterTransform[item.i].position;
            position = CharacterUtility.CorrectPosition(position, myTransform.position, character);

            // Only the Stage and StageCharaHit layers are tested. The helper falls back to the
            // boss position when no ground lies below the marker, or when any of the four
            // horizontal rays finds nothing on these layers.
            int layerMask = 0;
            layerMask |= (1 << LayerMask.NameToLayer("Stage"));
            layerMask |= (1 << LayerMask.NameToLayer("StageCharaHit"));

            //position공중에 있을 때
            if (Physics.Raycast(new Ray(position, Vector3.down), float.PositiveInfinity, layerMask) == false)
            {
                position = myTransform.position;
            }
            //나가는 부위에 몬스터, 오브젝트에 붙어서 튕길 때
            else if (Physics.Raycast(new Ray(position, Vector3.forward), float.PositiveInfinity, layerMask) == false ||
                    Physics.Raycast(new Ray(position, Vector3.back), float.PositiveInfinity, layerMask) == false ||
                    Physics.Raycast(new Ray(position, Vector3.right), float.PositiveInfinity, layerMask) == false ||
                    Physics.Raycast(new Ray(position, Vector3.left), float.PositiveInfinity, layerMask) == false)
            {
                position = myTransform.position;
            }

            character.myTransform.position = position;
            // Helpers take the boss's facing.
            character.myTransform.rotation = myTransform.rotation;

            if (TargetObject != null)
            {
                // Gives each helper hate toward the boss's current target.
                character.AddHate(TargetObject, 0, 1);
            }

            if (IsCoop == true)
            {
                // Sends the position and yaw so other clients place the helper at the same spot.
                var posPacket = new Coop_Model_Position();
                posPacket.position = character.myTransform.position;
                posPacket.direction = character.myTransform.rotation.eulerAngles.y;
                posPacket.dest_object_id = StageManager.I.GetStageObjectId(character);
                CoopManager.I.SendInGameEventPacketBroadcast(posPacket);
            }
        }
    }
}
