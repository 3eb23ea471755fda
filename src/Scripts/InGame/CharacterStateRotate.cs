/// <summary>
/// Turns a character to face a set direction and then hands it back to idle. Start stops the
/// character and copies TargetRotate onto the owner, and Update compares the owner's current
/// rotation with that target. Update also checks the angle to the owner's TargetObject when
/// IsStopWhenLookToTarget is set. The state always returns itself, so it ends only through
/// owner.Idle(false).
/// </summary>
public class CharacterStateRotate : CharacterState
{
    bool isStopWhenLookToTarget;
    UnityEngine.Quaternion targetRotate = UnityEngine.Quaternion.identity;
    /// <summary>
    /// Angle tolerance in degrees, since it is compared with Quaternion.Angle and Vector3.Angle;
    /// with the default 10, a character 8° off its target counts as turned.
    /// </summary>
    float margin = 10;

    public CharacterStateRotate(Character p) : base(p)
    {
    }

    public override int GetID()
    {
        return 15;
    }

    /// <summary>ターゲット向き</summary>
    public UnityEngine.Quaternion TargetRotate
    {
        get { return targetRotate; }
        set { targetRotate = value; }
    }

    /// <summary>回転し終わる条件
    /// ターゲットをむいたら終わる
    /// </summary>
    public bool IsStopWhenLookToTarget
    {
        get { return isStopWhenLookToTarget; }
        set { isStopWhenLookToTarget = value; }
    }

    /// <summary>回転し終わる条件
    /// 余裕
    /// </summary>
    public float Margin
    {
        get { return margin; }
        set { margin = value; }
    }

    /// <summary>初期化</summary>
    public override void Start()
    {
        owner.ActingAction = Character.ActingActionMode.None;
        owner.MoveState = Character.MoveStateType.Stop;
        owner.MoveSpeed = 0;

        // Update reads the owner's TargetRotate, not this state's field, so a target set later on
        // this state has no effect until Start runs again.
        owner.TargetRotate = TargetRotate;
    }

    public override IState Update()
    {
        // This check always runs, so turning to within margin of the rotation target ends the
        // state even when IsStopWhenLookToTarget is false.
        if (UnityEngine.Mathf.Abs(UnityEngine.Quaternion.Angle(owner.myTransform.rotation, owner.TargetRotate)) < margin)
        {
            owner.Idle(false);
        }

        if (isStopWhenLookToTarget && owner.TargetObject != null)
        {
            UnityEngine.Vector3 dist = owner.TargetObject.myTransform.position - owner.myTransform.position;
            // Measures the angle from the owner's forward vector to the vector toward the target,
            // which also includes the height difference.
            if (UnityEngine.Mathf.Abs(UnityEngine.Vector3.Angle(owner.myTransform.forward, dist)) < margin)
            {
                owner.Idle(false);
            }
        }
        return this;
    }

    public override void OnExit(IState next_state)
    {
    }
}
