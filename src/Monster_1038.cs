/*
 * Drives a grabbing monster whose sensor area is switched only in idle and move states, and it is
 * shown only while there is no target. The sensor is a scalable rotating area that is turned each
 * frame to match the facing of the Common_pos node. Catch windows set catcherRadius so that Update
 * grabs nearby friends, and CheckCatchChara switches to the miss skill when nothing was caught.
 * CatchDamage hurts whoever is held. After a dash catch, a miss or a dash end, the target and hate
 * map are cleared, so searching starts again. A recovery timer, when set, sends the monster to
 * idle once it runs out.
 */
using System.Collections.Generic;
using UnityEngine;

public class Monster_1038 : MiddleMonster
{
    /// <summary>
    /// The positions match the enemy skill numbers read by GetEnemySkillNo and passed to
    /// GetEnemySkillId.
    /// </summary>
    private enum eSkillNoType
    {
        TurnLeft = 0,   // 左回転
        TurnRight,      // 右回転
        Dash,           // ダッシュ
        DashCatch,      // ダッシュ・つかみつき
        LightAttack,    // 弱い攻撃
        CatchMiss,      // つかみつきハズレ
        DashEnd,        // ダッシュ終り
    }

    /// <summary>
    /// When MonsterDiff equals this value, OnActionEnd keeps the target and hate after a catch or
    /// dash.
    /// </summary>
    private const int MonsterDiff_Snopes = 3;

    private AIRuntimeController aiRuntimeController;
    private float catcherRadius = 0f;
    private float recoveryTime = 0f;
    private Transform SensorTransform;
    private ScalableRotateAngleArea mySensorArea;

    /// <summary>
    /// This is true while there is no target, and it decides whether the sensor area is shown.
    /// </summary>
    private bool IsSerch
    {
        get{ return TargetObject == null; }
    }

    protected override void SetupShadow()
    {
        if(shadows.Count == 0)
        {
            string[] shadowsNodeNames = new string[]{"Root", "LeftForeArm", "RightForeArm"};
            SearchShadows(shadowsNodeNames, myTransform, ref shadows);
        }
        base.SetupShadow(0.85f, false);

    }

	public override void SetupSensorArea()
	{
		base.SetupSensorArea();

        if(null != SensorArea)
        {
            // The sensor renderer is switched on and the area is kept as a
            // ScalableRotateAngleArea. If the area is another type, the field stays null and the
            // sensor steps in Update and SetSensorArea skip it.
            SensorArea.renderer.enabled = true;

            mySensorArea = SensorArea as ScalableRotateAngleArea;   
        }
	}

	public override AngleArea CreateAngleArea()
	{
		// Loads the prefab from Resources and instantiates it. The returned area is null when the
		// object has no ScalableRotateAngleArea component.
		Object o = Resources.Load("Common/Prefabs/ScalableRotateAngleArea");
		GameObject obj = (GameObject)Object.Instantiate(o);
		AngleArea area = obj.GetComponent<ScalableRotateAngleArea>();
		return area;
	}

    public override void CleanupSensorArea()
    {
        CharacterStateAction actionState = StateContext.CurrentState as CharacterStateAction;
        if(actionState == null)
        {
            base.CleanupSensorArea();
            return;
        }

        // During the two turn skills the sensor is kept. Any other action, or no action at all,
        // cleans it up as usual.
        switch((eSkillNoType)GetEnemySkillNo(actionState.SkillId))
        {
            case eSkillNoType.TurnLeft:     // 左回転
            case eSkillNoType.TurnRight:    // 右回転
            break;

            default:
                base.CleanupSensorArea();
            break;
        }
    }

    protected override void Start()
    {
        base.Start();
        // The sensor's facing is read from this node each frame, and if the node is missing the
        // offset is not updated.
        SensorTransform = SearchTransform("Common_pos"); 
    }

