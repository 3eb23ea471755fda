/*
 * Makes a breakable object that plays the BreakTridacna effect at its transform and the treasure
 * sound when broken.
 */
using UnityEngine;

public class Tridacna : BreakableObjectBase
{
    public override void PlayBreakEffect()
    {
        Singleton<EffectManager>.I.Create(EffectManager.Effect.BreakTridacna, myTransform);
    }

    public override void PlayBreakSE()
    {
        Singleton<SoundManager>.I.Play(SoundManager.SE.treasure, false);
    }
}
