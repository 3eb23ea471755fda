/*
 * Base for two-finger sub-states; ConsiderTransitionToIdle counts down 0.2 s while both fingers
 * hold still and returns the owner to idle when it runs out, with any movement restarting the
 * countdown.
 */
using UnityEngine;

public abstract class AreaCameraDoubleTouchSubState
{
	protected IAreaCameraDoubleTouchController m_owner;
	private static readonly float IDLE_WAIT = 0.2f;
	private float m_idleWait = IDLE_WAIT;

	public AreaCameraDoubleTouchSubState(IAreaCameraDoubleTouchController owner) { m_owner = owner; }
	public abstract void DoubleTouchControl();

	protected void ConsiderTransitionToIdle()
	{
		if (m_owner.Holding())
		{
			m_idleWait -= Time.deltaTime;

			if (m_idleWait <= 0f)
				m_owner.TransitionToIdle();
		}
		else
			m_idleWait = IDLE_WAIT;
	}
}
