/*
 * Runs an action for a Monster_1000 and clears its breath area first, except when the action is
 * skill 11001200.
 */
using UnityEngine;

public class JaggerStateAction : CharacterStateAction
{
    public JaggerStateAction(Monster_1000 p) : base(p)
    {
    }


    public override void OnEnter(IState prev_state)
    {
        Monster_1000 jagger = owner as Monster_1000;

        // ブレスエフェクトを消す
        if (SkillId != 11001200)
        {
            jagger.ErasefireBreathArea(0);
        }

        // The breath area is cleared before the base action starts.
        base.OnEnter(prev_state);
    }
}
