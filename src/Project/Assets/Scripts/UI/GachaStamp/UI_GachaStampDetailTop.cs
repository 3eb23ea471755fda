/*
 * Shows the top page of a stamp card: one sheet for the current page, the description, and a
 * detail button and a list button whose layout depends on the page count. Setup replaces any sheet
 * left from an earlier call, then places the buttons. OnButton routes clicks by GameObject name to
 * the OnButtonList and OnButtonWebView callbacks, which the owner assigns.
 */
using System ;
using UnityEngine;
using System.Collections.Generic;

public class UI_GachaStampDetailTop : MonoBehaviour 
{
	#region Field
	[SerializeField]
	private Transform	m_ItemRoot				= null	 ;		// シートアイテムのルート
	[SerializeField]
	private UILabel		m_DetailLabel			= null	 ;		// 概要表示ラベル
	[SerializeField]
	public UIButton		m_ButtonDetail			= null ;		// 詳細ボタン
	[SerializeField]
	public UIButton		m_ButtonList			= null ;		// 一覧ボタン

	private GachaStampModel							m_GachaStampData	= null ;	// ガチャスタンプ
	private UI_GachaStampListItem					m_GachaSheet		= null ;

	public Action									OnButtonList ;		// 一覧ボタン押下
	public Action									OnButtonWebView ;	// 詳細ボタン押下
	#endregion

	#region Method
	// 初期化
	public void Setup( GachaStampModel data )
	{
		m_GachaStampData = data ;

		//	スタンプシートを作り直し
		if( m_GachaSheet != null )
		{
			Destroy( m_GachaSheet.gameObject ) ;
		}
		m_GachaSheet = CreateGachaStampListItem();

		//	説明文章
		m_DetailLabel.text = m_GachaStampData.description ;
		// CurrentPage is 1-based while sheet pages are 0-based, so CurrentPage 2 opens page index
		// 1.
		m_GachaSheet.Open( m_GachaStampData, m_GachaStampData.CurrentPage - 1, false );

		// When every stamp fits on one page there is nothing to list, so the list button is hidden
		// and the detail button is centered at x 0; otherwise the two buttons sit at x -170 and
		// 170.
		if( m_GachaStampData.countPerPage >= m_GachaStampData.stamps.Count )
		{
			//		一覧ボタンを非表示にしてスタンプシートと、詳細ボタンをセンターにする
			m_ButtonList.gameObject.SetActive(false);
			m_ButtonDetail.transform.localPosition = new Vector3(0, -300, 0);
		}
		else
		{
			//	ボタン位置修正
			m_ButtonList.gameObject.SetActive(true);
			m_ButtonList.transform.localPosition = new Vector3( 170, -300, 0 );
			m_ButtonDetail.transform.localPosition = new Vector3( -170, -300, 0 ) ;
		}
	}


	public void Open()
	{

	}
	#region Command
	//	全体仕切り
	public void OnButton( GameObject obj )
	{
		// Routing relies on exact object names: a renamed button falls through with no action, and
		// unset callbacks are skipped.
		switch( obj.name )
		{
		case "List Button":
			if( OnButtonList != null )
			{
				OnButtonList();
			}
			break;

		case "Web View Button":
			if( OnButtonWebView != null )
			{
				OnButtonWebView();
			}
			break ;
		}
	}
	#endregion

	#region Create

	/// <summary>
	/// リストアイテム作成
	/// </summary>
	private UI_GachaStampListItem CreateGachaStampListItem()
	{
		GameObject				itemObj			= GameObject.Instantiate( Resources.Load("UI/Prefabs/Gacha/UI_GachaStampListItem") ) as GameObject ;
		itemObj.transform.parent				= m_ItemRoot;
		itemObj.transform.localPosition			= Vector3.zero ;
		itemObj.transform.localScale			= Vector3.one ;

		UI_GachaStampListItem	listItem	= itemObj.GetComponent<UI_GachaStampListItem>() ;

		return listItem ;
	}
	#endregion
	#endregion
}
