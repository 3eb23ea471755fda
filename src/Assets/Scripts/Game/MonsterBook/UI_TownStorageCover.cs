/*
 * Hosts a town storage panel. Setup instantiates the prefab under m_Root at zero offset and unit
 * scale, opens it, and when it reports back destroys it and forwards the result. The close button
 * does the same teardown and reports true, and the null check lets either path run after the
 * other.
 */
using UnityEngine;

public class UI_TownStorageCover : MonoBehaviour {
	[SerializeField] Transform m_Root;
	[SerializeField] Object m_UI_TownStoragePrefab;
	private UI_TownStorage m_townStorage;
	private System.Action<bool> m_OnCompleted;

	// ============================================
	// public

	public void Setup(System.Action<bool> onCompleted) {
		m_OnCompleted = onCompleted;
		GameObject obj = Instantiate(m_UI_TownStoragePrefab) as GameObject;
		m_townStorage = obj.GetComponent<UI_TownStorage>();
		m_townStorage.transform.SetParent(m_Root, false);
		m_townStorage.transform.localPosition = Vector3.zero;
		m_townStorage.transform.localScale = Vector3.one;

		// ヘルプレイヤーを最前面に
		m_townStorage.SetupHelpView();
		m_townStorage.Open(delegate(bool result) {
				if (m_townStorage != null) {
					Destroy(m_townStorage.gameObject);
					m_townStorage = null;
				}
				if (m_OnCompleted != null) {
					m_OnCompleted(result);
				}
			});
		// ヘルプボタンは表に持ってくる
		m_townStorage.SetHelpLayerToFilter();
	}

	// ============================================
	// callbackUI

	void OnClickClose(GameObject button) {
		if (m_townStorage != null) {
			Destroy(m_townStorage.gameObject);
			m_townStorage = null;
		}
		if (m_OnCompleted != null) {
			m_OnCompleted(true);
		}
	}
}
