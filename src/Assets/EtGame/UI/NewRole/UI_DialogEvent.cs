// UTF-8
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A modal message box that shows body text on one of three backgrounds, with either a single OK
/// button or a Yes/No pair. Open fills in the text, picks the background and buttons, and plays the
/// first tweener on the anchor object. Close records the result, disables the buttons and plays the
/// second tweener. OnCloseComplete then hides the object and calls the stored callback once with
/// that result. If Open is called while the box is still showing, it closes the box with No and
/// queues the new opening onto the pending callback, so the new content appears only after the
/// close has run.
/// </summary>
public class UI_DialogEvent : MonoBehaviour
{

	[SerializeField]
	private GameObject		m_AnchorObject;
	[SerializeField]
	private UISprite		m_SpriteBG;			// 背景
	[SerializeField]
	private UISprite		m_SpriteBG2;	// 背景
	[SerializeField]
	private UISprite		m_SpriteBG3;	// 背景
	[SerializeField]
	private UISprite		m_SpriteTitleBG;	// Titleの背景
	[SerializeField]
	private UILabel			m_LabelBody;		// 本文テキスト
	public UILabel LabelBody
	{
		get{ return m_LabelBody;}
	}
	[SerializeField]
	private UILabel			m_LabelTitle;		// 見出しテキスト
	[SerializeField]
	private UIButton		m_ButtonOK;
	[SerializeField]
	private UIButton		m_ButtonYes;
	[SerializeField]
	private UIButton		m_ButtonNo;

	private UITweener	m_TweenOpen;
	private UITweener	m_TweenClose;

	public System.Action<Dialog.Result>	m_CompleteHandle;
	private Dialog.Result		m_Result;
	private EventDelegate		onCompleteOpen;
	public UITweener TweenClose
	{
		get{ return m_TweenClose;}
	}

	// -------------------------------------------------------
	// UnityEvents
	// -------------------------------------------------------
	private static readonly Color DEFAULT_FONT_COLOR = new Color( 120/255f, 82/255f, 58/255f, 1f );
	private static readonly Color DUG2_FONT_COLOR = new Color( 137/255f, 255/255f, 0/255f, 1f );

	void Awake()
	{
		// The anchor must carry at least two UITweener components: index 0 is used as the open
		// animation and index 1 as the close animation. With fewer, this throws.
		UITweener[] tween = m_AnchorObject.gameObject.GetComponents<UITweener>();
		m_TweenOpen = tween[ 0 ];
		m_TweenClose = tween[ 1 ];

		// The delegate is built once so that Open can check Contains and avoid adding a second
		// copy to onFinished on every open. It names RefleshDrawCalls by a string, so renaming
		// that method breaks the hookup.
		onCompleteOpen = new EventDelegate( this, "RefleshDrawCalls" );
	}

	// -------------------------------------------------------
	// Externals
	// -------------------------------------------------------
	public void Init()
	{
		gameObject.SetActive( false );
	}

	public bool IsEnable( )
	{
		return gameObject.activeInHierarchy;
	}

