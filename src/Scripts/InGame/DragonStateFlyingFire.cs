/*
 * Runs a dragon's flying-fire pattern as a step machine. Each Update advances one step from Remove
 * through Across and FireFall to ReturnBack. In ReturnBack, every Update snaps the dragon back
 * over its base position and uses skill 12003204.
 */
using UnityEngine;

public class DragonStateFlyingFire : CharacterState
{
    enum Step
    {
        Remove,
        Across,
        FireFall,
        ReturnBack,
    }

    /// <summary>
    /// Starts at Remove as the enum default; Start does not reset it.
    /// </summary>
    Step step;
    Monster_2003 dragon;

    public DragonStateFlyingFire(Character p) : base(p) 
    {
        // The cast throws if the owner is not a Monster_2003.
        dragon = (Monster_2003)p;
    }

    public override int GetID()
    {
        return 48;
    }

    public override void Start()
    {
        base.Start();
    }

    public override IState Update()
    {
        switch (step)
        {
            case Step.Remove:
                step = Step.Across;
                break;
            case Step.Across:
                step = Step.FireFall;
                break;
            case Step.FireFall:
                step = Step.ReturnBack;
                break;
            case Step.ReturnBack:
                // 帰ってくる前にベースラインの位置に戻してから帰って来る
                Vector3 pos = dragon.myTransform.position;
                // Only x and z are reset to the base position; the current height is kept.
                pos.x = dragon.BasePosition.x;
                pos.z = dragon.BasePosition.z;
                dragon.myTransform.position = pos;

                dragon.Skill(12003204);
                break;
            default:
                break;
        }


        return this;
    }

    public override void OnExit(IState next_state)
    { }
}
