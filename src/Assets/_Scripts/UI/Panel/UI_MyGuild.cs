/*
 * Hosts three guild tabs (my guild, ranking, search) and switches between them. Open clears the
 * current tab to None, so the switch to My Guild is not skipped by the same-tab guard. ChangeTab
 * turns every tab sprite off and hides every background, then turns on the chosen one. The first
 * time a tab is chosen, its child panel is created from a Resources prefab and parented under that
 * background; later switches reuse it, reopen it and request its data again. Close destroys the
 * whole object immediately.
 */
using UnityEngine;

public class UI_MyGuild : MonoBehaviour
{
	[SerializeField]
	UISprite m_TabMyGuildButton;
	[SerializeField]
	UISprite m_TabRankingButton;  
	[SerializeField]
	UISprite m_TabSearchButton;  

	[SerializeField]
	GameObject m_MyGuildBg;  
	[SerializeField]
	GameObject m_RankingBg;
	[SerializeField]
	GameObject m_SearchBg;

	/// <summary>
	/// Guild object from Open, passed on to every child panel.
	/// </summary>
	GameObject m_GuildObj;

	UI_GuildShowInfo m_GuildShowInfo;

	UI_GuildSearch m_GuildSearch;

	UI_GuildRanking m_GuildRanking;

	private enum TabType
	{
		None = -1,
		MyGuild,
		Ranking,
		Search
	}

	/// <summary>
	/// Overwritten by Open, which resets it to None before the first switch.
	/// </summary>
	private TabType m_TabType = TabType.MyGuild;

    /// <summary>
    /// ギルドショウ情報
    /// </summary>
    GuildShowMyGuildModel.Param m_MyGuildShowInfo = null;


    /// <summary>
    /// 閉じた時のコールバック
    /// </summary>
    public System.Action<bool> m_OnClose = null;


	void Awake()
	{ 

	}

	/// <summary>
	/// Drops references when this object is destroyed.
	/// </summary>
	void OnDestroy()
	{
		m_GuildObj = null;
		m_GuildShowInfo = null;
		m_GuildSearch = null;
		m_GuildRanking = null;
		m_OnClose = null;
        m_MyGuildShowInfo = null;
	}


	void OnSelectItem( UI_GuildListItem item )
	{
	}
    

    /// <summary>
    /// 開く
    /// </summary>
    public void Open(GuildShowMyGuildModel.Param myGuildShowInfo, GameObject guildObj)
	{
		m_TabType = TabType.None;
        m_MyGuildShowInfo = myGuildShowInfo;
		m_GuildObj = guildObj;
	    ChangeTab( TabType.MyGuild );

	}


	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close()
	{
		// DestroyImmediate removes this object right away; the child panels go with it because
		// they are parented under it.
		DestroyImmediate( gameObject );
	}

	void ChangeTab( TabType tabType )
	{
		// Choosing the tab that is already shown does nothing, so no data is requested again.
		if( m_TabType == tabType )
		{
			return;
		}

		m_TabType = tabType; 

		m_TabMyGuildButton.spriteName = "tab_off";
		m_TabRankingButton.spriteName = "tab_off";
		m_TabSearchButton.spriteName = "tab_off";

		m_MyGuildBg.SetActive( false );
		m_RankingBg.SetActive( false );
		m_SearchBg.SetActive( false );

		switch (m_TabType)
		{
			// マイギルド
		case TabType.MyGuild:
		{
			m_TabMyGuildButton.spriteName = "tab_on";
			m_MyGuildBg.gameObject.SetActive( true );
			if( m_GuildShowInfo == null )
			{
				GameObject rsc = ( GameObject )GameObject.Instantiate( Resources.Load( "UI/Prefabs/UI_GuildShowInfo" ) );
				rsc.transform.parent = m_MyGuildBg.transform;
				rsc.transform.localScale = Vector3.one;
				rsc.transform.localPosition = Vector3.zero;
				m_GuildShowInfo = rsc.GetComponent< UI_GuildShowInfo >();

				// The callback is copied only when the panel is created, so a later change to
				// m_OnClose does not reach an existing child.
				m_GuildShowInfo.m_OnClose = m_OnClose;

			}
                 
            // Reads the role from the data stored by Open, so Open must run before this tab is
            // shown.
            UserGuildInfoModel.UserGuildRole role = (UserGuildInfoModel.UserGuildRole)m_MyGuildShowInfo.myUserGuild.guildInfo.role;
			m_GuildShowInfo.Open( UI_GuildShowInfo.ViewMode.Edit, m_GuildObj, m_MyGuildShowInfo.guildInfo, false, role);
			break;
		}

			// ギルドランキング設定
		case TabType.Ranking:
		{
			m_TabRankingButton.spriteName = "tab_on";
			m_RankingBg.gameObject.SetActive( true );
			if( m_GuildRanking == null )
			{
				GameObject rsc = ( GameObject )GameObject.Instantiate( Resources.Load( "UI/Prefabs/UI_GuildRanking" ) );
				rsc.transform.parent = m_RankingBg.transform;
				rsc.transform.localScale = Vector3.one;
				rsc.transform.localPosition = Vector3.zero;
				m_GuildRanking = rsc.GetComponent< UI_GuildRanking >();

				m_GuildRanking.m_OnClose = m_OnClose;

			}
			// The search and ranking panels are opened with false here, and their list request is
			// sent again on every switch to the tab, with an empty completion callback.
			m_GuildRanking.Open( false, m_GuildObj);   
			m_GuildRanking.RequestRankingList(() =>
			{
			});  

			break;
		}

			// ギルド検索
		case TabType.Search:
		{
			m_TabSearchButton.spriteName = "tab_on";
			m_SearchBg.gameObject.SetActive( true );
			if( m_GuildSearch == null )
			{
				GameObject rsc = ( GameObject )GameObject.Instantiate( Resources.Load( "UI/Prefabs/UI_GuildSearch" ) );
				rsc.transform.parent = m_SearchBg.transform;
				rsc.transform.localScale = Vector3.one;
				rsc.transform.localPosition = Vector3.zero;
				m_GuildSearch = rsc.GetComponent< UI_GuildSearch >();

				m_GuildSearch.m_OnClose = m_OnClose;

			}
			m_GuildSearch.Open( false, m_GuildObj );       
			m_GuildSearch.RequestSearchGuild( false, () =>
			{
			});  
			break;
		}
		}
	}

	void OnClickTabMyGuildButton( GameObject buttonObj )
	{
		ChangeTab( TabType.MyGuild );
	}
	void OnClickTabRankingButton( GameObject buttonObj )
	{
		ChangeTab( TabType.Ranking );
	}
	void OnClickTabSearchButton( GameObject buttonObj )
	{
		ChangeTab( TabType.Search );
	}
}
