/*
 * Starting sub-state of a two-finger gesture: it hands control to rotation once the twist passes
 * its threshold, otherwise to zoom once the pinch does.
 */
using UnityEngine;

public class AreaCameraDoubleTouchIdleState : AreaCameraDoubleTouchSubState
{

	public AreaCameraDoubleTouchIdleState(IAreaCameraDoubleTouchController owner) : base(owner) { }

	public override void DoubleTouchControl()
	{
		if (m_owner.ShouldTransitionToRotate())
		{
			m_owner.TransitionToRotate();
			return;
		}

		if (m_owner.ShouldTransitionToZoom())
		{
			m_owner.TransitionToZoom();
			return;
		}
	}
}
