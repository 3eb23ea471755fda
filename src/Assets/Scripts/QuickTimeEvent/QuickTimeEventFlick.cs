/*
 * Judges a flick quick-time event. While judging, it listens for swipe ends and classifies the
 * first one's direction. That direction must match the event type; a None type needs only a long
 * enough swipe.
 */
using UnityEngine;

public class QuickTimeEventFlick : QuickTimeEventBase {
	private float m_flickDistance = 10f;
	
	public override void StartJudge( float time, int type ) {
		base.StartJudge( time, type );
		Gesture.onSwipeE += OnSwipe;
	}
	
	public override void EndJudge() {
		base.EndJudge();
		Gesture.onSwipeE -= OnSwipe;
	}
	
	protected override void OnSwipe( SwipeInfo sw ) {
		if ( IsJudgeEnd() == false && sw != null ) {
			if ( m_eventType < 1 && m_eventType > 5 ) {
				m_IsSuccess = false;
				EndJudge();
				return;
			}
			
			Refer.QuickTimeEventType angle = Refer.QuickTimeEventType.None;
			
			float directionAbsX = Mathf.Abs( sw.direction.x );
			float directionAbsY = Mathf.Abs( sw.direction.y );
			
			// Vertical wins only when it exceeds horizontal and the 10-unit threshold. Otherwise
			// horizontal must exceed the threshold, or the angle stays None.
			if ( directionAbsX < directionAbsY && m_flickDistance < directionAbsY ) {
				angle = sw.direction.y < 0 ? Refer.QuickTimeEventType.Up : Refer.QuickTimeEventType.Down;
			} else if ( m_flickDistance < directionAbsX ) {
				angle = sw.direction.x < 0 ? Refer.QuickTimeEventType.Right : Refer.QuickTimeEventType.Left;
			}

			if ( m_eventType == (int)Refer.QuickTimeEventType.None ) {
				m_IsSuccess = sw.direction.magnitude >= m_flickDistance;
			} else {
				m_IsSuccess = m_eventType == (int)angle;
			}
			
			EndJudge();
		}
	}
	
}
