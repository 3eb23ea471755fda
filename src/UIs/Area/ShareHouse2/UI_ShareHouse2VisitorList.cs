/*
 * Lists visitor characters that can be invited, 20 per page. Open starts a coroutine that requests
 * the visitor list for the current area, keeps the raw array, applies the saved sort settings and
 * builds the first page. While that runs, m_opening makes the close, sort and page buttons do
 * nothing. Sort filters and orders the raw array into m_items, and UpdatePage rebuilds the item
 * objects for the current page. Choosing an item asks for confirmation and sends the invite; once
 * the result screen closes, the SNS screen reopens on the visitor list tab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Message;

public class UI_ShareHouse2VisitorList : UI_ShareHouseSnsViewBase
{
#region Constant
	const int MaxItemPerPage = 20;
#endregion

	/// <summary>
	/// Holds the filter bits and the sort choice. As a struct it is copied by value, so a change
	/// takes effect only when the modified copy is passed back, as the sort panel callback does.
	/// </summary>
	public struct SortData
	{
		public int filter;

		public enum FilterType
		{
			Have = 1 << 0,
			NoHave = 1 << 1,
			Rarity1 = 1 << 2,
			Rarity2 = 1 << 3,
			Rarity3 = 1 << 4,
			Wall1 = 1 << 5,
			Wall2 = 1 << 6,
			Wall3 = 1 << 7,
			Wall4 = 1 << 8,
			Furniture1 = 1 << 9,
			Furniture2 = 1 << 10,
			Furniture3 = 1 << 11,
			Furniture4 = 1 << 12,
			Floor1 = 1 << 13,
			Floor2 = 1 << 14,
			Floor3 = 1 << 15,
			Floor4 = 1 << 16,
			Wall5 = 1 << 17,
			Furniture5 = 1 << 18,
			Floor5 = 1 << 19,
		}

		public bool GetFilter(FilterType type)
		{
			// Each FilterType value is one bit, so this tests a single flag. For example, filter =
			// 5 has Have (1) and Rarity1 (4) set.
			return (filter&((int)type)) > 0;
		}

		public void SetFilter(FilterType type, bool b)
		{
			if (b)
			{
				filter |= (int)type;
			}
			else if ((filter&((int)type)) > 0)
			{
				// The bit is subtracted only after checking that it is set, so clearing an unset
				// flag leaves filter unchanged. For example, 5 with Rarity1 cleared becomes 1.
				filter -= (int)type;
			}
		}

		public enum SortType
		{
			FavoriteWall,
			FavoriteFloor,
			FavoriteFurniture,
			Rarity,
		}

		public SortType sortType;
		public bool descOrder;
	};

#region Inspector Field
	[SerializeField]
	protected UIScrollView m_visitorList = null;

	[SerializeField]
	protected UI_ShareHouseVisitorItem m_visitorItem = null;

	[SerializeField]
	protected UILabel m_pageText = null;
	[SerializeField]
	protected GameObject m_pageNextButton = null;
	[SerializeField]
	protected GameObject m_pagePrevButton = null;
	[SerializeField]
	protected UI_ShareHouseVisitorSort m_sortPanel = null;
#endregion
#region Public Method
	public void Open(Action onClose, Action onComplete)
	{
		m_onClose = onClose;
		StartCoroutine(_OpenImpl(onComplete));

		// The sort panel starts hidden on each open; OnButtonSort swaps it in place of the list.
		m_sortPanel.gameObject.SetActive(false);
	}
#endregion
#region Protected Method
	protected void OnClose(GameObject button)
	{
		if (m_opening)
		{
			return;
		}

		Util.SafeInvoke(m_onClose);
	}

	protected void OnButtonSort()
	{
		if (m_opening)
		{
			return;
		}

		m_visitorList.gameObject.SetActive(false);
		m_sortPanel.gameObject.SetActive(true);
		// The panel receives the current settings. Its callback stores the returned copy,
		// re-sorts, redraws the page and swaps the list back in.
		m_sortPanel.Open(_sort,
			(dat) =>
			{
				_sort = dat;
				Sort(dat);
				UpdatePage();
				m_visitorList.gameObject.SetActive(true);
				m_sortPanel.gameObject.SetActive(false);
			});
	}

	protected void OnButtonPrevPage()
	{
		if (m_opening)
		{
			return;
		}

		// UpdatePage clamps m_page, so stepping past either end is undone there.
		m_page--;
		UpdatePage();
	}

	protected void OnButtonNextPage()
	{
		if (m_opening)
		{
			return;
		}

		m_page++;
		UpdatePage();
	}
#endregion
	/// <summary>
	/// Static, so every instance shares it and it outlives this one; reopening the list reuses the
	/// last filter and sort.
	/// </summary>
	static SortData _sort;
	Action m_onClose;

	int m_page = 0;
	/// <summary>
	/// Unfiltered server data. m_items is the filtered, sorted view that paging reads.
	/// </summary>
	PeopleItemModel[] m_orgItems;
	PeopleItemModel[] m_items;
	bool m_opening = false;
	readonly List<UI_ShareHouseVisitorItem> m_visitorItems = new List<UI_ShareHouseVisitorItem>();

	public void Sort(SortData dat)
	{
		// Matched by exact string equality; positions 0 to 4 pair with the Wall1–Wall5 bits and
		// likewise with the Furniture and Floor bits.
		var favoriteNames = new[] { "簡約", "可愛", "冷酷", "熱情", "和風" };
		// フィルタ
		List<PeopleItemModel> list = m_orgItems.Where((i) =>
		{
			// A set bit hides matching visitors rather than keeping them; with Have set, owned
			// visitors are dropped. favorites[0], [1] and [2] are checked against the wall,
			// furniture and floor bits respectively.
			if (dat.GetFilter(SortData.FilterType.Have) && i.have)
			{
				return false;
			}
			if (dat.GetFilter(SortData.FilterType.NoHave) && !i.have)
			{
				return false;
			}
			if (dat.GetFilter(SortData.FilterType.Rarity1) && i.rarity == 1)
			{
				return false;
			}
			if (dat.GetFilter(SortData.FilterType.Rarity2) && i.rarity == 2)
			{
				return false;
			}
			if (dat.GetFilter(SortData.FilterType.Rarity3) && i.rarity == 3)
			{
				return false;
			}
			// 好きな壁紙
			if (dat.GetFilter(SortData.FilterType.Wall1) && i.favorites[0] == favoriteNames[0])
			{
				return false;
			}
			if (dat.GetFilter(SortData.FilterType.Wall2) && i.favorites[0] == favoriteNames[1])
			{
				return false;
			}
			if (dat.GetFilter(SortData.FilterType.Wall3) && i.favorites[0] == favoriteNames[2])
			{
				return false;
			}
			if (dat.GetFilter(SortData.FilterType.Wall4) && i.favorites[0] == favoriteNames[3])
			{
				return false;
			}
			if (dat.GetFilter(SortData.FilterType.Wall5) && i.favorites[0] == favoriteNames[4])
			{
				return false;
			}
			// 好きな家具
			if (dat.GetFilter(SortData.FilterType.Furniture1) && i.favorites[1] == favoriteNames[0])
			{
				return false;
			}
			if (dat.GetFilter(SortData.FilterType.Furniture2) && i.favorites[1] == favoriteNames[1])
			{
				return false;
			}
			if (dat.GetFilter(SortData.FilterType.Furniture3) && i.favorites[1] == favoriteNames[2])
			{
				return false;
			}
			if (dat.GetFilter(SortData.FilterType.Furniture4) && i.favorites[1] == favoriteNames[3])
			{
				return false;
			}
			if (dat.GetFilter(SortData.FilterType.Furniture5) && i.favorites[1] == favoriteNames[4])
			{
				return false;
			}
			// 好きな床
			if (dat.GetFilter(SortData.FilterType.Floor1) && i.favorites[2] == favoriteNames[0])
			{
				return false;
			}
			if (dat.GetFilter(SortData.FilterType.Floor2) && i.favorites[2] == favoriteNames[1])
			{
				return false;
			}
			if (dat.GetFilter(SortData.FilterType.Floor3) && i.favorites[2] == favoriteNames[2])
			{
				return false;
			}
			if (dat.GetFilter(SortData.FilterType.Floor4) && i.favorites[2] == favoriteNames[3])
			{
				return false;
			}
			if (dat.GetFilter(SortData.FilterType.Floor5) && i.favorites[2] == favoriteNames[4])
			{
				return false;
			}
			return true;
		}).ToList();
		// With nothing left, m_items becomes empty and the scroll reset below is skipped;
		// UpdatePage then builds no items.
		if (list.Count == 0)
		{
			m_items = new PeopleItemModel[0];
			return;
		}
		// ソート
		int order = (dat.descOrder) ? -1 : 1;
		switch (dat.sortType)
		{
			case SortData.SortType.FavoriteWall:
				list.Sort((a, b) => order * string.CompareOrdinal(a.favorites[0], b.favorites[0]));
				break;
			case SortData.SortType.FavoriteFloor:
				list.Sort((a, b) => order * string.CompareOrdinal(a.favorites[2], b.favorites[2]));
				break;
			case SortData.SortType.FavoriteFurniture:
				list.Sort((a, b) => order * string.CompareOrdinal(a.favorites[1], b.favorites[1]));
				break;
			case SortData.SortType.Rarity:
				list.Sort((a, b) => order * (a.rarity - b.rarity));
				break;
		}

		m_items = list.ToArray();
		m_visitorList.ResetPosition();
	}

	private void Invite(PeopleItemModel model)
	{
		m_visitorList.gameObject.SetActive(false);

		// The list is hidden while the confirmation is up. Cancel shows it again, while OK sends a
		// type 2 invite for this visitor in the current area.
		var msgbox = UI_ShareHouseMessageBox.Open(UI_ShareHouseMessageBox.Type.FreeInvite, () =>
		{
			var post = new ShareHouseInviteModel.SendParam();
			post.type = 2;
			post.peopleId = model.id;
			post.areaId = GlobalDataManager.I.m_CurrentArea.areaId;
			UI_ShareHouse2.RequestInvite(post, (ret) =>
			{
				// After the invite reply arrives, the map balloon, buttons and optional web link
				// list are hidden under the result screen and restored when it closes.
				var area = (UI_Area)OutGameManager.I.CurrentGroup;
				area.m_MapInfo.m_AreaBalloon.gameObject.SetActive(false);
				area.m_MapInfo.m_Buttons.SetActive(false);
				if (area.m_MapInfo.m_LinkToWebList != null)
				{
					area.m_MapInfo.m_LinkToWebList.Hide();
				}

				var resultUI = OutGameManager.I.Menu.OpenUI<UI_ShareHouse2InviteResult>(
					"UI/Prefabs/Area/ShareHouse2/UI_ShareHouseInviteResult");
				resultUI.Open(ret, () =>
				{
					area.m_MapInfo.m_AreaBalloon.gameObject.SetActive(true);
					area.m_MapInfo.m_Buttons.SetActive(true);
					if (area.m_MapInfo.m_LinkToWebList != null)
					{
						area.m_MapInfo.m_LinkToWebList.Show();
					}

					// Reopens the SNS screen on the visitor list tab; closing it calls the menu's
					// CloseUI.
					var snsUI = OutGameManager.I.Menu.OpenUI<UI_ShareHouseSns>("UI/Prefabs/Area/ShareHouse2/UI_ShareHouseSns");
					snsUI.Open(() =>
					{
						OutGameManager.I.Menu.CloseUI();
					}, UI_ShareHouseSnsFooterButton.Type.VisitorList);
				});
			});
		}, () =>
		{
			m_visitorList.gameObject.SetActive(true);
		});

		msgbox.SetMessage(string.Format(
			MessageManager.I.GetMessage(Common_msg.HARDCODE_UI_SH_DO_YOU_WANT_TO_INVITE_CHARACTER), model.card.name));
	}

	private void UpdatePage()
	{
		// For example, 45 items give MaxPage 2, and page 2 starts at index 40 with end = min(59,
		// 44) = 44.
		m_page = Mathf.Clamp(m_page, 0, MaxPage);
		var start = m_page*MaxItemPerPage;
		var end = (m_page + 1)* MaxItemPerPage -1;
		end = Math.Min(end, m_items.Length - 1);

		// Every page change destroys and recreates all row objects rather than reusing them.
		foreach (var item in m_visitorItems)
		{
			Destroy(item.gameObject);
		}
		m_visitorItems.Clear();
		var yPos = 0;
		for (var i = start; i <= end; i++)
		{
			var model = m_items[i];
			var item = (GameObject)Instantiate(m_visitorItem.gameObject);
			item.transform.parent = m_visitorList.transform;
			item.transform.localPosition = new Vector3(0, yPos, 0);
			item.transform.localScale = Vector3.one;
			var visitor = item.GetComponent<UI_ShareHouseVisitorItem>();
			visitor.Setup(model, Invite);
			m_visitorItems.Add(visitor);
			// Rows stack downward 130 units apart, starting at y = 0.
			yPos -= 130;
		}

		m_visitorList.ResetPosition();

		m_pagePrevButton.SetActive(HasPrevPage);
		m_pageNextButton.SetActive(HasNextPage);
		// Shown 1-based, so the first of three pages reads 1/3.
		m_pageText.text = (m_page+1)+"/"+(MaxPage+1);
	}

	bool HasNextPage
	{
		get
		{
			// With 40 items on page 1, 2 * 20 < 40 is false, so the next button is hidden.
			return (m_page + 1) * MaxItemPerPage < m_items.Length;
		}
	}

	bool HasPrevPage
	{
		get { return m_page > 0; }
	}

	int MaxPage
	{
		// Integer division truncates toward zero, so an empty list gives (0 - 1) / 20 = 0 and the
		// display still reads 1/1.
		get { return (m_items.Length - 1) / MaxItemPerPage; }
	}

	IEnumerator _OpenImpl(Action onComplete)
	{
		// Stays true until the data arrives, so the button handlers ignore input meanwhile.
		m_opening = true;
		var complete = false;

		var post = new ShareHouseInviteInfoModel.SendParam()
		{
			areaId = GlobalDataManager.I.m_CurrentArea.areaId,
		};

		ShareHouseInviteInfoModel.Param ret = null;
		UI_ShareHouse2.RequestVisitorList(post, (r) =>
		{
			ret = r;
			complete = true;
		});

		while (!complete)
		{
			yield return null;
		}


		// The callback assigns ret before setting complete, so it is read only after the wait.
		m_orgItems = ret.people.items;
		Sort(_sort);
		UpdatePage();

		m_opening = false;
		m_visitorList.ResetPosition();

		Util.SafeInvoke(onComplete);
	}
}
