/*
 * An abstract skeleton-type small monster. Escape walks it away from its target, or from where it
 * last took damage, for at most 8 units, and stops short at the first obstacle. Break switches it
 * into a state where it collapses to bones, and Resurrection leaves that state. While broken, it
 * cannot be knocked back, its damage motion is not replaced, its weak point is raised and every
 * hit lands. StartStep and EndStep drive a backward step through stepState, which subclasses
 * provide.
 */
using UnityEngine;
using AISystem;

public abstract class LowMonsterSkeleton : LowMonster
{
    #region Properties

    private float BackStepSpeed { get { return m_BackStepSpeed; } }
    private float EscapeDistance { get { return m_EscapeDistance; } }
    /// <summary>
    /// Subclasses assign this; StartStep and EndStep do nothing while it is null.
    /// </summary>
    protected CharacterStateAction stepState;
    protected float m_BackStepSpeed = 6.0f;
    protected float m_EscapeDistance = 8.0f;
    /// <summary>
    /// Set in EvaluateDamageData; Escape uses it when there is no target.
    /// </summary>
    private Vector3 LastDamagePosition;
    #endregion Properties

    #region Init Functions

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }

    #endregion

    #region Escape Functions

    /// <summary>
    /// 後ろに下がる君
    /// </summary>
    protected virtual CharacterStateMoveToTargetPaths Escape()
    {
        // An escape already in progress is reused instead of being restarted.
        if (StateContext.CurrentState is CharacterStateMoveToTargetPaths)
            return StateContext.CurrentState as CharacterStateMoveToTargetPaths;

        CharacterStateMoveToTargetPaths breakState = new CharacterStateMoveToTargetPaths(this);

        Vector3 goalPosition = Vector3.zero;
        if (null == TargetObject)
        {
            // The goal lies opposite the damage source, at most 8 units away. For example, a
            // monster at the origin hit from (3,0,4) is 5 units away, so the goal is (-3,0,-4).
            float distance = Vector3.Distance(LastDamagePosition, myTransform.position);
            if (EscapeDistance < distance)
                distance = EscapeDistance;
            goalPosition = myTransform.position - (LastDamagePosition - myTransform.position).normalized * distance;
        }
        else
        {
            // The same rule applies, measured away from the current target.
            float distance = Vector3.Distance(TargetObject.myTransform.position, myTransform.position);
            if (EscapeDistance < distance)
                distance = EscapeDistance;
            goalPosition = myTransform.position - (TargetObject.myTransform.position - myTransform.position).normalized * distance;
        }

        Vector3 direction = goalPosition - myTransform.position;
        Ray ray = new Ray(myTransform.position, direction);
        RaycastHit hit = new RaycastHit();
        // If the ray hits something before the goal, the goal moves to the hit point.
        if (Physics.Raycast(ray, out hit, direction.magnitude))
            goalPosition = hit.point;

        breakState.paths.Add(goalPosition);

        // The monster goes idle when the path is finished.
        breakState.onComplete = () =>
        {
            Idle(false);
        };

        StateContext.SetState(breakState);

        return breakState;
    }

    /// <summary>
    /// 骨になるやつ
    /// 骨で滑るために空中に対応
    /// </summary>
    /// <returns></returns>
    protected virtual CharacterStateBreakAndResurrection Break()
    {
        // The bone sound plays and a new state starts only when the monster is not already broken.
        if (StateContext.CurrentState is CharacterStateBreakAndResurrection)
            return StateContext.CurrentState as CharacterStateBreakAndResurrection;

        Singleton<SoundManager>.I.Play(SoundManager.SE.bone, false);

        CharacterStateBreakAndResurrection breakState = new CharacterStateBreakAndResurrection(this);

        StateContext.SetState(breakState);

        return breakState;
    }

    protected void Resurrection()
    {
        // Does nothing unless the monster is in the break state.
        if (StateContext.CurrentState is CharacterStateBreakAndResurrection)
            ((CharacterStateBreakAndResurrection)StateContext.CurrentState).Resurrection();
    }

    protected virtual void StartStep()
    {
        if (stepState == null)
            return;
        // Turning 180 degrees about Y makes the step move backward at 6 units per second by
        // default.
        stepState.moveRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
        stepState.moveSpeed = BackStepSpeed;
    }

    protected virtual void EndStep()
    {
        if (stepState == null)
            return;

        stepState.moveSpeed = 0.0f;
    }

    protected override int EvaluateDamageData(DamageData damage)
    {
        // The attacker's position is stored before base evaluation, so Escape uses the latest hit.
        this.LastDamagePosition = damage.AttackerPosition;
        return base.EvaluateDamageData(damage);
    }
    #endregion

    public override void PlayMotionDamage()
    {
        base.PlayMotionDamage();

        //ブレイク中は自前で差し替えるのでStop対策
        if (StateContext.CurrentState is CharacterStateBreakAndResurrection)
            return;

        // Outside the break state, the damage motion is played again with a crossfade.
        currentAnimationName = GetMotionName((int)DefaultMotionId.Damage);
        animation.CrossFade(currentAnimationName);
    }

    /// <summary>
    /// ダメージルーチンで使われる
    /// LowMonsterによっては動的に変動する
    /// ex.スケルトン型。Breakステート中はのけぞり不可
    /// </summary>
    /// <returns></returns>
    protected override bool CanKnockBack()
    {
        if (StateContext.CurrentState is CharacterStateBreakAndResurrection)
            return false;

        return base.CanKnockBack();
    }

    /// <summary>
    /// 移動速度
    /// </summary>
    public override float GetRunSpeed()
    {
        // Base run speed is 4, so a coefficient of 1.5 gives 6.
        return 4.0f * MoveSpeedCoefficient;
    }

    /// <summary>
    /// 弱点座標セット
    /// </summary>
    /// <returns></returns>
    public override Vector3 GetWeakPointPosition(StageObject attacker)
    {
        if (StateContext.CurrentState is CharacterStateBreakAndResurrection)
            return base.GetWeakPointPosition(attacker) + Vector3.up * 0.5f;
        return base.GetWeakPointPosition(attacker);
    }

    //骨はできるだけ当たり判定を短く
    protected override bool IsDamageHit(AttackCollision ac)
    {
        // While broken, every hit counts, without the base check.
        if (StateContext.CurrentState is CharacterStateBreakAndResurrection)
            return true;
        return base.IsDamageHit(ac);        
    }

    public override Transform GetWeakPointTransform(StageObject attacker)
    {
        // The weak point transform is always the monster's own transform.
        return myTransform;
    }
}
