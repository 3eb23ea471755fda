/*
 * Copies the target's world position and rotation in LateUpdate, and does nothing while no target
 * is set.
 */
using UnityEngine;

/// <summary>
/// 指定したTransformの位置と回転を毎フレーム写す（マップ用のレンダーテクスチャカメラをメインカメラに合わせる等）.
/// </summary>
public class CopyTransform : MonoBehaviour
{
	[SerializeField]
	private Transform m_Target;

	void LateUpdate()
	{
		if (m_Target == null)
		{
			return;
		}
		transform.position = m_Target.position;
		transform.rotation = m_Target.rotation;
	}
}
