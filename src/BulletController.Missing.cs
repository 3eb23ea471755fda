/*
 * Turns off the bullet's collider for the given span of DeltaTime3D time through a coroutine, then
 * turns it back on.
 */
using System.Collections;
using UnityEngine;

public partial class BulletController
{
	/// <summary>
	/// 指定時間、弾の当たり判定を切る
	/// </summary>
	public void IgnoreCollision(float time)
	{
		StartCoroutine(IgnoreCollisionCoroutine(time));
	}

	private IEnumerator IgnoreCollisionCoroutine(float time)
	{
		collider.enabled = false;
		float elapsed = 0f;
		// A time of zero or less re-enables the collider at once.
		while (elapsed < time)
		{
			elapsed += Singleton<TimeManager>.I.DeltaTime3D;
			yield return null;
		}
		collider.enabled = true;
	}
}
