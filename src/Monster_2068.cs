/*
 * Runs a partial monster that carries a barrier, with its parent found at cluster id offset 1, and
 * shares its barrier state and element with the enemy AI through runtime parameters.
 * SetupBehaviour creates the partial behaviour. Start and Update then call FetchAIParam until the
 * AI controller exists, which pushes the parent object, a false barrier flag and the current
 * element to the AI. SelectBarrierElement and SetBarrierElementType keep the element apart from
 * other barrier-holding Monster_2068 enemies. Hit mode and targeting are switched off at Start and
 * after every action, are switched on while TimeStop is active, and cannot be switched off during
 * TimeStop.
 */
using System.Collections.Generic;

public class Monster_2068 : BossMonster
{
    /// <summary>
    /// Kept locally so the element survives until the AI parameters exist; FetchAIParam copies it
    /// into the AI's BarrierElement parameter.
    /// </summary>
    private Refer.ElementType barrierElementType;

    private AIRuntimeController aiRuntimeController;
    private AISystem.GameObjectParameter aiParamParent;
    /// <summary>
    /// Stays null until FetchAIParam finds the runtime controller; until then HasBarrier reads
    /// false and ignores writes.
    /// </summary>
    private AISystem.BoolParameter aiParamHasBarrier;
    private AISystem.IntParameter aiParamElement;

    protected MonsterBehaviourPartial behaviourPartial;

    public bool HasBarrier
    {
        get
        {
            return aiParamHasBarrier != null && aiParamHasBarrier.Value;
        }
        set
        {
            if (aiParamHasBarrier != null)
            {
                aiParamHasBarrier.Value = value;
            }
        }
    }

    public Refer.ElementType BarrierElementType
    {
        get
        {
            return barrierElementType;
        }
        set
        {
            barrierElementType = value;
        }
    }

    private string[] execActionObjectName = new[] { "SetTargetable", "SetHitMode" };
    public override string[] ForceExecActionObjectName()
    {
        return execActionObjectName;
    }

    public override void PlayMotionWalk()
    {
        PlayMotionIdle();
    }

    public override void PlayMotionRun()
    {
        PlayMotionIdle();
    }

    /// <summary>
    /// Motion index 10 is the idle; walk, run and stealthy walk all fall back to it, so this
    /// monster plays no movement motion.
    /// </summary>
    public override void PlayMotionIdle()
    {
        currentAnimationName = GetMotionName(10);
        Motion.CrossFade(animation, currentAnimationName, -1f);
    }

    public override void PlayWalkStealthily(bool isRight)
    {
        PlayMotionIdle();
    }

    /// <summary>
    /// Starts unhittable and untargetable; if the AI controller is not ready yet, FetchAIParam
    /// returns early and Update retries.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        SetHitMode(false);
        SetTargetable(false);

