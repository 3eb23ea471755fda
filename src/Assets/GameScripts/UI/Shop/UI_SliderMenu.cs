/*
 * Drives a slide-out menu: clicking the menu button tweens the item row to endX, shows a second
 * row after a short delay and spins the icon, and clicking again reverses all of this. isMoving is
 * set when either move starts and is cleared only in OnCompleteOpen or OnCompleteClose, so clicks
 * made in between are ignored. ScreenOut and ScreenIn slide the whole menu off the screen or back
 * onto it. ChangeSliderMenuMode swaps the buttons between the town and gallery layouts. Update
 * shows the batch-build button only while the town reports a finished construction.
 */
using UnityEngine;
using System;


public class UI_SliderMenu : MonoBehaviour
{
	private static readonly string ITOpen		= "open";
	private static readonly string ITClose	= "close";

	[SerializeField]
	protected GameObject	menuButton;

	[SerializeField]
	protected GameObject	menuIcon;

	[SerializeField]
	protected GameObject	menuItem;

	[SerializeField]
	protected GameObject	menuItem2ndLine;

	/// <summary>体験ボタン</summary>
	[SerializeField]
	private GameObject odekakeButton;
	/// <summary>地下ボタン</summary>
	[SerializeField]
	private GameObject changeBasementButton;
	/// <summary>ギャラリーの部屋一覧ボタン</summary>
	[SerializeField]
	private GameObject galleryRoomListButton;
	/// <summary>ギャラリーのUIオフボタン</summary>
	[SerializeField]
	private GameObject uiOffButton;
	/// <summary>ギャラリーからの退出ボタン</summary>
	[SerializeField]
	private GameObject exitGalleryButton;
	/// <summary>一括ビルドボタン</summary>
	[SerializeField]
	private GameObject allBuildButton;
	/// <summary>体験ボタンの下のテキスト</summary>
	[SerializeField]
	private GameObject cityWalkLabel;
	/// <summary>ギャラリーの部屋一覧ボタンの下のテキスト</summary>
	[SerializeField]
	private GameObject roomWalkLabel;

	protected Vector3		itemBasePosition;
	protected Vector3		basePosition;

	private bool			isOpen		= false;
	private bool			isMoving	= false;

	/// <summary>
	/// The off-screen x is 825 - 450 = 375, and the on-screen x is -125.
	/// </summary>
	private static readonly float ScreenOutWidth	= 825.0f - 450.0f;
	private static readonly float ScreenInWidth		= -125.0f;
	private static readonly string ITScreenOut		= "screenout";
	private static readonly string ITScreenIn		= "screenin";

	private Vector3		default2ndLine	= new Vector3( -125.0f, 0.0f );
	private Vector3		move2ndLine		= new Vector3( -125.0f, 125.0f );
	/// <summary>
	/// Target x for the item row on open; SetEndX changes it for later opens.
	/// </summary>
	protected float		endX			= -375.0f;

	public bool IsOpen
	{
		get { return isOpen; }
	}

	public bool IsMoving
	{
		get { return isMoving; }
	}

	// 一括ビルドボタンが表示できる状態かどうか
	private bool m_isActiveAllBuild = true;

	/// <summary>
	/// m_OnPreOpen runs on each Open call, even one dropped because an open tween is already
	/// running. m_OnPostClose runs after the close slide finishes.
	/// </summary>
	public Action m_OnPreOpen = null;
	public Action m_OnPostClose = null;

	#region -- MonoBehaviour Method --

	private void Start()
	{
		// Captured once in Start; Close slides the item row back to this x.
		basePosition = transform.localPosition;

		itemBasePosition = menuItem.transform.localPosition;
	}

	#endregion

	#region -- Callback Method --

	private void OnClickMenuButton()
	{
		if ( IsMoving )
		{
			return;
		}

		if ( IsOpen )
		{
			Close();
		}
		else
		{
			Open();
		}
	}

