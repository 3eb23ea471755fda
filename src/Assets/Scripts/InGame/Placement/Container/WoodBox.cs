/*
 * Breakable box whose break sound is the box sound effect and whose wood-break effect is spawned
 * at its transform only when the config renders everything.
 */
using UnityEngine;

public class WoodBox : BreakableObjectBase {

	// -------------------------------------------------------
	public override void PlayBreakEffect() {
		
		if(Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll)
		{
			Singleton<EffectManager>.I.Create(EffectManager.Effect.BreakWood, myTransform);
		}
	}

	// -------------------------------------------------------
	public override void PlayBreakSE()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.box, false, 0f);
	}
}
