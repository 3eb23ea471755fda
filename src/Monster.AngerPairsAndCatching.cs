/*
 * Adds optional-behaviour wrappers and catching to Monster: the speed, stage change, QTE, anger,
 * pair, instant-death, buff-absorb and mode-change methods forward to behaviour fields and do
 * nothing, or return a neutral value, when the field is null. Catching works through CatchParam
 * components, one per int key, created on the monster's own GameObject and switched on and off by
 * enabling them. Caught characters are parented under catcherTransform, and the set of caught
 * characters is read back from that transform's children, so catcherTransform is the shared state
 * the catch and release paths depend on. Several methods take object[] args unpacked by position
 * with unboxing casts, so callers must pass exactly the listed types in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AISystem;


public partial class Monster : Character, ICatchable
{
    //
    // Show/Hide Functions
    //

    public override void ShowExplamationMark()
    {
        if (HasBehaviour(MonsterBehaviour.BehaviourType.Partial)) return;	// 分身の場合は見まわない(ズレるため)
        if (HasBehaviour(MonsterBehaviour.BehaviourType.Chase)) return;	// 追跡(反射鏡)の場合は見まわない(ズレるため)
        base.ShowExplamationMark();
    }

    public override bool IsShowNameBossAppear()
    {
        if (HasBehaviour(MonsterBehaviour.BehaviourType.Partial)) return false;		// 分身の場合は名前表示出さない
        return base.IsShowNameBossAppear();
    }


    //
    // PartialMonster Functions
    //

    public virtual void OnSetPartialMonster()
    {
    }

    public virtual void OnDestroyPartialMonster(Monster monster)
    {
    }

    /// <summary>
    /// Scans every enemy from CharacterManager.GetEnemies(true) and keeps the monsters whose
    /// Partial behaviour names this instance as ParentMonster. A new list is built on each call and
    /// is empty when no partial points here.
    /// </summary>
    public List<Monster> GetPartialMonsters()
    {
        List<Monster> monsters = new List<Monster>();

        List<Character> characters = Singleton<CharacterManager>.I.GetEnemies(true);
        for (int i = 0, cnt = characters.Count; i < cnt; i++)
        {
            Monster monster = characters[i] as Monster;
            if (monster == null) continue;

            MonsterBehaviourPartial partial = monster.GetBehaviour(MonsterBehaviour.BehaviourType.Partial) as MonsterBehaviourPartial;
            if (partial == null) continue;

            if (partial.ParentMonster != this) continue;

            monsters.Add(monster);
        }

        return monsters;
    }

    /// <summary>
    /// Iterates the list just built by GetPartialMonsters, so the loop walks those monsters even if
    /// the enemy list changes while messages are handled.
    /// </summary>
    protected void OnMessageTriggerPartials(string message)
    {
        foreach (Monster partialMonster in GetPartialMonsters())
        {
            partialMonster.OnMessageTrriger(message);
        }
    }

    /// <summary>
    /// After reparenting, the local transform is reset so the monster sits at the parent's origin
    /// with its rotation and unit local scale. A null parent leaves the transform untouched.
    /// </summary>
    protected void JointParent(Transform parent)
    {
        if (parent == null) return;

        myTransform.parent = parent;

        myTransform.localPosition = Vector3.zero;
        myTransform.localRotation = Quaternion.identity;
        myTransform.localScale = Vector3.one;
    }


    //
    // Parts Functions
    //

    public virtual string GetPartsTransformName(int index)
    {
        // The base class maps every index to null. Subclasses override this and the two methods
        // below to supply transform names.
        return null;
    }

    public virtual string GetHitFlashTransformName(int index)
    {
        return null;
    }

    public virtual string GetCatchTransformName(int index)
    {
        return null;
    }


    //
    // Attack Speed functions
    //

    public override bool IsSpeedUpEnableMotion(string name)
    {
        // With an attack-speed behaviour its rule decides. Without one the Character base rule
        // applies.
        return behaviourAtkSpeed != null ? behaviourAtkSpeed.IsSpeedUpEnableMotion(name) : base.IsSpeedUpEnableMotion(name);
    }

    public override bool IsSpeedUpActionEffect()
    {
        return behaviourAtkSpeed != null ? behaviourAtkSpeed.IsSpeedUpActionEffect() : base.IsSpeedUpActionEffect();
    }

    /// <summary>
    /// Passes a duration of 0.0f. What that duration means is decided by SpeedUp.
    /// </summary>
    protected void SetupAttackSpeedUp(float rate)
    {
        if (behaviourAtkSpeed == null) return;
        behaviourAtkSpeed.SpeedUp(rate, 0.0f);
    }

    /// <summary>
    /// args[0] is the rate and args[1] the duration, both boxed floats. A boxed int or double
    /// throws InvalidCastException on unboxing.
    /// </summary>
    protected void SetupAttackSpeedUp(object[] args)
    {
        if (behaviourAtkSpeed == null) return;
        float rate = (float)args[0];
        float duration = (float)args[1];
        behaviourAtkSpeed.SpeedUp(rate, duration);
    }

    /// <summary>
    /// args: [0] float threshold, [1] AISystem.ValueType member name, [2] FloatComparer member
    /// name, [3] float rate, [4] float duration. Enum.Parse is case-sensitive and throws
    /// ArgumentException on an unknown name. The speed-up runs only when CheckHpCondition passes.
    /// </summary>
    protected void SetupAttackSpeedUpByOwnerHp(object[] args)
    {
        if (behaviourAtkSpeed == null) return;
        float value = (float)args[0];
        AISystem.ValueType valueType = (AISystem.ValueType)System.Enum.Parse(typeof(AISystem.ValueType), (string)args[1]);
        FloatComparer comparer = (FloatComparer)System.Enum.Parse(typeof(FloatComparer), (string)args[2]);
        float rate = (float)args[3];
        float duration = (float)args[4];

        bool enable = CheckHpCondition(value, valueType, comparer);
        if (enable) behaviourAtkSpeed.SpeedUp(rate, duration);
    }


    //
    // Move Speed
    //

    public override float GetWalkSpeed()
    {
        // The base speed is used only when monsterData is null. Otherwise speed is
        // monsterData.speed times MoveSpeedCoefficient, then times the move-speed rate. For
        // example, speed 4, coefficient 1.5 and rate 0.5 give 3.
        float speed = base.GetWalkSpeed();

        if (monsterData != null)
        {
            speed = monsterData.speed * MoveSpeedCoefficient;
        }

        speed *= GetMoveSpeedRate();
        return speed;
    }

    /// <summary>
    /// Uses the same formula as GetWalkSpeed, so with monsterData set, walking and running return
    /// the same value.
    /// </summary>
    public override float GetRunSpeed()
    {
        float speed = base.GetRunSpeed();

        if (monsterData != null)
        {
            speed = monsterData.speed * MoveSpeedCoefficient;
        }

        speed *= GetMoveSpeedRate();
        return speed;
    }

    /// <summary>
    /// args[0] is the rate and args[1] the duration, both boxed floats.
    /// </summary>
    protected void SetupMoveSpeedRate(object[] args)
    {
        if (behaviourMoveSpeed != null)
        {
            float rate = (float)args[0];
            float duration = (float)args[1];
            behaviourMoveSpeed.SetSpeedRate(rate, duration);
        }
    }

    protected void SetupMoveSpeedRate(float speedRate)
    {
        if (behaviourMoveSpeed != null)
        {
            behaviourMoveSpeed.SetSpeedRate(speedRate);
        }
    }

    /// <summary>
    /// 1.0 is the neutral factor, so the walk and run speeds are unchanged when there is no
    /// move-speed behaviour.
    /// </summary>
    public float GetMoveSpeedRate()
    {
        if (behaviourMoveSpeed != null)
        {
            return behaviourMoveSpeed.GetSpeedRate();
        }
        return 1.0f;
    }

    public virtual void SetupRotateSpeed(float speed)
    {
        // The rotate-speed behaviour is looked up on every call rather than read from a field.
        MonsterBehaviourRotateSpeed behaviourRotateSpeed = GetBehaviour(MonsterBehaviour.BehaviourType.RotateSpeed) as MonsterBehaviourRotateSpeed;
        if (behaviourRotateSpeed != null)
        {
            behaviourRotateSpeed.SetupRotateSpeed(speed);
        }
    }

    protected float GetDefaultRotateSpeed()
    {
        MonsterBehaviourRotateSpeed behaviourRotateSpeed = GetBehaviour(MonsterBehaviour.BehaviourType.RotateSpeed) as MonsterBehaviourRotateSpeed;
        // Falls back to the monster's own RotateSpeed when there is no rotate-speed behaviour.
        return behaviourRotateSpeed != null ? behaviourRotateSpeed.DefaultRotateSpeed : RotateSpeed;
    }


    //
    // Stage Change functions
    //

    public virtual int GetNextStageId()
    {
        // The result is cached in stageChangeNextStageId. Any value above -1, including 0, is
        // returned at once, so the lookup below runs only while the field is -1 or lower.
        if (stageChangeNextStageId > -1) return stageChangeNextStageId;

        stageChangeNextStageId = 0;
        // 0 means no next stage. For example, val1 = 5 with stage keys {3, 5} caches 5, but with
        // keys {3, 4} it caches 0.
        if (stageEnemyData != null && stageEnemyData.data.val1 > 0)
        {
            // stages の中に指定されたステージがあるか確認
            int[] stageIDs = Singleton<InGameManager>.I.stages.Keys.ToArray();
            foreach (int stageId in stageIDs)
            {
                if (stageId == stageEnemyData.data.val1)
                {
                    stageChangeNextStageId = stageId;
                    break;
                }
            }
        }

        return stageChangeNextStageId;
    }

    public virtual void StageChange()
    {
        // StageChange and StageChangeEffectable are no-ops without a stage-change behaviour.
        if (behaviourStageChange != null) behaviourStageChange.StageChange();
    }

    protected void StageChangeEffectable(bool enable)
    {
        if (behaviourStageChange != null) behaviourStageChange.StageChangeEffectable(enable);
    }


    //
    // QTE functions
    //
    void ResetQuickTimeEvent()
    {
        // Each QTE method below forwards to behaviourQTE and does nothing when that behaviour is
        // missing.
        if (behaviourQTE != null) behaviourQTE.ResetEvent();
    }

    void StartQuickTimeEvent()
    {
        if (behaviourQTE != null) behaviourQTE.StartEvent();
    }

    void StartQuickTimeEventOrdering(bool isManual)
    {
        if (behaviourQTE != null) behaviourQTE.StartEvent(isManual);
    }

    void StartPlayerQuickTimeEventAction()
    {
        if (behaviourQTE != null) behaviourQTE.PlayerStartAction();
    }

    void SetQuickTimeEventDamageFlag(bool flag)
    {
        if (behaviourQTE != null) behaviourQTE.SetDamageFlag(flag);
    }

    void EndQuickTimeEvent()
    {
        if (behaviourQTE != null) behaviourQTE.EndEvent();
    }

    void SetQuickTimeEvent()
    {
        if (behaviourQTE != null)
        {
            // The QTE id comes from GetActionSkillQuickTimeEventId at the moment this runs.
            int qteId = GetActionSkillQuickTimeEventId();
            behaviourQTE.SetQuickTimeEvent(qteId);
        }
    }

    void StartQuickTimeEventJudge()
    {
        if (behaviourQTE != null) behaviourQTE.StartJudge();
    }

    void SetQuickTimeEventNextIcon()
    {
        if (behaviourQTE != null) behaviourQTE.SetNextIconManually();
    }

    void ShuffleQuickTimeEventCommands()
    {
        if (behaviourQTE != null) behaviourQTE.ShuffleCommands();
    }

    protected virtual void PlayCamera()
    {
        // By default the camera plays for the monster itself. PlayTargetCamera goes through the
        // QTE behaviour instead.
        PlayCameraSelf();
    }

    void PlayTargetCamera()
    {
        if (behaviourQTE != null) behaviourQTE.PlayTargetCamera();
    }

    public virtual void OnCompleteSuccessQTE()
    {
        // These QTE results are sent to OnMessageTrriger as plain strings, so listeners must match
        // these exact texts.
        OnMessageTrriger("OnCompleteSuccessQTE");
    }

    public virtual void OnCompleteFailedQTE()
    {
        OnMessageTrriger("OnCompleteFailedQTE");
    }


    //
    // Angry functions
    //

    public virtual int AngryEffectId
    {
        // Returns the id stored by AngryWithParam, or the field's initial value if that method has
        // not run.
        get { return angryEffectId; }
    }

    public virtual Transform AngryEffectParent
    {
        // Uses statusTransform when no anger effect parent has been set.
        get { return this.angryEffectParent != null ? angryEffectParent : statusTransform; }
    }

    /// <summary>
    /// False when the monster has no anger behaviour.
    /// </summary>
    protected bool IsAngry { get { return behaviourAngry != null && behaviourAngry.IsAngry; } }

    protected virtual void OnStartAngry()
    {
        if (behaviourAngry != null) behaviourAngry.PlayEffect();
    }

    public virtual void UpdateAngry()
    {
    }

    public virtual void OnCoolDownAngry()
    {
        if (behaviourAngry != null) behaviourAngry.OnCoolDownAngry();
    }


    /// <summary>
    /// Starts the anger timer first and then calls OnStartAngry, which plays the effect. Overrides
    /// of OnStartAngry therefore run with the timer already set.
    /// </summary>
    protected virtual void Angry(float time)
    {
        if (behaviourAngry != null)
        {
            behaviourAngry.Angry(time);
            OnStartAngry();
        }
    }

    /// <summary>
    /// args: [0] float time, [1] int effect id, [2] float particle size, [3] bool force-attack
    /// flag. The effect id, the force-attack mode and the effect parent are stored even when there
    /// is no anger behaviour.
    /// </summary>
    protected void AngryWithParam(object[] args)
    {
        float time = (float)args[0];
        angryEffectId = (int)args[1];
        float size = (float)args[2];
        bool isForceAttackMode = (bool)args[3];
        IsForceAttackMode = isForceAttackMode;
        // Looks for a transform named "Root" and falls back to statusTransform, the same fallback
        // AngryEffectParent uses.
        angryEffectParent = SearchTransform("Root", false);
        if (angryEffectParent == null) angryEffectParent = statusTransform;

        if (behaviourAngry != null)
        {
            behaviourAngry.Angry(time);
            OnStartAngry();

            // AngryEffect is read after Angry and OnStartAngry have run. A size of 0 or less keeps
            // the effect's own particle size.
            EffectController ec = behaviourAngry.AngryEffect;
            if (ec != null && size > 0.0f)
            {
                ec.SetParticleStartSize(size);
            }
        }
    }

    protected virtual void PlayAngryEffect()
    {
        if (behaviourAngry != null)
        {
            behaviourAngry.PlayEffect();
        }
    }

    protected virtual void DestroyAngryEffect()
    {
        if (behaviourAngry != null)
        {
            behaviourAngry.DestroyEffect();
        }
    }

    /// <summary>
    /// Unlike PlayAngryEffect, this replays the effect only while the anger behaviour still reports
    /// angry.
    /// </summary>
    protected virtual void ResumeAngryEffect()
    {
        if (behaviourAngry != null && behaviourAngry.IsAngry)
        {
            behaviourAngry.PlayEffect();
        }
    }

    private void AngryDuringActionSkill()
    {
        // The anger duration is the sum of every ActionObject time across all actions of the
        // current action state. For example, objects of 1.0 and 0.5 in one action and 2.0 in
        // another give 3.5.
        float time = 0.0f;

        // アクションの合計時間を取得する
        CharacterStateAction currentState = StateContext.CurrentState as CharacterStateAction;
        if (currentState != null)
        {
            for (int i = 0; i < currentState.actions.Count; i++)
            {
                CharacterStateAction.Action action = currentState.actions[i];
                for (int j = 0; j < action.aot.ActionObjects.Count; j++)
                {
                    ActionObject act = action.aot.ActionObjects[j];
                    time += act.time;
                }
            }
        }

        // Anger starts only if the state is an action state with a positive total. OnStartAngry is
        // not called here, unlike Angry(float).
        if (time > 0.0f)
        {
            if (behaviourAngry != null) behaviourAngry.Angry(time);
        }
    }



    //
    // Pair monster functions
    //

    protected Monster PairMonster
    {
        // Null when there is no pair behaviour.
        get { return behaviourPairMonster != null ? behaviourPairMonster.PairMonster : null; }
    }

    public virtual void SetPairMonster()
    {
        // Finds the first stage whose enemy list contains this monster's stageEnemyData. If no
        // stage matches, m_PairMonsterData keeps its previous value, while the main flag is still
        // updated.
        if (stageEnemyData == null) return;

        // 自分と同じstage内のペアになっているEnemyのstageDataを取得する
        InGameManager.Stage stageData = null;
        foreach (KeyValuePair<int, InGameManager.Stage> stage in Singleton<InGameManager>.I.stages)
        {
            if (stage.Value.enemies.Contains(stageEnemyData))
            {
                stageData = stage.Value;
                break;
            }
        }

        if (behaviourPairMonster != null)
        {
            behaviourPairMonster.IsMainPairMonster = SetMainMonsterFlag();
        }

        if (stageData != null)
        {
            SetPairMonsterData(stageData);
        }
    }

    protected virtual void SetPairMonsterData(InGameManager.Stage stageData)
    {
        // The partner is an enemy in the same group with the next clusterId, or failing that the
        // previous one. For example, clusterId 2 looks for 3 first, then 1, and the result is null
        // if neither exists. List.Find returns the first match.
        m_PairMonsterData = stageData.enemies.Find(o => o.data.group == stageEnemyData.data.group && o.data.clusterId == stageEnemyData.data.clusterId + 1);
        if (m_PairMonsterData == null)
        {
            m_PairMonsterData = stageData.enemies.Find(o => o.data.group == stageEnemyData.data.group && o.data.clusterId == stageEnemyData.data.clusterId - 1);
        }
    }

    /// <summary>
    /// Unlike SetPairMonsterData, this takes a Monster instance and hands it to the pair behaviour.
    /// </summary>
    protected void SetPairMosnterData(Monster monster)
    {
        if (behaviourPairMonster != null)
        {
            behaviourPairMonster.SetPairMonster(monster);
        }
    }

    protected virtual bool SetMainMonsterFlag()
    {
        // The monster counts as main when val2 is positive. Subclasses may override this rule.
        return stageEnemyData.data.val2 > 0;
    }

    protected bool IsMainPairMonster()
    {
        return behaviourPairMonster != null && behaviourPairMonster.IsMainPairMonster;
    }

    /// <summary>
    /// Only the non-main monster copies its partner's target. It keeps its own target when the
    /// partner has none or either of them is dead.
    /// </summary>
    protected virtual void TargetSync()
    {
        if (!this.PairMonster) return;

        // 片方が死んでいたらスルー
        if (IsDead() || PairMonster.IsDead())
        {
            return;
        }

        // メインモンスター以外は相方をターゲットに設定する
        if (IsMainPairMonster() == false && this.PairMonster.TargetObject != null) TargetObject = this.PairMonster.TargetObject;
    }

    protected virtual void LookToPartner()
    {
        if (PairMonster == null) return;

        // Builds a rotate state toward the partner that stops once it is within a Margin of 20.0
        // of that direction. Setting it replaces the current state.
        Vector3 toPartner = PairMonster.myTransform.position - myTransform.position;
        CharacterStateRotate state = new CharacterStateRotate(this);
        state.TargetRotate = Util.LookRotation(toPartner);
        state.IsStopWhenLookToTarget = true;
        state.Margin = 20.0f;

        StateContext.SetState(state);
    }

    /// <summary>
    /// Without a live partner the monster goes idle instead of moving.
    /// </summary>
    protected virtual void MoveToParners()
    {
        if (IsDead()) return;

        if (PairMonster == null)
        {
            Idle(false);
            return;
        }

        // 片方が死んでいたらスルー
        if (PairMonster.IsDead())
        {
            Idle(false);
            return;
        }

        CharacterStateMoveToTargetPaths state = new CharacterStateMoveToTargetPaths(this);
        // The goal is the midpoint. For example, self at (0,0,0) and partner at (10,0,0) give a
        // half distance of 5 and a goal of (5,0,0). If both stand on the same spot, the normalized
        // direction is zero and the goal is the monster's own position.
        float distHalf = Vector3.Distance(PairMonster.myTransform.position, myTransform.position) * 0.5f;
        Vector3 p = myTransform.position + (PairMonster.myTransform.position - myTransform.position).normalized * distHalf;

        // 半分で壁等にあたるかもしれないのでレイキャスト
        Vector3 d = p - myTransform.position;
        Ray ray = new Ray(myTransform.position, d);
        RaycastHit hit = new RaycastHit();
        // The raycast has no layer mask, so any collider on the way shortens the goal to the hit
        // point. With a wall at x = 3 in the example above, the goal becomes (3,0,0).
        if (Physics.Raycast(ray, out hit, d.magnitude)) p = hit.point;

        state.paths.Add(p);
        state.onComplete = () =>
        {
            Idle(false);
        };
        StateContext.SetState(state);
    }

    /// <summary>
    /// The main monster measures its own distance to its own target, and the other measures its
    /// partner's distance to the partner's target. A monster that is not main and has no partner
    /// keeps dis = 3.0, which fails the strict &lt; 3.0 test, so it returns false.
    /// </summary>
    protected virtual bool IsTargetNear()
    {
        if (IsDead()) return false;

        float dis = 3.0f;
        // ペア的にターゲットが近いかどうか
        if (IsMainPairMonster())
        {
            if (TargetObject == null) return false;
            dis = Vector3.Distance(TargetObject.myTransform.position, myTransform.position);
        }
        else if (PairMonster != null)
        {
            if (PairMonster.TargetObject == null) return false;
            dis = Vector3.Distance(PairMonster.TargetObject.myTransform.position, PairMonster.myTransform.position);
        }

        return dis < 3.0f;
    }


    //
    // Avoid instant death functions
    //

    public void SetAvoidInstantDeathTargetHp(int hp)
    {
        if (behaviourAvoidInstantDeath != null)
        {
            behaviourAvoidInstantDeath.TargetHp = hp;
        }
    }

    public void SetAvoidInstantDeathTargetHpRate(float hpRate)
    {
        if (behaviourAvoidInstantDeath != null)
        {
            // hpRate is a percentage of MaxHp. For example, MaxHp 12000 and hpRate 25 give a
            // target HP of 3000, converted with Util.Ftoi.
            behaviourAvoidInstantDeath.TargetHp = Util.Ftoi(MaxHp * (hpRate / 100.0f));
        }
    }

    public virtual void OnAvoidInstantDeath()
    {
    }


    //
    // Buff Absorb functions
    //

    void BuffAbsorbStart()
    {
        // Both buff-absorb calls are no-ops without an absorb-buff behaviour, and so are the
        // mode-change calls below.
        if (behaviourAbsorbBuff != null) behaviourAbsorbBuff.BuffAbsorbStart();
    }

    void BuffAbsorb()
    {
        if (behaviourAbsorbBuff != null) behaviourAbsorbBuff.BuffAbsorb();
    }


    //
    // Change Mode functions
    //
    protected void ModeChangeImpl (int mode) {
        if (behaviourChangeMode != null) {
            behaviourChangeMode.ModeChange(mode);
        }
    }

    protected void OnModeChangeImpl (int id) {
        if (behaviourChangeMode != null) {
            behaviourChangeMode.OnModeChange(id);
        }
    }


    //
    // DefenceData functions
    //
    public void SetupDefenceDataParam(int id)
    {
        // The id is also used as the key, so this overload sets up the params under the same value
        // and then makes that id the current key.
        int key = id;
        SetupDefenceDataParam(id, key);
        SetDefenceDataParamCurrentKey(id);
    }



    //
    // Catch parameter 
    // ICatchable
    //
    public Transform CatchTransform { get { return catcherTransform; } }

    /// <summary>
    /// A linear search that returns the first CatchParam with this key, or null.
    /// </summary>
    public CatchParam GetCatchParam (int key) {
        return catchParams.Find(p => p.Key == key);
    }

    /// <summary>
    /// Adds a CatchParam component to this GameObject only when none with the key exists. Repeated
    /// calls reuse that component, so keys added through here stay unique in catchParams.
    /// </summary>
    protected CatchParam SetupCatchParam(int key) {
        CatchParam p = GetCatchParam(key);
        if (p == null) {
            p = gameObject.AddComponent<CatchParam>();
            p.Key = key;
            p.Owner = this;
            catchParams.Add(p);
        }
        return p;
    }

    /// <summary>
    /// Radius and transform are overwritten on every call, including when the param already
    /// existed.
    /// </summary>
    protected CatchParam SetupCatchParam(int key, float radius, Transform t) {
        CatchParam p = SetupCatchParam(key);
        p.Radius = radius;
        p.CatchTransform = t;
        return p;
    }

    protected CatchParam SetupCatchParam(int key, float radius, string transformName) {
        // Whatever SearchTransform returns for the name, including null, becomes the param's
        // CatchTransform.
        return SetupCatchParam(key, radius, SearchTransform(transformName, false));
    }

    /// <summary>
    /// args[0..2] are required (int key, float radius, string transform name). args[3..8] are
    /// optional and positional: bool bindOnly, int countMax, bool ignoreHeight, bool
    /// ignoreVisibility, bool changeScaleZero, Vector3 movePosition.
    /// </summary>
    protected void SetupCatchParamOrdering (object[] args) {
        int key = (int)args[0];
        float radius = (float)args[1];
        string transformName = (string)args[2];
        bool bindOnly = args.Length > 3 ? (bool)args[3] : false;
        int countMax = args.Length > 4 ? (int)args[4] : 0;
        bool ignoreHeight = args.Length > 5 ? (bool)args[5] : false;
        bool ignoreVisibility = args.Length > 6 ? (bool)args[6] : false;
        bool changeScaleZero = args.Length > 7 ? (bool)args[7] : false;
        Vector3 movePosition = args.Length > 8 ? (Vector3)args[8] : Vector3.zero;

        CatchParam p = SetupCatchParam(key, radius, transformName);
        if (p != null) {
            p.BindOnly = bindOnly;
            // CountMax changes only for a positive value, so an existing limit survives when the
            // arg is omitted. The other optional fields are always overwritten, and omitting them
            // resets them to the defaults above.
            if (countMax > 0) {
                p.CountMax = countMax;
            }
            p.IgnoreHeight = ignoreHeight;
            p.IgnoreInactiveTransform = ignoreVisibility;
            p.ChangeScaleZero = changeScaleZero;
            p.MovePosition = movePosition;
        }
    }

    /// <summary>
    /// For an unknown key, nothing is enabled and null is returned. The same holds for the Stop,
    /// End and Damage variants.
    /// </summary>
    protected CatchParam StartCatchParam(int key) {
        CatchParam p = GetCatchParam(key);
        if (p != null) {
            p.enabled = true;
        }
        return p;
    }

    CatchParam StartCatchParamEnableForceActionChange(int key) {
        CatchParam p = StartCatchParam(key);
        if (p != null) {
            // The playing skill id is recorded only when the key exists.
            m_catchSkillId = GetPlayingSkillId();
        }

        return p;
    }

    protected CatchParam StopCatchParam(int key) {
        CatchParam p = GetCatchParam(key);
        if (p != null) {
            p.enabled = false;
        }
        return p;
    }

    /// <summary>
    /// Disables the param and runs CatchCharacters once, a single catch attempt instead of leaving
    /// the param enabled.
    /// </summary>
    protected CatchParam CatchParamOnse(int key) {
        CatchParam p = GetCatchParam(key);
        if (p != null) {
            p.enabled = false;
            p.CatchCharacters();
        }
        return p;
    }

    protected CatchParam EndCatchParam(int key) {
        // StopCatchParam has already disabled the param. ReleaseAll then frees whatever that param
        // holds.
        CatchParam p = StopCatchParam(key);
        if (p != null) {
            p.enabled = false;
            p.ReleaseAll();
        }
        return p;
    }

    protected CatchParam DamageCatchParam(int key, int hitId) {
        CatchParam p = GetCatchParam(key);
        if (p != null) {
            p.Damage(hitId);
        }
        return p;
    }

    /// <summary>
    /// args[0] is the int key and args[1] the int hit id.
    /// </summary>
    protected void DamageCatchParamOrdering(object[] args) {
        int key = (int)args[0];
        int hitId = (int)args[1];

        DamageCatchParam(key, hitId);
    }

    protected virtual void SetCatchTransform(Transform transform)
    {
        if (null == transform) return;
        // Everything held is released before the new transform is stored. ReleaseAllCatchCharacter
        // sets catcherTransform to null and disables every param, so storing first would lose the
        // new transform.
        ReleaseAllCatchCharacter();
        catcherTransform = transform;
    }

    public bool IsCatchTarget (int key) {
        bool ret = false;
        CatchParam p = GetCatchParam(key);
        if (p != null) {
            // Asks the CatchParam through its ICatchable interface whether it holds a target. An
            // unknown key yields false.
            ret = ((ICatchable)p).IsCatchTarget();
        }
        return ret;
    }

    /// <summary>
    /// args[0] is the int catch key and args[1] the int skill number. Nothing happens unless that
    /// key currently holds a target.
    /// </summary>
    public void CatchSucceedAction(object[] args)
    {
        int key = (int)args[0];
        int skillNo = (int)args[1];

        if (IsCatchTarget(key) == false) return;                            // 対象いない
        // Any value of 0 or more means a success was already handled. Further calls do nothing
        // until m_catchSuccessSkillId is set negative again elsewhere.
        if (0 <= m_catchSuccessSkillId) return;                             // 二度も捕まえた判定が来ている場合スルー
        if (CoopManager.IsSynchronize == false || IsStandalone == true)
        {
            m_catchSuccessSkillId = GetEnemySkillId(skillNo);
            ForcePlayEnemyAction(skillNo);
        }
        else
        {
            // 同期で、かつボスの場合は、Masterだけで判定して、パケットを送る
            // それ以下の場合、Masterだけで判定した場合に、そもそも実行モンスターが同期していない場合があるので
            // 個別でそれぞれ判定する
            if (Singleton<CoopManager>.I.IsRoomOwner() && stageEnemyData != null && stageEnemyData.data.IsBoss())
            {
                // Only the room owner of a boss records the skill id and broadcasts it. The forced
                // action is played from the callback given to SendInGameEventPacketBroadcast, not
                // immediately. Other synchronized clients, and non-boss monsters in sync, do
                // nothing here.
                m_catchSuccessSkillId = GetEnemySkillId(skillNo);

                Coop_Model_MonsterCatch model = new Coop_Model_MonsterCatch();
                model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
                model.CatchSuccessActionSkillId = m_catchSuccessSkillId;
                System.Func<Coop_Model_ACK, bool> action = (result) => 
                    {

                        ForcePlayEnemyAction(skillNo);
                        return true;
                    };

                Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_MonsterCatch>(model, true, action);
            }
        }
    }

    public void CatchFailureToIdle(int key) {
        // Only the original or a standalone monster decides a failure. An unknown key counts as no
        // target, so it leads to Idle.
        if (IsOriginal == false && IsStandalone == false) return;
        if (IsCatchTarget(key)) return;
        Idle(false);
    }

    public void CatchFailureMultiKeysToIdle(int[] keys) {
        if (IsOriginal == false && IsStandalone == false) return;
        // A target under any one key cancels the idle. An empty array always goes idle.
        for (int i = 0; i < keys.Length; i++) {
            if (IsCatchTarget(keys[i])) return;
        }
        Idle(false);
    }

    public void CatchFailureMultiKeysToIdleOrdering(string stringKeys)
    {
        // Parses text such as "1,2,3" into [1, 2, 3]. int.Parse accepts surrounding spaces but
        // throws FormatException on an empty entry, so an empty string or "1,,2" fails.
        string[] keys = stringKeys.Split(new char[] { ',' });
        List<int> intKeys = new List<int>();
        for (int i = 0; i < keys.Length; i++)
        {
            intKeys.Add(int.Parse(keys[i]));
        }
        CatchFailureMultiKeysToIdle(intKeys.ToArray());
    }

    /// <summary>
    /// Same rule as CatchFailureToIdle, but it ends the current action instead of going idle.
    /// </summary>
    public void CatchFailureEndAction(int key)
    {
        if (IsOriginal == false && IsStandalone == false) return;
        if (IsCatchTarget(key)) return;

        EndAction();
    }

    public void CatchFailureMultiKeysEndAction(int[] keys)
    {
        if (IsOriginal == false && IsStandalone == false) return;
        for (int i = 0; i < keys.Length; i++)
        {
            if (IsCatchTarget(keys[i])) return;
        }

        EndAction();
    }

    public void CatchFailureMultiKeysEndActionOrdering(string stringKeys)
    {
        // Uses the same comma-separated format and the same parsing rules as
        // CatchFailureMultiKeysToIdleOrdering.
        string[] keys = stringKeys.Split(new char[] { ',' });
        List<int> intKeys = new List<int>();
        for (int i = 0; i < keys.Length; i++)
        {
            intKeys.Add(int.Parse(keys[i]));
        }
        CatchFailureMultiKeysEndAction(intKeys.ToArray());
    }





    public virtual bool IsValidCatchCharacter (Character target) {
        // The base checks run first. Any stage geometry on the straight line between the two
        // pivots then blocks the catch.
        if (isValidCatchCharacterBase(target) == false) return false;

        // キャラとの間にステージがあるなら取り込まない
        int layerMask = 0;
        // & 0x1F keeps each shift within 0 to 31, the range of Unity's 32 layers.
        layerMask |= 1 << (LayerMask.NameToLayer("Stage") & 0x1F);
        layerMask |= 1 << (LayerMask.NameToLayer("StageAction") & 0x1F);
        layerMask |= 1 << (LayerMask.NameToLayer("StageObject") & 0x1F);
        layerMask |= 1 << (LayerMask.NameToLayer("BreakableStageObject") & 0x1F);
        layerMask |= 1 << (LayerMask.NameToLayer("StageCharaHit") & 0x1F);
        layerMask |= 1 << (LayerMask.NameToLayer("HitStageOnly") & 0x1F);
        Vector3 d = target.myTransform.position - myTransform.position;
        Ray ray = new Ray(myTransform.position, d);
        RaycastHit hit = new RaycastHit();
        // The ray length is exactly the distance between the two positions, so colliders behind
        // the target do not count.
        if (Physics.Raycast(ray, out hit, d.magnitude, layerMask)) return false;

        return true;
    }

    /// <summary>
    /// The checks run in order, and the first failing one rejects. The guard branch has side
    /// effects: it plays the shield sound and creates a guard effect on every rejected call.
    /// </summary>
    protected virtual bool isValidCatchCharacterBase (Character target) {
        if (null == target) return false;
        if (target.IsChatchable == false) return false;

        IState state = target.StateContext.CurrentState;
        if (target.IsPredation()) return false;
        if (state is CharacterStateWarp) return false;
        if (state is CharacterStateStandbyWarp) return false;
        if (state is CharacterStateInCapsule) return false;

        // 足場に乗っていたらスルー
        if (target.CurrentMoveFloor != null) return false;

        // ゴホスト状態の場合は取り込まない
        if (target.IsGhost) return false;

        // あたり判定無しの場合は取り込まない
        if (target.IsBlockDangerousAttack()) return false;

        // 既に死んでいる場合は取り込まない
        if (target.IsDead()) return false;  

        // プレイヤーの場合
        Player player = target as Player;
        if (player != null)
        {
            // 登場状態(コマ送り)の場合は捕まえられない
            if (player.IsReturning || player.IsAppearing) return false;

            // The guard sources are tested in priority order: guard catch, an active shield, a
            // shield guard whose owner is not a shield, and a parry being judged. Any one of them
            // counts as guarding.
            bool isGuard = false;
            // ガード取り込み無効
            if (player.IsEnableGuardCatch)
            {
                isGuard = true;
            }
            // シールド検査1：シールディングが有効かつ有効フレーム中
            else if (player.IsShieldEnable && player.IsShieldActive())
            {
                isGuard = true;
            }
            // シールド検査2：ガード系以外がオーナーのシールドで、かつなにかのガード検査中の場合
            else if (!player.shieldGuardData.IsOwnerShield() && player.shieldGuardData.IsShieldGuardActive())
            {
                isGuard = true;
            }
            // パリィ検査：パリィ実行かどうかを判定
            else
            {
                SpecialActionParry parry = player.GetSpecialAction<SpecialActionParry>((int)Refer.SpecialActionType.Parry);
                if (parry != null && parry.IsJudging)
                {
                    isGuard = true;
                }
            }

            // なんらかのガードをしている状態ならば取り込み失敗
            if (isGuard)
            {
                Singleton<SoundManager>.I.Play(SoundManager.SE.shield, false);
                player.CreateChatchGuardEffect();
                return false;
            }

            // 取り込み無効判定
            if (player.IsEnableIgnoreCatch)
            {
                return false;
            }
        }

        return true;
    }



    protected virtual bool CatchCharacter(Character target)
    {
        // A valid target is switched into a predation state pointing at this monster. Parenting
        // happens later in OnCatchTargetImpl, not here.
        if (IsValidCatchCharacter(target) == false) return false;

        CharacterStatePredation state = new CharacterStatePredation(target);
        state.PreyingObject = this;
        target.StateContext.SetState(state);
        return true;
    }

    protected virtual void ReleaseCatchCharacter(Character target, bool isLast)
    {
        if (null == target) return;
        // Only the original or a standalone target is handled.
        if (target.IsOriginal == false && target.IsStandalone == false) return;

        // A target no longer in predation just gets its transform and controller restored through
        // OnReleaseCatchCharacter, with no blast.
        if (target.IsPredation() == false)
        {
            // 取り込んだのに、取り込み状態でなければ捕食とかしていない
            OnReleaseCatchCharacter(target);
            return;
        }
        // On the last release the target is not forced into Idle before the blast.
        if (isLast == false) target.Idle(false);

        // The blast is horizontal with length 4. For example, an offset of (3,5,4) flattens to
        // (3,0,4), normalizes to (0.6,0,0.8) and becomes (2.4,0,3.2). A target directly above gets
        // a zero vector.
        Vector3 d = target.myTransform.position - myTransform.position;
        d.y = 0;
        d.Normalize();
        target.DamageBlast(d * 4.0f);
    }

    protected virtual void ReleaseAllCatchCharacter(bool isLast = false)
    {
        // Releases the characters found under catcherTransform, then clears it and resets every
        // CatchParam. This also runs when catcherTransform is already null.
        Character[] catchers = GetCatchCharacters();
        if (catchers != null)
        {
            for (int i = 0; i < catchers.Length; i++)
            {
                var target = catchers[i];
                ReleaseCatchCharacter(target, isLast);
            }
        }
        catcherTransform = null;

        for (int i = 0; i < catchParams.Count; i++)
        {
            CatchParam p = catchParams[i];
            p.ReleaseAll();
            p.enabled = false;
        }
    }

    protected virtual Character[] GetCatchCharacters()
    {
        if (null == catcherTransform) return null;
        // GetComponentsInChildren without includeInactive returns only components on active
        // objects and includes catcherTransform's own object. Null means no catcher transform is
        // set.
        return catcherTransform.GetComponentsInChildren<Character>();
    }

    protected virtual void OnCatchCharacter(Character target)
    {
        // Snaps the target to its new parent's origin. Its CharacterController is turned off so
        // the controller does not act on it while it is held.
        target.PlayMotionIdleStun();
        target.myTransform.localRotation = Quaternion.identity;
        target.myTransform.localPosition = Vector3.zero;
        if (null != target.characterController)
        {
            target.characterController.enabled = false;
        }
    }

    protected virtual void OnReleaseCatchCharacter(Character target)
    {
        // The position is corrected from where the target is now toward this monster's position.
        // The target is reparented to FriendRootTransform only when the CharacterManager is valid
        // and FriendRoot exists. Otherwise its parent stays unchanged.
        target.myTransform.position = CharacterUtility.CorrectPosition(target.myTransform.position, GetCatcherPosition(), target);
        if (Singleton<CharacterManager>.IsValid() && null != Singleton<CharacterManager>.I.FriendRoot)
        {
            target.myTransform.parent = Singleton<CharacterManager>.I.FriendRootTransform;
        }
        // The scale is restored to the target's initial scale, and the rotation is reset to
        // identity.
        target.myTransform.localScale = target.InitialTransformScale;
        target.myTransform.localRotation = Quaternion.identity;

        if (target.characterController != null)
        {
            target.characterController.enabled = true;
        }
    }

    
    /// <summary>
    /// This public ICatchable entry forwards to an overridable implementation.
    /// </summary>
    public void OnCatchTarget (Character target) {
        OnCatchTargetImpl(target);
    }
    protected virtual void OnCatchTargetImpl(Character target)
    {
        // With no catcher transform the target is not attached and just goes idle.
        if (null == catcherTransform)
        {
            target.Idle(false);
            return;
        }

        target.myTransform.parent = catcherTransform;
        OnCatchCharacter(target);
    }

    public void OnReleaseTarget (Character target) {
        OnReleaseCatchCharacter(target);
    }

    public Vector3 GetCatcherPosition()
    {
        // Returns the zero vector when myTransform is null.
        if (myTransform == null) return Vector3.zero;
        return myTransform.position;
    }

    public virtual bool IsCatchTarget()
    {
        // True when at least one Character is found under catcherTransform, regardless of key.
        Character[] catchers = GetCatchCharacters();
        if (catchers == null) return false;
        return 0 < catchers.Length;
    }

    public virtual void OnStartCatchTarget(Character target)
    {
        OnMessageTrriger("OnStartCatchTarget");
    }

    protected void CatchingTargetPlayMotionStun(int key)
    {
        // The key must exist, because p is used without a null check. Null entries in Characters
        // are skipped, here and in CatchingTargetPlayMotionDamage.
        CatchParam p = GetCatchParam(key);
        for (int i = 0; i < Util.Size(p.Characters); i++)
        {
            var target = p.Characters[i];
            if (target == null) continue;
            target.PlayMotionIdleStun();
        }
    }

    protected void CatchingTargetPlayMotionDamage(int key)
    {
        CatchParam p = GetCatchParam(key);
        for (int i = 0; i < Util.Size(p.Characters); i++)
        {
            var target = p.Characters[i];
            if (target == null) continue;
            target.PlayMotionDamage();
        }
    }
}
