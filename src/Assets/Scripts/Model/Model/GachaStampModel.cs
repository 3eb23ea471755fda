/*
 * Tracks a stamp card split into pages of countPerPage: each property scans stamps in order, takes
 * the first incomplete section as the position, and derives a page or in-page index from it.
 */
using System.Collections.Generic;
using UnityEngine;

public class GachaStampModel
{
	public int gachaStampId;
	public int gachaId;
	public string description;
	public string attention;
	public string startAt;
	public string endAt;
	public string newsUrl;
	public string newsUrl2;

	public int countPerPage = 10;

    public List<GachaStampSection> stamps = new List<GachaStampSection>(0);
	public List<GachaStampDescription> descs = new List<GachaStampDescription>(0);

	/// <summary>
	/// 現在のページ
	/// </summary>
	public int CurrentPage
	{
		// Counts the leading completed sections and turns them into a one-based page: with 10 per
		// page, 12 or 10 done both give page 2.
		get
		{
			int count = 0;
			for( int i = 0; i < stamps.Count; ++i )
			{
				GachaStampSection section = stamps[i];
				if( section.isComp == 0 )	// 完了していない時点でブレイク.
				{
					break;
				}
				++count;
			}
			return count / countPerPage + 1;    // 1ページ目からあるので+1.
		}
	}

	/// <summary>
	/// 最大ページ数.
	/// </summary>
	public int MaxPage
	{
		// Rounds up: 25 sections give 3 pages, 20 give 2.
		get
		{
			if( stamps.Count <= 0 )
			{
				return 0;
			}

			if( stamps.Count % countPerPage == 0 )
			{
				return stamps.Count / countPerPage;
			}
			return stamps.Count / countPerPage + 1;	// 1ページ目からあるので+1.
		}
	}
	
	/// <summary>
	/// 完了したスタンプのシートの数.
	/// </summary>
	public int CurrentGetStampPerSheet
	{
		// Returns the first incomplete index within its page: index 13 gives 3 with 10 per page.
		get
		{
			for( int i = 0; i < stamps.Count; ++i )
			{
				GachaStampSection sec = stamps[i];
				if( sec.IsComplete == false )
				{
					return ( i % countPerPage );
				}
			}
			return countPerPage;
		}
	}

	/// <summary>
	/// 最後に完了したスタンプシートの番号.
	/// </summary>
	/// <value>The last complete stamp sheet.</value>
	public int LastCompleteStampSheet
	{
		// Skips an incomplete first section; with none done this still gives 1, as -1 / 10
		// truncates to 0.
		get
		{
			int count = 0;
			for( int i=0; i < stamps.Count; ++i )
			{
				GachaStampSection section = stamps[i];
				if( section.isComp == 0 )
				{
					// 1個目以外で完了していない場合.
					if( i != 0 )
					{
						break;
					}
				}
				else
				{
					++count;
				}
			}
			--count;	// 最後だから-1.
			return count / countPerPage + 1;
		}
	}

	public int LastGetStampPerSheet
	{
		get
		{
			// The first incomplete section at index 10 gives 9, and at index 0 gives 0.
			for( int i=0; i < stamps.Count; ++i )
			{
				GachaStampSection sec = stamps[i];
				if( sec.IsComplete == false )
				{
					if( i != 0 )
					{
						return (i-1) % countPerPage;
					}
					return 0;
				}
			}
            return countPerPage - 1;
		}
	}

	public GachaStampDescription GetStampDescription(GachaStampSection sec)
	{
		// Only pending, non-blank sections with a descKey qualify; the first key match in descs
		// wins, else null.
		if( sec == null ||
		    string.IsNullOrEmpty( sec.descKey ) ||
		    sec.IsComplete ||
			sec.IsBlank )
		{
			return null;
		}

        for (int i = 0; i < descs.Count; ++i)
		{
            if (descs[i].descKey == sec.descKey )
			{
                return descs[i];
			}
		}
		return null;
	}
}
