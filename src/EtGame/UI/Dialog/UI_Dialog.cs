// UTF-8
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A base modal dialog with OK, Yes/No or Cancel buttons, an optional title, an optional help
/// button that opens a URL, and two body labels: a plain one and an encoded one. Open clears the
/// help state, closes any open notification, lays out and size-caps the body, then shows the dialog
/// with the first tweener on the anchor. Close plays the second tweener, and OnCloseComplete hides
/// the dialog and fires the stored callback once. Subclasses can adjust behaviour through
/// SetupDialogState, PostSetupBodySize, SetupButtons and UI_DIALOG_HEIGHT_MAX. Reopening while the
/// dialog is visible closes it with No and queues the new opening onto the pending callback.
/// </summary>
public class UI_Dialog : MonoBehaviour
{

	[SerializeField]
	protected GameObject		m_AnchorObject;
	[SerializeField]
	protected UISprite			m_SpriteBG;			// 背景
	[SerializeField]
	protected UISprite			m_SpriteTitleBG;	// Titleの背景
	[SerializeField]
	protected UILabel			m_LabelBody;		// 本文テキスト
	[SerializeField]
	protected UILabel			m_LabelBodyEnc;		// 本文テキスト(新) Label自体をENCしたもの
	[SerializeField]
	protected UILabel			m_LabelTitle;		// 見出しテキスト
	public UILabel LabelBody
	{
		get{ return m_LabelBody;}
	}
	public UILabel LabelBodyEnc
	{
		get{ return m_LabelBodyEnc;}
	}
	[SerializeField]
	protected UIButton			m_ButtonOK;
	[SerializeField]
	protected UIButton			m_ButtonYes;
	[SerializeField]
	protected UIButton			m_ButtonNo;
	[SerializeField]
	protected GameObject		m_HelpButtonRoot;
	[SerializeField]
	private UILabel				m_HelpButtonLabel;
	[SerializeField]
	private GameObject			m_BackCollider; // Helpページが開いてる間、BG以外を操作できないようにするためのコライダー
	[SerializeField]
	private UIButton			m_Cancel;	// やめるボタン

	protected UITweener			m_TweenOpen;
	protected UITweener			m_TweenClose;

	public System.Action<Dialog.Result>	m_CompleteHandle;
	protected Dialog.Result		m_Result;
	protected EventDelegate		onCompleteOpen;
	private UILabel.Overflow	labelBodyOverflowDefault;
	private UILabel.Overflow	labelBodyEncOverflowDefault;
	public UITweener TweenClose
	{
		get{ return m_TweenClose;}
	}

	/// <summary>
	/// If either body label grows taller than this value, both labels are switched to ShrinkContent
	/// and clamped to this height. Subclasses may override the value.
	/// </summary>
	protected virtual int UI_DIALOG_HEIGHT_MAX		{ get { return 800;	} }
	protected string m_HelpURL = string.Empty;

