/*
 * Tracks a one-based current page over a fixed item count and keeps the current-page and
 * total-page labels in step with it. Setup derives the page count, stores the callback and clamps
 * the starting page. Prev/next clicks and SetPage with notify go through ChangePage, which calls
 * the stored callback only when the clamped page really changes. SetActiveTouch can block the two
 * click handlers, and OnDestroy drops the callback.
 */
using UnityEngine;

public class UI_Pager : MonoBehaviour
{
	[SerializeField] private UILabel m_CurrentPageLabel;
	[SerializeField] private UILabel m_TotalPageLabel;
	
	public int CurrentPage { get; private set; }
	public int TotalPage { get; private set; }
	public int PerPageCount { get; private set; }
	public int TotalCount { get; private set; }
	private System.Action<int> m_OnChangePage;
	
	private bool m_IsActiveTouch = true;

	public int StartIndex{
		get{
			// Zero-based index of the first item on the current page; with 10 per page, page 3
			// gives 20.
			return PerPageCount * ( CurrentPage - 1);
		}
	}

	public int CurrentPageMax {
		get {
			// Exclusive end index capped by the item count; 25 items at 10 per page on page 3
			// gives min(30, 25) = 25.
			return Mathf.Min (StartIndex + PerPageCount, TotalCount);
		}
	}

	public void SetActiveTouch(bool isActive)
	{
		m_IsActiveTouch = isActive;
	}
	
	public void Setup(int totalCount, int perPageCount, int currentPage, System.Action<int> onChangePage)
	{
		// Ceiling division that never drops below one page: 25 items at 10 per page gives (24 /
		// 10) + 1 = 3, and 0 items gives (0 / 10) + 1 = 1.
		TotalPage = ( Mathf.Max( totalCount - 1, 0 ) / perPageCount ) + 1;
		PerPageCount = perPageCount;
		TotalCount = totalCount;
		
		m_TotalPageLabel.text = TotalPage.ToString();
		UpdateCurrentPage( currentPage );
		
		m_OnChangePage = onChangePage;
	}
	
	public void SetPage(int page, bool isNeedNotify)
	{
		if(isNeedNotify)
		{
			ChangePage( page );
		}
		else
		{
			// Without notify the page and label move but the callback is not called.
			UpdateCurrentPage( page );
		}
	}
	
	private void ChangePage(int page)
	{
		int currentPage = CurrentPage;
		UpdateCurrentPage( page );
		
		// Compares against the page from before clamping, so Prev on page 1 clamps back to 1 and
		// fires nothing.
		if(currentPage != CurrentPage)
		{
			if(m_OnChangePage != null)
				m_OnChangePage( CurrentPage );
		}
	}
	
	private void UpdateCurrentPage(int page)
	{
		// Clamped to 1..TotalPage, so the label can never show page 0 or a page past the end.
		CurrentPage = Mathf.Clamp( page, 1, TotalPage );
		m_CurrentPageLabel.text = CurrentPage.ToString();
	}
	
	private void OnClickPrev(GameObject obj)
	{
		if (!m_IsActiveTouch)
			return;
		
		ChangePage( CurrentPage - 1 );
	}
	
	private void OnClickNext(GameObject obj)
	{
		if (!m_IsActiveTouch)
			return;
		
		ChangePage( CurrentPage + 1 );
	}
	
	private void OnDestroy()
	{
		m_OnChangePage = null;
	}
}
