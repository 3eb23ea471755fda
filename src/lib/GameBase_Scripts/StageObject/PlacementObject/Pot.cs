/*
 * Breakable pot that plays its break effect only when the config renders everything, and always
 * plays its break sound.
 */
using UnityEngine;

public class Pot : BreakableObjectBase
{
    // ポットが破壊されたときのエフェクト
    public override void PlayBreakEffect()
    {
        if (Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll)
        {
            Singleton<EffectManager>.I.Create(EffectManager.Effect.BreakPot, myTransform);
        }
    }

    // ポットが破壊されたときのSE
    public override void PlayBreakSE()
    {
        Singleton<SoundManager>.I.Play(SoundManager.SE.tsubo);
    }
}
