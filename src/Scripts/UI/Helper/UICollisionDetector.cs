/*
 * Relays this object's trigger enter and exit events, with the other collider, to m_Target under
 * the same message names. With no target set, the events are dropped.
 */
using UnityEngine;

/// <summary>
/// UIオブジェクトの衝突検知クラス
/// </summary>
public class UICollisionDetector : MonoBehaviour
{
	[SerializeField]
	private GameObject m_Target;

	private void OnTriggerEnter(Collider col)
	{
		if (m_Target != null) {
			m_Target.SendMessage("OnTriggerEnter", col, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void OnTriggerExit(Collider col)
	{
		if (m_Target != null) {
			m_Target.SendMessage("OnTriggerExit", col, SendMessageOptions.DontRequireReceiver);
		}
	}
} // class UICollisionDetector : MonoBehaviour
