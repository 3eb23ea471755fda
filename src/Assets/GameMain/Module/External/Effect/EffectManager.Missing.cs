/*
 * Plays a building-complete effect on a building through a coroutine and calls onEnd once the
 * effect has destroyed itself, or at once if no effect could be created; onEnd may be null.
 */
using System;
using System.Collections;

using UnityEngine;

public partial class EffectManager
{
	/// <summary>
	/// 通信終了の演出(完了エフェクト)を建物に再生し、終わったら onEnd を呼ぶ
	/// </summary>
	public void PlayRequestEnd(Action onEnd, Building building)
	{
		StartCoroutine(CoroutinePlayRequestEnd(onEnd, building));
	}

	private IEnumerator CoroutinePlayRequestEnd(Action onEnd, Building building)
	{
		EffectController effect = Create(OutGameEffect.CompleteBuilding, building.transform);
		if (effect != null)
		{
			// 再生し終わったら自動で片付けられるので、それまで待つ
			effect.IsAutoDestroy = true;
			effect.PlayDefault();
			while (!effect.IsDestroyed)
				yield return null;
		}

		if (onEnd != null)
			onEnd();
	}

	public EffectController Create( Def.EFFECT_UIID_CODE id )
	{
		return Create( (int)id );
	}
}