        FetchAIParam();
    }

    public override void SetupBehaviour()
    {
        base.SetupBehaviour();

        behaviourPartial = CreateBehaviour(MonsterBehaviour.BehaviourType.Partial) as MonsterBehaviourPartial;
        // The parent is the enemy found at cluster id offset 1 from this monster's stage data.
        behaviourPartial.SetParentMonster(MonsterUtility.GetMonsterFromOffsetClusterId(stageEnemyData, 1));
    }

    protected override void Update()
    {
        base.Update();

        // Retries every frame until the runtime controller is found; after that the parameters are
        // not fetched again.
        if (aiRuntimeController == null)
        {
            FetchAIParam();
        }
    }

    /// <summary>
    /// Each named parameter that is missing stays null and is skipped. This dereferences
    /// behaviourPartial, which only SetupBehaviour assigns. Each successful fetch resets the
    /// barrier flag to false.
    /// </summary>
    private void FetchAIParam()
    {
        EnemyAIController ai = controller as EnemyAIController;
        if (ai == null) return;

        aiRuntimeController = ai.aiRuntimeController;
        if (aiRuntimeController == null) return;

        aiParamParent = (AISystem.GameObjectParameter)aiRuntimeController.controller.GetParameter("Parent");
        if (aiParamParent != null)
        {
            // Unity's object truth test treats a destroyed parent as absent, so the AI receives
            // null instead of a dead reference.
            aiParamParent.Value = behaviourPartial.ParentMonster ? behaviourPartial.ParentMonster.gameObject : null;
        }
        aiParamHasBarrier = (AISystem.BoolParameter)aiRuntimeController.controller.GetParameter("hasBarrier");
        if (aiParamHasBarrier != null)
        {
            aiParamHasBarrier.Value = false;
        }
        aiParamElement = (AISystem.IntParameter)aiRuntimeController.controller.GetParameter("BarrierElement");
        if (aiParamElement != null)
        {
            aiParamElement.Value = (int)barrierElementType;
        }
    }

    public override void OnActionEnd(ActionSkillTable.Data skill)
    {
        base.OnActionEnd(skill);

        SetHitMode(false);
        SetTargetable(false);
    }

    // 障壁属性を指定する
    public void SetBarrierElementType(int elementType)
    {
        // Stores the element and mirrors it to the AI right away; before FetchAIParam has run,
        // only the field changes, and FetchAIParam copies it later.
        barrierElementType = (Refer.ElementType)elementType;
        if (aiParamElement != null)
        {
            aiParamElement.Value = elementType;
        }
    }

    // 障壁属性を自動で選択する
    public void SelectBarrierElement()
    {
        // Bit n of use is set when another barrier-holding Monster_2068, subclasses included, uses
        // element n.
        int use = 0;
        List<Character> cs = CharacterManager.I.GetEnemies();
        for (int i = 0; i < cs.Count; i++)
        {
            Character c = cs[i];
            if (c == null || c == this) continue;

            if (IsSameWrongHand(c))
            {
                Monster_2068 w = c as Monster_2068;
                if (w.HasBarrier)
                {
                    use |= 1 << (int)w.BarrierElementType;
                }
            }
        }

        // Reselects only on a collision. Example: others use 1 and 2, so use is 0b110 (6); with
        // its own element 1 the test is non-zero, 1 and 2 are taken, and 3 is chosen. If 1 to 3
        // are all taken, the element stays unchanged.
        if ((use & (1 << (int)barrierElementType)) != 0)
        {
            for (int i = 1; i <= 3; i++)
            {
                if ((use & (1 << i)) == 0)
                {
                    SetBarrierElementType(i);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Decides which enemies count when avoiding duplicate elements; SelectBarrierElement then
    /// casts each match to Monster_2068.
    /// </summary>
    protected virtual bool IsSameWrongHand(Character enemy)
    {
        return enemy is Monster_2068;
    }

    // 障壁属性をランダムで選択する
    public void SelectRandomBarrierElement()
    {
        System.Random rand = new System.Random();
        // The upper bound of Random.Next is exclusive, so this picks 1 or 2.
        SetBarrierElementType(rand.Next(1, 3)); // 障壁属性は衝撃の2属性のみ
    }

    // ヘイトをリセットする
    protected void ResetHate()
    {
        List<Character> cs = CharacterManager.I.GetEnemies();
        for (int i = 0; i < cs.Count; i++)
        {
            Character c = cs[i];
            if (c == null || c == this) continue;

            // For each other enemy that is a Monster_2069, the HateMap entry keyed by that enemy's
            // target object is removed and every other entry gets AddHate(key, 0f, 1f).
            if (c is Monster_2069)
            {
                for (int j = 0; j < HateMap.Count; j++)
                {
                    var wrapper = HateMap[j];
                    if (wrapper.Key == c.TargetObject)
                    {
                        HateMap.Remove(wrapper);
                    }
                    else
                    {
                        AddHate(wrapper.Key, 0f, 1f);
                    }
                }
            }
        }
    }

    protected override void EvaluateStatusData(StatusData status)
    {
        base.EvaluateStatusData(status);

        // TimeStop opens the monster to hits; the overrides below keep it open until
        // OnChangeStatusState sees TimeStop end.
        if (IsStatusActive(Refer.Status.TimeStop))
        {
            SetHitMode(true);
            SetTargetable(true);
        }
    }

    public override void OnChangeStatusState(Refer.Status s)
    {
        switch (s)
        {
            case Refer.Status.TimeStop:
                // Hit mode and targeting close again only once TimeStop is no longer active.
                if (!IsStatusActive(s))
                {
                    SetHitMode(false);
                    SetTargetable(false);
                }
                break;
        }
    }

    public override void SetHitMode(bool bHit)
    {
        // Turning off is blocked during TimeStop, so Start, OnActionEnd and action objects cannot
        // close the window early; turning on always passes.
        if (!bHit && IsStatusActive(Refer.Status.TimeStop)) return;
        base.SetHitMode(bHit);
    }

    public override void SetTargetable(bool enable)
    {
        if (!enable && IsStatusActive(Refer.Status.TimeStop)) return;
        base.SetTargetable(enable);
    }
}
