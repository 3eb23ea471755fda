/*
 * On a collision, spawns effect EffectId at the first contact point, at most once per Interval
 * seconds of Time.time.
 */
using UnityEngine;

/// <summary>
/// ぶつかった所にエフェクトを出す. 続けてぶつかっても Interval 秒に一回まで.
/// </summary>
public class DetectCollisionEffecter : MonoBehaviour
{
	/// <summary>エフェクトを出す間隔（秒）</summary>
	public float Interval = 1f;

	/// <summary>出すエフェクト</summary>
	public int EffectId = -1;

	/// <summary>
	/// Starting at negative infinity lets the first collision pass the interval check.
	/// </summary>
	private float lastTime = float.NegativeInfinity;

	private void OnCollisionEnter(Collision collision)
	{
		// A negative EffectId turns this off. The time is recorded only once the effect manager
		// exists and an effect is attempted.
		if (EffectId < 0 || Time.time - lastTime < Interval) {
			return;
		}
		if (!Singleton<EffectManager>.IsValid()) {
			return;
		}
		lastTime = Time.time;
		EffectController effect = Singleton<EffectManager>.I.Create(EffectId, transform);
		if (effect != null && collision.contacts.Length > 0) {
			effect.transform.position = collision.contacts[0].point;
		}
	}
}