	// -------------------------------------------------------
	// UnityEvents
	// -------------------------------------------------------
	void Awake()
	{
		// The anchor needs at least two UITweener components: index 0 is the open animation and
		// index 1 the close animation.
		UITweener[] tween = m_AnchorObject.gameObject.GetComponents<UITweener>();
		m_TweenOpen = tween[ 0 ];
		m_TweenClose = tween[ 1 ];

		// The overflow modes are captured once here so that each Open can restore them after an
		// earlier long body switched the labels to ShrinkContent.
		labelBodyOverflowDefault = LabelBody.overflowMethod;
		labelBodyEncOverflowDefault = LabelBodyEnc.overflowMethod;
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

	public void OpenWithHelp( Dialog.Type type, string body, string helpLabel, string helpUrl, System.Action<Dialog.Result> onComplete = null, bool isEncoding = false )
	{
		// UI部品が未設定だった場合ははじく
		if( m_HelpButtonRoot == null || m_HelpButtonLabel == null )
		{
			// When the help widgets are missing, the dialog is not shown at all and the callback
			// receives None straight away.
			if( onComplete != null )
			{
				onComplete( Dialog.Result.None );
			}
			return;
		}
		// This must run after Open, because Open hides the help root and clears both the label and
		// the URL.
		Open( type, body, onComplete, isEncoding );
		m_HelpButtonRoot.SetActive( true );
		m_HelpButtonLabel.text = helpLabel;
		m_HelpURL = helpUrl;
	}

	public virtual void Open( Dialog.Type type, string body, System.Action<Dialog.Result> onComplete = null, bool isEncoding = false )
	{
		// The empty title hides the title background.
		Open( type, body, string.Empty, onComplete, isEncoding );
	}

	public virtual void Open( Dialog.Type type, string body, string title, System.Action<Dialog.Result> onComplete = null, bool isEncoding = false )
	{
		SetupDialogState();

		// The help state is cleared on every open so that a help button left from an earlier
		// OpenWithHelp does not linger.
		if( m_HelpButtonRoot != null )
		{
			m_HelpButtonRoot.SetActive( false );
		}
		if( m_HelpButtonLabel != null )
		{
			m_HelpButtonLabel.text = string.Empty;
		}
		m_HelpURL = string.Empty;

		// An open notification is closed before the dialog appears. The manager is only used if
		// the singleton is valid.
		NotificationManager notificationManager = Singleton<NotificationManager>.IsValid() ? Singleton<NotificationManager>.I : null;
		if( notificationManager != null)
		{
			if (notificationManager.IsOpen )
			{
				notificationManager.CloseNotification();
				notificationManager.Close( string.Empty );
			}
		}

		System.Action<Dialog.Result> OpenDialog = (ret) => 
		{
			m_CompleteHandle = onComplete;
			m_LabelBody.overflowMethod = labelBodyOverflowDefault;
			m_LabelBodyEnc.overflowMethod = labelBodyEncOverflowDefault;
			if( isEncoding == false )
			{
				m_LabelBody.text = body;
				m_LabelBodyEnc.text = string.Empty;
			}
			else
			{
				m_LabelBody.text = string.Empty;
				m_LabelBodyEnc.text = body;
				// The plain label gets one " \n" for each line of the encoded body. For example,
				// "a\nb\nc" splits into 3 parts, so the plain label becomes three " \n" lines.
				int num = m_LabelBodyEnc.text.Split( '\n' ).Length;
				for( int i = 0; i < num; i++ )
				{
					m_LabelBody.text += " \n";
				}
			}

			// 旧Labelはエンコードしない
			// 新Labelはエンコードする（Spriteを使用したい時に、エンコード文字列を見るFontがインストールされていない端末でも使用できるように
			m_LabelBody.enabled = !isEncoding;
			m_LabelBodyEnc.enabled = isEncoding;
			// The bounds are recalculated so that the heights reflect the new text before the cap
			// check. With the default cap of 800, a label 950 high makes both labels shrink and
			// set to 800.
			m_LabelBody.CalculateBounds();
			m_LabelBodyEnc.CalculateBounds();
			if( m_LabelBody.height > UI_DIALOG_HEIGHT_MAX ||
				m_LabelBodyEnc.height > UI_DIALOG_HEIGHT_MAX )
			{
				m_LabelBody.overflowMethod = UILabel.Overflow.ShrinkContent;
				m_LabelBodyEnc.overflowMethod = UILabel.Overflow.ShrinkContent;
				m_LabelBody.height = UI_DIALOG_HEIGHT_MAX;
				m_LabelBodyEnc.height = UI_DIALOG_HEIGHT_MAX;
			}
			PostSetupBodySize( isEncoding );

			m_LabelTitle.text = title;
			// The title background is shown only when the title is non-empty.
			m_SpriteTitleBG.gameObject.SetActive( ! string.IsNullOrEmpty( title ) );

			gameObject.SetActive( true );
			SetupButtons( type );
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
			// No, and there it installs the new onComplete.
			m_CompleteHandle += OpenDialog;
		}
		else
		{
			OpenDialog(Dialog.Result.None);
		}
	}

	// ここで各クラス独自のダイアログの状態を設定する
	protected virtual void SetupDialogState()
	{

	}

	protected virtual void PostSetupBodySize( bool isEncoding )
	{
	}

	protected virtual void SetupButtons( Dialog.Type type )
	{
		// Close disables these three buttons, so they are re-enabled here. m_Cancel is optional
		// and checked for null each time.
		m_ButtonOK.isEnabled = m_ButtonOK.collider.enabled = true;
		m_ButtonYes.isEnabled = m_ButtonYes.collider.enabled = true;
		m_ButtonNo.isEnabled = m_ButtonNo.collider.enabled = true;

		switch( type )
		{
		case Dialog.Type.OK:
		default:
			m_ButtonOK.gameObject.SetActive( true );
			m_ButtonYes.gameObject.SetActive( false );
			m_ButtonNo.gameObject.SetActive( false );
			if ( m_Cancel != null ) m_Cancel.gameObject.SetActive(false);
			break;
		case Dialog.Type.YesNo:
			m_ButtonOK.gameObject.SetActive( false );
			m_ButtonYes.gameObject.SetActive( true );
			m_ButtonNo.gameObject.SetActive( true );
			if ( m_Cancel != null ) m_Cancel.gameObject.SetActive(false);
			break;
		case Dialog.Type.Cancel:
			m_ButtonOK.gameObject.SetActive(false);
			m_ButtonYes.gameObject.SetActive(false);
			m_ButtonNo.gameObject.SetActive(false);
			if ( m_Cancel != null ) m_Cancel.gameObject.SetActive(true);
			break;
		}
	}

	private void	RefleshDrawCalls()
	{
		// Forces a rebuild of each distinct panel that draws a child widget with a draw call. This
		// runs when the open tween finishes.
		List<UIPanel> refList = new List<UIPanel>();
		UIWidget[] wlist = base.GetComponentsInChildren<UIWidget>();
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

	public virtual void Close( Dialog.Result result ) // アニメーションを通した上でゲームオブジェクトをアクティブじゃなくする
		{
		// The result is kept until OnCloseComplete passes it on. The buttons are disabled so
		// nothing can be pressed again during the close animation.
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
			// The handler is cleared before it is called so that a callback which reopens the
			// dialog keeps the new handler it installs.
			System.Action<Dialog.Result> hnd = m_CompleteHandle;
			m_CompleteHandle = null;
			hnd( m_Result );
		}
	}

	public virtual void OnButton( GameObject buttonObj )
	{
		// OK, Cancel and Yes all close with Yes, and No closes with No. Help does not close the
		// dialog, and any unmatched name does nothing.
		switch( buttonObj.name )
		{
		case "Button OK":
			Close( Dialog.Result.Yes );
			break;
		case "Button Cancel":
			Close( Dialog.Result.Yes );
			break;
		case "Button Yes":
			Close( Dialog.Result.Yes );
			break;
		case "Button No":
			Close( Dialog.Result.No );
			break;
		case "Button Help": // Helpボタンが押されたらとりあえずURLをそのまま表示する
			OpenHelp();
			break;
		}
	}

	private void OpenHelp()
	{
		// Does nothing without a URL. Otherwise it deactivates m_BackCollider while the
		// notification page is open and reactivates it in the page's callback.
		if( !string.IsNullOrEmpty( m_HelpURL ) )
		{
			if( m_BackCollider != null )
			{
				m_BackCollider.SetActive( false );
			}

			Singleton<NotificationManager>.I.OpenByDialog( m_HelpURL, true, 
			(string jumpResult)=>
			{
				if( m_BackCollider != null )
				{
					m_BackCollider.SetActive( true );
				}
			} );
		}
	}
}
