/*
 * Pops an object's scale. DoAnimation sets the start scale and enables the component. Update
 * counts down the delay, then eases to scale one with easeOutQuad over m_AnimTime. After that it
 * snaps to one and disables itself.
 */
using UnityEngine;

public class UI_ShareHouseMissionMsgItemAnim : MonoBehaviour
{
	[SerializeField] private Vector3 m_StartScale;
	[SerializeField] private float m_AnimTime = 0.2f;
	private float m_Timer;
	private bool m_IsAnimation;
	private float m_Delay;

	public void DoAnimation(float delay)
	{
		enabled = true;
		m_IsAnimation = true;
		m_Timer = 0f;
		m_Delay = delay;
		transform.localScale = m_StartScale;
	}

	private void Update()
	{
		if (m_IsAnimation == false)
		{
			return;
		}

		if (m_Delay > 0f)
		{
			m_Delay -= Time.deltaTime;
			return;
		}

		// The rate is taken before the timer grows, so the frame where it first exceeds 1 still
		// applies one eased step before snapping.
		float rate = m_Timer / m_AnimTime;
		transform.localScale = Vector3.Lerp(m_StartScale, Vector3.one, iTween.easeOutQuad(0f, 1f, rate ));

		m_Timer += Time.deltaTime;
		if (rate > 1f)
		{
			transform.localScale = Vector3.one;
			enabled = false;
			m_IsAnimation = false;
		}
	}
}