	#region -- Open/Close Method --

	private void Open()
	{
		if ( m_OnPreOpen != null )
		{
			m_OnPreOpen();
		}

		// While an open tween is running, another Open stops here, after the pre-open callback has
		// already run.
		if ( iTween.IsRunningByName( menuItem.gameObject, ITOpen ) )
		{
			return;
		}

		iTween.Stop( menuItem.gameObject );

		iTween.MoveTo( menuItem.gameObject, iTween.Hash(
			"name", ITOpen,
			"x", endX,
			"islocal", true,
			"time", 0.25f,
			"easetype", iTween.EaseType.easeInCirc,
			"oncomplete", "OnCompleteOpen",
			"oncompletetarget", gameObject
		) );

		// A zero-length value tween with a 0.2 s delay acts as a timer: when it completes, the
		// second row is activated and moved up to y 125.
		iTween.ValueTo( base.gameObject, iTween.Hash(
			"name", menuItem2ndLine.name,
			"from", 0f,
			"to", 1f,
			"delay", 0.2f,
			"time", 0f,
			"onupdate", (iTween.OnUpdateDelegate) ( ( float value ) =>
			{
			} ),
			"oncomplete", (Action)(() =>
			{
				menuItem2ndLine.SetActive( true );
				iTween.MoveTo( menuItem2ndLine, iTween.Hash(
					"name", menuItem2ndLine.name,
					"y", move2ndLine.y,
					"islocal", true,
					"time", 0.25f,
					"easetype", iTween.EaseType.easeOutQuad
				) );
			} ) ) );

		// The icon rotates only when it is at rest at 0 degrees; OnCompleteOpen then pins it at
		// 180.
		if ( menuIcon.transform.eulerAngles.z == 0 )
		{
			iTween.RotateAdd( menuIcon.gameObject, iTween.Hash(
				"z", -180.0f,
				"islocal", true,
				"time", 0.25f,
				"easetype", iTween.EaseType.easeOutQuad
			) );
		}

		isMoving = true;

		Singleton<SoundManager>.I.Play( SoundManager.SE.off, false );
	}

	public void Close( bool playSE = true )
	{
		if ( iTween.IsRunningByName( menuItem.gameObject, ITClose ) )
		{
			return;
		}

		iTween.MoveTo( menuItem2ndLine, iTween.Hash(
			"name", menuItem2ndLine.name,
			"y", default2ndLine.y,
			"islocal", true,
			"time", 0.25f,
			"easetype", iTween.EaseType.easeOutQuad,
			"oncomplete", (Action) (() =>
			{
				menuItem2ndLine.SetActive( false );
			} ) ) );

		iTween.Stop( menuItem.gameObject );

		// This 0.25 s value tween only delays the slide back, so the item row moves between 0.25 s
		// and 0.5 s after Close, and OnCompleteClose fires at about 0.5 s.
		iTween.ValueTo( menuItem.gameObject, iTween.Hash(
			"name", menuItem.name,
			"from", 0f,
			"to", 1f,
			"time", 0.25f,
			"onupdate", (iTween.OnUpdateDelegate) ( ( float value ) =>
			{
			} ),
			"oncomplete", (Action)(() =>
			{
				// 開く操作でcompleteが呼ばれると止めてしまうので、ここから動かす
				iTween.MoveTo( menuItem.gameObject, iTween.Hash(
					"name", ITClose,
					"x", itemBasePosition.x,
					"islocal", true,
					"time", 0.25f,
					"easetype", iTween.EaseType.easeInCirc,
					"oncomplete", "OnCompleteClose",
					"oncompletetarget", gameObject
				) );
			} ) ) );

		if ( menuIcon.transform.eulerAngles.z != 0 )
		{
			// Snapping to 180 first makes the 180-degree add land at 0 even when an open rotation
			// was cut short.
			menuIcon.transform.localRotation = Quaternion.Euler( 0.0f, 0.0f, 180.0f );

			iTween.RotateAdd( menuIcon.gameObject, iTween.Hash(
				"z", 180.0f,
				"islocal", true,
				"time", 0.25f,
				"easetype", iTween.EaseType.easeOutQuad
			) );
		}

		isMoving = true;

		if ( playSE )
		{
			Singleton<SoundManager>.I.Play( SoundManager.SE.off, false );
		}
	}

