/// <summary>
/// 崩れて（逃げた先で）倒れたままになり、Resurrection で HP を回復して起き上がるステート.
/// </summary>
public class CharacterStateBreakAndResurrection : CharacterStateMoveToTargetPaths
{
    /// <summary>
    /// Set on the first arrival and never cleared in this class, so once broken the path following
    /// stops for good.
    /// </summary>
    private bool isBroken;
    private bool isResurrecting;
    private int healVal;

    public CharacterStateBreakAndResurrection(Character p) : base(p)
    {
    }

    /// <summary>起き上がる時に回復する HP</summary>
    public void SetHealVal(int val)
    {
        this.healVal = val;
    }

    /// <summary>
    /// Replaces the base arrival handling: the first arrival plays the down motion instead of
    /// finishing, and later arrivals do nothing.
    /// </summary>
    protected override void OnArrive()
    {
        if (!this.isBroken) {
            this.isBroken = true;
            owner.PlayMotionDownStart();
        }
    }

    /// <summary>起き上がる</summary>
    public void Resurrection()
    {
        if (this.isResurrecting) {
            return;
        }
        this.isResurrecting = true;
        // A healVal of 0 or less heals nothing, but the stand-up motion still plays.
        if (this.healVal > 0) {
            owner.AddHp(this.healVal);
        }
        owner.PlayMotionStandUp();
    }

    public override IState Update()
    {
        if (this.isResurrecting) {
            // Once the stand-up motion has ended, the base arrival handling runs, which this state
            // skipped on the first arrival.
            if (!Motion.IsPlaying(owner.animation, owner.currentAnimationName)) {
                base.OnArrive();
            }
            return this;
        }
        if (this.isBroken) {
            return this;
        }
        return base.Update();
    }

    public override bool IsThinkingValid()
    {
        return false;
    }
}
