/*
 * Keeps a character stunned until elapsedTime counts down to zero, then sends it idle. Start stops
 * movement and plays the stun idle motion.
 */
using UnityEngine;

public class JaggerStateIdleTired : CharacterState
{

    /// <summary>
    /// Set from outside before entering; if left at zero, the state ends on the first Update.
    /// </summary>
    [HideInInspector]
    public float elapsedTime;

    public JaggerStateIdleTired(Character p) : base(p)
    {
    }

    public override int GetID()
    {
        return 46;
    }

    public override void OnEnter(IState prev_state)
    {
        // 外部でものを使ってて、中で参照されてもnullなので
        owner.currentAttack = null;
        owner.ActingAction = Character.ActingActionMode.Normal;
    }

    public override void Start()
    {

        owner.ActingAction = Character.ActingActionMode.Normal;

        owner.MoveState = Character.MoveStateType.Stop;
        owner.MoveSpeed = 0.0f;

        owner.PlayMotionIdleStun();
    }

    public override IState Update()
    {
        // Counts down with DeltaTime3D, so time scaling on that clock stretches the stun.
        elapsedTime -= TimeManager.I.DeltaTime3D;
        if (elapsedTime <= 0f)
        {
            owner.Idle(false);
        }

        return this;
    }

    public override void OnExit(IState next_state)
    {
    }
}