	public void Open( Dialog.Type type, string body, System.Action<Dialog.Result> onComplete = null, int windowType = 0)
	{
		System.Action<Dialog.Result> OpenDialog = (ret) => 
		{
			m_CompleteHandle = onComplete;
			m_LabelBody.text = body;
			// The colour is reset on every open because windowType 2 replaces it with
			// DUG2_FONT_COLOR, which would otherwise carry over.
			m_LabelBody.color = DEFAULT_FONT_COLOR;
			m_SpriteTitleBG.gameObject.SetActive( false );

			gameObject.SetActive( true );

			// windowType 1 shows m_SpriteBG2 and 2 shows m_SpriteBG3. 0 and any other value, for
			// example 5, show m_SpriteBG.
			switch( windowType )
			{
				case 0:
					m_SpriteBG.gameObject.SetActive( true );
					m_SpriteBG2.gameObject.SetActive( false );
					m_SpriteBG3.gameObject.SetActive( false );
					break;
				case 1:
					m_SpriteBG.gameObject.SetActive( false );
					m_SpriteBG2.gameObject.SetActive( true );
					m_SpriteBG3.gameObject.SetActive( false );
					break;
				case 2:
					m_SpriteBG.gameObject.SetActive( false );
					m_SpriteBG2.gameObject.SetActive( false );
					m_SpriteBG3.gameObject.SetActive( true );
					m_LabelBody.color = DUG2_FONT_COLOR;
					break;
				default:
					m_SpriteBG.gameObject.SetActive( true );
					m_SpriteBG2.gameObject.SetActive( false );
					m_SpriteBG3.gameObject.SetActive( false );
					break;
			}
			


			// Close disables all three buttons, so they must be re-enabled here or a reopened box
			// would not respond.
			m_ButtonOK.isEnabled = m_ButtonOK.collider.enabled = true;
			m_ButtonYes.isEnabled = m_ButtonYes.collider.enabled = true;
			m_ButtonNo.isEnabled = m_ButtonNo.collider.enabled = true;

			// Any type other than YesNo, including values not listed here, shows only the OK
			// button.
			switch( type )
			{
			case Dialog.Type.OK:
			default:
				m_ButtonOK.gameObject.SetActive( true );
				m_ButtonYes.gameObject.SetActive( false );
				m_ButtonNo.gameObject.SetActive( false );
				break;
			case Dialog.Type.YesNo:
				m_ButtonOK.gameObject.SetActive( false );
				m_ButtonYes.gameObject.SetActive( true );
				m_ButtonNo.gameObject.SetActive( true );
				break;
			}

			m_TweenOpen.enabled = true;
			m_TweenOpen.ResetToBeginning();	// ゲームオブジェクトが非表示だとこれ叩いても無意味
			m_TweenOpen.PlayForward();
			if( !m_TweenOpen.onFinished.Contains( onCompleteOpen ) ) m_TweenOpen.onFinished.Add( onCompleteOpen );
		};
		if ( IsEnable() )
		{
			Close( Dialog.Result.No );
			iTween.StopAndCompleteByName(m_AnchorObject.gameObject, "dialog");
			// The queued opening runs inside OnCloseComplete after the old callback has received
			// No, and there it installs onComplete as the new handler.
			m_CompleteHandle += OpenDialog;
		}
		else
		{
			OpenDialog(Dialog.Result.None);
		}
	}

	private void	RefleshDrawCalls()
	{
		// Collects each distinct panel that draws a child widget, skipping widgets with no draw
		// call yet, and forces each panel to rebuild. This runs when the open tween finishes.
		var refList = new List<UIPanel>();
		var wlist = base.GetComponentsInChildren<UIWidget>();
		foreach (var w in wlist) 
		{
			if(w.drawCall == null)continue;
			if( !refList.Contains( w.drawCall.panel ) ) refList.Add( w.drawCall.panel );
		}
		foreach (var p in refList) 
		{
			p.Update();
			p.SetDirty();
			p.Refresh();
		}
	}


	public void OnOpenComplete()
	{
	}

	public void Close( Dialog.Result result ) // アニメーションを通した上でゲームオブジェクトをアクティブじゃなくする
	{
		// The buttons are disabled so nothing can be pressed again during the close animation. The
		// object stays active until OnCloseComplete runs.
		m_Result = result;
		m_ButtonOK.isEnabled = m_ButtonOK.collider.enabled = false;
		m_ButtonYes.isEnabled = m_ButtonYes.collider.enabled = false;
		m_ButtonNo.isEnabled = m_ButtonNo.collider.enabled = false;
		m_TweenClose.enabled= true;
		m_TweenClose.ResetToBeginning();
		m_TweenClose.PlayForward();
	}

	public void OnCloseComplete()
	{
		gameObject.SetActive( false );

		if( m_CompleteHandle != null )
		{
			// The handler is copied and cleared before it is called. A callback that opens the box
			// again sets its own handler, and clearing afterwards would wipe that handler out.
			System.Action<Dialog.Result> hnd = m_CompleteHandle;
			m_CompleteHandle = null;
			hnd( m_Result );
		}
	}

	public void OnButton( GameObject buttonObj )
	{
		// Buttons are matched by GameObject name. OK and Yes both give Yes. Any other name does
		// nothing.
		switch( buttonObj.name )
		{
		case "Button OK":
			Close( Dialog.Result.Yes );
			break;
		case "Button Yes":
			Close( Dialog.Result.Yes );
			break;
		case "Button No":
			Close( Dialog.Result.No );
			break;
		}
	}
}
