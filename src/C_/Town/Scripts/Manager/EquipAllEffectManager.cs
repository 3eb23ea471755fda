/*
 * Plays the platinum barrier evolution effect at a position. The inspector array is indexed by
 * level minus one, so nextLv 1 uses the first ID, and PlayDefault runs only if Create returned an
 * effect.
 */
using UnityEngine;

/// <summary>
/// 装備まわりの演出エフェクトを再生する
/// </summary>
public class EquipAllEffectManager : Singleton<EquipAllEffectManager>
{
	[SerializeField]
	private int[] m_EvolvePlatinumBarrierEffectIds = null;	// 進化後レベルごとのプラチナバリア演出エフェクトID (Lv1から)

	/// <summary>
	/// プラチナバリア進化演出を指定位置に再生する
	/// </summary>
	public void PlayEvolvePlatinumBarrier(Vector3 pos, int nextLv)
	{
		EffectController effect = Singleton<EffectManager>.I.Create(m_EvolvePlatinumBarrierEffectIds[nextLv - 1], pos, Quaternion.identity);
		if (null != effect)
			effect.PlayDefault();
	}
}
