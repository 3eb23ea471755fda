/*
 * Hosts the museum screen and owns the single submenu shown inside it. Open stores the close
 * callback that submenus call from their return buttons. OpenImp then resets the layout, shows the
 * global top and bottom menus, creates the museum top menu and runs the tutorial check. Submenus
 * register themselves through CurrentMenu, and Close destroys whichever one is current. The story
 * viewer's category data and the last event-list page are kept here, so they survive while
 * submenus are destroyed and recreated.
 */
using System.Collections;
using UnityEngine;
using System;

public class UI_Museum : UIController
{
	//共通
	GameObject current_menu;
	public UISprite spriteFade;

	//アクセサ
	/// <summary>
	/// 現在表示されているメニューGameObject
	/// </summary>
	public GameObject CurrentMenu
	{
		set{ current_menu = value; }
		get{ return this.current_menu; }
	}

	/// <summary>
	/// Holds the top menu prefab instance created in OpenImp.
	/// </summary>
	GameObject m_MuseumTopMenu;
	public System.Action m_onClos;
	/// <summary>
	/// The category list fills this on its first successful load and reuses it afterwards. Null
	/// means the data has not been fetched yet.
	/// </summary>
	public MuseumStoryViewerTopModel.Param resultStoryViewerTopModel = null;

	public void Open( System.Action onClos )
	{
		this.m_onClos = onClos;
		StartCoroutine( OpenImp() );
	}

	IEnumerator OpenImp()
	{	
		//初期化
		this.gameObject.transform.localPosition = Vector3.zero;
		this.gameObject.transform.localScale = Vector3.one;
		this.spriteFade.gameObject.SetActive( false );
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		Singleton<OutGameManager>.I.Menu.OpenTopMenu();

		//TopMenu
		{
			this.m_MuseumTopMenu = Instantiate( Resources.Load( "UI/Prefabs/Museum/UI_MuseumTopMenu" ) ) as GameObject;
			UI_MuseumTopMenu temp_menu = this.m_MuseumTopMenu.GetComponent<UI_MuseumTopMenu>();

			temp_menu.Open( this );
		}

		//チュートリアルチェック
		OpenTutorial();

		yield return new WaitForEndOfFrame();
	}

	public override void Close()
	{
		if( this.current_menu != null ) {
			Destroy( this.current_menu.gameObject );
			this.current_menu = null;
		}
	}

	/// <summary>
	/// Holds the event-list page that was showing when an event was chosen. It starts at 1.
	/// </summary>
	public int museumStoryViewerEventListOffset = 1;


	UI_SimpleTalk m_SimpleTalk = null;

	void OpenTutorial()
	{
		// Runs only while the theater-appear tutorial flag is set.
		if( Singleton<GlobalDataManager>.I.tutorialMuseumTheaterAppear == false ) return;

		UI_SimpleTalk temp_simple_talk = CreateSimpleTalk( Singleton<UIManager>.I.SystemGUIParent );
		
		UI_SimpleTalk.OpenInfo temp_open_info = new UI_SimpleTalk.OpenInfo();
		// The talk background is black at 70% opacity.
		temp_open_info.m_ColorBG = new Color( 0f, 0f, 0f, 0.7f );

		UI_SimpleTalk.PageInfo temp_page;

		{
			temp_page = new UI_SimpleTalk.PageInfo();
			temp_page.m_Body = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.MUSEUM_SIMPLE_TALK_1 );
			temp_page.SetCharacter( CardModel.Param.NPCIndex.Fumnir );
			temp_open_info.m_PageInfos.AddRange( new UI_SimpleTalk.PageInfo[]{ temp_page } );
		}

		{
			temp_page = new UI_SimpleTalk.PageInfo();
			temp_page.m_Body = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.MUSEUM_SIMPLE_TALK_2 );
			temp_page.SetCharacter( CardModel.Param.NPCIndex.Fumnir );
			temp_open_info.m_PageInfos.AddRange( new UI_SimpleTalk.PageInfo[]{ temp_page } );
		}

		// When both pages have been read, this marks the museum tutorial as ended, removes the
		// talk and calls OpenDescription.
		temp_simple_talk.Open( temp_open_info, () => {
			Singleton<TownManager>.I.MuseumTutorilEnd();

			DestroySimpleTalk();

			OpenDescription();
		});
	}

	UI_SimpleTalk CreateSimpleTalk( GameObject parent )
	{
		// Destroys any earlier talk first, so at most one exists and m_SimpleTalk points to it.
		DestroySimpleTalk();
		GameObject tempObject = Instantiate( Resources.Load( "UI/Prefabs/UI_SimpleTalk" ) ) as GameObject;
		tempObject.transform.parent = parent.transform;
		tempObject.transform.localScale = Vector3.one;
		m_SimpleTalk = tempObject.GetComponent<UI_SimpleTalk>();

		return m_SimpleTalk;
	}

	void DestroySimpleTalk()
	{
		if( m_SimpleTalk != null ) {
			Destroy( m_SimpleTalk.gameObject );
			m_SimpleTalk = null;
		}
	}

	void OpenDescription()
	{
	}
}
