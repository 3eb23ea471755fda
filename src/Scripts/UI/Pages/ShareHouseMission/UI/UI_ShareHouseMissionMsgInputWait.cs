/*
 * Animates the during-input dots on a shared timer that loops every 2 s. Each dot runs 0.2 s
 * behind the previous one, rising to 30 and then bouncing back to 0 over one second.
 */
using UnityEngine;

public class UI_ShareHouseMissionMsgInputWait : MonoBehaviour {
	[SerializeField] private Transform[] m_DuringInputDotList = null;

	private float m_DuringInputTimer;

	private void Update() {
		for(int i = 0; i < m_DuringInputDotList.Length; i++) {
			// For example, dot 2 at timer 0.7 gets t = 0.3 and is still rising. Before its offset,
			// t clamps to 0 and the dot rests at 0.
			float t = Mathf.Clamp(m_DuringInputTimer - 0.2f * (float)i, 0f, 1f);

			float posY = 0;
			if(t <= 0.5f) {
				float duration = 0.5f;
				// 上昇時.
				float rate = iTween.easeOutExpo(0.0f, 1.0f, t / duration);
				posY = Mathf.Lerp(0, 30, rate);
			}
			else {
				float duration = 0.5f;
				// 下降時はバウンドしたように見えるように.
				t -= duration;
				float rate = iTween.easeOutBounce(0.0f, 1.0f, t / duration);
				posY = Mathf.Lerp(30, 0, rate);
			}
			m_DuringInputDotList[i].localPosition = new Vector3(m_DuringInputDotList[i].localPosition.x, posY, 0);
		}

		m_DuringInputTimer += Time.deltaTime;

		if(m_DuringInputTimer >= 2f) {
			m_DuringInputTimer = 0;
		}
	}
}
