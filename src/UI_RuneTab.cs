/*
 * Shows a paged list of rune items, one row per distinct cId, inside a scroll panel. Open keeps
 * only rune-group items, gives the nested PagerInfo the entry and row counts, and builds the first
 * page. PagerInfo's next and prev events then rebuild the rows whenever the page changes. Building
 * a page loads that page's textures asynchronously, and only when they arrive are row prefabs
 * created, laid out top to bottom and the page buttons re-armed. RefreshItems updates the existing
 * rows in place, without rebuilding them or changing the page.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class UI_RuneTab : MonoBehaviour
{
	[SerializeField] private UIPanel m_PanelItemList	= null;
	[SerializeField] private UILabel m_LabelItemNotFound	= null;

	public Action<ItemModel.Param> OnPushItem;

	/// <summary>
	/// Its UI references must be assigned, because setting CurrentPage, TotalCount or TotalRowCount
	/// writes to its labels and buttons.
	/// </summary>
	public PagerInfo m_PagerInfo = new PagerInfo();

	private Vector3 m_RowPositionOffset = Vector3.up * 210f;
	private List<ItemModel.Param> m_Items = new List<ItemModel.Param>();
	/// <summary>
	/// Live rows keyed by cId, so each cId gets at most one row on a page.
	/// </summary>
	private Dictionary<int, UI_RuneListRow> m_RuneListRows = new Dictionary<int, UI_RuneListRow>();
	/// <summary>
	/// These page button actions are null while a page is loading, so the page buttons do nothing
	/// until the rows for the current page exist.
	/// </summary>
	private Action m_OnPushPageNext;
	private Action m_OnPushPagePrev;
	private Action m_OnPushPageLast;
	private Action m_OnPushPageFirst;

	#region 初期化処理
	public void Open(List<ItemModel.Param> items)
	{
		m_Items = getDisplayItems(items);

		// TotalCount counts entries, while TotalRowCount counts distinct cIds and drives paging:
		// with 10 per page and 23 distinct cIds there are 3 pages, however many entries there are.
		m_PagerInfo.TotalCount = m_Items.Count;
		// Set before CurrentPage so that PageMax is already current when the CurrentPage setter
		// decides which page buttons to enable.
		m_PagerInfo.TotalRowCount = getRowCount(m_Items);
		m_PagerInfo.CurrentPage = 0;
		// PageLast and PageFirst raise these same events, so every page change rebuilds the rows
		// from scratch.
		m_PagerInfo.OnPageNext = _ => CreateItems();
		m_PagerInfo.OnPagePrev = _ => CreateItems();

		// With no runes no load is started, so the old rows are destroyed here directly and the
		// not-found label is shown instead.
		if (0 < m_Items.Count)
		{
			m_LabelItemNotFound.gameObject.SetActive(false);
			CreateItems();
		}
		else
		{
			foreach (var row in m_RuneListRows)
			{
				Destroy(row.Value.gameObject);
			}
			m_RuneListRows.Clear();
			m_LabelItemNotFound.gameObject.SetActive(true);
		}
	}

	private List<ItemModel.Param> getDisplayItems(List<ItemModel.Param> items)
	{
		return items.Where(w => w.CategoryGroup_ == ItemModel.Param.CategoryGroup.Rune).ToList();
	}

	private int getRowCount(List<ItemModel.Param> items)
	{
		items = getDisplayItems(items);
		return items.Select(w => w.cId).Distinct().Count();
	}

	private List<ItemModel.Param> getRangeItems(PagerInfo pager, List<ItemModel.Param> items)
	{
		items = getDisplayItems(items);
		// Distinct keeps first-occurrence order, so pages follow the order in which each cId first
		// appears.
		var list = items.Select(w => w.cId).Distinct().ToList();

		var allCount = list.Count;
		// The clamps keep GetRange in bounds: with 23 cIds and 10 per page, page 2 gives start 20
		// and count 3, and page 3 gives start 23 and count 0, which is an empty page.
		var startIndex = Mathf.Min(pager.CurrentPage * pager.CountPerPage, allCount);
		var cnt = Mathf.Min(pager.CountPerPage, allCount - startIndex);
		var cIdRange = list.GetRange(startIndex, cnt);

		// Returns every entry of the selected cIds, so a row receives all of its entries.
		return items.Where(w => cIdRange.Contains(w.cId)).ToList();
	}

	private void CreateItems()
	{
		foreach (var row in m_RuneListRows)
		{
			Destroy(row.Value.gameObject);
		}
		m_RuneListRows.Clear();

		// Disarms the page buttons until the load callback re-arms them, so they cannot start
		// another rebuild while this one is loading.
		m_OnPushPageNext	= null;
		m_OnPushPagePrev	= null;
		m_OnPushPageLast	= null;
		m_OnPushPageFirst	= null;

		Util.ClearPanelScroll(m_PanelItemList, Vector3.zero);

		var items = getRangeItems(m_PagerInfo, m_Items);

		LoadResouces(items, textures =>
		{
			// The load can finish after the panel has been destroyed, and Unity's null comparison
			// catches that, so nothing is built.
			if (m_PanelItemList == null)
			{
				return;
			}

			foreach (var it in items)
			{
				var cId = it.cId;
				// すでに存在する場合は、生成を無視する
				if (m_RuneListRows.ContainsKey(cId))
				{
					continue;
				}

				// 行を追加
				var instance = Instantiate(Resources.Load("UI/Prefabs/UI_RuneListRow")) as GameObject;
				// Assigning parent keeps the world transform, so the local scale is reset to one
				// afterwards and the row takes on the panel's scale.
				instance.transform.parent = m_PanelItemList.transform;
				instance.transform.localScale = Vector3.one;
				UI_RuneListRow com = instance.GetComponent<UI_RuneListRow>();
				// Each row gets its cId together with the page's full entry list and the textures
				// keyed by image path.
				com.SetItems(cId, items, textures);
				com.OnPushItem = OnPushItemInRow;

				m_RuneListRows.Add(cId, com);
			}

			// レイアウトを調整する
			ResetLayout();

			m_OnPushPageNext	= () => m_PagerInfo.PageNext();
			m_OnPushPagePrev	= () => m_PagerInfo.PagePrev();
			m_OnPushPageLast	= () => m_PagerInfo.PageLast();
			m_OnPushPageFirst	= () => m_PagerInfo.PageFirst();
		});
	}

	/// <summary>
	/// Stacks rows downward from m_RowPositionOffset: with row heights 100 and 150, the rows sit at
	/// y 210 and 110, and a third row would start at y -40.
	/// </summary>
	public void ResetLayout()
	{
		Vector3 offset = Vector3.zero;
		foreach (var cell in m_RuneListRows)
		{
			cell.Value.transform.localPosition = m_RowPositionOffset + offset;
			offset += Vector3.down * cell.Value.getHeight();
		}
	}
	#endregion

	#region アイテム更新処理
	/// <summary>
	/// Reuses the current rows and page, so the pager counts are not recomputed and no row is added
	/// or removed.
	/// </summary>
	public void RefreshItems(List<ItemModel.Param> items)
	{
		m_Items = getDisplayItems(items);

		foreach (var row in m_RuneListRows)
		{
			row.Value.RefreshItems(m_Items);
		}

		// サイズが変更していることがあるので、レイアウトを更新する
		ResetLayout();
	}
	#endregion

	#region コールバック関連
	// イベントプッシュ処理
	private void OnPushItemInRow(ItemModel.Param item)
	{
		if (OnPushItem != null)
		{
			OnPushItem(item);
		}
	}
	#endregion

	#region 終了処理
	public void Close()
	{
	}
	#endregion

	#region 共通処理
	/// <summary>
	/// Loads one texture per item image path and passes a path-to-texture dictionary to onComplete.
	/// On a load error, a Yes/No dialog either retries the whole load with the same items and
	/// callback or moves to the Fatal out-game scene, in which case onComplete is not called.
	/// </summary>
	private void LoadResouces(List<ItemModel.Param> items, Action<Dictionary<string, Texture2D>> onComplete)
	{
		var paths = items.Select(w => w.GetImagePath()).ToList();

		ResourceManager.I.LoadAsyncRequest(paths, this, delegate(AssetsModel assets)
		{
			if (assets.Error != global::App.Network.Error.None)
			{
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, delegate(Dialog.Result sel)
				{
					if (sel == Dialog.Result.Yes)
					{
						LoadResouces(items, onComplete);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
			else
			{
				var dict = new Dictionary<string, Texture2D>();
				foreach (var path in paths)
				{
					dict.Add(path, assets.results[path].asset as Texture2D);
				}
				onComplete(dict);
			}
		}, true, false, true);
	}
	#endregion

	#region コールバック
	#region OnButton
	private void OnButton(GameObject buttonObj)
	{
		// Unrecognized button names fall through to default and page forward like "Button Page +",
		// and each branch does nothing while its action is null.
		switch (buttonObj.name)
		{
			case "Button Page +": // ページネーション
			default:
				if (m_OnPushPageNext != null)
				{
					m_OnPushPageNext();
				}
				break;

			case "Button Page -":
				if (m_OnPushPagePrev != null)
				{
					m_OnPushPagePrev();
				}
				break;

			case "Button Page Last":
				if (m_OnPushPageLast != null)
				{
					m_OnPushPageLast();
				}
				break;

			case "Button Page First":
				if (m_OnPushPageFirst != null)
				{
					m_OnPushPageFirst();
				}
				break;
		}
	}
	#endregion
	#endregion

	/// <summary>
	/// Page state and the paging controls it drives; because it is serialized through the outer
	/// public field, its UI references can be set in the inspector.
	/// </summary>
	[System.Serializable]
	public class PagerInfo
	{
		public UILabel m_LabelPage			= null;
		public UILabel m_LabelPageTotal		= null;
		public UIButton m_ButtonPageP		= null;
		public UIButton m_ButtonPageM		= null;
		public UIButton m_ButtonPageLast	= null;
		public UIButton m_ButtonPageFirst	= null;
		public UILabel m_LabelCount			= null;

		public TweenPosition m_ButtonTweenRight	= null;
		public TweenPosition m_ButtonTweenLeft	= null;

		/// <summary>
		/// PageMax and the row range both divide or multiply by this value, so it must be above
		/// zero.
		/// </summary>
		public int CountPerPage = 10;

		private int		m_CurrentPage = 0;
		private int		m_TotalCount = 0;
		private int		m_TotalRowCount = 0;

		public Action<int> OnPageNext;
		public Action<int> OnPagePrev;

		public int CurrentPage
		{
			get{ return m_CurrentPage; }
			// Enables next and last only below the final page, and prev and first only above page
			// 0. The colliders follow the same flags so that disabled buttons are not hit by
			// input, and the tweens on the next and prev buttons are toggled with them and rewound
			// to the start.
			set
			{
				m_CurrentPage = value;
				SetPageLabel();

				bool isNext = m_CurrentPage < (PageMax - 1);
				bool isPrev = 0 < m_CurrentPage;

				m_ButtonPageP.collider.enabled = m_ButtonPageP.isEnabled = isNext;
				m_ButtonPageM.collider.enabled = m_ButtonPageM.isEnabled = isPrev;
				m_ButtonPageLast.collider.enabled = m_ButtonPageLast.isEnabled = isNext;
				m_ButtonPageFirst.collider.enabled = m_ButtonPageFirst.isEnabled = isPrev;

				var btnTweenNext = m_ButtonPageP.GetComponent<TweenPosition>();
				btnTweenNext.enabled = isNext;
				btnTweenNext.tweenFactor = 0;
				var btnTweenPrev = m_ButtonPageM.GetComponent<TweenPosition>();
				btnTweenPrev.enabled = isPrev;
				btnTweenPrev.tweenFactor = 0;
			}
		}

		public void SetPageLabel()
		{
			// Shown one-based, so page 0 of 3 reads "1/3".
			m_LabelPage.text = string.Format("{0}/{1}", m_CurrentPage + 1, PageMax);
		}

		public int PageMax
		{
			// Ceiling of rows over CountPerPage, and never below 1: 0 or 10 rows give 1, 11 rows
			// give 2, and 23 rows give 3.
			get{ return Mathf.Max(m_TotalRowCount - 1, 0) / CountPerPage + 1; }
		}

		public int TotalCount
		{
			get{ return m_TotalCount; }
			set
			{
				m_TotalCount = value;
				m_LabelCount.text = string.Format("{0}種", m_TotalCount);
			}
		}

		public int TotalRowCount
		{
			get{ return m_TotalRowCount; }
			set
			{
				m_TotalRowCount = value;
				// Only the label is refreshed here; the button states follow the new PageMax the
				// next time CurrentPage is set.
				SetPageLabel();
			}
		}

		public void PageNext()
		{
			if (m_CurrentPage < (PageMax - 1))
			{
				// Increments the field, then assigns through the setter so that the label, buttons
				// and tweens match the new page before OnPageNext runs.
				CurrentPage = ++m_CurrentPage;

				if (OnPageNext != null)
				{
					OnPageNext(m_CurrentPage);
				}
			}
		}

		public void PagePrev()
		{
			if (0 < m_CurrentPage)
			{
				CurrentPage = --m_CurrentPage;

				if (OnPagePrev != null)
				{
					OnPagePrev(m_CurrentPage);
				}
			}
		}

		public void PageLast()
		{
			if (m_CurrentPage < (PageMax - 1))
			{
				// Jumps to the last page but reports it through OnPageNext, just as PageFirst
				// reports through OnPagePrev.
				CurrentPage = PageMax - 1;

				if (OnPageNext != null)
				{
					OnPageNext(m_CurrentPage);
				}
			}
		}

		public void PageFirst()
		{
			if (0 < m_CurrentPage)
			{
				CurrentPage = 0;

				if (OnPagePrev != null)
				{
					OnPagePrev(m_CurrentPage);
				}
			}
		}
	}
}
