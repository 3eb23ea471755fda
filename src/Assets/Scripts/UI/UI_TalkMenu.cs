/*
 * Slide-out talk menu with an arrow icon. Open and Close tween the root's x position and the
 * arrow's z rotation over one second, while the Immediate variants snap. Setup must run first to
 * set the owner and start closed. Clicks reach OnButton: the menu button toggles state unless
 * locked, and every other button is forwarded to the owner.
 */
using UnityEngine;

public class UI_TalkMenu : MonoBehaviour
{
	private const float OPEN_ARROW_ANGLE					=   90f;
	private const float HIDE_ARROW_ANGLE					=  270f;
	private const float OPNE_POS_X							=  372f;
	private const float CLOSE_POS_X							= -124f;
	
	// ##########################################
	// unity inspector values
	// ##########################################
	[SerializeField]
	private GameObject	  m_MoveRoot;
	[SerializeField]
	private UISprite	  m_ArrowSprite;
	[SerializeField]
	private UIButton[]	  m_Buttons;
	
	// ##########################################
	// member values
	// ##########################################
	private UI_Talk			m_Owner;
	private bool			m_IsLock;
	
	private State			m_CurrentState;
	private enum State
	{ 
		Close,
		Open,
		Max,
	}
	
	/// <summary>
	/// Write-only; while true, the menu button is ignored.
	/// </summary>
	public bool IsLock
	{
		set { m_IsLock = value; }
	}
	
	public void Setup( UI_Talk talk )
	{
		m_Owner = talk;
		CloseImmediate();
	}	
	
	public void Open()
	{
		SetButtonEnable( true );

		m_CurrentState = State.Open;
		
		MoveRawRoot( OPNE_POS_X );
		RotateIcon ( OPEN_ARROW_ANGLE );
	}
	
	public void OpneImmediate()
	{
		StopTweens();
		SetButtonEnable( true );
		
		m_MoveRoot.transform.localPosition = new Vector3( OPNE_POS_X, 0f, 0f );
		m_CurrentState= State.Open;
		RotateIconImmediate( OPEN_ARROW_ANGLE );
	}


	
	public void Close()
	{
		SetButtonEnable( false );
		m_CurrentState = State.Close;
		
		MoveRawRoot( CLOSE_POS_X );
		RotateIcon ( HIDE_ARROW_ANGLE );
	}
	
	public void CloseImmediate()
	{
		StopTweens();
		SetButtonEnable( false );
		
		m_MoveRoot.transform.localPosition = new Vector3( CLOSE_POS_X, 0f, 0f );
		m_CurrentState= State.Close;
		RotateIconImmediate( HIDE_ARROW_ANGLE );
	}
	
	private void MoveRawRoot(  float posx )
	{
		// Stopping the named tween first keeps rapid toggles from stacking moves.
		iTween.StopByName(  m_MoveRoot.gameObject, "MoveTalkMenuRaw" );
			
		iTween.MoveTo(  m_MoveRoot, iTween.Hash
		   (
				"name"		, "MoveTalkMenuRaw",
				"x"			,  posx,
				"time"		,  1.0f,
				"islocal"	,  true
		   ));
	}
	
	private void RotateIcon( float anglez )
	{
		iTween.StopByName(  m_ArrowSprite.gameObject, "RotateTalkMenuArrow" );
		
		iTween.RotateTo(  m_ArrowSprite.gameObject, iTween.Hash
		   (
				"name"		, "RotateTalkMenuArrow",
				"z"			,  anglez,
				"time"		,  1.0f,
				"islocal"	,  true
		   ));
	}
	
	private void RotateIconImmediate( float anglez )
	{
		iTween.StopByName(  m_ArrowSprite.gameObject, "RotateTalkMenuArrow" );
		
		m_ArrowSprite.transform.eulerAngles = new Vector3( 0, 0, anglez );
	}
	
	/// <summary>
	/// Snaps to the end pose of the current state so a half-finished tween cannot leave the menu
	/// mid-slide.
	/// </summary>
	public void OnDisable()
	{
		StopTweens();
		
		if( m_CurrentState == State.Open )
			OpneImmediate();
		else
			CloseImmediate();
	}
	
	private void StopTweens()
	{
		iTween.StopByName(  m_ArrowSprite.gameObject, "RotateTalkMenuArrow" );
		iTween.StopByName(  m_MoveRoot.gameObject   , "MoveTalkMenuRaw" );			
	}
	
	/// <summary>
	/// Toggles only colliders, so the buttons stay visible but cannot be clicked.
	/// </summary>
	private void SetButtonEnable( bool enable )
	{
		foreach( var btn in m_Buttons )
		{
			btn.collider.enabled = enable;
			btn.UpdateColor( this.enabled, true );
		}
	}
	
	public void OnButton( GameObject button )
	{
		if( m_Owner == null )
			return;

		string buttonname = button.name;
		switch( buttonname )
		{
			case "MenuBotton" :
			{
				if( m_IsLock )
					return;
				
				Singleton<SoundManager>.I.Play( SoundManager.SE.off, false );
				
				switch( m_CurrentState )
				{
					case State.Close : Open();  break;
					case State.Open  : Close(); break;
				}
				break;
			}
				
			default :
				m_Owner.NotifyOnButton( button );
				break;
		}
	}
	
	public void SetButtonEnable( int index, bool enable )
	{
		// Indexes at or past the end are ignored.
		if( index >= m_Buttons.Length )
			return;
		
		// Hides the whole button object, unlike SetButtonEnable(bool), which only toggles
		// colliders.
		m_Buttons[index].gameObject.SetActive( enable );
	}
}
