/*
 * Holds a character in its skill-waiting motion; Update always returns this state, so something
 * else has to move it on.
 */
using UnityEngine;

public class CharacterStateSkillWaiting : CharacterState
{

    public CharacterStateSkillWaiting(Character p) : base(p)
    {
    }

    public override int GetID()
    {
        return 16;
    }
    
    public override void Start()
    {
        owner.PlayMotionSkillWaiting();
    }

    public override IState Update()
    {    
        return this;
    }

    public override void OnExit(IState next_state)
    {
    }
}
