/*
 * Breakable object that plays the statue sound on breaking and no effect.
 */
using UnityEngine;

public class BreakableStone : BreakableObjectBase
{
    #region オーバーライド
    public override void PlayBreakEffect()
    {
    }
    public override void PlayBreakSE()
    {
        Singleton<SoundManager>.I.Play(SoundManager.SE.statue,false);
    }

    #endregion オーバーライド
}
