/// <summary>
/// 待機ステート（スキル待ちの待機にもなる）
/// </summary>
public class CharacterStateIdle : CharacterState
{
    /// <summary>
    /// Set through Setup and read in Start to choose the skill-waiting motion over the normal idle
    /// motion; nothing here resets it between entries.
    /// </summary>
    private bool isSkillWaiting;

    public CharacterStateIdle(Character p) : base(p)
    {
    }

    /// <summary>直前に使ったスキル（行動からの移行時）</summary>
    public int PrevSkillId { get; set; } = -1;

    /// <summary>直前の行動の経過時間（行動からの移行時）</summary>
    public float PrevActionTime { get; set; }

    /// <summary>宿屋での待機</summary>
    public bool IsInnIdle { get; set; }

    public bool IsSkillWaiting { get { return isSkillWaiting; } }

    /// <summary>
    /// Takes effect only at the next Start, because the motion is chosen there.
    /// </summary>
    public void Setup(bool isSkillWaitingMode)
    {
        this.isSkillWaiting = isSkillWaitingMode;
    }

    public override int GetID()
    {
        // Returns ID.Idle (0) even in skill-waiting mode, not ID.SkillWaiting (16).
        return (int)ID.Idle;
    }

    public override void Start()
    {
        owner.MoveState = Character.MoveStateType.Stop;
        owner.MoveSpeed = 0f;
        if (this.isSkillWaiting) {
            owner.PlayMotionSkillWaiting();
        } else {
            owner.PlayMotionIdle();
        }
    }

    /// <summary>
    /// Stays in this state; leaving idle is decided outside it.
    /// </summary>
    public override IState Update()
    {
        return this;
    }
}
