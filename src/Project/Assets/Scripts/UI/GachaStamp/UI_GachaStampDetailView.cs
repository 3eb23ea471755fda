/*
 * Switches a stamp detail screen between a top page and a sheet list page. Open sets up both pages
 * from the same model, wires the top page's buttons and starts on the top page. m_CurrentView
 * records which page is shown, so the shared button handler either goes back from the list to the
 * top or, from the top, reports closing through m_OnClose.
 */
using UnityEngine;

public class UI_GachaStampDetailView : MonoBehaviour
{
	#region Enum
	public enum ViewMode
	{
		TOP,	//	TOPページ
		LIST,	//	シート一覧

		MAX
	}
	#endregion

	#region Field
	[SerializeField]
	private UI_GachaStampDetailTop		m_GachaDetailTop	 ;		// 詳細画面TOP
	[SerializeField]
	private UI_GachaStampDetailList		m_GachaDetailList	 ;		// 詳細画面LIST

	public System.Action				m_OnClose			;		// 閉じた場合のコールバック

	private ViewMode					m_CurrentView		= ViewMode.TOP ;
	#endregion


	#region Method
	//	パブリックメソッド
	public void Open( GachaStampModel stampInfo )
	{
		//	TOPページ
		m_GachaDetailTop.Setup( stampInfo );
		m_GachaDetailTop.OnButtonList = delegate() {
			//	一覧表示
			OpenListView();
		};

		m_GachaDetailTop.OnButtonWebView = delegate() {
			//	ダイレクトにWebView開く
			Singleton<NotificationManager> .I.Open( NetworkManager.APP_HOST + stampInfo.newsUrl2 ) ;
		};

		//	一覧ページ
		m_GachaDetailList.Setup( stampInfo );

		OpenTopView();
	}


	private void OpenTopView()
	{
		m_CurrentView = ViewMode.TOP ;
		m_GachaDetailTop.gameObject.SetActive( true ) ;
		m_GachaDetailList.gameObject.SetActive( false ) ;
		m_GachaDetailTop.Open();
	}

	private void OpenListView()
	{
		m_CurrentView = ViewMode.LIST ;
		m_GachaDetailTop.gameObject.SetActive( false ) ;
		m_GachaDetailList.gameObject.SetActive( true ) ;
		m_GachaDetailList.Open();
	}

	private void Close()
	{
		if( m_OnClose != null )
		{
			m_OnClose() ;
		}
	}



	#region Command
	//	全体仕切り
	private void OnButton( GameObject buttonObj )
	{
		switch( m_CurrentView )
		{
		case ViewMode.TOP:
			Close() ;
			break ;

		case ViewMode.LIST:
			OpenTopView() ;
			break ;
		}
	}
	#endregion
	#endregion
}
