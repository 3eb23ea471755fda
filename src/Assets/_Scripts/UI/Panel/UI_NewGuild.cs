/*
 * Hosts two guild tabs: join, which searches guilds, and create. Open clears the tab to None and
 * switches to Join. ChangeTab sets both tab sprites off and hides both backgrounds, then turns on
 * the chosen one. The search panel is created from a Resources prefab the first time Join is
 * shown, then reused; the create panel is a serialized child that gets the stored guild info each
 * time its tab opens. Close destroys the object immediately.
 */
using UnityEngine;

public class UI_NewGuild : MonoBehaviour
{
	[SerializeField]
	UISprite m_TabJoinButton;
    [SerializeField]
    UISprite m_TabCreateButton;
	[SerializeField]
	GameObject m_JoinBg;
	[SerializeField]
	UI_GuildCreate m_CreateBg;

	GameObject m_GuildObj;

	UI_GuildSearch m_GuildSearch;

    GuildShowMyGuildModel.Param m_MyGuildShowInfo;
    
    
    /// <summary>
    /// 閉じた時のコールバック
    /// </summary>
    public System.Action<bool> m_OnClose = null;

    private enum TabType{
		None = -1,
		Join,
		Create,
	};

	/// <summary>
	/// Starts at None, and Open sets it to None again, so the first ChangeTab call is never skipped
	/// by the same-tab guard.
	/// </summary>
	private TabType m_TabType = TabType.None;



	void Awake()
	{ 

	}

	/// <summary>
	/// Drops references when this object is destroyed.
	/// </summary>
	void OnDestroy()
	{
        m_GuildObj = null;
        m_GuildSearch = null;
        m_MyGuildShowInfo = null;
        m_OnClose = null;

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
	    ChangeTab( TabType.Join );
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close()
	{
		DestroyImmediate( gameObject );
	}

	void ChangeTab( TabType tabType )
	{
		// Reselecting the current tab does nothing, so no new search or create setup happens.
		if( m_TabType == tabType )
		{
			return;
		}
		m_TabType = tabType;
		m_TabJoinButton.spriteName = "tab_off";
		m_TabCreateButton.spriteName = "tab_off";
					
		m_JoinBg.gameObject.SetActive( false );
        m_CreateBg.gameObject.SetActive(false);

		switch (m_TabType)
		{
                // 参加する
            case TabType.Join:
                {
                    m_TabJoinButton.spriteName = "tab_on";
                    m_JoinBg.gameObject.SetActive(true);
                    if (m_GuildSearch == null)
                    {
                        GameObject rsc = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_GuildSearch"));
                        rsc.transform.parent = m_JoinBg.transform;
                        rsc.transform.localScale = Vector3.one;
                        rsc.transform.localPosition = Vector3.zero;
                        m_GuildSearch = rsc.GetComponent<UI_GuildSearch>();

                        // The close callback is copied only when the panel is created; changing
                        // m_OnClose later does not update the existing search panel.
                        m_GuildSearch.m_OnClose = m_OnClose;

                    }
                    // The search panel is opened with true here, and a new search is requested on
                    // every switch to Join.
                    m_GuildSearch.Open(true, m_GuildObj);
                    m_GuildSearch.RequestSearchGuild(false, () =>
                    {
                    });
                    break;
                }

                // 新規作成
            case TabType.Create:
                {
                    m_TabCreateButton.spriteName = "tab_on";
                    m_CreateBg.gameObject.SetActive(true);
                    // The create panel gets the guild info stored by Open each time the tab is
                    // shown.
                    m_CreateBg.Open( m_MyGuildShowInfo );
                    break;
                }
		}
	}

	void OnClickTabJoinButton( GameObject buttonObj )
	{
		ChangeTab( TabType.Join );

	}
	void OnClickTabCreateButton( GameObject buttonObj )
	{
		ChangeTab( TabType.Create );
	}
}
