/*
 * A small tween. Each Step first uses up any delay, then advances time and maps it to t between 0
 * and 1. It passes the eased value between from and to to onUpdate, and calls onComplete once t
 * reaches 1. Ease wraps one EaseType curve. MoveTo and ScaleTo build onUpdate callbacks that
 * expect values from 0 to 1.
 */
using System;
using UnityEngine;

/// <summary>
/// 軽量Tween（LWTweenManagerが毎フレーム進める）
/// from～toの値を補間関数で計算してonUpdateに渡し、終わったらonCompleteを呼ぶ
/// </summary>
public class LWTween
{
	/// <summary>補間関数（start～endをt(0～1)で補間）</summary>
	public delegate float EaseFunction(float start, float end, float t);

	/// <summary>補間関数を包んだもの</summary>
	public class Ease
	{
		private readonly EaseFunction m_Function;

		public Ease(EaseFunction function)
		{
			m_Function = function;
		}

		public float Evaluate(float start, float end, float t)
		{
			return m_Function(start, end, t);
		}
	}

	/// <summary>補間関数</summary>
	public static class EaseType
	{
		public static float linear(float start, float end, float t)
		{
			return start + (end - start) * t;
		}

		public static float easeInQuad(float start, float end, float t)
		{
			return start + (end - start) * t * t;
		}

		public static float easeOutQuad(float start, float end, float t)
		{
			// Slows toward the end: from 0 to 1 at t=0.5, the result is -(0.5)(-1.5) = 0.75.
			return start - (end - start) * t * (t - 2f);
		}

		public static float easeInCirc(float start, float end, float t)
		{
			return start - (end - start) * (Mathf.Sqrt(1f - t * t) - 1f);
		}

		public static float easeInBack(float start, float end, float t)
		{
			const float s = 1.70158f;
			// With s=1.70158 the value first dips below start, while t is under about 0.63, and
			// reaches end exactly at t=1.
			return start + (end - start) * t * t * ((s + 1f) * t - s);
		}

		public static float easeOutBack(float start, float end, float t)
		{
			const float s = 1.70158f;
			t -= 1f;
			// Shifting t by -1 makes t=0 give start. The curve passes end and settles back to it
			// at t=1.
			return start + (end - start) * (t * t * ((s + 1f) * t + s) + 1f);
		}

		public static float easeOutElastic(float start, float end, float t)
		{
			// The clamps return exact values at both ends, because the decaying sine only comes
			// close to end at t=1.
			if (t <= 0f) return start;
			if (t >= 1f) return end;
			const float p = 0.3f;
			return start + (end - start) * (Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - p / 4f) * (2f * Mathf.PI) / p) + 1f);
		}
	}

	private readonly float m_From;
	private readonly float m_To;
	private readonly float m_Duration;
	private readonly Ease m_Ease;
	private readonly Action<float> m_OnUpdate;
	private readonly Action m_OnComplete;
	private float m_Delay;
	private float m_Time;

	/// <summary>最後まで進んだか</summary>
	public bool IsFinished { get; private set; }

	public LWTween(float from, float to, float duration, float delay, Ease ease, Action<float> onUpdate, Action onComplete)
	{
		m_From = from;
		m_To = to;
		m_Duration = duration;
		m_Delay = delay;
		m_Ease = ease;
		m_OnUpdate = onUpdate;
		m_OnComplete = onComplete;
	}

	/// <summary>時間を進める（終わったらtrue）</summary>
	public bool Step(float deltaTime)
	{
		if (m_Delay > 0f)
		{
			m_Delay -= deltaTime;
			if (m_Delay > 0f)
			{
				return false;
			}
			// Carries the time left over from the delay into this step. A 0.1 s delay with a 0.25
			// s frame advances the tween by 0.15 s.
			deltaTime = -m_Delay;
		}
		m_Time += deltaTime;
		// A duration of zero or less jumps straight to t=1, so the tween finishes on its first
		// step after the delay.
		float t = m_Duration > 0f ? Mathf.Clamp01(m_Time / m_Duration) : 1f;
		if (m_OnUpdate != null)
		{
			m_OnUpdate(m_Ease.Evaluate(m_From, m_To, t));
		}
		if (t < 1f)
		{
			return false;
		}
		// IsFinished is set before onComplete runs, so the callback already sees the tween as
		// finished.
		IsFinished = true;
		if (m_OnComplete != null)
		{
			m_OnComplete();
		}
		return true;
	}

	/// <summary>値(0～1)に合わせて、動き始めの位置からtoへ移動させる</summary>
	public static Action<float> MoveTo(Transform target, Vector3 to, bool isLocal)
	{
		// The start position is captured on the first update, so the move begins from wherever the
		// target is once any delay has passed.
		bool started = false;
		Vector3 from = Vector3.zero;
		return (float v) => {
			if (target == null) return;
			if (!started)
			{
				from = isLocal ? target.localPosition : target.position;
				started = true;
			}
			Vector3 pos = from + (to - from) * v;
			if (isLocal) target.localPosition = pos;
			else target.position = pos;
		};
	}

	/// <summary>値(0～1)に合わせて、動き始めの大きさからtoへ拡縮させる</summary>
	public static Action<float> ScaleTo(Transform target, Vector3 to)
	{
		bool started = false;
		Vector3 from = Vector3.zero;
		return (float v) => {
			if (target == null) return;
			if (!started)
			{
				from = target.localScale;
				started = true;
			}
			target.localScale = from + (to - from) * v;
		};
	}
}
