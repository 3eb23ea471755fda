/*
 * Base for a timed quick-time input challenge on a game object. StartJudge sets a countdown and an
 * event type, and Update reduces the countdown by the UI delta time every frame. Judging ends
 * through EndJudge when the countdown reaches zero, or earlier if a subclass calls it. Success is
 * never set here: subclasses set m_IsSuccess, hook gesture callbacks while judging, and may
 * exchange coop packets through HandleCoop and IsAlwaysSendJudge.
 */
using UnityEngine;

public class QuickTimeEventBase : MonoBehaviour {
	protected bool m_IsJudgeEnd = false;
	protected bool m_IsSuccess = false;	
	protected float m_judgeTime = 0f;
	protected int m_eventType = -1;
	protected QuestGenerateModel.CommandEventResourceInfo m_commandInfo = null;
	protected UI_InGameQuickTimeEvent m_eventUI = null;
	protected bool m_IsExistValidPlayer = false;
	protected Monster m_owner = null;
	
	/// <summary>
	/// Id and type come from the command info passed to StartJudge; they are -1 while none is set.
	/// </summary>
	public int GetId { 
		get {
			if ( m_commandInfo != null ) {
				return m_commandInfo.id;
			}
			return -1;
		}
	}
	public int Get_Type{ 
		get{ 
			if ( m_commandInfo != null ) {
				return m_commandInfo.type;
			}
			return -1;
		} 
	}
	public int EventType{ 
		get{ 
			return m_eventType; 
		} 
	}
	public UI_InGameQuickTimeEvent EventUI {
		set {m_eventUI = value; }
	}
	public bool ExistValidPlayer {
		set { m_IsExistValidPlayer = value; }
	}
	public Monster OwnerMonster {
		set {m_owner = value; }
	}
	
	void Update () {
		UpdateJudge();
	}
	
	/// <summary>
	/// m_IsSuccess is not reset here, so a reused instance keeps its previous result until a
	/// subclass overwrites it.
	/// </summary>
	public virtual void StartJudge( float time, int type ) {
		m_judgeTime = time;
		m_eventType = type;
		m_IsJudgeEnd = false;
	}
	
	public virtual void StartJudge( QuestGenerateModel.CommandEventResourceInfo commandInfo ) {
		// A null commandInfo clears any previous command info but leaves the timer, type and end
		// flag unchanged.
		m_commandInfo = commandInfo;
		if ( m_commandInfo != null ) {
			StartJudge( m_commandInfo.Time, commandInfo.type );
		}
	}
	
	public virtual void EndJudge() {
		m_IsJudgeEnd = true;
	}
	
	
	//--------
	//コールバック-------
	//--------
	protected virtual void OnTouch( Vector2 pos ){}
	
	protected virtual void OnTouchUp( Vector2 pos ){}
	
	protected virtual void OnTouchDown( Vector2 pos ){}
	
	protected virtual void OnShortTap( Vector2 pos ){}
	
	protected virtual void OnDFShortTap( Vector2 pos ){}
	
	private void OnLongTap( Tap tap ){}
	
	protected virtual void OnSwipeStart( SwipeInfo sw ){
	}
	
	protected virtual void OnSwipeEnd( SwipeInfo sw ){
	}
	
	protected virtual void OnSwiping( SwipeInfo sw ) {
	}

	protected virtual void OnSwipe( SwipeInfo sw ) {
	}
	
	//--------
	
	public virtual void UpdateJudge() {
		// Judging ends on the first frame the remaining time drops to zero or below; for example,
		// 0.05 s left with a 0.1 s UI delta ends it.
		if ( IsJudgeEnd() == false ) {
			m_judgeTime -= Singleton<TimeManager>.I.DeltaTimeUI;
			if ( m_judgeTime <= 0 ) { 
				EndJudge();
			}
		}
	}
	
	public virtual bool IsJudgeEnd() {
		return m_IsJudgeEnd;
	}
	
	public virtual bool IsSuccess() {
		return m_IsSuccess;
	}
	
	/// <summary>
	/// 判定の残り時間を取得する.
	/// </summary>
	/// <returns>残り時間</returns>
	public float GetCurrentLimitTime(){
		return m_judgeTime;
	}
	
	public virtual void HandleCoop( Coop_Model_Base model ) {
		return;
	}
	
	public virtual bool IsAlwaysSendJudge() {
		return false;
	}
}
