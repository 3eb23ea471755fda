/*
 * Base for target counters: the count starts at -1, and the target counts as complete only when it
 * reaches exactly 0.
 */
using UnityEngine;

public abstract class TargetCounterBase : MonoBehaviour
{

    protected int currentCount = -1;


    public abstract UI_InGame.CounterType GetTargetType();

    public bool IsComplete()
    {
        return currentCount == 0;
    }

}
