/*
 * A breakable object that spawns the barrel break effect only when full rendering is on, and plays
 * the box sound when broken.
 */
using UnityEngine;

public class Barrel : BreakableObjectBase
{
	public override void PlayBreakEffect()
	{
		if(Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll)
		{
			Singleton<EffectManager>.I.Create(EffectManager.Effect.BreakBarrel, myTransform);
		}
	}

	public override void PlayBreakSE()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.box, false, 0.0f);
	}
}