    protected override void Update()
    {
        base.Update();
        
        // When the runtime controller is first found, anything held is released and the monster is
        // sent to idle, once.
        if(null == aiRuntimeController)
        {
            var aiController = controller as EnemyAIController;
            if(null != aiController)
            {
                aiRuntimeController = aiController.aiRuntimeController;

                if(null != aiRuntimeController)
                {
                    ReleaseAllCatchCharacter(false);
                    Idle(false);
                }
            }
        }
        
        if(StateContext != null && StateContext.CurrentState != null)
        {
            // The sensor is updated only in idle and move states, so it keeps its last visibility
            // during actions and other states.
            switch((Character.StateID)StateContext.CurrentState.GetID())
            {
                case Character.StateID.Idle:
                case Character.StateID.Move:
                case Character.StateID.MoveAction:
                case Character.StateID.MoveSync:    // 一緒に走る
                    UpdateSensorArea();
                break;
            }
        }

        // 索敵位置更新
        if(null != mySensorArea && mySensorArea.gameObject.activeSelf && null != SensorTransform)
        {
            // The node's forward direction is turned into body space, and its yaw becomes the
            // sensor's degree offset.
            var direction = myTransform.InverseTransformDirection(SensorTransform.forward);

            mySensorArea.DegreeOffset = Util.LookRotation(direction).eulerAngles.y;
        }

        // とらえる効果
        if(0 < catcherRadius && null != CatchTransform)
        {
            // The catch point is the midpoint of the body and the catch node set by StartCatch.
            Vector3 catchPos = (myTransform.position + CatchTransform.position) / 2f;

            List<Character> charas = CharacterManager.I.SearchValidFriends();
            foreach(Character chara in charas)
            {
                if(!chara.IsOriginal && !chara.IsStandalone)
                    continue;

                // 捕食されている状態は取らない
                if(chara.IsPredation())
                    continue;

                Vector3 distance = chara.GetCenterPosition() - catchPos;

                // The squared distance avoids a square root. Characters in range are passed to
                // CatchCharacter on every frame of the window.
                if(distance.sqrMagnitude < (catcherRadius * catcherRadius))
                {               
                    CatchCharacter(chara);
                }
            }
        }

        // リカバリ
        if(0f < recoveryTime)
        {
            // The timer counts down in 3D time. For example, 1.5 with 0.5 per frame reaches zero
            // on the third frame, where it is clamped and the monster idles once.
            recoveryTime -= Singleton<TimeManager>.I.DeltaTime3D;

            if(recoveryTime <= 0f)
            {
                recoveryTime = 0f;

                Idle(false);
            }
        }
    }

    public void UpdateSensorArea()
    {
        SetSensorArea(IsSerch);
    }

    // サーチフラグによって索敵範囲の有効無効を切り替え
    public void SetSensorArea(bool enable)
    {
        if(null == mySensorArea)
        {
            return;
        }

        // SetActive is called only when the visibility actually changes.
        bool bActive = mySensorArea.gameObject.activeSelf;

        if(bActive == enable)
        {
            return;
        }

        mySensorArea.gameObject.SetActive(enable);
    }

    protected override void SetTargetObjectImpl(StageObject target)
    {
        base.SetTargetObjectImpl(target);        
        // Clearing the target also empties the hate map, so no leftover hate remains.
        if(target == null)
        {
            HateMap.Clear();
        }
    }

    public override void OnActionEnd(ActionSkillTable.Data skill)
    {
        base.OnActionEnd(skill);

        // Rotation speed and hit mode are restored after every action, before the MonsterDiff
        // check.
        RotateSpeed = GetDefaultRotateSpeed();
        SetHitMode(true);

        if(MonsterDiff == MonsterDiff_Snopes)
            return;
        
        switch((eSkillNoType)GetEnemySkillNo(skill.skillId))
        {
            case eSkillNoType.DashCatch:    // ダッシュ・つかみつき
            case eSkillNoType.CatchMiss:    // つかみつきハズレ
            case eSkillNoType.DashEnd:      // ダッシュ終り
                // Dropping the target makes IsSerch true, so the next idle or move frame shows the
                // sensor again.
                SetTargetObject(null);
                HateMap.Clear();
            break;
        }
    }

    public override void Death()
    {
        // SensorObject は自分の子オブジェクトじゃないので、自分達で非表示にしないといけないので注意
        mySensorArea.gameObject.SetActive(false);
        base.Death();
    }
    