	private void OnCompleteOpen()
	{
		isOpen = true;
		isMoving = false;

		iTween.Stop( menuIcon.gameObject );
		menuIcon.transform.localRotation = Quaternion.Euler( 0.0f, 0.0f, 180.0f );
	}

	private void OnCompleteClose()
	{
		isOpen = false;
		isMoving = false;

		iTween.Stop( menuIcon.gameObject );
		menuIcon.transform.localRotation = Quaternion.identity;

		if ( m_OnPostClose != null )
		{
			m_OnPostClose();
		}
	}

	#endregion

	#endregion

	public void StopScreenOut()
	{
		iTween.StopByName( gameObject, ITScreenOut );
	}

	public void ScreenOut( float time )
	{
		// Closes silently first so the menu leaves the screen folded. A time of 0 places it at
		// once instead of tweening, and ScreenIn follows the same rule.
		Close( false );

		StopScreenOut();

		if ( time == 0f )
		{
			Vector3 localPos = gameObject.transform.localPosition;
			localPos.x = ScreenOutWidth;
			gameObject.transform.localPosition = localPos;
		}
		else
		{
			iTween.MoveTo( gameObject, iTween.Hash(
				"name", ITScreenOut,
				"x", ScreenOutWidth,
				"islocal", true,
				"time", time,
				"easetype", iTween.EaseType.easeOutQuad
			) );
		}
	}

	public void StopScreenIn()
	{
		iTween.StopByName( gameObject, ITScreenIn );
	}

	public void ScreenIn( float time )
	{
		StopScreenIn();

		if ( time == 0f )
		{
			Vector3 localPos = gameObject.transform.localPosition;
			localPos.x = ScreenInWidth;
			gameObject.transform.localPosition = localPos;
		}
		else
		{
			iTween.MoveTo( gameObject, iTween.Hash(
				"name", ITScreenIn,
				"x", ScreenInWidth,
				"islocal", true,
				"time", time,
				"easetype", iTween.EaseType.easeOutQuad
			) );
		}
	}

	public void SetEndX( float endX )
	{
		this.endX = endX;
	}

	/// <summary>
	/// ギャラリーモードの見た目に切り替える
	/// </summary>
	/// <param name="isGalleryMenu"></param>
	public void ChangeSliderMenuMode( bool isGalleryMenu )
	{
		odekakeButton.SetActive( !isGalleryMenu );
		changeBasementButton.SetActive( !isGalleryMenu );
		cityWalkLabel.SetActive( !isGalleryMenu );

		galleryRoomListButton.SetActive( isGalleryMenu );
		exitGalleryButton.SetActive( isGalleryMenu );
		roomWalkLabel.SetActive( isGalleryMenu );
	}

	/// <summary>
	/// 一括ビルドボタンの表示制御
	/// </summary>
	protected void Update()
	{
		// The button is touched only on a change of state. m_isActiveAllBuild starts true, so the
		// first frame with no completed building hides the button, and after that it flips only
		// when ExistsConstructCompletedBuilding changes.
		if ( Singleton<TownManager>.I.Data == null )	{ return; }

		// 状態に変化がなければ何もしない
		if ( m_isActiveAllBuild == Singleton<TownManager>.I.Data.ExistsConstructCompletedBuilding() )	{ return; }

		m_isActiveAllBuild = !m_isActiveAllBuild;

		allBuildButton.SetActive( m_isActiveAllBuild );
	}
}
