/*
 * Advances every registered LWTween each frame by Time.deltaTime and removes each one as soon as
 * its Step reports completion.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 軽量Tweenをまとめて毎フレーム進める
/// </summary>
public class LWTweenManager : Singleton<LWTweenManager>
{
	private List<LWTween> m_Tweens = new List<LWTween>();

	public LWTween AddTween(float from, float to, float duration, float delay, LWTween.Ease ease, Action<float> onUpdate, Action onComplete = null)
	{
		LWTween tween = new LWTween(from, to, duration, delay, ease, onUpdate, onComplete);
		m_Tweens.Add(tween);
		return tween;
	}

	public void RemoveTween(LWTween tween)
	{
		m_Tweens.Remove(tween);
	}

	public void ClearTweens()
	{
		m_Tweens.Clear();
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime;
		// 完了時の処理で追加・削除されても良いように複製して回す
		foreach (LWTween tween in m_Tweens.ToArray())
		{
			// The Contains check skips tweens that an earlier callback removed during the same
			// frame, so they are not stepped after removal.
			if (m_Tweens.Contains(tween) && tween.Step(deltaTime))
			{
				m_Tweens.Remove(tween);
			}
		}
	}
}