    //----------------------------------------
    // 行動
    //----------------------------------------
    // アニメーションイベント経由で呼ばれる
    // とらえる開始
    private void StartCatch(object[] args)
    {
        string positionNodeName = (string)args[0];
        float radius = (float)args[1];

        // Anything still held is let go before a new catch, even if the node lookup then fails.
        ReleaseAllCatchCharacter(false);

        // とらえる座標オブジェクトを探す
        Transform node = SearchTransform(positionNodeName);
        if(null == node)
        {
            return;
        }

        // The radius scales with the enemy's stage scale. For example, 2 at scale 1.5 gives 3.
        SetCatchTransform(node);

        // 座標オブジェクトからとらえる範囲を計算
        catcherRadius = stageEnemyData.param.scale * radius;
    }

    // アニメーションイベント経由で呼ばれる
    // とらえる終了
    private void EndCatch()
    {
        // Zero ends the grabbing in Update but does not release the characters already held.
        catcherRadius = 0f;
    }

    // 捕まえたキャラの確認
    private void CheckCatchChara()
    {
        // Only the original or standalone copy decides whether the catch missed.
        if(!(IsOriginal || IsStandalone))
            return;

        Character[] catchCharas = GetCatchCharacters();
        if(null != catchCharas && 0 < catchCharas.Length)
            return;

        // 何もつかんでいないのでハズレモーションへ
        ReleaseChara();
        // With nothing held, the catch is ended and the CatchMiss skill starts.
        Skill(GetEnemySkillId((int)eSkillNoType.CatchMiss));
    }

    private void ReleaseChara()
    {
        // とらえる終了
        EndCatch();

        // とらえているキャラ解放
        ReleaseAllCatchCharacter(true);
    }

    // アニメーションイベント経由で呼ばれる
    // つかんでいるキャラにダメージを与える
    public void CatchDamage(int attackId)
    {
        // Without a current attack there is no attack data to build the damage from, so nothing is
        // hurt.
        if(currentAttack == null)
            return;
        
        // ダメージ情報
        AttackCollision attackInfo = AttackCollision.CreateAttackBoxCollision(this, gameObject, currentAttack, attackId, Vector3.zero, Vector3.one);

        // Only held characters are hurt, and distance plays no part here.
        Character[] damageCharas = GetCatchCharacters();

        foreach(Character chara in damageCharas)
        {
            chara.BeHurt(chara.GetWeakPointTransform(this).gameObject, attackInfo);           
        }
    }

    //! とらえられた
    protected override void OnCatchCharacter(Character target)
    {
        base.OnCatchCharacter(target);

        // Caught characters are scaled to zero while held.
        target.myTransform.localScale = Vector3.zero;
    }

    // リカバリを開始する
    private void SetRecoveryTime(float time)
    {
        // Update counts this value down and sends the monster to idle when it reaches zero. A
        // value of zero or less means no recovery.
        recoveryTime = time;
    }

    // ステージ開始時の位置に戻る
    public void MoveToSpawnPoint()
    {
        EnemySpawnPoint dest = null;
        if(null != stageEnemyData)
        {
            // The spawn point comes from the stage enemy data. With no data or no point found, no
            // move is made.
            dest = Singleton<StageManager>.I.GetEnemySpawnPoint(stageEnemyData.spawnPointId);
        }
        if(null != dest)
        {
            MovePos(dest.transform.position);
        }
    }
    

    #region AI

    public override void PlayMotionRun()
    {
        // Running plays the walk motion.
        PlayMotionWalk();
    }

    // 同期ターゲットのチェックは行わない
    protected override bool SetTargetObjectWithCheckSyncTarget(StageObject target)
    {
        // This always returns true, so any target is accepted without the sync check.
        return true;
    }

    public override void Move()
    {
        // The new state is set only if SetupRandomPosition succeeds, otherwise the current state
        // stays.
        MonsterStateMoveSync newState = new MonsterStateMoveSync(this, 5f, 8f);

        if(newState.SetupRandomPosition())
        {
            StateContext.SetState(newState);
        }
    }

    #endregion
}
