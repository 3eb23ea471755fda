/*
 * Opens a web view for a host-relative URL, and shows or clears a new-marker icon that opening the
 * page hides.
 */
using UnityEngine;

public class UI_WebViewButton : MonoBehaviour
{
	public GameObject newIcon;
	private string m_Url = string.Empty;

	public void InitNewIcon( bool isActive )
	{
		// Without an icon or its UI_CheckIcon component, nothing changes, not even visibility.
		if ( newIcon == null )
		{
			return;
		}
		var ui = newIcon.GetComponent< UI_CheckIcon >();
		if ( ui == null )
		{
			return;
		}

		this.newIcon.SetActive( isActive );

		if ( isActive )
		{
			UI_NewIconButtonBase.NewAnimation( new Vector3( 1.25f, 0.5f, 1.0f ), Vector3.one, ui.m_CheckIcon, null );
		}
		else
		{
			ui.StopAnimation();
		}
	}

	public void SetWebViewUrl( string url )
	{
		this.m_Url = Singleton< NotificationManager >.I.ReplaceUrl( ( NetworkManager.APP_HOST + url ) );
	}

	public void OnOpenURL()
	{
		// Nothing opens until SetWebViewUrl has set a URL, but the icon is hidden either way.
		if ( !string.IsNullOrEmpty( this.m_Url ) )
		{
			Singleton< NotificationManager >.I.Open( this.m_Url, null );
		}

		// 既知にしたら new ICON の表示を解除する
		if ( null != this.newIcon &&
			this.newIcon.activeSelf )
		{
			this.newIcon.SetActive( false );
		}
	}
}
