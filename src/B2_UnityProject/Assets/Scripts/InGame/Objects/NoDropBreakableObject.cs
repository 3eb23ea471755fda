/*
 * Breakable object whose item setup, break effect and break sound are all emptied.
 */
using UnityEngine;

public class NoDropBreakableObject : BreakableObjectBase
{
    protected override void SetupItems()
    {
    }

    public override void PlayBreakEffect()
    {
    }

    public override void PlayBreakSE()
    {
    }
}
