/// <summary>
/// Two-finger sub-states that each frame apply one gesture, rotate or zoom, through the controller,
/// then let the base class check for a return to idle.
/// </summary>
public class AreaCameraTouchRotateState : AreaCameraDoubleTouchSubState
{
	public AreaCameraTouchRotateState(IAreaCameraDoubleTouchController owner) : base(owner) { }

	public override void DoubleTouchControl()
	{
		m_owner.Rotate();
		ConsiderTransitionToIdle();
	}
}

public class AreaCameraTouchZoomState : AreaCameraDoubleTouchSubState
{
	public AreaCameraTouchZoomState(IAreaCameraDoubleTouchController owner) : base(owner) { }

	public override void DoubleTouchControl()
	{
		m_owner.Zoom();
		ConsiderTransitionToIdle();
	}
}
