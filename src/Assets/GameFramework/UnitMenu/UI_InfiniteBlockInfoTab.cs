/*
 * Shows the restriction info rows ten to a page. Open stores the list, works out the page count
 * and starts on the page holding the last entry flagged as current. CreateItems, the paging base's
 * override, destroys the previous page's rows, resets the panel scroll and creates one prefab row
 * per entry. Each row is placed below the one before it, using the row's measured height. The
 * created rows are kept in m_BlockInfoList so the next page change can destroy them.
 */
using UnityEngine;
using System.Collections.Generic;

//
//  インフィニットマップ　制限情報一覧
//
public class UI_InfiniteBlockInfoTab : UI_InfinitePagingTabBase
{
	private readonly float RowOffset = 140.0f;				// 配置距離
	private readonly int   OnePageMax = 10;						// 1ページに表示できる最大数

	[SerializeField] 
	private UIPanel      m_PanelItemList;
	[SerializeField]
	private UIScrollBar m_ScrollBar;
	private List<UI_InfiniteBlockInfoItem> m_BlockInfoList = new List<UI_InfiniteBlockInfoItem>();				// しばらく保持するでー
	private List<InfiniteTopModel.InfiniteRestrictInfo> m_RestrictInfo = new List<InfiniteTopModel.InfiniteRestrictInfo>();

	public void Open(InfiniteTopModel.Param param)
	{
		m_RestrictInfo = param.restrictStatus;
		// Ceiling division: 23 entries give 23/10+1 = 3 pages, 20 entries give 2, and an empty
		// list gives 0.
		m_PageNum      = ( m_RestrictInfo.Count % OnePageMax <= 0 ? m_RestrictInfo.Count / OnePageMax : m_RestrictInfo.Count / OnePageMax + 1 );
		ChangePage( GetCurrentPageNo() );
	}

	//
	//  項目生成	
	//
	protected override void CreateItems( int page )
	{
		// Old rows must go before the new ones are placed, or both pages would overlap in the
		// panel.
		Clean();
		Util.ClearPanelScroll( m_PanelItemList , Vector3.zero );

		// xOfs holds the vertical position of the first row. For a panel height of 600 it starts
		// at 300 - 70 - 110 = 120.
		float xOfs = m_PanelItemList.height / 2f - RowOffset / 2f;
			  xOfs  -= 110f; //先頭2層分だから
		List<InfiniteTopModel.InfiniteRestrictInfo> items = GetPageItems( page );

		int index = 0;
		for ( int i = 0 ; i < items.Count; i++ )
		{
			// Each row is a fresh instance of the prefab loaded from Resources and parented to the
			// list panel.
			GameObject go   = (GameObject)GameObject.Instantiate( Resources.Load( "UI/Prefabs/InfiniteDungeon/UI_InfiniteBlockInfoItem" ) );
			go.transform.parent        = m_PanelItemList.transform;
			go.transform.localScale    = Vector3.one;
			go.transform.localPosition = new Vector3(0,xOfs,0);

			UI_InfiniteBlockInfoItem item = go.GetComponent<UI_InfiniteBlockInfoItem>();
			item.Setup( items[i] );
			// Kept so that Clean can destroy the row on the next page change.
			m_BlockInfoList.Add( item );

			// pos更新
			xOfs -= item.GetHeight() + 2f;
		}

		// 下から表示なので
		m_PanelItemList.transform.localPosition = new Vector3( 0, 38, 0 );
		m_PanelItemList.gameObject.GetComponent<UIScrollView>().MoveRelative( new Vector3( 0, index * 170 ,0) );	// 下から表示させるので
		m_ScrollBar.value = (float)index / (float)m_RestrictInfo.Count;
	}

	//
	// ページに応じた項目を取得
	//
	List<InfiniteTopModel.InfiniteRestrictInfo> GetPageItems( int page )
	{
		List<InfiniteTopModel.InfiniteRestrictInfo> pageItems = new List<InfiniteTopModel.InfiniteRestrictInfo>();
	
		// Page 2 covers indices 20 to 29, and the loop stops early at the end of the list, so the
		// last page may be short.
		for ( int i = page * OnePageMax; i < page * OnePageMax + OnePageMax; i++ )
		{
			if ( m_RestrictInfo.Count <= i )
			{
				break;
			}
			pageItems.Add( m_RestrictInfo[i] );
		}
		return pageItems;
	}

	//
	//  現在の制限が始まってるゾーンから、ページ番号を算出
	//
	private int GetCurrentPageNo()
	{
		// The last entry with current > 0 wins. With such an entry at index 14 this returns page
		// 1; with none it returns page 0.
		int curIdx = 0;
		for ( int j = 0; j < m_RestrictInfo.Count; j++ )
		{
			if ( m_RestrictInfo[j].current > 0 )
			{
				curIdx = j / OnePageMax;
			}
		}
		return curIdx;
	}
	
	#region [privateメソッド]


	//
	//  クリア	
	//
	private void Clean()
	{
		// The null check skips rows Unity has already destroyed, for example along with their
		// parent.
		for (int i = 0 ; i < m_BlockInfoList.Count; i++)
		{
			if (m_BlockInfoList[i] != null)
			{
				GameObject.Destroy(m_BlockInfoList[i].gameObject);
			}
		}
		m_BlockInfoList.Clear();
	}
	#endregion
}
