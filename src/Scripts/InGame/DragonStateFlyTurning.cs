/*
 * Keeps a dragon idle during its flying turn: Start plays the idle motion, and Update never ends
 * the state.
 */
using UnityEngine;

public class DragonStateFlyTurning : CharacterState
{
    public DragonStateFlyTurning(Character p) : base(p) { }

    public override int GetID()
    {
        return 45;
    }

    public override void Start()
    {
        base.Start();
        owner.PlayMotionIdle();
    }

    public override IState Update()
    {
        return this;
    }

    public override void OnExit(IState next_state)
    { }
}
