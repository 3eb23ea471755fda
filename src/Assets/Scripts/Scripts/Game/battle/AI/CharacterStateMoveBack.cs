/// <summary>
/// Backs a character away from its target for a limited time. Each frame it turns toward the target
/// and moves along its own backward direction at a fraction of walk speed. It idles when the timer
/// runs out or the target is lost, and IsMoveEnd stays false until then.
/// </summary>
public class CharacterStateMoveBack : CharacterState
{
    public float timer = 2f;
    public float speed = 0.5f;

    public CharacterStateMoveBack(Character p)
        : base(p)
    {
    }

    public override int GetID()
    {
        return (int)ID.MoveBack;
    }

    public override void Start()
    {
        owner.PlayMotionWalk();
        owner.IsMoveEnd = false;
    }

    public override IState Update()
    {
        if (null == this.owner.TargetObject)
        {
            owner.IsMoveEnd = true;
            owner.Idle();
            return this;
        }

        var diff = this.owner.TargetObject.myTransform.position - this.owner.myTransform.position;
        this.owner.TargetRotate = Util.LookRotation(diff);
        // With the default speed 0.5 and a walk speed of 4, MoveSpeed is 2.
        this.owner.MoveDirection = owner.myTransform.rotation * UnityEngine.Vector3.back;
        owner.MoveSpeed = owner.GetWalkSpeed() * speed;
        timer -= Singleton<TimeManager>.I.DeltaTime3D;
        if (0 >= timer)
        {
            owner.IsMoveEnd = true;
            owner.Idle();
        }

        return this;
    }

    public override void OnExit(IState next_state)
    {
        owner.IsMoveEnd = true;
    }
}
