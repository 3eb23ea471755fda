/*
 * A status or ticket window for an area event. Create instantiates the prefab named by the event
 * status, fills its text and URL, and parents, positions and scales it. Visibility combines the
 * Show flag with whether the area menu is open. It is re-evaluated on each FirstRow move event and
 * on each Show call. OnClick opens the stored URL relative to APP_HOST.
 */
using UnityEngine;

public class UI_EventBoardQuestTicketWindow : MonoBehaviour
{
	[SerializeField] private UILabel	value		= null;

	private UI_AreaMenu m_menu;

	public string	Url			= default(string);
	
	bool m_show = true;

	public int Value {
		set {
			int num = value;
			// Values of 100000 or more are capped for display, so 123456 shows as 99999.
			if( 100000 <= num ) {
				num = 99999;
			}

			this.value.text = string.Format( MessageManager.I.GetMessage( Message.Common_msg.VOTE_TICKET_NUM ), num );
		}
	}

	public void SetText( string message ) {
		this.value.text = message;
	}

	public void SetUrl( string url ) {
		Url = url;
	}

	/// <summary>
	/// The handler added here is removed in OnDestroy through m_menu.
	/// </summary>
	public void SetMenu(UI_AreaMenu menu) {
		m_menu = menu;
		menu.FirstRow.OnMove += OnMenuMove;
	}
	public void OnMenuMove () {
		if ( m_menu != null ) {
			// While the menu is open the window stays hidden, even if Show(true) was called.
			gameObject.SetActive( !m_menu.IsOpen && m_show );
		}
		else {
			gameObject.SetActive( m_show );
		}
	}
	/// <summary>
	/// Stores the flag and applies it at once, with the menu state taken into account.
	/// </summary>
	public void Show( bool act ) {
		m_show = act;

		OnMenuMove();
	}

	protected void OnDestroy()
	{
		if (m_menu != null) {
			m_menu.FirstRow.OnMove -= OnMenuMove;
		}
	}

	public void OnClick() {
		if( !string.IsNullOrEmpty( Url ) ) {
			NotificationManager.I.Open( NetworkManager.APP_HOST + Url );
		}
	}

	public static UI_EventBoardQuestTicketWindow Create( LocationModel.EventStatusParam eventStatusParam, Transform parentRoot, UI_AreaMenu menu = null ) {
		// Returns null when there is no status or no asset name, so callers must check the result.
		if( eventStatusParam == null || string.IsNullOrEmpty( eventStatusParam.assetName ) ) {
			return null;
		}

		GameObject windowPrefab = (GameObject)Instantiate( Resources.Load( "UI/Prefabs/Area/" + eventStatusParam.assetName ) );

		UI_EventBoardQuestTicketWindow window = windowPrefab.GetComponent< UI_EventBoardQuestTicketWindow >();
		window.SetText( eventStatusParam.StatusText() );
		window.SetUrl( eventStatusParam.url );
		if ( menu != null ) {
			window.SetMenu( menu );
		}

		window.transform.parent = parentRoot.transform;

		int[] pos = eventStatusParam.pos;
		// Position is used only when exactly two values are given. Otherwise the window goes to
		// (-249, 400).
		if( pos != null && pos.Length == 2 ) {
			window.transform.localPosition = new Vector3( pos[ 0 ], pos[ 1 ], 0 );
		}
		else {
			window.transform.localPosition = new Vector3( -249, 400, 0 );
		}

		float[] scale = eventStatusParam.scale;
		// Only x and y come from the data, and z scale stays 1.
		if( scale != null && scale.Length == 2 ) {
			window.transform.localScale = new Vector3( scale[ 0 ], scale[ 1 ], 1 );
		}
		else {
			window.transform.localScale = new Vector3( 1, 1, 1 );
		}

		return window;
	}

}
