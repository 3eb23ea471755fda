/*
 * Lets the player pick a page with one number drum per digit of the total page count and reports
 * the choice through a callback. Open clears old drums, then Setup clones the hidden template drum
 * once per digit, listens to each drum for changes, and shows the total and current page. Each
 * drum change, as well as each Close and OK press, reads the drums back into a page number clamped
 * to 1 through the total. Both buttons pass that number to the callback with an OK flag and then
 * destroy the drums.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_PresentPageJump : MonoBehaviour {

	[SerializeField]
	private GameObject m_OriginalDrumRoll;		//!< スロットの回転の元.
	[SerializeField]
	private Transform m_RollRoot;
	[SerializeField]
	private UIGrid m_Grid;
	[SerializeField]
	private UILabel m_CurrentPageLabel;
	[SerializeField]
	private UILabel m_TotalPageLabel;
	[SerializeField]
	private Transform m_LeftArrowTrs;
	[SerializeField]
	private Transform m_RightArrowTrs;

	// インナーデータ.
	private OnClose m_OnClose;		//!< 閉じるときに.
	/// <summary>
	/// Holds the drums in creation order, highest digit first; ParseCurrentPage relies on the last
	/// entry being the ones digit.
	/// </summary>
	private List<UI_NumberDrumRoll> m_RollList = new List<UI_NumberDrumRoll>();
	private int m_TotalPage;		//!< 総ページ数.

	
	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		m_OriginalDrumRoll.gameObject.TrySetActive(false);
	}

	/// <summary>
	/// ページ数を元に開く.
	/// </summary>
	/// <param name="currentPage"></param>
	/// <param name="totalPage"></param>
	/// <param name="onClose"></param>
	public void Open(int currentPage, int totalPage, OnClose onClose)
	{
		// Destroys drums left from a previous Open so a second Open does not add a second set.
		Reset();

		m_OnClose = onClose;
		Setup(currentPage, totalPage);
	}

	/// <summary>
	/// ページ数を元にスロットをセットアップ.
	/// </summary>
	/// <param name="currentPage"></param>
	/// <param name="totalPage"></param>
	private void Setup(int currentPage, int totalPage)
	{
		int digit = Util.Digit(totalPage);
		int currentDigit = Util.Digit(currentPage);

		m_LeftArrowTrs.SetParent(m_RollRoot, false);
		// i counts down from the digit count, so the first drum is the highest digit. Only that
		// drum is capped by DigitValue(totalPage, i); the others run 0 to 9, and drums above the
		// current page's digit count start at 0.
		for(int i = digit; i > 0; --i) {
			GameObject obj = (GameObject)GameObject.Instantiate(m_OriginalDrumRoll);
			obj.transform.SetParent(m_RollRoot, false);
			obj.TrySetActive(true);

			UI_NumberDrumRoll drumRoll = obj.GetComponent<UI_NumberDrumRoll>();
			int maxNum = (i == digit) ? Util.DigitValue(totalPage, i) : 9;
			int currentNum = (currentDigit < i) ? 0 : Util.DigitValue(currentPage, i);
			drumRoll.Setup(currentNum, 0, maxNum, 1, -1);
			drumRoll.AddListener(OnChangeValue);
			m_RollList.Add(drumRoll);
		}
		m_RightArrowTrs.SetParent(m_RollRoot, false);
		m_Grid.Reposition();

		SetTotalPage(totalPage);
		SetCurrentPage(currentPage);
	}

	private void Reset()
	{
		for(int i = 0; i < m_RollList.Count; ++i) {
			UI_NumberDrumRoll drumRoll = m_RollList[i];
			GameObject.DestroyImmediate(drumRoll.gameObject);
		}
		m_RollList.Clear();
	}


	void SetTotalPage(int totalPage)
	{
		m_TotalPage = totalPage;
		m_TotalPageLabel.text = totalPage.ToString();
	}

	void SetCurrentPage(int currentPage)
	{
		m_CurrentPageLabel.text = currentPage.ToString();
	}

	int ParseCurrentPage()
	{
		int currentPage = 0;
		int digit = 1;
		for(int i = m_RollList.Count - 1; i >= 0; --i) {
			UI_NumberDrumRoll drumRoll = m_RollList[i];
			currentPage += drumRoll.GetCurrentValue() * digit;
			digit *= 10;
		}
		// Clamping handles impossible combinations: with a total of 123 and drums reading 1, 5, 0
		// the sum is 150, which is returned as 123; all zeros gives 0, returned as 1.
		return Mathf.Max(1, Mathf.Min(currentPage, m_TotalPage));
	}

	void OnChangeValue(int value)
	{
		int currentPage = ParseCurrentPage();
		SetCurrentPage(currentPage);
	}

	/// <summary>
	/// 閉じるの時.
	/// </summary>
	/// <param name="button"></param>
	public void OnClickClose(GameObject button)
	{
		if (m_OnClose != null) {
			m_OnClose(false, ParseCurrentPage()); ;
		}
		Reset();
	}

	public void OnClickOK(GameObject button)
	{
		if (m_OnClose != null) {
			m_OnClose(true, ParseCurrentPage());
		}
		Reset();
	}


	/// <summary>
	/// 閉じるデリゲート.
	/// </summary>
	public delegate void OnClose(bool isOK, int selectPage);
}
