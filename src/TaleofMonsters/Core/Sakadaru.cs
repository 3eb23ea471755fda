/// <summary>
/// Breakable object whose break effect appears only when the config's render-all setting is on;
/// breaking always plays the box sound and adds a second sound under that same setting.
/// </summary>
public class Sakadaru : BreakableObjectBase
{
	/// <summary>
	/// 壊れたときEffect
	/// </summary>
	public override void PlayBreakEffect()
	{
		if (Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll){
			Singleton<EffectManager>.I.Create(EffectManager.Effect.BreakSakadaru, this.myTransform);
		}
	}

	/// <summary>
	/// 壊れたときSE
	/// </summary>
	public override void PlayBreakSE()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.box);
		if (Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll){
			Singleton<SoundManager>.I.Play(SoundManager.SE.pichon);
		}
	}
}
