/// <summary>
/// Pitches the area camera by the first touch's vertical movement while more than one finger is
/// down, and switches to the idle or move state when touches drop to zero or one.
/// </summary>
public class AreaCameraTouchPichState : AreaCameraTouchState
{
	protected UnityEngine.Vector2	m_lastPos1;

	public AreaCameraTouchPichState( UI_AreaCamera owner, UnityEngine.Vector2 pos ) : base (owner)
	{
		m_lastPos1  = pos;
	}

	//毎Updateで状態が変わるかどうかモニターする.
	public override void TouchControl()
	{
		base.TouchControl();
		owner.TouchControlTime = UnityEngine.Time.time;
		if( !owner.CanUserControl )
		{
			return;
		}
		if( m_touchCount == 0 )
		{
			owner.StateContext.SetState( new AreaCameraTouchIdolState(owner, UnityEngine.Vector3.zero), true ); 

			return;
		}
		else if( m_touchCount == 1 )
		{
			owner.StateContext.SetState( new AreaCameraTouchMoveState(owner), true ); 

			return;
		}

		// Only the y delta counts, so with a scale of 0.5, moving from y=100 to y=110 gives
		// Pitch(5).
		float yVal	    = m_pos1.y-m_lastPos1.y;
		float pichValue = yVal*owner.PichScaleValue;
		Pitch( pichValue );

		// Saving the position keeps each delta per update rather than measured from where the
		// pinch began.
		m_lastPos1  = m_pos1;
	}
}
