/*
 * Builds a scrollable column that holds one UI_GachaStampListItem sheet per page of a
 * GachaStampModel. Setup stores the model and rebuilds the column, destroying earlier sheets
 * first. Open only resets the scroll position, so Setup must run before it for any content to
 * exist.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_GachaStampDetailList : MonoBehaviour 
{
	#region Field
	/// <summary>
	/// Vertical distance, in local units, between two stacked sheets.
	/// </summary>
	private const float SHEET_OFFSET_Y = 560f ;

	[SerializeField]
	public Transform m_Root;
	[SerializeField]
	public UIScrollView m_ScrollView;
	[SerializeField]
	public UIPanel m_Panel;

	private GachaStampModel										m_GachaStampData		= null ;		// ガチャスタンプ
	private List<UI_GachaStampListItem>		m_GachaSheetList		= new List<UI_GachaStampListItem>() ;	//	シートリスト
	#endregion

	#region Method
	// 初期化
	public void Setup( GachaStampModel data )
	{
		m_GachaStampData = data ;
		CreateGachaStampListItems( ) ;
	}

	// 開く
	public void Open()
	{
		m_ScrollView.ResetPosition() ;
	}


	/// <summary>
	/// ガチャシートのリスト生成
	/// </summary>
	private void CreateGachaStampListItems()
	{
		//	今表示されてるリストを消す
		ClearListItems();

		// 上から順にページ番号の小さいシートを並べていく
		for( int i = m_GachaStampData.MaxPage, page = 0; i > 0 ; --i, ++page )
		{
			//	リスト作成
			UI_GachaStampListItem	item	= CreateGachaStampListItem() ;
			item.Open( m_GachaStampData, page , false );
			item.gameObject.transform.localPosition = new Vector3( 0, -( page * SHEET_OFFSET_Y ), 0 ) ;

			//	リストに入れる
			m_GachaSheetList.Add( item );
		}
	}

	/// <summary>
	/// リスト削除
	/// </summary>
	private void ClearListItems()
	{
		for( int i = 0 ; i < m_GachaSheetList.Count ; ++i )
		{
			Destroy( m_GachaSheetList[i].gameObject ) ;
		}

		m_GachaSheetList.Clear() ;
	}

	/// <summary>
	/// リストアイテム作成
	/// </summary>
	private UI_GachaStampListItem CreateGachaStampListItem()
	{
		// Each sheet is parented under m_Root with unit scale; the caller sets its position.
		GameObject				itemObj			= GameObject.Instantiate( Resources.Load("UI/Prefabs/Gacha/UI_GachaStampListItem") ) as GameObject ;
		itemObj.transform.parent				= m_Root;
		itemObj.transform.localScale			= Vector3.one ;

		UI_GachaStampListItem	listItem	= itemObj.GetComponent<UI_GachaStampListItem>() ;

		return listItem ;
	}
	#endregion
}
