/*
 * Displays one or more textures, loaded asynchronously, as pages of a modal dialog with an
 * optional caption, message panel and background image. OpenImpl resets state, blocks input
 * through the frontal collider and requests every path plus the optional background from
 * ResourceManager. Its callback fills m_TextureList, sizes the texture, builds the page dots and
 * lays out the buttons before showing the menu. MovePage, driven by the next and previous
 * handlers, swaps the shown texture and refreshes the buttons and dots. Close and OnButtonOk each
 * run their stored callback once, unload the assets owned by this component and hide it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UI_TextureDialog : MonoBehaviour
{
	/// <summary>
	/// Horizontal distance in local units between the centers of neighboring page dots.
	/// </summary>
	private const float PAGE_DOT_MARGIN = 40f;

	[SerializeField]
	private GameObject m_MenuBase;
	[SerializeField]
	private GameObject m_Window;
	[SerializeField]
	private GameObject m_WindowCaption;

	[SerializeField]
	private UITexture	m_Texture;

	[SerializeField]
	private UILabel		m_LabelCaption;
	[SerializeField]
	private GameObject	m_CaptionBG;

	[SerializeField]
	private UILabel		m_LabelMessage;
	[SerializeField]
	private Transform	m_MessageRoot;
	[SerializeField]
	private GameObject	m_MessageYesNo;
	[SerializeField]
	private GameObject	m_MessageOk;
	[SerializeField]
	private UITexture	m_MessageImage;
	[SerializeField]
	private GameObject	m_MessageBack;

	[SerializeField]
	private UIButton	m_ButtonCancel;

	[SerializeField]
	private UISprite m_OriginPageDot;
	[SerializeField]
	private UIButton m_ButtonPrev;
	[SerializeField]
	private UIButton m_ButtonNext;

	/// <summary>
	/// Holds only the loaded assets that are Texture2D, in request order, so page numbers follow
	/// this list and not the path list.
	/// </summary>
	private List<UnityEngine.Texture> m_TextureList = new List<UnityEngine.Texture>();
	private List<UISprite> m_PageDotList;
	/// <summary>
	/// One-based page number; the list index is m_NowPage - 1.
	/// </summary>
	private int m_NowPage = 1;
	private int m_MaxPage;

	/// <summary>
	/// When true, the load callback scales m_MenuBase from zero to one over 0.2 seconds.
	/// </summary>
	public bool IsPlayOpenAnimation { get; set; }

	private System.Action	m_OnClose;
	/// <summary>
	/// Holds the onOk callback, which only OnButtonOk runs; Close runs m_OnClose instead.
	/// </summary>
	private System.Action	m_OnCancel;

	public void Open( string path, System.Action onClose = null, System.Action onOk = null )
	{
		List<string> pathList = new List<string>();
		pathList.Add( path );

		OpenImpl( pathList, null, onClose, onOk );
	}

	public void Open( List<string> pathList, System.Action onClose = null, System.Action onOk = null )
	{
		OpenImpl( pathList, null, onClose, onOk );
	}

	public void Open( string path, string bgPath, System.Action onClose = null, System.Action onOk = null )
	{
		List<string> pathList = new List<string>() { path };
		OpenImpl( pathList, bgPath, onClose, onOk );
	}

	protected void OpenImpl( List<string> pathList, string bgPath, System.Action onClose, System.Action onOk )
	{
		m_OnClose = onClose;
		m_OnCancel = onOk;

		m_TextureList.Clear();
		m_NowPage = 1;

		// The menu stays hidden and input stays blocked until the load callback has something to
		// show.
		m_MenuBase.SetActive( false );
		UIManager.I.CommonUI.FrontalCollider = true;

		m_WindowCaption.SetActive( false );
		m_MessageRoot.gameObject.SetActive( false );
		// The request list is a copy, so adding bgPath leaves the caller's list untouched; the
		// callback reads that list for page textures only.
		List<string> requestPathList = new List<string>();
		requestPathList.AddRange( pathList );
		if ( string.IsNullOrEmpty( bgPath ) == false )
		{
			requestPathList.Add( bgPath );
		}

		ResourceManager.I.LoadAsyncRequest( requestPathList, this, ( AssetsModel assets ) =>
			{
				// Unity's null check is true once the component is destroyed, so a late callback
				// on a destroyed dialog closes instead of touching its widgets.
				if ( this != null )
				{
					if ( assets.Error != App.Network.Error.None )
					{
						UIManager.I.CommonUI.FrontalCollider = false;
						Close();
						return;
					}

					for ( int i = 0; i < pathList.Count; i++ )
					{
						// The cast with "as" yields null for assets that are not Texture2D, and
						// those are skipped.
						var texture = assets.results[ pathList[ i ] ].asset as Texture2D;

						if ( texture != null )
						{
							m_TextureList.Add( texture );
						}
					}

					if ( Util.Empty( m_TextureList ) )
					{
						Close();
						return;
					}

					m_Texture.mainTexture = m_TextureList[ 0 ];
					// Keeps the aspect ratio at the widget's fixed width: a width of 400 with an
					// 800x600 image gives a height of 400 / 800 * 600 = 300.
					m_Texture.height = (int)( ( (float)m_Texture.width / m_TextureList[ 0 ].width ) * m_TextureList[ 0 ].height );

					m_MaxPage = m_TextureList.Count;

					if ( string.IsNullOrEmpty( bgPath ) == false )
					{
						// 背景画像
						Texture2D image = assets.results[ bgPath ].asset as Texture2D;
						if ( image != null )
						{
							m_MessageImage.mainTexture = image;
							m_MessageImage.gameObject.SetActive( true );
							m_MessageBack.gameObject.SetActive( false );
							// When a background image loads, it replaces both the message back and
							// the window frame.
							m_Window.gameObject.SetActive( false );
						}
					}

					MakePageDot();
					SetupButton();

					m_MenuBase.SetActive( true );
					UIManager.I.CommonUI.FrontalCollider = false;

					if ( IsPlayOpenAnimation )
					{
						// 基礎になるウィンドウのアニメーション
						m_MenuBase.transform.localScale = Vector3.zero;
						iTween.ScaleTo( m_MenuBase, iTween.Hash( "scale", Vector3.one, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInQuad ) );
					}
				}
				else
				{
					Close();
				}
			} );

		gameObject.SetActive( true );
	}

	public void Close()
	{
		// Clearing the callback after invoking it stops a second Close from running it again.
		Util.SafeInvoke( m_OnClose );
		m_OnClose = null;

		ResourceManager.I.Unload( this );

		gameObject.SetActive( false );
	}

	public void MovePage( int page )
	{
		// Page numbers outside 1..Count are ignored, so the next and previous handlers can't run
		// past either end.
		if ( page < 1 || m_TextureList.Count < page )
		{
			// ありえない...
			return;
		}

		m_NowPage = page;

		Texture tex = m_TextureList[ m_NowPage - 1 ];
		m_Texture.mainTexture = tex;
		m_Texture.height = (int)( ( (float)m_Texture.width / tex.width ) * tex.height );
			
		UpdateButtonState();
		UpdatePageDot( m_PageDotList.Count );
	}

	private void SetupButton()
	{
		// With several pages, Cancel moves to the Next button's position, and UpdateButtonState
		// shows it only on the last page. A single page with a message panel shows no buttons,
		// because that panel has its own. Otherwise a single Cancel button is centered at world x
		// = 0.
		if ( 1 < m_MaxPage )
		{
			m_ButtonPrev.gameObject.SetActive( true );
			m_ButtonNext.gameObject.SetActive( true );
			m_ButtonCancel.gameObject.SetActive( false );
			UpdateButtonState();
			m_ButtonCancel.transform.position = m_ButtonNext.transform.position;
		}
		else if ( m_MessageRoot.gameObject.activeSelf )
		{
			m_ButtonPrev.gameObject.SetActive( false );
			m_ButtonNext.gameObject.SetActive( false );
			m_ButtonCancel.gameObject.SetActive( false );
		}
		else
		{
			m_ButtonPrev.gameObject.SetActive( false );
			m_ButtonNext.gameObject.SetActive( false );
			m_ButtonCancel.gameObject.SetActive( true );
			UpdateButtonState();
			Vector3 cancelPos = m_ButtonCancel.transform.position;
			m_ButtonCancel.transform.position = new Vector3( 0 , cancelPos.y , cancelPos.z );
		}
	}

	private void UpdateButtonState()
	{
		// Prev stays visible but is disabled on page 1; on the last page Next is hidden and Cancel
		// takes its place.
		m_ButtonPrev.isEnabled = ( 1 < m_NowPage );
		m_ButtonNext.gameObject.SetActive( m_NowPage < m_MaxPage );
		m_ButtonCancel.gameObject.SetActive( m_NowPage == m_MaxPage );
	}

	///////////////////////////////////////////////////////////////////////////////////////////////
	/// キャプション

	public enum CaptionBgType
	{
		None,
		Default,
	}

	public void SetCaption( string caption, CaptionBgType captionBgType )
	{
		m_LabelCaption.text = caption;
		// The caption window is shown only when the caption is non-empty.
		m_WindowCaption.SetActive( !string.IsNullOrEmpty( caption ) );
		SetCaptionBg( captionBgType );
	}

	///////////////////////////////////////////////////////////////////////////////////////////////
	/// メッセージ

	public void SetMessage( string message, QuestCompleteModel.Param.ImageDialog.DialogType type )
	{
		m_LabelMessage.text = message;

		m_LabelCaption.gameObject.SetActive( false );
		m_CaptionBG.SetActive( false );
		m_MessageRoot.gameObject.SetActive( true );

		// SetupButton reads m_MessageRoot, which is now active, and m_MaxPage, which the load
		// callback sets.
		SetupButton();

		// YesNo shows the yes/no group; any other type shows the OK group.
		if ( type == QuestCompleteModel.Param.ImageDialog.DialogType.YesNo )
		{
			m_MessageYesNo.SetActive( true );
			m_MessageOk.SetActive( false );
		}
		else
		{
			m_MessageYesNo.SetActive( false );
			m_MessageOk.SetActive( true );
		}
	}

	///////////////////////////////////////////////////////////////////////////////////////////////
	/// 背景

	private void SetCaptionBg( CaptionBgType type )
	{
		bool isActive = ( type != CaptionBgType.None );
		m_CaptionBG.SetActive( isActive );
	}
		
	///////////////////////////////////////////////////////////////////////////////////////////////
	/// 複数ページ読み

	private void MakePageDot()
	{
		// Dots from an earlier open are destroyed before the list is rebuilt.
		if ( m_PageDotList != null )
		{
			foreach ( var dot in m_PageDotList )
			{
				GameObject.Destroy( dot.gameObject );
			}
		}
		m_PageDotList = new List<UISprite>();

		int page = m_TextureList.Count;

		// A single page gets no dots and leaves the list empty.
		if ( page <= 1 ) return;

		for ( int i = 0; i < page; i++ )
		{
			GameObject c = GameObject.Instantiate( m_OriginPageDot.gameObject ) as GameObject;
			c.name = string.Format( "PageDot{0}", i );;
			c.transform.SetSiblingIndex( i );
			c.transform.SetParent( m_Texture.transform, false );
			// Centers the row on x = 0: with 3 pages the offsets 0, 40 and 80, minus 40, give -40,
			// 0 and 40.
			c.transform.localPosition = new Vector3( i * PAGE_DOT_MARGIN - ( ( page - 1 ) * PAGE_DOT_MARGIN / 2.0f ), 0.0f, 0.0f );
			c.SetActive( true );

			UISprite uisprite = c.GetComponent<UISprite>();
			m_PageDotList.Add( uisprite );
		}

		UpdatePageDot( page );
	}

	private void UpdatePageDot( int num )
	{
		// Turns every dot off, then turns on the dot for the current page.
		for ( int i = 0; i < num; i++ )
		{
			m_PageDotList[ i ].spriteName = "img_dot_off";
		}

		m_PageDotList[ m_NowPage - 1 ].spriteName = "img_dot_on";
	}
		
	///////////////////////////////////////////////////////////////////////////////////////////////
	/// ボタン

	protected void OnButtonCancel()
	{
		Close();
	}

	/// <summary>
	/// Hides the dialog just as Close does, but runs the onOk callback instead of onClose.
	/// </summary>
	protected void OnButtonOk()
	{
		Util.SafeInvoke( m_OnCancel );
		m_OnCancel = null;

		ResourceManager.I.Unload( this );

		gameObject.SetActive( false );
	}

	private void OnButtonNextPage()
	{
		MovePage( m_NowPage + 1 );
	}

	private void OnButtonPrevPage()
	{
		MovePage( m_NowPage - 1 );
	}
}
